/// <summary>
/// Drugging cursor: it lets the selected character put narcotics on bottles or dog food.
/// EsSensibleABicho decides whether the target qualifies. GetCursorGrafico shows NARCOTIZAR or
/// NNARCOTIZAR from that result. A left click drugs the target or, failing that, walks to the
/// clicked point. The right button only stops a moving character, and while the character moves it
/// does not switch the cursor off.
/// </summary>
public class CCursorNarcotizarSimple : CCursorLogicoSimple{

	//---[ Incializacion-Parada ]-------------------------------------------------------------------------

	public CCursorNarcotizarSimple() {
		
	}

	//-------------------------------------------
	public override int Init() {
		BorraVars();
		
		base.Init();
		// The base result is not used; IsOk decides, and failure returns 1.
		if(IsOk()==false)
		{
			return 1;
		}
		return(Base.RET_OK);
	}

	//-------------------------------------------
	public override void End() {
		if(IsOk()!=false)
		{
			LiberaVars();
			base.End();
		}
	}


	//---[ Comprobadores ]----------------------------------------------------------------

	//-------------------------------------------
	//chequea que el bicho pasado por parametro es sensible al tipo de cursor (es decir, a lo que hace)
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado) {
		bool bSensible=false;
		bool bPuedePoner=true;
		// Only targets flagged FL_CUR_NARCOTIZABLE are considered; a null target is never
		// sensitive.
		if( (pBicho != null) &&
			(pBicho.GetFlagsCursor().IsSet(CBicho.TFlagsCursor.FL_CUR_NARCOTIZABLE))
		)
		{
			CBicho pBichoNarcoticos;
			// pBichoSeleccionado is used here without a null check and must be set.
			pBichoNarcoticos = pBichoSeleccionado.BuscaBichoEnInventarioDeTipo(TipoBicho.TPB_NARCOTICOS) as CBicho;
			if(pBichoNarcoticos!=null)
			{
				TInfoNarcoticos pInfoNarcotico;
				pInfoNarcotico = (TInfoNarcoticos)pBichoNarcoticos.GetInfoEspecial();
				// Exactly one pill left while the bottle box is not yet drugged blocks every
				// target. Example: iNumPastillas 1 and bCajaBotellasYaNarcotizada false gives
				// false, while 2 pills, or a drugged box, lets the type check run. Without
				// narcotics in the inventory this check is skipped.
				if( (pInfoNarcotico != null) && 
					(pInfoNarcotico.iNumPastillas == 1) && 
					(pInfoNarcotico.bCajaBotellasYaNarcotizada == false))
				{
					bPuedePoner = false;
				}

			}
			if(bPuedePoner==true)
			{
				// Even then, only bottles and dog food qualify.
				if( (pBicho.GetTipoBicho() == TipoBicho.TPB_BOTELLA) ||
					(pBicho.GetTipoBicho() == TipoBicho.TPB_COMIDA_PERRO)
				)
				{
					bSensible = true;
				}
			}
		}

		return(bSensible);
	}	



	//dada una descripcion de posicion , te devuelve el cursor grafico activado
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado) {
		CursorGrafico.Val	Cursor;
		Cursor = CursorGrafico.Val.NNARCOTIZAR;
		// pDescPosCursor must be non-null; a null character under it gives NNARCOTIZAR.
		if(EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
		{
			Cursor = CursorGrafico.Val.NARCOTIZAR;
		}
		return(Cursor);
	}	



	//---[ Eventos ]---------------------------------------------------------------------------------------

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado) {
		
		TOrdenUsuario pOrden;
		pOrden = new TOrdenUsuario();
		if( (pInfoPulsacion != null) && 
			(pBichoSeleccionado != null)
		)
		{
			
			TDescPosicionCursor pDescPosCursor;
			pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			pOrden.RellenaValoresPorDefecto();
			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				{
					// The selected character's ally info is read without a null check here.
					if(pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
					break;
				}
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				{
					if(pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTDOUBLECLICK) pOrden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					if(pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
					{
						//narcotiza el objeto
						pOrden.u.pBicho = pDescPosCursor.pBichoBajoCursor;
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_NARCOTIZA_A_BICHO;
					}
					else if(pInfoPulsacion.pDescPosCursor.pSector != null)
					{
						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						pOrden.u.Pos.Posicion = pDescPosCursor.PosMundo;
						pOrden.u.Pos.pSector = pDescPosCursor.pSector;
					}
					break;
				}
			}
			
			// The order is sent for every event type once both arguments are non-null.
			this.MandaOrden(pOrden, false);
		}
	}

	//---[ Recargas-desactivaciones ]--------------------------------------------------------------

	//-------------------------------------------
	//chequea que se pueda desactivar el cursor al usar el boton derecho
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado) {
		bool bActiva;
		bActiva = true;
		TInfoAliado pInfoAliado;
		pInfoAliado = pBichoSeleccionado.GetInfoAliado();
		// Without ally info, the right button may still switch the cursor off.
		if(pInfoAliado != null && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
		{
			bActiva = false;
		}
		return(bActiva);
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
