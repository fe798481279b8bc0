/*
 * Answers line-of-sight questions between creatures, positions and targets. CalcPosCabeza finds
 * the eye point of a creature, using its vehicle or dummy when it is inside one. Each test first
 * traces the line through the map geometry. It then checks the segment against the volumes of
 * occluding creatures and against the occluding special collision volumes, but only those on the
 * same map. The first hit ends the test with false.
 */
using System.Runtime.CompilerServices;

public class TestVisibilidad
{
	/// <summary>
	/// Shared by every call of the first TestVisibilidadPosicion, which Sets it before its loop and
	/// Ends it after.
	/// </summary>
	private static CLinkedListIterator<TVolColEspecial> s_TVolColEspecial_iter = new CLinkedListIterator<TVolColEspecial>();

	/// <summary>
	/// Inside a vehicle, and not in FST_EN_EXTERIOR_HABITACULO, the eye point comes from the active
	/// dummy, or else from the vehicle; otherwise it comes from the creature. A non-zero periscope
	/// height replaces the volume height: z 10 with volume height 2 gives 12, and with periscope 5
	/// it gives 15.
	/// </summary>
	public static void CalcPosCabeza(ref TVector3 Posicion, ref TSector ppSector, CBicho pBicho, float fAlturaPeriscopio = 0f)
	{
		CVolColision cVolColision = null;
		if (pBicho.GetBichoHabitaculoEnElQueEsta() != null && pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO)
		{
			CDummy dummy = pBicho.GetDummy();
			if (dummy != null && dummy.EstaActivo())
			{
				Posicion = dummy.GetPos();
				ppSector = dummy.GetSector();
				cVolColision = dummy.GetVolColision();
			}
			else
			{
				CBicho bichoHabitaculoEnElQueEsta = pBicho.GetBichoHabitaculoEnElQueEsta();
				Posicion = bichoHabitaculoEnElQueEsta.m_DescPos.Posicion;
				ppSector = bichoHabitaculoEnElQueEsta.GetSector();
				cVolColision = bichoHabitaculoEnElQueEsta.GetVolColision();
			}
		}
		else
		{
			Posicion = pBicho.m_DescPos.Posicion;
			ppSector = pBicho.GetSector();
			cVolColision = pBicho.GetVolColision();
		}
		if (fAlturaPeriscopio != 0f)
		{
			Posicion.z += fAlturaPeriscopio;
		}
		else if (cVolColision != null)
		{
			Posicion.z += cVolColision.GetAltura();
		}
	}

	/// <summary>
	/// Same rules as the overload above, without returning a sector.
	/// </summary>
	public static void CalcPosCabeza(ref TVector3 Posicion, CBicho pBicho, float fAlturaPeriscopio = 0f)
	{
		CVolColision cVolColision = null;
		if (pBicho.GetBichoHabitaculoEnElQueEsta() != null && pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO)
		{
			CDummy dummy = pBicho.GetDummy();
			if (dummy != null && dummy.EstaActivo())
			{
				Posicion = dummy.GetPos();
				cVolColision = dummy.GetVolColision();
			}
			else
			{
				CBicho bichoHabitaculoEnElQueEsta = pBicho.GetBichoHabitaculoEnElQueEsta();
				Posicion = bichoHabitaculoEnElQueEsta.m_DescPos.Posicion;
				cVolColision = bichoHabitaculoEnElQueEsta.GetVolColision();
			}
		}
		else
		{
			Posicion = pBicho.m_DescPos.Posicion;
			cVolColision = pBicho.GetVolColision();
		}
		if (fAlturaPeriscopio != 0f)
		{
			Posicion.z += fAlturaPeriscopio;
		}
		else if (cVolColision != null)
		{
			Posicion.z += cVolColision.GetAltura();
		}
	}

