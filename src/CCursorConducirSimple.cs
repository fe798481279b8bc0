using Unity.Mathematics;
using UnityEngine;
///////////////////////////////////////////////////////////////////////////////////////

///////////////////////////////////////////////////////////////////////////////////////

//---------------------------------------------------------------------------------------
// Clase para representar un cursor de conducir simple, es decir, el de sensibilidad
// a algun Svldo, Vehiculo, etc.
//---------------------------------------------------------------------------------------
public class CCursorConducirSimple : CCursorLogicoSimple
{
	/// <summary>
	/// Graphic shown while this mode is active; GetCursorGrafico can replace it with COND_AGUA, but
	/// the stored value itself never changes after Init or a load.
	/// </summary>
	private CursorGrafico.Val m_nCursor;			    // Cursor gráfico

    /// <summary>
    /// Stored, reset and saved with the game, but the click handler in this class never reads it;
    /// left clicks always build V_CONDUCE_A_PUNTO.
    /// </summary>
    private TOrdenUsuario.Verbo.Val m_VerboObjeto;    // Verbo que hay que mandar al bicho manejable, cuando se clicka en un objeto
    /// <summary>
    /// Stored and saved like the object verb, but the right button always sends V_DEJA_DE_CONDUCIR
    /// here, whatever this holds.
    /// </summary>
    private TOrdenUsuario.Verbo.Val m_VerboBotonDcho; // Verbo que lanza el boton derecho del cursor (normalmente, para cancelar la acción)
    /// <summary>
    /// Bit mask tested with IsAnySet against the flags of bichos and areas; zero matches nothing,
    /// so the cursor reacts to neither.
    /// </summary>
    private uint m_FlagsSensibilidad;			    // Flags, con los tipos de bicho sensibles a este cursor

    private bool m_bBotonDerechoDesactiva;		    // ¿El boton derecho desactiva el cursor?

///////////////////////////////////////////////////////////////////////////////////////

	//-----------------------------------------------------------------------------------
	// Constructor
	//-----------------------------------------------------------------------------------
	public CCursorConducirSimple()
	{
	}

	//-----------------------------------------------------------------------------------
	// Init,
    // Parámetros:
    //  _Cursor: Cursor gráfico que se mostrará cuando se posionne el cursor sobre zonas
    //           "Conducir"
    //  _VerboObjeto: Verbo (TOrdenUsuario.Verbo, si lo hay), a mandar al bicho manejable,
    //                cuando se clicka botón izquierdo sobre un área "Conducir" o un bicho
    //          con m_FlagsSensibilidad. Por defecto = TOrdenUsuario.Verbo.Val.V_NULO
    //          (no manda nada)
    //  _VerboBotonDcho: Verbo a mandar al bicho manejable, cuando se pulsa boton derecho
    //                   del cursor. Por defecto = TOrdenUsuario.Verbo.Val.V_NULO
    //                   (no manda nada).
    //  _FlagsSensibilidad: Flags con los tipos de bichos sensibles a este cursor.
    //                      Por defecto = 0 (ninguno)
    //  _bBotonDerechoDesactiva: ¿Boton derecho desactiva cursor ? Por defecto = false
    //-----------------------------------------------------------------------------------
    public int Init(CursorGrafico.Val _Cursor,
                    TOrdenUsuario.Verbo.Val _VerboObjeto                 = TOrdenUsuario.Verbo.Val.V_NULO,
                    TOrdenUsuario.Verbo.Val _VerboBotonDcho              = TOrdenUsuario.Verbo.Val.V_NULO,
                    uint _FlagsSensibilidad                              = 0,
                    bool _bBotonDerechoDesactiva                         = false)
	{
		// Reset before the base Init so a reused cursor starts from defaults even if base Init
		// fails and the fields below are never assigned.
		BorraVars();
        if (base.Init() == Base.RET_OK)
        {
            m_nCursor = _Cursor;

            m_VerboObjeto           = _VerboObjeto;
            m_VerboBotonDcho        = _VerboBotonDcho;
            m_FlagsSensibilidad     = _FlagsSensibilidad;
            m_bBotonDerechoDesactiva = _bBotonDerechoDesactiva;
        }

		// IsOk rather than the base return value decides the result, so a failure recorded by any
		// earlier call also makes Init return ERROR.
		if (IsOk() == false)					// Lo del "Init" detecta si alguna llamada retorno error
		{
			return Base.RET_FAIL;
		}

		return Base.RET_OK;
	}

