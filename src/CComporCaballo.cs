/*
 * Drives a rideable horse. Init builds an impact manager, an animation manager and a passenger
 * manager from configuration, and Attach binds all three to the creature. While active,
 * RecibeMensaje turns pilot key messages into animator modes and motor key states, and Run
 * finishes pending stops and runs both managers each tick. On every tick, even after death,
 * ActualizaInfoCache works out whether the horse is still and PonQuieto delays reporting that to
 * the creature. An impact that makes the manager report an explosion deactivates the horse, and
 * Serialise rebuilds the impact manager from its stored type.
 */
using System;


public class CComporCaballo : CCompor
{
    /// <summary>
    /// Number of still ticks PonQuieto holds back after the first one before it reports stillness;
    /// see the trace in PonQuieto.
    /// </summary>
    private const uint CACHE_TICKS_RETARDO_ACTIVACION       = 6;


    /// <summary>
    /// Animal info handed to the creature by SetTipoBicho in Attach and again in MiSav after
    /// loading; it is saved through its own Serialise.
    /// </summary>
    TInfoAnimal m_Info = new TInfoAnimal();


    /// <summary>
    /// Reverse and normal speeds come from the VEL block in Init and go to the motor in
    /// OnBegControl; a missing key leaves 0.
    /// </summary>
    private float m_fVelMarchaAtras;

    private float m_fVelNormal;

    /// <summary>
    /// Turn speed, configured in degrees under GIRO and stored as a TAngulo.
    /// </summary>
    private TAngulo m_angVelGiro;

    /// <summary>
    /// Set by any key press that moves or turns, and cleared by NoMeQuieroMover and on death. While
    /// it is set, ActualizaInfoCache never reports stillness.
    /// </summary>
    private bool m_bEnMovimiento;

    /// <summary>
    /// True from the moment NoMeQuieroMover decides to stop until Run sees the motor speed inside
    /// the threshold and sets the idle animations.
    /// </summary>
    private bool m_bEsperandoAQueSePareDelTodo;

    /// <summary>
    /// Which concrete impact manager Init created; it is saved as a byte so MiSav can recreate the
    /// same class on load.
    /// </summary>
    private CGestorImpactosBase.TTipoGestor m_TipoGestor;

    private CGestorImpactosBase m_pGestorImpactos;

    private CGestorAnimAnimal m_pGestorAnimAnimal;

    /// <summary>
    /// Pose of the previous tick, compared exactly in ActualizaInfoCache to detect a horse that did
    /// not move.
    /// </summary>
    private TVector3 m_vec3UltimaPos;
    private TAngulo m_angUltimoAngulo;

    private CGestorPasajerosEstandar m_pGestorPasajerosEstandar;


    // Estado del comportamiento

    private bool m_bActivo;


    // Variables temporales para gestionar la espera de que un caballo haya dejado de moverse

    private const float UMBRAL_VEL_A_LA_QUE_SE_PARA_REALMENTE = 0.1f;


    // Variables para cachear si el caballo esta quieto o no y evitar los falsos brockes

        // De la entrada a quieto, para estar 100% seguros
    private bool m_bEsperandoActivacionCache;
    /// <summary>
    /// Ticks still to wait while m_bEsperandoActivacionCache is set; PonQuieto counts it down.
    /// </summary>
    private uint m_uCacheTicksRetardoActivacion;
    /// <summary>
    /// Still state sent to the creature on the previous tick; a change from false to true is what
    /// starts the delay.
    /// </summary>
    private bool m_bUltimoEstadoCache;


    public CComporCaballo()
    {
    }


