/*
 * Manages the lifecycle and per-frame highlighting of a world object. It builds a virtual
 * silhouette animator from the shape of the object's selection zone, resets fields to defaults
 * (BorraVars), and releases references after taking the object off the world's lists (LiberaVars).
 * It updates the lit flag in night missions and creates an inventory grid from a keyed animation
 * name. ComprobacionesFlasheable picks one silhouette colour and mode from a priority chain of
 * flash flags and timers, falls back to ComprobacionesEnemigoFlasheable, and switches the
 * silhouette off when nothing matches. A static switch marks when a debug dummy is being created.
 */
using UnityEngine;

public partial class CBicho : CReceptorMensajes
{
    /// <summary>
    /// Runs only when a selection zone exists and reports IsOk. Any previous silhouette animator is
    /// ended before a fresh CAnm2D replaces it. The zone type picks the shape: polygon prisms for
    /// poly3d, line-extrusion and ladder zones, and cylinders for cylinder and puddle zones.
    /// Rotovar and unknown types leave bEsSilueta false, so the new animator is dropped and
    /// m_uTipoSiluetaVirtual keeps its previous value.
    /// </summary>
    private void CreaSiluetaVirtual_ZonaSeleccion()
    {
        if (m_pZonaSeleccion != null && m_pZonaSeleccion.IsOk())
        {
            bool bEsSilueta = false;
            if (m_pAnimadorSilueta != null)
            {
                m_pAnimadorSilueta.End();
            }

            m_pAnimadorSilueta = new CAnm2D();
            TVector3 vPos;
            // A zone with a fixed position places the silhouette at that position with a zero
            // angle. Otherwise the silhouette follows the object's own position and its GetAngulo.
            // Both tests below check the same condition, so position and angle always come from
            // the same source.
            if (m_pZonaSeleccion.TienePosFijada())
            {
                vPos = m_pZonaSeleccion.GetPos();
            }
            else
            {
                vPos = m_DescPos.Posicion;
            }
            TAngulo Ang;
            if (m_pZonaSeleccion.TienePosFijada())
            {
                Ang = TAngulo.c_ZeroAng;
            }
            else
            {
                Ang = GetAngulo();
            }

            int TipoZonaSel = m_pZonaSeleccion.GetTipoZonaSeleccion();
            switch (TipoZonaSel)
            {
                case (int)CZonaSeleccion.ZONASELECCION_POLY3D:
                    CZonaSelPoly3d pPolyz = (CZonaSelPoly3d)m_pZonaSeleccion;
                    TVector2[] pvVert = pPolyz.GetPoligono().GetVertices();
                    // The zone's own polygon vertices are extruded to the zone's height.
                    m_pAnimadorSilueta.Init(m_nEscenario, pPolyz.GetPoligono().GetNVertices(), pvVert, pPolyz.GetAltura(), DUMMY_SILUETA_VIRTUAL);
                    m_pAnimadorSilueta.SetPosicion(vPos);
                    m_pAnimadorSilueta.SetAngulo(Ang);
                    bEsSilueta = true;
                    break;
                case (int)CZonaSeleccion.ZONASELECCION_CILINDRO:
                    CZonaSelCilindro pCil = (CZonaSelCilindro)m_pZonaSeleccion;
                    float fRadio = pCil.GetRadio();
                    float fAltura = pCil.GetAltura();
                    m_pAnimadorSilueta.Init(m_nEscenario, fRadio, fAltura, DUMMY_SILUETA_VIRTUAL);
                    m_pAnimadorSilueta.SetPosicion(vPos);
                    m_pAnimadorSilueta.SetAngulo(Ang);
                    bEsSilueta = true;
                    break;
                case (int)CZonaSeleccion.ZONASELECCION_LINEXTRU:
                    CZonaSelLinExtru pLinExtru = (CZonaSelLinExtru)m_pZonaSeleccion;
                    float izda = 0.0f;
                    float der = 0.0f;
                    // The out parameters arrive right width first, then left width. The rectangle
                    // spans x from -1-lerp_ant to 1-lerp_ant and y from -der to izda. Example: der
                    // 0.5, izda 0.3 and lerp_ant 0.2 give x from -1.2 to 0.8 and y from -0.5 to
                    // 0.3. Vertex 0 is then (0.8,-0.5) and vertex 3 is (-1.2,-0.5).
                    pLinExtru.GetAnchoLinExtru(ref der, ref izda);
                    float lerp_ant = pLinExtru.GetDespAtras();

                    CPolygon2 PolySil = new CPolygon2();
                    PolySil.Init(4);
                    PolySil.SetVertex(3, new TVector2(-1 - lerp_ant, -der));
                    PolySil.SetVertex(2, new TVector2(-1 - lerp_ant,  izda));
                    PolySil.SetVertex(1, new TVector2( 1 - lerp_ant,  izda));
                    PolySil.SetVertex(0, new TVector2( 1 - lerp_ant, -der));

                    m_pAnimadorSilueta.Init(m_nEscenario, PolySil.GetNVertices(), PolySil.GetVertices(), pLinExtru.GetAltura(), DUMMY_SILUETA_VIRTUAL);

                    m_pAnimadorSilueta.SetPosicion(vPos);
                    m_pAnimadorSilueta.SetAngulo(Ang);
                    bEsSilueta = true;
                    break;
                case (int)CZonaSeleccion.ZONASELECCION_ESCALA:
                    CZonaSeleccionEscala pEscala = (CZonaSeleccionEscala)m_pZonaSeleccion;
                    float fSemiAnchura = pEscala.GetSemiAnchura();
                    CPolygon2 PolyLin = new CPolygon2();
                    PolyLin.Init(4);
                    // This is the same rectangle as the line extrusion, but symmetric and with no
                    // backward shift. For example, fSemiAnchura 0.4 gives x from -1 to 1 and y
                    // from -0.4 to 0.4, at the ladder zone's height.
                    PolyLin.SetVertex(3, new TVector2(-1, -fSemiAnchura));
                    PolyLin.SetVertex(2, new TVector2(-1, fSemiAnchura));
                    PolyLin.SetVertex(1, new TVector2(1, fSemiAnchura));
                    PolyLin.SetVertex(0, new TVector2(1, -fSemiAnchura));
                    m_pAnimadorSilueta.Init(m_nEscenario, PolyLin.GetNVertices(), PolyLin.GetVertices(), pEscala.GetAltura(), DUMMY_SILUETA_VIRTUAL);
                    m_pAnimadorSilueta.SetPosicion(vPos);
                    m_pAnimadorSilueta.SetAngulo(Ang);
                    bEsSilueta = true;
                    break;
                case (int)CZonaSeleccion.ZONASELECCION_CHARCO:
                    CZonaSelCharco pCharco = (CZonaSelCharco)m_pZonaSeleccion;
                    // A puddle becomes a cylinder of the zone's radius with a fixed height of 1.0,
                    // whatever the zone's own height.
                    m_pAnimadorSilueta.Init(m_nEscenario, pCharco.GetRadio(), 1.0f, DUMMY_SILUETA_VIRTUAL);
                    m_pAnimadorSilueta.SetPosicion(vPos);
                    m_pAnimadorSilueta.SetAngulo(Ang);
                    bEsSilueta = true;
                    break;
                // These two types get no silhouette, so the animator created above is discarded
                // after the switch.
                case (int)CZonaSeleccion.ZONASELECCION_POLYZ_ROTOVAR:
                case (int)CZonaSeleccion.ZONASELECCION_CILINDRO_ROTOVAR:
                    break;
                default:
                    break;
            }

            // Only zones that got a shape are made paintable and non-maskable and linked to the
            // selection zone. Only here is m_uTipoSiluetaVirtual set to 2.
            if (bEsSilueta)
            {
                m_pAnimadorSilueta.SetPintable(true);
                m_pAnimadorSilueta.SetEsEnmascarable(false);
                m_pAnimadorSilueta.SetVisualGraficoNoPintable(0);
                m_pAnimadorSilueta.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_ULTIMO);
                m_pAnimadorSilueta.SetUsaSilueta(m_pZonaSeleccion);
                m_uTipoSiluetaVirtual = 2;
            }
            else
            {
                // The previous animator was already ended above, so the field ends up null and no
                // silhouette is left.
                m_pAnimadorSilueta = null;
            }
        }
    }

    /// <summary>
    /// Sets every field to its starting value. Most become null, zero or false, but some do not:
    /// collision type 6, both side fields 2, the three paintable flags true, m_bVisibleEnLibreta
    /// true and m_PosTablaSonidosESA -1. The three flag sets are cleared through ClearAll, and
    /// m_DescPos and the two kill positions are reset through DP_NULL.
    /// </summary>
    private void BorraVars()
    {
        m_pVista = null;
        m_pMotor = null;
        m_pOido = null;
        m_pOlfato = null;
        m_pUsaHab = null;
        m_pCompor = null;
        m_pZonaSeleccion = null;
        m_pAnimador = null;
        m_pAnimador2d = null;
        m_pAnimadorSilueta = null;
        m_uTipoSiluetaVirtual = 0;

        m_bActualizaPosEnContenedor = true;
        m_pBichoHabitaculoEnElQueEsta = null;
        m_pElementoTransferPasado = null;
        m_pBichoContenedorEnElQueEsta = null;
        m_pBichoRemolqueEnElQueEsta = null;
        m_pBichoEsconditeEnElQueEsta = null;
        // The collision type starts at 6, not zero.
        m_uTipoColision = 6;
        m_uNumVisitado = 0;
        m_nEstadoFisico = TEstadoFisico.FST_ANDANDO;
        m_pHabitaculo = null;
        m_pPuntoManejo = null;
        m_pEncuesta = null;
        m_pVolColision = null;
        // The initial and current side both start at 2. LiberaVars removes the object from a side
        // list only for sides 0 and 1.
        m_uTipoBandoInicial = 2;
        m_uTipoBandoActual = 2;
        m_nEscenario = 0;
        m_DescPos.DP_NULL();
        m_pAristaRailes = null;
        m_fParamArista = 0.0f;
        m_pFachadaEnLaQueEsta = null;
        m_bSentidoDefecto = false;
        m_Angulo.SetZero();
        m_pInfoAliado = null;
        m_pContenedor = null;
        m_eTipoBicho = TipoBicho.TPB_NULL;
        m_pvInfoEspecial = null;

        m_bPintable = true;
        m_bPintablePorVisibilidadAlemanes = true;
        m_bPintableDefinitivo = true;

        m_TipoTrazaBicho = TTipoTrazaBicho.TRAZA_TT_NODEFINIDO;
        m_SubTipoTrazaBicho = TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_NODEFINIDO;

        m_pCuadricula = null;
        m_pInfoBichoEnCuadricula = null;

        m_iVidaInicial = 0;
        m_iVidaActual = 0;
        m_ColorPuntoLibreta = TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO;
        m_iHTip = 0;

        m_bIniciativaPropia = false;
        m_bPuedoSerDetenido = false;

        m_pBichoRemolqueEnElQueEsta = null;

        m_Rango = 0;

        m_bGfxEnCuadriculaDependeCompor = false;
        m_DescPosDesdeLaQueMeMataron.DP_NULL();
        m_DescPosVentanaDesdeLaQueMeMataron.DP_NULL();
        m_pBichoQueMeMato = null;
        m_uTipoAsesinato = 0;
        m_pVentanaDesdelaQueMeMato = null;
        m_pGEL = null;
        m_pDummy = null;
        m_bVisibleEnLibreta = true;

        m_pBichoTransferVentana = null;
        m_pBichoTransferPuerta = null;
        m_pBichoTransferEscala = null;
        m_pBichoTransferGancho = null;
        m_pBichoTransferAccesoEscala = null;

        m_pPosicion = null;

        m_NewPosSiguienteVuelta = TVector3.Zero;
        m_NewAnguloSiguienteVuelta.SetZero();
        m_pNewSectorSiguienteVuelta = null;

        // Each axis is set to 100000000 instead of zero, so this stored position does not coincide
        // with an object standing at the origin.
        m_PosTramosCreados.x = 100000000;
        m_PosTramosCreados.y = 100000000;
        m_PosTramosCreados.z = 100000000;
        m_uNumVisitaTramos = 0;

        m_iNumAtacantes = 0;
        m_bCambiandoPostura = false;
        m_pTransferQueUsare = null;
        m_MotivoUsoTransfer = TUsoTransfer.UTR_NULO;
        m_pBichoVehiculoInteriorEnElQueEsta = null;
        m_pBichoAsientoConductorEnElQueEsta = null;
        m_pBichoAsientoArtilleroEnElQueEsta = null;

        m_bSoyTransferibleAAleman = false;
        m_bSoyTransferibleAChusma = false;
        m_bNoTransferiblePorUso = false;

        m_FlagsTarget.ClearAll();
        m_FlagsFlasheo.ClearAll();
        m_FlagsYippee.ClearAll();

        m_uPesoEnGramos = 0;

        m_pFocoAsociado = null;

        m_pDatosVistaCompartidaChusma = null;

        m_pMuertoHeSidoAtendidoPor = null;
        m_bPendienteLanzarFlasheadoPorSeleccion = false;
        m_iTiempoFlasheadoPorContenedor = 0;
        m_iTiempoFlasheadoPorClick = 0;

        m_ColorSiluetaInteresante.r = 0;
        m_ColorSiluetaInteresante.g = 0;
        m_ColorSiluetaInteresante.b = 0;
        m_bTieneColorSiluetaInteresante = false;
        m_sTokenJPG = "";
        m_bHabloEnAleman = false;
        m_bHabloEnJapones = false;

        m_pRemolque = null;

        m_bEstoyCambiandoDeEscenario = false;
        m_iEscenarioAlQueVoy = 0;
        m_bNoPintableEnInventario = false;
        //Aguaaa
        m_bRecienSumergido = false;
        m_bRecienEmergido = false;

        m_bJugadorEstaIntercambiando = false;

        m_bEsFantasma = false;
        m_pGestorAnimDisparo = null;
        // This table position starts at -1, not 0.
        m_PosTablaSonidosESA = -1;
    }

    /// <summary>
    /// Takes the object off the world's lists that can still hold it, then ends the action list and
    /// nulls the owned references. The animator test must come before those fields are nulled, or
    /// the animator list would keep this object. An object on side 2 or any other value is not
    /// removed from either side list.
    /// </summary>
    private void LiberaVars()
    {
        //Mundo ha de dejar de referenciar a este bicho, con lo que no quedan referencias a el.
        if (m_pAnimador != null || m_pAnimador2d != null || m_pAnimadorSilueta != null)
        {
            Globals.g_pMundo.SacaBichoDeListaConAnimador(this);
        }

        // Sides 0 and 1 each have their own world list. The current side, not the initial one,
        // decides which list is left.
        if (m_uTipoBandoActual == 0)
        {
            Globals.g_pMundo.SacaBichoDeListaBandoAliado(this);
        }

        if (m_uTipoBandoActual == 1)
        {
            Globals.g_pMundo.SacaBichoDeListaBandoAleman(this);
        }

        m_ListaAcciones.End();

        m_pVista = null;
        m_pMotor = null;
        m_pOido = null;
        m_pOlfato = null;
        m_pUsaHab = null;
        m_pCompor = null;
        m_pZonaSeleccion = null;
        m_pVolColision = null;
        m_pAnimador = null;
        m_pAnimador2d = null;
        m_pAnimadorSilueta = null;
        m_pHabitaculo = null;
        m_pPuntoManejo = null;
        m_pEncuesta = null;
        m_pContenedor = null;

        m_pCuadricula = null;
        m_pInfoBichoEnCuadricula = null;
        m_pGEL = null;
        m_pElementoTransferPasado = null;
        m_sTokenJPG = "";
        m_pRemolque = null;
        m_pGestorAnimDisparo = null;
    }

    /// <summary>
    /// Only night missions are handled; in other missions the lit flag is left as it was. The
    /// status is cleared before the query, so a light found on an earlier call is never kept. When
    /// the object is lit, the flag is set and the object registers with the light that lit it, if
    /// one was reported.
    /// </summary>
    private void ComprobacionesRespectoAFocos()
    {
        if (Globals.g_pMundo.EsMisionNocturna())
        {
            m_StatusIlu.bIluminado = false;
            m_StatusIlu.pFoco = null;
            Globals.g_pMundo.GetStatusIluminacion(m_DescPos.Posicion, m_nEscenario, m_StatusIlu);
            if (m_StatusIlu.bIluminado)
            {
                PonFlagIluminado();
                if (m_StatusIlu.pFoco != null)
                {
                    m_StatusIlu.pFoco.InsertaBichoEnListaIluminados(this);
                }
            }
            else
            {
                QuitaFlagIluminado();
            }
        }

    }

    /// <summary>
    /// Checks the flash sources in a fixed priority order and applies the first match's colour and
    /// silhouette mode. It returns whether a silhouette is shown. When the object is inside a
    /// compartment, trailer or container, the click timer is zeroed, so the click branch below
    /// clears its own flag on this same call.
    /// </summary>
    private bool ComprobacionesFlasheable()
    {
        bool bFlag = false;

        if (m_pBichoHabitaculoEnElQueEsta != null || m_pBichoRemolqueEnElQueEsta != null || m_pBichoContenedorEnElQueEsta != null)
        {
            m_iTiempoFlasheadoPorClick = 0;
        }

        // Flag 64 applies the selection colour and mode only once, while the pending flag is set.
        // Later calls keep returning true without applying them again.
        if (FlagsFlash_IsSet(64))
        {
            if (m_bPendienteLanzarFlasheadoPorSeleccion)
            {
                Anim_SetColorSilueta(ROJO_FLASH_SELECCION, VERDE_FLASH_SELECCION, 0);
                Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_SELECCION);
                m_bPendienteLanzarFlasheadoPorSeleccion = false;
            }
            bFlag = true;
        }
        else if (FlagsFlash_IsSet(32))
        {
            // Each call spends one tick of m_iTiempoFlasheadoPorClick. Starting from 3, three
            // calls flash, and the fourth clears flag 32 instead. Because of the else-if chain,
            // that fourth call checks none of the lower sources; only the enemy check below can
            // still light it.
            if (m_iTiempoFlasheadoPorClick > 0)
            {
                Anim_SetColorSilueta(216, 24, 8);
                Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_CONSTANTE_INSTANTANEA);
                m_iTiempoFlasheadoPorClick--;
                bFlag = true;
            }
            else
            {
                FlagsFlash_Clear(32);
            }
        }
        else if (FlagsFlash_IsSet(1))
        {
            Anim_SetColorSilueta(ROJO_TARGET_FLASHEABLE, 0, 0);
            Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_CONSTANTE);
            bFlag = true;
        }
        else if (EstaFlasheandoPorFrancotirador())
        {
            Anim_SetColorSilueta(216, 24, 8);
            Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_CONSTANTE);
            bFlag = true;
        }
        else if (EstaFlasheandoPorPrismaticos())
        {
            Anim_SetColorSilueta(216, 24, 8);
            Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_CONSTANTE);
            bFlag = true;
        }
        else if (EstaFlasheandoPorDeteccion())
        {
            Anim_SetColorSilueta(0, 176, 176);
            Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_CONSTANTE);
            bFlag = true;
        }
        else if (FlagsFlash_IsSet(128))
        {
            // This works like the click timer, counting down m_iTiempoFlasheadoPorContenedor with
            // a fixed red colour, and clears flag 128 once the count reaches zero.
            if (m_iTiempoFlasheadoPorContenedor > 0)
            {
                Anim_SetColorSilueta(200, 0, 0);
                Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_CONSTANTE);
                m_iTiempoFlasheadoPorContenedor--;
                bFlag = true;
            }
            else
            {
                FlagsFlash_Clear(128);
            }
        }
        else if (Globals.g_pJuego.FlagsFlash_IsSet(1))
        {
            if (GetTipoBando() != 1 || !EstaMuertoOMuriendo())
            {
                bFlag = (m_EstadoListas.GetFlags() & 128u) != 0;
            }

            CContenedor? pCon = GetContenedor();
            if (!bFlag && pCon != null && GetTipoBando() != 0)
            {
                // Contents are scanned for objects on neither side 0 (the player's own, whose
                // items are already picked up) nor side 1, and for side 1 objects that are dead
                // or dying. A living side 1 object never shows its contents.
                if (GetTipoBando() != 1 || EstaMuertoOMuriendo())
                {
                    var currentNode = pCon.GetListaBichosContenidos().realList.First;
                    while (currentNode != null && !bFlag)
                    {
                        TInfoBichoContenido pBichoCon = currentNode.Value;
                        if (pBichoCon != null && pBichoCon.pBicho != null)
                        {
                            // A content item matches when this object is not on side 1 and the
                            // item has list-state bit 128, or when the item reports itself
                            // flashable in inventory. The scan stops at the first match.
                            bFlag = GetTipoBando() != 1 && (pBichoCon.pBicho.GetEstadoListas().GetFlags() & 128u) != 0 ||
                                pBichoCon.pBicho.CompruebaEsFlasheableEnInventario();
                        }
                        currentNode = currentNode.Next;
                    }
                }
            }

            // The colour is applied only when the object is in the scenario of the selected world
            // viewer. Otherwise bFlag stays true, so this call neither activates nor deactivates
            // the silhouette.
            if (bFlag && m_nEscenario == Globals.g_pJuego.GetGestorVentanasVisor().GetpVisorMundoSeleccionado().GetEscenario())
            {
                if (m_bTieneColorSiluetaInteresante)
                {
                    Anim_SetColorSilueta(m_ColorSiluetaInteresante.r, m_ColorSiluetaInteresante.g, m_ColorSiluetaInteresante.b);
                }
                else
                {
                    // A container whose m_Flags2 bit 2 is set gets the "seen" colour instead of
                    // the plain flashable one.
                    if (pCon != null && m_Flags2.IsSet(2))
                    {
                        Anim_SetColorSilueta(ROJO_OBJETO_FLASHEABLE_VISTO, VERDE_OBJETO_FLASHEABLE_VISTO, 0);
                    }
                    else
                    {
                        Anim_SetColorSilueta(ROJO_OBJETO_FLASHEABLE, 200, 8);
                    }
                }
                Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_CONSTANTE);
            }
        }

        // The enemy check runs only when no other source matched and the object is alive. A match
        // shows a fixed red constant silhouette.
        if (!bFlag && !EstaMuertoOMuriendo())
        {
            bFlag = ComprobacionesEnemigoFlasheable();
            if (bFlag)
            {
                Anim_SetColorSilueta(200, 0, 0);
                Anim_ActivaSilueta(TipoSiluetaAnimador.SILUETA_CONSTANTE);
                bFlag = true;
            }
        }

        // When no source matched, any silhouette left from an earlier call is turned off.
        if (!bFlag)
        {
            Anim_DesactivaSilueta();
        }

        return bFlag;
    }

    /// <summary>
    /// The check is enabled globally by game flag 4, or by flag 8 limited to the scenario the game
    /// stores for enemy flashing. A candidate needs list-state bit 256, must not be gagged, and
    /// must not be dead or dying.
    /// </summary>
    private bool ComprobacionesEnemigoFlasheable()
    {
        bool bRet = false;

        bool bCumpleCondiciones = false;
        if (Globals.g_pJuego.FlagsFlash_IsSet(8))
        {
            bCumpleCondiciones = m_nEscenario == Globals.g_pJuego.GetEscenarioFlasheoEnemigos();
        }

        if (bCumpleCondiciones || Globals.g_pJuego.FlagsFlash_IsSet(4))
        {
            bRet = (m_EstadoListas.GetFlags() & 256u) != 0 && !EstaAmordazado() && !EstaMuertoOMuriendo();

            // If a qualifying object sits in a compartment whose owner has an animator, the owner
            // flashes as a container instead, and this object returns false.
            CBicho? pBichoCon = m_pBichoHabitaculoEnElQueEsta;
            if (bRet && pBichoCon != null && pBichoCon.GetAnimador() != null)
            {
                pBichoCon.FlasheaPorContenedor();
                bRet = false;
            }

            // The object's own passengers are scanned only when it is not inside any compartment.
            // If it is inside one whose owner has no animator, its own result stands.
            if (!bRet && pBichoCon == null)
            {
                CHabitaculo? pHab = GetHabitaculo();
                if (pHab != null && pHab.GetNumPasajeros() > 0)
                {
                    var currentNode = pHab.GetListaPasajeros().realList.First;
                    while (currentNode != null && !bRet)
                    {
                        CBicho pBicho = currentNode.Value.pBicho;
                        // The first passenger that meets the same three conditions makes the
                        // result true and ends the scan.
                        bRet = (pBicho.GetEstadoListas().GetFlags() & 256u) != 0 && !pBicho.EstaAmordazado() && !pBicho.EstaMuertoOMuriendo();

                        currentNode = currentNode.Next;
                    }
                }
            }
        }

        return bRet;
    }

    /// <summary>
    /// The animation name comes from key ANIM_CREAR_CUADRICULA, and an empty value means no
    /// inventory. The name is matched case-insensitively against the size table. The first match
    /// creates the container and a grid with that entry's width, height and type. Init returning 0
    /// counts as success. The result is true only when both inits succeed.
    /// </summary>
    private bool CreaInventarioAPartirDeAni(CMsb pMsb)
    {
        int i;
        CCuadriculaInv? pCuadricula = null;
        bool bRet = false;
        string acAni = pMsb.FindKeyedStr("ANIM_CREAR_CUADRICULA", "");
        if (acAni.Length > 0)
        {
            for (i = 0; i < s_TablaRelacionAniTamanoCuadricula.Length; i++)
            {
                if (Base.stricmp(acAni, s_TablaRelacionAniTamanoCuadricula[i].pszNombreAni) == 0)
                {
                    m_pContenedor = new CContenedor();
                    if (m_pContenedor != null && m_pContenedor.Init(this) == 0)
                    {
                        pCuadricula = new CCuadriculaInv();
                        if (pCuadricula != null && pCuadricula.Init(this, s_TablaRelacionAniTamanoCuadricula[i].iAncho, s_TablaRelacionAniTamanoCuadricula[i].iAlto, s_TablaRelacionAniTamanoCuadricula[i].TipoCuadricula) == 0)
                        {
                            PonCuadricula(pCuadricula);
                            bRet = true;
                        }
                    }

                    // Setting i to the table length ends the loop after the first matching entry,
                    // whether or not the inits succeeded.
                    i = s_TablaRelacionAniTamanoCuadricula.Length;
                }
            }
        }

        return bRet;
    }

    public IdAliado.Val idAliado { get; set; }

    /// <summary>
    /// Case-insensitive linear search that stops at the first match. A null or unmatched string
    /// returns TPB_ULTIMO, not TPB_NULL, which is used only as the starting value.
    /// </summary>
    public static TipoBicho GetTPBFromString(string pszString)
    {
        TipoBicho trRet = TipoBicho.TPB_NULL;
        bool bFound;
        int i = 0;
        bFound = false;
        if (pszString != null)
        {
            // Every entry of s_aTablaStringsTPB is searched.
            while (i < s_aTablaStringsTPB.Length && !bFound)
            {
                if (Base.EqualStringNoCase(pszString, s_aTablaStringsTPB[i].pszString))
                {
                    trRet = s_aTablaStringsTPB[i].TPB;
                    bFound = true;
                }
                i++;
            }
        }
        if (!bFound)
        {
            trRet = TipoBicho.TPB_ULTIMO;
        }
        return trRet;
    }

    /// <summary>
    /// A single static flag shared by all instances. SetDebugDummy and ClearDebugDummy bracket the
    /// creation of a debug dummy, and IsCreatingDummy reads the flag in between.
    /// </summary>
    public static void SetDebugDummy()
    {
        s_currentDebugDummy = true;
    }
    public static void ClearDebugDummy()
    {
        s_currentDebugDummy = false;
    }
    public static bool IsCreatingDummy()
    {
        return s_currentDebugDummy;
    }

    /// <summary>
    /// Returns the given name unchanged.
    /// </summary>
    public static string GetDebugName(string aName)
    {
        return aName;
    }
}
