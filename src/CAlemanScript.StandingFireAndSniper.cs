/*
 * Runs two shooting behaviours as per-tick state machines: standing fire and sniper fire. It also
 * runs a swaying torch. Each Run_ method reads the pending sense event and lets an event handler
 * decide whether normal execution continues. It then dispatches on m_SubEstadoIn to a SubRun_
 * method, which polls the movement, weapon or watcher manager and moves to the next sub-state once
 * that manager reports it has finished. Sniper PonEnSubEstado_ methods first undo the current
 * sub-state through AlSalirDelSubEstadoActual_In_DisparandoFrancotirador and then start the new
 * action. m_TargetVistoInDIQ, m_iTimerInDIQ and the holster and kneel flags are shared by both
 * behaviours.
 */
using System;
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;
using Math = System.Math;



public partial class CAlemanScript : CCompor
{

/////////////////////////////////////////////////////////////////
//// In_DisparandoQuieto_ ///////////////////////////////////////

private void Run_In_DisparandoQuieto()
{
	//// Tratamiento de eventos
	////////////////////////////
	m_pSentidos.TestHayEventoInteres();
	m_pSentidos.GetEventoInteres(true);
	////
	bool bContinuaNormal = true;					// Continúa la ejecución normal (o se ha cambiado de sub-estado, ...)
	// Starts true so the event handler always runs; the handler receives both flags by reference
	// and may rewrite them before the normal-execution checks below.
	bool bQuedaEventoPorProcesar = true;			// Queda evento por procesar (o se ha tratado para ignorar)
	if (bQuedaEventoPorProcesar) ProcesaEventos_In_DisparandoQuieto(ref bContinuaNormal, ref bQuedaEventoPorProcesar);


	//// Ejecución normal
	/////////////////////
	// Si hay disparador (sigue en la misma animación) no miro si sucede otra cosa
	if (bQuedaEventoPorProcesar && !m_pDisparador.EstaEjecutando()) bContinuaNormal = !TestSucedeAlgoEnVigilancia(false);

	//
	if(bContinuaNormal)
	switch( m_SubEstadoIn )
	{
		// Sub-states with no case here, SSTI_NULO among them, do nothing on this tick.
		case TSubEstadoIndep.SSTI_DIQ_ENCARANDO:				SubRun_In_DisparandoQuieto_Encarando();               break;
		case TSubEstadoIndep.SSTI_DIQ_DISPARANDO:				SubRun_In_DisparandoQuieto_Disparando();              break;
		case TSubEstadoIndep.SSTI_DIQ_SALIENDO_DE_VENTANA:		SubRun_In_DisparandoQuieto_SaliendoDeVentana();       break;
		case TSubEstadoIndep.SSTI_DIQ_MIRANDO_FIJO:				SubRun_In_DisparandoQuieto_MirandoFijo();             break;
		case TSubEstadoIndep.SSTI_DIQ_MIRANDO_ALREDEDOR:		SubRun_In_DisparandoQuieto_MirandoAlrededor();        break;
	}


} // Run_In_DisparandoQuieto()





/// <summary>
/// Works in two phases. While m_bEnfundandoArma is set, it waits for the weapon manager to finish
/// holstering and then requests the normal posture. After that, it waits for the movement manager
/// to finish that posture change before going to Encarando. The empty branches are the waiting
/// ticks.
/// </summary>
private void SubRun_In_DisparandoQuieto_SaliendoDeVentana()
{
	if(m_bEnfundandoArma)
	{
		CGestorDisparador.TEstado EstD = m_pDisparador.GetEstado();
		if(EstD == CGestorDisparador.TEstado.ST_EJEC_ENFUNDA)
		{
		}
		else if(EstD == CGestorDisparador.TEstado.ST_CUMP_ENFUNDA)
		{
			// The posture change is requested only after the holster completes. Clearing the flag
			// makes the next ticks poll the movement manager for this posture change.
			m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
			m_bEnfundandoArma = false;
		}
	}
	else
	{
		CGestorMovimiento.TEstadoEjec EstM = m_pGMov.GetEstado();
		if(EstM == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
		}
		else if(EstM == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			PonEnSubEstado_In_DisparandoQuieto_Encarando();
		}
	}

} // SubRun_In_DisparandoQuieto_SaliendoDeVentana()



/// <summary>
/// While kneeling, it waits for the kneel movement and then either fixes the view on the target or
/// returns to the script. Otherwise it waits until the watcher reports executing or done. It then
/// shoots a target that is seen and alive, and stares at one that is unseen or dead.
/// </summary>
private void SubRun_In_DisparandoQuieto_Encarando()
{
	if(m_bArrodillandoseInDIQ)
	{
		CGestorMovimiento.TEstadoEjec EstM = m_pGMov.GetEstado();
		if(EstM == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
		}
		else if(EstM == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			// Clearing the flag sends later ticks to the watcher branch below.
			m_bArrodillandoseInDIQ = false;

			// Disparo por la ventana
			if( PosicionValidaFijaVista(m_TargetVistoInDIQ.GetDescPos()) ) 
			{
				m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIQ, 2); 
			}
			// Paso de la ventana
			else 
			{
				VuelveAlScriptSiHay();
			}		
		}
	}
	else
	{
		CVigilador.TEstadoPublico EstV = m_pVigilador.GetEstadoPublico();
		if( EstV == CVigilador.TEstadoPublico.STP_CUMPLIDO  ||  EstV == CVigilador.TEstadoPublico.STP_EJECUTANDO )
		{
			if( Si_VeoTargetVistoAhora_Actualiza(m_TargetVistoInDIQ) )
			{
				// A target that is seen but dead or dying leads to staring, not shooting.
				if( ! m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo() )
					PonEnSubEstado_In_DisparandoQuieto_Disparando();
				else
					PonEnSubEstado_In_DisparandoQuieto_MirandoFijo();
			}
			else
			{
				PonEnSubEstado_In_DisparandoQuieto_MirandoFijo();
			}
		}
	}
}






