/// <summary>
/// Holds one particle footprint's position, angle, tone and life; Serialise reads or writes them in
/// that fixed order.
/// </summary>
public class TSavHuellaParticula
{
    public TVector3 vPos;
    public TAngulo tAng;
    public int iTono;
    public int iVida;

    public int Serialise(ISavRW _pRW)
    {
        vPos = _pRW.savType(vPos);
        tAng = _pRW.savType(tAng);
        iTono = _pRW.savType(iTono);
        iVida = _pRW.savType(iVida);
        return 0;
    }
}
