/// <summary>
/// Holds the position and current value of one interpolated table cycle. Serialise saves the
/// indices, interpolation and value but not pTabla, which SetEstado sets again after loading.
/// </summary>
public class TInfoNodo
{
    #region vars

    public int      iNodo;
    public int      iNodoAnt;
    public float    fInterp;
    public float    fValue;
    public float[]  pTabla;

    #endregion vars

    #region publico

    public int Serialise(ISavRW _pRW)
    {
        iNodo = _pRW.savType(iNodo);
        iNodoAnt = _pRW.savType(iNodoAnt);
        fInterp = _pRW.savType(fInterp);
        fValue = _pRW.savType(fValue);

        return 0;
    }

    #endregion publico
}
