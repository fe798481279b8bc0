/// <summary>
/// Queues the orders given to one ally and feeds them to the game one at a time. Init binds the
/// object to an ally by resolving the token to an id and the id to its creature. RecibeOrdenUsuario
/// then stores copies of incoming orders in m_ListaOrdenes. While Play has set the running flag,
/// each Run call hands at most one queued order to Globals.g_pJuego, and Run clears the flag itself
/// once the queue is empty and the creature has no active AU. Serialise writes and reads the same
/// fields in a fixed order, and MiSav appends the queued orders.
/// </summary>
public class CBatchUsuario
{
    //------------------------------------------------------------------------
    // Constructores
    //------------------------------------------------------------------------
    public CBatchUsuario() { m_bOk = false; }
    //------------------------------------------------------------------------
    // Gestión del estado
    //------------------------------------------------------------------------
    public int Init(string pszToken)
    {
        // End only releases when an earlier Init left m_bOk set; BorraVars then resets token, id,
        // creature and running flag, so a re-initialised object always starts stopped.
        End();
        BorraVars();
        m_sToken = pszToken;
        // The creature is found through the id, so both depend on the token alone; neither result
        // is checked, and Init always returns 0.
        m_Id = IdAliado.GetIdAliadoPorToken(m_sToken);
        m_pBicho = IdAliado.GetPunteroAliadoPorId(m_Id);
        m_bOk = true;
        return (0);
    }//Init
    public void End()
    {
        // The m_bOk guard means End before Init, or a second End, does not call LiberaVars again.
        if (m_bOk)
        {
            LiberaVars();
            m_bOk = false;
        }
    }//End
    public bool IsOk() { return (m_bOk); }
    //------------------------------------------------------------------------
    // Gestión del proceso
    //------------------------------------------------------------------------
    public void Run()
    {
        // Nothing happens until Play; while the creature is dead or dying the flag stays set and
        // the queue is left as it is.
        if (m_bEjecutando)
        {
            CComporUsuario pCompor = (CComporUsuario)m_pBicho.GetCompor();
            if (m_pBicho.EstaMuertoOMuriendo() == false)
            {
                if (m_ListaOrdenes.Cuenta() > 0)
                {
                    //Si no hay AU activas y no está herido
                    if ((pCompor.CompruebaHayAUActiva() == false) && (pCompor.EstaSiendoHerido() == false))
                    {
                        {
                            // A fresh order gets defaults and is then overwritten from the list
                            // head, so the object sent is never the one held in the list; at most
                            // one order goes out per Run call, and only while no AU is active and
                            // the creature is not being hurt.
                            TOrdenUsuario pSigOrden = new TOrdenUsuario();
                            pSigOrden.RellenaValoresPorDefecto();
                            pSigOrden.CopyFrom(m_ListaOrdenes.GetPrimero());
                            Globals.g_pJuego.SendOrdenUsuario(m_pBicho, pSigOrden);
                            //Sacamos la orden de la lista
                            TOrdenUsuario pOrdenBorrada = null;
                            // The head is dropped only after SendOrdenUsuario has been called with
                            // its copy.
                            m_ListaOrdenes.SacaPrimero(ref pOrdenBorrada);
                        }
                    }
                }
                else
                {
                    // With the queue empty, running ends only once the last AU has finished, so
                    // CompruebaEstaEjecutando stays true while the final order is still playing
                    // out.
                    if (pCompor.CompruebaHayAUActiva() == false)
                    {
                        m_bEjecutando = false;
                    }
                }
            }
        }
    }//Run
    //------------------------------------------------------------------------
    // Gestión de las ordenes
    //------------------------------------------------------------------------
    public void RecibeOrdenUsuario(TOrdenUsuario pOrdenUsuario)
    {
        // Null orders are ignored; the caller keeps its own object because EncolaOrden stores a
        // new one.
        if (pOrdenUsuario != null)
        {
            //Encolamos la orden
            EncolaOrden(pOrdenUsuario);
        }
    }//RecibeOrdenUsuario
    public void Play()
    {
        m_bEjecutando = true;
    }//Play
    public void Stop()
    {
        // Only the flag is cleared; queued orders remain, so a later Play carries on with them.
        m_bEjecutando = false;
    }//Stop
    //------------------------------------------------------------------------
    public bool CompruebaEstaEjecutando() { return (m_bEjecutando); }
    public bool CompruebaTieneOrdenes() { return (m_ListaOrdenes.Cuenta() > 0); }
    //------------------------------------------------------------------------
    // Getters
    //------------------------------------------------------------------------
    public IdAliado.Val GetId() { return (m_Id); }
    //------------------------------------------------------------------------
    // Métodos virtuales del objeto Serializable
    //------------------------------------------------------------------------
    public int Serialise(ISavRW _pRW)
    {
        int iRes = 0;

        // Loading first releases the list and resets the fields, so a saved object whose m_bOk was
        // false comes back with an empty token, null id and no creature.
        if (_pRW.IsReading())
        {
            //Borramos las variables
            LiberaVars();
            BorraVars();
        }
        // The flag is handled first and decides whether anything else is read or written; the
        // order of the fields after it must be the same for both directions.
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_sToken = _pRW.savStandardSerialise(m_sToken);
            // The id is stored in one byte, so only values 0 to 255 survive the round trip.
            m_Id = (IdAliado.Val)_pRW.savType((byte)m_Id);
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_bEjecutando = _pRW.savType(m_bEjecutando);
            MiSav(_pRW);
        }

