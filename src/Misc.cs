/*
 * Static helpers that answer whether creatures (CBicho), dummies and positions share one map, and
 * that derive positions next to walls or relative to points using the map's line traces. Other
 * helpers snap destinations onto sectors valid for a creature, attach or detach a creature's dummy
 * at a window or door, and resolve scenario descriptors through their parent. Most of the file
 * drives camera transitions when a creature transfers, submerges or peeks through and leaves
 * windows, doors, ladders, ladder accesses and hooks. Those handlers take the current viewer
 * rotation from GetGiroVisorActual, add a GetAnguloTransformador offset, and call TransicionCamara
 * only when TestBichoEsElActivo passes. That test can itself change the multi-selection
 * interface's state.
 */
using System;
using UnityEngine;
using UnityEngine.Rendering.PostProcessing;

public partial class Misc
{
	/// <summary>
	/// True only when both sectors are non-null and their GetMapa results compare equal; a null on
	/// either side gives false rather than an exception.
	/// </summary>
	public static bool CompruebaSectoresPertenecenAlMismoEscenario(TSector pSector1, TSector pSector2)
	{
		return pSector1 != null && pSector2 != null && pSector1.GetMapa() == pSector2.GetMapa();
	}

	/// <summary>
	/// A null pSector in either descriptor yields false, but the descriptors themselves are
	/// dereferenced without a check.
	/// </summary>
	public static bool CompruebaPosicionesPertenecenAlMismoEscenario(TDescriptorPosicion DescPos1, TDescriptorPosicion DescPos2)
	{
		return Misc.CompruebaSectoresPertenecenAlMismoEscenario(DescPos1.pSector, DescPos2.pSector);
	}

	public static bool CompruebaPosicionEnEscenarioDeBicho(CBicho pBicho, TDescriptorPosicion DescPos)
	{
		return pBicho != null && Misc.CompruebaSectoresPertenecenAlMismoEscenario(pBicho.GetSector(), DescPos.pSector);
	}

	public static bool CompruebaPosicionEnEscenarioDeDummy(CDummy pDummy, TDescriptorPosicion DescPos)
	{
		return pDummy != null && Misc.CompruebaSectoresPertenecenAlMismoEscenario(pDummy.GetSector(), DescPos.pSector);
	}

	/// <summary>
	/// A creature inside another one (GetBichoHabitaculoEnElQueEsta non-null) is judged by its
	/// container's sector, so a passenger counts as being wherever its container is.
	/// </summary>
	public static bool CompruebaBichoEnEscenarioDeBicho(CBicho pBicho1, CBicho pBicho2)
	{
		if (pBicho1 == null || pBicho2 == null)
		{
			return false;
		}
		TSector pSector = pBicho1.GetSector();
		if (pBicho1.GetBichoHabitaculoEnElQueEsta() != null)
		{
			pSector = pBicho1.GetBichoHabitaculoEnElQueEsta().GetSector();
		}
		TSector pSector2 = pBicho2.GetSector();
		if (pBicho2.GetBichoHabitaculoEnElQueEsta() != null)
		{
			pSector2 = pBicho2.GetBichoHabitaculoEnElQueEsta().GetSector();
		}
		return pBicho1 != null && pBicho2 != null && Misc.CompruebaSectoresPertenecenAlMismoEscenario(pSector, pSector2);
	}

	/// <summary>
	/// Unlike the creature-to-creature check, no container substitution is done here; the
	/// creature's own sector is used as is.
	/// </summary>
	public static bool CompruebaBichoEnEscenarioDeDummy(CDummy pDummy, CBicho pBicho)
	{
		return pBicho != null && pDummy != null && Misc.CompruebaSectoresPertenecenAlMismoEscenario(pBicho.GetSector(), pDummy.GetSector());
	}

	/// <summary>
	/// Projects _vOrig onto the wall segment, clamps the foot to the segment, then moves _fDist
	/// along the wall's left-hand normal (-dy, dx) and traces from the foot to that point. Example:
	/// wall (0,0)-&gt;(10,0), origin (3,5), _fDist 2: distm 0.3, foot (3,0), normal (0,1), target
	/// (3,2). The side is fixed by the wall's direction and does not depend on which side _vOrig
	/// lies. Returns whether the trace reported a destination sector.
	/// </summary>
	public static bool CalcPuntoSeparadoDePared(TVector3 _vOrig, TPared _pPared, float _fDist, TTipoMovilidad _TipoMovilidad, ref TVector3 _vDestPos, ref TSector _ppDestSec, CFlagYVal _pFlagsExtraTest = null)
	{
		TVector2 coordInicial = _pPared.GetCoordInicial();
		TVector2 coordFinal = _pPared.GetCoordFinal();
		float vParedX = coordFinal.x - coordInicial.x;
		float vParedY = coordFinal.y - coordInicial.y;
		float distm = 0f;
		float distLinea = 0f;
		Geometry.geom2d_project_point_on_line(_vOrig.x, _vOrig.y, coordInicial.x, coordInicial.y, vParedX, vParedY, ref distm, ref distLinea);
		// distm is a fraction of the wall vector; clamping to [0,1] keeps the foot on the segment
		// when the origin projects past either end.
		if (distm < 0f)
		{
			distm = 0f;
		}
		if (distm > 1f)
		{
			distm = 1f;
		}
		TVector3 posPie;
		posPie = default(TVector3);
		posPie.x = coordInicial.x + distm * vParedX;
		posPie.y = coordInicial.y + distm * vParedY;
		// The foot is adjusted by TiraHaciaCentroide against the wall's own sector before its
		// height is read from that same sector.
		DefsMotores.TiraHaciaCentroide(ref posPie, _pPared.pSector);
		posPie.z = _pPared.pSector.GetAltura(posPie.x, posPie.y);
		TVector2 vDesplazamiento;
		vDesplazamiento = default(TVector2);
		// Rotating the wall direction by 90 degrees gives the perpendicular used for the offset;
		// it is normalised and then scaled so its length is exactly _fDist.
		vDesplazamiento.x = -vParedY;
		vDesplazamiento.y = vParedX;
		GlobalMembers.NormalizeVector(ref vDesplazamiento);
		GlobalMembers.ScaleVector(ref vDesplazamiento, vDesplazamiento, _fDist);
		_vDestPos.x = posPie.x + vDesplazamiento.x;
		_vDestPos.y = posPie.y + vDesplazamiento.y;
		_vDestPos.z = posPie.z;
		// _vDestPos is both the trace target and an output ref, so the candidate point is replaced
		// by whatever the trace writes back. Success is judged only by the sector it reports.
		_pPared.pSector.GetMapa().TraceLineMoveConMovilidadYEsquivables(posPie, _vDestPos, _pPared.pSector, _TipoMovilidad, ref _ppDestSec, ref _vDestPos, _pFlagsExtraTest, null);
		return _ppDestSec != null;
	}

