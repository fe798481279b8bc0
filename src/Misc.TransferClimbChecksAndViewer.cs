/*
 * Answers whether a controllable character can use windows, doors, ladders and ladder accesses,
 * climb façades and walls, defuse or release mines, or drug items, and also drives the selected
 * world viewer's camera and returns per-scenario lists of windows, fences and doors. Most checks
 * share one pattern. They fetch the transfer's info through a GetInfo…SiOperativa helper and the
 * character's ally info, and give false when either is null. Then they add the same-scenario test
 * from CompruebaBichoEnEscenarioDeBicho and pair flag bits on the ally with features of the
 * transfer. Camera helpers work on the viewer returned by GetVisorMundoSeleccionado from the
 * game's viewer manager, and list helpers read the scenario descriptor.
 */
using UnityEngine;

public partial class Misc
{
	// -----------------------------------------------------------------------
	// Funciones para saber si un personaje puede hacer algo en especial
	// -----------------------------------------------------------------------
	static public bool CompruebaPuedeApuntarPorVentana(CBicho pVentana, CBicho pManejable, bool bCompruebaLineaTiro = false)
	{
		// Stays false unless the window is given, its scenario yields a descriptor from
		// GetDescEscenarioSiEsMirarEnSubjetiva, its info is operative, and EsDeApuntar holds.
		bool bApunta = false;

		// Here null is passed as the second argument, while the jump and slip-through checks pass
		// the window the character is currently leaning out of.
		TInfoVentana pInfoVentana = GetInfoVentanaSiOperativa(pVentana, null);
		pManejable.GetInfoAliado();
		if (pVentana != null && GetDescEscenarioSiEsMirarEnSubjetiva(pVentana.m_nEscenario) != null && pInfoVentana != null && pInfoVentana.EsDeApuntar())
		{
			// The VeVentana line-of-sight test runs only when the caller asks for it; with the
			// default false, aiming depends only on the window data.
			if (!bCompruebaLineaTiro || VeVentana(pVentana, pManejable))
			{
				bApunta = true;
			}
		}
		return bApunta;
	}
	static public bool CompruebaPuedeSaltarPorVentana(CBicho pVentana, CBicho pManejable)
	{
		// The window the character is leaning out of is passed along so the operative check can
		// take it into account.
		TInfoVentana pInfoVentana = GetInfoVentanaSiOperativa(pVentana, pManejable.GetBichoVentanaAsomado());
		TInfoAliado pInfoAliado = pManejable.GetInfoAliado();
		bool bSaltaconTermopoints = false;

		// The window must allow both passing (EsDePasar) and jumping (EsDeSaltar) before any ally
		// flag is looked at.
		if (pInfoAliado != null && pInfoVentana != null && pInfoVentana.EsDePasar() && pInfoVentana.EsDeSaltar())
		{
			CBicho pHermanoVentana = pInfoVentana.GetHermano();
			// The sibling window's info is only used by the hook case below and stays null when
			// there is no sibling.
			TInfoVentana pInfoHermanoVentana = pHermanoVentana != null ? (TInfoVentana)pHermanoVentana.GetInfoEspecial() : null;
			// A window marked EsSoloParaCanijos lets the character through only when bit 1024 of
			// its flags is set; the door and cable checks below use the same gate.
			if (!pInfoVentana.EsSoloParaCanijos() || pManejable.GetFlags().IsSet(1024u))
			{
				if (CompruebaBichoEnEscenarioDeBicho(pVentana, pManejable) && pInfoAliado.FlagsPuedeUsar.IsSet(32u))
				{
					// Any one pairing is enough: an ally FlagsGenerales2 bit together with the
					// matching window feature (1 with TieneFachada, 2 with TieneCable, 8 with
					// TieneCanalon, 16 with TieneEscalaDesenrollable, 8192 with a hook on the
					// sibling window). Failing all of those, the impulse jump check is tried, and
					// it repeats its own base checks.
					if ((pInfoAliado.FlagsGenerales2.IsSet(1u) && pInfoVentana.TieneFachada()) ||
						(pInfoAliado.FlagsGenerales2.IsSet(2u) && pInfoVentana.TieneCable()) ||
						(pInfoAliado.FlagsGenerales2.IsSet(8u) && pInfoVentana.TieneCanalon()) ||
						(pInfoAliado.FlagsGenerales2.IsSet(16u) && pInfoVentana.TieneEscalaDesenrollable()) ||
						(pInfoAliado.FlagsGenerales2.IsSet(8192u) && pInfoHermanoVentana != null && pInfoHermanoVentana.TieneGancho()) ||
							CompruebaPuedeSaltarPorVentanaConImpulso(pVentana, pManejable)
						)
					{
						bSaltaconTermopoints = true;
					}
				}
			}
		}
		return bSaltaconTermopoints;
	}
	/// <summary>
	/// Runs a chain of checks where each runs only if the previous one passed, so the first failure
	/// fixes the result at false. Unlike the plain jump, an only-for-small window always refuses
	/// here, even when flag 1024 is set.
	/// </summary>
	static public bool CompruebaPuedeSaltarPorVentanaConImpulso(CBicho pVentana, CBicho pManejable)
	{
		TInfoVentana pInfoVentana = GetInfoVentanaSiOperativa(pVentana, pManejable.GetBichoVentanaAsomado());
		TInfoAliado pInfoAliado = pManejable.GetInfoAliado();
		// A null window info ends the chain before any member of it is read.
		bool bSaltaconTermopoints = pInfoVentana != null;

		if (bSaltaconTermopoints)
		{
			bSaltaconTermopoints = pInfoVentana.EsDeSaltar();
		}
		if (bSaltaconTermopoints)
		{
			bSaltaconTermopoints = !pInfoVentana.EsSoloParaCanijos();

		}
		if (bSaltaconTermopoints)
		{
			bSaltaconTermopoints = CompruebaBichoEnEscenarioDeBicho(pVentana, pManejable);
		}
		if (bSaltaconTermopoints)
		{
			// The ally info null test sits before the two flag reads that need it.
			bSaltaconTermopoints = pInfoAliado != null;
		}
		if (bSaltaconTermopoints)
		{
			bSaltaconTermopoints = pInfoAliado.FlagsGenerales2.IsSet(32u);
		}
		if (bSaltaconTermopoints)
		{
			bSaltaconTermopoints = pInfoAliado.FlagsPuedeUsar.IsSet(32u);
		}
		if (bSaltaconTermopoints)
		{
			// Last gate: the window itself must allow a jump with impulse.
			bSaltaconTermopoints = pInfoVentana.EsDeSaltarConImpulso();
		}

		return bSaltaconTermopoints;
	}
	static public bool CompruebaPuedeColarsePorVentana(CBicho pVentana, CBicho pManejable)
	{
		TInfoVentana pInfoVentana = GetInfoVentanaSiOperativa(pVentana, pManejable.GetBichoVentanaAsomado());
		TInfoAliado pInfoAliado = pManejable.GetInfoAliado();
		// The physical state decides which slip-through branch applies further down: on a façade
		// or not.
		bool bEstaEnFachada = pManejable.GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA;

		pManejable.GetFachadaEnLaQueEsta();
		CFachada pFachadaAsociada = pInfoVentana != null ? pInfoVentana.GetFachadaAsociada() : null;
		// True when the window has no associated façade; this is the only case allowed when the
		// character is not on a façade.
		bool bNoVentanaConFachadaAsociada = pFachadaAsociada == null;

		bool bCuela = false;

		// Needs ally info with FlagsPuedo bit 256, and an operative window that allows passing and
		// reports that someone can slip through.
		if (pInfoAliado != null && pInfoAliado.FlagsPuedo.IsSet(256u) && pInfoVentana != null && pInfoVentana.EsDePasar() && pInfoVentana.PuedeAlguienColarse())
		{
			if (CompruebaBichoEnEscenarioDeBicho(pVentana, pManejable))
			{
				if (!pInfoVentana.EsSoloParaCanijos() || pManejable.GetFlags().IsSet(1024u))
				{
					// On a façade, the window's associated façade must share the ally's
					// uIdGrupoFachada. For example, an ally on group 3 gets true through a window
					// whose façade is group 3, and false through a window with no façade. Off a
					// façade, only windows without an associated façade are accepted.
					if (bEstaEnFachada)
					{
						if (pFachadaAsociada != null && (pFachadaAsociada.GetIdGrupo() == pInfoAliado.uIdGrupoFachada))
						{
							bCuela = true;
						}
					}
					else
					{
						if (bNoVentanaConFachadaAsociada)
						{
							bCuela = true;
						}
					}
				}
			}
		}

		return bCuela;
	}
	static public bool CompruebaPuedeColarsePorVentanaDesdeCable(CBicho pVentana, CBicho pManejable)
	{
		// Null is passed because this path depends on the hanging cable, not on a window the
		// character is leaning out of.
		TInfoVentana pInfoVentana = GetInfoVentanaSiOperativa(pVentana, null);
		TInfoAliado pInfoAliado = pManejable.GetInfoAliado();
		CCable pCable = pInfoAliado != null ? pInfoAliado.pCableDelQueCuelgo : null;

		bool bCuela = false;

		if (pInfoAliado != null && pInfoVentana != null && CompruebaBichoEnEscenarioDeBicho(pVentana, pManejable) && pCable != null)
		{
			// The window must be one of the two ends (initial or final) of the cable the ally is
			// hanging from.
			if (pVentana == pCable.GetVentanaFinal() || pVentana == pCable.GetVentanaInicial())
			{
				if (!pInfoVentana.EsSoloParaCanijos() || pManejable.GetFlags().IsSet(1024u))
				{
					bCuela = true;
				}
			}
		}

		return bCuela;
	}
	static public bool CompruebaPuedeColarsePorPuerta(CBicho pPuerta, CBicho pManejable)
	{
		TInfoPuerta pInfoPuerta = GetInfoPuertaSiOperativa(pPuerta);
		TInfoAliado pInfoAliado = pManejable.GetInfoAliado();

		bool bCuela = false;

		// A door locked with a key refuses everyone. Otherwise an only-for-small door still needs
		// flag 1024 on the character.
		if (pInfoAliado != null && pInfoPuerta != null && !pInfoPuerta.EstaCerradaConLLave() && CompruebaBichoEnEscenarioDeBicho(pPuerta, pManejable))
		{
			if (!pInfoPuerta.SoloPasanCanijos() || pManejable.GetFlags().IsSet(1024u))
			{
				bCuela = true;
			}
		}

		return bCuela;
	}
	static public bool CompruebaPuedeColarsePorEscala(CBicho pEscala, CBicho pManejable)
	{
		TInfoEscala pInfoEscala = GetInfoEscalaSiOperativa(pEscala);
		TInfoAliado pInfoAliado = pManejable.GetInfoAliado();

		bool bCuela = false;

		// Ladders need only both infos and the same scenario; there is no size gate or ally flag
		// test.
		if (pInfoAliado != null && pInfoEscala != null && CompruebaBichoEnEscenarioDeBicho(pEscala, pManejable))
		{
			bCuela = true;
		}

		return bCuela;
	}

