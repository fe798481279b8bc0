/*
 * Runs two of an ally's behaviour state machines: the zone-watch state STS_VIGILANDO_ZONA and the
 * independent mode MOD_INDEPENDIENTE. In the watch state the sub-states go from watching to
 * waiting, drawing, firing blanks and holstering, advanced by polling the shooter m_pDisparador.
 * In independent mode, Run_MOD_INDEPENDIENTE forwards each call to the current state's Run method,
 * and PonEnEstado methods enter new states. Entering a state goes through SetEstadoIn or
 * SetSubEstadoIn, which run the exit handlers of whatever is active before the new value is
 * stored. The exit handlers undo per-state setup such as targets, the posted flag and sound
 * listening, then reset the state to its NULO value.
 */
using System.Collections.Generic;

public partial class CAliadoScript : CCompor
{
	/// <summary>
	/// Starts drawing the weapon. SubRun_SSTS_VIG_DESENFUNDANDO then polls the shooter until it
	/// reports ST_CUMP_DESENFUNDA.
	/// </summary>
	private void PonEnSubEstado_SSTS_VIG_DESENFUNDANDO()
	{
		this.SetSubEstadoSc(CAliadoScript.TSubEstadoScript.SSTS_VIG_DESENFUNDANDO);
		if (this.m_pDisparador != null)
		{
			this.m_pDisparador.DesenfundaArma();
		}
		this.m_pBicho.SetApartable(true);
	}

	private void PonEnSubEstado_SSTS_VIG_DISPARANDO()
	{
		this.SetSubEstadoSc(CAliadoScript.TSubEstadoScript.SSTS_VIG_DISPARANDO);
		// Sets the burst size: one shot on one branch of the random draw, otherwise whatever
		// GetRandSigned(3, 1) returns. The first blank is fired here, so m_nDisparosQuedan counts
		// it too.
		if (this.m_pRandom.GetRandUnsigned(2u, 1u) != 1u)
		{
			this.m_nDisparosQuedan = this.m_pRandom.GetRandSigned(3, 1);
		}
		else
		{
			this.m_nDisparosQuedan = 1;
		}
		if (this.m_pDisparador != null)
		{
			this.m_pDisparador.DisparoFogueo();
		}
		this.m_pBicho.SetApartable(true);
	}

	private void PonEnSubEstado_SSTS_VIG_ENFUNDANDO()
	{
		this.SetSubEstadoSc(CAliadoScript.TSubEstadoScript.SSTS_VIG_ENFUNDANDO);
		if (this.m_pDisparador != null)
		{
			this.m_pDisparador.EnfundaArmaConAnimacion();
		}
		this.m_pBicho.SetApartable(true);
	}

	private void Run_STS_VIGILANDO_ZONA()
	{
		bool bSigueEnEstado = true;
		// A value of -1 means the watch has no time limit. Otherwise the counter drops by one per
		// call. At 0 the state ends only once no weapon sub-state (drawing, firing, holstering) is
		// active, so a burst under way is holstered before FinDeEstado.
		if (this.m_nTiempo_STS_VIGILANDO_ZONA != -1)
		{
			if (this.m_nTiempo_STS_VIGILANDO_ZONA == 0)
			{
				if (this.m_SubEstadoScript != CAliadoScript.TSubEstadoScript.SSTS_VIG_ENFUNDANDO && this.m_SubEstadoScript != CAliadoScript.TSubEstadoScript.SSTS_VIG_DISPARANDO && this.m_SubEstadoScript != CAliadoScript.TSubEstadoScript.SSTS_VIG_DESENFUNDANDO)
				{
					this.FinDeEstado();
					bSigueEnEstado = false;
				}
			}
			else
			{
				this.m_nTiempo_STS_VIGILANDO_ZONA--;
			}
		}
		// Sub-states advance only while the m_uFlagsChusma bit with value 2 is set and the state
		// did not just end above. The timer keeps counting either way.
		if ((this.m_uFlagsChusma & 2u) != 0u && bSigueEnEstado)
		{
			switch (this.m_SubEstadoScript)
			{
			case CAliadoScript.TSubEstadoScript.SSTS_VIG_VIGILANDO:
				this.SubRun_SSTS_VIG_VIGILANDO();
				break;
			case CAliadoScript.TSubEstadoScript.SSTS_VIG_ESPERANDO:
				this.SubRun_SSTS_VIG_ESPERANDO();
				break;
			case CAliadoScript.TSubEstadoScript.SSTS_VIG_DESENFUNDANDO:
				this.SubRun_SSTS_VIG_DESENFUNDANDO();
				break;
			case CAliadoScript.TSubEstadoScript.SSTS_VIG_DISPARANDO:
				this.SubRun_SSTS_VIG_DISPARANDO();
				break;
			case CAliadoScript.TSubEstadoScript.SSTS_VIG_ENFUNDANDO:
				this.SubRun_SSTS_VIG_ENFUNDANDO();
				break;
			}
		}
	}