	/// <summary>
	/// Linear scan that returns the first wall whose pOtroSector is pElOtroSector, or null when
	/// none matches. A null pElOtroSector never matches, because walls with no neighbour are
	/// skipped. The loop stops on the first hit and reads at most GetNumParedes entries of the
	/// array.
	/// </summary>
	public static TPared DameLaParedDelSectorQueLindaConElOtroSector(TSector pSectorQueContienePared, TSector pElOtroSector)
	{
		TPared result = null;
		int numRestantes = pSectorQueContienePared.GetNumParedes();
		TPared[] paredes = pSectorQueContienePared.GetParedes();
		int i = 0;
		while (numRestantes > 0 && result == null)
		{
			if (paredes[i].pOtroSector != null && paredes[i].pOtroSector == pElOtroSector)
			{
				result = paredes[i];
			}
			i++;
			numRestantes--;
		}
		return result;
	}

	/// <summary>
	/// Only the x and y of the difference feed the angle, so a height gap between the two creatures
	/// does not change the heading passed to Gira.
	/// </summary>
	public static void EncaraHacia(CBicho pBichoAEncarar, CBicho pBichoHacia)
	{
		TVector3 vDireccion;
		vDireccion = default(TVector3);
		GlobalMembers.SubVector(ref vDireccion, pBichoHacia.GetPos(), pBichoAEncarar.GetPos());
		TAngulo angDireccion;
		angDireccion = default(TAngulo);
		angDireccion.SetFromVector(vDireccion.x, vDireccion.y);
		pBichoAEncarar.GetMotor().Gira(angDireccion);
	}

	/// <summary>
	/// The threshold is applied to whatever Dist2DescPos returns; values up to and including 25
	/// count as the same position.
	/// </summary>
	public static bool SonPosicionesEquivalentes(TDescriptorPosicion DescPos1, TDescriptorPosicion DescPos2)
	{
		return Misc.Dist2DescPos(DescPos1, DescPos2) <= 25f;
	}

	/// <summary>
	/// These three overloads just pick the target's position and forward it with the same margin to
	/// the shared facing check.
	/// </summary>
	public static bool CompruebaEstaEncaradoATargetVisto(CBicho pBichoAEncarar, CTargetVisto pTargetVistoHacia, float AnguloMargen)
	{
		return Misc.CompruebaEstaEncaradoAPosicion(pBichoAEncarar, pTargetVistoHacia.GetDescPos().Posicion, AnguloMargen);
	}

	public static bool CompruebaEstaEncaradoABicho(CBicho pBichoAEncarar, CBicho pBichoHacia, float AnguloMargen)
	{
		return Misc.CompruebaEstaEncaradoAPosicion(pBichoAEncarar, pBichoHacia.GetPos(), AnguloMargen);
	}

	public static bool CompruebaEstaEncaradoADummy(CBicho pBichoAEncarar, CDummy pDummyHacia, float AnguloMargen)
	{
		return Misc.CompruebaEstaEncaradoAPosicion(pBichoAEncarar, pDummyHacia.GetPos(), AnguloMargen);
	}

	/// <summary>
	/// While the creature is looking through a window the test is made from its dummy; otherwise it
	/// is made from the creature itself. CompruebaEstaMirandoPorVentana is evaluated once per
	/// branch.
	/// </summary>
	public static bool CompruebaEstaEncaradoAPosicion(CBicho pBichoAEncarar, TDescriptorPosicion DescPos, TAngulo AngMargen)
	{
		return (pBichoAEncarar.CompruebaEstaMirandoPorVentana() && Misc.CompruebaDummyEncaradoAPosicion(pBichoAEncarar.GetDummy(), DescPos, AngMargen)) || (!pBichoAEncarar.CompruebaEstaMirandoPorVentana() && Misc.CompruebaBichoEncaradoAPosicion(pBichoAEncarar, DescPos, AngMargen));
	}

	/// <summary>
	/// A dummy is routed to its owning creature, so the window test above still decides whether the
	/// dummy or the creature is measured.
	/// </summary>
	public static bool CompruebaEstaEncaradoAPosicion(CDummy pDummyAEncarar, TDescriptorPosicion DescPos, TAngulo AngMargen)
	{
		return Misc.CompruebaEstaEncaradoAPosicion(pDummyAEncarar.GetBicho(), DescPos, AngMargen);
	}

