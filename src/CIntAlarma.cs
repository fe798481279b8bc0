
/// <summary>
/// Runs an alarm. Switching it on sends a message to each light creature listed under LUCES and
/// starts a looping global sound at full volume. After a wait, the volume falls along a linear ramp
/// to 40%. Run, called once per tick, steps through three states: off, on and fading. A timed
/// activation counts down and then starts a fade of TIEMPO_FADEOUT_SONIDO ticks, after which the
/// real shutdown messages the lights and stops the sound. Light references are resolved from tokens
/// before the first run and after loading.
/// </summary>
public class CIntAlarma : ISavRWSerialise
{
	private const uint EST_APAGADA = 0u;

	private const uint EST_ENCENDIDA = 1u;

	private const uint EST_APAGANDO = 2u;

	private const string MSBKEY_LISTA_LUCES = "LUCES";

	private const string MSBKEY_TIEMPO_DEFECTO = "TIEMPO";

	private const string MSBKEY_NOMBRE = "NOMBRE";

	/// <summary>
	/// Tick count used by ActivarConTiempoDefault when the TIEMPO key is absent.
	/// </summary>
	private const int TIEMPO_DEFECTO = 500;

	private const int TIEMPO_FADEOUT_SONIDO = 50;

	private const uint TIEMPO_BAJANDO_VOLUMEN = 75u;

	/// <summary>
	/// Ticks spent at full volume before the ramp starts; the ramp then lasts
	/// TIEMPO_BAJANDO_VOLUMEN ticks.
	/// </summary>
	private const uint TIEMPO_DE_ESPERA_PARA_BAJAR_VOLUMEN = 125u;

	private bool m_bOk;

	private bool m_bConTiempo;

	private int m_iTiempo;

	private int m_iTiempoDefecto;

	private uint m_uCantLuces;

	/// <summary>
	/// One of EST_APAGADA, EST_ENCENDIDA or EST_APAGANDO.
	/// </summary>
	private uint m_uEstado;

	private uint m_uIdSonido;

	private string m_sNombre;

	private TBichoToken[] m_paLuces;

	/// <summary>
	/// When false the sound plays at zero volume, but m_fVolumenActual still tracks the intended
	/// level, so turning sound back on restores that level.
	/// </summary>
	private bool m_bSonidoActivado;

	private float m_fVolumenActual;

	private uint m_uTiempoTranscurrido;

	private bool m_bVolumenBajadoYa;

	private bool m_bVolumenEstaBajando;

	private float m_fVolumenFinal;

	private float m_fDiferencialVolumen;

