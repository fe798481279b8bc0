/*
 * Helpers for game items ("bichos"). They decide whether two items may be merged, carry out the
 * ammunition additions those merges need, and spawn new item objects at runtime. The merge
 * predicates build on one another: EsUniforme and EsArmaConMunicionLimitada feed the pair checks,
 * which compare summed counts against the caps from TablaCantidadesFusion. The Suma methods only
 * add counts and check no caps. Every Crea method follows the same order: it draws a token, writes
 * a one-macro text, loads it into a CMsb, initialises a CBicho from it, inserts that bicho into
 * the world, and then unloads the CMsb.
 */
using System.Globalization;

public partial class Misc
{
	/// <summary>
	/// Maps the ally identity of the bicho to its selection-name key. Any ally id not listed here
	/// returns null, so callers must handle a null key.
	/// </summary>
	public static string GetNombreCaraComandoPorBicho(CBicho pBicho)
	{
		IdAliado.Val idAliadoPorBicho = IdAliado.GetIdAliadoPorBicho(pBicho);
		switch (idAliadoPorBicho)
		{
		case IdAliado.Val.ID_COMANDO:
			return "COMANDO_SELEC";
		case IdAliado.Val.ID_ARTIFICIERO:
			return "ARTIFICIERO_SELEC";
		case IdAliado.Val.ID_FRANCOTIRADOR:
			return "FRANCOTIRADOR_SELEC";
		case IdAliado.Val.ID_CONDUCTOR:
			return "CONDUCTOR_SELEC";
		case IdAliado.Val.ID_LANCHERO:
			return "LANCHERO_SELEC";
		case IdAliado.Val.ID_ESPIA:
			return "ESPIA_SELEC";
		case IdAliado.Val.ID_NATACHA:
			return "NATACHA_SELEC";
		case IdAliado.Val.ID_RATERO:
			return "RATERO_SELEC";
		case IdAliado.Val.ID_WHISKY:
			return "WHISKY_SELEC";
		case IdAliado.Val.ID_WILSON:
			return "WILSON_SELEC";
		default:
			return null;
		}
	}

	/// <summary>
	/// Adds the source weapon's bullets and units into the destination weapon. This happens only
	/// when both are the same type and that type is one of the six firearm types. No cap is checked
	/// and the source's counts are left unchanged. For example, a destination at 10/1 and a source
	/// at 4/1 leave the destination at 14/2.
	/// </summary>
	public static void SumaBalasYUnidades(CBicho ArmaDestino, CBicho ArmaOrigen)
	{
		if (ArmaDestino.GetTipoBicho() == ArmaOrigen.GetTipoBicho())
		{
			TipoBicho tipoBicho = ArmaDestino.GetTipoBicho();
			if (tipoBicho == TipoBicho.TPB_PISTOLA || tipoBicho == TipoBicho.TPB_RIFLE || tipoBicho == TipoBicho.TPB_RIFLEFRANCO || tipoBicho == TipoBicho.TPB_BAZOOKA || tipoBicho == TipoBicho.TPB_METRALLETA || tipoBicho == TipoBicho.TPB_ARPON)
			{
				// Both casts assume that firearm types carry TInfoArma as their special info.
				TInfoArma tInfoArmaDestino = (TInfoArma)ArmaDestino.GetInfoEspecial();
				TInfoArma tInfoArma = (TInfoArma)ArmaOrigen.GetInfoEspecial();
				tInfoArmaDestino.uNumBalas += tInfoArma.uNumBalas;
				tInfoArmaDestino.uNumUnidades += tInfoArma.uNumUnidades;
			}
		}
	}

	/// <summary>
	/// True only for two different objects that are both clips with an equal TipoCargador. Passing
	/// the same object twice returns false, so a clip is never merged with itself. pCargador1 must
	/// be non-null, and pCargador2 must be non-null whenever pCargador1 is a clip.
	/// </summary>
	public static bool SonCargadoresFusionables(CBicho pCargador1, CBicho pCargador2)
	{
		bool result = false;
		if (pCargador1 != pCargador2 && pCargador1.GetTipoBicho() == TipoBicho.TPB_CARGADOR && pCargador1.GetTipoBicho() == pCargador2.GetTipoBicho())
		{
			TInfoCargador tInfoCargador = (TInfoCargador)pCargador1.GetInfoEspecial();
			TInfoCargador tInfoCargador2 = (TInfoCargador)pCargador2.GetInfoEspecial();
			result = tInfoCargador.TipoCargador == tInfoCargador2.TipoCargador;
		}
		return result;
	}

