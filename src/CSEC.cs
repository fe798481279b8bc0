/*
 * Finds reachable positions on a sector-based navigation map near a goal point. When the goal's
 * sector fails a validity test, the nearest neighbouring sector that passes is chosen, the goal is
 * projected onto their shared wall, and the point is pushed off that wall. Its sector and height
 * are then resolved. Shore variants do the same from deep or underwater sectors, return a facing
 * angle, and can add a point on the opposite shore. PuntoEnTierraParaTirarMuerto finds a spot on
 * land for dropping into deep water, first by a line trace and then by a computed path. The
 * "Puntual" overloads repeat the same logic without a creature, so they have no physical-state or
 * flag checks.
 */
using System;
using UnityEngine;
using Tayx.Graphy;
using System.Linq;

using static Geometry;
using static GlobalMembers;
using static CMapa;
using static CBicho;


using b8 = System.Boolean;
using s32 = System.Int32;
using u32 = System.UInt32;
using s64 = System.Int64;
using u64 = System.UInt64;
using uint32 = System.UInt32;
using float32 = System.Single;
using Unity.Mathematics;
using Newtonsoft.Json;
public class CSEC
{
	/// <summary>
	/// Returns true when a destination sector was found, with _DestPos set inside it. The goal is
	/// kept as is if its own sector passes SectorEsValido. Otherwise the nearest valid neighbour is
	/// tried, or a line trace from the goal toward the creature when both are on the same map. A
	/// final step moves the point out of any dodgeable solid volume.
	/// </summary>
	public static bool PuntoValidoMasCercano(TVector3 _Meta, TSector _pSecMeta, CBicho _pBicho, ref TSector _pDestSec, ref TVector3 _DestPos, TTipoMovilidad _tTipoMovilidad = TTipoMovilidad.TMOV_ALIADO, u32 _uFlagsBuscador = 0)
	{
		// Cleared first so a false return always leaves it null; GetSectorAdyacenteMasCercano does
		// not reset it itself.
		_pDestSec = null;

		if (SectorEsValido(_pSecMeta, _pBicho, _tTipoMovilidad, _uFlagsBuscador))
		{
			_DestPos = _Meta;
			_pDestSec = _pSecMeta;
		}
		else
		{
			TVector2 P0 = default(TVector2), P1 = default(TVector2);

			// A swimming creature skips the adjacent-sector search and goes straight to the
			// line-trace fallback.
			if ((_pBicho.GetEstadoFisico() != TEstadoFisico.FST_NADANDO) &&
				GetSectorAdyacenteMasCercano(_Meta, _pSecMeta, _pBicho, SectorEsValido, ref _pDestSec, ref P0, ref P1,
												_tTipoMovilidad, _uFlagsBuscador))
			{
				// Example: wall P0=(0,0), P1=(100,0), goal (30,20). The projection is (30,0), the
				// tangent is (100,0), and the rotated normal (0,100) normalises to (0,1), then is
				// scaled to (0,-12). That puts pm at (30,-12), 12 units off the wall.
				TVector2 pm = new TVector2();
				var pl = new TVector2(_Meta.x, _Meta.y);
				TVector2 proyeccion = new TVector2();
				ProyectaPuntoAPared(pl, P0, P1, ref proyeccion);
				TVector2 vparedT = new TVector2();
				TVector2 vparedN = new TVector2();
				SubVector(ref vparedT, P1, P0);
				SetVector(ref vparedN, -vparedT.y, vparedT.x);
				NormalizeVector(ref vparedN);
				ScaleVector(ref vparedN, vparedN, -12f);
				AddVector(ref pm, proyeccion, vparedN);

				// If the sector found at pm differs from the chosen neighbour, it is used when
				// valid. Otherwise pm is recomputed inside the neighbour.
				var pAltSec = _pSecMeta.GetMapa().FindSectorCercano(_Meta, pm, _pSecMeta);
				if (pAltSec != _pDestSec)
				{
					if (SectorEsValido(pAltSec, _pBicho, _tTipoMovilidad, _uFlagsBuscador))
						_pDestSec = pAltSec;
					else
					{
						// Reflects the offset through the projection; in the example this gives
						// (30,12). The midpoint of where segment pm→(30,12) crosses the
						// neighbour's walls becomes the new pm.
						SubVector(ref vparedN, proyeccion, vparedN);
						CalcPuntoMedioSeccion(pm, vparedN, _pDestSec, ref pm);
					}
				}

				_DestPos.x = pm.x;
				_DestPos.y = pm.y;
				// Height comes from the destination sector's floor at the final x,y.
				_DestPos.z = _pDestSec.GetAltura(pm.x, pm.y);
			}
			else if (_pBicho.GetSector().GetMapa() == _pSecMeta.GetMapa())
				CalcPrimerPuntoValido(_Meta, _pBicho.m_DescPos.Posicion, _pSecMeta, _pBicho, ref _DestPos, ref _pDestSec);
		}

		// Esquivamos cosas sólidas de la posición, a un punto válido
		if (_pDestSec != null && _pDestSec.TieneBichosEsquivables())
		{
			// Only a solid whose volume contains the chosen point triggers escaping.
			TAlgoEsquivable pAlgoEsq = _pDestSec.CalcAlgoEsquivableContenedorDePunto(_DestPos);

			if (pAlgoEsq != null)
			{
				CVolColision pVolCol = pAlgoEsq.GetVolColision();

				if (pVolCol != null)
				{
					TVector2 vEscape = new TVector2();
					TSector pDestSecEsquivado = null;
					TDescriptorPosicion descPos = TDescriptorPosicion.MakeDescPos(_DestPos, _pDestSec);
					// The escape vector is applied only when the call also yields a valid sector.
					// The height is then re-read from that sector, since the point may now lie in
					// a different floor.
					CVolColision.CalcVelEscapeCilindroDeVolumenConSectorValido(ref vEscape, descPos, 1f,
																			pVolCol, new TUbicacionVolumenMundo(pAlgoEsq.GetPosicion(), pAlgoEsq.GetAngulo()),
																			1f,
																			_tTipoMovilidad, null, ref pDestSecEsquivado);
					if (pDestSecEsquivado != null)
					{
						_DestPos.x += vEscape.x;
  						_DestPos.y += vEscape.y;
  						_DestPos.z = pDestSecEsquivado.GetAltura(_DestPos.x, _DestPos.y);
  						_pDestSec = pDestSecEsquivado;
					}
				}
			}
		}

		return _pDestSec != null;
	}

