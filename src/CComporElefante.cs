/*
 * Runs a rideable animal (registered as TA_ELEFANTE) that walks, swims and carries passengers.
 * Init reads speeds and an impact-receiver type from the config tree, then builds the impact,
 * animation and passenger managers in that order, and only marks the behaviour active if every
 * step returns 0. Attach then registers the creature as an animal and attaches the three managers.
 * Each Run tick picks walking, swimming or idle animation modes from the motor when no keys are in
 * control, settles the "wants to move" flags, runs the passenger and animation managers, and
 * updates the cached quiet and moving info. Messages route keys, goto, stop, impacts and passenger
 * entry or exit into handlers that choose the same modes, and GestionaEstanciaEnAgua lowers the
 * sort position and collision height while swimming. CComporEnigma is a minimal behaviour that
 * only registers its type and a grab flag.
 */
using System;

#region ComporElefante
public class CComporElefante : CCompor
{

    /// <summary>
    /// Number of ticks PonQuieto holds back a new "quiet" signal. The counter is post-decremented,
    /// so with 2 the first quiet tick arms it and ticks two and three are still forced to false;
    /// quiet is reported from the fourth consecutive quiet tick.
    /// </summary>
    public const int CACHE_TICKS_RETARDO_ACTIVACION = 2;
    /// <summary>
    /// Speed limit for "really stopped". Run uses it to end the stop wait through DENTRO_ENTORNOi
    /// around 0, and to set the moving flag in m_Info: a speed of -0.7 gives abs 0.7 &gt; 0.5,
    /// which counts as moving.
    /// </summary>
    public const float UMBRAL_VEL_A_LA_QUE_SE_PARA_REALMENTE = 0.5f;
    /// <summary>
    /// Added to the creature's z to form the forced sort position while in water; z 100 becomes
    /// sort z 10.
    /// </summary>
    public const float OFFSET_Z_POS_ORDENACION_EN_AGUA = -90.0f;
    /// <summary>
    /// Collision height used while in water. The previous height is kept in m_fAlturaVolRender_Old
    /// and restored on leaving the water.
    /// </summary>
    public const float ALTURA_VOL_COLISION_EN_AGUA = 40.0f;

    // variables
    private float m_fVelMarchaAtras;
    /// <summary>
    /// Passed as three of the speed arguments of BegControl, with m_fVelMarchaAtras as the last
    /// one.
    /// </summary>
    private float m_fVelNormal;
    /// <summary>
    /// Turn rate built from the config value GIRO, which is given in degrees.
    /// </summary>
    private TAngulo m_angVelGiro;
    /// <summary>
    /// True between the BEG and END control messages. While it is set, Run skips the velocity-based
    /// mode choice, so only OnInfoControl changes modes.
    /// </summary>
    private bool m_bControlTeclas;

    /// <summary>
    /// Set on every Run where the motor has movement initiative. NoMeQuieroMover and the explosion
    /// path clear it.
    /// </summary>
    private bool m_bEnMovimiento;
    /// <summary>
    /// Armed by NoMeQuieroMover when initiative drops. Run then waits until the speed falls within
    /// the threshold before switching to idle. Valid keys or a goto with a non-zero desired speed
    /// disarm it.
    /// </summary>
    private bool m_bEsperandoAQueSePareDelTodo;

    // impactos
    CGestorImpactosBase.TTipoGestor m_TipoGestor;
    /// <summary>
    /// Created in Init from TIPO_RECEPCION_IMPACTO, "ENERGIA" or "EXACTO"; any other value leaves
    /// it null and Init fails. Its type is kept in m_TipoGestor so MiSav can recreate it on load.
    /// </summary>
    private CGestorImpactosBase m_pGestorImpactos;

    // animaciones
    private CGestorAnimAnimal m_pGestorAnimAnimal;

    



    // cacheo info animal
    TInfoAnimal m_Info = new TInfoAnimal();
    /// <summary>
    /// Position and angle seen on the previous tick. ActualizaInfoCache compares against them to
    /// detect a tick with no change.
    /// </summary>
    private TVector3 m_vec3UltimaPos;
    private TAngulo m_angUltimoAngulo;

    /// <summary>
    /// Created by InitGestorPasajeros. It gates keys and goto while passengers are boarding or
    /// leaving.
    /// </summary>
    private CGestorPasajerosEstandar m_pGestorPasajerosEstandar;

    // desactivado
    private bool m_bActivo;



    // retardo activacion cache
    private bool m_bEsperandoActivacionCache;
    /// <summary>
    /// Countdown for the delayed quiet activation in PonQuieto.
    /// </summary>
    private uint m_uCacheTicksRetardoActivacion;
    /// <summary>
    /// Value last sent to Anim_Quieto; PonQuieto starts the delay only on a false-to-true change.
    /// </summary>
    private bool m_bUltimoEstadoCache;


    // idle enter/exit
    private bool m_bAcabaDeEntrarOSalirUnPasajero;

    // modificaciones altura
    private float m_fAlturaVolRender_Old;
    /// <summary>
    /// Set by ComienzaEstanciaEnAgua. While it is true, Run re-forces the sort position every tick
    /// so that it follows the moving creature.
    /// </summary>
    private bool m_bEstamosEnElAgua;

    public CComporElefante()
    {
    }

    /// <summary>
    /// Returns 0 on success and non-zero on failure. Each later step runs only if iOk is still 0.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        // End and BorraVars run first, so re-initialising an already used instance starts from
        // default fields.
        End();
        BorraVars();

