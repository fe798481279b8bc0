/*
 * Static front end for weapon checks and shots that turns each shooter, weapon and target
 * combination into one TTipoDisparo value and passes it, with the source, target, TipoAliado,
 * flags and fFactorAlcance, to a generic ShootSupport helper. Test methods return that helper's
 * bool, while the Dispara and Lanza methods of the same name return nothing. A target can be a
 * CBicho, a CDummy or a TVector3 point, and each kind has a same-scenario helper, a Ventana helper
 * for another scenario and, for some rifle and grenade cases, an ADistancia helper. SHOOT_Init
 * must run first: it preloads a fixed list of sound identifiers and, on success, stores the
 * current difficulty level. The Aliado_GetAlcance getters then use that stored level as the third
 * index into ShootTableWrapper.s_aTablaAlcancesDisparo. Two bits of the flags word are read by the
 * predicates at the top and named by the constants at the bottom.
 */
using UnityEngine;

public static class SHOOT
{
	/// <summary>
	/// True when bit 0 of flg is set, the same bit as SFLG_REALIZAR_TEST_ANTES_DE_DISPARO; other
	/// bits are ignored, so flg 3 gives true, flg 2 gives false and flg 0 gives false.
	/// </summary>
	public static bool HACER_TEST_ANTES_DEL_DISPARO(uint flg)
	{
		return (flg & 1) != 0;
	}

	/// <summary>
	/// True when bit 1 (value 2, SFLG_OBVIAR_TEST_ALCANCE) is set; flg 1 gives false, while flg 2
	/// or 3 gives true. The two predicates read independent bits, so both can be true for the same
	/// flags word.
	/// </summary>
	public static bool OBVIAR_TEST_ALCANCE(uint flg)
	{
		return (flg & 2) != 0;
	}

