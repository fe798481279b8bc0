using UnityEngine;
using UnityEngine.Assertions;

public partial class CEntePatrulla : CEnte
{
	// ************************************
	// MEMBER FUNCTION
	// ************************************

	// *************************************************************
	// Actualizacion
	private void RunAtendiendoBotellaCogiendo()
	{
		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				QuitaTrazaSegunEstado();
				EntraEnReagrupando();
				CambiaAEstado(TEstado.ST_Reagrupando);
			}
		}
	}

	private void EntraEnAtendiendoBotellaCogiendo()
	{
		// The target is cleared right after the order is sent, so each entry into this state sends
		// a pick-up order only once.
		MandaADirector(Coge(m_pBichoACoger));	
		m_pBichoACoger = null;
	}	

	private void RunPatrullandoYendoAPunto()
	{
		MantenerFormacion();

		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueRuta();
			}
		}
	}

	private void EntraEnPatrullandoYendoAPunto()
	{
		CEscala.TAcc_IrAPunto pAccion =  (CEscala.TAcc_IrAPunto)m_pAccion;

		bool bCorriendo;
		CGestorEstadosLogicos.TEstadoLogico PoseCargando;
		if(pAccion.Modo == CEscala.TModoIrAPunto.MIAP_CORRIENDO) bCorriendo = true ;
		else bCorriendo = false;
		if(pAccion.Modo == CEscala.TModoIrAPunto.MIAP_ARRASTRANDO) PoseCargando = CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO;
		else PoseCargando = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;

		// Si la posicion es invalida significa que es el punto donde estaba el director lo utilizamos
		if(pAccion.DescPos.pSector == null)
		{
			pAccion.DescPos.CopyFrom(GetBichoDirector().GetDescPos_INSTANCE());
		}
		MandaADirector(VeAPuntoEnFormacion(pAccion.DescPos, pAccion.fVel, bCorriendo, PoseCargando));	
	}

	private void RunPatrullandoEsperando()
	{
		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueRuta();
			}
		}
	}

	private void EntraEnPatrullandoEsperando()
	{
		// Pongo a todos los patrulleros y al director que dejen lo que estan haciendo porque se
		// ponen con algo diferente (Si ya lo estan haciendo no ocurre nada)
		MandaAPatrulleros(DejaLoQueHaces());

		CEscala.TAcc_Esperar pAccion =  (CEscala.TAcc_Esperar)m_pAccion;
		MandaADirector( Espera((uint)pAccion.iTiempo));	

	}

	private void RunPatrullandoEncarando()
	{
		// Pueden estallar explosiones
		if(!GestionoEvento())
		{	
			if(HanTerminadoTodos())
			{
				SigueRuta();
			}
		}
	}

	private void EntraEnPatrullandoEncarando()
	{
		CEscala.TAcc_Encararse pAccion =  (CEscala.TAcc_Encararse)m_pAccion;
		MandaATodos(EncaraAngulo(pAccion.Angulo));	
	}
	
	private void RunPatrullandoTirandoseAlSuelo()
	{
		if(HanTerminadoTodos())
		{
			SigueRuta();
		}
	}

	private void EntraEnPatrullandoTirandoseAlSuelo()
	{
		MandaATodos(CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO));	
	}

	private void RunPatrullandoArrodillandose()
	{
		if(HanTerminadoTodos())
		{
			SigueRuta();
		}
	}

	private void EntraEnPatrullandoArrodillandose()
	{
		MandaATodos(CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO));	
	}

	private void RunPatrullandoLevantandose()
	{
		if(HanTerminadoTodos())
		{
			SigueRuta();
		}
	}

	private void EntraEnPatrullandoLevantandose()
	{
		MandaATodos(CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL));	
	}

	private void RunPatrullandoPasandoPorTransfer()
	{
		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueRuta();
			}
		}
	}

	private void EntraEnPatrullandoPasandoPorTransfer()
	{
		CEscala.TAcc_IrATransfer pAccion =  (CEscala.TAcc_IrATransfer)m_pAccion;

		bool bCorriendo;
		CGestorEstadosLogicos.TEstadoLogico PoseCargando;
		if(pAccion.Modo == CEscala.TModoIrAPunto.MIAP_CORRIENDO) bCorriendo = true ;
		else bCorriendo = false;
		if(pAccion.Modo == CEscala.TModoIrAPunto.MIAP_ARRASTRANDO) PoseCargando = CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO;
		else PoseCargando = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
		MandaATodos(PasaPorTransfer(pAccion.pTransfer, pAccion.fVel, bCorriendo, PoseCargando));	
	}

	private void RunPatrullandoLanzandoTrigger()
	{
		if(HaTerminadoDirector())
		{
			SigueRuta();
		}
	}

	private void EntraEnPatrullandoLanzandoTrigger()
	{
		LanzaTriggerRuta();
		// Espera 0 indefinido..., se ejecutara infinitas veces el director pero NO los patrulleros.
		MandaADirector(Espera(0));	
	}

	private void RunPatrullandoEnlazandoConRuta()
	{
		if(HaTerminadoDirector())
		{
			SigueRuta();
		}
	}

	private void EntraEnPatrullandoEnlazandoConRuta()
	{
		EnlazaConRuta();
		// Espera 0 indefinido..., se ejecutara infinitas veces el director pero NO los patrulleros.
		MandaADirector(Espera(0));	
	}

	private void RunPatrullandoEnlazandoConRutaFinal()
	{
		if(HaTerminadoDirector())
		{
			SigueRuta();
		}
	}

	private void EntraEnPatrullandoEnlazandoConRutaFinal()
	{
		EnlazaConRutaFinal();
		// Espera 0 indefinido..., se ejecutara infinitas veces el director pero NO los patrulleros.
		MandaADirector(Espera(0));	
	}

	private void RunEncarcelandoYendo()
	{
		MantenerFormacion();

		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				// This goes to the waiting state only if the walk succeeded and there are still
				// prisoners. If it failed, or there are no prisoners left, the squad regroups
				// instead, so the wait never starts with nothing to wait for.
				if(ConExito() && GetCantDetenidos()!=0)
				{
					QuitaTrazaSegunEstado();
					EntraEnEncarcelandoEsperando();
					CambiaAEstado(TEstado.ST_EncarcelandoEsperando);
				}
				else
				{
					QuitaTrazaSegunEstado();
					EntraEnReagrupando();
					CambiaAEstado(TEstado.ST_Reagrupando);
				}
			}
		}
	}

	private void EntraEnEncarcelandoYendo()
	{
		MandaADirector( VeAPuntoYEncaraAndando(m_DescPosCercaCarcel, m_AnguloCarcel));
	}

	private void RunEncarcelandoEsperando()
	{
		if(!GestionoEvento())
		{
			if(GetCantDetenidos() == 0)
			{
				VuelveALoQueHacias();
			}
		}
	}

	private void EntraEnEncarcelandoEsperando()
	{
		// Los patrulleros se quedan quietos y los detenidos se van hacia la carcel
		MandaAPatrulleros(DejaLoQueHaces());
		// El Director se gira hacia el detenido mas cercano a el:
		MandaADirector(EncaraPosicion(DetenidoMasCercanoADirector().GetpDescPos()));
		
		// The prisoners are sent off last, after the guards stop and the director turns;
		// RunEncarcelandoEsperando waits until the prisoner count reaches 0.
		MandaADetenidos(DetEntraEnCarcel(m_iIndiceCarcel));		// Los detenidos se van hacia la carcel encerrar 	
	}

	private void RunInvasionDejandoDeSerFantasma()
	{
		if(HanTerminadoTodos())
		{
			QuitaTrazaSegunEstado();
			EntraEnReagrupando();
			CambiaAEstado(TEstado.ST_Reagrupando);
		}
	}

	private void EntraEnInvasionDejandoDeSerFantasma()
	{
		MandaATodos(DejaDeSerFantasma());

		// The mode is set to invading in the same step as the "stop being a ghost" order, so the
		// map markers change at once, before the squad regroups.
		SetEstadoGeneral(TEstadoGeneral.STG_Invadiendo);
	}

	private void RunInvasionYendo()
	{
		// nota.Ya que el director puede ser recogido (y cogido) por el patrullero le estamos pidiendo la formacion como en otro patrullaje.
		MantenerFormacion();		

		if(!GestionoEvento())
		{	
			if(HaTerminadoDirector())
			{
				SigueInvasion();
			}
		}
	}

	private void EntraEnInvasionYendo()
	{
		MandaADirector( VeAPuntoCorriendo(m_Operacion.DescPos));	
	}

	private void RunInvasionYendoPorTransfer()
	{
		// nota.Ya que el director puede ser recogido (y cogido) por el patrullero le estamos pidiendo la formacion como en otro patrullaje.
		MantenerFormacion();		

		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				QuitaTrazaSegunEstado();
				EntraEnInvasionYendoPorTransferResto();
				CambiaAEstado(TEstado.ST_InvasionYendoPorTransferResto);
			}
		}
	}

	private void EntraEnInvasionYendoPorTransfer()
	{
		// El director envia a la puerta a ver si esta libre, antes he comprobado que estaba libre
		MandaADirector(PasaPorTransferCorriendo(m_Operacion.pBicho));	
	}

	private void RunInvasionYendoPorTransferResto()
	{
		// nota.Ya que el director puede ser recogido (y cogido) por el patrullero le estamos pidiendo la formacion como en otro patrullaje.
		MantenerFormacion();		

		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueInvasion();
			}
		}
	}
	private void EntraEnInvasionYendoPorTransferResto()
	{
		// Una vez que ha hecho el transfer notifica al resto que suya de momento no hay, asi que el resto va corriendo hacia el director.
		MandaAPatrulleros( PasaPorTransferCorriendo(m_Operacion.pBicho));	

		MandaADirector( VeAPuntoCorriendo(m_Operacion.DescPos));	
	}

	private void RunScriptYendo()
	{
		// nota.Ya que el director puede ser recogido (y cogido) por el patrullero le estamos pidiendo la formacion como en otro patrullaje.
		MantenerFormacion();		

		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueScript();
			}
		}
	}

	private void EntraEnScriptYendo()
	{
		CScript.TDatosLineaIrAPos DatosAccion = new CScript.TDatosLineaIrAPos();

		m_pSigueScript.LineaAct_GetDatosIrAPos(DatosAccion);

		MandaADirector( DatosAccion.bCorriendo ? VeAPuntoCorriendo(DatosAccion.pDPos) : VeAPuntoAndando(DatosAccion.pDPos));	
	}

	private void RunScriptEsperando()
	{
		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueScript();
			}
		}
	}

	private void EntraEnScriptEsperando()
	{
		// Pongo a todos los patrulleros y al director que dejen lo que estan haciendo porque se
		// ponen con algo diferente (Si ya lo estan haciendo no ocurre nada)
		MandaAPatrulleros(DejaLoQueHaces());

		MandaADirector( Espera((uint)m_pSigueScript.LineaAct_GetTiempo_Espera()));	
	}

	private void RunScriptEsperandoInfinito()
	{
		// Puede llegar un evento...
		GestionoEvento();
		// ...pero acaba la espera.
	}

	private void EntraEnScriptEsperandoInfinito()
	{
		// Pongo a todos los patrulleros y al director que dejen lo que estan haciendo porque se
		// ponen con algo diferente (Si ya lo estan haciendo no ocurre nada)
		MandaAPatrulleros(DejaLoQueHaces());

		// uint.MaxValue is used as an effectively endless wait; only an event handled in
		// RunScriptEsperandoInfinito gets the squad out.
		MandaADirector( Espera(uint.MaxValue));
	}

	private void RunScriptDisparandoPos()
	{
		if(HaTerminadoDirector())
		{
			SigueScript();
		}
	}

	private void EntraEnScriptDisparandoPos()
	{
		// Solo dispara el director
		MandaADirector( DisparaFogueo(m_pSigueScript.LineaAct_GetDPos_DisparaPos()));
	}

	private void RunScriptIgnorando()
	{
		// Ignora cualquier evento por lo que solo comprueba el estado de la linea actual
		// para el avance del estado de los scripts.
		SigueScript();
	}

	private void EntraEnScriptIgnorando()
	{
	}
	
	private void RunScriptFantasma()
	{
		if(HanTerminadoTodos())
		{
			SigueScript();
		}
	}

	private void EntraEnScriptFantasma()
	{
		// Pongo a todos los patrulleros y al director que dejen lo que estan haciendo porque se
		// ponen con cosas fantasmales.
		MandaATodos(SeFantasma());
	}

	private void RunScriptDejandoDeSerFantasma()
	{
		if(HanTerminadoTodos())
		{
			SigueScript();
		}
	}

	private void EntraEnScriptDejandoDeSerFantasma()
	{
		// Pongo a todos los patrulleros y al director que dejen lo que estan haciendo porque se ponen
		// con cosas de no ser fantasmales.
		MandaATodos(DejaDeSerFantasma());
	}

	private void RunScriptInvasion()
	{
		SigueInvasion();
	   		
	}

	private void EntraEnScriptInvasion()
	{
		// Inicia el estado para la invasion 
		if(Globals.g_pMundo.GetMapaInvasion() != null)
		{
			SetEstadoGeneral(TEstadoGeneral.STG_Invadiendo);
			m_pInvasion.Init(Globals.g_pMundo.GetMapaInvasion(), m_pSigueScript.LineaAct_GetNodoInicialMapaInvasion());
		}
	}

	private void RunScriptCambiandoVisibilidad()
	{
		if(HanTerminadoTodos())
		{
			SigueScript();
		}
	}

	private void EntraEnScriptCambiandoVisibilidad()
	{
		if(m_pSigueScript.LineaAct_Get_SetInvisible())
			MandaATodos(HazteInvisible());	
		else
			MandaATodos(HazteVisible());	
	}


	private void RunScriptRutaYendoAPunto()
	{
		MantenerFormacion();

		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueRutaScript();
			}
		}
	}

	private void EntraEnScriptRutaYendoAPunto()
	{
		CEscala.TAcc_IrAPunto pAccion =  (CEscala.TAcc_IrAPunto)m_pAccion;

		bool bCorriendo;
		CGestorEstadosLogicos.TEstadoLogico PoseCargando;
		if(pAccion.Modo == CEscala.TModoIrAPunto.MIAP_CORRIENDO) bCorriendo = true ;
		else bCorriendo = false;
		if(pAccion.Modo == CEscala.TModoIrAPunto.MIAP_ARRASTRANDO) PoseCargando = CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO;
		else PoseCargando = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;

		// Si la posicion es invalida significa que es el punto donde estaba el director lo utilizamos
		if(pAccion.DescPos.pSector == null)
		{
			pAccion.DescPos.CopyFrom(GetBichoDirector().GetDescPos_INSTANCE());
		}
		MandaADirector(VeAPuntoEnFormacion(pAccion.DescPos, pAccion.fVel, bCorriendo, PoseCargando));	
	}

	private void RunScriptRutaEsperando()
	{
		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueRutaScript();
			}
		}
	}

	private void EntraEnScriptRutaEsperando()
	{
		// Pongo a todos los patrulleros y al director que dejen lo que estan haciendo porque se
		// ponen con algo diferente (Si ya lo estan haciendo no ocurre nada)
		MandaATodos(DejaLoQueHaces());

		CEscala.TAcc_Esperar pAccion =  (CEscala.TAcc_Esperar)m_pAccion;
		MandaADirector( Espera((uint)pAccion.iTiempo));	

	}

	private void RunScriptRutaEncarando()
	{
		// Pueden estallar explosiones
		if(!GestionoEvento())
		{	
			if(HanTerminadoTodos())
			{
				SigueRutaScript();
			}
		}
	}

	private void EntraEnScriptRutaEncarando()
	{
		CEscala.TAcc_Encararse pAccion =  (CEscala.TAcc_Encararse)m_pAccion;
		MandaATodos(EncaraAngulo(pAccion.Angulo));	
	}
	
	private void RunScriptRutaTirandoseAlSuelo()
	{
		if(HanTerminadoTodos())
		{
			SigueRutaScript();
		}
	}

	private void EntraEnScriptRutaTirandoseAlSuelo()
	{
		MandaATodos(CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_AGACHADO));	
	}

	private void RunScriptRutaLevantandose()
	{
		if(HanTerminadoTodos())
		{
			SigueRutaScript();
		}
	}

	private void EntraEnScriptRutaLevantandose()
	{
		MandaATodos(CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL));	
	}

	private void RunScriptRutaArrodillandose()
	{
		if(HanTerminadoTodos())
		{
			SigueRutaScript();
		}
	}

	private void EntraEnScriptRutaArrodillandose()
	{
		MandaATodos(CambiaPostura(CGestorEstadosLogicos.TEstadoLogico.EL_ARRODILLADO));	
	}

	private void RunScriptRutaPasandoPorTransfer()
	{
		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				SigueRutaScript();
			}
		}
	}

	private void EntraEnScriptRutaPasandoPorTransfer()
	{
		CEscala.TAcc_IrATransfer pAccion =  (CEscala.TAcc_IrATransfer)m_pAccion;

		bool bCorriendo;
		CGestorEstadosLogicos.TEstadoLogico PoseCargando;
		if(pAccion.Modo == CEscala.TModoIrAPunto.MIAP_CORRIENDO) bCorriendo = true ;
		else bCorriendo = false;
		if(pAccion.Modo == CEscala.TModoIrAPunto.MIAP_ARRASTRANDO) PoseCargando = CGestorEstadosLogicos.TEstadoLogico.EL_TUMBADO;
		else PoseCargando = CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL;
		MandaATodos(PasaPorTransfer(pAccion.pTransfer, pAccion.fVel, bCorriendo, PoseCargando));	
	}

	private void RunScriptRutaLanzandoTrigger()
	{
		if(HaTerminadoDirector())
		{
			SigueRutaScript();
		}
	}

	private void EntraEnScriptRutaLanzandoTrigger()
	{
		LanzaTriggerRuta();
		// Espera 0 indefinido..., se ejecutara infinitas veces el director pero NO los patrulleros.
		MandaADirector(Espera(0));	
	}

	private void RunScriptRutaEnlazandoConRuta()
	{
		if(HaTerminadoDirector())
		{
			SigueRutaScript();
		}
	}

	private void EntraEnScriptRutaEnlazandoConRuta()
	{
		EnlazaConRuta();
		// Espera 0 indefinido..., se ejecutara infinitas veces el director pero NO los patrulleros.
		MandaADirector(Espera(0));	
	}

	private void RunScriptRutaYendoPoseCostumbrista()
	{
		// pAccion is cast here but not used; the cast still fails if the current action is not a
		// pose action.
		CEscala.TAcc_PoseCostumbrista pAccion =  (CEscala.TAcc_PoseCostumbrista)m_pAccion;

		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				QuitaTrazaSegunEstado();
				EntraEnScriptRutaPoseCostumbrista();
				CambiaAEstado(TEstado.ST_ScriptRutaPoseCostumbrista);
			}
			else
			{
				// The formation is kept only while the director is still walking; once it arrives,
				// the squad switches to the pose state.
				MantenerFormacion();
			}
		}
	}
	private void EntraEnScriptRutaYendoPoseCostumbrista()
	{
		CEscala.TAcc_PoseCostumbrista pAccion =  (CEscala.TAcc_PoseCostumbrista)m_pAccion;

		MandaADirector(VeAPuntoEnFormacion(pAccion.DescPos, VEL_COSTUMBRISTA, false, CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL));	
	}

	private void RunScriptRutaPoseCostumbrista()
	{
		// Quizas ocurra un evento interesante!
		GestionoEvento();
	}

	private void EntraEnScriptRutaPoseCostumbrista()
	{
		CEscala.TAcc_PoseCostumbrista pAccion =  (CEscala.TAcc_PoseCostumbrista)m_pAccion;

		// Tanto el director como los patrulleros se ponen a hacer lo que les ha marcado cada uno
		uint i;
		// Poses are given by index to the guard with the same index, index 0 being the director.
		// The loop stops at whichever runs out first: extra poses are dropped, and extra guards
		// get no pose.
		for (i=0; i<pAccion.PosesCostumbristas.Cuenta() && i<GetCantBichos(); i++)
		{
			// El bicho correspondiente a esta pose:
			uint j;
			j=i ; // 0 es el num uno
			CPatrullero pPatru = GetPatru(j);
			// La pose:
			TPoseCostumbrista PoseCostumbrista = pAccion.PosesCostumbristas.GetElem((int)i);
			// ...que se ponga el wapo:
			MandaAPatrullero(j , PonteEnCostumbrista(PoseCostumbrista));	
		}
	}

	private void RunSinPatrullajeYendoAPosReposo()
	{
		// nota.Ya que el director puede ser recogido (y cogido) por el patrullero le estamos pidiendo la formacion como en otro patrullaje.
		MantenerFormacion();	

		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				QuitaTrazaSegunEstado();
				EntraEnSinPatrullajeReagrupando();
				CambiaAEstado(TEstado.ST_SinPatrullajeReagrupando);
			}
		}
	}

	private void EntraEnSinPatrullajeYendoAPosReposo()
	{
		MandaADirector( VeAPuntoYEncaraAndando(m_DescPosReposo, m_AngReposo));
	}

	private void RunSinPatrullajeReagrupando()
	{
		if(!GestionoEvento())
		{
			if(HanTerminadoTodos())
			{
				QuitaTrazaSegunEstado();
				EntraEnSinPatrullajeEsperandoInfinito();
				CambiaAEstado(TEstado.ST_SinPatrullajeEsperandoInfinito);
			}
		}
	}

	private void EntraEnSinPatrullajeReagrupando()
	{
		// Only a squad with more than one guard needs to form up around the director; a lone guard
		// sends no order.
		if(GetCantPatrulleros() > 1)
			MandaATodosEnFormacion( VeAPuntoYEncaraAndando(GetpDescPosDirector(),GetAnguloDirector()));
	}

	private void RunSinPatrullajeEsperandoInfinito()
	{
		GestionoEvento();
	}

	private void EntraEnSinPatrullajeEsperandoInfinito()
	{
		MandaAPatrulleros(DejaLoQueHaces());
		// The guards are stopped before the cache order, so the cache is turned on while they
		// stand still.
		MandaAPatrulleros(ActivadLaCache());

	}

	private void RunAtendiendoAtadoYAmordazadoYendo()
	{
		if(!GestionoEvento())
		{
			if(HanTerminadoTodos())
			{
				if(ConExito())
				{
					QuitaTrazaSegunEstado();
					EntraEnAtendiendoAtadoYAmordazadoEsperando();
					CambiaAEstado(TEstado.ST_AtendiendoAtadoYAmordazadoEsperando);
				}
				else
				{
					// If the squad failed to reach the bound captive, this event is ignored so
					// that the squad does not re-enter the same attendance right after regrouping.
					m_Sentidos.IgnoraEvento(m_EventoInteresante);
					QuitaTrazaSegunEstado();
					EntraEnReagrupando();
					CambiaAEstado(TEstado.ST_Reagrupando);
				}
			}
		}
	}

	private void EntraEnAtendiendoAtadoYAmordazadoYendo()
	{
		PausaScript(); // Hemos llegado a un evento... rompemos un script si hubiera

		
		// Le decimos al Sentidos que no atienda a otras cosas durante un tiempo
		m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad() + 1);

		// El resto de los patrulleros se van corriendo a la posicion a modo de semicirculo
		MandaAPatrullerosEnSemicirculo(VeAPuntoCorriendo(m_EventoInteresante.GetpDescPos()));

		// El director corriendo se va hacia el sujeto
		MandaADirector(VeATargetCorriendo(m_EventoInteresante.GetTarget()));

		// Pepegamos la traza de laser, esta traza quita antes cualquiera otra que pudiera tener:
		PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
	}

	private void RunAtendiendoAtadoYAmordazadoEsperando()
	{
		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				QuitaTrazaSegunEstado();		
				EntraEnReagrupando();				// y reagrupar
				CambiaAEstado(TEstado.ST_Reagrupando);
			}
		}
	}

	private void EntraEnAtendiendoAtadoYAmordazadoEsperando()
	{
		// El director le suelta un discurso:
		m_EventoInteresante.GetTarget().GetBichoAunqueSeaDummy().RecibeMensaje(148, null);

		// 50 is passed to Espera, giving time for the speech sent just before to be heard before
		// the squad regroups.
		MandaADirector(Espera(50)); // Que espere un poco... se que es raro pero para tener todo lo escuchado

		// Pepegamos la traza de laser, esta traza quita antes cualquiera otra que pudiera tener:
		PonTrazaLaser(GetBicho(0), m_EventoInteresante.GetBicho());
	}

	private void RunAtendiendoTioEnPelotasYendo()
	{
		if(!GestionoEvento())
		{
			if(HanTerminadoTodos())
			{
				// Nota. Solo se ignora el evento hasta cierto punto,
				// como resultado los patrulleros volveran a detectarlo tarde o temprano.
				m_Sentidos.IgnoraEvento(m_EventoInteresante);

				// reagrupar
				QuitaTrazaSegunEstado();
				EntraEnReagrupando();				
				CambiaAEstado(TEstado.ST_Reagrupando);
			}
		}
	}

	private void EntraEnAtendiendoTioEnPelotasYendo()
	{
		PausaScript(); // Hemos llegado a un evento... rompemos un script si hubiera

		// Le decimos al Sentidos que no atienda a otras cosas durante un tiempo
		m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad() + 1);

		// El director pregunta hacia el bicho cual es el hotspot que lo descubrio:
		TINFO_TIO_EN_PELOTAS	Info = new TINFO_TIO_EN_PELOTAS();
		MandaADirectorPreguntarATioEnPelotas(Info);
		// The squad only runs to the spot when both bits 1 and 2 of the reply are set; otherwise
		// no movement orders are given, and the HanTerminadoTodos check in Run ends the state.
		if((Info.uFlags & 2u) != 0 && (Info.uFlags & 1u) != 0)
		{
			// El director se va corriendo hacia aquel lugar
			MandaADirector(VeAPuntoCorriendo(Info.descPosDondeOcurrio));

			// El resto de los patrulleros se van corriendo a la posicion a modo de semi circulo
			MandaAPatrullerosEnSemicirculo(VeAPuntoCorriendo(Info.descPosDondeOcurrio)); // Tambien
		}
	}

	private void RunAtendiendoCable()
	{
		if(!GestionoEvento())
		{
			if(HaTerminadoDirector())
			{
				QuitaTrazaSegunEstado();
				EntraEnReagrupando();
				CambiaAEstado(TEstado.ST_Reagrupando);
			}
		}
	}

	private void EntraEnAtendiendoCable()
	{
		PausaScript(); // Hemos llegado a un evento... rompemos un script si hubiera

		// Le decimos al Sentidos que no atienda a otras cosas durante un tiempo
		m_Sentidos.IgnoraPrioridad(m_EventoInteresante.GetPrioridad() + 1);

		// El resto de los patrulleros se quedan quietos analizando el entorno
		MandaAPatrulleros(DejaLoQueHaces());
		// y el director
		MandaADirector(MiraAlrededor());
	}

	private void RunAtendiendoFosoYendo()
	{
		if(!GestionoEvento())
		{
			if(HanTerminadoTodos())
			{
				QuitaTrazaSegunEstado();
				EntraEnAtendiendoFosoMirandoAlrededor();
				CambiaAEstado(TEstado.ST_AtendiendoFosoMirandoAlrededor);
			}
		}
	}

	private void EntraEnAtendiendoFosoYendo()
	{
		// El resto de los patrulleros se quedan quietos analizando el entorno
		MandaAPatrulleros(DejaLoQueHaces());

		// y el director se va corriendo hacia la posicion del evento
		MandaADirector(VeAPuntoCorriendo(m_EventoInteresante.GetpDescPos()));
	}

	private void RunAtendiendoFosoMirandoAlrededor()
	{
		if(!GestionoEvento())
		{
			if(HanTerminadoTodos())
			{
				// The pit's object gets message 183 only after everyone has finished looking
				// around.
				m_EventoInteresante.GetBicho().RecibeMensaje(183, null);
				QuitaTrazaSegunEstado();
				EntraEnReagrupando();
				CambiaAEstado(TEstado.ST_Reagrupando);
			}
		}
	}
	private void EntraEnAtendiendoFosoMirandoAlrededor()
	{
		// El director se pone a buscar
		MandaADirector(MiraAlrededor());
	}

	private void RunAtendiendoMolotov()
	{
		if(!GestionoEvento())
		{
			if(HanTerminadoTodos())
			{
				QuitaTrazaSegunEstado();
				EntraEnReagrupando();
				CambiaAEstado(TEstado.ST_Reagrupando);
			}
		}
	}

	private void EntraEnAtendiendoMolotov()
	{
		// El líder grita pidiendo ayuda

		// Estos últimos miran alrededor
		MandaADirector(GritadAlarma());
		MandaAPatrulleros(MiraAlrededor());
		MandaADirector(MiraAlrededor());

	}

	private void SetEstadoGeneral(TEstadoGeneral EstadoGeneral)
	{
		TSubTipoTrazaBicho SubTipoTraza = TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_NODEFINIDO;
		// La traza para identificarlos en el mapa
		switch(EstadoGeneral & TEstadoGeneral.FLG_MascaraEstado)
		{
		case TEstadoGeneral.STG_SiguiendoScript:	SubTipoTraza = TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0;	break;
		case TEstadoGeneral.STG_Independiente:		SubTipoTraza = TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_1;	break;
		case TEstadoGeneral.STG_Invadiendo:			SubTipoTraza = TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_2;	break;
		case TEstadoGeneral.STG_Inutil:				SubTipoTraza = TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_3;	break;
		}
		uint i = GetCantBichos();
		// Counts down from GetCantBichos()-1 to 0; the post-decrement makes the loop body never
		// run when the count is 0. Empty slots, where GetPatru returns null, are skipped.
		while(i-- != 0)
		{
			if(GetPatru(i) != null)
			{
				GetBicho(i).SetSubTipoTrazaBicho(SubTipoTraza);
			}
		}

		// Podemos decirle si le interesan o no los eventos relacionados con muertos 
		m_EstadoGeneral = (uint)EstadoGeneral;
		// The four dead-body event types are turned on or off together by the new mode.
		bool bIgnora = !AtiendoCadaveres();
		m_Sentidos.SetIgnoraTipo(CEvento.TTipoEvento.VEO_MUERTO_CONOCIDO			,bIgnora);
		m_Sentidos.SetIgnoraTipo(CEvento.TTipoEvento.VEO_ALIADO_MUERTO_CONOCIDO		,bIgnora);
		m_Sentidos.SetIgnoraTipo(CEvento.TTipoEvento.VEO_MUERTO_DESCONOCIDO			,bIgnora);
		m_Sentidos.SetIgnoraTipo(CEvento.TTipoEvento.VEO_ALIADO_MUERTO_DESCONOCIDO	,bIgnora);
	}

	// *************************************************************
	// Patrullaje jodido
	private void SetPatrullajeJodido()
	{
		// Sets only the top bit, leaving the general mode in the low bits untouched, so
		// GetEstadoGeneral keeps returning the same mode while the flag is on.
		m_EstadoGeneral |= 0x80000000u;
	}
	private void ClrPatrullajeJodido()
	{
		// Clears only the top bit; the mode bits survive, so clearing the flag never changes the
		// reported general mode.
		m_EstadoGeneral &= 0x7FFFFFFFu;
	}

	// *************************************************************
	// Consultas

	private TEstadoGeneral GetEstadoGeneral()
	{
		// Only the low four bits hold the general mode; the top bit is the "patrullaje jodido"
		// flag set by SetPatrullajeJodido, so it is masked out here. Example: 0x80000002 reads
		// back as mode value 2 with the flag still set.
		return((TEstadoGeneral)(m_EstadoGeneral & 0x0Fu));
	}

	private bool GetPatrullajeJodido()
	{
		return((m_EstadoGeneral & 0x80000000u) != 0);
	}


	// *************************************************
	// Metodos que se mandan llamar unos a otros según
	// cambiaba la situación del estado.

	private void CambiaAEstado(TEstado EstadoNuevo)
	{
		// The new state is stored before the watchers and the "apartable" flag are refreshed,
		// because both read m_Estado.
		m_Estado = EstadoNuevo;

		// Poner si un patrulleros miran o no y actualizar de ser necesario.
		MandaOrdenesAVigiladores();

		// En esta funcion suceden algunas verificaciones y en base a ellas
		// se actualiza el pendon de apartables
		ActualizaApartable();
	}

	/// <summary>
	/// The order of checks is the priority: prisoners waiting to be jailed come first, then a
	/// pending return to the rest position, then the general mode. A prisoner is only taken to jail
	/// when a jail index has been set (not -1).
	/// </summary>
	private void VuelveALoQueHacias()
	{
		// Si tiene detenidos que quedan por recoger
		if(GetCantDetenidos() != 0 && m_iIndiceCarcel != -1)
		{	
			QuitaTrazaSegunEstado();
			EntraEnEncarcelandoYendo();
			CambiaAEstado(TEstado.ST_EncarcelandoYendo);
		}
		// Si tiene pendiente de llegar a una posRepos sin patrullar, vamos allí.
		else if(GetPatrullajeJodido())
		{
			QuitaTrazaSegunEstado();
			EntraEnSinPatrullajeYendoAPosReposo();
			CambiaAEstado(TEstado.ST_SinPatrullajeYendoAPosReposo);
		}
		// Si esta invadiendo:
		else if(GetEstadoGeneral() == TEstadoGeneral.STG_Invadiendo)
		{
			SigueInvasion();
		}
		// Si esta de scripta patrullar del bueno... 
		else if(GetEstadoGeneral() == TEstadoGeneral.STG_SiguiendoScript)
		{
			SigueScript();
		}
		// Si esta en modo independiente:
		else if(GetEstadoGeneral() == TEstadoGeneral.STG_Independiente)
		{	
			PonEstadoEscala();		// Volvemos a donde estaba haciendo la escala
		}
	}

	private void SigueRuta()
	{
		// No hay que hacer evaluaciones, solo hacemos lo que toque para que siga su ejecucion:
		m_pStScript.bDisponibleParaScript = true;
		// When TerminaEscala returns true, nothing else happens here and the current state stays
		// as it is until something else moves it on.
		if(!TerminaEscala())
		{
			if(SiguienteEscala())
			{
				PonEstadoEscala();
			}
			else
			{
				// Si no hay siguiente o no pasamos al siguiente tenemos que reagrupar e ir a por el.
				VuelveALoQueHacias();
			}
		}
	}

	private void PonEstadoEscala()
	{
		// If there is no current action, it tries to load the next step first. If that still
		// leaves it null, the switch is skipped and the state does not change.
		if(m_pAccion == null)
		{
			// Por si aca por casualidad!
			SiguienteEscala();
		}
		if (m_pAccion != null)
		{
			// Verbs not listed here change nothing. V_POSE_COSTUMBRISTA goes into the script-route
			// pose state even from a plain route.
			switch (m_pAccion.Verbo)
			{
				case CEscala.TVerbo.V_ESPERAR:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoEsperando();
					CambiaAEstado(TEstado.ST_PatrullandoEsperando);
					break;

				case CEscala.TVerbo.V_IR_A_PUNTO:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoYendoAPunto();
					CambiaAEstado(TEstado.ST_PatrullandoYendoAPunto);
					break;

				case CEscala.TVerbo.V_ENCARARSE:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoEncarando();
					CambiaAEstado(TEstado.ST_PatrullandoEncarando);
					break;

				case CEscala.TVerbo.V_IR_A_TRANSFER:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoPasandoPorTransfer();
					CambiaAEstado(TEstado.ST_PatrullandoPasandoPorTransfer);
					break;

				case CEscala.TVerbo.V_TIRARSE_AL_SUELO:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoTirandoseAlSuelo();
					CambiaAEstado(TEstado.ST_PatrullandoTirandoseAlSuelo);
					break;

				case CEscala.TVerbo.V_LEVANTARSE:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoLevantandose();
					CambiaAEstado(TEstado.ST_PatrullandoLevantandose);
					break;

				case CEscala.TVerbo.V_ARRODILLARSE:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoArrodillandose();
					CambiaAEstado(TEstado.ST_PatrullandoArrodillandose);
					break;

				case CEscala.TVerbo.V_LANZAR_TRIGGER:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoLanzandoTrigger();
					CambiaAEstado(TEstado.ST_PatrullandoLanzandoTrigger);
					break;

				case CEscala.TVerbo.V_ENLAZAR_CON_RUTA:
					QuitaTrazaSegunEstado();
					EntraEnPatrullandoEnlazandoConRuta();
					CambiaAEstado(TEstado.ST_PatrullandoEnlazandoConRuta);
					break;

				case CEscala.TVerbo.V_POSE_COSTUMBRISTA:
					QuitaTrazaSegunEstado();
					EntraEnScriptRutaYendoPoseCostumbrista();
					CambiaAEstado(TEstado.ST_ScriptRutaYendoPoseCostumbrista);
					break;
			}
		}							
	}
}