        // inicializamos
        int iOk = 1;
        // iOk starts at 1, so a missing VEL key, an unknown impact type or a failed manager Init
        // all leave Init failing.
        if (base.Init(pMsb) == 0)
        {
            // borramos resto info animal
            m_Info.SeTTipoAnimal(TTipoAnimal.TA_ELEFANTE);

            // parametros específicos
            CMsb pVel = pMsb.FindKey("VEL");
            if (pVel != null)
            {
                // Missing keys default to a speed of 0.
                m_fVelMarchaAtras = pVel.FindKeyedFloat("MARCHA_ATRAS", 0.0f);
                m_fVelNormal = pVel.FindKeyedFloat("NORMAL", 0.0f);
                m_angVelGiro = TAngulo.MakeAnguloGrados(pVel.FindKeyedFloat("GIRO", 0.0f));

                // impactos
                CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                // An absent key gives an empty string, so no impact manager is created.
                string pValuePack = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
                if (pValuePack.Length != 0)
                {
                    // Base.strcmp follows the C convention: 0 means the strings match.
                    if (Base.strcmp(pValuePack, "ENERGIA") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosEnergia();
                    }
                    else if (Base.strcmp(pValuePack, "EXACTO") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosExacto();
                    }
                }
                // Only a manager whose own Init returned 0 makes iOk 0, and only then is its type
                // stored for serialisation.
                if (m_pGestorImpactos != null)
                {
                    CMsb pRecepImpactos = pMsb.FindKey("RECEPTOR_IMPACTOS");
                    if (m_pGestorImpactos.Init(pRecepImpactos) == 0)
                    {
                        m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
                        iOk = 0;
                    }
                }
            }
        }

        // más inicializacion
        if (iOk == 0)
        {
            // The animation manager is tried only after the impact manager succeeded.
            iOk = (InitGestorAnimaciones(pMsb));
        }

        // más inicializacion
        if (iOk == 0)
        {
            // The passenger manager comes last; its Init result becomes the overall result.
            iOk = (InitGestorPasajeros(pMsb));
        }