    public override int Init(CMsb pMsb)
    { 
        // End and BorraVars run first so that calling Init on a live component starts from a clean
        // state.
        End();
        BorraVars();


        // Stays RET_FAIL unless the VEL block exists and the impact manager is created and
        // initialised; each later step is skipped once it has failed.
        int iReturn = Base.RET_FAIL;


        if(base.Init(pMsb) == Base.RET_OK)
        {
        
            m_Info.SeTTipoAnimal(TTipoAnimal.TA_CABALLO);


            CMsb pMsbVelocidades = pMsb.FindKey("VEL");

            if (pMsbVelocidades != null)
            {

                m_fVelMarchaAtras = pMsbVelocidades.FindKeyedFloat("MARCHA_ATRAS", 0.0f);
                m_fVelNormal      = pMsbVelocidades.FindKeyedFloat("NORMAL", 0.0f);
                m_angVelGiro      = TAngulo.MakeAnguloGrados(pMsbVelocidades.FindKeyedFloat("GIRO", 0.0f));

                // The impact manager is only built inside the VEL branch, so a configuration
                // without VEL fails even when this key is present.
                CMsb pMsbTipoImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                String sGestor = (pMsbTipoImpacto != null) ? pMsbTipoImpacto.GetStr() : string.Empty;
                
                if (sGestor.Length > 0)
                {
                    // Only ENERGIA and EXACTO are recognised; an empty or other value leaves
                    // m_pGestorImpactos null and Init returns RET_FAIL.
                    if (Base.strcmp(sGestor, "ENERGIA") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosEnergia(); 
                    }
                    else if (Base.strcmp(sGestor, "EXACTO") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosExacto();
                    }
                }



                if (m_pGestorImpactos != null)
                {
                    CMsb pMsbGestorImpactos = pMsb.FindKey("RECEPTOR_IMPACTOS");

                    if (m_pGestorImpactos.Init(pMsbGestorImpactos) == Base.RET_OK)
                    {
                        m_TipoGestor = m_pGestorImpactos.GetTipoGestor();

                        iReturn = Base.RET_OK;
                    }
                }


            }
        }


        if (iReturn == Base.RET_OK)
        {
            iReturn = InitGestorAnimaciones(pMsb);
        }
        
        if (iReturn == Base.RET_OK)
        {
            iReturn = InitGestorPasajeros(pMsb);
        }

        // On failure only the base component is ended. On success m_bActivo lets Run and
        // RecibeMensaje do their work.
        if (iReturn != Base.RET_OK)
        {
            base.End();
        }
        else
        {
            m_bActivo = true;
        }

        return iReturn;        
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


        TPasajero tConductor = m_pBicho.GetHabitaculo().GetpConductor();


        // Solo si estamos activos

        if (m_bActivo)
        {


            // Variables

            ReadVarsGestorAnims();




            // Esto tiene que estar despues de metabolizar las variables porque es la primera parte que trabaja con ellas


            // Nos estamos quedando quetos por un extremo. Nos queda por pararnos por el otro

            if (m_bEsperandoAQueSePareDelTodo && Base.DENTRO_ENTORNOi(m_pBicho.GetMotor().GetVel(), 0.0f, UMBRAL_VEL_A_LA_QUE_SE_PARA_REALMENTE))
            {
                

                // This test comes before NoMeQuieroMover, so a stop requested this tick completes
                // on a later one. That happens once Base.DENTRO_ENTORNOi accepts the motor speed
                // against zero with the 0.1 threshold, after which the three animator calls cancel
                // advance and turn and leave the horse standing.
                m_bEsperandoAQueSePareDelTodo = false;


                // Paramos

                m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_NINGUNO);

                m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);

                m_pBicho.GetAnimador().Anim_SetModoQuietoAnimal(TModoQuietoAnimal.MQA_DE_PIE);

                               
            }



            // Without movement initiative, NoMeQuieroMover starts the stop that the block above
            // completes.
            if (! m_pBicho.GetMotor().TengoIniciativaMovimiento())
            {
                // NO nos queremos mover

                NoMeQuieroMover(tConductor);
            }
            else
            {
                // SI nos queremos mover

                MeQuieroMover(tConductor);

            }



            // The managers run after this tick's animator modes have been set.
            if (m_pGestorPasajerosEstandar !=null)
            {
                m_pGestorPasajerosEstandar.Run();
            }

