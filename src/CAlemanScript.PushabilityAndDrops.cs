/*
 * Decides, from the current AI state, whether the creature (m_pBicho) may be pushed aside, and
 * adds two helpers: a line-of-sight test for grenade throws and a routine that empties the
 * creature's inventory. ActualizaApartable reads the global state (m_EstadoGl) and the substate
 * that goes with it (m_SubEstadoIn or m_SubEstadoSc), and writes only through
 * m_pBicho.SetApartable. TraceLineEspecialGranadero first tries a straight sight line and then a
 * raised two-segment arc. SueltaObjetosImportantes takes each item out of the container through
 * one of two inventory calls, chosen by item type.
 */
using UnityEngine;

public partial class CAlemanScript : CCompor
{
	/// <summary>
	/// Each listed substate maps to a fixed flag through a nested switch. An unlisted independent
	/// substate reaches an empty default, and the script switch has no default at all, so in those
	/// cases the flag set on an earlier call stays as it was.
	/// </summary>
	private void ActualizaApartable()
	{
		// esceanrio general donde un bicho tendra control o lo perdera
		switch(m_EstadoGl)
		{
			// In this group, walking, searching and looking-around substates mostly set true, and
			// facing, staring, talking and animation substates mostly set false. Some cases break
			// this pattern and are noted below.
			case TEstadoGlobal.STG_INDEPENDIENTE:
				// subestadoIndependiente
				switch(m_SubEstadoIn)
				{
					// cosas así menos importantes que desde d0 el bicho
					// no tenga que cambiar su comportamiento
						case TSubEstadoIndep.SSTI_NULO:
						// The empty substate allows pushing, the same as the empty script substate
						// and any unknown global state.
						m_pBicho.SetApartable(true);
						break;
				// cosas en mitad de carrera a las que nunca se les da take over
				// discretos
					case TSubEstadoIndep.SSTI_DIS_ENCARANDO:
						// Most *_ENCARANDO (facing) substates set false. The exceptions are
						// SSTI_AES_ENCARANDO and SSTI_DIS_BUSCANDOFALLADO_ENCARANDO, which set
						// true.
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_DIS_BUSCANDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIS_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIS_SIGUIENDO_PISTA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIS_DISPARANDO:
						m_pBicho.SetApartable(true);
						break;

					case TSubEstadoIndep.SSTI_DIS_YENDO_A_TRANSFER:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIS_APUNTANDO_FIJO:
						m_pBicho.SetApartable(true);
						break;
					// The name contains ENCARANDO, but this case sets true because it belongs to
					// the failed-search branch, not the plain facing step.
					case TSubEstadoIndep.SSTI_DIS_BUSCANDOFALLADO_ENCARANDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIS_BUSCANDO_SIGUIENDO_ZONA_PERDIDA:
						m_pBicho.SetApartable(true);
						break;
					//quietos
					case TSubEstadoIndep.SSTI_DIQ_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_DIQ_MIRANDO_FIJO:
						m_pBicho.SetApartable(true);
						break;					
					case TSubEstadoIndep.SSTI_DIQ_DISPARANDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIQ_SALIENDO_DE_VENTANA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIQ_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;	

					// discretosConFusil----------------------------------------
					case TSubEstadoIndep.SSTI_DIF_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_DIF_MIRANDO_FIJO:						
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIF_DISPARANDO:						
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIF_SALIENDO_DE_VENTANA:						
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA:						
						m_pBicho.SetApartable(true);
						break;
					// discretosConMetralleta-------------------------------------		
					case TSubEstadoIndep.SSTI_DIM_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_DIM_DISPARADOR:
						m_pBicho.SetApartable(true);
						break;
					// AlertadosTargetAbs---------------------------------------
					// aparece mucho
					case TSubEstadoIndep.SSTI_ATA_YENDO_HASTA_ALEMAN_ATONTADO:
						m_pBicho.SetApartable(true);
						break;					
					case TSubEstadoIndep.SSTI_ATA_ESPERANDO_JUNTO_ALEMAN_ATONTADO:
						m_pBicho.SetApartable(true);
						break;
					// AlertadosVecesTarget-----------------------------------
						// aparece mucho
					case TSubEstadoIndep.SSTI_ATV_YENDO_HASTA_CADAVER:
						m_pBicho.SetApartable(true);
						break;
					// While looking at the dead body, the flag is false. Walking to the body and
					// the look-around that follows both set true.
					case TSubEstadoIndep.SSTI_ATV_MIRANDO_MUERTO:
						m_pBicho.SetApartable(false);
						break;
					// aparece mucho
					case TSubEstadoIndep.SSTI_ATV_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// AlertadosCadaverTarget-------------------------------------
					// aparece mucho mientras no empiece a mirar alredZ
					case TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_PX:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_CADAVER:
						m_pBicho.SetApartable(true);
						break;
					// The same lock applies when the corpse-target group reaches its
					// looking-at-corpse step. The approach, look-around, alarm and walk-to-killer
					// steps remain true.
					case TSubEstadoIndep.SSTI_ATC_MIRANDO_CADAVER:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ATC_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// en este prehacen ciertas cosas antes de disparar
					case TSubEstadoIndep.SSTI_ATC_DANDO_ALARMA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATC_YENDO_HASTA_ASESINO:
						m_pBicho.SetApartable(true);
						break;
					// AvisadosUnoEnemigoEn-------------------------------------
					case TSubEstadoIndep.SSTI_AEA_YENDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AEA_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					
					// FugitivosGeneralPerdiendoEnemigo-------------------------
					case TSubEstadoIndep.SSTI_FGP_YENDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_FGP_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// GranaderosAtacanVehiculo---------------------------------
					case TSubEstadoIndep.SSTI_GAV_YENDO:
						m_pBicho.SetApartable(true);
						break;
					// In the vehicle-attack grenade group, the throw and the wait after it are
					// false. Approach, look-around and the finishing step are true.
					case TSubEstadoIndep.SSTI_GAV_LANZANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_GAV_ESPERA_TRAS_LANZAR:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_GAV_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_GAV_REMATA_FAENA:
						m_pBicho.SetApartable(true);
						break;
					// GranaderosAtacanGeneral----------------------------------
					case TSubEstadoIndep.SSTI_GAG_YENDO:
						m_pBicho.SetApartable(true);
						break;

					// The general grenade group locks three steps: the throw, the throw at a
					// position, and the wait after throwing.
					case TSubEstadoIndep.SSTI_GAG_LANZANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_GAG_LANZANDO_POS:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_GAG_ESPERA_TRAS_LANZAR:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_GAG_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// GranaderosAtacanGeneralPerdiendoTarget-------------------
					case TSubEstadoIndep.SSTI_GAPDP_YENDO:
						m_pBicho.SetApartable(true);
						break;
					// Unlike the other two grenade groups, the losing-target variant sets true
					// even while throwing and waiting after the throw.
					case TSubEstadoIndep.SSTI_GAPDP_LANZANDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_GAPDP_ESPERA_TRAS_LANZAR:
						m_pBicho.SetApartable(true);
						break;
					// AlertadosHabitacular
					case TSubEstadoIndep.SSTI_ATH_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;					
					case TSubEstadoIndep.SSTI_ATH_DISPARANDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATH_BUSCANDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATH_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// AlertadosVecesHabitaculo
					case TSubEstadoIndep.SSTI_AHV_YENDO_HASTA_HAB:
						m_pBicho.SetApartable(true);
						break;
					// Examining the cabin (AHV) is the only false step in its group.
					case TSubEstadoIndep.SSTI_AHV_EXAMINANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_AHV_MIRANDO_ALREDEDOR_HAB:
						m_pBicho.SetApartable(true);
						break;

					// AlertadosTargetUltimaPisada
					// aparece bastante, aunque en ML son más vecesTarget
					case TSubEstadoIndep.SSTI_ATP_YENDO_HASTA_PISADA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATP_MIRANDO_LADOS:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATP_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ATP_BUSCANDO:
						m_pBicho.SetApartable(true);
						break;
					// AlertadosYaNoSilencioso---------------------------------
					case TSubEstadoIndep.SSTI_AYS_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_AYS_YENDO_HASTA_SONIDO:
						m_pBicho.SetApartable(true);
						break;
					// In the no-longer-silent group, facing and staring are false, and moving to
					// the sound and glancing sideways are true.
					case TSubEstadoIndep.SSTI_AYS_MIRANDO_FIJO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_AYS_MIRANDO_LADOS:
						m_pBicho.SetApartable(true);
						break;
					
					// AlemanEnemigoSilencioso----------------------------------
					// no merece la pena da TakeOver
					case TSubEstadoIndep.SSTI_AES_ENCARANDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AES_MIRANDO_FIJO:
						m_pBicho.SetApartable(true);
						break;

					// AlemanSenuelo--------------------------------------------
					case TSubEstadoIndep.SSTI_ASE_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ASE_YENDO_HASTA_SENUELO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ASE_MIRANDO_FIJAMENTE:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ASE_BUSCANDO_SENUELO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ASE_ROMPIENDO_SENUELO:
						m_pBicho.SetApartable(false);
						break;

					// AlemanNinosInvisibles------------------------------------
					case TSubEstadoIndep.SSTI_ANI_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ANI_ESCUCHANDO_CHIVATAZO_DE_NINO:
						m_pBicho.SetApartable(false);
						break;

					// AlemanNinosVisibles--------------------------------------
					case TSubEstadoIndep.SSTI_ANV_YENDO_HASTA_NINO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ANV_ECHANDO_CHARLA:
						m_pBicho.SetApartable(false);
						break;
					// AlemanMisionero------------------------------------------
					case TSubEstadoIndep.SSTI_ATM_YENDO_HASTA_MISIONERO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATM_ECHANDO_CHARLA:
						m_pBicho.SetApartable(false);
						break;
					// AlertadosTargetExplosion---------------------------------
					case TSubEstadoIndep.SSTI_ATE_YENDO_HASTA_EXPLOSION:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATE_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATE_MIRANDO_FIJO:
						m_pBicho.SetApartable(false);
						break;
					// AlertadosTargetDisparo-----------------------------------
					case TSubEstadoIndep.SSTI_ATD_YENDO_HASTA_SONIDO_DISPARO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATD_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATD_MIRANDO_FIJO:
						m_pBicho.SetApartable(false);
						break;

					// DiscretosConVigilantes-----------------------------------
					case TSubEstadoIndep.SSTI_DIV_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_DIV_MIRANDO_FIJO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_DIV_DISPARANDO:
						m_pBicho.SetApartable(true);
						break;
					// AlertadosTargetVigilante---------------------------------
					case TSubEstadoIndep.SSTI_ATD_FIJANDO_VISTA_EN_PERRO:
						m_pBicho.SetApartable(true);
						break;

					// AlertadosTargetTabaco------------------------------------
					case TSubEstadoIndep.SSTI_ATT_YENDO_HASTA_TABACO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATT_MIRANDO_FIJO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ATT_COGIENDO_TABACO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ATT_FUMA_PITILLO:
						m_pBicho.SetApartable(false);
						break;
					// AlertadosVigilanciaArtillero-----------------------------
					case TSubEstadoIndep.SSTI_AVC_ARTILLERO_YENDO_A_CANON:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AVC_ARTILLERO_GIRANDO_CANON:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AVC_ARTILLERO_ENTRANDO_EN_CANON:
						m_pBicho.SetApartable(true);
						break;
						// estos tres discretos
					case TSubEstadoIndep.SSTI_CAE_YENDO_A_ARMA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_CAE_HACIENDO_NADA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_CAE_ENCARANDO_ENEMIGO:
						m_pBicho.SetApartable(false);
						break;
					// alertaArma
					case TSubEstadoIndep.SSTI_CAE_DISPARANDO:
						m_pBicho.SetApartable(true);
						break;
					// After firing, the wait is locked, while the firing itself is not. Turning
					// back to the initial angle and turning toward a sound are also false.
					case TSubEstadoIndep.SSTI_CAE_ESPERANDO_TRAS_DISPARO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_CAE_BUSCANDO_ENEMIGO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_ANGULO_INICIAL:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_CAE_GIRANDO_HACIA_SONIDO:
					// cuando encara el sonido
						m_pBicho.SetApartable(false);
						break;
					// irAPuntoImportante-----------------------------------------
					case TSubEstadoIndep.SSTI_AIP_YENDO_A_PUNTO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AIP_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// alemanDormido--------------------------------------------
					case TSubEstadoIndep.SSTI_ADD_IR_A_LA_CAMA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ADD_DURMIENDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ADD_DESPERTANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ADD_YENDO_ORIGEN_SONIDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ADD_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// alemanEventoFijaVista------------------------------------
					case TSubEstadoIndep.SSTI_AEF_FIJA_VISTA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AEF_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// alemanDisparadoVeneno------------------------------------
					case TSubEstadoIndep.SSTI_DDV_ALELADO_CORTO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_DDV_CAE_ATONTADO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_DDV_SE_MUERE:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_DDV_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// alemanTelefonista----------------------------------------
					case TSubEstadoIndep.SSTI_CET_YENDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_CET_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_CET_DESCOLGANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_CET_ESPERA_JUNTO_TELEFONO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_CET_COLGANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_CET_IR_PUNTO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_CET_ESPERA_FIN:
						m_pBicho.SetApartable(false);
						break;
					// alemanCogedorBotella-------------------------------------
					case TSubEstadoIndep.SSTI_CBT_YENDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_CBT_ESPERA_JUNTO_BOTELLA:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_CBT_COGIENDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_CBT_PIMPLANDO:
						m_pBicho.SetApartable(false);
						break;
					// ataqueAquila---------------------------------------------
					case TSubEstadoIndep.SSTI_AAL_MAMONEO_INICIAL:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AAL_ACERCAMIENTO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AAL_ATACA:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_AAL_BUSCA_TARGET:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AAL_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_AAL_MIRANDO_FIJO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_AAL_DANDO_ALARMA:
						m_pBicho.SetApartable(false);
						break;
					// alemanTraganiquel--------------------------------
					case TSubEstadoIndep.SSTI_ATG_YENDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATG_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// alemanTelefonistaMaquina-----------------------------
					case TSubEstadoIndep.SSTI_ATM_DANDO_ALARMA:
						m_pBicho.SetApartable(true);
						break;
					// Waiting is the only locked step of the telefonista-maquina group.
					case TSubEstadoIndep.SSTI_ATM_ESPERANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoIndep.SSTI_ATM_YENDO_A_PUNTO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATM_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// alemanDandoAlarmaTarget---------------------------------
					case TSubEstadoIndep.SSTI_DANDO_ALARMA_TARGET:
						m_pBicho.SetApartable(true);
						break;
					// alemanTiendaFarmacia------------------------------------
					case TSubEstadoIndep.SSTI_ATF_YENDO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATF_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATF_AGACHANDOSE:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoIndep.SSTI_ATF_DANDO_ALARMA:
						m_pBicho.SetApartable(true);
						break;
					// alemanDisculpasVaEnfrente--------------------------------
					case TSubEstadoIndep.SSTI_ENCOGIENDO_HOMBROS:
						m_pBicho.SetApartable(true);
						break;
					// Unlisted independent substates do nothing here, so the value from the last
					// call that matched a case is kept.
					default:
						break;
				}
				break;
			case TEstadoGlobal.STG_SCRIPT:
				// Same scheme for script-driven states, keyed by m_SubEstadoSc instead of
				// m_SubEstadoIn.
				switch(m_SubEstadoSc)
				{
					case TSubEstadoScript.SSTS_NULO:
						m_pBicho.SetApartable(true);
						break;
				//	discretosChivato-----------------------------------------
					case TSubEstadoScript.SSTS_DIP_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoScript.SSTS_DIP_DISPARADOR:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_DIP_ENFUNDANDO :
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoScript.SSTS_DIP_ASOMANDOSE:
						m_pBicho.SetApartable(false);
						break;
					// estado importante irAVentana
					case TSubEstadoScript.SSTS_APO_YENDO_A_VENTANA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_APO_ENCARANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoScript.SSTS_APO_ANIMACION:
						m_pBicho.SetApartable(false);
						break;
					//	scriptalemanVigilanData-----------------------------------------
					case TSubEstadoScript.SSTS_VIZ_VIGILANDO :
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_VIZ_ESPERANDO_ENTRE_DISP :
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_VIZ_ENFUNDANDO :
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_VIZ_DISPARANDO :
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_VIZ_DESENFUNDANDO :
						m_pBicho.SetApartable(true);
						break;

					//alemanCamareroLimpiando----------------------------------
					case TSubEstadoScript.SSTS_CAL_CORTANDO:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoScript.SSTS_CAL_ENGANCHADO_ESPERANDO:
						m_pBicho.SetApartable(false);
						break;
					
					// alemanSabotaTabernaBeber------------------------------
					case TSubEstadoScript.SSTS_SAB_IR_A_LA_CAMA:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_SAB_SENTANDOSE:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoScript.SSTS_SAB_BEBIENDO:
						m_pBicho.SetApartable(false);
						break;
					// The drugged step sets true, even though sitting down, drinking and getting
					// up around it are false.
					case TSubEstadoScript.SSTS_SAB_NARCOTIZADO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_SAB_LEVANTANDOSE:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoScript.SSTS_SAB_YENDO_ORIGEN_EVENTO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_SAB_MIRANDO_ALREDEDOR:
						m_pBicho.SetApartable(true);
						break;
					// alemanEventosHabitaculares------------------------------
					case TSubEstadoScript.SSTS_EEH_IR_AL_HABITACULO:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_EEH_DENTRO:
						m_pBicho.SetApartable(true);
						break;
					// alemanPostAnimCochina------------------------------------
					case TSubEstadoScript.SSTS_PAC_INIT:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_PAC_DECIDE_VECES:
						m_pBicho.SetApartable(true);
						break;
					case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION1:
						m_pBicho.SetApartable(false);
						break;
					case TSubEstadoScript.SSTS_PAC_PONIENDO_ANIMACION2:
						m_pBicho.SetApartable(false);
						break;					
					case TSubEstadoScript.SSTS_PAC_FIN:
						m_pBicho.SetApartable(true);
						break;					
				}

			// This switch has no default, so an unlisted script substate keeps the previous flag.
			break;	
			// Any global state other than independent or script makes the creature pushable.
			default:
				m_pBicho.SetApartable(true);
				break;
		}
	}