	public CIntAlarma()
	{
		m_bOk = false;
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public int Init(CMsb pMsb)
	{
		End();
		int piErr = 0;
		BorraVars();
		if (pMsb != null)
		{
			CMsb cMsb = pMsb.FindKey("LUCES");
			// Without a LUCES key or its entries, m_paLuces stays null and the count stays 0, so
			// every light loop is skipped.
			if (cMsb != null && cMsb.GetNumIndexed() > 0)
			{
				m_uCantLuces = (uint)cMsb.GetNumIndexed();
				m_paLuces = Arrays.NewArray<TBichoToken>(m_uCantLuces);
				for (uint i = 0u; i < m_uCantLuces; i++)
				{
					string str = cMsb.GetByIndex((int)i).GetStr();
					m_paLuces[i].SetToken(str);
				}
			}
			m_iTiempoDefecto = pMsb.FindKeyedInt("TIEMPO", TIEMPO_DEFECTO);
			// NOMBRE is required; if the lookup sets piErr, the name is not stored and the alarm
			// is not ok.
			string nombre = pMsb.FindKeyedStr_OBL("NOMBRE", ref piErr);
			if (piErr == 0)
			{
				m_sNombre = nombre;
			}
		}
		m_bOk = piErr == 0;
		return piErr;
	}

	public void End()
	{
		if (IsOk())
		{
			// Any state other than off is shut down at once, without a fade.
			if (m_uEstado != 0u)
			{
				DesactivarDeVerdad();
			}
			m_bOk = false;
			LiberaVars();
		}
	}

	public void Run()
	{
		switch (m_uEstado)
		{
		case EST_ENCENDIDA:
		{
			// One counter serves two phases: it first counts the wait, then is reset to 0 to count
			// the ramp.
			m_uTiempoTranscurrido++;
			if (!m_bVolumenBajadoYa)
			{
				if (m_bVolumenEstaBajando)
				{
					if (m_uTiempoTranscurrido >= TIEMPO_BAJANDO_VOLUMEN)
					{
						SetVolumen(m_fVolumenFinal);
						m_bVolumenEstaBajando = false;
						m_bVolumenBajadoYa = true;
					}
					else
					{
						// Example: the step is 0.6/75 = 0.008. At tick 25 the volume is
						// (75-25)*0.008+0.4 = 0.8, and at tick 75 it is set to exactly 0.4.
						float fVolumen2 = (TIEMPO_BAJANDO_VOLUMEN - m_uTiempoTranscurrido) * m_fDiferencialVolumen + m_fVolumenFinal;
						SetVolumen(fVolumen2);
					}
				}
				else if (m_uTiempoTranscurrido > TIEMPO_DE_ESPERA_PARA_BAJAR_VOLUMEN)
				{
					m_uTiempoTranscurrido = 0u;
					m_bVolumenEstaBajando = true;
					float volumenInicial = 1f;
					m_fVolumenFinal = 0.4f * volumenInicial;
					m_fDiferencialVolumen = (volumenInicial - m_fVolumenFinal) / 75f;
				}
			}
			// Only timed activations count down, and reaching zero starts the fade rather than
			// stopping outright.
			if (m_bConTiempo)
			{
				m_iTiempo--;
				if (m_iTiempo <= 0)
				{
					Desactivar();
				}
			}
			break;
		}
		case EST_APAGANDO:
		{
			m_iTiempo--;
			// Fades linearly from m_fVolumenFinal to 0 over 50 ticks; for example, 25 ticks left
			// gives half of m_fVolumenFinal.
			float fVolumen = m_iTiempo / 50f * m_fVolumenFinal;
			SetVolumen(fVolumen);
			if (m_iTiempo <= 0)
			{
				DesactivarDeVerdad();
			}
			break;
		}
		}
	}

	public void Activar(int iTiempo)
	{
		// If the alarm is already on, ActivarDeVerdad does nothing, so a repeat call only restarts
		// the countdown.
		m_iTiempo = iTiempo;
		ActivarDeVerdad();
		m_bConTiempo = true;
	}

	public void ActivarConTiempoDefault()
	{
		Activar(m_iTiempoDefecto);
	}

	public void Activar()
	{
		// Clears the timer flag, so the alarm stays on until Desactivar is called.
		m_bConTiempo = false;
		ActivarDeVerdad();
	}

	public void Desactivar()
	{
		// Only starts the fade; lights and sound are stopped later by Run, or at once by End or a
		// new activation.
		m_uEstado = EST_APAGANDO;
		m_iTiempo = TIEMPO_FADEOUT_SONIDO;
	}

	public bool EstaActivada()
	{
		return m_uEstado == 1;
	}

	public void SetSonidoActivado(bool bActivarSonido)
	{
		m_bSonidoActivado = bActivarSonido;
		SetVolumen(m_fVolumenActual);
	}

	public int GetTiempoRestante()
	{
		return m_iTiempo;
	}

	public string GetNombreString()
	{
		return m_sNombre;
	}

	public void PostCargaBichos()
	{
		BuscaPunterosBichos();
	}

	public void AntesPrimerRun()
	{
		BuscaPunterosBichos();
	}

	public int Serialise(ISavRW _pRW)
	{
		m_bOk = _pRW.savType(m_bOk);
		m_bConTiempo = _pRW.savType(m_bConTiempo);
		m_iTiempo = _pRW.savType(m_iTiempo);
		m_iTiempoDefecto = _pRW.savType(m_iTiempoDefecto);
		m_uCantLuces = _pRW.savType(m_uCantLuces);
		m_uEstado = _pRW.savType(m_uEstado);
		m_uIdSonido = _pRW.savType(m_uIdSonido);
		m_paLuces = _pRW.savSerialiseArray(m_paLuces);
		m_sNombre = _pRW.savStandardSerialise(m_sNombre);
		m_bSonidoActivado = _pRW.savType(m_bSonidoActivado);
		m_fVolumenActual = _pRW.savType(m_fVolumenActual);
		m_uTiempoTranscurrido = _pRW.savType(m_uTiempoTranscurrido);
		m_bVolumenBajadoYa = _pRW.savType(m_bVolumenBajadoYa);
		m_bVolumenEstaBajando = _pRW.savType(m_bVolumenEstaBajando);
		m_fVolumenFinal = _pRW.savType(m_fVolumenFinal);
		m_fDiferencialVolumen = _pRW.savType(m_fDiferencialVolumen);
		return 0;
	}

	private void LiberaVars()
	{
		m_paLuces = null;
		m_sNombre = "";
	}

	private void BorraVars()
	{
		m_bConTiempo = false;
		m_iTiempo = 0;
		m_iTiempoDefecto = TIEMPO_DEFECTO;
		m_uIdSonido = 0u;
		m_uCantLuces = 0u;
		m_uEstado = EST_APAGADA;
		m_paLuces = null;
		m_sNombre = "";
		m_uTiempoTranscurrido = 0u;
		m_bVolumenBajadoYa = false;
		m_bVolumenEstaBajando = false;
		m_fVolumenFinal = 0f;
		m_fDiferencialVolumen = 0f;
		m_bSonidoActivado = true;
		m_fVolumenActual = 0f;
	}

	private void ActivarDeVerdad()
	{
		// Activating during the fade first completes the shutdown, so lights and sound restart
		// from the off state.
		if (m_uEstado == 2)
		{
			DesactivarDeVerdad();
		}
		if (m_uEstado != EST_ENCENDIDA)
		{
			m_uEstado = EST_ENCENDIDA;
			m_uTiempoTranscurrido = 0u;
			m_bVolumenBajadoYa = false;
			m_bVolumenEstaBajando = false;
			// Every activation turns sound back on, overriding an earlier
			// SetSonidoActivado(false).
			m_bSonidoActivado = true;
			for (uint i = 0u; i < m_uCantLuces; i++)
			{
				if (m_paLuces[i].pBicho != null)
				{
					m_paLuces[i].pBicho.RecibeMensaje(227, null);
				}
			}
			m_fVolumenActual = 1f;
			// SetVolumen and the stop call use the returned id; SetVolumen does nothing while the
			// id is 0.
			m_uIdSonido = PrimSonidos.PlaySonidoFisicoBucladoGlobal(Base.STR2FLI('A', 'L', 'R', 'M'), m_fVolumenActual, 0f);
		}
	}

	private void DesactivarDeVerdad()
	{
		m_uEstado = EST_APAGADA;
		m_bConTiempo = false;
		for (uint i = 0u; i < m_uCantLuces; i++)
		{
			if (m_paLuces[i].pBicho != null)
			{
				m_paLuces[i].pBicho.RecibeMensaje(226, null);
			}
		}
		PrimSonidos.StopSonidoFisicoBuclado(m_uIdSonido);
	}

	private void BuscaPunterosBichos()
	{
		for (uint i = 0u; i < m_uCantLuces; i++)
		{
			m_paLuces[i].BuscaPuntero(true);
		}
	}

	private void SetVolumen(float fVolumen)
	{
		if (m_uIdSonido != 0)
		{
			// When muted, 0 is sent to the sound but the requested level is kept.
			float fVolumen2 = (m_bSonidoActivado ? fVolumen : 0f);
			PrimSonidos.SetVolumenSonidoFisico(m_uIdSonido, fVolumen2);
			m_fVolumenActual = fVolumen;
		}
	}
}
