/// <summary>
/// Request with no behaviour: it inherits the empty Ejecuta and is never priority.
/// </summary>
public class CPeticionEditorMision : CPeticion
{
    public CPeticionEditorMision() { }
};
