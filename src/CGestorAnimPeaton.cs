/// <summary>
/// Drives one free animation sequence on an attached CBicho and fires an optional sound once at
/// that sequence's time mark. PonSecuencia starts the sequence and loads its frame count into a
/// countdown. Each Run call then compares the elapsed frame with the mark frame, plays the pending
/// sound when they match, and decrements the countdown until the state turns STE_CUMPLIDO. Init
/// clears m_pBicho, so Attach must come after Init and before any call that reaches the creature.
/// Serialise saves and restores this state, including the creature pointer.
/// </summary>
public class CGestorAnimPeaton : ISavRWSerialise
{
	public enum TSecAnimPer
	{
		SAP2_SUELTA_ESCALA = 587,
		SAP2_SUELTA_ESCALA_AGACHADO = 588,
	}
	public enum TEstadoEjecucion
	{
		STE_SIN_HACER_NADA,
		STE_EJECUTANDO,
		STE_CUMPLIDO,
		STE_SEC_QUITADA
	}

	private bool m_bOk;

	private CBicho m_pBicho;

	/// <summary>
	/// uint.MaxValue after BorraVars means no sequence has been set.
	/// </summary>
	private uint m_uSecActual;

	/// <summary>
	/// Pending sound id; zero means nothing is left to play, because PlaySonidoActual clears it
	/// after playing.
	/// </summary>
	private uint m_uFli;

	private float m_fVol;

	/// <summary>
	/// Countdown of frames left; the elapsed frame is the sequence length minus this value.
	/// </summary>
	private int m_iNumFramesSecuencia;

	private TEstadoEjecucion m_EstadoEjec;

	public CGestorAnimPeaton()
	{
		m_bOk = false;
	}

	public int Init()
	{
		int result = 0;
		BorraVars();
		m_bOk = true;
		return result;
	}

	public void End()
	{
		if (m_bOk)
		{
			LiberaVars();
			m_bOk = false;
		}
	}

