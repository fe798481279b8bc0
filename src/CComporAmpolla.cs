/*
 * Turns its CBicho into an item of type TPB_AMPOLLA. Init reads a unit count from NUMUNIDADES
 * (default 1) into a TInfoAmpolla with three doses per unit. PostInit then clamps that count
 * between 1 and the fusion maximum for the bicho's type. Attach hands the same TInfoAmpolla object
 * to the bicho, and Serialise reloads the counts and registers the object again.
 */
using System.Globalization;
using UnityEngine;

public class CComporAmpolla : CCompor
{
	private TInfoAmpolla m_InfoAmpolla = new TInfoAmpolla();

	public CComporAmpolla()
	{
	}

	public override int Init(CMsb pMsb)
	{
		// End runs first so a repeated Init releases the previous state before BorraVars resets
		// the counts.
		this.End();
		this.BorraVars();
		int result = base.Init(pMsb);
		if (result == 0)
		{
			// The int is cast to uint, so a negative value such as -1 becomes 4294967295, which
			// PostInit then clamps down to the maximum.
			this.m_InfoAmpolla.uNumAmpollas = (uint)pMsb.FindKeyedInt("NUMUNIDADES", 1);
			// Three doses per unit: 2 units give 6 doses.
			this.m_InfoAmpolla.uNumDosis = this.m_InfoAmpolla.uNumAmpollas * 3u;
		}
		return result;
	}

	public override void End()
	{
		if (base.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
	}

	public override void PostInit()
	{
		// Needs m_pBicho attached, since the limit depends on the bicho's type; doses are
		// recomputed whenever the count is changed.
		if (this.m_InfoAmpolla.uNumAmpollas > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(this.m_pBicho.GetTipoBicho()))
		{
			this.m_InfoAmpolla.uNumAmpollas = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(this.m_pBicho.GetTipoBicho());
			this.m_InfoAmpolla.uNumDosis = this.m_InfoAmpolla.uNumAmpollas * 3u;
		}
		else if (this.m_InfoAmpolla.uNumAmpollas <= 0u)
		{
			this.m_InfoAmpolla.uNumAmpollas = 1u;
			this.m_InfoAmpolla.uNumDosis = this.m_InfoAmpolla.uNumAmpollas * 3u;
		}
	}

	public override int Attach(CBicho pBicho)
	{
		int result = base.Attach (pBicho);
		if (result == 0)
		{
			// The bicho gets a reference to this same object, so later changes to the counts are
			// visible through it.
			this.m_pBicho.SetTipoBicho(TipoBicho.TPB_AMPOLLA, this.m_InfoAmpolla);
			this.m_pBicho.GetFlagsCogible().Set(262144u);
		}
		return result;
	}

	public override void Detach()
	{
		this.m_pBicho = null;
	}

	public void BorraVars()
	{
		this.m_InfoAmpolla.uNumAmpollas = 0u;
		this.m_InfoAmpolla.uNumDosis = 3u;
	}

	public void LiberaVars()
	{
	}

	public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
	{
		// Shows current over maximum, e.g. "2/5", with the maximum taken for TPB_AMPOLLA rather
		// than for the bicho's own type.
		pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}",
			this.m_InfoAmpolla.uNumAmpollas, 
			TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_AMPOLLA));
		return true;
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			// Counts are reset before loading so values from before the load do not carry over.
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (base.IsOk())
		{
			this.m_InfoAmpolla.Serialise(_pRW);
			if (_pRW.IsReading())
			{
				// After a load the bicho's type and info object are registered again.
				this.m_pBicho.SetTipoBicho(TipoBicho.TPB_AMPOLLA, this.m_InfoAmpolla);
			}
		}
		return 0;
	}
}