/// <summary>
/// Works in two phases. First it waits for the weapon draw to complete and then fires once if the
/// target is still seen. Then it polls the shot until it finishes or fails, checks ammunition, and
/// either returns to the script on a dead target or goes back to Encarando for another
/// aim-and-shoot cycle.
/// </summary>
private void SubRun_In_DisparandoQuieto_Disparando()
{
	if(m_bDesenfundandoArma)
	{
		CGestorDisparador.TEstado EstD = m_pDisparador.GetEstado();
		if(EstD == CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA)
		{
		}
		else if(EstD == CGestorDisparador.TEstado.ST_CUMP_DESENFUNDA)
		{
			m_bDesenfundandoArma = false;


			// If the target is lost during the draw, aiming starts over instead of firing blind.
			if( VeoTargetAhora(m_TargetVistoInDIQ) )
			{
				bool bDispara = true;

				// Caso-Especial: conductor-de-arma-dinámica-y-su-target-está-a-tiro-de-la-arma
				if( m_ModoEspecialQueSoy == TModoEspecial.ME_CONDUCTOR_ARMA_ESTATICA  &&
					TestTargetATiroDeArmaEstatica(m_TargetVistoInDIQ.GetBicho()) == ETARGET_A_TIRO.T_OBJETIVO_EN_RANGO )
				{
					// A driver in mode ME_CONDUCTOR_ARMA_ESTATICA whose target is in range of that
					// weapon hands over to the STI_CONDUCTOR_ARMA_ESTATICA state instead of
					// firing.
					PonEnModo_Independiente(TEstadoIndep.STI_CONDUCTOR_ARMA_ESTATICA, m_TargetVistoInDIQ.GetDescPos());
					bDispara = false;
				}

				if(bDispara)
				{
					m_pDisparador.DisparoATarget(m_TargetVistoInDIQ);
				}
			}
			else
			{
				PonEnSubEstado_In_DisparandoQuieto_Encarando();
				return;
			}
		}
	}
	else
	{
		CGestorDisparador.TEstado EstD = m_pDisparador.GetEstado();
		switch(EstD)
		{
			////// Ejecutando
			case CGestorDisparador.TEstado.ST_EJECUTANDO:   // No hay que hacer nada
				break;


			////// Cumplido
			case CGestorDisparador.TEstado.ST_CUMPLIDO:
			// A failed shot is handled the same way as a completed one.
			case CGestorDisparador.TEstado.ST_FALLADO:
				// When this check returns false, this method leaves the sub-state unchanged.
				if( ComprobarMunicionDespuesDeDisparo() )
				{
						if(m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
						{
							VuelveAlScriptSiHay();
						}
						else
						{
							// The shot time is decremented before re-aiming, so each repeat cycle
							// begins with it lowered.
							m_pDisparador.DecrTiempoDisparo();
							PonEnSubEstado_In_DisparandoQuieto_Encarando();
						}
				}
				break;
		}
	}
}





private void SubRun_In_DisparandoQuieto_MirandoFijo()
{
	// Counts one per tick: with m_iTimerInDIQ at 3, the values seen are 3, 2, 1 and 0, so the
	// switch happens on the fourth tick. The decrement below runs even after the switch, so
	// whatever the new sub-state leaves in the timer starts one lower.
	if(m_iTimerInDIQ <= 0)		{ PonEnSubEstado_In_DisparandoQuieto_MirandoAlrededor(); }
	m_iTimerInDIQ--;
}



private void SubRun_In_DisparandoQuieto_MirandoAlrededor()
{
	if(m_iTimerInDIQ <= 0)
	{
		// The loss of the target is reported to the world's intendencia, with its last position,
		// only when a target is assigned.
		if( m_TargetVistoInDIQ.Asignado() ) 
			Globals.g_pMundo.GetIntendencia().EVI_PerdidoAliado(m_TargetVistoInDIQ.GetBichoAunqueSeaDummy(), m_TargetVistoInDIQ.GetDescPosBicho());

		VuelveAlScriptSiHay();
	}
	m_iTimerInDIQ--;
}






/////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////

//// Linterna
private void Run_Linterna()
{
	// While bit 0x80000 of m_uFlags is set, the torch is neither created nor moved.
	if( (m_uFlags & 0x80000u) == 0 )    // Si está activado no tengo que activarlo
	{
		// Creamos el foco la primera vez
		if(m_pLinterna == null)
		{
			// Done only on the tick that creates the light, together with the walking variation
			// change.
			m_pBicho.GetMotor().SetVariacionModoAndar( 1 );


			m_pLinterna = Globals.g_pMundo.CrearFoco(m_pBicho.GetToken(), true);		// true = Apartable
			// Source and aim point both start at the character's position; both are overwritten
			// below on this same tick.
			m_pLinterna.SetDatos(m_pBicho.m_nEscenario, m_pBicho.GetPos(), m_pBicho.GetPos(), 25);
			m_pLinterna.SetIluminando(true);
		}

		// Lamparita-temblonazo
		TVector3 vPos = GetTorchPos();
		m_pLinterna.SetPos(vPos);


		// The sway phase advances a fixed 0.1 per call, so the sway speed follows the rate at
		// which this method is called.
		m_fTimeLinterna += 0.1f;
			float fAng1 =  4f;
			float fAng2 =  VOLUMEN_SONIDO;
			float fFase2 = 0.4487986f;
			float fAng3 =  2f;
			float fFase3 = 0.628318f;
			// The pitch in degrees is -30 plus three cosines with different frequencies. At phase
			// 0 the first and third terms add 4 and about 1.62 (2·cos 0.628), and the second adds
			// about 0.90 times fAng2.
			float fAngTorch = -30 + fAng1 * math.cos(m_fTimeLinterna*0.8f+0) + fAng2 * math.cos(m_fTimeLinterna*3.6f+fFase2) + fAng3 * math.cos(m_fTimeLinterna*0.3f+fFase3); 
			// This is the horizontal distance at which a ray descending at fAngTorch drops 70
			// units. At exactly -30 degrees, tan is about -0.577, so fDist is about 121.
			float fDist = (-70) / (float)Math.Tan(fAngTorch * Mathf.Deg2Rad);
			// Giro
				float fAngGiro1 = 6f;
				float fFaseGiro1 = 0.5235984f;
				float fAngGiro2 = 7f;
				// Yaw sway is bounded by 6 + 7 = 13 degrees either side of the character's
				// heading.
				float fAngGiro = fAngGiro1 * math.cos(m_fTimeLinterna*0.9f+fFaseGiro1) + fAngGiro2 * math.cos(m_fTimeLinterna*0.7f+0);
				TAngulo Ang = m_pBicho.GetAngulo();
				Ang.SetSuma( Ang, TAngulo.MakeAnguloGrados(fAngGiro) );
			// Distancia Y
			TVector3 vPosTg = new TVector3( fDist * Ang.Cos(), fDist * Ang.Sin(), 0 );
			// Suma
			TVector3 vResul = new TVector3();
			// The aim point is the character position plus a planar offset along the swayed
			// heading. Its z offset is 0.
			GlobalMembers.AddVector(ref vResul, vPosTg, m_pBicho.GetPos());
		m_pLinterna.SetPosTarget(vResul);
	} // if

} // Run_Linterna()


///////////////////////////////////////////////////////////////
public TVector3 GetTorchPos()
{
	// With no animator, the torch sits at the character's base position.
	TVector3 vPos = m_pBicho.GetPos();		// Posición base del bicho

	CAnimador pAni = m_pBicho.GetAnimador();
	if(pAni != null)
	{
		// Joint positions are added to the character position below, so they are used as offsets
		// from it.
		TVector3 vJoint1 = pAni.FindPosJointSecActual(33);
		TVector3 vJoint2 = pAni.FindPosJointSecActual(34);

		TVector3 vDir = TVector3.Zero;
		GlobalMembers.SubVector(ref vDir, vJoint2, vJoint1);
		// Direction from joint 33 to joint 34 as a unit vector. The torch goes 5 units beyond
		// joint 34: with joints at (0,0,50) and (0,0,60) and the character at (100,0,0), the
		// result is (100,0,65).
		GlobalMembers.NormalizeVector(ref vDir);

		// En la dirección del ojo izquierdo
		vPos.x += vJoint2.x + vDir.x * 5;
		vPos.y += vJoint2.y + vDir.y * 5;
		vPos.z += vJoint2.z + vDir.z * 5;

		// Only x is tested; a NaN there yields the zero vector, not the character's base position.
		if(float.IsNaN(vPos.x))		{ vPos = TVector3.Zero; }
	}
	return vPos;
}








/////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////
/////////////////////////////////////////////////////////////////
//// In_DisparandoFrancotirador_ ////////////////////////////////////

private void AlSalirDelSubEstadoActual_In_DisparandoFrancotirador(TSubEstadoIndep SubEstadoProximo)
{
	// The interest visibility flag is cleared on every sub-state exit. Only Disparando and
	// MirandoFijo need undoing: both destroy the scope and reactivate the watcher, which
	// Disparando deactivates on entry.
	m_pBicho.GetFlagsVisibilidad().Clear( (int)CBicho.TFlagsVisibilidad.FL_VIS_ALEMAN_INTERES );

	switch( m_SubEstadoIn )
	{
		case TSubEstadoIndep.SSTI_DIF_DISPARANDO:
			Notifica_TeDejoDeDisparar( m_TargetVistoInDIQ );
			DestruyeMiraFranco();
			m_pVigilador.Activar();
			break;
		case TSubEstadoIndep.SSTI_DIF_MIRANDO_FIJO:					DestruyeMiraFranco();
																	m_pVigilador.Activar();
																	break;
		case TSubEstadoIndep.SSTI_NULO:
		case TSubEstadoIndep.SSTI_DIF_ENCARANDO:
		case TSubEstadoIndep.SSTI_DIF_SALIENDO_DE_VENTANA:
		case TSubEstadoIndep.SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA:		break;
	}
}



/// <summary>
/// Records STI_DISPARANDO_FRANCOTIRADOR and the target as the pending global and independent state,
/// then hands AlSaRet to EjecutaEstadoIntermedio.
/// </summary>
private void AplazaEstado_In_DisparandoFrancotirador(TAlSaRet AlSaRet, CTargetVisto TargetVisto)
{
	// Preparo el estado
	m_EstadoGlRes = TEstadoGlobal.STG_INDEPENDIENTE;
	m_EstadoInRes = TEstadoIndep.STI_DISPARANDO_FRANCOTIRADOR;
	m_TargetVistoInDIQ.Asigna(TargetVisto);

	// Ejecuto el estado intermedio
	EjecutaEstadoIntermedio(AlSaRet);
}



/// <summary>
/// Entering the sniper state can be deferred when leaving the current state needs an intermediate
/// step. Otherwise it announces the target, sets the senses to shooting, and picks the first
/// sub-state from the window situation. Being at a window with the target in the same scenario
/// leads to SaliendoDeVentana; every other case goes to Encarando.
/// </summary>
private void PonEnEstado_In_DisparandoFrancotirador(CTargetVisto TargetVisto)
{
	// Estado intermedio
	TAlSaRet AlSaRet = AlSalirDelEstado(TFlagAlSalir.FL_ALS_NO_ENFUNDA);
		// FL_ALS_NO_ENFUNDA is passed so the weapon is not holstered on the way out.
		if(AlSaRet != TAlSaRet.ASR_NORMAL)		{ AplazaEstado_In_DisparandoFrancotirador(AlSaRet, TargetVisto); return; }

	// Notificaciones
	Notifica_TeTomoDeTarget(TargetVisto);
	m_pSentidos.SetDisparando(true);

	// Bichos relacionados
	if(m_bFocoAsociado && m_pBichoFoco!=null && m_pFoco!=null)
	{
		m_pBichoFoco.RecibeMensaje(217 /* M_TOMA_TARGET */, TargetVisto);
	}

	// Preparo el estado
	bool BNormalAntes = (m_EstadoGl==TEstadoGlobal.STG_INDEPENDIENTE && (m_EstadoIn==TEstadoIndep.STI_DISPARANDO || m_EstadoIn==TEstadoIndep.STI_DISPARANDO_QUIETO || m_EstadoIn==TEstadoIndep.STI_DISPARANDO_FRANCOTIRADOR));
	SetEstadoIn( TEstadoIndep.STI_DISPARANDO_FRANCOTIRADOR, TSubEstadoIndep.SSTI_NULO );
	m_TargetVistoInDIQ.CopyFrom( TargetVisto );
	if( ! BNormalAntes )		{ PonPegote(21,TIEMPO_ADMIRACION_DIF);  m_pBicho.FlagsFlash_Set( (int)EFlagsFlashBicho.FLAG_PERMITEFLASH_NALEMAN );	}

	//
	if( ! m_pBicho.CompruebaEstaMirandoPorVentana() )									{ PonEnSubEstado_In_DisparandoFrancotirador_Encarando(); }
	else if(m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().m_nEscenario == m_pBicho.m_nEscenario )	{ PonEnSubEstado_In_DisparandoFrancotirador_SaliendoDeVentana(); }
	else																				{ PonEnSubEstado_In_DisparandoFrancotirador_Encarando(); }

	//
	m_pBicho.SetApartable(false);
}




/// <summary>
/// A drawn weapon is holstered with animation. A draw already in progress only sets the flag, and
/// the SubRun waits for ST_CUMP_ENFUNDA. Otherwise the normal posture is requested at once, and the
/// SubRun waits on the movement manager.
/// </summary>
private void PonEnSubEstado_In_DisparandoFrancotirador_SaliendoDeVentana()
{
	AlSalirDelSubEstadoActual_In_DisparandoFrancotirador(TSubEstadoIndep.SSTI_DIF_SALIENDO_DE_VENTANA);
	SetSubEstadoIn(TSubEstadoIndep.SSTI_DIF_SALIENDO_DE_VENTANA);

	if( m_pDisparador.TestArmaDesenfundada() )
	{
		m_bEnfundandoArma = true;
		m_pDisparador.EnfundaArmaConAnimacion();
	}
	else
	{
		if( m_pDisparador.GetEstado() == CGestorDisparador.TEstado.ST_EJEC_DESENFUNDA )
		{
			m_bEnfundandoArma = true;
		}
		else
		{
			m_bEnfundandoArma = false;
			m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
		}
	}
}




/// <summary>
/// Kneels only at a lower window with the target in the same scenario. If already facing the target
/// within 5, it skips Encarando and goes straight to Disparando or MirandoFijo. Otherwise it turns
/// the view toward the target when that position is valid, or stares when it is not.
/// </summary>
private void PonEnSubEstado_In_DisparandoFrancotirador_Encarando()
{
	// Se para (lo hago igual siempre que no variable-antes-del-disparo)
	m_pGMov.Para();

	// Se arrodilla (si está por ventana baja con target en su misma zona)
	m_bArrodillandoseInDIQ = false;		// Es la variable que informa de ello
	if(  m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_VENTANA_ABAJO  &&
		 m_TargetVistoInDIQ.GetEscenario() == m_pBicho.m_nEscenario )
	{
		AlSalirDelSubEstadoActual_In_DisparandoFrancotirador(TSubEstadoIndep.SSTI_DIF_ENCARANDO);
		SetSubEstadoIn(TSubEstadoIndep.SSTI_DIF_ENCARANDO);


		m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO, null);
		m_bArrodillandoseInDIQ = true;
	}

	// Si está encarado
	else if( Misc.CompruebaEstaEncaradoATargetVisto(m_pBicho, m_TargetVistoInDIQ, 5) )
	{
		if( Si_VeoTargetVistoAhora_Actualiza(m_TargetVistoInDIQ) )
		{
			if( ! m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo() )
				PonEnSubEstado_In_DisparandoFrancotirador_Disparando();
			else
				PonEnSubEstado_In_DisparandoFrancotirador_MirandoFijo();
		}
		else
		{
			PonEnSubEstado_In_DisparandoFrancotirador_MirandoFijo();
		}
	}

	// Si no está encarado me encaro
	else
	{
		// Disparo por la ventana
		if( PosicionValidaFijaVista(m_TargetVistoInDIQ.GetDescPos()) ) 
		{
			AlSalirDelSubEstadoActual_In_DisparandoFrancotirador(TSubEstadoIndep.SSTI_DIF_ENCARANDO);
			SetSubEstadoIn(TSubEstadoIndep.SSTI_DIF_ENCARANDO);

			if( PosicionValidaFijaVista(m_TargetVistoInDIQ.GetDescPos()) ) 
			{
				m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIQ, 2); 
			}
			else
			{
				VuelveAlScriptSiHay_EnSiguienteRun();
			}		
		}
		// Paso de la ventana
		else 
		{
			PonEnSubEstado_In_DisparandoFrancotirador_MirandoFijo();
		}		
	}
}