	/// <summary>
	/// Works only when the goal lies in deep-water or underwater terrain. It finds the nearest
	/// shore sector (adjacent, or via a flood search) and places the point on it. _DestAng faces
	/// the water: toward the centroid of the water sector the shore was found from, or toward the
	/// goal when no land lies in between.
	/// </summary>
	public static bool PuntoOrillaParaTirarseAAguaProfunda(TVector3 _Meta, TSector _pSecMeta, CBicho _pBicho, ref TSector _pDestSec, ref TVector3 _DestPos, ref TAngulo _DestAng)
	{
		_pDestSec = null;

		if (_pSecMeta.EsTerrenoAguaProfunda() || _pSecMeta.EsTerrenoSubmarino())
		{
			TVector2 P0 = default(TVector2), P1 = default(TVector2);
			TSector pSectororigen = null;

			if (GetSectorOrillaAdyacenteMasCercano(_Meta, _pSecMeta, _pBicho, ref _pDestSec, ref P0, ref P1, ref pSectororigen))
			{
				TVector2 pm = new TVector2();
				TVector2 pl = new TVector2(_Meta.x, _Meta.y);
				TVector2 proyeccion = new TVector2();
				ProyectaPuntoAPared(pl, P0, P1, ref proyeccion);
				TVector2 v = new TVector2();
				// v is the unit direction from the wall toward the goal. When the goal is closer
				// than 50 units, pm is pushed the remaining distance to the far side. Example:
				// d=20 gives rango 30, so pm lies 30 beyond the projection, 50 from the goal. With
				// d≥50, pm stays on the projection.
				SubVector(ref v, new TVector2(_Meta.x, _Meta.y), proyeccion);
				NormalizeVector(ref v);
				float d = DistVector(proyeccion, new TVector2(_Meta.x, _Meta.y));
				float rango = (d < 50) ? (50 - d) : 0;
				NormalizeVector(ref v);
				ScaleVector(ref v, v, -rango);
				AddVector(ref pm, proyeccion, v);
				// An extra 1.01-unit step along the negated left normal of P0→P1 moves pm just off
				// the wall line.
				TVector2 vparedN = new TVector2();
				SubVector(ref vparedN, P1, P0);
				SetVector(ref vparedN, -vparedN.y, vparedN.x);
				NormalizeVector(ref vparedN);
				ScaleVector(ref vparedN, vparedN, -1.01f);
				AddVector(ref pm, pm, vparedN);

				var pAltSec = _pSecMeta.GetMapa().FindSectorCercano(_Meta, pm, _pSecMeta);
				if (pAltSec != _pDestSec)
				{
					if (SectorLanzarseAlAguaEsValido(pAltSec, _pBicho))
						_pDestSec = pAltSec;
					else
					{
						// Mirrors the rango offset onto the goal side of the projection, giving
						// the second end of the segment whose crossings with the shore sector's
						// walls are averaged.
						SubVector(ref v, proyeccion, v);
						CalcPuntoMedioSeccion(pm, v, _pDestSec, ref pm);
					}
				}

				_DestPos.x = pm.x;
				_DestPos.y = pm.y;
				_DestPos.z = _pDestSec.GetAltura(pm.x, pm.y);

				if (_pDestSec != null)
				{
					// pSectororigen is the water sector whose wall borders the shore, so its
					// centroid gives a default facing toward the water.
					TVector3 PosOtraOrilla = pSectororigen.GetCentroide();
					TVector2 vanguloorilla = new TVector2();
					SubVector(ref vanguloorilla, new TVector2(PosOtraOrilla.x, PosOtraOrilla.y), pm);

					// If only water lies between the shore point and the goal, the angle faces the
					// goal itself.
					if (!HayTierraDePorMedioEntre(_DestPos, _pDestSec,_Meta))
						SubVector(ref vanguloorilla, new TVector2(_Meta.x, _Meta.y), pm);

					_DestAng.SetFromVector(vanguloorilla.x, vanguloorilla.y);
				}
			}
		}

		return _pDestSec != null;
	}

	/// <summary>
	/// Adds a second point on the far bank through GetPuntoEnOtraOrilla. It returns true once the
	/// first point is found, even if the second lookup leaves _pDestSec1 null.
	/// </summary>
	public static bool PuntoOrillaParaTirarseAAguaProfunda(TVector3 _Meta, TSector _pSecMeta, CBicho _pBicho, ref TSector _pDestSec, ref TVector3 _DestPos, ref TAngulo _DestAng, ref TSector _pDestSec1, ref TVector3 _DestPos1, ref TAngulo _DestAng1)
	{
		if (PuntoOrillaParaTirarseAAguaProfunda(_Meta, _pSecMeta, _pBicho, ref _pDestSec, ref _DestPos, ref _DestAng))
		{
			GetPuntoEnOtraOrilla(_DestPos, _pDestSec, ref _pDestSec1, ref _DestPos1, ref _DestAng1);
			return true;
		}

		return false;
	}