	/// <summary>
	/// Moves all of the source clip's ammunition into the destination, so the total is conserved.
	/// For example, destination 10 bullets/1 unit and source 5/1 become 15/2 and 0/0. Nothing
	/// happens unless SonCargadoresFusionables holds, and no capacity cap is applied here.
	/// </summary>
	public static void SumaMunicionCargadores(CBicho pCargadorDestino, CBicho pCargadorOrigen)
	{
		if (SonCargadoresFusionables(pCargadorDestino, pCargadorOrigen))
		{
			TInfoCargador tInfoDestino = (TInfoCargador)pCargadorDestino.GetInfoEspecial();
			TInfoCargador tInfoOrigen = (TInfoCargador)pCargadorOrigen.GetInfoEspecial();
			tInfoDestino.uNumBalas += tInfoOrigen.uNumBalas;
			tInfoDestino.uNumUnidades += tInfoOrigen.uNumUnidades;
			// The source is zeroed only after its values have been added, so reordering these
			// lines would lose the ammunition.
			tInfoOrigen.uNumBalas = 0u;
			tInfoOrigen.uNumUnidades = 0u;
		}
	}

	/// <summary>
	/// Returns false for every non-firearm type. A firearm returns false when its info is null or
	/// its bullet count is exactly 32000, and true for any other count.
	/// </summary>
	public static bool EsArmaConMunicionLimitada(CBicho pBichoArma)
	{
		bool result = false;
		TipoBicho tipoBicho = pBichoArma.GetTipoBicho();
		switch (tipoBicho)
		{
		case TipoBicho.TPB_PISTOLA:
		case TipoBicho.TPB_RIFLE:
		case TipoBicho.TPB_RIFLEFRANCO:
		case TipoBicho.TPB_BAZOOKA:
		case TipoBicho.TPB_METRALLETA:
		case TipoBicho.TPB_ARPON:
		{
			TInfoArma tInfoArma = (TInfoArma)pBichoArma.GetInfoEspecial();
			// Only the exact value 32000 is excluded, so 31999 or 32001 still count as limited.
			if (tInfoArma != null && tInfoArma.uNumBalas != 32000)
			{
				result = true;
			}
			break;
		}
		}
		return result;
	}

	/// <summary>
	/// Unlike EsArmaConMunicionLimitada, this method tolerates null arguments and rejects the same
	/// object passed twice. Both weapons must then independently have limited ammunition.
	/// </summary>
	public static bool EsArmaConMunicionLimitadaDelMismoTipo(CBicho ArmaDestino, CBicho ArmaOrigen)
	{
		bool result = false;
		if (ArmaDestino != null && ArmaOrigen != null && ArmaDestino != ArmaOrigen && ArmaDestino.GetTipoBicho() == ArmaOrigen.GetTipoBicho())
		{
			result = EsArmaConMunicionLimitada(ArmaDestino) && EsArmaConMunicionLimitada(ArmaOrigen);
		}
		return result;
	}

	/// <summary>
	/// Compares the clip's TipoCargador with the weapon type that TiposArmas derives from the
	/// weapon's TipoBicho. A weapon without limited ammunition never accepts a clip. pBichoCargador
	/// must be non-null.
	/// </summary>
	public static bool EsCargadorDeTipoAdecuado(CBicho pBichoCargador, CBicho pBichoArma)
	{
		bool result = false;
		if (pBichoCargador.GetTipoBicho() == TipoBicho.TPB_CARGADOR && EsArmaConMunicionLimitada(pBichoArma))
		{
			result = (((TInfoCargador)pBichoCargador.GetInfoEspecial()).TipoCargador == TiposArmas.GetTipoArmaPorTipoBicho(pBichoArma.GetTipoBicho()));
		}
		return result;
	}

	/// <summary>
	/// Searches the container holding pBichoManejable for another weapon of the same type as
	/// pBichoArma with limited ammunition, and returns the first one found. It returns null when
	/// there is no container or no match. pBichoArma itself is never returned because
	/// EsArmaConMunicionLimitadaDelMismoTipo rejects identical objects.
	/// </summary>
	public static CBicho GetArmaSumable(CBicho pBichoManejable, CBicho pBichoArma)
	{
		CBicho result = null;
		if (pBichoManejable.GetContenedor() != null)
		{
			// The loop condition also stops as soon as result is set, so the earliest matching
			// entry in list order wins.
			for (s_TInfoBichoContenido_Iter.Set(pBichoManejable.GetContenedor().GetListaBichosContenidos()); !s_TInfoBichoContenido_Iter.IsAtEnd && result == null; s_TInfoBichoContenido_Iter++)
			{
				CBicho pBicho = ((TInfoBichoContenido)s_TInfoBichoContenido_Iter).pBicho;
				if (EsArmaConMunicionLimitadaDelMismoTipo(pBicho, pBichoArma))
				{
					result = pBicho;
				}
			}
			// The static iterator is closed here after the loop, and the loop body must not start
			// another walk with it.
			s_TInfoBichoContenido_Iter.End();
		}
		return result;
	}

