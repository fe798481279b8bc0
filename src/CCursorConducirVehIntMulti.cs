using UnityEngine;
///////////////////////////////////////////////////////////////////////////////////////

///////////////////////////////////////////////////////////////////////////////////////

//-------------------------------------------------------------------------------------------
// Clase para representar un cursor de conducir múltiple, es decir, el de sensibilidad
// a vehículos interiores.
//-------------------------------------------------------------------------------------------
public class CCursorConducirVehIntMulti : CCursorLogicoMulti
{
	/// <summary>
	/// Graphic used only when every selected bicho is in the same interior vehicle and at least one
	/// of them drives.
	/// </summary>
	private CursorGrafico.Val m_nCursor;			 // Cursor gráfico

	/// <summary>
	/// Saved with the game, but never read by this class: both sensitivity checks return false.
	/// </summary>
	private uint m_FlagsSensibilidad;				 // Flags, con los tipos de bicho sensibles a este cursor

	/// <summary>
	/// Set to true both by BorraVars and Init, so the right button always deactivates unless a load
	/// brings another value.
	/// </summary>
	private bool m_bBotonDerechoDesactiva;			 // ¿El boton derecho desactiva el cursor?

	// Iterador de bichos
	private CLinkedListPtrIterator<CBicho> m_CBicho_Iter = new CLinkedListPtrIterator<CBicho>();

///////////////////////////////////////////////////////////////////////////////////////

	//---------------------------------------------------------------------------------------
	// Constructor
	//---------------------------------------------------------------------------------------
	public CCursorConducirVehIntMulti()
	{
	}

	//---------------------------------------------------------------------------------------
	// Init
	//---------------------------------------------------------------------------------------
	public override int Init()
	{
		// Defaults go in before the base Init; the CONDUCIR graphic is set only if the base
		// succeeds.
		BorraVars();
        if (base.Init() == Base.RET_OK)
        {
			m_nCursor = CursorGrafico.Val.CONDUCIR;

			m_bBotonDerechoDesactiva = true;
		}

		if (IsOk() == false)					// Lo del "Init" detecta si alguna llamada retorno error
		{
			return Base.RET_FAIL;
		}

		return Base.RET_OK;
	}

	//-------------------------------------------------------------------------------------------
	// End
	//-------------------------------------------------------------------------------------------
	public override void End()
	{
		LiberaVars();
		base.End();
	}

	//-------------------------------------------------------------------------------------------
	// GetCursorGrafico
	//-------------------------------------------------------------------------------------------
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor,
														 CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		// Valor de retorno: CURSOR_FLECHA, por defecto
		CursorGrafico.Val nCursor = CursorGrafico.Val.FLECHA;

		// Están todos en el mismo vehículo interior?
		bool bTodosMismoVehiculo = true;

		// Primer vehículo: el del primer bicho (NULL, por defecto)
		CBicho pVehiculoPrimero = null;

		// Hay alguno con asiento conductor?
		bool bAlgunoTieneAC = false;

		// Recorremos la lista de bichos manejables
		m_CBicho_Iter.Set(pListaBichosManejables, true);
		// The loop stops at the first bicho outside an interior vehicle or in a different vehicle,
		// because one such bicho already decides the result.
		while (!m_CBicho_Iter.IsAtEnd && bTodosMismoVehiculo)
		{
			// Bicho
			CBicho pBicho = (CBicho)m_CBicho_Iter;

			// Si el bicho NO está en vehículo interior, el cursor NO cambia (termina el bucle)
			if (pBicho.GetVehiculoInteriorEnElQueEsta() != null)
			{
				// Primer vehículo
				if (pVehiculoPrimero != null)
				{
					// Vehicles are compared by reference; only the same vehicle instance counts as
					// shared.
					bTodosMismoVehiculo = (pVehiculoPrimero == pBicho.GetVehiculoInteriorEnElQueEsta());
				}
				else
				{
					pVehiculoPrimero = pBicho.GetVehiculoInteriorEnElQueEsta();
					bTodosMismoVehiculo = true;
				}

				// Este bicho, tiene el asiento conductor en el vehículo interior?
				bAlgunoTieneAC |= (pBicho.GetAsientoConductorEnElQueEsta() != null);
			}
			else
			{
				// One selected bicho outside an interior vehicle is enough to show the arrow.
				bTodosMismoVehiculo = false;	// Salimos del bucle
			}

			// Siguiente bicho
			m_CBicho_Iter++;
		}

		// The iterator is a member shared with the click handler, so it has to be closed here
		// before any other use.
		m_CBicho_Iter.End();

	   // El cursor gráfico, por defecto, es la FLECHA
	   nCursor = CursorGrafico.Val.FLECHA;

	   // An empty list keeps bTodosMismoVehiculo true but never sets bAlgunoTieneAC, so it shows
	   // the arrow.
	   if (bTodosMismoVehiculo && bAlgunoTieneAC)
	   {
		   nCursor = m_nCursor;
	   }

