/*
 * Gives a creature a narcotics info record whose pill count is read from the CMsb at Init,
 * registers that record on the creature at Attach, and saves or loads it after the base
 * component's data.
 */
using System.Globalization;
using UnityEngine;
public class CComporNarcoticos : CCompor
{
	private const int NUM_PASTILLAS_POR_DEFECTO = 3;
	private TInfoNarcoticos m_InfoNarcoticos = new TInfoNarcoticos();

	public CComporNarcoticos()
	{
	}

	public override int Init(CMsb pMsb)
	{
		// Init first ends any earlier state and zeroes the record, so a repeated Init never keeps
		// an old count.
		End();
		BorraVars();
		int result = base.Init(pMsb);
		m_InfoNarcoticos.iNumPastillas = pMsb.FindKeyedInt("NUM_PASTILLAS", 3);
		return result;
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
	}

	public override int Attach(CBicho pBicho)
	{
		int result = base.Attach(pBicho);
		if (result == 0)
		{
			// The record is only registered when the base attach returns 0.
			m_pBicho.SetTipoBicho(TipoBicho.TPB_NARCOTICOS, m_InfoNarcoticos);
			m_pBicho.GetFlagsCogible().Set(262144u);
		}
		return result;
	}

	public override void Detach()
	{
		base.Detach();
	}

	public void BorraVars()
	{
		m_InfoNarcoticos.iNumPastillas = 0;
		m_InfoNarcoticos.bCajaBotellasYaNarcotizada = false;
	}

	public void LiberaVars()
	{
	}

	public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
	{
		// Shows the count minus one, except that a count of 1 shows 0; for example, 3 pills gives
		// "2".
		pszNum = string.Format(CultureInfo.InvariantCulture, "{0}{1:D}", "", m_InfoNarcoticos.iNumPastillas == 1 ? 0 : (m_InfoNarcoticos.iNumPastillas - 1));
		return true;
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
			m_InfoNarcoticos.Serialise(_pRW);
			if (_pRW.IsReading())
			{
				m_pBicho.SetTipoBicho(TipoBicho.TPB_NARCOTICOS, m_InfoNarcoticos);
			}
		}
		return 0;
	}
}
