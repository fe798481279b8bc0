/// <summary>
/// Medkit cursor. EsSensibleABicho decides who can be healed, and GetCursorGrafico shows BOTIQUIN
/// over such a character and NBOTIQUIN elsewhere. A left click sends a heal order for that
/// character or, failing that, a walk order to the clicked point in any sector.
/// CompruebaActuaSobreManejable and CompruebaActuaSobreSiMismo both return true.
/// </summary>
public class CCursorBotiquinSimple : CCursorLogicoSimple
{
	//constructor
	public CCursorBotiquinSimple()
	{
	}

	//from CCursorLogico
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
		bool bEsSensible=false;

		// Characters flagged to heal over time are a separate case: they react only while INERTE,
		// whatever their side or life.
		if(pBicho.GetFlagsEspecialMision().IsSet(CBicho.TFlagsEspecialesMision.FL_ESP_CURABLE_CON_EL_TIEMPO))
		{
			TInfoAliado pInfoAliado=pBicho.GetInfoAliado();
			if(pInfoAliado!=null &&
				pInfoAliado.EstadoSalud==TEstadoSalud.INERTE)
			{
				bEsSensible=true;
			}
		}
		else if(pBicho.GetTipoBandoInicial()==pBichoSeleccionado.GetTipoBando() ||
				pBichoSeleccionado.GetFlagsVisibilidad().IsSet(CBicho.FLAG_VISIBILIDAD_TODO_PENTRUDO))
		{
			// A wounded target (current life differs from initial) that is not TPB_CHUSMA
			// qualifies while alive; a dead or dying one qualifies only on the easy level or when
			// it is ID_WHISKY. For example, a dead ally on a harder level gives false unless it is
			// ID_WHISKY.
			if(pBicho.GetVidaActual()!=pBicho.GetVidaInicial() && pBicho.GetTipoBicho()!=TipoBicho.TPB_CHUSMA)
			{
				if(pBicho.EstaMuertoOMuriendo()==false || Dificultad.GetNivelDificultadActual()==Dificultad.ND_FACIL || IdAliado.GetIdAliadoPorBicho(pBicho)==IdAliado.Val.ID_WHISKY)
				{
					bEsSensible=true;
				}
			}
		}

		return bEsSensible;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor,CBicho pBichoSeleccionado)
	{
		CursorGrafico.Val nCursor=CursorGrafico.Val.NBOTIQUIN;

		if(pDescPosCursor.pBichoBajoCursor!=null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor,pBichoSeleccionado))
		{
			nCursor=CursorGrafico.Val.BOTIQUIN;
		}

		return nCursor;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion,CBicho pBichoSeleccionado)
	{
		bool bCambio=false;

		if(pInfoPulsacion!=null && pBichoSeleccionado!=null)
		{
			TOrdenUsuario orden=new TOrdenUsuario();
			orden.RellenaValoresPorDefecto();
			TDescPosicionCursor pPosCursor=pInfoPulsacion.pDescPosCursor; 

			switch(pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
					// No bCambio flag is used here: MandaOrden below runs for every event, and an
					// event that set no verb sends the order with its RellenaValoresPorDefecto
					// values.
					if(pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO))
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

					if(pPosCursor.pBichoBajoCursor!=null && EsSensibleABicho(pPosCursor.pBichoBajoCursor,pBichoSeleccionado))
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_CURA_A_BICHO;
						orden.u.pBicho=pPosCursor.pBichoBajoCursor;
					}
					else if(pInfoPulsacion.pDescPosCursor.pSector!=null)
					{
						orden.m_Verbo=TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
						orden.u.Pos.Posicion=pInfoPulsacion.pDescPosCursor.PosMundo;
						orden.u.Pos.pSector=pInfoPulsacion.pDescPosCursor.pSector;
					}
					break;
			}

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

	public override bool CompruebaActuaSobreManejable()
	{
		return true;
	}

	public override bool CompruebaActuaSobreSiMismo()
	{
		return true;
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
