/*
 * Tracks a unit count and an ammunition count for a bicho in a TInfoArma, which Attach and
 * Serialise register with the bicho as TPB_ARPON through SetTipoBicho. Init reads the counts from
 * the configuration. PostInit then clamps them to the per-type maxima in TablaCantidadesFusion.
 * GetFraseNumeritoEnCuad turns them into the on-screen counter. The BALAS_INFINITAS value marks
 * unlimited ammunition, and it switches off both the ammo clamp and the counter.
 */
using System;
using System.Globalization;

public class CComporArpon : CCompor
{
    /// <summary>
    /// Marker for unlimited ammunition: while uNumBalas holds it, PostInit skips the ammo clamp and
    /// GetFraseNumeritoEnCuad returns false.
    /// </summary>
    private const uint BALAS_INFINITAS = 32000;

    private TInfoArma m_Info = new TInfoArma();

    public CComporArpon()
    {
    }

    //////////
    //
    // ComportamientoBase
    //
    //////////
    public override int Init(CMsb pMsb)
    {
        End();
        int iRes = base.Init(pMsb);

        if (iRes == 0)
        {
            // Counts are read only when ALEMANA is set. NUMBALAS from the configuration overrides
            // the global default, and NUMUNIDADES defaults to 1. Otherwise ammunition is unlimited
            // and units keep the 1 that End set through BorraVars.
            if (pMsb.FindKeyedBool("ALEMANA", false))
            {
                if (pMsb.FindKey("NUMBALAS") != null)
                {
                    m_Info.uNumBalas = (uint)pMsb.FindKeyedInt("NUMBALAS", 0);
                }
                else
                {
                    m_Info.uNumBalas = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_NUMBALASARPONALEMAN;
                }

                m_Info.uNumUnidades = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
            }
            else
            {
                m_Info.uNumBalas = BALAS_INFINITAS;
            }
        }

        return iRes;
    }

    public override void PostInit()
    {
        // Clamps units to the per-type maximum, then lifts zero to 1. For example, 5 configured
        // with a maximum of 3 gives 3, and a maximum of 0 gives 0 and then 1.
        uint uMaxUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho());
        if (m_Info.uNumUnidades > uMaxUnidades)
        {
            m_Info.uNumUnidades = uMaxUnidades;
        }

        if (m_Info.uNumUnidades == 0)
        {
            m_Info.uNumUnidades = 1;
        }

        if (m_Info.uNumBalas != BALAS_INFINITAS)
        {
            uint uMaxBalas = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho());
            if (m_Info.uNumBalas > uMaxBalas)
            {
                m_Info.uNumBalas = uMaxBalas;
            }
        }
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }

        // Runs even when the component was never initialised, so the counts are back at their
        // defaults after every End.
        BorraVars();
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
    }

    public override int Attach(CBicho pBicho)
    {
        int iRes = base.Attach(pBicho);
        if (iRes == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_ARPON, m_Info);
            m_pBicho.GetFlagsCogible().Set(16);
        }

        return iRes;
    }

    public override void Detach()
    {
        m_pBicho = null;
    }

    //////////
    //
    // METODOS
    //
    //////////
    public void BorraVars()
    {
        m_Info.uNumBalas = 0;
        m_Info.uNumUnidades = 1;
        m_Info.bArmaJapo = false;
    }

    public void LiberaVars()
    {
    }

    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        bool bRes = false;

        if (m_Info.uNumBalas != BALAS_INFINITAS)
        {
            // Builds units/max-units, five spaces, then ammo/max-ammo; for example, 2 of 3 units
            // and 10 of 40 rounds give "2/3     10/40". With unlimited ammunition pszNum is left
            // unchanged.
            pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}     {2}{3:D}/{4:D}",
                m_Info.uNumUnidades,
                TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()),
                m_Info.uNumBalas == 0 ? "" : "",
                m_Info.uNumBalas,
                TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho()));
            bRes = true;
        }

        return bRes;
    }

    //////////
    //
    // SAV
    //
    //////////
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            //Info
            m_Info.Serialise(_pRW);

            if (_pRW.IsReading())
            {
                // Re-registers the freshly read info with the bicho, since loading replaced its
                // contents.
                m_pBicho.SetTipoBicho(TipoBicho.TPB_ARPON, m_Info);
            }
        }

        return 0;
    }
};
