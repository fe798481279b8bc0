

/// <summary>
/// Cursor for ordering another creature to follow the selected one. A creature is a valid target
/// when it passes visibility flag test 15, shares m_nEscenario with the selected creature, and lies
/// within RADIO2_SELECCION by GlobalMembers.Dist2Vector. GetCursorGrafico shows SIGUEME or NSIGUEME
/// from that test. The click handler applies the same test, sending V_MANDA_QUE_TE_SIGA on a target
/// and V_VETE_A_PUNTO on bare ground. The right button is tied to the ally flag FL_EN_MOVIMIENTO.
/// </summary>
public class CCursorSiguemeSimple : CCursorLogicoSimple
{
	/// <summary>
	/// The limit for the value Dist2Vector returns: a result of 90000 is below 100000 and passes,
	/// while 100000 itself does not.
	/// </summary>
	const float RADIO2_SELECCION = 100000;
	
	public CCursorSiguemeSimple()
	{
	}
	
	public override int Init()
	{
		BorraVars();
		// The result of base.Init is returned directly.
		return base.Init();
	}
	
	public override void End()
	{
		if(this.IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// The null test comes first, so GetCursorGrafico can pass an empty pBichoBajoCursor and
		// get false before any other member is read.
		return pBicho != null
			&& pBicho.GetFlagsVisibilidad().IsSet(15)
			&& pBicho.m_nEscenario == pBichoSeleccionado.m_nEscenario
			&& GlobalMembers.Dist2Vector(pBicho.GetPos(), pBichoSeleccionado.GetPos()) < RADIO2_SELECCION;
	}
	
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		if(!EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
		{
			return CursorGrafico.Val.NSIGUEME;
		}

		return CursorGrafico.Val.SIGUEME;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if(pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			TOrdenUsuario orden = new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();

			TDescPosicionCursor pos = pInfoPulsacion.pDescPosCursor;
			
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.LEFTDOUBLECLICK: 
				{
					// A double click sets CORRE here and is then handled like a left click below.
					orden.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}
				break;
			}

			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK: 
				{
					// Comprueba que es un aliado
					TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();
					if(pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
					{
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
				}	
				break;
				
				case TEvInput.TTipo.LEFTCLICK: 
				case TEvInput.TTipo.LEFTDOUBLECLICK: 
				{
					// A click that hits no target and has no sector leaves the verb unset, and
					// only the defaults are sent.
					if( this.EsSensibleABicho(pos.pBichoBajoCursor, pBichoSeleccionado) )
					{
						orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MANDA_QUE_TE_SIGA;
						orden.u.pBicho = pos.pBichoBajoCursor;					
					}
					else
					{
						if(pInfoPulsacion.pDescPosCursor.pSector != null)
						{
							orden.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
							orden.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
							orden.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						}
					}
				}
				break;
			}
			
			/* Lanzar orden */
			this.MandaOrden(orden, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{	
		// Comprueba que es un aliado
		TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();
		// True only when ally info exists and FL_EN_MOVIMIENTO is clear, the opposite of the flag
		// state in which a right-button release sends V_DEJA_DE_IR.
		return pInfoAliado != null && !pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO);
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
