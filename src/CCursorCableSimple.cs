/// <summary>
/// Cursor used while a character hangs from a cable. It shows TREPAR_POSTE over either end pole of
/// that cable, SALTVEN over a window reachable from the cable, and the stored m_nCursor otherwise.
/// A left click in the character's own scenario uses the pole or window under the cursor. On empty
/// space it moves along the cable toward the end GetVerboGotoCable picks from the click's
/// direction, and a right release there drops the cable. Nothing happens unless the character's
/// motor has a cable; m_nCursor is the only state and is saved after the base data.
/// </summary>
public class CCursorCableSimple : CCursorLogicoSimple
{
	//members
	private CursorGrafico.Val m_nCursor;

	//constructor
	public CCursorCableSimple()
	{
	}

	//from CCursorLogico
	public override int Init()
	{
		BorraVars();

		// m_nCursor becomes PASAR_CABLE only when base.Init returns RET_OK; otherwise it stays
		// DEFECTO and IsOk decides the result.
		if(base.Init()==Base.RET_OK)
		{
			m_nCursor=CursorGrafico.Val.PASAR_CABLE;
		}

		if(IsOk()==false)
			return Base.RET_FAIL;

		return Base.RET_OK;
	}

	public override void End()
	{
		if(IsOk()==false)
			return;

		LiberaVars();
		base.End();
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool bRes=false;

		if(pBicho!=null && pBichoSeleccionado!=null)
		{
			TInfoAliado pInfoManejable=pBichoSeleccionado.GetInfoAliado();
			if(pInfoManejable!=null)
			{
				switch(pBicho.GetTipoBicho())
				{
					case TipoBicho.TPB_POSTE:
					{
						// A pole reacts only if it is the start or end pole of the cable the
						// selected character hangs from.
						CCable pCable=pInfoManejable.pCableDelQueCuelgo;
						if(pCable!=null)
						{
							if(pCable.GetPosteFinal()==pBicho || pCable.GetPosteInicial()==pBicho)
							{
								bRes=true;
							}
						}
					}
					break;
					case TipoBicho.TPB_VENTANA:{
						TInfoVentana pInfoVentana=(TInfoVentana)pBicho.GetInfoEspecial();
						// Whether a window reacts is decided entirely by
						// Misc.CompruebaPuedeColarsePorVentanaDesdeCable.
						if(Misc.CompruebaPuedeColarsePorVentanaDesdeCable(pBicho,pBichoSeleccionado)==true)
						{
							bRes=true;
						}
					}break;
				}
			}
		}

		return bRes;
	}

	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val nCursor=m_nCursor;

		CBicho pBicho=pDescPosCursor.pBichoBajoCursor;
		if(pBicho!=null && EsSensibleABicho(pBicho,pBichoSeleccionado))
		{
			switch(pBicho.GetTipoBicho())
			{
				case TipoBicho.TPB_POSTE:
				{
					nCursor=CursorGrafico.Val.TREPAR_POSTE;
				}
				break;
				case TipoBicho.TPB_VENTANA:{
					nCursor=CursorGrafico.Val.SALTVEN;
				}break;
			}
		}

