/*
 * Configures a pickup bazooka. Init reads ammunition and unit counts from the object's data block,
 * and falls back to a global parameter when NUMBALAS is absent. PostInit then clamps both counts
 * against the per-type limits in TablaCantidadesFusion. Attach publishes the shared TInfoArma as
 * the object's type data, Detach withdraws it, and Serialise reloads it and publishes it again
 * after reading. GetFraseNumeritoEnCuad turns the counts into counter text.
 */
using System;
using System.Globalization;
using UnityEngine;

public class CComporBazooka : CCompor
{
  private TInfoArma m_Info = new TInfoArma();

  public CComporBazooka() => m_bOk = false;

  public override int Init(CMsb pMsb)
  {
    End();
    BorraVars();
    int result = base.Init(pMsb);
    if (result == 0)
    {
      pMsb.FindKeyedBool("ALEMANA", false);
      if (pMsb.FindKey("NUMBALAS") != null)
      {
        // An explicit NUMBALAS key wins; it is read as an int and cast to uint.
        m_Info.uNumBalas = (uint) pMsb.FindKeyedInt("NUMBALAS", 0);
      }
      else
      {
        m_Info.uNumBalas = (uint) Globals.g_pParametrosGlobales.GetPorIndice_Int_NUMBALASBAZOOKAALEMAN;
      }
      m_Info.uNumUnidades = (uint) pMsb.FindKeyedInt("NUMUNIDADES", 1);
    }
    return result;
  }

  public override void PostInit()
  {
    // Units are clamped into the range 1 to the type's fusion limit. For example, 5 units with a
    // limit of 3 becomes 3, and 0 becomes 1.
    if (m_Info.uNumUnidades > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()))
      m_Info.uNumUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho());
    if (m_Info.uNumUnidades <= 0U)
      m_Info.uNumUnidades = 1U;
    // Ammo above the type's limit is cut down to that limit, except the value 32000, which is left
    // as it is.
    if (m_Info.uNumBalas == 32000U || m_Info.uNumBalas <= TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho()))
      return;
    m_Info.uNumBalas = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho());
  }

  public override void End()
  {
    if (!IsOk())
      return;
    LiberaVars();
    m_bOk = false;
  }

  public override int Attach(CBicho pBicho)
  {
    if (base.Attach(pBicho) == 0)
    {
      m_pBicho.SetTipoBicho(TipoBicho.TPB_BAZOOKA, m_Info);
      m_pBicho.GetFlagsCogible().Set(8208U);
    }
    return 0;
  }

  public override void Detach()
  {
    m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
    // Only bit 8192 of the 8208 set in Attach is cleared here.
    m_pBicho.GetFlagsCogible().Clear(8192U);
    base.Detach();
  }

  public override void RecibeMensaje(int msg, object objParam)
  {
  }

  public void BorraVars()
  {
    m_Info.uNumUnidades = 1U;
    m_Info.bArmaJapo = false;
  }

  public void LiberaVars()
  {
  }

  public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
  {
    bool numeritoEnCuad = false;
    // With 32000 bullets no text is produced and pszNum is left unchanged. Otherwise, 2 of 3 units
    // and 5 of 10 bullets gives "2/3     5/10      ".
    if (m_Info.uNumBalas != 32000U)
    {
      pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}     {2}{3:D}/{4:D}      ", new object[5]
      {
        m_Info.uNumUnidades,
        TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()),
        (m_Info.uNumBalas == 0U ? "" : ""),
        m_Info.uNumBalas,
        TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho())
      });
      numeritoEnCuad = true;
    }
    return numeritoEnCuad;
  }

  public override int Serialise(ISavRW _pRW)
  {
    if (_pRW.IsReading())
      this.BorraVars();
    base.Serialise(_pRW);
    if (IsOk())
    {
      m_Info.Serialise(_pRW);
      if (_pRW.IsReading())
        m_pBicho.SetTipoBicho(TipoBicho.TPB_BAZOOKA, m_Info);
    }
    return 0;
  }
}