	/// <summary>
	/// Rules: a null sector fails, and a sector must be transitable and inside the map. Fences need
	/// the creature crouched and a motor that crosses fences. Crouch-only sectors need crouching or
	/// bit 256 of _uFlagsBuscador. Swimming allows shore, deep water, or the amphibious mobility
	/// type. Diving allows only deep-water or underwater sectors. Other physical states add no
	/// terrain rule. _pBicho is dereferenced for any non-null transitable sector.
	/// </summary>
	public static bool SectorEsValido(TSector _pSec, CBicho _pBicho, TTipoMovilidad _tTipoMovilidad = TTipoMovilidad.TMOV_ALIADO, u32 _uFlagsBuscador = 0)
	{
		b8 bRet = false;

		if (_pSec != null)
		{
			bRet = _pSec.EsTransitable() && !_pSec.EstaFueraDelMapa();

			if (bRet)
			{
				// Read before the fence checks but used only by the terrain switch below.
				TEstadoFisico estadofisico = _pBicho.GetEstadoFisico();

				if (_pSec.EsAlambrada())
					bRet = _pBicho.EstaAgachado() && _pBicho.GetMotor().AtraviesaAlambradas();

				if (bRet && _pSec.EsSoloAgachado())
					bRet = _pBicho.EstaAgachado() || (_uFlagsBuscador & 256u) != 0;

				if (bRet)
				{
					switch (estadofisico)
					{
					default:
						break;
					case TEstadoFisico.FST_NADANDO:
						bRet = _pSec.EsTerrenoOrilla() || _pSec.EsTerrenoAguaProfunda() || _tTipoMovilidad == TTipoMovilidad.TMOV_ALIADO_ANFIBIO;
						break;
					case TEstadoFisico.FST_BUCEANDO:
						bRet = _pSec.EsTerrenoAguaProfunda() || _pSec.EsTerrenoSubmarino();
						break;
					}
				}
			}
		}

		return bRet;
	}

	/// <summary>
	/// Creature-less form of the first overload: fences fail outright, and there is no
	/// physical-state handling. There is no line-trace fallback when no neighbour passes, and no
	/// dodge step.
	/// </summary>
	public static bool PuntoValidoMasCercano(TVector3 _Meta, TSector _pSecMeta, ref TSector _pDestSec, ref TVector3 _DestPos)
	{
		_pDestSec = null;

		if (SectorEsValidoPuntual(_pSecMeta))
		{
			_DestPos = _Meta;
			_pDestSec = _pSecMeta;
		}
		else
		{
			TVector2 P0 = default(TVector2), P1 = default(TVector2);

			if (GetSectorAdyacenteMasCercanoPuntual(_Meta, _pSecMeta, SectorEsValidoPuntual, ref _pDestSec, ref P0, ref P1))
			{
				TVector2 pm = new TVector2();
				var pl = new TVector2(_Meta.x, _Meta.y);
				TVector2 proyeccion = new TVector2();
				ProyectaPuntoAPared(pl, P0, P1, ref proyeccion);
				TVector2 vparedT = new TVector2();
				TVector2 vparedN = new TVector2();
				SubVector(ref vparedT, P1, P0);
				SetVector(ref vparedN, -vparedT.y, vparedT.x);
				NormalizeVector(ref vparedN);
				ScaleVector(ref vparedN, vparedN, -12f);
				AddVector(ref pm, proyeccion, vparedN);

				var pAltSec = _pSecMeta.GetMapa().FindSectorCercano(_Meta, pm, _pSecMeta);
				if (pAltSec != _pDestSec)
				{
					if (SectorEsValidoPuntual(pAltSec))
						_pDestSec = pAltSec;
					else
					{
						SubVector(ref vparedN, proyeccion, vparedN);
						CalcPuntoMedioSeccion(pm, vparedN, _pDestSec, ref pm);
					}
				}

				_DestPos.x = pm.x;
				_DestPos.y = pm.y;
				_DestPos.z = _pDestSec.GetAltura(pm.x, pm.y);
			}
		}

		return _pDestSec != null;
	}

