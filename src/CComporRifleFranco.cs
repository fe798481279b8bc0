/*
 * Keeps uNumBalas and uNumUnidades in a TInfoArma that Attach registers as TPB_RIFLEFRANCO, along
 * with the FC_ARMA flag. Init always reads NUMBALAS, falling back to its own global default, and
 * also reads NUMUNIDADES and ARMAJAPO. PostInit clamps the counts to the fusion table limits for
 * the bicho's type, and GetFraseNumeritoEnCuad formats them as count/max pairs.
 */
using UnityEngine;
using static GlobalMembers;

public class CComporRifleFranco : CCompor
{
    TInfoArma m_Info = new TInfoArma();

    public CComporRifleFranco() { }

    public override int Init(CMsb pMsb)
    {
        End();
        // End here does not reset the counts, so BorraVars is called explicitly before the
        // configuration is read.
        BorraVars();
        int iError = base.Init(pMsb);
        if (iError == Base.RET_OK)
        {
            {
                // FindKey tells a missing key from an explicit 0, so a configured 0 is kept.
                if (pMsb.FindKey("NUMBALAS") != null)
                {
                    m_Info.uNumBalas = (uint)pMsb.FindKeyedInt("NUMBALAS", 0);
                }
                else
                {
                    m_Info.uNumBalas = (uint)(Globals.g_pParametrosGlobales.GetPorIndice_Int_NUMBALASRIFLEFRANCOALEMAN);
                }
                m_Info.uNumUnidades = (uint)(pMsb.FindKeyedInt("NUMUNIDADES", 1));
                m_Info.bArmaJapo = pMsb.FindKeyedBool("ARMAJAPO", false);
            }
        }
        return iError;
    }
    public override void PostInit()
    {
        // The clamp to the maximum comes before the floor of 1; for example, NUMUNIDADES 0 ends as
        // 1.
        if (m_Info.uNumUnidades > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()))
        {
            m_Info.uNumUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho());
        }
        if (m_Info.uNumUnidades <= 0)
        {
            m_Info.uNumUnidades = 1;
        }

        // A configured NUMBALAS of exactly 32000 is left unclamped, and GetFraseNumeritoEnCuad
        // writes no text for it.
        if (m_Info.uNumBalas != 32000u && (m_Info.uNumBalas > TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho())))
        {
            m_Info.uNumBalas = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho());
        }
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
        int iError = base.Attach(pBicho);
        if (iError == Base.RET_OK)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_RIFLEFRANCO, m_Info);

            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_ARMA);
        }
        return iError;
    }

    public override void Detach()
    {
        m_pBicho = null;
    }

    public void BorraVars()
    {
        m_Info.uNumBalas = 0;
        m_Info.uNumUnidades = 1;
        m_Info.bArmaJapo = false;
    }
    public void LiberaVars()
    {
        // NADA
    }

    ////---------------------------------------   GetFraseNumeritoEnCuadro   ---------------------------------
    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        bool bPorCulo = false;
        if (m_Info.uNumBalas != 32000u)
        {
            pszNum = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1:D}/{2:D}        {3:D}/{4:D}",
                (m_Info.uNumBalas == 0) ? "" : "", (m_Info.uNumBalas),
                (TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho())),
                (m_Info.uNumUnidades),
                (TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho())));

            bPorCulo = true;
        }
        return bPorCulo;
    }


    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);

        if (IsOk())
        {
            m_Info.Serialise(_pRW);
            if (_pRW.IsReading())
            {
                // Registers the loaded m_Info with the bicho again.
                m_pBicho.SetTipoBicho(TipoBicho.TPB_RIFLEFRANCO, m_Info);
            }
        }
        return 0;
    }
}
