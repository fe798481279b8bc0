/*
 * Cursor for a selected bicho that buries itself or what it carries. The graphic shows whether the
 * sector under the cursor is enterrable. A left click turns that into a bury order or, on other
 * ground, a move to the point. Right release stops movement only when the general flag tested by
 * CompruebaBotonDerechoDesactiva is set.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.CompilerServices;
public class CCursorEnterrarseSimple : CCursorLogicoSimple
{
	public CCursorEnterrarseSimple()
	{
	}
	
	//
	// constructor
	// 
	public override int Init()
	{
		BorraVars();
		return base.Init();
	}
	//
	// Init
	// 
	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}
	//
	// End
	// 
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		// A null sector counts as not enterrable.
		var bCursor = new CursorGrafico.Val();
		if (pDescPosCursor.pSector != null && pDescPosCursor.pSector.EsEnterrable())
		{
			bCursor = CursorGrafico.Val.ENTERRARSE;
		}
		else
		{
			bCursor = CursorGrafico.Val.NENTERRARSE;
		}
		return bCursor;
	}
	//
	// GetCursorGrafico
	// 
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			var OrdenAux = new TOrdenUsuario();
			OrdenAux.RellenaValoresPorDefecto();
			var pDescPosCursor = pInfoPulsacion.pDescPosCursor;
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				if (pBichoSeleccionado.GetInfoAliado().FlagsGenerales.IsSet(128u))
				{
					OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
				}
				break;
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
				{
					OrdenAux.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}
				// With no sector under the cursor no verb is set, yet the order below is still
				// sent with its defaults.
				if (pInfoPulsacion.pDescPosCursor.pSector != null)
				{
					OrdenAux.u.Pos.Posicion = pDescPosCursor.PosMundo;
					OrdenAux.u.Pos.pSector = pDescPosCursor.pSector;
					if (pInfoPulsacion.pDescPosCursor.pSector.EsEnterrable())
					{
						// A bicho in the carrying state buries what it carries; otherwise it
						// buries itself. Example: FST_LLEVANDO_ALGO on an enterrable sector gives
						// V_ENTIERRA_MUERTO, and any other state gives V_ENTIERRATE.
						if (pBichoSeleccionado.GetEstadoFisico() == CBicho.TEstadoFisico.FST_LLEVANDO_ALGO)
						{
							OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_ENTIERRA_MUERTO;
						}
						else
						{
							OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_ENTIERRATE;
						}
					}
					else
					{
						OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
					}
				}
				break;
			}
			MandaOrden(OrdenAux, false);
		}
	}
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
		// The right button is live only while ally info exists and has general flag 128u set.
		var NoActiva = true;
		var pInfoAliado = pBichoManejable.GetInfoAliado();
		if (pInfoAliado != null && pInfoAliado.FlagsGenerales.IsSet(128u))
		{
			NoActiva = false;
		}
		return NoActiva;
	}
	//
	// CompruebaBotonDerechoDesactiva
	// 
	public override int Serialise(ISavRW _pRW)
	{
		var Temp = 0;
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		Temp = base.Serialise(_pRW);
		return Temp;
	}
	//
	// Serialise
	// 
	void BorraVars()
	{
	}
	//
	// BorraVars
	// 
	void LiberaVars()
	{
	}
	//
	// LiberaVars
	// 
}
