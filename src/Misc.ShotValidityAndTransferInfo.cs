/*
 * Decides whether an allied controllable creature can hit a creature, a dummy or a map position
 * with each weapon, and adds checks on windows, doors, ladders and carried loads. Each
 * GetTipoDisparo overload classifies the shot from the ally's transfer pointers and from whether
 * it is looking through a window, then downgrades the shot to TDISP_NULO when the target is not in
 * the scene of the sibling window. Each Disparo*Valido method switches on that class and calls the
 * matching SHOOT test, using the range that AlcancesAliados gives for the ally's id. The window,
 * door and ladder getters return typed info only for live objects of the right type, and the
 * "operativa" variants add blocked and sealed checks. The carried-load helpers walk the creature's
 * towed list through a shared static iterator.
 */
using System;
using System.Runtime.CompilerServices;

public partial class Misc
{
	/// <summary>
	/// Counts a position as possibly visible in two cases. The first is when its sector's scene has
	/// a subjective-look descriptor. Otherwise Angulo must lie in the range that starts at AngGiro
	/// plus 180 and ends at AngGiro itself, which is half a turn.
	/// </summary>
	private static bool PosicionPotencialmenteVisible(TDescriptorPosicion DescPos, TAngulo Angulo, TAngulo AngGiro)
	{
		// A non-null descriptor is enough on its own, and the angle test is then skipped.
		bool bVisible = GetDescEscenarioSiEsMirarEnSubjetiva(DescPos.pSector.GetIndiceEscenario()) != null;
		if (!bVisible)
		{
			TAngulo AngFin = default(TAngulo);
			TAngulo AngInicio = default(TAngulo);
			// Adding the zero angle copies AngGiro into the struct, so the range ends exactly at
			// the turn angle.
			AngFin.SetSuma(AngGiro, TAngulo.c_ZeroAng);
			AngInicio.SetSuma(AngGiro, TAngulo.c_180_Ang);
			bVisible = Angulo.EstaEntreDosAngulos(AngInicio, AngFin);
		}
		return bVisible;
	}

	/// <summary>
	/// Returns the window paired with pVentana, or null when the creature has no special info. The
	/// explicit cast throws InvalidCastException if the special info is some other, non-window
	/// type.
	/// </summary>
	private static CBicho GetVentanaHermana(CBicho pVentana)
	{
		TInfoVentana tInfoVentana = (TInfoVentana)pVentana.GetInfoEspecial();
		if (tInfoVentana == null)
		{
			return null;
		}
		return tInfoVentana.GetHermano();
	}

	/// <summary>
	/// Picks the shot class by priority. A long-range transfer gives TDISP_A_DISTANCIA. An aiming
	/// transfer gives TDISP_POR_VENTANA when the ally is looking through a window and TDISP_VENTANA
	/// otherwise. With no transfer, looking through a window gives TDISP_A_OTRO_ESCENARIO, and
	/// anything else gives TDISP_NORMAL. pManejable must have non-null ally info, or the field
	/// reads throw.
	/// </summary>
	private static Misc.TTipoDisparo GetTipoDisparo(CBicho pBicho, CBicho pManejable)
	{
		pManejable.GetInfoAliado();
		// The long-range pointer is checked before the aiming one, so when both are set the result
		// is TDISP_A_DISTANCIA and only the long-range transfer's sibling is validated below.
		CBicho pTransfer = pManejable.GetInfoAliado().pTransferPorElQueApuntoADistancia;
		Misc.TTipoDisparo result;
		if (pTransfer != null)
		{
			result = Misc.TTipoDisparo.TDISP_A_DISTANCIA;
		}
		else
		{
			pTransfer = pManejable.GetInfoAliado().pTransferPorElQueApunto;
			if (pTransfer != null)
			{
				result = (pManejable.CompruebaEstaMirandoPorVentana() ? Misc.TTipoDisparo.TDISP_POR_VENTANA : Misc.TTipoDisparo.TDISP_VENTANA);
			}
			else if (pManejable.CompruebaEstaMirandoPorVentana())
			{
				result = Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO;
			}
			else
			{
				result = Misc.TTipoDisparo.TDISP_NORMAL;
				// Clearing pTransfer skips the sibling-scene check below, because a normal shot has
				// no window to validate.
				pTransfer = null;
			}
		}
		// Runs only for the classes that came from a transfer. The target must be in the scene of
		// that transfer's sibling window. If it is not, the class becomes TDISP_NULO and every
		// weapon validator rejects it.
		if (pTransfer != null && !CompruebaBichoEnEscenarioDeBicho(GetVentanaHermana(pTransfer), pBicho))
		{
			result = Misc.TTipoDisparo.TDISP_NULO;
		}
		return result;
	}