        // falloo
        if (iOk != 0)
        {
            // On failure only the base is ended, and m_bActivo keeps the false value from
            // BorraVars, so Run and RecibeMensaje do almost nothing.
            base.End();
        }
        else
        {
            // Only full success activates the behaviour.
            m_bActivo = true;
        }
        return iOk;
    }
    
    

    /// <summary>
    /// Does nothing unless IsOk. Otherwise it drops the manager references, then ends the base.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Order per tick: refresh the water sort position, finish a pending stop, choose modes from
    /// velocity when not key controlled, clear the passenger flag, settle the wants-to-move state,
    /// then run the passenger and animation managers. The cache update and moving flag at the end
    /// run even when inactive.
    /// </summary>
    public override void Run()
    {
        // Called before the active check, so the creature must have a habitaculo even when
        // inactive.
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();
        TVector3 v3PosOrdenacion;

        if (m_bActivo)
        {



            // The position changes every tick, so the lowered sort position is recomputed each
            // time rather than only in ComienzaEstanciaEnAgua.
            if (m_bEstamosEnElAgua == true)
            {
                v3PosOrdenacion = m_pBicho.GetPos();
                v3PosOrdenacion.z += OFFSET_Z_POS_ORDENACION_EN_AGUA;
                m_pBicho.Anim_FuerzaPosOrdenacion(v3PosOrdenacion);
            }


            // ReadVarsGestorAnims has an empty body.
            ReadVarsGestorAnims();




            // Runs once after NoMeQuieroMover armed the flag and the speed has come within the
            // threshold. For example, a speed of 0.3 with threshold 0.5 passes. It clears movement
            // and turn modes and picks the standing or in-water idle.
            if (m_bEsperandoAQueSePareDelTodo && Base.DENTRO_ENTORNOi(m_pBicho.GetMotor().GetVel(), 0.0f, UMBRAL_VEL_A_LA_QUE_SE_PARA_REALMENTE))
            {
                m_bEsperandoAQueSePareDelTodo = false;
                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_NINGUNO);
                m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                // The argument of GestionaEstanciaEnAgua means "on land": true leaves the water
                // state, false enters it.
                if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_NADANDO)
                {
                    m_pBicho.GetAnimador().Anim_SetModoQuietoAnimal(TModoQuietoAnimal.MQA_DE_PIE);
                    // comprobamos si estamos en agua 
                    GestionaEstanciaEnAgua(true);
                }
                else
                {
                    m_pBicho.GetAnimador().Anim_SetModoQuietoAnimal(TModoQuietoAnimal.MQA_EN_AGUA);
                    // comprobamos si estamos en agua 
                    GestionaEstanciaEnAgua(false);
                }
            }



            // The velocity-based mode choice is skipped while key control is active.
            if (m_pBicho.GetMotor() != null)
            {
                if (m_bControlTeclas == false)
                {
                    float fDirSin;
                    float fDirCos;
                    // fDirCos and fDirSin form the heading vector used in the dot product below.
                    m_pBicho.GetAngulo().SinCos(out fDirSin, out fDirCos);
                    // The turn mode is cleared first. A velocity whose Mod2Vector exceeds 0.0001
                    // then selects a movement mode; otherwise the idle branch is used.
                    m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                    // si esta avanzando o retrocediendo
                    if (Math.Abs(GlobalMembers.Mod2Vector(m_pBicho.GetMotor().GetVecVel())) > 0.0001f)
                    {
                        // calculamos si estamos avanzando o retrocediendo
                        bool bEstaAvanzando = GlobalMembers.DotProdVector(m_pBicho.GetMotor().GetVecVel(), new TVector2(fDirCos, fDirSin)) < 0.0f;
                        m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                        // A negative dot product of velocity and heading counts as advancing. With
                        // heading 0 the vector is (1,0), so a velocity of (-2,0) gives -2 and
                        // selects the forward modes.
                        if (bEstaAvanzando)
                        {
                            // Swimming picks the swim variant and marks the water state; any other
                            // physical state picks the land variant and leaves it.
                            if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_NADAR);
                                GestionaEstanciaEnAgua(false);
                            }
                            else
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO);
                                GestionaEstanciaEnAgua(true);
                            }
                        }
                        else
                        {
                            if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO_NADAR);
                                GestionaEstanciaEnAgua(false);
                            }
                            else
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO);
                                GestionaEstanciaEnAgua(true);
                            }

                        }
                    }
                    // estamos quietos
                    else
                    {
                        // No velocity: movement mode is cleared and idle is chosen from the
                        // physical state, as in the stop branch above.
                        m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_NINGUNO);
                        // comprobamos si estamos en agua 
                        if (m_pBicho.GetEstadoFisico() != CBicho.TEstadoFisico.FST_NADANDO)
                        {
                            m_pBicho.GetAnimador().Anim_SetModoQuietoAnimal(TModoQuietoAnimal.MQA_DE_PIE);
                            // comprobamos si estamos en agua 
                            GestionaEstanciaEnAgua(true);
                        }
                        else
                        {
                            m_pBicho.GetAnimador().Anim_SetModoQuietoAnimal(TModoQuietoAnimal.MQA_EN_AGUA);
                            // comprobamos si estamos en agua 
                            GestionaEstanciaEnAgua(false);
                        }
                    }
                }       // del si no estamos en control por teclado
            }
            // comprobamos flags de entrada / salida
            if (m_pGestorPasajerosEstandar.HayPasajerosEntrandoOSaliendo() == false)
            {
                // Cleared only once the manager reports nobody entering or leaving.
                if (m_bAcabaDeEntrarOSalirUnPasajero)
                { 
                    m_bAcabaDeEntrarOSalirUnPasajero = false;                
                }
            }
            // consolidacion de quieto / no quieto 
            if (m_pBicho.GetMotor().TengoIniciativaMovimiento() == false)
            {
                // Losing initiative may arm the stop wait that the check near the top of Run
                // completes on a later tick.
                NoMeQuieroMover(pConductor);
            }
            else
            {
                MeQuieroMover(pConductor);
            }
            
            // run del gestor de pasajeros
            if (m_pGestorPasajerosEstandar != null)
            { 
                // Runs after this tick's mode choices.
                m_pGestorPasajerosEstandar.Run();
            }                            

            // gestor animaciones
            if (m_pGestorAnimAnimal != null)
            {
                m_pGestorAnimAnimal.Run();
            }
        }

        // Runs even while inactive, for example after an explosion.
        ActualizaInfoCache();
        m_Info.SetEnMovimiento(Math.Abs(m_pBicho.GetMotor().GetVel()) > UMBRAL_VEL_A_LA_QUE_SE_PARA_REALMENTE);
    }   

    // recibe mensaje
    public override void RecibeMensaje(int iMensaje, object objParam)
    {

        // While inactive (failed Init or after exploding), every message is ignored.
        if (m_bActivo)
        {
            switch ((TMensaje)iMensaje)
            {
                case TMensaje.MSG_PILOTO_BEG_CONTROL:
                    {
                        OnBegControl();
                    }
                    break;

                case TMensaje.MSG_PILOTO_INFO_CONTROL:
                    {
                        OnInfoControl((TMsgPilotoInfoControl)objParam);
                    }
                    break;

                case TMensaje.MSG_PILOTO_END_CONTROL:
                    {
                        OnEndControl();
                    }
                    break;

                case TMensaje.MSG_ERES_IMPACTADO:
                    {
                        // me llega un impacto
                        OnEresImpactado((TMsgImpacto)objParam);
                    }
                    break;

                case TMensaje.MSG_PILOTO_GOTO:
                    {
                        // me llega un destino
                        OnGoto((TMsgPilotoGoto)objParam);
                    }
                    break;

                case TMensaje.MSG_PILOTO_PARA:
                    {
                        // me quieren parar completamente
                        OnPara();
                    }
                    break;

                case TMensaje.MSG_COLISION_DINAMICA:
                    {
                        // me ha colisionado un bicho dinamico
                        OnColisionDinamica((CBicho)objParam);
                    }
                    break;

                case TMensaje.MSG_HAS_SIDO_TELETRANSPORTADO:
                    {
                        OnHasSidoTeletransportado();
                    }
                    break;

                // entrada de pasajeros
                case TMensaje.MSG_PASAJERO_RECIENENTRADO:
                    {
                        // The three entry messages are handled identically, with false as the
                        // second argument.
                        if (m_pGestorPasajerosEstandar != null)
                        {
                            // Marks a passenger change; Run clears the flag once no one is
                            // entering or leaving.
                            m_bAcabaDeEntrarOSalirUnPasajero = true;
                            m_pGestorPasajerosEstandar.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                        }
                    }
                    break;

                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
                    {
                        if (m_pGestorPasajerosEstandar != null)
                        {
                            m_bAcabaDeEntrarOSalirUnPasajero = true;
                            m_pGestorPasajerosEstandar.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                        }
                    }
                    break;

                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                    {
                        if (m_pGestorPasajerosEstandar != null)
                        {
                            m_bAcabaDeEntrarOSalirUnPasajero = true;
                            m_pGestorPasajerosEstandar.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                        }
                    }
                    break;

                // salida de pasajeros
                case TMensaje.MSG_PASAJERO_RECIENSALIDO:
                    {
                        if (m_pGestorPasajerosEstandar != null)
                        {
                            m_bAcabaDeEntrarOSalirUnPasajero = true;
                            // Exit passes the just-left info to the passenger manager.
                            m_pGestorPasajerosEstandar.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
                        }
                    }
                    break;


                default:
                    {
                        // por defecto no hago nada
                    }
                    break;
            }
        }
    }


    // Attach, añadir a motores
    public override int Attach(CBicho pBicho)
    {
        // Returns 0 only if the base and all three managers attach.
        int iOk = 1;
        if (base.Attach(pBicho) == 0)
        {
            // registramos
            pBicho.SetTipoBicho(TipoBicho.TPB_ANIMAL, m_Info);

            // inicializamos cache
            pBicho.GetFlagsVisibilidad().Set(34);
            // Links the cached animal info to its creature.
            m_Info.SetPadre(pBicho);

            // The managers attach in the order impacts, passengers, animation, and && stops at the
            // first failure. It relies on Init having created all three.
            if (m_pGestorImpactos.Attach(m_pBicho) == 0 && m_pGestorPasajerosEstandar.Attach(m_pBicho) == 0 && m_pGestorAnimAnimal.Attach(m_pBicho) == 0)
            {
                // The current collision height becomes the height restored after leaving water,
                // replacing the default 70.
                iOk = 0;
                // modificacion altura
                m_fAlturaVolRender_Old = pBicho.GetVolColision().GetAltura();
            }
        }
        return iOk;
    }



    /// <summary>
    /// Unregisters the animal type first, then detaches the base and the managers.
    /// </summary>
    public override void Detach()
    {
        // desregistramos
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        base.Detach();

        // detach
        m_pGestorImpactos.Detach();
        m_pGestorAnimAnimal.Detach();
        m_pGestorPasajerosEstandar.Detach();
    }




    /// <summary>
    /// Resets every field to its default. Init and Serialise call it before loading.
    /// </summary>
    private void BorraVars()
    {
        // me borro
        m_fVelMarchaAtras = 0.0f;
        m_fVelNormal = 0.0f;
        m_angVelGiro.SetZero();
        m_bControlTeclas = false;

        m_bEnMovimiento = false;
        m_bEsperandoAQueSePareDelTodo = false;

        // impactos
        m_pGestorImpactos = null;

        // animaciones
        m_pGestorAnimAnimal = null;

        // info cache animales
        m_vec3UltimaPos = TVector3.Zero;
        m_angUltimoAngulo.SetZero();

        m_pGestorPasajerosEstandar = null;


        // Inactive until Init succeeds or a load restores the flag.
        m_bActivo = false;

        // cache lenta quieto
        m_bEsperandoActivacionCache = false;
        m_uCacheTicksRetardoActivacion = 0u;
        m_bUltimoEstadoCache = false;


        // idleEnter/exit
        m_bAcabaDeEntrarOSalirUnPasajero = false;

        // A default height used only until Attach or water entry stores the real one.
        m_fAlturaVolRender_Old = 70.0f;
        m_bEstamosEnElAgua = false;
    }

    /// <summary>
    /// Drops the three manager references so they are rebuilt on the next Init or load.
    /// </summary>
    private void LiberaVars()
    {
        m_pGestorImpactos = null;
        m_pGestorAnimAnimal = null;
        m_pGestorPasajerosEstandar = null;
    }



    // me piden activar el control
    private void OnBegControl()
    {
        // From now on Run leaves mode selection to OnInfoControl.
        m_bControlTeclas = true;
        m_pBicho.GetMotor().BegControl(m_angVelGiro, m_fVelNormal, m_fVelNormal, m_fVelNormal, m_fVelMarchaAtras);
        
    }

    /// <summary>
    /// Builds a key bitmask, chooses animation modes from it and passes it to the motor. Nothing
    /// happens while passengers are boarding or leaving.
    /// </summary>
    private void OnInfoControl(TMsgPilotoInfoControl pControl)
    {
        uint uKeys = 0;
        // teclas
        if (pControl.bLeftKey)
        {
            // hay una tecla lateral pulsada
            if (pControl.bUpKey || pControl.bDownKey)
            {
                // A lateral key counts only together with up or down; left or right alone adds no
                // bit.
                uKeys |= Bicho.BicOrient.KEY_PULSADA_BIT_ALT;
            }
        }
        if (pControl.bRightKey)
        {
            // hay una tecla lateral pulsada
            if (pControl.bUpKey || pControl.bDownKey)
            {
                uKeys |= Bicho.BicOrient.KEY_PULSADA_BIT_ART;
            }
        }
        // Up and down always add their bits.
        if (pControl.bUpKey)
        {
            uKeys |= Bicho.BicOrient.KEY_PULSADA_BIT_ADELANTE;
        }
        if (pControl.bDownKey)
        {
            uKeys |= Bicho.BicOrient.KEY_PULSADA_BIT_ATRAS;
        }
        
        // When no key is pressed, or passengers are moving, the motor receives no key state on
        // this call.
        if (uKeys != 0 && m_pGestorPasajerosEstandar.HayPasajerosEntrandoOSaliendo() == false)
        {
            // filtramos las contridicciones
            if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ALT) != 0 && (uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ART) != 0)
            {
                // Left and right together cancel each other: both bits are cleared.
                uKeys &= ~Bicho.BicOrient.KEY_PULSADA_BIT_ALT;
                uKeys &= ~Bicho.BicOrient.KEY_PULSADA_BIT_ART;
            }

            // lanzamos la animacion si no hay ninguna reproduciendose ya
            if (((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ADELANTE) != 0 ^ (uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ATRAS) != 0) || ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ALT) != 0 ^ (uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ART) != 0))
            {
                // como alguna de las teclas arriba / abajo o izquierda / derecha esta pulsada llamamos a la animación correspondiente
                // si tenemos una animación en marcha no interrumpimos la transicion y nos quedamos donde estabamos

                // teclas cogidas bien --> invalidamos la auto-parada
                m_bEsperandoAQueSePareDelTodo = false;

                // Modes change only when no animation transition is running, but the motor still
                // gets the keys afterwards.
                if (m_pBicho.GetAnimador().Anim_HayTransicionEnCurso() == false)
                {
                    // Forward takes priority. A lateral bit picks the turning walk, so up plus
                    // left gives MAA_AVANZANDO_IZQ (or the swimming variant).
                    if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ADELANTE) != 0)
                    {
                        // seleccionamos el modo
                        m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                        {
                            if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ALT) != 0)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_IZQ_NADAR);
                            }
                            else if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ART) != 0)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_DER_NADAR);
                            }
                            else
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_NADAR);
                            }
                            GestionaEstanciaEnAgua(false);
                        }
                        else
                        {
                            if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ALT) != 0)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_IZQ);
                            }
                            else if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ART) != 0)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_DER);
                            }
                            else
                            {
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO);
                            }
                            GestionaEstanciaEnAgua(true);
                        }
                    }
                    else
                    {
                        // gestion del giro de la cabeza está modificada       
                        if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                        {
                            // Back selects reverse with the turn cleared. Otherwise a lateral bit
                            // chooses a 22-degree standing turn.
                            if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ATRAS) != 0)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO_NADAR);
                                GestionaEstanciaEnAgua(false);
                            }
                            else if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ALT) != 0)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_IZ_NADAR, TAngulo.MakeAnguloGrados(22.0f));
                            }
                            else
                            {
                                m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_DER_NADAR, TAngulo.MakeAnguloGrados(22.0f));
                            }
                        }
                        else
                        {
                            if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ATRAS) != 0)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO);
                                GestionaEstanciaEnAgua(true);
                            }
                            else if ((uKeys & Bicho.BicOrient.KEY_PULSADA_BIT_ALT) != 0)
                            {
                                m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_IZ, TAngulo.MakeAnguloGrados(22.0f));
                            }
                            else
                            {
                                m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_DER, TAngulo.MakeAnguloGrados(22.0f));
                            }
                        }
                    }
                }
            }
            // en cualquier caso se lo indicamos para que se mueva
            m_pBicho.GetMotor().RecibeEstadoTeclas(uKeys);
        }
    }

    private void OnEndControl()
    {
        // Hands movement selection back to Run's velocity-based logic.
        m_bControlTeclas = false;
        m_pBicho.GetMotor().EndControl();
    }

    private void OnHasSidoTeletransportado()
    {

    }

    // ha sido impactado
    private void OnEresImpactado(TMsgImpacto pImpacto)
    {
        // invulnerable? y de los míos? y en ventana no invequipada?
        if ((Globals.g_pJuego.IsInvulnerable() == false || m_pBicho.GetTipoBando() != 0 ||
             m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0))
        {
            // pasamos el impacto por el gestor adecuado
            m_pGestorImpactos.RecibeImpacto(pImpacto);

            // si ha explotado
            if (m_bActivo && m_pGestorImpactos.HayExplosion())
            {
                // Cleared first, so this branch runs only once and all later messages and Run
                // logic stop.
                m_bActivo = false;

                // informamos a los pasajeros que voy a explotar
                m_pBicho.GetHabitaculo().InformaExplosion();

                // informamos a mi predador que soy una presa muerta
                m_pBicho.GetEncuesta().MeHeMuerto();

                // pongo la flag de destroy para que lo limpien todo
                m_pBicho.GetFlags().Set(1u);

                // gestor animaciones
                m_pGestorAnimAnimal.InformaMuerte();

                // me quitan la iniciativa de moverme
                m_pBicho.GetMotor().Muerete();

                // paramos el movimiento
                m_bEnMovimiento = false;

                // lo sacamos de las listas de actualización porque lo va a borrar el propio gestor de explosion
                uint pListasAQuitar = 5u;
                // Removes the creature from the update lists selected by mask 5; the third
                // argument is passed as true.
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, pListasAQuitar, true);

                m_pBicho.SetTipoBando(2u);
            }
        }
    }


    // me han colisionado
    private void OnColisionDinamica(CBicho pColision)
    {

    }


    /// <summary>
    /// The goto is sent only when no passengers are boarding or leaving. The animation is then
    /// chosen from the motor's desired speed and angular velocity, whether or not a goto was sent.
    /// </summary>
    private void OnGoto(TMsgPilotoGoto pParam)
    {
        // si no hay pasajeros entrando o saliendo
        if (m_pGestorPasajerosEstandar.HayPasajerosEntrandoOSaliendo() == false)
        { 
            // lanzamos el goto
            m_pBicho.GetMotor().GotoAnimal(pParam.vec3DestPos, 2.0f);
        }       

        // si nos tarbajamos
        if (Math.Abs(m_pBicho.GetMotor().GetVelDeseada()) > 0.0f)
        {
            // teclas cogidas bien --> invalidamos la auto-parada
            m_bEsperandoAQueSePareDelTodo = false;

            // lanzamos la animacion si no hay ninguna reproduciendose ya
            // si tenemos una animación en marcha no interrumpimos la transicion y nos quedamos donde estabamos
            if (m_pBicho.GetAnimador().Anim_HayTransicionEnCurso() == false)
            {
                // si estamos marcha hacia la dirección deseada
                if (m_pBicho.GetMotor().GetVelDeseada() > 0.0f)
                {
                    // seleccionamos el modo
                    m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                    // seleccionamos el modo de avance
                    if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                    {
                        // Positive angular velocity selects the left-turning walk, negative the
                        // right, and zero the straight walk.
                        if (m_pBicho.GetMotor().GetVelAng().EsPositivo())
                        {
                            m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_IZQ_NADAR);
                        }
                        else if (m_pBicho.GetMotor().GetVelAng().EsNegativo())
                        {
                            m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_DER_NADAR);
                        }
                        else
                        {
                            m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_NADAR);
                        }
                        GestionaEstanciaEnAgua(false);
                    }
                    else
                    {
                        if (m_pBicho.GetMotor().GetVelAng().EsPositivo())
                        {
                            m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_IZQ);
                        }
                        else if (m_pBicho.GetMotor().GetVelAng().EsNegativo())
                        {
                            m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO_DER);
                        }
                        else
                        {
                            m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_AVANZANDO);
                        }
                        GestionaEstanciaEnAgua(true);
                    }
                }
                else
                {
                    // gestion del giro de la cabeza está modificada    
                    if (m_pBicho.GetEstadoFisico() == CBicho.TEstadoFisico.FST_NADANDO)
                    {
                        // A negative desired speed selects reverse with the turn cleared.
                        // Otherwise the sign of the angular velocity picks a 22-degree standing
                        // turn.
                        if (m_pBicho.GetMotor().GetVelDeseada() < 0.0f)
                        {
                            m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                            m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO_NADAR);
                            GestionaEstanciaEnAgua(false);
                        }
                        else if (m_pBicho.GetMotor().GetVelAng().EsPositivo())
                        {
                            m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_IZ_NADAR, TAngulo.MakeAnguloGrados(22.0f));
                        }
                        else
                        {
                            m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_DER_NADAR, TAngulo.MakeAnguloGrados(22.0f));
                        }
                    }
                    else
                    {
                        if (m_pBicho.GetMotor().GetVelDeseada() < 0.0f)
                        {
                            m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                            m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO);
                            GestionaEstanciaEnAgua(true);
                        }
                        else if (m_pBicho.GetMotor().GetVelAng().EsPositivo())
                        {
                            m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_IZ, TAngulo.MakeAnguloGrados(22.0f));
                        }
                        else
                        {
                            m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_DER, TAngulo.MakeAnguloGrados(22.0f));
                        }
                    }
                }
            }
        }
    }
    
    
    /// <summary>
    /// Stops the motor at once. A driver whose seat is drawable then gets the forward-driving
    /// animation as a free sequence.
    /// </summary>
    private void OnPara()
    {
        // Assumes the creature has a habitaculo.
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();
        
        // PARA yaaaa
        m_pBicho.GetMotor().Para();
        
        
        // TRISTE porque nos despedimos
        if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable == true)
        {
            // The animation index comes from the habitaculo and is cast to uint; -1.0f and 1.0f
            // are passed unchanged.
            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), 
                -1.0f, 1.0f);
        }
    }


    // metodos de animaciones de carga
    private int InitGestorAnimaciones(CMsb pMsb)
    {
        // Returns the manager's Init result. If the GESTOR_ANIMACIONES key is missing, the null
        // lookup result is passed on as is.
        int iOk = 1;
        
        CMsb pGestorAnims = pMsb.FindKey("GESTOR_ANIMACIONES");
        m_pGestorAnimAnimal = new CGestorAnimAnimal();
        if (m_pGestorAnimAnimal != null)
        { 
            iOk = m_pGestorAnimAnimal.Init(pGestorAnims);
        }
       
        return iOk;
    }

    // metodos de carga gestor pasajeros
    private int InitGestorPasajeros(CMsb pMsb)
    {
        int iOk = 1;

        // The variable keeps the name pGestorAnims, but it holds the GESTOR_PASAJEROS subtree.
        CMsb pGestorAnims = pMsb.FindKey("GESTOR_PASAJEROS");
        m_pGestorPasajerosEstandar = new CGestorPasajerosEstandar();
        if (m_pGestorPasajerosEstandar != null)
        {
            iOk = m_pGestorPasajerosEstandar.Init(pGestorAnims);
        }

        return iOk;
    }

    private void ReadVarsGestorAnims()
    { 
        // de momento no tenemos cosas que leer para release del gestor de animaciones    
    }

    /// <summary>
    /// Marks the creature as unchanged when position and angle exactly equal last tick's values,
    /// then stores the current ones for the next tick.
    /// </summary>
    private void ActualizaInfoCache()
    {
        bool bQuieto = false;

        // The comparison uses exact float equality, so any drift in position counts as movement.
        if (m_vec3UltimaPos.x == m_pBicho.GetPos().x &&
            m_vec3UltimaPos.y == m_pBicho.GetPos().y &&
            m_vec3UltimaPos.z == m_pBicho.GetPos().z &&
            m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo()) == true)
        {
            bQuieto = true;
        }

        // Stored after the comparison, so each tick compares against the previous one.
        m_vec3UltimaPos = m_pBicho.GetPos();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());

        // copiamos la info combinado de "quieto" 
        bQuieto = bQuieto && (m_bEnMovimiento == false) && m_pGestorAnimAnimal.Quieto() && m_pGestorPasajerosEstandar.Quieto();

        // copiamos al cache
        PonQuieto(false);
    }

    /// <summary>
    /// Delays a rising "quiet" signal and lets a false pass through at once. Trace with delay 2:
    /// tick 1 arms the wait and sends false; ticks 2 and 3 decrement the counter and send false;
    /// tick 4 finds 0, ends the wait and sends true.
    /// </summary>
    private void PonQuieto(bool bQuieto)
    {
        // lógica interna del retardo
        if (m_bEsperandoActivacionCache == true)
        {
            // cancelamos pq se ha movido durante la espera en 1 tick
            // como está esperando por la activacion del cache solo ocultarse le puede cancelar la espera
            if (bQuieto == false)
            {
	            // A false during the wait cancels it, and false is sent.
	            m_bEsperandoActivacionCache = false;

	            // se ajusta a su estado normal
	        }

            // gestion contador
            else if (m_uCacheTicksRetardoActivacion-- > 0)
            {
                // Still counting down: quiet is withheld for this tick.
                bQuieto = false;
            }
            else
            {
                // si se ha acabado el retardo lo liberamos
                m_bEsperandoActivacionCache = false;

                // dejamos correr lo que le manden
            }
        }
        // detectamos activacion cache
        else if (bQuieto == true && m_bUltimoEstadoCache == false)
        {
            // Arms the delay on a false-to-true change of the sent value.
            m_bEsperandoActivacionCache = true;
            m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;
            bQuieto = false;
        }

        
        // permission granted
        m_pBicho.Anim_Quieto(bQuieto);

        // ultimo estado
        m_bUltimoEstadoCache = bQuieto;
    }
 
    /// <summary>
    /// Acts only on the change from moving to not moving, and only when no stop wait is pending;
    /// pConductor is not used here.
    /// </summary>
    private void NoMeQuieroMover(TPasajero pConductor)
    {
        // era porque me quería mover y dejo de quererme mover
        if (m_bEnMovimiento == true && m_bEsperandoAQueSePareDelTodo == false)
        {
            // Cleared here so that a later call before the next MeQuieroMover does nothing.
            m_bEnMovimiento = false;

            // yo que soy listo desde que se para al menos el vehiculo estoy listo para para mi
            m_bEsperandoAQueSePareDelTodo = true;
        }
    }
    
    private void MeQuieroMover(TPasajero pConductor)
    {
        // Called on every tick with initiative, which keeps the flag set.
        m_bEnMovimiento = true;
    }

    /// <summary>
    /// True when the motor's desired speed is negative.
    /// </summary>
    private bool Retrocediendo()
    {
        return (m_pBicho.GetMotor().GetVelDeseada() < 0.0f);
    }

    /// <summary>
    /// Enters the water state: lowers the sort position by the offset and saves the current
    /// collision height before replacing it with the water height.
    /// </summary>
    void ComienzaEstanciaEnAgua()
    { 
        // inicializacion
        TVector3 v3PosOrdenacion;

       	m_bEstamosEnElAgua = true;

        // forzamos posicion de ordenacion para estar bajo el agua
        v3PosOrdenacion = m_pBicho.GetPos();
		v3PosOrdenacion.z += OFFSET_Z_POS_ORDENACION_EN_AGUA;
		m_pBicho.Anim_FuerzaPosOrdenacion(v3PosOrdenacion);

        // l rendering bickshapes no nos va a hacer caso, pero por si acaso ajustamos el valor
		m_fAlturaVolRender_Old = m_pBicho.GetVolColision().GetAltura();
		// The save on the line above must happen first, or FinalizaEstanciaEnAgua would restore
		// 40. GestionaEstanciaEnAgua's flag check prevents a second save.
		m_pBicho.GetVolColision().SetAltura(ALTURA_VOL_COLISION_EN_AGUA);
    }

    /// <summary>
    /// Leaves the water state: clears the forced sort position and restores the height saved on
    /// entry.
    /// </summary>
    void FinalizaEstanciaEnAgua()
    { 
        // marcamos la cancelacion
		m_bEstamosEnElAgua = false;

        // sacamos de la posicion de ordenacion para estar bajo el agua
		m_pBicho.Anim_QuitaFuerzaPosOrdenacion();

		// restauramos la collision
        m_pBicho.GetVolColision().SetAltura(m_fAlturaVolRender_Old);

    }


    /// <summary>
    /// Acts only on changes. Repeated calls with the same argument each tick do nothing after the
    /// first, so the saved height is not overwritten.
    /// </summary>
    void GestionaEstanciaEnAgua(bool bEstoyEnTierra)
    {
        // si estamos en tierra y estábamos en el agua reseteamos
        if (bEstoyEnTierra)
        {
            if (m_bEstamosEnElAgua)
            {
                FinalizaEstanciaEnAgua();
            }
        }
        // si estamos en el agua y no habíamos iniciado la estancia en el agua la iniciamos
        else if (m_bEstamosEnElAgua == false)
        {
            ComienzaEstanciaEnAgua();
        }
    }
    
    // Serialize "a mano"
    private int MiSav(ISavRW _pRW)
    {
        // Only the manager type is saved, so on load the impact manager is recreated from
        // m_TipoGestor and the animal is registered again with its creature.
        if (_pRW.IsReading())
        {
            // Any other type leaves the manager null after BorraVars, and its state is then not
            // serialised.
            switch (m_TipoGestor)
            {
                case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
                    m_pGestorImpactos = new CGestorImpactosEnergia();
                    break;

                case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
                    m_pGestorImpactos = new CGestorImpactosExacto();
                    break;
            }
            // registramos
            m_pBicho.SetTipoBicho(TipoBicho.TPB_ANIMAL, m_Info);
            m_Info.SetPadre(m_pBicho);
        }

        // The manager's own state follows on both read and write.
        if (m_pGestorImpactos != null)
        {
            m_pGestorImpactos.Serialise(_pRW);
        }

        // Always returns 0.
        return 0;
    }

    /// <summary>
    /// The same sequence of savType calls serves both writing and reading, so the field order must
    /// match in both directions. Always returns 0.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Loading starts from defaults so that fields not present in the save stay reset.
            BorraVars();
        }

        // serializar lo que tiene definido el padre
        base.Serialise(_pRW);

        // The subclass state is handled only when the base reports IsOk after its own
        // serialisation.
        if (IsOk())
        { 
            // Each savType returns the read value when loading, or the same value when writing.
            m_fVelMarchaAtras = _pRW.savType(m_fVelMarchaAtras);
            m_fVelNormal = _pRW.savType(m_fVelNormal);
            m_angVelGiro = _pRW.savType(m_angVelGiro);
            m_bControlTeclas = _pRW.savType(m_bControlTeclas);
            m_bEnMovimiento = _pRW.savType(m_bEnMovimiento);
            m_bEsperandoAQueSePareDelTodo = _pRW.savType(m_bEsperandoAQueSePareDelTodo);

            // gestor de impactos
            m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);

            // gestor de animaciones
            _pRW.savSerialiseInstance(ref m_pGestorAnimAnimal);

            // info de animales
            m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);

            // gestor de pasajeros
            _pRW.savSerialiseInstance(ref m_pGestorPasajerosEstandar);

            // desactivado
            m_bActivo = _pRW.savType(m_bActivo);

            // el cache del animal
            m_Info.Serialise(_pRW);



            // cacheo ---------
            m_bEsperandoActivacionCache = _pRW.savType(m_bEsperandoActivacionCache);
            m_uCacheTicksRetardoActivacion = _pRW.savType(m_uCacheTicksRetardoActivacion);
            m_bUltimoEstadoCache = _pRW.savType(m_bUltimoEstadoCache);

            // pasajeros
            m_bAcabaDeEntrarOSalirUnPasajero = _pRW.savType(m_bAcabaDeEntrarOSalirUnPasajero);

            // modificaciones in-game
            m_fAlturaVolRender_Old = _pRW.savType(m_fAlturaVolRender_Old);
            // MiSav runs last because it needs m_TipoGestor, which is read above.
            m_bEstamosEnElAgua = _pRW.savType(m_bEstamosEnElAgua);
            // añadido a mano
            MiSav(_pRW);
        }

        // no fallamos nunca
        return 0;
    }
}
#endregion