	private void SubRun_SSTS_VIG_VIGILANDO()
	{
		// Germans in the zone start a short wait rather than an immediate draw.
		if (this.Pri_CompruebaHayAlemanesEnLaZona())
		{
			this.m_TipoTiempoEspera_STS_VIGILANDO_ZONA = CAliadoScript.TTiempoEspera.TIEMPO_ESPERA_CORTO;
			this.PonEnSubEstado_SSTS_VIG_ESPERANDO();
		}
	}

	private void SubRun_SSTS_VIG_ESPERANDO()
	{
		// Counts the wait down to 0, then checks the zone again. If Germans remain the weapon is
		// drawn; if none remain the ally goes back to watching.
		if (this.m_nTiempo_SSTS_VIG_ESPERANDO != 0)
		{
			this.m_nTiempo_SSTS_VIG_ESPERANDO--;
		}
		else if (this.Pri_CompruebaHayAlemanesEnLaZona())
		{
			this.PonEnSubEstado_SSTS_VIG_DESENFUNDANDO();
		}
		else
		{
			this.PonEnSubEstado_SSTS_VIG_VIGILANDO();
		}
	}

	private void SubRun_SSTS_VIG_DESENFUNDANDO()
	{
		if (this.m_pDisparador != null)
		{
			CGestorDisparador.TEstado estado = this.m_pDisparador.GetEstado();
			// The draw has finished, so firing begins; PonEnSubEstado_SSTS_VIG_DISPARANDO fires
			// the first blank.
			if (estado == CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA)
			{
				this.PonEnSubEstado_SSTS_VIG_DISPARANDO();
			}
		}
	}

