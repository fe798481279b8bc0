/*
 * Makes a creature a knife that can be picked up as a weapon. Attach sets its type to TPB_CUCHILLO
 * and marks it with the FC_ARMA pick-up flag; the component ignores all messages and keeps no
 * state of its own.
 */
using System;
using UnityEngine;
using Point3 = UnityEngine.Vector3;


public class CComporCuchillo : CCompor
{
    public CComporCuchillo()
    {
    }

    public override int Init(CMsb pMsb)
    {
        // End runs first, so re-initialising a component that is already OK releases it through
        // the base before setting up again.
        End();
        BorraVars();
        return base.Init(pMsb);
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam) { }

    public override int Attach(CBicho pBicho)
    {
        int iSts = base.Attach(pBicho);
        if (iSts == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_CUCHILLO, null);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_ARMA);
        }
        return iSts;
    }
    public override void Detach()
    {
        m_pBicho = null;
    }

    public void BorraVars() { }
    public void LiberaVars() { }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        return 0;
    }
};