	/// <summary>
	/// Adds Angulo to AngDest and steps fDistDest from DescPos along that heading in the xy plane,
	/// keeping DescPos's height. Example: Angulo 90 degrees, AngDest 0, distance 100 gives an
	/// offset of (0,100,0). If the trace is blocked, the point is pulled back one unit toward the
	/// origin. The sector is always the one the trace reported.
	/// </summary>
	public static TDescriptorPosicion CalculaPosRespecto(TDescriptorPosicion DescPos, TAngulo Angulo, float fDistDest, TAngulo AngDest)
	{
		TDescriptorPosicion descPosResultado = new TDescriptorPosicion();
		TVector3 vRetroceso;
		vRetroceso = default(TVector3);
		AngDest.SetSuma(AngDest, Angulo);
		// The z component is 0, so scaling leaves the result at the origin's height.
		descPosResultado.Posicion = new TVector3(AngDest.Cos(), AngDest.Sin(), 0f);
		GlobalMembers.AddScaledVector(ref descPosResultado.Posicion, DescPos.Posicion, descPosResultado.Posicion, fDistDest);
		CMapa mapa = DescPos.pSector.GetMapa();
		TSector pSectorRes = null;
		if (!mapa.TraceLineMove(DescPos.Posicion, descPosResultado.Posicion, DescPos.pSector, 10f, 10f, ref pSectorRes, ref descPosResultado.Posicion))
		{
			GlobalMembers.SubVector(ref vRetroceso, descPosResultado.Posicion, DescPos.Posicion);
			GlobalMembers.NormalizeVector(ref vRetroceso);
			GlobalMembers.ScaleVector(ref vRetroceso, vRetroceso, 1f);
			GlobalMembers.SubVector(ref descPosResultado.Posicion, descPosResultado.Posicion, vRetroceso);
		}
		descPosResultado.pSector = pSectorRes;
		return descPosResultado;
	}

	/// <summary>
	/// Extends the line from origin through destination by fDistMasAlla past the destination.
	/// Example: (0,0) -&gt; (10,0) with 5 gives (15,0). Height is re-sampled from the sector found
	/// at that point, searching above when none contains it. A trace from the destination then
	/// validates the point.
	/// </summary>
	public static TDescriptorPosicion CalcPosRespectoMasAllaDePunto(TDescriptorPosicion DescPosOrig, TDescriptorPosicion DescPosDest, float fDistMasAlla)
	{
		TDescriptorPosicion descPosResultado = new TDescriptorPosicion();
		TVector3 vDireccion;
		vDireccion = default(TVector3);
		GlobalMembers.SubVector(ref vDireccion, DescPosDest.Posicion, DescPosOrig.Posicion);
		GlobalMembers.NormalizeVector(ref vDireccion);
		GlobalMembers.AddScaledVector(ref descPosResultado.Posicion, DescPosDest.Posicion, vDireccion, fDistMasAlla);
		CMapa mapa = DescPosDest.pSector.GetMapa();
		TSector tSectorPunto = mapa.FindSector3D(descPosResultado.Posicion);
		if (tSectorPunto == null)
		{
			tSectorPunto = mapa.FindSector3DPorEncima(descPosResultado.Posicion);
		}
		if (tSectorPunto != null)
		{
			descPosResultado.Posicion.z = tSectorPunto.GetAltura(descPosResultado.Posicion);
		}
		TSector tSectorFinal = null;
		// On a blocked trace the point is pulled one unit back toward DescPosDest, and its sector
		// and height are looked up again. On success, the sector comes from the trace.
		if (!mapa.TraceLineMove(DescPosDest.Posicion, descPosResultado.Posicion, DescPosDest.pSector, 10f, 10f, ref tSectorFinal, ref descPosResultado.Posicion))
		{
			TVector3 vRetroceso;
			vRetroceso = default(TVector3);
			GlobalMembers.SubVector(ref vRetroceso, DescPosDest.Posicion, descPosResultado.Posicion);
			GlobalMembers.NormalizeVector(ref vRetroceso);
			GlobalMembers.AddScaledVector(ref descPosResultado.Posicion, descPosResultado.Posicion, vRetroceso, 1f);
			tSectorFinal = mapa.FindSector3D(descPosResultado.Posicion);
			if (tSectorFinal == null)
			{
				tSectorFinal = mapa.FindSector3DPorEncima(descPosResultado.Posicion);
			}
			if (tSectorFinal != null)
			{
				descPosResultado.Posicion.z = tSectorFinal.GetAltura(descPosResultado.Posicion);
			}
		}
		descPosResultado.pSector = tSectorFinal;
		return descPosResultado;
	}