/// <summary>
/// The watcher is deactivated here and reactivated on exit through
/// AlSalirDelSubEstadoActual_In_DisparandoFrancotirador. Only the countdown is reset, not
/// m_bFrancotiradorSegundoDisparo.
/// </summary>
private void PonEnSubEstado_In_DisparandoFrancotirador_Disparando()
{
	AlSalirDelSubEstadoActual_In_DisparandoFrancotirador(TSubEstadoIndep.SSTI_DIF_DISPARANDO);
	SetSubEstadoIn(TSubEstadoIndep.SSTI_DIF_DISPARANDO);


	Notifica_TeEstoyDisparando(m_TargetVistoInDIQ);

	m_pVigilador.Desactivar();		// Siempre dejo de mirar por si acaso otros eventos ni nada

	m_nCuentaAtras_Disparo_SoyFrancotirador = TIEMPO_DE_ESPERA_PARA_DISPARO_SOY_FRANCOTIRADOR;
	if( ! m_pDisparador.TestEstaDesenfundandoODesenfundado() )		{ PriDesenfundaArma(); }

	m_pGMov.GiraHaciaPos(m_TargetVistoInDIQ.GetDescPos(), TipoGiro.TIPO_GIRO_RAPIDO);
	// The scope delay buffer is prefilled with the target position before CalculaPosicionDeMira
	// reads it in the SubRun.
	RellenaDelayBufferMira(m_TargetVistoInDIQ.GetDescPos().Posicion);
}

