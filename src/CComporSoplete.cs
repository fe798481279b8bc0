/*
 * Makes an object a torch with a limited number of charges. Init sets three charges and clears the
 * door flag. Attach publishes TInfoSoplete as the object's type info along with the torch pick-up
 * flag. Serialise saves both fields and republishes the info after loading, and the charge count
 * is also the number shown on the object's slot.
 */
using System.Globalization;

public class TInfoSoplete
{
    public uint uNumCargas = 0;
    public bool bPuertaSopleteada = false;
    
    public int Serialise(ISavRW _pRW)
    {
        uNumCargas = _pRW.savType(uNumCargas);
        bPuertaSopleteada = _pRW.savType(bPuertaSopleteada);
        return 0;
    }
}

public class CComporSoplete : CCompor
{
    /// <summary>
    /// Charges given by Init when base Init returns 0.
    /// </summary>
    private const uint NUMERO_CARGAS_SOPLETE = 3;
    private TInfoSoplete m_InfoArma = new TInfoSoplete();
    
    public CComporSoplete()
    {
    }
    
    public override int Init(CMsb pMsb)
    {
        End();

        int iRet = base.Init(pMsb);
        
        if(iRet == 0)
        {
            m_InfoArma.uNumCargas = NUMERO_CARGAS_SOPLETE;
            m_InfoArma.bPuertaSopleteada = false;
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

    public override int Attach(CBicho pBicho)
    {
        int iRet = base.Attach(pBicho);
        
        if(iRet == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_SOPLETE, m_InfoArma);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_SOPLETE);
        }

        return iRet;
    }

    public override void Detach()
    {
        m_pBicho = null;
    }

    public void BorraVars()
    {
        // Zero charges is only the value before loading; Init sets the full count.
        m_InfoArma.uNumCargas = 0;
        m_InfoArma.bPuertaSopleteada = false;
    }

    public void LiberaVars()
    {
    }

    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        // The leading text is empty in both branches, so the result is the charge count alone,
        // e.g. "3" for a fresh torch.
        pszNum = string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", (m_InfoArma.uNumCargas <= 1) ? "" : "", m_InfoArma.uNumCargas);
        return true;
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
            m_InfoArma.Serialise(_pRW);
            
            if(_pRW.IsReading())
            {
                // The loaded info is re-registered as the object's type info.
                m_pBicho.SetTipoBicho(TipoBicho.TPB_SOPLETE, m_InfoArma);
            }
        }
        
        return 0;
    }
}
