/// <summary>
/// Result shape for an issue list query.
/// </summary>
public class IssueList
{
    public Issue[] issues;
}
