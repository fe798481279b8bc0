/*
 * Moves a pedestrian creature between motion modes (swimming, diving, moving along cables,
 * climbing poles, passing through walls, changing facades) and checks whether a sector allows each
 * mode. Most methods write a pending motion state, m_EstadoEstaticoDinamico (position, sector,
 * velocity, angle). Some then commit it with ConfirmaEstaticoDinamicoLineal or move the creature
 * directly with Transfer. The wall-passing helpers share the wall in m_pParedARebasar and the
 * optional stretch index m_iTramoARebasar, and RebasaPared always finishes by calling
 * AjustaPosicionEnParedARebasar. Mode switches run ComienzaCambioDeModo before
 * FinalizaCambioDeModo, after m_EstadoFisicoDestino has been set.
 */
using System;
using UnityEngine;
using Unity.Mathematics;

public partial class CMotorPeaton: CMotor
{
    /// <summary>
    /// Enters swimming only if ModoNadarValido accepts pNuevoSector, and otherwise sets the failed
    /// state. The mode change is started and finished at once, forward animation is cleared and
    /// motion stops. The creature is moved only when the sector changes; if the sector stays the
    /// same, Pos is ignored.
    /// </summary>
    private void PonteANadar(TVector3 Pos, TSector pNuevoSector)
    {
        if(ModoNadarValido(pNuevoSector) == true) {

            m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_NADANDO;
            ComienzaCambioDeModo();
            FinalizaCambioDeModo();

            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
            m_UsaAnim.Confirma();

            ParaInterno();

            // When the creature is relocated, it keeps Pos.x and Pos.y, but its z comes from the
            // new sector's height at that point, not from Pos.z.
            if(pNuevoSector != m_pBicho.GetSector()) {

                m_EstadoEstaticoDinamico.Posicion.x = Pos.x;
                m_EstadoEstaticoDinamico.Posicion.y = Pos.y;
                m_EstadoEstaticoDinamico.Posicion.z = pNuevoSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
                m_EstadoEstaticoDinamico.pSector = pNuevoSector;
                m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, pNuevoSector, m_pBicho.GetAngulo());
                AnulaInclinacionHumanoSubitamente();
            }
        }
        else {
            SetEstadoSTIN_FALLADO();
        }
    }

    /// <summary>
    /// Switches to free 3D diving under key control. Animation and motor modes are set before the
    /// physical-state change, the creature is transferred to Pos with Angulo, and internal motion
    /// stops last.
    /// </summary>
    private void PonteABucear(TVector3 Pos, TSector pSector, TAngulo Angulo, float fVelZInicial)
    {
        // Undo overload of Z that might have been set in DRO_42_ORDENACION (which has just been exited).
        m_pBicho.Anim_QuitaFuerzaPosOrdenacion();
        
        m_UsaAnim.SetModoAvance(TModoAvance.MA_BUCEANDO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);

        m_AcelAng3DFree = TAngulo.MakeAnguloGrados(0.5f);
        m_Modo3DFreeMotor = Modo3DFreeMotor.MODO_3DFREE_MOTOR_BUCEANDO;

        m_EstadoFisicoDestino = CBicho.TEstadoFisico.FST_BUCEANDO;
        ComienzaCambioDeModo();
        FinalizaCambioDeModo();

        m_EstadoEstaticoDinamico.Posicion = Pos;
        m_EstadoEstaticoDinamico.pSector = pSector;
        m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, pSector, Angulo);

        SetEstadoSTIN_KEYCONTROLLED_3DFREE();

        // A negative initial vertical speed turns the pitch to 180 degrees. Any other speed keeps
        // the current m_fPitchInclinacionHumano, which is still pushed to the animation below.
        m_fVelZ = fVelZInicial;
        if(m_fVelZ < 0.0f) {
            m_fPitchInclinacionHumano = Base.RadDeGrados(180.0f);
        }

        m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);

        ParaInterno();
    }

    /// <summary>
    /// Sets up a dive that leads into the submerge-then-emerge state. Unlike PonteABucear, it sets
    /// the physical state directly on the creature instead of using the mode-change pair, and it
    /// marks the creature as not movable aside.
    /// </summary>
    private void PonteABucearParaLuegoEmerger(TVector3 Pos, TSector pSector, TAngulo Angulo, float fVelZInicial)
    {
        // Undo overload of Z that might have been set in DRO_42_ORDENACION (which has just been exited).
        m_pBicho.Anim_QuitaFuerzaPosOrdenacion();

        m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
        m_UsaAnim.SetModoQuieto(TModoQuieto.MQ_BUCEANDO);

        m_uTipoActividad = 10;
        m_Modo3DFreeMotor = Modo3DFreeMotor.MODO_3DFREE_MOTOR_BUCEANDO;

        m_bApartableInterno = false;

        m_pBicho.SetEstadoFisico(CBicho.TEstadoFisico.FST_BUCEANDO);

        m_AcelAng3DFree = TAngulo.MakeAnguloGrados(0.5f);

        m_EstadoEstaticoDinamico.Posicion = Pos;
        m_EstadoEstaticoDinamico.pSector = pSector;
        m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, pSector, Angulo);

        SetEstadoSTIN_SUMERGIENDOSE_PARA_EMERGER();

        m_fVelZ = fVelZInicial;

        // Pitch is only changed when descending: -89.99 degrees when m_bCaeDeCabeza is set, +89.99
        // otherwise. With zero or positive speed the animation pitch is left untouched.
        if(m_fVelZ < 0.0f) {
            if(m_bCaeDeCabeza) {
                m_fPitchInclinacionHumano = Base.RadDeGrados(-89.99f);
            }
            else {
                m_fPitchInclinacionHumano = Base.RadDeGrados(89.99f);
            }
            m_pBicho.Anim_SetInclinacionHumano(m_fPitchInclinacionHumano);
        }
        SetCriterioValidezSectores(4);
    }

    /// <summary>
    /// Changes to EstadoDeseado. If GestionaPasoAModo reports that nothing was done, the current
    /// order is marked as fulfilled so it does not remain pending.
    /// </summary>
    private void CambiaAModo(CBicho.TEstadoFisico EstadoDeseado, CBicho pVentana = null)
    {
        // A bit of security.
        if(m_uTipoActividad == 11)
        {
            FinalizaCambioDeModo();
        }

        // The destination mode's table entry decides whether a dummy is placed in pVentana. This
        // happens before the mode transition is attempted.
        bool bPoneDummyEnVentana = s_GestorCambioModo.GetInfoModoDestino(EstadoDeseado).bPoneDummyEnVentana;
        if(bPoneDummyEnVentana == true)
        {
            Misc.PonDummyEnVentana(m_pBicho, pVentana);
        }
        if(GestionaPasoAModo(EstadoDeseado) == false) {
            DaOrdenPorCumplida();
        }
    }

    /// <summary>
    /// True when the sector has no size restriction, or when the creature's flags have bit 1024
    /// set. Each mode check below combines its volume test with this one.
    /// </summary>
    private bool VolumenEnSectoresValidosSegunCanijez(TSector pSector)
    {
        return !pSector.SoloAptoParaCanijos() ||  m_pBicho.GetFlags().IsSet(1024);
    }

    private bool ModoNadarValido(TSector pSector)
    {
        return VolumenEnSectoresValidosNadando(pSector) && VolumenEnSectoresValidosSegunCanijez(pSector);
    }

    private bool ModoAndarValido(TSector pSector)
    {
        return VolumenEnSectoresValidosAndando(pSector) && VolumenEnSectoresValidosSegunCanijez(pSector);
    }

    private bool ModoAgachadoValido(TSector pSector)
    {
        return VolumenEnSectoresValidosAgachado(pSector) && VolumenEnSectoresValidosSegunCanijez(pSector);
    }

    /// <summary>
    /// Carrying something uses the same walking volume test as ModoAndarValido.
    /// </summary>
    private bool ModoLlevandoAlgoValido(TSector pSector)
    {
        return VolumenEnSectoresValidosAndando(pSector) && VolumenEnSectoresValidosSegunCanijez(pSector);
    }

    /// <summary>
    /// Crouched volume is required either way. Creatures that cross fences use the variant that
    /// also accepts crawling under fences. The size check only runs when the volume check passed.
    /// </summary>
    private bool SectorValidoParaArrastrarse(TSector pSector)
    {
        bool bOK;
        
        if(AtraviesaAlambradas() == true)
        {
            bOK = VolumenEnSectoresValidosAgachadoYPuedeArrastrarseAlambradas(pSector);
        }
        else
        {
            bOK = VolumenEnSectoresValidosAgachado(pSector);
        }
        
        if(bOK == true)
        {
            bOK = VolumenEnSectoresValidosSegunCanijez(pSector);
        }
        
        return bOK;
    }

    /// <summary>
    /// A null sector is always rejected. A fence sector is accepted only if the creature crosses
    /// fences, and any other sector only if it is transitable. The size check is then applied.
    /// </summary>
    private bool PuedoTeleportarmeASector(TSector pSector)
    {
        bool bOK = false;
        if(pSector != null) {

            if(pSector.EsAlambrada() == true) {
                bOK = AtraviesaAlambradas();
            }
            else {
                bOK = pSector.EsTransitable();
            }
        }

        if(bOK == true)
        {
            bOK = VolumenEnSectoresValidosSegunCanijez(pSector);
        }

        return bOK;
    }

    /// <summary>
    /// Always true, so CambiaDeCableSiProcede switches whenever a neighbouring cable exists at the
    /// end being approached.
    /// </summary>
    private bool ConvieneCambioDeCable(CCable pNuevoCable, bool bEncajaConPrincipio)
    {
        return true;    // I suppose it's always a matter of going to another cable.
    }

    /// <summary>
    /// Moves the creature onto the cable attached at the end it is heading to: the initial end when
    /// m_bPasaCableReverse is set, the final end otherwise. The new direction is the opposite of
    /// whether that cable's start fits the joint. For example, when moving forward onto a cable
    /// whose start meets our end, the new reverse flag is false. Returns false when there is no
    /// neighbour.
    /// </summary>
    private bool CambiaDeCableSiProcede()
    {
        bool bOK = false;
        CCable pNuevoCable = null;
        bool bNuevoPasaCableReverse = false;
        if(m_bPasaCableReverse == true) {

            pNuevoCable = m_pCable.GetOtroCableInicial();
            if(pNuevoCable != null) {
                bNuevoPasaCableReverse = !m_pCable.EncajaConPrincipioCableInicial();
                bOK = ConvieneCambioDeCable(m_pCable.GetOtroCableInicial(), m_pCable.EncajaConPrincipioCableInicial());
            }
        }
        else {
            pNuevoCable = m_pCable.GetOtroCableFinal();
            if(pNuevoCable != null) {
                bNuevoPasaCableReverse = !m_pCable.EncajaConPrincipioCableFinal();
                bOK = ConvieneCambioDeCable(m_pCable.GetOtroCableFinal(), m_pCable.EncajaConPrincipioCableFinal());
            }
        }

        if(bOK == true) {
            
            // The flag must be updated before the heading is computed below, because the atan2
            // branch reads the new value.
            m_bPasaCableReverse = bNuevoPasaCableReverse;   // I have to put it here.
            m_pCable.DescuelgaBicho(m_pBicho);
            m_pCable = pNuevoCable;
            if(m_bPasaCableReverse == false) {
                // Heading points along the new cable in travel direction: start-to-end when not
                // reversed, end-to-start when reversed. The creature is then placed on the cable,
                // its z is refitted, and it is hung on the new cable after leaving the old one.
                m_AngDeseado.SetAtan2(m_pCable.GetPosFin().y - m_pCable.GetPosIni().y, m_pCable.GetPosFin().x - m_pCable.GetPosIni().x);
            }
            else {
                m_AngDeseado.SetAtan2(m_pCable.GetPosIni().y - m_pCable.GetPosFin().y, m_pCable.GetPosIni().x - m_pCable.GetPosFin().x);
            }
            m_pBicho.SetAngulo(m_AngDeseado);
            PonteEnPosicionDeCable();
            ActualizaZSegunCable(ref m_EstadoEstaticoDinamico.Posicion);
            m_pCable.CuelgaBicho(m_pBicho);
        }
        return bOK;
    }

    /// <summary>
    /// Puts the pending position just past the wall being crossed, along the normalized direction
    /// toward m_Destino. Because the direction is normalized, lambdas are distances: with fLambda 3
    /// the point lies 3.2 units ahead. Only x, y and the sector change; z is left as it was.
    /// </summary>
    private void ActualizaEstadoRebasandoPared()
    {
        TVector2 VecTrayectoria = new TVector2();

        VecTrayectoria.x = m_Destino.x - m_pBicho.m_DescPos.Posicion.x;
        VecTrayectoria.y = m_Destino.y - m_pBicho.m_DescPos.Posicion.y;
        GlobalMembers.NormalizeVector(ref VecTrayectoria);

        float fLambda;
        CMapa pMapa = m_pParedARebasar.pSector.GetMapa();

        fLambda = pMapa.GetLambdaSalidaPared(m_pParedARebasar, m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y, VecTrayectoria);

        TSector pOtroSector = m_pParedARebasar.GetOtroSector();

        TVector2 NuevaPos = new TVector2();
        // When the trajectory lambda comes back as -10000, the crossing is measured along the
        // trajectory's normal instead, with the same 0.2 margin and fallback.
        if(fLambda == -10000.0f) {
            
            TVector2 VecNormal = new TVector2();

            MapaDefs.HallaNormal(ref VecNormal, VecTrayectoria);

            GlobalMembers.NormalizeVector(ref VecNormal);

            float fLambdaNormal = pMapa.GetLambdaSalidaPared(m_pParedARebasar, m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y, VecNormal);

            NuevaPos.x = m_pBicho.m_DescPos.Posicion.x + VecNormal.x * (fLambdaNormal + 0.2f);
            NuevaPos.y = m_pBicho.m_DescPos.Posicion.y + VecNormal.y * (fLambdaNormal + 0.2f);

            // If the point 0.2 past the wall falls outside the other sector, the midpoint between
            // the wall exit and that sector's exit is used instead. With wall lambda 3 and sector
            // exit 5, the point is (3+5)*0.5 = 4 units ahead.
            if(pOtroSector.PuntoEnSector(NuevaPos) == false) {

                TPared pPared = null;

                float fLambdaOtraAristaSector = pMapa.GetLambdaSalidaSector(pOtroSector, m_pBicho.m_DescPos.Posicion, VecNormal, ref pPared);

                NuevaPos.x = m_pBicho.m_DescPos.Posicion.x + VecNormal.x * (fLambdaNormal + fLambdaOtraAristaSector) * 0.5f;
                NuevaPos.y = m_pBicho.m_DescPos.Posicion.y + VecNormal.y * (fLambdaNormal + fLambdaOtraAristaSector) * 0.5f;
            }
        }
        else {
            
            NuevaPos.x = m_pBicho.m_DescPos.Posicion.x + VecTrayectoria.x * (fLambda + 0.2f);
            NuevaPos.y = m_pBicho.m_DescPos.Posicion.y + VecTrayectoria.y * (fLambda + 0.2f);

            if(pOtroSector.PuntoEnSector(NuevaPos) == false) {
                
                TPared pPared = null;

                float fLambdaOtraAristaSector = pMapa.GetLambdaSalidaSector(pOtroSector, m_pBicho.m_DescPos.Posicion, VecTrayectoria, ref pPared);

                NuevaPos.x = m_pBicho.m_DescPos.Posicion.x + VecTrayectoria.x * (fLambda + fLambdaOtraAristaSector) * 0.5f;
                NuevaPos.y = m_pBicho.m_DescPos.Posicion.y + VecTrayectoria.y * (fLambda + fLambdaOtraAristaSector) * 0.5f;
            }
        }

        m_EstadoEstaticoDinamico.Posicion.x = NuevaPos.x;
        m_EstadoEstaticoDinamico.Posicion.y = NuevaPos.y;
        m_EstadoEstaticoDinamico.pSector = pOtroSector;
    }

    /// <summary>
    /// Starts a jump from the cable into a window when the new position is near the cable end being
    /// approached. Near means the Dist2VectorXY measure is below 4. The window at that end must
    /// exist, be of window type, carry window info and not be locked.
    /// </summary>
    private bool CambiaAVentanaSiProcede(TVector3 NuevaPos)
    {
        bool bOK = false;
        
        CBicho pNuevaVentana = null;
        if(m_bPasaCableReverse == true)
        {
            if(GlobalMembers.Dist2VectorXY(NuevaPos, m_pCable.GetPosIni()) < 4.0f)
            {
                pNuevaVentana = m_pCable.GetVentanaInicial();
            }
        }
        else
        {
            if(GlobalMembers.Dist2VectorXY(NuevaPos, m_pCable.GetPosFin()) < 4.0f)
            {
                pNuevaVentana = m_pCable.GetVentanaFinal();
            }
        }

        if(pNuevaVentana != null && pNuevaVentana.GetTipoBicho() == TipoBicho.TPB_VENTANA 
        && pNuevaVentana.GetInfoEspecial() != null && ((TInfoVentana)pNuevaVentana.GetInfoEspecial()).EstaBloqueado() == false)
        {
            m_pVentana = pNuevaVentana;
            m_bPasoPorVentanaACanalon = false;
            SetEstadoSTIN_SALTANDO_VENTANA_DESDE_CABLE();
            bOK = true;
        }
        return bOK;
    }

    /// <summary>
    /// Computes m_Destino for climbing m_pPoste, starting from the current pending position. When
    /// hooking onto a cable and the pole has one, it also selects that cable.
    /// </summary>
    private void CalculaDestinoSubidaPoste()
    {
        TInfoPoste pInfoPoste = (TInfoPoste)m_pPoste.GetInfoEspecial();

        m_Destino = m_EstadoEstaticoDinamico.Posicion;
        if(m_bEnganchateACable == true && pInfoPoste.GetCable() != null) 
        {
            m_pCable = pInfoPoste.GetCable();

            ActualizaZSegunCable(ref m_Destino);
            
            TVectorCyl VecDesp = new TVectorCyl();
            
            m_pBicho.GetAnimador().GetPosRelGenSecuencia(261u, ref VecDesp); 
            m_Destino.z += VecDesp.Altura;
        }
        else 
        {
            // Without a cable, the target z is the pole's base plus its height, minus the
            // creature's collision height and 20. For example, a base at 0, height 300 and
            // collision height 180 give 100.
            m_Destino.z = m_pPoste.m_DescPos.Posicion.z;
            m_Destino.z += (pInfoPoste.GetAltura() - m_pBicho.GetVolColision().GetAltura() - 20.0f);
        }
    }

    /// <summary>
    /// Places the pending position on the wall (or on the passable stretch m_iTramoARebasar when it
    /// is not negative) at parameter fLambda. It assigns the other sector, pulls the point toward
    /// that sector's centroid, sets the velocity as the step from the current position, and then
    /// corrects the result.
    /// </summary>
    private void RebasaPared(float fLambda)
    {
        if( m_iTramoARebasar < 0)
        {
            // Only values at or beyond the ends are clamped: 1.3 becomes 0.98 and -0.5 becomes
            // 0.02, while 0.99 passes unchanged.
            if(fLambda >= 1.0f)  { fLambda = 0.98f; }
            if(fLambda <= 0.0f)  { fLambda = 0.02f; } // Simple security margins
            m_EstadoEstaticoDinamico.Posicion.x = m_pParedARebasar.GetCoordInicial().x + fLambda * (m_pParedARebasar.VecPared.x);
            m_EstadoEstaticoDinamico.Posicion.y = m_pParedARebasar.GetCoordInicial().y + fLambda * (m_pParedARebasar.VecPared.y);
        }
        else
        {
            CDynamicSet<TTramoPared> pConTramos = m_pParedARebasar.pConjuntoTramosPasables;
            TTramoPared pTramo = pConTramos.GetpElem(m_iTramoARebasar);

            if(fLambda >= 1.0f)  { fLambda = 0.98f; }
            if(fLambda <= 0.0f)  { fLambda = 0.02f; } // Simple security margins
            
            m_EstadoEstaticoDinamico.Posicion.x = pTramo.PosIni.x + fLambda * (pTramo.PosFin.x - pTramo.PosIni.x);
            m_EstadoEstaticoDinamico.Posicion.y = pTramo.PosIni.y + fLambda * (pTramo.PosFin.y - pTramo.PosIni.y);
        }

        m_EstadoEstaticoDinamico.pSector = m_pParedARebasar.GetOtroSector();
        DefsMotores.TiraHaciaCentroide(ref m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector);
        m_EstadoEstaticoDinamico.VecVel.x = m_EstadoEstaticoDinamico.Posicion.x - m_pBicho.m_DescPos.Posicion.x;
        m_EstadoEstaticoDinamico.VecVel.y = m_EstadoEstaticoDinamico.Posicion.y - m_pBicho.m_DescPos.Posicion.y;

        AjustaPosicionEnParedARebasar();
    }

    /// <summary>
    /// Projects the creature onto the wall line (or the chosen stretch) and returns the parameter
    /// through pfLambda. Before the start or past the end, closeness is judged by Mod2Vector to
    /// that endpoint being below 4. Between the ends, the projection's second output must have
    /// magnitude below 2.
    /// </summary>
    private bool EstamosMuyCercaDeRebasarParedPorLambda(ref float pfLambda)
    {
        bool bCerquita = true;

        float fLambdaAux = 0.0f;

        if( m_iTramoARebasar < 0)
        {
            Geometry.geom2d_project_point_on_line(m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y,
                                              m_pParedARebasar.GetCoordInicial().x, m_pParedARebasar.GetCoordInicial().y, 
                                              m_pParedARebasar.VecPared.x, m_pParedARebasar.VecPared.y, ref pfLambda, ref fLambdaAux );

            if(pfLambda < 0.0f) {

                bCerquita = GlobalMembers.Mod2Vector(new TVector2(m_pParedARebasar.GetCoordInicial().x - m_pBicho.m_DescPos.Posicion.x, 
                                                             m_pParedARebasar.GetCoordInicial().y - m_pBicho.m_DescPos.Posicion.y)) < 4.0f;

            }
            else if (pfLambda > 1.0f) {

                bCerquita = GlobalMembers.Mod2Vector(new TVector2(m_pParedARebasar.GetCoordFinal().x - m_pBicho.m_DescPos.Posicion.x, 
                                                             m_pParedARebasar.GetCoordFinal().y - m_pBicho.m_DescPos.Posicion.y)) < 4.0f;

            }
            else  {

                bCerquita = Math.Abs(fLambdaAux) < 2.0f;
            }
        }
        else
        {
            CDynamicSet<TTramoPared> pConTramos = m_pParedARebasar.pConjuntoTramosPasables;
            TTramoPared pTramo = pConTramos.GetpElem(m_iTramoARebasar);

            Geometry.geom2d_project_point_on_line(m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y,
                                              pTramo.PosIni.x, pTramo.PosIni.y, 
                                              pTramo.PosFin.x - pTramo.PosIni.x, pTramo.PosFin.y - pTramo.PosIni.y, ref pfLambda, ref fLambdaAux );

            if(pfLambda < 0.0f) {

                bCerquita = GlobalMembers.Mod2Vector(new TVector2(pTramo.PosIni.x - m_pBicho.m_DescPos.Posicion.x, 
                                                             pTramo.PosIni.y - m_pBicho.m_DescPos.Posicion.y)) < 4.0f;

            }
            else if (pfLambda > 1.0f) {

                bCerquita = GlobalMembers.Mod2Vector(new TVector2(pTramo.PosFin.x - m_pBicho.m_DescPos.Posicion.x, 
                                                             pTramo.PosFin.y - m_pBicho.m_DescPos.Posicion.y)) < 4.0f;

            }
            else  {

                bCerquita = Math.Abs(fLambdaAux) < 2.0f;
            }
        }

        return bCerquita;
    }
    /// <summary>
    /// Does nothing until m_bParedRebasada is set, and commits the pending state at the end only in
    /// that case.
    /// </summary>
    private void AjustaPosicionEnParedARebasar()
    {
        // It may have fallen outside the current sector (which is the one connected to that wall).

        if(m_bParedRebasada == true)
        {
            float fLambda;

            if(m_EstadoEstaticoDinamico.pSector != m_pParedARebasar.GetOtroSector())
            {
                TPared pParedFin = null;

                // The repositioned point is halfway between m_Destino and where the velocity
                // direction leaves the other sector. The sector is forced to the other sector and
                // z is taken from its floor.
                fLambda = m_pParedARebasar.GetOtroSector().GetMapa().GetLambdaSalidaSector(
                    m_pParedARebasar.GetOtroSector(), m_Destino, m_EstadoEstaticoDinamico.VecVel, ref pParedFin);
                fLambda *= 0.5f;

                m_EstadoEstaticoDinamico.pSector = m_pParedARebasar.GetOtroSector();
                m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x + m_EstadoEstaticoDinamico.VecVel.x * fLambda;
                m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y + m_EstadoEstaticoDinamico.VecVel.y * fLambda; 
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
            }

            // It may have gone into another non-traversable volume by going in through the back in the preferred direction of motion.
            TVector2 VecTrayectoria = new TVector2();

            VecTrayectoria.x = m_EstadoEstaticoDinamico.Posicion.x - m_Destino.x;
            VecTrayectoria.y = m_EstadoEstaticoDinamico.Posicion.y - m_Destino.y;

            // If an avoidable obstacle lies on the segment from m_Destino to the pending position
            // (lambda in [0,1)), the point moves halfway to it. For example, an obstacle at 0.6
            // puts the point at 0.3, and the velocity is recomputed from the current position.
            fLambda = LambdaEsquivableMasCercano(m_EstadoEstaticoDinamico, VecTrayectoria);
            if (fLambda >= 0.0f && fLambda < 1.0f) { 
                
                fLambda *= 0.5f;
                m_EstadoEstaticoDinamico.Posicion.x = m_Destino.x + VecTrayectoria.x * fLambda;
                m_EstadoEstaticoDinamico.Posicion.y = m_Destino.y + VecTrayectoria.y * fLambda; 
                m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);

                m_EstadoEstaticoDinamico.VecVel.x = m_EstadoEstaticoDinamico.Posicion.x - m_pBicho.m_DescPos.Posicion.x;
                m_EstadoEstaticoDinamico.VecVel.y = m_EstadoEstaticoDinamico.Posicion.y - m_pBicho.m_DescPos.Posicion.y;
            }

            ConfirmaEstaticoDinamicoLineal();
        }
    }

    /// <summary>
    /// If the pending position left the creature's current sector, it is pulled back to half the
    /// distance to where the move exits that sector. For example, an exit at 0.8 gives 0.4 of the
    /// move, and z comes from the sector floor.
    /// </summary>
    private void AjustaPosicionDentroSectorAnterior()
    {
        if(m_EstadoEstaticoDinamico.pSector != m_pBicho.GetSector())
        {
            TPared pParedFin = null;
            TVector2 Tray = new TVector2();

            GlobalMembers.SetVector(ref Tray, m_EstadoEstaticoDinamico.Posicion.x - m_pBicho.m_DescPos.Posicion.x, m_EstadoEstaticoDinamico.Posicion.y - m_pBicho.m_DescPos.Posicion.y);

            float fLambda = m_pBicho.GetSector().GetMapa().GetLambdaSalidaSector(m_pBicho.GetSector(), m_pBicho.m_DescPos.Posicion, Tray, ref pParedFin) * 0.5f;

            m_EstadoEstaticoDinamico.pSector = m_pBicho.GetSector();
            m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + Tray.x * fLambda;
            m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + Tray.y * fLambda; 
            m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        }
    }

    /// <summary>
    /// Projects m_Destino onto the move from the current position to the pending position. If the
    /// projection lies strictly between them, for example at 0.3, the move is shortened to that
    /// foot point. Otherwise the pending state is left as it was.
    /// </summary>
    private void PonEnPosicionProyectadaTrasRebasar()
    {
        float fLambda = 0.0f;
        float fLambdaAux = 0.0f;

        TVector2 VecTrayectoriaObjetivo = new TVector2();

        VecTrayectoriaObjetivo.x = m_EstadoEstaticoDinamico.Posicion.x - m_pBicho.m_DescPos.Posicion.x;
        VecTrayectoriaObjetivo.y = m_EstadoEstaticoDinamico.Posicion.y - m_pBicho.m_DescPos.Posicion.y;

        Geometry.geom2d_project_point_on_line(m_Destino.x, m_Destino.y, m_pBicho.m_DescPos.Posicion.x, m_pBicho.m_DescPos.Posicion.y,
                                           VecTrayectoriaObjetivo.x, VecTrayectoriaObjetivo.y, ref fLambda, ref fLambdaAux);

        if(fLambda > 0.0f && fLambda < 1.0f) {
            m_EstadoEstaticoDinamico.Posicion.x = m_pBicho.m_DescPos.Posicion.x + VecTrayectoriaObjetivo.x * fLambda;
            m_EstadoEstaticoDinamico.Posicion.y = m_pBicho.m_DescPos.Posicion.y + VecTrayectoriaObjetivo.y * fLambda; 
            m_EstadoEstaticoDinamico.Posicion.z = m_EstadoEstaticoDinamico.pSector.GetAltura(m_EstadoEstaticoDinamico.Posicion);
        }
    }

    /// <summary>
    /// Clears the impulse count and the accumulated impulse vector together, so neither keeps a
    /// leftover value.
    /// </summary>
    protected override void LimpiaImpulsos()
    {
        m_uNumImpulsos = 0;
        GlobalMembers.SetVector(ref m_Impulso, 0.0f, 0.0f);
    }

    /// <summary>
    /// The post-impact velocity comes from the motor of the creature doing the running over, or
    /// from the creature's own velocity when there is none. The state switch happens even when the
    /// computed move is not committed.
    /// </summary>
    private void PasaAEstadoMuriendoExplosAtropello()
    {
        if(m_pBichoQueMeAtropella != null)
        {
            m_VecVelTrasImpulsoForzoso = m_pBichoQueMeAtropella.GetMotor().GetVecVel();
        }
        else
        {
            m_VecVelTrasImpulsoForzoso = m_VecVelocidad;
        }
        m_uTimerAnimTrasImpulsoForzoso = m_uTimerAnim + 1;

        CalculaDesplazamientoTrasImpulsoForzoso();

        if(PosicionEnMapaEsLegal(m_EstadoEstaticoDinamico) == true)
        {
            // The move is committed only at a legal map position, and only when no creature blocks
            // it or the blocker is the one doing the running over.
            if(OtrosBichosImpidenMoverme(m_EstadoEstaticoDinamico) == false || m_pBichoQueMeAtropella == m_pBichoImpideMoverme)
            {
                ConfirmaEstaticoDinamicoLineal();
            }
        }

        SetEstadoSTIN_MURIENDO_EXPLOS_ATROPELLO();
    }
    /// <summary>
    /// Places the creature at the window's destination, facing 180 degrees from the destination
    /// angle. It records that window as the last one passed and launches the creature along the
    /// destination angle at speed 10.
    /// </summary>
    private void PasaAEstadoMuriendoExplosAtropelloPorVentana()
    {
        TInfoVentana pInfoVentana = (TInfoVentana)m_pVentanaVolando.GetInfoEspecial();

        m_uTimerAnimTrasImpulsoForzoso = m_uTimerAnim + 1;

        m_EstadoEstaticoDinamico.pSector = pInfoVentana.GetSectorDestino();
        m_EstadoEstaticoDinamico.Posicion = pInfoVentana.GetPosDestino();
        m_EstadoEstaticoDinamico.Ang.SetGrados(pInfoVentana.GetAnguloDestino().GetGrados() + 180.0f); 

        m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
        m_pBicho.SetUltimaPuertaOVentanaPasada(m_pVentanaVolando);

        float fSin, fCos;
        pInfoVentana.GetAnguloDestino().SinCos(out fSin, out fCos);

        m_VecVelTrasImpulsoForzoso.x = fCos;
        m_VecVelTrasImpulsoForzoso.y = fSin;
        GlobalMembers.ScaleVector(ref m_VecVelTrasImpulsoForzoso, m_VecVelTrasImpulsoForzoso, 10.0f);

        SetEstadoSTIN_VOLANDO_POR_LOS_AIRES_POR_VENTANA_F2();
    }

    /// <summary>
    /// Stores the foot of the perpendicular from vPos onto the wall's infinite line, in x and y
    /// only. The parameter is not clamped, so the point may lie beyond the wall's ends.
    /// </summary>
    private void ActualizaPosicionPegadoPared(TVector3 vPos, TPared pPared)
    {
        float fLambda = 0.0f;
        Geometry.geom2d_project_point_on_line(vPos.x, vPos.y, pPared.GetCoordInicial().x, pPared.GetCoordInicial().y, 
                                          pPared.VecPared.x, pPared.VecPared.y, ref fLambda);
        m_PosPegadoPared.x = pPared.GetCoordInicial().x + pPared.VecPared.x * fLambda;
        m_PosPegadoPared.y = pPared.GetCoordInicial().y + pPared.VecPared.y * fLambda;
    }

    /// <summary>
    /// m_VecPared becomes the unit wall direction, kept for left-facing and reversed otherwise. The
    /// wall normal is scaled to length 7, and the desired angle points along that normal.
    /// </summary>
    private void ActualizaVectoresPegadoPared(TPared pPared)
    {
        m_VecPared = pPared.VecPared;
        GlobalMembers.NormalizeVector(ref m_VecPared);
        if(m_bPegadoParedHaciaIzquierda == true) {
            GlobalMembers.ScaleVector(ref m_VecPared, m_VecPared, 1.0f);
        }
        else {
            GlobalMembers.ScaleVector(ref m_VecPared, m_VecPared, -1.0f);
        }
        MapaDefs.HallaNormal(ref m_VecNormalPared, pPared.VecPared);
        GlobalMembers.NormalizeVector(ref m_VecNormalPared);
        GlobalMembers.ScaleVector(ref m_VecNormalPared, m_VecNormalPared, 7.0f);

        m_AngDeseado.SetAtan2(m_VecNormalPared.y, m_VecNormalPared.x);
    }

  


    /// <summary>
    /// Moves the creature from m_pFachada to m_pFachadaDestino, either through a timed animation or
    /// instantly. The animated path precomputes per-frame angle increments for the reference and
    /// for the creature around a pivot, then enters the facade-changing state. The instant path
    /// relocates the creature and adopts the new facade.
    /// </summary>
    private void GestionaCambioDeFachada()
    {
        bool bCamaradaContiguaALaDerecha;
        bool bAnguloEsMenorQuePi;

        float fTexto;
        TAngulo aAngRef1CambioFachada = new TAngulo();
        TVector3 Ref2CambioFachada = new TVector3();
        TVector3 Ref3CambioFachada = new TVector3();
        TAngulo aAng2CambioFachada = new TAngulo();
        TAngulo aAng3CambioFachada = new TAngulo();
        TAngulo aAng4CambioFachada = new TAngulo();

        uint uLadoParedCom;

        TParedFachada pParedComun = GetParedComun(m_pFachada, m_pFachadaDestino);

        if(m_bPonerAnimacionCambioFachada == true)
        {
            bCamaradaContiguaALaDerecha = m_pFachada.FachadaContiguaALaDer(m_pFachadaDestino);
            bAnguloEsMenorQuePi = !pParedComun.bConexionConcava;

            float fLongitudComunPared = MATH_SQRT_2X12X12;

            // Secuencias para cambios de fachada.
            uLadoParedCom = (uint) (bCamaradaContiguaALaDerecha == true ? (bAnguloEsMenorQuePi == true ? CSecuencia.SEC_683_BAJA_SUAVE : CSecuencia.SEC_685_BAJA_DERECHA_SUBIENDO_LA_ARISTA)
                                                                   : (bAnguloEsMenorQuePi == true ? CSecuencia.SEC_684_SUBE_SUAVE : CSecuencia.SEC_686_SUBE_DERECHA_BAJANDO_LA_ARISTA));


            // Pongo la animación que haya que hacer al subir o bajar la cornisa.
            // Establezco los objetivos de ángulo que habrán de ir recorriéndose.
            aAngRef1CambioFachada.SetResta(m_pFachadaDestino.GetAntiNormal(), m_pFachada.GetAntiNormal());

            m_UsaAnim.SetModoAvance(TModoAvance.MA_NINGUNO);
            PonSecuenciaLibre(uLadoParedCom, -1);
            

            m_uLongSecCambioFachada = (uint)m_pBicho.GetAnimador().GetLongitudSecuencia(uLadoParedCom);

            if (bCamaradaContiguaALaDerecha == true)
            {
                if(bAnguloEsMenorQuePi == true) {
                    m_aIncAnguloRefCambioFachada.SetResta(aAngRef1CambioFachada, TAngulo.c_90_Ang);
                }
                else {
                    m_aIncAnguloRefCambioFachada.SetSuma(aAngRef1CambioFachada, TAngulo.c_90_Ang);
                }

                aAngRef1CambioFachada.SetResta(m_pBicho.GetAngulo(), TAngulo.c_45_Ang);
            }
            else
            {
                if(bAnguloEsMenorQuePi == true) {
                    m_aIncAnguloRefCambioFachada.SetSuma(aAngRef1CambioFachada, TAngulo.c_90_Ang);
                }
                else {
                    m_aIncAnguloRefCambioFachada.SetResta(aAngRef1CambioFachada, TAngulo.c_90_Ang);
                }

                aAngRef1CambioFachada.SetSuma(m_pBicho.GetAngulo(), TAngulo.c_45_Ang);
            }

            // The reference turn is spread evenly over the sequence length, so each animation
            // frame adds one slice.
            m_aIncAnguloRefCambioFachada.SetDivConSigno(m_uLongSecCambioFachada);

            m_aAnguloAcumuladoPosRefCambioFachada = TAngulo.c_ZeroAng;
            m_aAnguloAcumuladoPosBichoCambioFachada = TAngulo.c_ZeroAng;
            m_v3PosInicialCambioFachada = m_pBicho.m_DescPos.Posicion;
            m_aAngInicialCambioFachada.CopyFrom(m_pBicho.GetAngulo());
            m_pSectorInicialCambioFachada = m_pBicho.GetSector();


            // Preparando la ref1 para poner el eje de giro respecto a ella (toda la arista de la cornisa que cambiar).
            aAngRef1CambioFachada.SinCos(out Ref2CambioFachada.y, out Ref2CambioFachada.x);

            // The pivot lies MATH_SQRT_2X12X12 away from the creature along that 45-degree
            // direction.
            m_v3EjeGiroCambioFachada = m_pBicho.m_DescPos.Posicion;
            m_v3EjeGiroCambioFachada.x += fLongitudComunPared * Ref2CambioFachada.x;
            m_v3EjeGiroCambioFachada.y += fLongitudComunPared * Ref2CambioFachada.y;


            // En xy, ajustando los ángulos porque crecen de forma descendente los ángulos (como en la brújula), las ref1 2 3 son para hallar el ángulo del bicho respecto a su referencia.
            GlobalMembers.SubVector(ref Ref2CambioFachada, m_DestinoFinalEnLaOtraFachada, m_v3EjeGiroCambioFachada);
            GlobalMembers.SubVector(ref Ref3CambioFachada, m_pBicho.m_DescPos.Posicion, m_v3EjeGiroCambioFachada);
            aAng2CambioFachada.SetFromVector(Ref2CambioFachada.x, Ref2CambioFachada.y);
            aAng3CambioFachada.SetFromVector(Ref3CambioFachada.x, Ref3CambioFachada.y);
            aAng4CambioFachada.CopyFrom(aAng2CambioFachada.GetDistancia(aAng3CambioFachada));

            // El sentido depende de la posición inicial del bicho y su ángulo.
            fTexto = Ref3CambioFachada.x * Ref2CambioFachada.y - Ref2CambioFachada.x * Ref3CambioFachada.y;

            if (bCamaradaContiguaALaDerecha == true)
            {
                if(fTexto >= 0.0f) {

                    aAng4CambioFachada.SetDivConSigno(m_uLongSecCambioFachada);
                    m_aIncAnguloBichoCambioFachada.CopyFrom(aAng4CambioFachada);
                }
                else {

                    // Both angles are mapped into 0 to 360 and the turn is the complement of their
                    // gap. For example, -30 becomes 330, and against 20 the gap is 310, giving 50;
                    // with a 25-frame sequence that is 2 degrees per frame.
                    float fAng2EnGrados, fAng3EnGrados, fDif, fMod;
                    fAng2EnGrados = aAng2CambioFachada.GetGrados();
                    fAng3EnGrados = aAng3CambioFachada.GetGrados();
                    if(fAng2EnGrados < 0.0f) { fAng2EnGrados = 360.0f + fAng2EnGrados; }
                    if(fAng3EnGrados < 0.0f) { fAng3EnGrados = 360.0f + fAng3EnGrados; }
                    fDif = fAng2EnGrados - fAng3EnGrados;
                    if(fDif < 0.0f) { fDif = -fDif; }
                    fMod = 360.0f - fDif;

                    m_aIncAnguloBichoCambioFachada.SetGrados((fMod / m_uLongSecCambioFachada));
                }
            }
            else {

                if(fTexto < 0.0f) {
                    
                    aAng4CambioFachada.SetNegate();
                    aAng4CambioFachada.SetDivConSigno(m_uLongSecCambioFachada);
                    m_aIncAnguloBichoCambioFachada.CopyFrom(aAng4CambioFachada);
                }
                else {

                    // Same as the right-hand case, but the gap is made nonpositive, so the result
                    // is negative. For example, 330 against 20 gives a gap of -310 and -50
                    // overall.
                    float fAng2EnGrados, fAng3EnGrados, fDif, fMod;
                    fAng2EnGrados = aAng2CambioFachada.GetGrados();
                    fAng3EnGrados = aAng3CambioFachada.GetGrados();
                    if(fAng2EnGrados < 0.0f) { fAng2EnGrados = 360.0f + fAng2EnGrados; }
                    if(fAng3EnGrados < 0.0f) { fAng3EnGrados = 360.0f + fAng3EnGrados; }
                    fDif = fAng2EnGrados - fAng3EnGrados;
                    if(fDif > 0.0f) { fDif = -fDif; }
                    fMod = -360.0f - fDif;

                    m_aIncAnguloBichoCambioFachada.SetGrados(fMod / (m_uLongSecCambioFachada));
                }
            }

            SetEstadoSTIN_CAMBIANDO_DE_FACHADA();
            SetEstadoPublico(TEstado.ST_EJECUTANDO);
            return;
        }
        else
        {
            
            // Si no es fachada de animación tipo espacial.
            TVector2 VecNormalNormalizado = m_pFachadaDestino.GetVectorNormal();
            TVector3 PosSectorIn = new TVector3();

            // Instant change: the creature leaves the old facade's list and joins the new one, and
            // its angle becomes the new facade's anti-normal.
            CumpleOrdenDesplazamientoFachada();

            m_pFachada.DelBicho(m_pBicho);
            m_pFachadaDestino.AddBicho(m_pBicho);

            // Cambiamos el angulo del bicho.
            m_EstadoEstaticoDinamico.Ang.Set(m_pFachadaDestino.GetAntiNormal());
            m_pBicho.SetAngulo(m_EstadoEstaticoDinamico.Ang);

            pParedComun = GetParedComun(m_pFachada, m_pFachadaDestino);

            GlobalMembers.ScaleVector(ref VecNormalNormalizado, VecNormalNormalizado, 12.0f);

            CMapa pMapaSectores = Globals.g_pMundo.GetMapaSectoresById(m_pBicho.m_nEscenario);
           
            // The sector is searched 15 units above the destination point, and the creature is
            // then placed exactly at the destination with that sector.
            PosSectorIn = m_DestinoFinalEnLaOtraFachada;
            PosSectorIn.z += 15.0f;
            TSector pSectorAux = pMapaSectores.FindSector3D(PosSectorIn);

            // Cambiamos el sector, posición y forward del bicho.
            m_EstadoEstaticoDinamico.Posicion = m_DestinoFinalEnLaOtraFachada;
            m_EstadoEstaticoDinamico.pSector = pSectorAux; 
            
            m_pBicho.Transfer(m_EstadoEstaticoDinamico.Posicion, m_EstadoEstaticoDinamico.pSector, m_EstadoEstaticoDinamico.Ang);
            m_pBicho.SetFachadaEnLaQueEsta(m_pFachadaDestino);

            m_pFachada = m_pFachadaDestino;

            // Calculamos el nuevo vector horizontal de la nueva facahda.
            m_pFachada.CalcVectorBase(ref m_v3VecAvanceHorizontal);
            GlobalMembers.NormalizeVector(ref m_v3VecAvanceHorizontal);

            m_bApartableInterno = false;

            // Ultima cosa, se anulan 
            m_bUltimoMovimientoVertical = false;
            m_bUltimoMovimientoHorizontal = false;
            m_bOrdenCambioDeFachada = false;
            m_bOrdenSobrepasarFachadaPorArriba = false;
        }
    }


    /// <summary>
    /// Returns true when either facade is missing. Otherwise it takes the cross product of the old
    /// and new normals: a right-hand change needs it nonnegative, a left-hand change nonpositive.
    /// For example, with old normal (1,0) and new (0,1) the product is 1, so only the right-hand
    /// change passes.
    /// </summary>
    private bool EsCambioFachadaConvexo(bool bPorLaDerecha)
    {
        // No es cambio convexo si viene de interior o del cielo ... por positivo controlo que no se desplaze por el exterior.

        bool bEstaBienOrientado = true;

        TVector2 VecNormalNewFach = new TVector2();
        TVector2 VecNormalOldFach = new TVector2();
        if(m_pFachadaDestino != null && m_pFachada != null)
        {
            // Obtenemos la normal de la fachada destino y la fachada anterior.
            float fSin, fCos;
            float fAux;
            m_pFachadaDestino.GetNormal().SinCos(out fSin, out fCos);
            VecNormalNewFach = new TVector2(fCos, fSin);

            m_pFachada.GetNormal().SinCos(out fSin, out fCos);
            VecNormalOldFach = new TVector2(fCos, fSin);

            fAux = VecNormalOldFach.x * VecNormalNewFach.y - VecNormalNewFach.x * VecNormalOldFach.y;
            if(bPorLaDerecha == true) {
                
                bEstaBienOrientado = fAux >= 0;
            }
            else {

                bEstaBienOrientado = fAux <= 0;
            }
        }
        return bEstaBienOrientado;
    }
}
