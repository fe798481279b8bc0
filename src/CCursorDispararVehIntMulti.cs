/*
 * Turns mouse input into firing orders for a selection of several bichos, any of which may sit
 * inside vehicles. GetCursorGrafico walks the selection to decide whether the aiming cursor is
 * shown. EvVisor_ClickEnMundo walks it again, builds an order per bicho and hands it to the
 * multiple sub-interface. Both walks use the single iterator field m_CBicho_Iter: each sets it on
 * the list at the start and ends it afterwards. PuedeDispararABicho and PuedeDispararAPosicion
 * choose the vehicle-gun test for gunners and the pistol test for bichos outside any vehicle.
 */
using System.Runtime.Serialization.Formatters;
using System.Runtime.CompilerServices;
using UnityEngine;
public class CCursorDispararVehIntMulti : CCursorLogicoMulti
{
	public CCursorDispararVehIntMulti()
	{
	}
	
	//
	// constructor
	// 
	public override int Init()
	{
		// Vars are reset before base.Init so they hold defined values even if the base init fails.
		// The aiming cursor and the right-button flag are applied only when the base returns 0.
		BorraVars();
		if (base.Init() == 0)
		{
			m_nCursor = CursorGrafico.Val.PTOMIRA;
			m_bBotonDerechoDesactiva = true;
		}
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
		LiberaVars();
		base.End();
	}
	//
	// End
	// 
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		// Shows m_nCursor only when every selected bicho is inside the same interior vehicle and
		// at least one of them holds a gunner seat; otherwise it shows the arrow. Example: two
		// bichos in one vehicle, one of them a gunner, give m_nCursor, while adding a bicho on
		// foot gives FLECHA. An empty list leaves bAlgunoArtillero false, so it also gives the
		// arrow.
		var CursTemp = CursorGrafico.Val.FLECHA;
		var bSameVehicle = true;
		CBicho pVehiculoComun = null;
		var bAlgunoArtillero = false;
		m_CBicho_Iter.Set(pListaBichosManejables, true);
		// The loop stops at the first bicho that breaks the shared-vehicle rule, since later
		// bichos cannot change the result.
		while (!m_CBicho_Iter.IsAtEnd & bSameVehicle)
		{
			var pBicho = (CBicho)m_CBicho_Iter;
			if (pBicho.GetVehiculoInteriorEnElQueEsta() != null)
			{
				if (pVehiculoComun != null)
				{
					bSameVehicle = object.ReferenceEquals(pVehiculoComun, pBicho.GetVehiculoInteriorEnElQueEsta());
				}
				else
				{
					pVehiculoComun = pBicho.GetVehiculoInteriorEnElQueEsta();
					bSameVehicle = true;
				}
				bAlgunoArtillero |= pBicho.GetAsientoArtilleroEnElQueEsta() != null;
			}
			else
			{
				bSameVehicle = false;
			}
			m_CBicho_Iter++;
		}
		m_CBicho_Iter.End();
		CursTemp = CursorGrafico.Val.FLECHA;
		if (bSameVehicle && bAlgunoArtillero)
		{
			CursTemp = m_nCursor;
		}
		return CursTemp;
	}
	public override bool EsSensibleABicho(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		return pBicho != null && pBicho.GetFlagsCursor().IsAnySet(2u);
	}
	//
	// EsSensibleABicho
	// 
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		return pAreaBajoCursor != null && pAreaBajoCursor.GetFlagsCursor().IsAnySet(2u);
	}
	//
	// EsSensibleAArea
	// 
	public override bool CompruebaBotonDerechoDesactiva()
	{
		return m_bBotonDerechoDesactiva;
	}
	//
	// CompruebaBotonDerechoDesactiva
	// 
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		// A single order object is reused for the whole selection. Each handled iteration writes
		// its verb and target into it just before it is sent.
		var OrdenAux = new TOrdenUsuario();
		OrdenAux.RellenaValoresPorDefecto();
		if (pInfoPulsacion != null && pListaBichosManejables != null)
		{
			m_CBicho_Iter.Set(pListaBichosManejables, true);
			var pBichoBajoCursor = pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
			var pSubInterfazMulti = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();
			while (!m_CBicho_Iter.IsAtEnd)
			{
				var ManejableGestionado = false;
				var pBicho = (CBicho)m_CBicho_Iter;
				// Left clicks fire at the bicho under the cursor or, with nothing under it, at the
				// world point. A gunner fires the vehicle gun and a bicho outside any vehicle
				// fires its pistol. A bicho inside a vehicle but not in a gunner seat gets no
				// order.
				switch (pInfoPulsacion.pEvInput.Tipo)
				{
					case TEvInput.TTipo.LEFTCLICK:
					case TEvInput.TTipo.LEFTDOUBLECLICK:
					if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						OrdenAux.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}
					// When a bicho is under the cursor the position branch is not tried, even if
					// that bicho cannot be hit.
					if (pBichoBajoCursor != null)
					{
						if (PuedeDispararABicho(pBicho, pBichoBajoCursor))
						{
							if (pBicho.GetAsientoArtilleroEnElQueEsta() != null)
							{
								OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_BICHO;
								OrdenAux.u.pBicho = pBichoBajoCursor;
								ManejableGestionado = true;
							}
							else if (pBicho.GetVehiculoInteriorEnElQueEsta() == null)
							{
								OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_BICHO;
								OrdenAux.u.pBicho = pBichoBajoCursor;
								ManejableGestionado = true;
							}
						}
					}
					else if (PuedeDispararAPosicion(pBicho, pInfoPulsacion.pDescPosCursor.PosMundo, pInfoPulsacion.pDescPosCursor.pSector))
					{
						if (pBicho.GetAsientoArtilleroEnElQueEsta() != null)
						{
							OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_VEHICULO_DISPARA_POSICION;
							OrdenAux.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
							OrdenAux.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
							ManejableGestionado = true;
						}
						else if (pBicho.GetVehiculoInteriorEnElQueEsta() == null)
						{
							OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_DISPARA_PISTOLA_A_POSICION;
							OrdenAux.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
							OrdenAux.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
							ManejableGestionado = true;
						}
					}
					break;
					// On right release a gunner leaves the gunner seat, or else a driver stops
					// driving; the gunner check comes first.
					case TEvInput.TTipo.RIGHTUNCLICK:
					if (pBicho.GetAsientoArtilleroEnElQueEsta() != null)
					{
						OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_ASIENTO_ARTILLERO;
						ManejableGestionado = true;
					}
					else if (pBicho.GetAsientoConductorEnElQueEsta() != null)
					{
						OrdenAux.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR;
						ManejableGestionado = true;
					}
					break;
				}
				if (ManejableGestionado)
				{
					pSubInterfazMulti.MandaOrdenABichoSeleccionado(OrdenAux, pBicho);
				}
				m_CBicho_Iter++;
			}
			m_CBicho_Iter.End();
		}
	}
	//
	// EvVisor_ClickEnMundo
	// 
	public override int Serialise(ISavRW _pRW)
	{
		// On reading, vars are reset first so the fields keep their defaults if the base read
		// fails. The cursor goes through a byte, so its value must fit 0..255 to round-trip. The
		// two fields follow the base state in a fixed order that read and write share.
		var Temp = 0;
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		Temp = base.Serialise(_pRW);
		if (IsOk() && Temp == 0)
		{
			m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
			m_bBotonDerechoDesactiva = _pRW.savType(m_bBotonDerechoDesactiva);
		}
		return Temp;
	}
	//
	// Serialise
	// 
	public override void BorraVars()
	{
		m_nCursor = CursorGrafico.Val.DEFECTO;
		m_bBotonDerechoDesactiva = true;
	}
	//
	// BorraVars
	// 
	public override void LiberaVars()
	{
	}
	//
	// LiberaVars
	// 
	bool PuedeDispararABicho(CBicho pBichoSeleccionado, CBicho pBichoTarget)
	{
		// Returns false for null arguments and for a bicho that is in a vehicle without a gunner
		// seat. The range comes from AlcancesAliados for the shooter's ally id; gunners are tested
		// from their interior vehicle, bichos on foot from themselves.
		var Disparable = false;
		if (pBichoSeleccionado != null && pBichoTarget != null)
		{
			if (pBichoSeleccionado.GetAsientoArtilleroEnElQueEsta() != null)
			{
				Disparable = SHOOT.Aliado_TestDisparaTanqueBicho(pBichoSeleccionado.GetVehiculoInteriorEnElQueEsta(), pBichoTarget, 0f, 0f, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado)), 0u, 1f);
			}
			else if (pBichoSeleccionado.GetVehiculoInteriorEnElQueEsta() == null)
			{
				Disparable = SHOOT.Aliado_TestDisparaPistolaBicho(pBichoSeleccionado, pBichoTarget, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado)), 0u, 1f);
			}
		}
		return Disparable;
	}
	bool PuedeDispararAPosicion(CBicho pBichoSeleccionado, TVector3 vTarget, TSector pSectorTarget)
	{
		var Disparable = false;
		if (pBichoSeleccionado != null && pSectorTarget != null)
		{
			if (pBichoSeleccionado.GetAsientoArtilleroEnElQueEsta() != null)
			{
				Disparable = SHOOT.Aliado_TestDisparaTanquePos(pBichoSeleccionado.GetVehiculoInteriorEnElQueEsta(), vTarget, 0f, 0f, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado)), 0u, 1f);
			}
			else if (pBichoSeleccionado.GetVehiculoInteriorEnElQueEsta() == null)
			{
				Disparable = SHOOT.Aliado_TestDisparaPistolaPos(pBichoSeleccionado, vTarget, AlcancesAliados.GetAlcancePorAliado(IdAliado.GetIdAliadoPorBicho(pBichoSeleccionado)), 0u, 1f);
			}
		}
		return Disparable;
	}
	// variables de miembro
	// 
	CursorGrafico.Val m_nCursor;
	bool m_bBotonDerechoDesactiva;
	/// <summary>
	/// Shared by GetCursorGrafico and EvVisor_ClickEnMundo, each of which sets it on its list and
	/// ends it, so the two must not run nested.
	/// </summary>
	CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();
}
