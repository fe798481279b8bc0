/// <summary>
/// Cursor used while the character is pressed against a wall: it always shows the arrow graphic and
/// turns clicks into wall orders. A left click on a wall that reports EsParedArrimable sends
/// V_VES_SOBRE_PARED with that wall and point. A left click elsewhere with a sector detaches toward
/// the clicked point. A right release detaches with a null target sector. The right button never
/// switches the cursor off.
/// </summary>
public class CCursorPegadoParedSimple : CCursorLogicoSimple {
    	
	//---[ Incializacion-Parada ]-------------------------------------------------------------------------

	public CCursorPegadoParedSimple() {
		
	}

	//-------------------------------------------
	public override int Init() {
		BorraVars();
		
		return(base.Init());
	}

	//-------------------------------------------
	public override void End() {
		if(IsOk()!=false)
		{
			LiberaVars();
			BorraVars();
		}
	}



	//dada una descripcion de posicion , te devuelve el cursor grafico activado
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		return(CursorGrafico.Val.FLECHA);
	}	
	
	
	//---[ Eventos ]---------------------------------------------------------------------------------------


	
	//funcion que procesa el evento de un click del raton, segun la informacion contextual que tiene el cursor
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		if( (pInfoPulsacion != null) && 
			(pBichoSeleccionado != null)
		)
		{
			TOrdenUsuario pOrden;
			pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			TDescPosicionCursor pDescPosCursor;
			pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				{
					pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_PARED;
					// InfoPared.Pos can be null after RellenaValoresPorDefecto, so a descriptor is
					// created before its sector is set to null.
					if(pOrden.u.InfoPared.Pos == null)
					{
						pOrden.u.InfoPared.Pos = new TDescriptorPosicion();	
					}
					pOrden.u.InfoPared.Pos.pSector = null;
					break;
				}
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				{
					// The wall must exist and be leanable; the order then carries both the point
					// and the wall.
					if(pInfoPulsacion.pDescPosCursor.pPared != null && pInfoPulsacion.pDescPosCursor.pPared.EsParedArrimable())
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VES_SOBRE_PARED;
						if(pOrden.u.InfoPared.Pos == null)
						{
							pOrden.u.InfoPared.Pos = new TDescriptorPosicion();	
						}
						pOrden.u.InfoPared.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrden.u.InfoPared.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						pOrden.u.InfoPared.pPared = pInfoPulsacion.pDescPosCursor.pPared;
					}
					else if(pInfoPulsacion.pDescPosCursor.pSector != null)
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESPEGATE_DE_PARED;
						pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
					break;
				}
			}
			
			// Sent for every event type once both arguments are non-null.
			this.MandaOrden(pOrden, false);
		}
	}

	//chequea que se pueda desactivar el cursor al usar el boton derecho
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable) {
		// The right release is handled as a detach order above, so it never deactivates the
		// cursor.
		return(false);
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

	private void BorraVars() {
			
	}

	private void LiberaVars() {
		
	}

}
