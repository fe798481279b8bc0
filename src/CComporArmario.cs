/*
 * Marks its CBicho as TPB_ARMARIO with an empty info object and a cursor flag, and optionally
 * gives it a tooltip. The tooltip text comes from the TOOLTIP key at Init and is applied in
 * PostInit. Save and load write the info object first and then the tooltip string.
 */
using UnityEngine;

public class CComporArmario : CCompor
{
	private string m_szToolTip;

	private TInfoArmario m_InfoArmario = new TInfoArmario();

	public CComporArmario()
	{
	}

	public override int Init(CMsb pMsb)
	{
		this.End();
		this.BorraVars();
		int result = base.Init(pMsb);
		if (result == 0)
		{
			this.m_szToolTip = pMsb.FindKeyedStr("TOOLTIP", "");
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

	public override void Run()
	{
	}

	public override void RecibeMensaje(int _msg, object objParam)
	{
	}

	public override void PostInit()
	{
		this.m_pBicho.ActualizaPosicionZonaSeleccion();
		// An empty or null tooltip leaves the bicho's tooltip as it was.
		if (!string.IsNullOrEmpty(this.m_szToolTip))
		{
			this.m_pBicho.SetToolTip(Base.Str2Fli(this.m_szToolTip));
		}
	}

	public override int Attach(CBicho pBicho)
	{
		int result = base.Attach (pBicho);
		if (result == 0)
		{
			this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ARMARIO, this.m_InfoArmario);
			this.m_pBicho.GetFlagsCursor().Set(16u);
		}
		return result;
	}

	public override void Detach()
	{
		base.Detach();
	}

	public void BorraVars()
	{
		this.m_szToolTip = "";
	}

	public void LiberaVars()
	{
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (base.IsOk())
		{
			this.m_InfoArmario.Serialise(_pRW);
			// On reading, the loaded string replaces the one reset by BorraVars; the order of info
			// then tooltip has to match between writing and reading.
			this.m_szToolTip = _pRW.savStandardSerialise(this.m_szToolTip);
			if (_pRW.IsReading())
			{
				this.m_pBicho.SetTipoBicho(TipoBicho.TPB_ARMARIO, this.m_InfoArmario);
			}
		}
		return 0;
	}
}
