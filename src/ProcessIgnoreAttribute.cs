/// <summary>
/// Marks a method that the project's source processing leaves as it stands ([global::ProcessIgnore]).
/// It carries nothing and changes nothing at run time.
/// </summary>
[System.AttributeUsage(System.AttributeTargets.Method)]
public sealed class ProcessIgnoreAttribute : System.Attribute
{
}