	/// <summary>
	/// Same priority as the creature overload, but it has no long-range branch, so it never returns
	/// TDISP_A_DISTANCIA. The rifle's long-range case therefore cannot be reached for dummies.
	/// </summary>
	private static Misc.TTipoDisparo GetTipoDisparo(CDummy pDummy, CBicho pManejable)
	{
		pManejable.GetInfoAliado();
		CBicho pTransfer = pManejable.GetInfoAliado().pTransferPorElQueApunto;
		Misc.TTipoDisparo result;
		if (pTransfer != null)
		{
			result = (pManejable.CompruebaEstaMirandoPorVentana() ? Misc.TTipoDisparo.TDISP_POR_VENTANA : Misc.TTipoDisparo.TDISP_VENTANA);
		}
		else if (pManejable.CompruebaEstaMirandoPorVentana())
		{
			result = Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO;
		}
		else
		{
			result = Misc.TTipoDisparo.TDISP_NORMAL;
			pTransfer = null;
		}
		// The argument order differs from the creature case: the dummy comes first and the sibling
		// window second.
		if (pTransfer != null && !CompruebaBichoEnEscenarioDeDummy(pDummy, GetVentanaHermana(pTransfer)))
		{
			result = Misc.TTipoDisparo.TDISP_NULO;
		}
		return result;
	}

	/// <summary>
	/// Same classification as the creature overload, including the long-range transfer. The final
	/// scene check tests the position descriptor against the sibling window's scene.
	/// </summary>
	private static Misc.TTipoDisparo GetTipoDisparo(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		pManejable.GetInfoAliado();
		CBicho pTransfer = pManejable.GetInfoAliado().pTransferPorElQueApuntoADistancia;
		Misc.TTipoDisparo result;
		if (pTransfer != null)
		{
			result = Misc.TTipoDisparo.TDISP_A_DISTANCIA;
		}
		else
		{
			pTransfer = pManejable.GetInfoAliado().pTransferPorElQueApunto;
			if (pTransfer != null)
			{
				result = (pManejable.CompruebaEstaMirandoPorVentana() ? Misc.TTipoDisparo.TDISP_POR_VENTANA : Misc.TTipoDisparo.TDISP_VENTANA);
			}
			else if (pManejable.CompruebaEstaMirandoPorVentana())
			{
				result = Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO;
			}
			else
			{
				result = Misc.TTipoDisparo.TDISP_NORMAL;
				pTransfer = null;
			}
		}
		if (pTransfer != null && !CompruebaPosicionEnEscenarioDeBicho(GetVentanaHermana(pTransfer), DescPos))
		{
			result = Misc.TTipoDisparo.TDISP_NULO;
		}
		return result;
	}