/// <summary>
/// The scenario compared is the dummy's while the character looks through a window, and its own
/// otherwise. A target in another scenario ends the state at once; in the same scenario it stares
/// for TIEMPO_MIRANDO_FIJO ticks.
/// </summary>
private void PonEnSubEstado_In_DisparandoFrancotirador_MirandoFijo()
{
	// Se para (siempre p.e. porque está girándose o la animación-de-disparo-activa-el-se-está-moviendo)
	m_pGMov.Para();

	// Si está en el mismo escenario miro fijo
		   int nEscenario;
		   if( m_pBicho.CompruebaEstaMirandoPorVentana() )		{ nEscenario = m_pBicho.GetDummy().GetEscenario(); }
		   else													{ nEscenario = m_pBicho.m_nEscenario; }
		   //
	if( nEscenario == m_TargetVistoInDIQ.GetEscenario() )
	{
		AlSalirDelSubEstadoActual_In_DisparandoFrancotirador(TSubEstadoIndep.SSTI_DIF_MIRANDO_FIJO);
		SetSubEstadoIn(TSubEstadoIndep.SSTI_DIF_MIRANDO_FIJO);

		m_iTimerInDIQ = TIEMPO_MIRANDO_FIJO;

		if( PosicionValidaFijaVista(m_TargetVistoInDIQ.GetDescPos()) ) 
		{
			m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIQ, 2); 
		}
		else
		{
			VuelveAlScriptSiHay_EnSiguienteRun();
		}		
		PonPegote(22,TIEMPO_MIRANDO_FIJO);
	}
	// Si no está en el mismo escenario me vuelvo al script
	else
	{
		VuelveAlScriptSiHay();
	}
}

