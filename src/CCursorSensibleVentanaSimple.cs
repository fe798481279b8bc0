
/// <summary>
/// Cursor that reacts only to creatures accepted by Misc.CursorSensibleAsomadoEsSensibleABicho and
/// never to areas. GetCursorGrafico and EvVisor_ClickEnMundo both ask EsSensibleABicho, so the
/// cursor shown (FLECHA or COGER_ACT) matches what a click does. A left click or double click on an
/// accepted ladder (TPB_ESCALA_SABANA, TPB_ESCALA_ENROLLABLE) or hook (TPB_GANCHO) that nobody
/// occupies becomes a V_COGE_BICHO order. Releasing the right button becomes V_DEJA_DE_IR, and
/// every order goes out through MandaOrden. Init, End and Serialise follow the base lifecycle, and
/// the class keeps no state of its own.
/// </summary>
public class CCursorSensibleVentanaSimple : CCursorLogicoSimple
{
	public CCursorSensibleVentanaSimple()
	{
	}
	
	public override int Init()
	{
		BorraVars();
		base.Init();
		// Success is judged by IsOk after base.Init, not by its return value: 1 means the cursor
		// is unusable and 0 means it is ready.
		if(!this.IsOk())
		{
			return 1;
		}
		return 0;
	}
	
	public override void End()
	{
		// Only a cursor that IsOk reports as initialised is torn down, so calling End twice or
		// before Init does nothing.
		if(this.IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		return Misc.CursorSensibleAsomadoEsSensibleABicho(pBicho, pBichoManejable);
	}
	
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable)
	{
		// Areas never change this cursor's graphic or produce an order.
		return false;
	}
	
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
	{
		CursorGrafico.Val nCursorActivo = CursorGrafico.Val.FLECHA;

		if(pDescPosCursor.pBichoBajoCursor != null
			&& EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
		{
			nCursorActivo = CursorGrafico.Val.COGER_ACT;
		}

		return nCursorActivo;
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{	
		// The right button never deactivates this cursor.
		return false;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		bool bLanzar = true;
		if(pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TOrdenUsuario orden = new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();

			TDescPosicionCursor pos = pInfoPulsacion.pDescPosCursor;


			// A double click first sets CORRE mode here and is then handled like a left click in
			// the next switch, so a grab from a double click is done running.
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.LEFTDOUBLECLICK: 
				{
					orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}
				break;
			}

			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK: 
				{
					// No ally flag is checked here, so every right-button release sends
					// V_DEJA_DE_IR.
					orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
				}	
				break;
				
				case TEvInput.TTipo.LEFTCLICK: 
				case TEvInput.TTipo.LEFTDOUBLECLICK: 
				{
					if(pos.pBichoBajoCursor != null
						&& this.EsSensibleABicho(pos.pBichoBajoCursor, pBichoSeleccionado))
					{
						TipoBicho tipoBichoTarget = pos.pBichoBajoCursor.GetTipoBicho();
						switch (tipoBichoTarget)
						{
							case TipoBicho.TPB_ESCALA_SABANA:
							case TipoBicho.TPB_ESCALA_ENROLLABLE:
							{
								CBicho pBicho2 = pos.pBichoBajoCursor;
								// The cast expects ladder creatures to return TInfoEscala from
								// GetInfoEspecial; any other info type throws
								// InvalidCastException.
								TInfoEscala info = (TInfoEscala) pBicho2.GetInfoEspecial();
								if( ! info.HayAlguienEnLaEscala())
								{
									orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;
									orden.u.pBicho = pos.pBichoBajoCursor;
									
									bLanzar = true;
								}
							}
							break;

							case TipoBicho.TPB_GANCHO:
							{
								CBicho pBicho2 = pos.pBichoBajoCursor;
								TInfoGancho info = (TInfoGancho) pBicho2.GetInfoEspecial();

								if( ! info.HayAlguienEnElGancho())
								{
									orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_COGE_BICHO;
									orden.u.pBicho = pos.pBichoBajoCursor;
									
									bLanzar = true;
								}
							}
							break;
						}
					}
				}
				break;
			}
			
			/* Lanzar orden */
			if(bLanzar)
			{
				// If no case set a verb, the order is sent with the values
				// RellenaValoresPorDefecto left.
				this.MandaOrden(orden, false);
			}
		}
	}

	public override int Serialise(ISavRW _pRW)
	{
		int iError = 0;
		if(_pRW.IsReading())
		{
			BorraVars();
		}

		iError = base.Serialise(_pRW);

		if(this.IsOk() && iError == 0 && iError != 0)
		{
			LiberaVars();
			base.End();
		}

		return iError;
	}

	private void BorraVars()
	{
	}
	
	private void LiberaVars()
	{
	}
}
