/*
 * Fires a burst of seven shots spread in a fan around the aim line, one shot per Run. Most
 * Dispara* entry points fill origin and shot info through ArmaUtil, play the origin and shot
 * sounds, call ConfiguraDisparo to store the aim line, arc and counters, and raise the firing
 * flag. DisparaFogueo skips ConfiguraDisparo, and the DisparoFallado pair only set info and play
 * sounds. For non-dummy targets, each shot recomputes its end point from the fan angle and the
 * target's collision volume. It is reported to the world when both sectors are known, and then the
 * angle and count advance.
 */
using Unity.Mathematics;
using UnityEngine;
public class CShootMetralleta : CShoot
{
	private bool m_bDisparando;

	/// <summary>
	/// True for dummy targets, where every shot keeps the descriptor set at the start. False makes
	/// PreparaPosDisparo recompute the end point for every shot.
	/// </summary>
	private bool m_bDisparosAlObjetivo;

	/// <summary>
	/// Aim line endpoints stored by ConfiguraDisparo. CalculaDisparoActualAPosicion rotates the
	/// origin-to-target vector around m_vec3PosOrigen.
	/// </summary>
	private TVector3 m_vec3PosObjetivo;

	private TVector3 m_vec3PosOrigen;

	/// <summary>
	/// Fan offset of the next shot relative to the aim line. It starts at minus half the arc and
	/// grows by m_angDistanciaEntreDisparos after every shot.
	/// </summary>
	private TAngulo m_angSiguienteDisparo;

	private TAngulo m_angDistanciaEntreDisparos;

	/// <summary>
	/// Set to 7 / 7 = 1 by ConfiguraDisparoContadores. TranscurreTiempoEntreDisparos compares it
	/// with m_uTiempoDesdeUltimoDisparo.
	/// </summary>
	private uint m_uTiempoEntreDisparos;

	private uint m_uTiempoDesdeUltimoDisparo;

	/// <summary>
	/// A burst is over when m_uDisparosEfectuados equals this. The two are equal after BorraVars or
	/// after a finished burst, so a burst raised without ConfiguraDisparo stops on its first Run
	/// with no shot, unless a burst is still under way.
	/// </summary>
	private uint m_uDisparosTotales;

	private uint m_uDisparosEfectuados;

	private TAUT_InfoOrigen m_InfoOrigen = new TAUT_InfoOrigen();

	private TAUT_InfoDisparo m_InfoDisparo = new TAUT_InfoDisparo();

	private TAUT_SonidosDisparo m_SonidosDisparo = new TAUT_SonidosDisparo();

	/// <summary>
	/// Puts every field in its reset state before Init is called.
	/// </summary>
	public CShootMetralleta()
	{
		BorraVars();
	}

	/// <summary>
	/// End runs first, so re-initialising drops any previous burst. The sound set is filled only
	/// when base.Init returns 0: the physical sound depends on the firer's side, and the logical
	/// sounds are four-character codes packed by Base.STR2FLI.
	/// </summary>
	public override int Init(CBicho pBicho)
	{
		End();
		int result = base.Init(pBicho);
		if (result == 0)
		{
			uint uSonido = GetSonidoDisparo(pBicho);
			m_SonidosDisparo.uSonidoFisico_Disparo = uSonido;
			m_SonidosDisparo.uSonidoLogico_Fogueo = Base.STR2FLI('F', 'O', 'G', 'U');
			m_SonidosDisparo.uSonidoLogico_Disparo = Base.STR2FLI('D', 'I', 'S', 'P');
			m_SonidosDisparo.uSonidoLogico_Ping = Base.STR2FLI('P', 'I', 'N', 'G');
		}
		return result;
	}

	public override void End()
	{
		// LiberaVars resets this class's fields through BorraVars before base.End runs.
		LiberaVars();
		base.End();
	}