	/// <summary>
	/// Creature-less form of the shore search, using SectorLanzarseAlAguaEsValidoPuntual for the
	/// chosen sector.
	/// </summary>
	public static bool PuntoOrillaParaTirarseAAguaProfunda(TVector3 _Meta, TSector _pSecMeta, ref TSector _pDestSec, ref TVector3 _DestPos, ref TAngulo _DestAng)
	{
		_pDestSec = null;

		if (_pSecMeta.EsTerrenoAguaProfunda() || _pSecMeta.EsTerrenoSubmarino())
		{
			TVector2 P0 = default(TVector2), P1 = default(TVector2);
			TSector pSectororigen = null;

			if (GetSectorOrillaAdyacenteMasCercanoPuntual(_Meta, _pSecMeta, ref _pDestSec, ref P0, ref P1, ref pSectororigen))
			{
				TVector2 pm = new TVector2();
				TVector2 pl = new TVector2(_Meta.x, _Meta.y);
				TVector2 proyeccion = new TVector2();
				ProyectaPuntoAPared(pl, P0, P1, ref proyeccion);
				TVector2 v = new TVector2();
				SubVector(ref v, new TVector2(_Meta.x, _Meta.y), proyeccion);
				NormalizeVector(ref v);
				float d = DistVector(proyeccion, new TVector2(_Meta.x, _Meta.y));
				float rango = (d < 50) ? (50 - d) : 0;
				NormalizeVector(ref v);
				ScaleVector(ref v, v, -rango);
				AddVector(ref pm, proyeccion, v);
				TVector2 vparedN = new TVector2();
				SubVector(ref vparedN, P1, P0);
				SetVector(ref vparedN, -vparedN.y, vparedN.x);
				NormalizeVector(ref vparedN);
				ScaleVector(ref vparedN, vparedN, -1.01f);
				AddVector(ref pm, pm, vparedN);

				var pAltSec = _pSecMeta.GetMapa().FindSectorCercano(_Meta, pm, _pSecMeta);
				if (pAltSec != _pDestSec)
				{
					if (SectorLanzarseAlAguaEsValidoPuntual(pAltSec))
						_pDestSec = pAltSec;
					else
					{
						SubVector(ref v, proyeccion, v);
						CalcPuntoMedioSeccion(pm, v, _pDestSec, ref pm);
					}
				}

				_DestPos.x = pm.x;
				_DestPos.y = pm.y;
				_DestPos.z = _pDestSec.GetAltura(pm.x, pm.y);

				if (_pDestSec != null)
				{
					TVector3 PosOtraOrilla = pSectororigen.GetCentroide();
					TVector2 vanguloorilla = new TVector2();
					SubVector(ref vanguloorilla, new TVector2(PosOtraOrilla.x, PosOtraOrilla.y), pm);

					if (!HayTierraDePorMedioEntre(_DestPos, _pDestSec,_Meta))
						SubVector(ref vanguloorilla, new TVector2(_Meta.x, _Meta.y), pm);

					_DestAng.SetFromVector(vanguloorilla.x, vanguloorilla.y);
				}
			}
		}

		return _pDestSec != null;
	}

	/// <summary>
	/// Preconditions: the thrower's map exists and equals the water's map, the water sector is deep
	/// water, and the thrower stands on transitable walkable ground. The first attempt traces from
	/// the thrower to the water point. If that yields nothing, a path to the water is computed and
	/// the land/water crossing is taken from its nodes.
	/// </summary>
	public static bool PuntoEnTierraParaTirarMuerto(CBicho _pLanzador, TVector3 _vPosAgua, TSector _pSecAgua, ref TSector _pDestSec, ref TVector3 _pDestPos, ref TAngulo _pDestAng)
	{
		_pDestSec = null;
		CMapa pMapa = _pLanzador.GetSector().GetMapa();

		if (pMapa != null && pMapa == _pSecAgua.GetMapa() && SectorAguaEsValidoTirarMuertos(_pSecAgua) && SectorTierraEsValidoTirarMuertos(_pLanzador.GetSector()))
		{
			TPared pPared = null;
			TSector pSector = null;
			TVector3 vPuntoInter = TVector3.Zero;

			// The trace moves through sectors accepted by SectorTierraEsValidoTirarMuertos and
			// reports the wall and intersection where it stops.
			pMapa.TraceLineMoveCriteria(_pLanzador.m_DescPos.Posicion, _vPosAgua, _pLanzador.GetSector(), 100000000f, 1e+08f, SectorTierraEsValidoTirarMuertos, ref pSector, ref vPuntoInter, ref pPared);

			// Accepted only when it stops on a wall of an overlapped sector that has no sector
			// behind it.
			if (pPared != null && pPared.pSector.EsSuperpuesto() && pPared.pOtroSector == null)
			{
				// Calculamos un punto 30cm perpendicular a la pared calculada
				TVector2 vPared = new TVector2();
				TVector2 vPerp = new TVector2();
				TVector3 vPosSalidaAgua = vPuntoInter;

				SubVector(ref vPared, pPared.GetCoordFinal(), pPared.GetCoordInicial());
				NormalizeVector(ref vPared);
				vPerp.x = -vPared.y;
				vPerp.y = vPared.x;
				// The perpendicular is the negated left normal of the wall, scaled to 30.2. The
				// probe point 30.2 units past the intersection must fall in deep water for the
				// intersection to be used, with the thrower facing along that perpendicular.
				ScaleVector(ref vPerp, vPerp, -30.2f);
				vPosSalidaAgua.x += vPerp.x;
				vPosSalidaAgua.y += vPerp.y;

				TSector pSectorOrboTierra = pMapa.FindSector3D(vPosSalidaAgua);

				if (pSectorOrboTierra != null && SectorAguaEsValidoTirarMuertos(pSectorOrboTierra))
				{
					_pDestPos = vPuntoInter;
					_pDestSec = pPared.pSector;
					_pDestAng.SetFromVector(vPerp.x, vPerp.y);
				}
			}

			if (_pDestSec == null)
			{
				// Si no se ha calculado con el raytrace, probablemente sea más complicado el tema, y calculemos la ruta desde donde pueda andar el orbo a la posición de agua
				CAbstractPath pPath = new CAbstractPath();
				pPath.Init();
				// Any result other than eRA_Imposible is accepted, including partial routes.
				var resultadoRuta = RutasAAgua.RI_CalculaRutaAAgua(_pLanzador, _pLanzador.m_DescPos.Posicion, _pLanzador.GetSector(), _vPosAgua, _pSecAgua, pPath);

				if (resultadoRuta != RutasAAgua.EPathResult.eRA_Imposible)
				{
					b8 bEncontrado = false;

					TSector pSectorTierra = null;
					TSector pSectorAgua = null;
					TPathNode pOrigenPasoSec = null;

					if (pPath.IsDirectPath())
					{
						// A direct path has no nodes to inspect, so the sectors come from the wall
						// hit by the trace. Both stay null if the trace hit no wall.
						pSectorTierra = pPared?.pOtroSector;
						pSectorAgua = pPared?.pSector;
					}
					else
					{
						// Buscamos la pasarela por la que el orbo llegará al agua
						u32 uNodes = pPath.GetnNodes();

						// Takes the first NODO_OBJETIVO_ATAQUE node whose sector is deep water.
						// pSectorTierra gets that node's sector, and pSectorAgua gets the previous
						// node's sector.
						for (u32 u = 0; pSectorTierra == null && u < uNodes; u++)
						{
							TPathNode pPathNode = pPath.GetpNode(u);

							if (pPathNode.enmType == TPathNode.TTipoNodo.NODO_OBJETIVO_ATAQUE)
							{
								if (SectorAguaEsValidoTirarMuertos(pPathNode.pOwnerSector))
								{
									pOrigenPasoSec = pPath.GetpNode(u - 1);
									pSectorTierra = pPathNode.pOwnerSector;
									pSectorAgua = pOrigenPasoSec.pOwnerSector;
								}
							}
						}
					}

					// When the step before that node crosses a fence, the destination is the start
					// of the fence connectivity leading into pSectorTierra. The thrower faces from
					// its start toward its end.
					if (pOrigenPasoSec != null && pOrigenPasoSec.enmType == TPathNode.TTipoNodo.NODO_VALLA && pSectorAgua.m_pConectividadesPorValla != null)
					{
						CDynamicSet<TConectividadValla> vector_conectividades = pSectorAgua.m_pConectividadesPorValla;

						for (int i = vector_conectividades.Cuenta(), j = 0; j < i && !bEncontrado; j++)
						{
							TConectividadValla pConectividad = vector_conectividades.m_paElementos[j];

							if (pConectividad.pSectorFin == pSectorTierra)
							{
								_pDestPos = pConectividad.PosIni;
								_pDestSec = pSectorAgua;

								TVector3 v = new TVector3();
								SubVector(ref v, pConectividad.PosFin, pConectividad.PosIni);
								_pDestAng.SetFromVector(v.x, v.y);
								bEncontrado = true;
							}
						}
					}
					else if (pSectorAgua != null)
					{
						// Otherwise the wall of pSectorAgua shared with pSectorTierra is found.
						// Example: wall (0,0)-(10,0) has unit direction (1,0) and perpendicular
						// (0,1), so the destination is midpoint (5,0) plus (0,1), giving (5,1),
						// facing (0,-1).
						uint32 nSuparedes = pSectorAgua.GetNumParedes();

						for (u32 u = 0; !bEncontrado && u < nSuparedes; u++)
						{
							TPared pParedTierra = pSectorAgua.GetPared(u);

							if (pParedTierra.pOtroSector == pSectorTierra)
							{
								TVector2 vPared = new TVector2();
								TVector2 vPerp = new TVector2();
								SubVector(ref vPared, pParedTierra.GetCoordFinal(), pParedTierra.GetCoordInicial());
								NormalizeVector(ref vPared);
								vPerp.x = -vPared.y;
								vPerp.y = vPared.x;
								AddVector(ref vPared, pParedTierra.GetCoordInicial(), pParedTierra.GetCoordFinal());
								ScaleVector(ref vPared, vPared, 0.5f);
								AddVector(ref vPared, vPared, vPerp);

								_pDestPos.x = vPared.x;
								_pDestPos.y = vPared.y;
								_pDestPos.z = pParedTierra.pSector.GetAltura(vPared.x, vPared.y);
								_pDestSec = pParedTierra.pSector;
								_pDestAng.SetFromVector(-vPerp.x, -vPerp.y);
								bEncontrado = true;
							}
						}
					}
				}
			}
		}

		return _pDestSec != null;
	}