	//-----------------------------------------------------------------------------------
	// End
	//-----------------------------------------------------------------------------------
	public override void End()
	{
		// Own data is released before the base End, the reverse of the order Init builds it.
		LiberaVars();
		base.End();
	}

	//-----------------------------------------------------------------------------------
	// GetCursorGrafico
	// Recibe:
	//  pDescPosCursor: Descriptor con la posición-mundo y demás info del cursor
	//  pBichoSeleccionado: El bicho actual
	// Retorna:
	//  Cursor gráfico a mostrar, que será o el cursor gráfico por defecto, o si el
	// bicho está en un habitáculo en el agua o en un globo, el cursor COND_AGUA.
	//-----------------------------------------------------------------------------------
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor,
													     CBicho pBichoSeleccionado)
	{
        // Cursor a mostrar
		CursorGrafico.Val nCursor = m_nCursor;

		// With no selected bicho the configured cursor is returned unchanged.
		if (pBichoSeleccionado != null)
		{
			// Bicho del habitáculo en el que está el bicho seleccionado. Puede que el
            // puntero esté sobre el suelo, pero que el bicho (al ser muy grande) esté
            // en el agua. Controlamos esta circustancia así.
			CBicho pBichoCursor = pBichoSeleccionado.GetBichoHabitaculoEnElQueEsta();
			// The check goes through the habitáculo holding the selected bicho, not the point
			// under the pointer, so a large bicho whose cabin is in water still gets the water
			// cursor while the pointer is over ground.
			if (pBichoCursor != null)
			{
				// Habitáculo del bicho
				CHabitaculo pHabitaculo = pBichoCursor.GetHabitaculo();
				if (pHabitaculo != null)
				{
					// Flag de habitáculo en el agua (32)
					if ((pHabitaculo.GetnFlags() & 32u) != 0 ||
						(pHabitaculo.GetTipo() == CHabitaculo.TType.GLOBO))
					{
						// Either the water flag or a balloon habitáculo is enough; both use the
						// same graphic.
						nCursor = CursorGrafico.Val.COND_AGUA;
					}
				}
			}
		}

		return nCursor;
	}

	//-----------------------------------------------------------------------------------
	// EsSensibleABicho
	// Retorna: TRUE, si el bicho pBicho tiene los Flags de sensiblidad a ESTE cursor
	//-----------------------------------------------------------------------------------
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		bool bRet = false;

		// A null bicho is never sensitive; with m_FlagsSensibilidad at 0 no bicho matches.
		if ((pBicho != null) && pBicho.GetFlagsCursor().IsAnySet(m_FlagsSensibilidad))
		{
			bRet = true;
		}

		return bRet;
	}

	//-----------------------------------------------------------------------------------
	// EsSensibleAArea
	// Retorna: TRUE, si el area pAreaBajoCursor tiene los Flags de sensiblilidad a ESTE
	// cursor
	//-----------------------------------------------------------------------------------
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		bool bRet = false;

		// Same rule as for bichos: a null area or an empty mask gives false.
		if ((pAreaBajoCursor != null) && pAreaBajoCursor.GetFlagsCursor().IsAnySet(m_FlagsSensibilidad))
		{
			bRet = true;
		}


		return bRet;
	}

	//-----------------------------------------------------------------------------------
	// CompruebaBotonDerechoDesactiva
	// El botón derecho desactiva el cursor si así se configuró, o si el bicho está en
	// un asiento conductor.
	//-----------------------------------------------------------------------------------
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		// pBichoSeleccionado is dereferenced without a null check, so callers must pass a selected
		// bicho. Sitting in a driver's seat forces the right button to deactivate even when the
		// flag is false.
		bool bBotonDesactiva = m_bBotonDerechoDesactiva ||
							   (pBichoSeleccionado.GetAsientoConductorEnElQueEsta() != null);


		return bBotonDesactiva;
	}

	//-----------------------------------------------------------------------------------
	// EvVisor_ClickEnMundo
	//
	// Comprueba si se pulsó botón izquierdo del raton, y si hay un punto sobre un sector,
	// manda la orden de conducir a ese punto al bicho que está manejando
	//-----------------------------------------------------------------------------------
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
	    // Orden de usuario básica
	    TOrdenUsuario OrdenUsuario = new TOrdenUsuario();
	    // The order starts from defaults, so any case below that sets nothing still sends an order
	    // with the default verb.
	    OrdenUsuario.RellenaValoresPorDefecto();

		if ((pInfoPulsacion != null) && (pBichoSeleccionado != null))
		{
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				// Un simple click con el izquierdo, o un doble click con el izquierdo
				// generan la misma orden. CORRE = YES
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					// A double click differs from a single click only in asking for CORRE mode.
					if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						OrdenUsuario.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}

					// En el cursor hay punto sobre sector (tambien puede ser sobre un bicho, etc)
					if ((pInfoPulsacion.pDescPosCursor != null) && (pInfoPulsacion.pDescPosCursor.pSector != null))
					{
						OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO;
						OrdenUsuario.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
						OrdenUsuario.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;
					}
					break;

				// Botón derecho
				case TEvInput.TTipo.RIGHTUNCLICK:
					// Fixed verb, independent of m_VerboBotonDcho.
					OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR;

					break;

				default:
					break;
			}


            // Manda Orden de usuario
            MandaOrden(OrdenUsuario, false);
		}
	}

