/*
 * A pick-up radio-codes item. When it is transferred into a container whose side value is 0, it
 * fires the event named in its setup, at most once. The fired flag and the event id are kept in
 * saves.
 */
using UnityEngine;

public class CComporCodigosRadio : CCompor
{
	public CComporCodigosRadio()
	{
	}

	public override int Init(CMsb pMsb)
	{
		this.End();
		this.BorraVars();
		// The event id is converted only when the key is present and not empty.
		string pszEventoCodigos = pMsb.FindKeyedStr("EVENTO_CODIGOS", "");
		if (pszEventoCodigos.Length != 0)
		{
			this.m_uEventoCodigos = Base.Str2Fli(pszEventoCodigos);
		}
		return base.Init(pMsb);
	}

	public override void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			base.End();
		}
	}

	public override void Run()
	{
	}

	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		// Only a transfer into a container with side value 0 counts, and m_bEventoLanzado stops
		// any later transfer from firing the event again.
		if ((TMensaje)iMensaje == TMensaje.MSG_HAS_SIDO_TRANSFERIDO && this.m_pBicho.GetBichoContenedorEnElQueEsta() != null && this.m_pBicho.GetBichoContenedorEnElQueEsta().GetTipoBando() == 0U && !this.m_bEventoLanzado)
		{
			Globals.g_pMundo.GetIntendencia().LanzarEvento(this.m_uEventoCodigos);
			this.m_bEventoLanzado = true;
		}
	}

	public override int Attach(CBicho pBicho)
	{
		int result = base.Attach(pBicho);
		if (result == 0)
		{
			this.m_pBicho.SetTipoBicho(TipoBicho.TPB_CODIGOSRADIO, null);
			this.m_pBicho.GetFlagsCogible().Set(262144U);
		}
		return result;
	}

	public override void Detach()
	{
		this.m_pBicho = null;
	}

	public void BorraVars()
	{
		this.m_bEventoLanzado = false;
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
		if (this.IsOk())
		{
			// These three fields are read and written in this order, which is the save layout.
			this.m_bRunInicioEjecutado = _pRW.savType(this.m_bRunInicioEjecutado);
			this.m_bEventoLanzado = _pRW.savType(this.m_bEventoLanzado);
			this.m_uEventoCodigos = _pRW.savType(this.m_uEventoCodigos);
		}
		return 0;
	}

	private bool m_bRunInicioEjecutado;

	private bool m_bEventoLanzado;

	private uint m_uEventoCodigos;
}
