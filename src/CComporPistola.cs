/*
 * Holds and checks a pistol's ammunition and unit count. Init fills TInfoArma from the CMsb data,
 * PostInit clamps the values to the fusion table limits for the bicho's type, and Attach registers
 * the info as TPB_PISTOLA with a pick-up flag. The HUD text and Serialise read the same info, and
 * BALASINFINITAS marks a weapon whose bullets are never clamped or shown.
 */
using System;

public class TInfoArma : IInventoryItem
{
	/// <summary>
	/// Sentinel value: a weapon with this many bullets skips the clamp in PostInit and gets no HUD
	/// text.
	/// </summary>
	public const uint BALASINFINITAS = 32000;

	// vars
	public uint uNumUnidades;
	public uint uNumBalas;
	public bool bArmaJapo;

	#region IInventoryItem

	public uint GetInventoryCount() { return uNumUnidades; }

	#endregion


	public int Serialise(ISavRW _pRW)
	{
		uNumUnidades = _pRW.savType(uNumUnidades);
		uNumBalas = _pRW.savType(uNumBalas);
		bArmaJapo = _pRW.savType(bArmaJapo);

		return (0);
	}
}

public class CComporPistola : CCompor
{
	// vars
	private TInfoArma m_Info = new TInfoArma();

	public CComporPistola()
	{
	}

	// redefinibles

	public override int Init(CMsb pMsb)
	{
		End();
		int iRes = base.Init(pMsb);
		if (iRes == Base.RET_OK)
		{
			// With ALEMANA set, the bullets come from NUMBALAS when that key exists, or else from
			// the global parameter. The unit count defaults to 1 and ARMAJAPO to false.
			if (pMsb.FindKeyedBool(("ALEMANA"), false))
			{
				if (pMsb.FindKey(("NUMBALAS")) != null)
				{
					m_Info.uNumBalas = (uint)pMsb.FindKeyedInt(("NUMBALAS"), 0);
				}
				else
				{
					m_Info.uNumBalas = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_NUMBALASPISTOLAALEMANA;
				}
				m_Info.uNumUnidades = (uint)pMsb.FindKeyedInt(("NUMUNIDADES"),1);
				m_Info.bArmaJapo = pMsb.FindKeyedBool(("ARMAJAPO"),false);

				return iRes;
			}
			// else (es japo), numero infinito de balas.
			m_Info.uNumBalas = TInfoArma.BALASINFINITAS;
		}
		return iRes;
	}

	public override void PostInit()
	{
		// Por si las moscas, nos aseguramos de que los valores sean correctos.
		if (m_Info.uNumUnidades > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho()))
		{
			m_Info.uNumUnidades = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho());
		}
		// comprobamos que el valor no sea 0.
		if (m_Info.uNumUnidades <= 0)
		{
			m_Info.uNumUnidades = 1;
		}

		if ((m_Info.uNumBalas != TInfoArma.BALASINFINITAS) && (m_Info.uNumBalas > TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho())))
		{
			m_Info.uNumBalas = TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho());
		}
	}

	public override void End()
	{
		if (IsOk()) { LiberaVars(); base.End ();}
		// BorraVars runs even when the component is not ok, so End always leaves 0 bullets, 1 unit
		// and a false flag.
		BorraVars();
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
	}

	public override int Attach(CBicho pBicho)
	{
		int iRes = base.Attach(pBicho);
		if (iRes == Base.RET_OK)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_PISTOLA, m_Info);
			// Only the bicho reference is dropped; the type info and the pick-up flag are left on
			// the bicho.
			m_pBicho.GetFlagsCogible().Set(16u);
		}
		return iRes;
	}
	public override void Detach()
	{
		m_pBicho = null;
	}

	// propios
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
		bool bres = false;
		if (m_Info.uNumBalas != TInfoArma.BALASINFINITAS)
		{
			// This gives "bullets/max units/max", for example "7/12 2/3". The first argument is an
			// empty string in both branches, and the call returns false with pszNum unchanged for
			// infinite bullets.
			pszNum = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}{1:D}/{2:D} {3:D}/{4:D}", new object[] { (m_Info.uNumBalas == 0 ? "" : ""), m_Info.uNumBalas,
				TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(m_pBicho.GetTipoBicho()), m_Info.uNumUnidades, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(m_pBicho.GetTipoBicho())});
			bres = true;
		}
		return bres;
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
			// los punteros a Array no se serialisan correctamente... asi que hay que reasignarlos en load.
			if (_pRW.IsReading())
			{
				m_pBicho.SetTipoBicho(TipoBicho.TPB_PISTOLA, m_Info);
			}
		}

		return (0);
	}

}
