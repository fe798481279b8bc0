/// <summary>
/// Base for requests: Ejecuta does nothing by default, and a request counts as priority when either
/// of its two overridable checks returns true.
/// </summary>
public class CPeticion
{
    //------------------------------------------------------------------------
    // Constructores
    //------------------------------------------------------------------------
    public CPeticion() { }

	public virtual void Ejecuta() { /* Por defecto no hace nada */ }
	public virtual bool EsPrioritariaA() { return false; }
	public virtual bool EsPrioritariaB() { return false; }
	//------------------------------------------------------------------------
	public bool EsPrioritaria() { return (EsPrioritariaA() || EsPrioritariaB()); }
};
