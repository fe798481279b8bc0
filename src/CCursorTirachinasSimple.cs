
/// <summary>
/// Drives the slingshot cursor for the selected character: GetCursorGrafico picks the aim or no-aim
/// graphic, EvVisor_ClickEnMundo turns left clicks into slingshot orders, and EvVisor_MouseMove
/// keeps the character aiming at the pointer. Cursor and click use the same target priority: a
/// character under the cursor, then a dummy, then the bare world position, which counts only when
/// nothing is under the cursor. Each handler re-reads the batch state from the active sub-interface
/// and passes its negation to the Misc shooting checks. The cast needs that sub-interface to be a
/// CSubInterfazMochila, otherwise it throws InvalidCastException.
/// </summary>
public class CCursorTirachinasSimple : CCursorLogicoSimple
{	
	public CCursorTirachinasSimple()
	{
	}

	public override int Init()
	{
		// End runs first, so the variables are released and cleared and the base is ended before
		// base.Init starts again.
		End();
		return base.Init();
	}

	public override void End()
	{
		LiberaVars();
		BorraVars();

		base.End();
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// Only characters whose cursor flags have 2u set react to this cursor.
		return pBicho.GetFlagsCursor().IsSet(2u);
	}
	
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
	{
		CursorGrafico.Val Resultado = CursorGrafico.Val.NPUNTOMIRAGEN;
		
		// True when the batch state is nonzero; the checks below receive the negated value.
		bool bModoNoBatch = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() != 0;
		
		if (pDescPosCursor != null)
		{
			bool bPuedeDispararABicho = Misc.CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable, TTipoArma.ARMA_TIRACHINAS, !bModoNoBatch);
			bool bPuedeDispararADummy = Misc.CompruebaPuedeDispararADummy(pDescPosCursor.pDummyBajoCursor, pBichoManejable, TTipoArma.ARMA_TIRACHINAS, !bModoNoBatch);
			bool bPuedeDispararAPosicion = Misc.CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pDescPosCursor.pSector, pBichoManejable, TTipoArma.ARMA_TIRACHINAS, !bModoNoBatch); 
			
			// Example: if a character under the cursor cannot be hit, the result stays
			// NPUNTOMIRAGEN even when the position could be hit, because the position test counts
			// only when neither a character nor a dummy is under the cursor.
			if ( bPuedeDispararABicho || bPuedeDispararADummy || ( (pDescPosCursor.pBichoBajoCursor == null) && (pDescPosCursor.pDummyBajoCursor == null) && bPuedeDispararAPosicion) )
			{
				Resultado = CursorGrafico.Val.PUNTOMIRAGEN;
			}
		}
		
		return Resultado;
	}
	
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		bool bModoNoBatch = ((CSubInterfazMochila)Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazActivo()).GetEstadoBatch() != 0;
		
		if ( (pInfoPulsacion != null) && (pBichoSeleccionado != null) )
		{			
			TOrdenUsuario pOrdenSal = new TOrdenUsuario();
			pOrdenSal.RellenaValoresPorDefecto();

			TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;
			
			if ( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK )
			{
				// A double click only adds run mode; the target is then chosen exactly as for a
				// single left click.
				pOrdenSal.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
			}
			
			if ( (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK) ||
			     (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK) )
			{
				// A character that fails the shooting check falls through to the dummy check,
				// matching the priority in GetCursorGrafico.
				if ( (pDescPos.pBichoBajoCursor != null) &&
				     (Misc.CompruebaPuedeDispararABicho(pDescPos.pBichoBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_TIRACHINAS, !bModoNoBatch)) )
				{
					pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_BICHO;
					pOrdenSal.u.pBicho = pDescPos.pBichoBajoCursor;
				}
				else if ( (pDescPos.pDummyBajoCursor != null) && (Misc.CompruebaPuedeDispararADummy(pDescPos.pDummyBajoCursor, pBichoSeleccionado, TTipoArma.ARMA_TIRACHINAS, !bModoNoBatch)) )
				{
					pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_DUMMY;
					pOrdenSal.u.pDummy = pDescPos.pDummyBajoCursor;
				}
				else if( (pDescPos.pBichoBajoCursor == null) &&
				         (pDescPos.pDummyBajoCursor == null) &&
				         Misc.CompruebaPuedeDispararAPosicion(pDescPos.PosMundo, pDescPos.pSector, pBichoSeleccionado, TTipoArma.ARMA_TIRACHINAS, !bModoNoBatch) )
				{
					pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_TIRACHINAS_A_POSICION;
					pOrdenSal.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
					pOrdenSal.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
				}
			}
			
			// Sent for every event type; when no branch set a verb, the order keeps the values
			// from RellenaValoresPorDefecto.
			MandaOrden(pOrdenSal, false);
		}
	}
	
	public override void EvVisor_MouseMove(TInfoEventoRaton pInfoRaton, CBicho pBichoSeleccionado)
	{
		bool bTestOk = false;
		
		// A character leaning out of a window never aims; otherwise the cursor sector must belong
		// to the same scenario as the character's sector.
		if ( (pBichoSeleccionado != null) && (pInfoRaton != null) && (pInfoRaton.pDescPosCursor != null) && (pInfoRaton.pDescPosCursor.pSector != null) )
		{			
			if (pBichoSeleccionado.GetBichoVentanaAsomado() != null)
			{
				bTestOk = false;
			}			
			else
			{
				bTestOk = Misc.CompruebaSectoresPertenecenAlMismoEscenario(pBichoSeleccionado.GetSector(), pInfoRaton.pDescPosCursor.pSector);
			}
		}
		
		if (bTestOk)
		{
			// Es aliado
			// La tirachinas apunta a la posición
			TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
			// The aim order is sent only while ally flag 131072u is set; otherwise pointer
			// movement sends nothing.
			if ( (pInfoAliado != null) && pInfoAliado.FlagsGenerales.IsSet(131072u) )
			{
				TOrdenUsuario pOrdenSal = new TOrdenUsuario();
				pOrdenSal.RellenaValoresPorDefecto();
				
				pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_APUNTA_A_DIRECCION;
				pOrdenSal.u.Pos.Posicion = pInfoRaton.pDescPosCursor.PosMundo;
				pOrdenSal.u.Pos.pSector = pInfoRaton.pDescPosCursor.pSector;
				
				MandaOrden(pOrdenSal, false);
			}
		}
	}
	
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		bool bSal = true;
		TInfoAliado pIA = pBichoManejable.GetInfoAliado();
				
		// Returns true, deactivating, unless the character has ally info with flag 32768u set.
		if ( (pIA != null) && (pIA.FlagsGenerales.IsSet(32768u) == true) )
		{
			bSal = false;
		}
		
		return bSal;
	}
	
	public override int Serialise(ISavRW _pRW)
	{
		int iRes = 0;
		
		if (_pRW.IsReading())
		{
			// On load, the variables are cleared before the base class reads its saved data.
			BorraVars();
		}
		
		iRes = base.Serialise(_pRW);
		
		return iRes;
	}

	void BorraVars()
	{
	}
	
	void LiberaVars()
	{
	}
}