	/// <summary>
	/// Checks one item alone: can this kind of item ever stack, regardless of any partner.
	/// Uniform-type suits qualify only when TipoTraje is UNIFORME. Firearms qualify only with
	/// limited ammunition, using the same 32000 test as EsArmaConMunicionLimitada. Null and any
	/// unlisted type give false.
	/// </summary>
	public static bool EsDeTipoFusionable(CBicho pBicho)
	{
		bool result = false;
		if (pBicho != null)
		{
			switch (pBicho.GetTipoBicho())
			{
			case TipoBicho.TPB_CARGADOR:
			case TipoBicho.TPB_TABACO:
			case TipoBicho.TPB_GRANADA:
			case TipoBicho.TPB_BOTIQUIN:
			case TipoBicho.TPB_MINA:
			case TipoBicho.TPB_MINACONTRACARRO:
			case TipoBicho.TPB_JERINGUILLA:
			case TipoBicho.TPB_MOLOTOV:
			case TipoBicho.TPB_AMPOLLA:
			case TipoBicho.TPB_LATA_COMIDA:
			case TipoBicho.TPB_BOMBA_HUMO:
			case TipoBicho.TPB_BOMBA_GAS:
			case TipoBicho.TPB_TRAPOS:
			case TipoBicho.TPB_ESCALA_SABANA:
			case TipoBicho.TPB_DOCS_COLDITZ:
				result = true;
				break;
			case TipoBicho.TPB_TRAJEGENERICO:
				result = (((TInfoTraje)pBicho.GetInfoEspecial()).TipoTraje == TTipoTraje.UNIFORME);
				break;
			case TipoBicho.TPB_PISTOLA:
			case TipoBicho.TPB_RIFLE:
			case TipoBicho.TPB_RIFLEFRANCO:
			case TipoBicho.TPB_BAZOOKA:
			case TipoBicho.TPB_METRALLETA:
			case TipoBicho.TPB_ARPON:
			{
				TInfoArma tInfoArma = (TInfoArma)pBicho.GetInfoEspecial();
				result = ((tInfoArma != null) ? (tInfoArma.uNumBalas != 32000) : false);
				break;
			}
			}
		}
		return result;
	}

	/// <summary>
	/// True only for a non-null TPB_TRAJEGENERICO whose suit kind is UNIFORME. Other generic suits
	/// are not uniforms for any merge rule.
	/// </summary>
	public static bool EsUniforme(CBicho pBicho)
	{
		bool result = false;
		if (pBicho != null && pBicho.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO)
		{
			result = (((TInfoTraje)pBicho.GetInfoEspecial()).TipoTraje == TTipoTraje.UNIFORME);
		}
		return result;
	}

