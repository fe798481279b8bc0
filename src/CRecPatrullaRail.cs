/*
 * Keeps a patrol's rail routes, read from a CMsb block, together with a default route, the route
 * in use and the index of the current stop on it. Init builds each CRutaRail from the indexed
 * children of RUTAS, picks the default route and calls ResetTotal, which makes the default route
 * current and sets the stop index to -1. Avanza then moves the index forward, skipping stops whose
 * verb is V_NULO; it wraps on loop routes and stops one past the end otherwise. Serialise stores
 * the route array and the index, and miSav stores the current and default routes by name, so they
 * are bound again to the freshly read array on load.
 */
using System;

public class CRecPatrullaRail : ISavRWSerialise
{
    public CRecPatrullaRail()
    {
        m_bOk = false;
    }

    /// <summary>
    /// Returns 0 only when RUTAS has at least one indexed child. With a null block or no routes it
    /// returns 1, leaves the fields as BorraVars cleared them and does not set m_bOk to true.
    /// </summary>
    public Int32 Init(CMsb pMsb)
    {
        // Devuelve 0 si OK
        //          1 si hubo error
        Int32 iRes = 1;

        BorraVars();
        if (pMsb != null)
        {
            var pRutas = pMsb.FindKey("RUTAS");
            if (pRutas != null && pRutas.GetNumIndexed() > 0)
            {
                m_iCantRutas = pRutas.GetNumIndexed();
                m_paRutas = Arrays.NewArray<CRutaRail>(m_iCantRutas);
                for (int iRuta = 0; iRuta < m_iCantRutas; iRuta++)
                {
                    m_paRutas[iRuta].Init(pRutas.GetByIndex(iRuta));
                }

                String sRutaDef = pMsb.FindKeyedStr("RUTA_DEFECTO", ""); // Para venir no hay problema pero para irse tiene que venir con algo
                // An empty RUTA_DEFECTO and an unknown one both fall back to m_paRutas[0].
                if (sRutaDef.Length > 0)
                {
                    m_pRutaDefecto = GetRuta(sRutaDef);
                    if (m_pRutaDefecto == null) m_pRutaDefecto = m_paRutas[0];                      // No está la ruta por defecto. Pongo la primera que encuentro
                }
                else
                {
                    m_pRutaDefecto = m_paRutas[0];
                }

                iRes = 0;
            }
        }

        // ResetTotal must come after the default route is chosen, because it copies m_pRutaDefecto
        // into the current route.
        if (iRes == 0)
        {
            m_bOk = true;
            ResetTotal();
        }

        return iRes;
    }

    /// <summary>
    /// Does nothing unless the object is initialised, so a second End call does nothing.
    /// </summary>
    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    /// <summary>
    /// Unlike LiberaVars, this also clears the count and both route references and rewinds the stop
    /// index to -1. m_bOk is left as it is.
    /// </summary>
    public void BorraVars()
    {
        m_paRutas = null;
        m_iCantRutas = 0;
        m_pRutaDefecto = null;

        m_iEscalaAct = -1;
        m_pRutaAct = null;
    }