/// <summary>
/// Only records the sub-state; the weapon switch is done by its SubRun.
/// </summary>
private void PonEnSubEstado_In_DisparandoFrancotirador_CambiandoAArmaPistola()
{
	AlSalirDelSubEstadoActual_In_DisparandoFrancotirador(TSubEstadoIndep.SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA);
	SetSubEstadoIn(TSubEstadoIndep.SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA);
}




/// <summary>
/// Every handled event leaves pbQuedaEventoPorProcesar false, which skips the vigilance test in the
/// caller; only unlisted events set it true. Handling the detained-target event does not clear
/// pbContinuaNormal, so the sub-state dispatch still runs that tick.
/// </summary>
private void ProcesaEventos_In_DisparandoFrancotirador(ref bool pbContinuaNormal, ref bool pbQuedaEventoPorProcesar)
{
	// Si está disparando (desde dentro de la ventana no se mira eso)
	bool bDisparando = m_pDisparador.EstaEjecutando();


	//////// Proceso de los eventos
	pbQuedaEventoPorProcesar = false;
	pbContinuaNormal = true;
	if(		m_pSentidos.TestHayEventoInteres() )
	{
		CASSentidos.TSensacion Ss = m_pSentidos.GetEventoInteres(true);
		switch(Ss.Evento)
		{
			case CASSentidos.TEvento.EV_OIR_DISPARO:			{}		break; // No hace nada, pues está disparando

			case CASSentidos.TEvento.EV_VEB_DETENIDO:			{ if(Ss.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoInDIQ.GetBichoAunqueSeaDummy())
																  {
																		QuitaPegote();
																		VuelveAlScriptSiHay();
																  } }	break;
			case CASSentidos.TEvento.EV_VEB_ALIADO:
				switch(m_SubEstadoIn)
				{
					case TSubEstadoIndep.SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA:		{}		break; // No hace nada, pues ya va

					case TSubEstadoIndep.SSTI_DIF_MIRANDO_FIJO:
					case TSubEstadoIndep.SSTI_DIF_SALIENDO_DE_VENTANA:
																				// The character switches to the newly seen target
																				// only when no shot is in progress.
																				if( ! bDisparando )
																				{
																					PonEnModo_Independiente_DisparandoTarget(Ss.TargetVisto);	// En este lado no pongo la sensación en QuieroQueSeMeComa
																					pbContinuaNormal = false;
																				}		break;
					case TSubEstadoIndep.SSTI_DIF_ENCARANDO:
                        // A sighting of the current target only refreshes it and forwards it again
                        // to the associated character.
                        if (Ss.TargetVisto.GetBichoAunqueSeaDummy() == m_TargetVistoInDIQ.GetBichoAunqueSeaDummy())  // Actualizamos la target y al encararnos a su posición nos lo cargaremos
						{
                            m_TargetVistoInDIQ.Actualiza();
                            if (m_bFocoAsociado && m_pBichoFoco != null && m_pFoco != null)
                            {
                                m_pBichoFoco.RecibeMensaje(217 /* M_TOMA_TARGET */, m_TargetVistoInDIQ);
                            }
                        }
						else if( ! bDisparando )
						{
							Ss.TargetVisto.Actualiza();
							PonEnModo_Independiente_DisparandoTarget(Ss.TargetVisto);	// En este lado no pongo la sensación en QuieroQueSeMeComa
							pbContinuaNormal = false;
						}
					
						break;
					// While shooting, the seen target is not switched to; only the current one is
					// forwarded.
					case TSubEstadoIndep.SSTI_DIF_DISPARANDO:
						if (m_bFocoAsociado && m_pBichoFoco != null && m_pFoco != null)
						{
                            m_pBichoFoco.RecibeMensaje(217 /* M_TOMA_TARGET */, m_TargetVistoInDIQ);
						}
						break;
				}
				break;

			default:															pbQuedaEventoPorProcesar = true;		break;
		}
	}
} // ProcesaEventos_In_DisparandoFrancotirador()