	public void Run()
	{
		if (m_EstadoEjec == TEstadoEjecucion.STE_EJECUTANDO)
		{
			// The check runs before the decrement, so the first Run tests elapsed frame 0, and a
			// mark at frame 10 fires on the 11th call.
			if (m_uFli != 0 && CompruebaSecuenciaEstaEnMarcaDeTiempo(m_uSecActual))
			{
				PlaySonidoActual();
			}
			// Post-decrement: with a 30-frame sequence, the first Run sees 30 and the 31st call
			// sees 0, which sets STE_CUMPLIDO and leaves the counter at -1.
			if (m_iNumFramesSecuencia-- == 0)
			{
				m_EstadoEjec = TEstadoEjecucion.STE_CUMPLIDO;
			}
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public int Attach(CBicho pBicho)
	{
		m_pBicho = pBicho;
		return 0;
	}

	public void Detach()
	{
		m_pBicho = null;
	}

	public void QuitaSecuencia()
	{
		m_pBicho.Anim_QuitaSecLibre();
		m_EstadoEjec = TEstadoEjecucion.STE_SEC_QUITADA;
	}

	public void PonSecuencia(uint NumSec)
	{
		m_uSecActual = NumSec;
		// If the creature lacks the sequence, the state goes straight to STE_CUMPLIDO and the
		// previous countdown is kept.
		m_EstadoEjec = (m_pBicho.Anim_TieneSecuencia(m_uSecActual) ? TEstadoEjecucion.STE_EJECUTANDO : TEstadoEjecucion.STE_CUMPLIDO);
		if (m_EstadoEjec == TEstadoEjecucion.STE_EJECUTANDO)
		{
			m_pBicho.Anim_SetSecLibre(m_uSecActual, -1f, 1f);
			m_iNumFramesSecuencia = GetNumFramesSecuencia(m_uSecActual);
		}
	}

	public void PonSecuencia(Sequence NumSec)
	{
		PonSecuencia((uint)NumSec);
	}

	public void PonSecuenciaConSonido(uint NumSec, uint uFli, float fVolumen)
	{
		PonSecuencia(NumSec);
		SetSonidoActual(uFli, fVolumen);
		// Without a time mark the sound plays at once; otherwise it stays pending until Run
		// reaches the mark.
		if (!TestTieneMarcaDeTiempo(m_uSecActual))
		{
			PlaySonidoActual();
		}
	}

	public int GetNumFramesSecuencia(uint NumSec)
	{
		return m_pBicho.Anim_GetLongitudSecuencia(NumSec);
	}

	public bool CompruebaSecuenciaEstaEnMarcaDeTiempo(uint NumSec, string pszNombreMarca = null)
	{
		// The elapsed frame (length minus remaining) must equal the mark's frame exactly, so a
		// skipped frame misses the mark.
		if (GetNumFramesSecuencia(NumSec) - m_iNumFramesSecuencia != GetFrameMarcaDeTiempo(NumSec, pszNombreMarca))
		{
			return false;
		}
		return true;
	}

	public bool CompruebaSecuenciaEstaEnFrame(uint NumSec, uint nFrame)
	{
		if (GetNumFramesSecuencia(NumSec) - m_iNumFramesSecuencia != (int)nFrame)
		{
			return false;
		}
		return true;
	}

	public int GetFrameMarcaDeTiempo(uint NumSec, string pszNombreMarca = null)
	{
		return (int)m_pBicho.Anim_GetFrameMarcaTiempo(NumSec, pszNombreMarca);
	}

	public bool TestTieneMarcaDeTiempo(uint uSec)
	{
		return m_pBicho.Anim_TieneMarcaTiempo(uSec);
	}

	public bool TestTieneEstaMarcaDeTiempoEnConcreto(uint uSec, string pszNombreMarca)
	{
		// A frame lookup that returns uint.MaxValue is treated as a missing mark.
		if (!m_pBicho.Anim_TieneMarcaTiempo(uSec) || m_pBicho.Anim_GetFrameMarcaTiempo(uSec, pszNombreMarca) == uint.MaxValue)
		{
			return false;
		}
		return true;
	}

	public void GetPosRelativaASecuencia(uint NumSec, ref TVectorCyl pVec)
	{
		m_pBicho.Anim_GetPosRelGenSecuencia(NumSec, ref pVec);
	}

	public TVectorCyl GetPosRelativaASecuencia(uint NumSec)
	{
		TVectorCyl resultado = default(TVectorCyl);
		m_pBicho.Anim_GetPosRelGenSecuencia(NumSec, ref resultado);
		return resultado;
	}

	public TAngulo GetAnguloRelativoASecuencia(uint NumSec)
	{
		return m_pBicho.Anim_GetAngGenSecuencia(NumSec);
	}

	public void ActivaFramesRepresentativos(uint NumSec)
	{
		m_pBicho.Anim_ActivaFramesRepresentativos((int)NumSec);
	}

	public void EnganchaBichoParaAnimacion(CBicho pBichoAEnganchar)
	{
		m_pBicho.Anim_Engancha(pBichoAEnganchar);
	}

	public void DesenganchaBicho()
	{
		m_pBicho.Anim_Desengancha();
	}

	public TEstadoEjecucion GetEstado()
	{
		return m_EstadoEjec;
	}

	public int Serialise(ISavRW _pRW)
	{
		int result = 0;
		if (_pRW.IsReading())
		{
			// Reading clears all fields first, so a saved m_bOk of false leaves the defaults in
			// place.
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_pBicho = _pRW.savPtr(m_pBicho);
			m_uSecActual = _pRW.savType(m_uSecActual);
			m_uFli = _pRW.savType(m_uFli);
			m_fVol = _pRW.savType(m_fVol);
			m_iNumFramesSecuencia = _pRW.savType(m_iNumFramesSecuencia);
			// The state is stored as a single byte, so the enum values must stay within 0 to 255.
			m_EstadoEjec = (TEstadoEjecucion)_pRW.savType((byte)m_EstadoEjec);
		}
		return result;
	}

	private void BorraVars()
	{
		m_uSecActual = uint.MaxValue;
		m_uFli = 0u;
		m_fVol = 1E+08f;
		m_iNumFramesSecuencia = -1;
		m_pBicho = null;
		m_EstadoEjec = TEstadoEjecucion.STE_CUMPLIDO;
	}

	private void LiberaVars()
	{
	}

	private void SetSonidoActual(uint uFli, float fVol)
	{
		m_uFli = uFli;
		m_fVol = fVol;
	}

	private void PlaySonidoActual()
	{
		PrimSonidos.PlaySonidoFisicoYLogico(m_uFli, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho, m_fVol);
		// Clearing the id here makes each PonSecuenciaConSonido call play its sound at most once.
		m_uFli = 0u;
	}
}
