
/// <summary>
/// Drives the pit-trap cursor. Ground that can be buried shows the shovel, and a click there orders
/// digging; a click on any other sector becomes a plain walk to that point. A double click also
/// sets run mode. A right-button release stops walking only while ally flag 128u is set, and
/// CompruebaBotonDerechoDesactiva tests that same flag, returning false while it is set.
/// </summary>
public class CCursorTrampaFosoSimple : CCursorLogicoSimple
{
	public CCursorTrampaFosoSimple()
	{
	}

	public override int Init()
	{
		BorraVars();
		return base.Init();		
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
		CursorGrafico.Val Rdo;
		
		// PALA needs a non-null sector that reports EsEnterrable; a missing sector gives NPALA.
		if ( (pDescPosCursor.pSector != null) && (pDescPosCursor.pSector.EsEnterrable()) )
		{
			Rdo = CursorGrafico.Val.PALA;
		}
		else
		{
			Rdo = CursorGrafico.Val.NPALA;
		}
	
		return Rdo;
	}
	
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if ( (pInfoPulsacion != null) && (pBichoSeleccionado != null) )
		{			
			TOrdenUsuario pOrdenSal = new TOrdenUsuario();
			pOrdenSal.RellenaValoresPorDefecto();
			
			TDescPosicionCursor pDescPos = pInfoPulsacion.pDescPosCursor;
			
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				{
					if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(128u))
					{
						pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
					
					break;
				}
				
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				{
					pOrdenSal.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				
					// Without a cursor sector, no verb or position is set, yet the order below is
					// still sent with its defaults.
					if (pInfoPulsacion.pDescPosCursor.pSector != null)
					{
						pOrdenSal.u.Pos.Posicion = pDescPos.PosMundo;
						pOrdenSal.u.Pos.pSector = pDescPos.pSector;
					
						// The position is filled before the verb is chosen, so both digging and
						// walking target the clicked point.
						if (GetCursorGrafico(pDescPos, pBichoSeleccionado) == CursorGrafico.Val.PALA)
						{
							pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_EXCAVA_TRAMPA_FOSO;
						}
						else
						{
							pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						}
					}
						
					break;
				}
				
				case TEvInput.TTipo.LEFTCLICK:
				{
					if (pInfoPulsacion.pDescPosCursor.pSector != null)
					{
						pOrdenSal.u.Pos.Posicion = pDescPos.PosMundo;
						pOrdenSal.u.Pos.pSector = pDescPos.pSector;
					
						if (GetCursorGrafico(pDescPos, pBichoSeleccionado) == CursorGrafico.Val.PALA)
						{
							pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_EXCAVA_TRAMPA_FOSO;
						}
						else
						{
							pOrdenSal.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						}
					}
						
					break;				
				}
			}
			
			MandaOrden(pOrdenSal, false);
		}
	}
	
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		bool bDesactiva = true;
		
		TInfoAliado pIA = pBichoManejable.GetInfoAliado();
		
		// Returns false only for a character with ally info and flag 128u set.
		if ( (pIA != null) && (pIA.FlagsGenerales.IsSet(128u)) )
		{
			bDesactiva = false;
		}
		
		return bDesactiva;
	}

	public override int Serialise(ISavRW _pRW)
	{		
		int iRes = 0;

		if (_pRW.IsReading())
		{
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
