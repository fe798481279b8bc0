/*
 * Makes a creature a generic pickup that carries one chichinabo id number. Init reads
 * ID_CHICHINABO, defaulting to 0, only after the base Init succeeds. Attach passes the info object
 * to the creature as its type data. Serialise stores the id and passes the info object to the
 * creature again when loading.
 */
using UnityEngine;

public class TInfoChichinabo
{
    public int iNumChichinabo;

    public int Serialise(ISavRW _pRW)
    {
        iNumChichinabo = _pRW.savType(iNumChichinabo);
        return 0;
    }
}


public class CComporChichinabo : CCompor
{
    // Protegido:
    private TInfoChichinabo m_InfoChichinabo = new TInfoChichinabo();

    // Publico:
    public CComporChichinabo()
    {

    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        int iResult = base.Init(pMsb);
        if (iResult == Base.RET_OK)
        {
            m_InfoChichinabo.iNumChichinabo = pMsb.FindKeyedInt("ID_CHICHINABO", 0);
        }
        return iResult;
    }


    public override void End()
    {
        if (IsOk())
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
        int iResult = base.Attach(pBicho);
        if (iResult == Base.RET_OK)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_CHICHINABO, m_InfoChichinabo);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
        }
        return iResult;
    }


    public override void Detach()
    {
        base.Detach();
    }

    public int MiSav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_CHICHINABO, m_InfoChichinabo);
        }
        return 0;
    }


    public void BorraVars()
    {
        // -1 marks an id that did not come from data, unlike the 0 that a missing key gives.
        m_InfoChichinabo.iNumChichinabo = -1;
    }


    public void LiberaVars()
    {

    }

    public override int Serialise(ISavRW _pRW)
    {
        // Loading resets the id first, so if the base load leaves the component uninitialised, the
        // id stays -1.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_InfoChichinabo.Serialise(_pRW);
            MiSav(_pRW);
        }
        return 0;
    }
}
