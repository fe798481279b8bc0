/// <summary>
/// Estado del personaje o PNJ
/// </summary>
public class TEstadoEstaticoDinamico
{
    /// <summary>
    /// Movement state of a character or NPC, copied field by field by CopyFrom.
    /// </summary>
    public TAngulo Ang;

    public TAngulo VelAng;

    public TVector3 Posicion;

    public TSector pSector;

    public float fVel;

    public TVector2 VecVel;

    /// <summary>
    /// Constructor
    /// </summary>
    public TEstadoEstaticoDinamico()
    {
    }


    /// <summary>
    /// Constructor de copia
    /// </summary>
    /// <param name="aSrc"></param>
    public TEstadoEstaticoDinamico(TEstadoEstaticoDinamico aSrc)
    {
        CopyFrom(aSrc);
    }


    /// <summary>
    /// Serialización de variables.
    /// </summary>
    /// <param name="_pRW">Datos.</param>
    /// <returns>0 si todo va bien.</returns>
    public int Serialise(ISavRW _pRW)
    {
        Ang = _pRW.savType(Ang);
        VelAng = _pRW.savType(VelAng);
        Posicion = _pRW.savType(Posicion);
        // The sector is serialised through savPtr as a reference, not by value, so it must point
        // to a sector the save system can resolve.
        pSector = _pRW.savPtr(pSector);
        fVel = _pRW.savType(fVel);
        VecVel = _pRW.savType(VecVel);

        return (0);
    }


    /// <summary>
    /// Copia de todas las variables.
    /// </summary>
    /// <param name="aSrc">Source.</param>
    public void CopyFrom(TEstadoEstaticoDinamico aSrc)
    {
        Ang = aSrc.Ang;
        VelAng = aSrc.VelAng;
        Posicion = aSrc.Posicion;
        // The sector reference is shared with the source, not duplicated.
        pSector = aSrc.pSector;
        fVel = aSrc.fVel;
        VecVel = aSrc.VecVel;
    }
}
