//Los Cursores Logicos definen la funcion logica de la mayoria de los cursores.
//Es decisivo para lso clouds y cursores no logicos.

//Cursor Logico en su funcion mas basica
public class CCursorLogicoSimple
{
    private bool    m_bOk;
    public CCursorLogicoSimple() { m_bOk = false; }

    //Init y End
    public virtual int  Init() { m_bOk = true; BorraVars(); return Base.RET_OK; }
    public virtual void End () { LiberaVars(); m_bOk = false; }
    public         bool IsOk() { return m_bOk; }

    //Si el bicho dado es sensible a la busqueda del hacha
    public virtual bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) { return false; }
    //Si el area dada es sensible a la busqueda del hacha
    public virtual bool EsSensibleAArea(CArea pArea, CBicho pBichoSeleccionado) { return false; }

    //Obtiene el CursorGrafico apropiado para lo que hay debajo del cursor
    //  Basado en info de CursorLogico y pInfoAliado
    public virtual CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) { return CursorGrafico.Val.DEFECTO; }

    //Llamada poor visor
    //Ejecuta clicks en el mundo
    public virtual void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) { }
    public virtual void EvVisor_MouseMove(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) { }

    //Lo usan los Clouds Personales
    public virtual bool CompruebaActuaSobreManejable() { return false; }

    //Lo usan los cursores comp 2dos y 3dos personales
    public virtual bool CompruebaActuaSobreSiMismo() { return false; }

    //Si el cursor se ve afectado por el boton izq. del raton cuando el personaje está
    //ocupado realizando una acción
    public virtual bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado) { return true; }

    public virtual void DesactivaCursor() {}

    /// <summary>
    /// Orders whose verb is still INVALIDO are dropped here, so callers can always call this after
    /// filling nothing. A null active subinterface also drops the order.
    /// </summary>
    public void MandaOrden(TOrdenUsuario Orden,bool bDesactivarItem = false)
    {
        if (Orden.m_Verbo != TOrdenUsuario.Verbo.Val.V_NULO)
        {
            CSubInterfaz pSub = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
            if (pSub != null)
                pSub.MandaOrden(Orden,bDesactivarItem);
        }
    }

    /// <summary>
    /// Reused iterator field; End resets it after each use so the next call starts fresh.
    /// </summary>
    CLinkedListPtrIterator<CSubInterfaz> m_CSubInterfaz_Iter = new CLinkedListPtrIterator<CSubInterfaz>();
    //  Con OPCION_MULTIPLES_VENTANAS, CCursorRecogerMapeadoSimple y CCursorParaTirarSuementes se hacen con TOrdenUsuarioUnicaConInterfazEsp
    //   independientemente del FlagsJuego VENTANA_FRANTINIEN_PRESENTE. Si no estan en una ventana de Jugable que es una derivada de CSubInterfazMochila
    //   podrían intentar mandar la orden a una ventana de Jugable distinta a la que precisaban.
    //   Estos dos cursores usan este método que la manda al primer subinterfaz que encuentre de la lista de subinterfaces
    public void MandaOrdenAlPrimerSubInterfazQueEncuentres(TOrdenUsuario Orden, bool bDesactivarItem = false)
    {
        CLinkedListPtr<CSubInterfaz> pLista = Globals.g_pJuego.GetSupraInterfaz().GetListaSubInterfaces();
        m_CSubInterfaz_Iter.Set(pLista);
        if (!m_CSubInterfaz_Iter.IsAtEnd)
        {
            ((CSubInterfaz)m_CSubInterfaz_Iter).MandaOrden(Orden, bDesactivarItem);
        }
        m_CSubInterfaz_Iter.End();        
    }
    
    //Serialización:
    public virtual int Serialise(ISavRW _pRW)
    {
        // As in the multi cursor, nErr stays ERR_NINGUNO, so only the ok flag is read or written.
        int nErr = Base.RET_OK;
        if (_pRW.IsReading()) { BorraVars(); }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk && nErr != Base.RET_OK)
        {
            LiberaVars();
            m_bOk = false;
        }
        return nErr;
    }



    private void BorraVars() { } 
    private void LiberaVars() { }
}