    public void LiberaVars()
    {
        m_paRutas = null;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Needs a current route and an index from 0 to GetCantEscalas()-1. After Reset or ResetTotal
    /// the index is -1, and when a non-loop route is finished it equals the stop count.
    /// </summary>
    public CEscalaRail GetEscalaActual()
    {
        return m_pRutaAct.GetEscala(m_iEscalaAct);
    }

    /// <summary>
    /// Example on a non-loop route with stops [verb, V_NULO, verb]: from -1 the index goes to 0 and
    /// stays there. The next call steps to 1, skips it and stops on 2. The call after that reaches
    /// 3, past the end, and leaves it there; further calls then change nothing. On a loop route the
    /// step from 2 wraps to 0 instead.
    /// </summary>
    public void Avanza()
    {
        bool bEnd1 = false;
        bool bEnd2 = false;
        if (!EstaAlFinal() || m_pRutaAct.TipoLoop())
        {
            m_iEscalaAct++;

            if (EstaAlFinal())
            {
                if (m_pRutaAct.TipoLoop())
                {
                    m_iEscalaAct = 0;
                }
                else
                {
                    bEnd2 = true;                                   // Queda fuera de rango
                }
            }

            // bEnd2 alone means a non-loop route ran out; both flags set means a stop with a verb
            // was found.
            while (!bEnd1 && !bEnd2)
            {
                if (m_pRutaAct.GetEscala(m_iEscalaAct).m_Verbo != CEscalaRail.TVerbo.V_NULO)
                {
                    bEnd1 = true;
                    bEnd2 = true;
                }
                else
                {
                    m_iEscalaAct++;
                    if (EstaAlFinal())
                    {
                        if (m_pRutaAct.TipoLoop())
                        {
                            m_iEscalaAct = 0;
                        }
                        else
                        {
                            m_iEscalaAct = m_pRutaAct.GetCantEscalas();     // Queda fuera de rango
                            bEnd2 = true;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Also true for any index above the count. The index -1 counts as not at the end.
    /// </summary>
    public bool EstaAlFinal()
    {
        return m_iEscalaAct >= m_pRutaAct.GetCantEscalas();
    }

    /// <summary>
    /// Keeps the current route and rewinds only the index, so the next Avanza checks stop 0 first.
    /// </summary>
    public void Reset()
    {
        // Todavía no está asignada ninguna escala
        m_iEscalaAct = -1;
    }

    public void ResetTotal()
    {
        // Todavía no está asignada ninguna escala
        m_iEscalaAct = -1;

        // La ruta actual es la ruta por defecto
        m_pRutaAct = m_pRutaDefecto;
    }

    /// <summary>
    /// Does not stop at the first match, so with duplicate names the last match becomes current.
    /// The index is set to 0, not -1, so the next Avanza starts its search at stop 1. With no
    /// match, the route and index are unchanged.
    /// </summary>
    public int SeleccionaRutaPorNombre(String _pszNomRuta)
    {
        // Devuelve 0 si todo ok
        //          1 si ocurrieron errores
        int iError = 1;

        for (int iRuta = 0; iRuta < m_iCantRutas; iRuta++)
        {
            if (Base.stricmp(m_paRutas[iRuta].GetNombreString(), _pszNomRuta) == 0)
            {
                // Seleccionamos la ruta
                m_pRutaAct = m_paRutas[iRuta];

                // Reseteamos la escala actual
                m_iEscalaAct = 0;

                // Informamos OK
                iError = 0;
            }
        }

        return iError;
    }

    #region Consultas
    public int GetCantRutas()
    {
        return m_iCantRutas;
    }

    // Rutas
    public CRutaRail GetRuta(UInt32 uRuta)
    {
        // There is no range check, so an index at or past GetCantRutas throws.
        return m_paRutas[uRuta];
    }

    /// <summary>
    /// Returns the first route whose name Base.stricmp reports as matching, or null if none does;
    /// miSav relies on that null.
    /// </summary>
    public CRutaRail GetRuta(String pszNomRuta)
    {
        CRutaRail pRes = null;
        for (int iRuta = 0; iRuta < m_iCantRutas && pRes == null; iRuta++)
        {
            if (Base.stricmp(m_paRutas[iRuta].GetNombreString(), pszNomRuta) == 0)
            {
                pRes = m_paRutas[iRuta];
            }
        }
        return pRes;
    }

    // Velocidad
    public float GetVelRutaAct(CTipoVel.TTipo TipoVel)
    {
        return m_pRutaAct.GetVel(TipoVel);
    }
    #endregion

    #region Serializacion
    //----------------------------------------------------------------------
    public Int32 Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_iCantRutas = _pRW.savType(m_iCantRutas);

            // m_paRutas
            m_paRutas = _pRW.savSerialiseArray(m_paRutas);

            m_iEscalaAct = _pRW.savType(m_iEscalaAct);

            // miSav has to run after the array is read, because it resolves the saved names
            // against m_paRutas.
            miSav(_pRW);
        }

        return 0;
    }

    //----------------------------------------------------------------------
    Int32 miSav(ISavRW _pRW)
    {
        // Routes are stored by name, not by reference. A null route is written as an empty string
        // and read back as null.
        String sGuardar = (m_pRutaAct != null && _pRW.IsWriting()) ? m_pRutaAct.GetNombreString() : "";
        sGuardar = _pRW.savStandardSerialise(sGuardar);
        if (_pRW.IsReading())
        {
            if (sGuardar.Length > 0)
            {
                m_pRutaAct = GetRuta(sGuardar);
            }
            else
            {
                m_pRutaAct = null;
            }
        }

        // The default route is stored separately, so ResetTotal after a load still goes back to
        // it.
        sGuardar = (m_pRutaDefecto != null && _pRW.IsWriting()) ? m_pRutaDefecto.GetNombreString() : "";
        sGuardar = _pRW.savStandardSerialise(sGuardar);
        if (_pRW.IsReading())
        {
            if (sGuardar.Length > 0)
            {
                m_pRutaDefecto = GetRuta(sGuardar);
            }
            else
            {
                m_pRutaDefecto = null;
            }
        }

        return 0;
    }
    #endregion

    bool m_bOk;

    int m_iCantRutas;
    CRutaRail[] m_paRutas;

    CRutaRail m_pRutaDefecto;                                               // Para no depender del orden en que se guarde en el log. Puede no estar la inicial grabada

    /// <summary>
    /// -1 means no stop has been reached yet; a value equal to the stop count means a non-loop
    /// route has been finished.
    /// </summary>
    int m_iEscalaAct;
    CRutaRail m_pRutaAct;
}