	/// <summary>
	/// Returns true when the creature can see DescPos, either along a straight line or over an arc
	/// through a raised midpoint. A point in another scenario, or one that is too far away, counts
	/// as not visible without any trace being cast.
	/// </summary>
	private bool TraceLineEspecialGranadero(TDescriptorPosicion DescPos)
	{
		// Stays false unless a trace below succeeds, so the scenario and distance checks alone
		// make the method return false.
		bool hayvis = false;
		// Both points must share a scenario index, and Dist2DescPos must be under 900*900 =
		// 810000. The limit is squared here, so it works against a squared-distance value.
		if( m_pBicho.m_nEscenario == DescPos.pSector.GetIndiceEscenario() &&
			Misc.Dist2DescPos(m_pBicho.GetpDescPos(), DescPos) < 900.0f*900.0f)
		{						
			// The trace starts from the creature's own descriptor, with z raised by the height of
			// its collision volume. The ray is cast from that height rather than from the base
			// position.
			TDescriptorPosicion PosIniTrace = new TDescriptorPosicion();
			PosIniTrace.CopyFrom(m_pBicho.GetpDescPos());
			PosIniTrace.Posicion.z += m_pBicho.GetVolColision().GetAltura();
			hayvis = PosIniTrace.pSector.GetMapa().TraceLineVisible(
				PosIniTrace.Posicion,
				DescPos.Posicion,
				PosIniTrace.pSector);
			
			// If the straight line is blocked, a second test checks a lobbed path that goes over
			// the obstacle.
			if(!hayvis)
			{
				// The midpoint is the average of the two ends, lifted 200 units. Example: a start
				// at (0,0,180) and a target at (400,0,0) give (200,0,290).
				TVector3 puntomedio = new TVector3(
					(PosIniTrace.Posicion.x+DescPos.Posicion.x)*0.5f,
					(PosIniTrace.Posicion.y+DescPos.Posicion.y)*0.5f,
					(PosIniTrace.Posicion.z+DescPos.Posicion.z)*0.5f + 200.0f);

				// Both halves must be clear. The first half is cast from the start in the
				// creature's sector, the second from the target toward the midpoint in the
				// target's own sector, and && skips the second trace if the first fails.
				hayvis = 	PosIniTrace.pSector.GetMapa().TraceLineVisible(
								PosIniTrace.Posicion,
								puntomedio,
								PosIniTrace.pSector) &&
							PosIniTrace.pSector.GetMapa().TraceLineVisible(
								DescPos.Posicion, 
								puntomedio,
								DescPos.pSector);
			}
		}
		return hayvis;
	}

