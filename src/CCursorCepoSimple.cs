/// <summary>
/// Trap-placing cursor. It reacts to no objects or areas and judges only the ground under the
/// cursor: CEPO over a sector that is not deep water, underwater or off the map, NCEPO otherwise. A
/// left click places a trap by asking GetCursorGrafico again, so it accepts exactly the places
/// where CEPO is shown; a right release stops a moving character.
/// </summary>
public class CCursorCepoSimple : CCursorLogicoSimple
{
	//constructor
	public CCursorCepoSimple()
	{
	}

	//from CCursorLogico
	public override int Init()
	{
		BorraVars();
		// The base result is ignored; IsOk afterwards decides between RET_OK and RET_FAIL.
		base.Init();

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

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		return false;
	}

	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable)
	{
		return false;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor,CBicho pBichoManejable)
	{
		CursorGrafico.Val nCursor=CursorGrafico.Val.NCEPO;

		if(pDescPosCursor.pSector!=null)
		{
			if(Pri_CompruebaTerrenoEsValido(pDescPosCursor.pSector)==true)
			{
				nCursor=CursorGrafico.Val.CEPO;
			}
		}

		return nCursor;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion,CBicho pBichoSeleccionado)
	{
		if(pInfoPulsacion!=null && pBichoSeleccionado!=null)
		{
			TOrdenUsuario orden=new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();
			TDescPosicionCursor pPosCursor=pInfoPulsacion.pDescPosCursor; 

			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
					if(pBichoSeleccionado.GetInfoAliado()!=null && pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
				break;
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					if(pInfoPulsacion.pEvInput.Tipo==TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						orden.m_Modo=TOrdenUsuario.Modo.Val.CORRE;
					}

					// Reusing GetCursorGrafico keeps the placement rule in
					// Pri_CompruebaTerrenoEsValido alone, so changing that method changes both
					// cursor and click.
					if(GetCursorGrafico(pPosCursor,pBichoSeleccionado)==CursorGrafico.Val.CEPO)
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_PON_CEPO;
						orden.u.Pos.Posicion=pInfoPulsacion.pDescPosCursor.PosMundo;
						orden.u.Pos.pSector=pInfoPulsacion.pDescPosCursor.pSector;
					}
					break;
			}

			// MandaOrden runs for every event, so invalid ground, or a right release on a still
			// character, sends the default verb.
			MandaOrden(orden);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		bool bSiguenOrdenes=true;
		TInfoAliado pInfoAliado=pBichoManejable.GetInfoAliado();

		if(pInfoAliado!=null && pInfoAliado.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
		{
			bSiguenOrdenes=false;
		}

		return bSiguenOrdenes;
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
	private bool Pri_CompruebaTerrenoEsValido(TSector pSector)
	{
		bool bValido=false;

		// Example: a deep-water sector fails the first terrain test and gives false, as does a
		// null sector.
		if(pSector!=null &&
			pSector.EsTerrenoAguaProfunda()==false &&
			pSector.EsTerrenoSubmarino()==false &&
			pSector.EstaFueraDelMapa()==false)
		{
			bValido=true;
		}

		return bValido;
	}

	private void BorraVars()
	{
	}

	private void LiberaVars()
	{
	}
}
