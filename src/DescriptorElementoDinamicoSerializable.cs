/// <summary>
/// Stores one extra element's saved state (events, unlock condition, flags, countdown time and a
/// reference position) and moves it through a single Serialise routine. Each field is passed to
/// savType and replaced by its result, so field order must stay fixed.
/// </summary>
public class TElemAdicionalSupra
{
    public IdElem.Val IdElem;
    public uint EventoQueLoInicia;
    public uint EventoQueLanza;
    public uint EventoQueLoFinaliza;
    public uint IdCondicionDesbloquea;
    public bool bElemYaActivado;
    public bool bActivo;
    public bool bBloqueado;
    public bool bMuestraMins;
    public int iContador_Mins;
    public int iContador_Segs;
    public int iContador_Decs;
    public TDescriptorPosicion PosicionReferencia = new TDescriptorPosicion();
    public int Serialise(ISavRW _pRW)
    {
        IdElem = (IdElem.Val)_pRW.savType((byte)IdElem);
        EventoQueLoInicia = _pRW.savType(EventoQueLoInicia);
        EventoQueLanza = _pRW.savType(EventoQueLanza);
        EventoQueLoFinaliza = _pRW.savType(EventoQueLoFinaliza);
        IdCondicionDesbloquea = _pRW.savType(IdCondicionDesbloquea);
        // For ELEM_RADIO_PARACAIDAS, the already-activated flag is stored true only if the element
        // is not active; active plus already-activated gives false.
        bElemYaActivado = _pRW.savType(IdElem == global::IdElem.Val.ELEM_RADIO_PARACAIDAS ? !bActivo && bElemYaActivado : bElemYaActivado);
        // That same element's active flag is always stored false.
        bActivo = _pRW.savType(IdElem != global::IdElem.Val.ELEM_RADIO_PARACAIDAS && bActivo);
        bBloqueado = _pRW.savType(bBloqueado);
        bMuestraMins = _pRW.savType(bMuestraMins);
        iContador_Mins = _pRW.savType(iContador_Mins);
        iContador_Segs = _pRW.savType(iContador_Segs);
        iContador_Decs = _pRW.savType(iContador_Decs);
        PosicionReferencia.Serialise(_pRW);
        return 0;
    }
}
public class TInfoCursorElemAdicional
{
    public IdElem.Val IdElem;
    public CLS.Val Cursor;
}