	/// <summary>
	/// Pairwise merge test in which order matters. pBicho1's type selects the rule and pBicho2 is
	/// the item being added to it, so swapping the arguments can change the answer. Counts come
	/// from NumUnidades and NumBalas, and limits come from TablaCantidadesFusion. Null or unlisted
	/// types return false.
	/// </summary>
	public static bool BichoEsFusionableConBicho(CBicho pBicho1, CBicho pBicho2)
	{
		bool result = false;
		if (pBicho1 != null && pBicho2 != null)
		{
			switch (pBicho1.GetTipoBicho())
			{
			case TipoBicho.TPB_TABACO:
			case TipoBicho.TPB_BOTIQUIN:
			case TipoBicho.TPB_GRANADA:
			case TipoBicho.TPB_MINA:
			case TipoBicho.TPB_MINACONTRACARRO:
			case TipoBicho.TPB_MOLOTOV:
			case TipoBicho.TPB_LATA_COMIDA:
			case TipoBicho.TPB_BOMBA_HUMO:
			case TipoBicho.TPB_BOMBA_GAS:
			case TipoBicho.TPB_ESCALA_SABANA:
				// Plain stackables need the same type and a combined unit count within that type's
				// cap. With a cap of 5, stacks of 3 and 2 pass, while 3 and 3 fail.
				result = (pBicho1.GetTipoBicho() == pBicho2.GetTipoBicho() && NumUnidades(pBicho1) + NumUnidades(pBicho2) <= TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(pBicho1.GetTipoBicho()));
				break;
			case TipoBicho.TPB_AMPOLLA:
				result = (pBicho1.GetTipoBicho() == pBicho2.GetTipoBicho() && NumUnidades(pBicho1) + NumUnidades(pBicho2) <= TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(pBicho1.GetTipoBicho()));
				if (!result)
				{
					// If the ampoule cannot stack with pBicho2, it may go into a syringe. Each
					// ampoule counts as three syringe units against the syringe cap, so 2 ampoules
					// and 1 syringe weigh 7.
					result = (pBicho2.GetTipoBicho() == TipoBicho.TPB_JERINGUILLA && NumUnidades(pBicho1) * 3 + NumUnidades(pBicho2) <= TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(pBicho2.GetTipoBicho()));
				}
				break;
			case TipoBicho.TPB_JERINGUILLA:
				// The mirror of the ampoule-into-syringe rule with the roles swapped. The cap is
				// still the syringe's, taken here from pBicho1.
				result = (pBicho2.GetTipoBicho() == TipoBicho.TPB_AMPOLLA && NumUnidades(pBicho2) * 3 + NumUnidades(pBicho1) <= TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(pBicho1.GetTipoBicho()));
				break;
			case TipoBicho.TPB_PISTOLA:
			case TipoBicho.TPB_RIFLE:
			case TipoBicho.TPB_RIFLEFRANCO:
			case TipoBicho.TPB_BAZOOKA:
			case TipoBicho.TPB_METRALLETA:
			case TipoBicho.TPB_ARPON:
			{
				// Two firearms merge when both have limited ammunition of the same type, and both
				// the summed units and the summed bullets fit the weapon type's caps.
				bool bArmasFusionables = EsArmaConMunicionLimitadaDelMismoTipo(pBicho2, pBicho1) && NumUnidades(pBicho1) + NumUnidades(pBicho2) <= TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(pBicho1.GetTipoBicho()) && NumBalas(pBicho1) + NumBalas(pBicho2) <= TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(pBicho1.GetTipoBicho());
				// Alternatively, pBicho2 may be a matching clip loaded into pBicho1. Only the
				// bullet cap applies, because units are not added in that case.
				bool bCargadorEnArma = EsCargadorDeTipoAdecuado(pBicho2, pBicho1) && NumBalas(pBicho1) + NumBalas(pBicho2) <= TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(pBicho1.GetTipoBicho());
				result = (bArmasFusionables || bCargadorEnArma);
				break;
			}
			case TipoBicho.TPB_CARGADOR:
			{
				_ = (TInfoCargador)pBicho1.GetInfoEspecial();
				// Two clips are limited by GetMaxNumBalasCargador for pBicho2. In the
				// clip-into-weapon case pBicho2 is the weapon, and that weapon type's ammunition
				// cap is used instead.
				bool bCargadoresFusionables = SonCargadoresFusionables(pBicho1, pBicho2) && NumBalas(pBicho1) + NumBalas(pBicho2) <= TablaCantidadesFusion.GetMaxNumBalasCargador(pBicho2);
				bool bCargadorEnArma = EsCargadorDeTipoAdecuado(pBicho1, pBicho2) && NumBalas(pBicho1) + NumBalas(pBicho2) <= TablaCantidadesFusion.GetMaxNumMunicionTipoBicho(pBicho2.GetTipoBicho());
				result = (bCargadoresFusionables || bCargadorEnArma);
				break;
			}
			case TipoBicho.TPB_TRAPOS:
				// Rags join a uniform only of the same rank. The total rags may not exceed the
				// uniform's units times GetMaxRetales, so 2 uniforms with a maximum of 4 allow 8
				// rags in all.
				if (EsUniforme(pBicho2))
				{
					TInfoTraje tInfoTraje = (TInfoTraje)pBicho2.GetInfoEspecial();
					TInfoTrapos tInfoTrapos = (TInfoTrapos)pBicho1.GetInfoEspecial();
					if (tInfoTraje.RangoTraje == tInfoTrapos.RangoRetales)
					{
						result = (tInfoTraje.iNumRetales + tInfoTrapos.iNumRetales <= tInfoTraje.uNumUnidades * TablaCantidadesFusion.GetMaxRetales());
					}
				}
				break;
			case TipoBicho.TPB_TRAJEGENERICO:
				// Only UNIFORME suits merge. With another uniform, the ranks must match and the
				// units must fit the suit cap. With rags, the same rank and rag limit apply as in
				// the TPB_TRAPOS case, with the roles reversed.
				if (EsUniforme(pBicho1))
				{
					TInfoTraje tInfoTrajeBicho1 = (TInfoTraje)pBicho1.GetInfoEspecial();
					if (EsUniforme(pBicho2))
					{
						TInfoTraje tInfoTrajeBicho2 = (TInfoTraje)pBicho2.GetInfoEspecial();
						if (tInfoTrajeBicho1.RangoTraje == tInfoTrajeBicho2.RangoTraje)
						{
							result = (tInfoTrajeBicho1.uNumUnidades + tInfoTrajeBicho2.uNumUnidades <= TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_TRAJEGENERICO));
						}
					}
					else if (pBicho2.GetTipoBicho() == TipoBicho.TPB_TRAPOS && SonTraposYUniformeDeMismoRango(pBicho2, pBicho1))
					{
						result = (((TInfoTrapos)pBicho2.GetInfoEspecial()).iNumRetales + tInfoTrajeBicho1.iNumRetales <= tInfoTrajeBicho1.uNumUnidades * TablaCantidadesFusion.GetMaxRetales());
					}
				}
				break;
			case TipoBicho.TPB_DOCS_COLDITZ:
				// Documents merge with any other documents, and no count is checked.
				result = (pBicho2.GetTipoBicho() == TipoBicho.TPB_DOCS_COLDITZ);
				break;
			}
		}
		return result;
	}

	/// <summary>
	/// Adds the clip's bullets to the weapon when the clip type matches the weapon's type. Units,
	/// the clip's own counts and every cap are left untouched here.
	/// </summary>
	public static void SumaBalasCargadorAArma(CBicho pBichoArma, CBicho pBichoCargador)
	{
		if (pBichoArma != null && pBichoCargador != null && pBichoCargador.GetTipoBicho() == TipoBicho.TPB_CARGADOR)
		{
			TInfoCargador tInfoCargador = (TInfoCargador)pBichoCargador.GetInfoEspecial();
			if (tInfoCargador.TipoCargador == TiposArmas.GetTipoArmaPorTipoBicho(pBichoArma.GetTipoBicho()))
			{
				TInfoArma tInfoArma = (TInfoArma)pBichoArma.GetInfoEspecial();
				tInfoArma.uNumBalas += tInfoCargador.uNumBalas;
			}
		}
	}

	/// <summary>
	/// Argument order is rag first, uniform second. Null, a non-uniform or a non-rag gives false.
	/// </summary>
	public static bool SonTraposYUniformeDeMismoRango(CBicho pBichoTrapo, CBicho pBichoUniforme)
	{
		bool result = false;
		if (pBichoTrapo != null && pBichoUniforme != null && EsUniforme(pBichoUniforme) && pBichoTrapo.GetTipoBicho() == TipoBicho.TPB_TRAPOS)
		{
			TInfoTraje tInfoTraje = (TInfoTraje)pBichoUniforme.GetInfoEspecial();
			TInfoTrapos tInfoTrapos = (TInfoTrapos)pBichoTrapo.GetInfoEspecial();
			result = (tInfoTraje.RangoTraje == tInfoTrapos.RangoRetales);
		}
		return result;
	}

	/// <summary>
	/// Both arguments must pass EsUniforme, so null or a non-UNIFORME suit simply yields false.
	/// </summary>
	public static bool SonUniformesDeMismoRango(CBicho pUniforme1, CBicho pUniforme2)
	{
		bool result = false;
		if (EsUniforme(pUniforme1) && EsUniforme(pUniforme2))
		{
			TInfoTraje tInfoTraje = (TInfoTraje)pUniforme1.GetInfoEspecial();
			TInfoTraje tInfoTraje2 = (TInfoTraje)pUniforme2.GetInfoEspecial();
			result = (tInfoTraje.RangoTraje == tInfoTraje2.RangoTraje);
		}
		return result;
	}

	/// <summary>
	/// A limited-ammunition weapon qualifies only with at least 2 bullets. A uniform qualifies when
	/// its rags exceed units times GetMinRetales, so 1 uniform with a minimum of 2 needs 3 rags.
	/// Everything else, including null, gives false.
	/// </summary>
	public static bool PuedoSacarCargadorOTrapo(CBicho pArmaoTraje)
	{
		bool result = false;
		if (pArmaoTraje != null)
		{
			if (EsArmaConMunicionLimitada(pArmaoTraje))
			{
				TInfoArma tInfoArma = (TInfoArma)pArmaoTraje.GetInfoEspecial();
				if (tInfoArma != null && tInfoArma.uNumBalas > 1 && tInfoArma.uNumBalas != 32000)
				{
					result = true;
				}
			}
			else if (EsUniforme(pArmaoTraje))
			{
				TInfoTraje tInfoTraje = (TInfoTraje)pArmaoTraje.GetInfoEspecial();
				if (tInfoTraje != null && tInfoTraje.iNumRetales > tInfoTraje.uNumUnidades * TablaCantidadesFusion.GetMinRetales())
				{
					result = true;
				}
			}
		}
		return result;
	}

	/// <summary>
	/// Returns the suit's rank as a number, or 0 when the bicho or its info is null. The cast
	/// assumes the special info is a TInfoTraje.
	/// </summary>
	public static uint GetRangoUniforme(CBicho pUniforme)
	{
		uint result = 0u;
		if (pUniforme != null)
		{
			TInfoTraje tInfoTraje = (TInfoTraje)pUniforme.GetInfoEspecial();
			if (tInfoTraje != null)
			{
				result = (uint)tInfoTraje.RangoTraje;
			}
		}
		return result;
	}

	/// <summary>
	/// Template shared by the Crea methods. The automatic name creator yields a fresh token so each
	/// spawned item has its own name. A single-macro text places the item at ( 0 0 0 ) in EXTERIOR,
	/// and that text is parsed with the game's macro manager when a game exists, otherwise with
	/// null. The CBicho is initialised from the resulting CMsb, post-initialised, and inserted into
	/// the world and lists. The CMsb is unloaded only after that.
	/// </summary>
	public static CBicho CreaGranada(bool bSetPintable = true)
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13ADANARG13");
		mission_source = $" MACRO GRANADA  Token {tok.GetString()}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO";
		// The CInfoCMsb handle is kept because UnLoadMsb below needs it, not just the CMsb.
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pGranada = new CBicho();
		pGranada.Init(pMsb, null);
		pGranada.PostInit();
		pGranada.SetPintable(bSetPintable);
		Globals.g_pMundo.MeteBichoEnMundo(pGranada);
		Globals.g_pMundo.MeteBichoEnListas(pGranada, 197u);
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		return pGranada;
	}

	/// <summary>
	/// Same steps as CreaGranada, with the BOMBAGAS macro and the same list flags.
	/// </summary>
	public static CBicho CreaBombaGas(bool bSetPintable = true)
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13SAGABMOB13");
		mission_source = $" MACRO BOMBAGAS  Token {tok.GetString()}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO";
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pBombaGas = new CBicho();
		pBombaGas.Init(pMsb, null);
		pBombaGas.PostInit();
		pBombaGas.SetPintable(bSetPintable);
		Globals.g_pMundo.MeteBichoEnMundo(pBombaGas);
		Globals.g_pMundo.MeteBichoEnListas(pBombaGas, 197u);
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		return pBombaGas;
	}

	/// <summary>
	/// Follows the CreaGranada steps with the cigarette count fixed at 20 in the macro text. It
	/// never calls SetPintable, so the bicho keeps whatever Init and PostInit set.
	/// </summary>
	public static CBicho CreaTabaco()
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13OCABAT13");
		mission_source = $" MACRO TABACO  Token {tok.GetString()}  NumCigarros 20  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO";
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pTabaco = new CBicho();
		pTabaco.Init(pMsb, null);
		pTabaco.PostInit();
		Globals.g_pMundo.MeteBichoEnMundo(pTabaco);
		Globals.g_pMundo.MeteBichoEnListas(pTabaco, 197u);
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		return pTabaco;
	}

	/// <summary>
	/// Same steps as CreaGranada, with the MOLOTOV macro.
	/// </summary>
	public static CBicho CreaMolotov(bool bSetPintable = true)
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13VOTOLOM13");
		mission_source = $" MACRO MOLOTOV  Token {tok.GetString()}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO";
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pMolotov = new CBicho();
		pMolotov.Init(pMsb, null);
		pMolotov.PostInit();
		pMolotov.SetPintable(bSetPintable);
		Globals.g_pMundo.MeteBichoEnMundo(pMolotov);
		Globals.g_pMundo.MeteBichoEnListas(pMolotov, 197u);
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		return pMolotov;
	}

	/// <summary>
	/// Places the mine at the given position and in the scenario of the given sector, rather than
	/// at the origin. bContraCarro chooses between the anti-tank and plain mine macros. This method
	/// uses its own list flags and sends message 125 after the CMsb is unloaded.
	/// </summary>
	public static CBicho CreaMina(TDescriptorPosicion DescPos, bool bContraCarro)
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13ANIM13");
		// InvariantCulture keeps '.' as the decimal separator whatever the system locale. With
		// {n:f} at the default two decimals, x = 1.5 is written as 1.50.
		mission_source = string.Format(CultureInfo.InvariantCulture, " MACRO {0}  Token {1}  PosMundo [ .XYZ ( {2:f} {3:f} {4:f} ) .ESC {5} ]  ENDMACRO ", bContraCarro ? "MINACONTRACARRO" : "MINA", tok.GetString(), DescPos.Posicion.x, DescPos.Posicion.y, DescPos.Posicion.z, Globals.g_pMundo.GetDescEscenario(DescPos.pSector.GetIndiceEscenario()).GetNombre());
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pMina = new CBicho();
		pMina.Init(pMsb, null);
		pMina.PostInit();
		Globals.g_pMundo.MeteBichoEnMundo(pMina);
		Globals.g_pMundo.MeteBichoEnListas(pMina, 13u);
		pMina.SetPintable(bPintable: true);
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		pMina.RecibeMensaje(125, null);
		return pMina;
	}

	/// <summary>
	/// Returns null and creates nothing for ID_UNIFORME_NULL. Otherwise the macro name is looked up
	/// from the uniform type, and the CreaGranada steps follow with this method's own list flags.
	/// </summary>
	public static CBicho CreaUniforme(TTiposUniforme IdTipoUniforme)
	{
		CBicho result = null;
		if (IdTipoUniforme != TTiposUniforme.ID_UNIFORME_NULL)
		{
			CMsb pMsb = null;
			string mission_source = "";
			CToken tok = new CToken();
			string nombreMacroPorIdTipoUniforme = TTiposUniformeClass.GetNombreMacroPorIdTipoUniforme(IdTipoUniforme);
			Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13EJART13");
			mission_source = $" MACRO {nombreMacroPorIdTipoUniforme}  Token {tok.GetString()}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO";
			CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
			pMsb = infoCMsb.GetMsb();
			CBicho pUniforme = new CBicho();
			pUniforme.Init(pMsb, null);
			pUniforme.PostInit();
			Globals.g_pMundo.MeteBichoEnMundo(pUniforme);
			Globals.g_pMundo.MeteBichoEnListas(pUniforme, 5u);
			Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
			result = pUniforme;
		}
		return result;
	}

	/// <summary>
	/// Same steps as CreaGranada, with the BOMBAHUMO macro.
	/// </summary>
	public static CBicho CreaBombaHumo(bool bSetPintable = true)
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13SAGABMOB13");
		mission_source = $" MACRO BOMBAHUMO  Token {tok.GetString()}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO";
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pBombaHumo = new CBicho();
		pBombaHumo.Init(pMsb, null);
		pBombaHumo.PostInit();
		pBombaHumo.SetPintable(bSetPintable);
		Globals.g_pMundo.MeteBichoEnMundo(pBombaHumo);
		Globals.g_pMundo.MeteBichoEnListas(pBombaHumo, 197u);
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		return pBombaHumo;
	}

	/// <summary>
	/// Spawns a poison ampoule through the CreaGranada steps. It always makes the ampoule pintable
	/// and uses its own list flags.
	/// </summary>
	public static CBicho CreaAmpolla()
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13ALLOPMA13");
		mission_source = $" MACRO AMPOLLAVENENO  Token {tok.GetString()}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO ";
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pAmpolla = new CBicho();
		pAmpolla.Init(pMsb, null);
		pAmpolla.PostInit();
		pAmpolla.SetPintable(bPintable: true);
		Globals.g_pMundo.MeteBichoEnMundo(pAmpolla);
		Globals.g_pMundo.MeteBichoEnListas(pAmpolla, 129u);
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		return pAmpolla;
	}

	/// <summary>
	/// szTipoDoc is inserted directly as the macro name, so it must name a macro the loader knows.
	/// </summary>
	public static CBicho CreaDocColditz(string szTipoDoc)
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13ZTIDLOCCOD13");
		mission_source = $" MACRO {szTipoDoc}  Token {tok.GetString()}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO ";
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pDocColditz = new CBicho();
		pDocColditz.Init(pMsb, null);
		pDocColditz.PostInit();
		pDocColditz.SetPintable(bPintable: true);
		Globals.g_pMundo.MeteBichoEnMundo(pDocColditz);
		Globals.g_pMundo.MeteBichoEnListas(pDocColditz, 197u);
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		return pDocColditz;
	}

	/// <summary>
	/// Spawns a clip for the given weapon type. Weapon types not listed in the switch produce an
	/// empty macro name. When bEsSoloLocal is set, a fixed token is used instead of drawing from
	/// the automatic name creator. Non-zero bullet and unit arguments override the values the macro
	/// set, and zero keeps them.
	/// </summary>
	public static CBicho CreaCargador(TTipoArma TipoArma, int uNumBalas = 0, uint uNumUnidades = 0u, bool bEsSoloLocal = false)
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		if (bEsSoloLocal)
		{
			tok.SetString("13noUSAResteNOMBRE13");
		}
		else
		{
			Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13RODAGRAC13");
		}
		CultureInfo invariantCulture = CultureInfo.InvariantCulture;
		object[] args = new object[2]
		{
			null,
			tok.GetString()
		};
		string szMacroCargador;
		switch (TipoArma)
		{
		case TTipoArma.ARMA_BAZOOKA:
			szMacroCargador = "CARGADORBAZOOKA";
			break;
		case TTipoArma.ARMA_ARPON:
			szMacroCargador = "CARGADORARPON";
			break;
		case TTipoArma.ARMA_METRALLETA:
			szMacroCargador = "CARGADORZETA";
			break;
		case TTipoArma.ARMA_RIFLECORTO:
			szMacroCargador = "CARGADORRIFLECORTO";
			break;
		case TTipoArma.ARMA_RIFLE:
			szMacroCargador = "CARGADORRIFLE";
			break;
		case TTipoArma.ARMA_PISTOLA:
			szMacroCargador = "CARGADORPISTOLA";
			break;
		default:
			szMacroCargador = "";
			break;
		}
		args[0] = szMacroCargador;
		mission_source = string.Format(invariantCulture, " MACRO {0}  Token {1}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO ", args);
		CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
		pMsb = infoCMsb.GetMsb();
		CBicho pCargador = new CBicho();
		pCargador.Init(pMsb, null);
		pCargador.PostInit();
		Globals.g_pMundo.MeteBichoEnMundo(pCargador);
		Globals.g_pMundo.MeteBichoEnListas(pCargador, 193u);
		pCargador.SetPintable(bPintable: true);
		// The counts are overwritten only after PostInit and world insertion, so initialisation
		// runs with the macro's defaults.
		TInfoCargador tInfoCargador = (TInfoCargador)pCargador.GetInfoEspecial();
		if (uNumBalas != 0)
		{
			// The int is converted to uint, so a positive count passes through unchanged.
			tInfoCargador.uNumBalas = (uint)uNumBalas;
		}
		if (uNumUnidades != 0)
		{
			tInfoCargador.uNumUnidades = uNumUnidades;
		}
		Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		pCargador.RecibeMensaje(125, null);
		return pCargador;
	}

	/// <summary>
	/// Spawns rags of the given rank and returns null, creating nothing, when the rank is 0. Ranks
	/// 1, 2 and 3 map to soldier, corporal and officer. Any other non-zero value still creates
	/// rags, with RANGO_NINGUNO. The token rule for bEsSoloLocal is the same as in CreaCargador.
	/// </summary>
	public static CBicho CreaTrapo(uint RangoTraje, bool bEsSoloLocal = false)
	{
		CMsb pMsb = null;
		string mission_source = "";
		CToken tok = new CToken();
		CBicho pTrapo = null;
		if (RangoTraje != 0)
		{
			if (bEsSoloLocal)
			{
				tok.SetString("13noUSAResteNOMBRE13");
			}
			else
			{
				Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(tok, "13OPART13");
			}
			CultureInfo invariantCulture = CultureInfo.InvariantCulture;
			object[] args = new object[2]
			{
				tok.GetString(),
				null
			};
			object rango;
			switch (RangoTraje)
			{
			case 3u:
				rango = "RANGO_OFICIAL";
				break;
			case 2u:
				rango = "RANGO_CABO";
				break;
			case 1u:
				rango = "RANGO_SOLDADO";
				break;
			default:
				rango = "RANGO_NINGUNO";
				break;
			}
			args[1] = rango;
			// The argument order is token first, then rank, matching {0} and {1} in the format.
			mission_source = string.Format(invariantCulture, " MACRO TRAPO  Token {0}  Rango {1}  PosMundo [ .XYZ ( 0 0 0 ) .ESC EXTERIOR ]  ENDMACRO", args);
			CInfoCMsb infoCMsb = Globals.g_pGestorCMsb.LoadMsbDesdeCadena(new ByteBuffer(mission_source), (Globals.g_pJuego != null) ? Globals.g_pJuego.GetGestorMacrosCargaMission() : null);
			pMsb = infoCMsb.GetMsb();
			pTrapo = new CBicho();
			pTrapo.Init(pMsb, null);
			pTrapo.PostInit();
			Globals.g_pMundo.MeteBichoEnMundo(pTrapo);
			Globals.g_pMundo.MeteBichoEnListas(pTrapo, 69u);
			Globals.g_pGestorCMsb.UnLoadMsb(infoCMsb);
		}
		return pTrapo;
	}
}
