/*
 * Converts between world positions and positions on a rail system, where each edge is a Hermite
 * curve between two nodes with a parameter running from 0 to 1. RAILUT_MundoARailes finds the
 * nearest usable edge and its parameter, and RAILUT_RailesAMundo turns an edge, parameter and
 * direction back into a position, sector and heading. RAILUT_CalcNuevoParametro advances a
 * parameter by a straight-line distance, crossing onto a following edge when the step runs past an
 * end. Each helper builds its own curve through RAILUT_DefineCurva; the only shared state is the
 * iteration counter of the last step search. Results use 0 for success and 1 for failure.
 */
using UnityEngine;

public class UtilRailes {
    /// <summary>
    /// Number of loop passes made by the last RAILUT_CalcNuevoParametro search; uint.MaxValue after
    /// a reset until a search runs.
    /// </summary>
    private static uint s_uNumIt;

    public static void RAILUT_ResetNumIteration() {
        s_uNumIt = uint.MaxValue;
    }

    /// <summary>
    /// Checks every edge the TipoTransformacion filter accepts and keeps the one with the smallest
    /// squared distance to pPos; on a tie the first edge found wins. The outputs are written only
    /// when that edge has both nodes and a parameter within [0,1]; otherwise they keep their values
    /// and the result is 1. pSector only needs to be non-null.
    /// </summary>
    public static int RAILUT_MundoARailes(TVector3 pPos, TSector pSector, TAngulo Angulo, CSistemaRailes pSistemaRailes, ref TRailArista ppDestArista, ref float pfDestParam, ref bool pbDestSentidoDefecto, TTipoTransformacion TipoTransformacion = TTipoTransformacion.TT_NORMAL, uint uLazo = uint.MaxValue) {
        int resultado = 1;
        TRailArista arista;
        TRailArista mejorArista = null;
        float dist2;
        float minDist2 = float.MaxValue;
        float param = 0f;
        float mejorParam = -1f;
        if (pSector != null && pSistemaRailes != null) {
            for (uint i = 0u; i < pSistemaRailes.GetNumAristas(); i++) {
                arista = pSistemaRailes.GetArista(i);
                if (arista != null && EsAristaValidaParaTipoDeTransformacion(arista, TipoTransformacion, uLazo)) {
                    dist2 = CalcDist2AristaPunto(arista, pPos, ref param);
                    if (dist2 < minDist2) {
                        mejorArista = arista;
                        minDist2 = dist2;
                        mejorParam = param;
                    }
                }
            }

            if (mejorArista != null && mejorArista.pNodo0 != null && mejorArista.pNodo1 != null && mejorParam >= 0f && mejorParam <= 1f) {
                ppDestArista = mejorArista;
                pfDestParam = mejorParam;
                // The direction flag compares Angulo with the curve's tangent at the chosen
                // parameter.
                pbDestSentidoDefecto = EsSentidoDefecto(mejorArista, mejorParam, Angulo);
                resultado = 0;
            }
        }

        return resultado;
    }

    /// <summary>
    /// Uses the CBicho's position, sector and angle and the rail system of its scenario, with no
    /// edge filter.
    /// </summary>
    public static int RAILUT_PosBichoMundoARailes(CBicho pBicho, ref TRailArista ppDestArista, ref float pfDestParam, ref bool pbDestSentidoDefecto) {
        int resultado = 1;
        if (pBicho != null) {
            resultado = RAILUT_MundoARailes(pBicho.GetPos(), pBicho.GetSector(), pBicho.GetAngulo(), Globals.g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(pBicho.m_nEscenario), ref ppDestArista, ref pfDestParam, ref pbDestSentidoDefecto, TTipoTransformacion.TT_NORMAL, uint.MaxValue);
        }

        return resultado;
    }

