/// <summary>
/// Swimming cursor: it shows the swim graphic over deep or high water and turns clicks into swim or
/// leave-water orders. A left click on water swims to the point, and on walkable ground it leaves
/// the water there. Anywhere else, the point is snapped by CSEC.PuntoValidoMasCercano and
/// classified again. A right release stops swimming. The cursor never reacts to characters or
/// areas, and the right button never switches it off.
/// </summary>
public class CCursorNadarSimple : CCursorLogicoSimple{

	//---[ Incializacion-Parada ]-------------------------------------------------------------------------

	public CCursorNadarSimple() {
		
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
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		CursorGrafico.Val	Cursor;

		// DEFECTO stays when there is no sector or the terrain is neither deep nor high water.
		Cursor = CursorGrafico.Val.DEFECTO;
		if(pDescPosCursor.pSector != null)
		{
			uint nTipoTerreno;
			nTipoTerreno = pDescPosCursor.pSector.GetTipoTerreno();
			if(nTipoTerreno == (uint)TipoTerreno.TT_TERRENOAGUAPROFUNDA ||
			   nTipoTerreno == (uint)TipoTerreno.TT_TERRENOAGUAALTA
			)
			{
				Cursor = CursorGrafico.Val.NADAR;
			}

		}
		return(Cursor);
	}	




	//---[ Eventos ]---------------------------------------------------------------------------------------

	//chequea que el bicho pasado por parametro es sensible al tipo de cursor (es decir, a lo que hace)
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		return(false);
	}
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		return(false);
	}

	//chequea que se pueda desactivar el cursor al usar el boton derecho
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado) {
		// Returning false keeps the cursor active; the right release is instead turned into
		// V_PARA_NADAR below.
		return(false);
	}	

	//funcion que procesa el evento de un click del raton, segun la informacion contextual que tiene el cursor
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		TOrdenUsuario pOrden;
		pOrden = new TOrdenUsuario();
		pOrden.RellenaValoresPorDefecto();
		TDescPosicionCursor pDescPosCursor;
		bool bMandarOrden;
		pDescPosCursor = pInfoPulsacion.pDescPosCursor;

		// bMandarOrden starts true, so only a failed snap to a valid point stops the order from
		// being sent.
		bMandarOrden = true;


		uint nTipoTerreno;
		// nTipoTerreno stays 0 without a sector and is only compared inside a sector check.
		nTipoTerreno = 0;
		if(pDescPosCursor.pSector != null)
		{
			nTipoTerreno = pDescPosCursor.pSector.GetTipoTerreno();
		}

		switch(pInfoPulsacion.pEvInput.Tipo)
		{
			case TEvInput.TTipo.LEFTCLICK:
			case TEvInput.TTipo.LEFTDOUBLECLICK:
			{
				if(pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTDOUBLECLICK) pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				if(pDescPosCursor.pSector != null)
				{
					pOrden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
					pOrden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					if(nTipoTerreno == (uint)TipoTerreno.TT_TERRENOAGUAPROFUNDA ||
							nTipoTerreno == (uint)TipoTerreno.TT_TERRENOAGUAALTA
						)
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
					}
					else if(pInfoPulsacion.pDescPosCursor.pSector.EsTransitable())
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO;
					}
					else
					{
						// The point is neither water nor walkable, so it is snapped to the nearest
						// valid point, overwriting the position and sector already put in the
						// order. If no point is found, or the snapped sector is neither water nor
						// walkable, nothing is sent.
						TVector3 posCorregida;
						posCorregida = new TVector3();
						TSector pSectorCorregido;
						pSectorCorregido = null;
						if( CSEC.PuntoValidoMasCercano(
							pInfoPulsacion.pDescPosCursor.PosMundo, 
							pInfoPulsacion.pDescPosCursor.pSector, 
							ref pSectorCorregido, 
							ref posCorregida)
						)
						{
							pOrden.u.Pos.Posicion = posCorregida;
							pOrden.u.Pos.pSector = pSectorCorregido;
							if(pSectorCorregido.GetTipoTerreno() == (uint)TipoTerreno.TT_TERRENOAGUAPROFUNDA ||
								pSectorCorregido.GetTipoTerreno() == (uint)TipoTerreno.TT_TERRENOAGUAALTA
							)
							{
								pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NADA_A_PUNTO;
							}
							else if(pSectorCorregido.EsTransitable())
							{
								pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DEL_AGUA_EN_PUNTO;
							}
							else
							{
								bMandarOrden = false;
							}
						}
						else
						{
							bMandarOrden = false;
						}
					}
				}
				break;
			}
			case TEvInput.TTipo.RIGHTUNCLICK:
			{
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_PARA_NADAR;
				break;
			}
		}

		if(bMandarOrden)
		{
			this.MandaOrden(pOrden, false);
		}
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
