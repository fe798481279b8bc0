/// <summary>
/// An empty type with no fields; its constructor does nothing.
/// </summary>
public class CTrazasParam
{
    public CTrazasParam()
    {

    }
}
