/*
 * Defines one patrol route, loaded from a CMsb node: an ordered array of CEscala steps, a
 * traversal type, a speed, and optional lap and event settings. Progress is not kept in the route
 * but in a TEstadoRuta that callers pass to Avanzar, HazInvertRoute, ResetAvance and GetEscala, so
 * several states can walk one route. During Init a PINGPONG route is rebuilt as a LOOP by
 * appending extra copies of some steps, initialised with the last Init argument set to true.
 * Serialise stores the settings and the step array symmetrically for reading and writing.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public class CRuta : ISavRWSerialise
{
    private const float VEL_RUTA_DEFECTO = 1.5f;

    private bool m_bOk;

    private CEscala[] m_paEscalas;

    private CRuta.TTipoRuta m_TipoRuta;

    private int m_iCantEscalas;

    private float m_fVel;

    private string m_sNombre;

    private bool m_bEsDeEvento;

    private uint m_iEvento;

    /// <summary>
    /// Lap target from BUCLE/ITERACIONES. Avanzar compares it with the lap count after
    /// incrementing, so the default 0 is not matched by a fresh count, which is already 1 after the
    /// first wrap.
    /// </summary>
    private uint m_uNumIteraciones;

    /// <summary>
    /// Name of the route CRecPatrulla.EnlazaConRutaFinal switches to.
    /// </summary>
    private string m_sRutaFinalBucle;

    public CRuta()
    {
        this.m_bOk = false;
    }

    public void Dispose()
    {
        this.End();
    }

    public bool IsOk()
    {
        return this.m_bOk;
    }

    /// <summary>
    /// Returns 0 only when there is at least one step, no step's Init returns 1, and some step's
    /// GetEscala(1, true) action has a verb other than V_NULO. On failure the step array is dropped
    /// and m_bOk stays false.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        int result = 0;
        this.BorraVars();
        this.m_sNombre = pMsb.FindKeyedStr("NOMBRE", "----RUTA SIN NOMBRE---");
        CMsb cMsbBucle = pMsb.FindKey("BUCLE");
        if (cMsbBucle != null)
        {
            this.m_uNumIteraciones = (uint)cMsbBucle.FindKeyedInt("ITERACIONES", 0);
            this.m_sRutaFinalBucle = cMsbBucle.FindKeyedStr("RUTA_AL_FINAL", "----RUTA SIN NOMBRE---");
        }
        // A name of exactly four characters marks the route as event-driven; its code comes from
        // Base.Str2Fli on that name and is matched by CRecPatrulla.CambiaARutaPorEvento.
        this.m_bEsDeEvento = (this.m_sNombre.Length == 4);
        if (this.m_bEsDeEvento)
        {
            this.m_iEvento = Base.Str2Fli(this.m_sNombre);
        }
        CMsb cMsbEscalas = pMsb.FindKey("ESCALAS");
        // TIPO defaults to PINGPONG, and an unrecognised value also leaves the TR_PINGPONG set by
        // BorraVars.
        string b = pMsb.FindKeyedStr("TIPO", "PINGPONG");
        if (Base.strcmp(b, "PINGPONG") == 0)
        {
            this.m_TipoRuta = CRuta.TTipoRuta.TR_PINGPONG;
        }
        else if (Base.strcmp(b, "LOOP") == 0)
        {
            this.m_TipoRuta = CRuta.TTipoRuta.TR_LOOP;
        }
        else if (Base.strcmp(b, "JUMP") == 0)
        {
            this.m_TipoRuta = CRuta.TTipoRuta.TR_JUMP;
        }
        else if (Base.strcmp(b, "EXIT") == 0)
        {
            this.m_TipoRuta = CRuta.TTipoRuta.TR_EXIT;
        }
        else if (Base.strcmp(b, "STOPPED") == 0)
        {
            this.m_TipoRuta = CRuta.TTipoRuta.TR_STOPPED;
        }
        else if (Base.strcmp(b, "TOTAL_STOPPED") == 0)
        {
            this.m_TipoRuta = CRuta.TTipoRuta.TR_TOTAL_STOPPED;
        }
        this.m_fVel = pMsb.FindKeyedFloat("VEL", 1.5f);
        if (cMsbEscalas != null)
        {
            this.m_iCantEscalas = cMsbEscalas.GetNumIndexed();
        }
        if (this.m_iCantEscalas > 0)
        {
            bool hayVerbo = false;
            this.m_paEscalas = Arrays.NewArray<CEscala>(this.m_iCantEscalas);
            for (int i = 0; i < this.m_iCantEscalas; i++)
            {
                CMsb cMsbEscala = cMsbEscalas.GetByIndex(i);
                if (1 == this.m_paEscalas[i].Init(cMsbEscala, this.m_fVel, false))
                {
                    result = 1;
                }
                if (this.m_paEscalas[i].GetEscala(1, true).m_pAccion.Verbo != CEscala.TVerbo.V_NULO)
                {
                    hayVerbo = true;
                }
            }
            result = ((!hayVerbo || result != 0) ? 1 : 0);
        }
        else
        {
            result = 1;
        }
        if (this.m_TipoRuta == CRuta.TTipoRuta.TR_PINGPONG && result == 0 && this.m_iCantEscalas > 0)
        {
            CEscala[] aEscalasNuevas = null;
            CRuta.TblIniFin[] aTramos = Arrays.NewArray<CRuta.TblIniFin>(this.m_iCantEscalas);
            int numTramos = 0;
            int numEscalasExtra = 0;
            bool encontrado = false;
            int j = 0;
            int iPrimerMovimiento = 0;
            j = 0;
            while (j < this.m_iCantEscalas && !encontrado)
            {
                // A movement step is one whose backward entry has V_IR_A_PUNTO or V_IR_A_TRANSFER;
                // the first one bounds all the sections.
                if (this.m_paEscalas[j].GetEscala(-1, true).m_pAccion.Verbo == CEscala.TVerbo.V_IR_A_PUNTO || this.m_paEscalas[j].GetEscala(-1, true).m_pAccion.Verbo == CEscala.TVerbo.V_IR_A_TRANSFER)
                {
                    encontrado = true;
                    iPrimerMovimiento = j;
                }
                j++;
            }
            if (encontrado)
            {
                encontrado = false;
                // When the match is found, the loop's j-- still runs, so j ends one below the last
                // movement step. If that equals iPrimerMovimiento, or no later movement exists, no
                // sections are built.
                for (j = this.m_iCantEscalas - 1; j > iPrimerMovimiento && !encontrado; j--)
                {
                    if (this.m_paEscalas[j].GetEscala(-1, true).m_pAccion.Verbo == CEscala.TVerbo.V_IR_A_PUNTO || this.m_paEscalas[j].GetEscala(-1, true).m_pAccion.Verbo == CEscala.TVerbo.V_IR_A_TRANSFER)
                    {
                        encontrado = true;
                    }
                }
                if (encontrado && j != iPrimerMovimiento)
                {
                    int iFinTramo = j;
                    // Walking down, each movement step j above iPrimerMovimiento opens a section
                    // [j, iFinTramo], and the next section ends just before it. For example, with
                    // 5 steps and movements at 0, 2 and 4, j starts at 3 and step 2 gives section
                    // [2, 3]; nothing else qualifies, so 2 extra steps are added.
                    while (j > iPrimerMovimiento)
                    {
                        if (this.m_paEscalas[j].GetEscala(-1, true).m_pAccion.Verbo == CEscala.TVerbo.V_IR_A_PUNTO || this.m_paEscalas[j].GetEscala(-1, true).m_pAccion.Verbo == CEscala.TVerbo.V_IR_A_TRANSFER)
                        {
                            aTramos[numTramos].iIni = j;
                            aTramos[numTramos].iFin = iFinTramo;
                            numEscalasExtra += iFinTramo - j + 1;
                            numTramos++;
                            iFinTramo = j - 1;
                        }
                        j--;
                    }
                    aEscalasNuevas = Arrays.NewArray<CEscala>(this.m_iCantEscalas + numEscalasExtra);
                    // The originals are initialised again into the new array rather than copied.
                    // Sections are then appended in the order found, highest first, each in
                    // ascending step order; in the example the array becomes steps 0 to 4 followed
                    // by steps 2 and 3.
                    for (j = 0; j < this.m_iCantEscalas; j++)
                    {
                        CMsb cMsbEscala = cMsbEscalas.GetByIndex(j);
                        aEscalasNuevas[j].Init(cMsbEscala, this.m_fVel, false);
                    }
                    int iDestino = this.m_iCantEscalas;
                    for (int k = 0; k < numTramos; k++)
                    {
                        for (j = aTramos[k].iIni; j <= aTramos[k].iFin; j++)
                        {
                            CMsb cMsbEscala = cMsbEscalas.GetByIndex(j);
                            aEscalasNuevas[iDestino].Init(cMsbEscala, this.m_fVel, true);
                            iDestino++;
                        }
                    }
                    this.m_paEscalas = null;
                    this.m_paEscalas = aEscalasNuevas;
                    this.m_iCantEscalas += numEscalasExtra;
                }
                aTramos = null;
            }
            // Every PINGPONG route that parses successfully leaves Init as TR_LOOP, whether or not
            // sections were added.
            this.m_TipoRuta = CRuta.TTipoRuta.TR_LOOP;
        }
        this.m_bOk = (result == 0);
        if (!this.m_bOk)
        {
            this.m_paEscalas = null;
        }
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

    /// <summary>
    /// Moves by iDireccion and reports what the owner should do. For EXIT and STOPPED the index
    /// stays at m_iCantEscalas, where GetEscala returns null.
    /// </summary>
    public CRuta.TAccionAlAvanzar Avanzar(CRuta.TEstadoRuta pEstadoRuta)
    {
        CRuta.TAccionAlAvanzar result = CRuta.TAccionAlAvanzar.TA_SEGUIR;
        // A STOPPED route already at its end stays there; each further call only counts a lap and
        // returns TA_STOPPED again.
        if (pEstadoRuta.iEscalaActual == this.m_iCantEscalas && this.m_TipoRuta == CRuta.TTipoRuta.TR_STOPPED)
        {
            result = CRuta.TAccionAlAvanzar.TA_STOPPED;
            pEstadoRuta.uIteracionesCompletadas += 1U;
        }
        else
        {
            pEstadoRuta.iEscalaActual += pEstadoRuta.iDireccion;
            // Going below 0 bounces to step 1 moving forward and counts a lap, which can end the
            // route.
            if (pEstadoRuta.iEscalaActual < 0)
            {
                pEstadoRuta.iEscalaActual = 1;
                pEstadoRuta.iDireccion = 1;
                pEstadoRuta.uIteracionesCompletadas += 1U;
                if (pEstadoRuta.uIteracionesCompletadas == this.GetNumIteraciones())
                {
                    result = CRuta.TAccionAlAvanzar.TA_RUTA_FINAL;
                }
            }
            if (pEstadoRuta.iEscalaActual == this.m_iCantEscalas)
            {
                // TR_TOTAL_STOPPED has no case, so the index stays at m_iCantEscalas and TA_SEGUIR
                // is returned.
                switch (this.m_TipoRuta)
                {
                    // Turns back at the end: with 4 steps, reaching 4 sets index 2 and direction
                    // -1, so the last step is not repeated; a single step clamps to 0.
                    case CRuta.TTipoRuta.TR_PINGPONG:
                        {
                            pEstadoRuta.iEscalaActual = this.m_iCantEscalas - 2;
                            if (pEstadoRuta.iEscalaActual < 0)
                            {
                                pEstadoRuta.iEscalaActual = 0;
                            }
                            pEstadoRuta.iDireccion = -1;
                            break;
                        }
                    // Restarts at 0 and counts a lap; with ITERACIONES 3, the third wrap returns
                    // TA_RUTA_FINAL.
                    case CRuta.TTipoRuta.TR_LOOP:
                        {
                            pEstadoRuta.iEscalaActual = 0;
                            pEstadoRuta.uIteracionesCompletadas += 1U;
                            if (pEstadoRuta.uIteracionesCompletadas == this.GetNumIteraciones())
                            {
                                result = CRuta.TAccionAlAvanzar.TA_RUTA_FINAL;
                            }
                            break;
                        }
                    case CRuta.TTipoRuta.TR_JUMP:
                        {
                            pEstadoRuta.iEscalaActual = 0;
                            result = CRuta.TAccionAlAvanzar.TA_JUMP;
                            break;
                        }
                    case CRuta.TTipoRuta.TR_EXIT:
                        {
                            result = CRuta.TAccionAlAvanzar.TA_EXIT;
                            break;
                        }
                    case CRuta.TTipoRuta.TR_STOPPED:
                        {
                            result = CRuta.TAccionAlAvanzar.TA_STOPPED;
                            break;
                        }
                }
            }
        }
        return result;
    }

    /// <summary>
    /// Steps back once, flips direction, then clamps into [0, m_iCantEscalas-1]. For example, index
    /// 2 moving forward becomes index 1 moving backward, so the next Avanzar gives 0.
    /// </summary>
    public void HazInvertRoute(CRuta.TEstadoRuta pEstadoRuta)
    {
        pEstadoRuta.iEscalaActual -= pEstadoRuta.iDireccion;
        pEstadoRuta.iDireccion = -pEstadoRuta.iDireccion;
        if (pEstadoRuta.iEscalaActual < 0)
        {
            pEstadoRuta.iEscalaActual = 0;
        }
        if (pEstadoRuta.iEscalaActual >= this.m_iCantEscalas)
        {
            pEstadoRuta.iEscalaActual = this.m_iCantEscalas - 1;
        }
    }

    /// <summary>
    /// Index -1 means not started: GetEscala returns null until the first Avanzar moves to step 0.
    /// </summary>
    public void ResetAvance(CRuta.TEstadoRuta pEstadoRuta)
    {
        pEstadoRuta.iEscalaActual = -1;
        pEstadoRuta.iDireccion = 1;
        pEstadoRuta.uIteracionesCompletadas = 0U;
    }

    public float GetVel()
    {
        return this.m_fVel;
    }

    public string GetNombreString()
    {
        return this.m_sNombre;
    }

    public int GetCantEscalas()
    {
        return this.m_iCantEscalas;
    }

    public int GetTipoRuta()
    {
        return (int)this.m_TipoRuta;
    }

    /// <summary>
    /// Passes the direction to the step, so a step may yield a different CEscala when walked
    /// backward; an index at or past the count returns null.
    /// </summary>
    public CEscala GetEscala(CRuta.TEstadoRuta pEstadoRuta)
    {
        if (pEstadoRuta.iEscalaActual == -1)
        {
            return null;
        }
        CEscala result = null;
        if (pEstadoRuta.iEscalaActual < this.m_iCantEscalas)
        {
            result = this.m_paEscalas[pEstadoRuta.iEscalaActual].GetEscala(pEstadoRuta.iDireccion, false);
        }
        return result;
    }

    public bool EsDeEvento()
    {
        return this.m_bEsDeEvento;
    }

    public uint GetEvento()
    {
        return this.m_iEvento;
    }

    /// <summary>
    /// True when any step's forward entry has a verb other than V_NULO; unlike Init, it calls
    /// GetEscala with false.
    /// </summary>
    public bool TestEsValida()
    {
        bool result = false;
        for (int i = 0; i < this.m_iCantEscalas; i++)
        {
            if (this.m_paEscalas[i].GetEscala(1, false).m_pAccion.Verbo != CEscala.TVerbo.V_NULO)
            {
                result = true;
            }
        }
        return result;
    }

    public uint GetNumIteraciones()
    {
        return this.m_uNumIteraciones;
    }

    public string GetRutaFinalIteracionesString()
    {
        return this.m_sRutaFinalBucle;
    }

    public void BorraVars()
    {
        this.m_paEscalas = null;
        this.m_iCantEscalas = 0;
        this.m_TipoRuta = CRuta.TTipoRuta.TR_PINGPONG;
        this.m_fVel = 0f;
        this.m_sNombre = "";
        this.m_bEsDeEvento = false;
        this.m_iEvento = 0U;
        this.m_uNumIteraciones = 0U;
        this.m_sRutaFinalBucle = "";
    }

    public void LiberaVars()
    {
        this.m_paEscalas = null;
    }

    /// <summary>
    /// Reading clears the fields first. The field order is the save layout and must match in both
    /// directions, and a route that is not ok stores nothing after the flag.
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
            this.m_TipoRuta = (CRuta.TTipoRuta)_pRW.savType((byte)this.m_TipoRuta);
            this.m_iCantEscalas = _pRW.savType(this.m_iCantEscalas);
            this.m_fVel = _pRW.savType(this.m_fVel);
            this.m_sNombre = _pRW.savStandardSerialise(this.m_sNombre);
            this.m_bEsDeEvento = _pRW.savType(this.m_bEsDeEvento);
            this.m_iEvento = _pRW.savType(this.m_iEvento);
            this.m_uNumIteraciones = _pRW.savType(this.m_uNumIteraciones);
            this.m_sRutaFinalBucle = _pRW.savStandardSerialise(this.m_sRutaFinalBucle);
            this.m_paEscalas = _pRW.savSerialiseArray<CEscala>(this.m_paEscalas);
        }
        return 0;
    }

    /// <summary>
    /// Inclusive range of step indices copied again during PINGPONG expansion.
    /// </summary>
    public class TblIniFin
    {
        public int iIni;

        public int iFin;
    }

    private enum TTipoRuta
    {
        TR_PINGPONG,

        TR_LOOP,

        TR_JUMP,

        TR_EXIT,

        TR_STOPPED,

        TR_TOTAL_STOPPED
    }

    public enum TAccionAlAvanzar
    {
        TA_SEGUIR,

        TA_JUMP,

        TA_EXIT,

        TA_STOPPED,

        TA_RUTA_FINAL
    }

    /// <summary>
    /// Index -1 before the start, direction +1 or -1, and the lap count kept by Avanzar.
    /// </summary>
    public class TEstadoRuta
    {
        public int iEscalaActual;

        public int iDireccion;

        public uint uIteracionesCompletadas;

        public int Serialise(ISavRW _pRW)
        {
            this.iEscalaActual = _pRW.savType(this.iEscalaActual);
            this.iDireccion = _pRW.savType(this.iDireccion);
            this.uIteracionesCompletadas = _pRW.savType(this.uIteracionesCompletadas);
            return 0;
        }
    }
}