    /// <summary>
    /// Evaluates the edge's curve at fParam and turns the tangent half a turn when bSentidoDefecto
    /// is false. It then locates the sector by starting from node 0's sector and searching toward
    /// the point, and takes z from that sector's height. The map comes from node 1's rail system,
    /// so pSistemaRailes only has to be non-null. If node 0 lies in a sector, the angle is written
    /// even when the point's sector is not found and 1 is returned.
    /// </summary>
    public static int RAILUT_RailesAMundo(TRailArista pArista, float fParam, bool bSentidoDefecto, CSistemaRailes pSistemaRailes, ref TVector3 pDestPos, ref TSector ppDestSector, ref TAngulo pDestAngulo) {
        int resultado = 1;
        TVector2 punto = default(TVector2);
        TVector2 tangente = default(TVector2);
        TAngulo angulo = default(TAngulo);
        CCurvaHermite curva = new CCurvaHermite();
        if (pArista != null && pSistemaRailes != null && pArista.pNodo0 != null && pArista.pNodo1 != null && curva.Init(1f) == 0) {
            CMapa mapa = Globals.g_pMundo.GetMapaSectoresById(pArista.pNodo1.pSistemaRailes.GetEscenario());
            RAILUT_DefineCurva(pArista, curva, 1f);
            curva.CalcPointByParam(fParam, ref punto, ref tangente);
            angulo.SetFromVector(tangente.x, tangente.y);
            if (!bSentidoDefecto) {
                angulo.SetSuma(angulo, TAngulo.c_180_Ang);
            }

            TSector sectorNodo = mapa.FindSector3D(pArista.pNodo0.vec3Pos);
            if (sectorNodo != null) {
                pDestAngulo = angulo;
                ppDestSector = mapa.FindSectorCercano(pArista.pNodo0.vec3Pos, punto, sectorNodo);
                if (ppDestSector != null) {
                    pDestPos.x = punto.x;
                    pDestPos.y = punto.y;
                    pDestPos.z = ppDestSector.GetAltura(punto.x, punto.y);
                    resultado = 0;
                }
            }
        }

        return resultado;
    }

    /// <summary>
    /// Finds a parameter step whose point lies fDist, measured as a straight line rather than along
    /// the curve, from the point at pParam. It moves toward 1 when bTInc is set and toward 0
    /// otherwise. On success pParam becomes the new parameter, which belongs to pNextArista when
    /// pbCambiaDeArista comes back true, and pfVarT holds the step used. pParam must lie within
    /// [0,1] and fDist and fMaxVarAngulo must be positive; otherwise nothing changes.
    /// </summary>
    public static void RAILUT_CalcNuevoParametro(TRailArista pArista, TRailArista pNextArista, bool bConexionANextPorNodo0DeNext, bool bTInc, float fDist, float fMaxVarAngulo, ref float pParam, ref bool pbCambiaDeArista, ref float pfVarT) {
        TVector2 puntoInicial = default(TVector2);
        TVector2 puntoActual = default(TVector2);
        CCurvaHermite curva = new CCurvaHermite();
        CCurvaHermite curvaSiguiente = new CCurvaHermite();
        if (pArista != null && pParam >= 0f && pParam <= 1f && fDist > 0f && fMaxVarAngulo > 0f && curva.Init(1f) == 0 && curvaSiguiente.Init(1f) == 0) {
            s_uNumIt = 0u;
            float variacionT = 0f;
            float dist2 = float.MaxValue;
            float incremento = 0f;
            float nuevoParam = 0f;
            bool sePasoAntes = false;
            bool llegoAlFinal = false;
            bool seguir = true;
            TAngulo angulo = default(TAngulo);
            // Comparing squared distances avoids a square root on every pass.
            float dist2Objetivo = fDist * fDist;
            RAILUT_DefineCurva(pArista, curva, 1f);
            curva.CalcPointByParam(pParam, ref puntoInicial);
            if (pNextArista != null) {
                RAILUT_DefineCurva(pNextArista, curvaSiguiente, 1f);
            }

            // The step grows by incremento while short of the target. An overshoot halves
            // incremento and backs off, and a shortfall right after an overshoot halves it again
            // before stepping forward. For a target reached at 0.25: 0.1 and 0.2 fall short, 0.3
            // overshoots, incremento becomes 0.05, and the next try is 0.25.
            incremento = 0.1f;
            variacionT = incremento;
            dist2 = float.MaxValue;
            nuevoParam = pParam;
            pbCambiaDeArista = false;
            seguir = true;
            sePasoAntes = false;
            llegoAlFinal = false;
            do {
                s_uNumIt++;
                nuevoParam = pParam + (bTInc ? variacionT : -variacionT);
                CalculaPuntoYAngulo(pArista, pNextArista, bConexionANextPorNodo0DeNext, curva, curvaSiguiente, ref nuevoParam, ref puntoActual, ref angulo, ref pbCambiaDeArista, ref llegoAlFinal);
                dist2 = GlobalMembers.Dist2Vector(puntoInicial, puntoActual);
                // Also accepts a point that is still short when the edge has ended with no next
                // edge, because later tries clamp to that same end point.
                if (Base.DENTRO_ENTORNOi(dist2, dist2Objetivo, 0.010000001f) || llegoAlFinal && dist2 < dist2Objetivo) {
                    pParam = nuevoParam;
                    pfVarT = variacionT;
                    seguir = false;
                } else {
                    if (dist2 > dist2Objetivo) {
                        incremento /= 2f;
                        variacionT -= incremento;
                        sePasoAntes = true;
                    } else {
                        if (sePasoAntes) {
                            incremento /= 2f;
                        }

                        variacionT += incremento;
                        sePasoAntes = false;
                    }
                }
            } while (seguir);
        }
    }

