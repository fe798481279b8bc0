/*
 * Tracks a clip object held by a carrier and counts its rounds through the TInfoCargador kept as
 * the clip's special info. DecrementaBalas spends one round. At zero it removes the clip from its
 * container, hides it, hands it to the world's SentenciaBicho and drops the reference. The small T
 * classes pair a managed weapon with its clip or hold the carrier and object pointers of each, and
 * their CopyFrom methods copy references.
 */
using UnityEngine;

public class CCargadorGestionado : ISavRWSerialise
{
	private bool m_bOk;
	private uint m_uMarca;
	private CBicho m_pBichoPortador;
	private CBicho m_pBichoCargador;

	public CCargadorGestionado()
	{
		BorraVars();
	}

	public int Init(CBicho pBichoCargador, CBicho pBichoPortador)
	{
		m_bOk = true;
		m_pBichoPortador = pBichoPortador;
		m_pBichoCargador = pBichoCargador;
		return m_bOk ? 0 : 1;
	}

	public void End()
	{
		LiberaVars();
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public void BorraVars()
	{
		m_pBichoPortador = null;
		m_pBichoCargador = null;
	}

	public void LiberaVars()
	{
	}

	// Query methods
	public CBicho GetBichoCargador() { return m_pBichoCargador; }
	public CBicho GetBichoPortador() { return m_pBichoPortador; }
	/// <summary>
	/// Returns 0 when no clip is held, which includes after DecrementaBalas used up and dropped it.
	/// </summary>
	public uint GetBalas()
	{
		int uRet = 0;
		if (m_pBichoCargador != null)
		{
			uRet = (int)((TInfoCargador)m_pBichoCargador.GetInfoEspecial()).uNumBalas;
		}
		return (uint)uRet;
	}
	/// <summary>
	/// Requires a clip to be held, since it casts the clip's special info without a null check.
	/// </summary>
	public TTipoArma GetTipoCargador() { return ((TInfoCargador)m_pBichoCargador.GetInfoEspecial()).TipoCargador; }

	/// <summary>
	/// Only TPB_RIFLEFRANCO weapons accept ARMA_RIFLE clips and TPB_BAZOOKA weapons ARMA_BAZOOKA
	/// clips. Every other weapon type returns false.
	/// </summary>
	public bool CheckSoportaArma(CArmaGestionada pArma)
	{
		bool b = false;
		TipoBicho uTipoArma = pArma.GetBichoArma().GetTipoBicho();
		switch (uTipoArma)
		{
		case TipoBicho.TPB_RIFLEFRANCO: b = (GetTipoCargador() == TTipoArma.ARMA_RIFLE); break;
		case TipoBicho.TPB_BAZOOKA: b = (GetTipoCargador() == TTipoArma.ARMA_BAZOOKA); break;
		default: break;
		}
		return b;
	}

	// Returns true si el cargador ya estaba vacio
	public bool DecrementaBalas()
	{
		// Example: with 1 round the count drops to 0, the clip is discarded and false is returned.
		// With 0 rounds nothing changes and true is returned.
		TInfoCargador info = (TInfoCargador)m_pBichoCargador.GetInfoEspecial();
		bool bBalaVacia = info.uNumBalas == 0;
		if (!bBalaVacia)
		{
			info.uNumBalas--;
			if (info.uNumBalas == 0)
			{
				// Runs while m_pBichoCargador is still set; the reference is cleared only after
				// the clip has been removed, hidden and passed to the world.
				m_pBichoCargador.GetBichoContenedorEnElQueEsta().SacaDeInventario(m_pBichoCargador);
				m_pBichoCargador.SetPintable(false);
				Globals.g_pMundo.SentenciaBicho(m_pBichoCargador);
				m_pBichoCargador = null;
			}
		}
		return bBalaVacia;
	}

	public uint GetMarca() { return m_uMarca; }
	public void SetMarca(uint uMarca) { m_uMarca = uMarca; }

	public int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
			BorraVars();

		// When m_bOk is false no pointers or mark are stored, and after a read the pointers stay
		// null from BorraVars.
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_pBichoPortador = _pRW.savPtr(m_pBichoPortador);
			m_pBichoCargador = _pRW.savPtr(m_pBichoCargador);
			m_uMarca = _pRW.savType(m_uMarca);
		}
		return 0;
	}
}

public class TArmaCargada
{
	public CArmaGestionada pArmaGestionada;
	public CCargadorGestionado pCargadorGestionado;

	/// <summary>
	/// Shares the same managed weapon and clip objects as aSrc; neither is duplicated.
	/// </summary>
	public void CopyFrom(TArmaCargada aSrc)
	{
		pArmaGestionada = aSrc.pArmaGestionada;
		pCargadorGestionado = aSrc.pCargadorGestionado;
	}
}

public class TCargadorGesHandler
{
	public CBicho pBichoCargador;
	public CBicho pBichoPortador;

	public void CopyFrom(TCargadorGesHandler aSrc)
	{
		pBichoCargador = aSrc.pBichoCargador;
		pBichoPortador = aSrc.pBichoPortador;
	}
}

public class TArmaGesHandler
{
	public CBicho pBichoArma;
	public CBicho pBichoPortador;

	public void CopyFrom(TArmaGesHandler aSrc)
	{
		pBichoArma = aSrc.pBichoArma;
		pBichoPortador = aSrc.pBichoPortador;
	}
}

public class TArmaCargadaHandler
{
	public TCargadorGesHandler hCargador = new TCargadorGesHandler();
	public TArmaGesHandler hArma = new TArmaGesHandler();

	/// <summary>
	/// Copies field values into this object's own handler instances instead of sharing the ones
	/// inside aSrc.
	/// </summary>
	public void CopyFrom(TArmaCargadaHandler aSrc)
	{
		hCargador.CopyFrom(aSrc.hCargador);
		hArma.CopyFrom(aSrc.hArma);
	}
}
