/*
 * Turns clicks by one selected bicho into vehicle firing orders. The cursor shows the aiming sight
 * only where CompruebaPuedeDispararABicho or CompruebaPuedeDispararAPosicion succeeds.
 * EvVisor_ClickEnMundo applies the same tests before giving the vehicle a bicho or a point to fire
 * at. Both tests take the vehicle from the gunner seat or, failing that, from the cabin the bicho
 * is in.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.CompilerServices;
public class CCursorDisparoVehiculoSimple : CCursorLogicoSimple
{
	public CCursorDisparoVehiculoSimple()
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
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		var bEsSensible = false;
		if (pBicho != null && pBicho.GetFlagsCursor().IsSet(2u))
		{
			bEsSensible = true;
		}
		return bEsSensible;
	}
	//
	// EsSensibleABicho
	// 
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoManejable)
	{
		var bAreaSensible = false;
		if (pAreaBajoCursor != null && pAreaBajoCursor.GetFlagsCursor().IsSet(2u))
		{
			bAreaSensible = true;
		}
		return bAreaSensible;
	}
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoManejable)
	{
		// A sensitive bicho under the cursor takes precedence: if it cannot be hit the result
		// stays NPTOMIRA, with no fallback to the ground point. With no sensitive bicho, the point
		// needs a sector and a successful position test.
		var ValorReturn = CursorGrafico.Val.NPTOMIRA;
		if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
		{
			if (CompruebaPuedeDispararABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
			{
				ValorReturn = CursorGrafico.Val.PTOMIRA;
			}
		}
		else if (pDescPosCursor.pSector != null && CompruebaPuedeDispararAPosicion(pDescPosCursor.PosMundo, pBichoManejable))
		{
			ValorReturn = CursorGrafico.Val.PTOMIRA;
		}
		return ValorReturn;
	}
	//
	// GetCursorGrafico
	// 
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoManejable)
	{
		if (pInfoPulsacion != null && pBichoManejable != null)
		{
			// The order is sent even when no branch set a verb, and it then carries the values
			// from RellenaValoresPorDefecto. A double click is handled like a single click here.
			var OrdenAux = new TOrdenUsuario();
			OrdenAux.RellenaValoresPorDefecto();
			if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTCLICK || pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
			{
				var InfoDescrPosCursor = pInfoPulsacion.pDescPosCursor;
				var pBichoBajoCursor = InfoDescrPosCursor.pBichoBajoCursor;
				if (pBichoBajoCursor != null && EsSensibleABicho(pBichoBajoCursor, pBichoManejable))
				{
					if (CompruebaPuedeDispararABicho(pBichoBajoCursor, pBichoManejable))
					{
						OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_BICHO;
						OrdenAux.u.pBicho = InfoDescrPosCursor.pBichoBajoCursor;
					}
				}
				else if (CompruebaPuedeDispararAPosicion(InfoDescrPosCursor.PosMundo, pBichoManejable))
				{
					OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_POSICION;
					OrdenAux.u.Pos.Posicion = InfoDescrPosCursor.PosMundo;
					OrdenAux.u.Pos.pSector = InfoDescrPosCursor.pSector;
				}
			}
			else if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.RIGHTUNCLICK && pBichoManejable.GetAsientoArtilleroEnElQueEsta() != null)
			{
				OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_ASIENTO_ARTILLERO;
			}
			MandaOrden(OrdenAux, false);
		}
	}
	//
	// EvVisor_ClickEnMundo
	// 
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		// The right button is live only while the bicho is in a gunner seat. The argument is
		// dereferenced, so it must be non-null.
		return pBichoSeleccionado.GetAsientoArtilleroEnElQueEsta() != null;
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
	bool CompruebaPuedeDispararABicho(CBicho pBichoBajoCursor, CBicho pBichoSeleccionado)
	{
		// A gunner fires from its interior vehicle; any other bicho is tested through the cabin it
		// occupies. The range is the one for the selected bicho's ally id.
		CBicho pVehiculo = null;
		if (pBichoSeleccionado.GetAsientoArtilleroEnElQueEsta() != null)
		{
			pVehiculo = pBichoSeleccionado.GetVehiculoInteriorEnElQueEsta();
		}
		else
		{
			pVehiculo = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
		}
		return SHOOT.Aliado_TestDisparaTanqueBicho(pVehiculo, pBichoBajoCursor, 0f, 0f, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado)), 0u, 1f);
	}
	//
	// CompruebaPuedeDispararABicho
	// 
	bool CompruebaPuedeDispararAPosicion(TVector3 PosicionCursor, CBicho pBichoSeleccionado)
	{
		CBicho pVehiculo;
		if (pBichoSeleccionado.GetAsientoArtilleroEnElQueEsta() != null)
		{
			pVehiculo = pBichoSeleccionado.GetVehiculoInteriorEnElQueEsta();
		}
		else
		{
			pVehiculo = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
		}
		return SHOOT.Aliado_TestDisparaTanquePos(pVehiculo, PosicionCursor, 0f, 0f, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado)), 0u, 1f);
	}
}