        return (iRes);
    }//Serialise
    //------------------------------------------------------------------------
    // Privates
    //------------------------------------------------------------------------
    private void EncolaOrden(TOrdenUsuario pOrdenUsuario)
    {
        if (pOrdenUsuario != null)
        {
            // The list stores this new object, not the one the caller passed in.
            TOrdenUsuario pOrdenCopy = new TOrdenUsuario();
            if (pOrdenCopy != null)
            {
                pOrdenCopy.RellenaValoresPorDefecto();
                //La copiamos en el stack
                pOrdenCopy.CopyFrom(pOrdenUsuario);

                //Comprobamos si la última orden en la lista de espera es la misma
                //Si es así la borramos
                Pri_BorraLaUltimaOrdenSiEsLaMisma(pOrdenUsuario);

                //Metemos este puntero en la lista de ordenes de espera
                m_ListaOrdenes.Inserta(pOrdenCopy);
            }
        }//if pOrdenUsuario!=null
    }//EncolaOrden
    /// <summary>
    /// Null is ignored; otherwise the object is handed to Saca as it is.
    /// </summary>
    private void BorraOrden(TOrdenUsuario pOrdenUsuario)
    {
        if (pOrdenUsuario != null)
        {
            //Lo sacamos de la lista
            m_ListaOrdenes.Saca(pOrdenUsuario);
        }
    }//BorraOrden
    /// <summary>
    /// Only the last queued order is compared, so a repeat of an older one further back stays; for
    /// example, with queue A, B and a new order redundant with B, B is removed before the new copy
    /// is inserted. An empty list is left untouched.
    /// </summary>
    private void Pri_BorraLaUltimaOrdenSiEsLaMisma(TOrdenUsuario pOrdenNueva)
    {
        if (m_ListaOrdenes.Cuenta() > 0)
        {
            TOrdenUsuario pOrden = m_ListaOrdenes.GetUltimo();
            if (TOrdenUsuario.CompruebaOrdenUsuarioEsRedundante(pOrden, pOrdenNueva))
            {
                //Lo borramos de la lista
                m_ListaOrdenes.SacaUltimo();
            }
        }
    }//Pri_BorraLaUltimaOrdenSiEsLaMisma
    /// <summary>
    /// Neither m_bOk nor the order list is touched here; End or LiberaVars handle those.
    /// </summary>
    private void BorraVars()
    {
        //Variables
        m_sToken = "";
        m_Id = IdAliado.Val.ID_NULO;
        m_pBicho = null;
        m_bEjecutando = false;
    }//BorraVars
    private void LiberaVars()
    {
        //Soltamos la lista de ordenes del usuario
        m_ListaOrdenes.End();
    }//LiberaVars
    /// <summary>
    /// Writing stores the order count, then for each order its verb as a short followed by whatever
    /// that verb's save/load function writes; reading follows the same sequence. Two orders give
    /// count 2, verb1, data1, verb2, data2. A verb with no function contributes only its verb on
    /// both sides, and a non-zero function result ends the loop.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        int iRes = 0;

        if (_pRW.IsWriting())
        {
            //Proceso de grabacion
            m_TOrdenUsuario_Iter.Set(m_ListaOrdenes, true);
            int iCount = (int)m_ListaOrdenes.Cuenta();
            _pRW.savType(iCount);
            while ((m_TOrdenUsuario_Iter.IsAtEnd == false) && (iRes == 0))
            {
                TOrdenUsuario pOrden = (TOrdenUsuario)m_TOrdenUsuario_Iter;

                TOrdenUsuario.Verbo.Val iVerbo = pOrden.m_Verbo;
                _pRW.savType((short)iVerbo);
                TOrdenUsuario.FuncionDeGrabaCargaDelegate pFuncion = null;
                TOrdenUsuario.FindFuncionGrabaCargaOrdenPorVerbo(iVerbo, ref pFuncion);
                if (pFuncion != null)
                {
                    iRes = pFuncion(_pRW, pOrden);
                }
                m_TOrdenUsuario_Iter++;
            }
            m_TOrdenUsuario_Iter.End();
        }
        else
        {
            //Proceso de carga
            int iCount = _pRW.savType(0);
            for (int i = 0; (i < iCount) && (iRes == 0); i++)
            {
                // Loaded orders pass through EncolaOrden, so each one is copied again and checked
                // for redundancy against the order loaded before it; an order whose function fails
                // is not queued, and the loop stops.
                TOrdenUsuario Orden = new TOrdenUsuario();
                if (Orden != null)
                {
                    Orden.m_Verbo = (TOrdenUsuario.Verbo.Val)_pRW.savType((short)0);
                    TOrdenUsuario.FuncionDeGrabaCargaDelegate pFuncion = null;
                    TOrdenUsuario.FindFuncionGrabaCargaOrdenPorVerbo(Orden.m_Verbo, ref pFuncion);
                    if (pFuncion != null)
                    {
                        iRes = pFuncion(_pRW, Orden);
                    }
                    if (iRes == 0)
                    {
                        EncolaOrden(Orden);
                    }
                }


            }
        }
        return (iRes);
    }//MiSav

    /// <summary>
    /// Set by Init or by loading; it gates End and decides whether Serialise handles the other
    /// fields.
    /// </summary>
    private bool m_bOk;
    private string m_sToken;
    private IdAliado.Val m_Id;
    private CBicho m_pBicho;
    /// <summary>
    /// Set by Play; cleared by Stop, by BorraVars, and by Run once the queue is empty and no AU is
    /// active.
    /// </summary>
    private bool m_bEjecutando;
    //Ordenes pendientes de procesar por el usuario
    private CLinkedListPtr<TOrdenUsuario> m_ListaOrdenes = new CLinkedListPtr<TOrdenUsuario>();
    /// <summary>
    /// Used only by MiSav while writing.
    /// </summary>
    private CLinkedListPtrIterator<TOrdenUsuario> m_TOrdenUsuario_Iter = new CLinkedListPtrIterator<TOrdenUsuario>();
}
