/// <summary>
/// Times one weapon's firing cycle as a state machine driven by ticks. Disparo records the weapon
/// and starts aiming. Each Run first counts down the reload timer and then advances the current
/// state, from ST_APUNTANDO through ST_PREDISPARO to ST_DISPARANDO and back to ST_PREPARADO. On
/// that last step the reload timer is loaded with the weapon's reload time. Per-weapon durations
/// come from the private lookup methods, which use the class constants or the global parameters;
/// the TTiempo setting chooses a short, medium or long aiming time for the weapons that have them.
/// Serialise stores every timer so a cycle can resume partway through, while Init and End only set
/// the OK flag that controls what it stores.
/// </summary>
public class CTiemposDisparador
{
	/// <summary>
	/// Durations are counted in Run calls; each Run takes one tick off the active timer.
	/// </summary>
	private const uint ARMASTANDARD_TEMP_DISPARANDO = 4;
	
	private const uint METRALLETA_TEMP_RECARGANDO = 3;
	private const uint METRALLETA_TEMP_APUNTANDO_CORTO		= 5;
	private const uint METRALLETA_TEMP_APUNTANDO_MEDIO		= 20;
	private const uint METRALLETA_TEMP_APUNTANDO_LARGO		= 35;
	private const uint METRALLETA_TEMP_DISPARANDO = 8;
	
	/// <summary>
	/// With zero aiming time and no reload pending, the sniper rifle skips aiming and predisparo
	/// and reaches ST_DISPARANDO inside the Disparo call itself.
	/// </summary>
	private const uint RIFLEFRANCO_TEMP_APUNTANDO = 0;
	private const uint RIFLEFRANCO_TEMP_RECARGANDO = 0;

	private const uint BAZOOKA_TEMP_APUNTANDO = 35;
	private const uint BAZOOKA_TEMP_RECARGANDO = 30;

	private const uint ARPON_TEMP_APUNTANDO = 20;
	private const uint ARPON_TEMP_RECARGANDO = 30;
	
	public enum TEstado
	{
		ST_PREPARADO = 0,
		ST_APUNTANDO,
		ST_PREDISPARO,
		ST_DISPARANDO,
	}
	
	public enum TTiempo
	{
		TM_NULO = 0,
		TM_CORTO,
		TM_MEDIO,
		TM_LARGO,
	}
	
	private	bool					m_bOk;
	private TEstado					m_uEstado;
	
	private IdArma.Val				m_idArma;
	
	/// <summary>
	/// Aiming-time category used by the predisparo lookups; BorraVars sets it to TM_MEDIO.
	/// </summary>
	private TTiempo					m_uTiempoPredisparo;
	
	/// <summary>
	/// Counts down on every Run whatever the state, so reloading overlaps aiming; it is loaded only
	/// when ST_DISPARANDO ends.
	/// </summary>
	private uint					m_uTemporizadorRecargando;
	private uint					m_uTemporizadorDisparando;
	private uint					m_uTemporizadorApuntando;
	private uint					m_uTemporizadorPredisparo;	
	
	public CTiemposDisparador()
	{
		BorraVars();
	}
	
	/// <summary>
	/// Only marks the object as usable; Serialise stores the state fields only while this flag is
	/// set.
	/// </summary>
	public int	Init()
	{
		m_bOk = true;
		
		return (0);
	}

	public void BorraVars()
	{
		m_bOk = false;
		
		m_idArma = IdArma.Val.ARMA_NULO;

		m_uEstado = TEstado.ST_PREPARADO;
		
		m_uTiempoPredisparo = TTiempo.TM_MEDIO;
		
		m_uTemporizadorRecargando = 0;
		m_uTemporizadorDisparando = 0;
		m_uTemporizadorApuntando = 0;
		m_uTemporizadorPredisparo = 0;
	}
	
	public void LiberaVars()
	{
	}
		
	public bool IsOk()
	{
		return (m_bOk);
	}
	
	public void End()
	{
		LiberaVars();
		
		m_bOk = false;	//INDICAMOS QUE LAS VARIABLES TAMPOCO ESTÁN OK
	}
	
// Funciones de control

