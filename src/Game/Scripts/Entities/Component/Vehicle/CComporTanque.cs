/*
 * Makes a CBicho behave as a tank vehicle: Init reads its settings from a CMsb tree and builds the
 * impact, animation, passenger and state managers, and Attach then links them to the bicho and to
 * the two CGestorGiros rotators. RecibeMensaje turns pilot, passenger, impact and copilot messages
 * into state changes, motor orders and shots. Each Run first does the active or inactive tick
 * logic, then the idle-cache update, then any deferred removal. A shot order sets
 * m_bHayQueDispararAPunto, and Run_Preparando_Disparo_Punto keeps it going on later ticks until it
 * fires or is dropped. Serialise saves and loads every field in one fixed order, and MiSav
 * rebuilds the links on load; the expected order of calls is Init, Attach, then PostInit or
 * PostCarga.
 */
using System;
using Newtonsoft.Json;
using UnityEngine;
using static Base;

namespace Game.Scripts.Entities.Component.Vehicle
{
	public class CComporTanque : CCompor
	{
		/// <summary>
		/// Rotators owned by this component for the turret and for the canon. Init gives them to
		/// m_Info, Attach links them into the animation manager, and LiberaVars ends them.
		/// </summary>
		private CGestorGiros m_GestorGirosTorreta = new();
		private CGestorGiros m_GestorGirosCanion = new();
		/// <summary>
		/// Offset of the turret from the tank position. It is subtracted along with the tank
		/// position when the aiming direction is built.
		/// </summary>
		private TVector3 m_vec3PosTorreta;
		private TVector3 m_vec3PosDisparo;
		/// <summary>
		/// Passed as the last Config argument of the turret rotator and read from UMBRAL_DISPARO,
		/// which defaults to 1.0.
		/// </summary>
		private float m_fUmbralDisparo;
		private float m_fVelNormal;
		private float m_fVelRapida;
		private float m_fVelSuperRapida;
		/// <summary>
		/// Turn speed in degrees from VEL/GIRO. OnBegControl hands it to the motor together with
		/// the three linear speeds.
		/// </summary>
		private TAngulo m_angVelGiro;
		/// <summary>
		/// Holds the movement state (ST_RALENTI, ST_MOVIENDOSE and the others) and the extra flags
		/// such as STX_GIRATORRETA that the tick logic tests.
		/// </summary>
		private CGestorEstadosVehiculo m_GestorEstados = new();
		/// <summary>
		/// Speed type chosen by OnGoto or OnInfoControl. Run_Activo passes it to the animation
		/// manager every tick, and OnPara sets it back to VEL_NORMAL.
		/// </summary>
		private TTipoVelVeh m_TipoVel;
		private TVector3 m_vec3PosAlDisparar;
		/// <summary>
		/// Tank heading and position captured when a shot is aimed. The turret target angle is
		/// computed relative to this heading.
		/// </summary>
		private TAngulo m_angAnguloAlDisparar;
		private TInfoVehiculo m_Info = new();

		/// <summary>
		/// Saved so that MiSav can create the matching impact manager class (energy or exact) when
		/// a save is loaded.
		/// </summary>
		private CGestorImpactosBase.TTipoGestor m_TipoGestor;
		private CGestorImpactosBase m_pGestorImpactos;
		/// <summary>
		/// Last drive direction seen. The driver animation is switched only when the current
		/// direction differs from this value.
		/// </summary>
		private bool m_bUltimaDireccionRetroceso;
		private CGestorAnimTanque m_pGestorAnimTanque;
		private CGestorPasajerosVehiculo m_pGestorPasajerosVehiculo;
		/// <summary>
		/// Position, heading and turret angle from the previous tick. ActualizaInfoCache compares
		/// them with the current ones to decide whether the tank is still.
		/// </summary>
		private TVector3 m_vec3UltimaPos;
		private TAngulo m_angUltimoAngulo;
		private TAngulo m_angUltimoAnguloTorreta;
		/// <summary>
		/// Pending point-shot order. While it is true, Run_Activo calls
		/// Run_Preparando_Disparo_Punto instead of Run_Girando_Torreta.
		/// </summary>
		private bool m_bHayQueDispararAPunto;
		private bool m_bEsperandoBalaLlegar;
		/// <summary>
		/// Countdown in ticks for a pending special movement state. It starts at
		/// m_iNumTicksPeticionCambioMarchaLargaACorta and is decremented in Run_Activo.
		/// </summary>
		private int m_iCounter;
		/// <summary>
		/// Shot cooldown. A shot sets it to m_iNumTicksNuevoDisparo, Run_Activo decrements it, and
		/// a new shot is allowed only when it is zero.
		/// </summary>
		private int m_iCounterEsperaDisparo;
		private int m_iNumTicksPeticionCambioMarchaLargaACorta;
		/// <summary>
		/// True while a special movement state is waiting for m_iCounter to expire. The second flag
		/// chooses ST_MOVIENDOSE (true) or ST_MOVIENDOSE_RAPIDO (false) when it does.
		/// </summary>
		private bool m_bEstoyEsperandoEstadoEspecial;
		private bool m_bEstadoEspecialMoviendose;
		private int m_iNumTicksNuevoDisparo;
		private bool m_bAutoCentradoTorreta;
		/// <summary>
		/// Set by OnDisparaPunto and cleared by OnAbortaDisparo. Each firing path requires it.
		/// </summary>
		private bool m_bPermitidoDisparo;
		private uint m_uNumTicksTorretaInactiva;
		/// <summary>
		/// False until Init succeeds, and cleared again by an explosion or by OnCalavera. While
		/// false, Run takes the inactive path and most messages are ignored.
		/// </summary>
		private bool m_bActivo;
		private float m_fMinDistDisparoCanion;
		private float m_fMaxAngInclinacionCanion;
		private uint m_uT0Tapa;
		private uint m_uT1Tapa;
		private uint m_uT2Tapa;
		private uint m_uT3Tapa;
		private float m_fMaxTapa;
		/// <summary>
		/// Movement state and reverse direction saved on AP_PAUSA, restored on AP_DESPAUSA.
		/// </summary>
		private TEstadoMovVehiculo m_EstadoAlPausar;
		private bool m_bOldMoviHaciaAtras;
		private bool m_bGestionRailes;
		private bool m_bArrancarInicialmente;
		/// <summary>
		/// Delay before the idle cache is reported. See PonQuieto for the tick count.
		/// </summary>
		private bool m_bEsperandoActivacionCache;
		private uint m_uCacheTicksRetardoActivacion;
		public const uint CACHE_TICKS_RETARDO_ACTIVACION = 6;
		private bool m_bUltimoEstadoCache;
		private bool m_bEstropeado;
		/// <summary>
		/// Set by Attach, and cleared once Run_Inactivo has taken the exploded bicho out of the
		/// world lists, so that removal happens only once.
		/// </summary>
		private bool m_bEnListas;
		/// <summary>
		/// Set by Run_Inactivo when the explosion is over. The next Run clears it, marks the
		/// animation still and removes the bicho from the lists.
		/// </summary>
		private bool m_bQuitaDeEjecutablesSiguienteRun;
		/// <summary>
		/// Ticks left before the turret recenters. Every turret or shot command resets it to 125,
		/// so the recentering happens 125 active ticks after the last such command.
		/// </summary>
		private uint m_uCntPonerLaTorretaA0Grados;
		public const uint NUM_TICKS_DE_ESPERA_PARA_PONER_LA_TORRETA_A_0_GRADOS_KE_NO = 125;

		/// <summary>
		/// Collision height saved on entering water and restored on leaving it. It starts at 70.
		/// </summary>
		private float m_fAlturaVolRender_Old;
		private bool m_bEstamosEnElAgua;
		/// <summary>
		/// While in water, the sort position is forced 55 units below the bicho and the collision
		/// volume height is set to 40.
		/// </summary>
		public const float OFFSET_Z_POS_ORDENACION_EN_AGUA = -55f;
		public const float ALTURA_VOL_COLISION_EN_AGUA = 40f;
		private CGestorParticulas m_pParticulas;
		/// <summary>
		/// Particle offsets for each side. The first half of each array holds the forward positions
		/// and the second half holds the backward positions.
		/// </summary>
		private TVector3[] m_aOffsetsManguerasL;
		private TVector3[] m_aOffsetsManguerasR;

		/// <summary>
		/// True when the particles should use the backward offsets and be rotated by 180 degrees,
		/// as decided in RunParticulas.
		/// </summary>
		private bool m_bParticulasRetroceder;

		/// <summary>
		/// Multiplies the current speed in RunParticulas before it is scaled into the particle
		/// velocity factor.
		/// </summary>
		public const float UMBRAL_VELOCIDAD_PARTICULAS = 1.2f;

		private int m_nManguerasL;
		private int m_nManguerasR;
		public const float UMBRAL_VELANGULAR_PARTICULAS = 2.0f;

		public CComporTanque()
		{
		}

