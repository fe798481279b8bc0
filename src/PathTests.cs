/*
 * Decides, per mobility type, whether a unit may stand in a sector, whether it may cross a
 * transition between two sector nodes, and how it reacts to a sector. Each public entry point
 * dispatches on TTipoMovilidad to a private helper for that type. Before any legality test, a
 * CFlagYVal gets the type's default flag requirements, but only for flags the caller has not
 * already set, and the sector's flag bits are then checked against every defined requirement.
 * Transition checks combine the destination's legality with either a descending-wall test or a
 * height-step test against the type's descriptor limits, and four types add terrain-pair rules
 * when water is involved. TEST_EsLegal works through one shared static CFlagYVal that each call
 * reloads.
 */
using UnityEngine;
using Unity.Mathematics;

public static class PathTests
{
	/// <summary>
	/// The three optional booleans are forwarded unchanged. The first two relax the standing rules
	/// in EsRealmenteValidoParaEstar. The third replaces the height-step check with a requirement
	/// that the crossed wall is a descending one.
	/// </summary>
	public static bool	TEST_TestTransicion(TTipoMovilidad TipoMovilidad, TTransicion pTransicion, CFlagYVal pFlagYVal
						, bool bIntransitableVale = false, bool bFueraDeMapaVale = false, bool bValidoSaldoAcantilado = false)
	{
		bool bRetVal;
		// Works on a private copy so the defaults added below go into this object and not into the
		// caller's pFlagYVal; with a null argument the copy stays as newly constructed.
		var pRealFlagYVal = new CFlagYVal();
		if (pFlagYVal != null)
		{
			pRealFlagYVal.CopyFrom(pFlagYVal);
		}
		// Defaults are added here, and TEST_EsLegal adds them again to its own shared copy before
		// testing the destination.
		RellenaFlagsDefectoMovilidad(TipoMovilidad, pRealFlagYVal);
		// Only sector-to-sector transitions are tested.
		if ((pTransicion.pSrcNode.IsSector()) && (pTransicion.pDestNode.IsSector()))
		{
			// Four mobility types have dedicated helpers that add terrain-pair rules when either
			// side is aquatic; every other type uses the generic test in the final else branch.
			if (TipoMovilidad == TTipoMovilidad.TMOV_ALIADO_ANFIBIO)
			{
				bRetVal = TEST_TestTransicion_AliadoAnfibio(pTransicion, pRealFlagYVal, bIntransitableVale, bFueraDeMapaVale, bValidoSaldoAcantilado);
			}
			else if (TipoMovilidad == TTipoMovilidad.TMOV_ALEMAN_ANFIBIO)
			{
				bRetVal = TEST_TestTransicion_AlemanAnfibio(pTransicion, pRealFlagYVal, bIntransitableVale, bFueraDeMapaVale, bValidoSaldoAcantilado);
			}
			else if (TipoMovilidad == TTipoMovilidad.TMOV_RATA)
			{
				bRetVal = TEST_TestTransicion_Rata(pTransicion, pRealFlagYVal, bIntransitableVale, bFueraDeMapaVale, bValidoSaldoAcantilado);
			}
			else if (TipoMovilidad == TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO)
			{
				bRetVal = TEST_TestTransicion_MovDeTest(pTransicion, pRealFlagYVal, bIntransitableVale, bFueraDeMapaVale, bValidoSaldoAcantilado);
			}
			else
			{
				var pSrcSector = pTransicion.pSrcNode.pOwnerSector;
				var pDestSector = pTransicion.pDestNode.pOwnerSector;
				// The wall crossed is the source sector's wall selected by the source node's link
				// parameter; it supplies both the descent check and the two endpoints for the
				// height comparison.
				var pPared = pSrcSector.GetPared(pTransicion.pSrcNode.nLinkParam);
				// With bValidoSaldoAcantilado false, the wall test is skipped and the height step
				// must be within limits. With it true, the wall must satisfy EsParedBajada and the
				// height step is not checked. The destination must be legal in both cases, and &&
				// short-circuits, so later tests do not run once one fails.
				bRetVal = TEST_EsLegal(TipoMovilidad, pDestSector, pRealFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& (bValidoSaldoAcantilado || IsCorrectHeightVar(TipoMovilidad, pSrcSector, pDestSector, pPared));
			}
		}
		else
		{
			// A transition with a non-sector endpoint is accepted without any check.
			bRetVal = true;
		}
		return bRetVal;
	}

	/// <summary>
	/// Returns REAC_NULA for any mobility type that has no case below.
	/// </summary>
	public static TTipoReaccion	TEST_GetReaccion(TTipoMovilidad TipoMovilidad, TSector pSector, uint nModFlags)
	{
		var tReaccion = TTipoReaccion.REAC_NULA;
		switch (TipoMovilidad)
		{
			case TTipoMovilidad.TMOV_ALIADO:
				tReaccion = Aliado_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALIADO_BUCEANDO:
				tReaccion = AliadoBuceando_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALIADO_NADANDO:
				tReaccion = AliadoNadando_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALIADO_AGACHADO:
				tReaccion = AliadoAgachado_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALIADO_ANFIBIO:
				tReaccion = AliadoAnfibio_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_CADAVER:
				tReaccion = Cadaver_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_RATA:
				tReaccion = Rata_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALEMAN:
				tReaccion = Aleman_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALEMAN_BUCEANDO:
				tReaccion = AlemanBuceando_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALEMAN_NADANDO:
				tReaccion = AlemanNadando_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALEMAN_ANFIBIO:
				tReaccion = AlemanAnfibio_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_TIBURON:
				tReaccion = Tiburon_GetReaccion(pSector, nModFlags);
				break;
			case TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO:
				tReaccion = SiguienteObjetivo_GetReaccion(pSector, nModFlags);
				break;
			default:
				break;
		}
		return tReaccion;
	}

	/// <summary>
	/// Returns false for a null sector and for any mobility type without a case. The optional
	/// requirements are merged with the type's defaults before the per-type check runs.
	/// </summary>
	public static bool TEST_EsLegal(TTipoMovilidad TipoMovilidad, TSector pSector, CFlagYVal pFlagYVal = null
							, bool bIntransitableVale = false, bool bFueraDeMapaVale = false)
	{
		var bRetVal = false;
		if (pSector != null)
		{
			if (pFlagYVal != null)
			{
				// Each call reloads the shared static object here, from the caller's requirements
				// or through Reset, before defaults are added. The defaults therefore go into the
				// shared object rather than into the caller's.
				TEST_EsLegal_FlagYVal.CopyFrom(pFlagYVal);
			}
			else
			{
				TEST_EsLegal_FlagYVal.Reset();
			}
			// Adds the mobility type's default requirements for flags the caller left unset.
			RellenaFlagsDefectoMovilidad(TipoMovilidad, TEST_EsLegal_FlagYVal);
			switch (TipoMovilidad)
			{
				case TTipoMovilidad.TMOV_ALIADO:
					bRetVal = Aliado_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALIADO_BUCEANDO:
					bRetVal = AliadoBuceando_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALIADO_NADANDO:
					bRetVal = AliadoNadando_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALIADO_AGACHADO:
					bRetVal = AliadoAgachado_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALIADO_ANFIBIO:
					bRetVal = AliadoAnfibio_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_CADAVER:
					bRetVal = Cadaver_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_RATA:
					bRetVal = Rata_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALEMAN:
					bRetVal = Aleman_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALEMAN_BUCEANDO:
					bRetVal = AlemanBuceando_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALEMAN_NADANDO:
					bRetVal = AlemanNadando_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALEMAN_ANFIBIO:
					bRetVal = AlemanAnfibio_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_TIBURON:
					bRetVal = Tiburon_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				case TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO:
					bRetVal = SiguienteObjetivo_SectorEsLegal(pSector, TEST_EsLegal_FlagYVal, bIntransitableVale, bFueraDeMapaVale);
					break;
				// Unknown mobility types leave bRetVal false.
				default:
					break;
			}
		}
		return bRetVal;
	}

	/// <summary>
	/// True when one sector is deep water or submarine and the other satisfies EsTerrenoOrilla, in
	/// either direction. Unlike TEST_TestTransicion, a transition with a non-sector node yields
	/// false here.
	/// </summary>
	public static bool TEST_TransicionAguaProfundaTierra(TTransicion pTransicion)
	{
		bool bRetVal = false;
		if (pTransicion.pSrcNode.IsSector() && pTransicion.pDestNode.IsSector())
		{
			var pSrcSector = pTransicion.pSrcNode.pOwnerSector;
			var pDestSector = pTransicion.pDestNode.pOwnerSector;
			bRetVal =	(( (pDestSector.EsTerrenoAguaProfunda())	|| (pDestSector.EsTerrenoSubmarino()))
							&& ((pSrcSector.EsTerrenoOrilla()))
						)
						||
						(( (pSrcSector.EsTerrenoAguaProfunda())	|| (pSrcSector.EsTerrenoSubmarino()) )
							&& ((pDestSector.EsTerrenoOrilla()))
						);
		}
		return bRetVal;
	}

	#region REACCIONES

		/// <summary>
		/// This helper and the other reaction helpers that are not constant share one rule. They
		/// return REAC_PARA only when bit 1u of nModFlags is set and the sector is not transitable,
		/// and REAC_NULA otherwise. For example, with a non-transitable sector, nModFlags 3 gives
		/// REAC_PARA and nModFlags 2 gives REAC_NULA.
		/// </summary>
		private static TTipoReaccion SiguienteObjetivo_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion Aliado_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion AliadoBuceando_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion AliadoNadando_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion AliadoAgachado_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		/// <summary>
		/// Always REAC_NULA, whatever the modifier flags or sector.
		/// </summary>
		private static TTipoReaccion Cadaver_GetReaccion(TSector pSector, uint nModFlags)
		{
			return TTipoReaccion.REAC_NULA;	
		}

		/// <summary>
		/// Like the Cadaver reaction, returns REAC_NULA for every input.
		/// </summary>
		private static TTipoReaccion Rata_GetReaccion(TSector pSector, uint nModFlags)
		{
			return TTipoReaccion.REAC_NULA;	
		}

		private static TTipoReaccion AliadoAnfibio_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion AlemanAnfibio_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion Aleman_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion AlemanBuceando_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion AlemanNadando_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

		private static TTipoReaccion Tiburon_GetReaccion(TSector pSector, uint nModFlags)
		{
			var tReaccion = TTipoReaccion.REAC_NULA;
			if ( ((nModFlags & 1u) != 0)
				&& !(pSector.EsTransitable())
			)
			{
				tReaccion = TTipoReaccion.REAC_PARA;
			}
			return tReaccion;
		}

	#endregion

	#region SECTOR ES LEGAL

		/// <summary>
		/// Legal whenever the common standing test passes; no terrain restriction is added.
		/// </summary>
		private static bool SiguienteObjetivo_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				bRetVal = true;
			}
			return bRetVal;
		}

		/// <summary>
		/// Adds a terrain rule on top of the common test: the sector must be neither deep water nor
		/// submarine.
		/// </summary>
		private static bool Aliado_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				if ((!pSector.EsTerrenoAguaProfunda()) && (!pSector.EsTerrenoSubmarino()))
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Common standing test used by every per-type legality helper. A null sector is rejected.
		/// An intransitable or off-map sector is rejected unless the matching relaxation flag is
		/// true. After that, every flag requirement in pFlagYVal is checked against the sector's
		/// flag bits.
		/// </summary>
		private static bool EsRealmenteValidoParaEstar(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if ( (pSector != null)
					&&
					(
						(pSector.EsTransitable() || bIntransitableVale)
					)
					&&
					(!pSector.EstaFueraDelMapa() || bFueraDeMapaVale)
				)
			{
				bRetVal = true;
				// A null requirement set means only the null, transitability and map checks apply.
				if (pFlagYVal != null)
				{
					// BegEnumFlags and EndEnumFlags bracket the walk, and EndEnumFlags runs even
					// when the loop stops early.
					pFlagYVal.BegEnumFlags();
					// The loop stops at the first requirement the sector fails, so one failed
					// check makes the whole result false.
					while (!pFlagYVal.IsAtEnd && bRetVal)
					{
						if (pFlagYVal.GetCurrFlagVal() == TValFlag.VAL_TRUE)
						{
							// VAL_TRUE needs at least one of the requirement's bits set in the
							// sector. For example, requirement 32 passes against sector flags
							// 32|4096 and fails against 2048.
							bRetVal = ((pFlagYVal.GetCurrFlag() & pSector.GetFlags()) != 0);
						}
						else if (pFlagYVal.GetCurrFlagVal() == TValFlag.VAL_FALSE)
						{
							// VAL_FALSE needs none of the requirement's bits in the sector. For
							// example, requirement 2048 fails against sector flags 2048|32 and
							// passes against 32.
							bRetVal = ((pFlagYVal.GetCurrFlag() & pSector.GetFlags()) == 0);
						}
						else
						{
							// Any other value, such as VAL_UNDEFINED, imposes no condition on the
							// sector.
							bRetVal = true;
						}
						pFlagYVal.NextFlag();
					}
					pFlagYVal.EndEnumFlags();
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Only the common standing test applies.
		/// </summary>
		private static bool Cadaver_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				bRetVal = true;
			}
			return bRetVal;
		}

		private static bool Rata_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				bRetVal = true;
			}
			return bRetVal;
		}

		/// <summary>
		/// After the common test, the sector must also satisfy EsTerrenoOrilla,
		/// EsTerrenoAguaProfunda or EsTerrenoSubmarino.
		/// </summary>
		private static bool AliadoBuceando_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				if (pSector.EsTerrenoOrilla() || pSector.EsTerrenoAguaProfunda() || pSector.EsTerrenoSubmarino())
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

		private static bool AliadoNadando_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				if (pSector.EsTerrenoOrilla() || pSector.EsTerrenoAguaProfunda() || pSector.EsTerrenoSubmarino())
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Same terrain rule as Aliado: the sector is rejected on deep water or submarine terrain.
		/// </summary>
		private static bool AliadoAgachado_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				if ((!pSector.EsTerrenoAguaProfunda()) && (!pSector.EsTerrenoSubmarino()))
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Terrain is not restricted here; the amphibious transition helper adds terrain-pair rules
		/// instead.
		/// </summary>
		private static bool AliadoAnfibio_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				bRetVal = true;
			}
			return bRetVal;
		}

		private static bool AlemanAnfibio_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				bRetVal = true;
			}
			return bRetVal;
		}

		/// <summary>
		/// Besides excluding deep water and submarine terrain, this type rejects any sector whose
		/// GetNumMinas is not zero. It is the only helper here that looks at mines.
		/// </summary>
		private static bool Aleman_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				if ((!pSector.EsTerrenoAguaProfunda()) && (!pSector.EsTerrenoSubmarino()) && (pSector.GetNumMinas() == 0))
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

		/// <summary>
		/// Legal only where EsTerrenoOrilla, EsTerrenoAguaProfunda or EsTerrenoSubmarino is true,
		/// after the common test.
		/// </summary>
		private static bool Tiburon_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				if (pSector.EsTerrenoOrilla() || pSector.EsTerrenoAguaProfunda() || pSector.EsTerrenoSubmarino())
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

		private static bool AlemanBuceando_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				if (pSector.EsTerrenoOrilla() || pSector.EsTerrenoAguaProfunda() || pSector.EsTerrenoSubmarino())
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

		private static bool AlemanNadando_SectorEsLegal(TSector pSector, CFlagYVal pFlagYVal, bool bIntransitableVale, bool bFueraDeMapaVale)
		{
			var bRetVal = false;
			if (EsRealmenteValidoParaEstar(pSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale))
			{
				if (pSector.EsTerrenoOrilla() || pSector.EsTerrenoAguaProfunda() || pSector.EsTerrenoSubmarino())
				{
					bRetVal = true;
				}
			}
			return bRetVal;
		}

	#endregion

	#region TRANSICION ES LEGAL

		/// <summary>
		/// Decides whether the height step across pPared is within the mobility descriptor's
		/// limits. It compares heights crosswise at the wall's two endpoints and keeps the
		/// difference of larger magnitude. A negative result is checked against fMaxSaltoBajada;
		/// anything else is checked against fMaxSaltoSubida.
		/// </summary>
		private static bool IsCorrectHeightVar(TTipoMovilidad TipoMovilidad, TSector pSrcSector, TSector pDestSector, TPared pPared)
		{
			// Starts as a very small negative value, so any real difference of larger magnitude
			// replaces it. If both differences are zero it stays negative, and the descent limit
			// is applied.
			float fMaxSalto = -1.1754944e-38f;
			var pDescriptor = TDescriptorMovilidad.GetDescriptorMovilidad(TipoMovilidad);
			float fSalto;
			// First difference: destination height at the wall's final coordinate minus source
			// height at its initial coordinate.
			fSalto = pDestSector.GetAltura(pPared.GetCoordFinal().x, pPared.GetCoordFinal().y)
						- pSrcSector.GetAltura(pPared.GetCoordInicial().x, pPared.GetCoordInicial().y);
			// The strict > keeps the earlier value when both magnitudes are equal.
			if (math.abs(fSalto) > math.abs(fMaxSalto))
			{
				fMaxSalto = fSalto;
			}
			// The second difference swaps the endpoints. Example: source heights 2 and 2, with
			// destination 5 at the final point and 3 at the initial point, give 3 and 1. fMaxSalto
			// becomes 3 and must not exceed fMaxSaltoSubida.
			fSalto = pDestSector.GetAltura(pPared.GetCoordInicial().x, pPared.GetCoordInicial().y)
						- pSrcSector.GetAltura(pPared.GetCoordFinal().x, pPared.GetCoordFinal().y);
			if (math.abs(fSalto) > math.abs(fMaxSalto))
			{
				fMaxSalto = fSalto;
			}
			bool bRetVal;
			if (fMaxSalto < 0)
			{
				// Example: differences -4 and -1 leave fMaxSalto at -4, which is legal only if
				// fMaxSaltoBajada is at least 4.
				bRetVal = (math.abs(fMaxSalto) <= pDescriptor.fMaxSaltoBajada);
			}
			else
			{
				bRetVal = (math.abs(fMaxSalto) <= pDescriptor.fMaxSaltoSubida);
			}
			return bRetVal;
		}

		/// <summary>
		/// Transition test for the amphibious allied type. When neither sector is aquatic it
		/// matches the generic test in TEST_TestTransicion. Otherwise the same three checks must
		/// pass, and the sector pair must also match one of the listed terrain combinations.
		/// </summary>
		private static bool TEST_TestTransicion_AliadoAnfibio(TTransicion pTransicion, CFlagYVal pFlagYVal
													, bool bIntransitableVale, bool bFueraDeMapaVale, bool bValidoSaldoAcantilado)
		{
			bool bRetVal;
			var pSrcSector = pTransicion.pSrcNode.pOwnerSector;
			var pDestSector = pTransicion.pDestNode.pOwnerSector;
			var pPared = pSrcSector.GetPared(pTransicion.pSrcNode.nLinkParam);
			// Neither side is aquatic, so only destination legality and the wall-or-height rule
			// apply.
			if ((!pSrcSector.EsTerrenoAcuatico()) && (!pDestSector.EsTerrenoAcuatico()))
			{
				bRetVal =	TEST_EsLegal(TTipoMovilidad.TMOV_ALIADO_ANFIBIO, pDestSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& (bValidoSaldoAcantilado || IsCorrectHeightVar(TTipoMovilidad.TMOV_ALIADO_ANFIBIO, pSrcSector, pDestSector, pPared));
			}
			// Pasando de acuatico a terrestre, si quiero darme cuenta de si esta permitido he de
			// mirar si la pared que intento atravesar lo permite
			else
			{
				// The six alternatives accept these pairs: non-aquatic to EsTerrenoOrilla;
				// EsTerrenoOrilla to non-aquatic; EsTerrenoOrilla to EsTerrenoOrilla;
				// deep-or-submarine to deep-or-submarine; and EsTerrenoOrilla to or from
				// deep-or-submarine. A pair matching none of them is rejected even when the
				// destination is legal and the height step fits.
				bRetVal =	TEST_EsLegal(TTipoMovilidad.TMOV_ALIADO_ANFIBIO, pDestSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& ((bValidoSaldoAcantilado) || IsCorrectHeightVar(TTipoMovilidad.TMOV_ALIADO_ANFIBIO, pSrcSector, pDestSector, pPared))
							&& (
								(!pSrcSector.EsTerrenoAcuatico() && pDestSector.EsTerrenoOrilla())
								||
								(pSrcSector.EsTerrenoOrilla() && !pDestSector.EsTerrenoAcuatico())
								||
								(pSrcSector.EsTerrenoOrilla() && pDestSector.EsTerrenoOrilla())
								||
								((pSrcSector.EsTerrenoAguaProfunda() || pSrcSector.EsTerrenoSubmarino())
									&& (pDestSector.EsTerrenoAguaProfunda() || pDestSector.EsTerrenoSubmarino()))
								||
								(pSrcSector.EsTerrenoOrilla()
									&& (pDestSector.EsTerrenoAguaProfunda() || pDestSector.EsTerrenoSubmarino()))
								||
								((pSrcSector.EsTerrenoAguaProfunda() || pSrcSector.EsTerrenoSubmarino())
									&& pDestSector.EsTerrenoOrilla())
							);
			}
			return bRetVal;
		}

		/// <summary>
		/// Same structure and terrain-pair rules as the allied amphibious test, using
		/// TMOV_ALEMAN_ANFIBIO for legality and height limits.
		/// </summary>
		private static bool TEST_TestTransicion_AlemanAnfibio(TTransicion pTransicion, CFlagYVal pFlagYVal
													, bool bIntransitableVale, bool bFueraDeMapaVale, bool bValidoSaldoAcantilado)
		{
			bool bRetVal;
			var pSrcSector = pTransicion.pSrcNode.pOwnerSector;
			var pDestSector = pTransicion.pDestNode.pOwnerSector;
			var pPared = pSrcSector.GetPared(pTransicion.pSrcNode.nLinkParam);
			if ((!pSrcSector.EsTerrenoAcuatico()) && (!pDestSector.EsTerrenoAcuatico()))
			{
				bRetVal =	TEST_EsLegal(TTipoMovilidad.TMOV_ALEMAN_ANFIBIO, pDestSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& (bValidoSaldoAcantilado || IsCorrectHeightVar(TTipoMovilidad.TMOV_ALEMAN_ANFIBIO, pSrcSector, pDestSector, pPared));
			}
			// Pasando de acuatico a terrestre, si quiero darme cuenta de si esta permitido he de
			// mirar si la pared que intento atravesar lo permite
			else
			{
				bRetVal =	TEST_EsLegal(TTipoMovilidad.TMOV_ALEMAN_ANFIBIO, pDestSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& ((bValidoSaldoAcantilado) || IsCorrectHeightVar(TTipoMovilidad.TMOV_ALEMAN_ANFIBIO, pSrcSector, pDestSector, pPared))
							&& (
								(!pSrcSector.EsTerrenoAcuatico() && pDestSector.EsTerrenoOrilla())
								||
								(pSrcSector.EsTerrenoOrilla() && !pDestSector.EsTerrenoAcuatico())
								||
								(pSrcSector.EsTerrenoOrilla() && pDestSector.EsTerrenoOrilla())
								||
								((pSrcSector.EsTerrenoAguaProfunda() || pSrcSector.EsTerrenoSubmarino())
									&& (pDestSector.EsTerrenoAguaProfunda() || pDestSector.EsTerrenoSubmarino()))
								||
								(pSrcSector.EsTerrenoOrilla()
									&& (pDestSector.EsTerrenoAguaProfunda() || pDestSector.EsTerrenoSubmarino()))
								||
								((pSrcSector.EsTerrenoAguaProfunda() || pSrcSector.EsTerrenoSubmarino())
									&& pDestSector.EsTerrenoOrilla())
							);
			}
			return bRetVal;
		}

		/// <summary>
		/// Same structure as the amphibious tests, using TMOV_RATA. This type gets no default flags
		/// and its legality helper adds no terrain rule, so destination legality rests on the
		/// caller's requirements and the common checks.
		/// </summary>
		private static bool TEST_TestTransicion_Rata(TTransicion pTransicion, CFlagYVal pFlagYVal
													, bool bIntransitableVale, bool bFueraDeMapaVale, bool bValidoSaldoAcantilado)
		{
			bool bRetVal;
			var pSrcSector = pTransicion.pSrcNode.pOwnerSector;
			var pDestSector = pTransicion.pDestNode.pOwnerSector;
			var pPared = pSrcSector.GetPared(pTransicion.pSrcNode.nLinkParam);
			if ((!pSrcSector.EsTerrenoAcuatico()) && (!pDestSector.EsTerrenoAcuatico()))
			{
				bRetVal =	TEST_EsLegal(TTipoMovilidad.TMOV_RATA, pDestSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& (bValidoSaldoAcantilado || IsCorrectHeightVar(TTipoMovilidad.TMOV_RATA, pSrcSector, pDestSector, pPared));
			}
			// Pasando de acuatico a terrestre, si quiero darme cuenta de si esta permitido he de
			// mirar si la pared que intento atravesar lo permite
			else
			{
				bRetVal =	TEST_EsLegal(TTipoMovilidad.TMOV_RATA, pDestSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& ((bValidoSaldoAcantilado) || IsCorrectHeightVar(TTipoMovilidad.TMOV_RATA, pSrcSector, pDestSector, pPared))
							&& (
								(!pSrcSector.EsTerrenoAcuatico() && pDestSector.EsTerrenoOrilla())
								||
								(pSrcSector.EsTerrenoOrilla() && !pDestSector.EsTerrenoAcuatico())
								||
								(pSrcSector.EsTerrenoOrilla() && pDestSector.EsTerrenoOrilla())
								||
								((pSrcSector.EsTerrenoAguaProfunda() || pSrcSector.EsTerrenoSubmarino())
									&& (pDestSector.EsTerrenoAguaProfunda() || pDestSector.EsTerrenoSubmarino()))
								||
								(pSrcSector.EsTerrenoOrilla()
									&& (pDestSector.EsTerrenoAguaProfunda() || pDestSector.EsTerrenoSubmarino()))
								||
								((pSrcSector.EsTerrenoAguaProfunda() || pSrcSector.EsTerrenoSubmarino()) && pDestSector.EsTerrenoOrilla())
							);
			}
			return bRetVal;
		}

		/// <summary>
		/// Same structure and terrain-pair rules as the amphibious tests, applied to
		/// TMOV_ALIADO_SIGUIENTE_OBJETIVO.
		/// </summary>
		private static bool TEST_TestTransicion_MovDeTest(TTransicion pTransicion, CFlagYVal pFlagYVal
													, bool bIntransitableVale, bool bFueraDeMapaVale, bool bValidoSaldoAcantilado)
		{
			bool bRetVal;
			var pSrcSector = pTransicion.pSrcNode.pOwnerSector;
			var pDestSector = pTransicion.pDestNode.pOwnerSector;
			var pPared = pSrcSector.GetPared(pTransicion.pSrcNode.nLinkParam);
			if ((!pSrcSector.EsTerrenoAcuatico()) && (!pDestSector.EsTerrenoAcuatico()))
			{
				bRetVal =	TEST_EsLegal(TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO, pDestSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& (bValidoSaldoAcantilado || IsCorrectHeightVar(TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO, pSrcSector, pDestSector, pPared));
			}
			// Pasando de acuatico a terrestre, si quiero darme cuenta de si esta permitido he de
			// mirar si la pared que intento atravesar lo permite
			else
			{
				bRetVal =	TEST_EsLegal(TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO, pDestSector, pFlagYVal, bIntransitableVale, bFueraDeMapaVale)
							&& ((bValidoSaldoAcantilado == false) || pPared.EsParedBajada())
							&& ((bValidoSaldoAcantilado) || IsCorrectHeightVar(TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO, pSrcSector, pDestSector, pPared))
							&& (
								(!pSrcSector.EsTerrenoAcuatico() && pDestSector.EsTerrenoOrilla())
								||
								(pSrcSector.EsTerrenoOrilla() && !pDestSector.EsTerrenoAcuatico())
								||
								(pSrcSector.EsTerrenoOrilla() && pDestSector.EsTerrenoOrilla())
								||
								((pSrcSector.EsTerrenoAguaProfunda() || pSrcSector.EsTerrenoSubmarino())
									&& (pDestSector.EsTerrenoAguaProfunda() || pDestSector.EsTerrenoSubmarino()))
								||
								(pSrcSector.EsTerrenoOrilla()
									&& (pDestSector.EsTerrenoAguaProfunda() || pDestSector.EsTerrenoSubmarino()))
								||
								((pSrcSector.EsTerrenoAguaProfunda() || pSrcSector.EsTerrenoSubmarino()) && pDestSector.EsTerrenoOrilla())
							);
			}
			return bRetVal;
		}

	#endregion

	/// <summary>
	/// Adds per-type default flag requirements to pFlagYVal; a null set or an unknown mobility type
	/// leaves it unchanged. Requirements the caller already set are kept, because each default is
	/// written only when IsActivated reports the flag as unset.
	/// </summary>
	private static void RellenaFlagsDefectoMovilidad(TTipoMovilidad Mov, CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			switch (Mov)
			{
				case TTipoMovilidad.TMOV_ALIADO:
					RellenaFlagsDefectoMovilidad_Aliado(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALIADO_BUCEANDO:
					RellenaFlagsDefectoMovilidad_AliadoBuceando(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALIADO_NADANDO:
					RellenaFlagsDefectoMovilidad_AliadoNadando(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALIADO_AGACHADO:
					RellenaFlagsDefectoMovilidad_AliadoAgachado(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALIADO_ANFIBIO:
					RellenaFlagsDefectoMovilidad_AliadoAnfibio(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_CADAVER:
					RellenaFlagsDefectoMovilidad_Cadaver(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_RATA:
					RellenaFlagsDefectoMovilidad_Rata(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALEMAN:
					RellenaFlagsDefectoMovilidad_Aleman(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALEMAN_BUCEANDO:
					RellenaFlagsDefectoMovilidad_AlemanBuceando(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALEMAN_NADANDO:
					RellenaFlagsDefectoMovilidad_AlemanNadando(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALEMAN_ANFIBIO:
					RellenaFlagsDefectoMovilidad_AlemanAnfibio(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_TIBURON:
					RellenaFlagsDefectoMovilidad_Tiburon(pFlagYVal);
					break;
				case TTipoMovilidad.TMOV_ALIADO_SIGUIENTE_OBJETIVO:
					RellenaFlagsDefectoMovilidad_SiguienteObjetivo(pFlagYVal);
					break;
				default:
					break;
			}
		}
	}

	/// <summary>
	/// Defaults 32u, 2048u and 4096u to VAL_FALSE, so by default the sector must carry none of
	/// those bits. Most other types use these same three defaults.
	/// </summary>
	private static void RellenaFlagsDefectoMovilidad_Aliado(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			// Example: if the caller set 32u to VAL_TRUE, that value is kept, and only 2048u and
			// 4096u receive VAL_FALSE.
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	private static void RellenaFlagsDefectoMovilidad_AliadoBuceando(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	private static void RellenaFlagsDefectoMovilidad_AliadoNadando(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	/// <summary>
	/// Only 2048u and 4096u get defaults. 32u is left to the caller, so a sector with that bit
	/// stays legal by default.
	/// </summary>
	private static void RellenaFlagsDefectoMovilidad_AliadoAgachado(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	private static void RellenaFlagsDefectoMovilidad_AliadoAnfibio(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	/// <summary>
	/// As with the crouched allied type, 32u gets no default.
	/// </summary>
	private static void RellenaFlagsDefectoMovilidad_Cadaver(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	/// <summary>
	/// Adds no defaults, so only requirements supplied by the caller are checked for this type.
	/// </summary>
	private static void RellenaFlagsDefectoMovilidad_Rata(CFlagYVal pFlagYVal)
	{
	}

	private static void RellenaFlagsDefectoMovilidad_Aleman(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	private static void RellenaFlagsDefectoMovilidad_AlemanBuceando(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	private static void RellenaFlagsDefectoMovilidad_AlemanNadando(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	private static void RellenaFlagsDefectoMovilidad_AlemanAnfibio(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	private static void RellenaFlagsDefectoMovilidad_Tiburon(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	/// <summary>
	/// Same as Aliado, except that 2048u defaults to VAL_UNDEFINED.
	/// </summary>
	private static void RellenaFlagsDefectoMovilidad_SiguienteObjetivo(CFlagYVal pFlagYVal)
	{
		if (pFlagYVal != null)
		{
			if (!pFlagYVal.IsActivated(32u))
			{
				pFlagYVal.SetFlagYVal(32u, TValFlag.VAL_FALSE);
			}
			if (!pFlagYVal.IsActivated(2048u))
			{
				// With VAL_UNDEFINED, the standing test ignores 2048u, so a sector carrying that
				// bit is not rejected by default for this type.
				pFlagYVal.SetFlagYVal(2048u, TValFlag.VAL_UNDEFINED);
			}
			if (!pFlagYVal.IsActivated(4096u))
			{
				pFlagYVal.SetFlagYVal(4096u, TValFlag.VAL_FALSE);
			}
		}
	}

	/// <summary>
	/// Scratch requirement set reused by every TEST_EsLegal call. It is reloaded at the start of
	/// each call, so it only ever holds the requirements of the latest call.
	/// </summary>
	private static CFlagYVal		TEST_EsLegal_FlagYVal = new CFlagYVal();

}
