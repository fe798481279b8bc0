/*
 * Gives a creature the TPB_JERINGUILLA type and keeps its dose count. Init resets the count and
 * reads NUMDOSIS (default 3) once the base init succeeds. PostInit then clamps the count to
 * between 1 and the fusion-table maximum. Attach registers the info on the creature, and Serialise
 * registers it again after loading.
 */
using System;
using UnityEngine;
using System.Globalization;

public class CComporJeringuilla : CCompor
{
	TInfoJeringuilla	m_InfoJeringuilla = new TInfoJeringuilla();

	public CComporJeringuilla() { BorraVars(); }

	public override int Init(CMsb pMsb)
	{
		// Ends any earlier run before the reset, so calling Init twice starts from zeroed state.
		End();
		BorraVars ();
		int iRet = base.Init(pMsb);
		if (iRet==0)
		{
			m_InfoJeringuilla.iNumDosis = (UInt32)pMsb.FindKeyedInt("NUMDOSIS", 3);
		}
		return iRet;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars ();
			base.End();
		}
	}
	
	override public void RecibeMensaje(int iMensaje, object objParam)
	{
	}

	public override void GetGfxBichoEnCuadricula(ref string pszGfx)
	{
		string szGfx = "CJering";
		pszGfx = szGfx;
	}

	public override void	PostInit()
	{
		// Unsigned count. If the maximum were 2, a configured 3 becomes 2, and a 0 becomes 1.
		if (m_InfoJeringuilla.iNumDosis>TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_JERINGUILLA))
		{
			m_InfoJeringuilla.iNumDosis = TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_JERINGUILLA);		
		}
		if (m_InfoJeringuilla.iNumDosis<=0)
		{
			m_InfoJeringuilla.iNumDosis = 1;
		}
	}

	// la compor/bicho ya está attacheado y ataca los mensajes. Iniciar ahora este componente.
	public override int Attach(CBicho pBicho)
	{
		int iRet = base.Attach(pBicho);
		if (iRet==0)
		{
			m_pBicho.SetTipoBicho(TipoBicho.TPB_JERINGUILLA, m_InfoJeringuilla);

			m_pBicho.GetFlagsCogible().Set(262144u);
		}
		return iRet;
	}
	
	public override void Detach()
	{
		m_pBicho = null;
	}
	
	public void BorraVars()
	{
		m_InfoJeringuilla.iNumDosis = 0;
	}

	public void LiberaVars()
	{
	}	


	public override bool	GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
	{
		// Shown as current over maximum, for example "2/3".
		pszNum = string.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_InfoJeringuilla.iNumDosis, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_JERINGUILLA));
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
			m_InfoJeringuilla.Serialise(_pRW);
			if (_pRW.IsReading())
			{
				// When reading, the loaded info is registered again so the creature sees the
				// restored count.
				m_pBicho.SetTipoBicho(TipoBicho.TPB_JERINGUILLA, m_InfoJeringuilla);
			}
		}
		return 0;
	}
}
