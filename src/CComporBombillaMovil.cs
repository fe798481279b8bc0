/*
 * Moves a light spot along a route made of Hermite curve segments read from configuration, and
 * turns it aside to chase a seen target. Init reads the settings, loads nodes and edges into a
 * temporary list, and chains the edges end to end into m_aSegmentosRuta. Attach creates the world
 * light object, and PostInit uses both to pick the start point, the acceleration and two points
 * where the speed mode changes. Each Run lowers the shared timer, runs the handler for the current
 * state, then turns the model's lamp node toward the lit spot. Messages set or clear the target
 * and switch or break the light, and Serialise saves every field in a fixed order.
 */
using System;
using Unity.Mathematics;
using UnityEngine;
public class CComporBombillaMovil : CCompor {
    /// <summary>
    /// Light radius used when the configuration has no RADIO_LUZ. RunSigueTarget also uses it as
    /// the distance beyond which a chased target is dropped.
    /// </summary>
    public const float RADIO_LUZ_DEFECTO = 64f;
    /// <summary>
    /// Number of ticks the light stays still after losing its target before it starts returning to
    /// the route; Run counts it down.
    /// </summary>
    public const uint TIEMPO_ESPERA_TRAS_PERDER_TARGET = 50U;
    /// <summary>
    /// Height above the owner's position where the lamp head sits. RunEfectoGrafico uses it both
    /// for the beam origin and in the tilt angle.
    /// </summary>
    public const float ALTURA_FOCO = 61.12f;
    /// <summary>
    /// uint.MaxValue is the sentinel this class uses, written out literally, for no segment index,
    /// no edge id and no node id.
    /// </summary>
    public const uint INVALID_PATH_EDGE_INDEX = uint.MaxValue;
    public const string AN2_GLOW_FOCO = "GLOWFOCO.AN2";
    public const float RADIO_GLOW_FOCO = 15f;
    public const float ALTURA_GLOW_FOCO = 25f;
    /// <summary>
    /// Floor applied to m_fVelocidadActual at the end of every GestionaCurva call, so the spot
    /// always moves along the route.
    /// </summary>
    public const float VEL_MINIMA_FOCO = 1f;
    /// <summary>
    /// States for the machine in Run. E_NULO has no handler, so until PostInit sets
    /// E_SIGUIENDO_RUTA only the graphic update runs.
    /// </summary>
    private const uint E_NULO = 0U;
    private const uint E_SIGUIENDO_RUTA = 1U;
    private const uint E_IR_HACIA_TARGET_VISTO_POR_VISTA = 2U;
    private const uint E_SIGUIENDO_TARGET = 3U;
    private const uint E_PARADO_TRAS_PERDER_TARGET = 4U;
    private const uint E_VOLVIENDO_A_RUTA = 5U;
    /// <summary>
    /// Route nodes, each with a position, an id and a visit counter that is used only while the
    /// edges are sorted.
    /// </summary>
    private TFocoNodo[] m_aNodos;
    /// <summary>
    /// Edges in route order after OrdenaListaAristasFoco. Each stored edge runs from n1 to n4, and
    /// the edge at index i+1 starts at the node where index i ends.
    /// </summary>
    private TFocoSegmentoRuta[] m_aSegmentosRuta;
    /// <summary>
    /// Two change points, each an edge id plus a forward curve parameter, where the speed mode
    /// switches. Point [0] is measured from the route start and [1] from its end. bUsado keeps a
    /// point from firing twice during one pass over its segment.
    /// </summary>
    private TAristaCambioTipoMovimiento[] m_aAristasCambioTipoMovimiento;
    /// <summary>
    /// Edges as Init read them, in no order. The sort looks edges up here and copies them into
    /// m_aSegmentosRuta; BorraListaTemporalAristas empties the list.
    /// </summary>
    private CLinkedListPtr<TFocoSegmentoRuta> m_ListaAristasSinOrdenar;
    /// <summary>
    /// Every walk over the edge list in this class runs on this single iterator. Each walk opens it
    /// and closes it with End before the next walk starts, so the walks run one after another and
    /// are never nested.
    /// </summary>
    private CLinkedListPtrIterator<TFocoSegmentoRuta> m_TFocoSegmentoRuta_Iter;
    private uint m_uEstado;
    /// <summary>
    /// Speed mode as a TTipoMovimiento value, checked in GestionaCurva: 0 holds full speed, 1 adds
    /// the acceleration each tick and 2 subtracts it.
    /// </summary>
    private uint m_uTipoMovimiento;
    private uint m_uTimer;
    /// <summary>
    /// Route point where the light last stood while following the route. RunVuelveRuta steers back
    /// to it, so the route resumes where it was left.
    /// </summary>
    private TVector3 m_posRetorno;
    private bool m_bPingPong;
    private bool m_bEsRompible;
    private bool m_bRota;
    private float m_fRadioLuz;
    /// <summary>
    /// Distance per tick handed to the curve when advancing. m_fVelocidad caps it, and
    /// m_fAceleracion, set in PostInit to m_fVelocidad / m_uTicksFrenada, is the per-tick change.
    /// </summary>
    private float m_fVelocidadActual;
    private float m_fVelocidad;
    private float m_fVelocidadZ;
    private float m_fAceleracion;
    private CFocoLogico m_pFoco;
    private CTargetVisto m_TargetVisto;
    private CCurvaHermite m_pCurvaHermite;
    private CCurvaHermite m_pNextCurvaHermite;
    private bool m_bHaySiguienteCurva;
    private uint m_uCurrSegmento;
    private uint m_uNextSegmento;
    /// <summary>
    /// Parameter from 0 to 1 on m_pCurvaHermite, measured in the direction of travel. When
    /// m_bIncremento is false the curve is built reversed.
    /// </summary>
    private float m_fCurrParam;
    /// <summary>
    /// True while moving toward higher segment indices.
    /// </summary>
    private bool m_bIncremento;
    /// <summary>
    /// m_fDestZ is the floor height under the current route point. m_fCurrZ is the height actually
    /// used, which approaches m_fDestZ by at most m_fVelocidadZ per tick.
    /// </summary>
    private float m_fDestZ;
    private float m_fCurrZ;
    private uint m_uNumNodos;
    private uint m_uNumSegmentosRuta;
    private uint m_uTicksFrenada;
    private float m_fLongTotal;
    private uint m_uUltimaAristaDeCambioModoUsada;
    private uint m_uAristaInicial;
    private float m_fLambdaInicial;
    private bool m_bDireccionInicialDefecto;
    /// <summary>
    /// Distance moved per tick in each of the three off-route states. Init loads these from the
    /// global parameters.
    /// </summary>
    private float m_fAvanceFocoIrAPorTargetVistoPorVista;
    private float m_fAvanceFocoSiguiendoTarget;
    private float m_fAvanceFocoVolviendoARuta;
    private CAnm2D m_pAnimadorGlow;
    private bool m_hasStoppedAnimation;
    /// <summary>
    /// The change-point array and the temporary list are created once here and reused by every
    /// Init; BorraVars only resets their flags.
    /// </summary>
    public CComporBombillaMovil() {
        this.m_TargetVisto = new CTargetVisto();
        this.m_aAristasCambioTipoMovimiento = Arrays.NewArray<TAristaCambioTipoMovimiento>(2);
        this.m_ListaAristasSinOrdenar = new CLinkedListPtr<TFocoSegmentoRuta>();
        this.m_TFocoSegmentoRuta_Iter = new CLinkedListPtrIterator<TFocoSegmentoRuta>();
    }
    /// <summary>
    /// Returns 0 on success and 1 on failure. Any previous setup is released and every field reset
    /// first, so Init can run again on the same object. Each step runs only while result is still
    /// 0, so the first missing required key stops the rest.
    /// </summary>
    public override int Init(CMsb pMsb) {
        int result = 0;
        this.End();
        this.BorraVars();
        // The three chase and return step sizes come from the global parameters, not from this
        // object's configuration.
        this.m_fAvanceFocoIrAPorTargetVistoPorVista = Globals.g_pParametrosGlobales.GetPorIndice_Float_AVANCE_FOCO_IR_A_POR_TARGET_VISTO_POR_VISTA;
        this.m_fAvanceFocoSiguiendoTarget = Globals.g_pParametrosGlobales.GetPorIndice_Float_AVANCE_FOCO_SIGUIENDO_TARGET;
        this.m_fAvanceFocoVolviendoARuta = Globals.g_pParametrosGlobales.GetPorIndice_Float_AVANCE_FOCO_VOLVIENDO_A_RUTA;
        if (result == 0) {
            CMsb cMsb = pMsb.FindKey("RADIO_LUZ");
            if (cMsb != null) {
                this.m_fRadioLuz = cMsb.GetFloat();
            }
            else {
                this.m_fRadioLuz = RADIO_LUZ_DEFECTO;
            }
        }
        if (result == 0) {
            CMsb cMsb2 = pMsb.FindKey("PINGPONG");
            if (cMsb2 != null) {
                this.m_bPingPong = cMsb2.GetBool();
            }
            else {
                this.m_bPingPong = true;
            }
        }
        // VELOCIDAD, VELOCIDADZ and NUM_TICKS_FRENADA are required. A default value is stored, but
        // a missing key still sets result to 1.
        if (result == 0) {
            CMsb cMsb3 = pMsb.FindKey("VELOCIDAD");
            if (cMsb3 != null) {
                this.m_fVelocidad = cMsb3.GetFloat();
            }
            else {
                this.m_fVelocidad = 0f;
            }
            if (cMsb3 == null) {
                result = 1;
            }
        }
        if (result == 0) {
            CMsb cMsb4 = pMsb.FindKey("VELOCIDADZ");
            if (cMsb4 != null) {
                this.m_fVelocidadZ = cMsb4.GetFloat();
            }
            else {
                this.m_fVelocidadZ = 0.5f;
            }
            if (cMsb4 == null) {
                result = 1;
            }
        }
        if (result == 0) {
            CMsb cMsb5 = pMsb.FindKey("NUM_TICKS_FRENADA");
            if (cMsb5 != null) {
                this.m_uTicksFrenada = (uint)cMsb5.GetInt();
            }
            else {
                this.m_uTicksFrenada = 0U;
            }
            if (cMsb5 == null) {
                result = 1;
            }
        }
        // KEYS holds the route description; without it Init fails.
        CMsb cMsb6 = null;
        if (result == 0) {
            cMsb6 = pMsb.FindKey("KEYS");
            result = ((cMsb6 == null) ? 1 : 0);
        }
        if (result == 0) {
            if (result == 0) {
                CMsb cMsb7 = cMsb6.FindKey("ARISTA_INICIAL");
                if (cMsb7 != null) {
                    this.m_uAristaInicial = (uint)cMsb7.GetInt();
                }
                else {
                    // With no start edge, PostInit begins at the first sorted segment, at
                    // parameter 0, moving forward.
                    this.m_uAristaInicial = uint.MaxValue;
                }
            }
            if (result == 0) {
                CMsb cMsb8 = cMsb6.FindKey("LAMBDA_INICIAL");
                if (cMsb8 != null) {
                    this.m_fLambdaInicial = cMsb8.GetFloat();
                }
                else {
                    this.m_fLambdaInicial = 0.5f;
                }
            }
            if (result == 0) {
                CMsb cMsb9 = cMsb6.FindKey("SENTIDO_INICIAL_DEFECTO");
                if (cMsb9 != null) {
                    this.m_bDireccionInicialDefecto = cMsb9.GetBool();
                }
                else {
                    this.m_bDireccionInicialDefecto = true;
                }
            }
            string escenario_Busca = cMsb6.FindKeyedStr("ESCENARIO", "");
            int idEscenarioMundoVisualByName = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(escenario_Busca);
            CMsb cMsb10 = cMsb6.FindKey("NODOS");
            cMsb6 = cMsb6.FindKey("ARISTAS");
            // The route is built only when the named scenario exists, NODOS and ARISTAS are both
            // present and the braking tick count is above zero. Otherwise no route is built and
            // this part still leaves result at 0. From here on cMsb6 holds ARISTAS.
            if (idEscenarioMundoVisualByName != -1 && cMsb10 != null && cMsb6 != null && this.m_uTicksFrenada > 0U) {
                uint numNodos = (uint)cMsb10.GetNumIndexed();
                uint numSegmentos = (uint)cMsb6.GetNumIndexed();
                // Storage is allocated only when both counts are nonzero. If either count is zero
                // the arrays stay null and the else branch below clears them.
                if (numSegmentos != 0U && numNodos != 0U) {
                    this.m_aNodos = Arrays.NewArray<TFocoNodo>(numNodos);
                    this.m_aSegmentosRuta = Arrays.NewArray<TFocoSegmentoRuta>(numSegmentos);
                    this.m_pCurvaHermite = new CCurvaHermite();
                    this.m_pNextCurvaHermite = new CCurvaHermite();
                }
                if (this.m_aNodos != null && this.m_aSegmentosRuta != null && this.m_pCurvaHermite != null && this.m_pNextCurvaHermite != null) {
                    this.m_uNumNodos = numNodos;
                    this.m_uNumSegmentosRuta = numSegmentos;
                    // Nodes keep their configuration order. A node without ID gets the default 0
                    // passed to FindKeyedInt.
                    for (uint i = 0U; i < this.m_uNumNodos; i += 1U) {
                        cMsb10.GetByIndex((int)i).FindKeyedVector3("POS", ref this.m_aNodos[(int)i].v3Pos);
                        this.m_aNodos[(int)i].uId = (uint)cMsb10.GetByIndex((int)i).FindKeyedInt("ID", 0);
                    }
                    // Each edge names its end nodes by id, and FindNodoPathById resolves them. An
                    // unknown node id or a failed list insert sets result to 1, which ends the
                    // loop.
                    for (uint i = 0U; result == 0 && i < this.m_uNumSegmentosRuta; i += 1U) {
                        TFocoSegmentoRuta tFocoSegmentoRuta = new TFocoSegmentoRuta();
                        if (tFocoSegmentoRuta != null) {
                            tFocoSegmentoRuta.uId1 = (uint)cMsb6.GetByIndex((int)i).FindKeyedInt("NODO0", 0);
                            tFocoSegmentoRuta.uId4 = (uint)cMsb6.GetByIndex((int)i).FindKeyedInt("NODO1", 0);
                            cMsb6.GetByIndex((int)i).FindKeyedVector2("R1", ref tFocoSegmentoRuta.r1);
                            cMsb6.GetByIndex((int)i).FindKeyedVector2("R4", ref tFocoSegmentoRuta.r4);
                            tFocoSegmentoRuta.uId = (uint)cMsb6.GetByIndex((int)i).FindKeyedInt("ID", 0);
                            tFocoSegmentoRuta.n1 = this.FindNodoPathById(tFocoSegmentoRuta.uId1);
                            tFocoSegmentoRuta.n4 = this.FindNodoPathById(tFocoSegmentoRuta.uId4);
                            if (tFocoSegmentoRuta.n1 == null || tFocoSegmentoRuta.n4 == null) {
                                result = 1;
                            }
                            else if (!this.m_ListaAristasSinOrdenar.Inserta(tFocoSegmentoRuta)) {
                                result = 1;
                            }
                        }
                        else {
                            result = 1;
                        }
                    }
                    if (result == 0) {
                        // Both curve objects must initialise. The total length is computed only
                        // when OrdenaListaAristasFoco returns 0, and it is measured over the
                        // sorted segments.
                        if (this.m_pCurvaHermite != null && this.m_pNextCurvaHermite != null && this.m_pCurvaHermite.Init(1f) == 0 && this.m_pNextCurvaHermite.Init(1f) == 0) {
                            if (this.OrdenaListaAristasFoco() == 0) {
                                this.m_fLongTotal = this.CalculaSumaTotalLongCurvas();
                                result = 0;
                            }
                        }
                        else {
                            result = 1;
                        }
                    }
                }
                else {
                    this.m_aNodos = null;
                    this.m_aSegmentosRuta = null;
                    this.m_pCurvaHermite = null;
                    this.m_pNextCurvaHermite = null;
                }
            }
        }
        if (result == 0) {
            this.m_bEsRompible = pMsb.FindKeyedBool("ROMPIBLE", false);
        }
        // base.Init runs only on success. On failure the temporary edge list is emptied, so no
        // partly read edges remain in it.
        if (result == 0) {
            result = base.Init(pMsb);
        }
        else {
            this.BorraListaTemporalAristas();
        }
        return result;
    }
    /// <summary>
    /// Does nothing unless IsOk reports the component as set up. It then releases the route data
    /// and the edge list, ends the base, and has the world destroy the light object created in
    /// Attach.
    /// </summary>
    public override void End() {
        if (this.IsOk()) {
            this.LiberaVars();
            base.End();
            if (this.m_pFoco != null) {
                Globals.g_pMundo.DestruirFoco(this.m_pFoco);
            }
        }
    }
    public override void Run() {
        // The timer is lowered before dispatch. A timer set to 50 during one tick therefore reads
        // 0 inside RunParadoTrasPerderTarget exactly 50 ticks later.
        if (this.m_uTimer != 0U) {
            this.m_uTimer -= 1U;
        }
        switch (this.m_uEstado) {
            case E_SIGUIENDO_RUTA: {
                this.RunSigueRuta();
                break;
            }
            case E_IR_HACIA_TARGET_VISTO_POR_VISTA: {
                this.RunIrHaciaTargetVistoPorVista();
                break;
            }
            case E_SIGUIENDO_TARGET: {
                this.RunSigueTarget();
                break;
            }
            case E_PARADO_TRAS_PERDER_TARGET: {
                this.RunParadoTrasPerderTarget();
                break;
            }
            case E_VOLVIENDO_A_RUTA: {
                this.RunVuelveRuta();
                break;
            }
        }
        // The lamp is re-aimed in every state, including E_NULO.
        this.RunEfectoGrafico();
    }
    public override void RecibeMensaje(int iMsg, object uParam) {
        TMensaje tMensaje = (TMensaje)iMsg;
        switch (tMensaje) {
            // Both impact messages break a breakable lamp only once. m_bRota stays true, the light
            // goes off and the glow animator is dropped, and from then on the on and off messages
            // are ignored.
            case TMensaje.MSG_ERES_IMPACTADO: {
                if (this.m_bEsRompible && !this.m_bRota) {
                    this.m_bRota = true;
                    this.m_pFoco.SetIluminando(false);
                    this.m_pAnimadorGlow = null;
                    return;
                }
                break;
            }
            case TMensaje.MSG_SIGUE_A_TARGETVISTO: {
                if (uParam != null) {
                    CTargetVisto cTargetVisto = (CTargetVisto)uParam;
                    // The target is copied only when it is assigned and passes the same side and
                    // invisibility test that every state handler repeats; otherwise the stored
                    // target is cleared. A null parameter leaves it untouched.
                    if (cTargetVisto.Asignado() && (this.m_pBicho.GetTipoBando() == 0U || !Globals.g_pJuego.IsInvisiblePorAlemanes())) {
                        this.m_TargetVisto.Asigna(cTargetVisto);
                        return;
                    }
                    this.m_TargetVisto.Clear();
                    return;
                }
                break;
            }
            default:
                switch (tMensaje) {
                    case TMensaje.MSG_ENCIENDETE: {
                        if (!this.m_bRota) {
                            this.m_pFoco.SetIluminando(true);
                            this.CreaGlow();
                            return;
                        }
                        break;
                    }
                    case TMensaje.MSG_APAGATE: {
                        if (!this.m_bRota) {
                            this.m_pFoco.SetIluminando(false);
                            this.m_pAnimadorGlow = null;
                            return;
                        }
                        break;
                    }
                    case TMensaje.MSG_TE_METO_UN_CHINAZO: {
                        if (this.m_bEsRompible && !this.m_bRota) {
                            this.m_bRota = true;
                            this.m_pFoco.SetIluminando(false);
                            this.m_pAnimadorGlow = null;
                            return;
                        }
                        break;
                    }
                    // Only the target is cleared here. The state handlers react on the next Run;
                    // for example, a chasing state then moves to E_PARADO_TRAS_PERDER_TARGET.
                    case TMensaje.MSG_DEJA_DE_SEGUIR: {
                        this.m_TargetVisto.Clear();
                        break;
                    }
                }
                break;
        }
    }
    /// <summary>
    /// Returns 1 when the base attach fails or the world cannot create the light object. PostInit,
    /// the message handler and the state handlers all dereference m_pFoco, so this must succeed
    /// first.
    /// </summary>
    public override int Attach(CBicho pBicho) {
        int result = 0;
        if (result == 0) {
            result = base.Attach(pBicho);
        }
        if (result == 0) {
            this.m_pFoco = Globals.g_pMundo.CrearFoco(this.m_pBicho.GetToken(), true);
            result = ((this.m_pFoco != null) ? 0 : 1);
        }
        // Shadow casting on the owner's model is turned off even when the attach failed.
        if (pBicho != null && pBicho.GetAbiInstance() != null) {
            pBicho.GetAbiInstance().SetDisableShadowCasting(true, false);
        }
        return result;
    }
    /// <summary>
    /// Only the owner reference is dropped; the light object remains until End destroys it.
    /// </summary>
    public override void Detach() {
        this.m_pBicho = null;
    }
    /// <summary>
    /// State becomes E_NULO and the speed mode becomes 1, so route movement starts at
    /// VEL_MINIMA_FOCO and accelerates. uint.MaxValue marks the segment indices as unset. The
    /// start-edge settings are not touched here; Init rewrites them.
    /// </summary>
    public void BorraVars() {
        this.m_uEstado = E_NULO;
        this.m_uTipoMovimiento = 1U;
        this.m_uTimer = 0U;
        this.m_posRetorno = TVector3.Zero;
        this.m_bEsRompible = false;
        this.m_bPingPong = false;
        this.m_bRota = false;
        this.m_pFoco = null;
        this.m_fRadioLuz = 0f;
        this.m_fVelocidadActual = 0f;
        this.m_fVelocidad = 0f;
        this.m_fVelocidadZ = 0f;
        this.m_fAceleracion = 0f;
        this.m_TargetVisto.Clear();
        this.m_pCurvaHermite = null;
        this.m_pNextCurvaHermite = null;
        this.m_bHaySiguienteCurva = false;
        this.m_uCurrSegmento = uint.MaxValue;
        this.m_uNextSegmento = uint.MaxValue;
        this.m_fCurrParam = 0f;
        this.m_bIncremento = true;
        this.m_fDestZ = 0f;
        this.m_fCurrZ = 0f;
        this.m_uNumNodos = 0U;
        this.m_aNodos = null;
        this.m_uNumSegmentosRuta = 0U;
        this.m_aSegmentosRuta = null;
        this.m_uTicksFrenada = 0U;
        this.m_fLongTotal = 0f;
        this.m_aAristasCambioTipoMovimiento[0].bUsado = false;
        this.m_aAristasCambioTipoMovimiento[1].bUsado = false;
        this.m_fAvanceFocoIrAPorTargetVistoPorVista = 0f;
        this.m_fAvanceFocoSiguiendoTarget = 0f;
        this.m_fAvanceFocoVolviendoARuta = 0f;
        this.m_pAnimadorGlow = null;
    }
    /// <summary>
    /// Drops the route arrays, the curves and the glow animator, and empties the temporary edge
    /// list.
    /// </summary>
    public void LiberaVars() {
        this.m_aNodos = null;
        this.m_aSegmentosRuta = null;
        this.m_pCurvaHermite = null;
        this.m_pNextCurvaHermite = null;
        this.m_pAnimadorGlow = null;
        this.BorraListaTemporalAristas();
    }
    /// <summary>
    /// Needs a light object from Attach and a route from Init. It places the light at its start
    /// point, enters route following, and computes the change points.
    /// </summary>
    public override void PostInit() {
        TVector3 posInicial = default(TVector3);
        TVector2 puntoCurva = default(TVector2);
        this.m_uCurrSegmento = uint.MaxValue;
        // The ids searched here belong to the sorted copies, so the search follows route order;
        // the first segment whose id equals ARISTA_INICIAL wins.
        for (uint i = 0U; this.m_uCurrSegmento == uint.MaxValue && i < this.m_uNumSegmentosRuta; i += 1U) {
            if (this.m_aSegmentosRuta[(int)i].uId == this.m_uAristaInicial) {
                this.m_uCurrSegmento = i;
            }
        }
        if (this.m_uCurrSegmento == uint.MaxValue) {
            this.m_uCurrSegmento = 0U;
            this.m_fCurrParam = 0f;
            this.m_bIncremento = true;
        }
        else {
            // When moving backward the curve is built reversed, so the parameter is measured from
            // the other end. For example, lambda 0.3 with the default direction off gives 0.7 on
            // the reversed curve, the same point as 0.3 forward.
            this.m_fCurrParam = (this.m_bDireccionInicialDefecto ? this.m_fLambdaInicial : (1f - this.m_fLambdaInicial));
            this.m_bIncremento = this.m_bDireccionInicialDefecto;
        }
        // Passing false keeps m_uCurrSegmento as chosen and only builds the current and next
        // curves.
        this.CalculaNuevaCurva(false);
        if (this.m_pCurvaHermite != null) {
            this.m_pCurvaHermite.CalcPointByParam(this.m_fCurrParam, ref puntoCurva);
            // The start height is the floor height of the sector under the curve point. If no
            // sector is found, the start position stays the zero vector.
            TSector tSector = this.m_pBicho.GetSector().GetMapa().FindSector(puntoCurva);
            if (tSector != null) {
                posInicial = new TVector3(puntoCurva.x, puntoCurva.y, tSector.GetAltura(puntoCurva));
            }
            this.m_posRetorno = posInicial;
            this.m_pFoco.SetDuenio(this.m_pBicho);
            this.m_pFoco.SetDatos(this.m_pBicho.m_nEscenario, this.m_pBicho.GetPos(), posInicial, this.m_fRadioLuz);
            this.m_pFoco.SetIluminando(true);
            this.m_pBicho.GetFlagsCursor().Set(2U);
            // The state leaves E_NULO only when a curve exists.
            this.m_uEstado = E_SIGUIENDO_RUTA;
        }
        // Worked through: the fDist formula is (N+1)·(a·N/2), which equals (N+1)·v/2. With speed 4
        // and 10 braking ticks, a is 0.4 and fDist is 11·2 = 22.
        this.m_fAceleracion = this.m_fVelocidad / this.m_uTicksFrenada;
        float fDist = (this.m_uTicksFrenada + 1U) * (0f + this.m_fAceleracion * this.m_uTicksFrenada / 2f);
        // The change points sit fDist from each end when that fits within half the route.
        // Otherwise they move to one unit short of the midpoint, and a route of total length 2 or
        // less gets none.
        if (this.m_fLongTotal / 2f > fDist) {
            this.FillAristaCambioTipoMovimiento(fDist, true, this.m_aAristasCambioTipoMovimiento[0]);
            this.FillAristaCambioTipoMovimiento(fDist, false, this.m_aAristasCambioTipoMovimiento[1]);
        }
        else {
            fDist = this.m_fLongTotal / 2f - 1f;
            if (fDist > 0f) {
                this.FillAristaCambioTipoMovimiento(fDist, true, this.m_aAristasCambioTipoMovimiento[0]);
                this.FillAristaCambioTipoMovimiento(fDist, false, this.m_aAristasCambioTipoMovimiento[1]);
            }
        }
        this.CreaGlow();
    }
    /// <summary>
    /// After a load, each segment's node references are relinked by looking up its stored node ids
    /// in m_aNodos, because the route code dereferences n1 and n4.
    /// </summary>
    public override void PostCarga() {
        for (uint i = 0U; i < this.m_uNumSegmentosRuta; i += 1U) {
            this.m_aSegmentosRuta[(int)i].n1 = this.FindNodoPathById(this.m_aSegmentosRuta[(int)i].uId1);
            this.m_aSegmentosRuta[(int)i].n4 = this.FindNodoPathById(this.m_aSegmentosRuta[(int)i].uId4);
        }
    }
    private void RunSigueRuta() {
        TVector3 posRuta = default(TVector3);
        TVector2 puntoCurva = default(TVector2);
        // The position comes from the parameter before this tick's advance, so the light shows the
        // point reached at the end of the previous tick.
        this.m_pCurvaHermite.CalcPointByParam(this.m_fCurrParam, ref puntoCurva);
        TSector tSector = this.m_pBicho.GetSector().GetMapa().FindSector(puntoCurva);
        if (tSector != null) {
            posRuta = new TVector3(puntoCurva.x, puntoCurva.y, tSector.GetAltura(puntoCurva));
            this.m_fDestZ = posRuta.z;
            // The difference is measured from the light's current target height. It snaps when
            // within one step; otherwise it moves one step toward the destination. For example,
            // destination 10, current 8 and step 0.5 raise m_fCurrZ by 0.5.
            float difZ = this.m_fDestZ - this.m_pFoco.GetPosTarget().z;
            if (Math.Abs(difZ) <= this.m_fVelocidadZ) {
                this.m_fCurrZ = this.m_fDestZ;
            }
            else {
                this.m_fCurrZ += ((difZ >= 0f) ? this.m_fVelocidadZ : (-this.m_fVelocidadZ));
            }
            posRuta.z = this.m_fCurrZ;
            this.m_pFoco.SetPosTarget(posRuta);
        }
        // Recorded every tick, so the return point is always the last route point shown.
        this.m_posRetorno = posRuta;
        this.GestionaCurva();
        // A valid target ends route following. If TestVeoTarget sees it, the light follows it;
        // otherwise the light heads toward it. The route parameter is not advanced while away,
        // because GestionaCurva runs only in this state.
        if (this.m_TargetVisto.Asignado() && (this.m_pBicho.GetTipoBando() == 0U || !Globals.g_pJuego.IsInvisiblePorAlemanes())) {
            if (this.m_pFoco.TestVeoTarget(this.m_TargetVisto)) {
                this.m_uEstado = E_SIGUIENDO_TARGET;
                return;
            }
            this.m_uEstado = E_IR_HACIA_TARGET_VISTO_POR_VISTA;
        }
    }
    /// <summary>
    /// Moves straight toward the target in steps of the global step size. The move happens only
    /// when dist is larger than the step, so AvanzaFoco never snaps here and the light stops within
    /// one step of the target. The state switches to following once TestVeoTarget succeeds, or
    /// starts the wait once the target is no longer valid.
    /// </summary>
    private void RunIrHaciaTargetVistoPorVista() {
        TVector3 posFoco = default(TVector3);
        TVector3 posDest = default(TVector3);
        TVector3 distYDir = default(TVector3);
        if (this.m_TargetVisto.Asignado() && (this.m_pBicho.GetTipoBando() == 0U || !Globals.g_pJuego.IsInvisiblePorAlemanes())) {
            float dist = 0f;
            this.CalculaDatos(ref posFoco, ref posDest, ref distYDir, ref dist);
            if (dist > this.m_fAvanceFocoIrAPorTargetVistoPorVista) {
                // Normalising and scaling turn the difference into a step: a difference of
                // (30,40,0) with step 5 becomes (3,4,0).
                GlobalMembers.NormalizeVector(ref distYDir);
                GlobalMembers.ScaleVector(ref distYDir, distYDir, this.m_fAvanceFocoIrAPorTargetVistoPorVista);
                this.AvanzaFoco(dist, posFoco, posDest, distYDir, this.m_fAvanceFocoIrAPorTargetVistoPorVista);
            }
            if (this.m_pFoco.TestVeoTarget(this.m_TargetVisto)) {
                this.m_uEstado = E_SIGUIENDO_TARGET;
                return;
            }
        }
        else {
            this.m_uTimer = TIEMPO_ESPERA_TRAS_PERDER_TARGET;
            this.m_uEstado = E_PARADO_TRAS_PERDER_TARGET;
        }
    }
    /// <summary>
    /// Chases with the following step size and makes no sight test. Losing validity starts the
    /// timed wait.
    /// </summary>
    private void RunSigueTarget() {
        if (this.m_TargetVisto.Asignado() && (this.m_pBicho.GetTipoBando() == 0U || !Globals.g_pJuego.IsInvisiblePorAlemanes())) {
            TVector3 posFoco = default(TVector3);
            TVector3 posDest = default(TVector3);
            TVector3 distYDir = default(TVector3);
            float dist = 0f;
            this.CalculaDatos(ref posFoco, ref posDest, ref distYDir, ref dist);
            if (dist > this.m_fAvanceFocoSiguiendoTarget) {
                GlobalMembers.NormalizeVector(ref distYDir);
                GlobalMembers.ScaleVector(ref distYDir, distYDir, this.m_fAvanceFocoSiguiendoTarget);
                this.AvanzaFoco(dist, posFoco, posDest, distYDir, this.m_fAvanceFocoSiguiendoTarget);
                // dist is measured before this step. A target more than 64 away is dropped, and on
                // the next tick the unassigned target sends the state to the wait. The check only
                // runs when dist exceeds the step.
                if (dist > RADIO_LUZ_DEFECTO) {
                    this.m_TargetVisto.Clear();
                    return;
                }
            }
        }
        else {
            this.m_uTimer = TIEMPO_ESPERA_TRAS_PERDER_TARGET;
            this.m_uEstado = E_PARADO_TRAS_PERDER_TARGET;
        }
    }
    /// <summary>
    /// The light does not move while waiting. The target test runs before the timer test, so if the
    /// wait expires in the same tick the state becomes returning anyway, and the returning handler
    /// checks the target again on the next tick.
    /// </summary>
    private void RunParadoTrasPerderTarget() {
        if (this.m_TargetVisto.Asignado() && (this.m_pBicho.GetTipoBando() == 0U || !Globals.g_pJuego.IsInvisiblePorAlemanes())) {
            if (this.m_pFoco.TestVeoTarget(this.m_TargetVisto)) {
                this.m_uEstado = E_SIGUIENDO_TARGET;
            }
            else {
                this.m_uEstado = E_IR_HACIA_TARGET_VISTO_POR_VISTA;
            }
        }
        if (this.m_uTimer == 0U) {
            this.m_uEstado = E_VOLVIENDO_A_RUTA;
        }
    }
    private void RunVuelveRuta() {
        // A valid target takes precedence over returning to the route.
        if (this.m_TargetVisto.Asignado() && (this.m_pBicho.GetTipoBando() == 0U || !Globals.g_pJuego.IsInvisiblePorAlemanes())) {
            if (this.m_pFoco.TestVeoTarget(this.m_TargetVisto)) {
                this.m_uEstado = E_SIGUIENDO_TARGET;
                return;
            }
            this.m_uEstado = E_IR_HACIA_TARGET_VISTO_POR_VISTA;
            return;
        }
        else {
            bool llegado = true;
            TVector3 posFoco = default(TVector3);
            TVector3 posDest = default(TVector3);
            TVector3 distYDir = default(TVector3);
            float dist = 0f;
            this.CalculaDatosRetorno(ref posFoco, ref posDest, ref distYDir, ref dist);
            // Arrival is reported by AvanzaFoco when the remaining distance fits in one step. At
            // zero distance llegado stays true and the route resumes at once.
            if (dist > 0f) {
                GlobalMembers.NormalizeVector(ref distYDir);
                GlobalMembers.ScaleVector(ref distYDir, distYDir, this.m_fAvanceFocoVolviendoARuta);
                // With step 3 and 2 left, AvanzaFoco snaps onto m_posRetorno and returns true.
                // With 5 left, it moves 3 and the state stays returning.
                llegado = this.AvanzaFoco(dist, posFoco, posDest, distYDir, this.m_fAvanceFocoVolviendoARuta);
            }
            if (llegado) {
                this.m_uEstado = E_SIGUIENDO_RUTA;
                return;
            }
            return;
        }
    }
    /// <summary>
    /// Aims the lamp node from the lamp head toward the lit spot, lowered by the light radius, and
    /// places the glow at the lamp head. Both the light object and an owner are required.
    /// </summary>
    private void RunEfectoGrafico() {
        if (this.m_pFoco != null && this.m_pBicho != null) {
            TVector3 pos = this.m_pBicho.GetPos();
            pos.z += ALTURA_FOCO;
            TVector3 posTarget = this.m_pFoco.GetPosTarget();
            posTarget.z -= this.m_pFoco.GetRadio();
            TVector3 dirFoco = default(TVector3);
            GlobalMembers.SubVector(ref dirFoco, posTarget, pos);
            AbiInstance abiInstance = this.m_pBicho.GetAbiInstance();
            if (abiInstance != null) {
                // 57.29578 converts radians to degrees. A direction of (0,10) gives atan2(0,10) =
                // 0, so the z rotation below is -90; a direction of (10,0) gives 90, so it is 0.
                float giro = math.atan2(dirFoco.x, dirFoco.y) * 57.29578f;
                // The tilt uses the fixed lamp height over the horizontal distance. A distance of
                // 61.12 gives 45 degrees, and a distance of 0 divides to infinity, which atan
                // turns into 90 degrees.
                float inclinacion = math.atan(ALTURA_FOCO / GlobalMembers.ModVectorXY(dirFoco)) * 57.29578f;
                Quaternion rotGiro = Quaternion.Euler(0f, 0f, giro - 90f);
                Quaternion rotInclinacion = Quaternion.Euler(0f, -inclinacion, 0f);
                // The yaw is applied first in the product, then the tilt about the local y axis;
                // the result goes to node 2 of the owner's model.
                abiInstance.SetLocalNodeRotation(2, rotGiro * rotInclinacion);
            }
            this.m_pFoco.SetPosGlow(pos);
        }
    }
    /// <summary>
    /// The destination is the target creature's position when EsBicho is true, otherwise the
    /// dummy's position. dist is the full 3D length of the difference.
    /// </summary>
    private void CalculaDatos(ref TVector3 _posFoco, ref TVector3 _posDest, ref TVector3 _vDistYDir, ref float _fDist) {
        _posFoco = this.m_pFoco.GetPosTarget();
        _posDest = (this.m_TargetVisto.EsBicho() ? this.m_TargetVisto.GetBicho().GetPos() : this.m_TargetVisto.GetDummy().GetPos());
        GlobalMembers.SubVector(ref _vDistYDir, _posDest, _posFoco);
        _fDist = GlobalMembers.ModVector(_vDistYDir);
    }
    /// <summary>
    /// Same outputs as CalculaDatos, with the recorded return point as the destination.
    /// </summary>
    private void CalculaDatosRetorno(ref TVector3 _posFoco, ref TVector3 _posDest, ref TVector3 _vDistYDir, ref float _fDist) {
        _posFoco = this.m_pFoco.GetPosTarget();
        _posDest = this.m_posRetorno;
        GlobalMembers.SubVector(ref _vDistYDir, _posDest, _posFoco);
        _fDist = GlobalMembers.ModVector(_vDistYDir);
    }
    /// <summary>
    /// Returns true only when the remaining distance fits within one step; the position then snaps
    /// exactly onto the destination. Without a light object it does nothing and returns false.
    /// </summary>
    private bool AvanzaFoco(float _fDist, TVector3 _posFoco, TVector3 _posDest, TVector3 _vInc, float _fMaxAvance) {
        bool result = false;
        if (this.m_pFoco != null) {
            TVector3 nuevaPos = default(TVector3);
            GlobalMembers.AddVector(ref nuevaPos, _posFoco, _vInc);
            if (_fDist <= _fMaxAvance) {
                nuevaPos = _posDest;
                result = true;
            }
            this.m_pFoco.SetPosTarget(nuevaPos);
        }
        return result;
    }
    /// <summary>
    /// Optionally moves to the next segment in the direction of travel, then defines
    /// m_pCurvaHermite for the current segment and m_pNextCurvaHermite for the following one.
    /// Curves are built in travel direction.
    /// </summary>
    private void CalculaNuevaCurva(bool bCambiaSegActual = true) {
        TVector3 nodoIni = default(TVector3);
        TVector3 nodoFin = default(TVector3);
        TVector2 tangenteIni = default(TVector2);
        TVector2 tangenteFin = default(TVector2);
        if (bCambiaSegActual) {
            // Resetting both flags at each segment change lets each change point fire at most once
            // per pass over its segment.
            this.m_aAristasCambioTipoMovimiento[0].bUsado = false;
            this.m_aAristasCambioTipoMovimiento[1].bUsado = false;
            if (this.m_uCurrSegmento == uint.MaxValue) {
                this.m_uCurrSegmento = 0U;
            }
            else if (this.m_bIncremento) {
                // At the route end, for example index 2 of 3 moving forward: with ping-pong the
                // direction flips and the index stays 2, so the same segment is rebuilt reversed.
                // Without it the index wraps to 0. Both cases switch the mode to accelerating.
                if (this.m_uCurrSegmento >= this.m_uNumSegmentosRuta - 1U) {
                    this.m_uTipoMovimiento = 1U;
                    if (this.m_bPingPong) {
                        this.m_bIncremento = false;
                    }
                    else {
                        this.m_uCurrSegmento = 0U;
                    }
                }
                else {
                    this.m_uCurrSegmento += 1U;
                }
            }
            else if (this.m_uCurrSegmento == 0U) {
                this.m_uTipoMovimiento = 1U;
                if (this.m_bPingPong) {
                    this.m_bIncremento = true;
                }
                else {
                    this.m_uCurrSegmento = this.m_uNumSegmentosRuta - 1U;
                }
            }
            else {
                this.m_uCurrSegmento -= 1U;
            }
        }
        if (this.m_bIncremento) {
            // A next curve exists unless the current segment is the last one in the direction of
            // travel. When none exists, m_uNextSegmento keeps its old value.
            this.m_bHaySiguienteCurva = (this.m_uCurrSegmento != this.m_uNumSegmentosRuta - 1U);
        }
        else {
            this.m_bHaySiguienteCurva = (this.m_uCurrSegmento != 0U);
        }
        if (this.m_bHaySiguienteCurva) {
            this.m_uNextSegmento = (this.m_bIncremento ? (this.m_uCurrSegmento + 1U) : (this.m_uCurrSegmento - 1U));
        }
        if (this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].n1 != null && this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].n4 != null) {
            if (this.m_bIncremento) {
                nodoIni = this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].n1.v3Pos;
                nodoFin = this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].n4.v3Pos;
                tangenteIni = this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].r1;
                tangenteFin = this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].r4;
            }
            else {
                nodoIni = this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].n4.v3Pos;
                nodoFin = this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].n1.v3Pos;
                // A reversed curve swaps the end nodes and swaps and negates the tangents, which
                // traces the same path backward.
                tangenteIni = new TVector2(-this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].r4.x, -this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].r4.y);
                tangenteFin = new TVector2(-this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].r1.x, -this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].r1.y);
            }
            this.m_pCurvaHermite.DefineCurve(nodoIni, nodoFin, tangenteIni, tangenteFin);
        }
        if (this.m_bHaySiguienteCurva && this.m_aSegmentosRuta[(int)this.m_uNextSegmento].n1 != null && this.m_aSegmentosRuta[(int)this.m_uNextSegmento].n4 != null) {
            if (this.m_bIncremento) {
                nodoIni = this.m_aSegmentosRuta[(int)this.m_uNextSegmento].n1.v3Pos;
                nodoFin = this.m_aSegmentosRuta[(int)this.m_uNextSegmento].n4.v3Pos;
                tangenteIni = this.m_aSegmentosRuta[(int)this.m_uNextSegmento].r1;
                tangenteFin = this.m_aSegmentosRuta[(int)this.m_uNextSegmento].r4;
            }
            else {
                nodoIni = this.m_aSegmentosRuta[(int)this.m_uNextSegmento].n4.v3Pos;
                nodoFin = this.m_aSegmentosRuta[(int)this.m_uNextSegmento].n1.v3Pos;
                tangenteIni = new TVector2(-this.m_aSegmentosRuta[(int)this.m_uNextSegmento].r4.x, -this.m_aSegmentosRuta[(int)this.m_uNextSegmento].r4.y);
                tangenteFin = new TVector2(-this.m_aSegmentosRuta[(int)this.m_uNextSegmento].r1.x, -this.m_aSegmentosRuta[(int)this.m_uNextSegmento].r1.y);
            }
            this.m_pNextCurvaHermite.DefineCurve(nodoIni, nodoFin, tangenteIni, tangenteFin);
        }
    }
    /// <summary>
    /// Finds the edge and forward parameter lying fDist along the route, walking forward from
    /// segment 0 or backward from the last segment. Returns 0 when found and 1 otherwise; pDest is
    /// written only on success.
    /// </summary>
    private int FillAristaCambioTipoMovimiento(float fDist, bool bSentidoDefectoCurvaGlobal, TAristaCambioTipoMovimiento pDest) {
        float longAcumulada = 0f;
        CCurvaHermite curvaHermite = new CCurvaHermite();
        TVector2 nodoIni = default(TVector2);
        TVector2 nodoFin = default(TVector2);
        TVector2 tangenteIni = default(TVector2);
        TVector2 tangenteFin = default(TVector2);
        int result = 1;
        if (pDest != null && curvaHermite.Init(1f) == 0) {
            uint iSegmento = bSentidoDefectoCurvaGlobal ? 0U : (this.m_uNumSegmentosRuta - 1U);
            // Going backward, the walk stops once the index reaches 0.
            while ((bSentidoDefectoCurvaGlobal ? (iSegmento < this.m_uNumSegmentosRuta) : (iSegmento != 0U)) && result == 1) {
                if (this.m_aSegmentosRuta[(int)iSegmento].n1 != null && this.m_aSegmentosRuta[(int)iSegmento].n4 != null) {
                    if (bSentidoDefectoCurvaGlobal) {
                        nodoIni = new TVector2(this.m_aSegmentosRuta[(int)iSegmento].n1.v3Pos.x, this.m_aSegmentosRuta[(int)iSegmento].n1.v3Pos.y);
                        nodoFin = new TVector2(this.m_aSegmentosRuta[(int)iSegmento].n4.v3Pos.x, this.m_aSegmentosRuta[(int)iSegmento].n4.v3Pos.y);
                        tangenteIni = this.m_aSegmentosRuta[(int)iSegmento].r1;
                        tangenteFin = this.m_aSegmentosRuta[(int)iSegmento].r4;
                    }
                    else {
                        nodoIni = new TVector2(this.m_aSegmentosRuta[(int)iSegmento].n4.v3Pos.x, this.m_aSegmentosRuta[(int)iSegmento].n4.v3Pos.y);
                        nodoFin = new TVector2(this.m_aSegmentosRuta[(int)iSegmento].n1.v3Pos.x, this.m_aSegmentosRuta[(int)iSegmento].n1.v3Pos.y);
                        tangenteIni = new TVector2(-this.m_aSegmentosRuta[(int)iSegmento].r4.x, -this.m_aSegmentosRuta[(int)iSegmento].r4.y);
                        tangenteFin = new TVector2(-this.m_aSegmentosRuta[(int)iSegmento].r1.x, -this.m_aSegmentosRuta[(int)iSegmento].r1.y);
                    }
                    curvaHermite.DefineCurve(nodoIni, nodoFin, tangenteIni, tangenteFin);
                    // Lengths here use a tolerance of 0.001, finer than the 0.025 used for the
                    // route total. Heights are ignored because the curves are 2D.
                    float longCurva = curvaHermite.CalcLenCurva(0.001f);
                    // With segment lengths 10 and 20 and fDist 22, the first segment brings the
                    // accumulated length to 10, and the second is chosen with 12 remaining.
                    if (longAcumulada + longCurva > fDist) {
                        float distRestante = fDist - longAcumulada;
                        if (distRestante < 0f) {
                            distRestante = -distRestante;
                        }
                        float param = curvaHermite.CalcParamByDist(distRestante, 0.001f);
                        // A parameter of exactly 0 is replaced by the segment midpoint.
                        if (param == 0f) {
                            param = 0.5f;
                        }
                        pDest.uArista = this.m_aSegmentosRuta[(int)iSegmento].uId;
                        // Going backward, the parameter is stored as 1 - param, so fLambda is
                        // always a forward parameter, as GestionaCurva expects.
                        pDest.fLambda = (bSentidoDefectoCurvaGlobal ? param : (1f - param));
                        result = 0;
                    }
                    else {
                        longAcumulada += longCurva;
                    }
                }
                iSegmento = (bSentidoDefectoCurvaGlobal ? (iSegmento + 1U) : (iSegmento - 1U));
            }
        }
        return result;
    }
    /// <summary>
    /// Sums the forward 2D curve lengths of every sorted segment that has both nodes. Returns 0 if
    /// the work curve fails to initialise.
    /// </summary>
    private float CalculaSumaTotalLongCurvas() {
        float longTotal = 0f;
        CCurvaHermite curvaHermite = new CCurvaHermite();
        TVector2 nodoIni = default(TVector2);
        TVector2 nodoFin = default(TVector2);
        if (curvaHermite.Init(1f) == 0) {
            for (uint iSegmento = 0U; iSegmento < this.m_uNumSegmentosRuta; iSegmento += 1U) {
                if (this.m_aSegmentosRuta[(int)iSegmento].n1 != null && this.m_aSegmentosRuta[(int)iSegmento].n4 != null) {
                    nodoIni = new TVector2(this.m_aSegmentosRuta[(int)iSegmento].n1.v3Pos.x, this.m_aSegmentosRuta[(int)iSegmento].n1.v3Pos.y);
                    nodoFin = new TVector2(this.m_aSegmentosRuta[(int)iSegmento].n4.v3Pos.x, this.m_aSegmentosRuta[(int)iSegmento].n4.v3Pos.y);
                    curvaHermite.DefineCurve(nodoIni, nodoFin, this.m_aSegmentosRuta[(int)iSegmento].r1, this.m_aSegmentosRuta[(int)iSegmento].r4);
                    longTotal += curvaHermite.CalcLenCurva(0.025f);
                }
            }
        }
        return longTotal;
    }
    private void GestionaCurva() {
        bool cambiaDeCurva = false;
        bool finCurva = false;
        if (this.m_bHaySiguienteCurva) {
            // With a next curve, CalcNewParam may carry the advance into the next curve and report
            // cambiaDeCurva; the returned parameter is kept and the curves are rebuilt for the new
            // segment.
            this.m_fCurrParam = this.m_pCurvaHermite.CalcNewParam(this.m_fCurrParam, this.m_fVelocidadActual, this.m_pNextCurvaHermite, ref cambiaDeCurva, ref finCurva);
            if (cambiaDeCurva) {
                this.CalculaNuevaCurva(true);
            }
        }
        else {
            this.m_fCurrParam = this.m_pCurvaHermite.CalcNewParam(this.m_fCurrParam, this.m_fVelocidadActual, ref finCurva);
            // On the last segment in the direction of travel, reaching the end resets the
            // parameter to 0 before CalculaNuevaCurva wraps or reverses.
            if (finCurva) {
                this.m_fCurrParam = 0f;
                this.CalculaNuevaCurva(true);
            }
        }
        // Speed is updated after the advance, so it takes effect on the next tick. With speed 4
        // and acceleration 0.4, accelerating from 1 gives 1.4, 1.8 and so on up to 4. Decelerating
        // loses 0.4 per tick down to 0.4, and the floor below then lifts that to 1.
        switch ((TTipoMovimiento)this.m_uTipoMovimiento) {
            case TTipoMovimiento.TM_MU: {
                this.m_fVelocidadActual = this.m_fVelocidad;
                break;
            }
            case TTipoMovimiento.TM_MUA: {
                this.m_fVelocidadActual += this.m_fAceleracion;
                if (this.m_fVelocidadActual > this.m_fVelocidad) {
                    this.m_fVelocidadActual = this.m_fVelocidad;
                    break;
                }
                break;
            }
            case TTipoMovimiento.TM_MUD: {
                this.m_fVelocidadActual -= this.m_fAceleracion;
                if (this.m_fVelocidadActual < this.m_fAceleracion) {
                    this.m_fVelocidadActual = this.m_fAceleracion;
                    break;
                }
                break;
            }
        }
        if (this.m_fVelocidadActual < VEL_MINIMA_FOCO) {
            this.m_fVelocidadActual = VEL_MINIMA_FOCO;
        }
        bool cambioAlcanzado = false;
        // A change point fires on its own edge once the parameter passes its forward lambda.
        if (!this.m_aAristasCambioTipoMovimiento[0].bUsado && this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].uId == this.m_aAristasCambioTipoMovimiento[0].uArista) {
            if (this.m_bIncremento) {
                cambioAlcanzado = (this.m_fCurrParam >= this.m_aAristasCambioTipoMovimiento[0].fLambda);
            }
            else {
                // Moving backward, 1 - param is the forward parameter, so the point fires once
                // that value falls to lambda or below.
                cambioAlcanzado = (1f - this.m_fCurrParam <= this.m_aAristasCambioTipoMovimiento[0].fLambda);
            }
            this.m_aAristasCambioTipoMovimiento[0].bUsado = cambioAlcanzado;
        }
        // The second point is checked only when the first did not fire this tick, so at most one
        // mode change happens per tick.
        if (!cambioAlcanzado && !this.m_aAristasCambioTipoMovimiento[1].bUsado && this.m_aSegmentosRuta[(int)this.m_uCurrSegmento].uId == this.m_aAristasCambioTipoMovimiento[1].uArista) {
            if (this.m_bIncremento) {
                cambioAlcanzado = (this.m_fCurrParam >= this.m_aAristasCambioTipoMovimiento[1].fLambda);
            }
            else {
                cambioAlcanzado = (1f - this.m_fCurrParam <= this.m_aAristasCambioTipoMovimiento[1].fLambda);
            }
            this.m_aAristasCambioTipoMovimiento[1].bUsado = cambioAlcanzado;
        }
        // Constant speed turns into decelerating and accelerating turns into constant, so a pass
        // runs accelerate, cruise, brake; decelerating stays as it is until a route end sets
        // accelerating.
        if (cambioAlcanzado) {
            switch ((TTipoMovimiento)this.m_uTipoMovimiento) {
                case TTipoMovimiento.TM_MU: {
                    this.m_uTipoMovimiento = 2U;
                    break;
                }
                case TTipoMovimiento.TM_MUA: {
                    this.m_uTipoMovimiento = 0U;
                    break;
                }
                case TTipoMovimiento.TM_MUD: {
                    break;
                }
                default:
                    return;
            }
        }
    }
    /// <summary>
    /// Chains the unordered edges into m_aSegmentosRuta, starting at a node with a single edge and
    /// walking node to node. Returns 0 on success and 1 when no start edge exists or the chain is
    /// longer than the array.
    /// </summary>
    private int OrdenaListaAristasFoco() {
        int result = 0;
        // After counting, a node touched by exactly one edge is an end of an open chain.
        this.ResetVisitaNodos();
        this.CalculaNumVisitasPorNodo();
        uint id = uint.MaxValue;
        // When no node has exactly one edge, for example a closed loop, id stays uint.MaxValue.
        // Then no start edge is found, GetAristaById returns null and the sort fails.
        for (uint iNodo = 0U; id == uint.MaxValue && iNodo < this.m_uNumNodos; iNodo += 1U) {
            if (this.m_aNodos[(int)iNodo].uVisita == 1U) {
                id = this.m_aNodos[(int)iNodo].uId;
            }
        }
        uint id2 = uint.MaxValue;
        // Takes the first edge in the list that touches the start node.
        this.m_TFocoSegmentoRuta_Iter.Init(this.m_ListaAristasSinOrdenar, true);
        while (id2 == uint.MaxValue && !this.m_TFocoSegmentoRuta_Iter.IsAtEnd) {
            TFocoSegmentoRuta tFocoSegmentoRuta = (TFocoSegmentoRuta)this.m_TFocoSegmentoRuta_Iter;
            if (tFocoSegmentoRuta.uId1 == id || tFocoSegmentoRuta.uId4 == id) {
                id2 = tFocoSegmentoRuta.uId;
            }
            this.m_TFocoSegmentoRuta_Iter++;
        }
        this.m_TFocoSegmentoRuta_Iter.End();
        uint iSegmento = 0U;
        TFocoSegmentoRuta tFocoSegmentoRuta2 = this.GetAristaById(id2);
        if (tFocoSegmentoRuta2 == null) {
            return 1;
        }
        for (;;) {
            if (iSegmento < this.m_uNumSegmentosRuta) {
                // When the start edge from the configuration is stored reversed, its direction
                // flag and lambda are flipped so they still name the same point and heading on the
                // stored orientation.
                if (id2 == this.m_uAristaInicial) {
                    if (tFocoSegmentoRuta2.uId1 == id) {
                        this.CopiaArista(this.m_aSegmentosRuta[(int)iSegmento], tFocoSegmentoRuta2, false);
                    }
                    else {
                        this.CopiaArista(this.m_aSegmentosRuta[(int)iSegmento], tFocoSegmentoRuta2, true);
                        this.m_bDireccionInicialDefecto = !this.m_bDireccionInicialDefecto;
                        this.m_fLambdaInicial = 1f - this.m_fLambdaInicial;
                    }
                }
                else if (tFocoSegmentoRuta2.uId1 == id) {
                    this.CopiaArista(this.m_aSegmentosRuta[(int)iSegmento], tFocoSegmentoRuta2, false);
                }
                else {
                    this.CopiaArista(this.m_aSegmentosRuta[(int)iSegmento], tFocoSegmentoRuta2, true);
                }
            }
            else {
                result = 1;
            }
            // The next node is the far end of the edge just stored. For edges A(1→2) and B(3→2)
            // starting at node 1, A is stored as is, B is found at node 2 and stored reversed as
            // 2→3, and the walk stops at node 3.
            id = ((tFocoSegmentoRuta2.uId1 != id) ? tFocoSegmentoRuta2.uId1 : tFocoSegmentoRuta2.uId4);
            // At each node the walk follows the first other edge found in the list that touches
            // it.
            tFocoSegmentoRuta2 = this.GetAristaByOwnerNode(id, tFocoSegmentoRuta2.uId);
            if (tFocoSegmentoRuta2 != null) {
                id2 = tFocoSegmentoRuta2.uId;
            }
            iSegmento += 1U;
            if (result != 0 || tFocoSegmentoRuta2 == null) {
                break;
            }
        }
        return result;
    }
    private void ResetVisitaNodos() {
        for (uint iNodo = 0U; iNodo < this.m_uNumNodos; iNodo += 1U) {
            this.m_aNodos[(int)iNodo].uVisita = 0U;
        }
    }
    /// <summary>
    /// Counts, for every node, how many edges touch it: a chain 1-2-3 gives counts 1, 2 and 1.
    /// </summary>
    private void CalculaNumVisitasPorNodo() {
        this.m_TFocoSegmentoRuta_Iter.Set(this.m_ListaAristasSinOrdenar, true);
        while (!this.m_TFocoSegmentoRuta_Iter.IsAtEnd) {
            TFocoSegmentoRuta tFocoSegmentoRuta = (TFocoSegmentoRuta)this.m_TFocoSegmentoRuta_Iter;
            if (tFocoSegmentoRuta.n1 != null && tFocoSegmentoRuta.n4 != null) {
                tFocoSegmentoRuta.n1.uVisita += 1U;
                tFocoSegmentoRuta.n4.uVisita += 1U;
            }
            this.m_TFocoSegmentoRuta_Iter++;
        }
        this.m_TFocoSegmentoRuta_Iter.End();
    }
    /// <summary>
    /// Linear search of the unordered list for the first edge with this id; returns null for
    /// uint.MaxValue or when none matches.
    /// </summary>
    private TFocoSegmentoRuta GetAristaById(uint uId) {
        TFocoSegmentoRuta tFocoSegmentoRuta = null;
        if (uId != uint.MaxValue) {
            this.m_TFocoSegmentoRuta_Iter.Set(this.m_ListaAristasSinOrdenar, true);
            while (tFocoSegmentoRuta == null && !this.m_TFocoSegmentoRuta_Iter.IsAtEnd) {
                TFocoSegmentoRuta tFocoSegmentoRuta2 = (TFocoSegmentoRuta)this.m_TFocoSegmentoRuta_Iter;
                if (tFocoSegmentoRuta2.uId == uId) {
                    tFocoSegmentoRuta = tFocoSegmentoRuta2;
                }
                this.m_TFocoSegmentoRuta_Iter++;
            }
            this.m_TFocoSegmentoRuta_Iter.End();
        }
        return tFocoSegmentoRuta;
    }
    /// <summary>
    /// Returns the first edge in the unordered list that touches the node, skipping the edge with
    /// id uIdAristaAOmitir unless that id is uint.MaxValue.
    /// </summary>
    private TFocoSegmentoRuta GetAristaByOwnerNode(uint uIdNodo, uint uIdAristaAOmitir = 4294967295U) {
        TFocoSegmentoRuta tFocoSegmentoRuta = null;
        if (uIdNodo != uint.MaxValue) {
            this.m_TFocoSegmentoRuta_Iter.Set(this.m_ListaAristasSinOrdenar, true);
            while (tFocoSegmentoRuta == null && !this.m_TFocoSegmentoRuta_Iter.IsAtEnd) {
                TFocoSegmentoRuta tFocoSegmentoRuta2 = (TFocoSegmentoRuta)this.m_TFocoSegmentoRuta_Iter;
                if (uIdAristaAOmitir == uint.MaxValue || tFocoSegmentoRuta2.uId != uIdAristaAOmitir) {
                    if (tFocoSegmentoRuta2.uId1 == uIdNodo || tFocoSegmentoRuta2.uId4 == uIdNodo) {
                        tFocoSegmentoRuta = tFocoSegmentoRuta2;
                    }
                }
                this.m_TFocoSegmentoRuta_Iter++;
            }
            this.m_TFocoSegmentoRuta_Iter.End();
        }
        return tFocoSegmentoRuta;
    }
    /// <summary>
    /// With bAlReves, the copy runs from the source's n4 to its n1, its tangents swapped and
    /// negated, so it traces the same path in the other direction.
    /// </summary>
    private void CopiaArista(TFocoSegmentoRuta pDest, TFocoSegmentoRuta pSrc, bool bAlReves = false) {
        if (pSrc != null && pDest != null) {
            pDest.uId = pSrc.uId;
            if (bAlReves) {
                pDest.r1 = new TVector2(-pSrc.r4.x, -pSrc.r4.y);
                pDest.r4 = new TVector2(-pSrc.r1.x, -pSrc.r1.y);
                pDest.uId1 = pSrc.uId4;
                pDest.uId4 = pSrc.uId1;
                pDest.n1 = pSrc.n4;
                pDest.n4 = pSrc.n1;
                return;
            }
            pDest.r1 = pSrc.r1;
            pDest.r4 = pSrc.r4;
            pDest.uId1 = pSrc.uId1;
            pDest.uId4 = pSrc.uId4;
            pDest.n1 = pSrc.n1;
            pDest.n4 = pSrc.n4;
        }
    }
    /// <summary>
    /// Removes every element of the unordered list through the shared iterator.
    /// </summary>
    private void BorraListaTemporalAristas() {
        this.m_TFocoSegmentoRuta_Iter.Set(this.m_ListaAristasSinOrdenar, true);
        while (!this.m_TFocoSegmentoRuta_Iter.IsAtEnd) {
            this.m_TFocoSegmentoRuta_Iter.BorraAct();
        }
        this.m_TFocoSegmentoRuta_Iter.End();
    }
    /// <summary>
    /// Returns the first node in m_aNodos with this id, or null, so the edges refer to the same
    /// node objects that the visit counts are kept on.
    /// </summary>
    private TFocoNodo FindNodoPathById(uint uId) {
        TFocoNodo result = null;
        for (uint iNodo = 0U; result == null && iNodo < this.m_uNumNodos; iNodo += 1U) {
            if (this.m_aNodos[(int)iNodo].uId == uId) {
                result = this.m_aNodos[(int)iNodo];
            }
        }
        return result;
    }
    private void CreaGlow() {
        this.m_pAnimadorGlow = null;
    }
    /// <summary>
    /// Serialises the two curve objects and the glow animator; always returns 0.
    /// </summary>
    public int MiSav(ISavRW _pRW) {
        _pRW.savSerialiseInstance<CCurvaHermite>(ref this.m_pCurvaHermite);
        _pRW.savSerialiseInstance<CCurvaHermite>(ref this.m_pNextCurvaHermite);
        _pRW.savSerialiseInstance<CAnm2D>(ref this.m_pAnimadorGlow);
        return 0;
    }
    /// <summary>
    /// On load, every field is reset first. The fields are then read or written in one fixed order,
    /// which save and load must share, so a new field must go into the same place for both. It
    /// always returns 0.
    /// </summary>
    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk()) {
            this.m_uEstado = _pRW.savType(this.m_uEstado);
            this.m_uTipoMovimiento = _pRW.savType(this.m_uTipoMovimiento);
            this.m_uTimer = _pRW.savType(this.m_uTimer);
            this.m_posRetorno = _pRW.savType(this.m_posRetorno);
            this.m_bPingPong = _pRW.savType(this.m_bPingPong);
            this.m_bEsRompible = _pRW.savType(this.m_bEsRompible);
            this.m_bRota = _pRW.savType(this.m_bRota);
            this.m_fRadioLuz = _pRW.savType(this.m_fRadioLuz);
            this.m_fVelocidadActual = _pRW.savType(this.m_fVelocidadActual);
            this.m_fVelocidad = _pRW.savType(this.m_fVelocidad);
            this.m_fVelocidadZ = _pRW.savType(this.m_fVelocidadZ);
            this.m_fAceleracion = _pRW.savType(this.m_fAceleracion);
            this.m_pFoco = _pRW.savPtr(this.m_pFoco);
            this.m_TargetVisto.Serialise(_pRW);
            this.m_bHaySiguienteCurva = _pRW.savType(this.m_bHaySiguienteCurva);
            this.m_uCurrSegmento = _pRW.savType(this.m_uCurrSegmento);
            this.m_uNextSegmento = _pRW.savType(this.m_uNextSegmento);
            this.m_fCurrParam = _pRW.savType(this.m_fCurrParam);
            this.m_bIncremento = _pRW.savType(this.m_bIncremento);
            this.m_fDestZ = _pRW.savType(this.m_fDestZ);
            this.m_fCurrZ = _pRW.savType(this.m_fCurrZ);
            this.m_uNumNodos = _pRW.savType(this.m_uNumNodos);
            this.m_aNodos = _pRW.savSerialiseArray<TFocoNodo>(this.m_aNodos);
            this.m_uNumSegmentosRuta = _pRW.savType(this.m_uNumSegmentosRuta);
            this.m_aSegmentosRuta = _pRW.savSerialiseArray<TFocoSegmentoRuta>(this.m_aSegmentosRuta);
            this.m_aAristasCambioTipoMovimiento = _pRW.savSerialiseArray<TAristaCambioTipoMovimiento>(this.m_aAristasCambioTipoMovimiento);
            this.m_uTicksFrenada = _pRW.savType(this.m_uTicksFrenada);
            this.m_fLongTotal = _pRW.savType(this.m_fLongTotal);
            this.m_uUltimaAristaDeCambioModoUsada = _pRW.savType(this.m_uUltimaAristaDeCambioModoUsada);
            this.m_fAvanceFocoIrAPorTargetVistoPorVista = _pRW.savType(this.m_fAvanceFocoIrAPorTargetVistoPorVista);
            this.m_fAvanceFocoSiguiendoTarget = _pRW.savType(this.m_fAvanceFocoSiguiendoTarget);
            this.m_fAvanceFocoVolviendoARuta = _pRW.savType(this.m_fAvanceFocoVolviendoARuta);
            this.MiSav(_pRW);
        }
        return 0;
    }
    /// <summary>
    /// Values 0, 1 and 2 are the numbers stored in m_uTipoMovimiento.
    /// </summary>
    private enum TTipoMovimiento {
        TM_MU,
        TM_MUA,
        TM_MUD
    }
}
