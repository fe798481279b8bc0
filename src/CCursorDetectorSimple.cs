using Unity.Mathematics;
using UnityEngine;
///////////////////////////////////////////////////////////////////////////////////////

///////////////////////////////////////////////////////////////////////////////////////

//---------------------------------------------------------------------------------------
// Clase para el cursor detector simple, es decir, el de sensibilidad a bombas que
// el bicho manejable puede desactivar.
//---------------------------------------------------------------------------------------
public class CCursorDetectorSimple : CCursorLogicoSimple
{
///////////////////////////////////////////////////////////////////////////////////////

	//-------------------------------------------------------------------------------
	// Constructor
	//-------------------------------------------------------------------------------
	public CCursorDetectorSimple()
	{
	}
	
	//-------------------------------------------------------------------------------
	// Init
	// Retorna OK o ERROR
	//-------------------------------------------------------------------------------
	public override int Init()
	{
		// No own fields; the base Init result is returned directly.
		BorraVars();
		return base.Init();
	}

	//-------------------------------------------------------------------------------
	// End
	//-------------------------------------------------------------------------------
	public override void End()
	{
		// End releases only when the cursor is still OK, as in the climbing cursor.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	//-------------------------------------------------------------------------------
	// GetCursorGrafico
	// Recibe:
	//  pDescPosCursor: Descriptor con la posición-mundo y demás info del cursor
	//  pBichoManejable: El bicho actual manejable
	// Retorna:
	//  El cursor a ser mostrado
	//-------------------------------------------------------------------------------
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor	pDescPosCursor,
														 CBicho pBichoManejable)
	{
		// El puntero del cursor NO está encima de una bomba a desactivar
        if (!EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoManejable))
        {
        	// cursor detector
        	return CursorGrafico.Val.DETECTOR;
        }

        // sensible a cursor DESACTIVAR
        return CursorGrafico.Val.DESACTIVAR;
	}

	//-------------------------------------------------------------------------------
	// CompruebaBotonDerechoDesactiva
	//-------------------------------------------------------------------------------
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		// The right button deactivates unless flag 128 is set; a missing InfoAliado also
		// deactivates.
		bool bRet = true;
		TInfoAliado pInfoAliado = pBichoSeleccionado.GetInfoAliado();

		// Con el flag 128 activo, el botón derecho no desactiva el cursor
		if ((pInfoAliado != null) && pInfoAliado.FlagsGenerales.IsSet(128u))
		{
			bRet = false;
		}

		return bRet;
	}

	//-------------------------------------------------------------------------------
	// EvVisor_ClickEnMundo
	//   Con el botón izquierdo, manda desactivar la bomba bajo el cursor, o ir al punto
	// detectando. Con el derecho, manda dejar de ir.
	//-------------------------------------------------------------------------------
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton	pInfoPulsacion,
												CBicho pBichoManejable)
	{
	    // Orden de usuario básica
	    TOrdenUsuario OrdenUsuario = new TOrdenUsuario();
	    OrdenUsuario.RellenaValoresPorDefecto();

		// pInfoPulsacion and its descriptor are dereferenced without null checks; callers must
		// pass a full event.
		switch (pInfoPulsacion.pEvInput.Tipo)
		{
			// Click con el izquierdo
			case TEvInput.TTipo.LEFTCLICK:
				// Desactivar la bomba
				OrdenUsuario.u.pBicho = pInfoPulsacion.pDescPosCursor.pBichoBajoCursor;
				// Only a bicho that EsSensibleABicho accepts gets a defuse order.
				if (OrdenUsuario.u.pBicho != null && EsSensibleABicho(OrdenUsuario.u.pBicho, pBichoManejable))
				{
					OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DESACTIVA_EXPLOSIVO;
				}
				else
				{
					// Punto-mundo y sector donde vamos a ir
					OrdenUsuario.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
					// The sector can be null here; it is copied as is.
					OrdenUsuario.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;

					OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO_DETECTANDO;
				}
				break;

			// Botón derecho
			case TEvInput.TTipo.RIGHTUNCLICK:
				// GetInfoAliado is dereferenced without a null check on this path.
				TInfoAliado pInfoAliado = pBichoManejable.GetInfoAliado();

				// Con el flag 128 activo, deja de ir
				if (pInfoAliado.FlagsGenerales.IsSet(128u))
				{
					// With flag 128 clear the order keeps its default verb and is still sent.
					OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;
				}

				break;

			default:
				break;
		}


		// Manda Orden de usuario
		MandaOrden(OrdenUsuario, false);
	}

	//-------------------------------------------------------------------------------
	// EsSensibleABicho
	// Retorna: TRUE, si pBicho es una bomba que el bicho manejable puede desactivar
	//-------------------------------------------------------------------------------
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoManejable)
	{
		// Sensitivity depends on both the bomb and the bicho that would defuse it.
		return Misc.CompruebaPuedeDesactivarBomba(pBicho, pBichoManejable);
	}

///////////////////////////////////////////////////////////////////////////////////////

    //---------------------------------------------------------------------------------------
    // Serialise
    //---------------------------------------------------------------------------------------
    public override int Serialise(ISavRW _pRW)
    {
        // Valor de retorno
        int nRet = Base.RET_OK;

        if (_pRW.IsReading())
        {
            // No own fields; the reset keeps the load path uniform with the other cursors.
            BorraVars();
        }

        nRet = base.Serialise(_pRW);

        return nRet;
    }

	//-------------------------------------------------------------------------------
	// BorraVars
	// Inicializa las variables de la clase
	//-------------------------------------------------------------------------------
	private void BorraVars()
	{
	}

	//-------------------------------------------------------------------------------
	// LiberaVars
	// Libera los datos inicializados en Init
	//-------------------------------------------------------------------------------
	private void LiberaVars()
	{
	}



};
