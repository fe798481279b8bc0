/*
 * Referees a boat race over a route of sectors on the EXTERIOR map, counting laps and reporting
 * completion or timeout through the world's intendencia. Init reads the lap count and the route
 * positions, and AntesPrimerRun turns those positions into sectors and finds the boat. Each Run
 * compares the boat's sector with the one from the previous tick to drive a five-state machine.
 * Leaving the route pushes sectors on a wrong-route stack, which must be unwound before progress
 * counts again. A TIAG event fails the race unless it has already ended.
 */
using UnityEngine;

public class CIntendencia_ECL
:   CIntendenciaLocal
{

    // ==============================
    // function --- PUBLIC
    // ==============================

    public override int Init(CMsb pMsb)
    {
        int iRes = Base.RET_OK;

        End();

        BorraVars();

        if (iRes == Base.RET_OK)
        {
            Init();
        }
        
        // Leer el numero de vueltas
        if (iRes == Base.RET_OK)
        {
            // NUM_VUELTAS is required and is cast to uint; the race completes when the lap counter
            // reaches exactly this value.
            CMsb pMsbNumVueltas = pMsb.FindKey( "NUM_VUELTAS" );

            if (pMsbNumVueltas == null)
            {
                iRes = Base.RET_FAIL;
            }
            else
            {
                m_uNumTotalVueltas = (uint)(pMsbNumVueltas.GetInt());
            }
        }

        // Leer la RUTA
        if (iRes == Base.RET_OK)
        {
            // RUTA needs at least NUM_MINIMO_PUNTOS_RUTA indexed entries. Without the key, or with
            // fewer entries, Init returns RET_FAIL and no positions are read.
            CMsb pMsbRuta = pMsb.FindKey( "RUTA" );

            if (pMsbRuta == null)
            {
                iRes = Base.RET_FAIL;
            }
            else if (pMsbRuta.GetNumIndexed() < NUM_MINIMO_PUNTOS_RUTA)
            {
                iRes = Base.RET_FAIL;
            }
            else
            {
                LeerPosPuntosRuta(pMsbRuta);
            }
        }

        return iRes;
    }

    // --------------------------------------

    public override void End()
    {
        if (IsOk() == true)
        {
            LiberaVars();
        }
    }

    // --------------------------------------

    public override uint GetId()
    {
        return 12;
    }

    // --------------------------------------

    public override void Run()
    {
        // The previous sector must be stored before the new lookup so that NotificaCambioSector
        // sees both ends of a move; only a change between ticks is reported.
        m_pSectorAnterior = m_pSectorActual;
        m_pSectorActual = GetSectorLancha();

        switch (m_nEstadoCarrera)
        {
            case TEstadoCarrera.EC_COMENZANDO_CARRERA:
                // The race starts only when the boat enters the sector of route point 0, with the
                // next expected point already set to 1 by AntesPrimerRun. The start event is
                // launched once, because the state then leaves EC_COMENZANDO_CARRERA.
                if (m_pSectorActual == m_papPuntosRuta[0])
                {
                    m_nEstadoCarrera = TEstadoCarrera.EC_SIGUIENDO_RUTA_CORRECTA;
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('I', 'N', 'T', 'I')); //TOKEN_PARAM_INAUGURACION
                }
                
                break;
                
            case TEstadoCarrera.EC_SIGUIENDO_RUTA_CORRECTA:
            case TEstadoCarrera.EC_SIGUIENDO_RUTA_ERRONEA:

                if (m_pSectorActual != m_pSectorAnterior)
                {
                    NotificaCambioSector();
                }

                break;
                
            // A finished or failed race stops tracking sectors entirely.
            case TEstadoCarrera.EC_CARRERA_COMPLETADA:              
            case TEstadoCarrera.EC_CARRERA_FRACASADA:
                break;
        }

    } //de la funci�n Run()

    // --------------------------------------

    public override void AntesPrimerRun()
    {
        uint j;
        CLinkedListIterator<TVector3> it = new CLinkedListIterator<TVector3>(m_PosPuntosRuta, true);

        TVector3 PosSon = new TVector3();

        // The sector array is sized from the list, so each stored position gets one slot, in
        // insertion order.
        m_uNumPuntosRuta = m_PosPuntosRuta.Cuenta();
        m_papPuntosRuta = new TSector[m_uNumPuntosRuta];

        int iIndiceMapaEXTERIOR = (int)Globals.g_pMundo.GetDescEscenarioByName(NOMBRE_ESCENARIO).GetIndiceEscenario();
        CMapa pMapaEXTERIOR = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIndiceMapaEXTERIOR);

        for (j = 0; it.IsAtEnd == false; it ++, j ++)
        {
            PosSon = (TVector3)it;

            // Each route position is resolved to a sector of the EXTERIOR map by its full 3D
            // position, whereas GetSectorLancha looks up the boat by x and y only.
            m_papPuntosRuta[j] = pMapaEXTERIOR.FindSector(PosSon);
        }

        // Positions are released once converted. Serialise saves the sector array, not the
        // positions, so the list is no longer needed.
        m_PosPuntosRuta.End();
        
        //

        m_pLancha = Globals.g_pMundo.GetBichoPorToken(TOKEN_LANCHA, true);
        // GetSectorLancha reads the boat's position, so it relies on m_pLancha found just above.
        m_pSectorActual = GetSectorLancha();

        // Point 0 is where the race begins, so the first point to reach afterwards is 1; with two
        // points, GetSiguientePuntoRuta(0) gives (0+1) % 2 = 1.
        m_uSiguientePuntoRuta = GetSiguientePuntoRuta(0);

        m_uNumVueltaActual = 0;
    }

    // --------------------------------------

    public override void PostCargaBichos()
    {
        // The boat reference is not saved, so after a load it is looked up again by token and the
        // current sector is recomputed. m_pSectorAnterior stays null until the next Run copies the
        // current sector into it.
        m_pLancha = Globals.g_pMundo.GetBichoPorToken(TOKEN_LANCHA, true);
        m_pSectorActual = GetSectorLancha();
    }

    // --------------------------------------
    
    public override void RecibeEvento(uint Ev)
    {
        // NOTIFICACI�N
        // @ evento: TIAG (mensaje de que el tiempo de la corrida se ha agotado) 
        if(Ev == Base.STR2FLI('T','I','A','G'))
        {
            NotificaTiempoAgotado();
            return;
        }
    
    } //de la funci�n RecibeEvento(...)

    // --------------------------------------

    public override int Serialise(ISavRW _pRW)
    {
        // Reset before reading so the wrong-route stack and the position list start empty; the
        // fields below must be read in the same order they are written.
        if (_pRW.IsReading() == true)
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk() == true)
        {
            // The state is stored as a byte, so every enum value must fit in one.
            m_nEstadoCarrera = (TEstadoCarrera)_pRW.savType((byte)(m_nEstadoCarrera));

            m_uNumTotalVueltas = _pRW.savType(m_uNumTotalVueltas);
            m_uNumVueltaActual = _pRW.savType(m_uNumVueltaActual);

            m_uNumPuntosRuta = _pRW.savType(m_uNumPuntosRuta);
            // Route sectors are saved instead of positions. m_uNumPuntosRuta is saved with them
            // because GetSiguientePuntoRuta takes the modulo by it.
            m_papPuntosRuta = _pRW.savSerialiseArrayPtr(m_papPuntosRuta);

            m_uSiguientePuntoRuta = _pRW.savType(m_uSiguientePuntoRuta);

            m_RutaErronea.Serialise(_pRW);
        }

        return Base.RET_OK;
    }




    // ==============================
    // function --- PRIVATE
    // ==============================

    private void BorraVars()
    {
        m_nEstadoCarrera = TEstadoCarrera.EC_COMENZANDO_CARRERA;
        
        m_uNumTotalVueltas = 0;
        m_uNumVueltaActual = 0;

        m_uNumPuntosRuta = 0;
        m_papPuntosRuta = null;
        // Route positions collect here between Init and AntesPrimerRun.
        m_PosPuntosRuta.Init();

        m_RutaErronea.Init();
        
        m_pLancha = null;

        m_uSiguientePuntoRuta = 0;

        m_pSectorActual = null;
        m_pSectorAnterior = null;
    }

    // --------------------------------------

    private void LiberaVars()
    {
        m_papPuntosRuta = null;
    }
    
    // --------------------------------------
    
    private void LeerPosPuntosRuta(CMsb pMsbRuta)
    {
        uint i;
        TVector3 PosSon = new TVector3();

        for (i = 0; i < pMsbRuta.GetNumIndexed(); i ++)
        {
            pMsbRuta.GetByIndex((int)i).GetVector3(ref PosSon);
            m_PosPuntosRuta.Inserta(PosSon);
        }
    } //de la funci�n LeerPosPuntosRuta(...)
    
    // --------------------------------------

    private uint GetSiguientePuntoRuta(uint uPuntoRutaActual)
    {
        // Wraps the index around the route: with 4 points, index 3 gives (3+1) % 4 = 0, so after
        // the last point the start point is expected again.
        return ((uPuntoRutaActual + 1) % m_uNumPuntosRuta);
    }

    // --------------------------------------

    private TSector GetSectorLancha()
    {
        // Obtener el mapa mundo (EXTERIOR)
        int iIndiceMapaMundo = (int)Globals.g_pMundo.GetDescEscenarioByName(NOMBRE_ESCENARIO).GetIndiceEscenario();
        CMapa pMapaMundo = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iIndiceMapaMundo);

        // Obtener el sector de la lancha
        TVector3 PosLancha = new TVector3();
        PosLancha = m_pLancha.GetPos();

        // Only x and y of the boat's position are used to find its sector.
        return pMapaMundo.FindSector(PosLancha.x, PosLancha.y);
    } //de la funci�n GetSectorLancha()
    
    // --------------------------------------

    private string GetLitEstadoCarrera()
    {
        // Fallback text for any value outside the five named states.
        string szLitEstado = "N.P.I. DE LA CADENA ASOCIADA";

        switch (m_nEstadoCarrera)
        {
            case TEstadoCarrera.EC_COMENZANDO_CARRERA:
                szLitEstado = "EC_COMENZANDO_CARRERA";
                break;

            case TEstadoCarrera.EC_SIGUIENDO_RUTA_CORRECTA:
                szLitEstado = "EC_SIGUIENDO_RUTA_CORRECTA";
                break;
                
            case TEstadoCarrera.EC_SIGUIENDO_RUTA_ERRONEA:
                szLitEstado = "EC_SIGUIENDO_RUTA_ERRONEA";
                break;
                
            case TEstadoCarrera.EC_CARRERA_COMPLETADA:
                szLitEstado = "EC_CARRERA_COMPLETADA";
                break;
                
            case TEstadoCarrera.EC_CARRERA_FRACASADA:
                szLitEstado = "EC_CARRERA_FRACASADA";
                break;
        } //del switch

        return szLitEstado;
    } //de la funci�n GetLitEstadoCarrera()

    // --------------------------------------
    
    private void NotificaCambioSector()
    {
        switch (m_nEstadoCarrera)
        {
            case TEstadoCarrera.EC_SIGUIENDO_RUTA_CORRECTA:
                // Entering the expected point advances the index, and entering point 0 (j == 0)
                // completes a lap. With 3 points the race starts at point 0 with next = 1.
                // Entering point 1 sets next to 2, and point 2 sets it to 0. Re-entering point 0
                // sets it to 1 and counts the lap.
                if (m_pSectorActual == m_papPuntosRuta[m_uSiguientePuntoRuta])
                {
                    uint j = m_uSiguientePuntoRuta;
                    m_uSiguientePuntoRuta = GetSiguientePuntoRuta(m_uSiguientePuntoRuta);

                    if (j == 0)
                    {
                        NotificaVueltaCompletada();
                    }

                }
                else
                {
                        // Any other sector change leaves the route. The sector just left, the last
                        // one on the route, is pushed so the way back can be recognised.
                        m_nEstadoCarrera = TEstadoCarrera.EC_SIGUIENDO_RUTA_ERRONEA;
                        m_RutaErronea.Apila(m_pSectorAnterior);
                }
                break; //del case SIGUIENDO_RUTA_CORRECTA
                
            //------------------------------
            
            case TEstadoCarrera.EC_SIGUIENDO_RUTA_ERRONEA:
                // Re-entering a sector already on the stack unwinds the stack to it instead of
                // pushing again, so crossing back and forth over a border does not keep growing
                // the stack. Once the stack is empty the boat counts as back on the route, still
                // expecting the same next point.
                if (m_RutaErronea.EstaApilado(m_pSectorActual) == true) //Evitar el efecto bounce
                {
                    m_RutaErronea.DesapilaHasta(m_pSectorActual);
                    
                    if (m_RutaErronea.EstaVacia() == true)
                    {
                        m_nEstadoCarrera = TEstadoCarrera.EC_SIGUIENDO_RUTA_CORRECTA;
                    }
                }
                else
                {
                    // Each further move away from the route pushes the sector just left.
                    m_RutaErronea.Apila(m_pSectorAnterior);
                }
                break; //del case SIGUIENDO_RUTA_ERRONEA
        } //del switch
    
    } //de la funci�n NotificaCambioSector()

    // --------------------------------------

    private void NotificaVueltaCompletada()
    {
        // The counter is incremented before the check, so with NUM_VUELTAS = 2 the race completes
        // on the second return to point 0.
        m_uNumVueltaActual ++;

        if (m_uNumVueltaActual == m_uNumTotalVueltas)
        {
            NotificaCarreraCompletada();
        }
    }

    // --------------------------------------

    private void NotificaCarreraCompletada()
    {
        // A race already failed by timeout cannot become a completed one.
        if (m_nEstadoCarrera != TEstadoCarrera.EC_CARRERA_FRACASADA)
        {
            m_nEstadoCarrera = TEstadoCarrera.EC_CARRERA_COMPLETADA;
            Globals.g_pMundo.GetIntendencia().LanzarEvento(Base.STR2FLI('C', 'A', 'C', 'O')); // TOKEN_EVENTO_CARRERA_COMPLETADA
        }
    }
    
    // --------------------------------------
    
    private void NotificaTiempoAgotado()
    {
        // Only a race not yet started or still running can fail. The flag and the mission-failed
        // message are set once, because the state then becomes failed.
        if (  m_nEstadoCarrera != TEstadoCarrera.EC_CARRERA_COMPLETADA
            && m_nEstadoCarrera != TEstadoCarrera.EC_CARRERA_FRACASADA)
        {
            m_nEstadoCarrera = TEstadoCarrera.EC_CARRERA_FRACASADA;
            Globals.g_pMundo.GetIntendencia().GetFlags().SetTrueFalse(FLAG_TIEMPO_AGOTADO, true);
            Globals.g_pMundo.GetIntendencia().GetFinalMision().SetMensajeDesdeFuera(EMsgFM.MFM_MISION_FRACASADA); // PERDISTE_LA_MISIoN
        }
    }




    // ==============================
    // ENUMS --- PRIVATE
    // ==============================
    
    private enum TEstadoCarrera
    {
        EC_COMENZANDO_CARRERA,
        EC_SIGUIENDO_RUTA_CORRECTA,
        EC_SIGUIENDO_RUTA_ERRONEA,
        EC_CARRERA_COMPLETADA,
        EC_CARRERA_FRACASADA,
    }; //de la enumeraci�n TEstadoCarrera




    // ==============================
    // ATRIBUTOS --- PRIVATE
    // ==============================

    private const int    NUM_MINIMO_PUNTOS_RUTA = 2;
    private const string NOMBRE_ESCENARIO       = "EXTERIOR";
    private const string TOKEN_LANCHA           = "LANCHA";
    private const string FLAG_TIEMPO_AGOTADO    = "FL_TIEMPO_AGOTADO";

    // ---------------------------------------------
    
    private TEstadoCarrera m_nEstadoCarrera;

    private uint m_uNumTotalVueltas;
    private uint m_uNumVueltaActual;
    
    private uint m_uNumPuntosRuta;
    private TSector[] m_papPuntosRuta;
    private CLinkedList<TVector3> m_PosPuntosRuta = new CLinkedList<TVector3>();
    
    /// <summary>
    /// Sectors pushed while off the route; the stack is empty whenever the boat is on the correct
    /// route.
    /// </summary>
    private CPilaRutaErronea m_RutaErronea = new CPilaRutaErronea();

    private CBicho m_pLancha;

    /// <summary>
    /// Index into m_papPuntosRuta of the next route point the boat must enter.
    /// </summary>
    private uint m_uSiguientePuntoRuta;

    private TSector m_pSectorActual;
    private TSector m_pSectorAnterior;

} //de la clase CIntendencia_ECL