		return nCursor;
	}

	//-------------------------------------------------------------------------------------------
	// EsSensibleABicho
	// Retorna: FALSE, este cursor no es sensible a bichos
	//-------------------------------------------------------------------------------------------
	public override bool EsSensibleABicho(CBicho pBicho, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		return false;
	}

	//-------------------------------------------------------------------------------------------
	// EsSensibleAArea
	// Retorna: FALSE, este cursor no es sensible a áreas
	//-------------------------------------------------------------------------------------------
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
		return false;
	}


	//-------------------------------------------------------------------------------------------
	// CompruebaBotonDerechoDesactiva
	// Retorna si el botón derecho desactiva el cursor
	//-------------------------------------------------------------------------------------------
	public override bool CompruebaBotonDerechoDesactiva()
	{
		return m_bBotonDerechoDesactiva;
	}

	//-------------------------------------------------------------------------------------------
	// EvVisor_ClickEnMundo
	//
	// Comprueba si se pulsó botón izquierdo o derecho del raton, y manda la orden correcta
	// a cada bicho manejable
	//-------------------------------------------------------------------------------------------
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CLinkedListPtr<CBicho> pListaBichosManejables)
	{
	    // Orden de usuario básica
	    TOrdenUsuario OrdenUsuario = new TOrdenUsuario();
	    // A single order object is reused for every bicho; fields set for one bicho stay set for
	    // later ones unless overwritten.
	    OrdenUsuario.RellenaValoresPorDefecto();


		if ((pInfoPulsacion != null) && (pListaBichosManejables != null))
		{
			// Recorremos la lista de bichos manejables
			m_CBicho_Iter.Set(pListaBichosManejables, true);

			// Orders go to each bicho through the multiple sub-interface rather than MandaOrden,
			// so each receives its own copy of the reused order at send time.
			CSubInterfazMultiple SubInterfazMultiple = Globals.g_pJuego.GetSupraInterfaz().GetSubInterfazMultiple();

			while (!m_CBicho_Iter.IsAtEnd)
			{
                // Este bicho se ha de añadir?
                bool bAddMandarOrden = false;

				// Bicho manejable actual
				CBicho pBichoManejable = (CBicho)m_CBicho_Iter;

				// The event type is the same on every pass; the branch is re-evaluated per bicho
				// because the verb depends on each bicho's seat.
				switch (pInfoPulsacion.pEvInput.Tipo)
				{
					// Un simple click con el izquierdo, o un doble click con el izquierdo
					// generan la misma orden. CORRE = YES
					case TEvInput.TTipo.LEFTCLICK:
					case TEvInput.TTipo.LEFTDOUBLECLICK:
						// A double click only adds CORRE mode to the left click order.
						if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
						{
							OrdenUsuario.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
						}

						// With no sector under the pointer no bicho receives an order.
						if ((pInfoPulsacion.pDescPosCursor != null) && (pInfoPulsacion.pDescPosCursor.pSector != null))
						{
							// El bicho tiene asiento conductor
							if (pBichoManejable.GetAsientoConductorEnElQueEsta() != null)
							{
								OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_CONDUCE_A_PUNTO;
								OrdenUsuario.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
								OrdenUsuario.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;

								// The driver carries the vehicle to the point; passengers get
								// nothing, since the vehicle takes them along.
								bAddMandarOrden = true;			// Añadimos este bicho
							}
							else
							{
								// Vehiculo interior en el que está el bicho
								CBicho pVehiculoInterior = pBichoManejable.GetVehiculoInteriorEnElQueEsta();

					            // Si el bicho no está en un vehiculo interior
					            if (pVehiculoInterior == null)
					            {
					                OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_VETE_A_PUNTO;
					                OrdenUsuario.u.Pos.Posicion = pInfoPulsacion.pDescPosCursor.PosMundo;
					                OrdenUsuario.u.Pos.pSector = pInfoPulsacion.pDescPosCursor.pSector;

					                // A bicho outside any interior vehicle walks to the point
					                // instead.
					                bAddMandarOrden = true;			// Añadimos este bicho
					            }

							}
						}

						break;

					// Botón derecho
					case TEvInput.TTipo.RIGHTUNCLICK:
						// The driver stops driving; a passenger gets no order at all.
						if (pBichoManejable.GetAsientoConductorEnElQueEsta() != null)
						{
							OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_CONDUCIR;

							bAddMandarOrden = true;
						}
						else if (pBichoManejable.GetVehiculoInteriorEnElQueEsta() == null)
						{
							// A bicho outside any vehicle stops walking.
							OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_IR;

						    bAddMandarOrden = true;			// Añadimos este bicho
						}

						break;

					default:
						break;
				}

	            // Manda Orden de usuario
	            if (bAddMandarOrden == true)
	            {
	                // Bichos whose flag stays false are skipped, so a click can send orders to
	                // only some of the list.
	                SubInterfazMultiple.MandaOrdenABichoSeleccionado(OrdenUsuario, pBichoManejable);
	            }

				// Siguiente elemento
				m_CBicho_Iter++;
			}
			// Closed only when the loop ran; with a null event or list the iterator was never set.
			m_CBicho_Iter.End();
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

        // On load the fields are reset first; m_bBotonDerechoDesactiva returns to true before the
        // stream overwrites it.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // The base is saved first; the field order and widths below (byte, uint, bool) form the
        // save layout.
        nRet = base.Serialise(_pRW);

        if (IsOk() && (nRet == Base.RET_OK))
        {
            // The cursor is stored as a single byte.
            m_nCursor   = (CursorGrafico.Val)_pRW.savType((byte)m_nCursor);

		    m_FlagsSensibilidad				= _pRW.savType(m_FlagsSensibilidad);
		    m_bBotonDerechoDesactiva		= _pRW.savType(m_bBotonDerechoDesactiva);
        }

        return nRet;
    }

	//-------------------------------------------------------------------------------------------
	// BorraVars
	// Inicializa las variables de la clase
	//-------------------------------------------------------------------------------------------
	public override void BorraVars()
	{
		// DEFECTO here is replaced by CONDUCIR in Init or by the saved value on load.
		m_nCursor = CursorGrafico.Val.DEFECTO;

		m_bBotonDerechoDesactiva = true;
	}

	//-------------------------------------------------------------------------------------------
	// LiberaVars
	// Libera los datos inicializados en Init
	//-------------------------------------------------------------------------------------------
	public override void LiberaVars()
	{
	}
};
