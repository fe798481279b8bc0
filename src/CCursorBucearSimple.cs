/// <summary>
/// Diving cursor. It reacts to no objects, shows PASO over auto-transfer ground in the diver's own
/// scenario and FLECHA elsewhere, and turns clicks into dive orders. A right release or right
/// double click asks to stop diving, while a left click on deep-water or underwater ground dives to
/// that point.
/// </summary>
public class CCursorBucearSimple : CCursorLogicoSimple
{
	public CCursorBucearSimple()
	{
	}

	public override int Init()
	{
		BorraVars();
		return base.Init();
	}

	public override void End()
	{
		if(!IsOk())
			return;

		LiberaVars();
		base.End();
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val nCursor=CursorGrafico.Val.FLECHA;

		// The character's scenario is read from its current sector, so GetSector must return a
		// sector here.
		if(pDescPosCursor.pSector!=null && pDescPosCursor.pSector.GetIndiceEscenario()==pBichoSeleccionado.GetSector().GetIndiceEscenario())
		{
			if(pDescPosCursor.pSector.EsAutoTransferPeatones())
			{
				nCursor=CursorGrafico.Val.PASO;
			}
		}

		return nCursor;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		TOrdenUsuario orden=new TOrdenUsuario();
		orden.RellenaValoresPorDefecto();
		TDescPosicionCursor pPosCursor=pInfoPulsacion.pDescPosCursor;

		// Every event ends in MandaOrden; middle-button events and left clicks on other ground
		// leave the default verb.
		switch(pInfoPulsacion.pEvInput.Tipo)
		{
			case TEvInput.TTipo.RIGHTUNCLICK:
			case TEvInput.TTipo.RIGHTDOUBLECLICK:
				orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_PARA_BUCEAR;
			break;
			case TEvInput.TTipo.LEFTCLICK:
			case TEvInput.TTipo.LEFTDOUBLECLICK:
				if(pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTDOUBLECLICK)
				{
					orden.m_Modo=TOrdenUsuario.Modo.Val.CORRE;
				}

				if(pPosCursor.pSector!=null)
				{
					if(pPosCursor.pSector.EsTerrenoAguaProfunda() || pPosCursor.pSector.EsTerrenoSubmarino())
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_BUCEA_A_PUNTO;
						orden.u.Pos.Posicion=pPosCursor.PosMundo;
						orden.u.Pos.pSector=pPosCursor.pSector;
					}
				}
			break;
			case TEvInput.TTipo.MIDDLEUNCLICK:
			break;
			case TEvInput.TTipo.MIDDLEDOUBLECLICK:
			break;
		}

		MandaOrden(orden);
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

		return nRes;
	}

	//own functions---------------------------
	//----------------------------------------
	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}
}
