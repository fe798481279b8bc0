/*
 * Models a collision volume as a shape code plus a height above its base z, with an ok flag that
 * Init sets and End clears. It is saved through a name registry, so a reader first recreates the
 * right subclass and then reads that object's fields. The static helpers switch on the shape
 * (point, cylinder, polygon) and cast to the matching subclass to test overlaps between volumes,
 * points, segments and map sectors, to measure squared gaps, and to find exit, escape and detour
 * points. Polygon work uses the world-space polygon that GetPolyMundo builds for a given position
 * and angle, while the exit-point and projection helpers work in the volume's local frame. The
 * sector walks are breadth-first searches that first reset the map's sector visit marks, and the
 * flag and criteria checks also queue through one static pool, so two such walks must not be
 * interleaved.
 */
using System;

public class CVolColision
{
	/// <summary>
	/// True only after a successful Init; End and a failed InitBase clear it. Serialise transfers
	/// this flag first, and the shape and height follow only when it is true.
	/// </summary>
	protected bool m_bOk;
	/// <summary>
	/// Stored as a raw uint and cast to FormaVolumen on read, so the numeric order of the enum is
	/// what gets saved; 0 is FORMAVOL_GENERICO.
	/// </summary>
	protected uint m_uFormaVolumen;
	/// <summary>
	/// Vertical extent above the position's z: the overlap and segment tests treat the volume as
	/// spanning from pos.z to pos.z + m_fAltura.
	/// </summary>
	protected float m_fAltura;
	/// <summary>
	/// Capacity of s_PoolSectores; the sector walks stop queuing new sectors once this many have
	/// been pushed in one walk.
	/// </summary>
	protected const int MAX_SECTORES_ABARCADOS_VOLUMEN = 50;

	/// <summary>
	/// One static queue shared by every VolumenEstaSobreSectores* walk. A walk pushes at the tail
	/// and pops from the head, nulling each slot it pops, so its contents are meaningful only
	/// during a single call.
	/// </summary>
	protected static TSector[] s_PoolSectores = new TSector[MAX_SECTORES_ABARCADOS_VOLUMEN];

	/// <summary>
	/// The values are cast to and from m_uFormaVolumen and written by Serialise as numbers, so
	/// reordering or inserting members changes what saved data and existing shape codes mean.
	/// </summary>
	public enum FormaVolumen
	{
		/// <summary>
		/// The static tests have no case for this shape, so a generic volume gets false, 0 or an
		/// unchanged output from every dispatcher in this class.
		/// </summary>
		FORMAVOL_GENERICO,
		FORMAVOL_CILINDRICO,
		FORMAVOL_POLIGONAL,
		FORMAVOL_PUNTUAL,
		// The octahedron that the static cannon's firing test lets through (CComporCanionEstatico).
		TPG_OCAEDRO
	}

	/// <summary>
	/// Side of a vertex relative to the exit ray in CalcPuntoSalidaVolColision_VolPoligonal, chosen
	/// by the sign of the 2D cross product of the direction with the vertex.
	/// </summary>
	private enum TLado
	{
		LADO_IZQUIERDO,
		LADO_DERECHO
	}

	public CVolColision()
	{
		// A new volume is not usable until one of the Init overloads succeeds.
		m_bOk = false;
	}

	/// <summary>
	/// The base version records shape 0 (FORMAVOL_GENERICO) and takes only the height from the
	/// configuration node.
	/// </summary>
	public virtual int Init(CMsb pMsb)
	{
		return InitBase(pMsb, 0u);
	}

	/// <summary>
	/// Calls End first, so re-initialising an object starts from the not-ok state. Reads the ALTURA
	/// key; if it is missing, returns 1 and leaves the object not ok, and neither the height nor
	/// the shape is changed. Example: a node with ALTURA 2.5 and shape 1 returns 0 with height 2.5
	/// and a cylindrical shape code.
	/// </summary>
	public int InitBase(CMsb pMsb, uint uFormaVolumen = 0u)
	{
		End();
		int result = 0;
		CMsb msbAltura = pMsb.FindKey("ALTURA");
		if (msbAltura != null)
		{
			m_fAltura = msbAltura.GetFloat();
			m_uFormaVolumen = uFormaVolumen;
		}
		else
		{
			result = 1;
		}
		m_bOk = result == 0;
		return result;
	}

	/// <summary>
	/// Direct initialisation without a configuration node; it cannot fail and always returns 0.
	/// </summary>
	public int Init(uint uFormaVolumen, float fAltura)
	{
		End();
		m_uFormaVolumen = uFormaVolumen;
		m_fAltura = fAltura;
		m_bOk = true;
		return 0;
	}

