/*
 * Cursor for a selected bicho that distracts others, whose graphic is always DISTRAER_NATACHA. A
 * left click on a bicho with cursor flag 8u orders that bicho distracted, and any other left click
 * sends the selected bicho to the point while it distracts. Right release stops movement only when
 * the general flag checked by CompruebaBotonDerechoDesactiva is set.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.CompilerServices;
public class CCursorDistraerNatachaSimple : CCursorLogicoSimple
{
	public CCursorDistraerNatachaSimple()
	{
	}
	
	//
	// constructor
	// 
	public override int Init()
	{
		BorraVars();
		base.Init();
		if (IsOk() == false)
		{
			return 1;
		}
		return 0;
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
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// There is no rank or disguise check here: any bicho with cursor flag 8u qualifies, and
		// pBicho must not be null.
		var bEsSensible = false;
		if (pBicho.GetFlagsCursor().IsSet(8u))
		{
			bEsSensible = true;
		}
		return bEsSensible;
	}
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		return CursorGrafico.Val.DISTRAER_NATACHA;
	}
	//
	// GetCursorGrafico
	// 
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		var OrdenAux = new TOrdenUsuario();
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			var pDescPosBajoCursor = pInfoPulsacion.pDescPosCursor;
			OrdenAux.RellenaValoresPorDefecto();
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				// This matches CompruebaBotonDerechoDesactiva but calls GetInfoAliado without a
				// null check, so it relies on the selected bicho having ally info.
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
				if (pDescPosBajoCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosBajoCursor.pBichoBajoCursor, pBichoSeleccionado))
				{
					OrdenAux.u.pBicho = pDescPosBajoCursor.pBichoBajoCursor;
					OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISTRAE_A_BICHO;
				}
				else
				{
					OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO_DISTRAYENDO;
					OrdenAux.u.Pos.Posicion = pDescPosBajoCursor.PosMundo;
					OrdenAux.u.Pos.pSector = pDescPosBajoCursor.pSector;
				}
				break;
			}
			// Sent even when the right-release check fails, in which case it carries the default
			// verb.
			MandaOrden(OrdenAux, false);
		}
	}
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		var NoActiva = true;
		var pInfoAliado = pBichoSeleccionado.GetInfoAliado();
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
		// BorraVars is empty, so only the base state is reset and serialised here.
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
	private void BorraVars()
	{
	}
	//
	// BorraVars
	// 
	private void LiberaVars()
	{
	}
	//
	// LiberaVars
	// 
}
