/*
 * On a successful attach, registers the bicho as TPB_SANTO_Y_SENA with no info object and sets
 * FC_GENERICO. It ignores every message and keeps no fields, so saving covers only the base data.
 */
using UnityEngine;
using static GlobalMembers;

public class CComporSantoYSena : CCompor
{
    public CComporSantoYSena() { BorraVars(); }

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

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        return;
    }

    public override int Attach(CBicho pBicho)
    {
        int iError;
        if ((iError = base.Attach(pBicho)) == 0)
        {
            // Runs only when base.Attach returns 0; any error is passed back unchanged.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_SANTO_Y_SENA, null);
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