	/// <summary>
	/// Only two classes can succeed. TDISP_NORMAL runs the same-scene pistol test and
	/// TDISP_A_OTRO_ESCENARIO runs the other-scene test, both with the ally's range. Every other
	/// class returns false, including both window classes, long range and null.
	/// </summary>
	private static bool DisparoPistolaValido(CBicho pBicho, CBicho pManejable)
	{
		CBicho pVictima = pBicho;
		switch (GetTipoDisparo(pBicho, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaPistolaBicho(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			// Breaking out of the switch reaches the final return false, so window shots never
			// pass this validator.
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaPistolaBichoDeOtroEscenario(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Same pattern as the pistol validator, using the bazooka tests. TDISP_A_DISTANCIA falls into
	/// default and returns false.
	/// </summary>
	private static bool DisparoBazookaValido(CBicho pBicho, CBicho pManejable)
	{
		CBicho pVictima = pBicho;
		switch (GetTipoDisparo(pBicho, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaBazookaBicho(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaBazookaBichoDeOtroEscenario(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// The slingshot has no SHOOT tests of its own here and reuses the pistol tests for both normal
	/// and other-scene shots. Any change to the pistol rules therefore applies to it too.
	/// </summary>
	private static bool DisparoTirachinasValido(CBicho pBicho, CBicho pManejable)
	{
		CBicho pVictima = pBicho;
		switch (GetTipoDisparo(pBicho, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaPistolaBicho(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaPistolaBichoDeOtroEscenario(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Machine-gun version of the pattern: normal and other-scene shots are tested, and all other
	/// classes are rejected.
	/// </summary>
	private static bool DisparoMetralletaValido(CBicho pBicho, CBicho pManejable)
	{
		CBicho pVictima = pBicho;
		switch (GetTipoDisparo(pBicho, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaMetralletaBicho(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaMetralletaBichoDeOtroEscenario(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Of the creature validators here, only the scoped rifle accepts TDISP_A_DISTANCIA, which it
	/// sends to its own long-range other-scene test. This is the one path where a long-range
	/// transfer can lead to a valid shot.
	/// </summary>
	private static bool DisparoRifleValido(CBicho pBicho, CBicho pManejable)
	{
		CBicho pVictima = pBicho;
		switch (GetTipoDisparo(pBicho, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaRifleMirillaBicho(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaRifleMirillaBichoDeOtroEscenario(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_A_DISTANCIA:
			return SHOOT.Aliado_TestDisparaRifleMirillaBichoDeOtroEscenarioADistancia(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// The short rifle uses the non-scope rifle tests and holds the answer in result rather than
	/// returning early. Long range and window classes leave result false.
	/// </summary>
	private static bool DisparoRifleCortoValido(CBicho pBicho, CBicho pManejable)
	{
		CBicho pVictima = pBicho;
		bool result = false;
		switch (GetTipoDisparo(pBicho, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			result = SHOOT.Aliado_TestDisparaRifleBicho(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
			break;
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			result = SHOOT.Aliado_TestDisparaRifleBichoDeOtroEscenario(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
			break;
		default:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// The tank accepts only a normal shot. Window, other-scene and long-range classes are all
	/// rejected. The two extra zero floats are passed to the tank test as they stand.
	/// </summary>
	private static bool DisparoTanqueValido(CBicho pBicho, CBicho pManejable)
	{
		CBicho pVictima = pBicho;
		Misc.TTipoDisparo tipoDisparo = GetTipoDisparo(pBicho, pManejable);
		bool result;
		if (tipoDisparo == Misc.TTipoDisparo.TDISP_NORMAL)
		{
			result = SHOOT.Aliado_TestDisparaTanqueBicho(pManejable, pVictima, 0f, 0f, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Harpoon version of the pattern: only normal and other-scene shots can pass.
	/// </summary>
	private static bool DisparoArponValido(CBicho pBicho, CBicho pManejable)
	{
		CBicho pVictima = pBicho;
		switch (GetTipoDisparo(pBicho, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaArponBicho(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaArponBichoDeOtroEscenario(pManejable, pVictima, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Dummy overloads mirror the creature ones. They take their class from the dummy
	/// GetTipoDisparo, which never yields long range, and they call the Dummy variants of the SHOOT
	/// tests.
	/// </summary>
	private static bool DisparoPistolaValido(CDummy pDummy, CBicho pManejable)
	{
		switch (GetTipoDisparo(pDummy, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaPistolaDummy(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaPistolaDummyDeOtroEscenario(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	private static bool DisparoBazookaValido(CDummy pDummy, CBicho pManejable)
	{
		switch (GetTipoDisparo(pDummy, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaBazookaDummy(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaBazookaDummyDeOtroEscenario(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// As with creatures, the slingshot against a dummy reuses the pistol dummy tests.
	/// </summary>
	private static bool DisparoTirachinasValido(CDummy pDummy, CBicho pManejable)
	{
		switch (GetTipoDisparo(pDummy, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaPistolaDummy(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaPistolaDummyDeOtroEscenario(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	private static bool DisparoMetralletaValido(CDummy pDummy, CBicho pManejable)
	{
		switch (GetTipoDisparo(pDummy, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaMetralletaDummy(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaMetralletaDummyDeOtroEscenario(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// The TDISP_A_DISTANCIA case is kept for symmetry with the creature overload, but the dummy
	/// classifier never produces it, so it cannot be reached here.
	/// </summary>
	private static bool DisparoRifleValido(CDummy pDummy, CBicho pManejable)
	{
		switch (GetTipoDisparo(pDummy, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaRifleMirillaDummy(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaRifleMirillaDummyDeOtroEscenario(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_A_DISTANCIA:
			return SHOOT.Aliado_TestDisparaRifleMirillaDummyDeOtroEscenarioADistancia(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	private static bool DisparoRifleCortoValido(CDummy pDummy, CBicho pManejable)
	{
		switch (GetTipoDisparo(pDummy, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaRifleDummy(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaRifleDummyDeOtroEscenario(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// As with creatures, the tank accepts a dummy only on a normal same-scene shot.
	/// </summary>
	private static bool DisparoTanqueValido(CDummy pDummy, CBicho pManejable)
	{
		Misc.TTipoDisparo tipoDisparo = GetTipoDisparo(pDummy, pManejable);
		bool result;
		if (tipoDisparo == Misc.TTipoDisparo.TDISP_NORMAL)
		{
			result = SHOOT.Aliado_TestDisparaTanqueDummy(pManejable, pDummy, 0f, 0f, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		}
		else
		{
			result = false;
		}
		return result;
	}

	private static bool DisparoArponValido(CDummy pDummy, CBicho pManejable)
	{
		switch (GetTipoDisparo(pDummy, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaArponDummy(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaArponDummyDeOtroEscenario(pManejable, pDummy, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Position overloads test the descriptor's coordinates rather than an object. Most other-scene
	/// tests also receive the scene index of the position's sector, so the test knows which scene
	/// the point belongs to.
	/// </summary>
	private static bool DisparoPistolaValido(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		switch (GetTipoDisparo(DescPos, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaPistolaPos(pManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaPistolaPosDeOtroEscenario(pManejable, DescPos.Posicion, DescPos.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	private static bool DisparoBazookaValido(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		switch (GetTipoDisparo(DescPos, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaBazookaPos(pManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaBazookaPosDeOtroEscenario(pManejable, DescPos.Posicion, DescPos.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Slingshot at a position, again routed through the pistol position tests.
	/// </summary>
	private static bool DisparoTirachinasValido(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		switch (GetTipoDisparo(DescPos, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaPistolaPos(pManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaPistolaPosDeOtroEscenario(pManejable, DescPos.Posicion, DescPos.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	private static bool DisparoMetralletaValido(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		switch (GetTipoDisparo(DescPos, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaMetralletaPos(pManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaMetralletaPosDeOtroEscenario(pManejable, DescPos.Posicion, DescPos.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Scoped rifle at a position: it handles the normal, other-scene and long-range classes. The
	/// long-range test receives the sector's scene index.
	/// </summary>
	private static bool DisparoRifleValido(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		switch (GetTipoDisparo(DescPos, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaRifleMirillaPos(pManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			// This case passes the sector's identifier, cast to int, where the other position
			// validators pass GetIndiceEscenario.
			return SHOOT.Aliado_TestDisparaRifleMirillaPosDeOtroEscenario(pManejable, DescPos.Posicion, (int)DescPos.pSector.GetIdentificador(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_A_DISTANCIA:
			return SHOOT.Aliado_TestDisparaRifleMirillaPosDeOtroEscenarioADistancia(pManejable, DescPos.Posicion, DescPos.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Short rifle at a position. Like the scoped rifle's other-scene case, it passes the sector
	/// identifier cast to int, and it has no long-range branch.
	/// </summary>
	private static bool DisparoRifleCortoValido(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		switch (GetTipoDisparo(DescPos, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaRiflePos(pManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaRiflePosDeOtroEscenario(pManejable, DescPos.Posicion, (int)DescPos.pSector.GetIdentificador(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Tank at a position: only a normal shot is tested, with the same two zero floats as the other
	/// tank tests.
	/// </summary>
	private static bool DisparoTanqueValido(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		Misc.TTipoDisparo tipoDisparo = GetTipoDisparo(DescPos, pManejable);
		bool result;
		if (tipoDisparo == Misc.TTipoDisparo.TDISP_NORMAL)
		{
			result = SHOOT.Aliado_TestDisparaTanquePos(pManejable, DescPos.Posicion, 0f, 0f, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		}
		else
		{
			result = false;
		}
		return result;
	}

	/// <summary>
	/// Harpoon at a position: normal and other-scene shots only. The other-scene test receives the
	/// scene index.
	/// </summary>
	private static bool DisparoArponValido(TDescriptorPosicion DescPos, CBicho pManejable)
	{
		switch (GetTipoDisparo(DescPos, pManejable))
		{
		case Misc.TTipoDisparo.TDISP_NORMAL:
			return SHOOT.Aliado_TestDisparaArponPos(pManejable, DescPos.Posicion, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		case Misc.TTipoDisparo.TDISP_VENTANA:
		case Misc.TTipoDisparo.TDISP_POR_VENTANA:
			break;
		case Misc.TTipoDisparo.TDISP_A_OTRO_ESCENARIO:
			return SHOOT.Aliado_TestDisparaArponPosDeOtroEscenario(pManejable, DescPos.Posicion, DescPos.pSector.GetIndiceEscenario(), AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pManejable)), 0u, 1f);
		default:
			return false;
		}
		return false;
	}

	/// <summary>
	/// Returns false when the creature has no ally info. Otherwise it returns whether bit number 42
	/// is set in the ally's carried-item flags.
	/// </summary>
	private static bool CompruebaPuedeUsarRifleCorto(CBicho pManejable)
	{
		TInfoAliado infoAliado = pManejable.GetInfoAliado();
		bool result = false;
		if (infoAliado != null)
		{
			result = infoAliado.FlagsLleva.IsSetFlagNum(42u);
		}
		return result;
	}

	/// <summary>
	/// Returns null for a missing, dead or dying object, or for one that is not a window. Only then
	/// is the special info cast to TInfoVentana.
	/// </summary>
	private static TInfoVentana GetInfoVentanaSiCoherente(CBicho pVentana)
	{
		if (pVentana == null || pVentana.EstaMuertoOMuriendo() || pVentana.GetTipoBicho() != TipoBicho.TPB_VENTANA)
		{
			return null;
		}
		return (TInfoVentana)pVentana.GetInfoEspecial();
	}

	/// <summary>
	/// Adds two state rules to the coherence check. A sealed window is always rejected. A blocked
	/// window is rejected unless it is the same instance as pVentanaBichoAsomado, compared by
	/// reference, so a creature can keep using a blocked window it is already leaning from.
	/// </summary>
	private static TInfoVentana GetInfoVentanaSiOperativa(CBicho pVentana, CBicho pVentanaBichoAsomado)
	{
		TInfoVentana infoVentanaSiCoherente = GetInfoVentanaSiCoherente(pVentana);
		if (infoVentanaSiCoherente == null || (infoVentanaSiCoherente.EstaBloqueado() && !ReferenceEquals(pVentana, pVentanaBichoAsomado)) || infoVentanaSiCoherente.EstaSellada())
		{
			return null;
		}
		return infoVentanaSiCoherente;
	}

	/// <summary>
	/// Door counterpart of the window check: it needs a live object of door type before casting its
	/// special info.
	/// </summary>
	private static TInfoPuerta GetInfoPuertaSiCoherente(CBicho pPuerta)
	{
		if (pPuerta == null || pPuerta.EstaMuertoOMuriendo() || pPuerta.GetTipoBicho() != TipoBicho.TPB_PUERTA)
		{
			return null;
		}
		return (TInfoPuerta)pPuerta.GetInfoEspecial();
	}

	/// <summary>
	/// Unlike windows, a door has no exception: any blocked or sealed door returns null.
	/// </summary>
	private static TInfoPuerta GetInfoPuertaSiOperativa(CBicho pPuerta)
	{
		TInfoPuerta infoPuertaSiCoherente = GetInfoPuertaSiCoherente(pPuerta);
		if (infoPuertaSiCoherente == null || infoPuertaSiCoherente.EstaBloqueado() || infoPuertaSiCoherente.EstaSellada())
		{
			return null;
		}
		return infoPuertaSiCoherente;
	}

	private static TInfoEscala GetInfoEscalaSiCoherente(CBicho pEscala)
	{
		if (pEscala == null || pEscala.EstaMuertoOMuriendo() || pEscala.GetTipoBicho() != TipoBicho.TPB_ESCALA)
		{
			return null;
		}
		return (TInfoEscala)pEscala.GetInfoEspecial();
	}

	/// <summary>
	/// A ladder has no extra state checks, so the "operativa" result is the coherence result.
	/// </summary>
	private static TInfoEscala GetInfoEscalaSiOperativa(CBicho pEscala)
	{
		return GetInfoEscalaSiCoherente(pEscala);
	}

	private static TInfoAccesoEscala GetInfoAccesoEscalaSiCoherente(CBicho pAccesoEscala)
	{
		if (pAccesoEscala == null || pAccesoEscala.EstaMuertoOMuriendo() || pAccesoEscala.GetTipoBicho() != TipoBicho.TPB_ACCESOESCALA)
		{
			return null;
		}
		return (TInfoAccesoEscala)pAccesoEscala.GetInfoEspecial();
	}

	/// <summary>
	/// The same holds for ladder accesses: being operative is only being coherent.
	/// </summary>
	private static TInfoAccesoEscala GetInfoAccesoEscalaSiOperativa(CBicho pAccesoEscala)
	{
		return GetInfoAccesoEscalaSiCoherente(pAccesoEscala);
	}

	/// <summary>
	/// Treats a window as seen when a rifle shot at the window's own position would be valid for
	/// the ally. The result therefore depends on the rifle's range and on the shot classification
	/// above. The final true argument is passed as it stands.
	/// </summary>
	private static bool VeVentana(CBicho pVentana, CBicho pManejable)
	{
		return CompruebaPuedeDispararAPosicion(pVentana.GetDescPos_INSTANCE(), pManejable, TTipoArma.ARMA_RIFLE, true);
	}

	/// <summary>
	/// Returns true as soon as any carried creature is dead or has visibility flag bit 27 set, and
	/// returns false for an empty list.
	/// </summary>
	private static bool TransportoBichoArrojablePorTransfer(CBicho pBicho)
	{
		CLinkedListPtr<TInfoBichoLlevado> listaBichosLlevados = pBicho.GetRemolque().GetListaBichosLlevados();
		// s_TInfoBichoLlevado_Iter is static and shared, so no other code may use it between this
		// Set and the End call below.
		s_TInfoBichoLlevado_Iter.Set(listaBichosLlevados, true);
		bool result = false;
		// The !result condition stops the walk at the first match, so later entries are not
		// visited.
		while (!s_TInfoBichoLlevado_Iter.IsAtEnd && !result)
		{
			TInfoBichoLlevado tInfoBichoLlevado = (TInfoBichoLlevado)s_TInfoBichoLlevado_Iter;
			if (tInfoBichoLlevado.pBicho.EstaMuerto() || tInfoBichoLlevado.pBicho.GetFlagsVisibilidad().IsSet(27))
			{
				result = true;
			}
			s_TInfoBichoLlevado_Iter++;
		}
		// End runs on every path, including an early match, so the shared iterator is released
		// before the next user calls Set.
		s_TInfoBichoLlevado_Iter.End();
		return result;
	}

	/// <summary>
	/// Returns true only when the selected creature carries a qualifying creature and the target is
	/// a window or a ladder access. Any other target type leaves the result false.
	/// </summary>
	private static bool PuedoTirarPorTransferCarga(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool result = false;
		if (TransportoBichoArrojablePorTransfer(pBichoSeleccionado))
		{
			switch (pBicho.GetTipoBicho())
			{
			// For a window, the result is true whichever way PuedoTirarMuerto answers. The cast
			// still runs, so the window must have window special info.
			case TipoBicho.TPB_VENTANA:
				if (((TInfoVentana)pBicho.GetInfoEspecial()).PuedoTirarMuerto())
				{
					result = true;
				}
				else
				{
					result = true;
				}
				result = true;
				break;
			case TipoBicho.TPB_ACCESOESCALA:
				result = true;
				break;
			}
		}
		return result;
	}

	public static void NotificaAAliadosJugadorEstaIntercambiando(uint IdMaquina)
	{
	}

	public static void NotificaAAliadosJugadorTerminaIntercambio(uint IdMaquina)
	{
	}
}
