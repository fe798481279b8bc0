/*
 * Picks a reaction for a German guard from the single top-priority event reported by its senses
 * (m_pSentidos). TestSucedeAlgoEnVigilancia_Script turns that event into a change of independent
 * state, usually through PonEnModo_Independiente. Before the change, most branches write a target
 * position into m_bHayQueOrientarseAlSalirDeHabitaculo and m_DescposOrientarseAlSalirDeHabitaculo.
 * Most branches do nothing while the shooter component m_pDisparador is running. The method
 * returns true when a reaction started, and can then notify intendencia. The invasion and patrol
 * entry points just forward to the same method, so both states react to events in the same way.
 */
using UnityEngine;


// Script que desacopla el BASICO del AlemanSimple.
// En concreto, lo que puede hacer un aleman que no sea yendo a puntos, como encarar cadaveres, disparar, cosas así.
// Lo que hacemos es: en BASICO habia 2 rollos que mirabamos. m_DescposALlegar puede valer algo especial, y m_uFlagsMandatos tiene ciertos flags especiales.
//    Lo que hacemos es convertir esto en dos listas con todos los posibles.
//
// Este script apenas va a tener cosas, en plan TestSucedeAlgoEnVigilancia
// VER QUE EN SSCHH SE MUESTRA MUY BIEN EN PANTALLA EL SENTIDO DEL OIDO.


public partial class CAlemanScript : CCompor
{
	//----------------------------------------------------------------------------------------------------
	private      bool                TestSucedeAlgoEnVigilancia_Script                   (bool _bNotifica = false)
	{
		// Read once before the switch and used as a gate by nearly every case, so no new reaction
		// starts while a shot is in progress. The falling-body, telephone, naked-man and
		// alarm-flag branches do not consult it.
		bool bDisparadorEjecutando = m_pDisparador.EstaEjecutando();

		// Doubles as the return value and as the condition for the notification at the end. Only
		// branches that commit to a reaction set it, so an event whose conditions fail returns
		// false.
		bool bSucedeAlgo = false;
		bool bNoNosOcupamos = false;

		// While climbing, falling or in FST_ENHABITACULO, GetEventoInteres is never called on this
		// pass and the method returns false.
		if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_CAYENDO || m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENHABITACULO)
		{
			bNoNosOcupamos = true;
		}