///////////////////////////////////////////////////////////////////////////////////////

    //---------------------------------------------------------------------------------------
    // Serialise
    //---------------------------------------------------------------------------------------
    public override int Serialise(ISavRW _pRW)
    {
        // Valor de retorno
        int nRet = Base.RET_OK;

        // On load the fields are reset first, so anything the stream does not set keeps its
        // default instead of stale values.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // The base state goes first; the fields below must be read and written in this exact order
        // and with these widths (byte, short, short, uint, bool) or older saves will misalign.
        nRet = base.Serialise(_pRW);

        // If the base part failed, the fields are skipped and the error code is returned
        // unchanged.
        if (IsOk() && (nRet == Base.RET_OK))
        {
            // The cursor value is stored as one byte, so it must fit in 0..255.
            m_nCursor   = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);

            m_VerboObjeto		= (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboObjeto);
            m_VerboBotonDcho	= (TOrdenUsuario.Verbo.Val)_pRW.savType((short)m_VerboBotonDcho);
            m_FlagsSensibilidad	= _pRW.savType(m_FlagsSensibilidad);
            m_bBotonDerechoDesactiva = _pRW.savType(m_bBotonDerechoDesactiva);
        }

        return nRet;
    }

	//-----------------------------------------------------------------------------------
	// BorraVars
	// Inicializa las variables de la clase
	//-----------------------------------------------------------------------------------
	private void BorraVars()
	{
		// m_FlagsSensibilidad is not reset here; on load it is overwritten by the stream, and
		// after Init by the argument.
		m_nCursor = CursorGrafico.Val.DEFECTO;

		m_VerboObjeto = TOrdenUsuario.Verbo.Val.V_NULO;
		m_VerboBotonDcho = TOrdenUsuario.Verbo.Val.V_NULO;

		m_bBotonDerechoDesactiva = false;
	}

	//-----------------------------------------------------------------------------------
	// LiberaVars
	// Libera los datos inicializados en Init
	//-----------------------------------------------------------------------------------
	private void LiberaVars()
	{
	}
};