private void Run_In_DisparandoFrancotirador()
{
	//// Tratamiento de eventos
	////////////////////////////
	m_pSentidos.TestHayEventoInteres();
	m_pSentidos.GetEventoInteres(true);
	////
	bool bContinuaNormal = true;					// Continúa la ejecución normal (o se ha cambiado de sub-estado, ...)
	bool bQuedaEventoPorProcesar = true;			// Queda evento por procesar (o se ha tratado para ignorar)
	// The flag was just set to true, so the event handler always runs.
	if (bQuedaEventoPorProcesar) ProcesaEventos_In_DisparandoFrancotirador(ref bContinuaNormal, ref bQuedaEventoPorProcesar);


    // Oculto
    if(bContinuaNormal)
    {
        // A target whose bicho has FL_VIS_HAB_ALIADO_VACIO set stops the weapon and hands over to
        // AtendiendoHabVacio before any sub-state runs.
        CBicho BichoC = m_TargetVistoInDIQ.GetBichoAunqueSeaDummy();
        if( BichoC != null  &&  BichoC.GetFlagsVisibilidad().IsSet( (int)CBicho.TFlagsVisibilidad.FL_VIS_HAB_ALIADO_VACIO ) ) 
        {
            m_pDisparador.Para();
            PonEnEstado_In_AtendiendoHabVacio( m_TargetVistoInDIQ.GetBichoVisto() );
            bContinuaNormal = false;
        }
    }

    // Ejecución normal
    /////////////////////
    // Si hay disparador (sigue en la misma animación) no miro si sucede otra cosa
    if (bQuedaEventoPorProcesar && !m_pDisparador.EstaEjecutando()) bContinuaNormal = !TestSucedeAlgoEnVigilancia(false);

    //
	if(bContinuaNormal)
	switch( m_SubEstadoIn )
	{
		// Sub-states with no case here do nothing on this tick.
		case TSubEstadoIndep.SSTI_DIF_ENCARANDO:						SubRun_In_DisparandoFrancotirador_Encarando();					break;
		case TSubEstadoIndep.SSTI_DIF_SALIENDO_DE_VENTANA:				SubRun_In_DisparandoFrancotirador_SaliendoDeVentana();			break;
		case TSubEstadoIndep.SSTI_DIF_DISPARANDO:						SubRun_In_DisparandoFrancotirador_Disparando();					break;
		case TSubEstadoIndep.SSTI_DIF_MIRANDO_FIJO:						SubRun_In_DisparandoFrancotirador_MirandoFijo();				break;
		case TSubEstadoIndep.SSTI_DIF_CAMBIANDO_A_ARMA_PISTOLA:			SubRun_In_DisparandoFrancotirador_CambiandoAArmaPistola();		break;
	}
} // Run_In_DisparandoFrancotirador()



