#region ESTRUCTURAS
// pared
public class TReposicionadoEscala
{
    /// <summary>
    /// Plain data holder with public fields and no behaviour.
    /// </summary>
    public TPared pPared;
    public TVector3 v3PosEnPared;
}

// ventana 
public class TReposicionadoEscalaEnVentana
{
    public CBicho pVentana;
}
#endregion