	public void Disparo(IdArma.Val idArma)
	{
		// Disparo does not check the current state, so a call made mid-shot restarts the cycle at
		// aiming with the new weapon.
		m_idArma = idArma;
		
		PonST_Apuntando();
	}
	
// Play

	public void Run()
	{
		// Reload is decremented before the state step, so a reload set when ST_DISPARANDO ends
		// starts counting on the next Run.
		RunRecarga();
		
		RunEstados();
	}
	
	public TEstado GetEstado()
	{
		return (m_uEstado);
	}
	
	/// <summary>
	/// This value is read by the next Disparo and again on entering predisparo. A change between
	/// those two points alters the predisparo length but not the aiming time already computed.
	/// </summary>
	public void SetTiempoPreparandoApuntar(CTiemposDisparador.TTiempo uTiempoPreparandoApuntar)
	{
		m_uTiempoPredisparo = uTiempoPreparandoApuntar;
	}
	
	public TTiempo GetTiempoPreparandoApuntar()
	{
		return (m_uTiempoPredisparo);
	}
	
	public bool EstaRecargando()
	{
		return ((m_uTemporizadorRecargando != 0) ? true : false);
	}
	
// Serializacion
	public virtual int Serialise(ISavRW	_pRW)
	{
		if (_pRW.IsReading())
		{
			// Clearing first means fields that are not read, because the stored flag is false,
			// keep the idle defaults.
			BorraVars();
		}
		
		// The flag goes first and decides whether the other fields follow; an object that is not
		// OK stores only this flag.
		m_bOk				= _pRW.savType(m_bOk);

		if (m_bOk)
		{
			// Enums are stored as single bytes. This field order is the save layout, and reading
			// and writing share it through the same savType calls.
			m_uEstado = (TEstado)_pRW.savType((byte)m_uEstado);

			m_idArma = (IdArma.Val)_pRW.savType((byte)m_idArma);
		
			m_uTiempoPredisparo = (TTiempo)_pRW.savType((byte)m_uTiempoPredisparo);
			
			m_uTemporizadorRecargando = _pRW.savType(m_uTemporizadorRecargando);
			m_uTemporizadorDisparando = _pRW.savType(m_uTemporizadorDisparando);
			m_uTemporizadorApuntando = _pRW.savType(m_uTemporizadorApuntando);
			m_uTemporizadorPredisparo = _pRW.savType(m_uTemporizadorPredisparo);
		}
		
		return (0);
	}
	
	private void RunRecarga()
	{
		if (m_uTemporizadorRecargando != 0)
		{
			m_uTemporizadorRecargando--;
		}
	}
	
	private void RunEstados()
	{
		switch (m_uEstado)
		{
			case TEstado.ST_PREPARADO:	RunST_Preparado();	break;
			case TEstado.ST_APUNTANDO:	RunST_Apuntando();	break;
			case TEstado.ST_PREDISPARO:	RunST_Predisparo();	break;
			case TEstado.ST_DISPARANDO:	RunST_Disparando();	break;
		}
	}
	
// Control
	
	private void PonST_Preparado()
	{
		m_uEstado = TEstado.ST_PREPARADO;
	}
	
	private void PonST_Apuntando()
	{
		//No ponemos en apuntar si esta recargando
		uint uTemporizador = GetTiempoPredisparo(m_idArma, m_uTiempoPredisparo);
		// Aiming waits only for the part of the remaining reload that the predisparo time does not
		// cover. For example, a reload of 10 and a predisparo of 4 give 6 ticks of aiming. A
		// bazooka with a reload of 30 and a predisparo of 35 gives -5, so it goes straight to
		// predisparo. Casting to int keeps the difference signed.
		int nTemporizador = ((int)m_uTemporizadorRecargando - (int)uTemporizador); 
		if (nTemporizador <= 0)
		{
			m_uTemporizadorApuntando = 0;	
			// Jumping straight to predisparo means a weapon with no waits can be in ST_DISPARANDO
			// by the end of this same call.
			EndST_Apuntando();
		}
		else
		{
			m_uTemporizadorApuntando = (uint)nTemporizador;
			m_uEstado = TEstado.ST_APUNTANDO;
		}
	}
	
