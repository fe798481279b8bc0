
/// <summary>
/// Drives the wall-climbing cursor, which compares the pointer with the selected character in map
/// coordinates to choose between climbing up and climbing down. GetCursorGrafico and the click
/// handler both convert the character's world position through the cursor's CTransformacionMundo
/// and compare map y values. A smaller cursor y means up and a larger one means down. A
/// right-button release stops climbing, and the cursor ignores characters and areas.
/// </summary>
public class CCursorTreparSimple : CCursorLogicoSimple
{
	public CCursorTreparSimple()
	{
	}

	public override int Init()
	{
		BorraVars();
		base.Init(); 

		if (!IsOk())
		{
			return 1;
		}

		return 0;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();			
		}
	}
	
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		// ARRIBA is kept when an argument or the transform is null and when both y values are
		// equal; only a larger cursor y gives ABAJO.
		CursorGrafico.Val Rdo = CursorGrafico.Val.ARRIBA;
		
		if ( (pDescPosCursor != null) && (pBichoSeleccionado != null) )
		{
			TVector2 PosBichoMapa = TVector2.Zero;
			
			CTransformacionMundo pTransMundo = pDescPosCursor.pTransMundo;
						
			if (pTransMundo != null)
			{
				pTransMundo.MundoAMapa(ref PosBichoMapa, pBichoSeleccionado.GetPos());
				
				if (pDescPosCursor.PosMapa.y > PosBichoMapa.y)
				{
					Rdo = CursorGrafico.Val.ABAJO;
				}
			}
		}
		
		return Rdo;
	}
	
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		return false; 
	}
	
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		return false; 
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if ( (pInfoPulsacion != null) && (pBichoSeleccionado != null) )
		{
			TOrdenUsuario pOrdenSal = new TOrdenUsuario();
			pOrdenSal.RellenaValoresPorDefecto();
			
			TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;
						
			TEvInput.TTipo Tipo = pInfoPulsacion.pEvInput.Tipo;
			
			switch (Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				{
					pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_TREPAR;
					
					break;
				}
				
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				{
					pOrdenSal.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					
					CTransformacionMundo pTransMundo = pDescPos.pTransMundo;					
					TVector2 PosMapaBicho = TVector2.Zero;
					
					pTransMundo.MundoAMapa(ref PosMapaBicho, pBichoSeleccionado.GetPos());
					
					// Example: with the character at map y 200, a cursor y of 120 climbs up, 250
					// climbs down, and exactly 200 sets no verb.
					if (pDescPos.PosMapa.y < PosMapaBicho.y)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_POR_PARED;
					}
					else if (pDescPos.PosMapa.y > PosMapaBicho.y)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_POR_PARED;
					}
					
					break;
				}
				
				case TEvInput.TTipo.LEFTCLICK:
				{
					CTransformacionMundo pTransMundo = pDescPos.pTransMundo;					
					TVector2 PosMapaBicho = TVector2.Zero;
					
					pTransMundo.MundoAMapa(ref PosMapaBicho, pBichoSeleccionado.GetPos());
																
					if (pDescPos.PosMapa.y < PosMapaBicho.y)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_SUBE_POR_PARED;
					}
					else if (pDescPos.PosMapa.y > PosMapaBicho.y)
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_BAJA_POR_PARED;
					}
					
					break;
				}
			} 
			
			// Unlike the other click handlers in this code, the order is sent only when m_Verbo is
			// nonzero after the switch.
			if (pOrdenSal.m_Verbo != 0) 
			{
				MandaOrden(pOrdenSal, false);
			}
		}
	}
	
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		// The default is the reverse of the other cursors: no ally info gives false, and true is
		// returned only while FL_EN_MOVIMIENTO is clear.
		bool bDesactiva = false;
		
		TInfoAliado pIA = pBichoSeleccionado.GetInfoAliado();
		
		if ( (pIA != null) && !(pIA.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO)) ) 
		{
			bDesactiva = true;
		}
		
		return bDesactiva;
	}

	public override int Serialise(ISavRW _pRW)
	{
		if (_pRW.IsReading())
		{
			BorraVars();
		}

		return base.Serialise(_pRW);
	}

	void BorraVars()
	{
	}

	void LiberaVars()
	{
	}
}
