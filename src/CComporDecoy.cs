/// <summary>
/// Gives an object decoy behaviour with three states that messages switch between. It can be lit,
/// which starts a looped sound at its position. It can be put out, or broken by an impact, and both
/// stop the sound. TDecoyInfo holds the broken and lit flags and is handed to the object through
/// SetTipoBicho, so anyone reading the object's type info sees the current flags. Attach registers
/// the type and the decoy pick-up flag, and Detach undoes both. Serialise stores the state with the
/// sound handles, so a looped sound can still be stopped after loading.
/// </summary>
public class TDecoyInfo
{
    public bool bRoto = false;
    public bool bEncendido = false;
    
    /// <summary>
    /// Reads or writes both flags through the same calls, so the order bRoto then bEncendido must
    /// match between saving and loading.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        bRoto = _pRW.savType(bRoto);
        bEncendido = _pRW.savType(bEncendido);
        return 0;
    }
}

public class CComporDecoy : CCompor
{
    /// <summary>
    /// States held in m_iEstado; a new decoy starts as ST_DESACTIVADO, which BorraVars sets as the
    /// literal 1.
    /// </summary>
    private const int ST_ACTIVADO = 0;
    private const int ST_DESACTIVADO = 1;
    private const int ST_ROTO = 2;
    
    private int m_iEstado;
    /// <summary>
    /// Handles of the looped sound, filled by the play call and passed back to stop it; stop_sonido
    /// does nothing while m_pSonLog is null.
    /// </summary>
    private TSonLog m_pSonLog;
    private uint m_uiDest;
    private TDecoyInfo m_Info = new TDecoyInfo();
    
    public CComporDecoy()
    {
    }
    
    public override int Init(CMsb _data)
    {
        BorraVars();
        
        int iRet = base.Init(_data);
        
        // The sound is preloaded for any base result other than 1.
        if(iRet != 1)
        {
            iRet = PrimSonidos.PreloadSonido(Base.STR2FLI('D', 'E', 'C', 'O'));
        }
        
        return iRet;
    }
    
    public override int Attach(CBicho _pb)
    {
        base.Attach(_pb);
        m_pBicho.SetTipoBicho(TipoBicho.TPB_SENUELO, m_Info);
        m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_SENUELO);
        MoveToBackground();
        return 0;
    }
    
    public override void Detach()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
        m_pBicho.GetFlagsCogible().Clear(CBicho.TFlagsCoger.FC_SENUELO);
        base.Detach();
    }
    
    public override void RecibeMensaje(int _msg, object objParam)
    {
        switch((TMensaje)_msg)
        {
            case TMensaje.MSG_ERES_IMPACTADO:
            {
                // Once the decoy is broken, further impacts are ignored; only entering a container
                // clears bRoto again.
                if(m_iEstado == ST_ROTO)
                {
                    break;
                }
                
                m_iEstado = ST_ROTO;
                m_Info.bRoto = true;
                
                stop_sonido();
                break;
            }
            
            case TMensaje.MSG_ENCIENDE_SENUELO:
            {
                // Lighting is accepted only from the off state, so a broken or already lit decoy
                // ignores it.
                if(m_iEstado != ST_DESACTIVADO)
                {
                    break;
                }
                
                m_iEstado = ST_ACTIVADO;
                m_Info.bEncendido = true;
                
                TVector3 vPos = m_pBicho.GetPos();
                PrimSonidos.PlaySonidoFisicoYLogicoBuclado(Base.STR2FLI('D', 'E', 'C', 'O'), ref m_pSonLog, ref m_uiDest, vPos, m_pBicho.GetSector(), m_pBicho, 0.75f);
                break;
            }
            
            case TMensaje.MSG_APAGA_SENUELO:
            {
                if(m_iEstado != ST_ACTIVADO)
                {
                    break;
                }
                
                desactivar();
                break;
            }
            
            // Entering a container turns the decoy off and clears the broken flag, whatever state
            // it was in.
            case TMensaje.MSG_ENTRADA_EN_CONTENEDOR:
            {
                desactivar();
                m_Info.bRoto = false;
                break;
            }
        }
    }
    
    public void BorraVars()
    {
        m_iEstado = 1;
        m_Info.bRoto = false;
        m_Info.bEncendido = false;
        m_pSonLog = null;
        m_uiDest = 0;
    }
    
    public void LiberaVars()
    {
    }
    
    private void stop_sonido()
    {
        if(m_pSonLog != null)
        {
            PrimSonidos.StopSonidoFisicoYLogicoBuclado(m_pSonLog, m_uiDest);
        }
    }
    
    private void desactivar()
    {
        m_iEstado = ST_DESACTIVADO;
        m_Info.bEncendido = false;
        stop_sonido();
    }
    
    public override int Serialise(ISavRW _pRW)
    {
        // Resetting first means that if IsOk fails during loading, the fields keep their defaults
        // rather than old values.
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        
        if(IsOk())
        {
            m_Info.Serialise(_pRW);
            m_iEstado = _pRW.savType(m_iEstado);
            m_uiDest = _pRW.savType(m_uiDest);
            m_pSonLog = _pRW.savPtr(m_pSonLog);
            
            // The loaded m_Info is re-registered as the object's type info.
            if(_pRW.IsReading())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_SENUELO, m_Info);
            }
        }
        
        return 0;
    }
    
    public override void PostCarga()
    {
        MoveToBackground();
    }
    
    /// <summary>
    /// Switches the sprite to depth-tested dropped-object drawing; called on Attach and again after
    /// loading, and does nothing when there is no animator or sprite.
    /// </summary>
    private void MoveToBackground()
    {
        CAnm2D pAnimador = m_pBicho.GetAnimador2d();
        
        if(pAnimador != null)
        {
            SpriteInstance pSpriteInstance = pAnimador.GetSpriteInstance();
            
            if(pSpriteInstance != null)
            {
                pSpriteInstance.ChangeCursorMode(SpriteInstance.CursorMode.DroppedObject_DepthTest);
            }
        }
    }
}