	/// <summary>
	/// Returns true as soon as the trace reaches a sector that is neither deep water nor
	/// underwater. It returns false if the trace ends or collides first.
	/// </summary>
	static b8 HayTierraDePorMedioEntre(TVector3 _vorig, TSector _psecorig, TVector3 _vdest)
	{
		b8 brecto = false;
		CTraceline traceline = new CTraceline();
		traceline.Init(_vorig, _vdest, _psecorig);

		while (traceline.NoChoqueYDestinoNoAlcanzado() && !brecto)
		{
			TSector pSectorActual = traceline.GetSectorActual();
			brecto = !pSectorActual.EsTerrenoAguaProfunda() && !pSectorActual.EsTerrenoSubmarino();
			// The collision is forced on the first non-water sector, which also ends the loop.
			traceline.ChocaSi(brecto);
		}

		return brecto;
	}

	delegate b8 FnTestSector(TSector UnnamedParameter, CBicho UnnamedParameter2, TTipoMovilidad Movilidad, u32 FlagsBuscador);

	/// <summary>
	/// Checks every wall of _psector whose neighbour passes pfnTestSec and measures the absolute
	/// distance from _pos to that wall segment. It keeps the nearest; on ties the strict comparison
	/// keeps the first wall found. P0 and P1 return the winning wall's endpoints.
	/// </summary>
	static b8 GetSectorAdyacenteMasCercano(TVector3 _pos, TSector _psector, CBicho _pbicho, FnTestSector pfnTestSec, ref TSector _pDestSec, ref TVector2 P0, ref TVector2 P1,
											TTipoMovilidad _tTipoMovilidad = TTipoMovilidad.TMOV_ALIADO, u32 _uFlagsBuscador = 0)
	{
		float minDist = float.MaxValue;
		TSector pSec = null;

		// Find closest sector adjacent to the unvalid one
		for (uint32 i = _psector.GetNumParedes(), n = 0; n < i; n++)
		{
			TPared pParedIt = _psector.GetPared(n);
			pSec = pParedIt.GetOtroSector();

			if (pSec != null && pfnTestSec(pSec, _pbicho, _tTipoMovilidad, _uFlagsBuscador))
			{
				// Distance from the point to this wall
				TVector2 coordInicial = pParedIt.GetCoordInicial();
				TVector2 coordFinal = pParedIt.GetCoordFinal();
				float wx = coordFinal.x - coordInicial.x;
				float wy = coordFinal.y - coordInicial.y;
				float dist = math.abs(geom2d_signed_dist_point_to_segment(_pos.x, _pos.y,
																		coordInicial.x, coordInicial.y,
																		wx, wy));

				if (minDist > dist)
				{
					minDist = dist;
					P0 = coordInicial;
					P1 = coordFinal;
					_pDestSec = pSec;
				}
			}
		}

		return _pDestSec != null;
	}