	/// <summary>
	/// Returns 0 when every preload in the list reports success and 1 at the first failure, where
	/// PreloadSonido signals failure with any nonzero result. Callers must check the result: on
	/// failure the difficulty is not refreshed and the ready flag stays false.
	/// </summary>
	public static int SHOOT_Init()
	{
		// Clears the ready flag first, so a repeated call starts from a not-ready state and a
		// failed re-init leaves it false instead of keeping an earlier success.
		SHOOT_End();
		// Stays 0 unless one of the preloads breaks out of the block below.
		int iRes = 0;
		// A do/while(false) block that runs once, so each failed preload can break straight to the
		// result check and skip the rest of the list. The order therefore decides which
		// identifiers are already loaded when a failure stops the sequence. Several identifiers
		// appear more than once, and each repeat is a separate call whose result is checked the
		// same way.
		do
		{
			// Precargar sonidos

			// Precargar pista disparo
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','S','T')) != 0) { iRes = 1; break; }
			// Each line follows one pattern: build the four-letter identifier with Base.STR2FLI,
			// pass it to PrimSonidos.PreloadSonido, and on a nonzero result set iRes to 1 and
			// leave the block.
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','N','G')) != 0) { iRes = 1; break; }

			// Precargar detalle aliado
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','M','E','L')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','N','G')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','M','E','T')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','T','N','K')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','T','N','K')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','T','N','K')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('E','X','B','2')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','N','G')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','R','F','L')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','R','F','S')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','N','G')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('E','X','G','R')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('A','R','P','N')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','S','T')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','N','G')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','R','F','L')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','N','G')) != 0) { iRes = 1; break; }

			// Precargar detalle aleman
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','M','E','P')) != 0) { iRes = 1; break; }
			// Second group, headed aleman. Some identifiers here, such as DTNK, DRFL, DMEL and
			// PING, were already requested in the aliado group above and are requested again.
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','T','N','K')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','M','E','P')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','M','E','P')) != 0) { iRes = 1; break; }
			// RS2E and PIS2 are the same letters returned by Aleman_GetFliRifleFranco and
			// Aleman_GetFliPistola further down, so those getters name identifiers preloaded in
			// this list.
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('R','S','2','E')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','S','2')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','R','F','L')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('D','M','E','L')) != 0) { iRes = 1; break; }
			// ROSA matches Aleman_GetFliArpon, so the aleman arpon identifier is also covered by
			// this preload list.
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('R','O','S','A')) != 0) { iRes = 1; break; }
			if (PrimSonidos.PreloadSonido(Base.STR2FLI('P','I','N','G')) != 0) { iRes = 1; break; }

		} while (false);
		// Only a pass with no failed preload marks the module ready and reads the difficulty
		// level.
		if (iRes == 0)
		{
			// Set only here; SHOOT_End and the start of the next SHOOT_Init clear it.
			s_bOk = true;
			// The difficulty is read once per successful init, not on every range query, so a
			// later change of level is not seen by the Aliado_GetAlcance getters until SHOOT_Init
			// runs again.
			s_enmTipoDificultad = Dificultad.GetNivelDificultadActual();
		}
		// Only 0 or 1 can come back; there is no code that says which identifier failed.
		return iRes;
	}
	/// <summary>
	/// Difficulty used as the third index into the range table. It holds 1 until a successful
	/// SHOOT_Init replaces it with Dificultad.GetNivelDificultadActual(). It is cast to int when
	/// indexing, so its value must stay inside the table's third dimension.
	/// </summary>
	private static uint s_enmTipoDificultad = 1;

	// ================ 
	// --- ALIADOS ---
	// ================ 

	// ========== 
	// >>>>> TESTs
	// ========== 
	public static bool Aliado_TestDisparaArponBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		// Same-scenario arpon check against a creature. Flags default to 0 for this and each other
		// Aliado test, so neither flag bit is set unless the caller passes one. The helper's bool
		// is returned unchanged.
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_ARPON_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cross-scenario arpon check. Only the two CBicho objects go to the Ventana helper, with no
	/// separate scenario index, unlike the point variants further down.
	/// </summary>
	public static bool Aliado_TestDisparaArponBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_ARPON_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola check at a creature in the shooter's scenario. TipoAliado defaults to TA_COMANDO and
	/// reaches the helper together with the weapon code.
	/// </summary>
	public static bool Aliado_TestDisparaPistolaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		// The TTipoDisparo value is the only argument that differs between these creature tests,
		// so a new weapon needs its own enum value and a wrapper of this shape.
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta check at a creature in the same scenario, through the same helper as the pistola
	/// check.
	/// </summary>
	public static bool Aliado_TestDisparaMetralletaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// The tank check takes two floats before the optional arguments, so callers passing arguments
	/// by position must give them before TipoAliado.
	/// </summary>
	public static bool Aliado_TestDisparaTanqueBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		float fLarguraCanion,
		float fAnguloRel,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		// The tank test uses the same six-argument helper call as the other creature tests.
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_TANQUE_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka check at a same-scenario creature. fFactorAlcance defaults to 1.0 and is passed on
	/// as given.
	/// </summary>
	public static bool Aliado_TestDisparaBazookaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka check at a creature in another scenario, through the Ventana helper.
	/// </summary>
	public static bool Aliado_TestDisparaBazookaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla check at a creature in the shooter's scenario. Its cross-scenario and
	/// ADistancia counterparts use their own enum values, so the helpers can tell the three cases
	/// apart.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cross-scenario RifleMirilla check.
	/// Aliado_TestDisparaRifleMirillaBichoDeOtroEscenarioADistancia takes the same arguments but
	/// goes through the ADistancia helper.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle check at a same-scenario creature. It only returns the helper's answer; nothing is
	/// fired from this method.
	/// </summary>
	public static bool Aliado_TestDisparaRifleBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle check at a creature in another scenario, through the Ventana helper.
	/// </summary>
	public static bool Aliado_TestDisparaRifleBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola check at a creature in another scenario; the counterpart of the same-scenario
	/// pistola test above.
	/// </summary>
	public static bool Aliado_TestDisparaPistolaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta check at a creature in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaMetralletaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw check at a creature. Lanza wrappers forward exactly like Dispara ones, and
	/// only the enum value marks the throw.
	/// </summary>
	public static bool Aliado_TestLanzaCuchilloBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw check at a creature in another scenario, through the Ventana helper.
	/// </summary>
	public static bool Aliado_TestLanzaCuchilloBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Dummy targets go to the _Dummy helper family, while the source is still a CBicho.
	/// </summary>
	public static bool Aliado_TestDisparaArponDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_ARPON_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Arpon check at a dummy in another scenario, through the DummyVentana helper.
	/// </summary>
	public static bool Aliado_TestDisparaArponDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_ARPON_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka check at a same-scenario dummy.
	/// </summary>
	public static bool Aliado_TestDisparaBazookaDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka check at a dummy in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaBazookaDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola check at a dummy in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaPistolaDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta check at a dummy in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaMetralletaDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Like the tank creature test, this one places two floats ahead of TipoAliado in its parameter
	/// list.
	/// </summary>
	public static bool Aliado_TestDisparaTanqueDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		float fLarguraCanion,
		float fAnguloRel,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_TANQUE_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla check at a same-scenario dummy.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla check at a dummy in another scenario; the ADistancia variant further down uses
	/// a different helper.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle check at a same-scenario dummy.
	/// </summary>
	public static bool Aliado_TestDisparaRifleDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle check at a dummy in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaRifleDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola check at a dummy in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaPistolaDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta check at a dummy in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaMetralletaDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw check at a same-scenario dummy.
	/// </summary>
	public static bool Aliado_TestLanzaCuchilloDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw check at a dummy in another scenario.
	/// </summary>
	public static bool Aliado_TestLanzaCuchilloDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Point target in the shooter's own scenario. The scenario index is read from
	/// pSrcBicho.m_nEscenario, so a null pSrcBicho throws NullReferenceException here before the
	/// helper runs.
	/// </summary>
	public static bool Aliado_TestDisparaArponPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_ARPON_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// The caller supplies iEscenario, which the PosVentana helper receives in place of the
	/// shooter's own index.
	/// </summary>
	public static bool Aliado_TestDisparaArponPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_ARPON_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola check at a point in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaPistolaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta check at a point in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaMetralletaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Tank check at a point. As with the other tank wrappers, the two floats come before the
	/// optional arguments.
	/// </summary>
	public static bool Aliado_TestDisparaTanquePos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		float fLarguraCanion,
		float fAnguloRel,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_TANQUE_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// CanionEstatico check at a point in the shooter's scenario. Aliado_GetAlcanceCanionEstatico
	/// reads the matching row of the range table.
	/// </summary>
	public static bool Aliado_TestDisparaCanionEstaticoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// CanionEstaticoLigero check at a point.
	/// </summary>
	public static bool Aliado_TestDisparaCanionEstaticoLigeroPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// CanionEstaticoAntiaereo check at a point.
	/// </summary>
	public static bool Aliado_TestDisparaCanionEstaticoAntiaereoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// AmetralladoraEstaticaAntiaereo check; the enum value it passes is spelled
	/// ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS.
	/// </summary>
	public static bool Aliado_TestDisparaAmetralladoraEstaticaAntiaereoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// The method name includes Estatico, but the value passed is
	/// ALIADO_DISPARA_CANION_METRALLETA_POS.
	/// </summary>
	public static bool Aliado_TestDisparaCanionEstaticoMetralletaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_METRALLETA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// MetralletaPatrullera check at a point in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaMetralletaPatrulleraPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_PATRULLERA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla check at a point in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Fogueo variant of the RifleMirilla point check, with its own enum value.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaFogueoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla check at a point in the scenario given by iEscenario.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Fogueo RifleMirilla check at a point in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaFogueoPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle check at a point in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaRiflePos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle check at a point in the scenario given by iEscenario.
	/// </summary>
	public static bool Aliado_TestDisparaRiflePosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Fogueo rifle check at a point in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaRifleFogueoPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola check at a point in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaPistolaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta check at a point in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaMetralletaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Granada check at a point in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaGranadaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_GRANADA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Granada check at a point in another scenario; the ADistancia granada variant near the end
	/// takes the same arguments.
	/// </summary>
	public static bool Aliado_TestDisparaGranadaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka check at a point in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestDisparaBazookaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka check at a point in another scenario.
	/// </summary>
	public static bool Aliado_TestDisparaBazookaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Tabaco throw check at a point in the shooter's scenario.
	/// </summary>
	public static bool Aliado_TestLanzaTabacoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_LANZA_TABACO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Tabaco throw check at a point in another scenario.
	/// </summary>
	public static bool Aliado_TestLanzaTabacoPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_LANZA_TABACO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Object throw check. Its enum value, ALIADO_LANZA_OBJETO, has no _POS suffix, although the
	/// target is a point.
	/// </summary>
	public static bool Aliado_TestLanzaObjetoAPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_LANZA_OBJETO,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw check at a point; this one names its target parameter pDestPos.
	/// </summary>
	public static bool Aliado_TestLanzaCuchilloPos(
		CBicho pSrcBicho,
		TVector3 pDestPos,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_POS,
			pSrcBicho,
			pDestPos,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw check at a point in another scenario.
	/// </summary>
	public static bool Aliado_TestLanzaCuchilloPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Goes to the BichoADistancia helper rather than the Ventana one, with its own enum value,
	/// while taking the same arguments as the cross-scenario RifleMirilla creature test.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaBichoDeOtroEscenarioADistancia(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoADistancia(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO_A_DISTANCIA,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Dummy counterpart of the ADistancia RifleMirilla test, through the DummyADistancia helper.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaDummyDeOtroEscenarioADistancia(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		// The enum value and the helper change together; passing this value to a non-ADistancia
		// helper would be a different call.
		return ShootSupport.TestDisparoGenerico_DummyADistancia(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO_A_DISTANCIA,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Point form of the ADistancia RifleMirilla test. Here the caller supplies iEscenario, as in
	/// the PosVentana wrappers.
	/// </summary>
	public static bool Aliado_TestDisparaRifleMirillaPosDeOtroEscenarioADistancia(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosADistancia(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// ADistancia granada check at a point in the given scenario.
	/// </summary>
	public static bool Aliado_TestDisparaGranadaPosDeOtroEscenarioADistancia(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 0,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosADistancia(
			TTipoDisparo.ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}

	// ========== 
	// >>>>> DISPAROs
	// ========== 
	public static void Aliado_DisparaArponBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		// Firing counterpart of Aliado_TestDisparaArponBicho, with the same enum value and helper
		// family but no return value. Flags default to 1 here, so bit 0 (test before firing) is
		// set unless the caller passes another value.
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_ARPON_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Arpon shot at a creature in another scenario, through DisparoGenerico_BichoVentana.
	/// </summary>
	public static void Aliado_DisparaArponBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_ARPON_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola shot at a same-scenario creature, using the same enum value as its test wrapper.
	/// </summary>
	public static void Aliado_DisparaPistolaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta shot at a same-scenario creature.
	/// </summary>
	public static void Aliado_DisparaMetralletaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Tank shot at a creature. The two floats come before TipoAliado, as in the tank tests.
	/// </summary>
	public static void Aliado_DisparaTanqueBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		float fLarguraCanion,
		float fAnguloRel,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_TANQUE_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka shot at a same-scenario creature.
	/// </summary>
	public static void Aliado_DisparaBazookaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka shot at a creature in another scenario.
	/// </summary>
	public static void Aliado_DisparaBazookaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla shot at a same-scenario creature.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla shot at a creature in another scenario.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle shot at a same-scenario creature.
	/// </summary>
	public static void Aliado_DisparaRifleBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle shot at a creature in another scenario.
	/// </summary>
	public static void Aliado_DisparaRifleBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola shot at a creature in another scenario.
	/// </summary>
	public static void Aliado_DisparaPistolaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta shot at a creature in another scenario.
	/// </summary>
	public static void Aliado_DisparaMetralletaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw at a same-scenario creature; it forwards exactly like the Dispara methods.
	/// </summary>
	public static void Aliado_LanzaCuchilloBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_BICHO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw at a creature in another scenario.
	/// </summary>
	public static void Aliado_LanzaCuchilloBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Arpon shot at a dummy, through the DisparoGenerico_Dummy helper.
	/// </summary>
	public static void Aliado_DisparaArponDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_ARPON_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Arpon shot at a dummy in another scenario.
	/// </summary>
	public static void Aliado_DisparaArponDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_ARPON_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka shot at a same-scenario dummy.
	/// </summary>
	public static void Aliado_DisparaBazookaDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka shot at a dummy in another scenario.
	/// </summary>
	public static void Aliado_DisparaBazookaDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola shot at a same-scenario dummy.
	/// </summary>
	public static void Aliado_DisparaPistolaDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta shot at a same-scenario dummy.
	/// </summary>
	public static void Aliado_DisparaMetralletaDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Tank shot at a dummy; the floats again precede the optional arguments.
	/// </summary>
	public static void Aliado_DisparaTanqueDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		float fLarguraCanion,
		float fAnguloRel,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_TANQUE_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla shot at a same-scenario dummy.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla shot at a dummy in another scenario.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle shot at a same-scenario dummy.
	/// </summary>
	public static void Aliado_DisparaRifleDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle shot at a dummy in another scenario.
	/// </summary>
	public static void Aliado_DisparaRifleDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola shot at a dummy in another scenario.
	/// </summary>
	public static void Aliado_DisparaPistolaDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta shot at a dummy in another scenario.
	/// </summary>
	public static void Aliado_DisparaMetralletaDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw at a same-scenario dummy.
	/// </summary>
	public static void Aliado_LanzaCuchilloDummy(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Dummy(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_DUMMY,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw at a dummy in another scenario.
	/// </summary>
	public static void Aliado_LanzaCuchilloDummyDeOtroEscenario(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_DummyVentana(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_DUMMY_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Arpon shot at a point. The scenario comes from pSrcBicho.m_nEscenario, so pSrcBicho must be
	/// non-null.
	/// </summary>
	public static void Aliado_DisparaArponPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_ARPON_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Arpon shot at a point in the scenario given by iEscenario.
	/// </summary>
	public static void Aliado_DisparaArponPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_ARPON_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola shot at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_DisparaPistolaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Fogueo pistola shot at a point. The aliado test section has no matching PistolaFogueo
	/// wrapper, so a caller wanting a check first relies on the default flags bit.
	/// </summary>
	public static void Aliado_DisparaPistolaFogueoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_FOGUEO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta shot at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_DisparaMetralletaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Tank shot at a point, with the two floats ahead of the optional arguments.
	/// </summary>
	public static void Aliado_DisparaTanquePos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		float fLarguraCanion,
		float fAnguloRel,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_TANQUE_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// CanionEstatico shot at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_DisparaCanionEstaticoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// CanionEstaticoLigero shot at a point.
	/// </summary>
	public static void Aliado_DisparaCanionEstaticoLigeroPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// CanionEstaticoAntiaereo shot at a point.
	/// </summary>
	public static void Aliado_DisparaCanionEstaticoAntiaereoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// AmetralladoraEstaticaAntiaereo shot; it passes the enum value spelled AMERALLADORA.
	/// </summary>
	public static void Aliado_DisparaAmetralladoraEstaticaAntiaereoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Passes ALIADO_DISPARA_CANION_METRALLETA_POS, the same value as its test wrapper.
	/// </summary>
	public static void Aliado_DisparaCanionEstaticoMetralletaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_METRALLETA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Same arguments as Aliado_DisparaCanionEstaticoPos; only the enum value differs, carrying the
	/// _NO_SND_LOG suffix for the helper to act on.
	/// </summary>
	public static void Aliado_DisparaCanionEstaticoPos_NoSndLog(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_POS_NO_SND_LOG,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// _NO_SND_LOG form of the CanionEstaticoLigero shot.
	/// </summary>
	public static void Aliado_DisparaCanionEstaticoLigeroPos_NoSndLog(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_LIGERO_POS_NO_SND_LOG,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// _NO_SND_LOG form of the CanionEstaticoAntiaereo shot.
	/// </summary>
	public static void Aliado_DisparaCanionEstaticoAntiaereoPos_NoSndLog(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_ESTATICO_ANTIAEREO_POS_NO_SND_LOG,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// _NO_SND_LOG form of the AmetralladoraEstaticaAntiaereo shot.
	/// </summary>
	public static void Aliado_DisparaAmetralladoraEstaticaAntiaereoPos_NoSndLog(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_AMERALLADORA_ESTATICA_ANTIAEREO_POS_NO_SND_LOG,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// _NO_SND_LOG form of the CanionEstaticoMetralleta shot, using
	/// ALIADO_DISPARA_CANION_METRALLETA_POS_NO_SND_LOG.
	/// </summary>
	public static void Aliado_DisparaCanionEstaticoMetralletaPos_NoSndLog(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_CANION_METRALLETA_POS_NO_SND_LOG,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// MetralletaPatrullera shot at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_DisparaMetralletaPatrulleraPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_PATRULLERA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla shot at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Fogueo RifleMirilla shot at a point.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaFogueoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// RifleMirilla shot at a point in the scenario given by iEscenario.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Fogueo RifleMirilla shot at a point in another scenario.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaFogueoPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_FOGUEO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle shot at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_DisparaRiflePos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Rifle shot at a point in another scenario.
	/// </summary>
	public static void Aliado_DisparaRiflePosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Fogueo rifle shot at a point in another scenario.
	/// </summary>
	public static void Aliado_DisparaRifleFogueoPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Pistola shot at a point in another scenario.
	/// </summary>
	public static void Aliado_DisparaPistolaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Fogueo pistola shot at a point in another scenario.
	/// </summary>
	public static void Aliado_DisparaPistolaFogueoPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_PISTOLA_FOGUEO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Metralleta shot at a point in another scenario.
	/// </summary>
	public static void Aliado_DisparaMetralletaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_METRALLETA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Granada shot at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_DisparaGranadaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_GRANADA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Granada shot at a point in another scenario, through PosVentana rather than PosADistancia.
	/// </summary>
	public static void Aliado_DisparaGranadaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka shot at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_DisparaBazookaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Bazooka shot at a point in another scenario.
	/// </summary>
	public static void Aliado_DisparaBazookaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_DISPARA_BAZOOKA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw at a point in the shooter's scenario.
	/// </summary>
	public static void Aliado_LanzaCuchilloPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Cuchillo throw at a point in another scenario.
	/// </summary>
	public static void Aliado_LanzaCuchilloPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADO_LANZA_CUCHILLO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// ADistancia RifleMirilla shot at a creature, through DisparoGenerico_BichoADistancia.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaBichoDeOtroEscenarioADistancia(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoADistancia(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_BICHO_DE_OTRO_ESCENARIO_A_DISTANCIA,
			pSrcBicho,
			pDestBicho,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// ADistancia RifleMirilla shot at a dummy.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaDummyDeOtroEscenarioADistancia(
		CBicho pSrcBicho,
		CDummy pDestDummy,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_DummyADistancia(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_DUMMY_DE_OTRO_ESCENARIO_A_DISTANCIA,
			pSrcBicho,
			pDestDummy,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// ADistancia RifleMirilla shot at a point in the scenario given by iEscenario.
	/// </summary>
	public static void Aliado_DisparaRifleMirillaPosDeOtroEscenarioADistancia(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosADistancia(
			TTipoDisparo.ALIADO_DISPARA_RIFLE_MIRILLA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// ADistancia granada shot at a point in the given scenario.
	/// </summary>
	public static void Aliado_DisparaGranadaPosDeOtroEscenarioADistancia(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosADistancia(
			TTipoDisparo.ALIADO_DISPARA_GRANADA_POS_DE_OTRO_ESCENARIO_A_DISTANCIA,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TipoAliado,
			flags,
			fFactorAlcance);
	}

	// ===============
	// --- ANONIMOS ---
	// ===============
	public static void Anonimo_DisparaGranadaPos(
		TVector3 pDestPoint,
		TSector pSector,
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		// No shooter here: the scenario comes from pSector.GetIndiceEscenario(), so pSector must
		// be non-null. DisparoGenericoAnonimo_Pos is the only helper in this class that is called
		// without a source CBicho.
		ShootSupport.DisparoGenericoAnonimo_Pos(
			TTipoDisparo.ANONIMO_DISPARA_GRANADA_POS,
			pDestPoint,
			pSector.GetIndiceEscenario(),
			TipoAliado,
			flags,
			fFactorAlcance);
	}

	// ===================
	// --- ALIADO SCRIPT ---
	// ===================

	// ========== 
	// >>>>> TESTs
	// ========== 
	public static bool AliadoScript_TestDisparaPistolaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		// Script allies have no TipoAliado parameter, and TA_CHUSMA is passed as a fixed value.
		// Unlike the aliado tests, flags default to 1 here, so bit 0 is set by default.
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_BICHO,
			pSrcBicho,
			pDestBicho,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script pistola check at a creature in another scenario, fixed to TA_CHUSMA.
	/// </summary>
	public static bool AliadoScript_TestDisparaPistolaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script rifle check at a same-scenario creature.
	/// </summary>
	public static bool AliadoScript_TestDisparaRifleBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Bicho(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_BICHO,
			pSrcBicho,
			pDestBicho,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script rifle check at a creature in another scenario.
	/// </summary>
	public static bool AliadoScript_TestDisparaRifleBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script pistola check at a point. The scenario is read from pSrcBicho.m_nEscenario, so
	/// pSrcBicho must be non-null.
	/// </summary>
	public static bool AliadoScript_TestDisparaPistolaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script pistola check at a point in the scenario given by iEscenario.
	/// </summary>
	public static bool AliadoScript_TestDisparaPistolaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script rifle check at a point in the shooter's scenario.
	/// </summary>
	public static bool AliadoScript_TestDisparaRiflePos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_Pos(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script rifle check at a point in another scenario.
	/// </summary>
	public static bool AliadoScript_TestDisparaRiflePosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		return ShootSupport.TestDisparoGenerico_PosVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}

	// ========== 
	// >>>>> DISPAROs
	// ========== 
	public static void AliadoScript_DisparaPistolaBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		// Script pistola shot at a same-scenario creature. It shares the enum value with its test,
		// so the test predicts this exact case.
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_BICHO,
			pSrcBicho,
			pDestBicho,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script pistola shot at a creature in another scenario.
	/// </summary>
	public static void AliadoScript_DisparaPistolaBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script rifle shot at a same-scenario creature.
	/// </summary>
	public static void AliadoScript_DisparaRifleBicho(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Bicho(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_BICHO,
			pSrcBicho,
			pDestBicho,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script rifle shot at a creature in another scenario.
	/// </summary>
	public static void AliadoScript_DisparaRifleBichoDeOtroEscenario(
		CBicho pSrcBicho,
		CBicho pDestBicho,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_BichoVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_BICHO_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestBicho,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script pistola shot at a point in the shooter's scenario.
	/// </summary>
	public static void AliadoScript_DisparaPistolaPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script fogueo pistola shot at a point. The script test section has no fogueo wrapper to
	/// check it first.
	/// </summary>
	public static void AliadoScript_DisparaPistolaFogueoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_FOGUEO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script pistola shot at a point in another scenario.
	/// </summary>
	public static void AliadoScript_DisparaPistolaPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script fogueo pistola shot at a point in another scenario.
	/// </summary>
	public static void AliadoScript_DisparaPistolaFogueoPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_PISTOLA_FOGUEO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script rifle shot at a point in the shooter's scenario.
	/// </summary>
	public static void AliadoScript_DisparaRiflePos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script fogueo rifle shot at a point.
	/// </summary>
	public static void AliadoScript_DisparaRifleFogueoPos(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_Pos(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_FOGUEO_POS,
			pSrcBicho,
			pDestPoint,
			pSrcBicho.m_nEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script rifle shot at a point in another scenario.
	/// </summary>
	public static void AliadoScript_DisparaRiflePosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}
	/// <summary>
	/// Script fogueo rifle shot at a point in another scenario.
	/// </summary>
	public static void AliadoScript_DisparaRifleFogueoPosDeOtroEscenario(
		CBicho pSrcBicho,
		TVector3 pDestPoint,
		int iEscenario,
		uint flags = 1,
		float fFactorAlcance = 1.0f)
	{
		ShootSupport.DisparoGenerico_PosVentana(
			TTipoDisparo.ALIADOSCRIPT_DISPARA_RIFLE_FOGUEO_POS_DE_OTRO_ESCENARIO,
			pSrcBicho,
			pDestPoint,
			iEscenario,
			TShootAliado.TA_CHUSMA,
			flags,
			fFactorAlcance);
	}

	/// <summary>
	/// Reads row 8 of the range table, column (int)TipoAliado, depth s_enmTipoDificultad; for
	/// example, TA_COMANDO with the default difficulty 1 reads [8, (int)TA_COMANDO, 1]. An enum
	/// value or difficulty outside the table bounds throws IndexOutOfRangeException.
	/// </summary>
	public static float Aliado_GetAlcanceTanque(
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO)
	{
		return ShootTableWrapper.s_aTablaAlcancesDisparo[8,
			(int)TipoAliado,
			(int)s_enmTipoDificultad];
	}
	/// <summary>
	/// Same lookup on row 9.
	/// </summary>
	public static float Aliado_GetAlcanceCanionEstatico(
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO)
	{
		return ShootTableWrapper.s_aTablaAlcancesDisparo[9,
			(int)TipoAliado,
			(int)s_enmTipoDificultad];
	}
	/// <summary>
	/// Same lookup on row 10.
	/// </summary>
	public static float Aliado_GetAlcanceCanionEstaticoLigero(
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO)
	{
		return ShootTableWrapper.s_aTablaAlcancesDisparo[10,
			(int)TipoAliado,
			(int)s_enmTipoDificultad];
	}
	/// <summary>
	/// Row 12, not 11: the rows are not in the order of these getters.
	/// </summary>
	public static float Aliado_GetAlcanceCanionEstaticoMetralleta(
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO)
	{
		return ShootTableWrapper.s_aTablaAlcancesDisparo[12,
			(int)TipoAliado,
			(int)s_enmTipoDificultad];
	}
	/// <summary>
	/// Row 11 of the range table.
	/// </summary>
	public static float Aliado_GetAlcanceCanionEstaticoAntiaereo(
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO)
	{
		return ShootTableWrapper.s_aTablaAlcancesDisparo[11,
			(int)TipoAliado,
			(int)s_enmTipoDificultad];
	}
	/// <summary>
	/// Row 14 of the range table.
	/// </summary>
	public static float Aliado_GetAlcanceAmetralladoraEstaticaAntiaereo(
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO)
	{
		return ShootTableWrapper.s_aTablaAlcancesDisparo[14,
			(int)TipoAliado,
			(int)s_enmTipoDificultad];
	}
	/// <summary>
	/// Row 13 of the range table. Together these getters use rows 8 to 14, each exactly once.
	/// </summary>
	public static float Aliado_GetAlcanceMetralletaPatrullera(
		TShootAliado TipoAliado = TShootAliado.TA_COMANDO)
	{
		return ShootTableWrapper.s_aTablaAlcancesDisparo[13,
			(int)TipoAliado,
			(int)s_enmTipoDificultad];
	}
	public static uint Aliado_GetFliPing()
	{
		// The same four letters that SHOOT_Init preloads several times.
		return Base.STR2FLI('P', 'I', 'N', 'G');
	}

	// Alemanes

	public static uint Aleman_GetFliArpon()
	{
		// Same letters as the ROSA preload in the aleman group of SHOOT_Init.
		return Base.STR2FLI('R', 'O', 'S', 'A');
	}
	
	public static uint Aliado_GetFliRifle()
	{
		// Returns the same identifier as Aleman_GetFliRifle, so comparing the two results cannot
		// tell the sides apart.
		return Base.STR2FLI('D', 'R', 'F', 'L');
	}
	
	public static uint Aleman_GetFliRifle()
	{
		// Identical value to Aliado_GetFliRifle.
		return Base.STR2FLI('D', 'R', 'F', 'L');
	}
	
	public static uint Aliado_GetFliMetralleta()
	{
		// Returns the same identifier as Aleman_GetFliMetralleta.
		return Base.STR2FLI('D', 'M', 'E', 'L');
	}
	
	public static uint Aleman_GetFliMetralleta()
	{
		// Identical value to Aliado_GetFliMetralleta.
		return Base.STR2FLI('D', 'M', 'E', 'L');
	}

	public static uint Aleman_GetDanioImpactoPistola()
	{
		// Fixed value that does not depend on difficulty or TipoAliado, unlike the range getters.
		return 51;
	}

	public static uint Aliado_GetFliPistola()
	{
		// The same letters SHOOT_Init preloads first in the aliado group.
		return Base.STR2FLI('P', 'I', 'S', 'T');
	}

	public static uint Aleman_GetFliPistola()
	{
		// Differs from Aliado_GetFliPistola in its last letter, so the two pistola identifiers are
		// distinct.
		return Base.STR2FLI('P', 'I', 'S', '2');
	}
	
	public static uint Aleman_GetFliRifleFranco()
	{
		// Matches the RS2E preload in the aleman group.
		return Base.STR2FLI('R', 'S', '2', 'E');
	}

	/// <summary>
	/// Only clears the ready flag; it releases nothing that SHOOT_Init preloaded. SHOOT_Init calls
	/// it first, and a call made while the flag is already false changes nothing.
	/// </summary>
	public static void SHOOT_End()
	{
		if (s_bOk)
		{
			s_bOk = false;
		}
	}
	/// <summary>
	/// Ready flag, true only between a successful SHOOT_Init and the next SHOOT_End or SHOOT_Init.
	/// </summary>
	private static bool s_bOk = false;
	
	/// <summary>
	/// Bit 0 (value 1), tested by HACER_TEST_ANTES_DEL_DISPARO. It is the default flags value of
	/// each firing wrapper and each AliadoScript test.
	/// </summary>
	public const uint SFLG_REALIZAR_TEST_ANTES_DE_DISPARO = (1 << 0);
	/// <summary>
	/// Bit 1 (value 2), tested by OBVIAR_TEST_ALCANCE. No wrapper sets it by default, so callers
	/// combine it explicitly: SFLG_REALIZAR_TEST_ANTES_DE_DISPARO | SFLG_OBVIAR_TEST_ALCANCE gives
	/// 3.
	/// </summary>
	public const uint SFLG_OBVIAR_TEST_ALCANCE = (1 << 1);
}