	private void PonST_Disparando()
	{
		m_uTemporizadorDisparando = GetTiempoDisparando(m_idArma);
		m_uEstado = TEstado.ST_DISPARANDO;
	}
	
	private void PonST_Predisparo()
	{
		//Asignamos. Y si el temporizador es 0, hacemos como si ya hubiera acabado el preparado (Evitamos el frame retardado)
		m_uTemporizadorPredisparo = GetTiempoPredisparo(m_idArma, m_uTiempoPredisparo);
		if (m_uTemporizadorPredisparo == 0)
		{
			EndST_Predisparo();
		}
		else
		{
			m_uEstado = TEstado.ST_PREDISPARO;
		}
	}
	
	private void RunST_Preparado()
	{
	}
	
	/// <summary>
	/// A timer of n keeps the state for n+1 Runs: n decrements, then one more Run that moves to the
	/// next state.
	/// </summary>
	private void RunST_Apuntando()
	{
		//Tiempo apuntando ARMAS
		if (m_uTemporizadorApuntando == 0)
		{
			EndST_Apuntando();
		}
		else
		{
			m_uTemporizadorApuntando--;
		}
	}

	/// <summary>
	/// The same n+1 timing applies here; a weapon missing from GetTiempoDisparando gets 0 and
	/// leaves after one Run.
	/// </summary>
	private void RunST_Disparando()
	{
		if (m_uTemporizadorDisparando == 0)
		{
			EndST_Disparando();
		}
		else
		{
			m_uTemporizadorDisparando--;
		}
	}
	
	private void RunST_Predisparo()
	{
		if (m_uTemporizadorPredisparo == 0)
		{
			EndST_Predisparo();
		}
		else
		{
			m_uTemporizadorPredisparo--;
		}
	}
	
	private void EndST_Preparado()
	{
		PonST_Apuntando();
	}
	
	private void EndST_Apuntando()
	{
		PonST_Predisparo();
	}
	
	private void EndST_Disparando()
	{
		PonST_Preparado();
	
		// The reload is loaded after returning to ST_PREPARADO. EstaRecargando reports it until it
		// reaches zero, and a later Disparo subtracts the predisparo time from it.
		m_uTemporizadorRecargando = GetTiempoRecargando(m_idArma);
	}
	
	private void EndST_Predisparo()
	{
		PonST_Disparando();
	}
	
	private uint GetTiempoDisparando(IdArma.Val _anIdArma)
	{
		//Switch de los tiempos del ARMA //DISPARANDO
		uint uTemp = 0;

		// Unlisted weapons, including ARMA_NULO, get 0 ticks; only ARMA_ALEMAN_Z gets the 8-tick
		// burst.
		switch (_anIdArma)
		{
			case IdArma.Val.ARMA_ALEMAN_Z:					uTemp = METRALLETA_TEMP_DISPARANDO;	break;

			case IdArma.Val.ARMA_ALEMAN_PISTOLA:
			case IdArma.Val.ARMA_COMANDO_PISTOLAS:
			case IdArma.Val.ARMA_ALEMAN_FUSIL:
			case IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO:
			case IdArma.Val.ARMA_ALEMAN_ARPON:
			case IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO:

			case IdArma.Val.ARMA_ALIADO_FUSIL:
			case IdArma.Val.ARMA_ALIADO_PISTOLA:
			case IdArma.Val.ARMA_ALIADO_ARPON:
			case IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO:
			case IdArma.Val.ARMA_ALIADO_BAZOOKA:

			case IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA:
			case IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL:

			case IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO:
			case IdArma.Val.ARMA_CHUSMA_PISTOLA:
			case IdArma.Val.ARMA_CHUSMA_FUSIL:
			case IdArma.Val.ARMA_CHUSMA_BAZOOKA:
			case IdArma.Val.ARMA_CHUSMA_ARPON:
			case IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO:
			case IdArma.Val.ARMA_CHUSMA_METRALLETA:
				uTemp = ARMASTANDARD_TEMP_DISPARANDO;	break;

		}
		
		return (uTemp);
	}

