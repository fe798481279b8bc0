/*
 * Configures a game object as a pickable Enigma document: Attach registers the attached CBicho as
 * TPB_DOCS_ENIGMA with no type data and a generic pick-up flag. The component keeps no state of
 * its own, so Init, End and Serialise only call empty helpers and defer to the base class.
 */
using UnityEngine;
using System;

public class CComporDocsEnigma : CCompor
{
    public CComporDocsEnigma() : base()
    {
    }
    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        int iRdo = base.Init(pMsb);

        return(iRdo);
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
    }
    public override int Attach(CBicho pBicho)
    {
        int iRdo=base.Attach(pBicho);
        if (iRdo==0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_DOCS_ENIGMA, null);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
        }
        return(iRdo);
    }
    public override void Detach()
    {
        base.Detach();
    }
    public void BorraVars()
    {
    }
    public void LiberaVars()
    {
    }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        return(0);
    }
}
