using Unity.Mathematics;
using UnityEngine;
///////////////////////////////////////////////////////////////////////////////////////

///////////////////////////////////////////////////////////////////////////////////////

//---------------------------------------------------------------------------------------
// Clase para la cursor de trepar simple, es decir, el de sensibilidad a transfer en pared
// fachada (para los soldaditos), o areas de fachada, por ejemplo, una ventana, a la que
// puedes trepar.
//---------------------------------------------------------------------------------------
public class CCursorCrampearSimple : CCursorLogicoSimple
{
	// Iterador de fachadas
	CLinkedListPtrIterator<CFachada> m_CFachada_Iter = new CLinkedListPtrIterator<CFachada>();
///////////////////////////////////////////////////////////////////////////////////////

	//-----------------------------------------------------------------------------------
	// Constructor
	//-----------------------------------------------------------------------------------
	public CCursorCrampearSimple()
	{
	}
	
	//-----------------------------------------------------------------------------------
	// Init
	//-----------------------------------------------------------------------------------
	public override int Init()
	{
		// The base Init result is ignored; IsOk below decides success.
		BorraVars();
		base.Init();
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
		// End runs only on an object that is still OK, so a cursor whose Init failed does not
		// release anything.
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	//-----------------------------------------------------------------------------------
	// GetCursorGrafico
	// Recibe:
	//  pDescPosCursor: Descriptor con la posición-mundo y demás info del cursor
	//  pBichoSeleccionado: El bicho actual
	// Retorna:
	//  El cursor a ser mostrado
	//-----------------------------------------------------------------------------------
	public override CursorGrafico.Val GetCursorGrafico(TDescPosicionCursor pDescPosCursor,
														   CBicho pBichoSeleccionado)
	{
		// Cursor a retornar, por defecto
		CursorGrafico.Val nCursor = CursorGrafico.Val.DEFECTO;

		// Bicho sobre el que estamos en el cursor
		CBicho pBichoBajoCursor = pDescPosCursor.pBichoBajoCursor;

		// Area sobre el que estamos en el cursor
		CArea pAreaBajoCursor = pDescPosCursor.pAreaBajoCursor;

        // Hay BICHO en el cursor del mouse
		if (pBichoBajoCursor != null && EsSensibleABicho(pBichoBajoCursor, pBichoSeleccionado))	
		{
			// Sensible a cursor de transfer en pared fachada
			nCursor = CursorGrafico.Val.SALTVEN;
		}
		// Hay (punto sobre) SECTOR en el cursor
		else if (pDescPosCursor.pSector != null)	// El bicho ha tenido prioridad sobre el área
		{
			// Only reached when no sensitive bicho is under the pointer; a bicho has priority over
			// areas and facades.
			bool bEncimaArea = false;	// Para ver si está encima de un área a la que es sensible

			// Hay area en el cursor, comprobemos si se está sobre algún area
			if (pAreaBajoCursor != null)	// hay (punto sobre) AREA en el cursor
			{
				// Area sensible a cursor trepar por fachada simple
				if (EsSensibleAArea(pAreaBajoCursor, pBichoSeleccionado))
				{
					bEncimaArea = true;
					nCursor = CursorGrafico.Val.ESCALAR;
				}
			}

			// Si no está sobre ninguna area, es posible que esté sobre una fachada, por lo que
			// podremos salir por una ventana, o transfer
			if (!bEncimaArea)
			{
				// Filled by the search below but only needed by the click handler; here only
				// whether a facade exists matters.
				TVector3 PosEncimaZonaSalida = new TVector3() ;
				CFachada pFachada = PuedeSalirPorEstaFachadaOAdyacentes(pBichoSeleccionado, pDescPosCursor,
																		  ref PosEncimaZonaSalida);

				// A sensitive area shows ESCALAR above and skips this search, matching the climb
				// order its click produces.
				if (pFachada != null)
				{
					// Cursor de salir de fachada
					nCursor = CursorGrafico.Val.SALIR_FACHADA;
				}
			}

		}

		return nCursor;
	}

	//-----------------------------------------------------------------------------------
	// EsSensibleABicho
	// Retorna: TRUE, si el bicho seleccionado puede colarse por la ventana pBicho
	//-----------------------------------------------------------------------------------
	public override bool EsSensibleABicho(CBicho pBicho, CBicho pBichoSeleccionado)
	{
		// The window is a bicho under the pointer; the check needs both it and the selected bicho.
		return Misc.CompruebaPuedeColarsePorVentana(pBicho, pBichoSeleccionado);
	}

	//-----------------------------------------------------------------------------------
	// EsSensibleAArea
	// Retorna: TRUE, si el bicho seleccionado puede trepar por la fachada del area
	// pAreaBajoCursor
	//-----------------------------------------------------------------------------------
	public override bool EsSensibleAArea(CArea pAreaBajoCursor, CBicho pBichoSeleccionado)
	{
		// Whether the facade area can be climbed depends on the selected bicho as well as the
		// area.
		return Misc.CompruebaPuedeTreparPorFachada(pAreaBajoCursor, pBichoSeleccionado);
	}

	//-----------------------------------------------------------------------------------
	// EvVisor_ClickEnMundo
	//   Comprueba si se pulsó botón izquierdo del raton, y si está sobre un bicho, area
	// o fachada a la que este cursor es sensible, manda la orden correspondiente al bicho
	// que está manejando.
	//-----------------------------------------------------------------------------------
	public override void EvVisor_ClickEnMundo(TInfoEventoRaton pInfoPulsacion, CBicho pBichoSeleccionado)
	{
		// Si el bicho y el evento de RATON no son NULL
		if ((pInfoPulsacion != null) && (pBichoSeleccionado != null))
		{
            // Orden de usuario básica
            TOrdenUsuario OrdenUsuario = new TOrdenUsuario();
            // Defaults first, so a left click over nothing usable still sends an order with the
            // default verb.
            OrdenUsuario.RellenaValoresPorDefecto();

			// Descriptor de posición proyectado
			TDescPosicionCursor pDescPosCursor = pInfoPulsacion.pDescPosCursor;

			// Event types other than these two fall through the switch and send the default order.
			switch (pInfoPulsacion.pEvInput.Tipo)
			{
				// Dejar de trepar
				case TEvInput.TTipo.RIGHTUNCLICK:
					// The right button always sends this verb, whether or not the bicho is
					// climbing.
					OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_DEJA_DE_TREPAR;
					break;

				// Un simple click con el izquierdo, o un doble click con el izquierdo
				// generan la misma orden. CORRE = YES
				case TEvInput.TTipo.LEFTCLICK:
				case TEvInput.TTipo.LEFTDOUBLECLICK:
					// A double click only adds CORRE to whatever order the left click builds.
					if (pInfoPulsacion.pEvInput.Tipo == TEvInput.TTipo.LEFTDOUBLECLICK)
					{
						OrdenUsuario.m_Modo = TOrdenUsuario.Modo.Val.CORRE;
					}

					// InfoAliado is used without a null check, so the selected bicho must have
					// allied info for left clicks.
					TInfoAliado InfoAliado = pBichoSeleccionado.GetInfoAliado();

					// Hay bicho en el cursor
	                if ((pDescPosCursor.pBichoBajoCursor != null) &&
						EsSensibleABicho(pDescPosCursor.pBichoBajoCursor, pBichoSeleccionado))
					{
						// Checked before the area, matching the cursor priority: a window bicho
						// wins over an area beneath it.
						OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_CUELATE_POR_TRANSFER_EN_PARED;
						OrdenUsuario.u.pBicho = pDescPosCursor.pBichoBajoCursor;
					}
					// Hay area en el cursor
	                else if ((pDescPosCursor.pAreaBajoCursor != null) &&
							 EsSensibleAArea(pDescPosCursor.pAreaBajoCursor, pBichoSeleccionado))
	                {
						// Fills the verb and data according to what lies on the roof under the
						// click.
						RellenaOrdenUsuarioConClickIzquierdoEnFachada(OrdenUsuario, pDescPosCursor, pBichoSeleccionado);
					}
					// Hay (punto sobre) SECTOR en el cursor
					// Miramos si está en una fachada grande: En este caso, si el punto proyectado está encima de una fachada,
					// retorna la fachada "más próxima"
	                else if (InfoAliado.uIdGrupoFachada != uint.MaxValue)
					{
						// El punto donde nos moveremos, para salir de fachada
						TVector3 PosEncimaZonaSalida = TVector3.Zero;

						// Fachada sobre la que estamos y "próximas" (pueden ser varias fachadas, cuando la actual tiene ventana, etc).
						CFachada pFachada = PuedeSalirPorEstaFachadaOAdyacentes(pBichoSeleccionado, pDescPosCursor,
																				  ref PosEncimaZonaSalida);
						if (pFachada != null)
						{
							OrdenUsuario.m_Verbo = TOrdenUsuario.Verbo.Val.V_SAL_DE_FACHADA;

							// The position object is created lazily so an order that already
							// carries one reuses it.
							if (OrdenUsuario.u.InfoMoversePorFachada.Pos == null)
							{
								OrdenUsuario.u.InfoMoversePorFachada.Pos = new TDescriptorPosicion();
							}

							OrdenUsuario.u.InfoMoversePorFachada.Pos.Posicion = PosEncimaZonaSalida;
							// Sector left null; the target is a facade-space point, not a point on
							// a map sector.
							OrdenUsuario.u.InfoMoversePorFachada.Pos.pSector = null;
							OrdenUsuario.u.InfoMoversePorFachada.pFachada = pFachada;
						}
					}

					// The last case breaks without a default; other event types leave the order
					// untouched.
					break;
			}

			// Manda Orden de usuario
			MandaOrden(OrdenUsuario, false);

		}
	}

	//-----------------------------------------------------------------------------------
	// CompruebaBotonDerechoDesactiva
	//-----------------------------------------------------------------------------------
	public override bool CompruebaBotonDerechoDesactiva(CBicho pBichoSeleccionado)
	{
		// The right button deactivates unless flag 128 is set; a null InfoAliado also deactivates.
		bool bRet = true;
		TInfoAliado InfoAliado = pBichoSeleccionado.GetInfoAliado();

		// Si está trepando por una fachada (flag 128), debe dejar de trepar, para que el botón derecho desactive el cursor
		if ((InfoAliado != null) && InfoAliado.FlagsGenerales.IsSet(128u))
		{
			// With flag 128 the right button is kept for V_DEJA_DE_TREPAR, so the bicho first
			// stops climbing before the cursor can be dropped.
			bRet = false;
		}

		return bRet;
	}


///////////////////////////////////////////////////////////////////////////////////////

    //---------------------------------------------------------------------------------------
    // Serialise
    //---------------------------------------------------------------------------------------
    public override int Serialise(ISavRW _pRW)
    {
        // Valor de retorno
        int nRet = Base.RET_OK;

        // No fields of its own; the reset only keeps the load path uniform with the other cursors.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        nRet = base.Serialise(_pRW);

        return nRet;
    }

	//-----------------------------------------------------------------------------------
	// RellenaOrdenUsuarioConClickIzquierdoEnFachada
	// Recibe:
	//   pOrden: Orden a rellenar
	//   pDescPosCursor: Descriptor de posicion del mouse
	//-----------------------------------------------------------------------------------
	private void RellenaOrdenUsuarioConClickIzquierdoEnFachada(TOrdenUsuario pOrden,
																 TDescPosicionCursor pDescPosCursor,
																 CBicho pBichoSeleccionado)
	{
		// Area sobre el que se clickó
		CAreaFachada pAreaBajoCursor = (CAreaFachada)pDescPosCursor.pAreaBajoCursor;
		// Only dereferenced on the non-null branch; the area cast fails with an exception if the
		// area is not a CAreaFachada.
		TInfoAliado InfoAliado = pBichoSeleccionado.GetInfoAliado();

		// A null area gives no verb, so the order keeps its defaults.
		if (pAreaBajoCursor != null)
		{
			// Fachada del area bajo el cursor
			CFachada pFachada = pAreaBajoCursor.GetFachada();

			// Si el bicho manejable no está en una zona "con balcones de fachada", mandaremos una de las ordenes
			// básicas de trepar (no "portón", por ejemplo)
			if (InfoAliado.uIdGrupoFachada == uint.MaxValue)
			{
				TDescriptorPosicion PosArriba = new TDescriptorPosicion();
				TDescriptorPosicion PosAbajo = new TDescriptorPosicion();

				// Both positions start out null; with flag 1 set PosAbajo stays null, so the order
				// carries no ground entry point.
				PosArriba.DP_NULL();
				PosAbajo.DP_NULL();

				// Si se puede entrar al interior o a los tejados de la fachada (flag 1: no entra)
				if ((pFachada.GetFlags() & 1u) == 0)
				{
					// The ground point is only computed when the facade allows entry.
					pAreaBajoCursor.CalcPointSobreBase(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo,
						 							   ref PosAbajo.Posicion, ref PosAbajo.pSector);
				}


				// Tipo de elemento en tejado encima del que se ha clickado
				TTipoElementoEnTejado eTeT = TTipoElementoEnTejado.ELEMENTO_NINGUNO;


				// Elemento encima del que se ha clickado
				System.Object pElementoEnTejado = null;

				// Calculamos punto calculado de la fachada (sobre el tejado)
				pAreaBajoCursor.CalcPointSobreTejado(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo,
													 ref PosArriba.Posicion, ref pElementoEnTejado, ref eTeT, ref PosArriba.pSector);


				// Tipo de elemento en tejado
				switch(eTeT)
				{
					// Roof element types not listed give no verb, leaving the order at its
					// defaults.
					default:
						 break;

					// No hay un elemento en el tejado, o la salida de fachada encima de que se ha clickado
					case TTipoElementoEnTejado.ELEMENTO_NINGUNO:
					case TTipoElementoEnTejado.ELEMENTO_SALIDA:
						// Creamos orden para que suba
						pOrden.u.InfoAccesoAFachada.pFachada = pFachada;
						pOrden.u.InfoAccesoAFachada.PosAbajo = PosAbajo;
						pOrden.u.InfoAccesoAFachada.PosArriba = PosArriba;

						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED;
						break;

					// Canalón encima del que se ha clickado
					case TTipoElementoEnTejado.ELEMENTO_CANALON:
						// Creamos orden para que "trepe" por el cable
						pOrden.u.InfoAccesoAFachadaDesdeCable.pFachada = pFachada;
						pOrden.u.InfoAccesoAFachadaDesdeCable.PosAbajo = PosAbajo;
						pOrden.u.InfoAccesoAFachadaDesdeCable.PosArriba = PosArriba;
						// The roof element is cast to a cable; the cast relies on
						// CalcPointSobreTejado returning a CCable for ELEMENTO_CANALON.
						pOrden.u.InfoAccesoAFachadaDesdeCable.pCable = (CCable)pElementoEnTejado;

						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_CABLE;
						break;

					// Valla encima del que se ha clickado
					case TTipoElementoEnTejado.ELEMENTO_VALLA:
						// Creamos orden para que suba
						pOrden.u.InfoAccesoAFachadaDesdeValla.pFachada = pFachada;
						pOrden.u.InfoAccesoAFachadaDesdeValla.PosAbajo = PosAbajo;
						pOrden.u.InfoAccesoAFachadaDesdeValla.PosArriba = PosArriba;
						// Same reliance: ELEMENTO_VALLA must come with a CBicho element.
						pOrden.u.InfoAccesoAFachadaDesdeValla.pValla = (CBicho)pElementoEnTejado;

						pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_TREPA_PARED_CON_VALLA;
						break;

				}
			}
			// Si el bicho manejable está en una zona "con balcones de fachada", mandaremos una nueva orden de "trepar con punto".
			else
			{
				// A bicho already on a facade group moves along the wall to the 3D point instead
				// of climbing.
				pOrden.u.InfoMoversePorFachada.pFachada = pFachada;
				pOrden.m_Verbo = TOrdenUsuario.Verbo.Val.V_MUEVETE_POR_PARED;

				// Created lazily, so a position object already held by the order is reused.
				if (pOrden.u.InfoMoversePorFachada.Pos == null)
				{
					pOrden.u.InfoMoversePorFachada.Pos = new TDescriptorPosicion();
				}

				// Calculamos punto 3D sobre la fachada
				pAreaBajoCursor.CalcPoint3D(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo, ref pOrden.u.InfoMoversePorFachada.Pos.Posicion,
							   				 ref pOrden.u.InfoMoversePorFachada.Pos.pSector);
			}
		}
	}


	//-----------------------------------------------------------------------------------
	// PuedeSalirPorEstaFachadaOAdyacentes
	// Recibe:
	//   pBicho: El bicho a mirar
	//   pDescPosCursor: El descriptor de posición del cursor (mouse)
	// Rellena:
	//  pMundoIr: Posición-mundo de la zona de salida (para calcular la posición
	//  final de salida )
	// Retorna:
	//   La fachada manejable a la que está el bicho (la más cercana), o la adyacente a la que está.
	//      NULL, si NO hay una fachada encima o una "fachada adyacente"
	//-----------------------------------------------------------------------------------
	private CFachada PuedeSalirPorEstaFachadaOAdyacentes(CBicho pBichoSeleccionado,
														   TDescPosicionCursor pDescPosCursor,
														   ref TVector3 pMundoIr)
	{
		// Variables auxiliares para calcular posicion-mundo calculada con el punto
		TVector3 PosMundoCalculado = TVector3.Zero;

		// Lista de fachadas
		CLinkedListPtr<CFachada> pListaFachadas = Globals.g_pMundo.GetListaFachadas();
		// The iterator is set before any early decision so the single End call below always
		// matches it.
		m_CFachada_Iter.Set(pListaFachadas, true);

		// Fachada en la que está el bicho manejable
		CFachada pFachadaBicho;

		// Grupo de fachadas, si el bicho está en una fachada grande (pared) con varias fachadas (ventanas, etc)
		uint nIdentificadorGrupo = 0;

		// Fachada por la que puede salir el bicho manejable
		CFachada pFachadaCh = null;

		// El bicho manejable está en una fachada grande con varias fachadas (ventanas, etc)?
		pFachadaBicho = pBichoSeleccionado.GetFachadaEnLaQueEsta();
		// A bicho not on a facade keeps group 0, so the search below takes facades whose group id
		// is 0.
		if (pFachadaBicho != null)
		{
			// The group id says which facades are adjacent; only facades in the same group are
			// candidates.
			nIdentificadorGrupo = pBichoSeleccionado.GetFachadaEnLaQueEsta().GetIdGrupo();
		}


		// Miramos si está encima de la fachada actual manejable, o en la fachada donde está
		if ((pFachadaBicho != null) && (pFachadaBicho.PuntoPorEncimaDeFachada(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo,
									  ref PosMundoCalculado)) &&
									  ((pFachadaBicho.HayVallaBajoElPunto(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo)) ||
									  (pFachadaBicho.HaySalidaBajoElPunto(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo))))

		{
			// PosMundoCalculado is written by PuntoPorEncimaDeFachada and copied out only on
			// success.
			pFachadaCh = pFachadaBicho;
			pMundoIr = PosMundoCalculado;
		}
		else // el bicho manejable no está encima fachada actual, buscamos si podemos salir por otro sitio
		{
			// Recorremos la lista de fachadas, buscando las del mismo grupo que la fachada en la que está el bicho manejable (son fachadas adyacentes!)
			while (!m_CFachada_Iter.IsAtEnd && (pFachadaCh == null))
			{
				// The current facade appears in the list too and is tested again here.
				pFachadaBicho = (CFachada)m_CFachada_Iter;

				// Si tienen el mismo identificador en "grupo adyacente", miramos si está encima
				if ((pFachadaBicho.GetIdGrupo() == nIdentificadorGrupo) && (pFachadaBicho != null))
				{
					// Miramos si está encima de la fachada
					if ((pFachadaBicho.PuntoPorEncimaDeFachada(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo,
							ref PosMundoCalculado)) &&
						((pFachadaBicho.HayVallaBajoElPunto(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo)) ||
						 (pFachadaBicho.HaySalidaBajoElPunto(pDescPosCursor.PosMapa, pDescPosCursor.pTransMundo))))

					{
						pFachadaCh = pFachadaBicho;
						pMundoIr = PosMundoCalculado;
					}
				}

				m_CFachada_Iter++;
			}
		}

		// Closed on both paths, including when the first check succeeded without iterating.
		m_CFachada_Iter.End();

		// Null when no facade qualifies; pMundoIr is then left as the caller set it.
		return pFachadaCh;
	}

	//-----------------------------------------------------------------------------------
	// BorraVars
	// Inicializa las variables de la clase
	//-----------------------------------------------------------------------------------
	private void BorraVars()
	{
	}

	//-----------------------------------------------------------------------------------
	// LiberaVars
	// Libera los datos inicializados en Init
	//-----------------------------------------------------------------------------------
	private void LiberaVars()
	{
	}
};
