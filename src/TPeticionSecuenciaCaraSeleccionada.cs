/// <summary>
/// A request record for a selected-face sequence: the sequence id plus a primary animation and an
/// optional second animation, each with a cacheable flag and a red increment. RellenaPeticion
/// overwrites every field; by default there is no caching, no red increment, bForzar is true, and
/// uIdAnim2 is uint.MaxValue.
/// </summary>
public class TPeticionSecuenciaCaraSeleccionada
{
    public uint IdSecV;

    public uint uIdAnim;

    public bool bCacheable;

    public int iIncRojos;

    public bool bForzar;

    public uint uIdAnim2;

    public bool bCacheable2;

    public int iIncRojos2;

    public void RellenaPeticion(uint _IdSec, uint _uIdAnim, bool _bCacheable = false, int _iIncRojos = 0, bool _bForzar = true, uint _uIdAnim2 = uint.MaxValue, bool _bCacheable2 = false, int _iIncRojos2 = 0)
    {
        IdSecV = _IdSec;
        uIdAnim = _uIdAnim;
        bCacheable = _bCacheable;
        iIncRojos = _iIncRojos;
        bForzar = _bForzar;
        uIdAnim2 = _uIdAnim2;
        bCacheable2 = _bCacheable2;
        iIncRojos2 = _iIncRojos2;
    }
}