		// Only one event is handled per call: the one GetEventoInteres hands back. Any event kind
		// without a case below leaves bSucedeAlgo false.
		if (!bNoNosOcupamos && m_pSentidos.TestHayEventoInteres())
		{
			CASSentidos.TSensacion eventoTop = m_pSentidos.GetEventoInteres(true);
			switch (eventoTop.Evento)
			{
			case CASSentidos.TEvento.EV_VEB_INDEFINIDO:
			case CASSentidos.TEvento.EV_VED_INDEFINIDO:
				// Dead or dying targets are ignored. Nervous guards, guards already fleeing or
				// invading, and the ME_NULO and ME_FRANCOTIRADOR modes shoot at once. Every other
				// special mode only attends the enemy through STI_ATENDIENDO_ENEMIGO_FACIL.
				if (!bDisparadorEjecutando && !eventoTop.TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
				{
					// Si mola ir a por él, vamos a lo loco
					if (EstoyNervioso() || m_bYaHeEntradoEnComportamientoHuida || m_bYaHeEntradoEnComportamientoInvasion
								|| m_ModoEspecialQueSoy == TModoEspecial.ME_NULO || m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR)
					{
						// The orientation flag and position are set in the same way in most
						// branches, from the position the new state is given.
						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

						PonEnModo_Independiente_DisparandoTarget(eventoTop.TargetVisto);
						bSucedeAlgo = true;
					}
					else
					{
						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

						PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_ENEMIGO_FACIL, eventoTop.TargetVisto);
						bSucedeAlgo = true;
					}
				}
				break;
			case CASSentidos.TEvento.EV_VEB_GRUPO_ALIADO:
				// The grenadier cases all need FL_GRANADERO_ALEMAN and a nonzero m_uNumGranadas. A
				// guard with zero grenades falls through and bSucedeAlgo stays false.
				if (!bDisparadorEjecutando && m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_GRANADERO_ALEMAN) && m_uNumGranadas != 0)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

					PonEnModo_Independiente(TEstadoIndep.STI_GRANADERO_ATACA_GRUPO, eventoTop.TargetVisto);
					bSucedeAlgo = true;
				}
				break;
			case CASSentidos.TEvento.EV_VEB_VENTANA_INTERESANTE:
				if (!bDisparadorEjecutando && m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_GRANADERO_ALEMAN) && m_uNumGranadas != 0)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

					PonEnModo_Independiente(TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA, eventoTop.TargetVisto);
					bSucedeAlgo = true;
				}
				break;
			// The GOTO_POS variants carry no seen target, only eventoTop.DescPos, so that position
			// feeds both the orientation and the new state.
			case CASSentidos.TEvento.EV_GOTO_POS_GRUPO:
				if (!bDisparadorEjecutando && m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_GRANADERO_ALEMAN) && m_uNumGranadas != 0)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.DescPos);

					PonEnModo_Independiente(TEstadoIndep.STI_GRANADERO_ATACA_GRUPO, eventoTop.DescPos);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_GOTO_POS_VENTANA:
				if (!bDisparadorEjecutando && m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_GRANADERO_ALEMAN) && m_uNumGranadas != 0)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.DescPos);

					PonEnModo_Independiente(TEstadoIndep.STI_GRANADERO_ATACA_ENEMIGO_VENTANA, eventoTop.DescPos);
					bSucedeAlgo = true;
				}
				break;
			case CASSentidos.TEvento.EV_ATACA_POS_DESDE_POS:
				// This event carries a pair of positions (DDescPos), so the orientation flag is
				// cleared instead of being set to one position.
				if (!bDisparadorEjecutando && m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_GRANADERO_ALEMAN) && m_uNumGranadas != 0)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = false;

					PonEnModo_Independiente(TEstadoIndep.STI_GRANADERO_ATACA_POS_DESDE_POS, eventoTop.DDescPos);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_VED_ALIADO:
				// Needs an assigned target that has a dummy, since the fallback path reads
				// GetDummy().GetDescPos() without another check.
				if (!bDisparadorEjecutando && eventoTop.TargetVisto.Asignado() && eventoTop.TargetVisto.GetDummy() != null)
				{
					bool bNoSoyGranadero       = true;
					bool bOtrosPuedenEnterarse = true;

					// A grenadier with grenades never alerts another grenadier, even when the
					// window lookup below fails. For example, a grenadier holding 2 grenades whose
					// target is not in an enemy group leaves bOtrosPuedenEnterarse false and
					// bNoSoyGranadero true, so it simply shoots.
					if (m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_GRANADERO_ALEMAN) && m_uNumGranadas != 0)
					{
						bOtrosPuedenEnterarse = false;
						CBicho pBichoALienar = eventoTop.TargetVisto.GetBichoAunqueSeaDummy();

						if (pBichoALienar != null && pBichoALienar.FormoParteDeUnGrupoDeEnemigos())
						{
							// The chain runs from the window the target leans out of, to that
							// window's twin, to the twin's position written into Jarl. If any link
							// returns null, the guard falls back to shooting.
							CBicho pVentana = pBichoALienar.GetBichoVentanaAsomado();

							if (pVentana != null)
							{
								CBicho pVentanaGemela = DameVentanaGemela(pVentana);

								if (pVentanaGemela != null)
								{
									// Jarl is nulled first and then filled by DamePosVentana.
									TDescriptorPosicion Jarl = new TDescriptorPosicion();
									Jarl.DP_NULL();
									DamePosVentana(pVentanaGemela, Jarl);

									// The independent mode is started explicitly here before the
									// state is set through PonEnEstado_In_GranaderoVeHaciaVentana.
									IniciaModoIndependiente();

									m_bHayQueOrientarseAlSalirDeHabitaculo = true;
									m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(Jarl);

									PonEnEstado_In_GranaderoVeHaciaVentana(Jarl);
									bNoSoyGranadero   = false;
									bSucedeAlgo = true;
								}
							}
						}
					}


					// Reached by non-grenadiers, by grenadiers without grenades, and by grenadiers
					// whose window chain failed. Only the first two can message a nearby
					// grenadier. All three shoot the target.
					if (bNoSoyGranadero)
					{
						if (bOtrosPuedenEnterarse == true)
						{
							TDescriptorPosicion DescPosMio = eventoTop.TargetVisto.GetDummy().GetDescPos();
							// The nearest grenadier is searched around the target's dummy
							// position, and that same position travels in the message.
							CBicho pGranadero = BuscaGranaderoCercano(DescPosMio);

							if (pGranadero != null)
							{
								pGranadero.RecibeMensaje(TMensaje.MSG_GRANADERO_ATACA_ENEMIGO_EN_VENTANA, DescPosMio);
							}
						}


						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

						PonEnModo_Independiente_DisparandoTarget(eventoTop.TargetVisto);
						bSucedeAlgo = true;
					}

				}
				break;

			case CASSentidos.TEvento.EV_VEB_ALIADO:
			case CASSentidos.TEvento.EV_COL_ALIADO:
			case CASSentidos.TEvento.EV_VEB_MORSA_AGRESIVA:
			case CASSentidos.TEvento.EV_VEB_ALEMAN_DISP:
			case CASSentidos.TEvento.EV_VEB_ALEMAN_HERIDO:
			case CASSentidos.TEvento.EV_VEB_ALEMAN_APUN:
				// Seeing an ally, or a German shooting, wounded or aiming, gets a direct shot at
				// the target unless that target is already dead or dying.
				if (!bDisparadorEjecutando && !eventoTop.TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

					PonEnModo_Independiente_DisparandoTarget(eventoTop.TargetVisto);
					bSucedeAlgo = true;
				}
				break;

			// Como alemán sólo se pone agachado si le han visto los enemigos matarle.
			case CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE:
			case CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO:
			case CASSentidos.TEvento.EV_VEB_CADAVER_RECIENTE_VISTO:
			case CASSentidos.TEvento.EV_VEB_CADAVER_ANTIGUO_VISTO:
				{
					// bMeAgachaYa decides whether the crouch or sniper handling at the end of this
					// case runs. It stays false when a shot is in progress or the target is
					// unassigned.
					bool bMeAgachaYa = false;

					if (!bDisparadorEjecutando && eventoTop.TargetVisto.Asignado())
					{
						// The window and group checks work on this copy, while the corpse state
						// and the crouch block below read eventoTop.TargetVisto itself.
						CTargetVisto TargetVistoClonAdrede = new CTargetVisto();
						TargetVistoClonAdrede.CopyFrom(eventoTop.TargetVisto);

						// Defaults to attending the corpse (STI_ATENDIENDO_CADAVER). It is cleared
						// only when this guard commits to a grenade attack itself.
						bool bHagoPasarLaOtraESpero = true;

						if (MuertoPorEnemigoEnVentana(TargetVistoClonAdrede))
						{
							CBicho pVentana = TargetVistoClonAdrede.GetBichoAunqueSeaDummy().GetVentanaDesdeLaQueMeMataron();
							// FL_VIS_ATENDIDO is set on the dead body's flags, so the window
							// response runs once per corpse. Later sightings skip straight to
							// attending it.
							if (pVentana != null && !TargetVistoClonAdrede.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO))
							{
								TargetVistoClonAdrede.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);
								MarcaVentanasCercanas(pVentana);

								CBicho pVentanaGemela = DameVentanaGemela(pVentana);

								if (pVentanaGemela != null)
								{
									TDescriptorPosicion Jarl = new TDescriptorPosicion();
									Jarl.DP_NULL();
									DamePosVentana(pVentanaGemela, Jarl);
	
									// With grenades, this guard walks toward the twin window.
									// Without them, it sends
									// MSG_GRANADERO_ATACA_ENEMIGO_EN_VENTANA with Jarl to the
									// nearest grenadier and still attends the corpse.
									if (m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_GRANADERO_ALEMAN) && m_uNumGranadas != 0)
									{
										IniciaModoIndependiente();
	
										m_bHayQueOrientarseAlSalirDeHabitaculo = true;
										m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(Jarl);
	
										PonEnEstado_In_GranaderoVeHaciaVentana(Jarl);
	
										bSucedeAlgo = true;
										bHagoPasarLaOtraESpero = false;
									}
									else
									{
										CBicho pGranadero = BuscaGranaderoCercano(Jarl);

										if (pGranadero != null)
										{
											pGranadero.RecibeMensaje(TMensaje.MSG_GRANADERO_ATACA_ENEMIGO_EN_VENTANA, Jarl);
										}
	
									}
								}
							}

							// Set for every window kill, whether or not the corpse was already
							// attended.
							bMeAgachaYa = true;
						}
						else if (MuertoPorGrupoDeEnemigos(TargetVistoClonAdrede))
						{
							// Same one-shot marking for a corpse killed by a group. Here only
							// m_uNumGranadas is tested, not the grenadier flag, and the attack
							// target is the spot the victim was killed from.
							if (TargetVistoClonAdrede.GetBichoAunqueSeaDummy().GetBichoQueMeMato() != null && !TargetVistoClonAdrede.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().IsSet((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO))
							{
								TargetVistoClonAdrede.GetBichoAunqueSeaDummy().GetFlagsVisibilidad().Set((int)CBicho.TFlagsVisibilidad.FL_VIS_ATENDIDO);

								TDescriptorPosicion Jarl = TargetVistoClonAdrede.GetBichoAunqueSeaDummy().GetPosDesdeLaQueMeMataron();

								if (m_uNumGranadas != 0)
								{
									m_bHayQueOrientarseAlSalirDeHabitaculo = true;
									m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(Jarl);

									PonEnModo_Independiente(TEstadoIndep.STI_GRANADERO_ATACA_GRUPO, Jarl);
						
									bHagoPasarLaOtraESpero = false;
									bSucedeAlgo = true;
								}
								else
								{
									CBicho pGranadero = BuscaGranaderoCercano(Jarl);
									if (pGranadero != null)
									{
										pGranadero.RecibeMensaje(TMensaje.MSG_GRANADERO_ATACA_GRUPO_ENEMIGO, Jarl);;
									}
								}

							}
						}

						// For example, a guard without grenades who first sees a window-killed
						// corpse messages a grenadier, enters STI_ATENDIENDO_CADAVER and, since
						// bMeAgachaYa is true, then goes on to the crouch handling below.
						if (bHagoPasarLaOtraESpero)
						{
							m_bHayQueOrientarseAlSalirDeHabitaculo = true;
							m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

							PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_CADAVER, eventoTop.TargetVisto.GetBichoVisto());
							bSucedeAlgo = true;
						}

						// During invasion, a kill by an enemy who was crouched also triggers the
						// crouch handling. The killer is read through GetBichoVisto().GetBicho()
						// on the original target.
						if (m_bYaHeEntradoEnComportamientoInvasion)
						{
							CBicho pBichoQueMeMato = eventoTop.TargetVisto.GetBichoVisto().GetBicho().GetBichoQueMeMato();
	
							if (MuertoPorEnemigoAgachado(TargetVistoClonAdrede, pBichoQueMeMato))
							{
								bMeAgachaYa = true;
							}
						}
					}


					if (bMeAgachaYa)
					{
						// A sniper heads to a firing spot. If the kill came from a window in the
						// same scenario index as this guard, DP1 is the window and DP2 the
						// killer's position. Otherwise DP1 is the killer's position and DP2 is
						// null.
						if (m_ModoEspecialQueSoy == TModoEspecial.ME_FRANCOTIRADOR)
						{
							// La posición de donde me mataron
							bool bTemaVentana = false;

							if (MuertoPorEnemigoEnVentana(eventoTop.TargetVisto))
							{
								CBicho pVentana = eventoTop.TargetVisto.GetBichoAunqueSeaDummy().GetVentanaDesdeLaQueMeMataron();

								if (pVentana != null)
								{
									TDescriptorPosicion dpAsomado = pVentana.GetpDescPos();

									if (dpAsomado.pSector != null && dpAsomado.pSector.GetIndiceEscenario() == m_pBicho.m_nEscenario)
									{
										TDobleDescPos ddDondeMiraVentana = new TDobleDescPos();
										ddDondeMiraVentana.DP1.CopyFrom(dpAsomado);
										ddDondeMiraVentana.DP2.CopyFrom(eventoTop.TargetVisto.GetBichoAunqueSeaDummy().GetPosDesdeLaQueMeMataron());

										PonEnModo_Independiente(TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS, ddDondeMiraVentana);
										bTemaVentana = true;
									}
								}
							}

							if (bTemaVentana == false)
							{
								TDobleDescPos DondeMiraNormal = new TDobleDescPos();
								DondeMiraNormal.DP1.CopyFrom(eventoTop.TargetVisto.GetBichoAunqueSeaDummy().GetPosDesdeLaQueMeMataron());
								DondeMiraNormal.DP2.DP_NULL();
								PonEnModo_Independiente(TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS, DondeMiraNormal);
							}
						}
						else
						{
							// Other guards crouch only in STG_INVASION, and only when
							// m_iTimerYendoAgachado holds -1. Loading it with TICKS_EN_AGACHADO
							// stops a later corpse event from restarting the crouch while the
							// timer is loaded.
							if (m_EstadoGl == TEstadoGlobal.STG_INVASION)
							{
								if (m_iTimerYendoAgachado == -1)
								{
									PonEnSubEstado_Iv_Invadiendo_Agachandose();
									m_iTimerYendoAgachado = TICKS_EN_AGACHADO;
									VuelveAlScriptSiHay();
									bSucedeAlgo = true;
								}
							}
						}
					}
				}
				break;

			// Nothing happens for this event and bSucedeAlgo stays false.
			case CASSentidos.TEvento.EV_OIR_MUERTO_VISTO:
				// Esto no está considerado porque el aleman siempre comunica el caver de un aleman con un mensaje, en vez de visualmente
				break;

			case CASSentidos.TEvento.EV_GOTO_POS:
				// Only a sniper whose sniper rifle still has bullets responds, heading to the
				// event position with no second position.
				if (!bDisparadorEjecutando && m_pBicho.GetFlags().IsSet(CBicho.TFlags.FL_FRANCOTIRADOR_ALEMAN) && m_pDisparador.CheckArmaConBalas(IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO))
				{
					TDobleDescPos ddDondeMiraNormal = new TDobleDescPos();
					ddDondeMiraNormal.DP1.CopyFrom(eventoTop.DescPos);
					ddDondeMiraNormal.DP2.DP_NULL();
					PonEnModo_Independiente(TEstadoIndep.STI_FRANCOTIRADOR_GOTO_POS, ddDondeMiraNormal);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_OIR_DISPARO:
				if (!bDisparadorEjecutando)
				{
					// The look position defaults to where the shot was heard. It is replaced by
					// the shooter's real position when the shooter is not inside a habitaculo and
					// either this guard may leave its post or both share a scenario index.
					TDescriptorPosicion DescPosAImirar = new TDescriptorPosicion(eventoTop.DescPos);

					CBicho pBichoDelQueDisparan = eventoTop.pBicho;

					if (pBichoDelQueDisparan != null)
					{
						if (pBichoDelQueDisparan.GetBichoHabitaculoEnElQueEsta() == null)
						{
							if (TestPuedeSalirDelSitio() || pBichoDelQueDisparan.m_nEscenario == m_pBicho.m_nEscenario)
							{
								DescPosAImirar.CopyFrom(pBichoDelQueDisparan.GetpDescPos());
							}
						}
					}

					// Tema agachado
					bool bMeHagoElLoco = true;
					// During invasion, a shooter that is lying down or crouched gets a TBichoVisto
					// built by hand from the resolved position and is handled as
					// STI_ATENDIENDO_ENEMIGO_AGACHADO. Every other case attends the shot.
					if (m_bYaHeEntradoEnComportamientoInvasion && pBichoDelQueDisparan != null && pBichoDelQueDisparan.GetGEL() != null)
					{
						CGestorEstadosLogicos.TEstadoLogico EstadoLogicoDelQueDispara = pBichoDelQueDisparan.GetGEL().GetEstadoLogico();

						if (EstadoLogicoDelQueDispara == CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO || EstadoLogicoDelQueDispara == CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO)
						{
							TBichoVisto TargetMierdavisual = new TBichoVisto();
							TargetMierdavisual.pBicho = pBichoDelQueDisparan;
							TargetMierdavisual.DescPosVisto.CopyFrom(DescPosAImirar);

							m_bHayQueOrientarseAlSalirDeHabitaculo = true;
							m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(TargetMierdavisual.DescPosVisto);
							PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_ENEMIGO_AGACHADO, TargetMierdavisual);
						
							bMeHagoElLoco = false;

							bSucedeAlgo = true;
						}
					}

					if (bMeHagoElLoco)
					{
						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(DescPosAImirar);
						PonEnModo_Independiente(CAlemanScript.TEstadoIndep.STI_ATENDIENDO_DISPARO, DescPosAImirar);
						bSucedeAlgo = true;
					}
				}
				break;

			case CASSentidos.TEvento.EV_VEB_TABACO:
				// Si he dado la alarma no meto mano
				if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE && m_EstadoIn != CAlemanScript.TEstadoIndep.STI_ATENDIENDO_TABACO && !m_bYaHeEntradoEnComportamientoInvasion)
				{
					if (!bDisparadorEjecutando)
					{
						// If the guard cannot leave its post or cannot take the item, it shrugs
						// instead. The orange trace and the ignore timer keep the same event from
						// firing again for NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS ticks.
						if (TestPuedeSalirDelSitio() && PuedoCogerBicho(eventoTop.TargetVisto.GetBichoAunqueSeaDummy()))
						{
							m_bHayQueOrientarseAlSalirDeHabitaculo = true;
							m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

							PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_TABACO, eventoTop.TargetVisto.GetBichoAunqueSeaDummy(), false);
							bSucedeAlgo = true;
						}
						else
						{
							PonTrazaNaranja(eventoTop.TargetVisto.GetBichoAunqueSeaDummy(), TICKS_TRAZA_NARANJA_DESVANECIENTE);
							m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_TABACO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);

							PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
							bSucedeAlgo = true;
						}
					}
				}
				break;

			case CASSentidos.TEvento.EV_VEB_TINTORRO:
				// Same flow as tobacco, but the only state gate is not being in invasion
				// behaviour.
				if (!m_bYaHeEntradoEnComportamientoInvasion)
				{
					if (!bDisparadorEjecutando)
					{
						if (TestPuedeSalirDelSitio() && PuedoCogerBicho(eventoTop.TargetVisto.GetBichoAunqueSeaDummy()))
						{
							m_bHayQueOrientarseAlSalirDeHabitaculo = true;
							m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

							PonEnModo_Independiente(TEstadoIndep.STI_COGER_BOTELLA_TINTORRO, eventoTop.TargetVisto);
							bSucedeAlgo = true;
						}
						else
						{
							PonTrazaNaranja(eventoTop.TargetVisto.GetBichoAunqueSeaDummy(), TICKS_TRAZA_NARANJA_DESVANECIENTE);
							m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_TINTORRO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);

							PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
							bSucedeAlgo = true;
						}
					}
				}
				break;

			case CASSentidos.TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO:

				if (!bDisparadorEjecutando)
				{
					// A stunned or tied German is attended whenever the guard may leave its post.
					// Otherwise the guard shrugs and ignores the event for a while.
					if (TestPuedeSalirDelSitio())
					{
						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

						PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_ALEMAN_ATONTADO, eventoTop.TargetVisto.GetBichoVisto());
						bSucedeAlgo = true;
					}
					else
					{
						PonTrazaNaranja(eventoTop.TargetVisto.GetBichoAunqueSeaDummy(), TICKS_TRAZA_NARANJA_DESVANECIENTE);
						m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_ALEMAN_ATONTADO_O_ATADO_Y_AMORDAZADO, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);

						PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
						bSucedeAlgo = true;
					}
				}
				break;

			case CASSentidos.TEvento.EV_VEB_HAB_ALIADO:
				// The branches have a fixed priority: the alarm flag first, then grenades, then
				// shooting. With the flag set, the target is always copied into
				// m_TargetInDarAlarmaTarget, but the alarm state is restarted only when the guard
				// is not already in STI_DANDO_ALARMA.
				if ((m_uFlags & (uint)TFlags.FL_ALARMA_AL_REENCONTRAR_AVION) != 0)
				{
					// Va a por su alarma
					m_TargetInDarAlarmaTarget.CopyFrom(eventoTop.TargetVisto);

					if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE || m_EstadoIn != CAlemanScript.TEstadoIndep.STI_DANDO_ALARMA)
					{
						IniciaModoIndependiente();
						PonEnModo_Independiente(TEstadoIndep.STI_DANDO_ALARMA, eventoTop.TargetVisto);
						bSucedeAlgo = true;
					}
				}
				else if (m_uNumGranadas != 0)
				{
					// Ve2 le veo2, repitiendo el estado de antes
					PonEnModo_Independiente(TEstadoIndep.STI_GRANADERO_ATACA_GRUPO, eventoTop.TargetVisto);
				}
				else if (!bDisparadorEjecutando)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

					PonEnModo_Independiente_DisparandoTarget(eventoTop.TargetVisto);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_OIR_EXPLOSION:
				if (!bDisparadorEjecutando)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.DescPos);
					// Explosions and alarms share STI_ATENDIENDO_EXPLOSION and face the event
					// position.
					PonEnModo_Independiente(CAlemanScript.TEstadoIndep.STI_ATENDIENDO_EXPLOSION, eventoTop.DescPos);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_OIR_ALARMA:
				if (!bDisparadorEjecutando)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.DescPos);

					PonEnModo_Independiente(CAlemanScript.TEstadoIndep.STI_ATENDIENDO_EXPLOSION, eventoTop.DescPos);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_VEB_PISADA:
				if (!bDisparadorEjecutando)
				{
					if (TestPuedeSalirDelSitio())
					{
						// Footprints pass the footprint sensation itself and set no orientation.
						PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_PISADAS, eventoTop.SensaPisada);
						bSucedeAlgo = true;
					}
				}
				break;

			case CASSentidos.TEvento.EV_OIR_CAER_CUERPO:

				// A falling body is attended even while a shot is in progress; only invasion
				// behaviour blocks it.
				if (!m_bYaHeEntradoEnComportamientoInvasion)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.DescPos);
					PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO, eventoTop.DescPos);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_OIR_MOVIMIENTO_PERSONA:
			case CASSentidos.TEvento.EV_OIR_PERRITO:
				if (!bDisparadorEjecutando)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.DescPos);
					PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_ENCARANDO_SONIDO, eventoTop.DescPos);
					bSucedeAlgo = true;
				}
				break;
			case CASSentidos.TEvento.EV_OIR_GOLPE_EN_PARED:
				if (!bDisparadorEjecutando)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.SonLog.DescPos);
					// Wall knocks and decoys pass the whole logical sound and face its position.
					// Decoys are also blocked for good once m_bNuncaMasAtenderSenuelo is set.
					PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_YENDO_A_SONIDO, eventoTop.SonLog);
					bSucedeAlgo = true;
				}
				break;
			case CASSentidos.TEvento.EV_OIR_SENUELO:
				if (!bDisparadorEjecutando && !m_bNuncaMasAtenderSenuelo)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.SonLog.DescPos);
					PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_SENUELO, eventoTop.SonLog);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_VEB_CHIVATAZO:
				if (!bDisparadorEjecutando)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());
					// The new state receives both the informer (eventoTop.pBicho) and the creature
					// being reported.
					PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_NINO, eventoTop.pBicho, eventoTop.TargetVisto.GetBichoVisto());
					bSucedeAlgo = true;
				}
				break;
			case CASSentidos.TEvento.EV_VEB_NINO:
				// Este no va a ir a por nadie, ya que puede estar en otro sitio, lejos del que me queria chivar, 'si estoy en Base me espero, si NO JODAME!
				if (TestPuedeSalirDelSitio() && !bDisparadorEjecutando)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());
					PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_NINO_VISTO, eventoTop.TargetVisto.GetBichoVisto());
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_VEB_MISIONERO:
				if (!bDisparadorEjecutando)
				{
					bool bVaAVer = false;
			
					if (TestPuedeSalirDelSitio())
					{
						bVaAVer = true;
					}
					else if (Misc.Dist2DescPos(eventoTop.TargetVisto.GetBichoVisto().pBicho.GetpDescPos(), m_pBicho.GetpDescPos()) < DIST2_PARA_REGANAR_A_MISIONERO_SIN_SALIR_DEL_SITIO)
					{
						bVaAVer = true;
					}


					// An incapacitated missionary cancels the visit whatever the distance test
					// gave.
					if (eventoTop.TargetVisto.GetBichoAunqueSeaDummy().GetFlags().IsSet(CBicho.TFlags.FL_BICHO_INCAPACITADO))
					{
						bVaAVer = false;
					}

					if (bVaAVer)
					{
						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());
						PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_MISIONERO, eventoTop.TargetVisto.GetBichoVisto());
						bSucedeAlgo = true;
					}
				}
				break;

			case CASSentidos.TEvento.EV_VEB_TIBURON:
				// A shark that is not dead or dying is shot like any other target.
				if (!eventoTop.TargetVisto.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo() && !bDisparadorEjecutando)
				{
					m_bHayQueOrientarseAlSalirDeHabitaculo = true;
					m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());

					PonEnModo_Independiente_DisparandoTarget(eventoTop.TargetVisto);
					bSucedeAlgo = true;
				}
				break;

			case CASSentidos.TEvento.EV_VEB_TIO_EN_PELOTAS:
				if (TestPuedeSalirDelSitio())		// Si es que no esta en juego para el, que pa eso pasa de lo que le cuata
				{
					// A null here means the naked target is gone. In that case the guard shrugs
					// and ignores this event kind for a while.
					CBicho        pConPelotas     = eventoTop.TargetVisto.GetBicho();

					if (pConPelotas != null)	// por si me lo cascado en 1 tick
					{
						TINFO_TIO_EN_PELOTAS Info = new TINFO_TIO_EN_PELOTAS();

						Info.pAlemanQueTeHaVisto = m_pBicho;
						// The target answers through the Info object it is given. The guard acts
						// only when uFlags equals exactly F_DEBES_ATENDER combined with
						// F_MSJ_PROCESADO; any other value leaves bSucedeAlgo false.
						pConPelotas.RecibeMensaje(TMensaje.MSG_DIME_DONDE_TE_DESPELOTARON,
												  Info);

						if (Info.uFlags == (TINFO_TIO_EN_PELOTAS.F_DEBES_ATENDER | TINFO_TIO_EN_PELOTAS.F_MSJ_PROCESADO))
						{
							// The destination set is reset to 8 slots and given the one reported
							// spot, which STI_ALEMAN_IR_PUNTOS then walks to.
							m_ConjuntoDestinosAIP.Init(8);
							m_ConjuntoDestinosAIP.Inserta(new TDescriptorPosicion(Info.descPosDondeOcurrio));

							m_bHayQueOrientarseAlSalirDeHabitaculo = true;
							m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(Info.descPosDondeOcurrio);
							PonEnModo_Independiente(TEstadoIndep.STI_ALEMAN_IR_PUNTOS);
							bSucedeAlgo = true;
						}
					}
					else
					{
						// Ya he avisado de que me distraiga, con lo cual ha perdido el mensaje y no he de volver a atenderle
						m_pSentidos.SetTiempoIgnorarEvento(CASSentidos.TEvento.EV_VEB_TIO_EN_PELOTAS, NUM_TICKS_IGNORANDO_TRAS_ENCOGER_HOMBROS);

						PonEnModo_Independiente(TEstadoIndep.STI_ENCOGIENDO_HOMBROS);
						bSucedeAlgo = true;
					}
				}
				break;

			// Estos dos no voy a querer compartirlos...
			case CASSentidos.TEvento.EV_IR_TELEFONO:
				// Si estoy delante del telefono ha podido suceder que el monga me toque los webs sin darme ni cuenta, con lo cual me lo trago
				// Llamada normal.
				// AIP -> AIP, u orden 'ir a telefono'.
				m_uFlags |= (uint)TFlags.FL_LLAMADA_ACTIVA;		// Por si las moscas
				// The telephone has no gates at all: it marks the call as active and always
				// reports a reaction.
				PonEnModo_Independiente(TEstadoIndep.STI_CONTESTAR_EL_TELEFONO, eventoTop.pBicho, false);
				bSucedeAlgo = true;
				break;

			case CASSentidos.TEvento.EV_TOMA_UN_TRAGUITO:
				// Siempre el tintorro pasa de los nervios y va al rollo, no se pone nunca nervioso antes de coger el tintorro.
				if (!bDisparadorEjecutando && !m_bYaHeEntradoEnComportamientoHuida && !m_bYaHeEntradoEnComportamientoInvasion)
				{
					// Both the drink and cigarette orders call the state setter directly. They
					// need an assigned target and no flight or invasion behaviour.
					if (eventoTop.TargetVisto.Asignado())
					{
						PonEnEstado_In_CogerBotellaTintorro(eventoTop.TargetVisto);
						bSucedeAlgo = true;
					}
				}
				break;

			case CASSentidos.TEvento.EV_FUMATE_UN_PITILLO:
				// Siempre el tabaco pasa de los nervios y va al rollo, no se pone nunca nervioso antes de coger el tintorro.
				if (!bDisparadorEjecutando && !m_bYaHeEntradoEnComportamientoHuida && !m_bYaHeEntradoEnComportamientoInvasion)
				{
					if (eventoTop.TargetVisto.Asignado())
					{
						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.TargetVisto.GetDescPos());
						PonEnEstado_In_AtendiendoTabaco(eventoTop.TargetVisto.GetBichoAunqueSeaDummy());
						bSucedeAlgo = true;
					}
				}
				break;

			case CASSentidos.TEvento.EV_MIRA_EL_GARFIO:
				if (!bDisparadorEjecutando && !m_bYaHeEntradoEnComportamientoHuida && !m_bYaHeEntradoEnComportamientoInvasion)
				{
					// Re-entering a state the guard is already in is skipped, so a repeated event
					// does not restart it. The garfio case faces the guard's own position.
					if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE || m_EstadoIn != TEstadoIndep.STI_ATENDIENDO_GARFIO)
					{
						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(m_pBicho.GetpDescPos());
						PonEnEstado_In_AtendiendoGarfio(m_pBicho.GetpDescPos());
						bSucedeAlgo = true;
					}
				}
				break;

			case CASSentidos.TEvento.EV_MIRA_LA_TRAMPA_FOSO:

				if (!bDisparadorEjecutando && !m_bYaHeEntradoEnComportamientoHuida && !m_bYaHeEntradoEnComportamientoInvasion)
				{
					if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE || m_EstadoIn != TEstadoIndep.STI_ATENDIENDO_FOSO)
					{
						m_bHayQueOrientarseAlSalirDeHabitaculo = true;
						m_DescposOrientarseAlSalirDeHabitaculo.CopyFrom(eventoTop.DescPos);
						PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_FOSO, eventoTop.TargetVisto.GetBichoAunqueSeaDummy(), false);
						bSucedeAlgo = true;
					}
				}
				break;

			case CASSentidos.TEvento.EV_NULO:
				// An empty event reports nothing.
				bSucedeAlgo = false;
				break;
			case CASSentidos.TEvento.EV_VEB_MOLOTOV:
				if (!bDisparadorEjecutando)
				{
					// The molotov case skips re-entry like the garfio case and sets no
					// orientation.
					if (m_EstadoGl != CAlemanScript.TEstadoGlobal.STG_INDEPENDIENTE || m_EstadoIn != TEstadoIndep.STI_ATENDIENDO_MOLOTOV)
					{
						PonEnModo_Independiente(TEstadoIndep.STI_ATENDIENDO_MOLOTOV, eventoTop.TargetVisto.GetDescPos());
						bSucedeAlgo = true;
					}
				}
				break;
			}

			// With bools, & evaluates both sides. The notification goes out only when the caller
			// asked for it and a reaction actually started.
			if (_bNotifica & bSucedeAlgo)	// Aunque no me de la gana, soy importante
			{
				NotificaAIntendenciaSiAliadoVisto();
			}
		}

		return bSucedeAlgo;
	}

	//----------------------------------------------------------------------------------------------------
	private bool                TestSucedeAlgoEnVigilancia_Invasion      (bool _bNotifica = false)
	{
		// Invasion shares the same event handling.
		return TestSucedeAlgoEnVigilancia_Script(_bNotifica);
	}


	//----------------------------------------------------------------------------------------------------
	private      bool                TestSucedeAlgoEnVigilancia_Patrullando                     (bool _bNotifica = false)
	{
		// Patrol also uses the same event handling unchanged.
		return TestSucedeAlgoEnVigilancia_Script(_bNotifica);
	}
}
