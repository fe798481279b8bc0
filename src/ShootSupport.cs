/*
 * Builds, tests and carries out shots between creatures, dummies and world positions. Each public
 * entry point creates a TInfoDisparo and copies the row for the shot type from
 * ShootTableWrapper.s_aTablaDisparos into it with PreparaInfoDisparo. A FillShootTableEntry_*
 * method then adds source and target data; it reads flags from that copied row, so the copy must
 * come first. TestDisparoGenerico_* methods run only the checks (range, obstacles, angle, plus a
 * facing check for window variants) and return the result. DisparoGenerico_* methods fill the same
 * record and hand it to EjecutaDisparo, testing first only when the flags ask for it.
 */
using Unity.Mathematics;

public class ShootSupport
{
	/// <summary>
	/// Test-only path. bEsTest true marks the record as a test shot, so TestDisparo_Alcance reads
	/// bTestAlcance_Test instead of bTestAlcance_Disparo. Returns false when either creature is
	/// null, and then fills nothing.
	/// </summary>
	public static bool TestDisparoGenerico_Bicho(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CBicho pDestBicho, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		bool bResultado = false;
		if (pSrcBicho != null && pDestBicho != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, true);
			FillShootTableEntry_Bicho(InfoDisparo, pSrcBicho, pDestBicho, true);
			bResultado = TestDisparo(InfoDisparo, TipoAliado, fFactorAlcance);
		}
		return bResultado;
	}

	/// <summary>
	/// Same as the creature test, but the target is a dummy. FillDestinoDummy stores both the
	/// dummy's position and its owning creature's position. The owner's m_nEscenario becomes the
	/// destination scenario.
	/// </summary>
	public static bool TestDisparoGenerico_Dummy(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CDummy pDestDummy, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		bool bResultado = false;
		if (pSrcBicho != null && pDestDummy != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, true);
			FillShootTableEntry_Dummy(InfoDisparo, pSrcBicho, pDestDummy, true);
			bResultado = TestDisparo(InfoDisparo, TipoAliado, fFactorAlcance);
		}
		return bResultado;
	}

	/// <summary>
	/// The target is a bare point, and its sector is looked up in the sector map of iEscenario.
	/// That lookup can come back null, in which case MismoEscenario fails, and so does any range
	/// check that runs.
	/// </summary>
	public static bool TestDisparoGenerico_Pos(TTipoDisparo TipoDisparo, CBicho pSrcBicho, TVector3 pDestPoint, int iEscenario, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		bool bResultado = false;
		if (pSrcBicho != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, true);
			FillShootTableEntry_Pos(InfoDisparo, pSrcBicho, pDestPoint, iEscenario, true);
			bResultado = TestDisparo(InfoDisparo, TipoAliado, fFactorAlcance);
		}
		return bResultado;
	}

	/// <summary>
	/// Window variant. The source must currently be looking through a window. TestDisparoVentana
	/// first checks that the target lies within 90 degrees of the window's look angle, then runs
	/// the normal TestDisparo.
	/// </summary>
	public static bool TestDisparoGenerico_BichoVentana(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CBicho pDestBicho, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		bool bResultado = false;
		if (pSrcBicho != null && pDestBicho != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, true);
			FillShootTableEntry_BichoVentana(InfoDisparo, pSrcBicho, pDestBicho, true);
			bResultado = TestDisparoVentana(InfoDisparo, TipoAliado, fFactorAlcance);
		}
		return bResultado;
	}

	/// <summary>
	/// In the dummy window variant, the facing check measures the angle to the dummy's own
	/// position, not to its owner's.
	/// </summary>
	public static bool TestDisparoGenerico_DummyVentana(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CDummy pDestDummy, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		bool bResultado = false;
		if (pSrcBicho != null && pDestDummy != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, true);
			FillShootTableEntry_DummyVentana(InfoDisparo, pSrcBicho, pDestDummy, true);
			bResultado = TestDisparoVentana(InfoDisparo, TipoAliado, fFactorAlcance);
		}
		return bResultado;
	}

	/// <summary>
	/// For a point target seen from a window, the target sector is searched in the map of the
	/// window-side source sector, not in the map of iEscenario. iEscenario only feeds
	/// uEscenarioDestino.
	/// </summary>
	public static bool TestDisparoGenerico_PosVentana(TTipoDisparo TipoDisparo, CBicho pSrcBicho, TVector3 pDestPoint, int iEscenario, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		bool bResultado = false;
		if (pSrcBicho != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, true);
			FillShootTableEntry_PosVentana(InfoDisparo, pSrcBicho, pDestPoint, iEscenario, true);
			bResultado = TestDisparoVentana(InfoDisparo, TipoAliado, fFactorAlcance);
		}
		return bResultado;
	}

	/// <summary>
	/// The long-distance test for creatures only checks both pointers. Shot type, flags and range
	/// factor are not consulted.
	/// </summary>
	public static bool TestDisparoGenerico_BichoADistancia(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CBicho pDestBicho, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		return pSrcBicho != null && pDestBicho != null;
	}

	public static bool TestDisparoGenerico_DummyADistancia(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CDummy pDestDummy, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		return pSrcBicho != null && pDestDummy != null;
	}

	/// <summary>
	/// The long-distance test for a point succeeds only when pDestPoint falls inside some sector of
	/// scenario iEscenario.
	/// </summary>
	public static bool TestDisparoGenerico_PosADistancia(TTipoDisparo TipoDisparo, CBicho pSrcBicho, TVector3 pDestPoint, int iEscenario, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		bool bResultado = false;
		if (pSrcBicho != null)
		{
			bResultado = Globals.g_pMundo.GetMapaSectoresById(iEscenario).FindSector3D(pDestPoint) != null;
		}
		return bResultado;
	}

	/// <summary>
	/// Firing path: the record is filled with bEsTest false. When
	/// HACER_TEST_ANTES_DEL_DISPARO(flags) is off, the shot executes with no range, obstacle or
	/// angle check at all. When it is on, a failed TestDisparo drops the shot silently.
	/// </summary>
	public static void DisparoGenerico_Bicho(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CBicho pDestBicho, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		if (pSrcBicho != null && pDestBicho != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, false);
			FillShootTableEntry_Bicho(InfoDisparo, pSrcBicho, pDestBicho, false);
			if (!SHOOT.HACER_TEST_ANTES_DEL_DISPARO(flags) || TestDisparo(InfoDisparo, TipoAliado, fFactorAlcance))
			{
				EjecutaDisparo(InfoDisparo);
			}
		}
	}

	public static void DisparoGenerico_Dummy(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CDummy pDestDummy, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		if (pSrcBicho != null && pDestDummy != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, false);
			FillShootTableEntry_Dummy(InfoDisparo, pSrcBicho, pDestDummy, false);
			if (!SHOOT.HACER_TEST_ANTES_DEL_DISPARO(flags) || TestDisparo(InfoDisparo, TipoAliado, fFactorAlcance))
			{
				EjecutaDisparo(InfoDisparo);
			}
		}
	}

	public static void DisparoGenerico_Pos(TTipoDisparo TipoDisparo, CBicho pSrcBicho, TVector3 pDestPoint, int iEscenario, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		if (pSrcBicho != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, false);
			FillShootTableEntry_Pos(InfoDisparo, pSrcBicho, pDestPoint, iEscenario, false);
			if (!SHOOT.HACER_TEST_ANTES_DEL_DISPARO(flags) || TestDisparo(InfoDisparo, TipoAliado, fFactorAlcance))
			{
				EjecutaDisparo(InfoDisparo);
			}
		}
	}

	public static void DisparoGenerico_BichoVentana(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CBicho pDestBicho, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		if (pSrcBicho != null && pDestBicho != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, false);
			FillShootTableEntry_BichoVentana(InfoDisparo, pSrcBicho, pDestBicho, false);
			if (!SHOOT.HACER_TEST_ANTES_DEL_DISPARO(flags) || TestDisparoVentana(InfoDisparo, TipoAliado, fFactorAlcance))
			{
				EjecutaDisparo(InfoDisparo);
			}
		}
	}

	public static void DisparoGenerico_DummyVentana(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CDummy pDestDummy, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		if (pSrcBicho != null && pDestDummy != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, false);
			FillShootTableEntry_DummyVentana(InfoDisparo, pSrcBicho, pDestDummy, false);
			if (!SHOOT.HACER_TEST_ANTES_DEL_DISPARO(flags) || TestDisparoVentana(InfoDisparo, TipoAliado, fFactorAlcance))
			{
				EjecutaDisparo(InfoDisparo);
			}
		}
	}

	public static void DisparoGenerico_PosVentana(TTipoDisparo TipoDisparo, CBicho pSrcBicho, TVector3 pDestPoint, int iEscenario, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		if (pSrcBicho != null)
		{
			PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, false);
			FillShootTableEntry_PosVentana(InfoDisparo, pSrcBicho, pDestPoint, iEscenario, false);
			if (!SHOOT.HACER_TEST_ANTES_DEL_DISPARO(flags) || TestDisparoVentana(InfoDisparo, TipoAliado, fFactorAlcance))
			{
				EjecutaDisparo(InfoDisparo);
			}
		}
	}

	/// <summary>
	/// Long-distance firing reuses the normal path. If the table row has bDisparoADistancia set,
	/// TestDisparo returns true at once and FillDanioYEscenario records the target's scenario in
	/// uEscenarioDestino.
	/// </summary>
	public static void DisparoGenerico_BichoADistancia(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CBicho pDestBicho, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		DisparoGenerico_Bicho(TipoDisparo, pSrcBicho, pDestBicho, TipoAliado, flags, fFactorAlcance);
	}

	public static void DisparoGenerico_DummyADistancia(TTipoDisparo TipoDisparo, CBicho pSrcBicho, CDummy pDestDummy, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		DisparoGenerico_Dummy(TipoDisparo, pSrcBicho, pDestDummy, TipoAliado, flags, fFactorAlcance);
	}

	public static void DisparoGenerico_PosADistancia(TTipoDisparo TipoDisparo, CBicho pSrcBicho, TVector3 pDestPoint, int iEscenario, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		DisparoGenerico_Pos(TipoDisparo, pSrcBicho, pDestPoint, iEscenario, TipoAliado, flags, fFactorAlcance);
	}

	/// <summary>
	/// An anonymous shot has no source creature. bEsAnonimo makes TestDisparo pass at once, so a
	/// pre-fire test never rejects it.
	/// </summary>
	public static void DisparoGenericoAnonimo_Pos(TTipoDisparo TipoDisparo, TVector3 pDestPos, int iEscenario, TShootAliado TipoAliado, uint flags, float fFactorAlcance)
	{
		TInfoDisparo InfoDisparo = new TInfoDisparo();
		PreparaInfoDisparo(InfoDisparo, TipoDisparo, flags, false);
		FillShootTableEntryAnonimo_Pos(InfoDisparo, pDestPos, iEscenario, false);
		if (!SHOOT.HACER_TEST_ANTES_DEL_DISPARO(flags) || TestDisparo(InfoDisparo, TipoAliado, fFactorAlcance))
		{
			EjecutaDisparo(InfoDisparo);
		}
	}

	/// <summary>
	/// This must run before any Fill method, because those read table flags (bDanioEspecifico,
	/// bDisparoADistancia, bObviarEsquibableEnDestino) that this copy brings in. The cast indexes
	/// the array directly, so a TipoDisparo outside its bounds throws IndexOutOfRangeException.
	/// </summary>
	private static void PreparaInfoDisparo(TInfoDisparo pInfoDisparo, TTipoDisparo TipoDisparo, uint flags, bool bEsTest)
	{
		pInfoDisparo.CopyFrom(ShootTableWrapper.s_aTablaDisparos[(int)TipoDisparo]);
		pInfoDisparo.bEsDisparoDeTest = bEsTest;
		pInfoDisparo.flags = flags;
	}

	/// <summary>
	/// The facing check uses vec3SrcPosDuplicada, the window position set by FillFuenteVentana, as
	/// its origin. The 90-degree half-plane is therefore measured from the window rather than from
	/// the creature. The &amp;&amp; chain stops at the first failure.
	/// </summary>
	private static bool TestDisparoVentana(TInfoDisparo pInfoDisparo, TShootAliado TipoAliado, float fFactorAlcance)
	{
		return pInfoDisparo.pSrcBicho != null
			&& EsPosAccesibleDesdeVentana(pInfoDisparo.pSrcBicho.GetAnguloMirandoPorVentana(), pInfoDisparo.vec3SrcPosDuplicada, pInfoDisparo.vec3DestPos)
			&& TestDisparo(pInfoDisparo, TipoAliado, fFactorAlcance);
	}

	/// <summary>
	/// When the creature sits in a cabin, the cabin's sector is used. This keeps the source sector
	/// consistent with the cabin-based position that GetPosDequalenex produces.
	/// </summary>
	private static TSector GetSectorFuente(CBicho pSrcBicho)
	{
		CBicho pHabitaculo = pSrcBicho.GetBichoHabitaculoEnElQueEsta();
		return pHabitaculo != null ? pHabitaculo.GetSector() : pSrcBicho.GetSector();
	}

	/// <summary>
	/// CalcDanioImpacto returns 0, so with bDanioEspecifico set the stored specific damage is 0 and
	/// HazDanio_Directo passes 0 to SetDano. In the default unchecked context, the int-to-uint cast
	/// wraps a negative scenario index; for example, -1 becomes 4294967295.
	/// </summary>
	private static void FillDanioYEscenario(TInfoDisparo pInOutTableEntry, int iEscenarioDestino)
	{
		if (pInOutTableEntry.bDanioEspecifico)
		{
			pInOutTableEntry.iCantidadDanioEspecifico = CalcDanioImpacto(pInOutTableEntry.TipoImpacto);
		}
		if (pInOutTableEntry.bDisparoADistancia)
		{
			pInOutTableEntry.uEscenarioDestino = (uint)iEscenarioDestino;
		}
	}

	/// <summary>
	/// Both positions are raised by GetPosDequalenex to each creature's collision height. Range and
	/// visibility are therefore measured between those raised points, not between the creatures'
	/// base positions.
	/// </summary>
	private static void FillShootTableEntry_Bicho(TInfoDisparo pInOutTableEntry, CBicho pSrcBicho, CBicho pDestBicho, bool bEsTest = false)
	{
		if (pInOutTableEntry != null && pSrcBicho != null && pDestBicho != null)
		{
			pInOutTableEntry.bEsAnonimo = false;
			pInOutTableEntry.pSrcBicho = pSrcBicho;
			pInOutTableEntry.pSrcSector = GetSectorFuente(pSrcBicho);
			GetPosDequalenex(pSrcBicho, ref pInOutTableEntry.vec3SrcPos);
			pInOutTableEntry.pDestBicho = pDestBicho;
			pInOutTableEntry.pDestSector = pDestBicho.GetSector();
			GetPosDequalenex(pDestBicho, ref pInOutTableEntry.vec3DestPos);
			FillDanioYEscenario(pInOutTableEntry, pDestBicho.m_nEscenario);
		}
	}

	private static void FillShootTableEntry_Dummy(TInfoDisparo pInOutTableEntry, CBicho pSrcBicho, CDummy pDestDummy, bool bEsTest = false)
	{
		if (pInOutTableEntry != null && pSrcBicho != null && pDestDummy != null)
		{
			pInOutTableEntry.bEsAnonimo = false;
			pInOutTableEntry.pSrcBicho = pSrcBicho;
			pInOutTableEntry.pSrcSector = GetSectorFuente(pSrcBicho);
			GetPosDequalenex(pSrcBicho, ref pInOutTableEntry.vec3SrcPos);
			FillDestinoDummy(pInOutTableEntry, pDestDummy);
			FillDanioYEscenario(pInOutTableEntry, pDestDummy.GetBicho().m_nEscenario);
		}
	}

	/// <summary>
	/// Two views of the target are kept. vec3DestPos and pDestSector come from the dummy, while the
	/// duplicated fields hold the owning creature's unraised position and its sector.
	/// EjecutaDisparo and the destination sounds switch to the duplicated pair when
	/// bSonidoDestDuplicado is set.
	/// </summary>
	private static void FillDestinoDummy(TInfoDisparo pInOutTableEntry, CDummy pDestDummy)
	{
		CBicho pBichoDummy = pDestDummy.GetBicho();
		pInOutTableEntry.pDestBicho = pBichoDummy;
		pInOutTableEntry.vec3DestPos = pDestDummy.GetPos();
		pInOutTableEntry.vec3DestPosDuplicada = pBichoDummy.m_DescPos.Posicion;
		pInOutTableEntry.pDestSector = pDestDummy.GetSector();
		pInOutTableEntry.pDestSectorDuplicado = pBichoDummy.GetSector();
	}

	/// <summary>
	/// pDestBicho is not set here. It keeps whatever the table copy held unless the dodgeable
	/// lookup below finds a creature.
	/// </summary>
	private static void FillShootTableEntry_Pos(TInfoDisparo pInOutTableEntry, CBicho pSrcBicho, TVector3 pDestPos, int iEscenario, bool bEsTest = false)
	{
		if (pInOutTableEntry != null && pSrcBicho != null)
		{
			pInOutTableEntry.bEsAnonimo = false;
			pInOutTableEntry.pSrcBicho = pSrcBicho;
			pInOutTableEntry.pSrcSector = GetSectorFuente(pSrcBicho);
			GetPosDequalenex(pSrcBicho, ref pInOutTableEntry.vec3SrcPos);
			pInOutTableEntry.vec3DestPos = pDestPos;
			pInOutTableEntry.pDestSector = Globals.g_pMundo.GetMapaSectoresById(iEscenario).FindSector3D(pDestPos);
			// With bObviarEsquibableEnDestino set, a creature whose dodgeable volume contains the
			// point becomes the target. EjecutaDisparo can then take the direct-damage branch
			// instead of spawning a bullet. The lookup is skipped when no destination sector was
			// found.
			if (pInOutTableEntry.bObviarEsquibableEnDestino && pInOutTableEntry.pDestSector != null)
			{
				TAlgoEsquivable pEsquivable = pInOutTableEntry.pDestSector.CalcAlgoEsquivableContenedorDePunto(pInOutTableEntry.vec3DestPos);
				if (pEsquivable != null && pEsquivable.EsUnBicho())
				{
					pInOutTableEntry.pDestBicho = pEsquivable.GetBicho();
				}
			}
			FillDanioYEscenario(pInOutTableEntry, iEscenario);
		}
	}

	/// <summary>
	/// Source creature and sector are cleared, while vec3SrcPos keeps its value from the table
	/// copy. Only the destination and the damage fields are filled.
	/// </summary>
	private static void FillShootTableEntryAnonimo_Pos(TInfoDisparo pInOutTableEntry, TVector3 pDestPos, int iEscenario, bool bEsTest = false)
	{
		if (pInOutTableEntry != null)
		{
			pInOutTableEntry.bEsAnonimo = true;
			pInOutTableEntry.pSrcBicho = null;
			pInOutTableEntry.pSrcSector = null;
			pInOutTableEntry.vec3DestPos = pDestPos;
			pInOutTableEntry.pDestSector = Globals.g_pMundo.GetMapaSectoresById(iEscenario).FindSector3D(pDestPos);
			FillDanioYEscenario(pInOutTableEntry, iEscenario);
		}
	}

	/// <summary>
	/// The window position from GetPosALaQueMiroPorVentana goes into the duplicated source fields,
	/// raised by collision height. vec3SrcPos keeps the creature's own unraised position and
	/// pSrcSector its own sector, unlike GetPosDequalenex. iIndiceVentana and AnguloVentana are
	/// filled through ref by that call.
	/// </summary>
	private static void FillFuenteVentana(TInfoDisparo pInOutTableEntry, CBicho pSrcBicho)
	{
		TDescriptorPosicion DescPosVentana = new TDescriptorPosicion();
		int iIndiceVentana = 0;
		TAngulo AnguloVentana = default(TAngulo);
		pInOutTableEntry.bEsAnonimo = false;
		DescPosVentana.CopyFrom(pSrcBicho.GetPosALaQueMiroPorVentana(ref iIndiceVentana, ref AnguloVentana));
		pInOutTableEntry.pSrcBicho = pSrcBicho;
		pInOutTableEntry.pSrcSectorDuplicado = DescPosVentana.pSector;
		GetPosDequalenexVentana(pSrcBicho, DescPosVentana.Posicion, DescPosVentana.pSector, AnguloVentana, ref pInOutTableEntry.vec3SrcPosDuplicada);
		pInOutTableEntry.pBichoVentana = pSrcBicho.GetBichoVentanaAsomado();
		pInOutTableEntry.vec3SrcPos = pSrcBicho.m_DescPos.Posicion;
		pInOutTableEntry.pSrcSector = pSrcBicho.GetSector();
	}

	/// <summary>
	/// If the source is not currently looking through a window, nothing is filled and the record
	/// keeps only what PreparaInfoDisparo copied. TestDisparoVentana then rejects it if that leaves
	/// pSrcBicho null.
	/// </summary>
	private static void FillShootTableEntry_BichoVentana(TInfoDisparo pInOutTableEntry, CBicho pSrcBicho, CBicho pDestBicho, bool bEsTest = false)
	{
		if (pInOutTableEntry != null && pSrcBicho != null && pDestBicho != null && pSrcBicho.CompruebaEstaMirandoPorVentana())
		{
			FillFuenteVentana(pInOutTableEntry, pSrcBicho);
			pInOutTableEntry.pDestBicho = pDestBicho;
			pInOutTableEntry.pDestSector = pDestBicho.GetSector();
			GetPosDequalenex(pDestBicho, ref pInOutTableEntry.vec3DestPos);
			FillDanioYEscenario(pInOutTableEntry, pDestBicho.m_nEscenario);
		}
	}

	private static void FillShootTableEntry_DummyVentana(TInfoDisparo pInOutTableEntry, CBicho pSrcBicho, CDummy pDestDummy, bool bEsTest = false)
	{
		if (pInOutTableEntry != null && pSrcBicho != null && pDestDummy != null && pSrcBicho.CompruebaEstaMirandoPorVentana())
		{
			FillFuenteVentana(pInOutTableEntry, pSrcBicho);
			FillDestinoDummy(pInOutTableEntry, pDestDummy);
			FillDanioYEscenario(pInOutTableEntry, pDestDummy.GetBicho().m_nEscenario);
		}
	}

	private static void FillShootTableEntry_PosVentana(TInfoDisparo pInOutTableEntry, CBicho pSrcBicho, TVector3 pDestPos, int iEscenario, bool bEsTest = false)
	{
		if (pInOutTableEntry != null && pSrcBicho != null && pSrcBicho.CompruebaEstaMirandoPorVentana())
		{
			FillFuenteVentana(pInOutTableEntry, pSrcBicho);
			pInOutTableEntry.vec3DestPos = pDestPos;
			// This relies on pSrcSectorDuplicado having been set by FillFuenteVentana, since the
			// target sector is found through that sector's map.
			pInOutTableEntry.pDestSector = pInOutTableEntry.pSrcSectorDuplicado.GetMapa().FindSector3D(pDestPos);
			FillDanioYEscenario(pInOutTableEntry, iEscenario);
		}
	}

	/// <summary>
	/// Long-distance and anonymous records pass without any check. Otherwise range (skipped when
	/// OBVIAR_TEST_ALCANCE(flags) is set), obstacles and angle run in that order, and a failure
	/// stops the later ones.
	/// </summary>
	private static bool TestDisparo(TInfoDisparo pInOutTableEntry, TShootAliado TipoAliado, float fFactorAlcance)
	{
		if (pInOutTableEntry == null)
		{
			return false;
		}
		if (pInOutTableEntry.bDisparoADistancia || pInOutTableEntry.bEsAnonimo)
		{
			return true;
		}
		return (SHOOT.OBVIAR_TEST_ALCANCE(pInOutTableEntry.flags) || TestDisparo_Alcance(pInOutTableEntry, TipoAliado, fFactorAlcance))
			&& TestDisparo_Obstaculos(pInOutTableEntry)
			&& TestDisparo_Angular(pInOutTableEntry);
	}

	private static bool TestDisparo_Alcance(TInfoDisparo pInOutTableEntry, TShootAliado TipoAliado, float fFactorAlcance)
	{
		bool bEnAlcance = false;
		if (pInOutTableEntry != null)
		{
			// Test shots and real shots have separate range switches in the table. For example, a
			// row with bTestAlcance_Test off and bTestAlcance_Disparo on accepts any distance in
			// TestDisparoGenerico_* but still checks range when firing.
			bool bSinTestAlcance = pInOutTableEntry.bEsDisparoDeTest ? !pInOutTableEntry.bTestAlcance_Test : !pInOutTableEntry.bTestAlcance_Disparo;
			if (bSinTestAlcance)
			{
				bEnAlcance = true;
			}
			else if (pInOutTableEntry.bTestAlcanceConico)
			{
				bEnAlcance = TestDisparo_Alcance_Conico(pInOutTableEntry, TipoAliado);
			}
			else
			{
				bEnAlcance = TestDisparo_Alcance_Normal(pInOutTableEntry, TipoAliado, fFactorAlcance);
			}
		}
		return bEnAlcance;
	}

	/// <summary>
	/// Range only applies within one scenario: both sectors must exist and share
	/// GetIndiceEscenario(). The window-side sector stands in for the source when
	/// bSonidoSrcDuplicado is set.
	/// </summary>
	private static bool MismoEscenario(TInfoDisparo pInOutTableEntry)
	{
		TSector pSectorFuente = pInOutTableEntry.bSonidoSrcDuplicado ? pInOutTableEntry.pSrcSectorDuplicado : pInOutTableEntry.pSrcSector;
		return pSectorFuente != null && pInOutTableEntry.pDestSector != null
			&& pSectorFuente.GetIndiceEscenario() == pInOutTableEntry.pDestSector.GetIndiceEscenario();
	}

	/// <summary>
	/// Range comes from a table indexed by weapon type, ally type and the current difficulty level.
	/// The same shot can therefore reach a different distance depending on difficulty.
	/// </summary>
	private static float GetAlcanceTabla(TInfoDisparo pInOutTableEntry, TShootAliado TipoAliado)
	{
		return ShootTableWrapper.s_aTablaAlcancesDisparo[(int)pInOutTableEntry.TipoArma, (int)TipoAliado, (int)Dificultad.GetNivelDificultadActual()];
	}

	private static bool TestDisparo_Alcance_Normal(TInfoDisparo pInOutTableEntry, TShootAliado TipoAliado, float fFactorAlcance)
	{
		if (!MismoEscenario(pInOutTableEntry))
		{
			return false;
		}
		TVector3 vec3Origen = pInOutTableEntry.bSonidoSrcDuplicado ? pInOutTableEntry.vec3SrcPosDuplicada : pInOutTableEntry.vec3SrcPos;
		// The extra distance pushes the origin toward the target in the horizontal plane only,
		// since z is zeroed. A target horizontally closer than fExtraDistancia is reported out of
		// range.
		if (pInOutTableEntry.bTestDistanciaConExtra)
		{
			TVector3 vec3Direccion = default(TVector3);
			GlobalMembers.SubVector(ref vec3Direccion, pInOutTableEntry.vec3DestPos, vec3Origen);
			vec3Direccion.z = 0f;
			float fModulo = GlobalMembers.ModVector(vec3Direccion);
			if (fModulo < pInOutTableEntry.fExtraDistancia)
			{
				return false;
			}
			GlobalMembers.ScaleVector(ref vec3Direccion, vec3Direccion, pInOutTableEntry.fExtraDistancia / fModulo);
			GlobalMembers.AddVector(ref vec3Origen, vec3Origen, vec3Direccion);
		}
		// The comparison uses squared horizontal distance. Example: origin (0,0), target (10,0),
		// and fExtraDistancia 2 moves the origin to (2,0), giving 64. A table range of 10 times
		// fFactorAlcance 1.5 gives 15, and 225 >= 64. With fAlcanceMinimo 3, 9 <= 64, so the shot
		// is in range.
		float fDistancia2 = GlobalMembers.Dist2VectorXY(vec3Origen, pInOutTableEntry.vec3DestPos);
		float fAlcance = GetAlcanceTabla(pInOutTableEntry, TipoAliado) * fFactorAlcance;
		return fDistancia2 <= fAlcance * fAlcance && fDistancia2 >= pInOutTableEntry.fAlcanceMinimo * pInOutTableEntry.fAlcanceMinimo;
	}

	private static bool TestDisparo_Alcance_Conico(TInfoDisparo pInOutTableEntry, TShootAliado TipoAliado)
	{
		if (!MismoEscenario(pInOutTableEntry))
		{
			return false;
		}
		TVector3 vec3Origen = pInOutTableEntry.bSonidoSrcDuplicado ? pInOutTableEntry.vec3SrcPosDuplicada : pInOutTableEntry.vec3SrcPos;
		// Range grows with how far the target is above the origin. A table range of 20,
		// fPendienteCono 0.5 and a target 4 units higher gives 22, checked against the full 3D
		// squared distance. A target 50 units lower gives 20 - 25 = -5, which fails at once.
		float fDiferenciaAltura = pInOutTableEntry.vec3DestPos.z - vec3Origen.z;
		float fDistancia2 = GlobalMembers.Dist2Vector(vec3Origen, pInOutTableEntry.vec3DestPos);
		float fAlcance = GetAlcanceTabla(pInOutTableEntry, TipoAliado) + pInOutTableEntry.fPendienteCono * fDiferenciaAltura;
		if (fAlcance <= 0f)
		{
			return false;
		}
		return fDistancia2 <= fAlcance * fAlcance;
	}

	private static bool TestDisparo_Obstaculos(TInfoDisparo pInOutTableEntry)
	{
		if (pInOutTableEntry == null)
		{
			return false;
		}
		if (!pInOutTableEntry.bTestObstaculos)
		{
			return true;
		}
		TDescriptorPosicion DescPosOrigen = new TDescriptorPosicion();
		TDescriptorPosicion DescPosDestino = new TDescriptorPosicion();
		DescPosDestino.Posicion = pInOutTableEntry.vec3DestPos;
		DescPosDestino.pSector = pInOutTableEntry.pDestSector;
		// The origin is chosen the same way as in the range tests: the window-side position and
		// sector when bSonidoSrcDuplicado is set.
		if (!pInOutTableEntry.bSonidoSrcDuplicado)
		{
			DescPosOrigen.Posicion = pInOutTableEntry.vec3SrcPos;
			DescPosOrigen.pSector = pInOutTableEntry.pSrcSector;
		}
		else
		{
			DescPosOrigen.Posicion = pInOutTableEntry.vec3SrcPosDuplicada;
			DescPosOrigen.pSector = pInOutTableEntry.pSrcSectorDuplicado;
		}
		// The origin is shifted fExtraDistancia horizontally toward the target, matching the shift
		// in TestDisparo_Alcance_Normal. The line of sight thus starts from the same point the
		// range was measured from.
		if (pInOutTableEntry.bTestDistanciaConExtra)
		{
			TVector3 vec3Extra = default(TVector3);
			GlobalMembers.SubVector(ref vec3Extra, DescPosDestino.Posicion, DescPosOrigen.Posicion);
			vec3Extra.z = 0f;
			GlobalMembers.NormalizeVector(ref vec3Extra);
			GlobalMembers.ScaleVector(ref vec3Extra, vec3Extra, pInOutTableEntry.fExtraDistancia);
			GlobalMembers.AddVector(ref DescPosOrigen.Posicion, DescPosOrigen.Posicion, vec3Extra);
		}
		// The table row picks the test. Visibility can aim at a point raised by
		// fElevacionDestinoEnTestObstaculos; the grenade trace ignores that elevation. Any other
		// test type blocks the shot.
		switch (pInOutTableEntry.enmTipoTestObstaculos)
		{
		case TTipoTestObstaculos.TTO_VISIBILIDAD:
			TDescriptorPosicion DescPosDestinoTest = new TDescriptorPosicion();
			DescPosDestinoTest.CopyFrom(DescPosDestino);
			if (pInOutTableEntry.bTestObstaculosConDestinoElevado)
			{
				DescPosDestinoTest.Posicion.z += pInOutTableEntry.fElevacionDestinoEnTestObstaculos;
			}
			return TestVisibilidad.TestVisibilidadPosicion(DescPosOrigen, DescPosDestinoTest, pInOutTableEntry.pSrcBicho, pInOutTableEntry.pDestBicho);
		case TTipoTestObstaculos.TTO_SECTOR_HASTATECHO:
			return TestEspecialTipoGranada(DescPosOrigen.Posicion, DescPosDestino.Posicion, DescPosOrigen.pSector, DescPosDestino.pSector);
		default:
			return false;
		}
	}

	/// <summary>
	/// Walks from the target to the window it leans out of and returns that window's sibling
	/// through TInfoVentana. Returns null when any step is missing. The cast expects the window
	/// creature's special info to be a TInfoVentana.
	/// </summary>
	private static CBicho GetHermanoVentanaDestino(TInfoDisparo pInOutTableEntry)
	{
		if (pInOutTableEntry.pDestBicho == null)
		{
			return null;
		}
		CBicho pVentana = pInOutTableEntry.pDestBicho.GetBichoVentanaAsomado();
		if (pVentana == null)
		{
			return null;
		}
		return ((TInfoVentana)pVentana.GetInfoEspecial()).GetHermano();
	}

	private static bool TestDisparo_Angular(TInfoDisparo pInOutTableEntry)
	{
		bool bValido = false;
		if (pInOutTableEntry != null)
		{
			CBicho pHermano = null;
			// The angle check only applies when bTestAngular and bSonidoDestDuplicado are both set
			// and the target leans out of a window that has a sibling. In every other case it
			// passes.
			if (pInOutTableEntry.bTestAngular && pInOutTableEntry.bSonidoDestDuplicado)
			{
				pHermano = GetHermanoVentanaDestino(pInOutTableEntry);
			}
			if (pHermano == null)
			{
				bValido = true;
			}
			else
			{
				TVector3 vec3Origen = pInOutTableEntry.bSonidoSrcDuplicado ? pInOutTableEntry.vec3SrcPosDuplicada : pInOutTableEntry.vec3SrcPos;
				TAngulo AnguloMaximo = default(TAngulo);
				// fMaxAnguloTestAngular is a full width, so 90 allows up to 45 degrees either
				// side, inclusive. A negative table value acts like its positive counterpart.
				AnguloMaximo.SetGrados(math.abs(pInOutTableEntry.fMaxAnguloTestAngular) / 2f);
				TVector3 vec3Direccion = default(TVector3);
				// The direction runs from the target back to the origin. It is compared with the
				// sibling window's facing.
				GlobalMembers.SubVector(ref vec3Direccion, vec3Origen, pInOutTableEntry.vec3DestPos);
				TAngulo AnguloDisparo = default(TAngulo);
				AnguloDisparo.SetFromVector(vec3Direccion.x, vec3Direccion.y);
				bValido = AnguloDisparo.GetDistancia(pHermano.GetAngulo()).EsMenorQue(AnguloMaximo) || AnguloDisparo.GetDistancia(pHermano.GetAngulo()).EsIgual(AnguloMaximo);
			}
			// For the vehicle limit, the vehicle is the source itself if it is a vehicle,
			// otherwise its cabin if that is a vehicle. EsPuntoEncaramientoValido then decides. A
			// source with no vehicle keeps the earlier result. Anonymous records never reach this
			// dereference of pSrcBicho because TestDisparo returns early for them.
			if (bValido && pInOutTableEntry.bTestDeLimiteAngular)
			{
				CBicho pVehiculo = null;
				TInfoVehiculo pInfoVehiculo = null;
				if (pInOutTableEntry.pSrcBicho.GetTipoBicho() == TipoBicho.TPB_VEHICULO)
				{
					pVehiculo = pInOutTableEntry.pSrcBicho;
				}
				else if (pInOutTableEntry.pSrcBicho.GetBichoHabitaculoEnElQueEsta() != null)
				{
					pVehiculo = pInOutTableEntry.pSrcBicho.GetBichoHabitaculoEnElQueEsta();
				}
				if (pVehiculo != null && pVehiculo.GetTipoBicho() == TipoBicho.TPB_VEHICULO)
				{
					pInfoVehiculo = (TInfoVehiculo)pVehiculo.GetInfoEspecial();
				}
				if (pInfoVehiculo != null)
				{
					bValido = pInfoVehiculo.EsPuntoEncaramientoValido(pInOutTableEntry.vec3DestPos);
				}
			}
		}
		return bValido;
	}

	/// <summary>
	/// Accepts targets within 90 degrees of the window look angle, inclusive, which is the
	/// half-plane in front of the window. Only x and y of the direction count. Example: a target 80
	/// degrees off the look angle passes, while one at 100 degrees fails.
	/// </summary>
	private static bool EsPosAccesibleDesdeVentana(TAngulo AngEnVentana, TVector3 pSrc, TVector3 pDest)
	{
		TVector3 vec3Direccion = default(TVector3);
		GlobalMembers.SubVector(ref vec3Direccion, pDest, pSrc);
		TAngulo AnguloDestino = default(TAngulo);
		AnguloDestino.SetFromVector(vec3Direccion.x, vec3Direccion.y);
		TAngulo Diferencia = default(TAngulo);
		Diferencia.CopyFrom(AngEnVentana.GetDistancia(AnguloDestino));
		return math.abs(Diferencia.GetGrados()) <= 90f;
	}

	private static void EjecutaDisparo(TInfoDisparo pInfoDisparo)
	{
		// The duplicated destination (the dummy owner's position) is used when
		// bSonidoDestDuplicado is set. It only feeds the bullet path below.
		TVector3 vec3PosFinal = pInfoDisparo.bSonidoDestDuplicado ? pInfoDisparo.vec3DestPosDuplicada : pInfoDisparo.vec3DestPos;
		TSector pSectorFinal = pInfoDisparo.bSonidoDestDuplicado ? pInfoDisparo.pDestSectorDuplicado : pInfoDisparo.pDestSector;
		CreaExplosion(pInfoDisparo);
		// When a logical explosion is created, it stands in for the damage, so neither direct
		// damage nor a bullet follows. Otherwise a target creature takes direct damage unless
		// bDisparoFogueo is set. In the remaining cases a bullet is spawned only if
		// bCreaGraficoEnDestino is set.
		if (!CreaDanioPorExplosion(pInfoDisparo))
		{
			if (pInfoDisparo.pDestBicho != null && !pInfoDisparo.bDisparoFogueo)
			{
				HazDanio_Directo(pInfoDisparo);
			}
			else if (pInfoDisparo.bCreaGraficoEnDestino)
			{
				HazDanio_ConBala(pInfoDisparo, vec3PosFinal, pSectorFinal);
			}
		}
		// All four sound steps run whichever damage branch was taken. Each is gated by its own
		// table flag.
		CreaSonidoFisicoFuente(pInfoDisparo);
		CreaSonidoFisicoDestino(pInfoDisparo);
		CreaSonidoLogicoFuente(pInfoDisparo);
		CreaSonidoLogicoDestino(pInfoDisparo);
	}

	/// <summary>
	/// Inside a cabin, the cabin's position is raised by the taller of the two collision heights;
	/// for example, a cabin at 2.5 and a creature at 1.8 gives +2.5. Outside a cabin, the
	/// creature's own position is raised by its own height. Without a collision volume there is no
	/// raise.
	/// </summary>
	private static void GetPosDequalenex(CBicho pBicho, ref TVector3 pDestPos)
	{
		CBicho pHabitaculo = pBicho.GetBichoHabitaculoEnElQueEsta();
		CVolColision pVolBicho;
		if (pHabitaculo != null)
		{
			pDestPos = pHabitaculo.m_DescPos.Posicion;
			CVolColision pVolHabitaculo = pHabitaculo.GetVolColision();
			pVolBicho = pBicho.GetVolColision();
			if (pVolHabitaculo != null && pVolBicho != null)
			{
				pDestPos.z += math.max(pVolHabitaculo.GetAltura(), pVolBicho.GetAltura());
			}
		}
		else
		{
			pDestPos = pBicho.m_DescPos.Posicion;
			pVolBicho = pBicho.GetVolColision();
			if (pVolBicho != null)
			{
				pDestPos.z += pVolBicho.GetAltura();
			}
		}
	}

	private static void GetPosDequalenexVentana(CBicho pBicho, TVector3 pSrcPos, TSector pSrcSector, TAngulo pAngulo, ref TVector3 pDestPos)
	{
		// Starts from the window position passed in and raises it by the creature's own collision
		// height.
		pDestPos = pSrcPos;
		CVolColision pVolBicho = pBicho.GetVolColision();
		if (pVolBicho != null)
		{
			pDestPos.z += pVolBicho.GetAltura();
		}
	}

	private static int CalcDanioImpacto(CImpacto.TTipoImpacto TipoImpacto)
	{
		return 0;
	}

	private static bool TestEspecialTipoGranada(TVector3 pSrc, TVector3 pDest, TSector pSrcSector, TSector pDestSector)
	{
		// Both traces go through the source sector's map, so a null source sector fails before any
		// trace.
		if (pSrcSector == null)
		{
			return false;
		}
		TVector3 vec3ChoqueIda = default(TVector3);
		TSector pSectorChoqueIda = null;
		// If either TraceLineGranada call returns true, the test passes. Otherwise both calls must
		// report a hit sector. The shot then passes only if the forward hit is no higher than the
		// target and the backward hit no higher than the source; for example, a forward hit at z 5
		// against a target at z 3 fails.
		if (pSrcSector.GetMapa().TraceLineGranada(pSrc, pDest, pSrcSector, pDestSector, ref pSectorChoqueIda, ref vec3ChoqueIda))
		{
			return true;
		}
		TVector3 vec3ChoqueVuelta = default(TVector3);
		TSector pSectorChoqueVuelta = null;
		if (pSrcSector.GetMapa().TraceLineGranada(pDest, pSrc, pDestSector, pSrcSector, ref pSectorChoqueVuelta, ref vec3ChoqueVuelta))
		{
			return true;
		}
		if (pSectorChoqueVuelta == null || pSectorChoqueIda == null)
		{
			return false;
		}
		return !(vec3ChoqueIda.z > pDest.z || vec3ChoqueVuelta.z > pSrc.z);
	}

	private static void CreaExplosion(TInfoDisparo pInfoDisparo)
	{
		if (pInfoDisparo != null && (pInfoDisparo.bCreaExplosionLogica || pInfoDisparo.bCreaExplosionGrafica))
		{
			TVector3 vec3PosExplosion = pInfoDisparo.vec3DestPos;
			// The explosion is placed on the floor of the destination sector, ignoring the target
			// height that GetPosDequalenex added. pDestSector must not be null when either
			// explosion flag is set.
			vec3PosExplosion.z = pInfoDisparo.pDestSector.GetAltura(vec3PosExplosion);
			if (pInfoDisparo.bCreaExplosionLogica)
			{
				Globals.g_pMundo.InsertaExplosion(vec3PosExplosion, pInfoDisparo.pDestSector, pInfoDisparo.TipoExplosionLogica, pInfoDisparo.pSrcBicho);
			}
			if (pInfoDisparo.bCreaExplosionGrafica)
			{
				// The last argument tells the graphic whether the explosion point lies inside some
				// vehicle.
				TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(vec3PosExplosion, pInfoDisparo.pDestSector, pInfoDisparo.TipoExplosionGrafica, UtilVehiculos.UTV_PuntoDentroDeAlgunVehiculo(vec3PosExplosion, pInfoDisparo.pDestSector));
			}
		}
	}

	private static void CreaSonidoFisicoFuente(TInfoDisparo pInfoDisparo)
	{
		if (!pInfoDisparo.bSonidoFisicoSrc)
		{
			return;
		}
		// With a window source, the sound plays twice: at the creature's own position and at the
		// window position, each in its own sector's scenario. Otherwise it plays once, in the
		// creature's m_nEscenario.
		if (!pInfoDisparo.bSonidoSrcDuplicado)
		{
			PrimSonidos.Play_SonidoFisicoPos(pInfoDisparo.uFLIFisicoFuente, pInfoDisparo.vec3SrcPos, pInfoDisparo.pSrcBicho.m_nEscenario, pInfoDisparo.TipoSonFis, null, 0.75f);
		}
		else
		{
			PrimSonidos.Play_SonidoFisicoPos(pInfoDisparo.uFLIFisicoFuente, pInfoDisparo.vec3SrcPos, pInfoDisparo.pSrcSector.GetIndiceEscenario(), pInfoDisparo.TipoSonFis, null, 0.75f);
			PrimSonidos.Play_SonidoFisicoPos(pInfoDisparo.uFLIFisicoFuente, pInfoDisparo.vec3SrcPosDuplicada, pInfoDisparo.pSrcSectorDuplicado.GetIndiceEscenario(), pInfoDisparo.TipoSonFis, null, 0.75f);
		}
	}

	/// <summary>
	/// A duplicated destination needs both sectors present. Missing sectors suppress the
	/// destination sounds instead of playing them against a null sector.
	/// </summary>
	private static bool FaltanSectoresDestino(TInfoDisparo pInfoDisparo)
	{
		if (pInfoDisparo.bSonidoDestDuplicado)
		{
			return pInfoDisparo.pDestSector == null || pInfoDisparo.pDestSectorDuplicado == null;
		}
		return pInfoDisparo.pDestSector == null;
	}

	private static void CreaSonidoFisicoDestino(TInfoDisparo pInfoDisparo)
	{
		// The destination physical sound is skipped for bDisparoFogueo shots even when the table
		// enables it.
		if (!pInfoDisparo.bSonidoFisicoDest || FaltanSectoresDestino(pInfoDisparo) || pInfoDisparo.bDisparoFogueo)
		{
			return;
		}
		PrimSonidos.Play_SonidoFisicoPos(pInfoDisparo.uFLIFisicoDestino, pInfoDisparo.vec3DestPos, pInfoDisparo.pDestSector.GetIndiceEscenario(), pInfoDisparo.TipoSonFis, null, 0.75f);
		if (pInfoDisparo.bSonidoDestDuplicado)
		{
			PrimSonidos.Play_SonidoFisicoPos(pInfoDisparo.uFLIFisicoDestino, pInfoDisparo.vec3DestPosDuplicada, pInfoDisparo.pDestSectorDuplicado.GetIndiceEscenario(), pInfoDisparo.TipoSonFis, null, 0.75f);
		}
	}

	private static void CreaSonidoLogicoFuente(TInfoDisparo pInfoDisparo)
	{
		if (pInfoDisparo.bSonidoLogicoSrc)
		{
			uint uFLISonido = pInfoDisparo.uFLILogicoFuente;
			PrimSonidos.PlaySonidoLogico(uFLISonido, pInfoDisparo.vec3SrcPos, pInfoDisparo.pSrcSector, pInfoDisparo.pSrcBicho);
			if (pInfoDisparo.bSonidoSrcDuplicado)
			{
				PrimSonidos.PlaySonidoLogico(uFLISonido, pInfoDisparo.vec3SrcPosDuplicada, pInfoDisparo.pSrcSectorDuplicado, pInfoDisparo.pSrcBicho);
			}
		}
	}

	private static void CreaSonidoLogicoDestino(TInfoDisparo pInfoDisparo)
	{
		if (!pInfoDisparo.bSonidoLogicoDest)
		{
			return;
		}
		// A logical explosion replaces the table's destination sound code with a fixed code built
		// by Base.STR2FLI. That code is played instead of uFLILogicoDestino.
		uint uFLISonido = pInfoDisparo.bCreaExplosionLogica ? Base.STR2FLI('E', 'X', 'P', 'L') : pInfoDisparo.uFLILogicoDestino;
		if (!FaltanSectoresDestino(pInfoDisparo))
		{
			PrimSonidos.PlaySonidoLogico(uFLISonido, pInfoDisparo.vec3DestPos, pInfoDisparo.pDestSector, pInfoDisparo.pSrcBicho);
			if (pInfoDisparo.bSonidoDestDuplicado)
			{
				PrimSonidos.PlaySonidoLogico(uFLISonido, pInfoDisparo.vec3DestPosDuplicada, pInfoDisparo.pDestSectorDuplicado, pInfoDisparo.pSrcBicho);
			}
		}
	}

	private static bool CreaDanioPorExplosion(TInfoDisparo pInfoDisparo)
	{
		// The logical explosion flag alone decides whether damage comes from the explosion. When
		// it does, EjecutaDisparo skips direct and bullet damage.
		return pInfoDisparo != null && pInfoDisparo.bCreaExplosionLogica;
	}

	private static void HazDanio_Directo(TInfoDisparo pInfoDisparo)
	{
		TMsgImpacto MsgImpacto = new TMsgImpacto();
		CImpacto Impacto = new CImpacto();
		Impacto.Set(pInfoDisparo.TipoImpacto);
		if (pInfoDisparo.bDanioEspecifico)
		{
			Impacto.SetDano(pInfoDisparo.iCantidadDanioEspecifico);
		}
		MsgImpacto.DescPosOrigen.Posicion = pInfoDisparo.vec3SrcPos;
		MsgImpacto.DescPosOrigen.pSector = pInfoDisparo.pSrcSector;
		// For a window source, the message carries the source's dummy instead of the creature. The
		// origin position is still the creature's own vec3SrcPos and sector.
		MsgImpacto.pBicho = pInfoDisparo.bSonidoSrcDuplicado ? null : pInfoDisparo.pSrcBicho;
		MsgImpacto.pDummy = pInfoDisparo.bSonidoSrcDuplicado ? pInfoDisparo.pSrcBicho.GetDummy() : null;
		MsgImpacto.pImpacto = Impacto;
		pInfoDisparo.pDestBicho.RecibeMensaje(5, MsgImpacto);
	}

	private static void HazDanio_ConBala(TInfoDisparo pInfoDisparo, TVector3 pPosFinalDanio, TSector pSecFinalDanio)
	{
		// The bullet starts only if allocation succeeds and both Init and MeteBalaEnMundo return
		// 0; otherwise nothing is fired. Start receives true when bHaceDanioMiBala is off or
		// bDisparoFogueo is on.
		CBala pBala = AlocaBala(pInfoDisparo.pSrcBicho);
		if (pBala != null
			&& pBala.Init(pInfoDisparo.pSrcBicho, pPosFinalDanio, pSecFinalDanio, pInfoDisparo.TipoImpacto, pInfoDisparo.bSonidoSrcDuplicado, true, true, false, 0u) == 0
			&& Globals.g_pMundo.MeteBalaEnMundo(pBala) == 0)
		{
			pBala.Start(!pInfoDisparo.bHaceDanioMiBala || pInfoDisparo.bDisparoFogueo);
		}
	}

	/// <summary>
	/// The bullet class follows the creature's initial side: 0, 1 and 2 map to CBalaAliada,
	/// CBalaAlemana and CBalaNeutral. Any other value, or a null creature, gives null, which
	/// HazDanio_ConBala treats as no bullet.
	/// </summary>
	internal static CBala AlocaBala(CBicho pBicho)
	{
		CBala pBala = null;
		if (pBicho != null)
		{
			if (pBicho.GetTipoBandoInicial() == 0u)
			{
				pBala = new CBalaAliada();
			}
			else if (pBicho.GetTipoBandoInicial() == 1u)
			{
				pBala = new CBalaAlemana();
			}
			else if (pBicho.GetTipoBandoInicial() == 2u)
			{
				pBala = new CBalaNeutral();
			}
		}
		return pBala;
	}

	public ShootSupport()
	{
	}
}
