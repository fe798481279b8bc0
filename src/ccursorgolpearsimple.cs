/*
 * Maps mouse input to stunning and wall-punching orders for the selected bicho. EsSensibleABicho
 * decides which bichos can be stunned, and GetCursorGrafico shows ATONTAR over those targets and
 * over punchable walls and NATONTAR elsewhere. EvVisor_ClickEnMundo repeats the same two tests in
 * the same order to choose between V_ATONTA, a wall punch or walking to the point. Each click
 * fills one TOrdenUsuario from defaults and hands it to MandaOrden.
 */
using UnityEngine;

public class CCursorGolpearSimple
:CCursorLogicoSimple
{
	public CCursorGolpearSimple()
	{
	}

	public override int Init()
	{
		BorraVars();

		return base.Init();
	}

	public override void End()
	{
		if( IsOk() )
		{
			LiberaVars();

			base.End();
		}
	}

	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool bIs = false;
		// This is the selected bicho's ally info: its abilities, not the target's, gate the check.
		TInfoAliado pAliado = pBichoSeleccionado.GetInfoAliado();

		// The target must be alive; the selected bicho must not be the ID_ESPIA ally, must have
		// FL_PUEDO_GOLPEAR and must lack FL_NO_PUEDO_ATONTAR. Then soldiers and patrols of any
		// side qualify, chusma only when neutral. Example: with a capable ally, a live neutral
		// chusma gives true, a non-neutral one false.
		if( !pBicho.EstaMuertoOMuriendo() &&
			IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado) != IdAliado.Val.ID_ESPIA &&
			pAliado.FlagsPuedo.IsSet(TInfoAliado.FL_PUEDO_GOLPEAR) &&
			!pAliado.FlagsPuedo.IsSet(TInfoAliado.FL_NO_PUEDO_ATONTAR) )
		{
			switch( pBicho.GetTipoBicho() )
			{
				case TipoBicho.TPB_PATRULLERO:
				case TipoBicho.TPB_SOLDADO:
					bIs = true;
					break;

				case TipoBicho.TPB_CHUSMA:
					if( pBicho.GetTipoBando() == TipoBando.TBA_NEUTRAL )
						bIs = true;
					break;
			}
		}


		return bIs;
	}

	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{											// metodo virtual
		// A stunnable bicho and a punchable wall both show ATONTAR; the bicho test comes first, so
		// the wall is checked only when no valid target is under the cursor.
		CursorGrafico.Val eGfx = CursorGrafico.Val.ATONTAR;

		if( pDescPosCursor.pBichoBajoCursor != null &&
			EsSensibleABicho( pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado ) )
		{
			eGfx = CursorGrafico.Val.ATONTAR;
		}
		else if( pDescPosCursor.pPared != null &&
			pDescPosCursor.pPared.EsParedGolpeable() )
		{
			eGfx = CursorGrafico.Val.ATONTAR;

		}
		else
		{															// pared no tocable
			eGfx = CursorGrafico.Val.NATONTAR;
		}


		return eGfx;
	}

	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{											// metodo virtual
		if( pInfoPulsacion != null && pBichoSeleccionado != null )
		{
			TOrdenUsuario soc = new TOrdenUsuario();
			soc.RellenaValoresPorDefecto();

			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;

			switch( pInfoPulsacion.pEvInput.Tipo )
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
					if( pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO) )
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
					}
					break;

				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:

					// Set by a double click, which also makes the bicho run; it selects the strong
					// punch verbs below.
					bool bCtrl = false;
					if( pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK )
					{
						soc.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
						bCtrl = true;
					}

					// ATONTAR
					if( pDescPosCursor.pBichoBajoCursor != null &&
						EsSensibleABicho( pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado ) )
					{
						soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_ATONTA;
						soc.u.pBicho = pDescPosCursor.pBichoBajoCursor;

					}
					else if( pDescPosCursor.pPared != null &&
						pDescPosCursor.pPared.EsParedGolpeable() )
					{
						// GOLPEAR PARED
						soc.u.InfoPared.pPared = pDescPosCursor.pPared;

						// The wall position descriptor is created on demand before its fields are
						// written.
						if( soc.u.InfoPared.Pos == null )
							soc.u.InfoPared.Pos = new TDescriptorPosicion();

						soc.u.InfoPared.Pos.Posicion = pDescPosCursor.PosMundo;
						soc.u.InfoPared.Pos.pSector = pDescPosCursor.pSector;

						// SI ESTOY PEGADO A LA PARED EN LA QUE GOLPEO, GOLPEO DESDE LA PARED
						if( pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_PEGADO_PARED &&
							pDescPosCursor.pPared.GetGrupo() ==
							pBichoSeleccionado.GetInfoAliado().pParedALaQueEstoyPegado.GetGrupo() )
						{
							// Four outcomes: stuck to a wall of the same group gives
							// V_GOLPEA_FUERTE_PARED_DESDE_PARED on a double click and
							// V_GOLPEA_PARED_DESDE_PARED on a single one; not stuck, or stuck to
							// another group, gives V_GOLPEA_FUERTE_PARED or V_GOLPEA_PARED.
							if( bCtrl )
								soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_FUERTE_PARED_DESDE_PARED;
							else
								soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED_DESDE_PARED;
						}
						else
						{
							if( bCtrl )
								soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_FUERTE_PARED;
							else
								soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_GOLPEA_PARED;
						}
					}
					else
					{	// VETE A PUNTO
						if( pInfoPulsacion.pDescPosCursor.pSector != null )
						{
							soc.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
							soc.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
							soc.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
						}
					}					// fin VETE A PUNTO
					break;
			}


			// Sent whatever the input type; if no branch set a verb, the defaults from
			// RellenaValoresPorDefecto go out.
			MandaOrden(soc, false);
		}
	}

	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{							// metodo virtual
		// Ends false only while ally info exists and FL_EN_MOVIMIENTO is set, the case in which a
		// right release sends V_DEJA_DE_IR.
		bool bCancela = true;
		TInfoAliado pAliadoInfo = pBichoManejable.GetInfoAliado();
		if( pAliadoInfo != null )
		{
			if( pAliadoInfo.FlagsGenerales.IsSet(TInfoAliado.FL_EN_MOVIMIENTO) )
			{
				bCancela = false;
			}
		}

		return bCancela;
	}

	public override int Serialise(ISavRW _pRW)
	{											// metodo VIRTUAL
		int nRet = 0;
		if( _pRW.IsReading() )
		{
			BorraVars();
		}
		nRet = base.Serialise(_pRW);


		return nRet;
	}

	void BorraVars()
	{

	}
	void LiberaVars()
	{

	}
}