            if(m_pGestorAnimAnimal !=null)
            {
                m_pGestorAnimAnimal.Run();
            }



        }


        // Esto de aca debe trabajar considere m_bActivo o no

        ActualizaInfoCache();



    }






    public override void RecibeMensaje(int iMensaje, object objParam)
    {

        // Every message is ignored while inactive: before Init succeeds and after an explosion
        // clears m_bActivo.
        if (m_bActivo)
        {


            TMensaje eMensaje = (TMensaje)iMensaje;


            switch (eMensaje)
            {

                case TMensaje.MSG_PILOTO_BEG_CONTROL:
                    OnBegControl();
                    break;


                case TMensaje.MSG_PILOTO_INFO_CONTROL:
                    // objParam must be of the type cast for each message, or the cast throws.
                    OnInfoControl((TMsgPilotoInfoControl) objParam);
                    break;


                case TMensaje.MSG_PILOTO_END_CONTROL:
                    OnEndControl();
                    break;


                case TMensaje.MSG_ERES_IMPACTADO:
                    OnEresImpactado((TMsgImpacto)objParam);
                    break;


                case TMensaje.MSG_COLISION_DINAMICA:
                    OnColisionDinamica((CBicho) objParam);
                    break;


                case TMensaje.MSG_HAS_SIDO_TELETRANSPORTADO:
                    OnHasSidoTeletransportado();
                    break;


                case TMensaje.MSG_PASAJERO_ENTRANDO_RECIENSALIDO:
                    break;


                // The three passenger-entered variants are handled identically, each passing false
                // as the second argument.
                case TMensaje.MSG_PASAJERO_RECIENENTRADO:
                    if (m_pGestorPasajerosEstandar != null)
                    {
                        m_pGestorPasajerosEstandar.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    }
                    break;
                    

                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
                    if (m_pGestorPasajerosEstandar != null)
                    {
                        m_pGestorPasajerosEstandar.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    }
                    break;
                    

                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                    if (m_pGestorPasajerosEstandar != null)
                    {
                        m_pGestorPasajerosEstandar.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                    }
                    break;
                    

                case TMensaje.MSG_HABITACULO_DESTRUIDO:
                    // OJO, este mensaje SI llega... siendo os que luego haya un prnicipio de explosion. En ese caso que nadie tome mayor
                    // importancia asi que no exploto
                    break;


                case TMensaje.MSG_PASAJERO_RECIENSALIDO:
                    if (m_pGestorPasajerosEstandar != null)
                    {
                        m_pGestorPasajerosEstandar.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
                    }
                    break;

                    
            }

        }


    }


    public override int Attach(CBicho pBicho)
    {

        int iReturn = Base.RET_FAIL;


        if (base.Attach(pBicho) == Base.RET_OK)
        {
                   
            // Registers the creature as an animal with m_Info as its type info, calls Set(35) on
            // its visibility flags and links m_Info back to it.
            pBicho.SetTipoBicho(TipoBicho.TPB_ANIMAL, m_Info);


            pBicho.GetFlagsVisibilidad().Set(35);
            m_Info.SetPadre(pBicho);



            // The managers attach in order through short-circuit &&, so a failure leaves the later
            // ones unattached and Attach returns RET_FAIL with the base still attached.
            if (m_pGestorImpactos.Attach(m_pBicho) == Base.RET_OK &&
                m_pGestorPasajerosEstandar.Attach(m_pBicho) == Base.RET_OK &&
                m_pGestorAnimAnimal.Attach(m_pBicho) == Base.RET_OK
                   )
            {
                iReturn = Base.RET_OK;
            }


        }



        return iReturn;
    }


    public override void Detach()
    {
        
        // Resets the creature type before the base detaches, then detaches the three managers
        // attached in Attach.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        base.Detach();

        m_pGestorImpactos.Detach();
        m_pGestorAnimAnimal.Detach();
        m_pGestorPasajerosEstandar.Detach();
    }


    /// <summary>
    /// Resets every field to its default and is used by Init and before reading a save;
    /// m_TipoGestor and m_Info are not touched here.
    /// </summary>
    private void BorraVars()
    {

        m_fVelMarchaAtras  = 0.0f;
        m_fVelNormal       = 0.0f;
        m_angVelGiro.SetZero();
        m_bEnMovimiento = false;
        m_bEsperandoAQueSePareDelTodo = false;

        
        m_pGestorImpactos = null;
        m_pGestorAnimAnimal = null;

        m_vec3UltimaPos     = TVector3.Zero;
        m_angUltimoAngulo.SetZero();

        m_pGestorPasajerosEstandar = null;


        m_bActivo = false;


        m_bEsperandoActivacionCache = false;
        m_uCacheTicksRetardoActivacion = 0;
        m_bUltimoEstadoCache = false;


    }


    /// <summary>
    /// Only drops the manager references; the other fields are reset by BorraVars on the next Init
    /// or load.
    /// </summary>
    private void LiberaVars()
    {
        m_pGestorImpactos = null;
        m_pGestorAnimAnimal = null;
        m_pGestorPasajerosEstandar = null;
    }




    public override void PostInit()
    {        
    }
    public override void PostCarga()
    {
    }





    void OnBegControl()
    {
        // Starts motor control with the turn speed, the normal speed passed for three arguments,
        // and the reverse speed.
        m_pBicho.GetMotor().BegControl(m_angVelGiro, m_fVelNormal, m_fVelNormal, m_fVelNormal, m_fVelMarchaAtras);
    }

    void OnInfoControl(TMsgPilotoInfoControl pControl)
    {

        // Keys become a mask: up 1, down 2, left 4, right 8.
        uint uNuevasTeclas = 0;

        if(pControl.bLeftKey) uNuevasTeclas |= 4u;
        if(pControl.bRightKey) uNuevasTeclas |= 8u;
        if(pControl.bUpKey) uNuevasTeclas |= 1u;
        if(pControl.bDownKey) uNuevasTeclas |= 2u;



        // With no key down, or while passengers are entering or leaving, nothing happens, not even
        // the motor update at the end.
        if (uNuevasTeclas != 0 && (! m_pGestorPasajerosEstandar.HayPasajerosEntrandoOSaliendo()))
        {


            // Si movemos alante o atras, o giramos
            if ((uNuevasTeclas & 1u) != 0 ^ (uNuevasTeclas & 2u) != 0 ||
                (uNuevasTeclas & 4u) != 0 ^ (uNuevasTeclas & 8u) != 0
               )
            {

                // Si vamos atras liberamos de todo lo que sea derecha/izquierda
                if ((uNuevasTeclas & 2u) != 0)
                {
                    // Reversing cannot be combined with turning, so left and right are dropped
                    // from both the animation and the mask sent to the motor. For example,
                    // down+left is mask 6, becomes 2 and selects MAA_RETROCEDIENDO.
                    uNuevasTeclas &= ~4u;
                    uNuevasTeclas &= ~8u;
                }

                

                // Reached only when exactly one of up/down or exactly one of left/right is held.
                // Up+down with no turn fails the test, so the animations stay as they were but the
                // mask still reaches the motor.
                m_bEnMovimiento = true;

                m_bEsperandoAQueSePareDelTodo = false;


                if ((uNuevasTeclas & 1u) !=0 )
                {

                    // Desactivamos posible giro que viniera de antes
                    m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);
                    

                    // Left is tested before right, so up+left+right (mask 13) passes the up/down
                    // test and runs left.
                    if ((uNuevasTeclas & 4u) != 0)
                    {
                        m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_CORRIENDO_IZQ);

                    }
                    else if ((uNuevasTeclas & 8u) != 0)
                    {
                        m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_CORRIENDO_DER);
                    }
                    else
                    {
                        m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_CORRIENDO);
                    }

                }
                else if ((uNuevasTeclas & 2u) != 0)
                {

                    // Desactivamos posible giro que viniera de antes
                    m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_NINGUNO, TAngulo.c_ZeroAng);

                    m_pBicho.GetAnimador().Anim_SetModoAvanceAnimal(TModoAvanceAnimal.MAA_RETROCEDIENDO);

                }
                // Si solo giramos
                else if ((uNuevasTeclas & 4u) != 0)
                {
                    // Left without up or down gives a 22 degree standing turn; the else below is
                    // reached only with right alone.
                    m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_IZ, TAngulo.MakeAnguloGrados(22.0f));
                }
                else
                {
                    m_pBicho.GetAnimador().Anim_SetModoGiroAnimal(TModoGiroAnimal.MGA_PARADO_22_DER, TAngulo.MakeAnguloGrados(22.0f));
                }

            }



            // The motor gets the filtered mask whenever the first test passed.
            m_pBicho.GetMotor().RecibeEstadoTeclas(uNuevasTeclas);
            
        }

    }

    void OnEndControl()
    {
        m_pBicho.GetMotor().EndControl();
    }


    void OnHasSidoTeletransportado()
    {
    }



    void OnEresImpactado(TMsgImpacto pImpacto)
    {



        // The impact is skipped only when the game is invulnerable, the horse is allied, and it
        // either has no cockpit or its cockpit counts at least one ally; every other case reaches
        // the impact manager.
        if (!Globals.g_pJuego.IsInvulnerable() || m_pBicho.GetTipoBando() != TipoBando.TBA_ALIADO ||
           (m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0))
        {

            m_pGestorImpactos.RecibeImpacto(pImpacto);

            if (m_bActivo)
            {
                if (m_pGestorImpactos.HayExplosion())
                {

                    #region EXPLOTAR

                    // Cleared first so that RecibeMensaje ignores all later messages, further
                    // impacts included, and Run stops driving the horse.
                    m_bActivo = false;

                    #region INFORMAR AL HABITACULO QUE HE MUERTO (da igual cual sea)
                    m_pBicho.GetHabitaculo().InformaExplosion();
                    #endregion



                    #region INFORMAR A LA ENCUESTA QUE HAY QUE MARCAR A QUE HE MUERTO
                    m_pBicho.GetEncuesta().MeHeMuerto();
                    #endregion



                    #region ACTIVAR O FIJO DE QUE ESTOY MUERTO
                    m_pBicho.GetFlags().Set(1u);
                    #endregion


                    #region PARAR ANIMACIONES

                    m_pGestorAnimAnimal.InformaMuerte();

                    #endregion


                    #region SACARME LAS LISTAS DE ACTUAR Y USAR
                    m_pBicho.GetMotor().Muerete();


                    // Clearing the move flag lets ActualizaInfoCache report the dead horse as
                    // still, subject to the managers.
                    m_bEnMovimiento = false;



                    uint uFlags = 0;
                    uFlags |= ((uint)CEstadoListas.FlagsListasBichos.FL_LISTA_SELE);
                    uFlags |= ((uint)CEstadoListas.FlagsListasBichos.FL_LISTA_SELP);
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, uFlags, true);

                    #endregion


                    #region INFORMAR DEL ESTADO DEL BICHO
                    m_pBicho.SetTipoBando(TipoBando.TBA_NEUTRAL);
                    #endregion



                    #endregion

                }
            }
        }

                



    }

    void OnColisionDinamica(CBicho pColision)
    {
    }



    int InitGestorAnimaciones(CMsb pMsb)
    {

        int iReturn = Base.RET_FAIL;

        // Obtenemos el mensaje con la info

        CMsb pMsbInit = pMsb.FindKey("GESTOR_ANIMACIONES");


        // A new animation manager is built on each call and given the GESTOR_ANIMACIONES block,
        // which is null when the key is missing; the manager's Init result is returned.
        m_pGestorAnimAnimal = new CGestorAnimAnimal();


        if(m_pGestorAnimAnimal !=null)
        {
            
            iReturn = m_pGestorAnimAnimal.Init(pMsbInit);
        }



        return iReturn;
    }


    int InitGestorPasajeros(CMsb pMsb)
    {


        int iReturn = Base.RET_FAIL;

        // Obtenemos el mensaje con la info

        CMsb pMsbInit = pMsb.FindKey("GESTOR_PASAJEROS");


        // Same pattern as InitGestorAnimaciones, using the GESTOR_PASAJEROS block.
        m_pGestorPasajerosEstandar = new CGestorPasajerosEstandar();


        if (m_pGestorPasajerosEstandar != null)
        {

            iReturn = m_pGestorPasajerosEstandar.Init(pMsbInit);


        }


        return iReturn;
    }



    void ReadVarsGestorAnims()
    {
    }











    void ActualizaInfoCache()
    {

        bool bQuieto = false;


        // Solo contemplamos la opcion de quietud en tiempo real si no se esta moviendo  según la posicion del ultimo tick,
        // pero sin tener en cuenta de si quiere o no hacerlo.... porque considerar eso es recursivo, nos estaria creando un retardo innecesario si nos estamos moviendo y nos
        // acabamos de pro rayo de parar

        // Ahora bien, si no hay movimiento, ya si que consideramso si se quiere mover o no,... en este caso,
        // haremos un retradao para no chafar la posible interpolacion de posicion en el que viene de un quieto
        // de por si rapido
        if (m_vec3UltimaPos.x == m_pBicho.GetPos().x && m_vec3UltimaPos.y == m_pBicho.GetPos().y && m_vec3UltimaPos.z == m_pBicho.GetPos().z 
            && m_angUltimoAngulo.EsIgual( m_pBicho.GetAngulo()))
        {
            // Exact float comparison, so any change in position or angle counts as movement. On
            // the first tick after BorraVars the stored position is zero.
            bQuieto = true;
        }


        // Y siempre, actualizamos la ultima posicion
        m_vec3UltimaPos = m_pBicho.GetPos();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());


        // Para empezar no debe estar en movimiento en el "pensamiento"
        // tampoco debe estar ninguno de sus gestores animando con un periodo de vigilia... y obviamente
        // la posición real tampoco se tiene que mover en el ultimo tick

        bQuieto = bQuieto && !m_bEnMovimiento && m_pGestorAnimAnimal.Quieto() && m_pGestorPasajerosEstandar.Quieto();



        // PonQuieto delays only the change to still.
        PonQuieto(bQuieto);

    }
    void PonQuieto(bool bQuieto)
    {
        // Trace with the delay of 6. The first still tick starts the wait and reports false. The
        // next six still ticks find the counter at 6 down to 1 and report false. The eighth
        // consecutive still tick finds 0, ends the wait and reports true. A moving tick during the
        // wait cancels it and reports false, so stillness then starts over with the full delay;
        // going from still to moving is reported at once.
        bool bQuietoFinal = bQuieto;


        if (m_bEsperandoActivacionCache)
        {
            if (! bQuietoFinal)
            {

                // Si echamos de menos el quieto, entonces seguimos esperando...
                m_bEsperandoActivacionCache = false;
            }
            else
            {
                // Post-decrement, so the value tested is the one before subtracting.
                if (m_uCacheTicksRetardoActivacion-- >0)
                {
                    // Si hay quieto, y estamos esperando, atenuamos
                    bQuietoFinal = false;
                }
                else
                {
                    m_bEsperandoActivacionCache = false;
                }
            }
                

        }
        else if (bQuietoFinal && (! m_bUltimoEstadoCache))
        {
            // Ira la cola
            m_bEsperandoActivacionCache = true;
            m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;

            bQuietoFinal = false;
                

        }


        // Sends the delayed still state to the animator and keeps it as the cached state.
        m_pBicho.Anim_Quieto(bQuietoFinal);


        m_bUltimoEstadoCache = bQuietoFinal;
    }



    void NoMeQuieroMover(TPasajero pConductor)
    {

        // Acts once per stop: it clears the move flag and starts the wait that Run completes. If
        // the horse is not moving, or is already waiting, it does nothing.
        if (m_bEnMovimiento)
        {
            if (!m_bEsperandoAQueSePareDelTodo)
            {

                m_bEnMovimiento = false;
                m_bEsperandoAQueSePareDelTodo = true;
            }

        }



    }
    void MeQuieroMover(TPasajero pConductor)
    {
    } 



    int MiSav(ISavRW _pRW)
    {

        // Resuelve variables no serializables
        if (_pRW.IsReading())
        {

            {

                // The impact manager is not stored as an instance, so on load it is recreated from
                // m_TipoGestor, which Serialise has already read; any other type leaves it null
                // and none of its data is read.
                switch (m_TipoGestor)
                {

                    case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
                        m_pGestorImpactos = new CGestorImpactosEnergia();
                        break;

                    case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
                        m_pGestorImpactos = new CGestorImpactosExacto();
                        break;

                }


                m_pBicho.SetTipoBicho(TipoBicho.TPB_ANIMAL, m_Info);
                m_Info.SetPadre(m_pBicho);




                
            }

        }


        // Recupera las variables
        if (m_pGestorImpactos !=null)
        {
            // Runs on both save and load, so the manager's fields follow the component's own in
            // the stream.
            m_pGestorImpactos.Serialise(_pRW);
        }

        return Base.RET_OK;
    }




    public override int Serialise(ISavRW _pRW) 
    {



        if (_pRW.IsReading())
        {
            // Loading starts from BorraVars defaults.
            BorraVars();
        }



        base.Serialise(_pRW);



        // Reading and writing go through the same calls in the same order, so the field order here
        // must match on both sides.
        if (IsOk())
        {


            // Leemos variables propias


            m_fVelMarchaAtras = _pRW.savType(m_fVelMarchaAtras);
            m_fVelNormal = _pRW.savType(m_fVelNormal);
            m_angVelGiro = _pRW.savType(m_angVelGiro);
            m_bEnMovimiento = _pRW.savType(m_bEnMovimiento);
            m_bEsperandoAQueSePareDelTodo = _pRW.savType(m_bEsperandoAQueSePareDelTodo);


            m_TipoGestor = (CGestorImpactosBase.TTipoGestor) _pRW.savType((byte)m_TipoGestor);



            _pRW.savSerialiseInstance<CGestorAnimAnimal>(ref m_pGestorAnimAnimal);


            m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);



            _pRW.savSerialiseInstance<CGestorPasajerosEstandar>(ref m_pGestorPasajerosEstandar);


            m_bActivo = _pRW.savType(m_bActivo);

            m_Info.Serialise(_pRW);

            m_bEsperandoActivacionCache = _pRW.savType(m_bEsperandoActivacionCache);
            m_uCacheTicksRetardoActivacion = _pRW.savType(m_uCacheTicksRetardoActivacion);
            m_bUltimoEstadoCache = _pRW.savType(m_bUltimoEstadoCache);



            // Must come after m_TipoGestor is handled, because MiSav builds the impact manager
            // from it.
            MiSav(_pRW);


        }



        return Base.RET_OK;
    }

}