/// <summary>
/// Same two-phase wait as the standing version: holster, then posture change, then Encarando.
/// </summary>
private void SubRun_In_DisparandoFrancotirador_SaliendoDeVentana()
{
	if(m_bEnfundandoArma)
	{
		CGestorDisparador.TEstado EstD = m_pDisparador.GetEstado();
		if(EstD == CGestorDisparador.TEstado.ST_EJEC_ENFUNDA)
		{
		}
		else if(EstD == CGestorDisparador.TEstado.ST_CUMP_ENFUNDA)
		{
			m_pGMov.CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL, null);
			m_bEnfundandoArma = false;
		}
	}
	else
	{
		CGestorMovimiento.TEstadoEjec EstM = m_pGMov.GetEstado();
		if(EstM == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
		}
		else if(EstM == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			PonEnSubEstado_In_DisparandoFrancotirador_Encarando();
		}
	}
} // SubRun_In_DisparandoFrancotirador_SaliendoDeVentana()



/// <summary>
/// Same as the standing Encarando, but it transitions to the sniper sub-states.
/// </summary>
private void SubRun_In_DisparandoFrancotirador_Encarando()
{
	if(m_bArrodillandoseInDIQ)
	{
		CGestorMovimiento.TEstadoEjec EstM = m_pGMov.GetEstado();
		if(EstM == CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO)
		{
		}
		else if(EstM == CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO)
		{
			m_bArrodillandoseInDIQ = false;

			// Disparo por la ventana
			if( PosicionValidaFijaVista(m_TargetVistoInDIQ.GetDescPos()) ) 
			{
				m_pVigilador.FijaVistaEnTarget(m_TargetVistoInDIQ, 2); 
			}
			// Paso de la ventana
			else 
			{
				VuelveAlScriptSiHay();
			}		
		}
	}
	else
	{
		CVigilador.TEstadoPublico EstV = m_pVigilador.GetEstadoPublico();
		if( EstV == CVigilador.TEstadoPublico.STP_CUMPLIDO  ||  EstV == CVigilador.TEstadoPublico.STP_EJECUTANDO )
		{
			if( Si_VeoTargetVistoAhora_Actualiza(m_TargetVistoInDIQ) )
			{
				if( ! m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo() )
					PonEnSubEstado_In_DisparandoFrancotirador_Disparando();
				else
					PonEnSubEstado_In_DisparandoFrancotirador_MirandoFijo();
			}
			else
			{
				PonEnSubEstado_In_DisparandoFrancotirador_MirandoFijo();
			}
		}
	}
} // SubRun_In_DisparandoFrancotirador_Encarando()