	/// <summary>
	/// The line is traced from the sector of the viewer's eye point, which may be a vehicle's or
	/// dummy's sector. The occluder map, though, comes from the viewer's own sector.
	/// </summary>
	public static bool TestVisibilidadBicho(CBicho pBichoVidente, CBicho pBichoDestino)
	{
		bool visible = true;
		TVector3 P = default(TVector3);
		TSector pSector = null;
		CalcPosCabeza(ref P, ref pSector, pBichoVidente);
		TVector3 P2 = default(TVector3);
		TSector pSector2 = null;
		CalcPosCabeza(ref P2, ref pSector2, pBichoDestino);
		visible = pSector.GetMapa().TraceLineVisible(P, P2, pSector);
		if (visible)
		{
			CMapa mapa = pBichoVidente.GetSector().GetMapa();
			foreach (CBicho pOclusor in Globals.g_pMundo.GetListaBichosOclusores().realList)
			{
				// The target, the viewer and the vehicle the viewer is in never block.
				if (pBichoDestino != pOclusor && pBichoVidente != pOclusor && pBichoVidente.GetBichoHabitaculoEnElQueEsta() != pOclusor && pOclusor.GetSector() != null && mapa == pOclusor.GetSector().GetMapa())
				{
					CVolColision volColision = pOclusor.GetVolColision();
					if (volColision != null)
					{
						visible = !CVolColision.IntersecaSegmentoConVolumen(P, P2, volColision, pOclusor.m_DescPos.Posicion, pOclusor.GetAngulo());
						if (!visible)
						{
							break;
						}
					}
				}
			}
			if (visible)
			{
				for (CLinkedListIterator<TVolColEspecial> cLinkedListIterator = new CLinkedListIterator<TVolColEspecial>(Globals.g_pMundo.GetListaVolColisionEspecial(), _bFF: true); visible && !cLinkedListIterator.IsAtEnd; cLinkedListIterator++)
				{
					TVolColEspecial tVolColEspecial = (TVolColEspecial)cLinkedListIterator;
					// Only occluding special volumes are tested, and only when their main or
					// second sector lies on this map.
					if (!tVolColEspecial.EsOclusor() || ((tVolColEspecial.pSector == null || tVolColEspecial.pSector.GetMapa() != mapa) && (tVolColEspecial.pSectorSecundario == null || tVolColEspecial.pSectorSecundario.GetMapa() != mapa)))
					{
						continue;
					}
					visible = !CVolColision.IntersecaSegmentoConVolumen(P, P2, tVolColEspecial.pVolCol, tVolColEspecial.vPos, tVolColEspecial.tAng);
				}
			}
		}
		return visible;
	}

	/// <summary>
	/// Ignored occluders also exempt the vehicle each of them is in. The origin is used as given,
	/// with no eye-height adjustment.
	/// </summary>
	public static bool TestVisibilidadPosicion(TDescriptorPosicion OrigenDescPos, TVector3 PosDestino, CBicho pOclusorIgnorable1 = null, CBicho pOclusorIgnorable2 = null)
	{
		bool visible = OrigenDescPos.pSector.GetMapa().TraceLineVisible(OrigenDescPos.Posicion, PosDestino, OrigenDescPos.pSector);
		if (visible)
		{
			CMapa mapa = OrigenDescPos.pSector.GetMapa();
			foreach (CBicho pOclusor in Globals.g_pMundo.GetListaBichosOclusores().realList)
			{
				if ((pOclusorIgnorable1 != null && (pOclusorIgnorable1 == pOclusor || pOclusorIgnorable1.GetBichoHabitaculoEnElQueEsta() == pOclusor)) || (pOclusorIgnorable2 != null && (pOclusorIgnorable2 == pOclusor || pOclusorIgnorable2.GetBichoHabitaculoEnElQueEsta() == pOclusor)) || pOclusor.GetSector() == null || mapa != pOclusor.GetSector().GetMapa())
				{
					continue;
				}
				CVolColision volColision = pOclusor.GetVolColision();
				if (volColision != null)
				{
					visible = !CVolColision.IntersecaSegmentoConVolumen(OrigenDescPos.Posicion, PosDestino, volColision, pOclusor.m_DescPos.Posicion, pOclusor.GetAngulo());
					if (!visible)
					{
						break;
					}
				}
			}
			if (visible)
			{
				s_TVolColEspecial_iter.Set(Globals.g_pMundo.GetListaVolColisionEspecial(), true);
				for (CLinkedListIterator<TVolColEspecial> cLinkedListIterator = s_TVolColEspecial_iter; visible && !cLinkedListIterator.IsAtEnd; cLinkedListIterator++)
				{
					TVolColEspecial tVolColEspecial = (TVolColEspecial)cLinkedListIterator;
					if (!tVolColEspecial.EsOclusor() || ((tVolColEspecial.pSector == null || tVolColEspecial.pSector.GetMapa() != mapa) && (tVolColEspecial.pSectorSecundario == null || tVolColEspecial.pSectorSecundario.GetMapa() != mapa)))
					{
						continue;
					}
					visible = !CVolColision.IntersecaSegmentoConVolumen(OrigenDescPos.Posicion, PosDestino, tVolColEspecial.pVolCol, tVolColEspecial.vPos, tVolColEspecial.tAng);
				}
				s_TVolColEspecial_iter.End();
			}
		}
		return visible;
	}

