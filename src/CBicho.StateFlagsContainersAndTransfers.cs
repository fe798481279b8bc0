/*
 * Gives CBicho its state queries and setters over the m_Flags, m_Flags2 and m_FlagsFlasheo bit
 * sets, its links to the bicho that carries, contains, hides or tows it, and its component and
 * position setters. There are three movement paths. Transfer writes position and sector directly.
 * Teleport lets the motor do the move when one exists. LogicTransfer reads a destination from a
 * door or window and then uses the motor or Transfer. When the escenario changes, the world is
 * notified before m_nEscenario is updated, and the animators are moved after that. UsareTransfer
 * and NoUsareTransfer keep the pending-transfer state and tell doors about it, and the last two
 * methods check for and perform insertion into the container and the inventory grid.
 */
using System.Runtime.CompilerServices;
using Newtonsoft.Json;
using TMPro;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.Networking;
using UnityEngine.UI;

public partial class CBicho : CReceptorMensajes
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaEscalando()
	{
		// True for any of the three climbing states, including grabbing and releasing the ladder,
		// not only the steady climb.
		return this.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ESCALANDO || this.GetEstadoFisico() == CBicho.TEstadoFisico.FST_COGIENDO_ESCALA || this.GetEstadoFisico() == CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaACubierto()
	{
		return this.m_Flags.IsSet(16U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaMuertoOMuriendo()
	{
		// The mask 33 is 1 plus 32, the bits set by PonFlagMuerto and PonFlagMuriendo, so either
		// state is enough for this query.
		return this.m_Flags.IsAnySet(33U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaSigiloso()
	{
		return this.m_Flags.IsSet(64U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaPreferentementeAgachado()
	{
		return this.m_Flags.IsSet(128U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EsCanijoParaVista()
	{
		return this.m_Flags.IsSet(256U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaIluminado()
	{
		return this.m_Flags.IsSet(2048U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaSiendoVistoPorAlemanes()
	{
		return this.m_Flags.IsSet(4U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaDesnudo()
	{
		return this.m_Flags.IsSet(131072U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaDesarmado()
	{
		return this.m_Flags.IsSet(262144U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EsUtil()
	{
		// Soldiers are tested only against 131072, the bit EstaDesnudo reads. Every other type is
		// tested against 393216, which is 131072 plus 262144, the bit EstaDesarmado reads.
		return (this.GetTipoBicho() != TipoBicho.TPB_SOLDADO) ? (!this.m_Flags.IsSet(393216U)) : (!this.m_Flags.IsSet(131072U));
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaApostado()
	{
		return this.m_Flags.IsSet(524288U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstanExaminandolo()
	{
		return this.m_Flags.IsSet(33554432U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaFlasheandoPorFrancotirador()
	{
		// The flash bits live in m_FlagsFlasheo, apart from m_Flags, so the small values 2, 4 and
		// 8 used here are independent of m_Flags bits with the same value.
		return this.m_FlagsFlasheo.IsSet(4U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaFlasheandoPorPrismaticos()
	{
		return this.m_FlagsFlasheo.IsSet(2U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaFlasheandoPorDeteccion()
	{
		return this.m_FlagsFlasheo.IsSet(8U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool TieneVelocidadesPrefijadas()
	{
		return this.m_Flags.IsSet(268435456U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EstaIncapacitado()
	{
		return this.m_Flags.IsSet(8388608U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EsBichoQueNoSeAgacha()
	{
		return this.m_Flags.IsSet(2147483648U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EsAlemanSS()
	{
		return this.m_Flags2.IsSet(1U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EsAliado()
	{
		// Counts as allied either by starting in bando 0 or by having visibility flag 8 or 9 set,
		// so the check does not depend on the bicho's current bando.
		return this.GetTipoBandoInicial() == 0U || this.GetFlagsVisibilidad().IsSet(8) || this.GetFlagsVisibilidad().IsSet(9);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public bool EsCRCIgnorable()
	{
		return this.m_Flags2.IsSet(32U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagMuerto()
	{
		this.m_Flags.Set(1U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagMuriendo()
	{
		this.m_Flags.Set(32U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagACubierto()
	{
		this.m_Flags.Set(16U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagSigiloso()
	{
		this.m_Flags.Set(64U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagPreferentementeAgachado()
	{
		this.m_Flags.Set(128U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagIluminado()
	{
		this.m_Flags.Set(2048U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagVistoPorAlemanes()
	{
		this.m_Flags.Set(4U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagApostado()
	{
		this.m_Flags.Set(524288U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagEstanExaminandolo()
	{
		this.m_Flags.Set(33554432U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagFlasheandoPorPrismaticos()
	{
		// Goes through FlagsFlash_Set rather than writing m_FlagsFlasheo directly as the readers
		// above do; the matching clear uses FlagsFlash_Clear.
		this.FlagsFlash_Set(2U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagFlasheandoPorDeteccion()
	{
		this.FlagsFlash_Set(8U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagIncapacitado()
	{
		this.m_Flags.Set(8388608U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagBichoQueNoSeAgacha()
	{
		this.m_Flags.Set(2147483648U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagAlemanSS()
	{
		this.m_Flags2.Set(1U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonFlagIgnorarParaCRC()
	{
		this.m_Flags2.Set(32U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagMuerto()
	{
		this.m_Flags.Clear(1U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagMuriendo()
	{
		this.m_Flags.Clear(32U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagACubierto()
	{
		this.m_Flags.Clear(16U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagSigiloso()
	{
		this.m_Flags.Clear(64U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagPreferentementeAgachado()
	{
		this.m_Flags.Clear(128U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagIluminado()
	{
		this.m_Flags.Clear(2048U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagVistoPorAlemanes()
	{
		this.m_Flags.Clear(4U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagApostado()
	{
		this.m_Flags.Clear(524288U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagEstanExaminandolo()
	{
		this.m_Flags.Clear(33554432U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagFlasheandoPorPrismaticos()
	{
		this.FlagsFlash_Clear(2U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagFlasheandoPorDeteccion()
	{
		this.FlagsFlash_Clear(8U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagIncapacitado()
	{
		this.m_Flags.Clear(8388608U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagBichoQueNoSeAgacha()
	{
		this.m_Flags.Clear(2147483648U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void QuitaFlagAlemanSS()
	{
		this.m_Flags2.Clear(1U);
	}

	public void ActivaFlagsVisibilidad(uint uFlags)
	{
	}

	public void DesactivaFlagsVisibilidad(uint uFlags)
	{
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void InformaASectorQuePongoUnaMina()
	{
		// Needs m_DescPos.pSector to be set. The mine is counted on whichever sector the bicho is
		// in at the time of the call, for both placing and removing.
		this.m_DescPos.pSector.PonUnaMina();
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void InformaASectorQueQuitoUnaMina()
	{
		this.m_DescPos.pSector.QuitaUnaMina();
	}

	public void SetBichoHabitaculoEnElQueEsta(CBicho pBicho)
	{
		// Entering or leaving a habitaculo resets the click-flash timer and turns off the
		// silhouette before the link changes. The container and tow setters do the same, while the
		// hide-out, inner-vehicle and seat setters only store the link.
		this.m_iTiempoFlasheadoPorClick = 0;
		this.Anim_DesactivaSilueta();
		this.m_pBichoHabitaculoEnElQueEsta = pBicho;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CBicho GetBichoHabitaculoEnElQueEsta()
	{
		return this.m_pBichoHabitaculoEnElQueEsta;
	}

	public bool IsDriver()
	{
		// Driver only if the carrying bicho has a habitaculo whose driver entry points back at
		// this bicho; any missing link along the way gives false.
		if (this.m_pBichoHabitaculoEnElQueEsta != null)
		{
			CHabitaculo habitaculo = this.m_pBichoHabitaculoEnElQueEsta.GetHabitaculo();
			TPasajero tpasajero = (habitaculo != null) ? habitaculo.GetpConductor() : null;
			return tpasajero != null && tpasajero.pBicho == this;
		}
		return false;
	}

	public bool IsPassenger()
	{
		if (this.m_pBichoHabitaculoEnElQueEsta != null)
		{
			CHabitaculo habitaculo = this.m_pBichoHabitaculoEnElQueEsta.GetHabitaculo();
			TPasajero pasajero = (habitaculo != null) ? habitaculo.GetPasajero(this) : null;
			// Excludes the driver, so IsDriver and IsPassenger are never both true.
			return pasajero != null && pasajero.pBicho == this && !this.IsDriver();
		}
		return false;
	}

	public void SetBichoContenedorEnElQueEsta(CBicho pBichoEnElQueEstoyContenido)
	{
		this.m_iTiempoFlasheadoPorClick = 0;
		this.Anim_DesactivaSilueta();
		this.m_pBichoContenedorEnElQueEsta = pBichoEnElQueEstoyContenido;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CBicho GetBichoContenedorEnElQueEsta()
	{
		return this.m_pBichoContenedorEnElQueEsta;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetBichoEsconditeEnElQueEsta(CBicho pBichoEnElQueEstoyEscondido)
	{
		this.m_pBichoEsconditeEnElQueEsta = pBichoEnElQueEstoyEscondido;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CBicho GetBichoEsconditeEnElQueEsta()
	{
		return this.m_pBichoEsconditeEnElQueEsta;
	}

	public void SetBichoRemolqueEnElQueEsta(CBicho pBichoRemolqueQueMeLleva)
	{
		this.m_iTiempoFlasheadoPorClick = 0;
		this.Anim_DesactivaSilueta();
		this.m_pBichoRemolqueEnElQueEsta = pBichoRemolqueQueMeLleva;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CBicho GetBichoRemolqueEnElQueEsta()
	{
		return this.m_pBichoRemolqueEnElQueEsta;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetVehiculoInteriorEnElQueEsta(CBicho pBichoVehiculoInterior)
	{
		this.m_pBichoVehiculoInteriorEnElQueEsta = pBichoVehiculoInterior;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CBicho GetVehiculoInteriorEnElQueEsta()
	{
		return this.m_pBichoVehiculoInteriorEnElQueEsta;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetAsientoConductorEnElQueEsta(CBicho pBichoAsientoConductor)
	{
		this.m_pBichoAsientoConductorEnElQueEsta = pBichoAsientoConductor;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CBicho GetAsientoConductorEnElQueEsta()
	{
		return this.m_pBichoAsientoConductorEnElQueEsta;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetAsientoArtilleroEnElQueEsta(CBicho pBichoAsientoArtillero)
	{
		this.m_pBichoAsientoArtilleroEnElQueEsta = pBichoAsientoArtillero;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public CBicho GetAsientoArtilleroEnElQueEsta()
	{
		return this.m_pBichoAsientoArtilleroEnElQueEsta;
	}

	public int PonCompor(CCompor _pNuevoCompor)
	{
		// Both branches overwrite this initial 1: Attach's result on success, RET_FAIL_TRAP on a
		// null argument, in which case the previous m_pCompor stays in place.
		int result = 1;
		if (_pNuevoCompor != null)
		{
			this.m_pCompor = _pNuevoCompor;
			result = this.m_pCompor.Attach(this);
		}
		else
		{
			result = Base.RET_FAIL_TRAP();
		}
		return result;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonVista(CVista _pVista)
	{
		this.m_pVista = _pVista;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonMotor(CMotor _pMotor)
	{
		this.m_pMotor = _pMotor;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonOido(COido _pOido)
	{
		this.m_pOido = _pOido;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonOlfato(COlfato _pOlfato)
	{
		this.m_pOlfato = _pOlfato;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonUsaHab(CUsaHab _pUsaHab)
	{
		this.m_pUsaHab = _pUsaHab;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonVolColision(CVolColision pVol)
	{
		this.m_pVolColision = pVol;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void PonCuadricula(CCuadriculaInv pCuadricula)
	{
		this.m_pCuadricula = pCuadricula;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetEstadoFisico(CBicho.TEstadoFisico nEstado)
	{
		this.m_nEstadoFisico = nEstado;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetGrados(float fGrados)
	{
		// Unlike SetAngulo, this changes the angle without setting bit 16384.
		this.m_Angulo.SetGrados(fGrados);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetAngulo(TAngulo Ang)
	{
		this.m_Angulo.Set(Ang);
		// SetAngulo and SetPos set the same bit 16384, so any change of position or angle made
		// through them marks it.
		this.m_Flags.Set(16384U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetPos(TVector3 pos)
	{
		this.m_DescPos.Posicion = pos;
		this.m_Flags.Set(16384U);
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetZonaSeleccion(CZonaSeleccion pZonaSel)
	{
		this.m_pZonaSeleccion = pZonaSel;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetSector(TSector psec)
	{
		this.m_DescPos.pSector = psec;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetAristaRailes(TRailArista pArista)
	{
		this.m_pAristaRailes = pArista;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetAristaParam(float t)
	{
		this.m_fParamArista = t;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetSentidoAristaDefecto(bool bSentido)
	{
		this.m_bSentidoDefecto = bSentido;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetEscenario(int iEscenario)
	{
		this.m_nEscenario = iEscenario;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetFachadaEnLaQueEsta(CFachada pFachada)
	{
		this.m_pFachadaEnLaQueEsta = pFachada;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetInfoAliado(TInfoAliado pInfoAliado)
	{
		this.m_pInfoAliado = pInfoAliado;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetVidaInicial(int iVida)
	{
		this.m_iVidaInicial = iVida;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public void SetVidaActual(int iVida)
	{
		this.m_iVidaActual = iVida;
	}

	public void Transfer(int nEscenario, TVector3 pos, TSector pSector)
	{
		// Position and sector are always written; everything below runs only when nEscenario
		// differs from the current escenario.
		this.SetPos(pos);
		this.SetSector(pSector);
		if (this.m_nEscenario != nEscenario)
		{
			// The world is told while m_nEscenario still holds the old index, and only then is it
			// updated.
			Globals.g_pMundo.NotificaBichoCambiaEscenario(this, nEscenario);
			this.m_nEscenario = nEscenario;
			// The 3D animator takes precedence, and the 2D one is moved only when there is no 3D
			// animator. The silhouette animator is moved independently of both.
			if (this.m_pAnimador != null)
			{
				this.m_pAnimador.Transfer(nEscenario, pSector);
			}
			else if (this.m_pAnimador2d != null)
			{
				this.m_pAnimador2d.SetPosicion(pos, nEscenario);
			}
			if (this.m_pAnimadorSilueta != null)
			{
				this.m_pAnimadorSilueta.SetPosicion(pos, nEscenario);
			}
		}
	}

	/// <summary>
	/// The target escenario is not passed in but derived from the map of pSector, so pSector must
	/// not be null, because it is dereferenced before any null check.
	/// </summary>
	public void Transfer(TVector3 pos, TSector pSector, TAngulo Angulo)
	{
		this.SetPos(pos);
		this.SetSector(pSector);
		this.SetAngulo(Angulo);
		int indiceMapa = Globals.g_pMundo.GetMundoSectores().GetIndiceMapa(pSector.GetMapa());
		// A negative map index, or the same index as now, returns here after position, sector and
		// angle have already been set.
		if (indiceMapa < 0 || this.m_nEscenario == indiceMapa)
		{
			return;
		}
		Globals.g_pMundo.NotificaBichoCambiaEscenario(this, indiceMapa);
		// Bando 0 bichos also report the visited escenario to the intendencia, using the sector's
		// own escenario index.
		if (this.GetTipoBando() == 0U && Globals.g_pMundo != null && Globals.g_pMundo.GetIntendencia() != null && pSector != null)
		{
			Globals.g_pMundo.GetIntendencia().EVI_AliadoHaVisitadoEscenario(pSector.GetIndiceEscenario());
		}
		this.m_nEscenario = indiceMapa;
		if (this.m_pAnimador != null)
		{
			this.m_pAnimador.Transfer(this.m_nEscenario, pSector);
		}
		else if (this.m_pAnimador2d != null)
		{
			// The 2D and silhouette animators get pSector's escenario index rather than
			// indiceMapa.
			this.m_pAnimador2d.SetPosicion(pos, pSector.GetIndiceEscenario());
		}
		if (this.m_pAnimadorSilueta != null)
		{
			this.m_pAnimadorSilueta.SetPosicion(pos, pSector.GetIndiceEscenario());
		}
	}

	/// <summary>
	/// Returns false when a motor exists but no sector is given, or when the motor's teleport
	/// fails. In either case none of the steps after the move are done.
	/// </summary>
	public bool Teleport(TVector3 pPos, TAngulo pAngulo, uint nEscenario, TSector pSector = null, bool bCheckeaFisica = true)
	{
		bool bExito = true;
		TVector3 pos = pPos;
		TAngulo angle = pAngulo;
		uint uEscenario = nEscenario;
		TSector sector = pSector;
		if (this.m_pMotor != null)
		{
			if (sector != null)
			{
				// After the motor moves the bicho, position, angle, escenario and sector are
				// re-read from the bicho's own state, so later steps use what the motor left
				// there. Because uEscenario becomes m_nEscenario, the nEscenario argument has no
				// effect on this path.
				bExito = this.m_pMotor.Teleport(sector, pos, angle, bCheckeaFisica);
				pos = this.m_DescPos.Posicion;
				angle = this.GetAngulo();
				uEscenario = (uint)this.m_nEscenario;
				sector = this.m_DescPos.pSector;
			}
			else
			{
				bExito = false;
			}
		}
		else
		{
			// Without a motor, the requested position is written directly. The sector is written
			// only if one was given, and nEscenario is applied further down.
			this.SetPos(pos);
			if (sector != null)
			{
				this.SetSector(sector);
			}
		}
		if (bExito)
		{
			// A bicho that still has a dummy and is looking at a transfer is first detached from
			// the window, door, ladder or ladder access. Other transfer types are left as they
			// are.
			if (this.m_pDummy != null && this.GetTransferPorElQueMiro() != null)
			{
				switch (this.GetTransferPorElQueMiro().GetTipoBicho())
				{
				case TipoBicho.TPB_VENTANA:
					this.QuitaDeLaVentana();
					Misc.QuitaDummyDeVentana(this);
					break;
				case TipoBicho.TPB_PUERTA:
					this.QuitaDeLaPuerta();
					break;
				case TipoBicho.TPB_ESCALA:
					this.QuitaDeLaEscala();
					break;
				case TipoBicho.TPB_ACCESOESCALA:
					this.QuitaDelAccesoEscala();
					break;
				}
			}
			// Runs on both paths; on the motor path this is the angle just read back.
			this.SetAngulo(angle);
			if (this.m_nEscenario != (int)uEscenario)
			{
				Globals.g_pMundo.NotificaBichoCambiaEscenario(this, (int)uEscenario);
				this.m_nEscenario = (int)uEscenario;
				// Only the 3D animator is moved here. Unlike in both Transfer overloads, the 2D
				// and silhouette animators are not touched.
				if (this.m_pAnimador != null)
				{
					this.m_pAnimador.Transfer((int)uEscenario, sector);
				}
			}
			if (this.m_pCompor != null)
			{
				// The behaviour is told last, once position, angle and escenario are final.
				this.m_pCompor.HasSidoTeletransportado();
			}
		}
		return bExito;
	}

	public bool LogicTransfer(CBicho pBichoTransfer)
	{
		bool bExito = false;
		// Recorded before the destination is read, whatever the outcome.
		this.SetUltimaPuertaOVentanaPasada(pBichoTransfer);
		TSector tsector = null;
		TVector3 tvector = default(TVector3);
		TAngulo tangulo = default(TAngulo);
		// Only doors and windows supply a destination. For any other type, the sector stays null
		// and the position and angle keep their default values.
		switch (pBichoTransfer.GetTipoBicho())
		{
		case TipoBicho.TPB_PUERTA:
		{
			TInfoPuerta tinfoPuerta = (TInfoPuerta)pBichoTransfer.GetInfoEspecial();
			tsector = tinfoPuerta.GetSectorDestino();
			tvector = tinfoPuerta.GetPosDestino();
			tangulo = tinfoPuerta.GetAnguloDestino();
			break;
		}
		case TipoBicho.TPB_VENTANA:
		{
			TInfoVentana tinfoVentana = (TInfoVentana)pBichoTransfer.GetInfoEspecial();
			tsector = tinfoVentana.GetSectorDestino();
			tvector = tinfoVentana.GetPosDestino();
			tangulo = tinfoVentana.GetAnguloDestino();
			break;
		}
		}
		if (this.m_pMotor != null)
		{
			this.m_pMotor.Transfer(tsector, tvector, tangulo, true, CBicho.TEstadoFisico.FST_NINGUNO);
			// Success is judged from the motor's state right after the call: ST_CUMPLIDO counts as
			// success and any other state as failure.
			bExito = (this.m_pMotor.GetEstado() == CMotor.TEstado.ST_CUMPLIDO);
		}
		else
		{
			// Without a motor, the overload that derives the escenario from the sector is used,
			// and the move always counts as successful.
			this.Transfer(tvector, tsector, tangulo);
			bExito = true;
		}
		if (bExito && this.GetTipoBando() == 0U)
		{
			// Only bando 0 bichos tell the transfer it has been taken, and only on success.
			pBichoTransfer.RecibeMensaje(TMensaje.MSG_TRANSFER_SE_HA_TOMADO, this);
		}
		return bExito;
	}

	public void UsareTransfer(CBicho pBichoTransfer, CBicho.TUsoTransfer MotivoUsoTransfer)
	{
		this.m_pTransferQueUsare = pBichoTransfer;
		this.m_MotivoUsoTransfer = MotivoUsoTransfer;
		// A door, and its sibling door when there is one, is told a user has decided on it.
		// Windows and other transfers are only stored.
		if (pBichoTransfer.GetTipoBicho() == TipoBicho.TPB_PUERTA)
		{
			pBichoTransfer.RecibeMensaje(TMensaje.MSG_DECIDO_COMO_USO_LA_PUERTA, null);
			TInfoPuerta tinfoPuerta = (TInfoPuerta)pBichoTransfer.GetInfoEspecial();
			if (tinfoPuerta != null && tinfoPuerta.TieneHermano() && tinfoPuerta.GetHermano() != null)
			{
				tinfoPuerta.GetHermano().RecibeMensaje(TMensaje.MSG_DECIDO_COMO_USO_LA_PUERTA, null);
			}
		}
	}

	public void NoUsareTransfer()
	{
		// Mirrors UsareTransfer: only a door and its sibling are notified, but the stored transfer
		// and reason are cleared in every case, even when nothing was pending.
		if (this.m_pTransferQueUsare != null && this.m_pTransferQueUsare.GetTipoBicho() == TipoBicho.TPB_PUERTA)
		{
			this.m_pTransferQueUsare.RecibeMensaje(TMensaje.MSG_YA_NO_USARE_EL_TRANSFER, null);
			TInfoPuerta tinfoPuerta = (TInfoPuerta)this.m_pTransferQueUsare.GetInfoEspecial();
			if (tinfoPuerta != null && tinfoPuerta.TieneHermano() && tinfoPuerta.GetHermano() != null)
			{
				tinfoPuerta.GetHermano().RecibeMensaje(TMensaje.MSG_YA_NO_USARE_EL_TRANSFER, null);
			}
		}
		this.m_pTransferQueUsare = null;
		this.m_MotivoUsoTransfer = CBicho.TUsoTransfer.UTR_NULO;
	}

	public void GetQueTransferUsare(ref CBicho ppBichoTransfer, ref CBicho.TUsoTransfer pMotivoUsoTransfer)
	{
		// Both outputs are always written. With nothing pending they are null and the stored
		// reason, which is UTR_NULO after NoUsareTransfer.
		ppBichoTransfer = this.m_pTransferQueUsare;
		pMotivoUsoTransfer = this.m_MotivoUsoTransfer;
	}

	public TTipoTrazaBicho GetTipoTrazaBicho()
	{
		return this.m_TipoTrazaBicho;
	}

	public TSubTipoTrazaBicho GetSubTipoTrazaBicho()
	{
		return this.m_SubTipoTrazaBicho;
	}

	public void SetTipoTrazaBicho(TTipoTrazaBicho TipoTrazaBicho)
	{
		this.m_TipoTrazaBicho = TipoTrazaBicho;
	}

	public void SetSubTipoTrazaBicho(TSubTipoTrazaBicho SubTipoTrazaBicho)
	{
		this.m_SubTipoTrazaBicho = SubTipoTrazaBicho;
	}

	public bool CompruebaSiCabeEnInventario(CBicho pBicho)
	{
		// Breadcrumbs always fit, even when there is no grid.
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_BREADCRUMB)
		{
			return true;
		}
		int iCoordX = 0;
		int iCoordY = 0;
		bool bRotado = false;
		CBicho bichoEnInventarioFusionableConBicho = this.GetBichoEnInventarioFusionableConBicho(pBicho);
		// With no grid the answer is false. If an inventory item is fusionable with pBicho, it
		// fits when the fusion check passes, with no need for free grid space; otherwise the grid
		// must have room. The coordinates and rotation that CompruebaSiCabe reports are thrown
		// away.
		return this.m_pCuadricula != null && ((bichoEnInventarioFusionableConBicho != null && Misc.BichoEsFusionableConBicho(pBicho, bichoEnInventarioFusionableConBicho)) || (bichoEnInventarioFusionableConBicho == null && this.m_pCuadricula.CompruebaSiCabe(pBicho, ref iCoordX, ref iCoordY, ref bRotado)));
	}

	public void InsertaEnInventario(CBicho pBicho, bool bAunqueNoQuepa = false, int CoordX = -1, int CoordY = -1)
	{
		// MSG_YO_CONTENIDO is sent only when the container insert returns 0. The grid, weight and
		// rifle steps below run whatever that result is.
		if (this.m_pContenedor.InsertaBicho(pBicho) == 0)
		{
			pBicho.RecibeMensaje(TMensaje.MSG_YO_CONTENIDO, null);
		}
		// Items with visibility flag 2 set go into the container but never into the grid.
		if (this.m_pCuadricula != null && !pBicho.GetFlagsVisibilidad().IsSet(2))
		{
			// A CoordX of -1 means automatic placement, which honours bAunqueNoQuepa. Any other
			// CoordX places the item at CoordX, CoordY with false in place of that argument, so
			// CoordY is read only when CoordX is given.
			if (CoordX == -1)
			{
				this.m_pCuadricula.InsertaBicho(pBicho, bAunqueNoQuepa);
			}
			else
			{
				this.m_pCuadricula.InsertaEnCoordenadas(pBicho, CoordX, CoordY, false);
			}
		}
		if (this.m_pCompor != null)
		{
			// Weight is added in grams on every insert, including those that took no grid place.
			this.m_pCompor.IncrementaPesoAcarreado(pBicho.GetPesoEnGramos());
		}
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_RIFLEFRANCO)
		{
			// A TPB_RIFLEFRANCO lights the "fusil" node only when this bicho's token maps to
			// ID_FRANCOTIRADOR or ID_NATACHA.
			IdAliado.Val idAliadoPorToken = IdAliado.GetIdAliadoPorToken(this.GetToken());
			if (idAliadoPorToken == IdAliado.Val.ID_FRANCOTIRADOR || idAliadoPorToken == IdAliado.Val.ID_NATACHA)
			{
				this.Anim_EnciendeNodo("fusil");
			}
		}
	}
}