	/// <summary>
	/// Tries the goal sector's own neighbours first. Failing that, it floods outward level by level
	/// from _sec. At each level, only deep-water or underwater sectors are searched for a shore
	/// neighbour, and it stops at the first success. _psectororigen records the water sector the
	/// shore was reached from.
	/// </summary>
	static b8 GetSectorOrillaAdyacenteMasCercano(TVector3 _pos, TSector _sec, CBicho _pbicho, ref TSector _destsec, ref TVector2 _p0, ref TVector2 _p1, ref TSector _psectororigen)
	{
		_psectororigen = _sec;

		if (!GetSectorAdyacenteMasCercano(_pos, _sec, _pbicho, SectorLanzarseAlAguaEsValido, ref _destsec, ref _p0, ref _p1))
		{
			CFindSectorFlood Flood = new CFindSectorFlood();
			Flood.Init(_sec);
			b8 BB_brecto = false;

			if (Flood.IsOk())
			{
				while (Flood.FindNextLevel() && !BB_brecto)
				{
					uint32 size = Flood.Count();
					TSector pSectorOut = null;

					for (uint32 j = 0; !BB_brecto && j < size; j++)
					{
						pSectorOut = Flood.GetSector(j);

						if (pSectorOut.EsTerrenoAguaProfunda() || pSectorOut.EsTerrenoSubmarino())
						{
							BB_brecto = GetSectorAdyacenteMasCercano(_pos, pSectorOut, _pbicho, SectorLanzarseAlAguaEsValido, ref _destsec, ref _p0, ref _p1);

							if (BB_brecto)
								_psectororigen = pSectorOut;
						}
					}
				}
			}
		}

		if (_destsec == null)
			return false;

		return true;
	}

	/// <summary>
	/// param is the position along P0→P1, 0 at P0 and 1 at P1. Inside that range the foot of the
	/// perpendicular is returned with true. Otherwise the result is the nearer endpoint moved 2
	/// units inward along the wall, with false. Example: wall (0,0)-(100,0) and point (-10,5) give
	/// param -0.1, so the result is (2,0).
	/// </summary>
	static b8 ProyectaPuntoAPared(TVector2 _origen, TVector2 _pared_p0, TVector2 _pared_p1, ref TVector2 _mejor_punto)
	{
		b8 b8status = false;

		TVector2 vpared = new TVector2();
		SubVector(ref vpared, _pared_p1, _pared_p0);

		var vpared_N = vpared;
		NormalizeVector(ref vpared_N);
		ScaleVector(ref vpared_N, vpared_N, 2f);

		float param = 0;
		float proyection = 0;
		geom2d_project_point_on_line(_origen.x, _origen.y, _pared_p0.x, _pared_p0.y, vpared.x, vpared.y, ref param, ref proyection);

		if (param < 0)
		{
			_mejor_punto = _pared_p0;
			AddVector(ref _mejor_punto, _mejor_punto, vpared_N);
		}
		else if (param > 1)
		{
			_mejor_punto = _pared_p1;
			SubVector(ref _mejor_punto, _mejor_punto, vpared_N);
		}
		else
		{
			_mejor_punto.x = _pared_p0.x + param * vpared.x;
			_mejor_punto.y = _pared_p0.y + param * vpared.y;
			b8status = true;
		}

		return b8status;
	}

	/// <summary>
	/// Intersects segment _p0→_p1 with the sector's walls, stopping after two hits, and returns the
	/// midpoint of those two crossings. ix is the hit parameter along the segment, so each crossing
	/// is _p0 plus ix times the segment vector.
	/// </summary>
	static void CalcPuntoMedioSeccion(TVector2 _p0, TVector2 _p1, TSector _pDestSec, ref TVector2 _punto_medio)
	{
		uint32 auxnumtangentes = 0;
		TVector2[] aux_tangentes = Arrays.NewArray<TVector2>(2);
		float gx = _p1.x - _p0.x;
		float gy = _p1.y - _p0.y;

		for (uint32 j = 0, numParedes = _pDestSec.GetNumParedes(); auxnumtangentes < 2 && j < numParedes; j++)
		{
			TPared pPared = _pDestSec.GetPared(j);
			TVector2 coordInicial = pPared.GetCoordInicial();
			TVector2 coordFinal = pPared.GetCoordFinal();
			float paredx = coordFinal.x - coordInicial.x;
			float paredy = coordFinal.y - coordInicial.y;
			float ix = 0;
			float iy = 0;

			if (geom2d_point_intersect_segment_segment(_p0.x, _p0.y, gx, gy, coordInicial.x, coordInicial.y, paredx, paredy, ref ix, ref iy) != 0)
			{
				aux_tangentes[auxnumtangentes].x = _p0.x + ix * gx;
				aux_tangentes[auxnumtangentes].y = _p0.y + ix * gy;
				auxnumtangentes++;
			}
		}

		AddVector(ref _punto_medio, aux_tangentes[0], aux_tangentes[1]);
		ScaleVector(ref _punto_medio, _punto_medio, 0.5f);
	}

