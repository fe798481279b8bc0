/*
 * A vehicle component for a game character that reads its speeds, damage model and sub-managers
 * from a config block, then turns pilot messages into motor commands and movement states. Each
 * tick, Run checks whether the motor wants to move, updates the driver's forward or reverse
 * animation, and runs the passenger, animation and state managers. A delayed gear-change request
 * can also fire during Run. Damage goes to an impact manager, and an explosion moves the vehicle
 * from active to dying. A settle-delay check decides when the character is reported as motionless.
 */
using System;
using UnityEngine;

public class CComporWillis : CCompor
{
	/// <summary>
	/// Holds the same value as the literal 6 that PonQuieto loads into
	/// m_uCacheTicksRetardoActivacion.
	/// </summary>
	private const uint CACHE_TICKS_RETARDO_ACTIVACION = 6u;
	private bool m_bFantasma;
	private float m_fVelNormal;
	private float m_fVelRapida;
	private float m_fVelSuperRapida;
	private TAngulo m_angVelGiro;
	private TTipoVelVeh m_TipoVel;
	private CGestorImpactosBase.TTipoGestor m_TipoGestor;
	private CGestorImpactosBase m_pGestorImpactos;
	private bool m_bUltimaDireccionRetroceso;
	private CGestorAnimVehiculo m_pGestorAnimVehiculo;
	private TVector3 m_vec3UltimaPos;
	private TAngulo m_angUltimoAngulo;
	private CGestorPasajerosVehiculo m_pGestorPasajerosVehiculo;
	private CGestorEstadosVehiculo m_GestorEstados = new CGestorEstadosVehiculo();
	private int m_iCounter;
	/// <summary>
	/// Number of Run ticks to wait before a requested drop from a faster movement state to a slower
	/// one takes effect; read from TICKS_PETICION_LARGA_A_CORTA.
	/// </summary>
	private int m_iNumTicksPeticionCambioMarchaLargaACorta;
	/// <summary>
	/// Set while a delayed speed-down is pending. m_iCounter counts it down in Run, and
	/// m_bEstadoEspecialMoviendose picks the state it lands in: true gives ST_MOVIENDOSE, false
	/// gives ST_MOVIENDOSE_RAPIDO.
	/// </summary>
	private bool m_bEstoyEsperandoEstadoEspecial;
	private bool m_bEstadoEspecialMoviendose;
	private bool m_bActivo;
	private bool m_bMuriendo;
	/// <summary>
	/// Movement state and reverse flag saved by AP_PAUSA, so that AP_DESPAUSA can put back the same
	/// state and driver animation.
	/// </summary>
	private TEstadoMovVehiculo m_EstadoAlPausar;
	private bool m_bOldMoviHaciaAtras;
	private bool m_bGestionRailes;
	private TInfoVehiculo m_Info = new TInfoVehiculo();
	private bool m_bArrancarInicialmente;
	/// <summary>
	/// Settle-delay state for PonQuieto: whether a countdown is running, the ticks left in it, and
	/// the quiet value reported last tick.
	/// </summary>
	private bool m_bEsperandoActivacionCache;
	private uint m_uCacheTicksRetardoActivacion;
	private bool m_bUltimoEstadoCache;
	private bool m_bEstropeado;
	private bool m_bDebeDesaparecerAlMorir;
	/// <summary>
	/// Returns 0 on success and nonzero on failure. Any earlier setup is torn down and the fields
	/// are reset first, so a repeated Init starts from a clean state.
	/// </summary>
	public override int Init(CMsb pMsb)
	{
		End();
		BorraVars();
		int result = 1;
		// Success needs all of these: a VEL block, and TIPO_RECEPCION_IMPACTO set to ENERGIA or
		// EXACTO with that manager's Init returning 0. Then the state, animation and passenger
		// managers must all initialise. Any other outcome leaves result at 1.
		if (base.Init(pMsb) == 0)
		{
			string valor = pMsb.FindKeyedStr("TIPO_EXACTO", "");
			// An unrecognised TIPO_EXACTO leaves the vehicle type in m_Info unchanged; it does not
			// make Init fail.
			if (Base.EqualString(valor, "WILLIS"))
			{
				this.m_Info.SetTipoVehiculo(TTipoVehiculo.TV_WILLIS);
			}
			else if (Base.EqualString(valor, "KUBEL"))
			{
				this.m_Info.SetTipoVehiculo(TTipoVehiculo.TV_KUBEL);
			}
			else if (Base.EqualString(valor, "SCOUT"))
			{
				this.m_Info.SetTipoVehiculo(TTipoVehiculo.TV_SCOUT);
			}
			this.m_iNumTicksPeticionCambioMarchaLargaACorta = pMsb.FindKeyedInt("TICKS_PETICION_LARGA_A_CORTA", 0);
			this.m_bGestionRailes = (pMsb.FindKeyedInt("RAILES", 0) != 0);
			this.m_bArrancarInicialmente = pMsb.FindKeyedBool("COMIENZAARRANCADO", false);
			this.m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO", false);
			this.m_bFantasma = pMsb.FindKeyedBool("EMPIEZA_FANTASMA", false);
			this.m_bDebeDesaparecerAlMorir = pMsb.FindKeyedBool("DESAPARECE_AL_MORIR", false);
			CMsb cMsb = pMsb.FindKey("VEL");
			if (cMsb != null)
			{
				this.m_fVelNormal = cMsb.FindKeyedFloat("NORMAL", 0f);
				this.m_fVelRapida = cMsb.FindKeyedFloat("RAPIDA", 0f);
				this.m_fVelSuperRapida = cMsb.FindKeyedFloat("SUPER_RAPIDA", 0f);
				// The turn speed is configured in degrees and stored as a TAngulo.
				this.m_angVelGiro = TAngulo.MakeAnguloGrados(cMsb.FindKeyedFloat("GIRO", 0f));
				CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
				string str = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
				if (str.Length != 0)
				{
					if (Base.strcmp(str, "ENERGIA") == 0)
					{
						this.m_pGestorImpactos = new CGestorImpactosEnergia();
					}
					else if (Base.strcmp(str, "EXACTO") == 0)
					{
						this.m_pGestorImpactos = new CGestorImpactosExacto();
					}
				}
				if (this.m_pGestorImpactos != null)
				{
					CMsb msbReceptorImpactos = pMsb.FindKey("RECEPTOR_IMPACTOS");
					// Only a successful impact-manager Init sets result to 0, which lets the later
					// steps run.
					if (this.m_pGestorImpactos.Init(msbReceptorImpactos) == 0)
					{
						this.m_TipoGestor = this.m_pGestorImpactos.GetTipoGestor();
						result = 0;
					}
				}
				if (result == 0)
				{
					CMsb msbGestorEstados = pMsb.FindKey("GESTOR_ESTADOS");
					result = this.m_GestorEstados.Init(msbGestorEstados);
				}
			}
		}
		if (result == 0)
		{
			result = this.InitGestorAnimaciones(pMsb);
		}
		if (result == 0)
		{
			result = this.InitGestorPasajeros(pMsb);
		}
		// On failure only the base part is ended, and m_bActivo stays false, so Run and most
		// message handlers stay idle.
		if (result != 0)
		{
			base.End();
		}
		else
		{
			this.m_bActivo = true;
		}
		return result;
	}
	public override void End()
	{
		// The state manager is ended before LiberaVars drops the sub-manager references, and the
		// base is ended last.
		if (this.IsOk())
		{
			this.m_GestorEstados.End();
			this.LiberaVars();
			base.End();
		}
	}
	/// <summary>
	/// Has three modes. Active runs the full control and animation logic. Dying plays the explosion
	/// until it ends. Otherwise only the quiet check runs. The moving flag in m_Info is refreshed
	/// in every mode.
	/// </summary>
	public override void Run()
	{
		TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
		if (this.m_bActivo)
		{
			this.ReadVarsGestorAnims();
			// The motor decides whether the vehicle has a movement intent; the two helpers only
			// keep the driver's animation and the movement state in step with it.
			if (this.m_pBicho.GetMotor().TengoIniciativaMovimiento())
			{
				this.MeQuieroMover(conductor);
			}
			else
			{
				this.NoMeQuieroMover(conductor);
			}
			if (this.m_pGestorPasajerosVehiculo != null)
			{
				this.m_pGestorPasajerosVehiculo.Run();
			}
			if (this.m_pGestorAnimVehiculo != null)
			{
				this.m_pGestorAnimVehiculo.SetTipoVelocidad(this.m_TipoVel);
				this.m_pGestorAnimVehiculo.Run();
			}
			this.m_GestorEstados.Run();
			// Counts down a speed-down request started by OnInfoControl. With a configured delay
			// of 3, the state changes on the third Run after the request. With a delay of 0, the
			// counter drops to -1 on the first Run, so the change happens at once.
			if (this.m_bEstoyEsperandoEstadoEspecial)
			{
				int ticksRestantes = --this.m_iCounter;
				if (ticksRestantes <= 0)
				{
					if (this.m_bEstadoEspecialMoviendose)
					{
						this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
					}
					else
					{
						this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
					}
					this.m_bEstoyEsperandoEstadoEspecial = false;
				}
			}
			this.ActualizaInfoCache();
		}
		else if (this.m_bMuriendo)
		{
			this.m_pGestorAnimVehiculo.Run();
			if (!this.m_pGestorAnimVehiculo.EstaExplosionando())
			{
				this.ActualizaInfoCache();
				if (this.m_bDebeDesaparecerAlMorir)
				{
					this.m_pBicho.Anim_Muerto(true);
					Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, 511u, true);
				}
				this.m_bMuriendo = false;
			}
		}
		else
		{
			this.ActualizaInfoCache();
		}
		// Counts as moving when the motor's speed is above 0.5 in either direction; for example,
		// -0.7 counts as moving and 0.3 does not.
		this.m_Info.SetEnMovimiento(Math.Abs(this.m_pBicho.GetMotor().GetVel()) > 0.5f);
	}
	/// <summary>
	/// Most handlers run only while the vehicle is active. GOTO, PARA, INFO_CONTROL and INFORMA are
	/// also blocked while it is broken down (m_bEstropeado). A passenger leaving is handled even
	/// after death. The turret, firing and turn messages listed are accepted and ignored.
	/// </summary>
	public override void RecibeMensaje(int iMensaje, object objParam)
	{
		switch ((TMensaje)iMensaje)
		{
		case TMensaje.MSG_PILOTO_ARRANCAR:
			if (this.m_bActivo && !this.m_pBicho.EsFantasma())
			{
				this.OnArranca((CBicho)objParam);
				return;
			}
			break;
		case TMensaje.MSG_PILOTO_APAGAR:
			if (this.m_bActivo)
			{
				this.OnApaga((TPasajero)objParam);
				return;
			}
			break;
		case TMensaje.MSG_PILOTO_GOTO:
			if (this.m_bActivo && !this.m_bEstropeado)
			{
				this.OnGoto((TMsgPilotoGoto)objParam);
				return;
			}
			break;
		case TMensaje.MSG_PILOTO_PARA:
			if (this.m_bActivo && !this.m_bEstropeado)
			{
				this.OnPara();
				return;
			}
			break;
		case TMensaje.MSG_PILOTO_BEG_CONTROL:
			if (this.m_bActivo)
			{
				this.OnBegControl();
				return;
			}
			break;
		case TMensaje.MSG_PILOTO_INFO_CONTROL:
			if (this.m_bActivo && !this.m_bEstropeado)
			{
				this.OnInfoControl((TMsgPilotoInfoControl)objParam);
				return;
			}
			break;
		case TMensaje.MSG_PILOTO_END_CONTROL:
			if (this.m_bActivo)
			{
				this.OnEndControl();
				return;
			}
			break;
		case TMensaje.MSG_PILOTO_INFORMA:
			if (this.m_bActivo && !this.m_bEstropeado)
			{
				this.OnPilotoInforma((TMsgPilotoInforma)objParam);
				return;
			}
			break;
		case TMensaje.MSG_PILOTO_GIRA:
		case TMensaje.MSG_PILOTO_DISPARA_BICHO:
		case TMensaje.MSG_PILOTO_DISPARA_PUNTO:
		case TMensaje.MSG_PILOTO_ABORTA_DISPARO:
		case TMensaje.MSG_PILOTO_GIRA_TORRETA:
		case TMensaje.MSG_PILOTO_PARA_TORRETA:
		case TMensaje.MSG_PILOTO_ENDEREZA_TORRETA:
		case TMensaje.MSG_IMPACTO_ANGULAR:
		case TMensaje.MSG_HABITACULO_DESTRUIDO:
			break;
		case TMensaje.MSG_ERES_IMPACTADO:
			if (this.m_bActivo)
			{
				this.OnEresImpactado((TMsgImpacto)objParam);
				return;
			}
			break;
		case TMensaje.MSG_COLISION_DINAMICA:
			if (this.m_bActivo)
			{
				this.OnColisionDinamica((CBicho)objParam);
				return;
			}
			break;
		case TMensaje.MSG_HAS_SIDO_TELETRANSPORTADO:
			if (this.m_bActivo)
			{
				this.OnHasSidoTeletransportado();
				return;
			}
			break;
		case TMensaje.MSG_HAS_ACABADO_DE_SALIR:
			break;
		case TMensaje.MSG_PASAJERO_RECIENENTRADO:
			if (this.m_bActivo && this.m_pGestorPasajerosVehiculo != null)
			{
				this.m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
				return;
			}
			break;
		case TMensaje.MSG_PASAJERO_ENTRANDO_RECIENSALIDO:
			break;
		case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
			if (this.m_bActivo && this.m_pGestorPasajerosVehiculo != null)
			{
				this.m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
				return;
			}
			break;
		case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
			if (this.m_bActivo && this.m_pGestorPasajerosVehiculo != null)
			{
				this.m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, true);
				return;
			}
			break;
		case TMensaje.MSG_PASAJERO_RECIENSALIDO:
			// Has no m_bActivo check, so passengers can still leave a vehicle that has exploded.
			if (this.m_pGestorPasajerosVehiculo != null)
			{
				this.m_pGestorPasajerosVehiculo.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
				return;
			}
			break;
		case TMensaje.MSG_REPARA_VEHICULO:
			if (this.m_bActivo)
			{
				this.OnRepararVehiculo();
				return;
			}
			break;
		}
	}
	/// <summary>
	/// Registers the character as a vehicle with m_Info as its type data, then links the
	/// sub-managers in order, stopping at the first link that does not return 0. All of them must
	/// have been created by a successful Init before this runs.
	/// </summary>
	public override int Attach(CBicho pBicho)
	{
		int result = 1;
		if (base.Attach(pBicho) == 0)
		{
			pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, this.m_Info);
			pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
			pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);
			this.m_Info.SetPadre(pBicho);
			if (this.m_pGestorImpactos.Attach(this.m_pBicho) == 0 && this.m_pGestorAnimVehiculo.LigaConGestorEstados(this.m_pBicho, this.m_GestorEstados) == 0 && this.m_GestorEstados.Attach(pBicho) == 0 && this.m_pGestorPasajerosVehiculo.LigaConGestorAnimVehiculo(this.m_pBicho, this.m_pGestorAnimVehiculo, this.m_GestorEstados) == 0)
			{
				result = 0;
			}
		}
		return result;
	}
	public override void Detach()
	{
		// The vehicle type is cleared before the base detach, and the sub-managers are detached
		// after it.
		this.m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
		base.Detach();
		this.m_pGestorImpactos.Detach();
		this.m_pGestorAnimVehiculo.Detach();
		this.m_pGestorPasajerosVehiculo.Detach();
		this.m_GestorEstados.Detach();
	}
	/// <summary>
	/// Restores every field to its default; Init and loading a save both call it before filling the
	/// fields in again.
	/// </summary>
	private void BorraVars()
	{
		this.m_bFantasma = false;
		this.m_fVelNormal = 0f;
		this.m_fVelRapida = 0f;
		this.m_fVelSuperRapida = 0f;
		this.m_angVelGiro.SetZero();
		this.m_TipoVel = TTipoVelVeh.VEL_NORMAL;
		this.m_pGestorImpactos = null;
		this.m_bUltimaDireccionRetroceso = false;
		this.m_pGestorAnimVehiculo = null;
		this.m_vec3UltimaPos = TVector3.Zero;
		this.m_angUltimoAngulo.SetZero();
		this.m_pGestorPasajerosVehiculo = null;
		this.m_iCounter = 0;
		this.m_iNumTicksPeticionCambioMarchaLargaACorta = 0;
		this.m_bEstoyEsperandoEstadoEspecial = false;
		this.m_bEstadoEspecialMoviendose = false;
		this.m_bActivo = false;
		this.m_bMuriendo = false;
		this.m_EstadoAlPausar = TEstadoMovVehiculo.ST_INACTIVO;
		this.m_bOldMoviHaciaAtras = false;
		this.m_bGestionRailes = false;
		this.m_bArrancarInicialmente = false;
		this.m_bEsperandoActivacionCache = false;
		this.m_uCacheTicksRetardoActivacion = 0u;
		this.m_bUltimoEstadoCache = false;
		this.m_bEstropeado = false;
		this.m_bDebeDesaparecerAlMorir = false;
	}
	private void LiberaVars()
	{
		this.m_pGestorImpactos = null;
		this.m_pGestorAnimVehiculo = null;
		this.m_pGestorPasajerosVehiculo = null;
	}
	/// <summary>
	/// A vehicle configured with COMIENZAARRANCADO starts the engine-start state here instead of
	/// waiting for a start message. A ghost vehicle is removed from the world lists it is on, given
	/// no map-point colour, flagged and made invisible.
	/// </summary>
	public override void PostInit()
	{
		if (this.m_bArrancarInicialmente)
		{
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
		}
		if (this.m_pGestorAnimVehiculo != null)
		{
			this.m_pGestorAnimVehiculo.PostInit();
		}
		if (this.m_bFantasma)
		{
			uint flagsListas = this.m_pBicho.GetFlagsListas();
			Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, flagsListas, true);
			this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
			this.m_pBicho.GetFlags().Set(67108864u);
			this.m_pBicho.SetPintable(false);
		}
	}
	public override void PostCarga()
	{
	}
	/// <summary>
	/// Starting only succeeds when the caller may drive this vehicle, it is not broken down, and
	/// the engine is fully off (ST_INACTIVO); a start request while already running does nothing.
	/// </summary>
	private void OnArranca(CBicho pBicho)
	{
		if (pBicho != null && !this.m_bEstropeado && this.m_pBicho.GetHabitaculo() != null && this.m_pBicho.GetHabitaculo().PuedeConducirme(pBicho) && this.m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_INACTIVO)
		{
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
		}
	}
	/// <summary>
	/// Only the passenger in a driver's seat can switch the engine off, and only while it is not
	/// already off.
	/// </summary>
	private void OnApaga(TPasajero pPasajero)
	{
		if (pPasajero != null && pPasajero.pAsiento != null && pPasajero.pAsiento.bUsadoPorConductor && this.m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_INACTIVO)
		{
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
		}
	}
	/// <summary>
	/// Ignored while passengers are getting in or out, or while the engine is shutting down. Normal
	/// speed maps to ST_MOVIENDOSE, and both turbo speeds map to ST_MOVIENDOSE_RAPIDO. Any other
	/// speed value sends speed 0 with ST_INACTIVO.
	/// </summary>
	private void OnGoto(TMsgPilotoGoto pParam)
	{
		float pVel = 0f;
		bool bRapida = false;
		TEstadoMovVehiculo pEstado = TEstadoMovVehiculo.ST_INACTIVO;
		if (!this.m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() && this.m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
		{
			this.m_TipoVel = pParam.velDeseada;
			switch (this.m_TipoVel)
			{
			case TTipoVelVeh.VEL_NORMAL:
				pVel = this.m_fVelNormal;
				bRapida = false;
				pEstado = TEstadoMovVehiculo.ST_MOVIENDOSE;
				break;
			case TTipoVelVeh.VEL_TURBO:
				pVel = this.m_fVelRapida;
				bRapida = true;
				pEstado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
				break;
			case TTipoVelVeh.VEL_SUPER_TURBO:
				pVel = this.m_fVelSuperRapida;
				bRapida = true;
				pEstado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
				break;
			}
			this.m_pBicho.GetMotor().GotoVehiculo(pParam.vec3DestPos, pVel, bRapida);
			this.m_GestorEstados.SetEstadoMovimiento(pEstado);
		}
	}
	/// <summary>
	/// The motor is always told to stop. The state only falls back to idle, with the
	/// forward-driving animation on a visible driver, when the vehicle was moving and has a driver.
	/// </summary>
	private void OnPara()
	{
		TPasajero pStart = this.m_pBicho.GetHabitaculo().GetpConductor();
		this.m_pBicho.GetMotor().Para();
		if (this.m_GestorEstados.EstoyMoviendome())
		{
			this.m_TipoVel = TTipoVelVeh.VEL_NORMAL;
			if (pStart != null)
			{
				this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
				if (pStart.pAsiento != null && pStart.pAsiento.bPintable)
				{
					pStart.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
				}
			}
			this.m_bUltimaDireccionRetroceso = false;
		}
	}
	private void OnBegControl()
	{
		// Hands manual control to the motor with the configured turn rate and the three speeds;
		// the last argument is always 0.
		this.m_pBicho.GetMotor().BegControl(this.m_angVelGiro, this.m_fVelNormal, this.m_fVelRapida, this.m_fVelSuperRapida, 0f);
	}
	/// <summary>
	/// Builds a key bitmask for the motor: up is 1, down is 2, left is 4 and right is 8. It is sent
	/// only when some key is pressed, no passenger is getting in or out, and the engine is not
	/// shutting down.
	/// </summary>
	private void OnInfoControl(TMsgPilotoInfoControl pControl)
	{
		uint teclas = 0u;
		bool yaEsperando = this.m_bEstoyEsperandoEstadoEspecial;
		if (pControl.bLeftKey)
		{
			teclas |= 4u;
		}
		if (pControl.bRightKey)
		{
			teclas |= 8u;
		}
		if (pControl.bUpKey)
		{
			teclas |= 1u;
		}
		if (pControl.bDownKey)
		{
			teclas |= 2u;
		}
		if (teclas != 0u && !this.m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() && this.m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO)
		{
			// bTurbo wins over bSuperTurbo when both are set.
			if (pControl.bTurbo)
			{
				this.m_TipoVel = TTipoVelVeh.VEL_TURBO;
			}
			else if (pControl.bSuperTurbo)
			{
				this.m_TipoVel = TTipoVelVeh.VEL_SUPER_TURBO;
			}
			else
			{
				this.m_TipoVel = TTipoVelVeh.VEL_NORMAL;
			}
			// The movement state is only touched when exactly one of up or down is held. Holding
			// both or neither still sends the keys to the motor but leaves the state alone.
			if ((teclas & 1u) != 0u ^ (teclas & 2u) != 0u)
			{
				if (!this.m_GestorEstados.EstoyMoviendome())
				{
					if ((teclas & 1u) != 0u)
					{
						this.m_bUltimaDireccionRetroceso = true;
					}
					else if ((teclas & 2u) != 0u)
					{
						this.m_bUltimaDireccionRetroceso = false;
					}
				}
				// A new request starts the countdown only when it lowers the speed. Releasing
				// turbo while in ST_MOVIENDOSE_RAPIDO waits, then lands in ST_MOVIENDOSE.
				// Releasing super turbo while in ST_MOVIENDOSE_SUPER_RAPIDO waits, then lands in
				// ST_MOVIENDOSE_RAPIDO. Any other case cancels the wait, and the state is set at
				// once below.
				if (!yaEsperando)
				{
					this.m_bEstoyEsperandoEstadoEspecial = true;
					this.m_iCounter = this.m_iNumTicksPeticionCambioMarchaLargaACorta;
					if (!pControl.bTurbo && this.m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO)
					{
						this.m_bEstadoEspecialMoviendose = true;
					}
					else if (!pControl.bSuperTurbo && this.m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO)
					{
						this.m_bEstadoEspecialMoviendose = false;
					}
					else
					{
						this.m_bEstoyEsperandoEstadoEspecial = false;
					}
				}
				if (!this.m_bEstoyEsperandoEstadoEspecial)
				{
					TEstadoMovVehiculo estado = TEstadoMovVehiculo.ST_INACTIVO;
					switch (this.m_TipoVel)
					{
					case TTipoVelVeh.VEL_NORMAL:
						estado = TEstadoMovVehiculo.ST_MOVIENDOSE;
						break;
					case TTipoVelVeh.VEL_TURBO:
						estado = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
						break;
					case TTipoVelVeh.VEL_SUPER_TURBO:
						estado = TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO;
						break;
					}
					this.m_GestorEstados.SetEstadoMovimiento(estado);
				}
			}
			// Turbo adds bit 64 and super turbo adds bit 128 to the mask; normal speed adds
			// nothing.
			switch (this.m_TipoVel)
			{
			case TTipoVelVeh.VEL_TURBO:
				teclas |= 64u;
				break;
			case TTipoVelVeh.VEL_SUPER_TURBO:
				teclas |= 128u;
				break;
			}
			this.m_pBicho.GetMotor().RecibeEstadoTeclas(teclas);
		}
	}
	private void OnEndControl()
	{
		this.m_pBicho.GetMotor().EndControl();
	}
	private void OnHasSidoTeletransportado()
	{
	}
	private void OnEresImpactado(TMsgImpacto pImpacto)
	{
		// Damage is applied unless the game is invulnerable for this vehicle. That covers only
		// team 0 (GetTipoBando returns 0) when the vehicle has a cabin with at least one ally in
		// it, or has no cabin at all.
		if (!Globals.g_pJuego.IsInvulnerable() || this.m_pBicho.GetTipoBando() != 0u || (this.m_pBicho.GetHabitaculo() != null && this.m_pBicho.GetHabitaculo().CalcNumAliados() == 0u))
		{
			this.m_pGestorImpactos.RecibeImpacto(pImpacto);
			// The explosion sequence runs at most once, because m_bActivo is cleared first. It
			// then tells the cabin, the status report, the animation manager and the motor, marks
			// the character dead, and sets the state to ST_INACTIVO. Next it removes the character
			// from a wider set of world lists when it must disappear, or a smaller set otherwise,
			// and finally moves it to team 2.
			if (this.m_bActivo && this.m_pGestorImpactos.HayExplosion())
			{
				this.m_bActivo = false;
				this.m_bMuriendo = true;
				this.m_pBicho.GetHabitaculo().InformaExplosion();
				this.m_pBicho.GetEncuesta().MeHeMuerto();
				this.m_pBicho.GetFlags().Set(CBicho.TFlags.FL_BICHO_MUERTO);
				this.m_pGestorAnimVehiculo.InformaExplosionado();
				this.m_pBicho.GetMotor().Muerete();
				this.m_pBicho.SetColorPuntoLibreta(CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO);
				this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_INACTIVO);
				uint flagsListas;
				if (this.m_bDebeDesaparecerAlMorir)
				{
					flagsListas = 447u;
				}
				else
				{
					flagsListas = 5u;
				}
				Globals.g_pMundo.SacaBichoDeListas(this.m_pBicho, flagsListas, true);
				this.m_pBicho.SetTipoBando(2u);
			}
		}
	}
	private void OnColisionDinamica(CBicho pColision)
	{
	}
	/// <summary>
	/// Reports from an automatic pilot set the matching state directly. Stop and pause both drop to
	/// idle with the forward animation. Pause first records the current state and whether the
	/// motor's desired speed is negative, and unpause restores that state with the matching forward
	/// or reverse animation.
	/// </summary>
	private void OnPilotoInforma(TMsgPilotoInforma pParam)
	{
		switch (pParam.uAccionPiloto)
		{
		case TEnmAccionPiloto.AP_MOVIMIENTO:
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
			return;
		case TEnmAccionPiloto.AP_MOVIMIENTO_TURBO:
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
			return;
		case TEnmAccionPiloto.AP_PARADA:
		{
			TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
			if (conductor != null && conductor.pAsiento != null && conductor.pAsiento.bPintable)
			{
				conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
			}
			return;
		}
		case TEnmAccionPiloto.AP_PAUSA:
		{
			TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
			this.m_EstadoAlPausar = this.m_GestorEstados.GetEstadoMovimiento();
			this.m_bOldMoviHaciaAtras = this.Retrocediendo();
			this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
			if (conductor != null && conductor.pAsiento != null && conductor.pAsiento.bPintable)
			{
				conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
			}
			return;
		}
		case TEnmAccionPiloto.AP_DESPAUSA:
		{
			TPasajero conductor = this.m_pBicho.GetHabitaculo().GetpConductor();
			this.m_GestorEstados.SetEstadoMovimiento(this.m_EstadoAlPausar);
			if (conductor != null && conductor.pAsiento != null && conductor.pAsiento.bPintable)
			{
				if (this.m_bOldMoviHaciaAtras)
				{
					conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1f, 1f);
				}
				else
				{
					conductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
				}
			}
			return;
		}
		case TEnmAccionPiloto.AP_MOVIMIENTO_SUPERTURBO:
		default:
			return;
		}
	}
	private void OnRepararVehiculo()
	{
		this.m_bEstropeado = false;
	}
	/// <summary>
	/// Creates a new animation manager and returns its Init result; a missing GESTOR_ANIMACIONES
	/// key is passed on to it as is.
	/// </summary>
	private int InitGestorAnimaciones(CMsb pMsb)
	{
		int result = 1;
		CMsb msbGestorAnimaciones = pMsb.FindKey("GESTOR_ANIMACIONES");
		this.m_pGestorAnimVehiculo = new CGestorAnimVehiculo();
		if (this.m_pGestorAnimVehiculo != null)
		{
			result = this.m_pGestorAnimVehiculo.Init(msbGestorAnimaciones);
		}
		return result;
	}
	private int InitGestorPasajeros(CMsb pMsb)
	{
		int result = 1;
		CMsb msbGestorPasajeros = pMsb.FindKey("GESTOR_PASAJEROS");
		this.m_pGestorPasajerosVehiculo = new CGestorPasajerosVehiculo();
		if (this.m_pGestorPasajerosVehiculo != null)
		{
			result = this.m_pGestorPasajerosVehiculo.Init(msbGestorPasajeros);
		}
		return result;
	}
	private void ReadVarsGestorAnims()
	{
	}
	/// <summary>
	/// Reversing means the motor's desired speed is negative, not its current speed.
	/// </summary>
	private bool Retrocediendo()
	{
		return this.m_pBicho.GetMotor().GetVelDeseada() < 0f;
	}
	/// <summary>
	/// The vehicle counts as still only when its position and angle match last tick's exactly and
	/// the animation, passenger and state managers all report quiet. Last tick's position and angle
	/// are updated every call, whatever the result.
	/// </summary>
	private void ActualizaInfoCache()
	{
		bool quieto = false;
		if (this.m_vec3UltimaPos.x == this.m_pBicho.GetPos().x && this.m_vec3UltimaPos.y == this.m_pBicho.GetPos().y && this.m_vec3UltimaPos.z == this.m_pBicho.GetPos().z && this.m_angUltimoAngulo.EsIgual(this.m_pBicho.GetAngulo()))
		{
			quieto = true;
		}
		this.m_vec3UltimaPos = this.m_pBicho.GetPos();
		this.m_angUltimoAngulo.Set(this.m_pBicho.GetAngulo());
		quieto = (quieto && this.m_pGestorAnimVehiculo.Quieto() && this.m_pGestorPasajerosVehiculo.Quieto() && this.m_GestorEstados.Quieto());
		this.PonQuieto(quieto);
	}
	/// <summary>
	/// Delays reporting quiet so short pauses do not toggle it. Traced from moving: the first quiet
	/// tick starts a countdown of 6 and reports moving. The counter then falls 6→0 over the next
	/// six ticks, still reporting moving. The eighth quiet tick in a row reports quiet. Any
	/// non-quiet tick along the way cancels the countdown. Once quiet has been reported, later
	/// quiet ticks pass straight through.
	/// </summary>
	private void PonQuieto(bool bQuieto)
	{
		bool quieto = bQuieto;
		if (this.m_bEsperandoActivacionCache)
		{
			if (!quieto)
			{
				this.m_bEsperandoActivacionCache = false;
			}
			else if (this.m_uCacheTicksRetardoActivacion-- > 0u)
			{
				quieto = false;
			}
			else
			{
				this.m_bEsperandoActivacionCache = false;
			}
		}
		else if (quieto && !this.m_bUltimoEstadoCache)
		{
			this.m_bEsperandoActivacionCache = true;
			this.m_uCacheTicksRetardoActivacion = 6u;
			quieto = false;
		}
		this.m_pBicho.Anim_Quieto(quieto);
		this.m_bUltimoEstadoCache = quieto;
	}
	/// <summary>
	/// Has no effect on rail vehicles (RAILES). When the vehicle was moving, it drops to idle only
	/// if there is a driver, and the pending speed-down is cancelled. The forward animation is
	/// reapplied only if the vehicle had been reversing.
	/// </summary>
	private void NoMeQuieroMover(TPasajero pConductor)
	{
		if (!this.m_bGestionRailes)
		{
			if (this.m_GestorEstados.EstoyMoviendome())
			{
				if (pConductor != null)
				{
					this.m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
					this.m_bEstoyEsperandoEstadoEspecial = false;
					if (this.m_bUltimaDireccionRetroceso && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						pConductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
					}
				}
				this.m_bUltimaDireccionRetroceso = false;
			}
		}
	}
	/// <summary>
	/// Has no effect on rail vehicles. While moving, a change of travel direction switches the
	/// visible driver's animation. While not moving, only a switch into reverse plays the reverse
	/// animation. In both cases the new direction is stored, so the animation is only reset when
	/// the direction changes.
	/// </summary>
	private void MeQuieroMover(TPasajero pConductor)
	{
		if (!this.m_bGestionRailes)
		{
			if (this.m_GestorEstados.EstoyMoviendome())
			{
				bool retrocediendo = this.Retrocediendo();
				if (this.m_bUltimaDireccionRetroceso != retrocediendo)
				{
					if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						if (retrocediendo)
						{
							pConductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1f, 1f);
						}
						else
						{
							pConductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1f, 1f);
						}
					}
					this.m_bUltimaDireccionRetroceso = retrocediendo;
					return;
				}
			}
			else if (pConductor != null)
			{
				bool retrocediendo = this.Retrocediendo();
				if (this.m_bUltimaDireccionRetroceso != retrocediendo)
				{
					if (retrocediendo && pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
					{
						pConductor.pBicho.Anim_SetSecLibre((uint)this.m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1f, 1f);
					}
					this.m_bUltimaDireccionRetroceso = retrocediendo;
				}
			}
		}
	}
	/// <summary>
	/// On load, this runs after m_TipoGestor and the other managers have been read. It rebuilds the
	/// impact manager from its saved type, relinks the passenger, animation and state managers, and
	/// registers the character as a vehicle again, much as Init and Attach do. The impact manager's
	/// own data is then read or written.
	/// </summary>
	private int MiSav(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			switch (this.m_TipoGestor)
			{
			case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
				this.m_pGestorImpactos = new CGestorImpactosEnergia();
				break;
			case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
				this.m_pGestorImpactos = new CGestorImpactosExacto();
				break;
			}
			this.m_pGestorPasajerosVehiculo.AssignGestorEstadosVehiculo(this.m_GestorEstados);
			this.m_pGestorPasajerosVehiculo.AssignGestorAnimVehiculo(this.m_pGestorAnimVehiculo);
			this.m_pGestorAnimVehiculo.AssignGestorEstadosVehiculo(this.m_GestorEstados);
			this.m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, this.m_Info);
			this.m_Info.SetPadre(this.m_pBicho);
		}
		if (this.m_pGestorImpactos != null)
		{
			this.m_pGestorImpactos.Serialise(_pRW);
		}
		return 0;
	}
	/// <summary>
	/// Reading and writing go through the same ordered sequence of fields, so any field added here
	/// must sit in the same position for both directions. The fields are reset before loading so
	/// nothing carries over from the previous state.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			this.BorraVars();
		}
		base.Serialise(_pRW);
		if (this.IsOk())
		{
			this.m_bFantasma = _pRW.savType(this.m_bFantasma);
			this.m_fVelNormal = _pRW.savType(this.m_fVelNormal);
			this.m_fVelRapida = _pRW.savType(this.m_fVelRapida);
			this.m_fVelSuperRapida = _pRW.savType(this.m_fVelSuperRapida);
			this.m_angVelGiro = _pRW.savType(this.m_angVelGiro);
			this.m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)this.m_TipoVel);
			this.m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)this.m_TipoGestor);
			this.m_bUltimaDireccionRetroceso = _pRW.savType(this.m_bUltimaDireccionRetroceso);
			_pRW.savSerialiseInstance<CGestorAnimVehiculo>(ref this.m_pGestorAnimVehiculo);
			this.m_vec3UltimaPos = _pRW.savType(this.m_vec3UltimaPos);
			this.m_angUltimoAngulo = _pRW.savType(this.m_angUltimoAngulo);
			_pRW.savSerialiseInstance<CGestorPasajerosVehiculo>(ref this.m_pGestorPasajerosVehiculo);
			this.m_GestorEstados.Serialise(_pRW);
			this.m_iCounter = _pRW.savType(this.m_iCounter);
			this.m_iNumTicksPeticionCambioMarchaLargaACorta = _pRW.savType(this.m_iNumTicksPeticionCambioMarchaLargaACorta);
			this.m_bEstoyEsperandoEstadoEspecial = _pRW.savType(this.m_bEstoyEsperandoEstadoEspecial);
			this.m_bEstadoEspecialMoviendose = _pRW.savType(this.m_bEstadoEspecialMoviendose);
			this.m_bActivo = _pRW.savType(this.m_bActivo);
			this.m_bMuriendo = _pRW.savType(this.m_bMuriendo);
			this.m_EstadoAlPausar = (TEstadoMovVehiculo)_pRW.savType((byte)this.m_EstadoAlPausar);
			this.m_bOldMoviHaciaAtras = _pRW.savType(this.m_bOldMoviHaciaAtras);
			this.m_bGestionRailes = _pRW.savType(this.m_bGestionRailes);
			this.m_Info.Serialise(_pRW);
			this.m_bEsperandoActivacionCache = _pRW.savType(this.m_bEsperandoActivacionCache);
			this.m_uCacheTicksRetardoActivacion = _pRW.savType(this.m_uCacheTicksRetardoActivacion);
			this.m_bUltimoEstadoCache = _pRW.savType(this.m_bUltimoEstadoCache);
			this.m_bEstropeado = _pRW.savType(this.m_bEstropeado);
			this.m_bDebeDesaparecerAlMorir = _pRW.savType(this.m_bDebeDesaparecerAlMorir);
			this.MiSav(_pRW);
		}
		return 0;
	}
}
