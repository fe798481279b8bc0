/*
 * Runs a ladder entity component: it reads the ladder's setup, places it between a low and a high
 * point on the sector map, and plays the timed roll-out and roll-up animations that make it usable
 * or not. Init fills m_Info from the data block, and Attach gives the entity its ladder type
 * together with that same shared info. PostInit then finds the sectors and walls, moves the entity
 * into place and creates access helper entities for ladders that lead into another scenario.
 * Messages start a deploy or a roll-up by setting m_Estado and a frame countdown. Run advances the
 * matching Run_ method once per call until the countdown reaches m_uEndTimer, which updates the
 * world's ladder activation, the usable flag and the entity that gave the order. The step-ladder
 * helpers scale a chain of child transforms so the number of visible step nodes follows the
 * countdown, and Serialise saves this state and redraws the nodes after a load.
 */
using System;
using System.Globalization;
using UnityEngine;

public class CComporEscala : CCompor
{
    /// <summary>
    /// Phase of the current animation. ST_NULO means idle, and it is the only state in which the
    /// roll/unroll handlers accept a new order. The two manual states are driven by an ordering
    /// entity; the two automatic states have none.
    /// </summary>
    private enum TEstado
    {
        ST_NULO,
        ST_ENROLLANDOSE,
        ST_DESENROLLANDOSE,
        ST_ENROLLANDOSE_AUTOMATICA,
        ST_DESENROLLANDOSE_AUTOMATICA
    }

    /// <summary>
    /// Radius given to the fallback "Charco" selection zone that crea_acceso_escala builds when no
    /// ZONASEL was configured for that end.
    /// </summary>
    private const int DEF_ZONASEL_RADIO  = 10;

    private const float DIST_SEP_BICHO_ESCALA_DE_PARED = 0.01f;
    /// <summary>
    /// Number of leading animation frames that are not counted as deployment time. It is subtracted
    /// from the sequence length before scaling by height, then added back to the countdown.
    /// </summary>
    private const uint FRAME_INICIO_DESPLEGADO_REAL = 2;
    /// <summary>
    /// Render-volume height restored when a ladder finishes or aborts rolling up, replacing the
    /// height set from fAltura during deployment.
    /// </summary>
    private const float VOL_RENDER_DEFECTO = 20;
    private const byte ROJO_FLASHEABLE = 0x40, VERDE_FLASHEABLE = 0x50, AZUL_FLASHEABLE = 0xa0;
    /// <summary>
    /// Extra countdown frames added when the ladder deploys over a fence sector, so the fence case
    /// runs slightly longer than the same height elsewhere.
    /// </summary>
    private const uint FRAMES_EXTRA_VALLA = 4;

    private const uint ACT_ESCALA_GENERICO = 224;
    private const uint ACT_ESCALA_ACTIVAR_SABANA = 224;
    private const uint ACT_ESCALA_DESACTIVAR_SABANA = 224;
    /// <summary>
    /// Divisor that turns deployment time into frames: frames = (sequence length - 2) * height /
    /// this value + 1, so a taller ladder plays more of the sequence.
    /// </summary>
    private const float VELOCIDAD_DESPLIEGUE_ESCALA = 817.63f;
    private const float VELOCIDAD_DESPLIEGUE_ESCALA_EN_LA_VALLA = 817.63f;
    private const float VELOCIDAD_DESPLIEGUE_ESCALA_SALIENDO_POR_VENTANA = 817.63f;
    /// <summary>
    /// Physical step per frame for sheet ladders. Sheet frame counts are length / this value, so
    /// with a sheet length of 96 each sheet takes 10 frames.
    /// </summary>
    private const float PASO_BASE_FISICO = 9.6f;
    /// <summary>
    /// Only its absolute value, 22.14, is used: it is the distance stepped across a fence along the
    /// wall normal in CorrigePosArribaInfoEspecial.
    /// </summary>
    private const float GROSOR_VALLA = -22.14f;
    /// <summary>
    /// Fence height used by CalculaAlturaDeLasVallas when no fence connection in the sector reports
    /// a height of zero or more.
    /// </summary>
    private const float ALTURA_STANDARD_VALLA = 24.83f;
    private const uint BIT_USABLE_ESCALA = 64;
    private const uint FLAG_BICHO_COGIBLE_SABANA = 262144;

    /// <summary>
    /// Whether the ladder should be registered as active in the world after PostInit and PostCarga.
    /// It is read from ACTIVADA (default 1) and cleared if PostInit cannot find both end sectors.
    /// </summary>
    private bool m_bDefActiva; /* INI */       
    
    /// <summary>
    /// Configured low point (PUNTOBAJO). PostInit uses it to find the lower sector; the working
    /// copy lives in m_Info.PuntoBajo.
    /// </summary>
    private TVector3 m_pb;    
    /// <summary>
    /// Configured high point (PUNTOALTO), used to find the upper sector and, for hatch ladders, to
    /// work out the height.
    /// </summary>
    private TVector3 m_pa;  
    
    /// <summary>
    /// Shared ladder description. It is passed by reference to SetTipoBicho so other code reads the
    /// same object, and it is rebuilt in BorraVars, so any reference taken before Init or a save
    /// load points to the old instance.
    /// </summary>
    private TInfoEscala m_Info = new TInfoEscala();

    private TEstado m_Estado;
    /// <summary>
    /// Entity that asked for the current manual roll or unroll. It gets
    /// MSG_TERMINA_DE_DESENROLLARTE when the animation finishes or is aborted, and is null in idle
    /// and automatic states.
    /// </summary>
    private CBicho m_pBichoQueMeHaMandadoOrden;
    private CZonaSeleccion m_pzonaselarriba, m_pzonaselabajo; /* END */
    /// <summary>
    /// Countdown of frames left in the current animation. Each Run_ step decrements it, and the
    /// animation ends when it reaches m_uEndTimer.
    /// </summary>
    private uint m_uTimerAnim; /* INI */
    /// <summary>
    /// Target value for m_uTimerAnim. Every start routine here sets it to 0.
    /// </summary>
    private uint m_uEndTimer;
    /// <summary>
    /// Frames of the sequence that one deployment uses. It is set when unrolling and reused when
    /// rolling up, so both directions play the same span.
    /// </summary>
    private uint m_uFrameMaximoDeDesenrollamiento; /* END */

    /// <summary>
    /// Total countdown length captured when an animation starts. StepLadderUpdate divides by it, so
    /// updates run only when it is non-zero.
    /// </summary>
    private uint m_stepLadderTime; /* INI */
    private const float USER_STEP_HEIGHT = 13.4f;
    private const float AUTO_STEP_HEIGHT = 16;
    /// <summary>
    /// Height of one step node, either USER_STEP_HEIGHT or AUTO_STEP_HEIGHT. The visible node count
    /// is the deployed height divided by this value.
    /// </summary>
    private float m_stepHeight;
    /// <summary>
    /// Number of step nodes to show. -1 shows the whole chain, and values of zero or more show that
    /// many nodes and hide the rest; see StepLadderApply.
    /// </summary>
    private int m_stepNodeCount; /* END */


