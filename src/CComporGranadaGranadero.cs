using System;
using System.Globalization;

/// <summary>
/// The grenadier's grenade launcher as an inventory weapon (TPB_GRANADA_GRANADERO). It holds the
/// unit and ammo counts like the other guns; the shots themselves are made by CShootGranadaGranadero
/// through the carrier's managed weapon.
/// </summary>
public class CComporGranadaGranadero : CCompor
{
    private TInfoArma m_Info = new TInfoArma();

    public CComporGranadaGranadero()
    {
    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        int iRes = base.Init(pMsb);

        if (iRes == Base.RET_OK)
        {
            // Without NUMBALAS the launcher fires without limit: the grenadier's own grenade count
            // (NUM_GRANADAS in its script) is what runs out.
            m_Info.uNumBalas = (uint)pMsb.FindKeyedInt("NUMBALAS", (int)TInfoArma.BALASINFINITAS);
            m_Info.uNumUnidades = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
            m_Info.bArmaJapo = pMsb.FindKeyedBool("ARMAJAPO", false);
        }

        return iRes;
    }

    public override void PostInit()
    {
        uint uMaxUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho());
        if (m_Info.uNumUnidades > uMaxUnidades)
        {
            m_Info.uNumUnidades = uMaxUnidades;
        }

        if (m_Info.uNumUnidades == 0)
        {
            m_Info.uNumUnidades = 1;
        }

        if (m_Info.uNumBalas != TInfoArma.BALASINFINITAS)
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
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
    }

    public override int Attach(CBicho pBicho)
    {
        int iRes = base.Attach(pBicho);
        if (iRes == Base.RET_OK)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_GRANADA_GRANADERO, m_Info);
            // Same pick-up flag as the other guns.
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_ARMA);
        }

        return iRes;
    }

    public override void Detach()
    {
        base.Detach();
    }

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

        if (m_Info.uNumBalas != TInfoArma.BALASINFINITAS)
        {
            // "units/maxUnits     ammo/maxAmmo", as the other guns show it.
            pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}     {2:D}/{3:D}",
                m_Info.uNumUnidades,
                TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()),
                m_Info.uNumBalas,
                TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho()));
            bRes = true;
        }

        return bRes;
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
                // After loading, the restored info is registered on the object again.
                m_pBicho.SetTipoBicho(TipoBicho.TPB_GRANADA_GRANADERO, m_Info);
            }
        }

        return 0;
    }
}
