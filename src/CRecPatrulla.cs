/*
 * Holds the named routes of one patrolling entity and steers a caller-owned TEstadoRec, which
 * pairs the current CRuta with its progress. Stepping logic lives in CRuta; this class selects
 * routes and forwards calls to the current one. Init builds the routes from a RUTAS list and picks
 * a default. Later calls switch routes by name, by event code, by a route's end-of-loop link, or
 * to an external route not owned here. Serialise stores the routes and the default, and
 * SavEstadoRec stores the current route by name. On load Serialise must run first, because
 * SavEstadoRec resolves names against m_paRutas and m_bEnRutaExterna.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class CRecPatrulla : ISavRWSerialise
{
    private bool m_bOk;

    private CRuta[] m_paRutas;

    private int m_iCantRutas;

    /// <summary>
    /// True while the current route came from CambiaARutaExterna; SavEstadoRec then resolves the
    /// saved name through the intendencia instead of m_paRutas.
    /// </summary>
    private bool m_bEnRutaExterna;

    private CRuta m_pRutaDefecto;

    public CRecPatrulla()
    {
        this.m_bOk = false;
    }

    /// <summary>
    /// Returns 0 on success and 1 otherwise. A null node is the one case that returns 1 yet sets
    /// m_bOk, leaving a patrol with no routes and a not-started state.
    /// </summary>
    public int Init(CMsb pMsb, CRecPatrulla.TEstadoRec pEstadoRec)
    {
        int result = 0;
        this.BorraVars();
        if (pMsb == null)
        {
            pEstadoRec.pRutaActual = null;
            pEstadoRec.EstadoRuta.iEscalaActual = -1;
            pEstadoRec.EstadoRuta.iDireccion = 1;
            pEstadoRec.EstadoRuta.uIteracionesCompletadas = 0U;
            this.m_bOk = true;
            return 1;
        }
        string pszRutaDefecto = pMsb.FindKeyedStr("RUTA_POR_DEFECTO", "");
        CMsb msbRutas = pMsb.FindKey("RUTAS");
        if (msbRutas == null || msbRutas.GetNumIndexed() == 0)
        {
            result = 1;
        }
        else
        {
            this.m_iCantRutas = msbRutas.GetNumIndexed();
            this.m_paRutas = Arrays.NewArray<CRuta>(this.m_iCantRutas);
            bool bFallo = false;
            for (int i = 0; i < this.m_iCantRutas; i++)
            {
                CMsb msbRuta = msbRutas.GetByIndex(i);
                bFallo = (this.m_paRutas[i].Init(msbRuta) != 0);
                // RUTA_POR_DEFECTO picks the default by name, and the null test keeps the first of
                // any duplicate names.
                if (this.m_pRutaDefecto == null && Base.stricmp(pszRutaDefecto, this.m_paRutas[i].GetNombreString()) == 0)
                {
                    this.m_pRutaDefecto = this.m_paRutas[i];
                }
                // The first route that fails stops the loop, and the code below then drops all
                // routes, so one bad route leaves the patrol with none.
                if (bFallo)
                {
                    break;
                }
            }
            if (bFallo)
            {
                this.m_paRutas = null;
                this.m_iCantRutas = 0;
                result = 1;
            }
        }
        // When no name matches RUTA_POR_DEFECTO, the first route in the list becomes the default.
        if (this.m_pRutaDefecto == null && this.m_paRutas != null)
        {
            this.m_pRutaDefecto = this.m_paRutas[0];
        }
        if (this.m_paRutas != null)
        {
            pEstadoRec.pRutaActual = this.m_pRutaDefecto;
        }
        else
        {
            pEstadoRec.pRutaActual = null;
        }
        if (this.m_paRutas != null)
        {
            // Puts the state at index -1 with direction 1 and no laps, so the first Avanzar lands
            // on step 0.
            pEstadoRec.pRutaActual.ResetAvance(pEstadoRec.EstadoRuta);
        }
        this.m_bOk = (result == 0);
        return result;
    }

    public void End()
    {
        if (this.IsOk())
        {
            this.LiberaVars();
            this.m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return this.m_bOk;
    }

    public void HazInvertRoute(CRecPatrulla.TEstadoRec pEstadoRec)
    {
        pEstadoRec.pRutaActual.HazInvertRoute(pEstadoRec.EstadoRuta);
    }

    public CRuta.TAccionAlAvanzar Avanzar(CRecPatrulla.TEstadoRec pEstadoRec)
    {
        return pEstadoRec.pRutaActual.Avanzar(pEstadoRec.EstadoRuta);
    }

    public CRuta GetRutaActual(CRecPatrulla.TEstadoRec EstadoRec)
    {
        return EstadoRec.pRutaActual;
    }

    public CEscala GetEscala(CRecPatrulla.TEstadoRec EstadoRec)
    {
        return EstadoRec.pRutaActual.GetEscala(EstadoRec.EstadoRuta);
    }

    /// <summary>
    /// Looks up an exact name with Base.strcmp; returns 1 when no route has that name and 0
    /// otherwise.
    /// </summary>
    public int CambiaALaRuta(string pszNombreRuta, CRecPatrulla.TEstadoRec pEstadoRec)
    {
        int result = 0;
        int i = 0;
        bool bEncontrada = false;
        while (!bEncontrada && i < this.m_iCantRutas)
        {
            if (Base.strcmp(this.m_paRutas[i].GetNombreString(), pszNombreRuta) == 0)
            {
                bEncontrada = true;
            }
            else
            {
                i++;
            }
        }
        if (!bEncontrada)
        {
            result = 1;
        }
        else
        {
            result = ((!this.CambiaALaRuta(i, pEstadoRec)) ? 1 : 0);
        }
        return result;
    }

    /// <summary>
    /// Switching to the route that is already current keeps its progress; only a different route
    /// resets index, direction and lap count. Always returns true.
    /// </summary>
    private bool CambiaALaRuta(int iNumRuta, CRecPatrulla.TEstadoRec pEstadoRec)
    {
        bool result = true;
        if (this.m_paRutas[iNumRuta] != pEstadoRec.pRutaActual)
        {
            pEstadoRec.pRutaActual = this.m_paRutas[iNumRuta];
            pEstadoRec.pRutaActual.ResetAvance(pEstadoRec.EstadoRuta);
            pEstadoRec.EstadoRuta.uIteracionesCompletadas = 0U;
        }
        return result;
    }

    /// <summary>
    /// Switches to the route named by the current route's RUTA_AL_FINAL; returns 1 when that name
    /// matches no owned route.
    /// </summary>
    public int EnlazaConRutaFinal(CRecPatrulla.TEstadoRec pEstadoRec)
    {
        return this.CambiaALaRuta(pEstadoRec.pRutaActual.GetRutaFinalIteracionesString(), pEstadoRec);
    }

    /// <summary>
    /// Only routes that Init marked as event routes take part, and the first whose code equals
    /// iEvento is chosen. Returns 1 when none matches.
    /// </summary>
    public int CambiaARutaPorEvento(uint iEvento, CRecPatrulla.TEstadoRec pEstadoRec)
    {
        bool bCambiada = false;
        for (int i = 0; i < this.m_iCantRutas; i++)
        {
            if (this.m_paRutas[i].EsDeEvento())
            {
                if (this.m_paRutas[i].GetEvento() == iEvento)
                {
                    bCambiada = this.CambiaALaRuta(i, pEstadoRec);
                    break;
                }
            }
        }
        if (!bCambiada)
        {
            return 1;
        }
        return 0;
    }

    /// <summary>
    /// The external route is not added to m_paRutas; only the flag records it, and Serialise does
    /// not save that route.
    /// </summary>
    public void CambiaARutaExterna(CRuta pRuta, CRecPatrulla.TEstadoRec pEstadoRec)
    {
        pEstadoRec.pRutaActual = pRuta;
        pEstadoRec.EstadoRuta.uIteracionesCompletadas = 0U;
        pRuta.ResetAvance(pEstadoRec.EstadoRuta);
        this.m_bEnRutaExterna = true;
    }

    /// <summary>
    /// Restarts the default route from step -1, whichever route was current.
    /// </summary>
    public void AbandonaRutaExterna(CRecPatrulla.TEstadoRec pEstadoRec)
    {
        pEstadoRec.pRutaActual = this.m_pRutaDefecto;
        pEstadoRec.pRutaActual.ResetAvance(pEstadoRec.EstadoRuta);
        this.m_bEnRutaExterna = false;
    }

    public bool TestTieneRutas()
    {
        return this.m_iCantRutas > 0;
    }

    public bool TestEstaEnRutaExterna()
    {
        return this.m_bEnRutaExterna;
    }

    public void BorraVars()
    {
        this.m_paRutas = null;
        this.m_iCantRutas = 0;
        this.m_pRutaDefecto = null;
        this.m_bEnRutaExterna = false;
    }

    public void LiberaVars()
    {
        this.m_paRutas = null;
    }

    /// <summary>
    /// Writes the current route's name, or an empty name when there is none. On reading, an
    /// external route is looked up by name through the intendencia. Otherwise the owned routes are
    /// scanned, the last name match wins, and the result is null when nothing matches.
    /// </summary>
    public int SavEstadoRec(ISavRW _pRW, CRecPatrulla.TEstadoRec pEstadoRec)
    {
        string pszNombreRuta = (pEstadoRec.pRutaActual == null || !_pRW.IsWriting()) ? "" : pEstadoRec.pRutaActual.GetNombreString();
        pszNombreRuta = _pRW.savStandardSerialise(pszNombreRuta);
        if (this.m_bEnRutaExterna)
        {
            if (_pRW.IsReading())
            {
                pEstadoRec.pRutaActual = Globals.g_pMundo.GetIntendencia().GetRuta(pszNombreRuta);
            }
        }
        else if (_pRW.IsReading())
        {
            pEstadoRec.pRutaActual = null;
            for (int i = 0; i < this.m_iCantRutas; i++)
            {
                if (Base.stricmp(this.m_paRutas[i].GetNombreString(), pszNombreRuta) == 0)
                {
                    pEstadoRec.pRutaActual = this.m_paRutas[i];
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// The route count, the array and the external flag are stored in this order. miSav then stores
    /// the default route by name, because it is a reference into the array.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        this.m_bOk = _pRW.savType(this.m_bOk);
        if (this.m_bOk)
        {
            this.m_iCantRutas = _pRW.savType(this.m_iCantRutas);
            this.m_paRutas = _pRW.savSerialiseArray<CRuta>(this.m_paRutas);
            this.m_bEnRutaExterna = _pRW.savType(this.m_bEnRutaExterna);
            this.miSav(_pRW);
        }
        return 0;
    }

    private int miSav(ISavRW _pRW)
    {
        string pszNombreRuta = (this.m_pRutaDefecto != null && _pRW.IsWriting()) ? this.m_pRutaDefecto.GetNombreString() : "";
        pszNombreRuta = _pRW.savStandardSerialise(pszNombreRuta);
        if (_pRW.IsReading())
        {
            this.m_pRutaDefecto = null;
            for (int i = 0; i < this.m_iCantRutas; i++)
            {
                if (Base.stricmp(this.m_paRutas[i].GetNombreString(), pszNombreRuta) == 0)
                {
                    this.m_pRutaDefecto = this.m_paRutas[i];
                }
            }
        }
        return 0;
    }

    /// <summary>
    /// Its Serialise stores only EstadoRuta, so pRutaActual must be restored through SavEstadoRec.
    /// </summary>
    public class TEstadoRec
    {
        public CRuta.TEstadoRuta EstadoRuta = new CRuta.TEstadoRuta();

        public CRuta pRutaActual;

        public int Serialise(ISavRW _pRW)
        {
            this.EstadoRuta.Serialise(_pRW);
            return 0;
        }
    }
}