	static public bool CompruebaPuedeColarsePorAccesoEscala(CBicho pAccesoEscala, CBicho pManejable)
	{
		TInfoAccesoEscala pInfoAccesoEscala = GetInfoAccesoEscalaSiOperativa(pAccesoEscala);
		TInfoAliado pInfoAliado = pManejable.GetInfoAliado();

		bool bCuela = false;

		// Same rule as for ladders: both infos present and the same scenario.
		if (pInfoAliado != null && pInfoAccesoEscala != null && CompruebaBichoEnEscenarioDeBicho(pAccesoEscala, pManejable))
		{
			bCuela = true;
		}

		return bCuela;
	}

	static public void GastaBalaRifle(CBicho pBicho)
	{
		// No ammo is spent while the game or the protagonists are invulnerable.
		if (!Globals.g_pJuego.IsInvulnerable() && !Globals.g_pJuego.IsInvulnerableProtas())
		{
			CBicho pRifle = pBicho.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_RIFLEFRANCO);
			TInfoArma pInfoArma = (TInfoArma)pRifle.GetInfoEspecial();
			// A count equal to 32000 is left as it is; any other value drops by one per call.
			if (pInfoArma != null && pInfoArma.uNumBalas != 32000u)
			{
				pInfoArma.uNumBalas--;
			}
		}
	}

	static public bool CompruebaPuedeTreparPorFachada(CArea pJodidaArea, CBicho pManejable)
	{
		CArea pArea = pJodidaArea;
		// Any area that is not of façade type leaves pAreaFachada null, and the method returns
		// false.
		CAreaFachada pAreaFachada = (pArea != null && pArea.GetTipo() == TipoArea.TIPOAREA_FACHADA) ? (CAreaFachada)pArea : null;
		TInfoAliado pInfoAliado = pManejable != null ? pManejable.GetInfoAliado() : null;

		bool bPuedeTrepar = false;
		if (pAreaFachada != null)
		{
			if (pAreaFachada != null && pInfoAliado != null && pInfoAliado.FlagsPuedeUsar.IsSet(262144u))
			{
				// While the ally is peeking through a window, the group of that window's façade
				// must equal the group of the target façade.
				if (pInfoAliado.pTransferPorElQueCotilleo != null && pInfoAliado.pTransferPorElQueCotilleo.GetTipoBicho() == TipoBicho.TPB_VENTANA)
				{
					// Grupos Coinciden
					TInfoVentana pInfoVentana = (TInfoVentana)pInfoAliado.pTransferPorElQueCotilleo.GetInfoEspecial();

					if (pInfoVentana != null && pInfoVentana.GetFachadaAsociada() != null)
					{
						if (pInfoVentana.GetFachadaAsociada().GetIdGrupo() == pAreaFachada.GetFachada().GetIdGrupo())
						{
							// Son del mismo grupo, por lo que sigue
							bPuedeTrepar = true;
						}
					}
				}
				else if (pInfoAliado.uIdGrupoFachada == uint.MaxValue)
				{
					// Solo aliados SIN GRUPO pueden cogerse a un raso
					if (pManejable.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
					{
						if ((pAreaFachada.GetFachada().GetFlags() & 1u) == 0)
						{
							bPuedeTrepar = true;
						}
					}
					else
					{
						if (pManejable.GetEstadoFisico() != CBicho.TEstadoFisico.FST_PASANDO_CABLE)
						{
							bPuedeTrepar = true;
						}
					}
				}
				else
				{
					// A grouped ally that is not peeking through a window needs an exact group
					// match.
					if (pInfoAliado.uIdGrupoFachada == pAreaFachada.GetFachada().GetIdGrupo())
					{
						bPuedeTrepar = true;
					}
				}
			}

			// Every accepted path must still pass the façade/ally flag pairing: façade bit 4 with
			// ally FlagsPuedo 2048, or façade bit 2 with 4096. Because && binds tighter than ||,
			// each pair is tested as a unit.
			if (bPuedeTrepar)
			{
				CFachada pFachada = pAreaFachada.GetFachada();
				if (pFachada != null)
				{
					CFlags pFlags = new CFlags(pFachada.GetFlags());
					if (pFlags.IsSet(4u) && pInfoAliado.FlagsPuedo.IsSet(2048u) || pFlags.IsSet(2u) && pInfoAliado.FlagsPuedo.IsSet(4096u))
					{
						bPuedeTrepar = true;
					}
					else
					{
						bPuedeTrepar = false;
					}
				}
				else
				{
					bPuedeTrepar = false;
				}
			}
		}
		return bPuedeTrepar;
	}
	/// <summary>
	/// Wall climbing asks only that the area be of the scalable-wall type and that the character
	/// have ally info; there are no flags and no group.
	/// </summary>
	static public bool CompruebaPuedeTreparPorMuro(CArea pJodidaArea, CBicho pManejable)
	{
		CArea pArea = pJodidaArea;
		CAreaMuro pAreaMuro = (pArea != null && pArea.GetTipo() == TipoArea.TIPOAREA_MUROESCALABLE) ? (CAreaMuro)pArea : null;
		TInfoAliado pInfoAliado = pManejable != null ? pManejable.GetInfoAliado() : null;

		bool bPuedeTrepar = false;
		if (pAreaMuro != null && pInfoAliado != null)
		{
			bPuedeTrepar = true;
		}
		return bPuedeTrepar;
	}
	/// <summary>
	/// Overload taking the façade object directly. It has no window or swimming branches: the ally
	/// must have FlagsPuedeUsar 262144, be ungrouped or in the façade's group, not be crossing a
	/// cable, and pass the same bit 4/2 flag pairing.
	/// </summary>
	static public bool CompruebaPuedeTreparPorFachada(CFachada pFachada, CBicho pManejable)
	{
		TInfoAliado pInfoAliado = pManejable != null ? pManejable.GetInfoAliado() : null;

		bool bPuedeTrepar = false;

		if (pFachada != null && pManejable.GetEstadoFisico() != CBicho.TEstadoFisico.FST_PASANDO_CABLE)
		{
			bPuedeTrepar = (pInfoAliado != null && pInfoAliado.FlagsPuedeUsar.IsSet(262144u));
			if (bPuedeTrepar)
			{
				bPuedeTrepar = (pInfoAliado.uIdGrupoFachada == uint.MaxValue || pInfoAliado.uIdGrupoFachada == pFachada.GetIdGrupo());
			}

			if (bPuedeTrepar)
			{
				CFlags pFlags = new CFlags(pFachada.GetFlags());
				if (pFlags.IsSet(4u) && pInfoAliado.FlagsPuedo.IsSet(2048u) || pFlags.IsSet(2u) && pInfoAliado.FlagsPuedo.IsSet(4096u))
				{
					bPuedeTrepar = true;
				}
				else
				{
					bPuedeTrepar = false;
				}
			}
		}
		return bPuedeTrepar;
	}
	static public bool CompruebaPuedeDesactivarBomba(CBicho pBomba, CBicho pManejable)
	{
		TipoBicho eTipoBicho = pBomba != null ? pBomba.GetTipoBicho() : TipoBicho.TPB_NULL;
		// Only ordinary and anti-tank mines get bomb info; any other type, or a null bicho, gives
		// false.
		TBombaInfo pBombaInfo = (eTipoBicho == TipoBicho.TPB_MINA || eTipoBicho == TipoBicho.TPB_MINACONTRACARRO) ? (TBombaInfo)pBomba.GetInfoEspecial() : null;

		bool bPuedeDesactivar = false;
		if (pBombaInfo != null)
		{
			// The mine must be active, already detected, and not yet exploded.
			if (!pBombaInfo.GetExplosionada() && pBombaInfo.GetDetectada() && pBombaInfo.GetActivada())
			{
				bPuedeDesactivar = true;
			}
		}
		return bPuedeDesactivar;
	}
	static public bool CompruebaPuedeSoltarMinaSub(CBicho pMina, CBicho pManejable)
	{
		// Only underwater mines qualify. They can be released while neither exploded nor
		// deactivated.
		TInfoMinaSubmarina pInfoMina = (pMina != null && pMina.GetTipoBicho() == TipoBicho.TPB_MINASUBMARINA) ? (TInfoMinaSubmarina)pMina.GetInfoEspecial() : null;

		bool bPuedeDesactivar = false;
		if (pInfoMina != null)
		{
			if (!pInfoMina.bExplotada && !pInfoMina.bDesactivada)
			{
				bPuedeDesactivar = true;
			}
		}
		return bPuedeDesactivar;
	}
	static public bool HayObstaculosEntre(CBicho pBichoQueComprueba, TDescriptorPosicion DescPos, TTipoMovilidad Movilidad)
	{
		// Gives the negation of the map's movement trace from the checker's position to the
		// target, using the checker's sector and the given mobility.
		return (!pBichoQueComprueba.GetSector().GetMapa().TraceLineMoveConMovilidadYEsquivables(pBichoQueComprueba.GetPos(), DescPos.Posicion, pBichoQueComprueba.GetSector(), Movilidad));
	}
	static public bool HayObstaculosEntre(CBicho pBichoQueComprueba, CBicho pBichoDestino, TTipoMovilidad Movilidad)
	{
		return HayObstaculosEntre(pBichoQueComprueba, pBichoDestino.GetDescPos_INSTANCE(), Movilidad);
	}
	static public bool EstaCercaDe(CBicho pBichoQueComprueba, CBicho pBichoDestino, TTipoMovilidad TipoMovilidad, float fDistancia2)
	{
		// The distance test is strict (<), and because && short-circuits, the obstacle trace runs
		// only when the target is already close enough.
		return Dist2Bichos(pBichoQueComprueba, pBichoDestino) < fDistancia2 && !HayObstaculosEntre(pBichoQueComprueba, pBichoDestino, TipoMovilidad);
	}
	static public bool EstaCercaDe(CBicho pBichoQueComprueba, TDescriptorPosicion DescPos, TTipoMovilidad TipoMovilidad, float fDistancia2)
	{
		return Dist2BichoADescPos(pBichoQueComprueba, DescPos) < fDistancia2 && !HayObstaculosEntre(pBichoQueComprueba, DescPos, TipoMovilidad);
	}
	/// <summary>
	/// Chooses a speed by physical state. Any state not listed leaves 0.
	/// </summary>
	static public float CompruebaVelocidadBuscadorSegunBicho(CBicho pBicho, bool _bCorriendo)
	{
		float fVelocidad = 0.0f;
		switch (pBicho.GetEstadoFisico())
		{
			case CBicho.TEstadoFisico.FST_NADANDO:
				fVelocidad = (_bCorriendo) ? pBicho.GetVelocidadNadarRapido() : pBicho.GetVelocidadNadar();
				break;
			// Crouched and lying down always give crawling speed, whatever the running flag says.
			case CBicho.TEstadoFisico.FST_AGACHADO:
			case CBicho.TEstadoFisico.FST_TUMBADO:
				fVelocidad = pBicho.GetVelocidadArrastrarse();
				break;
			case CBicho.TEstadoFisico.FST_BUCEANDO:
				fVelocidad = (_bCorriendo) ? pBicho.GetVelocidadBucearRapido() : pBicho.GetVelocidadBucear();
				break;
			case CBicho.TEstadoFisico.FST_ANDANDO:
			case CBicho.TEstadoFisico.FST_ESCALANDO:
			case CBicho.TEstadoFisico.FST_PASANDO_CABLE:
			case CBicho.TEstadoFisico.FST_VOLANDO:
			case CBicho.TEstadoFisico.FST_ENHABITACULO:
			case CBicho.TEstadoFisico.FST_CAYENDO:
			case CBicho.TEstadoFisico.FST_SALTANDO_VALLA:
			case CBicho.TEstadoFisico.FST_ENCARAMANDOSE:
			case CBicho.TEstadoFisico.FST_ENCORVADO:
			case CBicho.TEstadoFisico.FST_PEGADO_PARED:
			case CBicho.TEstadoFisico.FST_COGIENDO_ESCALA:
			case CBicho.TEstadoFisico.FST_SOLTANDO_ESCALA:
			case CBicho.TEstadoFisico.FST_ARRODILLADO:
			case CBicho.TEstadoFisico.FST_VENTANA_ABAJO:
			case CBicho.TEstadoFisico.FST_VENTANA_LATERAL:
			case CBicho.TEstadoFisico.FST_TREPANDO:
			case CBicho.TEstadoFisico.FST_SALTANDO_TRANSFER:
			case CBicho.TEstadoFisico.FST_PASANDO_CANALON:
			case CBicho.TEstadoFisico.FST_SALTANDO:
			case CBicho.TEstadoFisico.FST_ANDANDO_DE_LADO:
			case CBicho.TEstadoFisico.FST_PARAPETADO_LATERAL:
			case CBicho.TEstadoFisico.FST_PARAPETADO_ABAJO:
			case CBicho.TEstadoFisico.FST_APOSTADO_ESQUINA:
			case CBicho.TEstadoFisico.FST_PARAPETADO_ALTO:
			case CBicho.TEstadoFisico.FST_ESCALANDO_MURO:
			case CBicho.TEstadoFisico.FST_COGIENDO_MURO:
			case CBicho.TEstadoFisico.FST_SOLTANDO_MURO:
			case CBicho.TEstadoFisico.FST_ENTRANDO_HABITACULO:
			case CBicho.TEstadoFisico.FST_SALIENDO_HABITACULO:
			case CBicho.TEstadoFisico.FST_PEGANDOSE_A_FACHADA:
			case CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA:
			case CBicho.TEstadoFisico.FST_ENFACHADA:
			case CBicho.TEstadoFisico.FST_VIGILANDO_VENTANA:
			case CBicho.TEstadoFisico.FST_EN_EXTERIOR_HABITACULO:
			case CBicho.TEstadoFisico.FST_BUSCANDO_EN_VENTANA:
			case CBicho.TEstadoFisico.FST_ESCALANDO_GANCHO:
			case CBicho.TEstadoFisico.FST_EN_PARACAIDAS:
				fVelocidad = (_bCorriendo) ? pBicho.GetVelocidadCorrer() : pBicho.GetVelocidadAndar();
				break;
			// Carrying something always gives walking speed, even when running is requested.
			case CBicho.TEstadoFisico.FST_LLEVANDO_ALGO:
				fVelocidad = pBicho.GetVelocidadAndar();
				break;
		}
		return fVelocidad;
	}

	// -------------------------------------------------------------------
	// Hacer NO Transferible algo de un contenedor. Lo activa o lo desactiva
	// -------------------------------------------------------------------
	static public void PonBichoDeInventarioNoTransferiblePorUso(CBicho pBichoDueno, TipoBicho TipoBichoEnInventario, bool bNoTransferible)
	{
		if (pBichoDueno != null)
		{
			CContenedor pContenedor = pBichoDueno.GetContenedor();
			if (pContenedor != null)
			{
				// Finds an item of the given type in the owner's container; if none is found,
				// nothing changes.
				CBicho pBicho = pContenedor.GetBichoDeTipo(TipoBichoEnInventario);

				if (pBicho != null)
				{
					if (bNoTransferible)
					{
						pBicho.SetNoTransferiblePorUso(true);
					}
					else
					{
						pBicho.SetNoTransferiblePorUso(false);
					}
				}
			}
		}
	}
	static public void PonBichoConcretoDeInventarioNoTransferiblePorUso(CBicho pBichoDueno, CBicho pBichoNoTransferible, bool bNoTransferible)
	{
		if (pBichoDueno != null)
		{
			CContenedor pContenedor = pBichoDueno.GetContenedor();
			if (pContenedor != null)
			{
				// The flag is changed only when this specific item is actually held in the owner's
				// container.
				TInfoBichoContenido pInfoBichoContenido = pContenedor.BuscaInfoBichoContenido(pBichoNoTransferible);
				if (pInfoBichoContenido != null)
				{
					if (bNoTransferible)
					{
						pBichoNoTransferible.SetNoTransferiblePorUso(true);
					}
					else
					{
						pBichoNoTransferible.SetNoTransferiblePorUso(false);
					}
				}
			}
		}
	}
	// -------------
	// Mundo y Giros
	// -------------
	static public TAngulo GetGiroVisorActual()
	{
		return Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetGiro();
	}
	static public TAngulo GetInclinacionVisorActual()
	{
		return Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado().GetInclinacion();
	}
	static public TAngulo GetAnguloDeTransferHermanoDeVentana(CBicho pTransfer)
	{
		// The result stays a zero angle when the transfer has no window info or no sibling.
		TAngulo angVentana = new TAngulo();
		angVentana.SetZero();
		CBicho pHermano = null;
		TInfoVentana pInfoVentana = (TInfoVentana)pTransfer.GetInfoEspecial();
		if (pInfoVentana != null && pInfoVentana.TieneHermano())
		{
			pHermano = pInfoVentana.GetHermano();
		}
		if (pHermano != null)
		{
			angVentana.CopyFrom(pHermano.GetAngulo());
		}
		return angVentana;
	}
	static public TAngulo GetAnguloDeTransferHermanoDePuerta(CBicho pTransfer)
	{
		TAngulo angPuerta = new TAngulo();
		angPuerta.SetZero();
		CBicho pHermano = null;
		TInfoPuerta pInfoPuerta = (TInfoPuerta)pTransfer.GetInfoEspecial();
		if (pInfoPuerta != null && pInfoPuerta.TieneHermano())
		{
			pHermano = pInfoPuerta.GetHermano();
		}
		if (pHermano != null)
		{
			angPuerta.CopyFrom(pHermano.GetAngulo());
		}
		return angPuerta;
	}
	static public bool GetAnguloForzadoDeVentanaSiTiene(CBicho pTransfer, ref TAngulo pAnguloForzado)
	{
		bool bDevuelve = false;
		TInfoVentana pInfoVentana = (TInfoVentana)pTransfer.GetInfoEspecial();
		// The ref angle is overwritten only when the window has a forced best camera angle;
		// otherwise the caller's value is kept.
		if (pInfoVentana != null && pInfoVentana.MejorAnguloForzado())
		{
			pAnguloForzado.CopyFrom(pInfoVentana.GetMejorAnguloCamara());
		}
		return bDevuelve;
	}
	static public bool GetAnguloForzadoDePuertaSiTiene(CBicho pTransfer, ref TAngulo pAnguloForzado)
	{
		bool bDevuelve = false;
		TInfoPuerta pInfoPuerta = (TInfoPuerta)pTransfer.GetInfoEspecial();
		// Door version: copies the forced angle and returns true when the door has one.
		if (pInfoPuerta != null && pInfoPuerta.MejorAnguloforzado())
		{
			pAnguloForzado.CopyFrom(pInfoPuerta.GetMejorAnguloCamara());
			bDevuelve = true;
		}
		return bDevuelve;
	}
	static public int GetEscenarioDestinoTransfer(CBicho pBichoTransfer)
	{
		// Only windows and doors have a destination. Other types, or a missing info, give -1.
		int iEscenario = -1;
		switch (pBichoTransfer.GetTipoBicho())
		{
			case TipoBicho.TPB_VENTANA:
				{
					TInfoVentana pInfoVentana = (TInfoVentana)pBichoTransfer.GetInfoEspecial();
					if (pInfoVentana != null)
					{
						iEscenario = pInfoVentana.GetEscenarioDestino();
					}
					break;
				}
			case TipoBicho.TPB_PUERTA:
				{
					TInfoPuerta pInfoPuerta = (TInfoPuerta)pBichoTransfer.GetInfoEspecial();
					if (pInfoPuerta != null)
					{
						iEscenario = pInfoPuerta.GetEscenarioDestino();
					}
					break;
				}
		}
		return iEscenario;
	}

	// -------
	// Listas
	// -------
	static public CLinkedListPtr<CBicho> GetListaVentanasMismoEscenario(CBicho pVentanaEseEscenario)
	{
		if (pVentanaEseEscenario != null)
		{
			// Uses the bicho's m_nEscenario. The result is null for a null bicho, a missing
			// scenario manager or a missing descriptor; the fence and door variants below behave
			// the same way.
			return GetListaVentanasEscenario(pVentanaEseEscenario.m_nEscenario);
		}
		return null;
	}
	static public CLinkedListPtr<CBicho> GetListaVentanasEscenario(int iEscenario)
	{
		if (Globals.g_pMundo.GetGestorEscenarios() != null)
		{
			CDescEscenario pDescEscenario = GetDescEscenario(iEscenario);
			if (pDescEscenario != null)
			{
				return pDescEscenario.GetListaBichosVentana();
			}
		}
		return null;
	}
	static public CLinkedListPtr<CBicho> GetListaVallasMismoEscenario(CBicho pVentanaEseEscenario)
	{
		if (pVentanaEseEscenario != null)
		{
			return GetListaVallasEscenario(pVentanaEseEscenario.m_nEscenario);
		}
		return null;
	}
	static public CLinkedListPtr<CBicho> GetListaVallasEscenario(int iEscenario)
	{
		if (Globals.g_pMundo.GetGestorEscenarios() != null)
		{
			CDescEscenario pDescEscenario = GetDescEscenario(iEscenario);
			if (pDescEscenario != null)
			{
				return pDescEscenario.GetListaBichosValla();
			}
		}
		return null;
	}
	static public CLinkedListPtr<CBicho> GetListaPuertasMismoEscenario(CBicho pPuertaEseEscenario)
	{
		if (pPuertaEseEscenario != null)
		{
			return GetListaPuertasEscenario(pPuertaEseEscenario.m_nEscenario);
		}
		return null;
	}
	static public CLinkedListPtr<CBicho> GetListaPuertasEscenario(int iEscenario)
	{
		if (Globals.g_pMundo.GetGestorEscenarios() != null)
		{
			CDescEscenario pDescEscenario = GetDescEscenario(iEscenario);
			if (pDescEscenario != null)
			{
				return pDescEscenario.GetListaBichosPuerta();
			}
		}
		return null;
	}

	static public bool TestPosicionEnMismoEscenarioQueVisorSel(TDescriptorPosicion DescPos)
	{
		CVentanaVisorMundo pVisorSelect = Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();

		// Verificar que estamos viendo un escenario cargado en la misión		
		int iEscenarioDondeEstoy = GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPos.pSector);

		// The position's scenario comes from its sector, using the parent scenario when there is
		// one. The result is false when no viewer is selected.
		return (pVisorSelect != null && pVisorSelect.GetEscenario() == iEscenarioDondeEstoy);
	}

	static public CBicho BuscarTrajeTipo(CBicho pBicho, TTipoTraje TipoTraje, int Rango = 0)
	{
		CBicho pTraje = null;

		pBicho.GetContenedor();
		CLinkedListPtr<TInfoBichoContenido> pListaBichosContenidos = pBicho.GetContenedor().GetListaBichosContenidos();
		// The shared static iterator is set over the container list here and released with End
		// after the loop.
		s_TInfoBichoContenido_Iter.Set(pListaBichosContenidos, true);
		while (!s_TInfoBichoContenido_Iter.IsAtEnd && pTraje == null)
		{
			TInfoBichoContenido pInfoBichoContenido = (TInfoBichoContenido)s_TInfoBichoContenido_Iter;

			// Returns the first generic suit whose TipoTraje and RangoTraje both match; the
			// default rank is 0. Once a match is found the loop stops.
			if (pInfoBichoContenido.pBicho.GetTipoBicho() == TipoBicho.TPB_TRAJEGENERICO && ((TInfoTraje)pInfoBichoContenido.pBicho.GetInfoEspecial()).TipoTraje == TipoTraje && ((TInfoTraje)pInfoBichoContenido.pBicho.GetInfoEspecial()).RangoTraje == Rango)
			{
				pTraje = pInfoBichoContenido.pBicho;
			}
			s_TInfoBichoContenido_Iter++;
		}

		s_TInfoBichoContenido_Iter.End();

		return pTraje;
	}

	static public bool EsBichoNarcotizable(CBicho pBicho, CBicho pBichoAComparar)
	{
		bool bEsNarcotizable = false;

		bool bVariablesOK = true;
		CBicho pBichoNarcotizante = null;
		CBicho pBichoNarcotizable = null;

		// Either argument may be the narcotics; the other one becomes the target. Two narcotics or
		// no narcotics give false.
		if (pBicho != null && pBichoAComparar != null && (pBicho != pBichoAComparar))
		{
			if (pBicho.GetTipoBicho() == TipoBicho.TPB_NARCOTICOS)
			{
				pBichoNarcotizante = pBicho;
				pBichoNarcotizable = pBichoAComparar;
			}
			else if (pBichoAComparar.GetTipoBicho() == TipoBicho.TPB_NARCOTICOS)
			{
				pBichoNarcotizante = pBichoAComparar;
				pBichoNarcotizable = pBicho;
			}

			if (pBichoNarcotizante != null && pBichoNarcotizable != null)
			{
				TInfoNarcoticos pInfoNarcoticos = (TInfoNarcoticos)pBichoNarcotizante.GetInfoEspecial();
				// With exactly one pill left and the bottle case not yet drugged, only a bottle
				// case may be the target. For example, one pill aimed at a bottle gives false,
				// while two pills aimed at a bottle give true.
				if (pInfoNarcoticos != null && pInfoNarcoticos.iNumPastillas == 1 && !pInfoNarcoticos.bCajaBotellasYaNarcotizada && pBichoNarcotizable.GetTipoBicho() != TipoBicho.TPB_CAJADEBOTELLAS)
				{
					bVariablesOK = false;
				}

				if (bVariablesOK)
				{
					switch (pBichoNarcotizable.GetTipoBicho())
					{
						case TipoBicho.TPB_CAJADEBOTELLAS:
							TInfoCajaDeBotellas pInfoCajaDeBotellas = (TInfoCajaDeBotellas)pBichoNarcotizable.GetInfoEspecial();
							// A bottle case qualifies only if it has not been drugged yet; bottles
							// and dog food always qualify once past the gate.
							if (!pInfoCajaDeBotellas.bNarcotizada)
							{
								bEsNarcotizable = true;
							}
							break;
						case TipoBicho.TPB_BOTELLA:
						case TipoBicho.TPB_COMIDA_PERRO:
							bEsNarcotizable = true;
							break;
					}
				}
			}
		}
		return bEsNarcotizable;
	}

	static public bool PosicionVisibleDesdeObservador(TDescriptorPosicion DescPos, TAngulo AngGiro, TAngulo AngInclinacion)
	{
		CMapa pMapa = DescPos.pSector != null ? DescPos.pSector.GetMapa() : null;
		// False when the position has no sector, and so no map; otherwise the map traces
		// visibility from the observer at the given yaw and tilt.
		return (pMapa != null && pMapa.TraceLineVisibleHastaObservador(DescPos.Posicion, AngGiro, AngInclinacion, DescPos.pSector));
	}
	static public bool CentraVisorEnPosicionYendo(TDescriptorPosicion DescPos, TAngulo AngGiro, TAngulo AngInclinacion)
	{
		CGestorVentanasVisor pGestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();

		// Three tests in short-circuit order: same scenario as the selected viewer, the viewer
		// manager Contains the point, and the point is visible from the observer.
		bool bExito = (TestPosicionEnMismoEscenarioQueVisorSel(DescPos) && pGestorVentanasVisor.Contains(DescPos.Posicion) && PosicionVisibleDesdeObservador(DescPos, AngGiro, AngInclinacion));
		if (bExito)
		{
			CVentanaVisorMundo pVisor = pGestorVentanasVisor.GetVisorMundoSeleccionado();
			TVector2 vRef = new TVector2();
			pVisor.GetTransformacionMundo().MundoAMapa(ref vRef, DescPos.Posicion);

			// The viewer moves to the point only when VentanaDramaticaTapa reports it covered, yet
			// the method reports success whether or not it moved.
			if (VentanaDramaticaTapa(vRef))
			{
				pGestorVentanasVisor.VisorVeAPunto(vRef);
			}
		}
		return bExito;
	}
	static public bool AliadoPuedeRecibirOrdenesEstandoEnMultiseleccion(CBicho pBicho)
	{

		bool bPuede = true;

		TInfoAliado pInfoAliado = pBicho.GetInfoAliado();
		if (pInfoAliado != null)
		{
			// Any of these general flags (256, 512, 1024, 2048 or the top bit) blocks orders
			// during multi-selection; a character with no ally info is blocked too.
			if (pInfoAliado.FlagsGenerales.IsSet(256u) || pInfoAliado.FlagsGenerales.IsSet(512u) || pInfoAliado.FlagsGenerales.IsSet(1024u) || pInfoAliado.FlagsGenerales.IsSet(2048u) || pInfoAliado.FlagsGenerales.IsSet(2147483648u))
			{
				bPuede = false;
			}
		}
		else
		{
			bPuede = false;
		}
				
		return bPuede;
	}
	static public void GestionaCamaraAlAsomarseBuceando(TDescriptorPosicion DescPosOrig, TDescriptorPosicion DescPosDest, TAngulo AngDest)
	{
		// The current viewer yaw is the starting angle of the camera transition.
		TAngulo pAngOrigen = GetGiroVisorActual();
		TransicionCamara(DescPosOrig, DescPosDest, pAngOrigen, AngDest, null, true, true, false);
	}

	static public void GestionaCamaraAlDesasomarseBuceando(TDescriptorPosicion DescPosOrig, TDescriptorPosicion DescPosDest, TAngulo AngDest)
	{
		// Leaving the dive uses exactly the same transition as leaning out.
		GestionaCamaraAlAsomarseBuceando(DescPosOrig, DescPosDest, AngDest);
	}
	static public bool CentraVisorEnPosicion(TDescriptorPosicion DescPosAnterior, TDescriptorPosicion DescPosACentrar, TAngulo AngGiro, TAngulo AngInclinacion, bool bProgresivamente = true, bool bFuerza = false)
	{
		bool bCentrado = false;

		if (bProgresivamente)
		{
			bCentrado = CentraVisorEnPosicionProgresivamente(DescPosAnterior, DescPosACentrar, AngGiro, AngInclinacion);
		}
		// The immediate path runs when centring is not progressive, or when progressive centring
		// failed and bFuerza is set. For example, progressive failing with bFuerza false returns
		// false without moving the view.
		if (!bProgresivamente || (!bCentrado && bFuerza))
		{
			bCentrado = PosicionVisibleDesdeObservador(DescPosACentrar, AngGiro, AngInclinacion);
			// With bFuerza the view centres even on a position that is not visible, and the method
			// returns true.
			if (bCentrado || bFuerza)
			{
				Globals.g_pJuego.GetGestorVentanasVisor().CentraEnMundo(
					DescPosACentrar.Posicion
					, GetEscenarioAPartirDeSectorYCogePadreSiLoTiene(DescPosACentrar.pSector)
					, AngGiro.GetGrados(), AngInclinacion.GetGrados()
				);
			}
		}
		return (bCentrado || bFuerza);
	}
	static public bool BichoEsAliado(CBicho pBicho)
	{
		bool bEsAliado = false;
		IdAliado.Val eIdAliado = IdAliado.GetIdAliadoPorBicho(pBicho);
		// Relies on enum order: every id from ID_COMANDO to ID_WHISKY inclusive counts as an ally.
		if (eIdAliado >= IdAliado.Val.ID_COMANDO && eIdAliado <= IdAliado.Val.ID_WHISKY)
		{
			bEsAliado = true;
		}
		return bEsAliado;
	}

	static public bool WhiskyDentroRangoControl(CBicho pWhisky)
	{
		TInfoAliado pInfoAliadoWhisky = pWhisky.GetInfoAliado();
		bool bRangoControl = false;
		if (pInfoAliadoWhisky != null && pInfoAliadoWhisky.pDuenoWhisky != null)
		{
			if (pWhisky.m_nEscenario == pInfoAliadoWhisky.pDuenoWhisky.m_nEscenario)
			{
				// Same scenario as the owner, and Dist2Vector to the owner at most 90000; exactly
				// 90000 still counts as in range.
				if (GlobalMembers.Dist2Vector(pWhisky.GetPos(), pInfoAliadoWhisky.pDuenoWhisky.GetPos()) <= 90000f)
				{
					bRangoControl = true;
				}
			}
		}
		return bRangoControl;
	}

	static public bool BichoEstaDelanteDeBicho(CBicho pBichoDelante, CBicho pBichoReferencia)
	{
		TAngulo pAngulo = new TAngulo();
		TVector3 pVectorSobreBichoRef = new TVector3();
		// Both positions are brought into one scenario by trying, in order: real against real, the
		// front bicho's dummy, the reference's dummy, then both dummies. If no pair shares a
		// scenario the result is false.
		if (pBichoDelante.m_nEscenario == pBichoReferencia.m_nEscenario)
		{
			GlobalMembers.SubVector(ref pVectorSobreBichoRef, pBichoDelante.GetPos(), pBichoReferencia.GetPos());
		}
		else if (pBichoDelante.GetDummy() != null && pBichoDelante.GetDummy().GetEscenario() == pBichoReferencia.m_nEscenario)
		{
			GlobalMembers.SubVector(ref pVectorSobreBichoRef, pBichoDelante.GetDummy().GetPos(), pBichoReferencia.GetPos());
		}
		else if (pBichoReferencia.GetDummy() != null && pBichoDelante.m_nEscenario == pBichoReferencia.GetDummy().GetEscenario())
		{
			GlobalMembers.SubVector(ref pVectorSobreBichoRef, pBichoDelante.GetPos(), pBichoReferencia.GetDummy().GetPos());
		}
		else if (pBichoDelante.GetDummy() != null && pBichoReferencia.GetDummy() != null && pBichoDelante.GetDummy().GetEscenario() == pBichoReferencia.GetDummy().GetEscenario())
		{
			GlobalMembers.SubVector(ref pVectorSobreBichoRef, pBichoDelante.GetDummy().GetPos(), pBichoReferencia.GetDummy().GetPos());
		}
		else
		{
			return false;
		}

		// The x/y direction from the reference to the other bicho counts as "in front" when its
		// angular distance from the reference's facing is less than TAngulo.c_90_Ang.
		pAngulo.SetFromVector(pVectorSobreBichoRef.x, pVectorSobreBichoRef.y);
		return pAngulo.GetDistancia(pBichoReferencia.GetAngulo()).EsMenorQue(TAngulo.c_90_Ang);
	}

	static public bool GetHayAlgunBichoControlableEnEscenario(int iEscenario)
	{
		bool bHayAlgunBichoControlableEnEscenario = false;
		// Checks every ally id from ID_COMANDO up to ID_CANTIDAD, skipping ID_CAMALEON, and stops
		// at the first ally found in the scenario.
		for (int i = (int)IdAliado.Val.ID_COMANDO; i < (int)IdAliado.Val.ID_CANTIDAD && bHayAlgunBichoControlableEnEscenario == false; i++)
		{
			if (i != (int)IdAliado.Val.ID_CAMALEON)
			{
				CBicho pAliado = IdAliado.GetPunteroAliadoPorId((IdAliado.Val)i);
				bHayAlgunBichoControlableEnEscenario = (pAliado != null && iEscenario == pAliado.m_nEscenario);
			}
		}

		// Then checks the raw crowd array up to Cuenta(). Crowd members count only when their
		// cursor flags have bit 128 set and they are in the scenario.
		CBicho[] pListaChusmas = Globals.g_pMundo.GetListaChusmas().m_paElementos;
		int iNumChusmas = Globals.g_pMundo.GetListaChusmas().Cuenta();
		for (int i = 0; i < iNumChusmas && bHayAlgunBichoControlableEnEscenario == false; i++)
		{
			CBicho pChusma = pListaChusmas[i];
			bHayAlgunBichoControlableEnEscenario = (pChusma != null && pChusma.GetFlagsCursor().IsSet(128u) && iEscenario == pChusma.m_nEscenario);
		}
		return bHayAlgunBichoControlableEnEscenario;
	}

}