	/// <summary>
	/// Only drops the ok flag; the height and shape keep their values until the next Init or a read
	/// in Serialise.
	/// </summary>
	public virtual void End()
	{
		if (IsOk())
		{
			m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public float GetAltura()
	{
		return m_fAltura;
	}

	public void SetAltura(float fAlt)
	{
		m_fAltura = fAlt;
	}

	public FormaVolumen GetFormaVolumen()
	{
		return (FormaVolumen)m_uFormaVolumen;
	}

	/// <summary>
	/// The base volume reports 0. The polygon branches of the intersection tests use this radius,
	/// or its squared counterpart below, as a bounding-circle prefilter before the exact polygon
	/// test.
	/// </summary>
	public virtual float GetRadioMaximo2DVolumen()
	{
		return 0f;
	}

	public virtual float GetRadio2Maximo2DVolumen()
	{
		return 0f;
	}

	/// <summary>
	/// On read, BorraVars zeroes the fields first, so an object saved as not ok comes back with
	/// height 0 and shape 0. Writing and reading must follow the same order: flag, then shape, then
	/// height. The return value is always 0.
	/// </summary>
	public virtual int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		m_bOk = _pRW.savType(m_bOk);
		if (m_bOk)
		{
			m_uFormaVolumen = _pRW.savType(m_uFormaVolumen);
			m_fAltura = _pRW.savType(m_fAltura);
		}
		return 0;
	}

	/// <summary>
	/// Resets to height 0 and shape 0 (FORMAVOL_GENERICO) before Serialise reads into this object.
	/// </summary>
	private void BorraVars()
	{
		m_fAltura = 0f;
		m_uFormaVolumen = 0u;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Looks up the registry name under which this object's concrete type is saved and recreated.
	/// </summary>
	public static string RegistroName(CVolColision pObj)
	{
		return RegistroVolColision.GetTipoVolColision(pObj);
	}

	public static CVolColision RegistroCreate(string pszNombre)
	{
		return RegistroVolColision.CreaVolColision(pszNombre);
	}

	/// <summary>
	/// Writes the registry name, or an empty string for null, then lets the instance save itself.
	/// On read, an empty name gives null and any other name creates a fresh instance, which then
	/// reads its own fields; the caller must use the returned reference. Example: saving null
	/// writes "" and reading it back returns null without calling Serialise.
	/// </summary>
	public static CVolColision sav_registro(ISavRW _pRW, CVolColision aThis)
	{
		string nombreRegistro = _pRW.savStandardSerialise((aThis != null) ? RegistroName(aThis) : "");
		if (_pRW.IsReading())
		{
			aThis = ((nombreRegistro.Length > 0) ? RegistroCreate(nombreRegistro) : null);
		}
		if (aThis != null)
		{
			aThis.Serialise(_pRW);
		}
		return aThis;
	}

	/// <summary>
	/// fRadio_2 is a squared radius, compared against a squared distance so no square root is
	/// needed. Example: point (3,4), centre (0,0), fRadio_2 25 gives 25 &lt;= 25, so true.
	/// </summary>
	public static bool SiPuntoDentroDeCirculo(TVector2 Punto, TVector2 Centro, float fRadio_2)
	{
		return GlobalMembers.Dist2Vector(Punto, Centro) <= fRadio_2;
	}

	/// <summary>
	/// Same test with a 3D centre whose z is ignored.
	/// </summary>
	public static bool SiPuntoDentroDeCirculo(TVector2 Punto, TVector3 Centro, float fRadio_2)
	{
		return GlobalMembers.Mod2Vector(new TVector2
		{
			x = Centro.x - Punto.x,
			y = Centro.y - Punto.y
		}) <= fRadio_2;
	}

	/// <summary>
	/// Two volumes intersect when their vertical spans overlap and their footprints overlap in XY.
	/// Every shape pair with no case below, including generic volumes, yields false. The XY tests
	/// compare squared distances against squared radii or squared sums of radii.
	/// </summary>
	public static bool SiIntersecanVolumenes(CVolColision UnVol, TVector3 PosUno, TAngulo AngUno, CVolColision OtroVol, TVector3 PosOtro, TAngulo AngOtro)
	{
		bool result = false;
		float topUno = PosUno.z + UnVol.GetAltura();
		float topOtro = PosOtro.z + OtroVol.GetAltura();
		// The spans count as overlapping when they only touch, since only a strict gap fails.
		// Example: one volume at z 0 with height 2 and the other at z 2 passes, because 2 > 2 is
		// false.
		if (!(PosUno.z > topOtro) && !(PosOtro.z > topUno))
		{
			switch (UnVol.GetFormaVolumen())
			{
			case FormaVolumen.FORMAVOL_PUNTUAL:
				switch (OtroVol.GetFormaVolumen())
				{
				case FormaVolumen.FORMAVOL_PUNTUAL:
					// 16 is compared with the squared XY distance, so two point volumes collide
					// when their centres are at most 4 apart in XY.
					result = (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= 16f);
					break;
				case FormaVolumen.FORMAVOL_CILINDRICO:
				{
					// The point lies inside when its squared XY distance to the centre is within
					// the squared radius.
					float radio2 = ((CVolColisionCilindro)OtroVol).GetRadio();
					radio2 *= radio2;
					result = (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= radio2);
					break;
				}
				case FormaVolumen.FORMAVOL_POLIGONAL:
					// Cheap bounding-circle check with the polygon's squared maximum radius first;
					// only if it passes is the world-space polygon built and the exact containment
					// test run.
					if (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= OtroVol.GetRadio2Maximo2DVolumen())
					{
						result = ((CVolColisionPoligonal)OtroVol).GetPolyMundo(PosOtro, AngOtro).IsInside(new TVector2(PosUno.x, PosUno.y));
					}
					break;
				}
				break;
			case FormaVolumen.FORMAVOL_CILINDRICO:
			{
				// The first cylinder's radius is read once and reused by all three inner cases.
				float radioUno = ((CVolColisionCilindro)UnVol).GetRadio();
				switch (OtroVol.GetFormaVolumen())
				{
				case FormaVolumen.FORMAVOL_PUNTUAL:
					result = (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= radioUno * radioUno);
					break;
				case FormaVolumen.FORMAVOL_CILINDRICO:
				{
					// Two circles overlap when the centre distance is at most the sum of the
					// radii. Example: radii 1 and 2 with centres 3 apart give 9 <= 9, so true.
					float sumaRadios = ((CVolColisionCilindro)OtroVol).GetRadio() + radioUno;
					sumaRadios *= sumaRadios;
					result = (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= sumaRadios);
					break;
				}
				case FormaVolumen.FORMAVOL_POLIGONAL:
				{
					// Prefilter: if the centres are farther apart than the polygon's maximum
					// radius plus the cylinder radius, they cannot meet and the circle-polygon
					// test is skipped.
					float radioMaxOtro = OtroVol.GetRadioMaximo2DVolumen();
					float radioCil = ((CVolColisionCilindro)UnVol).GetRadio();
					float suma = radioMaxOtro + radioCil;
					float suma2 = suma * suma;
					if (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= suma2)
					{
						CPolygonRegion2 pPoly = ((CVolColisionPoligonal)OtroVol).GetPolyMundo(PosOtro, AngOtro);
						result = Intersecciones.SiIntersecaCirculoPoligono(new TVector2(PosUno.x, PosUno.y), radioUno, pPoly);
					}
					break;
				}
				}
				break;
			}
			case FormaVolumen.FORMAVOL_POLIGONAL:
			{
				// The first volume's world polygon is built once here and shared by the three
				// inner cases.
				CPolygonRegion2 polyMundo = ((CVolColisionPoligonal)UnVol).GetPolyMundo(PosUno, AngUno);
				switch (OtroVol.GetFormaVolumen())
				{
				case FormaVolumen.FORMAVOL_PUNTUAL:
					// Mirror of the point-versus-polygon case, with the polygon now the first
					// volume, so its squared maximum radius is the prefilter.
					if (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= UnVol.GetRadio2Maximo2DVolumen())
					{
						result = polyMundo.IsInside(new TVector2(PosOtro.x, PosOtro.y));
					}
					break;
				case FormaVolumen.FORMAVOL_CILINDRICO:
				{
					float radioMaxUno = UnVol.GetRadioMaximo2DVolumen();
					float radioOtro = ((CVolColisionCilindro)OtroVol).GetRadio();
					float suma = radioMaxUno + radioOtro;
					float suma2 = suma * suma;
					if (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= suma2)
					{
						result = Intersecciones.SiIntersecaCirculoPoligono(new TVector2(PosOtro.x, PosOtro.y), ((CVolColisionCilindro)OtroVol).GetRadio(), polyMundo);
					}
					break;
				}
				case FormaVolumen.FORMAVOL_POLIGONAL:
				{
					// Two polygons can only meet when their bounding circles overlap; only then is
					// the second world polygon built and the exact polygon-polygon test run.
					float radioMaximo2DVolumen = UnVol.GetRadioMaximo2DVolumen();
					float radioMaximo2DVolumenOtro = OtroVol.GetRadioMaximo2DVolumen();
					float suma = radioMaximo2DVolumen + radioMaximo2DVolumenOtro;
					float suma2 = suma * suma;
					if (GlobalMembers.Dist2VectorXY(PosUno, PosOtro) <= suma2)
					{
						CPolygonRegion2 polyMundoOtro = ((CVolColisionPoligonal)OtroVol).GetPolyMundo(PosOtro, AngOtro);
						result = polyMundo.Intersects(polyMundoOtro);
					}
					break;
				}
				}
				break;
			}
			}
		}
		return result;
	}

	/// <summary>
	/// Same rules as the point branch of SiIntersecanVolumenes, but with no vertical check: only XY
	/// positions are compared.
	/// </summary>
	public static bool SiIntersecaPuntualConVolumen(TVector3 PosPunto, CVolColision OtroVol, TVector3 PosOtro, TAngulo AngOtro)
	{
		bool result = false;
		switch (OtroVol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_PUNTUAL:
			result = (GlobalMembers.Dist2VectorXY(PosPunto, PosOtro) <= 16f);
			break;
		case FormaVolumen.FORMAVOL_CILINDRICO:
		{
			float radio2 = ((CVolColisionCilindro)OtroVol).GetRadio();
			radio2 *= radio2;
			result = (GlobalMembers.Dist2VectorXY(PosPunto, PosOtro) <= radio2);
			break;
		}
		case FormaVolumen.FORMAVOL_POLIGONAL:
			if (GlobalMembers.Dist2VectorXY(PosPunto, PosOtro) <= OtroVol.GetRadio2Maximo2DVolumen())
			{
				result = ((CVolColisionPoligonal)OtroVol).GetPolyMundo(PosOtro, AngOtro).IsInside(new TVector2(PosPunto.x, PosPunto.y));
			}
			break;
		}
		return result;
	}

	/// <summary>
	/// The cylinder is given by position and radius instead of an object; like the point version,
	/// it skips the vertical test and compares only XY.
	/// </summary>
	public static bool SiIntersecaCilindroConVolumen(TVector3 PosCil, float fRadioCil, CVolColision OtroVol, TVector3 PosOtro, TAngulo AngOtro)
	{
		bool result = false;
		switch (OtroVol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_PUNTUAL:
			result = (GlobalMembers.Dist2VectorXY(PosCil, PosOtro) <= fRadioCil * fRadioCil);
			break;
		case FormaVolumen.FORMAVOL_CILINDRICO:
		{
			float sumaRadios = ((CVolColisionCilindro)OtroVol).GetRadio() + fRadioCil;
			sumaRadios *= sumaRadios;
			result = (GlobalMembers.Dist2VectorXY(PosCil, PosOtro) <= sumaRadios);
			break;
		}
		case FormaVolumen.FORMAVOL_POLIGONAL:
		{
			float radioMaximo2DVolumen = OtroVol.GetRadioMaximo2DVolumen();
			float radioCil = fRadioCil;
			float suma = radioMaximo2DVolumen + radioCil;
			float suma2 = suma * suma;
			if (GlobalMembers.Dist2VectorXY(PosCil, PosOtro) <= suma2)
			{
				CPolygonRegion2 pPoly = ((CVolColisionPoligonal)OtroVol).GetPolyMundo(PosOtro, AngOtro);
				result = Intersecciones.SiIntersecaCirculoPoligono(new TVector2(PosCil.x, PosCil.y), fRadioCil, pPoly);
			}
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Strict comparisons, so spans that merely touch do not intersect here, unlike the vertical
	/// test in SiIntersecanVolumenes. Example: 0..2 against 2..3 gives 0 &lt; 3 true but 2 &lt; 2
	/// false, so false.
	/// </summary>
	public static bool IntersecanEnZ(float fBaseUno, float fTopUno, float fBaseDos, float fTopDos)
	{
		return fBaseUno < fTopDos && fBaseDos < fTopUno;
	}

	public static bool SectorCumpleFlags(TSector pSector, uint uEncendidos, uint uApagados)
	{
		// Every bit in uEncendidos must be set and every bit in uApagados must be clear. Example:
		// flags 0101, on-mask 0001, off-mask 0010 gives true. Zero masks always pass.
		return (pSector.GetFlags() & uEncendidos) == uEncendidos && (~pSector.GetFlags() & uApagados) == uApagados;
	}

	/// <summary>
	/// A null sector or an unhandled shape gives false. A point checks only its own sector.
	/// Cylinders and polygons walk breadth-first from the start sector into neighbours their
	/// footprint overlaps. The walk fails as soon as such a neighbour misses the flags or is
	/// reached across a wall whose jump exceeds 0.2.
	/// </summary>
	public static bool VolumenEstaSobreSectoresConFlags(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang, uint uEncendidos, uint uApagados)
	{
		bool result = false;
		if (pSector != null)
		{
			switch (Vol.GetFormaVolumen())
			{
			case FormaVolumen.FORMAVOL_PUNTUAL:
				result = SectorCumpleFlags(pSector, uEncendidos, uApagados);
				break;
			case FormaVolumen.FORMAVOL_CILINDRICO:
				if (SectorCumpleFlags(pSector, uEncendidos, uApagados))
				{
					// Visit marks on the map are cleared before the walk; without this, sectors
					// marked by an earlier walk would be skipped.
					pSector.GetMapa().ResetVisitaSectores();
					result = true;
					float radio = ((CVolColisionCilindro)Vol).GetRadio();
					uint numEnPool = 0u;
					uint idxPool = 0u;
					// The start sector is queued and marked so the walk never re-enters it.
					s_PoolSectores[numEnPool++] = pSector;
					pSector.SetVisitado();
					// Ends when the queue is drained or when any check has already failed.
					while (idxPool < numEnPool && result)
					{
						TSector sectorActual = s_PoolSectores[idxPool];
						// Popped slots are nulled so the shared pool does not keep the sector
						// after it has been processed.
						s_PoolSectores[idxPool++] = null;
						TPared[] paredes = sectorActual.GetParedes();
						int idxPared = 0;
						TSector sectorVecino;
						// Visits each wall of the current sector, stopping early once result is
						// false.
						for (uint numParedes = sectorActual.GetNumParedes(); numParedes != 0 && result; numParedes--)
						{
							sectorVecino = paredes[idxPared].GetOtroSector();
							// Walls with no sector on the other side are skipped, so they never
							// fail this check.
							if (sectorVecino != null && !sectorVecino.EstaVisitado())
							{
								// The neighbour is marked even if the volume does not overlap it,
								// so it is tested at most once per walk.
								sectorVecino.SetVisitado();
								if (SiIntersecaCilindroConSector(sectorVecino, Pos, radio))
								{
									result = SectorCumpleFlags(sectorVecino, uEncendidos, uApagados);
									if (result)
									{
										// The jump is checked on the wall that was crossed to
										// reach the neighbour, not on the neighbour's own walls.
										result = !HaySaltoEnPared(paredes[idxPared], 0.2f);
										if (result)
										{
											// Pushes stop once MAX_SECTORES_ABARCADOS_VOLUMEN (50)
											// sectors are pooled; sectors beyond the cap are not
											// explored further.
											if (numEnPool < MAX_SECTORES_ABARCADOS_VOLUMEN)
											{
												s_PoolSectores[numEnPool++] = sectorVecino;
											}
										}
									}
								}
							}
							idxPared++;
						}
					}
				}
				break;
			case FormaVolumen.FORMAVOL_POLIGONAL:
				if (SectorCumpleFlags(pSector, uEncendidos, uApagados))
				{
					// Same walk as the cylinder case; the footprint is the world polygon, built
					// once before the loop.
					pSector.GetMapa().ResetVisitaSectores();
					result = true;
					CPolygonRegion2 polyMundo = ((CVolColisionPoligonal)Vol).GetPolyMundo(Pos, Ang);
					uint numEnPool = 0u;
					uint idxPool = 0u;
					s_PoolSectores[numEnPool++] = pSector;
					pSector.SetVisitado();
					while (idxPool < numEnPool && result)
					{
						TSector sectorActual = s_PoolSectores[idxPool];
						s_PoolSectores[idxPool++] = null;
						TPared[] paredes = sectorActual.GetParedes();
						int idxPared = 0;
						TSector sectorVecino;
						for (uint numParedes = sectorActual.GetNumParedes(); numParedes != 0 && result; numParedes--)
						{
							sectorVecino = paredes[idxPared].GetOtroSector();
							if (sectorVecino != null && !sectorVecino.EstaVisitado())
							{
								sectorVecino.SetVisitado();
								if (SiIntersecaPoligonoConSector(sectorVecino, polyMundo))
								{
									result = SectorCumpleFlags(sectorVecino, uEncendidos, uApagados);
									if (result)
									{
										result = !HaySaltoEnPared(paredes[idxPared], 0.2f);
										// Same cap as the cylinder branch: past 50 pushes,
										// neighbours are still checked but no longer queued.
										if (result && numEnPool < MAX_SECTORES_ABARCADOS_VOLUMEN)
										{
											s_PoolSectores[numEnPool++] = sectorVecino;
										}
									}
								}
							}
							idxPared++;
						}
					}
				}
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Same breadth-first walk as VolumenEstaSobreSectoresConFlags, with a caller criterion instead
	/// of flags. Every wall the footprint touches is also validated: its jump must not exceed
	/// fSaltoMax, and unless bGlobo it must lead to another sector. A null sector or an unhandled
	/// shape gives false.
	/// </summary>
	public static bool VolumenEstaSobreSectoresCorrectos(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang, FN_SECTOR_CRITERIA pFCriterioCorreccion, float fSaltoMax = 0.2f, bool bGlobo = false)
	{
		bool result = false;
		if (pSector != null)
		{
			switch (Vol.GetFormaVolumen())
			{
			case FormaVolumen.FORMAVOL_PUNTUAL:
				result = pFCriterioCorreccion(pSector);
				break;
			case FormaVolumen.FORMAVOL_CILINDRICO:
				if (pFCriterioCorreccion(pSector))
				{
					pSector.GetMapa().ResetVisitaSectores();
					result = true;
					float radio = ((CVolColisionCilindro)Vol).GetRadio();
					uint numEnPool = 0u;
					uint idxPool = 0u;
					s_PoolSectores[numEnPool++] = pSector;
					pSector.SetVisitado();
					// Validates the start sector's touched walls before the walk; its return value
					// (whether any wall was touched) is discarded, and only the validity written
					// into result matters.
					TestParedesValidasConCilindro(pSector, Pos, radio, fSaltoMax, ref result, bGlobo);
					while (idxPool < numEnPool && result)
					{
						TSector sectorActual = s_PoolSectores[idxPool];
						s_PoolSectores[idxPool++] = null;
						TPared[] paredes = sectorActual.GetParedes();
						int idxPared = 0;
						TSector sectorVecino;
						for (uint numParedes = sectorActual.GetNumParedes(); numParedes != 0 && result; numParedes--)
						{
							sectorVecino = paredes[idxPared].GetOtroSector();
							// Here the cap is checked before the neighbour is marked. Once 50
							// sectors have been pushed in total (the count never drops), further
							// neighbours are neither marked nor tested.
							if (sectorVecino != null && !sectorVecino.EstaVisitado() && numEnPool < MAX_SECTORES_ABARCADOS_VOLUMEN)
							{
								sectorVecino.SetVisitado();
								// The helper can set result to false through its ref; the trailing
								// && result keeps the criterion from running on a sector whose
								// touched walls are invalid.
								if (IntersecaCilindroSectorParedesValidas(sectorVecino, Pos, radio, fSaltoMax, ref result, bGlobo) && result)
								{
									result = pFCriterioCorreccion(sectorVecino);
									if (result)
									{
										s_PoolSectores[numEnPool++] = sectorVecino;
									}
								}
							}
							idxPared++;
						}
					}
				}
				break;
			case FormaVolumen.FORMAVOL_POLIGONAL:
				if (pFCriterioCorreccion(pSector))
				{
					pSector.GetMapa().ResetVisitaSectores();
					result = true;
					CPolygonRegion2 polyMundo = ((CVolColisionPoligonal)Vol).GetPolyMundo(Pos, Ang);
					uint numEnPool = 0u;
					uint idxPool = 0u;
					s_PoolSectores[numEnPool++] = pSector;
					pSector.SetVisitado();
					// Validates the start sector's walls against the world polygon before the
					// walk, just as the cylinder branch does.
					TestParedesValidasConPoligono(pSector, polyMundo, fSaltoMax, ref result, bGlobo);
					while (idxPool < numEnPool && result)
					{
						TSector sectorActual = s_PoolSectores[idxPool];
						s_PoolSectores[idxPool++] = null;
						TPared[] paredes = sectorActual.GetParedes();
						int idxPared = 0;
						TSector sectorVecino;
						for (uint numParedes = sectorActual.GetNumParedes(); numParedes != 0 && result; numParedes--)
						{
							sectorVecino = paredes[idxPared].GetOtroSector();
							if (sectorVecino != null && !sectorVecino.EstaVisitado())
							{
								sectorVecino.SetVisitado();
								// As in the cylinder branch, an invalid touched wall has already
								// cleared result, so the criterion is not evaluated.
								if (IntersecaPoligonoSectorParedesValidas(sectorVecino, polyMundo, fSaltoMax, ref result, bGlobo) && result)
								{
									result = pFCriterioCorreccion(sectorVecino);
									// Unlike the cylinder branch, neighbours keep being marked and
									// tested after the cap; only queuing stops.
									if (result && numEnPool < MAX_SECTORES_ABARCADOS_VOLUMEN)
									{
										s_PoolSectores[numEnPool++] = sectorVecino;
									}
								}
							}
							idxPared++;
						}
					}
				}
				break;
			}
		}
		return result;
	}

	public static bool SiIntersecaPuntoConSector(TSector pSector, TVector3 Posicion)
	{
		// A point volume overlaps a sector exactly when its position lies inside the sector.
		return pSector.PuntoEnSector(Posicion);
	}

	/// <summary>
	/// True if any wall segment meets the circle or any wall's start vertex lies within the radius.
	/// If no wall qualifies, the circle is either wholly inside or wholly outside the sector, so
	/// testing the single rim point (x + r, y) decides which.
	/// </summary>
	public static bool SiIntersecaCilindroConSector(TSector pSector, TVector3 PosCentroCil, float fRadioCil)
	{
		bool bInterseca = false;
		uint numParedes = pSector.GetNumParedes();
		TPared[] paredes = pSector.GetParedes();
		int idxPared = 0;
		// Post-decrement: the body runs exactly GetNumParedes times and stops at the first hit.
		while (!bInterseca && numParedes-- != 0)
		{
			bInterseca = (Geometry.geom2d_if_intersect_segment_circle(paredes[idxPared].GetCoordInicial().x, paredes[idxPared].GetCoordInicial().y, paredes[idxPared].VecPared.x, paredes[idxPared].VecPared.y, PosCentroCil.x, PosCentroCil.y, fRadioCil) != 0);
			if (!bInterseca)
			{
				// Also catches a corner of the sector that lies inside the circle when the segment
				// test reports nothing for that wall.
				bInterseca = (GlobalMembers.Dist2Vector(new TVector2(PosCentroCil.x, PosCentroCil.y), paredes[idxPared].GetCoordInicial()) <= fRadioCil * fRadioCil);
			}
			idxPared++;
		}
		if (!bInterseca)
		{
			bInterseca = pSector.PuntoEnSector(new TVector2(PosCentroCil.x + fRadioCil, PosCentroCil.y));
		}
		return bInterseca;
	}

	/// <summary>
	/// Three stages, each skipped once a hit is found: a polygon vertex inside the sector, then a
	/// sector wall start inside the polygon, then any polygon edge crossing any wall segment. The
	/// last stage catches overlaps where neither shape has a vertex inside the other.
	/// </summary>
	public static bool SiIntersecaPoligonoConSector(TSector pSector, CPolygonRegion2 PolyMundo)
	{
		bool bInterseca = false;
		ulong numAristas = PolyMundo.GetNEdges();
		TPolygonEdge2[] edges = PolyMundo.GetEdges();
		int idxArista = 0;
		for (uint i = 0u; i < numAristas && !bInterseca; i++)
		{
			bInterseca = pSector.PuntoEnSector(edges[idxArista].vPos);
			idxArista++;
		}
		ulong numParedes = pSector.GetNumParedes();
		TPared[] paredes = pSector.GetParedes();
		int idxPared = 0;
		for (uint i = 0u; i < numParedes && !bInterseca; i++)
		{
			bInterseca = PolyMundo.IsInside(paredes[idxPared].GetCoordInicial());
			idxPared++;
		}
		// Starting from the last vertex makes the first tested edge the closing one, from the last
		// vertex back to vertex 0.
		float xAnterior = PolyMundo.GetVertex(PolyMundo.GetNEdges() - 1u).x;
		float yAnterior = PolyMundo.GetVertex(PolyMundo.GetNEdges() - 1u).y;
		// Likewise, the first wall segment runs from the last wall's start to the first wall's
		// start.
		float xParedAnterior = pSector.GetPared(pSector.GetNumParedes() - 1u).GetCoordInicial().x;
		float yParedAnterior = pSector.GetPared(pSector.GetNumParedes() - 1u).GetCoordInicial().y;
		for (uint i = 0u; i < numAristas && !bInterseca; i++)
		{
			float xVertice = PolyMundo.GetVertex(i).x;
			float yVertice = PolyMundo.GetVertex(i).y;
			// The wall pointers restart for each polygon edge. The previous-wall coordinates need
			// no reset: after a full inner pass they end on the last wall's start, which is their
			// starting value.
			paredes = pSector.GetParedes();
			idxPared = 0;
			for (uint j = 0u; j < numParedes && !bInterseca; j++)
			{
				float xPared = paredes[idxPared].GetCoordInicial().x;
				float yPared = paredes[idxPared].GetCoordInicial().y;
				bInterseca = (Geometry.geom2d_if_intersect_segment_segment(xAnterior, yAnterior, xVertice - xAnterior, yVertice - yAnterior, xParedAnterior, yParedAnterior, xPared - xParedAnterior, yPared - yParedAnterior) != 0);
				xParedAnterior = xPared;
				yParedAnterior = yPared;
				idxPared++;
			}
			xAnterior = xVertice;
			yAnterior = yVertice;
		}
		return bInterseca;
	}

	/// <summary>
	/// The wall test both detects touching and sets pbParedesValidas. When no wall is touched, the
	/// rim-point test decides whether the circle lies inside the sector, as in
	/// SiIntersecaCilindroConSector.
	/// </summary>
	public static bool IntersecaCilindroSectorParedesValidas(TSector pSector, TVector3 PosCentroCil, float fRadioCil, float fSaltoMax, ref bool pbParedesValidas, bool bGlobo = false)
	{
		bool result = TestParedesValidasConCilindro(pSector, PosCentroCil, fRadioCil, fSaltoMax, ref pbParedesValidas, bGlobo);
		if (!result)
		{
			result = pSector.PuntoEnSector(new TVector2(PosCentroCil.x + fRadioCil, PosCentroCil.y));
		}
		return result;
	}

	/// <summary>
	/// Returns true as soon as a polygon edge crosses a wall. Otherwise it checks containment both
	/// ways: a polygon vertex in the sector, or a wall start in the polygon.
	/// </summary>
	public static bool IntersecaPoligonoSectorParedesValidas(TSector pSector, CPolygonRegion2 PolyMundo, float fSaltoMax, ref bool pbParedesValidas, bool bGlobo = false)
	{
		if (TestParedesValidasConPoligono(pSector, PolyMundo, fSaltoMax, ref pbParedesValidas, bGlobo))
		{
			return true;
		}
		// A false return from the wall test means no edge crossed, and that test starts by setting
		// the flag to true, so the containment checks run.
		if (pbParedesValidas)
		{
			TPolygonEdge2[] edges = PolyMundo.GetEdges();
			uint nEdges = PolyMundo.GetNEdges();
			for (uint i = 0u; i < nEdges; i++)
			{
				if (pSector.PuntoEnSector(edges[i].vPos))
				{
					return true;
				}
			}
			TPared[] paredes = pSector.GetParedes();
			uint numParedes = pSector.GetNumParedes();
			for (uint i = 0u; i < numParedes; i++)
			{
				if (PolyMundo.IsInside(paredes[i].GetCoordInicial()))
				{
					return true;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Returns whether any polygon edge crosses any wall segment, and sets pbParedesValidas to
	/// false at the first crossing of an invalid wall, which ends both loops. The flag starts true,
	/// so with no crossings it stays true.
	/// </summary>
	public static bool TestParedesValidasConPoligono(TSector pSector, CPolygonRegion2 PolyMundo, float fSaltoMax, ref bool pbParedesValidas, bool bGlobo = false)
	{
		bool result = false;
		pbParedesValidas = true;
		float xAnterior = PolyMundo.GetVertex(PolyMundo.GetNEdges() - 1u).x;
		float yAnterior = PolyMundo.GetVertex(PolyMundo.GetNEdges() - 1u).y;
		for (uint i = 0u; i < PolyMundo.GetNEdges() && pbParedesValidas; i++)
		{
			float xVertice = PolyMundo.GetVertex(i).x;
			float yVertice = PolyMundo.GetVertex(i).y;
			// Wall segments run from the previous wall's start to the current wall's start, so the
			// segment tested at idxPared belongs to the wall before it; GetAnteriorPared below
			// picks that wall for validation.
			float xParedAnterior = pSector.GetPared(pSector.GetNumParedes() - 1u).GetCoordInicial().x;
			float yParedAnterior = pSector.GetPared(pSector.GetNumParedes() - 1u).GetCoordInicial().y;
			TPared[] paredes = pSector.GetParedes();
			int idxPared = 0;
			for (uint j = 0u; j < pSector.GetNumParedes() && pbParedesValidas; j++)
			{
				float xPared = paredes[idxPared].GetCoordInicial().x;
				float yPared = paredes[idxPared].GetCoordInicial().y;
				if (Geometry.geom2d_if_intersect_segment_segment(xAnterior, yAnterior, xVertice - xAnterior, yVertice - yAnterior, xParedAnterior, yParedAnterior, xPared - xParedAnterior, yPared - yParedAnterior) != 0)
				{
					result = true;
					TPared anteriorPared = pSector.GetAnteriorPared(paredes[idxPared]);
					// A crossed wall is valid when its jump is within fSaltoMax and, unless
					// bGlobo, it has a sector on the other side.
					pbParedesValidas = (!HaySaltoEnPared(anteriorPared, fSaltoMax) && (bGlobo || anteriorPared.GetOtroSector() != null));
				}
				xParedAnterior = xPared;
				yParedAnterior = yPared;
				idxPared++;
			}
			xAnterior = xVertice;
			yAnterior = yVertice;
		}
		return result;
	}

	/// <summary>
	/// Returns whether the circle touches any wall, by segment test or by the wall start being
	/// within the radius. pbParedesValidas starts true and becomes false at the first touched wall
	/// that is invalid, which also ends the loop.
	/// </summary>
	public static bool TestParedesValidasConCilindro(TSector pSector, TVector3 PosCentroCil, float fRadioCil, float fSaltoMax, ref bool pbParedesValidas, bool bGlobo = false)
	{
		bool result = false;
		pbParedesValidas = true;
		uint numParedes = pSector.GetNumParedes();
		TPared[] paredes = pSector.GetParedes();
		int idxPared = 0;
		while (pbParedesValidas && numParedes-- != 0)
		{
			if (Geometry.geom2d_if_intersect_segment_circle(paredes[idxPared].GetCoordInicial().x, paredes[idxPared].GetCoordInicial().y, paredes[idxPared].VecPared.x, paredes[idxPared].VecPared.y, PosCentroCil.x, PosCentroCil.y, fRadioCil) != 0 || GlobalMembers.Dist2Vector(new TVector2(PosCentroCil.x, PosCentroCil.y), paredes[idxPared].GetCoordInicial()) <= fRadioCil * fRadioCil)
			{
				result = true;
				pbParedesValidas = (!HaySaltoEnPared(paredes[idxPared], fSaltoMax) && (bGlobo || paredes[idxPared].GetOtroSector() != null));
			}
			idxPared++;
		}
		return result;
	}

	/// <summary>
	/// Passes true for the null-wall flag, so the reporting in the full overload stays switched
	/// off.
	/// </summary>
	public static void CalcSectoresBajoVolumen(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang, CDynamicSet<TSector> pConjunto)
	{
		bool algunSectorNulo = true;
		CalcSectoresBajoVolumen(Vol, Pos, pSector, Ang, pConjunto, ref algunSectorNulo);
	}

	/// <summary>
	/// pConjunto is both the output and the breadth-first queue: elements are read by index while
	/// new ones are appended. The start sector is always inserted. Only cylinders and polygons are
	/// expanded; a null sector returns with nothing added. pbAlgunSectorNulo is only ever raised
	/// here: it becomes true when it was false on entry and the circle touches a wall with no other
	/// sector, so callers who want that report must pass false.
	/// </summary>
	public static void CalcSectoresBajoVolumen(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang, CDynamicSet<TSector> pConjunto, ref bool pbAlgunSectorNulo)
	{
		if (pSector == null)
		{
			return;
		}
		switch (Vol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_CILINDRICO:
		{
			float radio = ((CVolColisionCilindro)Vol).GetRadio();
			int idxConjunto = 0;
			// The start sector is inserted even if the circle does not overlap it, since the
			// volume is assumed to stand in it.
			pConjunto.Inserta(pSector);
			pSector.GetMapa().ResetVisitaSectores();
			pSector.SetVisitado();
			while (idxConjunto < pConjunto.Cuenta())
			{
				TSector elem = pConjunto.GetElem(idxConjunto++);
				TPared[] paredes = elem.GetParedes();
				int idxPared = 0;
				TSector sectorVecino;
				for (uint numParedes = elem.GetNumParedes(); numParedes > 0; numParedes--)
				{
					sectorVecino = paredes[idxPared].GetOtroSector();
					if (sectorVecino != null && !sectorVecino.EstaVisitado())
					{
						sectorVecino.SetVisitado();
						// Marked first, so a neighbour the circle misses is not retested when it
						// is reached through another wall.
						if (SiIntersecaCilindroConSector(sectorVecino, Pos, radio))
						{
							pConjunto.Inserta(sectorVecino);
						}
					}
					else if (!pbAlgunSectorNulo && sectorVecino == null && (Geometry.geom2d_if_intersect_segment_circle(paredes[idxPared].GetCoordInicial().x, paredes[idxPared].GetCoordInicial().y, paredes[idxPared].VecPared.x, paredes[idxPared].VecPared.y, Pos.x, Pos.y, radio) != 0 || GlobalMembers.Dist2Vector(new TVector2(Pos.x, Pos.y), paredes[idxPared].GetCoordInicial()) <= radio * radio))
					{
						pbAlgunSectorNulo = true;
					}
					idxPared++;
				}
			}
			break;
		}
		case FormaVolumen.FORMAVOL_POLIGONAL:
			// Polygons use the polygon walk; its shorter overload leaves pbAlgunSectorNulo
			// untouched.
			CalcSectoresBajoPoligono(((CVolColisionPoligonal)Vol).GetPolyMundo(Pos, Ang), pSector, pConjunto);
			break;
		}
	}

	/// <summary>
	/// Passes shouldGenBool false, so the null-wall flag is neither reset nor reported.
	/// </summary>
	public static void CalcSectoresBajoPoligono(CPolygonRegion2 Poly, TSector pSector, CDynamicSet<TSector> pConjunto)
	{
		bool algunSectorNulo = true;
		CalcSectoresBajoPoligono(Poly, pSector, pConjunto, ref algunSectorNulo, false);
	}

	/// <summary>
	/// Same breadth-first collection as the cylinder case, with the output set as queue. With
	/// shouldGenBool the flag is reset to false first and then raised when some polygon edge
	/// crosses a wall that has no sector behind it.
	/// </summary>
	public static void CalcSectoresBajoPoligono(CPolygonRegion2 Poly, TSector pSector, CDynamicSet<TSector> pConjunto, ref bool pbAlgunSectorNulo, bool shouldGenBool = true)
	{
		int idxConjunto = 0;
		pConjunto.Inserta(pSector);
		pSector.GetMapa().ResetVisitaSectores();
		pSector.SetVisitado();
		if (shouldGenBool)
		{
			pbAlgunSectorNulo = false;
		}
		while (idxConjunto < pConjunto.Cuenta())
		{
			TSector elem = pConjunto.GetElem(idxConjunto++);
			TPared[] paredes = elem.GetParedes();
			int idxPared = 0;
			TSector sectorVecino;
			for (uint numParedes = elem.GetNumParedes(); numParedes > 0; numParedes--)
			{
				sectorVecino = paredes[idxPared].GetOtroSector();
				if (sectorVecino != null && !sectorVecino.EstaVisitado())
				{
					sectorVecino.SetVisitado();
					if (SiIntersecaPoligonoConSector(sectorVecino, Poly))
					{
						pConjunto.Inserta(sectorVecino);
					}
				}
				else if (shouldGenBool && !pbAlgunSectorNulo && sectorVecino == null && SiIntersecaPoligonoConPared(paredes[idxPared], Poly))
				{
					pbAlgunSectorNulo = true;
				}
				idxPared++;
			}
		}
	}

	/// <summary>
	/// Collects the sectors under the volume but fails if any touched wall has a jump over 0.2 or
	/// leads to no sector (bGlobo is false). On failure the set is emptied and false is returned.
	/// pConjunto is not cleared first, and the walk reads whatever it already holds. Points and
	/// other shapes add nothing and return true.
	/// </summary>
	public static bool CalcSectoresBajoVolumenSinSalto(CVolColision Vol, TVector3 Pos, TSector pSector, TAngulo Ang, CDynamicSet<TSector> pConjunto)
	{
		bool bParedInvalida = false;
		if (pSector != null)
		{
			switch (Vol.GetFormaVolumen())
			{
			case FormaVolumen.FORMAVOL_CILINDRICO:
			{
				float radio = ((CVolColisionCilindro)Vol).GetRadio();
				bool pbParedesValidas = false;
				// The start sector is inserted only if the cylinder overlaps it with valid walls;
				// if it does not overlap at all, nothing is queued from it.
				if (IntersecaCilindroSectorParedesValidas(pSector, Pos, radio, 0.2f, ref pbParedesValidas, false))
				{
					if (pbParedesValidas)
					{
						pConjunto.Inserta(pSector);
					}
					bParedInvalida = !pbParedesValidas;
				}
				// Visit marks are reset after the start sector's test so the walk below starts
				// clean; the start is then marked so it is not re-added.
				pSector.GetMapa().ResetVisitaSectores();
				int idxConjunto = 0;
				pSector.SetVisitado();
				// The outer loop stops once an invalid wall is seen; in this cylinder branch the
				// current sector's remaining walls are still scanned.
				while (idxConjunto < pConjunto.Cuenta() && !bParedInvalida)
				{
					TSector elem = pConjunto.GetElem(idxConjunto++);
					TPared[] paredes = elem.GetParedes();
					int idxPared = 0;
					TSector sectorVecino;
					for (uint numParedes = elem.GetNumParedes(); numParedes > 0; numParedes--)
					{
						sectorVecino = paredes[idxPared].GetOtroSector();
						if (sectorVecino != null && !sectorVecino.EstaVisitado())
						{
							sectorVecino.SetVisitado();
							if (IntersecaCilindroSectorParedesValidas(sectorVecino, Pos, radio, 0.2f, ref pbParedesValidas, false))
							{
								if (pbParedesValidas)
								{
									pConjunto.Inserta(sectorVecino);
								}
								bParedInvalida = !pbParedesValidas;
							}
						}
						idxPared++;
					}
				}
				break;
			}
			case FormaVolumen.FORMAVOL_POLIGONAL:
			{
				CPolygonRegion2 polyMundo = ((CVolColisionPoligonal)Vol).GetPolyMundo(Pos, Ang);
				bool pbParedesValidas = false;
				if (IntersecaPoligonoSectorParedesValidas(pSector, polyMundo, 0.2f, ref pbParedesValidas, false))
				{
					if (pbParedesValidas)
					{
						pConjunto.Inserta(pSector);
					}
					bParedInvalida = !pbParedesValidas;
				}
				pSector.GetMapa().ResetVisitaSectores();
				int idxConjunto = 0;
				pSector.SetVisitado();
				while (idxConjunto < pConjunto.Cuenta() && !bParedInvalida)
				{
					TSector elem = pConjunto.GetElem(idxConjunto++);
					TPared[] paredes = elem.GetParedes();
					int idxPared = 0;
					TSector sectorVecino;
					// The polygon branch also stops scanning walls within a sector as soon as an
					// invalid wall is seen.
					for (uint numParedes = elem.GetNumParedes(); numParedes > 0 && !bParedInvalida; numParedes--)
					{
						sectorVecino = paredes[idxPared].GetOtroSector();
						if (sectorVecino != null && !sectorVecino.EstaVisitado())
						{
							sectorVecino.SetVisitado();
							if (IntersecaPoligonoSectorParedesValidas(sectorVecino, polyMundo, 0.2f, ref pbParedesValidas, false))
							{
								if (pbParedesValidas)
								{
									pConjunto.Inserta(sectorVecino);
								}
								bParedInvalida = !pbParedesValidas;
							}
						}
						idxPared++;
					}
				}
				break;
			}
			}
		}
		if (bParedInvalida)
		{
			// Emptied so callers never receive a partial set when the answer is false.
			pConjunto.Vacia();
		}
		return !bParedInvalida;
	}

	/// <summary>
	/// Intersects the line origin + lambda * direction with the sector plane z = A·x + B·y + C.
	/// Substituting gives lambda = (A·x0 + B·y0 + C − z0) / (dz − A·dx − B·dy). Example: flat plane
	/// z = 0, origin z 10, direction (0,0,−5) gives denominator −5 and lambda 2. Returns −10000 for
	/// a null sector, a near-parallel line or a hit outside the sector. The 2D hit point is written
	/// even when the hit is outside.
	/// </summary>
	public static float IntersecaSegmentoSector(TVector3 vOrigen, TVector3 vDireccion, TSector pSector, ref TVector2 pvPunto2D)
	{
		float result = -10000f;
		if (pSector != null)
		{
			float planoA = pSector.EcuacionPlano[0];
			float planoB = pSector.EcuacionPlano[1];
			float planoC = pSector.EcuacionPlano[2];
			double denominador = vDireccion.z - planoA * vDireccion.x - planoB * vDireccion.y;
			if (Math.Abs(denominador) > 9.9999999747524271E-07)
			{
				double lambda = (planoA * vOrigen.x + planoB * vOrigen.y + planoC - vOrigen.z) / denominador;
				pvPunto2D.x = vOrigen.x + (float)(vDireccion.x * lambda);
				pvPunto2D.y = vOrigen.y + (float)(vDireccion.y * lambda);
				if (pSector.PuntoEnSector(pvPunto2D))
				{
					result = (float)lambda;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same plane solve. The hit's z is then taken from the sector's own GetAltura rather than from
	/// the line, and containment is tested with that 3D point.
	/// </summary>
	public static float IntersecaSegmentoSector(TVector3 vOrigen, TVector3 vDireccion, TSector pSector, ref TVector3 pvPunto3D)
	{
		float result = -10000f;
		if (pSector != null)
		{
			float planoA = pSector.EcuacionPlano[0];
			float planoB = pSector.EcuacionPlano[1];
			float planoC = pSector.EcuacionPlano[2];
			double denominador = vDireccion.z - planoA * vDireccion.x - planoB * vDireccion.y;
			if (Math.Abs(denominador) > 9.9999999747524271E-07)
			{
				double lambda = (planoA * vOrigen.x + planoB * vOrigen.y + planoC - vOrigen.z) / denominador;
				pvPunto3D.x = vOrigen.x + (float)(vDireccion.x * lambda);
				pvPunto3D.y = vOrigen.y + (float)(vDireccion.y * lambda);
				pvPunto3D.z = pSector.GetAltura(pvPunto3D);
				if (pSector.PuntoEnSector(pvPunto3D))
				{
					result = (float)lambda;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Asks the map for the lambda at which the 2D projection of the ray enters the sector, then
	/// rejects the entry if the ray's height there is below the sector floor. Example: lambda 0.5,
	/// origin z 4, dz −4 gives z 2; with a floor at 3 the result is −10000.
	/// </summary>
	public static float CalcLambdaEntradaSegmentoPorEncimaDeSector(TVector3 vOrigen, TVector3 vDireccion, TSector pSector)
	{
		float result = -10000f;
		if (pSector != null)
		{
			TPared pRef = null;
			result = pSector.GetMapa().GetLambdaEntradaSector(pSector, vOrigen, new TVector2(vDireccion.x, vDireccion.y), ref pRef);
			if (result > -10000f)
			{
				TVector3 right = default(TVector3);
				right.x = vOrigen.x + vDireccion.x * result;
				right.y = vOrigen.y + vDireccion.y * result;
				right.z = pSector.GetAltura(right);
				if (vOrigen.z + vDireccion.z * result < right.z)
				{
					result = -10000f;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Gathers the sectors under the cylinder and, across all their walls, keeps the one nearest
	/// the centre in XY (by absolute signed distance) among those the circle touches. A wall
	/// qualifies when validity under the criterion differs across it, or when its jump is at least
	/// fSaltoAltura and its own sector's centroid is the higher one. Wall visit marks are set here
	/// and not cleared, so a wall marked earlier is skipped.
	/// </summary>
	public static bool CalcParedCondicionadaMasCercanaBajoVolumenCilindrico(CVolColisionCilindro VolCili, TVector3 PosCentroCil, TSector pSectorCil, FN_SECTOR_CRITERIA pFCondicionSectorValido, ref TPared ppPared, float fSaltoAltura = 0f)
	{
		float distancia;
		float distanciaMin = 1E+08f;
		bool sectorValido;
		bool otroSectorValido;
		bool result = false;
		ppPared = null;
		// Initial capacity 10; the set is filled by CalcSectoresBajoVolumen with a zero angle,
		// since a cylinder's footprint does not depend on rotation.
		CDynamicSet<TSector> sectores = new CDynamicSet<TSector>(10);
		CalcSectoresBajoVolumen(VolCili, PosCentroCil, pSectorCil, TAngulo.c_ZeroAng, sectores);
		TSector[] elementos = sectores.m_paElementos;
		int numSectores = sectores.Cuenta();
		int idxSector = 0;
		while (idxSector < numSectores)
		{
			TSector sector = elementos[idxSector];
			uint numParedes = sector.GetNumParedes();
			TPared[] paredes = sector.GetParedes();
			int idxPared = 0;
			sectorValido = pFCondicionSectorValido(sector);
			while (numParedes-- != 0)
			{
				// A wall with no other sector counts as having an invalid other side.
				otroSectorValido = (paredes[idxPared].pOtroSector != null && pFCondicionSectorValido(paredes[idxPared].pOtroSector));
				if (!paredes[idxPared].EstaVisitada())
				{
					// Walls failing this precondition are not marked, so they can still be picked
					// up from their twin in another collected sector.
					if (sectorValido == !otroSectorValido || paredes[idxPared].fSaltoMaximo >= fSaltoAltura)
					{
						paredes[idxPared].SetVisitada();
						// When both sides have the same validity, the wall is kept only if its own
						// sector's centroid is higher than the other side's. A wall with no other
						// sector is not kept on this path.
						if (Geometry.geom2d_if_intersect_segment_circle(paredes[idxPared].GetCoordInicial().x, paredes[idxPared].GetCoordInicial().y, paredes[idxPared].VecPared.x, paredes[idxPared].VecPared.y, PosCentroCil.x, PosCentroCil.y, VolCili.GetRadio()) != 0 && (sectorValido == !otroSectorValido || (paredes[idxPared].GetOtroSector() != null && PosCentroCil.z - paredes[idxPared].pSector.GetCentroide().z < PosCentroCil.z - paredes[idxPared].GetOtroSector().GetCentroide().z)))
						{
							// Only the magnitude matters, so the wall's side of the centre does
							// not affect which wall wins; distanciaMin starts at 1e8 so the first
							// qualifying wall is always taken.
							distancia = Geometry.geom2d_signed_dist_point_to_segment(PosCentroCil.x, PosCentroCil.y, paredes[idxPared].GetCoordInicial().x, paredes[idxPared].GetCoordInicial().y, paredes[idxPared].VecPared.x, paredes[idxPared].VecPared.y);
							distancia = Math.Abs(distancia);
							if (distancia < distanciaMin)
							{
								distanciaMin = distancia;
								ppPared = paredes[idxPared];
							}
						}
					}
				}
				idxPared++;
			}
			idxSector++;
		}
		// Returns true only if some wall qualified; ppPared holds it, and it is null otherwise.
		if (ppPared != null)
		{
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Rotates each local vertex by the angle and then translates it by the world XY: x' = x·cos −
	/// y·sin + Px, y' = x·sin + y·cos + Py. Example: local (1,0), 90°, position (5,5) gives (5,6).
	/// CalcNormals fills the edge normals that region code such as IsInside and
	/// IntersecaSegmentoConVolumen reads.
	/// </summary>
	public static void InitPolyMundo(CPolygonRegion2 pPoly, CVolColisionPoligonal VolPol, TVector3 PosMundo, TAngulo Ang)
	{
		pPoly.Init(VolPol.GetNumPuntos());
		Ang.SinCos(out var Sin, out var Cos);
		TVector2[] puntos = VolPol.GetPuntos();
		int idxPunto = 0;
		for (uint i = 0u; i < VolPol.GetNumPuntos(); i++)
		{
			TVector2 vertex = default(TVector2);
			vertex.x = puntos[idxPunto].x * Cos - puntos[idxPunto].y * Sin + PosMundo.x;
			vertex.y = puntos[idxPunto].x * Sin + puntos[idxPunto].y * Cos + PosMundo.y;
			pPoly.SetVertex(i, vertex);
			idxPunto++;
		}
		pPoly.CalcNormals();
	}

	/// <summary>
	/// Same rotation and translation into a plain polygon; no normals are computed for this type.
	/// </summary>
	public static void InitPolyMundo(CPolygon2 pPoly, CVolColisionPoligonal VolPol, TVector3 PosMundo, TAngulo Ang)
	{
		pPoly.Init(VolPol.GetNumPuntos());
		Ang.SinCos(out var Sin, out var Cos);
		TVector2[] puntos = VolPol.GetPuntos();
		int idxPunto = 0;
		for (uint i = 0u; i < VolPol.GetNumPuntos(); i++)
		{
			TVector2 vertex = default(TVector2);
			vertex.x = puntos[idxPunto].x * Cos - puntos[idxPunto].y * Sin + PosMundo.x;
			vertex.y = puntos[idxPunto].x * Sin + puntos[idxPunto].y * Cos + PosMundo.y;
			pPoly.SetVertex(i, vertex);
			idxPunto++;
		}
	}

	/// <summary>
	/// Each vertex is rotated, translated into world space at the position's z, and then converted
	/// to map coordinates, so the polygon ends up in map space rather than world space.
	/// </summary>
	public static void InitPolyTrazas(CPolygon2 pPoly, CVolColisionPoligonal VolPol, TVector3 PosMundo, TAngulo Ang, CTransformacionMundo TransMundo)
	{
		pPoly.Init(VolPol.GetNumPuntos());
		Ang.SinCos(out var Sin, out var Cos);
		TVector2[] puntos = VolPol.GetPuntos();
		int idxPunto = 0;
		for (uint i = 0u; i < VolPol.GetNumPuntos(); i++)
		{
			TVector3 vMundo = default(TVector3);
			vMundo.x = puntos[idxPunto].x * Cos - puntos[idxPunto].y * Sin + PosMundo.x;
			vMundo.y = puntos[idxPunto].x * Sin + puntos[idxPunto].y * Cos + PosMundo.y;
			vMundo.z = PosMundo.z;
			TVector2 vMapa = default(TVector2);
			TransMundo.MundoAMapa(ref vMapa, vMundo);
			pPoly.SetVertex(i, vMapa);
			idxPunto++;
		}
	}

	/// <summary>
	/// Treats the coordinate origin as the ray start and tests it against the edge from Inicio to
	/// Final. producto, the normal dotted with the origin relative to Inicio, tells the side. On
	/// the negative side, the crossing lambda is solved when the edge parameter,
	/// numerador/denominador, lies within [0,1] or within 0.01 of 0. Near the line (|producto| &lt;
	/// 0.001), a point stepped back by 0.02 along the direction decides. Other cases give −10000.
	/// </summary>
	public static float GetLambdaSalidaArista(TVector2 Inicio, TVector2 Final, TVector2 VecDireccion)
	{
		float lambda = 0f;
		TVector2 normal = default(TVector2);
		TVector2 origenRel = default(TVector2);
		TVector2 arista = default(TVector2);
		GlobalMembers.SubVector(ref arista, Final, Inicio);
		origenRel.x = 0f - Inicio.x;
		origenRel.y = 0f - Inicio.y;
		MapaDefs.HallaNormal(ref normal, arista);
		float producto = GlobalMembers.DotProdVector(normal, origenRel);
		if (producto < 0f)
		{
			float denominador = VecDireccion.y * arista.x - VecDireccion.x * arista.y;
			float numerador = VecDireccion.y * origenRel.x - VecDireccion.x * origenRel.y;
			// Sign-aware range test: for denominador > 0, 0 <= numerador <= denominador; for
			// denominador < 0 the inequalities flip, so no division is needed to know whether the
			// edge parameter is in [0,1].
			if ((denominador > 0f && numerador >= 0f && numerador <= denominador) || (denominador < 0f && numerador <= 0f && numerador >= denominador))
			{
				lambda = (arista.y * origenRel.x - arista.x * origenRel.y) / denominador;
			}
			else if (denominador != 0f && Math.Abs(numerador / denominador) < 0.01f)
			{
				lambda = (arista.y * origenRel.x - arista.x * origenRel.y) / denominador;
			}
			else
			{
				lambda = -10000f;
			}
		}
		else if (Math.Abs(producto) < 0.001f)
		{
			TVector2 desplazado = default(TVector2);
			GlobalMembers.AddScaledVector(ref desplazado, origenRel, VecDireccion, -0.02f);
			if (GlobalMembers.DotProdVector(normal, desplazado) > 0f)
			{
				lambda = 0f;
			}
		}
		else
		{
			lambda = -10000f;
		}
		return lambda;
	}

	/// <summary>
	/// Squared distance from the cylinder's side to the point's axis. When one span lies wholly
	/// above the other, the vertical gap is added as a second squared term; otherwise only the XY
	/// gap counts. Example: radius 1 at (0,0,0) with height 2, point at (4,0,5): XY gap 3, vertical
	/// gap 3, result 18.
	/// </summary>
	public static float CalcDistanciaCilindricoAPuntual_2(CVolColisionCilindro pVolCili, TVector3 PosCili, CVolColisionPuntual pVolPunt, TVector3 PosPuntual)
	{
		if (PosCili.z + pVolCili.GetAltura() < PosPuntual.z)
		{
			float distXY = GlobalMembers.DistVectorXY(PosCili, PosPuntual) - pVolCili.GetRadio();
			float distZ = PosPuntual.z - (PosCili.z + pVolCili.GetAltura());
			return distXY * distXY + distZ * distZ;
		}
		if (PosPuntual.z + pVolPunt.GetAltura() < PosCili.z)
		{
			float distXY = GlobalMembers.DistVectorXY(PosCili, PosPuntual) - pVolCili.GetRadio();
			float distZ = PosCili.z - (PosPuntual.z + pVolPunt.GetAltura());
			return distXY * distXY + distZ * distZ;
		}
		float dist = GlobalMembers.DistVectorXY(PosCili, PosPuntual) - pVolCili.GetRadio();
		return dist * dist;
	}

	/// <summary>
	/// Like the point version, but the XY gap subtracts both radii and is clamped to 0 when the
	/// circles overlap. Example: radii 1 and 2, centres 5 apart, spans overlapping: (5 − 3)² = 4.
	/// </summary>
	public static float CalcDistanciaCilindricoACilindrico_2(CVolColisionCilindro pVolCili, TVector3 PosCili, CVolColisionCilindro pVolOtroCili, TVector3 PosOtroCili)
	{
		if (PosCili.z + pVolCili.GetAltura() < PosOtroCili.z)
		{
			float distXY = GlobalMembers.DistVectorXY(PosCili, PosOtroCili) - pVolCili.GetRadio() - pVolOtroCili.GetRadio();
			if (distXY < 0f)
			{
				distXY = 0f;
			}
			float distZ = PosOtroCili.z - (PosCili.z + pVolCili.GetAltura());
			return distXY * distXY + distZ * distZ;
		}
		if (PosOtroCili.z + pVolOtroCili.GetAltura() < PosCili.z)
		{
			float distXY = GlobalMembers.DistVectorXY(PosCili, PosOtroCili) - pVolCili.GetRadio() - pVolOtroCili.GetRadio();
			if (distXY < 0f)
			{
				distXY = 0f;
			}
			float distZ = PosCili.z - (PosOtroCili.z + pVolOtroCili.GetAltura());
			return distXY * distXY + distZ * distZ;
		}
		float dist = GlobalMembers.DistVectorXY(PosCili, PosOtroCili) - pVolCili.GetRadio() - pVolOtroCili.GetRadio();
		if (dist < 0f)
		{
			dist = 0f;
		}
		return dist * dist;
	}

	/// <summary>
	/// The XY gap is 0 when the cylinder centre is inside the world polygon. Otherwise the centre
	/// is projected on each edge line: an edge counts when the projection reports a non-negative
	/// distance with a parameter in [0,1]. Falling past the end of one edge and before the start of
	/// the next makes the shared vertex the nearest feature. The radius is then subtracted, the
	/// result clamped to 0, and the vertical gap added as in the other distance helpers.
	/// </summary>
	public static float CalcDistanciaCilindricoAPoligonal_2(CVolColisionCilindro pVolCili, TVector3 PosCili, CVolColisionPoligonal pVolPoly, TVector3 PosPoly, TAngulo AngPoly)
	{
		float lambdaAnterior = 0f;
		float lambdaActual = 0f;
		float distAnterior = 0f;
		float distActual = 0f;
		float distMin = 100000000f;
		TVector2 vArista = default(TVector2);
		CPolygonRegion2 polyMundo = pVolPoly.GetPolyMundo(PosPoly, AngPoly);
		TVector2 posCili2D = default(TVector2);
		GlobalMembers.SetVector(ref posCili2D, PosCili.x, PosCili.y);
		float result;
		if (!polyMundo.IsInside(posCili2D))
		{
			TPolygonEdge2[] edges = polyMundo.GetEdges();
			int idxActual = 0;
			int idxAnterior = (int)(polyMundo.GetNEdges() - 1);
			bool enVertice = false;
			GlobalMembers.SubVector(ref vArista, edges[idxActual].vPos, edges[idxAnterior].vPos);
			// The first edge processed is the closing edge from the last vertex to vertex 0; its
			// distance seeds distMin when it is non-negative.
			Geometry.geom2d_project_point_on_line(PosCili.x, PosCili.y, edges[idxAnterior].vPos.x, edges[idxAnterior].vPos.y, vArista.x, vArista.y, ref lambdaAnterior, ref distAnterior);
			if (distAnterior >= 0f)
			{
				distMin = distAnterior;
			}
			idxAnterior = idxActual;
			idxActual++;
			// Covers the remaining n − 1 edges, stopping early once the nearest feature is found
			// to be a vertex.
			for (uint i = 0u; i < polyMundo.GetNEdges() - 1 && !enVertice; i++)
			{
				GlobalMembers.SubVector(ref vArista, edges[idxActual].vPos, edges[idxAnterior].vPos);
				Geometry.geom2d_project_point_on_line(PosCili.x, PosCili.y, edges[idxAnterior].vPos.x, edges[idxAnterior].vPos.y, vArista.x, vArista.y, ref lambdaActual, ref distActual);
				if (distActual >= 0f)
				{
					// The previous edge's parameter ended at or beyond 1 and this edge's starts at
					// or below 0, so the centre faces the corner between them; the straight
					// distance to that vertex is final.
					if (lambdaAnterior >= 1f && lambdaActual <= 0f)
					{
						if (distAnterior > 0f)
						{
							enVertice = true;
							distMin = GlobalMembers.DistVector(edges[idxAnterior].vPos, posCili2D);
						}
					}
					else if (lambdaActual >= 0f && lambdaActual <= 1f && distActual < distMin)
					{
						distMin = distActual;
					}
				}
				idxAnterior = idxActual;
				idxActual++;
				lambdaAnterior = lambdaActual;
				distAnterior = distActual;
			}
			distMin -= pVolCili.GetRadio();
			if (distMin < 0f)
			{
				distMin = 0f;
			}
		}
		else
		{
			distMin = 0f;
		}
		if (PosCili.z + pVolCili.GetAltura() < PosPoly.z)
		{
			float distZ = PosPoly.z - (PosCili.z + pVolCili.GetAltura());
			result = distMin * distMin + distZ * distZ;
		}
		else if (PosPoly.z + pVolPoly.GetAltura() < PosCili.z)
		{
			float distZ = PosCili.z - (PosPoly.z + pVolPoly.GetAltura());
			result = distMin * distMin + distZ * distZ;
		}
		else
		{
			result = distMin * distMin;
		}
		return result;
	}

	/// <summary>
	/// Polygon: finds where the segment enters and leaves the world polygon in XY and reports a hit
	/// if the segment's height at either crossing lies within the volume's span, the entry being
	/// checked first. A segment that crosses no edge gives false. Cylinder: solves the segment
	/// against the circle and checks heights at the two crossings the same way. Points always give
	/// false.
	/// </summary>
	public static bool IntersecaSegmentoConVolumen(TVector3 Origen, TVector3 Destino, CVolColision Vol, TVector3 PosVol, TAngulo AngVol)
	{
		bool result = false;
		switch (Vol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_POLIGONAL:
		{
			TVector3 vSegmento = default(TVector3);
			GlobalMembers.SubVector(ref vSegmento, Destino, Origen);
			CPolygonRegion2 polyMundo = ((CVolColisionPoligonal)Vol).GetPolyMundo(PosVol, AngVol);
			float lambdaEntrada = -10000f;
			float lambdaSalida = -10000f;
			TPolygonEdge2[] edges = polyMundo.GetEdges();
			int idxActual = 0;
			int idxAnterior = (int)(polyMundo.GetNEdges() - 1);
			// Stops once both an entry and an exit have been found.
			for (uint i = 0u; i < polyMundo.GetNEdges() && (lambdaEntrada == -10000f || lambdaSalida == -10000f); i++)
			{
				float lambda = -10000f;
				TVector2 vArista = default(TVector2);
				GlobalMembers.SubVector(ref vArista, edges[idxActual].vPos, edges[idxAnterior].vPos);
				float denominador = vSegmento.y * vArista.x - vSegmento.x * vArista.y;
				float difX = edges[idxAnterior].vPos.x - Origen.x;
				float difY = edges[idxAnterior].vPos.y - Origen.y;
				float numSegmento = vArista.x * difY - vArista.y * difX;
				float numArista = vSegmento.x * difY - vSegmento.y * difX;
				// Sign-aware parameter test for both the segment (numSegmento/denominador) and the
				// edge (numArista/denominador) being in [0,1), without dividing.
				if ((denominador > 0f && numSegmento >= 0f && numArista >= 0f && numSegmento < denominador && numArista < denominador) || (denominador < 0f && numSegmento <= 0f && numArista <= 0f && numSegmento > denominador && numArista > denominador))
				{
					lambda = numSegmento / denominador;
					// The segment direction's dot product with the edge normal classifies the
					// crossing: positive is stored as the entry, otherwise as the exit.
					if (vSegmento.x * edges[idxAnterior].lNormal.x + vSegmento.y * edges[idxAnterior].lNormal.y > 0f)
					{
						lambdaEntrada = lambda;
					}
					else
					{
						lambdaSalida = lambda;
					}
				}
				idxAnterior = idxActual;
				idxActual++;
			}
			if (lambdaEntrada != -10000f)
			{
				float zCorte = Origen.z + lambdaEntrada * vSegmento.z;
				result = zCorte >= PosVol.z && zCorte <= PosVol.z + Vol.GetAltura();
			}
			if (!result && lambdaSalida != -10000f)
			{
				float zCorte = Origen.z + lambdaSalida * vSegmento.z;
				result = zCorte >= PosVol.z && zCorte <= PosVol.z + Vol.GetAltura();
			}
			break;
		}
		case FormaVolumen.FORMAVOL_CILINDRICO:
		{
			TVector3 vSegmento = default(TVector3);
			GlobalMembers.SubVector(ref vSegmento, Destino, Origen);
			float radio = ((CVolColisionCilindro)Vol).GetRadio();
			// Solving |O + lambda·d − C|² = r² in XY gives lambda = −p/m ± sqrt(disc/m), with m =
			// |d|², p = (O − C)·d and disc = r² − |O − C|² + p²/m. Example: O (−2,0), D (2,0), C
			// (0,0), r 1: m 16, p −8, disc 1, centre 0.5, half-width 0.25, so lambdas 0.25 and
			// 0.75.
			double mod2Segmento = vSegmento.x * vSegmento.x + vSegmento.y * vSegmento.y;
			double dist2Origen = (Origen.x - PosVol.x) * (Origen.x - PosVol.x) + (Origen.y - PosVol.y) * (Origen.y - PosVol.y);
			double proyeccion = (Origen.x - PosVol.x) * vSegmento.x + (Origen.y - PosVol.y) * vSegmento.y;
			double radio2 = radio * radio;
			float lambda1 = -10000f;
			float lambda2 = -10000f;
			// Taken when the XY length is essentially zero, as for a vertical segment; both
			// crossings are then set to 0 if the origin lies inside the circle, so only the
			// origin's height is tested.
			if (mod2Segmento * 3.402823E+38 <= (double)radio)
			{
				if (dist2Origen < radio2)
				{
					lambda1 = 0f;
					lambda2 = 0f;
				}
			}
			else
			{
				double invMod2 = 1.0 / mod2Segmento;
				double discriminante = radio2 - dist2Origen + proyeccion * proyeccion * invMod2;
				if (discriminante > 0.0)
				{
					double centro = 0.0 - proyeccion * invMod2;
					double semiAncho = Unity.Mathematics.math.sqrt((float)(discriminante * invMod2));
					lambda1 = (float)(centro - semiAncho);
					lambda2 = (float)(centro + semiAncho);
				}
			}
			if (lambda1 != -10000f)
			{
				float zCorte = Origen.z + lambda1 * vSegmento.z;
				result = zCorte >= PosVol.z && zCorte <= PosVol.z + Vol.GetAltura();
			}
			// The second crossing is tested only when the first one gave no hit.
			if (!result && lambda2 != -10000f)
			{
				float zCorte = Origen.z + lambda2 * vSegmento.z;
				result = zCorte >= PosVol.z && zCorte <= PosVol.z + Vol.GetAltura();
			}
			break;
		}
		case FormaVolumen.FORMAVOL_PUNTUAL:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// Polygon: true if the segment crosses any edge of the world polygon, ends included; a segment
	/// lying wholly inside crosses none and gives false. Cylinder: true only when
	/// geom2d_if_intersect_segment_circle returns 4. Points always give false.
	/// </summary>
	public static bool Interseca2DSegmentoConVolumen(TVector2 Origen, TVector2 Destino, CVolColision Vol, TVector3 PosVol, TAngulo AngVol)
	{
		bool result = false;
		switch (Vol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_POLIGONAL:
		{
			TVector2 vSegmento = default(TVector2);
			GlobalMembers.SubVector(ref vSegmento, Destino, Origen);
			CPolygonRegion2 polyMundo = ((CVolColisionPoligonal)Vol).GetPolyMundo(PosVol, AngVol);
			TPolygonEdge2[] edges = polyMundo.GetEdges();
			int idxActual = 0;
			int idxAnterior = (int)(polyMundo.GetNEdges() - 1);
			for (uint i = 0u; i < polyMundo.GetNEdges(); i++)
			{
				TVector2 vArista = default(TVector2);
				GlobalMembers.SubVector(ref vArista, edges[idxActual].vPos, edges[idxAnterior].vPos);
				float denominador = vSegmento.y * vArista.x - vSegmento.x * vArista.y;
				float difX = edges[idxAnterior].vPos.x - Origen.x;
				float difY = edges[idxAnterior].vPos.y - Origen.y;
				float numSegmento = vArista.x * difY - vArista.y * difX;
				float numArista = vSegmento.x * difY - vSegmento.y * difX;
				if ((denominador > 0f && numSegmento >= 0f && numArista >= 0f && numSegmento <= denominador && numArista <= denominador) || (denominador < 0f && numSegmento <= 0f && numArista <= 0f && numSegmento >= denominador && numArista >= denominador))
				{
					result = true;
				}
				idxAnterior = idxActual;
				idxActual++;
			}
			break;
		}
		case FormaVolumen.FORMAVOL_CILINDRICO:
		{
			TVector2 vSegmento = default(TVector2);
			GlobalMembers.SubVector(ref vSegmento, Destino, Origen);
			float radio = ((CVolColisionCilindro)Vol).GetRadio();
			result = (Geometry.geom2d_if_intersect_segment_circle(Origen.x, Origen.y, vSegmento.x, vSegmento.y, PosVol.x, PosVol.y, radio) == 4);
			break;
		}
		case FormaVolumen.FORMAVOL_PUNTUAL:
			result = false;
			break;
		}
		return result;
	}

	/// <summary>
	/// Fills paLambdasCorte, which needs room for two values, and returns the crossing count from
	/// the matching helper; points and generic volumes give 0 and leave the arrays untouched.
	/// </summary>
	public static uint CalcIntersecciones2DSegmentoConVolumen(TVector2 PosInicio, TVector2 VecDirec, CVolColision pVolColision, TVector3 PosVolumen, TAngulo AngVolumen, float[] paLambdasCorte, TCortePoly[] paCortes)
	{
		uint result = 0u;
		switch (pVolColision.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_CILINDRICO:
			result = CalcIntersecciones2DSegmentoConCilindro(PosVolumen, ((CVolColisionCilindro)pVolColision).GetRadio(), PosInicio, VecDirec, paLambdasCorte);
			break;
		case FormaVolumen.FORMAVOL_POLIGONAL:
			result = CalcIntersecciones2DSegmentoConPoligono(((CVolColisionPoligonal)pVolColision).GetPolyMundo(PosVolumen, AngVolumen), PosInicio, VecDirec, paLambdasCorte, paCortes);
			break;
		}
		return result;
	}

	/// <summary>
	/// Records up to two crossings in edge order, not sorted by lambda. valPoint is stored as the
	/// segment parameter; paCortes, when given, gets the edge parameter and the index of the edge's
	/// start vertex.
	/// </summary>
	public static uint CalcIntersecciones2DSegmentoConPoligono(CPolygonRegion2 pPoly, TVector2 PosInicio, TVector2 VecDirec, float[] paLambdasCorte, TCortePoly[] paCortes = null)
	{
		uint numCortes = 0u;
		TPolygonEdge2[] edges = pPoly.GetEdges();
		int idxAnterior = (int)(pPoly.GetNEdges() - 1);
		int idxActual = 0;
		for (uint i = 0u; i < pPoly.GetNEdges() && numCortes < 2; i++)
		{
			TVector2 vArista = default(TVector2);
			GlobalMembers.SubVector(ref vArista, edges[idxActual].vPos, edges[idxAnterior].vPos);
			float valPoint = 0f;
			float valSegment = 0f;
			if (Geometry.geom2d_point_intersect_segment_segment(PosInicio.x, PosInicio.y, VecDirec.x, VecDirec.y, edges[idxAnterior].vPos.x, edges[idxAnterior].vPos.y, vArista.x, vArista.y, ref valPoint, ref valSegment) != 0)
			{
				paLambdasCorte[numCortes] = valPoint;
				if (paCortes != null)
				{
					paCortes[numCortes].fLambda = valSegment;
					// Edge i runs from vertex i − 1 to vertex i, so edge 0 is the closing edge
					// starting at the last vertex. Example: with 4 edges, i 0 stores 3 and i 2
					// stores 1.
					if (i == 0)
					{
						paCortes[numCortes].iEdge = (int)(pPoly.GetNEdges() - 1);
					}
					else
					{
						paCortes[numCortes].iEdge = (int)(i - 1);
					}
				}
				numCortes++;
			}
			idxAnterior = idxActual;
			idxActual++;
		}
		return numCortes;
	}

	public static uint CalcIntersecciones2DSegmentoConCilindro(TVector3 CentroCil, float fRadioCil, TVector2 PosInicio, TVector2 VecDirec, float[] paLambdasCorte)
	{
		uint result = 0u;
		// Return code 4 gives two crossings, sorted ascending; 5 and 6 give one; 7 gives 3; any
		// other code gives 0. Both output slots may be written by the call in every case.
		switch (Geometry.geom2d_points_intersect_segment_circle(PosInicio.x, PosInicio.y, VecDirec.x, VecDirec.y, CentroCil.x, CentroCil.y, fRadioCil, ref paLambdasCorte[0], ref paLambdasCorte[1]))
		{
		case 4:
			result = 2u;
			if (paLambdasCorte[0] > paLambdasCorte[1])
			{
				GlobalMembers.Swap<float>(ref paLambdasCorte[0], ref paLambdasCorte[1]);
			}
			break;
		case 6:
		case 5:
			result = 1u;
			break;
		case 7:
			result = 3u;
			break;
		}
		return result;
	}

	/// <summary>
	/// Projects the cylinder centre on the segment; only when the foot falls strictly between its
	/// ends are two detour points produced, one radius away on either side of the centre along the
	/// centre-to-foot direction. paDestino needs two entries. Example: centre (0,0), start (−5,1),
	/// direction (10,0), radius 2: foot (0,1), so (0,2) and (0,−2).
	/// </summary>
	public static bool FindDestinoBordeoCilindricoSinSector(TVector3 PosCil, float fRadio, TVector2 PosInicio, TVector2 VecDirec, TVector3[] paDestino)
	{
		bool result = false;
		float Mu = 0f;
		float Dist = 0f;
		Geometry.geom2d_project_point_on_line(PosCil.x, PosCil.y, PosInicio.x, PosInicio.y, VecDirec.x, VecDirec.y, ref Mu, ref Dist);
		if (Mu > 0f && Mu < 1f)
		{
			TVector2 vDesvio = default(TVector2);
			if (Dist != 0f)
			{
				GlobalMembers.SetVector(ref vDesvio, VecDirec.x * Mu + PosInicio.x - PosCil.x, VecDirec.y * Mu + PosInicio.y - PosCil.y);
			}
			else
			{
				// When the centre lies on the line, the direction's swapped components stand in
				// for the offset direction.
				GlobalMembers.SetVector(ref vDesvio, VecDirec.y, VecDirec.x);
			}
			GlobalMembers.NormalizeVector(ref vDesvio);
			TVector2 vRadio = default(TVector2);
			GlobalMembers.ScaleVector(ref vRadio, vDesvio, fRadio);
			paDestino[0].x = PosCil.x + vRadio.x;
			paDestino[0].y = PosCil.y + vRadio.y;
			paDestino[0].z = PosCil.z;
			paDestino[1].x = PosCil.x - vRadio.x;
			paDestino[1].y = PosCil.y - vRadio.y;
			paDestino[1].z = PosCil.z;
			result = true;
		}
		return result;
	}

	/// <summary>
	/// Builds the same two candidates but clips each to the sector with
	/// CalculaPuntoBordeoCilindricoEnSector, then writes one into pDestino, which is both input and
	/// output. The comparisons use r²/4, that is half the radius.
	/// </summary>
	public static bool FindDestinoBordeoCilindrico(TSector pSector, TVector3 PosCil, float fRadio, TVector2 PosInicio, TVector2 VecDirec, ref TVector3 pDestino)
	{
		bool result = false;
		float Mu = 0f;
		float Dist = 0f;
		Geometry.geom2d_project_point_on_line(PosCil.x, PosCil.y, PosInicio.x, PosInicio.y, VecDirec.x, VecDirec.y, ref Mu, ref Dist);
		if (Mu > 0f && Mu < 1f)
		{
			result = true;
			TVector2 vDesvio = default(TVector2);
			if (Dist != 0f)
			{
				GlobalMembers.SetVector(ref vDesvio, VecDirec.x * Mu + PosInicio.x - PosCil.x, VecDirec.y * Mu + PosInicio.y - PosCil.y);
			}
			else
			{
				GlobalMembers.SetVector(ref vDesvio, VecDirec.y, VecDirec.x);
			}
			GlobalMembers.NormalizeVector(ref vDesvio);
			int idxElegido = 0;
			TVector2[] desplazamientos = new TVector2[2];
			TVector3[] candidatos = new TVector3[2];
			GlobalMembers.ScaleVector(ref desplazamientos[0], vDesvio, fRadio);
			GlobalMembers.ScaleVector(ref desplazamientos[1], vDesvio, 0f - fRadio);
			CalculaPuntoBordeoCilindricoEnSector(pSector, PosCil, desplazamientos[0], ref candidatos[0]);
			CalculaPuntoBordeoCilindricoEnSector(pSector, PosCil, desplazamientos[1], ref candidatos[1]);
			float umbral = fRadio * fRadio * 0.25f;
			// The start is more than half a radius from the centre. If either candidate was
			// clipped to within half a radius, the one farther from the centre is chosen;
			// otherwise the one nearer the previous pDestino. Example: radius 2 gives threshold 1.
			if (GlobalMembers.Mod2Vector(new TVector2(PosCil.x - PosInicio.x, PosCil.y - PosInicio.y)) > umbral)
			{
				float[] distancias = new float[2];
				distancias[0] = GlobalMembers.Mod2Vector(new TVector2(candidatos[0].x - PosCil.x, candidatos[0].y - PosCil.y));
				distancias[1] = GlobalMembers.Mod2Vector(new TVector2(candidatos[1].x - PosCil.x, candidatos[1].y - PosCil.y));
				if (distancias[0] < umbral || distancias[1] < umbral)
				{
					if (distancias[0] < distancias[1])
					{
						idxElegido = 1;
					}
				}
				else
				{
					distancias[0] = GlobalMembers.Mod2Vector(new TVector2(candidatos[0].x - pDestino.x, candidatos[0].y - pDestino.y));
					distancias[1] = GlobalMembers.Mod2Vector(new TVector2(candidatos[1].x - pDestino.x, candidatos[1].y - pDestino.y));
					if (distancias[1] < distancias[0])
					{
						idxElegido = 1;
					}
				}
			}
			else
			{
				// The start is within half a radius of the centre, so the candidate nearer the
				// previous pDestino is chosen.
				float[] distancias = new float[2];
				distancias[0] = GlobalMembers.Mod2Vector(new TVector2(candidatos[0].x - pDestino.x, candidatos[0].y - pDestino.y));
				distancias[1] = GlobalMembers.Mod2Vector(new TVector2(candidatos[1].x - pDestino.x, candidatos[1].y - pDestino.y));
				if (distancias[1] < distancias[0])
				{
					idxElegido = 1;
				}
			}
			if (result)
			{
				pDestino = candidatos[idxElegido];
			}
		}
		return result;
	}

	/// <summary>
	/// Checks both ways around the world polygon between two edges, choosing a direction only if
	/// every vertex it passes lies in the sector. When both qualify, the side of the travel line
	/// the centroid lies on decides. The chosen vertex is pushed outward from the centroid, and
	/// then pulled back if it lands inside an object to avoid. Returns false if neither direction
	/// stays in the sector, leaving pDestino and pParam unchanged.
	/// </summary>
	public static bool FindDestinoBordeoPoligonal(TSector pSector, CVolColisionPoligonal pVolPoly, TVector3 PosBicho, TAngulo AngBicho, TVector2 PosInicio, TVector2 VecDirec, ref TVector3 pDestino, TParamFindDestinoBordeoPoligonal pParam)
	{
		bool result = true;
		CPolygonRegion2 polyMundo = pVolPoly.GetPolyMundo(PosBicho, AngBicho);
		int idxArista = pParam.iEdgeIni;
		bool sentidoHorario = true;
		// Clockwise pass: checks vertices iEdgeIni + 1 through iEdgeEnd, wrapping past the last
		// index to 0.
		while (idxArista != pParam.iEdgeEnd && sentidoHorario)
		{
			int idxSiguiente = idxArista + 1;
			if (idxSiguiente >= polyMundo.GetNEdges())
			{
				idxSiguiente = 0;
			}
			sentidoHorario = pSector.PuntoEnSector(polyMundo.GetVertex((uint)idxSiguiente));
			idxArista = idxSiguiente;
		}
		idxArista = pParam.iEdgeIni;
		bool sentidoAntihorario = true;
		// Counter-clockwise pass: checks iEdgeIni, then each earlier vertex, stopping before
		// iEdgeEnd; below 0 it wraps to the last vertex.
		while (idxArista != pParam.iEdgeEnd && sentidoAntihorario)
		{
			sentidoAntihorario = pSector.PuntoEnSector(polyMundo.GetVertex((uint)idxArista));
			idxArista--;
			if (idxArista < 0)
			{
				idxArista = (int)(polyMundo.GetNEdges() - 1);
			}
		}
		result = (sentidoHorario || sentidoAntihorario);
		if (result)
		{
			// Vertex average, used as the polygon's centre for the outward push.
			TVector2 centro = TVector2.Zero;
			for (uint i = 0u; i < polyMundo.GetNEdges(); i++)
			{
				GlobalMembers.AddVector(ref centro, centro, polyMundo.GetVertex(i));
			}
			GlobalMembers.ScaleVector(ref centro, centro, 1f / polyMundo.GetNEdges());
			if (sentidoHorario && sentidoAntihorario)
			{
				TVector2 normal = default(TVector2);
				MapaDefs.HallaNormal(ref normal, VecDirec);
				TVector2 haciaCentro = default(TVector2);
				GlobalMembers.SubVector(ref haciaCentro, centro, PosInicio);
				// A centroid on the positive side of the travel direction's normal chooses
				// counter-clockwise; otherwise clockwise.
				if (GlobalMembers.DotProdVector(normal, haciaCentro) > 0f)
				{
					sentidoHorario = false;
				}
				else
				{
					sentidoAntihorario = false;
				}
			}
			// Clockwise ends at the vertex after iEdgeIni (wrapping to 0 from the last);
			// counter-clockwise ends at vertex iEdgeIni.
			int idxVerticeSiguiente = (pParam.iEdgeIni == (int)(polyMundo.GetNEdges() - 1u)) ? 0 : (pParam.iEdgeIni + 1);
			if (sentidoHorario)
			{
				pDestino.x = polyMundo.GetVertex((uint)idxVerticeSiguiente).x;
				pDestino.y = polyMundo.GetVertex((uint)idxVerticeSiguiente).y;
			}
			else
			{
				pDestino.x = polyMundo.GetVertex((uint)pParam.iEdgeIni).x;
				pDestino.y = polyMundo.GetVertex((uint)pParam.iEdgeIni).y;
			}
			pParam.pbClockwise = sentidoHorario;
			TVector2 dirSalida = new TVector2(pDestino.x - centro.x, pDestino.y - centro.y);
			// Unit vector from the centroid through the chosen vertex, so one step along it moves
			// the destination one unit away from the polygon.
			GlobalMembers.ScaleVector(ref dirSalida, dirSalida, 1f / GlobalMembers.ModVector(dirSalida));
			TVector2 puntoFuera = new TVector2(pDestino.x + dirSalida.x, pDestino.y + dirSalida.y);
			TVector2 verticeDestino = new TVector2(pDestino.x, pDestino.y);
			// If a point one unit out is still in the sector, it is used; otherwise the
			// destination moves halfway to where that outward ray leaves the sector.
			if (pSector.PuntoEnSector(puntoFuera))
			{
				pDestino.x = puntoFuera.x;
				pDestino.y = puntoFuera.y;
			}
			else
			{
				TPared paredSalida = null;
				float lambdaSalida = pSector.GetMapa().GetLambdaSalidaSector(pSector, pDestino, dirSalida, ref paredSalida);
				pDestino.x += dirSalida.x * lambdaSalida * 0.5f;
				pDestino.y += dirSalida.y * lambdaSalida * 0.5f;
			}
			TAlgoEsquivable algoEsquivable = pSector.CalcAlgoEsquivableContenedorDePunto(pDestino);
			if (algoEsquivable != null && algoEsquivable.GetVolColision() != null)
			{
				float[] lambdas = new float[2];
				TCortePoly[] cortes = Arrays.NewArray<TCortePoly>(2);
				dirSalida.x = pDestino.x - verticeDestino.x;
				dirSalida.y = pDestino.y - verticeDestino.y;
				// Clips the step from the vertex to the destination against the object's volume:
				// with two crossings, to half the second one's parameter; with one, to half of it.
				// Other counts leave pDestino as it is.
				switch (CalcIntersecciones2DSegmentoConVolumen(verticeDestino, dirSalida, algoEsquivable.GetVolColision(), algoEsquivable.GetPosicion(), algoEsquivable.GetAngulo(), lambdas, cortes))
				{
				case 2u:
					pDestino.x = verticeDestino.x + dirSalida.x * lambdas[1] * 0.5f;
					pDestino.y = verticeDestino.y + dirSalida.y * lambdas[1] * 0.5f;
					break;
				case 1u:
					pDestino.x = verticeDestino.x + dirSalida.x * lambdas[0] * 0.5f;
					pDestino.y = verticeDestino.y + dirSalida.y * lambdas[0] * 0.5f;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Same placement as the overload above, but with the edge and direction given by the caller:
	/// there is no walk to check that the route stays in the sector, and it always returns true.
	/// </summary>
	public static bool FindDestinoBordeoPoligonal(TSector pSector, CVolColisionPoligonal pVolPoly, TVector3 PosBicho, TAngulo AngBicho, TVector2 PosInicio, TVector2 VecDirec, ref TVector3 pDestino, int iEdgeIni, int iEdgeEnd, bool bClockwise)
	{
		bool result = true;
		CPolygonRegion2 polyMundo = pVolPoly.GetPolyMundo(PosBicho, AngBicho);
		if (result)
		{
			TVector2 centro = TVector2.Zero;
			for (uint i = 0u; i < polyMundo.GetNEdges(); i++)
			{
				GlobalMembers.AddVector(ref centro, centro, polyMundo.GetVertex(i));
			}
			GlobalMembers.ScaleVector(ref centro, centro, 1f / polyMundo.GetNEdges());
			int idxVerticeSiguiente = (iEdgeIni == (int)(polyMundo.GetNEdges() - 1u)) ? 0 : (iEdgeIni + 1);
			if (bClockwise)
			{
				pDestino.x = polyMundo.GetVertex((uint)idxVerticeSiguiente).x;
				pDestino.y = polyMundo.GetVertex((uint)idxVerticeSiguiente).y;
			}
			else
			{
				pDestino.x = polyMundo.GetVertex((uint)iEdgeIni).x;
				pDestino.y = polyMundo.GetVertex((uint)iEdgeIni).y;
			}
			TVector2 dirSalida = new TVector2(pDestino.x - centro.x, pDestino.y - centro.y);
			GlobalMembers.ScaleVector(ref dirSalida, dirSalida, 1f / GlobalMembers.ModVector(dirSalida));
			TVector2 puntoFuera = new TVector2(pDestino.x + dirSalida.x, pDestino.y + dirSalida.y);
			TVector2 verticeDestino = new TVector2(pDestino.x, pDestino.y);
			if (pSector.PuntoEnSector(puntoFuera))
			{
				pDestino.x = puntoFuera.x;
				pDestino.y = puntoFuera.y;
			}
			else
			{
				TPared paredSalida = null;
				float lambdaSalida = pSector.GetMapa().GetLambdaSalidaSector(pSector, pDestino, dirSalida, ref paredSalida);
				pDestino.x += dirSalida.x * lambdaSalida * 0.5f;
				pDestino.y += dirSalida.y * lambdaSalida * 0.5f;
			}
			TAlgoEsquivable algoEsquivable = pSector.CalcAlgoEsquivableContenedorDePunto(pDestino);
			if (algoEsquivable != null && algoEsquivable.GetVolColision() != null)
			{
				float[] lambdas = new float[2];
				TCortePoly[] cortes = Arrays.NewArray<TCortePoly>(2);
				dirSalida.x = pDestino.x - verticeDestino.x;
				dirSalida.y = pDestino.y - verticeDestino.y;
				switch (CalcIntersecciones2DSegmentoConVolumen(verticeDestino, dirSalida, algoEsquivable.GetVolColision(), algoEsquivable.GetPosicion(), algoEsquivable.GetAngulo(), lambdas, cortes))
				{
				case 2u:
					pDestino.x = verticeDestino.x + dirSalida.x * lambdas[1] * 0.5f;
					pDestino.y = verticeDestino.y + dirSalida.y * lambdas[1] * 0.5f;
					break;
				case 1u:
					pDestino.x = verticeDestino.x + dirSalida.x * lambdas[0] * 0.5f;
					pDestino.y = verticeDestino.y + dirSalida.y * lambdas[0] * 0.5f;
					break;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Dispatches on the other volume's shape; for points and generic volumes pVelEscape is left
	/// unchanged.
	/// </summary>
	public static void CalcVelEscapeCilindroDeVolumen(ref TVector2 pVelEscape, TVector3 PosCili, float fRadioCili, CVolColision VolCol, TUbicacionVolumenMundo UbicacionVol, float fDistanciaSeparacion = 0f)
	{
		switch (VolCol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_CILINDRICO:
			CalcVelEscapeCilindroDeVolumenCilindrico(ref pVelEscape, PosCili, fRadioCili, (CVolColisionCilindro)VolCol, UbicacionVol.pPosVol, fDistanciaSeparacion);
			break;
		case FormaVolumen.FORMAVOL_POLIGONAL:
			CalcVelEscapeCilindroDeVolumenPoligonal(ref pVelEscape, PosCili, fRadioCili, (CVolColisionPoligonal)VolCol, UbicacionVol, fDistanciaSeparacion);
			break;
		}
	}

	/// <summary>
	/// Only polygons are handled; for the other shapes pVelEscape and ppSectorDest are left
	/// unchanged.
	/// </summary>
	public static void CalcVelEscapeCilindroDeVolumenConSectorValido(ref TVector2 pVelEscape, TDescriptorPosicion DescPosCili, float fRadioCili, CVolColision VolCol, TUbicacionVolumenMundo UbicacionVol, float fDistanciaSeparacion, TTipoMovilidad TipoMovilidad, CFlagYVal pFlagsExtraTest, ref TSector ppSectorDest)
	{
		switch (VolCol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_CILINDRICO:
		case FormaVolumen.FORMAVOL_PUNTUAL:
			break;
		case FormaVolumen.FORMAVOL_POLIGONAL:
			CalcVelEscapeCilindroDeVolumenPoligonalConSectorValido(ref pVelEscape, DescPosCili, fRadioCili, (CVolColisionPoligonal)VolCol, UbicacionVol, fDistanciaSeparacion, TipoMovilidad, pFlagsExtraTest, ref ppSectorDest);
			break;
		}
	}

	/// <summary>
	/// Takes the basic polygon escape and checks that the sector at its end is legal for the
	/// mobility type. If not, it rotates the escape vector by alternating angles (+2°, −2°, +4°,
	/// −4°, …) and casts a ray from the cylinder centre to the polygon's edge for each. Each hit is
	/// pushed out by fDistanciaSeparacion and tested for a sector that is legal and not inside an
	/// object to avoid. Success replaces the escape vector and the sector; otherwise ppSectorDest
	/// becomes null and the basic escape vector stays.
	/// </summary>
	private static void CalcVelEscapeCilindroDeVolumenPoligonalConSectorValido(ref TVector2 pVelEscape, TDescriptorPosicion DescPosCili, float fRadioCili, CVolColisionPoligonal VolPoly, TUbicacionVolumenMundo UbicacionVol, float fDistanciaSeparacion, TTipoMovilidad TipoMovilidad, CFlagYVal pFlagsExtraTest, ref TSector ppSectorDest)
	{
		CalcVelEscapeCilindroDeVolumenPoligonal(ref pVelEscape, DescPosCili.Posicion, fRadioCili, VolPoly, UbicacionVol, fDistanciaSeparacion);
		TVector3 posDestino = new TVector3(DescPosCili.Posicion.x + pVelEscape.x, DescPosCili.Posicion.y + pVelEscape.y, DescPosCili.Posicion.z);
		TVector2 posOrigen2D = new TVector2(DescPosCili.Posicion.x, DescPosCili.Posicion.y);
		CMapa mapa = DescPosCili.pSector.GetMapa();
		ppSectorDest = mapa.FindSectorCercano(DescPosCili.Posicion, posDestino, DescPosCili.pSector);
		if (!PathTests.TEST_EsLegal(TipoMovilidad, ppSectorDest, pFlagsExtraTest, false, false))
		{
			TAngulo angAcumulado = TAngulo.c_ZeroAng;
			TAngulo angPaso = TAngulo.MakeAnguloGrados(2f);
			// With an exact 2° step this is 180, and the loop runs while it is non-negative, so up
			// to 181 directions are tried.
			int intentos = (int)(360f / angPaso.GetGrados());
			byte sentido = 0;
			TAngulo angGiro = default(TAngulo);
			TVector2 puntoGirado = default(TVector2);
			CPolygonRegion2 polyMundo = VolPoly.GetPolyMundo(UbicacionVol.pPosVol, UbicacionVol.AngVol);
			bool encontrado = false;
			TSector sectorCandidato = null;
			while (!encontrado && intentos >= 0)
			{
				// The angle grows only on the positive turn, so each magnitude is tried once each
				// way before the next.
				if (sentido == 0)
				{
					angAcumulado.SetSuma(angAcumulado, angPaso);
					angGiro.SetSuma(TAngulo.c_ZeroAng, angAcumulado);
				}
				else
				{
					angGiro.SetResta(TAngulo.c_ZeroAng, angAcumulado);
				}
				GlobalMembers.RotateVector(ref puntoGirado, pVelEscape, angGiro.Cos(), angGiro.Sin());
				GlobalMembers.AddVector(ref puntoGirado, posOrigen2D, puntoGirado);
				float mu = 0f;
				TVector2 vertice;
				TVector2 verticeAnterior = polyMundo.GetVertex(polyMundo.GetNEdges() - 1);
				TVector2 dirRayo = new TVector2(puntoGirado.x - posOrigen2D.x, puntoGirado.y - posOrigen2D.y);
				bool hayCorte = false;
				// Takes the first edge, in vertex order, whose line the ray meets at a
				// non-negative ray parameter, not necessarily the nearest one.
				for (uint i = 0u; i < polyMundo.GetNEdges() && !hayCorte; i++)
				{
					vertice = polyMundo.GetVertex(i);
					if (Geometry.geom2d_point_intersect_segment_line_only_line_mu(verticeAnterior.x, verticeAnterior.y, vertice.x - verticeAnterior.x, vertice.y - verticeAnterior.y, posOrigen2D.x, posOrigen2D.y, dirRayo.x, dirRayo.y, ref mu) != 0 && mu >= 0f)
					{
						posDestino.x = posOrigen2D.x + mu * dirRayo.x;
						posDestino.y = posOrigen2D.y + mu * dirRayo.y;
						hayCorte = true;
					}
					verticeAnterior = vertice;
				}
				if (hayCorte)
				{
					TVector2 separacion = new TVector2(posDestino.x - DescPosCili.Posicion.x, posDestino.y - DescPosCili.Posicion.y);
					GlobalMembers.NormalizeVector(ref separacion);
					GlobalMembers.ScaleVector(ref separacion, separacion, fDistanciaSeparacion);
					posDestino.x += separacion.x;
					posDestino.y += separacion.y;
					posDestino.z = DescPosCili.Posicion.z;
					sectorCandidato = mapa.FindSectorCercano(DescPosCili.Posicion, posDestino, DescPosCili.pSector);
					hayCorte = sectorCandidato != null && sectorCandidato.CalcAlgoEsquivableContenedorDePunto(posDestino) == null;
				}
				encontrado = (hayCorte && PathTests.TEST_EsLegal(TipoMovilidad, sectorCandidato, pFlagsExtraTest, false, false));
				sentido ^= 1;
				intentos--;
			}
			if (encontrado)
			{
				pVelEscape.x = posDestino.x - DescPosCili.Posicion.x;
				pVelEscape.y = posDestino.y - DescPosCili.Posicion.y;
				ppSectorDest = sectorCandidato;
			}
			else
			{
				ppSectorDest = null;
			}
		}
	}

	private static void CalculaEsquina(TPolygonEdge2 pEdges, uint uNumAristas, ref TVector2 EsquNO, ref TVector2 EsquSE)
	{
		EsquNO.x = 100000000f;
		EsquNO.y = 100000000f;
		EsquSE.x = -10000f;
		EsquSE.y = -10000f;
		for (uint i = 0u; i < uNumAristas; i++)
		{
			if (pEdges.vPos.x > EsquSE.x)
			{
				EsquSE.x = pEdges.vPos.x;
			}
			else if (pEdges.vPos.x < EsquNO.x)
			{
				EsquNO.x = pEdges.vPos.x;
			}
			if (pEdges.vPos.y > EsquSE.y)
			{
				EsquSE.y = pEdges.vPos.y;
			}
			else if (pEdges.vPos.y < EsquNO.y)
			{
				EsquNO.y = pEdges.vPos.y;
			}
		}
	}

	/// <summary>
	/// The vector points from this cylinder toward the other one, scaled to the other's radius. It
	/// is zeroed when the centres coincide or lie farther apart than that radius. fRadioCili and
	/// fDistanciaSeparacion are not used.
	/// </summary>
	public static void CalcVelEscapeCilindroDeVolumenCilindrico(ref TVector2 pVelEscape, TVector3 PosCili, float fRadioCili, CVolColisionCilindro VolOtroCili, TVector3 PosOtroCili, float fDistanciaSeparacion)
	{
		pVelEscape.x = PosOtroCili.x - PosCili.x;
		pVelEscape.y = PosOtroCili.y - PosCili.y;
		float mod2 = GlobalMembers.Mod2Vector(pVelEscape);
		float radio = VolOtroCili.GetRadio();
		if (Math.Abs(mod2) <= 1.0000001E-06f || mod2 > radio * radio)
		{
			GlobalMembers.SetVector(ref pVelEscape, 0f, 0f);
			return;
		}
		GlobalMembers.NormalizeVector(ref pVelEscape);
		GlobalMembers.ScaleVector(ref pVelEscape, pVelEscape, radio);
	}

	/// <summary>
	/// When the cylinder centre is inside the world polygon, it finds the edge with the smallest
	/// projected distance, takes the projected point on it, and steps from there along the edge
	/// normal by −(radius + separation). The escape is the vector from the centre to that point.
	/// Outside the polygon the escape is zero.
	/// </summary>
	public static void CalcVelEscapeCilindroDeVolumenPoligonal(ref TVector2 pVelEscape, TVector3 PosCili, float fRadioCili, CVolColisionPoligonal VolPoly, TUbicacionVolumenMundo UbicacionVol, float fDistanciaSeparacion)
	{
		float lambda = 0f;
		float lambdaMejor = 0f;
		float dist = 0f;
		TVector2 vArista = default(TVector2);
		CPolygonRegion2 polyMundo = VolPoly.GetPolyMundo(UbicacionVol.pPosVol, UbicacionVol.AngVol);
		TVector2 posCili2D = default(TVector2);
		GlobalMembers.SetVector(ref posCili2D, PosCili.x, PosCili.y);
		if (polyMundo.IsInside(posCili2D))
		{
			TPolygonEdge2 aristaActual = null;
			TPolygonEdge2 aristaAnterior = polyMundo.GetEdge(polyMundo.GetNEdges() - 1);
			TPolygonEdge2 mejorArista = null;
			TPolygonEdge2 mejorAristaAnterior = null;
			float distMin = 100000000f;
			for (uint i = 0u; i < polyMundo.GetNEdges(); i++)
			{
				aristaActual = polyMundo.GetEdge(i);
				// Here the edge vector runs from the current vertex back to the previous one; the
				// projection parameter and the normal below both refer to this direction.
				GlobalMembers.SubVector(ref vArista, aristaAnterior.vPos, aristaActual.vPos);
				Geometry.geom2d_project_point_on_line(PosCili.x, PosCili.y, aristaActual.vPos.x, aristaActual.vPos.y, vArista.x, vArista.y, ref lambda, ref dist);
				if (dist < 0f)
				{
					dist = 0f;
				}
				// Negative distances are clamped to 0 and the comparison is strict, so among tied
				// edges the first one found is kept.
				if (dist < distMin)
				{
					distMin = dist;
					lambdaMejor = lambda;
					mejorArista = aristaActual;
					mejorAristaAnterior = aristaAnterior;
				}
				aristaAnterior = aristaActual;
			}
			GlobalMembers.SubVector(ref vArista, mejorAristaAnterior.vPos, mejorArista.vPos);
			TVector2 puntoSalida = default(TVector2);
			GlobalMembers.AddScaledVector(ref puntoSalida, mejorArista.vPos, vArista, lambdaMejor);
			GlobalMembers.NormalizeVector(ref vArista);
			TVector2 normal = default(TVector2);
			MapaDefs.HallaNormal(ref normal, vArista);
			GlobalMembers.AddScaledVector(ref puntoSalida, puntoSalida, normal, 0f - (fRadioCili + fDistanciaSeparacion));
			pVelEscape.x = puntoSalida.x - PosCili.x;
			pVelEscape.y = puntoSalida.y - PosCili.y;
		}
		else
		{
			GlobalMembers.SetVector(ref pVelEscape, 0f, 0f);
		}
	}

	/// <summary>
	/// Converts the angle into the unit direction (cos, sin) and forwards it to the 2D overload.
	/// </summary>
	public static void CalcPuntoSalidaVolColision(CVolColision pVol, TAngulo pAngSalida, ref TVector3 pDest, ref TAngulo pNormal, float fSeparacionExtra = 0f)
	{
		if (pVol != null)
		{
			pAngSalida.SinCos(out var Sin, out var Cos);
			TVector2 pDir = new TVector2(Cos, Sin);
			CalcPuntoSalidaVolColision(pVol, pDir, ref pDest, ref pNormal, fSeparacionExtra);
		}
	}

	/// <summary>
	/// Drops the direction's z and forwards it to the 2D overload.
	/// </summary>
	public static void CalcPuntoSalidaVolColision(CVolColision pVol, TVector3 pDir, ref TVector3 pDest, ref TAngulo pNormal, float fSeparacionExtra = 0f)
	{
		if (pVol != null)
		{
			TVector2 pDir2D = new TVector2(pDir.x, pDir.y);
			CalcPuntoSalidaVolColision(pVol, pDir2D, ref pDest, ref pNormal, fSeparacionExtra);
		}
	}

	/// <summary>
	/// Writes the exit point relative to the volume's origin in its local frame (the cylinder uses
	/// only its radius, the polygon its local vertices). The normal is the exit direction turned by
	/// 180°. Point volumes yield a zero point and a zero angle; generic volumes change nothing.
	/// </summary>
	public static void CalcPuntoSalidaVolColision(CVolColision pVol, TVector2 pDir, ref TVector3 pDest, ref TAngulo pNormal, float fSeparacionExtra = 0f)
	{
		if (pVol == null)
		{
			return;
		}
		switch (pVol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_CILINDRICO:
			CalcPuntoSalidaVolColision_VolCilindrico((CVolColisionCilindro)pVol, pDir, ref pDest, fSeparacionExtra);
			pNormal.SetFromVector(pDir.x, pDir.y);
			pNormal.SetSuma(pNormal, TAngulo.c_180_Ang);
			break;
		case FormaVolumen.FORMAVOL_POLIGONAL:
			CalcPuntoSalidaVolColision_VolPoligonal((CVolColisionPoligonal)pVol, pDir, ref pDest, fSeparacionExtra);
			pNormal.SetFromVector(pDir.x, pDir.y);
			pNormal.SetSuma(pNormal, TAngulo.c_180_Ang);
			break;
		case FormaVolumen.FORMAVOL_PUNTUAL:
			pDest = TVector3.Zero;
			pNormal.SetZero();
			break;
		}
	}

	/// <summary>
	/// Same exit point with no separation and no normal; point and generic volumes leave pDest
	/// unchanged.
	/// </summary>
	public static void CalcPuntoSalidaVolColision(CVolColision pVol, TVector2 pDir, ref TVector3 pDest)
	{
		if (pVol == null)
		{
			return;
		}
		float separacion = 0f;
		switch (pVol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_PUNTUAL:
			break;
		case FormaVolumen.FORMAVOL_CILINDRICO:
			CalcPuntoSalidaVolColision_VolCilindrico((CVolColisionCilindro)pVol, pDir, ref pDest, separacion);
			break;
		case FormaVolumen.FORMAVOL_POLIGONAL:
			CalcPuntoSalidaVolColision_VolPoligonal((CVolColisionPoligonal)pVol, pDir, ref pDest, separacion);
			break;
		}
	}

	/// <summary>
	/// pSrc is taken relative to the volume's origin. Returns the nearest perimeter point, offset
	/// by fSeparacionExtra (default 0.01), and its normal angle; points give the zero vector and a
	/// zero angle.
	/// </summary>
	public static void CalcProyeccionSobreVolColision(CVolColision pVol, TVector3 pSrc, ref TVector3 pDestPunto, ref TAngulo pAnguloNormal, float fSeparacionExtra = 0.01f)
	{
		if (pVol == null)
		{
			return;
		}
		switch (pVol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_CILINDRICO:
			ProyeccionSobrePerimetro_VolCilindrico(pSrc, ref pDestPunto, (CVolColisionCilindro)pVol, ref pAnguloNormal, fSeparacionExtra);
			break;
		case FormaVolumen.FORMAVOL_POLIGONAL:
			ProyeccionSobrePerimetro_VolPoligonal(pSrc, ref pDestPunto, (CVolColisionPoligonal)pVol, ref pAnguloNormal, fSeparacionExtra);
			break;
		case FormaVolumen.FORMAVOL_PUNTUAL:
			ProyeccionSobrePerimetro_SinVol(pSrc, ref pDestPunto);
			pAnguloNormal.SetZero();
			break;
		}
	}

	/// <summary>
	/// Dispatches in the same way as CalcProyeccionSobreVolColision, with the same defaults.
	/// </summary>
	public static void CalcProyeccionSobreVolColision_EstadoFisico(CVolColision pVol, TVector3 pSrc, CBicho.TEstadoFisico EstadoFisico, ref TVector3 pDestPunto, ref TAngulo pAnguloNormal, float fSeparacionExtra = 0.01f)
	{
		if (pVol == null)
		{
			return;
		}
		switch (pVol.GetFormaVolumen())
		{
		case FormaVolumen.FORMAVOL_CILINDRICO:
			ProyeccionSobrePerimetro_VolCilindrico(pSrc, ref pDestPunto, (CVolColisionCilindro)pVol, ref pAnguloNormal, fSeparacionExtra);
			break;
		case FormaVolumen.FORMAVOL_POLIGONAL:
			ProyeccionSobrePerimetro_VolPoligonal(pSrc, ref pDestPunto, (CVolColisionPoligonal)pVol, ref pAnguloNormal, fSeparacionExtra);
			break;
		case FormaVolumen.FORMAVOL_PUNTUAL:
			ProyeccionSobrePerimetro_SinVol(pSrc, ref pDestPunto);
			pAnguloNormal.SetZero();
			break;
		}
	}

	/// <summary>
	/// Scales pSrc's XY offset to radius + separation, so the result lies on the circle in the
	/// source's direction; the normal points back toward the centre. Example: src (3,4,7), radius
	/// 1, separation 0.01 gives (0.606, 0.808, 0).
	/// </summary>
	private static void ProyeccionSobrePerimetro_VolCilindrico(TVector3 pSrc, ref TVector3 pDestPoint, CVolColisionCilindro pVolColision, ref TAngulo pAnguloNormal, float fSeparacionExtra)
	{
		if (pVolColision != null)
		{
			pDestPoint = pSrc;
			pDestPoint.z = 0f;
			GlobalMembers.NormalizeVector(ref pDestPoint);
			GlobalMembers.ScaleVector(ref pDestPoint, pDestPoint, pVolColision.GetRadio() + fSeparacionExtra);
			TAngulo right = default(TAngulo);
			right.SetFromVector(pDestPoint.x, pDestPoint.y);
			pAnguloNormal.SetSuma(right, TAngulo.c_180_Ang);
		}
	}

	/// <summary>
	/// Finds the closest point over all local edges. When that point is an edge end, the normal is
	/// the direction from the source to it; otherwise it is the edge angle minus 90°. The point is
	/// then shifted by fSeparacionExtra against the normal. Example: edge (0,0)→(2,0), src (1,−1):
	/// closest (1,0), normal −90°, and with separation 0.01 the result is (1, 0.01).
	/// </summary>
	private static void ProyeccionSobrePerimetro_VolPoligonal(TVector3 pSrc, ref TVector3 pDestPoint, CVolColisionPoligonal pVolColision, ref TAngulo pAnguloNormal, float fSeparacionExtra)
	{
		TVector2 src2D = default(TVector2);
		TVector2 vArista = default(TVector2);
		TVector3 vDif = default(TVector3);
		TVector2[] puntos = pVolColision.GetPuntos();
		TVector2 inicioArista = default(TVector2);
		TVector2 finArista = default(TVector2);
		TAngulo angArista = default(TAngulo);
		uint numPuntos = pVolColision.GetNumPuntos();
		float distMin = float.MaxValue;
		TVector2 puntoCercano = default(TVector2);
		TVector2 mejorPunto = default(TVector2);
		bool hayPunto = false;
		bool esExtremo = false;
		bool mejorEsExtremo = false;
		TAngulo angNormal = default(TAngulo);
		if (pVolColision != null)
		{
			src2D.x = pSrc.x;
			src2D.y = pSrc.y;
			for (uint i = 0u; i < numPuntos; i++)
			{
				TVector2 p0 = puntos[i];
				TVector2 p1 = puntos[(i < numPuntos - 1) ? (i + 1) : 0u];
				float dist = UtilGeometry.GEOM_CalcDistanciaSegmentoPunto(p0, p1, src2D, ref puntoCercano, ref esExtremo);
				if (dist < distMin)
				{
					distMin = dist;
					mejorPunto = puntoCercano;
					hayPunto = true;
					inicioArista = p0;
					finArista = p1;
					mejorEsExtremo = esExtremo;
				}
			}
			// Only a polygon with no points leaves hayPunto false; the outputs are then left
			// unchanged.
			if (!hayPunto)
			{
				return;
			}
			pDestPoint.x = mejorPunto.x;
			pDestPoint.y = mejorPunto.y;
			pDestPoint.z = 0f;
			if (mejorEsExtremo)
			{
				GlobalMembers.SubVector(ref vDif, pDestPoint, pSrc);
				angNormal.SetFromVector(vDif.x, vDif.y);
			}
			else
			{
				GlobalMembers.SubVector(ref vArista, finArista, inicioArista);
				angArista.SetFromVector(vArista.x, vArista.y);
				angNormal.SetResta(angArista, TAngulo.c_90_Ang);
			}
			TVector3 desplazamiento = default(TVector3);
			// Rotating (−sep, 0) by the normal angle gives a vector of length sep pointing against
			// the normal.
			TVector3 separacion = new TVector3(0f - fSeparacionExtra, 0f, 0f);
			angNormal.SinCos(out var Sin, out var Cos);
			desplazamiento.x = separacion.x * Cos - separacion.y * Sin;
			desplazamiento.y = separacion.x * Sin + separacion.y * Cos;
			desplazamiento.z = 0f;
			GlobalMembers.AddVector(ref pDestPoint, pDestPoint, desplazamiento);
			pAnguloNormal = angNormal;
		}
	}

	private static void ProyeccionSobrePerimetro_SinVol(TVector3 pSrc, ref TVector3 pDestPoint)
	{
		// A point volume has no perimeter, so the projection collapses to the volume origin
		// (0,0,0).
		pDestPoint = TVector3.Zero;
	}

	/// <summary>
	/// The direction is normalised and scaled to radius + separation, giving a local offset from
	/// the cylinder centre with z 0.
	/// </summary>
	private static void CalcPuntoSalidaVolColision_VolCilindrico(CVolColisionCilindro pVol, TVector2 pDirSalida, ref TVector3 pDest, float fSeparacionExtra)
	{
		TVector2 right = pDirSalida;
		GlobalMembers.NormalizeVector(ref right);
		GlobalMembers.ScaleVector(ref right, right, pVol.GetRadio() + fSeparacionExtra);
		pDest.x = right.x;
		pDest.y = right.y;
		pDest.z = 0f;
	}

	/// <summary>
	/// Casts a ray from the local origin along pDirSalida and finds the first edge whose ends fall
	/// on opposite sides of it, by the sign of the cross product. Example: direction (1,0), vertex
	/// (0,1) gives 1 &gt; 0, so left. The hit is clamped to that edge's ends and pushed along the
	/// direction by the separation. If no edge yields a hit, pDest is left unchanged.
	/// </summary>
	private static void CalcPuntoSalidaVolColision_VolPoligonal(CVolColisionPoligonal pVol, TVector2 pDirSalida, ref TVector3 pDest, float fSeparacionExtra)
	{
		TVector2 vArista = default(TVector2);
		TVector2 puntoCorte = default(TVector2);
		TVector2 separacion = default(TVector2);
		float lambdaArista = 0f;
		float lambdaSemirrecta = 0f;
		uint numVertices = pVol.GetPoly().GetNVertices();
		TVector2 verticeAnterior = pVol.GetPoly().GetVertex(numVertices - 1u);
		TLado ladoAnterior = ((pDirSalida.x * verticeAnterior.y - pDirSalida.y * verticeAnterior.x > 0f) ? TLado.LADO_IZQUIERDO : TLado.LADO_DERECHO);
		bool encontrado = false;
		for (uint i = 0u; !encontrado && i < numVertices; i++)
		{
			TVector2 vertice = pVol.GetPoly().GetVertex(i);
			TLado lado = ((pDirSalida.x * vertice.y - pDirSalida.y * vertice.x > 0f) ? TLado.LADO_IZQUIERDO : TLado.LADO_DERECHO);
			if (lado != ladoAnterior)
			{
				GlobalMembers.SubVector(ref vArista, vertice, verticeAnterior);
				// A side change alone can also come from an edge behind the origin; if the
				// semiline misses it, the scan moves on and keeps looking.
				if (UtilGeometry.GEOM_CalculateSemilineLineIntersection(TVector2.Zero, pDirSalida, verticeAnterior, vArista, ref puntoCorte, ref lambdaSemirrecta, ref lambdaArista))
				{
					encontrado = true;
					if (lambdaArista >= 0f && lambdaArista <= 1f)
					{
						pDest.x = puntoCorte.x;
						pDest.y = puntoCorte.y;
						pDest.z = 0f;
					}
					else if (lambdaArista < 0f)
					{
						pDest.x = verticeAnterior.x;
						pDest.y = verticeAnterior.y;
						pDest.z = 0f;
					}
					else
					{
						pDest.x = vertice.x;
						pDest.y = vertice.y;
						pDest.z = 0f;
					}
					separacion = pDirSalida;
					GlobalMembers.NormalizeVector(ref separacion);
					GlobalMembers.ScaleVector(ref separacion, separacion, fSeparacionExtra);
					pDest.x += separacion.x;
					pDest.y += separacion.y;
				}
				else
				{
					ladoAnterior = lado;
					verticeAnterior = vertice;
				}
			}
			else
			{
				ladoAnterior = lado;
				verticeAnterior = vertice;
			}
		}
	}

	/// <summary>
	/// Only walls with a twin can count as a jump; the drop must strictly exceed the threshold.
	/// Example with 0.2: a drop of 0.2 gives false and 0.25 gives true.
	/// </summary>
	private static bool HaySaltoEnPared(TPared pPared, float fSaltoMax = 0.2f)
	{
		return pPared.GetGemela() != null && pPared.fSaltoMaximo > fSaltoMax;
	}

	/// <summary>
	/// Tests the wall segment from its start to its end against each polygon edge, stopping at the
	/// first crossing; containment is not tested.
	/// </summary>
	private static bool SiIntersecaPoligonoConPared(TPared pPared, CPolygonRegion2 PolyMundo)
	{
		bool result = false;
		float xInicio = pPared.GetCoordInicial().x;
		float yInicio = pPared.GetCoordInicial().y;
		float xFinal = pPared.GetCoordFinal().x;
		float yFinal = pPared.GetCoordFinal().y;
		float xAnterior = PolyMundo.GetVertex(PolyMundo.GetNEdges() - 1u).x;
		float yAnterior = PolyMundo.GetVertex(PolyMundo.GetNEdges() - 1u).y;
		for (uint i = 0u; i < PolyMundo.GetNEdges() && !result; i++)
		{
			float xVertice = PolyMundo.GetVertex(i).x;
			float yVertice = PolyMundo.GetVertex(i).y;
			result = (Geometry.geom2d_if_intersect_segment_segment(xAnterior, yAnterior, xVertice - xAnterior, yVertice - yAnterior, xInicio, yInicio, xFinal - xInicio, yFinal - yInicio) != 0);
			xAnterior = xVertice;
			yAnterior = yVertice;
		}
		return result;
	}

	/// <summary>
	/// With the cylinder centre inside the world polygon, it picks the edge with the largest
	/// projected distance value (seeded at −9999). The escape points from the centre toward the
	/// projected point, with length |distance| + separation. Outside the polygon the escape stays
	/// zero.
	/// </summary>
	private static void CalcEscapeTotalCilindroDePoligono(ref TVector2 _pvEscape, TVector3 _vPosCilindro, float _fRadioCilindro, CVolColisionPoligonal _vPoly, TVector3 _vPosPoly, TAngulo _tAngPoly, float _fDistanciaSeparacion)
	{
		_pvEscape.x = 0f;
		_pvEscape.y = 0f;
		CPolygonRegion2 polyMundo = _vPoly.GetPolyMundo(_vPosPoly, _tAngPoly);
		polyMundo.GetNEdges();
		float lambda = 0f;
		float dist = 0f;
		TVector2 puntoProyectado = default(TVector2);
		TVector2 inicioArista = default(TVector2);
		TVector2 finArista = default(TVector2);
		TVector2 posCilindro2D = new TVector2(_vPosCilindro.x, _vPosCilindro.y);
		uint nEdges = polyMundo.GetNEdges();
		if (polyMundo.IsInside(posCilindro2D))
		{
			float distMax = -9999f;
			for (uint i = 0u; i < nEdges; i++)
			{
				inicioArista = polyMundo.GetEdge(i).vPos;
				// The last edge closes the loop back to vertex 0.
				if (i + 1 == nEdges)
				{
					finArista = polyMundo.GetEdge(0u).vPos;
				}
				else
				{
					finArista = polyMundo.GetEdge(i + 1).vPos;
				}
				float aristaX = finArista.x - inicioArista.x;
				float aristaY = finArista.y - inicioArista.y;
				Geometry.geom2d_project_point_on_line(posCilindro2D.x, posCilindro2D.y, inicioArista.x, inicioArista.y, aristaX, aristaY, ref lambda, ref dist);
				if (dist > distMax)
				{
					distMax = dist;
					puntoProyectado.x = inicioArista.x + lambda * aristaX;
					puntoProyectado.y = inicioArista.y + lambda * aristaY;
				}
			}
			TVector2 dirEscape = default(TVector2);
			GlobalMembers.SubVector(ref dirEscape, puntoProyectado, posCilindro2D);
			GlobalMembers.NormalizeVector(ref dirEscape);
			distMax = Math.Abs(distMax) + _fDistanciaSeparacion;
			GlobalMembers.ScaleVector(ref _pvEscape, dirEscape, distMax);
		}
	}

	/// <summary>
	/// Moves both indices one step forward together, each wrapping independently.
	/// </summary>
	private static void incr_sentido(ref uint _orig, ref uint _dest, uint _numlados)
	{
		inc_idx(ref _orig, _numlados);
		inc_idx(ref _dest, _numlados);
	}

	/// <summary>
	/// Moves both indices one step backward together, each wrapping independently.
	/// </summary>
	private static void decr_sentido(ref uint _orig, ref uint _dest, uint _numlados)
	{
		dec_idx(ref _orig, _numlados);
		dec_idx(ref _dest, _numlados);
	}

	/// <summary>
	/// Wraps to 0 past the last index. Example: 4 sides, index 3 becomes 0.
	/// </summary>
	private static void inc_idx(ref uint _idx, uint _numlados)
	{
		if (_idx + 1 == _numlados)
		{
			_idx = 0u;
		}
		else
		{
			_idx++;
		}
	}

	/// <summary>
	/// Wraps to the last index below 0. Example: 4 sides, index 0 becomes 3.
	/// </summary>
	private static void dec_idx(ref uint _idx, uint _numlados)
	{
		if (_idx == 0)
		{
			_idx = _numlados - 1;
		}
		else
		{
			_idx--;
		}
	}

	/// <summary>
	/// Moves from PosInicio along VecDirec, which here is a radius-length offset, but stops 0.08
	/// before the ray leaves the sector. Example: exit at lambda 0.5 places the point at 0.42 of
	/// the offset. When the exit lies past the full offset, the full offset is used. z is kept from
	/// PosInicio.
	/// </summary>
	private static void CalculaPuntoBordeoCilindricoEnSector(TSector pSector, TVector3 PosInicio, TVector2 VecDirec, ref TVector3 pDestino)
	{
		TPared tRef = null;
		float lambda = pSector.GetMapa().GetLambdaSalidaSector(pSector, PosInicio, VecDirec, ref tRef) - 0.08f;
		if (lambda > 1f)
		{
			pDestino.x = PosInicio.x + VecDirec.x;
			pDestino.y = PosInicio.y + VecDirec.y;
			pDestino.z = PosInicio.z;
			return;
		}
		pDestino.x = PosInicio.x + VecDirec.x * lambda;
		pDestino.y = PosInicio.y + VecDirec.y * lambda;
		pDestino.z = PosInicio.z;
	}
}
