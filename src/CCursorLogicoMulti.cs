//Los Cursores Logicos definen la funcion logica de la mayoria de los cursores.
//Es decisivo para lso clouds y cursores no logicos.

//Cursor Logico en su funcion mas basica
public class CCursorLogicoMulti
{
    private bool m_bOk;
    public CCursorLogicoMulti() { m_bOk = false; }

    //Init y End
    public virtual int Init() { m_bOk = true; BorraVars(); return Base.RET_OK; }
    public virtual void End() { LiberaVars(); m_bOk = false; }
    public bool IsOk() { return m_bOk; }

    //Si el bicho dado es sensible a la busqueda del hacha
    public virtual bool EsSensibleABicho(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosManejables) { return false; }
    //Si el area dada es sensible a la busqueda del hacha
    public virtual bool EsSensibleAArea(CArea pArea, CLinkedListPtr<CBicho> pListaBichosManejables) { return false; }

    //Obtiene el CursorGrafico apropiado para lo que hay debajo del cursor
    //  Basado en info de CursorLogico y pInfoAliado
    public virtual CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables) { return CursorGrafico.Val.DEFECTO; }

    //Llamada poor visor
    //Reacciona en mousemove
    public virtual void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CLinkedListPtr<CBicho> pListaBichosManejables) { }
    //Ejecuta clicks en el mundo
    public virtual void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables) { }

    //Lo usan los Clouds Personales
    public virtual bool CompruebaActuaSobreManejable() { return false; }

    //Lo usan los cursores comp 2dos y 3dos personales
    public virtual bool CompruebaBotonDerechoDesactiva() { return true; }

    
    //Serialización:
    public virtual int Serialise(ISavRW _pRW)
    {
        // nErr is never changed, so the error branch below cannot run here. Derived classes see
        // only ERR_NINGUNO from this method.
        int nErr = Base.RET_OK;
        if (_pRW.IsReading()) { BorraVars(); }
        // The ok flag is the only state saved at this level. It must be read and written in the
        // same order to keep the save stream aligned.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk && nErr != Base.RET_OK)
        {
            LiberaVars();
            m_bOk = false;
        }
        return nErr;
    }


    public virtual void BorraVars() { }
    public virtual void LiberaVars() { }
}
