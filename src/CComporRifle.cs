/*
 * Keeps uNumBalas and uNumUnidades in a TInfoArma that Attach registers with the bicho as
 * TPB_RIFLE, along with the FC_ARMA flag. Init reads the counts from the configuration only when
 * ALEMANA is set; otherwise it sets uNumBalas to 32000. PostInit clamps the counts to the fusion
 * table limits for the bicho's type, and GetFraseNumeritoEnCuad formats them as text.
 */
using System;
using UnityEngine;
using static GlobalMembers;

public class CComporRifle : CCompor
{
    TInfoArma m_Info = new TInfoArma();

    public CComporRifle() { }

    public override int Init(CMsb pMsb)
    {
        // End also runs BorraVars, so Init starts from 0 uNumBalas, 1 unit and bArmaJapo false,
        // even when ALEMANA is not set.
        End();
        int iError = base.Init(pMsb);
        if (iError == 0)
        {
            if (pMsb.FindKeyedBool("ALEMANA", false))
            {
                // FindKey tells a missing key from an explicit 0, so a configured NUMBALAS of 0 is
                // kept instead of being replaced by the global default.
                if (pMsb.FindKey("NUMBALAS") != null)
                {
                    m_Info.uNumBalas = (uint)pMsb.FindKeyedInt("NUMBALAS", 0);
                }
                else
                {
                    m_Info.uNumBalas = (uint)(Globals.g_pParametrosGlobales.GetPorIndice_Int_NUMBALASRIFLEALEMAN);
                }
                m_Info.uNumUnidades = (uint)(pMsb.FindKeyedInt("NUMUNIDADES", 1));
                m_Info.bArmaJapo = pMsb.FindKeyedBool("ARMAJAPO", false);

                return iError;
            }
            // Without ALEMANA, uNumBalas is 32000; PostInit leaves that value unclamped, and
            // GetFraseNumeritoEnCuad writes no text for it.
            m_Info.uNumBalas = 32000u;                                //OJO NumBalasComportamiento	
		}
        return iError;
    }
    public override void PostInit()
    {
        // The clamp to the table maximum comes before the floor of 1, so a maximum of 0 still ends
        // as 1 unit; since the field is unsigned, the <= 0 test only catches 0.
        if (m_Info.uNumUnidades > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()))
        {
            m_Info.uNumUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho());
        }
        if (m_Info.uNumUnidades <= 0)
        {
            m_Info.uNumUnidades = 1;
        }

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
        BorraVars();
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        return;
    }

    public override int Attach(CBicho pBicho)
    {
        int iError = base.Attach(pBicho);
        if (iError == 0)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_RIFLE, m_Info);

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

    
        //---------------------------------------   GetFraseNumeritoEnCuadro   ---------------------------------
    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        bool bPorCulo = false;
        if (m_Info.uNumBalas != 32000u)
        {
            // Example: 5 of a maximum 10 and 2 units of a maximum 3 give "5/10        2/3"; the
            // method returns true only when it writes text.
            pszNum = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1:D}/{2:D}        {3:D}/{4:D}", 
                (m_Info.uNumBalas == 0) ? "" : "" , (m_Info.uNumBalas),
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
                // Registers m_Info with the bicho again after loading.
                m_pBicho.SetTipoBicho(TipoBicho.TPB_RIFLE, m_Info);
            }

        }
        return 0;
    }
}