	/// <summary>
	/// The completion check comes before firing. With seven shots, Runs one to seven each fire and
	/// the eighth only clears the flag.
	/// </summary>
	public override void Run()
	{
		if (!CheckDisparando())
		{
			return;
		}
		if (CheckRafagaCompleta())
		{
			DisparoAcabado();
			return;
		}
		bool pbMomentoDeDisparo = false;
		TranscurreTiempoEntreDisparos(ref pbMomentoDeDisparo);
		if (pbMomentoDeDisparo)
		{
			EfectuaDisparo();
		}
	}

	/// <summary>
	/// No aim line, arc or counters are set here, so Run continues with whatever burst state is
	/// stored.
	/// </summary>
	public override void DisparaFogueo()
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		SetPosicionObjetivoVariable();
		DisparoIniciado();
	}

	public override void DisparaPos(TVector3 pDest)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ConfiguraDisparo(m_InfoOrigen.pBichoOrigen.GetPos(), pDest);
		SetPosicionObjetivoVariable();
		DisparoIniciado();
	}

	public override void DisparaPosFogueo(TVector3 pDest)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo, pDest, m_pBicho.m_nEscenario);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ConfiguraDisparo(m_InfoOrigen.pBichoOrigen.GetPos(), pDest);
		SetPosicionObjetivoVariable();
		DisparoIniciado();
	}

	public override void DisparaPosDeOtroEscenario(TVector3 pDest, int iEscenario)
	{
		// The cross-scenario variants set bAsomado and aim from the position of the firer's dummy
		// rather than from the firer itself.
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: true);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDest, iEscenario);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		CDummy dummy = m_InfoOrigen.pBichoOrigen.GetDummy();
		ConfiguraDisparo(dummy.GetPos(), pDest);
		SetPosicionObjetivoVariable();
		DisparoIniciado();
	}

	public override void DisparaPosFogueoDeOtroEscenario(TVector3 pDest, int iEscenario)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: true);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Fogueo(m_InfoDisparo, pDest, iEscenario);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		CDummy dummy = m_InfoOrigen.pBichoOrigen.GetDummy();
		ConfiguraDisparo(dummy.GetPos(), pDest);
		SetPosicionObjetivoVariable();
		DisparoIniciado();
	}

	public override void DisparaBicho(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget = null)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		// The aim point comes from pDescriptorPosTarget. pBicho is reached later through
		// m_InfoDisparo when each shot's end point is recomputed from its collision volume.
		ConfiguraDisparo(m_pBicho.GetPos(), pDescriptorPosTarget.Posicion);
		SetPosicionObjetivoVariable();
		DisparoIniciado();
	}

	public override void DisparaBichoDeOtroEscenario(CBicho pBicho, TDescriptorPosicion pDescriptorPosTarget = null)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: true);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Bicho(m_InfoDisparo, pBicho);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		CDummy dummy = m_InfoOrigen.pBichoOrigen.GetDummy();
		ConfiguraDisparo(dummy.GetPos(), pDescriptorPosTarget.Posicion);
		SetPosicionObjetivoVariable();
		DisparoIniciado();
	}

	public override void DisparaDummy(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget = null)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Dummy(m_InfoDisparo, pDummy);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ConfiguraDisparo(m_pBicho.GetPos(), pDescriptorPosTarget.Posicion);
		// Fixed target: PreparaPosDisparo leaves the dummy shot info untouched, so every shot of
		// the fan reports the same descriptor.
		SetPosicionObjetivoNoVariable();
		DisparoIniciado();
	}

	public override void DisparaDummyDeOtroEscenario(CDummy pDummy, TDescriptorPosicion pDescriptorPosTarget = null)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: true);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Dummy(m_InfoDisparo, pDummy);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		CDummy dummy = m_InfoOrigen.pBichoOrigen.GetDummy();
		ConfiguraDisparo(dummy.GetPos(), pDescriptorPosTarget.Posicion);
		SetPosicionObjetivoNoVariable();
		DisparoIniciado();
	}

	/// <summary>
	/// Fills the shot info and plays sounds but does not raise the firing flag, so it starts no
	/// burst by itself.
	/// </summary>
	public override void DisparoFallado(TDescriptorPosicion pDescriptorPosTarget)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDescriptorPosTarget, m_pBicho.m_nEscenario);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}

	public override void DisparoFalladoEnOtroEscenario(TDescriptorPosicion pDescriptorPosTarget)
	{
		ArmaUtil.ArmaUtil_SetInfoOrigen_Bicho(m_InfoOrigen, m_pBicho, bAsomado: false);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Posicion(m_InfoDisparo, pDescriptorPosTarget, m_pBicho.m_nEscenario);
		ArmaUtil.ArmaUtil_PlaySonidosOrigen(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
		ArmaUtil.ArmaUtil_PlaySonidosDisparo(m_InfoOrigen, m_InfoDisparo, m_SonidosDisparo);
	}

	/// <summary>
	/// Writing and reading must visit the fields in this exact order. Reading resets first so the
	/// object starts from the cleared state, and this class's fields are handled only when IsOk
	/// holds and the base returned 0.
	/// </summary>
	public override int Serialise(ISavRW _pRW)
	{
		int result = 0;
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		result = base.Serialise(_pRW);
		if (IsOk() && result == 0)
		{
			m_InfoOrigen.Serialise(_pRW);
			m_InfoDisparo.Serialise(_pRW);
			m_SonidosDisparo.Serialise(_pRW);
			m_bDisparando = _pRW.savType(m_bDisparando);
			m_bDisparosAlObjetivo = _pRW.savType(m_bDisparosAlObjetivo);
			m_vec3PosObjetivo = _pRW.savType(m_vec3PosObjetivo);
			m_vec3PosOrigen = _pRW.savType(m_vec3PosOrigen);
			m_angSiguienteDisparo = _pRW.savType(m_angSiguienteDisparo);
			m_angDistanciaEntreDisparos = _pRW.savType(m_angDistanciaEntreDisparos);
			m_uTiempoEntreDisparos = _pRW.savType(m_uTiempoEntreDisparos);
			m_uTiempoDesdeUltimoDisparo = _pRW.savType(m_uTiempoDesdeUltimoDisparo);
			m_uDisparosTotales = _pRW.savType(m_uDisparosTotales);
			m_uDisparosEfectuados = _pRW.savType(m_uDisparosEfectuados);
			if (result != 0)
			{
				LiberaVars();
				base.End();
			}
		}
		return result;
	}

	protected void BorraVars()
	{
		base.BorraVars();
		ArmaUtil.ArmaUtil_SetInfoOrigen_Null(m_InfoOrigen);
		ArmaUtil.ArmaUtil_SetInfoDisparo_Null(m_InfoDisparo);
		ArmaUtil.ArmaUtil_SetSonidosDisparo_Null(m_SonidosDisparo);
		m_bDisparando = false;
		m_bDisparosAlObjetivo = false;
		m_uTiempoEntreDisparos = 0u;
		m_uTiempoDesdeUltimoDisparo = 0u;
		m_uDisparosTotales = 0u;
		m_uDisparosEfectuados = 0u;
		m_vec3PosObjetivo.x = m_vec3PosObjetivo.y = (m_vec3PosObjetivo.z = -100000f);
		m_vec3PosOrigen.x = m_vec3PosOrigen.y = (m_vec3PosOrigen.z = -100000f);
	}

	protected void LiberaVars()
	{
		BorraVars();
		base.LiberaVars();
	}

	/// <summary>
	/// Side 0 uses SHOOT.Aliado_GetFliMetralleta and side 1 uses SHOOT.Aleman_GetFliMetralleta. Any
	/// other side returns 0.
	/// </summary>
	protected uint GetSonidoDisparo(CBicho pBicho)
	{
		uint uSonido = 0u;
		if (pBicho.GetTipoBando() == 0)
		{
			return SHOOT.Aliado_GetFliMetralleta();
		}
		if (pBicho.GetTipoBando() == 1)
		{
			return SHOOT.Aleman_GetFliMetralleta();
		}
		return uSonido;
	}

	/// <summary>
	/// The arc width is the absolute angle of the vector (distance, 60), so the arc narrows as the
	/// target gets farther away. At distance 60 it is about 0.785 rad, giving a fan from -0.393 to
	/// +0.393 rad centred on the aim line, with 7 shots over 7 time units.
	/// </summary>
	protected void ConfiguraDisparo(TVector3 pvec3Origen, TVector3 pvec3Destino)
	{
		TAngulo angInicio = default(TAngulo);
		TAngulo angFin = default(TAngulo);
		TAngulo angApertura = default(TAngulo);
		angApertura.SetFromVector(GlobalMembers.DistVector(pvec3Origen, pvec3Destino), 60f);
		float fApertura = math.abs(angApertura.GetRadianes());
		angInicio.SetRadianes((0f - fApertura) / 2f);
		angFin.SetRadianes(fApertura / 2f);
		uint pDisparos = 7u;
		uint pTiempoDeDisparo = 7u;
		m_vec3PosOrigen = pvec3Origen;
		m_vec3PosObjetivo = pvec3Destino;
		ConfiguraDisparoTrayectoria(angInicio, angFin, pDisparos);
		ConfiguraDisparoContadores(pTiempoDeDisparo, pDisparos);
	}

	/// <summary>
	/// Dividing the span by uDisparos - 1 puts the first shot at pangStart and the last at pangEnd.
	/// With 7 shots, a 0.785 rad arc gives steps of about 0.131 rad. uDisparos needs to be at least
	/// 2: 1 gives a divisor of 0, and 0 wraps to uint.MaxValue.
	/// </summary>
	protected void ConfiguraDisparoTrayectoria(TAngulo pangStart, TAngulo pangEnd, uint uDisparos)
	{
		m_angSiguienteDisparo.Set(pangStart);
		m_angDistanciaEntreDisparos.SetResta(pangEnd, pangStart);
		m_angDistanciaEntreDisparos.SetDiv(uDisparos - 1u);
	}

	/// <summary>
	/// This is integer division: 7 / 7 = 1, and a time smaller than the shot count gives 0.
	/// </summary>
	protected void ConfiguraDisparoContadores(uint uTiempoDeDisparo, uint uDisparos)
	{
		m_uTiempoEntreDisparos = uTiempoDeDisparo / uDisparos;
		m_uTiempoDesdeUltimoDisparo = 0u;
		m_uDisparosTotales = uDisparos;
		m_uDisparosEfectuados = 0u;
	}

	protected void DisparoIniciado()
	{
		m_bDisparando = true;
	}

	protected bool CheckDisparando()
	{
		return m_bDisparando;
	}

	protected void DisparoAcabado()
	{
		m_bDisparando = false;
	}

	/// <summary>
	/// A shot counts as valid only when both the origin and the current target descriptor have a
	/// sector.
	/// </summary>
	protected bool CheckDisparoActualValido()
	{
		bool result = false;
		if (m_InfoDisparo.DescPosObjetivo.pSector != null)
		{
			_ = m_InfoOrigen.DescPosOrigen.Posicion;
			_ = m_InfoDisparo.DescPosObjetivo.Posicion;
			if (m_InfoOrigen.DescPosOrigen.pSector != null && m_InfoDisparo.DescPosObjetivo.pSector != null)
			{
				result = true;
			}
		}
		return result;
	}

	protected bool CheckRafagaCompleta()
	{
		return m_uDisparosTotales == m_uDisparosEfectuados;
	}

	protected void SetPosicionObjetivoVariable()
	{
		m_bDisparosAlObjetivo = false;
	}

	protected void SetPosicionObjetivoNoVariable()
	{
		m_bDisparosAlObjetivo = true;
	}

	protected bool CheckPosicionObjetivoVariable()
	{
		return !m_bDisparosAlObjetivo;
	}

	/// <summary>
	/// Reports a shot when the time since the last shot is 0, and resets that time once it equals
	/// the interval. The value is only read or reset here, so with an interval of 1 it stays 0 and
	/// every call reports a shot.
	/// </summary>
	protected void TranscurreTiempoEntreDisparos(ref bool pbMomentoDeDisparo)
	{
		pbMomentoDeDisparo = m_uTiempoDesdeUltimoDisparo == 0;
		if (m_uTiempoEntreDisparos == m_uTiempoDesdeUltimoDisparo)
		{
			m_uTiempoDesdeUltimoDisparo = 0u;
		}
	}

	/// <summary>
	/// The angle and count advance even when the shot is not notified, so an invalid shot still
	/// uses up one of the seven.
	/// </summary>
	protected void EfectuaDisparo()
	{
		PreparaPosDisparo();
		if (CheckDisparoActualValido() && ArmaUtil.ArmaUtil_CheckDisparoConDestino(m_InfoDisparo, null))
		{
			NotificaBalaEnMundo();
		}
		PreparaSiguienteDisparo();
	}

	/// <summary>
	/// Runs only for variable targets. It builds a fresh descriptor at the computed end point,
	/// looks up its sector in the target scenario's map, and writes it into the shot info, so the
	/// validity check and the notification use this shot's point.
	/// </summary>
	protected void PreparaPosDisparo()
	{
		TVector3 pPosDestinoCalculado = default(TVector3);
		if (CheckPosicionObjetivoVariable())
		{
			if (ArmaUtil.ArmaUtil_CheckDisparoABicho(m_InfoDisparo))
			{
				pPosDestinoCalculado = CalculaDisparoActualABicho();
			}
			else
			{
				pPosDestinoCalculado = CalculaDisparoActualAPosicion();
			}
			TDescriptorPosicion descriptorPosicion = new TDescriptorPosicion();
			descriptorPosicion.Posicion = pPosDestinoCalculado;
			DescPosCompleta(m_InfoDisparo.iEscenarioObjetivo, descriptorPosicion);
			ArmaUtil.ArmaUtil_ModInfoDisparo_Posicion(m_InfoDisparo, descriptorPosicion);
		}
	}

	/// <summary>
	/// Offsets accumulate from minus half the arc in equal steps, so shot k sits at -arc/2 + k *
	/// step.
	/// </summary>
	protected void PreparaSiguienteDisparo()
	{
		m_angSiguienteDisparo.SetSuma(m_angSiguienteDisparo, m_angDistanciaEntreDisparos);
		m_uDisparosEfectuados++;
	}

	/// <summary>
	/// Reports the bullet at the current target descriptor as a METRALLETA impact, passing the
	/// Fogueo check result, a false sector-impact flag and zero damage. It always returns true.
	/// </summary>
	protected bool NotificaBalaEnMundo()
	{
		bool result = true;
		if (true)
		{
			bool bFogueo = ArmaUtil.ArmaUtil_CheckDisparoDeFogueo(m_InfoDisparo);
			bool bImpactoEnSector = false;
			uint uDanyo = 0u;
			ArmaUtil.ArmaUtil_NotificaBalaEnDescPos(m_pBicho, m_InfoOrigen.bAsomadoOrigen, CImpacto.TTipoImpacto.METRALLETA, bFogueo, m_InfoDisparo.DescPosObjetivo, bImpactoEnSector, uDanyo);
		}
		return result;
	}

	/// <summary>
	/// The end point depends on the collision-volume shape. Any other shape returns the default
	/// TVector3.
	/// </summary>
	protected TVector3 CalculaDisparoActualABicho()
	{
		TVector3 result = default(TVector3);
		CBicho pBicho = m_InfoDisparo.pBichoObjetivo;
		switch (pBicho.GetVolColision().GetFormaVolumen())
		{
		case CVolColision.FormaVolumen.FORMAVOL_CILINDRICO:
			result = CalculaDisparoActual_VolumenCilindro(pBicho);
			break;
		case CVolColision.FormaVolumen.FORMAVOL_POLIGONAL:
			result = CalculaDisparoActual_VolumenPoligono(pBicho);
			break;
		}
		return result;
	}

	/// <summary>
	/// Rotates the 2D origin-to-target vector by the current fan offset, keeps its length and takes
	/// z from the target. For example, origin (0,0), target (100,0) and offset 0.131 rad give about
	/// (99.1, 13.1).
	/// </summary>
	protected TVector3 CalculaDisparoActualAPosicion()
	{
		TVector3 result = default(TVector3);
		TVector3 pVecBase = m_vec3PosObjetivo;
		TVector3 vecOrigen = m_vec3PosOrigen;
		TVector2 v = new TVector2(pVecBase.x - vecOrigen.x, pVecBase.y - vecOrigen.y);
		float fDistancia = GlobalMembers.ModVector(v);
		TAngulo angDisparo = default(TAngulo);
		angDisparo.SetFromVector(v.x, v.y);
		angDisparo.SetSuma(angDisparo, m_angSiguienteDisparo);
		angDisparo.SinCos(out var pSeno, out var pCoseno);
		result.x = vecOrigen.x + pCoseno * fDistancia;
		result.y = vecOrigen.y + pSeno * fDistancia;
		result.z = m_vec3PosObjetivo.z;
		return result;
	}

	/// <summary>
	/// A hit needs the target's centre within the cylinder radius of the shot line and no farther
	/// from the origin than the fan point. A hit snaps the end point to the target's centre;
	/// otherwise the fan point is kept.
	/// </summary>
	protected TVector3 CalculaDisparoActual_VolumenCilindro(CBicho pBicho)
	{
		TVector3 result = default(TVector3);
		TVector3 disparoActualAPosicion = CalculaDisparoActualAPosicion();
		TVector3 vecOrigen = m_vec3PosOrigen;
		TVector3 vecBicho = pBicho.GetPos();
		CVolColisionCilindro cVolColisionCilindro = (CVolColisionCilindro)pBicho.GetVolColision();
		TVector2 pvecRecta1Ori = new TVector2(vecOrigen.x, vecOrigen.y);
		TVector2 pvecRecta1End = new TVector2(disparoActualAPosicion.x, disparoActualAPosicion.y);
		TVector2 pvecPunto = new TVector2(vecBicho.x, vecBicho.y);
		float fDistLinea = UtilGeometry.GEOM_CalcDistanciaLineaPunto(pvecRecta1Ori, pvecRecta1End, pvecPunto);
		float fDistBicho = GlobalMembers.Dist2Vector(pvecRecta1Ori, pvecPunto);
		float fDistDisparo = GlobalMembers.Dist2Vector(pvecRecta1Ori, pvecRecta1End);
		bool bDentroRadio = fDistLinea < cVolColisionCilindro.GetRadio();
		bool bDentroDistancia = fDistBicho <= fDistDisparo;
		if (bDentroRadio && bDentroDistancia)
		{
			result = vecBicho;
		}
		else
		{
			result = disparoActualAPosicion;
		}
		return result;
	}

	/// <summary>
	/// Snaps to the target's position when the shot line crosses its polygon and the nearest
	/// crossing distance is below the fan point's distance. With no crossing, pfCorteDist stays
	/// float.MaxValue and the fan point is kept.
	/// </summary>
	protected TVector3 CalculaDisparoActual_VolumenPoligono(CBicho pBicho)
	{
		TVector3 result = default(TVector3);
		TVector3 disparoActualAPosicion = CalculaDisparoActualAPosicion();
		TVector3 vecOrigen = m_vec3PosOrigen;
		TVector3 vecBicho = pBicho.GetPos();
		CVolColisionPoligonal cVolColisionPoligonal = (CVolColisionPoligonal)pBicho.GetVolColision();
		TVector2 pvec2Origen = new TVector2(vecOrigen.x, vecOrigen.y);
		TVector2 pvec2Destino = new TVector2(disparoActualAPosicion.x, disparoActualAPosicion.y);
		float pfCorteDist = 0f;
		TVector2 pvecCorte = default(TVector2);
		bool bCorte = GetCorteDeRectaConVolumenPoligono(pvec2Origen, pvec2Destino, pBicho, cVolColisionPoligonal.GetPoly(), ref pvecCorte, ref pfCorteDist);
		float fDistDisparo = GlobalMembers.Dist2Vector(pvec2Origen, pvec2Destino);
		bool bCorteAntes = pfCorteDist < fDistDisparo;
		if (bCorte && bCorteAntes)
		{
			result = vecBicho;
		}
		else
		{
			result = disparoActualAPosicion;
		}
		return result;
	}

	/// <summary>
	/// Each polygon edge, with its vertices rotated by the target's angle and moved to its
	/// position, is tested against the line from pvec2Origen along right, and the closest crossing
	/// is kept. iAnterior starts at the last vertex, so the closing edge comes first: with 4
	/// vertices the edges are 3-0, 0-1, 1-2 and 2-3. With no vertices the loop is skipped and false
	/// is returned.
	/// </summary>
	protected bool GetCorteDeRectaConVolumenPoligono(TVector2 pvec2Origen, TVector2 pvec2Destino, CBicho pBicho, CPolygon2 pPoly, ref TVector2 pvecCorte, ref float pfCorteDist)
	{
		bool result = false;
		TVector2 right = default(TVector2);
		GlobalMembers.SubVector(ref right, pvec2Destino, pvec2Origen);
		int nVertices = (int)pPoly.GetNVertices();
		int i = 0;
		int iAnterior = nVertices - 1;
		TVector3 pos = pBicho.GetPos();
		TAngulo angulo = pBicho.GetAngulo();
		angulo.SinCos(out var pSeno, out var pCoseno);
		pfCorteDist = float.MaxValue;
		for (i = 0; i != nVertices; i++)
		{
			TVector2 vec2Corte = default(TVector2);
			TVector2 vertex = pPoly.GetVertex((uint)iAnterior);
			// A 2D rotation by the target's angle, followed by translation to its position.
			TVector2 vec2Origen2 = new TVector2(pCoseno * vertex.x - pSeno * vertex.y + pos.x, pSeno * vertex.x + pCoseno * vertex.y + pos.y);
			TVector2 vertex2 = pPoly.GetVertex((uint)i);
			TVector2 vec2Destino2 = new TVector2(pCoseno * vertex2.x - pSeno * vertex2.y + pos.x, pSeno * vertex2.x + pCoseno * vertex2.y + pos.y);
			if (UtilGeometry.GEOM_CalculateSegmentLineIntersection(vec2Origen2, vec2Destino2, pvec2Origen, right, ref vec2Corte))
			{
				float fDist = GlobalMembers.DistVector(vec2Corte, pvec2Origen);
				bool bMasCercano = fDist < pfCorteDist;
				// The first crossing is always taken; later crossings replace it only when closer.
				if (!result || bMasCercano)
				{
					pvecCorte = vec2Corte;
					pfCorteDist = fDist;
				}
				result = true;
			}
			iAnterior = i;
		}
		return result;
	}

	/// <summary>
	/// Stores the sector found for the position in the map of scenario iEscenario.
	/// CheckDisparoActualValido rejects the shot if this leaves pSector null.
	/// </summary>
	protected void DescPosCompleta(int iEscenario, TDescriptorPosicion pDescPos)
	{
		CMapa mapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEscenario);
		TSector tSector = mapa.FindSector3D(pDescPos.Posicion);
		pDescPos.pSector = tSector;
	}

	protected void DescPosAjustaZ(TDescriptorPosicion pDescPos)
	{
	}
}