	private uint GetTiempoRecargando(IdArma.Val _anIdArma)
	{
		//Switch de los tiempos del ARMA //RECARGANDO
		uint uTemp = 0;
		
		// Unlisted weapons reload in 0 ticks. ARMA_ALIADO_FUSIL is grouped with the sniper rifles
		// and also gets 0.
		switch (_anIdArma)
		{
			case IdArma.Val.ARMA_ALEMAN_Z:					//ESTE TIEMPO SE USA EN DISPARANDO, AQUÍ EL DE RECARGA JUNTO AL DE CHUSMA
			case IdArma.Val.ARMA_CHUSMA_METRALLETA:
				uTemp = METRALLETA_TEMP_RECARGANDO;	break;

			case IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO:
			case IdArma.Val.ARMA_ALIADO_FUSIL:
			case IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO:
				uTemp = RIFLEFRANCO_TEMP_RECARGANDO;	break;

			case IdArma.Val.ARMA_ALEMAN_PISTOLA:
			case IdArma.Val.ARMA_COMANDO_PISTOLAS:
			case IdArma.Val.ARMA_ALIADO_PISTOLA:
			case IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA:
			case IdArma.Val.ARMA_CHUSMA_PISTOLA:
				// Pistol and rifle reload times are read from the global parameters each time a
				// shot ends.
				uTemp = (uint)Globals.g_pParametrosGlobales.GetPistolaNumTicksRecargando();	break;

			case IdArma.Val.ARMA_ALEMAN_FUSIL:
			case IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL:
			case IdArma.Val.ARMA_CHUSMA_FUSIL:
				uTemp = (uint)Globals.g_pParametrosGlobales.GetRifleNumTicksRecargando();	break;

			case IdArma.Val.ARMA_ALIADO_BAZOOKA:
			case IdArma.Val.ARMA_CHUSMA_BAZOOKA:
			case IdArma.Val.ARMA_ALEMAN_ARPON:
			case IdArma.Val.ARMA_ALIADO_ARPON:
			case IdArma.Val.ARMA_CHUSMA_ARPON:
			case IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO:
			case IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO:
			// Bazookas, harpoons and grenade launchers all share these 30 ticks.
			case IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO:
				//ESTE TIEMPO JUNTO CON EL PREPARADO PARA APUNTAR, SE USA AL DISPARAR TAMBIÉN
				uTemp = 30;	break;
		}

		return (uTemp);	
	}
	
	/// <summary>
	/// Grenade launchers use the bazooka's aiming time. Unlisted weapons get 0, so they have no
	/// predisparo wait.
	/// </summary>
	private uint GetTiempoPredisparo(IdArma.Val _anIdArma, TTiempo Tiempo)
	{
		uint uTemp = 0;
		
		switch (_anIdArma)
		{
			case IdArma.Val.ARMA_ALIADO_FUSIL:
			case IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO:
			case IdArma.Val.ARMA_CHUSMA_RIFLEFRANCO:
				uTemp = GetTiempoPredisparoRifleFranco(Tiempo);
				break;

			case IdArma.Val.ARMA_ALEMAN_Z:
			case IdArma.Val.ARMA_CHUSMA_METRALLETA:
				uTemp = GetTiempoPredisparoMetralleta(Tiempo);
				break;

			case IdArma.Val.ARMA_ALEMAN_PISTOLA:
			case IdArma.Val.ARMA_COMANDO_PISTOLAS:
			case IdArma.Val.ARMA_ALIADO_PISTOLA:
			case IdArma.Val.ARMA_ALIADOSCRIPT_PISTOLA:
			case IdArma.Val.ARMA_CHUSMA_PISTOLA:
				uTemp = GetTiempoPredisparoPistola(Tiempo);
				break;

			case IdArma.Val.ARMA_ALEMAN_FUSIL:
			case IdArma.Val.ARMA_ALIADOSCRIPT_FUSIL:
			case IdArma.Val.ARMA_CHUSMA_FUSIL:
				uTemp = GetTiempoPredisparoFusil(Tiempo);
				break;

			case IdArma.Val.ARMA_ALIADO_BAZOOKA:
			case IdArma.Val.ARMA_CHUSMA_BAZOOKA:
				uTemp = GetTiempoPredisparoBazooka(Tiempo);
				break;

			case IdArma.Val.ARMA_ALEMAN_ARPON:
			case IdArma.Val.ARMA_ALIADO_ARPON:
			case IdArma.Val.ARMA_CHUSMA_ARPON:
				uTemp = GetTiempoPredisparoArpon(Tiempo);
				break;

			case IdArma.Val.ARMA_ALEMAN_GRANADA_GRANADERO:
			case IdArma.Val.ARMA_ALIADO_GRANADA_GRANADERO:
			case IdArma.Val.ARMA_CHUSMA_GRANADA_GRANADERO:
				uTemp = GetTiempoPredisparoBazooka(Tiempo);
				break;
		}
		
		return(uTemp);
	}