    public CComporEscala()
    {
        // A new component is not OK until Init succeeds, so End does nothing on an instance that
        // was never initialised.
        m_bOk = false;
    }
    public override int Init(CMsb _pData) // Return 0 para OK ; !0 para error
    {
        // End then BorraVars make re-initialising an already used component start from default
        // state, including a fresh m_Info.
        End();
        BorraVars();
        int iRet = 1;

        // The ladder fields are read only when base initialisation does not return 1. On success
        // iRet becomes 0 and m_bOk is set; otherwise 1 is returned and the component stays not OK.
        if (base.Init(_pData) != 1)
        {
            m_bDefActiva = (_pData.FindKeyedInt("ACTIVADA", 1) == 0) ? false : true;
            m_Info.bEsEscalaDesplegable = _pData.FindKeyedBool("PORTATIL", false);
            m_Info.bEstaDesplegada = false; /*, primera posicion al salvar*/
            m_Info.bEstaDesplegadaSobreValla = false;
            m_Info.bEsAutomatica = _pData.FindKeyedBool("AUTOMATICA", false);
            m_Info.bEsSabana = (_pData.FindKeyedInt("SABANA", 0) == 0) ? false : true;
            m_Info.bEstaEnCama = (_pData.FindKeyedInt("EN_CAMA", 0) == 0) ? false : true;
            m_Info.bDibujarComoNoPreferente = _pData.FindKeyedBool("DIBUJAR_COMO_NO_PREFERENTE", false);
            // A sheet ladder is always treated as deployable, even when PORTATIL is false.
            m_Info.bEsEscalaDesplegable = m_Info.bEsEscalaDesplegable || m_Info.bEsSabana;
            m_Info.bEsDeSubmarino = _pData.FindKeyedBool("ACCESO_ESCOTILLA", false);

            if (m_Info.bEsSabana)
            {
                // NUMUNIDADES sets how many sheets are joined. PostInit later clamps this count to
                // between 1 and the fusion maximum.
                m_Info.SetNumSabanas((uint)_pData.FindKeyedInt("NUMUNIDADES", 1));
            }
            m_Info.fLongitudSabana = Globals.g_pParametrosGlobales.GetPorIndice_Float_LONGITUD_SABANA;

            // Only fixed, non-automatic ladders start out usable. Deployable and automatic ones
            // become usable when their unroll animation finishes.
            m_Info.bEsUsable = !m_Info.bEsEscalaDesplegable && !m_Info.bEsAutomatica; /* UTILIZABLE SI NO ES PORTATIL */

            m_Info.uNumBichosSubiendo = 0;
            m_Info.uNumBichosBajando = 0;
            m_Info.uNumBichosParados = 0;

            _pData.FindKeyedVector3("PUNTOALTO", ref m_pa);
            _pData.FindKeyedVector3("PUNTOBAJO", ref m_pb);

            // An optional DESTINO_SUBIDA block links the top of the ladder to a point in another
            // scenario. If the named scenario is not found (id below 0), the other-scenario sector
            // stays unset and no upper access entity is created.
            CMsb pDestinoSube = _pData.FindKey("DESTINO_SUBIDA");
            if (pDestinoSube != null)
            {
                /* SACO INFO SUBIDA */
                pDestinoSube.FindKeyedVector3("XYZ", ref m_Info.puntosubida);
                string szEsc = pDestinoSube.FindKeyedStr("ESC", "");
                int iEsc = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEsc);
                if (iEsc >= 0)
                {
                    CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEsc);
                    m_Info.pSectorSubidaOtroEscenario = pMapa.FindSector3D(m_Info.puntosubida);
                    m_Info.angulosubida.SetGrados(pDestinoSube.FindKeyedFloat("ANGULO_SUBIDA", 0));
                }
                CMsb pZonaSel = pDestinoSube.FindKey("ZONASEL");
                if (pZonaSel != null)
                {
                    // ZONASEL holds the zone type name at index 0 and its data at index 1. The
                    // zone created here is kept for the access entity built in crea_acceso_escala.
                    string szZonaSel = pZonaSel.GetByIndex(0).GetStr();
                    m_pzonaselarriba = RegistroZonaSeleccion.CreaZonaSeleccion(szZonaSel);
                    m_pzonaselarriba.Init(pZonaSel.GetByIndex(1));
                }
            }
            // Mirrors the DESTINO_SUBIDA handling for the bottom end, filling the lower
            // other-scenario sector, point, angle and zone.
            CMsb pDestinoBaja = _pData.FindKey("DESTINO_BAJADA");
            if (pDestinoBaja != null)
            {
                pDestinoBaja.FindKeyedVector3("XYZ", ref m_Info.puntobajada);
                string szEsc = pDestinoBaja.FindKeyedStr("ESC", "");
                int iEsc = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(szEsc);
                if (iEsc >= 0)
                {
                    CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)iEsc);
                    m_Info.pSectorBajadaOtroEscenario = pMapa.FindSector3D(m_Info.puntobajada);
                    m_Info.angulobajada.SetGrados(pDestinoBaja.FindKeyedFloat("ANGULO_BAJADA", 0));
                }

                CMsb pZonaSel = pDestinoBaja.FindKey("ZONASEL");
                if (pZonaSel != null)
                {
                    string szZonaSel = pZonaSel.GetByIndex(0).GetStr();
                    m_pzonaselabajo = RegistroZonaSeleccion.CreaZonaSeleccion(szZonaSel);
                    m_pzonaselabajo.Init(pZonaSel.GetByIndex(1));
                }
            }


            iRet = 0;
            m_bOk = true;
        }

        return iRet;
    }

    public override void End()
    {
        // Cleanup runs only for an initialised component, so calling End twice (for example End
        // inside Init) is harmless.
        if (IsOk())
        {
            LiberaVars();

            base.End();
            m_bOk = false;
        }
    }

    public override void Run()
    {
        // The non-preferred visual mode is set again on every call, so the setting holds even
        // after animation calls made elsewhere in this class.
        if (m_Info.bDibujarComoNoPreferente)
        {
            m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
        }

        // Each state calls its own step routine. ST_NULO does nothing, so an idle ladder costs
        // only the check above.
        switch (m_Estado)
        {
            case TEstado.ST_ENROLLANDOSE:
                {
                    Run_Enrollandose();
                    break;
                }
            case TEstado.ST_DESENROLLANDOSE:
                {
                    Run_Desenrollandose();
                    break;
                }
            case TEstado.ST_ENROLLANDOSE_AUTOMATICA:
                {
                    Run_EnrollandoseAutomatica();
                    break;
                }
            case TEstado.ST_DESENROLLANDOSE_AUTOMATICA:
                {
                    Run_DesenrollandoseAutomatica();
                    break;
                }
            default: break;
        }
    }

    public override void PostInit()
    {
        bool bOk = false;
        // Fixed ladders, including automatic and hatch ones, are placed here from the configured
        // points. Deployable ladders skip placement and just reset their visual in the else branch
        // below.
        if (m_Info.bEsEscalaDesplegable == false)
        {
            /* BUSCO SECTOR Y REPOSICIONO*/
            CMapa pMapa = Globals.g_pMundo.GetMundoSectores().GetMapa((uint)m_pBicho.m_nEscenario);
            // Hatch ladders use the configured points as they are and take their sectors from the
            // destination blocks. As an example, pa.z 300 and pb.z 100 give fAltura 300 - 100 + 22
            // = 222, and the lean-over point z 222 - 50 + 100 = 272.
            if (m_Info.EsDeSubmarino())
            {
                m_Info.pSecAlto = null;
                m_Info.pSecBajo = null;
                m_Info.m_v3PosArriba = m_pa;
                m_Info.m_v3PosAbajo = m_pb;
                m_Info.bTocaSuelo = false;
                m_Info.fAltura = m_pa.z - m_pb.z + 22;
                m_Info.fAlturaSabana = m_Info.fAltura;
                if (m_Info.SubeAOtroEscenario())
                {
                    m_Info.PuntoParaAsomarseAlEscenarioDeArriba.x = m_pb.x;
                    m_Info.PuntoParaAsomarseAlEscenarioDeArriba.y = m_pb.y;
                    m_Info.PuntoParaAsomarseAlEscenarioDeArriba.z = (m_Info.fAltura - 50) + m_pb.z;
                }
                
                m_Info.PuntoBajo = m_pb;
                m_Info.PuntoAlto = m_pa;
                if (m_Info.SubeAOtroEscenario())
                {
                    crea_acceso_escala(true, m_Info.GetSectorSubidaOtroEscenario(), m_Info.GetPuntoSubida(), m_Info.GetAnguloSubida(), m_pzonaselarriba);

                }

                m_Info.pSecAlto = m_Info.GetSectorSubidaOtroEscenario();
                m_Info.pSecBajo = m_Info.GetSectorBajadaOtroEscenario();

                // For each end, a ray is cast from the destination point along that end's angle
                // until it leaves the sector. The wall it hits becomes the wall used for that
                // direction.
                float fSin, fCos;
                TPared pPared = null;
                m_Info.GetAnguloSubida().SinCos(out fSin, out fCos);
                m_Info.pSecAlto.GetMapa().GetLambdaSalidaSector(m_Info.pSecAlto, m_Info.GetPuntoSubida(), new TVector2(fCos, fSin), ref pPared);
                m_Info.pParedBajada = pPared;

                m_Info.GetAnguloBajada().SinCos(out fSin, out fCos);
                m_Info.pSecBajo.GetMapa().GetLambdaSalidaSector(m_Info.pSecBajo, m_Info.GetPuntoBajada(), new TVector2(fCos, fSin), ref pPared);
                m_Info.pParedSubida = pPared;

                // A hatch ladder is left inactive in the world here; PostCarga and the deploy code
                // skip activation for hatch ladders too.
                Globals.g_pMundo.DesactivaEscala(m_pBicho);
                bOk = true;
            }
            else
            {
                // Both end points must fall inside a sector of this scenario. If either is
                // missing, the ladder is not placed and is cleared as not active by default.
                m_Info.pSecAlto = pMapa.FindSector3D(m_pa);
                m_Info.pSecBajo = pMapa.FindSector3D(m_pb);
                if ((m_Info.pSecAlto != null) && (m_Info.pSecBajo != null))
                {
                    bOk = true;
                    // A manual fixed ladder whose top is a fence sector is snapped onto the shared
                    // wall. The bicho's ground position is projected onto the wall and the wall's
                    // z is interpolated at that fraction: with z 0 at the start, 10 at the end and
                    // a fraction of 0.3, the height is 3.
                    if (m_Info.pSecAlto.EsSectorValla() && (m_pBicho.GetTipoBicho() == TipoBicho.TPB_ESCALA) && (m_Info.EsAutomatica() == false))
                    { /* CORRECCION DE POSICION EN FUNCION DE LA ALTURA DE LAS VALLAS */
                        TReposicionadoEscala RepPos = new TReposicionadoEscala();
                        TVector2 v = default;
                        TVector2 vv = default;
                        TVector2 vp = default;
                        float fScale = 0, fAltura = 0;

                        m_Info.pParedBajada = this.get_common_wall(m_Info.pSecAlto, m_Info.pSecBajo, m_pa, m_pb);
                        m_Info.pParedSubida = this.get_common_wall(m_Info.pSecBajo, m_Info.pSecAlto, m_pb, m_pa);

                        TVector2 posBicho = new TVector2(m_pBicho.GetPos().x, m_pBicho.GetPos().y);
                        v = m_Info.pParedBajada.GetCoordInicial();
                        vv = m_Info.pParedBajada.GetCoordFinal();
                        UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(posBicho, v, vv, ref vp, 0, ref fScale);
                        fAltura = m_Info.pParedBajada.GetZInicial() + fScale * (m_Info.pParedBajada.GetZFinal() - m_Info.pParedBajada.GetZInicial());
                        RepPos.pPared = m_Info.pParedBajada;
                        RepPos.v3PosEnPared = new TVector3(vp.x, vp.y, fAltura);

                        // Forced repositioning skips the wall's PuedeDesplegarEscala check, so a
                        // ladder placed by the level data is never rejected.
                        OnReposicionaEscala(RepPos, true);
                        m_Info.fAltura = m_Info.pSecAlto.GetAltura(m_Info.PuntoAlto.x, m_Info.PuntoAlto.y) - m_Info.pSecBajo.GetAltura(m_Info.PuntoBajo.x, m_Info.PuntoBajo.y);
                    }
                    else
                    {
                        // The two walls are found in opposite directions, each from its own sector
                        // toward the other. Placement goes ahead only when both exist.
                        m_Info.pParedBajada = this.get_common_wall(m_Info.pSecAlto, m_Info.pSecBajo, m_pa, m_pb);
                        m_Info.pParedSubida = this.get_common_wall(m_Info.pSecBajo, m_Info.pSecAlto, m_pb, m_pa);
                        if ((m_Info.pParedSubida != null) && (m_Info.pParedBajada != null))
                        {
                            float fFracC = 0, fFracS = 0, x1, y1, x2, y2;
                            TVector2 v1 = default;
                            TVector2 v2 = default;
                            TVector2 vSubida1 = default;

                            v1.x = m_pa.x;
                            v1.y = m_pa.y;
                            v2.x = m_pb.x;
                            v2.y = m_pb.y;
                            x1 = v2.x - v1.x;
                            y1 = v2.y - v1.y;
                            vSubida1 = m_Info.pParedSubida.GetCoordInicial();
                            TVector2 vSubida2X = m_Info.pParedSubida.GetCoordFinal();
                            x2 = vSubida2X.x - vSubida1.x;
                            y2 = vSubida2X.y - vSubida1.y;
                            // The horizontal line from the top point to the bottom point is
                            // intersected with the climb-up wall. fFracC is the fraction along
                            // that line, so the ladder's base is at pa + fFracC * (pb - pa).
                            if (Geometry.geom2d_point_intersect_segment_segment(v1.x, v1.y, x1, y1,
                                vSubida1.x, vSubida1.y, x2, y2,
                                ref fFracC, ref fFracS) != 0)
                            {
                                TVector2 vNLP = new TVector2();
                                vNLP.x = v1.x + fFracC * x1;
                                vNLP.y = v1.y + fFracC * y1;
                                /* Pongo al bicho en la posicion en la que el bicho intersecta con el segmento */
                                TVector3 vpos = new TVector3();
                                vpos.x = vNLP.x;
                                vpos.y = vNLP.y;

                                // The base is nudged toward the lower sector's centroid and
                                // dropped to its floor height so the entity stays inside that
                                // sector.
                                m_Info.pSecBajo.TiraHaciaCentroide(ref vpos);
                                vpos.z = m_Info.pSecBajo.GetAltura(vNLP.x, vNLP.y);

                                m_pBicho.SetPos(vpos);
                                m_pBicho.SetSector(m_Info.pSecBajo);
                                TAngulo a = new TAngulo();
                                // (-y2, x2) is the wall direction turned by 90 degrees, so the
                                // ladder faces across the wall.
                                a.SetFromVector(-y2, x2);
                                m_pBicho.SetAngulo(a);
                                // The bottom end is set 12 units off the climb-up wall and the top
                                // 10 units off the descend wall, the same distances
                                // OnReposicionaEscala uses.
                                DefsMotores.SeparaParedSinSalirseDelSector(m_Info.pParedSubida, vNLP, 12, ref m_Info.PuntoBajo);
                                DefsMotores.SeparaParedSinSalirseDelSector(m_Info.pParedBajada, vNLP, 10, ref m_Info.PuntoAlto);

                                m_Info.fAltura = m_Info.pSecAlto.GetAltura(m_Info.PuntoAlto.x, m_Info.PuntoAlto.y) - m_Info.pSecBajo.GetAltura(m_Info.PuntoBajo.x, m_Info.PuntoBajo.y);
                                if (m_Info.SubeAOtroEscenario())
                                {
                                    m_Info.PuntoParaAsomarseAlEscenarioDeArriba.x = m_Info.PuntoBajo.x;
                                    m_Info.PuntoParaAsomarseAlEscenarioDeArriba.y = m_Info.PuntoBajo.y;
                                    m_Info.PuntoParaAsomarseAlEscenarioDeArriba.z = (m_Info.fAltura - 50) + m_Info.PuntoBajo.z;
                                }
                            }
                        }
                    }
                    // Automatic ladders start rolled up at the top point, held on the first frame
                    // of the generic sequence and kept still.
                    if (m_Info.bEsAutomatica)
                    {
                        /* MIRO SI PUEDE ESTAR ENROLLADA ENCIMA DE UNHA VALLA O NO */
                        TSector pSecAux = null;
                        pSecAux = m_Info.pSecAlto.GetMapa().FindSector3D(m_Info.PuntoAlto);
                        // If the top point lies in a sector that cannot be walked, the point is
                        // moved on along the bottom-to-top direction until it leaves that sector,
                        // plus 1% more. It then lies past the sector's exit wall, and the upper
                        // sector is looked up again from there.
                        if (!pSecAux.EsTransitable())
                        {
                            /* ESTA SOBRE UNHA VALLA */
                            m_Info.bEstaDesplegadaSobreValla = ((m_Info.GetSectorAlto().GetFlags() & (uint)SectorFlag.FLAG_SECTOR_VALLA) > 0);
                            /* Busco la pared contra la que choco con el rayo entre el Alto y el Bajo (con Alto+0.01*(Alto-Bajo)) */
                            TPared pPared = null;
                            TVector2 MoveForPbicho = new TVector2(m_Info.PuntoAlto.x - m_Info.PuntoBajo.x,
                                                                  m_Info.PuntoAlto.y - m_Info.PuntoBajo.y);
                            float fExtra = m_Info.pSecAlto.GetMapa().GetLambdaSalidaSector(pSecAux,
                                                                        new TVector2(m_Info.PuntoAlto.x, m_Info.PuntoAlto.y),
                                                                        MoveForPbicho,
                                                                        ref pPared);
                            fExtra *= 1.01f;
                            GlobalMembers.AddScaledVector(ref m_Info.PuntoAlto, m_Info.PuntoAlto, new TVector3(MoveForPbicho.x, MoveForPbicho.y, 0), fExtra);
                            m_Info.pSecAlto = m_Info.pSecAlto.GetMapa().FindSector3D(m_Info.PuntoAlto);
                        }
                        /* PONGO AL BICHO QUIETO JUSTO AQUI */
                        m_pBicho.Anim_FijarVisualDinamico_Ref(m_Info.PuntoAlto);
                        m_pBicho.Anim_FuerzaPosOrdenacion(m_Info.PuntoAlto);
                        m_pBicho.Anim_SetSecLibre(ACT_ESCALA_GENERICO, 0, 0);
                        if (m_Info.bDibujarComoNoPreferente)
                        {
                            m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
                        }
                        m_pBicho.Anim_Quieto(true);

                        /* METO AL BICHO EN LA LISTA DE LOS QUE SE DIBUJAN EN EL CONTENEDOR DE 3D */
                        Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)TipoListaBicho.TLB_CUERPO_DIALOGO_3D, true);
                    }
                }
                else
                {
                    m_bDefActiva = false;
                }
            }

        }
        else
        {
            /* PONGO EL BICHO QUIETO */
            m_pBicho.Anim_SetSecLibre(ACT_ESCALA_GENERICO, -1, 1); /* ES LA FORMA MAS FACIL DE QUE PONGA EL VISUAL BIEN */
            if (m_Info.bDibujarComoNoPreferente)
            {
                m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
            }
            m_pBicho.Anim_QuitaSecLibre();
            bOk = true;
        }

        // Hatch ladders skip selection-zone setup, activation and access creation. Those steps run
        // only for successfully placed ladders.
        if (bOk && !m_Info.bEsDeSubmarino)
        {
            /* CREACION DE ZONASEL */
            CZonaSeleccionEscala z = (CZonaSeleccionEscala)m_pBicho.GetZonaSeleccion();
            if (z != null)
            {
                z.LigaEscala(m_pBicho);
            }
            float alt = 0;
            if (m_pBicho.GetVolColision() != null)
            {
                alt = m_pBicho.GetVolColision().GetAltura();
            }
            // The zone is only placed when the ladder has a ladder selection zone.
            if (z != null)
            {
                z.SetPos(m_pBicho.GetPos(), alt);
                z.SetAng(m_pBicho.GetAngulo());
                z.SetEscenario(m_pBicho.m_nEscenario);
            }

            // Only fixed ladders are activated and given access entities here. Deployable ones do
            // this when their unroll animation finishes.
            if (!m_Info.bEsEscalaDesplegable)
            {
                if (m_bDefActiva)
                {
                    Globals.g_pMundo.ActivaEscala(m_pBicho);
                }
                crea_accesos_escala();
            }
        }
        if (bOk)
        {
            // Ladders that reach another scenario at either end have their silhouette turned off.
            if ((m_Info.pSectorSubidaOtroEscenario != null) || (m_Info.pSectorBajadaOtroEscenario != null))
            {
                m_pBicho.Anim_SetUsaSilueta(false);
            }
        }
        // The sheet count is clamped to between 1 and the fusion maximum. For example, with a
        // maximum of 5 a count of 8 becomes 5, and 0 becomes 1.
        if (m_Info.EsSabana())
        {
            if (m_Info.GetNumSabanas() > TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_ESCALA_SABANA))
            {
                m_Info.SetNumSabanas(TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_ESCALA_SABANA));
            }

            if (m_Info.GetNumSabanas() <= 0)
            {
                m_Info.SetNumSabanas(1);
            }
        }
        if (bOk)
        {
            if (m_Info.bDibujarComoNoPreferente)
            {
                m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
            }
        }

        // A ladder that starts in a bed is taken out of the 3D dialogue list, put in the
        // no-collision list and made non-drawable. MSG_ENTRADA_EN_CONTENEDOR takes it out of the
        // bed later.
        if (m_Info.EstaEnCama())
        {
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)TipoListaBicho.TLB_CUERPO_DIALOGO_3D, true);
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)TipoListaBicho.TLB_SIN_COLISION_BICHO, true);
            m_pBicho.GetAnimador().SetPintable(false);
        }
    }

    public override void PostCarga()
    {
		// After loading, the entity type is set again from the loaded m_Info, using the same rules
		// as Attach.
		if (m_Info.EsDesplegable())
		{
			if (m_Info.EsSabana() || m_Info.EsDeSubmarino())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCALA_SABANA, m_Info);
            }
            else
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCALA_ENROLLABLE, m_Info);
            }
		}
        else
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCALA, m_Info);
        }

        // Activation after a load needs either default activation or a deployable ladder that was
        // saved deployed and not in the middle of rolling up. Window-deployed ladders, sheets not
        // touching the floor and hatch ladders stay inactive.
        if ((m_bDefActiva) || ((m_Info.EsDesplegable()) && (m_Info.EstaDesplegada() == true) && 
            (m_Estado != TEstado.ST_ENROLLANDOSE)))
        {
			if (!m_Info.EstaDesplegadaDesdeVentana())
            {
                if (!m_Info.bEsSabana || m_Info.bTocaSuelo)
                {
                    if (!m_Info.EsDeSubmarino())
                    {
                        Globals.g_pMundo.ActivaEscala(m_pBicho);
                    }
                }
            }
        }
    }


    public override int Attach(CBicho _pb)
    {
        base.Attach(_pb);
        // Deployable ladders, including sheets and hatch ladders, can be picked up. Fixed ones get
        // the usable bit instead, except automatic and hatch ladders, which have both flags
        // cleared.
        if (m_Info.EsDesplegable())
        {
            m_Info.pOwner = _pb;
            if (m_Info.EsSabana() || m_Info.EsDeSubmarino())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCALA_SABANA, m_Info);
            }
            else
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCALA_ENROLLABLE, m_Info);
            }

            m_pBicho.GetFlagsCogible().Set(FLAG_BICHO_COGIBLE_SABANA);
        }
        else
        {
            m_Info.pOwner = _pb;
            m_pBicho.SetTipoBicho(TipoBicho.TPB_ESCALA, m_Info);
            if (m_Info.EsAutomatica()) /* AUOTMATICIDAD */
            {
                /* HAY QUE BORRAR FLAGS PARA QUE NO TE SALGA EN QUAD NI PUEDAS HABLAR CON ESTAS COSAS */
                m_pBicho.GetFlagsUsable().Clear(BIT_USABLE_ESCALA);
                m_pBicho.GetFlagsCogible().Clear(FLAG_BICHO_COGIBLE_SABANA);
            }
            else if (m_Info.EsDeSubmarino()) /* AUOTMATICIDAD */
            {
                /* HAY QUE BORRAR FLAGS PARA QUE NO TE SALGA EN QUAD NI PUEDAS HABLAR CON ESTAS COSAS */
                m_pBicho.GetFlagsUsable().Clear(BIT_USABLE_ESCALA);
                m_pBicho.GetFlagsCogible().Clear(FLAG_BICHO_COGIBLE_SABANA);
            }
            else
            {
                m_pBicho.GetFlagsUsable().Set(BIT_USABLE_ESCALA);
            }
        }
        return 0;
    }
    
    public override void Detach()
    {
        // Detach undoes Attach's type and flags. The ladder is deactivated unless it is a sheet
        // hanging above the floor, the same condition used for activating it.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
        m_pBicho.GetFlagsUsable().Clear(BIT_USABLE_ESCALA);
        m_pBicho.GetFlagsCogible().Clear(FLAG_BICHO_COGIBLE_SABANA);

        if (!m_Info.bEsSabana || m_Info.bTocaSuelo)
        {
            Globals.g_pMundo.DesactivaEscala(m_pBicho);
        }
        base.Detach();
    }

    /// <summary>
    /// _uParam must match the message: a TReposicionadoEscala, a TReposicionadoEscalaEnVentana or
    /// the ordering CBicho. A wrong type throws on the cast.
    /// </summary>
    public override void RecibeMensaje(int _imsg, System.Object _uParam)
    {
        switch ((TMensaje)_imsg)
        {
            case TMensaje.MSG_REPOSICIONAESCALA: OnReposicionaEscala((TReposicionadoEscala)_uParam); break;
            case TMensaje.MSG_REPOSICIONAESCALA_EN_VENTANA: OnReposicionaEscalaEnVentana((TReposicionadoEscalaEnVentana)_uParam); break;
            case TMensaje.MSG_ENROLLATE: OnEnrollate((CBicho)_uParam); break;
            case TMensaje.MSG_NO_TERMINES_DE_ENROLLARTE: OnNoTerminesDeEnrollarte(); break;
            case TMensaje.MSG_DESENROLLATE: OnDesenrollate((CBicho)_uParam); break;
            case TMensaje.MSG_SALIDA_DE_CONTENEDOR: OnSalidaContenedor(); break;
            case TMensaje.MSG_ENTRADA_EN_CONTENEDOR:
                if (m_Info.EstaEnCama())
                {
                    m_Info.QuitaDeCama();
                }
                break;
            case TMensaje.MSG_ACTUASOBRE:
                // Acting on an automatic ladder toggles it, but only while nobody is on it: a
                // rolled-up one unrolls and a deployed one rolls up. Other ladders ignore this
                // message.
                if (m_Info.EsAutomatica()) /* se desenrolla en autoamtico y no tiene nada que ver con la ventana*/
                {
                    if (!m_Info.HayAlguienEnLaEscala())
                    {
                        if (!m_Info.EstaDesplegada())
                        {
                            OnDesenrollateAutomatica();
                        }
                        else
                        {
                            OnEnrollateAutomatica();
                        }
                    }
                }
                break;
            case TMensaje.MSG_VAS_A_SER_TRANSFERIDO: break;
            case TMensaje.MSG_HAS_SIDO_TRANSFERIDO: break;
            default: break;
        }
    }

    /// <summary>
    /// Resets every field to its idle default. Creating a new m_Info also drops references held in
    /// the old one, such as the owner and the window.
    /// </summary>
    public void BorraVars()
    {
        m_bDefActiva = false;
        m_pzonaselarriba = null;
        m_pzonaselabajo = null;
        m_Info = new TInfoEscala();
        m_Estado = TEstado.ST_NULO;
        m_pBichoQueMeHaMandadoOrden = null;
        m_uTimerAnim = 0;
        m_uEndTimer = 0;
        m_uFrameMaximoDeDesenrollamiento = 0;
        m_Info.bDibujarComoNoPreferente = false;
        m_Info.bEsDeSubmarino = false;
        m_Info.bEstaEnCama = false;
        // -1 makes StepLadderApply show the whole node chain.
        m_stepNodeCount = -1;
    }
    public void LiberaVars()
    {
    }

    /// <summary>
    /// Fills pszNum with the sheet count over the fusion maximum, for example "3/5", and returns
    /// true only for sheet ladders. For other ladders pszNum is not changed.
    /// </summary>
    public override bool GetFraseNumeritoEnCuad(ref string pszNum, int iLongSz)
    {
        if (m_Info.bEsSabana)
        {
            pszNum = String.Format(CultureInfo.InvariantCulture, "{0:D}/{1:D}", m_Info.uNumSabanas, TablaCantidadesFusion.GetMaxNumFusionesTipoBicho(TipoBicho.TPB_ESCALA_SABANA));
        }
        return (m_Info.bEsSabana);
    }

    /// <summary>
    /// Returns the first wall of _ps1 whose neighbour is _ps2. If there is none, it casts a ray
    /// from _vPosFrom toward _vPosTo in _ps1's map and returns the wall where the ray leaves _ps1.
    /// The result can still be null when the map is not found or nothing is hit.
    /// </summary>
    private TPared get_common_wall(TSector _ps1, TSector _ps2, TVector3 _vPosFrom, TVector3 _vPosTo)
    {
        TPared pPared = null;
        if ((_ps1 != null) && (_ps2 != null))
        {
            uint uNPared = _ps1.GetNumParedes();
            for (uint i = 0; (pPared == null) && (i < uNPared); i++)
            {
                TPared pP = _ps1.GetPared(i);
                if (pP.GetOtroSector() == _ps2)
                {
                    pPared = pP;
                }
            }
        }

        if (pPared == null)
        {
            CMapa _mapa = Globals.g_pMundo.GetMapaSectoresById(_ps1.GetIndiceEscenario());
            if (_mapa != null)
            {
                TVector2 vMove = new TVector2(_vPosTo.x - _vPosFrom.x,
                                               _vPosTo.y - _vPosFrom.y);
                _mapa.GetLambdaSalidaSector(_ps1, new TVector2(_vPosFrom.x, _vPosFrom.y), vMove, ref pPared);
            }
        }

        return pPared;
    }

    private void crea_accesos_escala()
    {
        // One access entity is created for each end that leads into another scenario, using the
        // sector, point, angle and zone read in Init.
        if (m_Info.SubeAOtroEscenario())
        {
            crea_acceso_escala(true, m_Info.GetSectorSubidaOtroEscenario(), m_Info.GetPuntoSubida(), m_Info.GetAnguloSubida(), m_pzonaselarriba);
        }
        if (m_Info.BajaAOtroEscenario())
        {
            crea_acceso_escala(false, m_Info.GetSectorBajadaOtroEscenario(), m_Info.GetPuntoBajada(), m_Info.GetAnguloBajada(), m_pzonaselabajo);
        }
    }

    /// <summary>
    /// Builds a helper entity at the destination point in the other scenario. Its token is "EU_" or
    /// "ED_" plus the ladder's token, and its CComporAccesoEscala points back at this ladder. If
    /// the helper's Init fails, nothing is added to the world.
    /// </summary>
    private void crea_acceso_escala(bool _barriba, TSector pSector, TVector3 _pos, TAngulo _angulo, CZonaSeleccion _pzonasel)
    {
        if (pSector != null)
        {
            CBicho _pb = new CBicho();
            string szToken = "EU_";
            if (!_barriba)
            {
                szToken = "ED_";
            }
            szToken += m_pBicho.GetToken();
            CPuntoManejo _pm = new CPuntoManejo();
            _pm.Init_SolidoSimpleAseguraLlegada();
            _pb.Init(szToken, "NEUTRAL", "MESC", _pm);
            if (_pb.IsOk())
            {
                _pb.SetEscenario(pSector.GetIndiceEscenario());
                _pb.SetPos(_pos);
                _pb.SetAngulo(_angulo);
                _pb.SetSector(pSector);
                // Without a configured zone, a round "Charco" zone of radius DEF_ZONASEL_RADIO is
                // used.
                if (_pzonasel == null)
                {
                    _pzonasel = RegistroZonaSeleccion.CreaZonaSeleccion("Charco");
                    ((CZonaSelCharco)_pzonasel).Init_SinMsb(DEF_ZONASEL_RADIO);
                }
                _pb.SetZonaSeleccion(_pzonasel);
                CComporAccesoEscala _pca = new CComporAccesoEscala();
                _pca.InitBase();
                _pca.m_info.pescala = m_pBicho;
                _pca.m_info.bporarriba = _barriba;
                _pca.m_info.posicion = _pos;
                _pca.m_info.angulo = _angulo;
                _pca.m_info.psector = pSector;
                _pb.PonCompor(_pca);

                // PostInit runs before the helper is added to the world and its lists. The ladder
                // itself is also added to the non-control access list so both ends can be reached.
                _pb.PostInit();
                Globals.g_pMundo.MeteBichoEnMundo(_pb);
                Globals.g_pMundo.MeteBichoEnListas(_pb, (uint)TipoListaBicho.TLB_ACCESO_NO_CONTROL | (uint)TipoListaBicho.TLB_CUERPO_DIALOGO_3D, true);
                Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)TipoListaBicho.TLB_ACCESO_NO_CONTROL, true);

                _pb.Anim_SetColorSiluetaInteresante(ROJO_FLASHEABLE, VERDE_FLASHEABLE, AZUL_FLASHEABLE);
                m_pBicho.Anim_SetColorSiluetaInteresante(ROJO_FLASHEABLE, VERDE_FLASHEABLE, AZUL_FLASHEABLE);

            }
        }
    }

    /// <summary>
    /// Places a deployable ladder against the wall in pRep and works out both ends, the height and
    /// where it will lie once rolled up. The wall must have a twin, and unless bForzar is set the
    /// twin must accept a ladder at that point.
    /// </summary>
    private void OnReposicionaEscala(TReposicionadoEscala pRep, bool bForzar = false)
    {
        TVector2 vPivot = default;
        TVector3 vPosADesplegar = default;
        TPared pPared;
        TAngulo angle = default;
        TVector2 v2 = default;
        TPared pParedBajada = null;
        if (IsOk() && (pRep != null) && (pRep.pPared != null) && (pRep.pPared.GetGemela() != null))
        {
            if (bForzar || pRep.pPared.GetGemela().PuedeDesplegarEscala(pRep.v3PosEnPared, true))
            {
                // The ladder entity stands in the twin wall's sector, 0.01 off the wall. The
                // bottom point sits 12 off the twin and the top point 10 off pRep's wall.
                pPared = pRep.pPared.GetGemela();

                TVector2 vPuntoEnPlanoSector = new TVector2(pRep.v3PosEnPared.x, pRep.v3PosEnPared.y);
                DefsMotores.SeparaParedSinSalirseDelSector(pRep.pPared, vPuntoEnPlanoSector, 10, ref m_Info.PuntoAlto);
                DefsMotores.SeparaParedSinSalirseDelSector(pPared, vPuntoEnPlanoSector, 12, ref m_Info.PuntoBajo);
                DefsMotores.SeparaParedSinSalirseDelSector(pPared, vPuntoEnPlanoSector, DIST_SEP_BICHO_ESCALA_DE_PARED, ref vPosADesplegar);

                GlobalMembers.SubVector(ref vPivot, pPared.GetCoordFinal(), pPared.GetCoordInicial());
                // The facing is the twin wall's direction plus 90 degrees, so the ladder turns
                // away from the wall.
                angle.SetFromVector(vPivot.x, vPivot.y);
                angle.SetSuma(angle, TAngulo.c_90_Ang);

                m_pBicho.Transfer(vPosADesplegar, pPared.GetSector(), angle);

                bool bSectorAlto = (pRep.pPared.GetSector().GetFlags() & (uint)SectorFlag.FLAG_SECTOR_VALLA) > 0;
                m_Info.pSecAlto = pRep.pPared.GetSector();
                m_Info.pSecBajo = pRep.pPared.GetOtroSector();
                m_Info.pParedSubida = pRep.pPared.GetGemela();
                m_Info.pParedBajada = pRep.pPared;
                // A repositioned ladder never leads into another scenario, so any links left from
                // earlier are cleared.
                m_Info.pSectorSubidaOtroEscenario = null;
                m_Info.pSectorBajadaOtroEscenario = null;

                // Height is the difference in floor height under the two end points. Over a fence,
                // the top is corrected first and the tallest fence height is added on top of that.
                m_Info.fAltura = m_Info.pSecAlto.GetAltura(m_Info.PuntoAlto.x, m_Info.PuntoAlto.y) -
                                  m_Info.pSecBajo.GetAltura(m_Info.PuntoBajo.x, m_Info.PuntoBajo.y);
                if (bSectorAlto)
                {
                    /* altura correcta en caso de estar por encima de un sector valla */
                    CorrigePosArribaInfoEspecial(pRep);
                    m_Info.fAltura += CalculaAlturaDeLasVallas(pRep.pPared.GetSector());
                    m_Info.bEstaDesplegadaSobreValla = true;
                }
                else
                {
                    m_Info.bEstaDesplegadaSobreValla = false;
                }

                // Over a fence, the rolled-up position is found by casting from the wall point
                // along the wall normal to the fence sector's exit. The ladder will lie just past
                // that exit in the next sector, facing along the cast.
                if (bSectorAlto)
                {
                    /* BUSCO ADONDE ME VOY AL FINAL DESDE EL SECTOR DE ARRIBA */
                    float fLambda;
                    MapaDefs.HallaNormal(ref v2, pRep.pPared.VecPared);
                    fLambda = pRep.pPared.pSector.GetMapa().GetLambdaSalidaSector(
                                pRep.pPared.pSector,new TVector2(pRep.v3PosEnPared.x, pRep.v3PosEnPared.y), v2, ref pParedBajada);
                    GlobalMembers.ScaleVector(ref v2, v2, fLambda);
                    m_Info.DescPosEscalaUnaVezEnrollada.Posicion.x = pRep.v3PosEnPared.x + v2.x;
                    m_Info.DescPosEscalaUnaVezEnrollada.Posicion.y = pRep.v3PosEnPared.y + v2.y;
                    m_Info.DescPosEscalaUnaVezEnrollada.Posicion.z = pRep.v3PosEnPared.z;
                    pParedBajada.GetOtroSector().TiraHaciaCentroide(ref m_Info.DescPosEscalaUnaVezEnrollada.Posicion);
                    m_Info.DescPosEscalaUnaVezEnrollada.pSector = pParedBajada.GetOtroSector();
                    m_Info.AngUnaVezEnrollada.SetFromVector(v2.x, v2.y);
                }
                else
                {
                    // Elsewhere the rolled-up ladder lies at the wall point, pulled inside the
                    // upper sector and facing along the wall normal.
                    MapaDefs.HallaNormal(ref v2, pRep.pPared.VecPared);
                    m_Info.DescPosEscalaUnaVezEnrollada.Posicion = pRep.v3PosEnPared;
                    pRep.pPared.GetSector().TiraHaciaCentroide(ref m_Info.DescPosEscalaUnaVezEnrollada.Posicion);
                    m_Info.DescPosEscalaUnaVezEnrollada.pSector = pRep.pPared.GetSector();
                    m_Info.AngUnaVezEnrollada.SetFromVector(v2.x, v2.y);
                }
            }
        }
    }

    private void OnReposicionaEscalaEnVentana(TReposicionadoEscalaEnVentana pRep)
    {
        // Only a window entity of type TPB_VENTANA that has window info is accepted; anything else
        // makes this a no-op.
        TInfoVentana pInfoEsp = (pRep != null) && (pRep.pVentana != null) && (pRep.pVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA) ? (TInfoVentana)pRep.pVentana.GetInfoEspecial() : null;
        if (IsOk() && (pInfoEsp != null))
        {
            m_Info.pSecBajo = pInfoEsp.GetDescPosDestinoEnEscala().pSector;
            m_Info.PuntoBajo = pInfoEsp.GetDescPosDestinoEnEscala().Posicion;
            // The height is the drop from 50 above the window's ladder destination down to the
            // floor there. For example, destination z 100 and floor 40 give (100 + 50) - 40 = 110.
            m_Info.fAltura = m_Info.PuntoBajo.z - -50;
            m_Info.PuntoBajo.z = m_Info.pSecBajo.GetAltura(m_Info.PuntoBajo);
            m_Info.fAltura -= m_Info.PuntoBajo.z;
            m_pBicho.Transfer(pInfoEsp.GetDescPosEscalaEnOtroEscenario().Posicion, pInfoEsp.GetDescPosEscalaEnOtroEscenario().pSector, pInfoEsp.GetAnguloEscalaEnOtroEscenario());

            m_Info.bEstaDesplegadaDesdeVentana = true;
            m_Info.pVentana = pRep.pVentana;
            // When a window ladder rolls up, it goes back to the window's position, sector and
            // angle.
            m_Info.DescPosEscalaUnaVezEnrollada.Posicion = m_Info.pVentana.GetPos();
            m_Info.DescPosEscalaUnaVezEnrollada.pSector = m_Info.pVentana.GetSector();
            m_Info.AngUnaVezEnrollada = m_Info.pVentana.GetAngulo();
        }
    }

    private void OnDesenrollate(CBicho pBicho)
    {
        int iFrame;
        float fFrame1;

        // Unrolling starts only from idle, when not already deployed, and with an ordering entity
        // that will be told when it finishes.
        if ((pBicho != null) && (!m_Info.EstaDesplegada()) && (m_Estado == TEstado.ST_NULO))
        {
            m_pBicho.Anim_Quieto(false);
            m_Estado = TEstado.ST_DESENROLLANDOSE;
            m_pBichoQueMeHaMandadoOrden = pBicho; /* APUNTO AL QUE ME HA ORDENADO QUE ME PONGA A CIERTAS COSA */

            if (m_Info.EsSabana()) /* PONGO LA ANIMACION QUE TOCA */
            {
                iFrame = (int)ACT_ESCALA_ACTIVAR_SABANA;
                fFrame1 = m_Info.GetNumSabanas();
            }
            else
            {
                iFrame = (int)ACT_ESCALA_GENERICO;
                if (m_Info.EstaDesplegadaSobreValla())
                {
                    fFrame1 = VELOCIDAD_DESPLIEGUE_ESCALA_EN_LA_VALLA;
                }
                else if (m_Info.EstaDesplegadaDesdeVentana())
                {
                    fFrame1 = VELOCIDAD_DESPLIEGUE_ESCALA_SALIENDO_POR_VENTANA;
                }
                else
                {
                    fFrame1 = VELOCIDAD_DESPLIEGUE_ESCALA;
                }
            }

            // A sheet's full sequence length is the sheet count times the frames per sheet. For
            // example, 3 sheets of length 96 at 9.6 per frame give 30 frames.
            if (m_Info.EsSabana())
            {
                m_uTimerAnim = (uint)(m_Info.GetNumSabanas() * (m_Info.fLongitudSabana / PASO_BASE_FISICO));
            }
            else
            {
                m_uTimerAnim = (uint)m_pBicho.GetAnimador().GetLongitudSecuencia((uint)iFrame);
            }
            if (m_Info.EstaDesplegadaSobreValla())
            {
                m_uTimerAnim += FRAMES_EXTRA_VALLA;
            }
            m_Info.m_v3PosAbajo = m_pBicho.GetPos();
            m_Info.m_v3PosArriba = m_Info.m_v3PosAbajo;
            m_Info.m_v3PosArriba.z += m_Info.fAltura;
            // Frames that actually deploy. With a 30-frame sequence and height 200 (not a sheet),
            // (30 - 2) * 200 / 817.63 = 6.85, so 7 frames are used and the countdown becomes 7 + 2
            // = 9.
            int iTiempoRealDesenrollado = ((int)m_uTimerAnim - (int)FRAME_INICIO_DESPLEGADO_REAL);

            if (m_Info.EsSabana()) /* FRAMES DE DESENROLLAMIENTO DE LA ESCALA */
            {
                // For sheets the length cancels out, so frames = height / 9.6 + 1, capped at the
                // full sequence. For example, height 150 gives 15 + 1 = 16 frames when 30 are
                // available.
                m_uFrameMaximoDeDesenrollamiento = ((uint)((m_Info.fAltura / m_Info.fLongitudSabana) * (m_Info.fLongitudSabana / PASO_BASE_FISICO)) + 1) < m_uTimerAnim ? ((uint)((m_Info.fAltura / m_Info.fLongitudSabana) * (m_Info.fLongitudSabana / PASO_BASE_FISICO)) + 1) : m_uTimerAnim;
            }
            else /* FRAMES DE DESENROLLAMIENTO DE LA ESCALA */
            {
                m_uFrameMaximoDeDesenrollamiento = (uint)(((iTiempoRealDesenrollado) * m_Info.fAltura) / fFrame1) + 1;
            }

            // The count is kept below the full sequence so at least the last frame is never
            // passed.
            if (m_uFrameMaximoDeDesenrollamiento > (m_uTimerAnim - 1))
            {
                m_uFrameMaximoDeDesenrollamiento = m_uTimerAnim - 1;
            }

            m_uTimerAnim = (m_uFrameMaximoDeDesenrollamiento + FRAME_INICIO_DESPLEGADO_REAL); /* LE QUITAMOS LOS 2 PRIMEROS FRAMES DE LA ANIM ... */
            m_uEndTimer = 0;
            if (m_Info.EsSabana()) /* FIJO LA ALTURA DE LOS VOLRENDER PARA QUE SE DIBUJE EN LA PROFUNIDAD BUENA */
            {
                m_pBicho.Anim_SetAlturaVolRender(m_Info.m_v3PosArriba.z - m_pBicho.GetPos().z);
            }
            else
            {
                m_pBicho.Anim_SetAlturaVolRender(m_Info.fAltura);
            }
            // The visual is tied to the top point and draw ordering to the bottom point, so the
            // growing ladder sorts by its base.
            m_pBicho.Anim_FijarVisualDinamico_Ref(m_Info.m_v3PosArriba);
            m_pBicho.Anim_FuerzaPosOrdenacion(m_Info.m_v3PosAbajo);
            m_pBicho.Anim_SetSecLibre((uint)iFrame, -1.0f, 1.0f);
            if (m_Info.bDibujarComoNoPreferente)
            {
                m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
            }
            
            /* METO AL BICHO EN LA LISTA DE LOS QUE SE DIBUJAN EN EL CONTENEDOR DE 3D */
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)TipoListaBicho.TLB_DIBUJALO_CON_3D, true);

            // STEP LADDER

            m_stepLadderTime = m_uTimerAnim;

            if (m_stepLadderTime != 0)
            {
                StepLadderStart(true, USER_STEP_HEIGHT);
            }
        }
    }

    private void OnEnrollate(CBicho pBicho)
    {
        // Rolling up needs only an idle state and an orderer; it does not check that the ladder is
        // deployed.
        if ((pBicho != null) && (m_Estado == TEstado.ST_NULO))
        {
            
            m_pBicho.Anim_Quieto(false);

            // The ladder is deactivated unless it was deployed from a window or is a sheet that
            // does not reach the floor, the same cases in which deploying did not activate it.
            if (!m_Info.bEstaDesplegadaDesdeVentana && (!m_Info.bEsSabana || m_Info.bTocaSuelo))
            {
                Globals.g_pMundo.DesactivaEscala(m_pBicho);
            }

            m_pBicho.GetFlagsUsable().Clear(BIT_USABLE_ESCALA);
            m_Estado = TEstado.ST_ENROLLANDOSE;
            m_pBichoQueMeHaMandadoOrden = pBicho;
            m_Info.bEsUsable = false; /*, primera posicion al salvar*/

            /* HAY QUE QUITARLE LA REFERENCIA AL BICHO EN LA VENTANA SI ES QUE ES QUE E DESDE_VENTANA */
            if ((m_Info.pVentana != null) && (m_Info.pVentana.GetInfoEspecial() != null))
            {
                ((TInfoVentana)m_Info.pVentana.GetInfoEspecial()).pEscala = null;
            }

            int iFrame;
            if (m_Info.EsSabana())
            {
                iFrame = (int)ACT_ESCALA_DESACTIVAR_SABANA;
            }
            else
            {
                iFrame = (int)ACT_ESCALA_GENERICO;
            }
            /* PONGO LA ANIMACION AL REVÉS (EXCEPTO EN LAS SABANAS QUE NO ESTA AL REVÉS) */
            m_uTimerAnim = (m_uFrameMaximoDeDesenrollamiento + FRAME_INICIO_DESPLEGADO_REAL); /* LE QUITAMOS LOS 2 PRIMEROS FRAMES DE LA ANIM ...*/
            m_uEndTimer = 0;
            m_pBicho.Anim_SetSecLibre((uint)iFrame, (m_uTimerAnim - 1), -1);
            if (m_Info.bDibujarComoNoPreferente) 
            {
                m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
            }
            
            /* METO AL BICHO EN LA LISTA DE LOS QUE SE DIBUJAN EN EL CONTENEDOR DE 3D */
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)TipoListaBicho.TLB_DIBUJALO_CON_3D, true);

            // STEP LADDER

            m_stepLadderTime = m_uTimerAnim;

            if (m_stepLadderTime != 0)
            {
                StepLadderStart(false, USER_STEP_HEIGHT);
            }
        }
    }

    /// <summary>
    /// Aborts a roll-up while it is under way. The orderer is notified at once and the ladder ends
    /// undeployed where it stands, or back at its window. It is not moved to the rolled-up resting
    /// position that Run_Enrollandose uses.
    /// </summary>
    private void OnNoTerminesDeEnrollarte()
    {
        if (m_pBichoQueMeHaMandadoOrden != null)
        {
            m_pBicho.Anim_QuitaSecLibre();

            m_pBichoQueMeHaMandadoOrden.RecibeMensaje((int)TMensaje.MSG_TERMINA_DE_DESENROLLARTE, null);
            m_pBichoQueMeHaMandadoOrden = null;
            m_Estado = TEstado.ST_NULO;
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)TipoListaBicho.TLB_DIBUJALO_CON_3D, true);
            m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
            m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
            m_pBicho.Anim_SetAlturaVolRender(VOL_RENDER_DEFECTO);
			
			if (m_Info.EstaDesplegadaDesdeVentana())
            {
				m_pBicho.Transfer(m_Info.pVentana.GetPos(), m_Info.pVentana.GetSector(), m_Info.pVentana.GetAngulo());
			}
			
			m_Info.bEstaDesplegada = false;
			m_Info.bEstaDesplegadaDesdeVentana = false;
			m_Info.bEstaDesplegadaSobreValla = false;
        }
    }

    private void OnSalidaContenedor()
    {
        /* REPONGO HASTA ABAJO PARA QUE NO SE VEA CHAPUCERO EN CARGA */
        if (IsOk())
        {
            // The selection zone is moved back onto the ladder at its collision height.
            if ((m_pBicho.GetZonaSeleccion() != null) && (m_pBicho.GetVolColision() != null))
            {
                m_pBicho.GetZonaSeleccion().SetPos(m_pBicho.GetPos(), m_pBicho.GetVolColision().GetAltura());
            }

            // STEP LADDER
            {
                // Five step nodes are drawn and the stored count is then set back to -1, but
                // StepLadderApply is not called again, so five nodes stay visible until the next
                // apply.
                m_stepNodeCount = 5;
                StepLadderApply();
                m_stepNodeCount = -1;
            }
        }
    }

    private void OnDesenrollateAutomatica()
    {
        // Automatic unrolling needs only an idle, undeployed ladder. It has no orderer, and the
        // frame count always uses the generic sequence and speed.
        if ((!m_Info.EstaDesplegada()) && (m_Estado == TEstado.ST_NULO)) /* NO ASUSTES AL USUARIO LLAMANDO A COSAS NUEVAS*/
        {
            m_pBicho.Anim_QuitaSecLibre();
            m_pBicho.Anim_Quieto(false);
            m_Estado = TEstado.ST_DESENROLLANDOSE_AUTOMATICA;
            m_pBichoQueMeHaMandadoOrden = null;

            int iFrame = (int)ACT_ESCALA_GENERICO;
            float fFrame1 = VELOCIDAD_DESPLIEGUE_ESCALA;

            m_uTimerAnim = (uint)m_pBicho.GetAnimador().GetLongitudSecuencia((uint)iFrame);

            m_Info.m_v3PosAbajo = m_pBicho.GetPos();
            m_Info.m_v3PosArriba = m_Info.m_v3PosAbajo;

            // The fence height is added to fAltura here and taken off again in
            // OnEnrollateAutomatica, so a full cycle leaves the height unchanged as long as the
            // upper sector stays the same.
            if (m_Info.bEstaDesplegadaSobreValla) /* ALTURA DE LA VALLA */
            {
                m_Info.fAltura += CalculaAlturaDeLasVallas(m_Info.pSecAlto);
            }

            m_Info.m_v3PosArriba.z += m_Info.fAltura;
            int iTiempoRealDesenrollado = ((int)m_uTimerAnim - (int)FRAME_INICIO_DESPLEGADO_REAL);

            /* FRAMES DE DESENROLLAMIENTO DE LA ESCALA */
            m_uFrameMaximoDeDesenrollamiento = (uint)(((iTiempoRealDesenrollado) * m_Info.fAltura) / fFrame1) + 1;
            if (m_uFrameMaximoDeDesenrollamiento > (m_uTimerAnim - 1))
            {
                m_uFrameMaximoDeDesenrollamiento = m_uTimerAnim - 1;
            }

            m_uTimerAnim = (m_uFrameMaximoDeDesenrollamiento + FRAME_INICIO_DESPLEGADO_REAL); /* LE QUITAMOS LOS 2 PRIMEROS FRAMES DE LA ANIM ... */
            m_uEndTimer = 0;
            /* FIJO LA ALTURA DE LOS VOLRENDER PARA QUE SE DIBUJE EN LA PROFUNIDAD BUENA */
            m_pBicho.Anim_SetAlturaVolRender(m_Info.fAltura);
            m_pBicho.Anim_FijarVisualDinamico_Ref(m_Info.m_v3PosArriba);
            m_pBicho.Anim_FuerzaPosOrdenacion(m_Info.m_v3PosAbajo);

            /* PONGO LA ANIMACION QUE TOCA */
            m_pBicho.Anim_SetSecLibre((uint)iFrame, -1.0f, 1.0f);
            /* el seclibre pone la velocidad de la animacion */
            if (m_Info.bDibujarComoNoPreferente)
            {
                m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
            }

            // STEP LADDER

            m_stepLadderTime = m_uTimerAnim;
            
            if (m_stepLadderTime != 0)
            {
                StepLadderStart(true, AUTO_STEP_HEIGHT);
            }
        }
    }

    private void OnEnrollateAutomatica()
    {
        if (m_Estado == TEstado.ST_NULO)
        {
            /* PONGO AL BICHO ESTO PARA QUE CORRA Y VUELTA A PONER DE NUEVO EL ACT_ESCALA_GENERICO*/
            m_pBicho.Anim_QuitaSecLibre();
            m_pBicho.Anim_Quieto(false);

            // Deactivation and leaving the 3D dialogue list happen at the start of the roll-up, so
            // the ladder cannot be used while it rolls.
            Globals.g_pMundo.DesactivaEscala(m_pBicho);

            /* SACO AL BICHO DE LA LISTA DE LOS QUE SE DIBUJAN EN EL CONTENEDOR DE 3D */
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)TipoListaBicho.TLB_CUERPO_DIALOGO_3D, true);

            m_Estado = TEstado.ST_ENROLLANDOSE_AUTOMATICA;
            m_pBichoQueMeHaMandadoOrden = null;

            m_Info.bEsUsable = false; /*, primera posicion al salvar*/
            if (m_Info.bEstaDesplegadaSobreValla) /* ALTURA DE LA VALLA */
            {
                m_Info.fAltura -= CalculaAlturaDeLasVallas(m_Info.pSecAlto);
            }

            /* LE DOY LA PISTA CORRECTA */
            int iFrame;
			
            if (m_Info.EsSabana())
            {
                iFrame = (int)ACT_ESCALA_DESACTIVAR_SABANA;
            }
            else
            {
                iFrame = (int)ACT_ESCALA_GENERICO;
            }

            /* PONGO LA ANIMACION AL REVÉS (EXCEPTO EN LAS SABANAS QUE NO ESTA AL REVÉS) */
            m_uTimerAnim = (m_uFrameMaximoDeDesenrollamiento + FRAME_INICIO_DESPLEGADO_REAL); /* LE QUITAMOS LOS 2 PRIMEROS FRAMES DE LA ANIM ... */
            m_uEndTimer = 0;
            m_pBicho.Anim_SetSecLibre((uint)iFrame, (m_uTimerAnim - 1), -1);
            if (m_Info.bDibujarComoNoPreferente) 
            {
                m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
            }
        }
    }

    /// <summary>
    /// Moves the top end across a fence. From the wall point on the floor it steps 22.14 along the
    /// wall's normal and takes the nearest sector. A walkable sector becomes the top. Otherwise it
    /// traces up to 1000 units further to the wall it hits and uses the sector beyond that wall.
    /// </summary>
    private void CorrigePosArribaInfoEspecial(TReposicionadoEscala pRepPos)
    {
        TVector2 vDif = default;
        TVector3 p1 = default, p2 = default;
        TSector pSecCercano;
        float rLambda = 0;

        if (pRepPos != null)
        {
            GlobalMembers.SubVector(ref vDif, m_Info.pParedBajada.GetCoordFinal(), m_Info.pParedBajada.GetCoordInicial());
            TVector2 vNormal = new TVector2(-vDif.y, vDif.x);
            GlobalMembers.NormalizeVector(ref vNormal);
            GlobalMembers.ScaleVector(ref vNormal, vNormal, Math.Abs(GROSOR_VALLA));

            p1 = pRepPos.v3PosEnPared; /* esta en el sector bajo */
            m_Info.pParedBajada.GetSector().TiraHaciaCentroide(ref p1); p1.z = m_Info.pParedBajada.GetSector().GetAltura(p1);
            p2 = p1;
            p2.x += vNormal.x;
            p2.y += vNormal.y;
            pSecCercano = m_Info.pParedBajada.GetSector().GetMapa().FindSectorCercano(p1, p2, m_Info.pParedBajada.GetSector());
            if (pSecCercano != null)
            {
                if (pSecCercano.EsTransitable())
                {
                    m_Info.pSecAlto = pSecCercano;
                    m_Info.PuntoAlto = p2;
                    m_Info.PuntoAlto.z = pSecCercano.GetAltura(m_Info.PuntoAlto);
                }
                else
                {
                    TPared pP = null;
                    TVector2 q1, q2;
                    GlobalMembers.ScaleVector(ref vNormal, vNormal, 1000); /* 10 metros le doy de margen a la búsqueda de pared para ver en la que me estrello */
                    p1 = p2;
                    p2.x += vNormal.x;
                    p2.y += vNormal.y;
                    q1 = new TVector2(p1.x, p1.y);
                    q2 = new TVector2(p2.x, p2.y);
                    // rLambda is the fraction of the 1000-unit trace where the wall is hit, so the
                    // top point is p1 + rLambda * trace before being pulled into the sector.
                    pSecCercano.GetMapa().TraceLineMoveBuscaParedDeschoque(q1, q2, pSecCercano, 0, 0, ref pP, ref rLambda);
                    m_Info.pSecAlto = pP.GetOtroSector();
                    GlobalMembers.ScaleVector(ref vNormal, vNormal, rLambda);
                    p1.x += vNormal.x; p1.y += vNormal.y;
                    m_Info.PuntoAlto = p1;
                    m_Info.pSecAlto.TiraHaciaCentroide(ref m_Info.PuntoAlto);
                    m_Info.PuntoAlto.z = m_Info.pSecAlto.GetAltura(m_Info.PuntoAlto);
                }
            }
        }
    }

    /// <summary>
    /// Returns the tallest height among the fence connections of pSector that have fence info. If
    /// none has a height of 0 or more, it returns ALTURA_STANDARD_VALLA; heights of 20 and 30 give
    /// 30, and a single fence of height 0 gives 0.
    /// </summary>
    private float CalculaAlturaDeLasVallas(TSector pSector)
    {
        float rMaxAltura = -1;
        if ((pSector != null) && (pSector.m_pConectividadesPorValla != null))
        {
            TConectividadValla pCon;
            TInfoValla pInfoVal;
            for (int i = 0; i < pSector.m_pConectividadesPorValla.Cuenta(); i++)
            {
                pCon = pSector.m_pConectividadesPorValla.GetpElem(i);
                pInfoVal = (pCon != null) && (pCon.pValla != null) ? (TInfoValla)pCon.pValla.GetInfoEspecial() : null;
                if ((pInfoVal != null) && (pInfoVal.fAltura > rMaxAltura))
                {
                    rMaxAltura = pInfoVal.fAltura;
                }
            }
        }
        return (rMaxAltura < 0) ? ALTURA_STANDARD_VALLA : rMaxAltura;
    }

    private void Run_Desenrollandose()
    {
        // The step nodes are updated before the countdown is decremented, so each call draws the
        // state for the remaining frames as they were at its start.
        if (m_stepLadderTime != 0)
        {
            StepLadderUpdate(true);
        }

        m_uTimerAnim--;
        // The end is detected by equality, so the countdown must start above m_uEndTimer. The
        // start routines make it at least 2 above.
        if (m_uTimerAnim == m_uEndTimer)
        {
			m_pBicho.Anim_QuitaSecLibre();
			m_pBicho.GetFlagsUsable().Set(BIT_USABLE_ESCALA);
			// The ladder becomes usable and the orderer is notified before the world lists and the
			// selection zone are updated.
			m_pBichoQueMeHaMandadoOrden.RecibeMensaje((int)TMensaje.MSG_TERMINA_DE_DESENROLLARTE, null);
			m_pBichoQueMeHaMandadoOrden = null;
			m_Estado = TEstado.ST_NULO;
			m_Info.bEstaDesplegada = true;
			m_Info.bEsUsable = true;
			Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)TipoListaBicho.TLB_DIBUJALO_CON_3D, true);

			if ((m_Info.pVentana!=null) && (m_Info.pVentana.GetInfoEspecial()!=null))
            {
                /* HAY QUE PONERLE LA REF DEL BICHO A LA VENTANA */
                TInfoVentana infoVentana = ((TInfoVentana)m_Info.pVentana.GetInfoEspecial());
                infoVentana.pEscala = m_pBicho;
            }

            /* PONGO EL CZONASEL ENCIMA DE LA ESCALA */
            CZonaSeleccionEscala z = (CZonaSeleccionEscala)m_pBicho.GetZonaSeleccion();
            float alt = 0;
            if (z != null)
            {
                z.LigaEscala(m_pBicho);
                if (m_pBicho.GetVolColision() != null)
                {
                    alt = m_pBicho.GetVolColision().GetAltura();
                }
                // A sheet hangs from the top point. Its bottom is top z minus sheets times length,
                // raised to the floor if lower. For example, top 300, 3 sheets of 96 and floor 40:
                // 300 - 288 = 12, which is below 40, so it touches the floor and the zone starts
                // at 40.
                if (m_Info.EsSabana())
                {
                    float fSuelo = m_Info.pSecBajo.GetAltura(m_Info.PuntoBajo); /* ALTURA EN LA COORDENADA X1Y1 DE LA ESCALA*/
                    float fSecTmp = (m_Info.m_v3PosArriba.z - (m_Info.GetNumSabanas() * m_Info.fLongitudSabana));
                    if (fSecTmp < fSuelo)
                    {
                        m_Info.bTocaSuelo = true;
                        m_Info.fAlturaSabana = fSuelo;
                    }
                    else
                    {
                        m_Info.bTocaSuelo = false;
                        m_Info.fAlturaSabana = fSecTmp;
                    }

                    z.SetPos(new TVector3(m_Info.m_v3PosArriba.x, m_Info.m_v3PosArriba.y, m_Info.fAlturaSabana),(m_Info.GetNumSabanas() * m_Info.fLongitudSabana));
                    z.m_fAltura = (m_Info.GetNumSabanas() * m_Info.fLongitudSabana);
                    // The zone height is cut so it never reaches above the top point. In the
                    // example, 288 + 40 = 328 exceeds 300, so 288 is cut by 28 to 260.
                    if (z.m_fAltura + m_Info.fAlturaSabana > m_Info.m_v3PosArriba.z)
                    {
                        z.m_fAltura -= ((z.m_fAltura + m_Info.fAlturaSabana) - m_Info.m_v3PosArriba.z);
                    }
                }
                else
                {
                    z.SetPos(m_pBicho.GetPos(), alt);
                }
                z.SetAng(m_pBicho.GetAngulo());
                z.SetEscenario(m_pBicho.m_nEscenario);
            }

            // Activation at the end of unrolling skips hatch ladders, window ladders and sheets
            // that do not reach the floor.
            if (!m_Info.EsDeSubmarino() && !m_Info.EstaDesplegadaDesdeVentana())
            {
                if ((!m_Info.EsSabana() || m_Info.bTocaSuelo))
                {
                    Globals.g_pMundo.ActivaEscala(m_pBicho);
                }
            }
        }
    }
    private void Run_Enrollandose()
    {
        if (m_stepLadderTime != 0)
        {
            StepLadderUpdate(false);
        }

        m_uTimerAnim--;
        if (m_uTimerAnim == m_uEndTimer)
        {
            m_pBicho.Anim_QuitaSecLibre();

			/* Reposiciono al BICHO*/

            m_pBichoQueMeHaMandadoOrden.RecibeMensaje((int)TMensaje.MSG_TERMINA_DE_DESENROLLARTE, null);
            m_pBichoQueMeHaMandadoOrden = null;
            m_Estado = TEstado.ST_NULO;
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)TipoListaBicho.TLB_DIBUJALO_CON_3D, true);
            m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
            m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
            m_pBicho.Anim_SetAlturaVolRender(VOL_RENDER_DEFECTO);
            // When done, the entity is moved to the rolled-up position chosen by
            // OnReposicionaEscala or the window handler.
            m_pBicho.Transfer(m_Info.DescPosEscalaUnaVezEnrollada.Posicion,
                              m_Info.DescPosEscalaUnaVezEnrollada.pSector,
                              m_Info.AngUnaVezEnrollada);
            m_Info.bEstaDesplegada = false;
            m_Info.bEstaDesplegadaDesdeVentana = false;
            m_Info.bEstaDesplegadaSobreValla = false;
        }
    }

    private void Run_DesenrollandoseAutomatica()
    {
        if (m_stepLadderTime != 0)
        {
            StepLadderUpdate(true);
        }

        CZonaSeleccionEscala z;
        float alt = 0;
        m_uTimerAnim--;
        // Here the end is detected with <= rather than equality. Activation and the usable bit are
        // set without the sheet and window checks the manual path makes.
        if (m_uTimerAnim <= m_uEndTimer)
        {
            m_pBicho.Anim_QuitaSecLibre();
            Globals.g_pMundo.ActivaEscala(m_pBicho);
            m_pBicho.GetFlagsUsable().Set(BIT_USABLE_ESCALA);
            m_pBichoQueMeHaMandadoOrden = null;
            m_Estado = TEstado.ST_NULO;
            m_Info.bEstaDesplegada = true;
            m_Info.bEsUsable = true;
            m_pBicho.Anim_Quieto(true);
            Globals.g_pMundo.SacaBichoDeListas(m_pBicho, (uint)TipoListaBicho.TLB_DIBUJALO_CON_3D, true);


            /* PONGO EL CZONASEL ENCIMA DE LA ESCALA */
            z = (CZonaSeleccionEscala)m_pBicho.GetZonaSeleccion();
            if (z != null)
            {
                z.LigaEscala(m_pBicho);
                if (m_pBicho.GetVolColision() != null)
                {
                    alt = m_pBicho.GetVolColision().GetAltura();
                }
                z.SetPos(m_pBicho.GetPos(), alt);
                z.SetAng(m_pBicho.GetAngulo());
                z.SetEscenario(m_pBicho.m_nEscenario);
            }
        }
    }

    /// <summary>
    /// Automatic roll-up has no step-node update. When it ends, the ladder is parked rolled up at
    /// the top point, held still on the first frame and put back in the 3D dialogue list.
    /// </summary>
    private void Run_EnrollandoseAutomatica()
    {
        m_uTimerAnim--;

        if (m_uTimerAnim == m_uEndTimer)
        {
            m_pBicho.Anim_QuitaSecLibre();
            m_pBichoQueMeHaMandadoOrden = null;
            m_Estado = TEstado.ST_NULO;
            m_pBicho.GetFlagsUsable().Clear(BIT_USABLE_ESCALA);

            /* Reposiciono al BICHO*/
            m_pBicho.Anim_QuitaFijarVisualDinamico_Ref();
            m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
            m_pBicho.Anim_SetAlturaVolRender(VOL_RENDER_DEFECTO);
            m_pBicho.Anim_FijarVisualDinamico_Ref(m_Info.PuntoAlto);
            m_pBicho.Anim_FuerzaPosOrdenacion(m_Info.PuntoAlto);
            m_pBicho.Anim_SetSecLibre(ACT_ESCALA_GENERICO, 0, 0);
            if (m_Info.bDibujarComoNoPreferente)
            {
                m_pBicho.GetAnimador().Anim_SetVisualComoNoPreferente();
            }

            /* METO AL BICHO EN LA LISTA DE LOS QUE SE DIBUJAN EN EL CONTENEDOR DE 3D */
            m_pBicho.Anim_Quieto(true);
            Globals.g_pMundo.MeteBichoEnListas(m_pBicho, (uint)TipoListaBicho.TLB_CUERPO_DIALOGO_3D, true);

            m_Info.bEstaDesplegada = false;
            m_Info.bEstaDesplegadaDesdeVentana = false;
        }
    }

    /// <summary>
    /// On read, this restores m_Info's owner link to this component's entity.
    /// </summary>
    private int MiSav(ISavRW _pRW)
    {
        if ((_pRW.IsReading()))
        {
            m_Info.pOwner = m_pBicho;
        }
        return 0;
    }

    public override int Serialise(ISavRW _pRW)
    {
        // On read, the fields are reset first so values not covered by the save start from their
        // defaults.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk())
        {
            // Fields are read and written in this fixed order by the same code. Any change here
            // has to keep saving and loading in step, and the state is stored as a single byte.
            m_bDefActiva = _pRW.savType(m_bDefActiva);
            m_pb = _pRW.savType(m_pb);
            m_pa = _pRW.savType(m_pa);

            m_Info.Serialise(_pRW);
            m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
            m_pBichoQueMeHaMandadoOrden = _pRW.savPtr(m_pBichoQueMeHaMandadoOrden);
            m_uTimerAnim = _pRW.savType(m_uTimerAnim);
            m_uEndTimer = _pRW.savType(m_uEndTimer);
            m_uFrameMaximoDeDesenrollamiento = _pRW.savType(m_uFrameMaximoDeDesenrollamiento);
            m_stepLadderTime = _pRW.savType(m_stepLadderTime);
            m_stepHeight = _pRW.savType(m_stepHeight);
            m_stepNodeCount = _pRW.savType(m_stepNodeCount);

            // After loading, the saved step-node count is drawn at once so a ladder saved
            // mid-animation looks the same.
            if (_pRW.IsReading())
            {
                StepLadderApply();
            }
        }
        return 0;
    }

    private void StepLadderStart(bool aReverseFlag, float aStepSize)
    {
        // The "BASE" clip is started on the 3D controller before the first node update. The step
        // size is set before StepLadderUpdate divides by it.
        m_pBicho.GetAnimador().GetCtrlAnim().GetControladorAnimacion3d().Play("BASE", -1, false, 0.0f);
        m_stepHeight = aStepSize;
        StepLadderUpdate(aReverseFlag);
    }

    private void StepLadderUpdate(bool reverseDirection)
    {
        // While unrolling, elapsed time (total minus remaining) sets the length; while rolling up,
        // the remaining time does. For example, height 200, total 9, 5 left while unrolling: 200 *
        // 4 / 9 = 88.9, and 88.9 / 13.4 = 6.6, so 6 nodes.
        uint time = reverseDirection ? m_stepLadderTime - m_uTimerAnim : m_uTimerAnim;
        float pos = m_Info.fAltura * time / m_stepLadderTime;
        pos /= m_stepHeight;
        m_stepNodeCount = (int)pos;

        StepLadderApply();
    }

    /// <summary>
    /// Walks the chain of first children of the 3D prefab. It skips up to three levels, then shows
    /// one node per counted step and scales the node where the walk stops to zero. Children inherit
    /// that scale, so everything below it is hidden too. A negative count shows every node in the
    /// chain.
    /// </summary>
    private void StepLadderApply()
    {
        if (m_pBicho.GetAnimador() != null &&
            m_pBicho.GetAnimador().GetCtrlAnim() != null)
        {
            CControladorAnimacion3d anim = m_pBicho.GetAnimador().GetCtrlAnim().GetControladorAnimacion3d();

            if (anim != null)
            {
                Transform transform = anim.m_abiPrefab.transform;

                // The first three levels of first children are the prefab's base and are never
                // scaled here.
                for (int k = 0; transform != null && transform.childCount > 0 && k < 3; ++k)
                {
                    transform = transform.GetChild(0);
                }

                float pos = m_stepNodeCount;

                if (pos >= 0)
                {
                    // The walk also stops at a node with no children. That node is then the one
                    // scaled to zero, even if the count has not run out.
                    while (transform != null && 
                           transform.childCount > 0 && 
                           pos > 0.0f)
                    {
                        transform.localScale = Vector3.one;
                        transform = transform.childCount != 0 ? transform.GetChild(0) : null;
                        --pos;
                    }

                    if (transform != null)
                    {
                        transform.localScale = Vector3.zero;
                    }
                }
                else
                {
                    while (transform != null)
                    {
                        transform.localScale = Vector3.one;
                        transform = transform.childCount != 0 ? transform.GetChild(0) : null;
                    }
                }
            }
        }
    }
}
