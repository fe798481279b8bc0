/*
 * Handles every message sent to this script's character. It reads the integer message code and
 * casts objParam to the payload type that code expects. Query messages write their answer back
 * into the payload object. Some messages are passed on to the senses, shooter, death or
 * head-watcher components. Others change mode through the PonEnModo_* methods. Bits in m_uFlags,
 * shared by many cases, decide whether a message is acted on, so a bit set by one message can
 * block or unlock another.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
	/// <summary>
	/// objParam has no single type: each case casts it to what its sender is expected to pass, so a
	/// payload of the wrong type fails at that cast.
	/// </summary>
	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		// The as-cast yields null for any payload that is not a MsgTypeContainer.
		// MSG_ERES_ATONTADO and MSG_ERES_GASEADO fall back to 0 in that case. MSG_TRIGGER,
		// MSG_TE_DESLUMBRO and MSG_HAS_SIDO_EXAMINADO_POR_UN_ALEMAN read it directly, so their
		// senders must pass a container.
		MsgTypeContainer msgTypeContainer = objParam as MsgTypeContainer;
		switch ((TMensaje)iMensaje)
		{
		case TMensaje.MSG_DIME_LO_QUE_HACES:
		{
			TMsgDimeLoQueHaces tMsgDimeLoQueHaces = (TMsgDimeLoQueHaces)objParam;
			// Both seen references are cleared first, so a branch that fills only one side leaves
			// the other null.
			tMsgDimeLoQueHaces.DummyVisto.pDummy = null;
			tMsgDimeLoQueHaces.BichoVisto.pBicho = null;
			// In independent mode, each shooting substate reports its own target field.
			// DISPARANDO_QUIETO and DISPARANDO_FRANCOTIRADOR share m_TargetVistoInDIQ, and any
			// other substate reports ST_NINGUNO.
			if (m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE)
			{
				switch (m_EstadoIn)
				{
				case TEstadoIndep.STI_DISPARANDO:
					Rellena_MsgDimeLoQueHaces(tMsgDimeLoQueHaces, m_TargetVistoDisparadoInDIS);
					break;
				case TEstadoIndep.STI_ATENDIENDO_HAB:
					tMsgDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO;
					tMsgDimeLoQueHaces.BichoVisto = m_BichoHabInATH;
					break;
				case TEstadoIndep.STI_DISPARANDO_MATA:
					tMsgDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_DISPARANDO_BICHO;
					tMsgDimeLoQueHaces.BichoVisto = m_BichoTargetInDIM;
					break;
				case TEstadoIndep.STI_DISPARANDO_QUIETO:
					Rellena_MsgDimeLoQueHaces(tMsgDimeLoQueHaces, m_TargetVistoInDIQ);
					break;
				case TEstadoIndep.STI_DISPARANDO_FRANCOTIRADOR:
					Rellena_MsgDimeLoQueHaces(tMsgDimeLoQueHaces, m_TargetVistoInDIQ);
					break;
				default:
					tMsgDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_NINGUNO;
					break;
				}
			}
			else if ((m_uFlags & 2147483648u) != 0)
			{
				if (m_UltBichoImpacto.pBicho != null)
				{
					tMsgDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_HERIDO_BICHO;
					tMsgDimeLoQueHaces.BichoVisto.CopyFrom(m_UltBichoImpacto);
				}
				else if (m_UltDummyImpacto.pDummy != null)
				{
					tMsgDimeLoQueHaces.Estado = TMsgDimeLoQueHaces.TEstado.ST_HERIDO_DUMMY;
					tMsgDimeLoQueHaces.DummyVisto.CopyFrom(m_UltDummyImpacto);
				}
			}
			break;
		}
		case TMensaje.MSG_ERES_IMPACTADO:
		{
			TMsgImpacto tMsgImpacto = (TMsgImpacto)objParam;
			// An explosion that reaches a body whose death sequence is already running asks
			// m_pMuerte to put out its fire.
			if (m_pBicho.EstaMuertoOMuriendo() && tMsgImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION && m_pMuerte.GetEstado() == CMuerte.TEstado.ST_EJECUTANDO)
			{
				m_pMuerte.DetenFuegoSiHaceFalta();
			}
			// A hit is taken if the character is alive or the hit is an explosion, and also either
			// no immunity ticks remain or the hit is not a pistol. Example: a pistol hit while
			// m_TicksInmune is 4 is ignored, but an explosion at 4 is taken and resets the counter
			// to 10.
			if ((!m_pBicho.EstaMuertoOMuriendo() || tMsgImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION) && (m_TicksInmune == 0 || tMsgImpacto.pImpacto.GetInfo().TipoImpacto != CImpacto.TTipoImpacto.PISTOLA))
			{
				m_TicksInmune = 10;
				PonEnModo_Herido(tMsgImpacto);
			}
			break;
		}
		case TMensaje.MSG_EJECUTA_SCRIPT:
			// A dead character ignores script orders entirely.
			if (m_pMuerte.GetSalud() == CMuerte.TEstadoSalud.STS_MUERTO)
			{
				break;
			}
			{
				TMsgEjecutaScript tMsgEjecutaScript = (TMsgEjecutaScript)objParam;
				// The script is stored and the reactivity flags are refreshed before availability
				// is tested, so both branches below keep the new script.
				m_pSigueScript.AsignaScript(tMsgEjecutaScript, m_pStScript);
				ActualizaFlagsReactividad();
				if (m_bYaHeEntradoEnComportamientoHuida)
				{
					SalgoDelComportamientoHuida();
				}
				// A forced script enters script mode even when TestDisponibleParaScript refuses.
				// Otherwise the character keeps its current mode and only the 8192u bit is set.
				if (TestDisponibleParaScript() || tMsgEjecutaScript.bEjecutarScriptATodaCosta)
				{
					m_bEscanearPorOrdenTL_PONTE_A_ESCANEAR = true;
					PonEnModo_Script();
				}
				else
				{
					m_uFlags |= 8192u;
				}
				break;
			}
		case TMensaje.MSG_DAME_TU_STRUCT_ESTADO_SCRIPT:
			((CListaMiembrosGrupoScript.TDatMiembro)objParam).pStScript = m_pStScript;
			break;
		case TMensaje.MSG_PUEDES_MATAR_AL_BICHO:
		{
			TMsgPuedesMatar tMsgPuedesMatar = (TMsgPuedesMatar)objParam;
			tMsgPuedesMatar.bPuedes = TestPuedoMatarAlBicho(tMsgPuedesMatar.pBichoVictima);
			break;
		}
		case TMensaje.MSG_MATA_AL_BICHO:
			if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO)
			{
				// The bicho passed in becomes the target of the STI_DISPARANDO_MATA substate.
				PonEnModo_Independiente(TEstadoIndep.STI_DISPARANDO_MATA, (CBicho)objParam);
			}
			break;
		case TMensaje.MSG_TE_ESTOY_DISTRAYENDO:
			// When the distraction is refused, message 87 is sent back to the distractor. It is
			// refused if the character is nervous, dead, in STG_ENFUNDAR, or its cursor flags lack
			// 8u. A character that is already distracted neither switches nor replies.
			if (!EnEstadoNervioso())
			{
				m_bMensajeDistrayendoRecibido = true;
				if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO && m_EstadoGl != TEstadoGlobal.STG_ENFUNDAR)
				{
					if (m_EstadoGl != TEstadoGlobal.STG_INDEPENDIENTE || m_EstadoIn != TEstadoIndep.STI_DISTRAIDO)
					{
						if (m_pBicho.GetFlagsCursor().IsSet(8u))
						{
							PonEnModo_Independiente(TEstadoIndep.STI_DISTRAIDO, (CBicho)objParam);
						}
						else
						{
							((CBicho)objParam).RecibeMensaje(87, null);
						}
					}
				}
				else
				{
					((CBicho)objParam).RecibeMensaje(87, null);
				}
			}
			else
			{
				((CBicho)objParam).RecibeMensaje(87, null);
			}
			break;
		case TMensaje.MSG_MIRA_HACIA_ALLI:
		{
			m_bMensajeDistrayendoRecibido = true;
			// This case and MSG_TE_MANDO_A_PUNTO act only while distracted. Each stores the
			// destination and sets m_uEventosIDO to 1 for looking or 2 for being sent, and a null
			// descriptor leaves any earlier event in place.
			if (m_EstadoGl != TEstadoGlobal.STG_INDEPENDIENTE || m_EstadoIn != TEstadoIndep.STI_DISTRAIDO)
			{
				break;
			}
			TDescriptorPosicion descPosDistraccion = (TDescriptorPosicion)objParam;
			if (descPosDistraccion != null)
			{
				m_DescPosDestinoIDO.CopyFrom(descPosDistraccion);
				m_uEventosIDO = 1u;
			}
			break;
		}
		case TMensaje.MSG_TE_MANDO_A_PUNTO:
		{
			m_bMensajeDistrayendoRecibido = true;
			if (m_EstadoGl != TEstadoGlobal.STG_INDEPENDIENTE || m_EstadoIn != TEstadoIndep.STI_DISTRAIDO)
			{
				break;
			}
			TDescriptorPosicion tDescriptorPosicion = (TDescriptorPosicion)objParam;
			if (tDescriptorPosicion != null)
			{
				m_DescPosDestinoIDO.CopyFrom(tDescriptorPosicion);
				m_uEventosIDO = 2u;
			}
			break;
		}
		case TMensaje.MSG_FINALIZA_SCRIPT:
			// The script ends only for a living character. A return to patrol happens only while
			// the 2147483648u bit, the same one the queries use to report a hit, is clear.
			if (m_pMuerte.GetSalud() != CMuerte.TEstadoSalud.STS_MUERTO)
			{
				m_pSigueScript.FinalizaScript(m_pStScript);
				if ((m_uFlags & 2147483648u) == 0)
				{
					PonEnModo_Patrullando();
				}
			}
			break;
		case TMensaje.MSG_QUE_HACES:
		{
			TMsgQueHaces tMsgQueHaces = (TMsgQueHaces)objParam;
			// The reply is reset first. Only the DISPARANDO and DISPARANDO_QUIETO substates
			// overwrite it, so every other independent substate answers ST_NULO.
			tMsgQueHaces.Estado = TMsgQueHaces.TEstado.ST_NULO;
			tMsgQueHaces.BichoVisto.BorraVars();
			if (m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE)
			{
				switch (m_EstadoIn)
				{
				case TEstadoIndep.STI_DISPARANDO:
					tMsgQueHaces.Estado = TMsgQueHaces.TEstado.ST_DISPARANDO;
					tMsgQueHaces.BichoVisto.CopyFrom(m_TargetVistoDisparadoInDIS.GetBichoVisto());
					break;
				case TEstadoIndep.STI_DISPARANDO_QUIETO:
					tMsgQueHaces.Estado = TMsgQueHaces.TEstado.ST_DISPARANDO;
					tMsgQueHaces.BichoVisto.CopyFrom(m_TargetVistoInDIQ.GetBichoVisto());
					break;
				}
			}
			else if ((m_uFlags & 2147483648u) != 0)
			{
				tMsgQueHaces.Estado = TMsgQueHaces.TEstado.ST_HERIDO;
				tMsgQueHaces.BichoVisto.CopyFrom(m_UltBichoImpacto);
			}
			break;
		}
		case TMensaje.MSG_A_QUIEN_DISPARAS:
		{
			// The caller's TBichoVisto is filled from the current target, or nulled (reference and
			// position) when the character is not shooting.
			TBichoVisto tBichoVisto = (TBichoVisto)objParam;
			if (m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE && m_EstadoIn == TEstadoIndep.STI_DISPARANDO)
			{
				tBichoVisto.CopyFrom(m_TargetVistoDisparadoInDIS.GetBichoVisto());
			}
			else if (m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE && m_EstadoIn == TEstadoIndep.STI_DISPARANDO_QUIETO)
			{
				tBichoVisto.CopyFrom(m_TargetVistoInDIQ.GetBichoVisto());
			}
			else
			{
				tBichoVisto.pBicho = null;
				tBichoVisto.DescPosVisto.DP_NULL();
			}
			break;
		}
		case TMensaje.MSG_TE_COJO_PARA_LLEVARTE:
			// A dead or dying body leaves carrying to m_pMuerte. A living one is hooked to the
			// carrier and remembers it, and the 4096u bit is set, which the release messages
			// clear.
			if (m_pBicho.EstaMuertoOMuriendo())
			{
				m_pMuerte.RecibeMensaje(iMensaje, objParam);
				break;
			}
			QuitaSecuenciaAleSiPuesta();
			m_pBicho.Anim_Muerto(false);
			m_pBicho.Anim_Engancha((CBicho)objParam);
			m_bLlevadoGlMUE = true;
			m_pBichoQueMeLlevaGlMUE = (CBicho)objParam;
			m_uFlags |= 4096u;
			break;
		case TMensaje.MSG_DEJO_DE_LLEVARTE:
			if (m_pBicho.EstaMuertoOMuriendo())
			{
				m_pMuerte.RecibeMensaje(iMensaje, objParam);
				break;
			}
			// Release unhooks, plays sequence 709 and forgets the carrier. It resets the recorded
			// kill position to null descriptors with -1, the kill type to 0 and the attender to
			// null.
			m_pBicho.Anim_Desengancha();
			m_pBicho.Anim_Muerto(false);
			PonSecuenciaAle(709u, _bPermiteSecHerido: true);
			m_bLlevadoGlMUE = false;
			m_pBichoQueMeLlevaGlMUE = null;
			{
				TDescriptorPosicion descPosNula = new TDescriptorPosicion();
				descPosNula.DP_NULL();
				m_pBicho.SetPosicionDesdeLaQueMeMataron(descPosNula, descPosNula, -1);
				m_pBicho.SetTipoAsesinato(0u);
				m_pBicho.SetPorQuienHasSidoAtendido(null);
				SetDatosDesnudo(m_pBicho.GetpDescPos());
				// 4294963199u is every bit except 4096u, so this clears exactly the bit set when
				// carrying began.
				m_uFlags &= 4294963199u;
				break;
			}
		// Dragging hooks the body the same way carrying does, including the 4096u bit.
		case TMensaje.MSG_TE_COJO_PARA_ARRASTRARTE:
			if (m_pBicho.EstaMuertoOMuriendo())
			{
				m_pMuerte.RecibeMensaje(iMensaje, objParam);
				break;
			}
			QuitaSecuenciaAleSiPuesta();
			m_pBicho.Anim_Muerto(false);
			m_pBicho.Anim_Engancha((CBicho)objParam);
			m_bLlevadoGlMUE = true;
			m_pBichoQueMeLlevaGlMUE = (CBicho)objParam;
			m_uFlags |= 4096u;
			break;
		case TMensaje.MSG_DEJO_DE_ARRASTRARTE:
			if (m_pBicho.EstaMuertoOMuriendo())
			{
				m_pMuerte.RecibeMensaje(iMensaje, objParam);
				break;
			}
			m_pBicho.Anim_Desengancha();
			m_pBicho.Anim_Muerto(false);
			PonSecuenciaAle(709u, _bPermiteSecHerido: true);
			{
				// Besides the carry-release steps, dragging release also puts a pedestrian motor
				// into free animation mode 709.
				if (m_pBicho.GetMotor() is CMotorPeaton cMotorPeaton4)
				{
					cMotorPeaton4.m_UsaAnim.SetModoAnimLibre(709u);
				}
				m_bLlevadoGlMUE = false;
				m_pBichoQueMeLlevaGlMUE = null;
				TDescriptorPosicion descPosNula = new TDescriptorPosicion();
				descPosNula.DP_NULL();
				m_pBicho.SetPosicionDesdeLaQueMeMataron(descPosNula, descPosNula, -1);
				m_pBicho.SetTipoAsesinato(0u);
				m_pBicho.SetPorQuienHasSidoAtendido(null);
				SetDatosDesnudo(m_pBicho.GetpDescPos());
				m_uFlags &= 4294963199u;
				break;
			}
		case TMensaje.MSG_DEJA_LA_CABEZA_LIBRE:
			m_pVigilador.SetCabezaLibre();
			break;
		case TMensaje.MSG_RESET_CABEZA:
			m_pVigilador.Escanear();
			break;
		case TMensaje.MSG_TRIGGER:
		{
			// Route triggers are ignored while any 4294400u bit is set. The first route event
			// equal to the trigger value switches the route, and the route resumes only if
			// patrolling was already running. With no match, nothing changes.
			if ((m_uFlags & 4294400u) != 0)
			{
				break;
			}
			for (int j = 0; j < m_nCantidadDeEventosRuta; j++)
			{
				if (m_pnEventosRuta[j] != msgTypeContainer.m_uint)
				{
					continue;
				}
				m_pGMov.CambiaARutaDeEvento(msgTypeContainer.m_uint);
				if (m_pGMov.PatrullajeEjecutandose())
				{
					m_pGMov.SigueRuta();
				}
				break;
			}
			break;
		}
		case TMensaje.MSG_CALAVERA:
		{
			// Shutdown runs in this order: stop shooting; leave any window and free the head;
			// unhook from positions; cancel wire-cutting partners with message 156; release the
			// tobacco partner with 168; remove the sniper visual; unregister from senses; leave
			// any vehicle on foot; hide; then un-notify each tracked target.
			m_pDisparador.Para();
			if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
			{
				Misc.QuitaDummyDeVentana(m_pBicho);
				m_pBicho.QuitaDeLaVentana();
				m_pVigilador.SetCabezaLibre();
			}
			if (m_pBicho.GetPosicionEnganchado() != null)
			{
				m_pBicho.DesenganchaDePosicion();
			}
			if ((m_EstadoGl == TEstadoGlobal.STG_INVASION && m_EstadoIv == TEstadoInvasion.STV_INVADIENDO && m_SubEstadoIv == TSubEstadoInvasion.SSTV_INV_CORTANDO_ALAMBRADA) || (m_EstadoGl == TEstadoGlobal.STG_SCRIPT && m_EstadoSc == TEstadoScript.STS_CORTANDO_ALAMBRADA && m_SubEstadoSc == TSubEstadoScript.SSTS_CAL_CORTANDO))
			{
				if (m_pOpeAtenIvInv.pBicho != null)
				{
					m_pOpeAtenIvInv.pBicho.RecibeMensaje(156, new MsgTypeContainer(aValue: false));
				}
				if (m_pBichoAlambrada != null)
				{
					m_pBichoAlambrada.RecibeMensaje(156, new MsgTypeContainer(aValue: false));
				}
			}
			if (m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE && m_EstadoIn == TEstadoIndep.STI_ATENDIENDO_TABACO)
			{
				m_pBichoTabaco.RecibeMensaje(168, m_pBicho);
			}
			if (m_pVisualDinMiraFranco != null)
			{
				// The scenario is looked up from the sector of m_TargetVistoInDIQ, so that
				// target's position must still hold a sector.
				CDescEscenario descEscenario = Globals.g_pMundo.GetDescEscenario(m_TargetVistoInDIQ.GetpDescPos().pSector.GetIndiceEscenario());
				if (descEscenario != null && descEscenario.GetEmv() != null)
				{
					descEscenario.GetEmv().BorrarVisualDinamico(m_pVisualDinMiraFranco);
				}
				m_pVisualDinMiraFranco.End();
				// Clearing the reference makes a repeated MSG_CALAVERA skip this block.
				m_pVisualDinMiraFranco = null;
			}
			m_pSentidos.DesregistraGlobalizador();
			if (m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				m_pBicho.GetUsaHab().Salir(TTipoSalida.TS_DEPIE, bUsaAnimacionDeSalirSiTiene: true);
			}
			m_pBicho.SetPintable(bPintable: false);
			if (m_pBicho_Notificado_TeEstoyApuntando != null)
			{
				CTargetVisto targetApuntado = new CTargetVisto();
				targetApuntado.Asigna(m_pBicho_Notificado_TeEstoyApuntando);
				Notifica_TeDejoDeApuntar(targetApuntado);
			}
			if (m_pBicho_Notificado_TeTomoDeTarget != null)
			{
				CTargetVisto targetTomado = new CTargetVisto();
				targetTomado.Asigna(m_pBicho_Notificado_TeTomoDeTarget);
				Notifica_TeDejoDeTarget(targetTomado);
			}
			if (m_pBicho_Notificado_TeEstoyDisparando != null)
			{
				CTargetVisto targetDisparado = new CTargetVisto();
				targetDisparado.Asigna(m_pBicho_Notificado_TeEstoyDisparando);
				Notifica_TeDejoDeDisparar(targetDisparado);
			}
			break;
		}
		case TMensaje.MSG_TE_ESTOY_DICIENDO_LA_POSICION_DE_UN_ALIADO:
			if (!m_pBicho.EstaMuertoOMuriendo())
			{
				m_pSentidos.RecibeMensaje((int)TMensaje.MSG_TE_ESTOY_DICIENDO_LA_POSICION_DE_UN_ALIADO, objParam);
			}
			break;
		case TMensaje.MSG_COLISION_DINAMICA:
		{
			if (m_pBicho.EstaMuertoOMuriendo() || (m_uFlags & 4294400u) != 0)
			{
				break;
			}
			CBicho pBichoChocado = (CBicho)objParam;
			// The collision reaches the senses when the collider is in front, or from any side
			// when the collider is the notified target and not the stealthy stalker. Example: the
			// stalker bumping from behind is ignored, while the current target bumping from behind
			// is reported.
			if (pBichoChocado != null && !((pBichoChocado == m_pBichoAcechandoSigiloso || pBichoChocado != m_pBicho_Notificado_TeTomoDeTarget) && !Misc.BichoEstaDelanteDeBicho(pBichoChocado, m_pBicho)))
			{
				m_pSentidos.RecibeMensaje(iMensaje, objParam);
			}
			break;
		}
		case TMensaje.MSG_FRANCOTIRADOR_ACUDE_A_POS:
			if (!m_pBicho.EstaMuertoOMuriendo() && m_pSentidos != null)
			{
				m_pSentidos.RecibeMensaje(iMensaje, objParam);
			}
			break;
		case TMensaje.MSG_GRANADERO_ATACA_GRUPO_ENEMIGO:
			if (!m_pBicho.EstaMuertoOMuriendo() && m_pSentidos != null)
			{
				m_pSentidos.RecibeMensaje(iMensaje, objParam);
			}
			break;
		case TMensaje.MSG_GRANADERO_ATACA_ENEMIGO_EN_INTERIOR:
			if (!m_pBicho.EstaMuertoOMuriendo() && m_pSentidos != null)
			{
				m_pSentidos.RecibeMensaje(iMensaje, objParam);
			}
			break;
		case TMensaje.MSG_GRANADERO_ATACA_ENEMIGO_EN_VENTANA:
			if (!m_pBicho.EstaMuertoOMuriendo() && m_pSentidos != null)
			{
				m_pSentidos.RecibeMensaje(iMensaje, objParam);
			}
			break;
		case TMensaje.MSG_ERES_ATADO_Y_AMORDAZADO:
			if (m_EstadoGl == TEstadoGlobal.STG_ATONTADO || m_EstadoGl == TEstadoGlobal.STG_CAE_TRAMPA_CABLE)
			{
				PonEnModo_AtadoYAmordazado();
			}
			break;
		case TMensaje.MSG_TE_QUITO_UNIFORME:
			// If no case matches, m_szAniInicial keeps its earlier value and that file is loaded
			// again. Setting 131072u on the bicho enables MSG_DIME_DONDE_TE_DESPELOTARON later.
			if (!m_pMuerte.GetMostrarCadaveres() && m_pBicho.EstaMuerto())
			{
				m_szAniInicial = "sacodesnudo.ani";
			}
			else if (m_pBicho.GetHabloEnAleman())
			{
				m_szAniInicial = "desnudo.ani";
			}
			else if (m_pBicho.GetHabloEnJapones())
			{
				m_szAniInicial = "DesnudoJapo.ani";
			}
			m_pBicho.Anim_CargaFicheroAni(m_szAniInicial);
			m_pBicho.GetFlags().Set(131072u);
			SetDatosDesnudo(m_pBicho.GetpDescPos());
			m_pBicho.GetFlagsVisibilidad().Set(37);
			break;
		case TMensaje.MSG_TE_QUITO_BICHO:
		{
			CBicho pBichoQuitado = (CBicho)objParam;
			if (pBichoQuitado == null)
			{
				break;
			}
			// Taking a generic suit undresses the character just as MSG_TE_QUITO_UNIFORME does.
			// Taking a bicho with cogible flag 16u goes to the shooter and removes the weapon node
			// only for principal weapon types.
			if (pBichoQuitado.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO)
			{
				if (!m_pMuerte.GetMostrarCadaveres() && m_pBicho.EstaMuerto())
				{
					m_szAniInicial = "sacodesnudo.ani";
				}
				else if (m_pBicho.GetHabloEnAleman())
				{
					m_szAniInicial = "desnudo.ani";
				}
				else if (m_pBicho.GetHabloEnJapones())
				{
					m_szAniInicial = "DesnudoJapo.ani";
				}
				m_pBicho.Anim_CargaFicheroAni(m_szAniInicial);
				m_pBicho.GetFlags().Set(131072u);
				SetDatosDesnudo(m_pBicho.GetpDescPos());
				m_pBicho.GetFlagsVisibilidad().Set(37);
			}
			else if (pBichoQuitado.GetFlagsCogible().IsSet(16u))
			{
				if (EsArmaTipoPrincipal(pBichoQuitado.GetTipoBicho()))
				{
					m_pBicho.QuitaNodoArma();
				}
				m_pDisparador.RecibeMensaje(iMensaje, objParam);
				m_bArmaMetidaOSacadaInventario = true;
			}
			break;
		}
		case TMensaje.MSG_TE_PONGO_BICHO:
		{
			CBicho cBicho = (CBicho)objParam;
			// Mirrors the weapon branch of MSG_TE_QUITO_BICHO: only cogible-16u bichos are added,
			// and the node is shown only for principal weapons.
			if (cBicho != null && cBicho.GetFlagsCogible().IsSet(16u))
			{
				if (EsArmaTipoPrincipal(cBicho.GetTipoBicho()))
				{
					m_pBicho.PonNodoArma();
				}
				m_pDisparador.RecibeMensaje(iMensaje, objParam);
				m_bArmaMetidaOSacadaInventario = true;
			}
			break;
		}
		case TMensaje.MSG_DEJAS_DE_ESTAR_ATONTADO:
			// This only acts while a 4294400u bit is set. The reanimator is added to
			// m_ListaAlemanesEnCaminoATP, so a later undressing report will not count it as a new
			// observer. How the wake-up is recorded depends on the global state.
			if ((m_uFlags & 4294400u) != 0)
			{
				CBicho pBichoReanimador = (CBicho)objParam;
				if (pBichoReanimador != null)
				{
					m_ListaAlemanesEnCaminoATP.InsUltimo(pBichoReanimador);
				}
				switch (m_EstadoGl)
				{
				case TEstadoGlobal.STG_ATONTADO:
					SalDelModoAtontado();
					break;
				case TEstadoGlobal.STG_CAE_TRAMPA_CABLE:
					m_uFlagsCTC |= 1u;
					break;
				case TEstadoGlobal.STG_ATADO_Y_AMORDAZADO:
					m_uFlagsAYA |= 1u;
					break;
				}
			}
			break;
		case TMensaje.MSG_NO_DISPARES_QUE_VOY_A_EMPUJARTE:
			m_pDisparador.SetHacerEfectoDeDisparoFogueo(bDebeHacerEfectoDeDisparoFogueo: true);
			break;
		case TMensaje.MSG_TE_EMPUJO:
			// The push is taken when no 4294400u bit is set, or when 1024u is. It turns off the
			// blank-shot effect that MSG_NO_DISPARES_QUE_VOY_A_EMPUJARTE enabled, then stuns for
			// m_nTiempoEnModoEmpujado ticks.
			if ((m_uFlags & 4294400u) == 0 || (m_uFlags & 1024u) != 0)
			{
				m_pDisparador.SetHacerEfectoDeDisparoFogueo(bDebeHacerEfectoDeDisparoFogueo: false);
				PonEnModo_Atontado((uint)m_nTiempoEnModoEmpujado);
			}
			break;
		case TMensaje.MSG_PUEDES_DISPARAR_QUE_NO_VOY_A_EMPUJARTE:
			m_pDisparador.SetHacerEfectoDeDisparoFogueo(bDebeHacerEfectoDeDisparoFogueo: false);
			break;
		case TMensaje.MSG_TE_ACECHO_SIGILOSO:
			m_pBichoAcechandoSigiloso = (CBicho)objParam;
			break;
		case TMensaje.MSG_DEJO_DE_ACECHARTE_SIGILOSO:
			m_pBichoAcechandoSigiloso = null;
			break;
		case TMensaje.MSG_COPILOTO_DISPARA_PUNTO:
		{
			bool entro2 = true;
			// Point-shooting orders are passed to the vehicle as message 24, except while the
			// character is already in DISPARANDO_QUIETO.
			if (m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE && m_EstadoIn == TEstadoIndep.STI_DISPARANDO_QUIETO)
			{
				entro2 = false;
			}
			if (entro2 && !m_pBicho.EstaMuertoOMuriendo() && m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				m_pBicho.GetBichoHabitaculoEnElQueEsta().RecibeMensaje(24, objParam);
			}
			break;
		}
		case TMensaje.MSG_NO_TE_MUEVAS_QUE_TE_VOY_A_ACHUCHILLAR:
		{
			bool bParar = true;
			CBicho.TEstadoFisico estadoFisico = m_pBicho.GetEstadoFisico();
			// A character on a ladder, or one actively facing, scanning, shooting or aiming, keeps
			// moving. Anyone else stops for the knife.
			if (estadoFisico == CBicho.TEstadoFisico.FST_ESCALANDO || estadoFisico == CBicho.TEstadoFisico.FST_COGIENDO_ESCALA || estadoFisico == CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA)
			{
				bParar = false;
			}
			else if (m_EstadoGl == TEstadoGlobal.STG_INDEPENDIENTE && m_EstadoIn == TEstadoIndep.STI_DISPARANDO && (m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_ENCARANDO || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_DISPARANDO || m_SubEstadoIn == TSubEstadoIndep.SSTI_DIS_APUNTANDO_FIJO))
			{
				bParar = false;
			}
			if (bParar)
			{
				m_pGMov.Para();
			}
			break;
		}
		case TMensaje.MSG_IGNORAME_QUE_VOY_PEGADO_A_TI:
			m_pSentidos.IgnoraBicho((CBicho)objParam, bIgnora: true);
			break;
		case TMensaje.MSG_NO_ME_IGNORES_QUE_YA_NO_VOY_PEGADO_A_TI:
			m_pSentidos.IgnoraBicho((CBicho)objParam, bIgnora: false);
			break;
		case TMensaje.MSG_ESTAS_EN_ZONA_DE_ATROPELLO:
			// Fleeing is skipped on ladders and while any 4294400u bit is set.
			if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_ESCALANDO && m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_COGIENDO_ESCALA && m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA && (m_uFlags & 4294400u) == 0)
			{
				PonEnModo_HuyendoDeZonaDeAtropello(((TDescriptorPosicion)objParam).Posicion);
			}
			break;
		case TMensaje.MSG_TE_ME_CAES_DENTRO_Y_MUERES:
		{
			CBicho pBichoQueHaCaidoEnTrampa = (CBicho)objParam;
			// Important objects are dropped before the trap is processed as lethal.
			SueltaObjetosImportantes();
			ProcesaMensajeTrampaFoso(pBichoQueHaCaidoEnTrampa, _bTrampaAsesina: true);
			break;
		}
		case TMensaje.MSG_SUELTA_LA_PUTA_BOMBA:
			if (m_pBicho != null)
			{
				CBicho cBicho = (CBicho)objParam;
				if (cBicho != null)
				{
					// The bomb is removed from the world lists selected by 8u and from the
					// inventory without redrawing.
					Globals.g_pMundo.SacaBichoDeListas(cBicho, 8u);
					m_pBicho.SacaDeInventarioSinPintar(cBicho);
				}
			}
			break;
		case TMensaje.MSG_DIME_DONDE_TE_DESPELOTARON:
		{
			// Only an undressed character, one with flag 131072u, answers.
			if (m_pBicho == null || !m_pBicho.GetFlags().IsSet(131072u))
			{
				break;
			}
			TINFO_TIO_EN_PELOTAS tINFO_TIO_EN_PELOTAS = (TINFO_TIO_EN_PELOTAS)objParam;
			if (tINFO_TIO_EN_PELOTAS != null)
			{
				// uFlags always gets 2. Bit 1 is added, with the place and observer count, only
				// for a new observer while fewer than three have been counted. Example: the first
				// new observer gets uFlags 3 and count 1. A fourth, or one already in the list,
				// gets 2.
				tINFO_TIO_EN_PELOTAS.uFlags = 2u;
				if (m_uNumAlemanesMeHanVistoATP < 3 && !m_ListaAlemanesEnCaminoATP.EstaInsertado(tINFO_TIO_EN_PELOTAS.pAlemanQueTeHaVisto))
				{
					m_uNumAlemanesMeHanVistoATP++;
					m_ListaAlemanesEnCaminoATP.InsUltimo(tINFO_TIO_EN_PELOTAS.pAlemanQueTeHaVisto);
					tINFO_TIO_EN_PELOTAS.uFlags |= 1u;
					tINFO_TIO_EN_PELOTAS.descPosDondeOcurrio.CopyFrom(m_descPosDondeMeQuitaronElUniforme);
					tINFO_TIO_EN_PELOTAS.uNumAlemanesAtendiendo = m_uNumAlemanesMeHanVistoATP;
				}
			}
			break;
		}
		case TMensaje.MSG_TE_INYECTO_UNA_DOSIS:
			// While stunned, the first dose adds the first-dose ticks and the second adds the
			// second-dose ticks. Any later dose sends this character message 5, carrying a savage
			// impact from its own position. The count stops at 2 because that branch does not
			// increment it.
			if ((m_uFlags & 4294400u) != 0)
			{
				bool bTerceraDosis = false;
				int nEjeX = 0;
				switch (m_uNumVecesEnvenenado)
				{
				case 0:
					nEjeX = Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_DURACION_PRIMERA_DOSIS_VENENO;
					break;
				case 1:
					nEjeX = Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_DURACION_SEGUNDA_DOSIS_VENENO;
					break;
				default:
					bTerceraDosis = true;
					break;
				}
				if (bTerceraDosis)
				{
					CImpacto cImpacto = new CImpacto();
					cImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
					TMsgImpacto msgImpactoVeneno = new TMsgImpacto();
					msgImpactoVeneno.pBicho = m_pBicho;
					msgImpactoVeneno.pImpacto = cImpacto;
					msgImpactoVeneno.DescPosOrigen.CopyFrom(m_pBicho.GetpDescPos());
					m_pBicho.RecibeMensaje(5, msgImpactoVeneno);
				}
				else
				{
					m_uNumVecesEnvenenado++;
					// 4195840u and 32768u are both subsets of 4294400u. Which one is set decides
					// whether the stun timer or the cable-trap timer is extended. If only other
					// bits of the mask are set, neither timer grows.
					if ((m_uFlags & 4195840u) != 0)
					{
						m_iTimerGlAtontado += nEjeX;
					}
					else if ((m_uFlags & 32768u) != 0)
					{
						m_uTimerCTC += (uint)nEjeX;
					}
				}
			}
			else
			{
				// A character that is not stunned forgets its memory and enters the poison-dose
				// substate.
				m_pSentidos.BorraMemoria();
				PonEnModo_Independiente(TEstadoIndep.STI_DOSIS_DE_VENENO);
			}
			break;
		case TMensaje.MSG_ERES_ATONTADO:
			// The stun is taken when no 4294400u bit is set, or when 512u is. Its duration is the
			// container's m_uint, or 0 without a container.
			if ((m_uFlags & 4294400u) == 0 || (m_uFlags & 512u) != 0)
			{
				PonEnModo_Atontado(msgTypeContainer?.m_uint ?? 0);
			}
			break;
		case TMensaje.MSG_PONTE_EN_MODO_NARCOTIZADO:
			m_uFlags |= 67108864u;
			break;
		case TMensaje.MSG_TE_LLAMAN_POR_TELEFONO:
			// 5342976u is 4294400u plus 1048576u, so a call is also ignored while the 1048576u
			// bit, the one MSG_TELEFONO_TE_MANDA_A_PUNTO requires, is set.
			if (!m_pBicho.EstaMuertoOMuriendo() && (m_uFlags & 5342976u) == 0 && m_pSentidos != null)
			{
				m_pSentidos.RecibeMensaje(iMensaje, objParam);
			}
			break;
		case TMensaje.MSG_TELEFONO_COLGADO:
			// These masks are the complements of 1048576u and 2097152u. They clear exactly the
			// bits checked and set by MSG_TELEFONO_TE_MANDA_A_PUNTO, and the destination is
			// cleared with them.
			m_uFlags &= 4293918719u;
			m_uFlags &= 4292870143u;
			m_descPosDestinoCET.DP_NULL();
			break;
		case TMensaje.MSG_TELEFONO_TE_MANDA_A_PUNTO:
			// A destination is accepted only while the 1048576u bit is set. Storing it also sets
			// 2097152u.
			if ((m_uFlags & 1048576u) != 0 && objParam != null)
			{
				m_uFlags |= 2097152u;
				m_descPosDestinoCET.CopyFrom((TDescriptorPosicion)objParam);
			}
			break;
		case TMensaje.MSG_TOMA_UN_TRAGUITO:
			m_pSentidos.RecibeMensaje(iMensaje, objParam);
			break;
		case TMensaje.MSG_FUMATE_UN_PITILLO:
			m_pSentidos.RecibeMensaje(iMensaje, objParam);
			break;
		case TMensaje.MSG_TE_DESLUMBRO:
			PonEnModo_Deslumbrado(msgTypeContainer.m_int);
			break;
		case TMensaje.MSG_SUELTA_OBJETOS_IMPORTANTES:
			SueltaObjetosImportantes();
			break;
		case TMensaje.MSG_TROPEZADO_CON_CABLE_GARFIO:
			// Tripping is ignored while the shooter is executing or the character is already in
			// the cable trap. MSG_TROPIEZAS_CONMIGO behaves the same way.
			if (!m_pDisparador.EstaEjecutando() && m_EstadoGl != TEstadoGlobal.STG_CAE_TRAMPA_CABLE)
			{
				PonEnModo_Cae_En_Trampa_Cable();
			}
			break;
		case TMensaje.MSG_TROPIEZAS_CONMIGO:
			if (!m_pDisparador.EstaEjecutando() && m_EstadoGl != TEstadoGlobal.STG_CAE_TRAMPA_CABLE)
			{
				PonEnModo_Cae_En_Trampa_Cable();
			}
			break;
		case TMensaje.MSG_ERES_GASEADO:
			PonEnModo_Atontado((msgTypeContainer?.m_uint ?? 0));
			break;
		case TMensaje.MSG_HAS_SIDO_EXAMINADO_POR_UN_ALEMAN:
			SueltaObjetosImportantes();
			// Being examined drops important objects, clears all visibility flags, removes the
			// bicho from the lists selected by 447u, and starts both blink counters at the same
			// m_int.
			m_pBicho.GetFlagsVisibilidad().ClearAll();
			Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 447u);
			m_iNumTicksAParpadear = msgTypeContainer.m_int;
			m_iNumTicksParpadeando = msgTypeContainer.m_int;
			break;
		// These messages are accepted on purpose and do nothing. Any code not listed anywhere in
		// the switch is also ignored.
		case TMensaje.MSG_DIME_QUE_MUERTO_VES:
		case TMensaje.MSG_DEJO_DE_DISTRAERTE:
		case TMensaje.MSG_NO_ME_DISTRAIGAS:
		case TMensaje.MSG_HAS_SIDO_DESCUBIERTO_ESPIA:
		case TMensaje.MSG_HAS_HECHO_ALGO_QUE_PUEDE_DESCUBRIRTE:
		case TMensaje.MSG_TOMATE_UN_TRAGO:
		case TMensaje.MSG_TE_MUEVO_BICHO:
		case TMensaje.MSG_VOY_A_CORTARTE:
		case TMensaje.MSG_EMPIEZO_A_CORTARTE:
		case TMensaje.MSG_TE_DESELECTRIFICO:
		case TMensaje.MSG_TE_ELECTRIFICO:
		case TMensaje.MSG_ME_MUEVO_LLEVANDOTE:
		case TMensaje.MSG_ME_PARO_LLEVANDOTE:
		case TMensaje.MSG_ME_MUEVO_ARRASTRANDOTE:
		case TMensaje.MSG_ME_PARO_ARRASTRANDOTE:
		case TMensaje.MSG_TE_LIBERO:
		case TMensaje.MSG_TE_EMPIEZO_A_INTERROGAR:
		case TMensaje.MSG_PREGUNTA_DE_BICHO:
		case TMensaje.MSG_TE_DEJO_DE_INTERROGAR:
		case TMensaje.MSG_RECARGA_JERINGUILLA:
		case TMensaje.MSG_TE_HE_NARCOTIZADO:
		case TMensaje.MSG_EMPIEZO_EN_HABITACULO:
		case TMensaje.MSG_TE_ESTOY_OLIENDO:
		case TMensaje.MSG_NO_TE_ESTOY_OLIENDO:
		case TMensaje.MSG_TE_VOY_A_ATACAR:
		case TMensaje.MSG_DEJATE_CAER:
		case TMensaje.MSG_JAULA_ABRIR:
			break;
		}
	}
}