		/// <summary>
		/// Calls End and BorraVars first, so a repeated Init starts from cleared fields. The result
		/// is RET_OK only if every step succeeds in order: base init, the VEL key, both rotators, a
		/// known impact type, its manager, the state manager, then the animation and passenger
		/// managers.
		/// </summary>
		public override int Init(CMsb pMsb)
		{
			End();
			BorraVars();

			int iRes = RET_FAIL;

			if (base.Init(pMsb) == RET_OK)
			{
				m_Info.SetTipoVehiculo(TTipoVehiculo.TV_TANQUE);
				m_Info.SetGestorGirosTorreta(m_GestorGirosTorreta);
				m_Info.SetGestorGirosCanion(m_GestorGirosCanion);

				// Each key has a default, so a missing entry gives 0 or false rather than a
				// failure.
				m_iNumTicksPeticionCambioMarchaLargaACorta = pMsb.FindKeyedInt("TICKS_PETICION_LARGA_A_CORTA", 0);
				m_bAutoCentradoTorreta = (pMsb.FindKeyedInt("AUTOCENTRADO", 0) != 0);
				m_bGestionRailes = (pMsb.FindKeyedInt("RAILES", 0) != 0);
				m_iNumTicksNuevoDisparo = pMsb.FindKeyedInt("TICKS_NUEVO_DISPARO", 0);
				m_bArrancarInicialmente = pMsb.FindKeyedBool("COMIENZAARRANCADO", false);
				m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO", false);

				CargaPosicionesParticulas(pMsb);

				//..Velocidades
				var pVel = pMsb.FindKey("VEL");
				// Without a VEL key, iRes stays RET_FAIL and the whole Init fails.
				if (pVel != null)
				{
					m_fVelNormal = pVel.FindKeyedFloat("NORMAL", 0.0f);
					m_fVelRapida = pVel.FindKeyedFloat("RAPIDA", 0.0f);
					m_fVelSuperRapida = pVel.FindKeyedFloat("SUPER_RAPIDA", 0.0f);
					m_angVelGiro = TAngulo.MakeAnguloGrados(pVel.FindKeyedFloat("GIRO", 0.0f));

					//..Gestion de giros
					var pTorreta = pMsb.FindKey("TORRETA");
					float fGiroTorretaVel = pTorreta.FindKeyedFloat("GIROVEL", 0.0f);
					float fGiroTorretaAcl = pTorreta.FindKeyedFloat("GIROACEL", 0.0f);
					float fGiroTorretaAng = pTorreta.FindKeyedFloat("ANGULO", 0.0f);
					pTorreta.FindKeyedVector3("XYZ", ref m_vec3PosTorreta);
					m_fUmbralDisparo = pTorreta.FindKeyedFloat("UMBRAL_DISPARO", 1.0f);
					m_fMaxAngInclinacionCanion = pTorreta.FindKeyedFloat("MAX_ANG_INCLINACION_CANION", 8.0f);
					m_fMinDistDisparoCanion = pTorreta.FindKeyedFloat("MIN_DIST_DISPARO_CANION", 70.0f);
					float fGiroCanionAng = pTorreta.FindKeyedFloat("CANIONANGULO", 0.0f);
					float fGiroCanionVel = pTorreta.FindKeyedFloat("CANIONVEL", 0.0f);
					float fGiroCanionAcl = pTorreta.FindKeyedFloat("CANIONACEL", 0.0f);

					// The canon threshold is its speed plus 0.1. For example, CANIONVEL 2 gives
					// 2.1, while the turret uses the configured UMBRAL_DISPARO.
					if (m_GestorGirosTorreta.Init() == RET_OK && m_GestorGirosCanion.Init() == RET_OK &&
					    m_GestorGirosTorreta.Config(TAngulo.MakeAnguloGrados(fGiroTorretaAng), fGiroTorretaVel,
						    fGiroTorretaAcl,
						    m_fUmbralDisparo) == RET_OK &&
					    m_GestorGirosCanion.Config(TAngulo.MakeAnguloGrados(fGiroCanionAng), fGiroCanionVel,
						    fGiroCanionAcl,
						    fGiroCanionVel + 0.1f) == RET_OK)
					{
						//..Receptor de impactos
						CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
						// Only the exact strings ENERGIA and EXACTO create a manager. An absent
						// key, an empty string or any other text leaves m_pGestorImpactos null, so
						// Init fails.
						string szRecepcionImpacto = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
						if (szRecepcionImpacto.Length != 0)
						{
							if (Base.strcmp(szRecepcionImpacto, "ENERGIA") == 0)
							{
								m_pGestorImpactos = new CGestorImpactosEnergia();
							}
							else if (Base.strcmp(szRecepcionImpacto, "EXACTO") == 0)
							{
								m_pGestorImpactos = new CGestorImpactosExacto();
							}
						}

						if (m_pGestorImpactos != null)
						{
							var pMsbReceptor = pMsb.FindKey("RECEPTOR_IMPACTOS");
							if (m_pGestorImpactos.Init(pMsbReceptor) == RET_OK)
							{
								// The manager type is remembered for Serialise and MiSav.
								m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
								iRes = RET_OK;
							}
						}

						if (iRes == RET_OK)
						{
							var pMsbGestorEstados = pMsb.FindKey("GESTOR_ESTADOS");
							iRes = m_GestorEstados.Init(pMsbGestorEstados);
						}
					}
				}
			}

			//..Inicializar gestor de animaciones
			if (iRes == RET_OK)
			{
				// The animation and passenger managers are built only after all earlier steps
				// succeed, and the passenger manager only after the animation manager.
				iRes = InitGestorAnimaciones(pMsb);
			}

			//..Inicializar gestor de pasajeros
			if (iRes == RET_OK)
			{
				iRes = InitGestorPasajeros(pMsb);
			}

			// On failure only the base part is ended and m_bActivo stays false, so Run would take
			// the inactive path.
			if (iRes != RET_OK)
			{
				base.End();
			}
			else
			{
				m_bActivo = true;
			}

			return iRes;
		}

		/// <summary>
		/// Does nothing unless IsOk. Otherwise it drops the manager references and ends both
		/// rotators before ending the base.
		/// </summary>
		public override void End()
		{
			//..Liberar datos
			if (IsOk())
			{
				//..Liberar el resto
				LiberaVars();

				base.End();
			}
		}

		/// <summary>
		/// The order matters: the tick logic runs first, then the cache update, which skips itself
		/// while a removal is pending, and only then is the deferred removal carried out.
		/// </summary>
		public override void Run()
		{
			if (m_bActivo)
			{
				Run_Activo();
			}
			else
			{
				Run_Inactivo();
			}

			ActualizaInfoCache();

			// Run_Inactivo set this flag on the previous tick. Here the bicho is marked still and
			// taken out of the lists once.
			if (m_bQuitaDeEjecutablesSiguienteRun)
			{
				m_bQuitaDeEjecutablesSiguienteRun = false;
				m_pBicho.Anim_Quieto(true);
				Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 64u, true);
			}

			// The moving flag uses a 0.5 threshold on both speeds. For example, a speed of 0.3
			// with an angular speed of 1 degree still counts as moving.
			m_Info.SetEnMovimiento((Math.Abs(m_pBicho.GetMotor().GetVel()) > 0.5f) ||
			                       (Math.Abs(m_pBicho.GetMotor().GetVelAng().GetGrados()) > 0.5f));
		}

