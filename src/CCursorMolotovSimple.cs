/// <summary>
/// Molotov cursor: it decides whether a cocktail can be thrown under the mouse and sends the throw
/// order on a left click. PuedeLanzarGranada holds the test: the character must carry a molotov. A
/// window, door, ladder or ladder access is then checked as a throw through to another place. An
/// empty point must lie in the ally's own scenario or in the one it is peeking at. GetCursorGrafico
/// combines that test with EsSensibleABicho to choose a plain throw or a throw through a transfer.
/// EvVisor_ClickEnMundo switches on that graphic.
/// </summary>
public class CCursorMolotovSimple : CCursorLogicoSimple {

    //---[ Incializacion-Parada ]-------------------------------------------------------------------------

	public CCursorMolotovSimple() {
		
	}

	public override int Init() {
		BorraVars();
		return(base.Init());
	}

	public override void End() {
		if(IsOk()!=false)
		{
			LiberaVars();
			base.End();
		}
	}



	//dada una descripcion de posicion , te devuelve el cursor grafico activado
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable) {
		CursorGrafico.Val	Cursor;
		Cursor = CursorGrafico.Val.NMOLOTOV;
		// pDescPosCursor is read directly and must be non-null.
		if(pDescPosCursor.pBichoBajoCursor != null)
		{
			// When the character under the cursor is a passage this cursor reacts to and a throw
			// is possible, the throw goes through it. Otherwise a possible throw is offered as a
			// plain throw at the point.
			if(EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable) && PuedeLanzarGranada(pDescPosCursor, pBichoManejable))
			{
				Cursor = CursorGrafico.Val.MOLOTOV_POR_TRANSFER;
			}
			else if(pBichoManejable != null && PuedeLanzarGranada(pDescPosCursor, pBichoManejable))
			{
				Cursor = CursorGrafico.Val.MOLOTOV;
			}
			else if( (pBichoManejable != null) && (PuedeLanzarGranada(pDescPosCursor, pBichoManejable)))
			{
				Cursor = CursorGrafico.Val.MOLOTOV;
			}
		}
		else if(pBichoManejable != null && PuedeLanzarGranada(pDescPosCursor, pBichoManejable))
		{
			Cursor = CursorGrafico.Val.MOLOTOV;
		}
		return(Cursor);
	}	


	
	//---[ Eventos ]---------------------------------------------------------------------------------------
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable) {
		bool bMandarOrden;
		bMandarOrden = false;
		TOrdenUsuario pOrden;
		pOrden = new TOrdenUsuario();
		pOrden.RellenaValoresPorDefecto();

		// pInfoPulsacion and pBichoManejable are used without null checks, and an order is only
		// sent when a case sets bMandarOrden.
		switch(pInfoPulsacion.pEvInput.Tipo)
		{
			case TEvInput.TTipo.RIGHTUNCLICK:
			{
				// A right release only stops a moving character. CompruebaBotonDerechoDesactiva
				// refuses to switch the cursor off in exactly that state.
				if(pBichoManejable.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
				{
					pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					bMandarOrden = true;
				}
				break;
			}
			case TEvInput.TTipo.LEFTCLICK:
			case TEvInput.TTipo.LEFTDOUBLECLICK:
			{
				//si el click se hizo sobre un bicho con el que se puede lanzar por transfer
				if(pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTDOUBLECLICK) pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				// Any graphic other than MOLOTOV or MOLOTOV_POR_TRANSFER, such as NMOLOTOV, sends
				// nothing.
				switch(GetCursorGrafico(pInfoPulsacion.pDescPosCursor, pBichoManejable))
				{
					case CursorGrafico.Val.MOLOTOV:
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV;
						pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						bMandarOrden = true;
						break;
					}
					case CursorGrafico.Val.MOLOTOV_POR_TRANSFER:
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_LANZA_MOLOTOV_POR_TRANSFER;
						pOrden.u.pBicho = pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
						bMandarOrden = true;
						break;
					}
				}
				break;
			}
		}



		if(bMandarOrden)
		{
			this.MandaOrden(pOrden, false);
		}

	}




	public bool puedeLanzarMolotov(TDescPosicionCursor pPosCursor, CBicho pBichoSeleccionado) {
		return(true);
	}

	//chequea que se pueda desactivar el cursor al usar el boton derecho
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable) {
		return( ! (pBichoManejable.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO)));
	}	




	//---[ Serializacion (pickle) ]------------------------------------------------------------------------

	public override int Serialise(ISavRW _pRW)  {
		int nError;
		nError = Base.RET_OK;

		if(_pRW.IsReading()!=false)
		{
			BorraVars();
		}
		nError = base.Serialise(_pRW);
		
		return(nError);
	}	




	//---[ Funciones privadas ]----------------------------------------------------------------------------

	private bool PuedeLanzarGranada(TDescPosicionCursor pPosCursor, CBicho pBichoManejable) {
		bool pueden;
		pueden = false;

		TDescriptorPosicion pPosCalcExplop;
		pPosCalcExplop = new TDescriptorPosicion();
		pPosCalcExplop.pSector = pPosCursor.pSector;
		pPosCalcExplop.Posicion = pPosCursor.PosMundo;
		CBicho pBichoBajoCursor;
		pBichoBajoCursor = pPosCursor.pBichoBajoCursor;

		bool bBatchEnCurso;
        // bBatchEnCurso is true while the active sub-interface reports a batch state other than
        // INACTIVO, and it makes every range test below count as passed. The cast expects that
        // sub-interface to be a CSubInterfazMochila.
        bBatchEnCurso = (((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() != CSubInterfazMochila.TEstadoBatch.INACTIVO);


        if (pPosCursor != null && pPosCursor.pSector != null && pBichoManejable != null)
        {

            // Nothing can be thrown unless the character's container holds at least one molotov.
            if( pBichoManejable.GetContenedor().CompruebaHayAlgunBichoDeTipo(TipoBicho.TPB_MOLOTOV))
			{
				if(pBichoBajoCursor != null)
				{
					switch(pBichoBajoCursor.GetTipoBicho())
					{
						case TipoBicho.TPB_VENTANA:
						{
							// A window only counts when it leads to a destination sector. It then
							// needs the ally's throw test against the window's own position, using
							// that ally's reach from AlcancesAliados.
							pueden = 
								(((TInfoVentana)pBichoBajoCursor.GetInfoEspecial()).GetSectorDestino() != null) &&
								(
									bBatchEnCurso ||
									SHOOT.Aliado_TestLanzaObjetoAPos(
										pBichoManejable,
										pBichoBajoCursor.GetPos(),
										AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)),
										0,
										1.0f
									)
								);

						
							break;
						}
						case TipoBicho.TPB_PUERTA:
						{
							pueden = 
								(((TInfoPuerta)pBichoBajoCursor.GetInfoEspecial()).GetSectorDestino() != null) &&
								(
									bBatchEnCurso ||	
									SHOOT.Aliado_TestLanzaObjetoAPos(
										pBichoManejable,
										pBichoBajoCursor.GetPos(),
										AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)),
										0,
										1.0f
									)
								);
							break;
						}
						case TipoBicho.TPB_ESCALA:
						{
							pueden = 
								(((TInfoEscala)pBichoBajoCursor.GetInfoEspecial()).SubeAOtroEscenario()) &&
								(
									bBatchEnCurso ||	
									SHOOT.Aliado_TestLanzaObjetoAPos(
										pBichoManejable,
										pBichoBajoCursor.GetPos(),
										AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)),
										0,
										1.0f
									)
								);
							break;
						}
						case TipoBicho.TPB_ACCESOESCALA:
						{
							// A ladder access is resolved to its ladder, which must report a lower
							// sector.
							pueden = 
								(((TInfoEscala)((TInfoAccesoEscala)pBichoBajoCursor.GetInfoEspecial()).GetEscala().GetInfoEspecial()).GetSectorBajo(true) != null) &&
								(
									bBatchEnCurso ||	
									SHOOT.Aliado_TestLanzaObjetoAPos(
										pBichoManejable,
										pBichoBajoCursor.GetPos(),
										AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)),
										0,
										1.0f
									)
								);
							break;
						}
						// Any other type under the cursor leaves pueden false.
						default:
						{
							break;
						}
					}
				}
				else
				{
					TInfoAliado oInfoAliado;
					oInfoAliado = pBichoManejable.GetInfoAliado();
					if(oInfoAliado != null)
					{
						// While the ally peeks through a transfer, only points in the scenario it
						// is looking at qualify. They are tested with the other-scenario throw
						// check.
						if(oInfoAliado.pTransferPorElQueCotilleo != null)
						{
							//comprueba que estemos mirando por una ventana de el sector en cuestion y ahi comprueba que puede disparar
							if(pBichoManejable.GetEscenarioAlQueMiroPorVentana() == pPosCursor.pSector.GetIndiceEscenario())
							{
								pueden = (
									bBatchEnCurso ||	
									SHOOT.Aliado_TestDisparaGranadaPosDeOtroEscenario(
										pBichoManejable, 
										pPosCalcExplop.Posicion, 
										pPosCursor.pSector.GetIndiceEscenario(),
										AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)),
										0,
										1.0f
									)
								);
							}
						}
						else if(pBichoManejable.m_nEscenario == pPosCursor.pSector.GetIndiceEscenario())
						{
							//Comprueba si el aliado puede tirar ahi...
			                pueden = (
								bBatchEnCurso ||
								SHOOT.Aliado_TestDisparaGranadaPos(
									pBichoManejable, 
									pPosCalcExplop.Posicion,  
									AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoManejable)),
									0,
									1.0f
								)
							); 
						}
					}
				}	            
			}
        }
			
		return(pueden);
	
	}


	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		bool esSensible=false;
   		// Windows, ladders and ladder accesses always react; doors react only when not locked with
   		// a key. pBicho must be non-null.
   		if( (pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA ) ||
			(pBicho.GetTipoBicho() == TipoBicho.TPB_ESCALA ) ||
			(pBicho.GetTipoBicho() == TipoBicho.TPB_ACCESOESCALA )||
			( (pBicho.GetTipoBicho() == TipoBicho.TPB_PUERTA) && (!((TInfoPuerta)(pBicho.GetInfoEspecial())).EstaCerradaConLLave()) )
		  ) {
			esSensible = true;
		}
		
		return(esSensible);
	}



	private void BorraVars() {
			

	}

	private void LiberaVars() {
		

	}

}