	/// <summary>
	/// Empties the creature's inventory item by item, at the creature's position or at the position
	/// of the object it is inside. Limited-ammo weapons, uniforms and bazookas are removed without
	/// being put back into the world, and every other item is placed at that position.
	/// </summary>
	private void SueltaObjetosImportantes()
	{
		// sueltas cualquier cosa relevante que pudiera llevar tipo
		// - Armas con munschungo o granadas
		// - Trajes chungos
		// el cadaver pa sus cosas
		TDescriptorPosicion descpos = new TDescriptorPosicion();
		// The descriptor starts null and only receives a sector from one of the two sources below.
		descpos.DP_NULL();
		// The creature's own sector is used first. If it has none, the descriptor of the object
		// returned by GetBichoHabitaculoEnElQueEsta is used instead.
		if(m_pBicho.GetpDescPos().pSector != null)
			descpos.CopyFrom(m_pBicho.GetpDescPos());
		else if(m_pBicho.GetBichoHabitaculoEnElQueEsta() != null)
			descpos.CopyFrom(m_pBicho.GetBichoHabitaculoEnElQueEsta().GetpDescPos());

		// If neither source gives a sector, the method does nothing and the inventory is left as
		// it was.
		if(descpos.pSector != null)
		{
			// The loop always works on the container's first entry and fetches it again after each
			// removal.
			CBicho tbic = m_pBicho.GetContenedor().GetPrimerBicho();

			while(tbic != null)
			{
				// Every branch of the switch below overwrites this initial value.
				bool issueltador = true;

				switch(tbic.GetTipoBicho())
				{
					// These weapon and grenade types are sorted by Misc.EsArmaConMunicionLimitada,
					// so limited and unlimited ammo take different removal paths.
					case TipoBicho.TPB_PISTOLA:
					case TipoBicho.TPB_RIFLE:
					case TipoBicho.TPB_RIFLEFRANCO:
					case TipoBicho.TPB_METRALLETA:						
					case TipoBicho.TPB_ARPON:
					case TipoBicho.TPB_GRANADA_GRANADERO:
						issueltador=	Misc.EsArmaConMunicionLimitada(tbic);
									break;

					// Generic suits take the first path only when Misc.EsUniforme accepts them.
					case TipoBicho.TPB_TRAJEGENERICO:
						issueltador=	Misc.EsUniforme(tbic);
						break;
					
					// A bazooka always takes the first removal path.
					case TipoBicho.TPB_BAZOOKA:
						issueltador = true;
						break;
					// Every other type is placed in the world at descpos.
					default:
						issueltador = false;
						break;
				}

				// True removes the item through SacaDeInventarioSinInsertarEnMundo. False uses
				// SacaDeInventarioEnPos with descpos's position and sector, plus that sector's
				// scenario index.
				if(issueltador)
				{
					m_pBicho.SacaDeInventarioSinInsertarEnMundo(tbic);
				}
				else
					m_pBicho.SacaDeInventarioEnPos(
						tbic,
						descpos.Posicion,
						descpos.pSector,descpos.pSector.GetIndiceEscenario());
				// The loop ends only when the first entry comes back null. Each pass therefore
				// depends on both removal calls taking tbic out of the container.
				tbic = m_pBicho.GetContenedor().GetPrimerBicho();				
			}
		}		
	}
}
