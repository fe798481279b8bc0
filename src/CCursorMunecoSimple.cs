/// <summary>
/// Decoy mode. A left click places the decoy on walkable dry ground.
/// </summary>
public class CCursorMunecoSimple : CCursorLogicoSimple {

	//---[ Incializacion-Parada ]-------------------------------------------------------------------------

	public CCursorMunecoSimple() {
	
	}

	public override int Init() {
		BorraVars();
		
		base.Init();
		if(IsOk()==false)
		{
			return 1;
		}
		return(Base.RET_OK);
	}

	public override void End() {
		if(IsOk()!=false)
		{
			LiberaVars();
			base.End();
		}
	}


	//chequea que el bicho pasado por parametro es sensible al tipo de cursor (es decir, a lo que hace)
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool bSensible;
		// Every creature and every area reacts, so the pointer never stops on what is under it.
		// Only ZonaValida picks the image.
		bSensible = true;		
		return(bSensible);
	}
	//chequea que el area pasada por parametro es sensible al tipo de cursor (es decir, a lo que hace)
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable) {
		bool bSensible;
		bSensible = true;		
		return(bSensible);
	}
	//dada una descripcion de posicion , te devuelve el cursor grafico activado
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		CursorGrafico.Val	Cursor;
		Cursor = CursorGrafico.Val.NMUNECO;
		if(ZonaValida(pDescPosCursor))
		{
			Cursor = CursorGrafico.Val.MUNECO;
		}
		return(Cursor);
	}	



	//---[ Eventos ]---------------------------------------------------------------------------------------

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		TOrdenUsuario pOrden;
		if( (pInfoPulsacion != null) && 
			(pBichoSeleccionado != null)
		)
		{
			
			TDescPosicionCursor pDescPosCursor;
			pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			pOrden = new TOrdenUsuario();
			pOrden.RellenaValoresPorDefecto();
			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.LEFTCLICK:
				{
					if(ZonaValida(pInfoPulsacion.pDescPosCursor))
					{
						pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
						pOrden.u.Pos.pSector = pDescPosCursor.pSector;
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_USA_MUNECO;
					}
					break;
				}
			}
			
			// Clicks other than a left click, or a click on an invalid zone, still send a default
			// order.
			this.MandaOrden(pOrden, false);
		}
	}	



	//chequea que se pueda desactivar el cursor al usar el boton derecho
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado) {
		bool bActiva;
		bActiva = true;
		return(bActiva);
	}
	
	//---[ Serializacion ]---------------------------------------------------------------------------------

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

	/// <summary>
	/// A valid zone is walkable, inside the map, and neither deep nor underwater terrain. A missing
	/// description or sector is not valid.
	/// </summary>
	private bool ZonaValida(TDescPosicionCursor pDescPosCursor)
	{
		bool bValida;
		bValida = false;
		if(	pDescPosCursor != null && 
			pDescPosCursor.pSector != null &&
			pDescPosCursor.pSector.EsTransitable() && 
			!pDescPosCursor.pSector.EsTerrenoAguaProfunda() && 
			!pDescPosCursor.pSector.EsTerrenoSubmarino() &&
			!pDescPosCursor.pSector.EstaFueraDelMapa()
		)
		{
			bValida = true;
		}
		return(bValida);
	}
}
