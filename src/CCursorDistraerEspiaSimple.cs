/*
 * Lets one selected bicho distract others. The cursor and a left click accept only bichos that
 * pass EsSensibleABicho. Any other left click sends the selected bicho to the clicked point while
 * it distracts, and a right release orders it to stop distracting.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.CompilerServices;
public class CCursorDistraerEspiaSimple : CCursorLogicoSimple
{
	public CCursorDistraerEspiaSimple()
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
		// Requires cursor flag 8u, a disguise-recognition value of exactly 0, and a rank check. A
		// target of rank 0 always qualifies. A patrol needs the selected bicho at rank 2 or more,
		// whatever the patrol's own rank, and any other target needs a rank no higher than the
		// selected bicho's. Example: target rank 3 with selected rank 2 gives false; a patrol of
		// rank 5 with selected rank 2 gives true. pBicho is dereferenced, so callers pass
		// non-null.
		var bEsSensible = false;
		if (pBicho.GetFlagsCursor().IsSet(8u))
		{
			var RangoBicho = pBicho.GetRango();
			var RangoManejable = pBichoSeleccionado.GetRango();
			var TiposQueReconoceDisfrazado = pBicho.GetTiposReconoceDisfrazados();
			if (TiposQueReconoceDisfrazado != -1 && TiposQueReconoceDisfrazado == 0)
			{
				if (RangoBicho != 0)
				{
					if (pBicho.GetTipoBicho() == TipoBicho.TPB_PATRULLERO)
					{
						bEsSensible = RangoManejable >= 2;
					}
					else if (RangoBicho <= RangoManejable)
					{
						bEsSensible = true;
					}
				}
				else
				{
					bEsSensible = true;
				}
			}
		}
		return bEsSensible;
	}
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		var ValorReturn = CursorGrafico.Val.NDISTRAER_ESPIA;
		if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
		{
			ValorReturn = CursorGrafico.Val.DISTRAER_ESPIA;
		}
		return ValorReturn;
	}
	//
	// GetCursorGrafico
	// 
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		// Once both arguments are non-null the order is sent for any event type. The ground branch
		// copies the position and sector as found, even a null sector.
		var OrdenAux = new TOrdenUsuario();
		if (pInfoPulsacion != null && pBichoSeleccionado != null)
		{
			var pDescPosBajoCursor = pInfoPulsacion.pDescPosCursor;
			OrdenAux.RellenaValoresPorDefecto();
			var InfoManejable = pBichoSeleccionado.GetInfoAliado();
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_DISTRAER;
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
			MandaOrden(OrdenAux, false);
		}
	}
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		// The right button stays live only while the ally info has general flag 128u set; a bicho
		// without ally info disables it.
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
	private void LiberaVars()
	{
	}
}