	/// <summary>
	/// Uses the destination unchanged when its sector is valid for the creature under TMOV_ALIADO
	/// with no flags; otherwise it asks CSEC for the nearest valid point. A null destination
	/// sector, or no valid point, returns false and leaves DescPosCalc unwritten.
	/// </summary>
	public static bool CalculaBuenDestino(TDescriptorPosicion DescPosCalc, TDescriptorPosicion DescPosDest, CBicho pBicho)
	{
		bool result = false;
		if (DescPosDest.pSector != null)
		{
			if (CSEC.SectorEsValido(DescPosDest.pSector, pBicho, TTipoMovilidad.TMOV_ALIADO, 0U))
			{
				DescPosCalc.Posicion = DescPosDest.Posicion;
				DescPosCalc.pSector = DescPosDest.pSector;
				result = true;
			}
			else
			{
				TSector pSectorRes = null;
				TVector3 posValida = default(TVector3);
				if (CSEC.PuntoValidoMasCercano(DescPosDest.Posicion, DescPosDest.pSector, pBicho, ref pSectorRes, ref posValida, TTipoMovilidad.TMOV_ALIADO, 0U))
				{
					DescPosCalc.Posicion = posValida;
					DescPosCalc.pSector = pSectorRes;
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same two-step choice as CalculaBuenDestino, but with the caller's mobility type and movement
	/// flags instead of TMOV_ALIADO and 0.
	/// </summary>
	public static bool CalculaBuenDestinoConMovilidadYFlags(TDescriptorPosicion DescPosCalc, TDescriptorPosicion DescPosDest, CBicho pBicho, TTipoMovilidad Movilidad, uint FlagsMovimiento)
	{
		bool result = false;
		if (DescPosDest.pSector != null)
		{
			if (CSEC.SectorEsValido(DescPosDest.pSector, pBicho, Movilidad, FlagsMovimiento))
			{
				DescPosCalc.Posicion = DescPosDest.Posicion;
				DescPosCalc.pSector = DescPosDest.pSector;
				result = true;
			}
			else
			{
				TSector pSectorRes = null;
				TVector3 posValida = default(TVector3);
				if (CSEC.PuntoValidoMasCercano(DescPosDest.Posicion, DescPosDest.pSector, pBicho, ref pSectorRes, ref posValida, Movilidad, FlagsMovimiento))
				{
					DescPosCalc.Posicion = posValida;
					DescPosCalc.pSector = pSectorRes;
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns 0 on success and 1 when the creature, its dummy or the transfer is missing, or when
	/// the transfer's special info is null or not IsOk. Steps run in order: reposition the dummy at
	/// the window, activate it in the world, set cursor flag 512 for soldiers, then add the window
	/// mask. The cast throws if GetInfoEspecial holds a different type.
	/// </summary>
	public static int PonDummyEnVentana(CBicho pBicho, CBicho pBichoTransfer)
	{
		int result = 0;
		if (pBicho == null || pBicho.GetDummy() == null || pBichoTransfer == null)
		{
			result = 1;
		}
		if (result == 0)
		{
			TInfoVentana tinfoVentana = (TInfoVentana)pBichoTransfer.GetInfoEspecial();
			if (tinfoVentana == null || !tinfoVentana.IsOk())
			{
				result = 1;
			}
			if (result == 0)
			{
				pBicho.GetDummy().ReposicionaEnVentana(tinfoVentana);
				Globals.g_pMundo.ActivaDummy(pBicho.GetDummy());
				if (pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO)
				{
					pBicho.GetFlagsCursor().Set(512U);
				}
				pBicho.GetDummy().AddWindowMask(tinfoVentana);
			}
		}
		return result;
	}

	/// <summary>
	/// Undoes PonDummyEnVentana: hides and deactivates the dummy and clears flag 512 for soldiers.
	/// The window mask is removed only when the dummy has an AbiInstance. The creature and its
	/// dummy must be non-null.
	/// </summary>
	public static void QuitaDummyDeVentana(CBicho pBicho)
	{
		pBicho.GetDummy().SetInvisible();
		Globals.g_pMundo.DesactivaDummy(pBicho.GetDummy());
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO)
		{
			pBicho.GetFlagsCursor().Clear(512U);
		}
		AbiInstance abiInstance = pBicho.GetDummy().GetAbiInstance();
		if (abiInstance != null)
		{
			abiInstance.RemoveWindowMask();
		}
	}

	/// <summary>
	/// Door counterpart of PonDummyEnVentana with the same 0/1 result codes; no mask is added here.
	/// </summary>
	public static int PonDummyEnPuerta(CBicho pBicho, CBicho pBichoTransfer)
	{
		int result = 0;
		if (pBicho == null || pBicho.GetDummy() == null || pBichoTransfer == null)
		{
			result = 1;
		}
		if (result == 0)
		{
			TInfoPuerta tinfoPuerta = (TInfoPuerta)pBichoTransfer.GetInfoEspecial();
			if (tinfoPuerta == null || !tinfoPuerta.IsOk())
			{
				result = 1;
			}
			if (result == 0)
			{
				pBicho.GetDummy().ReposicionaEnPuerta(tinfoPuerta);
				Globals.g_pMundo.ActivaDummy(pBicho.GetDummy());
				if (pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO)
				{
					pBicho.GetFlagsCursor().Set(512U);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Undoes PonDummyEnPuerta; the creature and its dummy must be non-null.
	/// </summary>
	public static void QuitaDummyDePuerta(CBicho pBicho)
	{
		pBicho.GetDummy().SetInvisible();
		Globals.g_pMundo.DesactivaDummy(pBicho.GetDummy());
		if (pBicho.GetTipoBicho() == TipoBicho.TPB_SOLDADO)
		{
			pBicho.GetFlagsCursor().Clear(512U);
		}
	}

	/// <summary>
	/// A creature is selectable only if its side may be controlled. It must then pass one of three
	/// checks, tried in order: distance checks are switched off globally or by game info; cursor
	/// flag 128 is set; or allies are within 50000 according to CompruebaHayAliadosCerca.
	/// </summary>
	public static bool CompruebaAliadoScriptEsSeleccionable(CBicho pAliadoScript)
	{
		bool result = false;
		if (Globals.g_pInfoJuegoParticular.PuedoControlarBichosDeBando(pAliadoScript.GetTipoBando()))
		{
			if (Globals.g_pJuego.IsControlaSinChequeoDistancia() || Globals.g_pInfoJuegoParticular.ControlarChusmaSinLimiteDistancia())
			{
				result = true;
			}
			else if (pAliadoScript.GetFlagsCursor().IsSet(128U))
			{
				result = true;
			}
			else
			{
				result = Misc.CompruebaHayAliadosCerca(pAliadoScript, 50000f, false);
			}
		}
		return result;
	}

	public static CDescEscenario GetDescEscenario(int iEscenario)
	{
		return Globals.g_pMundo.GetDescEscenario(iEscenario);
	}

	/// <summary>
	/// Resolves a single level of parent before testing, so a child scenario is judged by its
	/// parent. Returns null when the resolved descriptor is not 2D. The next three lookups follow
	/// the same pattern with other tests.
	/// </summary>
	public static CDescEscenario GetDescEscenarioSiEs2D(int iEscenario)
	{
		CDescEscenario descEscenario = Misc.GetDescEscenario(iEscenario);
		if (descEscenario.GetTieneEscenarioPadre())
		{
			descEscenario = Misc.GetDescEscenario((int)descEscenario.GetIndiceEscenarioPadre());
		}
		if (!descEscenario.Is2D())
		{
			return null;
		}
		return descEscenario;
	}

	public static CDescEscenario GetDescEscenarioSiEs3D(int iEscenario)
	{
		CDescEscenario descEscenario = Misc.GetDescEscenario(iEscenario);
		if (descEscenario.GetTieneEscenarioPadre())
		{
			descEscenario = Misc.GetDescEscenario((int)descEscenario.GetIndiceEscenarioPadre());
		}
		if (!descEscenario.Is3D())
		{
			return null;
		}
		return descEscenario;
	}

	public static CDescEscenario GetDescEscenarioSiNOEsMirarEnSubjetiva(int iEscenario)
	{
		CDescEscenario descEscenario = Misc.GetDescEscenario(iEscenario);
		if (descEscenario.GetTieneEscenarioPadre())
		{
			descEscenario = Misc.GetDescEscenario((int)descEscenario.GetIndiceEscenarioPadre());
		}
		if (descEscenario.MirarConCamaraSubjetiva())
		{
			return null;
		}
		return descEscenario;
	}

	public static CDescEscenario GetDescEscenarioSiEsMirarEnSubjetiva(int iEscenario)
	{
		CDescEscenario descEscenario = Misc.GetDescEscenario(iEscenario);
		if (descEscenario.GetTieneEscenarioPadre())
		{
			descEscenario = Misc.GetDescEscenario((int)descEscenario.GetIndiceEscenarioPadre());
		}
		if (!descEscenario.MirarConCamaraSubjetiva())
		{
			return null;
		}
		return descEscenario;
	}

	/// <summary>
	/// Prefers the active sub-interface when it belongs to the creature and otherwise searches the
	/// supra-interface by creature; the result may still be null.
	/// </summary>
	public static CSubInterfaz GetSubInterfaz(CBicho pBicho)
	{
		CSubInterfaz subInterfazSiEsElActivo = Misc.GetSubInterfazSiEsElActivo(pBicho);
		if (subInterfazSiEsElActivo == null)
		{
			subInterfazSiEsElActivo = Globals.g_pJuego.GetSupraInterfaz().BuscaSubInterfazPorBicho(pBicho);
		}
		return subInterfazSiEsElActivo;
	}

	/// <summary>
	/// Returns null for a null creature, when there is no active sub-interface, or when the active
	/// one belongs to another creature.
	/// </summary>
	public static CSubInterfaz GetSubInterfazSiEsElActivo(CBicho pBicho)
	{
		CSubInterfaz subInterfazActivo = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo();
		if (pBicho == null || subInterfazActivo == null || pBicho != subInterfazActivo.GetBicho())
		{
			return null;
		}
		return subInterfazActivo;
	}

	public static bool TestBichoEnMismoEscenarioQueVisorSel(CBicho pBicho)
	{
		return Misc.TestPosicionEnMismoEscenarioQueVisorSel(pBicho.GetDescPos_INSTANCE());
	}

	/// <summary>
	/// In single mode the creature is active when it owns the active sub-interface. In multiple
	/// mode it must be selected, and the stored commanding creature must be unset or be this one. A
	/// success then records this creature and its m_nEscenario as the commanding one. So this query
	/// mutates state, and later calls for other selected creatures fail until that record changes.
	/// </summary>
	public static bool TestBichoEsElActivo(CBicho pBicho)
	{
		bool result = false;
		if (pBicho != null)
		{
			if (!Globals.g_pJuego.GetSupraInterfaz().ElSubInterfazActivoEsMultiple())
			{
				result = (Misc.GetSubInterfazSiEsElActivo(pBicho) != null);
			}
			else
			{
				CSubInterfazMultiple subInterfazMultiple = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();
				if (subInterfazMultiple != null && subInterfazMultiple.CompruebaEstaSeleccionado(pBicho))
				{
					CBicho pBichoRequisito = subInterfazMultiple.GetBichoQueMandaEnCambioDeCamara();
					result = (pBichoRequisito == null || pBicho == pBichoRequisito);
				}
				else
				{
					result = false;
				}
				if (result)
				{
					subInterfazMultiple.SetBichoQueMandaEnCambioDeCamara(pBicho, pBicho.m_nEscenario);
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Computes where the camera comes from and how its rotation changes when pBicho passes through
	/// pTransfer. Windows and doors take the exit angle from the sibling transfer and may force a
	/// camera angle. Ladder accesses use the creature's reverse heading. The transition runs only
	/// for the active creature.
	/// </summary>
	public static void GestionaCamaraAlTransferir(CBicho pBicho, CBicho pTransfer, bool bDesdeAsomado = false)
	{
		TAngulo giroActual = pTransfer.GetAngulo();
		TAngulo angGiro = Misc.GetGiroVisorActual();
		TAngulo angulo = pBicho.GetAngulo();
		bool forzaAnguloCamara = false;
		TAngulo anguloForzado;
		anguloForzado = default(TAngulo);
		anguloForzado.SetZero();
		// The camera start defaults to the transfer's descriptor. When coming from a peek into a
		// non-subjective scenario, it is replaced by the creature's own position and the rotation
		// offset is skipped.
		TDescriptorPosicion descPosCam = pTransfer.GetDescPos_INSTANCE();
		bool isPlayerDisplayingEscenario = false;
		if (bDesdeAsomado)
		{
			TSector sector = pBicho.GetSector();
			// A creature with no sector of its own falls back to the sector of the creature
			// containing it.
			if (sector == null && pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				sector = pBicho.GetBichoHabitaculoEnElQueEsta().GetSector();
			}
			if (Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(sector)) != null)
			{
				descPosCam.CopyFrom(pBicho.GetDescPos_INSTANCE());
				isPlayerDisplayingEscenario = true;
			}
		}
		if (pTransfer != null)
		{
			switch (pTransfer.GetTipoBicho())
			{
			case TipoBicho.TPB_VENTANA:
				angulo.CopyFrom(Misc.GetAnguloDeTransferHermanoDeVentana(pTransfer));
				forzaAnguloCamara = Misc.GetAnguloForzadoDeVentanaSiTiene(pTransfer, ref anguloForzado);
				break;
			case TipoBicho.TPB_PUERTA:
				angulo.CopyFrom(Misc.GetAnguloDeTransferHermanoDePuerta(pTransfer));
				forzaAnguloCamara = Misc.GetAnguloForzadoDePuertaSiTiene(pTransfer, ref anguloForzado);
				break;
			case TipoBicho.TPB_ACCESOESCALA:
				angulo.SetSuma(pBicho.GetAngulo(), TAngulo.c_180_Ang);
				break;
			default:
				break;
			}
		}
		if (!isPlayerDisplayingEscenario)
		{
			angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(giroActual, angulo));
		}
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			// The camera counts as the player's moving camera only when the selected world viewer
			// contains the start point.
			bool moving_player_camera = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().Contains(descPosCam.Posicion);
			Misc.TransicionCamara(descPosCam, pBicho.GetDescPos_INSTANCE(), angGiro, pBicho.GetAngulo(), pTransfer, moving_player_camera, false, forzaAnguloCamara, anguloForzado);
		}
	}

	/// <summary>
	/// By default the current viewer rotation is kept. When the last transfer passed has an
	/// autotransfer sector with info, the rotation restarts from AngOrig and adds the offset from
	/// the reversed origin angle to the destination angle. The camera travels from DescPosOrig to
	/// the creature, or to its container when it is inside one.
	/// </summary>
	public static void GestionaCamaraAlAutotransferir(CBicho pBicho, TDescriptorPosicion DescPosOrig, TAngulo AngOrig)
	{
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			TAngulo angGiro = Misc.GetGiroVisorActual();
			TElementoTransfer ultimoElementoTransferPasado = pBicho.GetUltimoElementoTransferPasado();
			if (ultimoElementoTransferPasado != null && ultimoElementoTransferPasado.pSectorAutoTransfer != null)
			{
				CAutoTransfers.TATInfo autoTransferInfo = Globals.g_pMundo.GetAutoTransferInfo(ultimoElementoTransferPasado.pSectorAutoTransfer);
				if (autoTransferInfo != null)
				{
					angGiro.CopyFrom(AngOrig);
					TAngulo angOrigen = autoTransferInfo.GetAnguloOrigen();
					angOrigen.SetSuma(angOrigen, TAngulo.c_180_Ang);
					angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angOrigen, autoTransferInfo.GetAnguloDestino()));
				}
			}
			TDescriptorPosicion pPosOrig = pBicho.GetpDescPos();
			if (pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			{
				pPosOrig = pBicho.GetBichoHabitaculoEnElQueEsta().GetpDescPos();
			}
			Misc.TransicionCamara(DescPosOrig, pPosOrig, angGiro, pBicho.GetAngulo(), null, true, true, false);
		}
	}

	/// <summary>
	/// Moves the camera from DescPosOrig to the creature's current position with the viewer
	/// rotation unchanged, only for the active creature.
	/// </summary>
	public static void GestionaCamaraAlSumergir(CBicho pBicho, TDescriptorPosicion DescPosOrig, TAngulo AngOrig)
	{
		TAngulo angGiro = Misc.GetGiroVisorActual();
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			Misc.TransicionCamara(DescPosOrig, pBicho.GetDescPos_INSTANCE(), angGiro, pBicho.GetAngulo(), null, true, true, false);
		}
	}

	/// <summary>
	/// Emerging is handled exactly like submerging.
	/// </summary>
	public static void GestionaCamaraAlEmerger(CBicho pBicho, TDescriptorPosicion DescPosOrig, TAngulo AngOrig)
	{
		Misc.GestionaCamaraAlSumergir(pBicho, DescPosOrig, AngOrig);
	}

	/// <summary>
	/// Rotation is offset by the turn from the transfer's angle to the creature's look angle
	/// through the window. The camera goes from the transfer to the point being looked at. The
	/// ladder, ladder-access and hook variants below follow the same pattern with their own look
	/// angle and point.
	/// </summary>
	public static void GestionaCamaraAlAsomarAVentana(CBicho pBicho, CBicho pTransfer)
	{
		TAngulo angulo = pTransfer.GetAngulo();
		TAngulo angGiro = Misc.GetGiroVisorActual();
		angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pBicho.GetAnguloMirandoPorVentana()));
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			Misc.TransicionCamara(pTransfer.GetDescPos_INSTANCE(), pBicho.GetPosALaQueMiroPorVentana(), angGiro, pBicho.GetAnguloMirandoPorVentana(), pTransfer, false, true, false);
		}
	}

	public static void GestionaCamaraAlAsomarAPuerta(CBicho pBicho, CBicho pTransfer)
	{
		TAngulo angulo = pTransfer.GetAngulo();
		TAngulo angGiro = Misc.GetGiroVisorActual();
		angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pBicho.GetAnguloMirandoPorPuerta()));
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			Misc.TransicionCamara(pTransfer.GetDescPos_INSTANCE(), pBicho.GetPosALaQueMiroPorPuerta(), angGiro, pBicho.GetAnguloMirandoPorPuerta(), pTransfer, false, true, false);
		}
	}

	public static void GestionaCamaraAlAsomarAEscala(CBicho pBicho, CBicho pTransfer)
	{
		TAngulo angulo = pTransfer.GetAngulo();
		TAngulo angGiro = Misc.GetGiroVisorActual();
		angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pBicho.GetAnguloMirandoPorEscala()));
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			Misc.TransicionCamara(pTransfer.GetDescPos_INSTANCE(), pBicho.GetPosALaQueMiroPorEscala(), angGiro, pBicho.GetAnguloMirandoPorEscala(), pTransfer, false, true, false);
		}
	}