    /// <summary>
    /// Length of the edge's curve sampled at fResolucion. Returns float.MaxValue when the edge or
    /// either node is missing or fResolucion is not positive.
    /// </summary>
    public static float RAILUT_CalcLenArista(TRailArista pArista, float fResolucion) {
        CCurvaHermite curva = new CCurvaHermite();
        float longitud = float.MaxValue;
        if (pArista != null && pArista.pNodo0 != null && pArista.pNodo1 != null && fResolucion > 0f && curva.Init(1f) == 0) {
            RAILUT_DefineCurva(pArista, curva, 1f);
            longitud = curva.CalcLenCurva(fResolucion);
        }

        return longitud;
    }

    /// <summary>
    /// The curve runs from node 0's position to node 1's, with the edge's two control vectors as
    /// end tangents. Callers must already have checked that both nodes exist.
    /// </summary>
    public static void RAILUT_DefineCurva(TRailArista pArista, CCurvaHermite pDestCurva, float fDensidad = 1f) {
        if (pArista != null && pDestCurva != null) {
            if (pDestCurva.Init(fDensidad) == 0) {
                pDestCurva.DefineCurve(pArista.pNodo0.vec3Pos, pArista.pNodo1.vec3Pos, pArista.vec2VecControlR1, pArista.vec2VecControlR4);
            }
        }
    }

    public static uint RAILUT_GetUltimoNumIteraciones_CalcNuevoParametro() {
        return s_uNumIt;
    }

    /// <summary>
    /// A null node gives false, and a node with no outgoing edges gives true. The loop stops at the
    /// first edge that is not a maneuver edge.
    /// </summary>
    public static bool RAILUT_SonTodasLasAristasSalientesManiobrables(TRailNodo pNodo) {
        bool todas = false;
        if (pNodo != null) {
            todas = true;
            for (uint i = 0u; todas && i < pNodo.uNumAristasSalientes; i++) {
                todas = (pNodo.ppAristasSalientes[i]).EsDeManiobras();
            }
        }

        return todas;
    }

    /// <summary>
    /// Passes 0.01 to CalcDist2. pfParam receives the curve parameter of the nearest point.
    /// </summary>
    private static float CalcDist2AristaPunto(TRailArista pArista, TVector3 pPoint, ref float pfParam) {
        float dist2 = float.MaxValue;
        CCurvaHermite curva = new CCurvaHermite();
        if (pArista != null && pArista.pNodo0 != null && pArista.pNodo1 != null && curva.Init(1f) == 0) {
            TVector2 puntoCercano = default(TVector2);
            RAILUT_DefineCurva(pArista, curva, 1f);
            TVector2 punto = new TVector2(pPoint.x, pPoint.y);
            dist2 = curva.CalcDist2(punto, ref puntoCercano, ref pfParam, 0.01f);
        }

        return dist2;
    }