private void SubRun_In_DisparandoFrancotirador_Disparando()
{
	// Squared distances are compared. A target inside the minimum switches to the pistol before
	// the visibility check.
	if( Misc.Dist2DescPos(m_TargetVistoInDIQ.GetDescPos(), m_pBicho.GetpDescPos()) < DIST2_MINIMA_PARA_FRANCOTIRADOR_USAR_PISTOLA )
	{
		PonEnSubEstado_In_DisparandoFrancotirador_CambiandoAArmaPistola();
	}
	else if( VeoTargetAhora(m_TargetVistoInDIQ) &&
			 ( m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().GetHabitaculo() == null || m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().GetHabitaculo().GetNumPasajeros() != 0 ) )
	{
			float fPorcentajeBuffer;
			// On the first shot, the scope uses the full buffer. After that, it uses the remaining
			// fraction of a 125-tick cycle: a countdown of 50 gives 0.4.
			if( m_bFrancotiradorSegundoDisparo )		{ fPorcentajeBuffer = ((float)m_nCuentaAtras_Disparo_SoyFrancotirador)		/ 125; }
			else										{ fPorcentajeBuffer = 1;														}

			// Integer division: a countdown of 125 gives 124·4/125 = 3, 33 gives 1, and 1 to 32
			// give 0.
			int nNumBuffersAtras = (m_nCuentaAtras_Disparo_SoyFrancotirador-1) * 4 / 125;		// "-1" porque en la última decremento a 0 y no me puedo quedar con 1 para atrás (me echaba las de 44 y 45)
			CalculaPosicionDeMira( fPorcentajeBuffer, nNumBuffersAtras );


			// Gira
				CGestorMovimiento.TEstadoEjec EstM = m_pGMov.GetEstado();
					switch(EstM)
					{
						case CGestorMovimiento.TEstadoEjec.STE_EJECUTANDO:	{}  break;
						case CGestorMovimiento.TEstadoEjec.STE_CUMPLIDO:
						case CGestorMovimiento.TEstadoEjec.STE_FALLADO:
																			// A new turn is ordered only after the previous
																			// movement has ended and the facing is off by more
																			// than 5.
																			if( ! Misc.CompruebaEstaEncaradoATargetVisto(m_pBicho, m_TargetVistoInDIQ, 5) )
 																			{
 																				m_pGMov.GiraHaciaPos(m_TargetVistoInDIQ.GetDescPos(), TipoGiro.TIPO_GIRO_RAPIDO);
 																			}
																			break;
					}


			// Actualizamos la target
            m_TargetVistoInDIQ.Actualiza();

            bool BPulsaloPorPantalla;
            // While the countdown runs, the gun is only aimed. The first time it reaches zero, the
            // character fires and restarts the countdown. That first shot is a blank against a
            // running target outside any habitaculo; otherwise it is real. The second time it
            // reaches zero, the character fires for real, and the countdown stays at zero so
            // branch b polls the shot.
            if( m_nCuentaAtras_Disparo_SoyFrancotirador != 0 )
			{
				// a) Cuenta atrás no acabada todavía
				m_nCuentaAtras_Disparo_SoyFrancotirador--;
				if( m_nCuentaAtras_Disparo_SoyFrancotirador == 0 )
				{
					m_pDisparador.SetTiempoDisparo( CTiemposDisparador.TTiempo.TM_CORTO );

					// No se ha acabado el target todavía
					if( ! m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo() )
					{
						if( ! m_bFrancotiradorSegundoDisparo )
						{
							m_bFrancotiradorSegundoDisparo = true;
							m_nCuentaAtras_Disparo_SoyFrancotirador = TIEMPO_DE_ESPERA_PARA_DISPARO_SOY_FRANCOTIRADOR;
							BPulsaloPorPantalla = true;
							if( m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().GetHabitaculo() != null )				{ BPulsaloPorPantalla = true; }
							else if( m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().GetMotor().EstaCorriendo() )		{ BPulsaloPorPantalla = false; }

							if( BPulsaloPorPantalla )		{ m_pDisparador.DisparoATarget(m_TargetVistoInDIQ); }
							else							{ m_pDisparador.DisparoFogueo(m_TargetVistoInDIQ.GetDescPos()); }
                            // An empty rifle sends the character to the pistol switch right after
                            // firing.
                            if (!m_pDisparador.CheckArmaConBalas(IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO))		{ PonEnSubEstado_In_DisparandoFrancotirador_CambiandoAArmaPistola(); }
						}
						else
						{
							m_pDisparador.DisparoATarget(m_TargetVistoInDIQ);
                            if (!m_pDisparador.CheckArmaConBalas(IdArma.Val.ARMA_ALEMAN_RIFLEFRANCO))		{ PonEnSubEstado_In_DisparandoFrancotirador_CambiandoAArmaPistola(); }
						}
					}

					// Se ha acabado el target
					else
					{	
						// Resetting the flag makes the next engagement start again from the
						// first-shot sequence.
						m_bFrancotiradorSegundoDisparo = false;
						VuelveAlScriptSiHay();
					}
				}
			}
			else
			{
				// b) Cuenta atrás ya se ha acabado (dispara)
				CGestorDisparador.TEstado EstD = m_pDisparador.GetEstado();

				switch(EstD)
				{
					////// Ejecutando
					case CGestorDisparador.TEstado.ST_EJECUTANDO:   break;		// No hay que hacer nada


					////// Cumplido
					case CGestorDisparador.TEstado.ST_CUMPLIDO:
					case CGestorDisparador.TEstado.ST_FALLADO:
						if( ComprobarMunicionDespuesDeDisparo() )
						{
							//// Si ha muerto reinicio el contador del disparo
							if(m_TargetVistoInDIQ.GetBichoAunqueSeaDummy().EstaMuertoOMuriendo())
							{
								m_bFrancotiradorSegundoDisparo = false;
								VuelveAlScriptSiHay();
							}
							else
							{
								// Restarts a 125-tick aiming cycle. With
								// m_bFrancotiradorSegundoDisparo still set, the buffer fraction
								// runs from 1 down toward 0.
								m_nCuentaAtras_Disparo_SoyFrancotirador =  125;
							}
						}
						break;
				}	// switch(est_disparador)
			}	// if(m_nCuentaAtras_Disparo_SoyFrancotirador)
	}
	// SI se SALE de campo de visión del target
	else
	{
		// Both are reset because PonEnSubEstado_In_DisparandoFrancotirador_Disparando resets only
		// the countdown.
		m_bFrancotiradorSegundoDisparo = false;
		m_nCuentaAtras_Disparo_SoyFrancotirador = 0;
		PonEnSubEstado_In_DisparandoFrancotirador_MirandoFijo();
	}

} // SubRun_In_DisparandoFrancotirador_Disparando()



/// <summary>
/// Keeps the scope computed with fraction 1 and no buffers back. The timer counts down only on
/// ticks where the watcher reports executing or done, and expiry returns to the script.
/// </summary>
private void SubRun_In_DisparandoFrancotirador_MirandoFijo()
{
			// Se ha subido-el-seguro del francotirador; espero a si ve la target otra vez
			CalculaPosicionDeMira( 1, 0 );
		CVigilador.TEstadoPublico EstV = m_pVigilador.GetEstadoPublico();
		if( EstV == CVigilador.TEstadoPublico.STP_CUMPLIDO  ||  EstV == CVigilador.TEstadoPublico.STP_EJECUTANDO )
		{
			if(m_iTimerInDIQ <= 0)		{ VuelveAlScriptSiHay(); }
			m_iTimerInDIQ--;
		}
} // SubRun_In_DisparandoFrancotirador_MirandoFijo()




private void SubRun_In_DisparandoFrancotirador_CambiandoAArmaPistola()
{
	// Waits until the weapon manager is idle. If the pistol is selected, sniper mode ends and the
	// view type returns to VISTA_INICIAL. If selection fails, the character moves to
	// STI_ATACAR_A_LECHES against the same target.
	if( ! m_pDisparador.EstaEjecutando() )
	{
		if( m_pDisparador.SeleccionaArmaTipo( IdArma.Val.ARMA_ALEMAN_PISTOLA ) )
		{
			m_bModoFrancotiradorActivado = false;
			SetTipoVista(TTipoVistaAlemanScript.VISTA_INICIAL);
			VuelveAlScriptSiHay();
		}
		else
		{
			PonEnModo_Independiente(TEstadoIndep.STI_ATACAR_A_LECHES, m_TargetVistoInDIQ);
		}
	}
}


} // CAlemanScript