	public static void GestionaCamaraAlAsomarAAccesoEscala(CBicho pBicho, CBicho pTransfer)
	{
		TAngulo angulo = pTransfer.GetAngulo();
		TAngulo angGiro = Misc.GetGiroVisorActual();
		angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pBicho.GetAnguloMirandoPorAccesoEscala()));
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			Misc.TransicionCamara(pTransfer.GetDescPos_INSTANCE(), pBicho.GetPosALaQueMiroPorAccesoEscala(), angGiro, pBicho.GetAnguloMirandoPorAccesoEscala(), pTransfer, false, true, false);
		}
	}

	public static void GestionaCamaraAlAsomarAGancho(CBicho pBicho, CBicho pTransfer)
	{
		TAngulo angulo = pTransfer.GetAngulo();
		TAngulo angGiro = Misc.GetGiroVisorActual();
		angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pBicho.GetAnguloMirandoPorGancho()));
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			Misc.TransicionCamara(pTransfer.GetDescPos_INSTANCE(), pBicho.GetPosALaQueMiroPorGancho(), angGiro, pBicho.GetAnguloMirandoPorGancho(), pTransfer, false, true, false);
		}
	}

	/// <summary>
	/// If the selected viewer already shows the creature's scenario, the camera stays on the
	/// creature, keeps the current rotation and takes the transfer's angle. Otherwise it travels
	/// back from the looked-at point, with the rotation offset from the look angle to the
	/// transfer's angle.
	/// </summary>
	public static void GestionaCamaraAlDejarDeAsomarAVentana(CBicho pBicho, CBicho pTransfer)
	{
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == pBicho.m_nEscenario)
			{
				Misc.TransicionCamara(pBicho.GetDescPos_INSTANCE(), pBicho.GetDescPos_INSTANCE(), Misc.GetGiroVisorActual(), pTransfer.GetAngulo(), pTransfer, false, true, false);
				return;
			}
			TAngulo angulo = pBicho.GetAnguloMirandoPorVentana();
			TAngulo angGiro = Misc.GetGiroVisorActual();
			angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pTransfer.GetAngulo()));
			Misc.TransicionCamara(pBicho.GetPosALaQueMiroPorVentana(), pBicho.GetDescPos_INSTANCE(), angGiro, pTransfer.GetAngulo(), null, false, true, false);
		}
	}

	/// <summary>
	/// Unlike the window case, the rotation offset here starts from the sibling door transfer's
	/// angle rather than the creature's own look angle.
	/// </summary>
	public static void GestionaCamaraAlDejarDeAsomarAPuerta(CBicho pBicho, CBicho pTransfer)
	{
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == pBicho.m_nEscenario)
			{
				Misc.TransicionCamara(pBicho.GetDescPos_INSTANCE(), pBicho.GetDescPos_INSTANCE(), Misc.GetGiroVisorActual(), pTransfer.GetAngulo(), pTransfer, false, true, false);
				return;
			}
			TAngulo anguloDeTransferHermanoDePuerta = Misc.GetAnguloDeTransferHermanoDePuerta(pTransfer);
			TAngulo angGiro = Misc.GetGiroVisorActual();
			angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(anguloDeTransferHermanoDePuerta, pTransfer.GetAngulo()));
			Misc.TransicionCamara(pBicho.GetPosALaQueMiroPorPuerta(), pBicho.GetDescPos_INSTANCE(), angGiro, pTransfer.GetAngulo(), null, false, true, false);
		}
	}

	public static void GestionaCamaraAlDejarDeAsomarAEscala(CBicho pBicho, CBicho pTransfer)
	{
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == pBicho.m_nEscenario)
			{
				Misc.TransicionCamara(pBicho.GetDescPos_INSTANCE(), pBicho.GetDescPos_INSTANCE(), Misc.GetGiroVisorActual(), pTransfer.GetAngulo(), pTransfer, false, true, false);
				return;
			}
			TAngulo angulo = pBicho.GetAnguloMirandoPorEscala();
			TAngulo angGiro = Misc.GetGiroVisorActual();
			angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pTransfer.GetAngulo()));
			Misc.TransicionCamara(pBicho.GetPosALaQueMiroPorEscala(), pBicho.GetDescPos_INSTANCE(), angGiro, pTransfer.GetAngulo(), null, false, true, false);
		}
	}

	public static void GestionaCamaraAlDejarDeAsomarAAccesoEscala(CBicho pBicho, CBicho pTransfer)
	{
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == pBicho.m_nEscenario)
			{
				Misc.TransicionCamara(pBicho.GetDescPos_INSTANCE(), pBicho.GetDescPos_INSTANCE(), Misc.GetGiroVisorActual(), pTransfer.GetAngulo(), pTransfer, false, true, false);
				return;
			}
			TAngulo angulo = pBicho.GetAnguloMirandoPorAccesoEscala();
			TAngulo angGiro = Misc.GetGiroVisorActual();
			angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pTransfer.GetAngulo()));
			Misc.TransicionCamara(pBicho.GetPosALaQueMiroPorAccesoEscala(), pBicho.GetDescPos_INSTANCE(), angGiro, pTransfer.GetAngulo(), null, false, true, false);
		}
	}

	public static void GestionaCamaraAlDejarDeAsomarAGancho(CBicho pBicho, CBicho pTransfer)
	{
		if (Misc.TestBichoEsElActivo(pBicho))
		{
			if (Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetEscenario() == pBicho.m_nEscenario)
			{
				Misc.TransicionCamara(pBicho.GetDescPos_INSTANCE(), pBicho.GetDescPos_INSTANCE(), Misc.GetGiroVisorActual(), pTransfer.GetAngulo(), pTransfer, false, true, false);
				return;
			}
			TAngulo angulo = pBicho.GetAnguloMirandoPorGancho();
			TAngulo angGiro = Misc.GetGiroVisorActual();
			angGiro.SetSuma(angGiro, Misc.GetAnguloTransformador(angulo, pTransfer.GetAngulo()));
			Misc.TransicionCamara(pBicho.GetPosALaQueMiroPorGancho(), pBicho.GetDescPos_INSTANCE(), angGiro, pTransfer.GetAngulo(), null, false, true, false);
		}
	}

	/// <summary>
	/// First tries CentraVisorEnPosicionYendo with the viewer's current rotation and inclination.
	/// If that returns false, fallbacks run in order and stop at the first centring that succeeds.
	/// The first retries with current angles when iAntSector (-1 means none) equals the target's
	/// parent-resolved scenario. The second uses the sub-interface's associated camera angles,
	/// given in degrees. The last always centres with angles picked for the scenario.
	/// </summary>
	public static void CentraCamaraEnBicho(CBicho pBicho, int iAntSector = -1)
	{
		TDescriptorPosicion tdescriptorPosicion = Misc.GetDescPosBichoParaCamara(pBicho);
		CVentanaVisorMundo ventanaVisorMundoSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
		TAngulo angGiro;
		angGiro = default(TAngulo);
		angGiro.Set(ventanaVisorMundoSeleccionado.GetGiro());
		TAngulo angInclinacion;
		angInclinacion = default(TAngulo);
		angInclinacion.Set(ventanaVisorMundoSeleccionado.GetInclinacion());
		if (!Misc.CentraVisorEnPosicionYendo(tdescriptorPosicion, angGiro, angInclinacion))
		{
			CSubInterfaz subInterfaz = Misc.GetSubInterfaz(pBicho);
			TInfoCamaraAsociada infoCamaraAsociada = null;
			if (subInterfaz != null)
			{
				infoCamaraAsociada = subInterfaz.GetInfoCamaraAsociada();
			}
			int escenarioAPartirDeSectorYCogePadreSiLoTiene = Misc.GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(tdescriptorPosicion.pSector);
			bool centrarEnBicho = true;
			if (centrarEnBicho && iAntSector != -1 && escenarioAPartirDeSectorYCogePadreSiLoTiene == iAntSector)
			{
				centrarEnBicho = !Misc.CentraVisorEnPosicion(pBicho.GetDescPos_INSTANCE(), tdescriptorPosicion, angGiro, angInclinacion, false, false);
			}
			if (centrarEnBicho && infoCamaraAsociada != null)
			{
				centrarEnBicho = !Misc.CentraVisorEnPosicion(pBicho.GetDescPos_INSTANCE(), tdescriptorPosicion, TAngulo.MakeAnguloGrados(infoCamaraAsociada.fGiro), TAngulo.MakeAnguloGrados(infoCamaraAsociada.fInclinacion), false, false);
			}
			if (centrarEnBicho)
			{
				// A non-subjective scenario gets angles computed for a 2D view of the position; a
				// subjective one gets predefined 3D angles. The final call passes true as its last
				// argument, unlike the earlier attempts.
				if (Misc.GetDescEscenarioSiNOEsMirarEnSubjetiva(tdescriptorPosicion.pSector.GetIndiceEscenario()) != null)
				{
					Misc.SeleccionaGiroEInclinacionDesdeDondeSeVeLaPosicionEnEscenario2D(tdescriptorPosicion, ref angGiro, ref angInclinacion);
				}
				else
				{
					Misc.SeleccionaGiroEInclinacionPredefinidosDesdeDondeSeVeLaPosicionEnEscenario3D(tdescriptorPosicion, ref angGiro, ref angInclinacion);
				}
				Misc.CentraVisorEnPosicion(pBicho.GetDescPos_INSTANCE(), tdescriptorPosicion, angGiro, angInclinacion, false, true);
			}
		}
	}
}
