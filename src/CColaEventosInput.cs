using System;
using System.Collections.Generic;

/// <summary>
/// Buffers input events during a frame and delivers them to the application manager in one batch at
/// the next dispatch.
/// </summary>
public class CColaEventosInput
{
	#region Types & Data

        public enum TTipoInput
		{
			EVINPUT,
			EVCAPTURECHANGED,
			EVMOUSEOUT
		}

		public class CElemInput
		{
			public TTipoInput	m_Tipo;
			public TEvInput		m_ev = new TEvInput();

			public CElemInput()
			{
			}
		}

        int m_input_cache_index;
        /// <summary>
        /// Reuses pooled elements instead of allocating per event; the pool grows as needed and its
        /// index is reset whenever the queue is emptied, so queued elements must not be held past
        /// dispatch or flush.
        /// </summary>
        CElemInput getNewCached_Input()
        {
            int index = m_input_cache_index;
            while (m_input_cache.Count <= index) m_input_cache.Add(new CElemInput());
            ++m_input_cache_index;
            return m_input_cache[index];
        }
        List<CElemInput> m_input_cache = new List<CElemInput>(8);

		CDynamicSet<CElemInput>	m_ListaElemInput			= new CDynamicSet<CElemInput>();
		CDynamicSet<CElemInput>	m_ListaElemInputTemporal	= new CDynamicSet<CElemInput>();
	#endregion

	#region Public Interface

		public bool EncolaEvInput (TEvInput pev)
		{
			// Input events are dropped while the manager is missing or refuses input, yet true is
			// always returned.
			if (Globals.g_pGestorAplicacion != null && Globals.g_pGestorAplicacion.GetPermiteInput())
			{
				CElemInput elemInput = getNewCached_Input();
				elemInput.m_Tipo = TTipoInput.EVINPUT;
				// The caller's event object is stored by reference, replacing the pooled element's
				// own event.
				elemInput.m_ev   = pev;
				m_ListaElemInput.Inserta(elemInput);
			}
			return true;
		}

		public bool EncolaEvCapturaChanged()
		{
			return EncolaEvTipo(TTipoInput.EVCAPTURECHANGED);
		}

		public bool EncolaEvMouseOut()
		{
			return EncolaEvTipo(TTipoInput.EVMOUSEOUT);
		}

		/**
		 * No se podrï¿½ encolar ningï¿½n evento durante este tiempo.
		 * Todo lo que se-pasa al gestor de aplicaciï¿½n ahora deberï¿½a entenderse como 
		 * "enlatado" para servirlo en el prï¿½ximo 'frame', no inyectar como si se hubiera
		 * producido en este instante.
		 * 
		 * Es importante enlatarlo todo a partir de ahora porque algunos servicios se
		 * apoyarï¿½n en el mecanismo FlushInput para dejar los eventos ya gestionados (y que
		 * no pasen al gestor). Los servicios no pueden leer la cola directamente si los
		 * mensajes estï¿½n enlatados.
		 */
        public void ReparteInputAlGestorAplicacion(object pRecRolling)
        {
            if (Globals.g_pGestorAplicacion != null) {
                Globals.g_pGestorAplicacion.NotificaInicioEnvioMensajesInput();

                // Mover la cola de espera a una cola temporal
                m_ListaElemInputTemporal.Vacia();
                int aux = m_ListaElemInput.Cuenta();
                for (int i = 0; i < aux; i++) {
                    m_ListaElemInputTemporal.Inserta(m_ListaElemInput.GetElem(i));
                }
                m_ListaElemInput.Vacia();
                m_input_cache_index = 0;
                // Sacar del pool los elementos pendientes de repartir mientras dure el reparto
                m_input_cache.RemoveRange(0, aux);

                for (int i = 0; i < aux; i++) {
                    // Leer el cuerto mensaje
                    CElemInput elem = m_ListaElemInputTemporal.GetElem(i);
                    switch (elem.m_Tipo) {
                        case TTipoInput.EVINPUT:
                            // Actualizar el status de los botones del mouse 
                            if (elem.m_ev.Tipo == TEvInput.TTipo.LEFTUNCLICK) {
                                Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusMouseBotones().SetBotonStatus(TBotonCodeMouse.MOU_BLEFT, true);
                            }
                            if (elem.m_ev.Tipo == TEvInput.TTipo.RIGHTUNCLICK) {
                                Globals.g_pGestorAplicacion.GetMapeadorInput().GetStatusMouseBotones().SetBotonStatus(TBotonCodeMouse.MOU_BRIGHT, true);
                            }
                            Globals.g_pGestorAplicacion.NotificaEventoInput(elem.m_ev);

                            break;
                        case TTipoInput.EVCAPTURECHANGED:
                            Globals.g_pGestorAplicacion.NotificaEventoCaptureChanged();
                            break;
                        case TTipoInput.EVMOUSEOUT:
                            Globals.g_pGestorAplicacion.NotificaEventoMouseOut();
                            break;
                    }
                }

                // Devolver al pool los elementos ya repartidos
                for (int i = 0; i < aux; i++) {
                    m_input_cache.Add(m_ListaElemInputTemporal.GetElem(i));
                }
            }
        }

		/// <summary>
		/// Discards pending events without dispatching them; pooled elements are reused by the next
		/// queued events.
		/// </summary>
		public void Flush()
		{
			m_ListaElemInput.Vacia();
            m_input_cache_index = 0;
		}

	#endregion

	#region Class Local methods

		private bool EncolaEvTipo(TTipoInput Tipo)
		{
			CElemInput elemInput = getNewCached_Input();
			elemInput.m_Tipo 	= Tipo;
			m_ListaElemInput.Inserta(elemInput);
			return true;
		}
    #endregion
}