	/// <summary>
	/// Traces from _origen toward _destino, allowing steps down to lower sectors, and stops at the
	/// first sector valid for the creature under default mobility and no flags. When GetResult is
	/// false, the intersection point and that sector are returned; otherwise _pdestsec is set to
	/// null.
	/// </summary>
	static void CalcPrimerPuntoValido(TVector3 _origen, TVector3 _destino, TSector _psecorig, CBicho _pbicho, ref TVector3 _destpos, ref TSector _pdestsec)
	{
		CTraceline traceline = new CTraceline();
		traceline.Init(_origen, _destino, _psecorig);

		while (traceline.NoChoqueYDestinoNoAlcanzadoPeroPermiteCambioASectorInferior())
		{
			TSector pSectorActual = traceline.GetSectorActual();
			traceline.ChocaSi((SectorEsValido(pSectorActual, _pbicho, TTipoMovilidad.TMOV_ALIADO, 0)));
		}

		if (!traceline.GetResult())
		{
			traceline.CalcInterseccion3D(ref _destpos);
			_pdestsec = traceline.GetSectorActual();
		}
		else
		{
			_pdestsec = null;
		}
	}

	/// <summary>
	/// Like CalcPrimerPuntoValido, but the trace collides on a shore sector. It also stops once it
	/// reaches a sector that is neither deep water nor underwater. On a result it also returns the
	/// endpoints of the wall where the trace stopped.
	/// </summary>
	static void CalcPrimerPuntoValidoEnOrilla(TVector3 _origen, TVector3 _destino, TSector _psecorig, CBicho _pbicho, ref TVector3 _destpos, ref TSector _pdestsec, ref TVector2 _p0, ref TVector2 _p1)
	{
		CTraceline traceline = new CTraceline();
		traceline.Init(_origen, _destino, _psecorig);
		bool bPasadoPorAgua = false;

		while (!bPasadoPorAgua && traceline.NoChoqueYDestinoNoAlcanzado())
		{
			TSector pSectorActual = traceline.GetSectorActual();
			traceline.ChocaSi(SectorLanzarseAlAguaEsValido(pSectorActual, _pbicho));
			bPasadoPorAgua = !pSectorActual.EsTerrenoAguaProfunda() && !pSectorActual.EsTerrenoSubmarino();
		}

		if (!traceline.GetResult())
		{
			traceline.CalcInterseccion3D(ref _destpos);
			_pdestsec = traceline.GetSectorActual();
			TPared pPared = traceline.GetPared();
			_p0 = pPared.GetCoordInicial();
			_p1 = pPared.GetCoordFinal();
		}
		else
		{
			_pdestsec = null;
		}
	}

	/// <summary>
	/// Ignores the creature, mobility and flags: it requires transitable, in-map shore terrain. It
	/// keeps FnTestSector's signature so it can be passed to GetSectorAdyacenteMasCercano.
	/// </summary>
	static b8 SectorLanzarseAlAguaEsValido(TSector _pSec, CBicho _pBicho, TTipoMovilidad _tTipoMovilidad = TTipoMovilidad.TMOV_ALIADO, u32 _uFlagsBuscador = 0)
	{
		b8 bRet = false;

		if (_pSec != null)
		{
			bRet = _pSec.EsTransitable() && !_pSec.EstaFueraDelMapa() && _pSec.EsTerrenoOrilla();
		}

		return bRet;
	}

	static b8 SectorLanzarseAlAguaEsValidoPuntual(TSector _pSec)
	{
		b8 bRet = false;

		if (_pSec != null)
		{
			bRet = _pSec.EsTransitable() && !_pSec.EstaFueraDelMapa() && _pSec.EsTerrenoOrilla();
		}

		return bRet;
	}

	/// <summary>
	/// Unlike SectorEsValido, a fence always fails here, because no creature exists to crouch
	/// through it.
	/// </summary>
	static b8 SectorEsValidoPuntual(TSector _pSec)
	{
		b8 bRet = false;

		if (_pSec != null)
		{
			bRet = _pSec.EsTransitable() && !_pSec.EstaFueraDelMapa() && !_pSec.EsAlambrada();
		}

		return bRet;
	}

	static b8 SectorAguaEsValidoTirarMuertos(TSector _pSec)
	{
		return _pSec.EsTerrenoAguaProfunda();
	}

	static b8 SectorTierraEsValidoTirarMuertos(TSector _pSec)
	{
		return _pSec.EsTransitable() && _pSec.EsTerrenoCaminable();
	}

	/// <summary>
	/// The loop's update step copies b8Aux into bMuerteValida after each wall, so the scan ends at
	/// the first wall that borders walkable transitable ground.
	/// </summary>
	static b8 SectorAguaLindaConCaminable(TSector _pSecAgua)
	{
		b8 bMuerteValida = false;

		if (_pSecAgua.EsTerrenoAguaProfunda())
		{
			uint32 uNumParedes = _pSecAgua.GetNumParedes();
			b8 b8Aux = false;

			for (uint32 i = 0; !bMuerteValida && i < uNumParedes; bMuerteValida = b8Aux, i++)
			{
				TPared pPared = _pSecAgua.GetPared(i);
				b8Aux = pPared.pOtroSector != null && SectorTierraEsValidoTirarMuertos(pPared.pOtroSector);
			}
		}

		return bMuerteValida;
	}

	delegate b8 FnTestSectorPuntual(TSector UnnamedParameter);

