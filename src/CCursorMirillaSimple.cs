/// <summary>
/// Rifle sight cursor: it picks the sight graphic under the mouse and turns mouse input into rifle
/// orders for the controlled character. GetCursorGrafico and EvVisor_ClickEnMundo test targets in
/// the same order: aiming through a window first, then a character, then a dummy, then a bare
/// position. Because of this, the graphic shown predicts the order a left click sends. Mouse
/// movement only turns the aim while the selected ally is flagged ready to fire and the cursor lies
/// in that ally's scenario. The class has no fields of its own.
/// </summary>
public class CCursorMirillaSimple : CCursorLogicoSimple {
	//---[ Incializacion-Parada ]-------------------------------------------------------------------------

	public CCursorMirillaSimple() {
	
	}

	public override int Init() {
		BorraVars();
		
		base.Init();
		// The result of base.Init is not used; readiness is judged by IsOk afterwards, and failure
		// returns 1 instead of Base.RET_OK.
		if(IsOk()==false)
		{
			return 1;
		}
		return Base.RET_OK;
	}

	public override void End() {
		if(IsOk()!=false)
		{
			LiberaVars();
			base.End();
		}
	}

	//chequea que el bicho pasado por parametro es sensible al tipo de cursor (es decir, a lo que hace)
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) {
		bool bSensible;
		// A character reacts when bit 0x2 is set in its cursor flags, or when it is a window the
		// selected character can aim through.
		bSensible = ( ( pBicho.GetFlagsCursor().IsSet(0x2) ) ||
					  ( (pBicho.GetTipoBicho() == TipoBicho.TPB_VENTANA ) &&
						( Misc.CompruebaPuedeApuntarMirillaPorVentana(pBicho, pBichoSeleccionado, false)  ) ) );
		return(bSensible);
	}	

	//dada una descripcion de posicion , te devuelve el cursor grafico activado
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable) {
		CursorGrafico.Val	Cursor;
		Cursor = CursorGrafico.Val.NMIRILLA;
		// Aiming through a window wins over every shot check. It is only tried when a position
		// description is given.
		if((pDescPosCursor != null) && Misc.CompruebaPuedeApuntarMirillaPorVentana(pDescPosCursor.pBichoBajoCursor, pBichoManejable, false))
		{
			Cursor = CursorGrafico.Val.APUNVEN;
		}
		else if(pDescPosCursor != null)
		{
			bool bPuedeDispararABicho;
			bool bPuedeDispararADummy;
			bool bPuedeDispararAPos;
			bPuedeDispararABicho = Misc.CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable, TTipoArma.ARMA_RIFLE, true);
			bPuedeDispararADummy = Misc.CompruebaPuedeDispararADummy(pDescPosCursor.pDummyBajoCursor, pBichoManejable, TTipoArma.ARMA_RIFLE, true);
			bPuedeDispararAPos = Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoManejable, TTipoArma.ARMA_RIFLE, true);
			// A bare position only counts when there is neither a character nor a dummy under the
			// cursor. Example: a dummy that fails its own rifle test leaves NMIRILLA, even if the
			// point it stands on could be hit.
			if(bPuedeDispararABicho || bPuedeDispararADummy || 
				(
					(pDescPosCursor.pBichoBajoCursor == null) && 
					(pDescPosCursor.pDummyBajoCursor == null) &&
					(bPuedeDispararAPos)
				)
			)
			{
				Cursor = CursorGrafico.Val.MIRILLA;
			}
		}
		return(Cursor);
	}	




	//---[ Eventos ]---------------------------------------------------------------------------------------

	public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado) {
			
		// Each link is checked before use, and the aim is only sent when the cursor's sector has
		// the same scenario index as the selected character.
		if( (pInfoRaton != null)  &&
			(pInfoRaton.pDescPosCursor != null) && 
			(pInfoRaton.pDescPosCursor.pSector!=null) && 
			(pBichoSeleccionado != null) && 
			(pInfoRaton.pDescPosCursor.pSector.GetIndiceEscenario() == pBichoSeleccionado.m_nEscenario)
		)
		{
			TInfoAliado pInfoAliado;			
			pInfoAliado = pBichoSeleccionado.GetInfoAliado();
			if( (pInfoAliado!=null) && (pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_PREPARADO_PARA_DISPARAR)))
			{
				TOrdenUsuario pOrden;
				pOrden = new TOrdenUsuario();
				pOrden.RellenaValoresPorDefecto();
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
				pOrden.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
				pOrden.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;
				this.MandaOrden(pOrden, false);
			}
		}
	}	

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable) {


		if( (pInfoPulsacion != null) && 
			(pBichoManejable != null)
		)
		{
			TOrdenUsuario pOrden;
			pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPosCursor;
			TDescriptorPosicion pPosArma;
			pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			// The cursor point is wrapped in a position descriptor because the position test below
			// takes one instead of a separate position and sector.
			pPosArma = new TDescriptorPosicion();
			pPosArma.Posicion = pDescPosCursor.PosMundo;
			pPosArma.pSector = pDescPosCursor.pSector;
			CBicho pBichoBajoCursor;
			CDummy pDummyBajoCursor;
			pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
			pDummyBajoCursor = pDescPosCursor.pDummyBajoCursor;
			TInfoAliado pInfoAliado;
			pInfoAliado = pBichoManejable.GetInfoAliado();
			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				// A right release either pulls the sight out of the window being aimed through or,
				// when no transfer is being aimed through, holsters the weapon.
				case TEvInput.TTipo.RIGHTUNCLICK:
				{
					//si el boton derecho se pulso mientras el boton izdo estaba pulsado, no mandamos ordenes de este tipo...
					if(pInfoPulsacion.ModifKeyState != 0x2)
					{
						//dejar de probar ventanas?
						if( (pInfoAliado != null) && (pInfoAliado.pTransferPorElQueApunto != null) )
						{
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SACA_MIRA_DE_VENTANA;
						}
						else
						{	//enfundarse el arma
							pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_ENFUNDA_ARMA;
						}
					}
					break;

				}
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				{
					// Left and double click test the same priority as GetCursorGrafico, so the
					// verb matches the sight graphic. pDescPosCursor is read without a null check.
					if(Misc.CompruebaPuedeApuntarMirillaPorVentana(pBichoBajoCursor, pBichoManejable, false))
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_METE_MIRA_EN_VENTANA;
						pOrden.u.pBicho = pBichoBajoCursor;
					}
					else if(Misc.CompruebaPuedeDispararABicho(pBichoBajoCursor, pBichoManejable, TTipoArma.ARMA_RIFLE, true))
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_BICHO;
						pOrden.u.pBicho = pBichoBajoCursor;
					}
					else if(Misc.CompruebaPuedeDispararADummy(pDummyBajoCursor, pBichoManejable, TTipoArma.ARMA_RIFLE, true))
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_DUMMY;
						pOrden.u.pDummy = pDummyBajoCursor;
					}
					else if( (pBichoBajoCursor == null) && (pDummyBajoCursor == null) &&
						(Misc.CompruebaPuedeDispararAPosicion(pPosArma, pBichoManejable, TTipoArma.ARMA_RIFLE, true))
					)
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_RIFLE_A_POSICION;
						pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
						pOrden.u.Pos.pSector = pDescPosCursor.pSector;
					}
					break;
				}
			}
			this.MandaOrden(pOrden, false);
		}
		
	}

	//chequea que se pueda desactivar el cursor al usar el boton derecho
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable) {
		return(true);
	}	




	//---[ Serializacion (pickle) ]------------------------------------------------------------------------

	public override int Serialise(ISavRW _pRW)  {
		int nError;
		nError = Base.RET_OK;

		// When loading, local state is cleared before the base class reads its part. Writing skips
		// this step.
		if(_pRW.IsReading()!=false)
		{
			BorraVars();
		}
		nError = base.Serialise(_pRW);
		
		return(nError);
	}	




	//---[ Funciones privadas ]----------------------------------------------------------------------------

	private void BorraVars() {
			
	}

	private void LiberaVars() {
		
	}

}
