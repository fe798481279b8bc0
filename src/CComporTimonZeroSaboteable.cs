/*
 * Models an object that can be cut once: Attach registers it with its bicho through SetTipoBicho
 * and sets a usable flag and a cursor flag, and an MSG_ACTUASOBRE message cuts it, clears both
 * flags and fires the event read from EVENTO_A_LANZAR. TInfoTimonZeroSaboteable holds the cut
 * state shared with the bicho, and MSG_VOY_A_CORTARTE records whether someone is cutting right
 * now.
 */
using UnityEngine;

public class TInfoTimonZeroSaboteable
{
	public bool bSiendoCortado;	// si alguien esta usandome ahora mismo
	public bool bCortado;

	public bool Cortado ()			{ return (bCortado);			}
	public bool SiendoCortado ()	{ return (bSiendoCortado);		}

	public int Serialise (ISavRW _pRW)
	{
		bSiendoCortado = _pRW.savType (bSiendoCortado);
		bCortado = _pRW.savType (bCortado);

		return 0;
	}
}

public class CComporTimonZeroSaboteable : CCompor
{
	public CComporTimonZeroSaboteable ()
	{
		m_bOk = false;
	}

	public override int Init (CMsb _pMsb)
	{
		BorraVars ();
		End ();

		base.Init (_pMsb);

		// With no key the event stays 0, as BorraVars left it.
		string eventoAlanzar = _pMsb.FindKeyedStr ("EVENTO_A_LANZAR", "");
		if (eventoAlanzar.Length != 0)
		{
			m_uEvento = Base.Str2Fli (eventoAlanzar);
		}

		return 0;
	}

	public override
	void End ()
	{
		if (IsOk ())
		{
			LiberaVars ();
			base.End ();
		}
	}

	public override
	int Attach (CBicho _pBicho)
	{
		int iRes = 1;

		if (base.Attach (_pBicho) == 0)
		{
			_pBicho.SetTipoBicho (TipoBicho.TPB_TIMON_ZERO_SABOTEABLE, m_Info);
			_pBicho.GetFlagsUsable ().Set (268435456u);
			_pBicho.GetFlagsCursor ().Set (16384u);

			iRes = 0;
		}

		return iRes;
	}

	public override
	void PostInit ()
	{
	}

	public override
	void RecibeMensaje (int iMensaje, object objParam)
	{
		MsgTypeContainer _pMsg = objParam as MsgTypeContainer;

		switch ((TMensaje)iMensaje)
		{
			case TMensaje.MSG_ACTUASOBRE:
				CortaBicho ();
				break;
			case TMensaje.MSG_VOY_A_CORTARTE:
				// The container's m_bool says whether someone is now cutting; other messages are
				// ignored.
				m_Info.bSiendoCortado = _pMsg.m_bool;
				break;
		}
	}

	void BorraVars ()
	{
		m_Info.bSiendoCortado = false;
		m_Info.bCortado = false;
		m_uEvento = 0;
	}

	void LiberaVars ()
	{
	}

	void CortaBicho ()
	{
		// Si pulsan dos veces o lo que sea, que no pegue dos cortes
		if (!m_Info.bCortado)
		{
			// Clears the same flags Attach set, so the object is no longer offered for use.
			m_Info.bCortado = true;
			m_pBicho.GetFlagsUsable ().Clear (268435456u);
			m_pBicho.GetFlagsCursor ().Clear (16384u);
			Globals.g_pMundo.GetIntendencia ().LanzarEvento (m_uEvento);
		}
	}

	public override
	int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		base.Serialise(_pRW);

		if (IsOk())
		{
			m_Info.Serialise(_pRW);
			m_uEvento = _pRW.savType(m_uEvento);

			// After a load the info is handed to the bicho again, as in Attach.
			if (_pRW.IsReading ())
			{
				m_pBicho.SetTipoBicho (TipoBicho.TPB_TIMON_ZERO_SABOTEABLE, m_Info);
			}
		}
		return 0;
	}

	uint m_uEvento;

	TInfoTimonZeroSaboteable m_Info = new TInfoTimonZeroSaboteable();
}
