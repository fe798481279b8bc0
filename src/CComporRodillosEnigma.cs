/*
 * On a successful attach, registers the bicho as TPB_RODILLOS_ENIGMA with no info object and sets
 * FC_GENERICO. It has no per-tick work, ignores every message and keeps no fields, so saving
 * covers only the base data.
 */
using UnityEngine;
using static GlobalMembers;

public class CComporRodillosEnigma : CCompor
{
    public CComporRodillosEnigma() { BorraVars(); }

    public override int Init(CMsb pMsb)
    {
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

    public override void Run() { return; }

    public override void RecibeMensaje(int _msg, object objParam) { return; }

    public override int Attach(CBicho pBicho)
    {
        int iError;
        if ((iError = base.Attach(pBicho)) == 0)
        {
            // Runs only when base.Attach returns 0; any error is passed back unchanged.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_RODILLOS_ENIGMA, null);
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
        }
        return iError;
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

        return 0;
    }
}
