/*
 * Configurable cursor for one selected bicho. Init takes the idle and active graphics plus the
 * verbs for a bicho click, a ground click and a right release, and the rest of the class only
 * reads them. Bichos count as targets by their visibility flags, and areas never do. Serialise
 * writes the five settings after the base state, so a loaded cursor keeps its configuration.
 */
using UnityEngine;
using System.Runtime.Serialization.Formatters;
using System.Runtime.CompilerServices;
using System;
public class CCursorEmborracharSimple : CCursorLogicoSimple
{
	public CCursorEmborracharSimple()
	{
	}
	
	//
	// constructor
	// 
	public virtual int Init(CursorGrafico.Val _Cursor, CursorGrafico.Val _CursorActivo, TOrdenUsuario.Verbo.Val _VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO, TOrdenUsuario.Verbo.Val _VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO)
	{
		// The settings are stored only when the base init returns 0; otherwise they keep the
		// BorraVars defaults DEFECTO and V_NULO.
		BorraVars();
		if (base.Init() == 0)
		{
			m_nCursor = _Cursor;
			m_nCursorActivo = _CursorActivo;
			m_VerboDefecto = _VerboDefecto;
			m_VerboObjeto = _VerboObjeto;
			m_VerboBotonDerecho = _VerboBotonDerecho;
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
		var Temp = false;
		// A bicho qualifies on its visibility flags alone; its cursor flags are not consulted.
		if (pBicho.GetFlagsVisibilidad().IsSet(0))
		{
			Temp = true;
		}
		return Temp;
	}
	//
	// EsSensibleABicho
	// 
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		return false;
	}
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor, CBicho pBichoSeleccionado)
	{
		var ValorReturn = m_nCursor;
		var pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;
		if (pBichoBajoCursor != null && EsSensibleABicho(pBichoBajoCursor, pBichoSeleccionado))
		{
			ValorReturn = m_nCursorActivo;
		}
		return ValorReturn;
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
			// On left click, a sensitive bicho under the cursor gets m_VerboObjeto with that bicho
			// as target. Otherwise, if m_VerboDefecto is set and there is a sector, the point gets
			// m_VerboDefecto. Example: after Init(c, ca, V_NULO, X, Y), a ground click sends the
			// default order and a bicho click sends X. Right release sends m_VerboBotonDerecho,
			// which may be V_NULO.
			var Orden = pInfoPulsacion.pEvInput.Tipo;
			switch (Orden)
			{
				case TEvInput.TTipo.RIGHTUNCLICK:
				OrdenAux.m_Verbo = m_VerboBotonDerecho;
				break;
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
				if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
				{
					OrdenAux.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
				}
				// Flags only ever holds FL_NADA_DEBAJO or FL_BICHO_SENSIBLE_DEBAJO, written here
				// as literals.
				var Flags = 0u;
				if (pDescPosCursor.pBichoBajoCursor != null && EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
				{
					Flags |= 1u;
					OrdenAux.u.pBicho = pDescPosCursor.pBichoBajoCursor;
				}
				if (Flags == 0u)
				{
					if (m_VerboDefecto != TOrdenUsuario.Verbo.Val.V_NULO)
					{
						if (pDescPosCursor.pSector != null)
						{
							OrdenAux.u.Pos.Posicion = pDescPosCursor.PosMundo;
							OrdenAux.u.Pos.pSector = pDescPosCursor.pSector;
							OrdenAux.m_Verbo = m_VerboDefecto;
						}
					}
				}
				else
				{
					OrdenAux.m_Verbo = m_VerboObjeto;
				}
				break;
			}
			MandaOrden(OrdenAux, false);
		}
	}
	//
	// EvVisor_ClickEnMundo
	// 
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoManejable)
	{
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
		// Cursors round-trip as bytes and verbs as shorts, so their values must fit those widths.
		// The field order here is the saved layout and must be the same for read and write.
		var Temp = 0;
		if (_pRW.IsReading())
		{
			BorraVars();
		}
		Temp = base.Serialise(_pRW);
		if (IsOk() && Temp == 0)
		{
			m_nCursor = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);
			m_nCursorActivo = (CursorGrafico.Val)_pRW.savType((byte)m_nCursorActivo);
			m_VerboDefecto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboDefecto);
			m_VerboObjeto = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboObjeto);
			m_VerboBotonDerecho = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboBotonDerecho);
		}
		return Temp;
	}
	//
	// Serialise
	// 
	private void BorraVars()
	{
		m_nCursor = CursorGrafico.Val.DEFECTO;
		m_nCursorActivo = CursorGrafico.Val.DEFECTO;
		m_VerboDefecto = TOrdenUsuario.Verbo.Val.V_NULO;
		m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
		m_VerboBotonDerecho = TOrdenUsuario.Verbo.Val.V_NULO;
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
	const uint FL_NADA_DEBAJO = 0u;
	const uint FL_BICHO_SENSIBLE_DEBAJO = 1u;
	CursorGrafico.Val m_nCursor;
	CursorGrafico.Val m_nCursorActivo;
	TOrdenUsuario.Verbo.Val m_VerboDefecto;
	TOrdenUsuario.Verbo.Val m_VerboObjeto;
	TOrdenUsuario.Verbo.Val m_VerboBotonDerecho;
}