	/// <summary>
	/// Uses only the destination's position.
	/// </summary>
	public static bool TestVisibilidadPosicion(TDescriptorPosicion OrigenDescPos, TDescriptorPosicion DestinoDescPos, CBicho pOclusorIgnorable1, CBicho pOclusorIgnorable2)
	{
		return TestVisibilidadPosicion(OrigenDescPos, DestinoDescPos.Posicion, pOclusorIgnorable1, pOclusorIgnorable2);
	}

	/// <summary>
	/// Returns false when the target has no sector. The origin is the window view point or the eye
	/// point. The destination is the eye point for a creature, or the window view point when the
	/// target's creature is looking through a window. The test runs only when both sectors are
	/// non-null and in the same scenario.
	/// </summary>
	public static bool TestVisibilidadTarget(CBicho pBichoOrigen, CTargetVisto TargetVisto)
	{
		TDescriptorPosicion tDescriptorPosicion = new TDescriptorPosicion();
		TDescriptorPosicion tDescriptorPosicion2 = new TDescriptorPosicion();
		bool result = false;
		tDescriptorPosicion.DP_NULL();
		tDescriptorPosicion2.DP_NULL();
		if (TargetVisto.GetpDescPos().pSector != null)
		{
			if (pBichoOrigen.CompruebaEstaMirandoPorVentana())
			{
				tDescriptorPosicion.CopyFrom(pBichoOrigen.GetPosALaQueMiroPorVentana());
			}
			else
			{
				tDescriptorPosicion.CopyFrom(pBichoOrigen.GetDescPos_INSTANCE());
				CalcPosCabeza(ref tDescriptorPosicion.Posicion, pBichoOrigen);
			}
			if (TargetVisto.EsBicho())
			{
				tDescriptorPosicion2.CopyFrom(TargetVisto.GetpDescPos());
				CalcPosCabeza(ref tDescriptorPosicion2.Posicion, TargetVisto.GetBicho());
			}
			else if (TargetVisto.GetBichoAunqueSeaDummy().CompruebaEstaMirandoPorVentana())
			{
				tDescriptorPosicion2.CopyFrom(TargetVisto.GetBichoAunqueSeaDummy().GetPosALaQueMiroPorVentana());
			}
			if (tDescriptorPosicion.pSector != null && tDescriptorPosicion2.pSector != null && tDescriptorPosicion.pSector.GetIndiceEscenario() == tDescriptorPosicion2.pSector.GetIndiceEscenario())
			{
				result = TestVisibilidadPosicion(tDescriptorPosicion, tDescriptorPosicion2.Posicion);
			}
		}
		return result;
	}
}