	/// <summary>
	/// Same nearest-wall search as GetSectorAdyacenteMasCercano, with a test that takes only the
	/// sector. It does not clear _pDestSec either.
	/// </summary>
	static b8 GetSectorAdyacenteMasCercanoPuntual(TVector3 _pos, TSector _psector, FnTestSectorPuntual pfnTestSec, ref TSector _pDestSec, ref TVector2 P0, ref TVector2 P1)
	{
		float minDist = float.MaxValue;
		TSector pSec = null;

		// Find closest sector adjacent to the unvalid one
		for (uint32 i = _psector.GetNumParedes(), n = 0; n < i; n++)
		{
			TPared pParedIt = _psector.GetPared(n);
			pSec = pParedIt.GetOtroSector();

			if (pSec != null && pfnTestSec(pSec))
			{
				// Distance from the point to this wall
				TVector2 coordInicial = pParedIt.GetCoordInicial();
				TVector2 coordFinal = pParedIt.GetCoordFinal();
				float wx = coordFinal.x - coordInicial.x;
				float wy = coordFinal.y - coordInicial.y;
				float dist = math.abs(geom2d_signed_dist_point_to_segment(_pos.x, _pos.y,
																		coordInicial.x, coordInicial.y,
																		wx, wy));

				if (minDist > dist)
				{
					minDist = dist;
					P0 = coordInicial;
					P1 = coordFinal;
					_pDestSec = pSec;
				}
			}
		}

		return _pDestSec != null;
	}

	/// <summary>
	/// Same flood search as GetSectorOrillaAdyacenteMasCercano, using the creature-less shore test.
	/// </summary>
	static bool GetSectorOrillaAdyacenteMasCercanoPuntual(TVector3 _pos, TSector _sec, ref TSector _destsec, ref TVector2 _p0, ref TVector2 _p1, ref TSector _psectororigen)
	{
		_psectororigen = _sec;

		if (!GetSectorAdyacenteMasCercanoPuntual(_pos, _sec, SectorLanzarseAlAguaEsValidoPuntual, ref _destsec, ref _p0, ref _p1))
		{
			CFindSectorFlood Flood = new CFindSectorFlood();
			Flood.Init(_sec);
			b8 BB_brecto = false;

			if (Flood.IsOk())
			{
				while (Flood.FindNextLevel() && !BB_brecto)
				{
					uint32 size = Flood.Count();
					TSector pSectorOut = null;

					for (uint32 j = 0; !BB_brecto && j < size; j++)
					{
						pSectorOut = Flood.GetSector(j);

						if (pSectorOut.EsTerrenoAguaProfunda() || pSectorOut.EsTerrenoSubmarino())
						{
							BB_brecto = GetSectorAdyacenteMasCercanoPuntual(_pos, pSectorOut, SectorLanzarseAlAguaEsValidoPuntual, ref _destsec, ref _p0, ref _p1);

							if (BB_brecto)
								_psectororigen = pSectorOut;
						}
					}
				}
			}
		}

		if (_destsec == null)
			return false;

		return true;
	}

	/// <summary>
	/// Aims from _Meta toward the scenario's closest river point and walks the sectors along that
	/// ray. Once it has entered deep water, it stops at the first sector past it that is not deep
	/// water. That sector must be transitable shore to produce a point, which faces back toward
	/// _Meta.
	/// </summary>
	static void GetPuntoEnOtraOrilla(TVector3 _Meta, TSector _pSecMeta, ref TSector _pDestSec1, ref TVector3 _DestPos1, ref TAngulo _DestAng1)
	{
		_pDestSec1 = null;
		CGestorEscenarios gestorescenarios = Globals.g_pMundo.GetGestorEscenarios();

		if (gestorescenarios != null)
		{
			CDescEscenario descescenario = gestorescenarios.GetDescEscenario(_pSecMeta.GetIndiceEscenario());

			if (descescenario != null)
			{
				TVector3 pnearriverpos = new TVector3();

				// float.MaxValue from GetClosestRiverPoint means no river point, and the search is
				// skipped.
				if (descescenario.GetClosestRiverPoint(_Meta, ref pnearriverpos) != float.MaxValue)
				{
					TVector2 dir = new TVector2();
					dir.x = pnearriverpos.x - _Meta.x;
					dir.y = pnearriverpos.y - _Meta.y;

					float param = 0;
					TPared ppared = null;
					TSector pSectorActual = _pSecMeta;
					CMapa pMapa = _pSecMeta.GetMapa();
					b8 brecto = false;
					b8 bPasadoAgua = false;

					while (!brecto && pSectorActual != null)
					{
						// param is where the ray leaves the current sector. Because the loop then
						// moves to the next sector, the last param is where the ray enters the
						// final one.
						param = pMapa.GetLambdaSalidaSector(pSectorActual, _Meta, dir, ref ppared);
						pSectorActual = ppared.pOtroSector;

						if (pSectorActual != null)
						{
							if (!bPasadoAgua)
								bPasadoAgua = pSectorActual.EsTerrenoAguaProfunda();
							else
								brecto = !pSectorActual.EsTerrenoAguaProfunda();
						}
					}

					if (pSectorActual != null && pSectorActual.EsTransitable() && pSectorActual.EsTerrenoOrilla())
					{
						// The entry point is pulled toward the sector's centroid so it does not
						// sit on the boundary wall.
						_DestPos1.x = _Meta.x + param * dir.x;
						_DestPos1.y = _Meta.y + param * dir.y;
						_DestPos1.z = pSectorActual.GetAltura(_DestPos1);

						pSectorActual.TiraHaciaCentroide(ref _DestPos1);
						_pDestSec1 = pSectorActual;
						_DestAng1.SetFromVector(-dir.x, -dir.y);
					}
				}
			}
		}
	}
}