#region ComporEnigma
/// <summary>
/// Minimal behaviour: no per-tick logic and no message handling. Attach only registers the enigma
/// type and sets one grab flag.
/// </summary>
public class CComporEnigma : CCompor
{
    public CComporEnigma()
    {
    }

    /// <summary>
    /// Returns the base Init result unchanged.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        // inicializamos
        int iOk = base.Init(pMsb);

        return iOk;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override void Run()
    {

    }

    // recibe mensaje
    public override void RecibeMensaje(int _msg, object objParam)
    {
    }


    // Attach, añadir a motores
    public override int Attach(CBicho pBicho)
    {
        int iOk = base.Attach(pBicho);
        if (iOk == 0)
        {
            // registramos
            m_pBicho.SetTipoBicho(TipoBicho.TPB_ENIGMA, null);
            // Sets the cogible flag value 262144 on the attached creature.
            m_pBicho.GetFlagsCogible().Set(262144u);
        }
        return iOk;
    }

    public override void Detach()
    {
        base.Detach();
    }



public void BorraVars()
    {

    }

public void LiberaVars()
    {

    }

    /// <summary>
    /// Only the base state is saved; reading resets first through the empty BorraVars.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // serializar lo que tiene definido el padre
        base.Serialise(_pRW);

        return 0;
    }

}
#endregion