	/// <summary>
	/// TM_NULO gives 0 and skips predisparo; the other categories read the global parameters on
	/// every call.
	/// </summary>
	private uint GetTiempoPredisparoPistola(TTiempo Tiempo)
	{
		uint uTemp = 0;

		switch (Tiempo)
		{
			case TTiempo.TM_NULO:		uTemp = 0; break;
			case TTiempo.TM_CORTO:	uTemp = (uint)Globals.g_pParametrosGlobales.GetPistolaNumTicksPreparandoApuntarTCorto(); break;
			case TTiempo.TM_MEDIO:	uTemp = (uint)Globals.g_pParametrosGlobales.GetPistolaNumTicksPreparandoApuntarTMedio(); break;
			case TTiempo.TM_LARGO:	uTemp = (uint)Globals.g_pParametrosGlobales.GetPistolaNumTicksPreparandoApuntarTLargo(); break;
		}
		
		return (uTemp);
	}

	private uint GetTiempoPredisparoFusil(TTiempo Tiempo)
	{
		uint uTemp = 0;

		switch (Tiempo)
		{
			case TTiempo.TM_NULO:		uTemp = 0; break;
			case TTiempo.TM_CORTO:	uTemp = (uint)Globals.g_pParametrosGlobales.GetRifleNumTicksPreparandoApuntarTCorto(); break;
			case TTiempo.TM_MEDIO:	uTemp = (uint)Globals.g_pParametrosGlobales.GetRifleNumTicksPreparandoApuntarTMedio(); break;
			case TTiempo.TM_LARGO:	uTemp = (uint)Globals.g_pParametrosGlobales.GetRifleNumTicksPreparandoApuntarTLargo(); break;
		}
		
		return (uTemp);
	}

	/// <summary>
	/// Fixed values of 5, 20 and 35 ticks for short, medium and long.
	/// </summary>
	private uint GetTiempoPredisparoMetralleta(TTiempo Tiempo)
	{
		uint uTemp = 0;

		switch (Tiempo)
		{
			case TTiempo.TM_NULO:		uTemp = 0; break;
			case TTiempo.TM_CORTO:	uTemp = METRALLETA_TEMP_APUNTANDO_CORTO; break;
			case TTiempo.TM_MEDIO:	uTemp = METRALLETA_TEMP_APUNTANDO_MEDIO; break;
			case TTiempo.TM_LARGO:	uTemp = METRALLETA_TEMP_APUNTANDO_LARGO; break;
		}
		
		return (uTemp);
	}	

	/// <summary>
	/// Ignores the category and always returns 0.
	/// </summary>
	private uint GetTiempoPredisparoRifleFranco(TTiempo Tiempo)
	{
		return (RIFLEFRANCO_TEMP_APUNTANDO);
	}
	
	/// <summary>
	/// Ignores the category and always returns 35 ticks.
	/// </summary>
	private uint GetTiempoPredisparoBazooka(TTiempo Tiempo)
	{
		return (BAZOOKA_TEMP_APUNTANDO);
	}

	/// <summary>
	/// Ignores the category and always returns 20 ticks.
	/// </summary>
	private uint GetTiempoPredisparoArpon(TTiempo Tiempo)
	{
		return (ARPON_TEMP_APUNTANDO);
	}
}