	private void SubRun_SSTS_VIG_DISPARANDO()
	{
		if (this.m_pDisparador != null)
		{
			CGestorDisparador.TEstado estado = this.m_pDisparador.GetEstado();
			// Acts only once the current blank has finished, whether it succeeded or failed.
			if (estado == CGestorDisparador.TEstado.ST_CUMPLIDO || estado == CGestorDisparador.TEstado.ST_FALLADO)
			{
				// An expired zone timer cuts the burst short and holsters. Once holstering ends,
				// the sub-state leaves the weapon group and Run_STS_VIGILANDO_ZONA can call
				// FinDeEstado.
				if (this.m_nTiempo_STS_VIGILANDO_ZONA == 0 && this.m_nTiempo_STS_VIGILANDO_ZONA != -1)
				{
					this.PonEnSubEstado_SSTS_VIG_ENFUNDANDO();
				}
				else
				{
					// Example: if the burst was set to 3, one shot was fired on entry. After it
					// the count is 2, so another shot is fired, then 1, so a third, then 0, so the
					// burst stops. A further shot is fired only while Germans are still in the
					// zone.
					this.m_nDisparosQuedan--;
					if (this.m_nDisparosQuedan > 0)
					{
						if (this.Pri_CompruebaHayAlemanesEnLaZona())
						{
							this.m_pDisparador.DisparoFogueo();
							return;
						}
					}
					// The burst is over or the zone is empty. Outside EL_NORMAL posture the weapon
					// is holstered first. In EL_NORMAL the ally goes straight to a normal wait
					// with the weapon drawn, and that wait can lead back to drawing.
					if (this.m_pBicho.GetGEL().GetEstadoLogico() != CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
					{
						this.PonEnSubEstado_SSTS_VIG_ENFUNDANDO();
					}
					else
					{
						this.m_TipoTiempoEspera_STS_VIGILANDO_ZONA = CAliadoScript.TTiempoEspera.TIEMPO_ESPERA_NORMAL;
						this.PonEnSubEstado_SSTS_VIG_ESPERANDO();
					}
				}
			}
		}
	}

	private void SubRun_SSTS_VIG_ENFUNDANDO()
	{
		if (this.m_pDisparador != null)
		{
			CGestorDisparador.TEstado estado = this.m_pDisparador.GetEstado();
			// After holstering, Germans still in the zone mean a normal wait; otherwise the ally
			// goes back to watching.
			if (estado == CGestorDisparador.TEstado.ST_CUMP_ENFUNDA)
			{
				if (this.Pri_CompruebaHayAlemanesEnLaZona())
				{
					this.m_TipoTiempoEspera_STS_VIGILANDO_ZONA = CAliadoScript.TTiempoEspera.TIEMPO_ESPERA_NORMAL;
					this.PonEnSubEstado_SSTS_VIG_ESPERANDO();
				}
				else
				{
					this.PonEnSubEstado_SSTS_VIG_VIGILANDO();
				}
			}
		}
	}

	/// <summary>
	/// The current sub-state's and state's exit handlers run, in that order, before the mode is set
	/// and the new state stored.
	/// </summary>
	private void SetEstadoIn(CAliadoScript.TEstadoIndep EstadoIndepNuevo)
	{
		this.AlSalirDel_SubEstado();
		this.AlSalirDel_Estado();
		this.SetModo(CAliadoScript.TModoGlobal.MOD_INDEPENDIENTE);
		this.m_EstadoIndep = EstadoIndepNuevo;
	}

	/// <summary>
	/// Only the sub-state's exit handler runs; the enclosing state is kept.
	/// </summary>
	private void SetSubEstadoIn(CAliadoScript.TSubEstadoIndep SubEstadoIndepNuevo)
	{
		this.AlSalirDel_SubEstado();
		this.m_SubEstadoIndep = SubEstadoIndepNuevo;
	}

	/// <summary>
	/// STI_DISPARA and any value not listed, such as STI_NULO after an exit, do nothing on a call.
	/// </summary>
	private void Run_MOD_INDEPENDIENTE()
	{
		switch (this.m_EstadoIndep)
		{
		case CAliadoScript.TEstadoIndep.STI_HACIENDO_NADA:
			this.Run_STI_HACIENDO_NADA();
			break;
		case CAliadoScript.TEstadoIndep.STI_APOSTADO:
			this.Run_STI_APOSTADO();
			break;
		case CAliadoScript.TEstadoIndep.STI_APOSTADO_VENTANA:
			this.Run_STI_APOSTADO_VENTANA();
			break;
		case CAliadoScript.TEstadoIndep.STI_DISPARANDO:
			this.Run_STI_DISPARANDO();
			break;
		case CAliadoScript.TEstadoIndep.STI_RYAN_RETORCIENDOSE_DE_DOLOR:
			this.Run_STI_RYAN_RETORCIENDOSE_DE_DOLOR();
			break;
		case CAliadoScript.TEstadoIndep.STI_RYAN_SIENDO_CURADO:
			this.Run_STI_RYAN_SIENDO_CURADO();
			break;
		case CAliadoScript.TEstadoIndep.STI_MATANDO_A_BICHO:
			this.Run_STI_MATANDO_A_BICHO();
			break;
		case CAliadoScript.TEstadoIndep.STI_GIRA_HACIA_SONIDO:
			this.Run_STI_GIRANDO_HACIA_SONIDO();
			break;
		case CAliadoScript.TEstadoIndep.STI_PRISIONERO:
			this.Run_STI_PRISIONERO();
			break;
		case CAliadoScript.TEstadoIndep.STI_HUYENDO_DESPUES_DE_VER_MUERTO:
			this.Run_STI_HUYENDO_DESPUES_DE_VER_MUERTO();
			break;
		case CAliadoScript.TEstadoIndep.STI_ESPERANDO_VOLVER_SCRIPT:
			this.Run_STI_ESPERANDO_VOLVER_SCRIPT();
			break;
		case CAliadoScript.TEstadoIndep.STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE:
			this.Run_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE();
			break;
		case CAliadoScript.TEstadoIndep.STI_ESPERANDO_PARA_PONERSE_EL_DISFRAZ:
			this.Run_STI_ESPERANDO_PARA_PONERSE_EL_DISFRAZ();
			break;
		case CAliadoScript.TEstadoIndep.STI_DISPARA:
			break;
		}
	}

	private void AlSalirDel_ModoIn()
	{
	}

	private void AlSalirDel_EstadoIn()
	{
		// Undoes, per state, what entering that state set up, then marks no state active with
		// STI_NULO.
		switch (this.m_EstadoIndep)
		{
		case CAliadoScript.TEstadoIndep.STI_APOSTADO:
			this.m_pBicho.GetVista().DesactivaPeriscopio();
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.SetCabezaLibre();
			}
			this.m_pGMov.Para();
			// A target being attacked is released on both sides: its attacker registration is
			// dropped and the senses forget the bicho being attacked.
			if (this.m_TargetVisto_STI_APOSTADO.Asignado())
			{
				this.m_TargetVisto_STI_APOSTADO.GetBichoAunqueSeaDummy().QuitaAtacante();
				this.m_TargetVisto_STI_APOSTADO.Clear();
				if (this.m_pSentidosCh != null)
				{
					this.m_pSentidosCh.SetBichoAlQueEstoyAtacando(null);
				}
			}
			// The bicho is removed from the shared posted data and its apostado flag is cleared.
			// Sound listening, switched off when the posted states are entered, is switched back
			// on.
			this.m_InfoChusma.DatosApostado.QuitaApostado(this.m_pBicho);
			this.m_pBicho.QuitaFlagApostado();
			if (this.m_pSentidosCh != null)
			{
				this.m_pSentidosCh.SetAtiendoASonidos(true);
			}
			break;
		case CAliadoScript.TEstadoIndep.STI_APOSTADO_VENTANA:
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.SetCabezaLibre();
			}
			this.m_pGMov.Para();
			if (this.m_TargetVisto_STI_APOSTADO_VENTANA.Asignado())
			{
				this.m_TargetVisto_STI_APOSTADO_VENTANA.GetBichoAunqueSeaDummy().QuitaAtacante();
				this.m_TargetVisto_STI_APOSTADO_VENTANA.Clear();
				if (this.m_pSentidosCh != null)
				{
					this.m_pSentidosCh.SetBichoAlQueEstoyAtacando(null);
				}
			}
			this.m_InfoChusma.DatosApostado.QuitaApostado(this.m_pBicho);
			this.m_pBicho.QuitaFlagApostado();
			if (this.m_pSentidosCh != null)
			{
				this.m_pSentidosCh.SetAtiendoASonidos(true);
			}
			break;
		case CAliadoScript.TEstadoIndep.STI_DISPARANDO:
			// Shooting releases its target in the same way as the posted states, then frees the
			// head and stops movement.
			if (this.m_TargetVisto_STI_DISPARANDO.Asignado())
			{
				this.m_TargetVisto_STI_DISPARANDO.GetBichoAunqueSeaDummy().QuitaAtacante();
				this.m_TargetVisto_STI_DISPARANDO.Clear();
				if (this.m_pSentidosCh != null)
				{
					this.m_pSentidosCh.SetBichoAlQueEstoyAtacando(null);
				}
			}
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.SetCabezaLibre();
			}
			this.m_pGMov.Para();
			break;
		case CAliadoScript.TEstadoIndep.STI_RYAN_RETORCIENDOSE_DE_DOLOR:
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.Activar();
			}
			break;
		case CAliadoScript.TEstadoIndep.STI_RYAN_SIENDO_CURADO:
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.Activar();
			}
			this.m_pBicho.SetApartable(true);
			this.QuitaSecuencia();
			// The special thank-you sound plays on every exit from this state.
			Globals.g_pJuego.GetSupraInterfaz().PlaySonidoESAEspecial(this.m_pBicho, TTiposSonidosEspeciales.TS_SMITH_AGRADECE_CURA);
			break;
		case CAliadoScript.TEstadoIndep.STI_MATANDO_A_BICHO:
			this.m_pBicho.QuitaFlagACubierto();
			break;
		case CAliadoScript.TEstadoIndep.STI_GIRA_HACIA_SONIDO:
			if (this.m_TargetVistoGHS.Asignado())
			{
				this.m_TargetVistoGHS.Clear();
			}
			break;
		case CAliadoScript.TEstadoIndep.STI_ESPERANDO_PARA_PONERSE_EL_DISFRAZ:
			// Removes the bicho from the world lists selected by mask 4u when it stops waiting for
			// the disguise.
			Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, 4u, true);
			break;
		}
		this.m_EstadoIndep = CAliadoScript.TEstadoIndep.STI_NULO;
	}

	private void AlSalirDel_SubEstadoIn()
	{
		// APO, GHS and PRI sub-states go to their group's exit handler. Both shooting sub-states
		// pause the shooter.
		switch (this.m_SubEstadoIndep)
		{
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_CAMBIA_POSTURA:
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA:
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_POS_INICIAL:
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA:
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA_FIN_DISPARO:
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_ESPERA_ENFUNDADO:
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS:
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_PAUSA_DESPUES_DISPARO_GIRO:
			this.AlSalirDeSubEstadoAPO();
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_DIS_DISPARANDO:
			if (this.m_pDisparador != null)
			{
				this.m_pDisparador.Pausa();
			}
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_DIS_ESPERANDO_DESENFUNDADO:
			if (this.m_pDisparador != null)
			{
				this.m_pDisparador.Pausa();
			}
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_GHS_ESPERA_FIN_GIRO:
		case CAliadoScript.TSubEstadoIndep.SSTI_GHS_BUSCA:
		case CAliadoScript.TSubEstadoIndep.SSTI_GHS_FIN:
			this.AlSalirDeSubEstadoGHS();
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_PRI_INACTIVO:
		case CAliadoScript.TSubEstadoIndep.SSTI_PRI_LIBERADO:
		case CAliadoScript.TSubEstadoIndep.SSTI_PRI_BUSCA_AMIGOS:
		case CAliadoScript.TSubEstadoIndep.SSTI_PRI_VE_A_LIBERAR_PRISIONERO:
		case CAliadoScript.TSubEstadoIndep.SSTI_PRI_ESPERA_ANTES_DE_LIBERAR:
			this.AlSalirDeSubEstadoPRI();
			break;
		}
		// Reset last, so the group handlers above still see the sub-state being left.
		this.m_SubEstadoIndep = CAliadoScript.TSubEstadoIndep.SSTI_NULO;
	}

	private void PonEnEstado_STI_HACIENDO_NADA()
	{
		this.SetEstadoIn(CAliadoScript.TEstadoIndep.STI_HACIENDO_NADA);
		this.Pri_ActivaCache(true);
	}

	private void Run_STI_HACIENDO_NADA()
	{
		// Reacts to at most one event of interest per call, and only when senses exist.
		if (this.m_pSentidosCh != null && this.m_pSentidosCh.TestHayEventoInteres())
		{
			CSentidosChusma.TSensacion eventoInteres = this.m_pSentidosCh.GetEventoInteres();
			switch (this.m_iTipoChusma)
			{
			// Chusma types 7 and 8 never fight: seeing an enemy makes them flee, and they ignore
			// every other event.
			case 7:
			case 8:
				if (eventoInteres.Evento == CSentidosChusma.TEvento.EV_VER_ENEMIGO)
				{
					this.PonEnEstado_STI_HUYENDO_DESPUES_DE_VER_MUERTO();
				}
				break;
			default:
				// Other types ignore prisoner sightings. EV_VER_ENEMIGO, EV_VER_HAB_ENEMIGO and
				// EV_COL_ENEMIGO start shooting at the seen target. A heard enemy event turns the
				// bicho toward the sound. Both need the flag bit with value 4096; without it the
				// bicho stays idle.
				if (eventoInteres.Evento != CSentidosChusma.TEvento.EV_VER_PRISIONERO)
				{
					if (eventoInteres.Evento != CSentidosChusma.TEvento.EV_VER_ENEMIGO && eventoInteres.Evento != CSentidosChusma.TEvento.EV_VER_HAB_ENEMIGO && eventoInteres.Evento != CSentidosChusma.TEvento.EV_COL_ENEMIGO)
					{
						if ((eventoInteres.Evento == CSentidosChusma.TEvento.EV_OIR_DISPARO_ENEMIGO || eventoInteres.Evento == CSentidosChusma.TEvento.EV_OIR_HAB_ENEMIGO) && (this.m_uFlagsChusma & 4096u) != 0u)
						{
							this.PonEnEstado_STI_GIRA_HACIA_SONIDO(eventoInteres.DescPos);
						}
					}
					else if ((this.m_uFlagsChusma & 4096u) != 0u)
					{
						this.PonEnEstado_STI_DISPARANDO(eventoInteres.TargetVisto);
					}
				}
				break;
			}
		}
	}

	private void PonEnEstado_STI_HUYENDO_DESPUES_DE_VER_MUERTO()
	{
		this.SetEstadoIn(CAliadoScript.TEstadoIndep.STI_HUYENDO_DESPUES_DE_VER_MUERTO);
		if (this.m_pVigilador != null)
		{
			this.m_pVigilador.Desactivar();
		}
		this.QuitaSecuencia();
		// Local flight tries, in order: the named point m_szPosHuida, then each flee point of the
		// map's manager until one returns RET_OK. The last resort is the bicho's own position with
		// TMOV_ALEMAN mobility, which still gives the movement manager a task to finish.
		if (this.m_bCivilConHuidaLocal)
		{
			bool bHuidaIniciada = false;
			if (this.m_szPosHuida.Length > 0)
			{
				CPosicion posicion = Globals.g_pMundo.GetGestorPuntosHuidaDentroDelMapa().GetPosicion(this.m_szPosHuida);
				if (posicion != null && this.m_pGMov.VeYEnganchaAPosicion(posicion, this.GetVel(true, false), true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, this.GetTipoMovilidad(), 75u) == Base.RET_OK)
				{
					bHuidaIniciada = true;
				}
			}
			if (!bHuidaIniciada && Globals.g_pMundo.GetGestorPuntosHuidaDentroDelMapa() != null)
			{
				for (LinkedListNode<CPosicion> linkedListNode = Globals.g_pMundo.GetGestorPuntosHuidaDentroDelMapa().GetPosiciones().realList.First; linkedListNode != null && !bHuidaIniciada; linkedListNode = linkedListNode.Next)
				{
					CPosicion pPosicion = linkedListNode.Value;
					if (this.m_pGMov.VeYEnganchaAPosicion(pPosicion, this.GetVel(true, false), true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, this.GetTipoMovilidad(), 75u) == Base.RET_OK)
					{
						bHuidaIniciada = true;
					}
				}
			}
			if (!bHuidaIniciada)
			{
				TDescriptorPosicion descriptorPosicion = this.m_pBicho.GetpDescPos();
				this.m_pGMov.VeAPunto(descriptorPosicion, this.GetVel(true, false), true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, 75u);
			}
		}
		else
		{
			// Otherwise each map exit point is tried in table order until VeAPunto returns RET_OK,
			// with the bicho's own position as the fallback. Each candidate is copied into a
			// reused descriptor field before the call.
			uint cantExitPoints = Globals.g_pMundo.GetCantExitPoints();
			TDescriptorPosicion[] tablaExitPoints = Globals.g_pMundo.GetTablaExitPoints();
			bool bHuidaIniciada = false;
			for (uint uPunto = 0u; uPunto < cantExitPoints; uPunto += 1u)
			{
				if (bHuidaIniciada)
				{
					break;
				}
				this.PonEnEstado_STI_HUYENDO_DESPUES_DE_VER_MUERTO_DescPos.CopyFrom(tablaExitPoints[(int)uPunto]);
				if (this.m_pGMov.VeAPunto(this.PonEnEstado_STI_HUYENDO_DESPUES_DE_VER_MUERTO_DescPos, this.GetVel(true, false), true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, this.GetTipoMovilidad(), 203u) == Base.RET_OK)
				{
					bHuidaIniciada = true;
				}
			}
			if (!bHuidaIniciada)
			{
				this.PonEnEstado_STI_HUYENDO_DESPUES_DE_VER_MUERTO_DescPos.CopyFrom(this.m_pBicho.GetpDescPos());
				this.m_pGMov.VeAPunto(this.PonEnEstado_STI_HUYENDO_DESPUES_DE_VER_MUERTO_DescPos, this.GetVel(true, false), true, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, false, TTipoMovilidad.TMOV_ALEMAN, 75u);
			}
		}
	}

	private void Run_STI_HUYENDO_DESPUES_DE_VER_MUERTO()
	{
		CGestorMovimiento.TEstadoEjec estado = this.m_pGMov.GetEstado();
		// Nothing happens while movement is paused. On arrival or failure, a civilian without
		// local flight leaves the world lists, stops being drawn and has its watcher turned off;
		// one with local flight goes back to idle.
		if (estado != CGestorMovimiento.TEstadoEjec.STE_PAUSADO)
		{
			if (estado == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO || estado == CGestorMovimiento.TEstadoEjec.STE_FALLADO)
			{
				if (!this.m_bCivilConHuidaLocal)
				{
					this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
					Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, this.m_pBicho.GetFlagsListas(), false);
					this.m_pBicho.SetPintable(false);
					if (this.m_pVigilador != null)
					{
						this.m_pVigilador.Desactivar();
					}
				}
				else
				{
					this.PonEnEstado_STI_HACIENDO_NADA();
				}
			}
		}
	}

	private void PonEnEstado_STI_ESPERANDO_VOLVER_SCRIPT()
	{
		this.SetEstadoIn(CAliadoScript.TEstadoIndep.STI_ESPERANDO_VOLVER_SCRIPT);
		if (this.m_pVigilador != null)
		{
			// Looks to the sides with argument 7. When the watcher reports done or failed,
			// Run_STI_ESPERANDO_VOLVER_SCRIPT sets m_bHeInterrumpidoScript and ends the state.
			this.m_pVigilador.MirarLados(7);
		}
	}

	private void Run_STI_ESPERANDO_VOLVER_SCRIPT()
	{
		if (this.m_pVigilador != null)
		{
			CVigilador.TEstadoPublico estadoPublico = this.m_pVigilador.GetEstadoPublico();
			if (estadoPublico == CVigilador.TEstadoPublico.STP_CUMPLIDO || estadoPublico == CVigilador.TEstadoPublico.STP_FALLADO)
			{
				this.m_bHeInterrumpidoScript = true;
				this.FinDeEstado();
			}
		}
	}

	/// <summary>
	/// Posts with a given posture and uses the current facing as the angle to hold. Movement stops,
	/// the watcher is switched on, and a movable parapet is registered unless m_bParapetoDestruido
	/// is set. The apostado flag is set, and sound listening is turned off before the posture
	/// change starts.
	/// </summary>
	private void PonEnEstado_STI_APOSTADO(CGestorEstadosLogicos.TEstadoLogico EstadoLogico)
	{
		this.SetEstadoIn(CAliadoScript.TEstadoIndep.STI_APOSTADO);
		this.Pri_ActivaCache(true);
		this.m_EstadoLogico_STI_APOSTADO = EstadoLogico;
		this.m_Angulo_STI_APOSTADO.CopyFrom(this.m_pBicho.GetAngulo());
		this.m_pGMov.Para();
		if (this.m_pVigilador != null)
		{
			this.m_pVigilador.Activar();
		}
		this.m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_5);
		if (!this.m_bParapetoDestruido)
		{
			this.m_InfoChusma.DatosApostado.SetParapetoMovil(3u, this.m_pBicho.GetAngulo().GetGrados(), ANG_PARAPETO_MOVIL, ANG_PARAPETO_MOVIL, this.m_pBicho);
		}
		this.m_pBicho.PonFlagApostado();
		if (this.m_pSentidosCh != null)
		{
			this.m_pSentidosCh.SetAtiendoASonidos(false);
		}
		this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_CAMBIA_POSTURA);
	}

	private void PonEnEstado_STI_APOSTADO(TAngulo Angulo)
	{
		// The angle is stored first. A bicho already posted therefore only turns to the new angle
		// through SSTI_APO_GIRA_POS_INICIAL, without re-entering the state.
		this.m_Angulo_STI_APOSTADO.CopyFrom(Angulo);
		if (this.m_EstadoIndep != CAliadoScript.TEstadoIndep.STI_APOSTADO)
		{
			this.SetEstadoIn(CAliadoScript.TEstadoIndep.STI_APOSTADO);
			this.Pri_ActivaCache(true);
			this.m_pGMov.Para();
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.Activar();
			}
			this.m_pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_5);
			if (this.m_pSentidosCh != null)
			{
				this.m_pSentidosCh.SetAtiendoASonidos(false);
			}
			// Maps the current posture to the posted one. Normal, lateral cover and standing cover
			// give EL_PARAPETADO_DE_PIE; kneeling, window and low cover give EL_ARRODILLADO; lying
			// and crouched give EL_TUMBADO. Any unlisted posture keeps the earlier
			// m_EstadoLogico_STI_APOSTADO.
			switch (this.m_pBicho.GetGEL().GetEstadoLogico())
			{
			case CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_LATERAL:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_LATERAL:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_ABAJO:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_PARAPETADO_DE_PIE;
				break;
			case CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO:
				this.m_EstadoLogico_STI_APOSTADO = CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO;
				break;
			}
			this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_CAMBIA_POSTURA);
		}
		else
		{
			this.PasaEstadoAPO(CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_POS_INICIAL);
		}
	}

	private void PasaEstadoAPO(CAliadoScript.TSubEstadoIndep _tSubEstado)
	{
		// The previous sub-state's exit handler runs first, then the new sub-state's action
		// starts. SSTI_APO_ESPERA_FIN_DISPARO has no entry action and is only stored.
		this.SetSubEstadoIn(_tSubEstado);
		switch (_tSubEstado)
		{
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA:
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.SetCabezaLibre();
			}
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_CAMBIA_POSTURA:
			this.m_pGMov.CambiaPostura(this.m_EstadoLogico_STI_APOSTADO, null);
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_POS_INICIAL:
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.SetCabezaLibre();
			}
			this.m_pGMov.GiraSobreMundo(this.m_Angulo_STI_APOSTADO, TipoGiro.TIPO_GIRO_RAPIDO);
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA:
			// Without an assigned target, nothing is aimed at or drawn, and the sub-state is
			// entered with no action started.
			if (this.m_TargetVisto_STI_APOSTADO.Asignado())
			{
				if (this.m_pVigilador != null)
				{
					this.m_pVigilador.FijaVistaEnTarget(this.m_TargetVisto_STI_APOSTADO, 146u);
				}
				this.SeleccionaArmaSegunTipoBicho(this.m_TargetVisto_STI_APOSTADO.GetBichoAunqueSeaDummy());
				if (this.m_pDisparador != null)
				{
					this.m_pDisparador.DesenfundaArmaSiNecesario();
				}
			}
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_ESPERA_ENFUNDADO:
			// m_uTimerAPO is loaded with 25 while the weapon is holstered if needed.
			this.m_uTimerAPO = 25u;
			if (this.m_pDisparador != null)
			{
				this.m_pDisparador.EnfundaArmaSiNecesario();
			}
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS:
			if (this.m_pVigilador != null)
			{
				this.m_pVigilador.SetCabezaLibre();
			}
			// Turns toward the stored sound position m_DescPosSonidoAPO with the head left free.
			this.m_pGMov.GiraHaciaPos(this.m_DescPosSonidoAPO, TipoGiro.TIPO_GIRO_RAPIDO);
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_PAUSA_DESPUES_DISPARO_GIRO:
			if (this.m_pDisparador != null)
			{
				this.m_pDisparador.EnfundaArmaSiNecesario();
			}
			// Holsters if needed and loads the post-shot turn pause counter with 25.
			this.m_uTiempoEsperaTrasDisparoGiro_APO = 25u;
			break;
		}
	}

	private void AlSalirDeSubEstadoAPO()
	{
		// No APO sub-state has exit work here: every case only breaks. The call from
		// AlSalirDel_SubEstadoIn therefore changes nothing beyond that method's own reset to
		// SSTI_NULO.
		switch (this.m_SubEstadoIndep)
		{
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA:
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_ESPERA_FIN_DISPARO:
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_CAMBIA_POSTURA:
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_POS_INICIAL:
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_DESENFUNDA:
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_DISPARA_ESPERA_ENFUNDADO:
			break;
		case CAliadoScript.TSubEstadoIndep.SSTI_APO_GIRA_HACIA_POS:
			break;
		}
	}
}
