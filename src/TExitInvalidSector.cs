/// <summary>
/// Esto es para la función de correción de posiciones. Cuando hay que corregir un trayecto, se puede salir
/// Por el skin de un sector o por el plano de delimitacion de sectores. NO PUEDE SER EN LAS DOS SIMULTANEAMENTE
/// </summary>
public class TExitInvalidSector
{
    /// <summary>
    /// Only one of the two exits applies at a time, through the sector skin or through the dividing
    /// plane, never both.
    /// </summary>
    public TVector2 Pos;

    public TPared pPared;

    public TAngulo NuevoAnguloImplicado;

    /// <summary>
    /// Constructor
    /// </summary>
    public TExitInvalidSector()
    {
    }
}