		/// <summary>
		/// Most messages need m_bActivo. Turret and shot messages also need an animation manager
		/// that is not amphibious and a tank that is not broken.
		/// </summary>
		public override void RecibeMensaje(int iMensaje, object objParam)
		{
			switch ((TMensaje)iMensaje)
			{
				case TMensaje.MSG_PILOTO_ARRANCAR:
					// Start requests are ignored for a ghost bicho. OnArranca checks the broken
					// flag itself.
					if (m_bActivo && !m_pBicho.EsFantasma())
					{
						OnArranca((CBicho)objParam);
					}

					break;
				case TMensaje.MSG_PILOTO_APAGAR:
					if (m_bActivo)
					{
						OnApaga((TPasajero)objParam);
					}

					break;
				case TMensaje.MSG_PILOTO_GOTO:
					// A broken tank ignores goto, stop and driving input, but it can still be
					// started, switched off and repaired.
					if (m_bActivo && !m_bEstropeado)
					{
						OnGoto((TMsgPilotoGoto)objParam);
					}

					break;
				case TMensaje.MSG_PILOTO_PARA:
					if (m_bActivo && !m_bEstropeado)
					{
						OnPara();
					}

					break;
				case TMensaje.MSG_PILOTO_GIRA_TORRETA:
					if (m_bActivo && m_pGestorAnimTanque != null && !m_pGestorAnimTanque.EsAnfibio() && !m_bEstropeado)
					{
						OnGiraTorreta((TMsgPilotoGira)objParam);
					}

					break;
				case TMensaje.MSG_PILOTO_ENDEREZA_TORRETA:
					if (m_bActivo && m_pGestorAnimTanque != null && !m_pGestorAnimTanque.EsAnfibio() && !m_bEstropeado)
					{
						OnEnderezaTorreta();
					}

					break;
				case TMensaje.MSG_PILOTO_PARA_TORRETA:
					if (m_bActivo && m_pGestorAnimTanque != null && !m_pGestorAnimTanque.EsAnfibio() && !m_bEstropeado)
					{
						OnParaTorreta();
					}

					break;
				case TMensaje.MSG_PILOTO_DISPARA_PUNTO:
					if (m_bActivo && m_pGestorAnimTanque != null && !m_pGestorAnimTanque.EsAnfibio() && !m_bEstropeado)
					{
						OnDisparaPunto((TVector3)objParam);
					}

					break;
				case TMensaje.MSG_PILOTO_DISPARA_BICHO:
					if (m_bActivo && m_pGestorAnimTanque != null && !m_pGestorAnimTanque.EsAnfibio() && !m_bEstropeado)
					{
						OnDisparaBicho((CBicho)objParam);
					}

					break;
				case TMensaje.MSG_PILOTO_BEG_CONTROL:
					if (m_bActivo)
					{
						OnBegControl();
					}

					break;
				case TMensaje.MSG_PILOTO_INFO_CONTROL:
					if (m_bActivo && !m_bEstropeado)
					{
						OnInfoControl((TMsgPilotoInfoControl)objParam);
					}

					break;
				case TMensaje.MSG_PILOTO_END_CONTROL:
					if (m_bActivo)
					{
						OnEndControl();
					}

					break;
				case TMensaje.MSG_HAS_SIDO_TELETRANSPORTADO:
					if (m_bActivo)
					{
						OnHasSidoTeletransportado();
					}

					break;
				case TMensaje.MSG_ERES_IMPACTADO:
					if (m_bActivo)
					{
						OnEresImpactado((TMsgImpacto)objParam);
					}

					break;
				case TMensaje.MSG_COLISION_DINAMICA:
					if (m_bActivo)
					{
						OnColisionDinamica((CBicho)objParam);
					}

					break;
				case TMensaje.MSG_PASAJERO_RECIENENTRADO:
					if (m_bActivo && m_pGestorPasajerosVehiculo != null)
					{
						// The three entering variants share one handler, and only the post-load
						// one passes true.
						m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
					}

					break;
				case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
					if (m_bActivo && m_pGestorPasajerosVehiculo != null)
					{
						m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, true);
					}

					break;
				case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
					if (m_bActivo && m_pGestorPasajerosVehiculo != null)
					{
						m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
					}

					break;
				// Handled even when inactive, so a passenger can leave a destroyed tank. A leaving
				// copilot is taken off the turret, and any pending shot is aborted.
				case TMensaje.MSG_PASAJERO_RECIENSALIDO:
					if (m_pGestorPasajerosVehiculo != null)
					{
						m_pGestorPasajerosVehiculo.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
					}

					//..Quitar copiloto de torreta si es el
					if (m_pGestorAnimTanque.EsElCopiloto(((TInfoPasajeroRecienSalido)objParam).pBicho))
					{
						m_pGestorAnimTanque.QuitaCopilotoDeTorreta();
					}

					//..Avortar disparo
					OnAbortaDisparo();
					break;
				case TMensaje.MSG_CALAVERA:
					if (m_bActivo)
					{
						OnCalavera();
					}

					break;
				case TMensaje.MSG_PILOTO_ABORTA_DISPARO:
					if (m_bActivo && m_pGestorAnimTanque != null && !m_pGestorAnimTanque.EsAnfibio())
					{
						OnAbortaDisparo();
					}

					break;
				case TMensaje.MSG_PILOTO_INFORMA:
					if (m_bActivo && !m_bEstropeado)
					{
						OnPilotoInforma((TMsgPilotoInforma)objParam);
					}

					break;
				case TMensaje.MSG_REPARA_VEHICULO:
					if (m_bActivo)
					{
						OnRepararVehiculo();
					}

					break;
				case TMensaje.MSG_COPILOTO_ASOMA:
					if (m_bActivo)
					{
						OnCopilotoAsoma();
					}

					break;
				case TMensaje.MSG_COPILOTO_ESCONDE:
					if (m_bActivo)
					{
						OnCopilotoEsconde();
					}

					break;
				case TMensaje.MSG_COPILOTO_DISPARA_PUNTO:
					if (m_bActivo && m_pGestorAnimTanque != null && !m_pGestorAnimTanque.EsAnfibio() && !m_bEstropeado)
					{
						OnCopilotoDisparaPunto((TVector3)objParam);
					}

					break;
			}
		}

		/// <summary>
		/// Needs Init to have created the managers. The base attach comes first, then the bicho is
		/// registered as a vehicle with m_Info. Then the impact, animation and state managers are
		/// attached and the passenger manager is linked, and finally the rotators are linked. A
		/// failure after the base step returns RET_FAIL_TRAP.
		/// </summary>
		public override int Attach(CBicho pBicho)
		{
			int iRes = RET_FAIL;

			if (base.Attach(pBicho) == RET_OK)
			{
				//..Comunicar al bicho que soy un vehiculo
				pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);

				//..Tipo de traza del bicho
				pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
				pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);

				//..Actualizar pInfo
				m_Info.SetPadre(pBicho);

				//..Attach del receptor de impactos
				if (m_pGestorImpactos.Attach(m_pBicho) == RET_OK &&
				    m_pGestorAnimTanque.Attach(m_pBicho) == RET_OK &&
				    m_GestorEstados.Attach(pBicho) == RET_OK &&
				    m_pGestorPasajerosVehiculo.LigaConGestorAnimTanque(m_pBicho, m_pGestorAnimTanque, m_GestorEstados) == RET_OK)
				{
					//..Enlazo con los gestores de giros
					if (m_pGestorAnimTanque.LigaGestorGirosTorreta(m_GestorGirosTorreta) == RET_OK &&
					    m_pGestorAnimTanque.LigaGestorGirosCanion(m_GestorGirosCanion) == RET_OK)
					{
						// Marks the bicho as in the world lists and publishes the turret pivot in
						// m_Info for other code.
						m_bEnListas = true;

						m_Info.SetPosTorreta(m_pGestorAnimTanque.GetPivoteTorreta());

						iRes = RET_OK;
					}
					else
					{
						iRes = Base.RET_FAIL_TRAP();
					}
				}
				else
				{
					iRes = Base.RET_FAIL_TRAP();
				}
			}

			return iRes;
		}

		/// <summary>
		/// Unregisters the vehicle type before the base detach, then detaches each manager that
		/// exists. The state manager is always detached.
		/// </summary>
		public override void Detach()
		{
			//..Desenchufar de tipo de bicho
			m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);

			base.Detach();

			//..Desenchufar detector de impactos
			if (m_pGestorImpactos != null)
			{
				m_pGestorImpactos.Detach();
			}

			//..Desligar del gestor anims
			if (m_pGestorAnimTanque != null)
			{
				m_pGestorAnimTanque.Detach();
			}

			//..Comprobar que hemos desligado de los gestores giros que nos engancharon
			if (m_pGestorAnimTanque != null)
			{
				m_pGestorAnimTanque.DesligaGestorGirosTorreta();
			}

			if (m_pGestorAnimTanque != null)
			{
				m_pGestorAnimTanque.DesligaGestorGirosCanion();
			}

			if (m_pGestorPasajerosVehiculo != null)
			{
				m_pGestorPasajerosVehiculo.Detach();
			}

			m_GestorEstados.Detach();
		}
		
		/// <summary>
		/// Resets the fields to their defaults. Init and a loading Serialise call it before they
		/// fill values in.
		/// </summary>
		private void BorraVars()
		{
			m_vec3PosTorreta = TVector3.Zero;
			m_vec3PosDisparo = TVector3.Zero;
			m_fUmbralDisparo = 0.0f;
			m_fVelNormal = 0.0f;
			m_fVelRapida = 0.0f;
			m_fVelSuperRapida = 0.0f;
			m_angVelGiro.SetZero();
			m_TipoVel = TTipoVelVeh.VEL_NORMAL;
			m_vec3PosAlDisparar = TVector3.Zero;
			m_angAnguloAlDisparar.SetZero();

			m_pGestorImpactos = null;
			m_bUltimaDireccionRetroceso = false;
			m_pGestorAnimTanque = null;
			m_vec3UltimaPos = TVector3.Zero;
			m_angUltimoAngulo.SetZero();
			m_bHayQueDispararAPunto = false;
			m_iCounter = 0;
			m_iCounterEsperaDisparo = 0;
			m_iNumTicksPeticionCambioMarchaLargaACorta = 0;
			m_bEstoyEsperandoEstadoEspecial = false;
			m_bEstadoEspecialMoviendose = false;
			m_iNumTicksNuevoDisparo = 0;

			m_bAutoCentradoTorreta = false;
			m_bPermitidoDisparo = false;
			m_bActivo = false;
			m_EstadoAlPausar = TEstadoMovVehiculo.ST_INACTIVO;
			m_bOldMoviHaciaAtras = false;
			m_bGestionRailes = false;
			m_bArrancarInicialmente = false;
			m_bEsperandoActivacionCache = false;
			m_uCacheTicksRetardoActivacion = 0;
			m_bUltimoEstadoCache = false;
			m_bEstropeado = false;
			m_bEnListas = false;
			m_bQuitaDeEjecutablesSiguienteRun = false;
			m_uCntPonerLaTorretaA0Grados = 0;
			// The default collision height that FinalizaEstanciaEnAgua restores if the tank never
			// entered water.
			m_fAlturaVolRender_Old = 70f;
			m_bEstamosEnElAgua = false;

			m_pParticulas = null;
			m_nManguerasL = 0;
			m_nManguerasR = 0;

			m_aOffsetsManguerasL = null;
			m_aOffsetsManguerasR = null;
		}

		/// <summary>
		/// Drops the manager references and ends both rotators, which are created with the
		/// component rather than in Init.
		/// </summary>
		private void LiberaVars()
		{
			m_pGestorImpactos = null;
			m_pGestorAnimTanque = null;
			m_pGestorPasajerosVehiculo = null;
			m_aOffsetsManguerasL = null;
			m_aOffsetsManguerasR = null;
			m_pParticulas = null;
			m_GestorGirosTorreta.End();
			m_GestorGirosCanion.End();
		}

		public override void PostInit()
		{
			// With COMIENZAARRANCADO set, the tank begins in ST_ARRANCANDO without a pilot start
			// message.
			if (m_bArrancarInicialmente)
			{
				m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
			}

			if (m_pGestorAnimTanque != null)
			{
				m_pGestorAnimTanque.PostInit();
			}
		}

		public override void PostCarga()
		{
			if (m_pGestorAnimTanque != null)
			{
				m_pGestorAnimTanque.PostCarga();
			}
		}

		/// <summary>
		/// Starts the engine only from ST_RALENTI, only if a habitaculo exists, and only if it
		/// allows the given bicho to drive and the tank is not broken.
		/// </summary>
		private void OnArranca(CBicho pBicho)
		{
			if (pBicho != null && !m_bEstropeado && m_pBicho.GetHabitaculo() != null &&
			    m_pBicho.GetHabitaculo().PuedeConducirme(pBicho) &&
			    m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_RALENTI)
			{
				m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
			}
		}

		/// <summary>
		/// Only a passenger in the driver's seat switches the engine off, and nothing happens if
		/// the state is already ST_RALENTI.
		/// </summary>
		private void OnApaga(TPasajero pPasajero)
		{
			if (pPasajero != null && pPasajero.pAsiento != null && pPasajero.pAsiento.bUsadoPorConductor &&
			    m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_RALENTI)
			{
				m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
			}
		}

		/// <summary>
		/// Ignored while passengers are entering or leaving, or while the engine is switching off.
		/// An unknown speed type leaves the speed at 0 and the state at ST_INACTIVO.
		/// </summary>
		private void OnGoto(TMsgPilotoGoto pParam)
		{
			float fVel = 0.0f;
			bool bVelMaxEnTierra = false;
			TEstadoMovVehiculo NuevoEstado = TEstadoMovVehiculo.ST_INACTIVO;

			if (m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() == false &&
			    m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
			{
				m_TipoVel = pParam.velDeseada;
				switch (m_TipoVel)
				{
					case TTipoVelVeh.VEL_NORMAL:
						fVel = m_fVelNormal;
						bVelMaxEnTierra = false;
						NuevoEstado = TEstadoMovVehiculo.ST_MOVIENDOSE;
						break;
					// Both turbo types use the fast movement state and ask the motor for maximum
					// ground speed, and they differ only in the configured speed.
					case TTipoVelVeh.VEL_TURBO:
						fVel = m_fVelRapida;
						bVelMaxEnTierra = true;
						NuevoEstado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
						break;
					case TTipoVelVeh.VEL_SUPER_TURBO:
						fVel = m_fVelSuperRapida;
						bVelMaxEnTierra = true;
						NuevoEstado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
						break;
				}

				m_pBicho.GetMotor().GotoVehiculo(pParam.vec3DestPos, fVel, bVelMaxEnTierra);
				m_GestorEstados.SetEstadoMovimiento(NuevoEstado);
			}
		}

		/// <summary>
		/// Acts only while the state manager reports movement. The motor is always stopped, but
		/// ST_RALENTI and the forward driver animation need a driver.
		/// </summary>
		private void OnPara()
		{
			TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

			if (m_GestorEstados.EstoyMoviendome() == true)
			{
				m_TipoVel = TTipoVelVeh.VEL_NORMAL;
				m_pBicho.GetMotor().Para();
				if (pConductor != null)
				{
					m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);

					if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						pConductor.pBicho.Anim_SetSecLibre(
							(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante());
					}
				}

				m_bUltimaDireccionRetroceso = false;
			}
		}

		/// <summary>
		/// Ignored while switching off. The recenter countdown is reset so that the turret holds
		/// the new angle for 125 ticks.
		/// </summary>
		private void OnGiraTorreta(TMsgPilotoGira pGira)
		{
			if (m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
			{
				m_GestorGirosTorreta.Gira(pGira, true);

				m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);

				m_uCntPonerLaTorretaA0Grados = NUM_TICKS_DE_ESPERA_PARA_PONER_LA_TORRETA_A_0_GRADOS_KE_NO;
			}
		}

		/// <summary>
		/// Stops the turret and resets the recenter countdown, so the turret stays where it stopped
		/// until the countdown runs out.
		/// </summary>
		private void OnParaTorreta()
		{
			m_GestorGirosTorreta.Para();
			m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);

			m_uCntPonerLaTorretaA0Grados = NUM_TICKS_DE_ESPERA_PARA_PONER_LA_TORRETA_A_0_GRADOS_KE_NO;
		}

		/// <summary>
		/// Recenters only when the turret is idle and more than 1 degree off zero. For example, 0.5
		/// degrees stays as it is, while 30 degrees starts a turn back to 0.
		/// </summary>
		private void OnEnderezaTorreta()
		{
			TMsgPilotoGira Msg = new TMsgPilotoGira();
			TAngulo angDiff = new();
			TAngulo angToler = TAngulo.MakeAnguloGrados(1);

			angDiff.CopyFrom(m_GestorGirosTorreta.GetAnguloRel().GetDistancia(TAngulo.c_ZeroAng));

			if (!m_GestorGirosTorreta.EstaGirando() && angDiff.EsMayorQue(angToler))
			{
				Msg.angAngulo.SetZero();

				m_GestorGirosTorreta.Gira(Msg, true);

				m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
			}
		}

		/// <summary>
		/// The shooter is the driver, or else a random passenger, and with no one aboard nothing
		/// happens. The aim direction is the target minus the turret offset minus the tank
		/// position, turned into an angle relative to the tank heading. For example, with a heading
		/// of 90 and a direction of 120, the turret turns 30. If the turret is already on target,
		/// the shot fires at once; otherwise Run_Preparando_Disparo_Punto continues the order.
		/// </summary>
		private void OnDisparaPunto(TVector3 pPos)
		{
			TVector3 vec3Dir = new();
			TVector3 vec3PosDisparo = new();
			TAngulo ang = new();
			TMsgPilotoGira Msg = new TMsgPilotoGira();

			//..Comprobar que estamos a distancia
			float fDist = GlobalMembers.DistVector(pPos, m_pBicho.GetPos());

			bool bGirarTorreta;

			CBicho pBichoDestino = null;
			TPasajero pAPedirPos = m_pBicho.GetHabitaculo().GetpConductor();
			if (pAPedirPos != null)
			{
				pBichoDestino = pAPedirPos.pBicho;
			}
			else
			{
				pAPedirPos = m_pBicho.GetHabitaculo().GetpRandPasajero();
				if (pAPedirPos != null)
				{
					pBichoDestino = pAPedirPos.pBicho;
				}
			}

			if (pBichoDestino != null && CompruebaQuePuedoDisparar(pPos, pBichoDestino))
			{
				m_uCntPonerLaTorretaA0Grados = NUM_TICKS_DE_ESPERA_PARA_PONER_LA_TORRETA_A_0_GRADOS_KE_NO;

				//..Calcular angulo de la torreta
				GlobalMembers.SubVector(ref vec3Dir, pPos, m_vec3PosTorreta);
				GlobalMembers.SubVector(ref vec3Dir, vec3Dir, m_pBicho.GetPos());
				GlobalMembers.NormalizeVector(ref vec3Dir);

				// The stored target keeps its original z. It is snapped to the ground only when
				// the shot is about to fire.
				vec3PosDisparo = pPos;

				//..Comprobar que estamos a distancia
				if (!EstaDentroVolumenColision(vec3PosDisparo))
				{
					//..Recordar datos de donde y como se lanzo el disparo
					m_angAnguloAlDisparar.CopyFrom(m_pBicho.GetAngulo());
					m_vec3PosAlDisparar = m_pBicho.GetPos();

					//..Calcular angulo de cuanto hay que girar
					ang.SetFromVector(vec3Dir.x, vec3Dir.y);
					Msg.angAngulo.SetResta(ang, m_angAnguloAlDisparar);

					//..Recordar datos del disparo
					m_vec3PosDisparo = vec3PosDisparo;
					m_bHayQueDispararAPunto = true;
					m_bPermitidoDisparo = true;

					//..Ordenar Movimiento. Comprobar si es lo mismo o no lo es.
					if (m_GestorGirosTorreta.EstaGirando() == false)
					{
						bGirarTorreta = true;
						m_GestorGirosTorreta.Gira(Msg, true);
					}
					else
					{
						//..Datos de antes de girar
						bool bGirandoAntes = m_GestorGirosTorreta.IsGiroClockWise();

						//..Mover
						m_GestorGirosTorreta.Gira(Msg, true);

						//..Ver si seguimos moviendonos en el mismo sentido
						bGirarTorreta = (bGirandoAntes != m_GestorGirosTorreta.IsGiroClockWise());
					}

					if (bGirarTorreta)
					{
						m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);

						if (m_GestorGirosTorreta.GetEstado() != CGestorGiros.TState.ST_PARADO)
						{
							m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
						}
						else
						{
							m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
						}
					}

					//..Si estamos dentro de los margenes de precision del giro lanzar el misil ya
					if (m_GestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO &&
					    m_pGestorAnimTanque.EstaDisparando() == false && m_bPermitidoDisparo &&
					    m_iCounterEsperaDisparo == 0)
					{
						// Bando 1 skips the range check. Any other bando must be within the tank
						// range for the shooter's ally, and only the upper bound is tested in this
						// path.
						if (m_pBicho.GetTipoBando() == 1u ||
						    fDist <= SHOOT.Aliado_GetAlcanceTanque(AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoDestino))))
						{
							//..Buscar el sector mas cercano para aquesta pos
							TSector pSectorCanion = m_pBicho.GetSector().GetMapa().FindSectorCercano(
								m_pBicho.GetPos(), vec3PosDisparo, m_pBicho.GetSector());

							//..Parche Altura para ajustar la posicion al suelo si estamos fuera
							vec3PosDisparo.z = pSectorCanion.GetAltura(vec3PosDisparo.x, vec3PosDisparo.y);

							// The check is repeated with the corrected height. On success the shot
							// is fired and the cooldown starts; otherwise the order is simply
							// dropped.
							if (CompruebaQuePuedoDisparar(vec3PosDisparo, pBichoDestino))
							{
								m_pGestorAnimTanque.HazDisparo(vec3PosDisparo, pSectorCanion);

								//ENVIO RAFAGA PARA RECEPTOR de DISPARO
								SHOOT.Aliado_DisparaTanquePos(m_pBicho, vec3PosDisparo, 10f,
									m_GestorGirosTorreta.GetAnguloRel().GetGrados(),
									AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoDestino)), 0u, 1f);

								m_bHayQueDispararAPunto = false;
								m_iCounterEsperaDisparo = m_iNumTicksNuevoDisparo;
							}
							else
							{
								m_bHayQueDispararAPunto = false;
							}
						}
						else
						{
							// Out of range: the turret stops and the order is cancelled rather
							// than kept.
							m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
							m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_INCLINACANION);

							m_GestorGirosTorreta.Para();
							m_bHayQueDispararAPunto = false;
						}

						m_uCntPonerLaTorretaA0Grados = NUM_TICKS_DE_ESPERA_PARA_PONER_LA_TORRETA_A_0_GRADOS_KE_NO;
					}
				}
			}
		}

		/// <summary>
		/// Only the target's current position is used. Later ticks aim at that stored point and do
		/// not follow the bicho.
		/// </summary>
		private void OnDisparaBicho(CBicho pBicho)
		{
			OnDisparaPunto(pBicho.GetPos());
		}

		private void OnBegControl()
		{
			m_pBicho.GetMotor().BegControl(m_angVelGiro, m_fVelNormal, m_fVelRapida, m_fVelSuperRapida,
				0.0f);
		}

		/// <summary>
		/// Builds the motor key mask: up 1, down 2, left 4, right 8, plus 64 for turbo. For
		/// example, up with right and turbo gives 73. Input is ignored while passengers are
		/// entering or leaving or the engine is switching off.
		/// </summary>
		private void OnInfoControl(TMsgPilotoInfoControl pControl)
		{
			uint uTeclas = 0;
			bool bGirandoAntes;
			bool NuevaVelocidadEsEspecial;

			//..Cablear las teclas pulsadas
			NuevaVelocidadEsEspecial = m_bEstoyEsperandoEstadoEspecial;
			if (pControl.bLeftKey)
			{
				uTeclas |= 4u;
			}

			if (pControl.bRightKey)
			{
				uTeclas |= 8u;
			}

			if (pControl.bUpKey)
			{
				uTeclas |= 1u;
			}

			if (pControl.bDownKey)
			{
				uTeclas |= 2u;
			}

			//..Realizar las acciones necesarioas y cambiar estados
			if ((uTeclas != 0) && m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() == false &&
			    m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
			{
				//..Actualizar la velocidad seleccionada
				if (pControl.bTurbo || pControl.bSuperTurbo)
				{
					m_TipoVel = TTipoVelVeh.VEL_TURBO;
				}
				else
				{
					m_TipoVel = TTipoVelVeh.VEL_NORMAL;
				}

				//..Movimiento de giro de torreta
				if (pControl.bCtrl && (pControl.bRightKey || pControl.bLeftKey))
				{
					bool bIgualQueAntes = m_GestorEstados.EstaActivado(TEstadoExtra.STX_GIRATORRETA);
					bGirandoAntes = m_GestorGirosTorreta.IsGiroClockWise();

					if (pControl.bRightKey)
					{
						m_GestorGirosTorreta.GiraClockWise();
					}
					else
					{
						m_GestorGirosTorreta.GiraNonClockWise();
					}

					//..Si se ha cambiado o hay que recuperarlo
					if (!bIgualQueAntes || bGirandoAntes != m_GestorGirosTorreta.IsGiroClockWise())
					{
						m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
						m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
					}

					//..Abortar el disparo
					m_bHayQueDispararAPunto = false;
				}
				else
				{
					//..Conduccion normal
					if ((((uTeclas & 1u) != 0) ^ ((uTeclas & 2u) != 0)) ||
					    (((uTeclas & 4u) != 0) ^ ((uTeclas & 8u) != 0)))
					{
						m_bEstoyEsperandoEstadoEspecial = true;
						m_iCounter = m_iNumTicksPeticionCambioMarchaLargaACorta;
						// On the first move the special state is armed and only its target is
						// chosen. If it was already armed, the state is set at once from m_TipoVel
						// and the wait ends.
						if (!NuevaVelocidadEsEspecial)
						{
							if (pControl.bTurbo == false &&
							    m_GestorEstados.GetEstadoMovimiento() ==
							    TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO)
							{
								m_bEstadoEspecialMoviendose = true;
							}
							else if (pControl.bSuperTurbo == false &&
							         m_GestorEstados.GetEstadoMovimiento() ==
							         TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO)
							{
								m_bEstadoEspecialMoviendose = false;
							}
						}
						else
						{
							TEstadoMovVehiculo nuevoEstado = TEstadoMovVehiculo.ST_INACTIVO;

							switch (m_TipoVel)
							{
								case TTipoVelVeh.VEL_NORMAL:
									nuevoEstado = TEstadoMovVehiculo.ST_MOVIENDOSE;
									break;
								case TTipoVelVeh.VEL_TURBO:
								case TTipoVelVeh.VEL_SUPER_TURBO:
									nuevoEstado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
									break;
							}

							m_bEstoyEsperandoEstadoEspecial = false;
							m_GestorEstados.SetEstadoMovimiento(nuevoEstado);
						}
					}

					//..Cambiar marcha
					switch (m_TipoVel)
					{
						case TTipoVelVeh.VEL_TURBO:
						case TTipoVelVeh.VEL_SUPER_TURBO:
							uTeclas |= 64u;
							break;
					}

					// The motor receives the mask even when no special state change applies.
					m_pBicho.GetMotor().RecibeEstadoTeclas(uTeclas);
				}
			}
		}

		private void OnEndControl()
		{
			m_pBicho.GetMotor().EndControl();
		}

		private void OnHasSidoTeletransportado()
		{
		}

		/// <summary>
		/// The impact is applied unless the game is invulnerable and the bando is 0, except when
		/// the habitaculo exists and has no allies. The explosion turn animation below runs whether
		/// or not the impact was applied.
		/// </summary>
		private void OnEresImpactado(TMsgImpacto pImpacto)
		{
			if (!Globals.g_pJuego.IsInvulnerable() || m_pBicho.GetTipoBando() != 0u ||
			    m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0)
			{
				//..Activar
				m_pGestorImpactos.RecibeImpacto(pImpacto);

				//..Si pasa a estado explosion desactivar
				if (m_bActivo && m_pGestorImpactos.HayExplosion())
				{
					m_bActivo = false;

					//..Avisar de que nos han destruido
					m_pBicho.GetHabitaculo().InformaExplosion();

					//..Setear color de punto en la libreta
					m_pBicho.GetEncuesta().MeHeMuerto();
					m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
					m_pBicho.GetFlags().Set(1u);

					//..Activar animacion explosion
					m_pGestorAnimTanque.InformaExplosionado();

					m_bActivo = false;

					m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_INACTIVO);
				}
			}

			//..Girar animación del tanque si me impacta una explosion
			if (!m_pGestorAnimTanque.EstaRecibiendoImpacto() && pImpacto != null && pImpacto.pImpacto != null &&
			    pImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION)
			{
				//..Girar en sentido contrario
				m_pGestorAnimTanque.RecibeImpacto(pImpacto.DescPosOrigen.Posicion,
					pImpacto.DescPosOrigen.pSector);
			}
		}

		private void OnColisionDinamica(CBicho pColision)
		{
		}

		/// <summary>
		/// Ends the state manager, so Run_Inactivo no longer runs it, stops the motor and
		/// deactivates the tank without an explosion.
		/// </summary>
		private void OnCalavera()
		{
			//..Finalizar con este componente
			m_GestorEstados.End();
			if (m_pBicho.GetMotor() != null)
			{
				m_pBicho.GetMotor().Para();
			}

			//..Desactivar tanque
			m_bActivo = false;
		}

		/// <summary>
		/// Clears the order and the permission, stops the turret, and restarts the recenter
		/// countdown.
		/// </summary>
		private void OnAbortaDisparo()
		{
			m_bHayQueDispararAPunto = false;
			m_bPermitidoDisparo = false;
			m_uCntPonerLaTorretaA0Grados = NUM_TICKS_DE_ESPERA_PARA_PONER_LA_TORRETA_A_0_GRADOS_KE_NO;
			m_GestorGirosTorreta.Para();
			m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
		}

		/// <summary>
		/// Reports from the pilot set the movement state directly. Stop and pause also reset the
		/// driver to the forward animation when the seat is drawn.
		/// </summary>
		private void OnPilotoInforma(TMsgPilotoInforma pParam)
		{
			TPasajero pConductor;

			switch (pParam.uAccionPiloto)
			{
				case TEnmAccionPiloto.AP_MOVIMIENTO:
					m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
					break;
				case TEnmAccionPiloto.AP_MOVIMIENTO_TURBO:
					m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
					break;
				case TEnmAccionPiloto.AP_PARADA:
					pConductor = m_pBicho.GetHabitaculo().GetpConductor();

					m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
					if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						pConductor.pBicho.Anim_SetSecLibre(
							(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante());
					}

					break;
				case TEnmAccionPiloto.AP_PAUSA:
					pConductor = m_pBicho.GetHabitaculo().GetpConductor();
					// The state and reverse direction are saved before idling, so that AP_DESPAUSA
					// can restore both, together with the matching driver animation.
					m_EstadoAlPausar = m_GestorEstados.GetEstadoMovimiento();
					m_bOldMoviHaciaAtras = Retrocediendo();

					m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);

					if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						pConductor.pBicho.Anim_SetSecLibre(
							(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante());
					}

					break;
				case TEnmAccionPiloto.AP_DESPAUSA:

					pConductor = m_pBicho.GetHabitaculo().GetpConductor();

					m_GestorEstados.SetEstadoMovimiento(m_EstadoAlPausar);

					if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						if (m_bOldMoviHaciaAtras)
						{
							pConductor.pBicho.Anim_SetSecLibre(
								(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras());
						}
						else
						{
							pConductor.pBicho.Anim_SetSecLibre(
								(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante());
						}
					}

					break;
			}
		}

		/// <summary>
		/// Only the broken flag is cleared. Messages gated on it work again from the next call.
		/// </summary>
		private void OnRepararVehiculo()
		{
			//..Reactivar
			m_bEstropeado = false;
		}

		/// <summary>
		/// Picks the first passenger in list order who is not in the driver's seat, is not entering
		/// and has an outside representation. That passenger goes onto the turret only if no
		/// copilot is already outside.
		/// </summary>
		private void OnCopilotoAsoma()
		{
			CHabitaculo pHab = m_pBicho.GetHabitaculo();
			TPasajero pPasajero;
			TPasajero pPasajeroCopilotoAAsomar = null;
			CLinkedListIterator<TPasajero> IterPasajeros = new();

			if (IsOk() && m_pBicho != null && pHab != null)
			{
				//..Buscar pasajero que no es piloto en otros asientos
				IterPasajeros.Init(pHab.GetListaPasajeros(), true);
				while (!IterPasajeros.IsAtEnd && pPasajeroCopilotoAAsomar == null)
				{
					pPasajero = (TPasajero)IterPasajeros;
					if (pPasajero != null && pPasajero.pAsiento != null && pPasajero.pAsiento.bUsadoPorConductor == false &&
					    pPasajero.bEntrando == false && pPasajero.pAsiento.bHayRepresentacionFuera)
					{
						pPasajeroCopilotoAAsomar = pPasajero;
					}

					IterPasajeros++;
				}

				//..Subir a la torreta si es que no hay nadie en tal posicion
				if (pPasajeroCopilotoAAsomar != null && m_pGestorAnimTanque.EstaCopilotoFuera() == false)
				{
					m_pGestorAnimTanque.PonCopilotoEnTorreta(pPasajeroCopilotoAAsomar);
				}
			}
		}

		private void OnCopilotoEsconde()
		{
			if (IsOk())
			{
				CBicho pPasajeroCopilotoAOcultar = m_pBicho;
				if (pPasajeroCopilotoAOcultar != null)
				{
					if (m_pGestorAnimTanque.EstaCopilotoFuera())
					{
						m_pGestorAnimTanque.QuitaCopilotoDeTorreta();
					}
				}
			}
		}

		private void OnCopilotoDisparaPunto(TVector3 pPos)
		{
			if (IsOk())
			{
				CBicho pCopilotoBicho = m_pBicho;
			}
		}

		/// <summary>
		/// Advances the rotator one step and clears the turret flag once it reports ST_PARADO.
		/// </summary>
		private void Run_Girando_Torreta()
		{
			m_GestorGirosTorreta.Run();
			if (m_GestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO)
			{
				m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
				m_GestorGirosTorreta.GetAnguloDestino();
			}
		}

		/// <summary>
		/// Continues a point shot each tick. While starting or moving, the aim is recomputed from
		/// the current heading to the stored target; while switching off, the order is cancelled;
		/// in any other state, the existing turn just advances. Firing needs the rotator stopped,
		/// no firing animation, permission and a zero cooldown. The distance must lie between
		/// m_fMinDistDisparoCanion and the ally range unless the bando is 1. For example, with the
		/// default minimum of 70, a target 50 away cancels the order.
		/// </summary>
		private void Run_Preparando_Disparo_Punto()
		{
			TVector3 vec3Dir;
			vec3Dir = default(TVector3);
			TAngulo ang;
			ang = default(TAngulo);
			TMsgPilotoGira Msg = new TMsgPilotoGira();

			//..Comprobar datos
			float fDist;
			// Same shooter choice as in OnDisparaPunto. With no passenger the order stays pending
			// but nothing is done.
			TPasajero pAPedirPos = m_pBicho.GetHabitaculo().GetpConductor();
			CBicho pBichoDestino = null;
			if (pAPedirPos != null)
			{
				pBichoDestino = pAPedirPos.pBicho;
			}
			else
			{
				pAPedirPos = m_pBicho.GetHabitaculo().GetpRandPasajero();
				if (pAPedirPos != null)
				{
					pBichoDestino = pAPedirPos.pBicho;
				}
			}

			if (pBichoDestino != null)
			{
				TEstadoMovVehiculo EstadoMovAntes = m_GestorEstados.GetEstadoMovimiento();
				if (EstadoMovAntes == TEstadoMovVehiculo.ST_ARRANCANDO ||
				    EstadoMovAntes == TEstadoMovVehiculo.ST_MOVIENDOSE)
				{
					//..Continuar Giro de torreta
					m_GestorGirosTorreta.Run();

					//..Actualizar datos de posibles cambios
					m_angAnguloAlDisparar.CopyFrom(m_pBicho.GetAngulo());
					m_vec3PosAlDisparar = m_pBicho.GetPos();

					//..Comprobar que estamos a distancia
					fDist = GlobalMembers.DistVector(m_vec3PosDisparo, m_pBicho.GetPos());

					//..Calcular angulo y mandar orden del giro
					GlobalMembers.SubVector(ref vec3Dir, m_vec3PosDisparo, m_vec3PosTorreta);
					GlobalMembers.SubVector(ref vec3Dir, vec3Dir, m_pBicho.GetPos());

					ang.SetFromVector(vec3Dir.x, vec3Dir.y);
					Msg.angAngulo.SetResta(ang, m_angAnguloAlDisparar);

					m_bHayQueDispararAPunto = true;

					//..Ordenar Movimiento
					m_GestorGirosTorreta.Gira(Msg, true);
					if (m_GestorGirosTorreta.GetEstado() != CGestorGiros.TState.ST_PARADO)
					{
						m_GestorEstados.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
					}
					else
					{
						m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
					}

					//..Si estamos dentro de los margenes de precision del giro lanzar el misil ya
					if (m_GestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO &&
					    m_pGestorAnimTanque.EstaDisparando() == false && m_bPermitidoDisparo &&
					    m_iCounterEsperaDisparo == 0)
					{
						if (m_pBicho.GetTipoBando() == 1u ||
						    fDist >= m_fMinDistDisparoCanion &&
						    fDist <= SHOOT.Aliado_GetAlcanceTanque(AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoDestino))))
						{
							//..Buscar el sector mas cercano para aquesta pos
							TSector pSectorCanion = m_pBicho.GetSector().GetMapa().FindSectorCercano(
								m_pBicho.GetPos(), m_vec3PosDisparo, m_pBicho.GetSector());

							//..Parche Altura para ajustar la posicion al suelo si estamos fuera
							m_vec3PosDisparo.z =
								pSectorCanion.GetAltura(m_vec3PosDisparo.x, m_vec3PosDisparo.y);

							if (CompruebaQuePuedoDisparar(m_vec3PosDisparo, pBichoDestino))
							{
								m_pGestorAnimTanque.HazDisparo(m_vec3PosDisparo, pSectorCanion);

								//ENVIO RAFAGA PARA RECEPTOR de DISPARO
								SHOOT.Aliado_DisparaTanquePos(m_pBicho, m_vec3PosDisparo, 10f,
									m_GestorGirosTorreta.GetAnguloRel().GetGrados(),
									AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoDestino)), 0u, 1f);

								//..Desactivamos el disparo a punto que hay que realizar
								m_bHayQueDispararAPunto = false;
								m_iCounterEsperaDisparo = m_iNumTicksNuevoDisparo;
							}
							else
							{
								m_bHayQueDispararAPunto = false;
							}
						}
						else
						{
							m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
							m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_INCLINACANION);

							m_GestorGirosTorreta.Para();
							m_bHayQueDispararAPunto = false;
						}

						//Darle tiempo a la torreta para que se enderece
						m_uCntPonerLaTorretaA0Grados = NUM_TICKS_DE_ESPERA_PARA_PONER_LA_TORRETA_A_0_GRADOS_KE_NO;
					}
				}
				else if (EstadoMovAntes == TEstadoMovVehiculo.ST_APAGANDO)
				{
					m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
					m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_INCLINACANION);

					m_GestorGirosTorreta.Para();
					m_bHayQueDispararAPunto = false;
				}
				else
				{
					//..Continuar Giro de torreta
					fDist = GlobalMembers.DistVector(m_vec3PosDisparo, m_pBicho.GetPos());
					m_GestorGirosTorreta.Run();
					if (m_GestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO)
					{
						m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
					}

					//..Si estamos dentro de los margenes de precision del giro lanzar el misil ya
					if (m_GestorGirosTorreta.GetEstado() == CGestorGiros.TState.ST_PARADO &&
					    m_pGestorAnimTanque.EstaDisparando() == false && m_bPermitidoDisparo &&
					    m_iCounterEsperaDisparo == 0)
					{
						if (m_pBicho.GetTipoBando() == 1u ||
						    fDist >= m_fMinDistDisparoCanion &&
						    fDist <= SHOOT.Aliado_GetAlcanceTanque(AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoDestino))))
						{
							//..Buscar el sector mas cercano para aquesta pos
							TSector pSectorCanion = m_pBicho.GetSector().GetMapa().FindSectorCercano(
								m_pBicho.GetPos(), m_vec3PosDisparo, m_pBicho.GetSector());

							//..Parche Altura para ajustar la posicion al suelo si estamos fuera
							m_vec3PosDisparo.z =
								pSectorCanion.GetAltura(m_vec3PosDisparo.x, m_vec3PosDisparo.y);

							if (CompruebaQuePuedoDisparar(m_vec3PosDisparo, pBichoDestino))
							{
								m_pGestorAnimTanque.HazDisparo(m_vec3PosDisparo, pSectorCanion);

								//ENVIO RAFAGA PARA RECEPTOR de DISPARO
								SHOOT.Aliado_DisparaTanquePos(m_pBicho, m_vec3PosDisparo, 10f,
									m_GestorGirosTorreta.GetAnguloRel().GetGrados(),
									AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoDestino)), 0u, 1f);

								//..Desactivamos el disparo a punto que hay que realizar
								m_bHayQueDispararAPunto = false;
								m_iCounterEsperaDisparo = m_iNumTicksNuevoDisparo;
							}
							else
							{
								m_bHayQueDispararAPunto = false;
							}
						}
						else
						{
							m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
							m_GestorEstados.ClearEstadoExtra(TEstadoExtra.STX_INCLINACANION);

							m_GestorGirosTorreta.Para();
							m_bHayQueDispararAPunto = false;
						}

						//Darle tiempo a la torreta para que se enderece
						m_uCntPonerLaTorretaA0Grados = NUM_TICKS_DE_ESPERA_PARA_PONER_LA_TORRETA_A_0_GRADOS_KE_NO;
					}
				}
			}
		}

		/// <summary>
		/// Always creates a new animation manager. Its Init receives the GESTOR_ANIMACIONES
		/// sub-key, which may be null.
		/// </summary>
		private int InitGestorAnimaciones(CMsb pMsb)
		{
			int iRes = RET_FAIL;

			var pMsbGestorAnimaciones = pMsb.FindKey("GESTOR_ANIMACIONES");
			m_pGestorAnimTanque = new CGestorAnimTanque();
			if (m_pGestorAnimTanque != null)
			{
				iRes = m_pGestorAnimTanque.Init(pMsbGestorAnimaciones);
			}

			return iRes;
		}

		/// <summary>
		/// Same pattern for the passenger manager, with the GESTOR_PASAJEROS sub-key.
		/// </summary>
		private int InitGestorPasajeros(CMsb pMsb)
		{
			int iRes = RET_FAIL;
			var pMsbGestorPasajeros = pMsb.FindKey("GESTOR_PASAJEROS");
			m_pGestorPasajerosVehiculo = new CGestorPasajerosVehiculo();
			if (m_pGestorPasajerosVehiculo != null)
			{
				iRes = m_pGestorPasajerosVehiculo.Init(pMsbGestorPasajeros);
			}

			return iRes;
		}

		private void ReadVarsGestorAnims()
		{
		}

		/// <summary>
		/// Reversing means that the motor's desired speed is negative, and zero counts as forward.
		/// </summary>
		private bool Retrocediendo()
		{
			return m_pBicho.GetMotor().GetVelDeseada() < 0.0f;
		}

		/// <summary>
		/// Assumes a polygonal collision volume. Only x and y are tested against the polygon placed
		/// at the current position and angle, and z is ignored.
		/// </summary>
		private bool EstaDentroVolumenColision(TVector3 pPos)
		{
			var vol = (CVolColisionPoligonal)m_pBicho.GetVolColision();
			TVector2 pos = new TVector2(pPos.x, pPos.y);
			CPolygonRegion2 poly = vol.GetPolyMundo(m_pBicho.GetPos(), m_pBicho.GetAngulo());
			return poly.IsInside(pos);
		}

		/// <summary>
		/// The tank counts as still only if position, heading and turret angle are exactly equal to
		/// last tick, every manager reports still and the particles are finished. Any float change,
		/// however small, counts as movement.
		/// </summary>
		private void ActualizaInfoCache()
		{
			bool bQuieto = false;

			if (!m_bQuitaDeEjecutablesSiguienteRun)
			{
				//..Calcular datos
				if (m_vec3UltimaPos.x == m_pBicho.GetPos().x && m_vec3UltimaPos.y == m_pBicho.GetPos().y &&
				    m_vec3UltimaPos.z == m_pBicho.GetPos().z && m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo()))
				{
					bQuieto = true;
				}

				m_vec3UltimaPos = m_pBicho.GetPos();
				m_angUltimoAngulo.Set(m_pBicho.GetAngulo());

				if (bQuieto && m_angUltimoAnguloTorreta.EsIgual(m_GestorGirosTorreta.GetAnguloRel()))
				{
					bQuieto = true;
				}
				else
				{
					bQuieto = false;
				}

				m_angUltimoAnguloTorreta.Set(m_GestorGirosTorreta.GetAnguloRel());

				//..Mirar el resto de gestores
				bQuieto = bQuieto && m_pGestorAnimTanque.Quieto() && m_pGestorPasajerosVehiculo.Quieto()
				          && m_GestorEstados.Quieto() && ParticulasAcabadas();

				PonQuieto(bQuieto);
			}
		}

		/// <summary>
		/// Delays the still report. A first still tick arms a wait of
		/// CACHE_TICKS_RETARDO_ACTIVACION; the counter is then checked at 6, 5, 4, 3, 2, 1 and
		/// finally 0. So Anim_Quieto(true) comes on the eighth consecutive still tick, and any
		/// moving tick cancels the wait.
		/// </summary>
		private void PonQuieto(bool bQuieto)
		{
			bool bActivarl = bQuieto;

			if (m_bEsperandoActivacionCache)
			{
				if (!bActivarl)
				{
					m_bEsperandoActivacionCache = false;
				}
				else if (m_uCacheTicksRetardoActivacion-- > 0)
				{
					bActivarl = false;
				}
				else
				{
					m_bEsperandoActivacionCache = false;
				}
			}
			else if (bActivarl && !m_bUltimoEstadoCache)
			{
				m_bEsperandoActivacionCache = true;
				m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;
				bActivarl = false;
			}

			m_pBicho.Anim_Quieto(bActivarl);
			m_bUltimoEstadoCache = bActivarl;
		}

		/// <summary>
		/// A shooter whose initial bando is 1 may always fire. Otherwise a test shot is made at the
		/// target raised by 50 units, with the shooter's ally range.
		/// </summary>
		private bool CompruebaQuePuedoDisparar(TVector3 pPos, CBicho pBichoQueDispara)
		{
			bool bPuedoDisparar = false;

			TVector3 vec3Pos = new();
			uint dwFlags = 0;
			dwFlags |= 2u;

			//..Bando inicial (Quieto) SIEMPRE puede disparar....
			if (pBichoQueDispara.GetTipoBandoInicial() == 1u)
			{
				bPuedoDisparar = true;
			}
			else
			{
				vec3Pos = pPos;
				vec3Pos.z += 50.0f;
				bPuedoDisparar = (pBichoQueDispara != null && SHOOT.Aliado_TestDisparaTanquePos(m_pBicho,
					vec3Pos, 0f, 0f,
					AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoQueDispara)), dwFlags, 1f));
			}

			return bPuedoDisparar;
		}

		/// <summary>
		/// Ignored in rail mode. When no movement is wanted, the tank idles only with a driver, and
		/// the driver returns to the forward animation only if it was reversing.
		/// </summary>
		private void NoMeQuieroMover(TPasajero pConductor)
		{
			if (m_bGestionRailes == false)
			{
				if (m_GestorEstados.EstoyMoviendome())
				{
					if (pConductor != null)
					{
						m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);

						m_bEstoyEsperandoEstadoEspecial = false;

						if (m_bUltimaDireccionRetroceso)
						{
							//..Desactivar bandera de retroceso si estabamos
							if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
							{
								pConductor.pBicho.Anim_SetSecLibre(
									(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante());
							}
						}
					}

					m_bUltimaDireccionRetroceso = false;
				}
			}
		}

		/// <summary>
		/// The driver animation changes only when the reverse direction flips. Outside a moving
		/// state only the reverse animation is set, although the direction is still recorded.
		/// </summary>
		private void MeQuieroMover(TPasajero pConductor)
		{
			if (m_bGestionRailes == false)
			{
				if (m_GestorEstados.EstoyMoviendome())
				{
					bool bRetrocediendoAhora = Retrocediendo();
					if (m_bUltimaDireccionRetroceso != bRetrocediendoAhora)
					{
						if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
						{
							if (bRetrocediendoAhora)
							{
								pConductor.pBicho.Anim_SetSecLibre(
									(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras());
							}
							else
							{
								pConductor.pBicho.Anim_SetSecLibre(
									(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante());
							}
						}

						m_bUltimaDireccionRetroceso = bRetrocediendoAhora;
					}
				}
				else if (pConductor != null)
				{
					bool bRetrocediendoAhora = Retrocediendo();
					if (m_bUltimaDireccionRetroceso != bRetrocediendoAhora)
					{
						if (bRetrocediendoAhora && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
						{
							pConductor.pBicho.Anim_SetSecLibre(
								(uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras());
						}

						m_bUltimaDireccionRetroceso = bRetrocediendoAhora;
					}
				}
			}
		}

		/// <summary>
		/// Saves the current collision height before setting it to 40, so that
		/// FinalizaEstanciaEnAgua can put it back.
		/// </summary>
		private void ComienzaEstanciaEnAgua()
		{
			TVector3 pos;
			pos = default(TVector3);
			m_bEstamosEnElAgua = true;

			pos = m_pBicho.GetPos();
			pos.z += OFFSET_Z_POS_ORDENACION_EN_AGUA;
			m_pBicho.Anim_FuerzaPosOrdenacion(pos);

			m_fAlturaVolRender_Old = m_pBicho.GetVolColision().GetAltura();
			m_pBicho.GetVolColision().SetAltura(ALTURA_VOL_COLISION_EN_AGUA);
		}

		private void FinalizaEstanciaEnAgua()
		{
			m_bEstamosEnElAgua = false;
			m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
			m_pBicho.GetVolColision().SetAltura(m_fAlturaVolRender_Old);
		}

		/// <summary>
		/// Acts only on a change, so repeated calls with the same terrain do nothing.
		/// </summary>
		private void GestionaEstanciaEnAgua(bool bEstoyEnTierra)
		{
			if (bEstoyEnTierra)
			{
				if (m_bEstamosEnElAgua)
				{
					FinalizaEstanciaEnAgua();
				}
			}
			else if (!m_bEstamosEnElAgua)
			{
				ComienzaEstanciaEnAgua();
			}
		}

		/// <summary>
		/// Per-tick logic while active: refresh the water sort position, switch amphibious mode by
		/// deep-water terrain, update particles, driving animation, pending shot or turret turn,
		/// managers, bobbing, then the countdowns.
		/// </summary>
		private void Run_Activo()
		{
			//..Comprobar Datos
			TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

			TVector3 pos = new TVector3();
			
			m_Info.SetEjecutandoOrdenDisparo(m_bHayQueDispararAPunto);
			
			ReadVarsGestorAnims();
			
			// The forced sort position follows the bicho, so it is set again every tick in water.
			if (m_bEstamosEnElAgua)
			{
				pos = m_pBicho.GetPos();
				pos.z += OFFSET_Z_POS_ORDENACION_EN_AGUA;
				m_pBicho.Anim_FuerzaPosOrdenacion(pos);
			}

			if (m_pGestorAnimTanque != null)
			{
				if (m_pGestorAnimTanque.EstaEnModoAnfibio())
				{
					// Amphibious mode is entered when the sector is deep water and left when it is
					// not. A null sector leaves the mode unchanged.
					if (m_pBicho.GetSector() != null && m_pBicho.GetSector().EsTerrenoAguaProfunda() == false)
					{
						m_pGestorAnimTanque.QuitaModoAnfibio();
						GestionaEstanciaEnAgua(true);
					}
				}
				else
				{
					if (m_pBicho.GetSector() != null && m_pBicho.GetSector().EsTerrenoAguaProfunda() == true)
					{
						m_pGestorAnimTanque.SetModoAnfibio();
						GestionaEstanciaEnAgua(false);
					}
				}
			}

			//..Gestionar sistema de partículas
			RunParticulas();

			//..Datos y estado
			if (m_pBicho.GetMotor().GetVelDeseada() == 0.0f)
			{
				NoMeQuieroMover(pConductor);
			}
			else
			{
				MeQuieroMover(pConductor);
			}
		
			//..Ejecutar las peticiones que hayan podido llegar
			if (m_bHayQueDispararAPunto)
			{
				Run_Preparando_Disparo_Punto();
			}
			else if (m_GestorEstados.EstaActivado(TEstadoExtra.STX_GIRATORRETA))
			{
				Run_Girando_Torreta();
			}

			//..Ejecutar los gestores
			if (m_pGestorPasajerosVehiculo != null)
			{
				m_pGestorPasajerosVehiculo.Run();
			}

			{
				if (m_pGestorAnimTanque != null)
				{
					// Bobbing needs the preference and amphibious mode. It stops while the
					// suspension is active and starts only when no movement is wanted.
					if (Globals.g_pPreferencias.HacerMamboleoVehiculosAgua() &&
					    m_pGestorAnimTanque.EstaEnModoAnfibio())
					{
						if (m_pGestorAnimTanque.SuspensionActiva())
						{
							if (m_pGestorAnimTanque.EstaEnModoMamboleo())
							{
								m_pGestorAnimTanque.FinalizaMamboleo();
							}
						}
						else if (!m_pGestorAnimTanque.EstaEnModoMamboleo() &&
						         m_pBicho.GetMotor().GetVelDeseada() == 0.0f)
						{
							m_pGestorAnimTanque.ComienzaMamboleo();
						}
					}

					m_pGestorAnimTanque.SetTipoVelocidad(m_TipoVel);
					m_pGestorAnimTanque.Run();
				}
			}

			m_GestorEstados.Run();

			//..Reducir contadores
			if (m_bEstoyEsperandoEstadoEspecial)
			{
				// When the special-state countdown expires, the chosen state is applied. A start
				// value of 0 expires on the first tick, since the predecrement gives -1.
				if (--m_iCounter <= 0)
				{
					if (m_bEstadoEspecialMoviendose)
					{
						//Conducir normal
						m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
					}
					else
					{
						//Turbo
						m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
					}

					m_bEstoyEsperandoEstadoEspecial = false;
				}
			}

			if (m_iCounterEsperaDisparo != 0)
			{
				m_iCounterEsperaDisparo--;
			}

			if (m_uCntPonerLaTorretaA0Grados > 0)
			{
				--m_uCntPonerLaTorretaA0Grados;
				// Recentering happens only when the countdown reaches zero on this tick and the
				// tank is not broken, with no driver or with a driver whose initial bando is 0.
				if (m_uCntPonerLaTorretaA0Grados == 0 && !m_bEstropeado)
				{
					if (pConductor == null || pConductor.pBicho.GetTipoBandoInicial() == 0u)
					{
						OnEnderezaTorreta();
					}
				}
			}
		}

		/// <summary>
		/// While inactive, only the state manager, the explosion animation and the particles are
		/// run. The shot cooldown and the turret countdown do not advance.
		/// </summary>
		private void Run_Inactivo()
		{
			//..Ejecutar los gestores
			{
				if (m_GestorEstados.IsOk())
				{
					m_GestorEstados.Run();
				}

				//..Si explosion...
				if (m_pGestorImpactos.HayExplosion())
				{
					if (m_pGestorAnimTanque.EstaExplosionando())
					{
						m_pGestorAnimTanque.Run();
					}

					//..Al finalizar la explosion sacar de listas
					if (m_bEnListas && m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO && ParticulasAcabadas())
					{
						Globals.g_pMundo.SacaBichoDeListas(m_pBicho, 447u, true);
						m_pBicho.SetTipoBando(2u);

						m_bEnListas = false;
					}

					// When the explosion animation has ended, the state is ST_INACTIVO and the
					// particles are done, the final removal is flagged for the next Run and the
					// render height drops to 1.
					if (!m_pGestorAnimTanque.EstaExplosionando() &&
						(m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_INACTIVO) && ParticulasAcabadas())
					{
						m_bQuitaDeEjecutablesSiguienteRun = true;

						//..Cambios altura
						m_pBicho.Anim_SetAlturaVolRender(1.0f);
					}
				}
			}
			
			//..Gestionar sistema de partículas
			RunParticulas();
		}

		/// <summary>
		/// Reads the forward and backward particle offsets for each side. Each array is filled with
		/// forward entries in its first half and backward entries in its second half.
		/// </summary>
		private void CargaPosicionesParticulas(CMsb pMsb)
		{
			//..Mangueras izquierda
			CMsb pAvanzarL = pMsb.FindKey("POSICIONES_PARTICULAS_L_AVANZAR");
			CMsb pRetrocederL = pMsb.FindKey("POSICIONES_PARTICULAS_L_RETROCEDER");

			int nL_FWD = 0;
			int nL_BCK = 0;

			if (pAvanzarL != null)
			{
				nL_FWD = pAvanzarL.GetNumIndexed();
			}

			if (pRetrocederL != null)
			{
				nL_BCK = pRetrocederL.GetNumIndexed();
			}

			// When the forward and backward counts are equal, including when both keys are
			// missing, the left side gets two slots. If they differ, no left offsets are loaded.
			if (nL_FWD == nL_BCK)
			{
				m_nManguerasL = 2;
			}

			if (m_nManguerasL > 0)
			{
				m_aOffsetsManguerasL = new TVector3[m_nManguerasL];

				for (int i = 0; i < (m_nManguerasL >> 1); ++i)
				{
					if (pAvanzarL != null)
					{
						pAvanzarL.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasL[i]);
					}

					if (pRetrocederL != null)
					{
						pRetrocederL.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasL[i + (m_nManguerasL >> 1)]);
					}
				}
			}

			//..Mangueras derecha
			CMsb pAvanzarR = pMsb.FindKey("POSICIONES_PARTICULAS_R_AVANZAR");
			CMsb pRetrocederR = pMsb.FindKey("POSICIONES_PARTICULAS_R_RETROCEDER");

			int nR_FWD = 0;
			int nR_BCK = 0;

			if (pAvanzarR != null)
			{
				nR_FWD = pAvanzarR.GetNumIndexed();
			}

			if (pRetrocederR != null)
			{
				nR_BCK = pRetrocederR.GetNumIndexed();
			}

			if (nR_FWD == nR_BCK)
			{
				m_nManguerasR = 0;
			}

			if (m_nManguerasR > 0)
			{
				m_aOffsetsManguerasR = new TVector3[m_nManguerasR];

				for (int i = 0; i < (m_nManguerasR >> 1); ++i)
				{
					pAvanzarR.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasR[i]);
					pRetrocederR.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasR[i + (m_nManguerasR >> 1)]);
				}
			}
		}

		/// <summary>
		/// Creates the particle manager only when none exists and at least one hose is configured.
		/// Each particle starts at its offset rotated by the tank heading and added to the tank
		/// position, and the backward half is used when reversing.
		/// </summary>
		private void ActivaParticulas()
		{
			if (m_pParticulas == null && (m_nManguerasL > 0 || m_nManguerasR > 0))
			{
				m_pParticulas = new CGestorParticulas();
				if (m_pParticulas.Init((uint)(m_pBicho.GetSector().GetIndiceEscenario()), m_pBicho.GetPos(),
					    m_pBicho.GetAngulo(), (uint)(m_nManguerasL + m_nManguerasR), -1f, -1f, true) == RET_OK)
				{
					TVector3 vOffsetReal = new();
					float angCos, angSin;
					m_pBicho.GetAngulo().SinCos(out angSin, out angCos);

					int ird = m_bParticulasRetroceder ? (m_nManguerasL >> 1) : (0);
					int ird2 = m_bParticulasRetroceder ? (m_nManguerasR >> 1) : (0);

					int idx = 0;
					for (int i = 0; i < (m_nManguerasL >> 1); i++)
					{
						GlobalMembers.RotateVectorZ(ref vOffsetReal, m_aOffsetsManguerasL[i + ird], angCos, angSin);
						GlobalMembers.AddVector(ref vOffsetReal, vOffsetReal, m_pBicho.GetPos());
						m_pParticulas.SetParticula(idx, 3, vOffsetReal, TVector3.Zero, 0, -1);
						idx++;
					}

					for (int i = 0; i < (m_nManguerasR >> 1); i++)
					{
						GlobalMembers.RotateVectorZ(ref vOffsetReal, m_aOffsetsManguerasR[i + ird2], angCos, angSin);
						GlobalMembers.AddVector(ref vOffsetReal, vOffsetReal, m_pBicho.GetPos());
						m_pParticulas.SetParticula(idx, 3, vOffsetReal, TVector3.Zero, 0, -1);
						idx++;
					}
				}
			}
		}

		private void DesactivaParticulas()
		{
			if (m_pParticulas != null)
			{
				m_pParticulas.DesactivaParticulas();
			}
		}

		/// <summary>
		/// Particles are discarded when the bicho changes scene. They run in deep water when the
		/// squared speed exceeds 1.44 (speed above 1.2) or the turn rate exceeds 2 degrees.
		/// </summary>
		private void RunParticulas()
		{
			if (m_pBicho != null && m_pBicho.GetMotor() != null)
			{
				//..Comprobamos que seguimos en el mismo escenario
				if (m_pParticulas != null && m_pBicho.m_nEscenario != m_pParticulas.GetEscenario())
				{
					m_pParticulas = null;
				}

				TVector2 vel;
				TAngulo ang;

				if (m_pBicho.GetMotor().EstaMuerto())
				{
					vel = TVector2.Zero;
					ang = TAngulo.c_ZeroAng;
				}
				else
				{
					vel = m_pBicho.GetMotor().GetVecVel();
					ang = m_pBicho.GetMotor().GetVelAng();
				}

				var meh = GlobalMembers.Mod2Vector(vel);
				bool vvBool = meh > 1.2f * 1.2f;
				bool angBool = Math.Abs(ang.GetGrados()) > 2.0f;
				if ((vvBool || angBool) && m_pBicho.GetSector() != null && m_pBicho.GetSector().EsTerrenoAguaProfunda())
				{
					m_bParticulasRetroceder = false;

					if (vvBool)
					{
						TAngulo objetivo = new();
						objetivo.SetAtan2(vel.y, vel.x);
						// Backward when the travel direction is more than 60 degrees from the
						// heading. For example, heading 0 with travel at 180 counts as backward.
						if (objetivo.GetDistancia(m_pBicho.GetAngulo()).EsMayorQue(TAngulo.c_60_Ang))
						{
							m_bParticulasRetroceder = true;
						}
					}

					ActivaParticulas();
				}
				else
				{
					DesactivaParticulas();
				}

				if (m_pParticulas != null)
				{
					float fCurVelocidadMar =
						m_pBicho.GetMotor().EstaMuerto() ? 0.0f : Math.Abs(m_pBicho.GetMotor().GetVel());

					m_pParticulas.SetPos(m_pBicho.GetPos());
					TAngulo newAngulo = new();
					newAngulo.SetSuma(m_pBicho.GetAngulo(),
						m_bParticulasRetroceder ? TAngulo.c_180_Ang : TAngulo.c_ZeroAng);
					m_pParticulas.SetAngulo(newAngulo);

					// The factor is speed times 1.2 over 6, capped at 1.5. For example, speed 5
					// gives 1.0, while speed 10 would give 2.0 and is capped.
					float fVelFactor = (fCurVelocidadMar * UMBRAL_VELOCIDAD_PARTICULAS) / 6.0f;
					fVelFactor = (fVelFactor > 1.5f) ? (1.5f) : (fVelFactor);

					TVector3 vMomentumDirL = new(), vMomentumDirR = new(), vOffsetReal = new();
					float angCos, angSin;
					m_pBicho.GetAngulo().SinCos(out angSin, out angCos);

					GlobalMembers.SetVector(ref vMomentumDirL, -(angSin) * fVelFactor, angCos * fVelFactor, 0.0f);

					GlobalMembers.SetVector(ref vMomentumDirR, (angSin) * fVelFactor, -(angCos) * fVelFactor, 0.0f);

					int ird = m_bParticulasRetroceder ? (m_nManguerasL >> 1) : (0);
					int idx = 0;

					for (int i = 0; i < (m_nManguerasL >> 1); i++)
					{
						GlobalMembers.RotateVectorZ(ref vOffsetReal, m_aOffsetsManguerasL[i + ird], angCos, angSin);
						GlobalMembers.AddVector(ref vOffsetReal, vOffsetReal, m_pBicho.GetPos());
						m_pParticulas.UpdatePosParticula(idx, GameToUnity.UpdateToBodgedPos(m_pBicho.GetPos()));
						m_pParticulas.UpdateDirParticula(idx, m_pBicho);
						idx++;
					}

					// A finished manager is dropped, so ParticulasAcabadas reports true and a
					// later wake creates a new one.
					m_pParticulas.Run();
					if (m_pParticulas.IsFinished())
					{
						m_pParticulas = null;
					}
				}
			}
		}

		private bool ParticulasAcabadas()
		{
			return m_pParticulas == null || m_pParticulas.IsFinished();
		}

		/// <summary>
		/// On load, creates the impact manager from the saved m_TipoGestor, which Serialise has
		/// read already. It then relinks the rotators, the state and animation managers, and the
		/// vehicle registration before the impact manager reads its own data.
		/// </summary>
		private int MiSav(ISavRW _pRW)
		{
			if (_pRW.IsReading())
			{
				switch (m_TipoGestor)
				{
					case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
						m_pGestorImpactos = new CGestorImpactosEnergia();
						break;
					case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
						m_pGestorImpactos = new CGestorImpactosExacto();
						break;
				}

				m_pGestorAnimTanque.AssignGestorGirosTorreta(m_GestorGirosTorreta);
				m_pGestorAnimTanque.AssignGestorGirosCanion(m_GestorGirosCanion);
				m_pGestorPasajerosVehiculo.AssignGestorEstadosVehiculo(m_GestorEstados);
				m_pGestorPasajerosVehiculo.AssignGestorAnimTanque(m_pGestorAnimTanque);
				
				m_Info.SetGestorGirosTorreta(m_GestorGirosTorreta);
				m_Info.SetGestorGirosCanion(m_GestorGirosCanion);
				m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
				m_Info.SetPadre(m_pBicho);
			}

			if (m_pGestorImpactos != null)
			{
				m_pGestorImpactos.Serialise(_pRW);
			}

			return 0;
		}

		/// <summary>
		/// One code path both reads and writes, so the field order here defines the save format.
		/// Any change must keep the order identical for both directions.
		/// </summary>
		public override int Serialise(ISavRW _pRW)
		{
			if (_pRW.IsReading())
			{
				// Loading starts from cleared fields, so values not stored keep their defaults.
				BorraVars();
			}

			base.Serialise(_pRW);

			if (IsOk())
			{
				m_GestorGirosTorreta.Serialise(_pRW);
				m_GestorGirosCanion.Serialise(_pRW);
				m_vec3PosTorreta = _pRW.savType(m_vec3PosTorreta);
				m_vec3PosDisparo = _pRW.savType(m_vec3PosDisparo);
				m_fUmbralDisparo = _pRW.savType(m_fUmbralDisparo);
				m_fVelNormal = _pRW.savType(m_fVelNormal);
				m_fVelRapida = _pRW.savType(m_fVelRapida);
				m_fVelSuperRapida = _pRW.savType(m_fVelSuperRapida);
				m_angVelGiro = _pRW.savType(m_angVelGiro);
				m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)m_TipoVel);
				m_vec3PosAlDisparar = _pRW.savType(m_vec3PosAlDisparar);
				m_angAnguloAlDisparar = _pRW.savType(m_angAnguloAlDisparar);

				m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);
				m_bUltimaDireccionRetroceso = _pRW.savType(m_bUltimaDireccionRetroceso);
				// The animation and passenger managers are restored here, before MiSav relinks
				// them.
				_pRW.savSerialiseInstance(ref m_pGestorAnimTanque);
				_pRW.savSerialiseInstance(ref m_pGestorPasajerosVehiculo);
				m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
				m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
				m_angUltimoAnguloTorreta = _pRW.savType(m_angUltimoAnguloTorreta);
				m_bHayQueDispararAPunto = _pRW.savType(m_bHayQueDispararAPunto);
				m_bEsperandoBalaLlegar = _pRW.savType(m_bEsperandoBalaLlegar);
				m_GestorEstados.Serialise(_pRW);
				m_iCounter = _pRW.savType(m_iCounter);
				m_iCounterEsperaDisparo = _pRW.savType(m_iCounterEsperaDisparo);
				m_iNumTicksPeticionCambioMarchaLargaACorta = _pRW.savType(m_iNumTicksPeticionCambioMarchaLargaACorta);
				m_bEstoyEsperandoEstadoEspecial = _pRW.savType(m_bEstoyEsperandoEstadoEspecial);
				m_bEstadoEspecialMoviendose = _pRW.savType(m_bEstadoEspecialMoviendose);
				m_iNumTicksNuevoDisparo = _pRW.savType(m_iNumTicksNuevoDisparo);
				m_bAutoCentradoTorreta = _pRW.savType(m_bAutoCentradoTorreta);
				m_bPermitidoDisparo = _pRW.savType(m_bPermitidoDisparo);
				m_uNumTicksTorretaInactiva = _pRW.savType(m_uNumTicksTorretaInactiva);
				m_bActivo = _pRW.savType(m_bActivo);
				m_fMinDistDisparoCanion = _pRW.savType(m_fMinDistDisparoCanion);
				m_fMaxAngInclinacionCanion = _pRW.savType(m_fMaxAngInclinacionCanion);
				m_uT0Tapa = _pRW.savType(m_uT0Tapa);
				m_uT1Tapa = _pRW.savType(m_uT1Tapa);
				m_uT2Tapa = _pRW.savType(m_uT2Tapa);
				m_uT3Tapa = _pRW.savType(m_uT3Tapa);
				m_fMaxTapa = _pRW.savType(m_fMaxTapa);
				m_EstadoAlPausar = (TEstadoMovVehiculo)_pRW.savType((byte)m_EstadoAlPausar);
				m_bOldMoviHaciaAtras = _pRW.savType(m_bOldMoviHaciaAtras);
				m_bGestionRailes = _pRW.savType(m_bGestionRailes);
				m_Info.Serialise(_pRW);
				m_bEsperandoActivacionCache = _pRW.savType(m_bEsperandoActivacionCache);
				m_uCacheTicksRetardoActivacion = _pRW.savType(m_uCacheTicksRetardoActivacion);
				m_bUltimoEstadoCache = _pRW.savType(m_bUltimoEstadoCache);
				m_bEstropeado = _pRW.savType(m_bEstropeado);
				m_bEnListas = _pRW.savType(m_bEnListas);
				m_bQuitaDeEjecutablesSiguienteRun = _pRW.savType(m_bQuitaDeEjecutablesSiguienteRun);
				m_uCntPonerLaTorretaA0Grados = _pRW.savType(m_uCntPonerLaTorretaA0Grados);
				m_fAlturaVolRender_Old = _pRW.savType(m_fAlturaVolRender_Old);
				m_bEstamosEnElAgua = _pRW.savType(m_bEstamosEnElAgua);
				m_bParticulasRetroceder = _pRW.savType(m_bParticulasRetroceder);
				m_nManguerasL = _pRW.savType(m_nManguerasL);
				m_nManguerasR = _pRW.savType(m_nManguerasR);
				m_aOffsetsManguerasL = _pRW.savStandardSerialise(m_aOffsetsManguerasL);
				m_aOffsetsManguerasR = _pRW.savStandardSerialise(m_aOffsetsManguerasR);
				MiSav(_pRW);
			}

			return RET_OK;
		}
	}
}