    /// <summary>
    /// True when Angulo is within 90 degrees of the tangent, and also true on invalid input. A
    /// tangent of 0 degrees with Angulo at 100 degrees gives false.
    /// </summary>
    private static bool EsSentidoDefecto(TRailArista pArista, float fParam, TAngulo Angulo) {
        bool sentidoDefecto = true;
        CCurvaHermite curva = new CCurvaHermite();
        if (pArista != null && pArista.pNodo0 != null && pArista.pNodo1 != null && curva.Init(1f) == 0) {
            TVector2 tangente = default(TVector2);
            TVector2 punto = default(TVector2);
            TAngulo anguloArista = default(TAngulo);
            TAngulo distancia = default(TAngulo);
            RAILUT_DefineCurva(pArista, curva, 1f);
            curva.CalcPointByParam(fParam, ref punto, ref tangente);
            anguloArista.SetFromVector(tangente.x, tangente.y);
            distancia = anguloArista.GetDistancia(Angulo);
            sentidoDefecto = !distancia.EsMayorQue(TAngulo.c_90_Ang);
        }

        return sentidoDefecto;
    }

    /// <summary>
    /// A parameter past either end moves onto pC1, with the overshoot converted through the two
    /// edges' fLen. For example, 1.2 on an edge of length 10 leading into an edge of length 20
    /// gives 0.2·10/20 = 0.1; that value is used as is when the next edge connects at its node 0,
    /// and as 0.9 otherwise. Without a next edge the parameter is clamped to 0 or 1 and the end
    /// flag is set.
    /// </summary>
    private static void CalculaPuntoYAngulo(TRailArista pArista, TRailArista pNextArista, bool bConexionANextPorNodo0DeNext, CCurvaHermite pC0, CCurvaHermite pC1, ref float pLambda, ref TVector2 pDestPoint, ref TAngulo pDestAngulo, ref bool pbCambiaDeArista, ref bool pbHaLlegadoAlFinalDeLaArista) {
        if (pArista != null && pC0 != null) {
            float exceso = 0f;
            TVector2 tangente = default(TVector2);
            if (pLambda > 1f || pLambda < 0f) {
                if (pNextArista != null) {
                    exceso = pLambda > 1f ? pLambda - 1f : -pLambda;
                    float paramSiguiente = pArista.fLen * exceso / pNextArista.fLen;
                    pLambda = bConexionANextPorNodo0DeNext ? paramSiguiente : 1f - paramSiguiente;
                    pC1.CalcPointByParam(pLambda, ref pDestPoint, ref tangente);
                    pDestAngulo.SetFromVector(tangente.x, tangente.y);
                    pbCambiaDeArista = true;
                    pbHaLlegadoAlFinalDeLaArista = false;
                } else {
                    pLambda = pLambda > 1f ? 1f : 0f;
                    pC0.CalcPointByParam(pLambda, ref pDestPoint, ref tangente);
                    pDestAngulo.SetFromVector(tangente.x, tangente.y);
                    pbCambiaDeArista = false;
                    pbHaLlegadoAlFinalDeLaArista = true;
                }
            } else {
                pC0.CalcPointByParam(pLambda, ref pDestPoint, ref tangente);
                pDestAngulo.SetFromVector(tangente.x, tangente.y);
                pbHaLlegadoAlFinalDeLaArista = false;
                pbCambiaDeArista = false;
            }
        }
    }

    /// <summary>
    /// TT_NORMAL accepts every edge and TT_SIN_MANIOBRABLES rejects maneuver edges.
    /// TT_CON_MANIOBRABLES_DE_UN_LAZO accepts a maneuver edge only when its uIdGrupo equals uLazo.
    /// Any value past the last type gives false.
    /// </summary>
    private static bool EsAristaValidaParaTipoDeTransformacion(TRailArista pArista, TTipoTransformacion TipoTransformacion, uint uLazo) {
        bool valida = false;
        if (pArista != null && TipoTransformacion < TTipoTransformacion.TT_CON_MANIOBRABLES_DE_UN_LAZO + 1) {
            switch (TipoTransformacion) {
                case TTipoTransformacion.TT_NORMAL:
                    valida = true;
                    break;
                case TTipoTransformacion.TT_SIN_MANIOBRABLES:
                    valida = !pArista.EsDeManiobras();
                    break;
                case TTipoTransformacion.TT_CON_MANIOBRABLES_DE_UN_LAZO:
                    valida = !pArista.EsDeManiobras() || pArista.uIdGrupo == uLazo;
                    break;
            }
        }

        return valida;
    }
}
