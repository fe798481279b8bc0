/// <summary>
/// Makes an object a whistle tied to one other object, named by the PERRO key of its config. Init
/// stores that token, and PostCarga looks up the matching object in the world and keeps it in
/// TInfoSilbato. SetTipoBicho publishes that info as the whistle's type info on Attach and again
/// after loading.
/// </summary>
public class TInfoSilbato
{
    public CBicho pPerro = null;
    
    public int Serialise(ISavRW _pRW)
    {
        pPerro = _pRW.savPtr(pPerro);
        return 0;
    }
}

public class CSilbato : CCompor
{
    private string m_szTokenPerro;
    /// <summary>
    /// Published as the object's type info, so readers of it get the linked object.
    /// </summary>
    private TInfoSilbato m_InfoSilbato = new TInfoSilbato();

    public CSilbato() { }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        int iRet = base.Init(pMsb);
        
        if(pMsb != null)
        {
            m_szTokenPerro = pMsb.FindKeyedStr("PERRO", "");
        }
        
        return iRet;
    }
    
    public override void End()
    {
        if(IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
    }
    
    public override void PostCarga()
    {
        // The token is resolved only here, so pPerro stays null from BorraVars until PostCarga
        // runs.
        m_InfoSilbato.pPerro = Globals.g_pMundo.GetBichoPorToken(m_szTokenPerro, true);
    }

    public override int Attach(CBicho pBicho)
    {
        int iRet = base.Attach(pBicho);
        
        if(iRet == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_SILBATO, m_InfoSilbato);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_SILBATO);
        }
        
        return iRet;
    }

    public override void Detach()
    {
        m_pBicho = null;
    }

    public void BorraVars()
    {
        m_szTokenPerro = "";
        m_InfoSilbato.pPerro = null;
    }

    public void LiberaVars()
    {
    }
    
    public override int Serialise(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        
        if(IsOk())
        {
            m_InfoSilbato.Serialise(_pRW);
            
            // Both the resolved pointer and its token are saved; the read and write order must
            // match.
            m_szTokenPerro = _pRW.savStandardSerialise(m_szTokenPerro);
            
            MiSav(_pRW);
        }
        
        return 0;
    }

    private int MiSav(ISavRW _pRW)
    {
        if(_pRW.IsReading())
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_SILBATO, m_InfoSilbato);
        }

        return 0;
    }
}