		return nCursor;
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		// Returns false for every character, whether moving or not.
		return false;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if(pBichoSeleccionado.GetMotor().GetCable()!=null)
		{
			TOrdenUsuario orden=new TOrdenUsuario();

			orden.RellenaValoresPorDefecto();
			// Walking is the default for every order here; a double click switches it to running.
			orden.m_Modo=TOrdenUsuario.Modo.Val.ANDA;

			CBicho pBichoBajoCursor=null;
			if(pInfoPulsacion.pDescPosCursor!=null)
			{
				pBichoBajoCursor=pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
			}

			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
					{
						// Dropping the cable needs the release over a sector in the character's
						// own scenario; other right releases send the default verb.
						if(pInfoPulsacion.pDescPosCursor.pSector!=null && pBichoSeleccionado.m_nEscenario==pInfoPulsacion.pDescPosCursor.pSector.GetIndiceEscenario())
						{
							orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_DEJA_CABLE;
						}
					}
				break;
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					if(pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						orden.m_Modo=TOrdenUsuario.Modo.Val.CORRE;
					}

					if(pInfoPulsacion.pDescPosCursor.pSector!=null && pBichoSeleccionado.m_nEscenario==pInfoPulsacion.pDescPosCursor.pSector.GetIndiceEscenario())
					{
						if(pBichoBajoCursor!=null && EsSensibleABicho(pBichoBajoCursor,pBichoSeleccionado))
						{
							// The target object is stored before the verb switch, so it goes with
							// whichever verb is chosen.
							orden.u.pBicho=pBichoBajoCursor;
							switch(pBichoBajoCursor.GetTipoBicho())
							{
								case TipoBicho.TPB_ACCESOCABLE:
									orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE;
								break;
								case TipoBicho.TPB_VENTANA:
									orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_DESDE_CABLE;
								break;
								case TipoBicho.TPB_POSTE:
									orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_USA_POSTE_CON_CABLE;
								break;
							}
						}
						else
						{
							orden.m_Verbo=GetVerboGotoCable(pInfoPulsacion.pDescPosCursor,pBichoSeleccionado);
						}
					}
					break;
			}

			MandaOrden(orden);
		}
	}

	//from CPersistente
	public override int Serialise(ISavRW _pRW)
	{
		int nRes=Base.RET_OK;

		if(_pRW.IsReading())
		{
			BorraVars();
		}

		nRes=base.Serialise(_pRW);

		// The cursor is saved as one byte after the base data and read back in the same order; it
		// is skipped when the base failed.
		if(IsOk() && nRes==Base.RET_OK)
		{
			m_nCursor=(CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
		}

		return nRes;
	}

	//------------------------------------------------------
	//------------------------------------------------------
	//------------------------------------------------------
	private void BorraVars()
	{
		m_nCursor=CursorGrafico.Val.DEFECTO;
	}

	private void LiberaVars()
	{
	}

	/// <summary>
	/// Picks the cable end lying in the same direction as the click, in map coordinates. Example:
	/// character at x=10, click at x=15, start at x=20, end at x=0; the click is to the right and
	/// start.x&gt;end.x, so it goes to the start. Equal end coordinates pick the end.
	/// </summary>
	private TOrdenUsuario.Verbo.Val GetVerboGotoCable(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		//averiguar si está más cerca del inicio o del fin
		TVector2 pPosMapaIni=new TVector2();
		TVector2 pPosMapaFin=new TVector2();
		TVector2 pPosMapaMan=new TVector2();

		CTransformacionMundo pTransMundo=pDescPosCursor.pTransMundo;
		CCable pCable=pBichoSeleccionado.GetMotor().GetCable();
		pTransMundo.MundoAMapa(ref pPosMapaIni,pCable.GetPosIni());
		pTransMundo.MundoAMapa(ref pPosMapaFin,pCable.GetPosFin());
		pTransMundo.MundoAMapa(ref pPosMapaMan,pBichoSeleccionado.GetPos());

		TVector2 pPosMapaPunto=pDescPosCursor.PosMapa;
		bool bIrAlInicio=true;
		//comparo x
		if(pPosMapaPunto.x==pPosMapaMan.x)
		{
			// When the click shares the character's x, the y values decide in the same way: a
			// click with larger y heads to whichever end has the larger y.
			if(pPosMapaPunto.y>pPosMapaMan.y)
			{
				bIrAlInicio=pPosMapaIni.y>pPosMapaFin.y;
			}
			else
			{
				bIrAlInicio=pPosMapaIni.y<pPosMapaFin.y;
			}
		}
		else if(pPosMapaPunto.x>pPosMapaMan.x)
		{
			bIrAlInicio=pPosMapaIni.x>pPosMapaFin.x;
		}
		else
		{
			bIrAlInicio=pPosMapaIni.x<pPosMapaFin.x;
		}

		if(bIrAlInicio==false)
		{
			return TOrdenUsuario.Verbo.Val.V_GOTO_FIN_CABLE;
		}
		else
		{
			return TOrdenUsuario.Verbo.Val.V_GOTO_INICIO_CABLE;
		}
	}
}
