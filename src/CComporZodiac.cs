/*
 * Drives a vehicle of type TV_ZODIAC. Init reads its speeds, impact receiver, state, animation and
 * passenger managers from a CMsb config, and Attach wires them to the owning CBicho. Each Run tick
 * then turns the motor's movement initiative into movement states and driver animations. Pilot and
 * game messages arrive through RecibeMensaje and mostly set m_TipoVel, m_IniciativaTipoAvance and
 * the state manager, which the next Run reads back; m_UltimoTipoAvance and m_bEstabaRetrocediendo
 * record which driving sequence is showing so it is only replaced on change. When the impact
 * manager reports an explosion, the component leaves the active path for a sinking sequence that
 * lasts until the explosion animation and particles finish, and Serialise saves or loads every
 * field in one fixed order.
 */
using System;
using UnityEngine;

// F COMPOR ZODÍAC
public class CComporZodiac : CCompor
{
    /// <summary>
    /// Direction the driver animation should show. OnInfoControl and GetTipoAvance produce PALANTE,
    /// PATRAS or NINGUNO; OnGoto sets WAITING_FOR_MOVEMENT, which Run turns into PORCLICK for one
    /// more tick.
    /// </summary>
    private enum TAvance
    {
        TIPOAVANCE_PALANTE,
        TIPOAVANCE_PATRAS,
        TIPOAVANCE_PORCLICK,
        TIPOAVANCE_WAITING_FOR_MOVEMENT,
        TIPOAVANCE_NINGUNO
    }

    /// <summary>
    /// Number of still ticks PonQuieto keeps reporting movement after arming its wait; see the
    /// trace there.
    /// </summary>
    private const int CACHE_TICKS_RETARDO_ACTIVACION = 6;
    /// <summary>
    /// Used as a multiplier in RunParticulas: fNumPart = |speed| * 1.2 / 6, capped at 1.5.
    /// </summary>
    private const float UMBRAL_VELOCIDAD_PARTICULAS = 1.2f;
    /// <summary>
    /// Angular speed in degrees above which RunParticulas counts the vehicle as turning and emits
    /// particles.
    /// </summary>
    private const float UMBRAL_VELANGULAR_PARTICULAS = 2.0f;

    /// <summary>
    /// Created with the instance and never replaced by BorraVars or LiberaVars, so Init, Attach and
    /// Serialise all work on this same object.
    /// </summary>
    private CGestorEstadosVehiculo m_GestorEstados = new CGestorEstadosVehiculo();

    private float m_fVelNormal;
    private float m_fVelRapida;
    private float m_fVelSuperRapida;
    private TAngulo m_angVelGiro;
    private TTipoVelVeh m_TipoVel;
    /// <summary>
    /// Kind of the impact manager, copied after its Init succeeds; it is saved so MiSav can
    /// recreate the matching class on load.
    /// </summary>
    private CGestorImpactosBase.TTipoGestor m_TipoGestor;
    private CGestorImpactosBase m_pGestorImpactos;

    /// <summary>
    /// Advance the driver's sequence was last set for; MeQuieroMover restarts an animation only
    /// when the new advance differs, and stops reset it to NINGUNO so the next move replays one.
    /// </summary>
    private TAvance m_UltimoTipoAvance;
    /// <summary>
    /// Initiative from OnInfoControl or OnGoto; Run resets it right after the movement handlers
    /// have read it.
    /// </summary>
    private TAvance m_IniciativaTipoAvance;
    private CGestorAnimVehiculo m_pGestorAnimVehiculo;

    /// <summary>
    /// Position and angle from the previous ActualizaInfoCache call, compared by exact equality to
    /// detect stillness.
    /// </summary>
    private TVector3 m_vec3UltimaPos;
    private TAngulo m_angUltimoAngulo;

    private CGestorPasajerosVehiculo m_pGestorPasajerosVehiculo;
    private int m_iCounter;
    /// <summary>
    /// Ticks, from TICKS_PETICION_LARGA_A_CORTA, that a speed drop requested in OnInfoControl waits
    /// before Run applies it through m_iCounter.
    /// </summary>
    private int m_iNumTicksPeticionCambioMarchaLargaACorta;

    /// <summary>
    /// True while such a delayed change is pending; m_bEstadoEspecialMoviendose picks the target,
    /// ST_MOVIENDOSE when true and ST_MOVIENDOSE_RAPIDO when false.
    /// </summary>
    private bool m_bEstoyEsperandoEstadoEspecial;

    private bool m_bEstadoEspecialMoviendose;

    /// <summary>
    /// m_bActivo gates the normal Run path and nearly every message; OnEresImpactado clears it and
    /// sets m_bMuriendo, which keeps the sinking path running until it ends.
    /// </summary>
    private bool m_bActivo;
    private bool m_bMuriendo;
    /// <summary>
    /// Saved on AP_PAUSA and restored on AP_DESPAUSA.
    /// </summary>
    private TEstadoMovVehiculo m_EstadoAlPausar;
    private TAvance m_OldTipoAvance;

    private TInfoVehiculo m_Info = new TInfoVehiculo();

    /// <summary>
    /// Stillness debounce state used by PonQuieto.
    /// </summary>
    private bool m_bEsperandoActivacionCache;
    private uint m_uCacheTicksRetardoActivacion;
    private bool m_bUltimoEstadoCache;
    private bool m_bEstabaRetrocediendo;

    /// <summary>
    /// While true, goto, stop, control input and pilot reports are ignored; MSG_REPARA_VEHICULO
    /// clears it.
    /// </summary>
    private bool m_bEstropeado;

    private CGestorParticulas m_pParticulas;
    /// <summary>
    /// Hose offsets in vehicle-local space, rotated by the heading to place particle emitters.
    /// </summary>
    private TVector3[] m_aOffsetsManguerasL;
    private TVector3[] m_aOffsetsManguerasR;
    private int m_nManguerasL;
    private int m_nManguerasR;
    /// <summary>
    /// Third argument given to Anim_SetSecLibre for driving sequences while the state manager
    /// reports EstoyMoviendomeConCeleridad; otherwise 1 is passed.
    /// </summary>
    private float m_fAvanceAnimATodaPastilla;

    /// <summary>
    /// Sinking values: the water height and z reference each grow by their configured step once per
    /// dying tick.
    /// </summary>
    private float m_fAlturaAguaAlHundirse_Actual;
    private float m_fAlturaAguaAlHundirse_Velocidad;
    private TVector3 m_v3PosRefHundiendose;
    private float m_fVelZHundiendose;

    public CComporZodiac()
    {

    }

    // F INIT
    public override int Init(CMsb pMsb)
    {
        // Init fails unless every stage succeeds; each stage runs only when the previous one left
        // RET_OK.
        int iRes = Base.RET_FAIL;
        // End and BorraVars run first so a repeated Init starts from defaults rather than
        // leftovers.
        End();
        BorraVars();
        if (base.Init(pMsb) == Base.RET_OK) {
            m_Info.SetTipoVehiculo(TTipoVehiculo.TV_ZODIAC);
            m_iNumTicksPeticionCambioMarchaLargaACorta = pMsb.FindKeyedInt("TICKS_PETICION_LARGA_A_CORTA", 0);
            m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO", false);
            m_fAvanceAnimATodaPastilla = pMsb.FindKeyedFloat("AVANCE_ANIM_A_TODA_PASTILLA", 1.5f);
            m_fAlturaAguaAlHundirse_Velocidad = pMsb.FindKeyedFloat("VEL_ALTURA_AGUA_HUNDIENDOSE",0.4f);
            m_fVelZHundiendose = pMsb.FindKeyedFloat("VEL_Z_POR_REF_HUNDIENDOSE",0.4f);
            // The vehicle is grabbable unless NO_COGIBLE is set.
            m_Info.SetVehiculoCogible(!pMsb.FindKeyedBool("NO_COGIBLE", false));
            CargaPosicionesParticulas(pMsb);
            CMsb pMsbVel = pMsb.FindKey("VEL");
            // Without a VEL block nothing below runs and Init fails, because iRes stays RET_FAIL.
            if (pMsbVel != null) {
                m_fVelNormal = pMsbVel.FindKeyedFloat("NORMAL", 0.0f);
                m_fVelRapida = pMsbVel.FindKeyedFloat("RAPIDA", 0.0f);
                m_fVelSuperRapida = pMsbVel.FindKeyedFloat("SUPER_RAPIDA", 0.0f);
                m_angVelGiro = TAngulo.MakeAnguloGrados(pMsbVel.FindKeyedFloat("GIRO", 0.0f));
                CMsb pMsbTipoGestor = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                string sTipoGestor = (pMsbTipoGestor != null) ? pMsbTipoGestor.GetStr() : string.Empty;

                // Only ENERGIA and EXACTO create a manager; an empty or other value leaves
                // m_pGestorImpactos null and Init fails at the next check.
                if (sTipoGestor != string.Empty) {
                    if (Base.strcmp(sTipoGestor, "ENERGIA") == 0)
                        m_pGestorImpactos = new CGestorImpactosEnergia();
                    else if (Base.strcmp(sTipoGestor, "EXACTO") == 0)
                        m_pGestorImpactos = new CGestorImpactosExacto();

                }

                if (m_pGestorImpactos != null) {
                    CMsb pMsbImp = pMsb.FindKey("RECEPTOR_IMPACTOS");

                    if (m_pGestorImpactos.Init(pMsbImp) == Base.RET_OK) {
                        // Stored for saving, since MiSav rebuilds the manager class from it.
                        m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
                        iRes = Base.RET_OK;
                    }
                }

                if (iRes == Base.RET_OK) {
                    CMsb pMsbEst = pMsb.FindKey("GESTOR_ESTADOS");
                    iRes = m_GestorEstados.Init(pMsbEst);
                }
            }
        }

        if (iRes == Base.RET_OK)
            iRes = InitGestorAnimaciones(pMsb);

        if (iRes == Base.RET_OK)
            iRes = InitGestorPasajeros(pMsb);

        // On failure only base.End runs and m_bActivo stays false, so Run skips the active path
        // and most messages are dropped.
        if (iRes != Base.RET_OK)
            base.End();
        else
            m_bActivo = true;

        return iRes;
    }

    // F END
    public override void End()
    {
        if (IsOk()) {
            // Nothing happens unless IsOk returns true; the state manager is ended first, then
            // LiberaVars drops the other managers and base.End runs.
            m_GestorEstados.End();
            LiberaVars();
            base.End();
        }
    }

    // F RUN
    public override void Run()
    {
        // The driver is fetched once per tick and handed to both movement handlers.
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        if (m_bActivo) {

            ReadVarsGestorAnims();

            // The motor decides whether there is movement initiative this tick; the handlers only
            // bring states and driver animation in line with it.
            if (!m_pBicho.GetMotor().TengoIniciativaMovimiento())
                NoMeQuieroMover(pConductor);
            else
                MeQuieroMover(pConductor);

            // OnGoto's WAITING_FOR_MOVEMENT survives one more tick as PORCLICK; any other
            // initiative lasts a single tick and is reset to NINGUNO.
            if (m_IniciativaTipoAvance == TAvance.TIPOAVANCE_WAITING_FOR_MOVEMENT)
                m_IniciativaTipoAvance = TAvance.TIPOAVANCE_PORCLICK;
            else
                m_IniciativaTipoAvance = TAvance.TIPOAVANCE_NINGUNO;

            if (m_pGestorPasajerosVehiculo != null)
                m_pGestorPasajerosVehiculo.Run();

            if (m_pGestorAnimVehiculo != null) {
                // The speed type last chosen by OnGoto or OnInfoControl is passed to the animation
                // manager before it runs.
                m_pGestorAnimVehiculo.SetTipoVelocidad(m_TipoVel);
                m_pGestorAnimVehiculo.Run();
            }

            m_GestorEstados.Run();

            // Delayed speed drop from OnInfoControl, decremented once per active tick. Example:
            // with 3 configured ticks the state changes on the third Run; with 0, on the first, as
            // 0 pre-decrements to -1.
            if (m_bEstoyEsperandoEstadoEspecial) {
                if (--m_iCounter <= 0) {
                    if (m_bEstadoEspecialMoviendose)
                        m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
                    else
                        m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);

                    m_bEstoyEsperandoEstadoEspecial = false;
                }
            }

            RunParticulas();
        }
        else if (m_bMuriendo) {
            m_pGestorAnimVehiculo.Run();
            RunParticulas();
            if (!m_pGestorAnimVehiculo.EstaExplosionando() && ParticulasAcabadas()) {
                m_pBicho.GetAnimador().SetPintable(false);
                m_bMuriendo = false;
            }
            else {
                // Until then the visual reference moves by m_fVelZHundiendose on z each tick.
                // Example with the defaults of 0.4: the reference starts at pos.z+0.4 and holds
                // pos.z+1.2 after two ticks; the water height grows by 0.4 per tick in the same
                // way.
                m_pBicho.Anim_FijarVisualDinamico_Ref(m_v3PosRefHundiendose);
                m_fAlturaAguaAlHundirse_Actual += m_fAlturaAguaAlHundirse_Velocidad;
                m_v3PosRefHundiendose.z += m_fVelZHundiendose;
            }
        }

        // Runs on every path, including after death, so the stillness cache keeps updating.
        ActualizaInfoCache();

        // Counts as moving when |speed| > 0.5 or |angular speed| > 0.5 degrees.
        m_Info.SetEnMovimiento(Math.Abs(m_pBicho.GetMotor().GetVel()) > 0.5f || Math.Abs(m_pBicho.GetMotor().GetVelAng().GetGrados()) > 0.5f);
    }

    // F RECIBE MENSAJE
    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        // Most messages are dropped while m_bActivo is false. Messages that steer the vehicle are
        // also dropped while m_bEstropeado is set, but begin and end control still reach the
        // motor.
        TMensaje m = (TMensaje)iMensaje;
        switch (m) {
            case TMensaje.MSG_PILOTO_GOTO: if (m_bActivo && !m_bEstropeado) OnGoto((TMsgPilotoGoto)objParam); break;
            case TMensaje.MSG_PILOTO_PARA: if (m_bActivo && !m_bEstropeado) OnPara(); break;
            case TMensaje.MSG_PILOTO_BEG_CONTROL: if (m_bActivo) OnBegControl(); break;
            case TMensaje.MSG_PILOTO_INFO_CONTROL: if (m_bActivo && !m_bEstropeado) OnInfoControl((TMsgPilotoInfoControl)objParam); break;
            case TMensaje.MSG_PILOTO_END_CONTROL: if (m_bActivo) OnEndControl(); break;

            case TMensaje.MSG_ERES_IMPACTADO: if (m_bActivo) OnEresImpactado((TMsgImpacto)objParam); break;
            case TMensaje.MSG_SALIDA_DE_CONTENEDOR: if (m_bActivo) OnSalidaContenedor(); break;
            case TMensaje.MSG_ENTRADA_EN_CONTENEDOR: if (m_bActivo) OnEntradaContenedor(); break;
            case TMensaje.MSG_PILOTO_INFORMA: if (m_bActivo && !m_bEstropeado) OnPilotoInforma((TMsgPilotoInforma)objParam); break;
            case TMensaje.MSG_COLISION_DINAMICA: if (m_bActivo) OnColisionDinamica((CBicho)objParam); break;
            case TMensaje.MSG_HAS_SIDO_TELETRANSPORTADO: if (m_bActivo) OnHasSidoTeletransportado(); break;
            // The three boarding variants are handled identically: the passenger is seated and the
            // grab flag recomputed.
            case TMensaje.MSG_PASAJERO_RECIENENTRADO: if (m_bActivo) { if (m_pGestorPasajerosVehiculo != null) m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false); GestionFlagsCogible(); } break;
            case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT: if (m_bActivo) { if (m_pGestorPasajerosVehiculo != null) m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false); GestionFlagsCogible(); } break;
            case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA: if (m_bActivo) { if (m_pGestorPasajerosVehiculo != null) m_pGestorPasajerosVehiculo.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false); GestionFlagsCogible(); } break;
            // Handled even when inactive, so a dying vehicle still updates its occupants and grab
            // flag.
            case TMensaje.MSG_PASAJERO_RECIENSALIDO: { if (m_pGestorPasajerosVehiculo != null) m_pGestorPasajerosVehiculo.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam); GestionFlagsCogible(); } break;
            case TMensaje.MSG_TE_ESTOY_COGIENDO: if (m_bActivo) OnTeEstoyCogiendo(); break;
            case TMensaje.MSG_REPARA_VEHICULO: if (m_bActivo) OnRepararVehiculo(); break;
        }
    }

    // F ATTACH
    public override int Attach(CBicho pBicho)
    {
        int iRes = Base.RET_FAIL;
        if (base.Attach(pBicho) == Base.RET_OK) {
            // Registers as a vehicle with m_Info, whose parent is then set to this CBicho.
            pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
            pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_1);
            m_Info.SetPadre(pBicho);
            // Starts grabbable; GestionFlagsCogible clears this once passengers are aboard.
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_ZODIAK);
            // Managers are attached and linked in order: impacts, states, animation to states,
            // then passengers to animation and states. The first failure ends the chain with
            // RET_FAIL and leaves the earlier attachments in place.
            if (m_pGestorImpactos.Attach(m_pBicho) == Base.RET_OK)
                if (m_GestorEstados.Attach(pBicho) == Base.RET_OK)
                    if (m_pGestorAnimVehiculo.LigaConGestorEstados(m_pBicho, m_GestorEstados) == Base.RET_OK)
                        if (m_pGestorPasajerosVehiculo.LigaConGestorAnimVehiculo(m_pBicho, m_pGestorAnimVehiculo, m_GestorEstados) == Base.RET_OK)
                            iRes = Base.RET_OK;
        }
        return iRes;
    }

    // F DETACH
    public override void Detach()
    {
        // Unregisters the vehicle type before base.Detach, then detaches the impact, state and
        // passenger managers; the animation manager gets no Detach here.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        base.Detach();
        m_pGestorImpactos.Detach();
        m_GestorEstados.Detach();
        m_pGestorPasajerosVehiculo.Detach();
    }

    // F BORRA VARS
    private void BorraVars()
    {
        // Every field goes back to its default here; Init and loading both call this first, so a
        // field left out keeps its old value across re-Init and load.
        m_fVelNormal = 0.0f;
        m_fVelRapida = 0.0f;
        m_fVelSuperRapida = 0.0f;
        m_angVelGiro.SetZero();
        m_TipoVel = TTipoVelVeh.VEL_NORMAL;
        // Starts true, so in OnGoto a first forward request only clears the flag and does not
        // replay the forward sequence.
        m_bEstabaRetrocediendo = true;
        m_pGestorImpactos = null;
        m_UltimoTipoAvance = TAvance.TIPOAVANCE_NINGUNO;
        m_IniciativaTipoAvance = TAvance.TIPOAVANCE_NINGUNO;
        m_pGestorAnimVehiculo = null;
        m_vec3UltimaPos = TVector3.Zero;
        m_angUltimoAngulo.SetZero();
        m_pGestorPasajerosVehiculo = null;
        m_iCounter = 0;
        m_iNumTicksPeticionCambioMarchaLargaACorta = 0;
        m_bEstoyEsperandoEstadoEspecial = false;
        m_bEstadoEspecialMoviendose = false;
        m_EstadoAlPausar = TEstadoMovVehiculo.ST_INACTIVO;
        m_OldTipoAvance = TAvance.TIPOAVANCE_NINGUNO;
        m_bActivo = false;
        m_bMuriendo = false;
        m_bEsperandoActivacionCache = false;
        m_uCacheTicksRetardoActivacion = 0;
        m_bUltimoEstadoCache = false;
        m_bEstropeado = false;

        m_pParticulas = null;
        m_nManguerasL = 0;
        m_nManguerasR = 0;
        m_fAvanceAnimATodaPastilla = 1.5f;
        m_fAlturaAguaAlHundirse_Actual = 0;
        m_fAlturaAguaAlHundirse_Velocidad = 0;
        m_v3PosRefHundiendose = TVector3.Zero;
        m_fVelZHundiendose = 0;

        m_aOffsetsManguerasL = null;
        m_aOffsetsManguerasR = null;
    }

    // F LIBERA VARS
    private void LiberaVars()
    {
        // Drops the owned managers and particle data; m_GestorEstados is kept and reused.
        m_pGestorImpactos = null;
        m_pGestorAnimVehiculo = null;
        m_pGestorPasajerosVehiculo = null;

        m_aOffsetsManguerasL = null;
        m_aOffsetsManguerasR = null;
        m_pParticulas = null;
    }

    // F POST INIT
    public override void PostInit() { }

    // F POST CARGA
    public override void PostCarga() { }

    // F ON GOTO
    private void OnGoto(TMsgPilotoGoto pParam)
    {
        float fVel = 0.0f;
        bool bEsSuperRapido = false;
        TEstadoMovVehiculo EstadoMov = TEstadoMovVehiculo.ST_INACTIVO;

        // The whole goto is ignored while passengers are getting in or out.
        if (!m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo()) {
            m_TipoVel = pParam.velDeseada;
            // Both turbo levels pass the fast flag to GotoVehiculo and use ST_MOVIENDOSE_RAPIDO;
            // an unlisted speed type sends speed 0 and ST_INACTIVO.
            switch (m_TipoVel) {
                case TTipoVelVeh.VEL_NORMAL: fVel = m_fVelNormal; bEsSuperRapido = false; EstadoMov = TEstadoMovVehiculo.ST_MOVIENDOSE; break;
                case TTipoVelVeh.VEL_TURBO: fVel = m_fVelRapida; bEsSuperRapido = true; EstadoMov = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO; break;
                case TTipoVelVeh.VEL_SUPER_TURBO: fVel = m_fVelSuperRapida; bEsSuperRapido = true; EstadoMov = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO; break;
            }

            m_pBicho.GetMotor().GotoVehiculo(pParam.vec3DestPos, fVel, bEsSuperRapido);

            // Animation and state are touched only when not already moving; a goto while moving
            // just retargets the motor.
            if (!m_GestorEstados.EstoyMoviendome()) {
                TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();
                if (pConductor != null) {
                    if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable) {
                        // Marks the initiative so that Run keeps it as PORCLICK for the next tick.
                        m_IniciativaTipoAvance = TAvance.TIPOAVANCE_WAITING_FOR_MOVEMENT;

                        // Example: while moving fast with the default of 1.5, the driving sequence
                        // gets 1.5; otherwise it gets 1.
                        float fCelerado = (m_GestorEstados.EstoyMoviendomeConCeleridad()) ? m_fAvanceAnimATodaPastilla : 1;

                        if (!m_GestorEstados.EstoyMoviendome()) {
                            // Forward with the motor not in reverse gear: the forward sequence
                            // starts only if no reverse was showing, then the flag is cleared.
                            if (GetTipoAvance() == TAvance.TIPOAVANCE_PALANTE && !((CMotorZodiac)m_pBicho.GetMotor()).GetEstaMarchaAtras()) {
                                if (!m_bEstabaRetrocediendo) {
                                    if (!((CMotorZodiac)m_pBicho.GetMotor()).GetEstaMarchaAtras())
                                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1, fCelerado);
                                }
                                m_bEstabaRetrocediendo = false;
                            }
                            else if (GetTipoAvance() == TAvance.TIPOAVANCE_PATRAS) {
                                // A backward request starts the reverse driving sequence and
                                // records it.
                                pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1, fCelerado);
                                m_bEstabaRetrocediendo = true;
                            }

                        }
                        else if (GetTipoAvance() == TAvance.TIPOAVANCE_PALANTE && !((CMotorZodiac)m_pBicho.GetMotor()).GetEstaMarchaAtras() && m_bEstabaRetrocediendo) {
                            // A forward request while the reverse sequence was showing switches
                            // back to forward.
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1, fCelerado);
                            m_bEstabaRetrocediendo = false;
                        }
                        else if (GetTipoAvance() != TAvance.TIPOAVANCE_PALANTE || ((CMotorZodiac)m_pBicho.GetMotor()).GetEstaMarchaAtras()) {
                            // Any other request shows reverse, but only if reverse is not already
                            // showing.
                            if (!m_bEstabaRetrocediendo) {
                                pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1, fCelerado);
                                m_bEstabaRetrocediendo = true;
                            }
                        }
                    }
                }

                // The state is set even with no visible driver, so the state manager follows the
                // goto.
                m_GestorEstados.SetEstadoMovimiento(EstadoMov);
            }
        }
    }

    // F ON PARA
    private void OnPara()
    {
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        // The motor is always stopped; state and animation are reset only if the state manager
        // reports movement.
        m_pBicho.GetMotor().Para();

        if (m_GestorEstados.EstoyMoviendome()) {
            m_TipoVel = TTipoVelVeh.VEL_NORMAL;

            if (pConductor != null) {
                // With a driver the vehicle idles and the driver goes back to the seat's sequence
                // uNumSecDentro.
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                    pConductor.pBicho.Anim_SetSecLibre(pConductor.pAsiento.uNumSecDentro, -1, 1);
            }

            // Clearing the last advance makes the next movement replay its driving sequence.
            m_UltimoTipoAvance = TAvance.TIPOAVANCE_NINGUNO;
        }
    }

    // F ON BEG CONTROL
    private void OnBegControl()
    {
        // Hands the configured turn speed and the three speeds to the motor for direct control.
        m_pBicho.GetMotor().BegControl(m_angVelGiro, m_fVelNormal,m_fVelRapida, m_fVelSuperRapida, 0);
    }

    // F ON INFO CONTROL
    private void OnInfoControl(TMsgPilotoInfoControl pControl)
    {
        uint uTeclas = 0;
        // The pending-state flag is captured before this call changes anything, so repeated input
        // does not restart a delay already running.
        bool oInEspec = m_bEstoyEsperandoEstadoEspecial;

        if (pControl.bLeftKey) uTeclas |= (uint)TTeclaMov.TE_IZQ;
        if (pControl.bRightKey) uTeclas |= (uint)TTeclaMov.TE_DER;
        if (pControl.bUpKey) uTeclas |= (uint)TTeclaMov.TE_ARR;
        if (pControl.bDownKey) uTeclas |= (uint)TTeclaMov.TE_ABA;

        // With no keys, passengers boarding or leaving, or state ST_APAGANDO, input is dropped and
        // the motor receives nothing this call.
        if (uTeclas != 0 && !m_pGestorPasajerosVehiculo.HayPasajerosEntrandoOSaliendo() && m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_APAGANDO) {
            // Turbo takes precedence over super turbo when both flags are set.
            if (pControl.bTurbo) m_TipoVel = TTipoVelVeh.VEL_TURBO;
            else if (pControl.bSuperTurbo) m_TipoVel = TTipoVelVeh.VEL_SUPER_TURBO;
            else m_TipoVel = TTipoVelVeh.VEL_NORMAL;

            // Only a clear direction counts: up XOR down, or left XOR right. Example: up+down
            // alone sets no initiative and no state, though the keys still reach the motor below;
            // up+left gives PALANTE because up is tested first. Left alone maps to PALANTE, right
            // alone to PATRAS.
            if ((((uTeclas & (uint)TTeclaMov.TE_ARR) != 0) ^ ((uTeclas & (uint)TTeclaMov.TE_ABA) != 0)) || (((uTeclas & (uint)TTeclaMov.TE_IZQ) != 0) ^ ((uTeclas & (uint)TTeclaMov.TE_DER) != 0))) {
                if ((uTeclas & (uint)TTeclaMov.TE_ARR) != 0) m_IniciativaTipoAvance = TAvance.TIPOAVANCE_PALANTE;
                else if ((uTeclas & (uint)TTeclaMov.TE_ABA) != 0) m_IniciativaTipoAvance = TAvance.TIPOAVANCE_PATRAS;
                else if ((uTeclas & (uint)TTeclaMov.TE_IZQ) != 0) m_IniciativaTipoAvance = TAvance.TIPOAVANCE_PALANTE;
                else if ((uTeclas & (uint)TTeclaMov.TE_DER) != 0) m_IniciativaTipoAvance = TAvance.TIPOAVANCE_PATRAS;

                // The delay starts only when the turbo flag is off while in ST_MOVIENDOSE_RAPIDO,
                // targeting ST_MOVIENDOSE, or the super turbo flag is off while in
                // ST_MOVIENDOSE_SUPER_RAPIDO, targeting ST_MOVIENDOSE_RAPIDO; otherwise the flag
                // is cleared again.
                if (!oInEspec) {
                    m_bEstoyEsperandoEstadoEspecial = true;
                    m_iCounter = m_iNumTicksPeticionCambioMarchaLargaACorta;
                    if (!pControl.bTurbo && m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO)
                        m_bEstadoEspecialMoviendose = true;
                    else if (!pControl.bSuperTurbo && m_GestorEstados.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO)
                        m_bEstadoEspecialMoviendose = false;
                    else m_bEstoyEsperandoEstadoEspecial = false;
                }

                // With no pending delay, the state follows the chosen speed at once.
                if (!m_bEstoyEsperandoEstadoEspecial) {
                    TEstadoMovVehiculo EstadoMov = TEstadoMovVehiculo.ST_INACTIVO;
                    switch (m_TipoVel) {
                        case TTipoVelVeh.VEL_NORMAL: EstadoMov = TEstadoMovVehiculo.ST_MOVIENDOSE; break;
                        case TTipoVelVeh.VEL_TURBO: EstadoMov = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO; break;
                        case TTipoVelVeh.VEL_SUPER_TURBO: EstadoMov = TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO; break;
                    }
                    m_GestorEstados.SetEstadoMovimiento(EstadoMov);
                }
            }

            // Both turbo levels add TE_TURBO to the bits the motor receives.
            switch (m_TipoVel) {
                case TTipoVelVeh.VEL_TURBO:
                case TTipoVelVeh.VEL_SUPER_TURBO:
                    uTeclas |= (uint)TTeclaMov.TE_TURBO;
                    break;
                default:
                    break;
            }

            m_pBicho.GetMotor().RecibeEstadoTeclas(uTeclas);
        }
    }

    // F ON END CONTROL
    private void OnEndControl()
    {
        m_pBicho.GetMotor().EndControl();
    }

    // F ON HAS SIDO TELETRANSPORTADO
    private void OnHasSidoTeletransportado()
    {
    }

    // F ON ERES IMPACTADO
    private void OnEresImpactado(TMsgImpacto pImpacto)
    {
        // The impact is skipped only when the game is invulnerable, the side is 0, and the cabin
        // is missing or holds at least one ally.
        if ((!Globals.g_pJuego.IsInvulnerable()) || m_pBicho.GetTipoBando() != 0 ||
            (m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0)) {
            m_pGestorImpactos.RecibeImpacto(pImpacto);

            // Because m_bActivo is cleared here and RecibeMensaje checks it, the explosion
            // handling runs once.
            if (m_bActivo) {
                if (m_pGestorImpactos.HayExplosion()) {
                    m_bActivo = false;
                    m_bMuriendo = true;

                    // Seeds the sinking values with one step already applied; Run then adds one
                    // step per tick.
                    m_fAlturaAguaAlHundirse_Actual = m_fAlturaAguaAlHundirse_Velocidad;
                    m_v3PosRefHundiendose = m_pBicho.GetPos();
                    m_v3PosRefHundiendose.z += m_fVelZHundiendose;

                    // Cabin, survey and motor are told of the death, then the vehicle is taken out
                    // of the world lists and made neutral.
                    m_pBicho.GetHabitaculo().InformaExplosion();
                    m_pBicho.GetEncuesta().MeHeMuerto();
                    m_pBicho.GetMotor().Muerete();

                    uint uGrupos = 5;
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, uGrupos, true);

                    m_pBicho.SetTipoBando(TipoBando.TBA_NEUTRAL);
                }
            }
        }
    }

    // F ON COLISION DINAMICA
    private void OnColisionDinamica(CBicho pColision)
    {
    }

    // F ON SALIDA CONTENEDOR
    private void OnSalidaContenedor()
    {
        // Leaving a container inflates the vehicle, recomputes the grab flag and allows boarding;
        // OnEntradaContenedor mirrors this.
        m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_INFLANDOSE);
        GestionFlagsCogible();
        m_pBicho.GetHabitaculo().SetFlagEntradaPermitida(true);
    }

    // F ON ENTRADA EN CONTENEDOR
    private void OnEntradaContenedor()
    {
        // Deflates only if not already inactive.
        if (m_GestorEstados.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_INACTIVO)
            m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_DESINFLANDOSE);
        GestionFlagsCogible();
        m_pBicho.GetHabitaculo().SetFlagEntradaPermitida(false);
    }

    // F ON PILOTO INFORMA
    private void OnPilotoInforma(TMsgPilotoInforma pParam)
    {
        // Pilot reports map straight to movement states; stop and pause also put a visible driver
        // on the forward sequence and clear the reverse flag.
        switch (pParam.uAccionPiloto)
        {
            case TEnmAccionPiloto.AP_MOVIMIENTO:
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE);
                break;
            case TEnmAccionPiloto.AP_MOVIMIENTO_TURBO:
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);
                break;
            case TEnmAccionPiloto.AP_PARADA:
                {
                    TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                    if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable) {
                        pConductor.pBicho.Anim_SetSecLibre((uint)(m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante()), -1, 1);
                        m_bEstabaRetrocediendo = false;
                    }
                }
                break;
            case TEnmAccionPiloto.AP_PAUSA:
                {
                    TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

                    // Pause saves the state and the advance from GetTipoAvance so that AP_DESPAUSA
                    // can restore them.
                    m_EstadoAlPausar = m_GestorEstados.GetEstadoMovimiento();
                    m_OldTipoAvance = GetTipoAvance();
                    m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                    if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable) {
                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1, 1);
                        m_bEstabaRetrocediendo = false;
                    }
                }
                break;
            case TEnmAccionPiloto.AP_DESPAUSA:
                {
                    TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();
                    // The saved state is restored first so the speed factor below reflects it; a
                    // saved PATRAS resumes the reverse sequence, and anything else resumes
                    // forward.
                    m_GestorEstados.SetEstadoMovimiento(m_EstadoAlPausar);
                    if (pConductor != null && pConductor.pAsiento != null && pConductor.pAsiento.bPintable) {

                        float fCelerado = (m_GestorEstados.EstoyMoviendomeConCeleridad()) ? m_fAvanceAnimATodaPastilla : 1;

                        if (m_OldTipoAvance == TAvance.TIPOAVANCE_PATRAS) {
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1, fCelerado);
                            m_bEstabaRetrocediendo = true;
                        }
                        else {
                            pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1, fCelerado);
                            m_bEstabaRetrocediendo = false;
                        }
                    }
                }
                break;
        }
    }

    // F ON TE ESTOY COGIENDO
    private void OnTeEstoyCogiendo()
    {
        // Being grabbed forbids boarding; OnSalidaContenedor allows it again.
        m_pBicho.GetHabitaculo().SetFlagEntradaPermitida(false);
    }

    private void OnRepararVehiculo()
    {
        m_bEstropeado = false;
    }

    // F INIT GESTOR ANIMACIONES
    private int InitGestorAnimaciones(CMsb pMsb)
    {
        // The manager's Init receives whatever FindKey returned for GESTOR_ANIMACIONES, and its
        // result becomes this method's result.
        int iRes = Base.RET_FAIL;
        CMsb pMsbAnims = pMsb.FindKey("GESTOR_ANIMACIONES");
        m_pGestorAnimVehiculo = new CGestorAnimVehiculo();
        if (m_pGestorAnimVehiculo != null)
            iRes = m_pGestorAnimVehiculo.Init(pMsbAnims);
        return iRes;
    }

    // F INIT GESTOR PASAJEROS
    private int InitGestorPasajeros(CMsb pMsb)
    {
        int iRes = Base.RET_FAIL;
        CMsb pMsbPasajeros = pMsb.FindKey("GESTOR_PASAJEROS");
        m_pGestorPasajerosVehiculo = new CGestorPasajerosVehiculo();
        if (m_pGestorPasajerosVehiculo != null)
            iRes = m_pGestorPasajerosVehiculo.Init(pMsbPasajeros);
        return iRes;
    }

    // F READ VARS GESTOR ANIMS
    private void ReadVarsGestorAnims()
    {
    }

    // F GET TIPO AVANCE
    private TAvance GetTipoAvance()
    {
        // Derived from the motor's desired speeds. A nonzero linear speed decides by sign, so -3
        // gives PATRAS whatever the turn. With zero linear speed, no turn gives NINGUNO, a turn
        // for which SentidoPositivoMasCercano holds gives PATRAS, and the other turn gives
        // PALANTE.
        TAvance Avance;
        if (m_pBicho.GetMotor().GetVelDeseada() == 0) {
            if (m_pBicho.GetMotor().GetVelAngDeseada().EsIgual(TAngulo.c_ZeroAng))
                Avance = TAvance.TIPOAVANCE_NINGUNO;
            else if (m_pBicho.GetMotor().GetVelAngDeseada().SentidoPositivoMasCercano(TAngulo.c_ZeroAng))
                Avance = TAvance.TIPOAVANCE_PATRAS;
            else
                Avance = TAvance.TIPOAVANCE_PALANTE;
        }
        else {
            if (m_pBicho.GetMotor().GetVelDeseada() < 0)
                Avance = TAvance.TIPOAVANCE_PATRAS;
            else
                Avance = TAvance.TIPOAVANCE_PALANTE;
        }
        return Avance;
    }

    // F ACTUALIZA INFO CACHE
    private void ActualizaInfoCache()
    {
        // Still means position and angle exactly equal last tick's, with all three managers also
        // reporting still.
        bool bQuieto = false;

        if ((m_vec3UltimaPos.x == m_pBicho.GetPos().x) && (m_vec3UltimaPos.y == m_pBicho.GetPos().y) && (m_vec3UltimaPos.z == m_pBicho.GetPos().z)
            && m_angUltimoAngulo.EsIgual(m_pBicho.GetAngulo())) {
            bQuieto = true;
        }

        // Stored before the managers are checked, so the next tick always compares against this
        // one.
        m_vec3UltimaPos = m_pBicho.GetPos();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());

        bQuieto = bQuieto && m_pGestorAnimVehiculo.Quieto()
            && m_pGestorPasajerosVehiculo.Quieto() && m_GestorEstados.Quieto();

        PonQuieto(bQuieto);
    }

    // F PON QUIETO
    private void PonQuieto(bool bQuieto)
    {
        // Stillness is debounced. Trace: the first still tick arms the wait with 6 and reports
        // false; the next six still ticks see 6 down to 1, all above 0, and report false; the
        // eighth reports true. A moving tick during the wait cancels it. Once true, the value
        // stays true while still, and one moving tick reports false at once.
        if (m_bEsperandoActivacionCache) {
            if (!bQuieto) m_bEsperandoActivacionCache = false;
            else if (m_uCacheTicksRetardoActivacion-- > 0) bQuieto = false;
            else m_bEsperandoActivacionCache = false;
        }
        else if (bQuieto && !m_bUltimoEstadoCache) {
            m_bEsperandoActivacionCache = true;
            m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;
            bQuieto = false;
        }

        m_pBicho.Anim_Quieto(bQuieto);
        m_bUltimoEstadoCache = bQuieto;
    }

    // F NO ME QUIERO MOVER
    private void NoMeQuieroMover(TPasajero pConductor)
    {
        // When the preference allows it, an idle vehicle on deep water starts mamboleo mode unless
        // it is already on.
        if (Globals.g_pPreferencias.HacerMamboleoVehiculosAgua())
            if (m_pBicho.GetSector() != null && m_pBicho.GetSector().EsTerrenoAguaProfunda())
                if (!m_pGestorAnimVehiculo.EstaEnModoMamboleo())
                    m_pGestorAnimVehiculo.ComienzaMamboleo();

        // Stopping from a moving state: with a driver, the vehicle idles, any delayed speed change
        // is cancelled and the seat animation plays; the last advance is cleared either way.
        if (m_GestorEstados.EstoyMoviendome()) {
            if (pConductor != null) {
                m_GestorEstados.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                m_bEstoyEsperandoEstadoEspecial = false;
                if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                    pConductor.pBicho.Anim_SetSecLibre(pConductor.pAsiento.uNumSecDentro, -1, 1);
            }

            m_UltimoTipoAvance = TAvance.TIPOAVANCE_NINGUNO;
        }
    }

    // F ME QUIERO MOVER
    private void MeQuieroMover(TPasajero pConductor)
    {
        // Moving ends mamboleo mode.
        if (Globals.g_pPreferencias.HacerMamboleoVehiculosAgua()) 
            if (m_pGestorAnimVehiculo.EstaEnModoMamboleo())
                m_pGestorAnimVehiculo.FinalizaMamboleo();

        if (m_GestorEstados.EstoyMoviendome()) {
            // While OnGoto's WAITING_FOR_MOVEMENT is set nothing changes here, because OnGoto
            // already chose the sequence.
            if (m_IniciativaTipoAvance != TAvance.TIPOAVANCE_WAITING_FOR_MOVEMENT) {
                TAvance AvanceReal = m_IniciativaTipoAvance;

                // With zero desired linear speed, the motor's desired turn decides instead of the
                // input initiative.
                if (m_pBicho.GetMotor().GetVelDeseada() == 0)
                    AvanceReal = GetTipoAvance();

                // Only a change of advance restarts the driving sequence, and m_UltimoTipoAvance
                // is updated even when no driver is visible.
                if ((int)AvanceReal != (int)m_UltimoTipoAvance) {
                    if (pConductor != null) {
                        if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable) {

                            float fCelerado = (m_GestorEstados.EstoyMoviendomeConCeleridad()) ? m_fAvanceAnimATodaPastilla : 1;

                            if (AvanceReal == TAvance.TIPOAVANCE_PATRAS) {
                                pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAtras(), -1, fCelerado);
                                m_bEstabaRetrocediendo = true;
                            }
                            else {
                                pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1, fCelerado);
                                m_bEstabaRetrocediendo = false;
                            }
                        }
                    }

                    m_UltimoTipoAvance = AvanceReal;
                }
            }
        }
        else {
            // Not yet moving: any new initiative puts a visible driver on the forward sequence.
            if (pConductor != null) {
                if (pConductor.pAsiento != null && pConductor.pAsiento.bPintable)
                    if (m_IniciativaTipoAvance != m_UltimoTipoAvance) {

                        float fCelerado = (m_GestorEstados.EstoyMoviendomeConCeleridad()) ? m_fAvanceAnimATodaPastilla : 1;

                        pConductor.pBicho.Anim_SetSecLibre((uint)m_pBicho.GetHabitaculo().GetAnimConducirHaciaAdelante(), -1, fCelerado);
                        m_bEstabaRetrocediendo = false;
                        m_UltimoTipoAvance = m_IniciativaTipoAvance;
                    }
            }
        }
    }

    // F GESTIONA FLAGS COGIBLE
    private void GestionFlagsCogible()
    {
        // FC_ZODIAK is set only while the cabin is empty.
        if (m_pBicho.GetHabitaculo().GetNumPasajeros() > 0)
            m_pBicho.GetFlagsCogible().Clear(CBicho.TFlagsCoger.FC_ZODIAK);
        else
            m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_ZODIAK);
    }

    private void CargaPosicionesParticulas(CMsb pMsb)
    {
        // Missing keys leave the counts at 0 and the arrays null from BorraVars.
        CMsb pMsbParticulasL = pMsb.FindKey("POSICIONES_PARTICULAS_L");
        CMsb pMsbParticulasR = pMsb.FindKey("POSICIONES_PARTICULAS_R");

        if (pMsbParticulasL != null) {
            // Only entry 0 of the L list is read.
            m_nManguerasL = 1;
            m_aOffsetsManguerasL = new TVector3[m_nManguerasL];
            for (int i = 0; i < m_nManguerasL; i++) {
                pMsbParticulasL.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasL[i]);
            }
        }
        if (pMsbParticulasR != null) {
            // The R list gets a zero-length array, so no R offsets are read.
            m_nManguerasR = 0;
            m_aOffsetsManguerasR = new TVector3[m_nManguerasR];
            for (int i = 0; i < m_nManguerasR; i++) {
                pMsbParticulasR.GetByIndex(i).GetVector3(ref m_aOffsetsManguerasR[i]);
            }
        }
    }

    private void ActivaParticulas()
    {
        // Creates the particle manager only when none exists and there is at least one hose, so
        // repeated calls while particles exist do nothing.
        if (m_pParticulas == null && (m_nManguerasL > 0 || m_nManguerasR > 0)) {
            m_pParticulas = new CGestorParticulas();

            if (m_pParticulas.Init((uint)m_pBicho.GetSector().GetIndiceEscenario(), m_pBicho.GetPos(), m_pBicho.GetAngulo(),
                (uint)(m_nManguerasL + m_nManguerasR), -1, -1, true) == Base.RET_OK) {
                // Each hose offset is rotated by the vehicle heading and added to its position to
                // give the world start point; L hoses fill the first slots and R hoses the
                // following ones.
                TVector3 v3Aux = default(TVector3);
                m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
                int i;
                int iPart = 0;
                for (i = 0; i < m_nManguerasL; i++) {
                    GlobalMembers.RotateVectorZ(ref v3Aux, m_aOffsetsManguerasL[i], fCos, fSin);
                    GlobalMembers.AddVector(ref v3Aux, v3Aux, m_pBicho.GetPos());
                    m_pParticulas.SetParticula(iPart, 3, v3Aux, TVector3.Zero, 0, -1);
                    iPart++;
                }

                for (i = 0; i < m_nManguerasR; i++) {
                    GlobalMembers.RotateVectorZ(ref v3Aux, m_aOffsetsManguerasR[i], fCos, fSin);
                    GlobalMembers.AddVector(ref v3Aux, v3Aux, m_pBicho.GetPos());
                    m_pParticulas.SetParticula(iPart, 3, v3Aux, TVector3.Zero, 0, -1);
                    iPart++;
                }
            }
        }
    }

    private void DesactivaParticulas()
    {
        // Deactivation keeps the object; RunParticulas drops it once IsFinished reports true.
        if (m_pParticulas != null)
            m_pParticulas.DesactivaParticulas();
    }

    private void RunParticulas()
    {
        if (m_pBicho != null) {
            // A manager created in another scenario is discarded, so ActivaParticulas creates a
            // new one where the vehicle now is.
            if (m_pParticulas != null && m_pBicho.m_nEscenario != m_pParticulas.GetEscenario())
                m_pParticulas = null;

            TVector2 v2VelMotor = TVector2.Zero;
            TAngulo angVelAngMotor = TAngulo.c_ZeroAng;
            // A dead motor counts as zero speed and turn, which deactivates emission.
            if (!m_pBicho.GetMotor().EstaMuerto()) {
                v2VelMotor = m_pBicho.GetMotor().GetVecVel();
                angVelAngMotor = m_pBicho.GetMotor().GetVelAng();
            }

            bool inverted = false;
            // Moving means Mod2Vector of the planar velocity is above 1.44; turning means more
            // than 2 degrees of angular speed.
            bool bEnMovimiento = (GlobalMembers.Mod2Vector(v2VelMotor) > 1.44f);
            bool bGirando = Math.Abs(angVelAngMotor.GetGrados()) > UMBRAL_VELANGULAR_PARTICULAS;
            // inverted turns the emitter angle by 180. Example: moving along the heading gives a 0
            // degree difference, under 60, so it is not inverted; reversing gives about 180 and
            // stays inverted; turning in place also stays inverted.
            if (bEnMovimiento || bGirando) {
                inverted = true;
                if (bEnMovimiento) {
                    TAngulo aDif = new TAngulo();
                    aDif.SetAtan2(v2VelMotor.y, v2VelMotor.x);
                    if (aDif.GetDistancia(m_pBicho.GetAngulo()).EsMenorQue(TAngulo.c_60_Ang))
                        inverted = false;
                }

                ActivaParticulas();
            }
            else {
                DesactivaParticulas();
            }

            if (m_pParticulas != null) {

                float fVel;
                if (m_pBicho.GetMotor().EstaMuerto())
                    fVel = 0.0f;
                else
                    fVel = Math.Abs(m_pBicho.GetMotor().GetVel());

                m_pParticulas.SetPos(m_pBicho.GetPos());

                TAngulo angParticulas = new TAngulo();
                angParticulas.SetSuma(m_pBicho.GetAngulo(), inverted ? TAngulo.c_180_Ang : TAngulo.c_ZeroAng);
                m_pParticulas.SetAngulo(angParticulas);

                // Example: speed 5 gives 5*1.2/6 = 1.0; speed 10 gives 2.0, capped to 1.5.
                float fNumPart = fVel * UMBRAL_VELOCIDAD_PARTICULAS / 6.0f;
                fNumPart = (fNumPart > 1.5f) ? 1.5f : fNumPart;

                TVector3 v3Vel = default(TVector3), v3WV3 = default(TVector3), v3Aux = default(TVector3);
                m_pBicho.GetAngulo().SinCos(out float fSin, out float fCos);
                GlobalMembers.SetVector(ref v3Vel, -fSin * fNumPart, +fCos * fNumPart, 0);
                GlobalMembers.SetVector(ref v3WV3, fSin * fNumPart, -fCos * fNumPart, 0);

                int i;
                int iPart = 0;
                // Only left hoses are updated here; each gets the vehicle position converted by
                // GameToUnity.UpdateToBodgedPos and its direction from the vehicle.
                for (i = 0; i < m_nManguerasL; i++) {
                    GlobalMembers.RotateVectorZ(ref v3Aux, m_aOffsetsManguerasL[i], fCos, fSin);
                    GlobalMembers.AddVector(ref v3Aux, v3Aux, m_pBicho.GetPos());
                    m_pParticulas.UpdatePosParticula(iPart, GameToUnity.UpdateToBodgedPos(m_pBicho.GetPos()));
                    m_pParticulas.UpdateDirParticula(iPart, m_pBicho);
                    iPart++;
                }

                m_pParticulas.Run();

                // Finished emitters are dropped, and ParticulasAcabadas then reports them as done.
                if (m_pParticulas.IsFinished())
                    m_pParticulas = null;
            }
        }
    }

    private bool ParticulasAcabadas()
    {
        // A missing manager counts as finished, so the dying path can end even when particles
        // never started.
        if (m_pParticulas == null || m_pParticulas.IsFinished())
            return true;
        return false;
    }

    private int MiSav(ISavRW _pRW)
    {
        // Called last from Serialise, after m_TipoGestor has been read, so the matching impact
        // manager class exists before its data is read.
        if (_pRW.IsReading()) {
            switch (m_TipoGestor) {
                case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
                    m_pGestorImpactos = new CGestorImpactosEnergia();
                    break;
                case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
                    m_pGestorImpactos = new CGestorImpactosExacto();
                    break;
            }
            // Restores the links between managers and the vehicle registration with m_Info that
            // Attach sets up.
            m_pGestorPasajerosVehiculo.AssignGestorEstadosVehiculo(m_GestorEstados);
            m_pGestorPasajerosVehiculo.AssignGestorAnimVehiculo(m_pGestorAnimVehiculo);
            m_pGestorAnimVehiculo.AssignGestorEstadosVehiculo(m_GestorEstados);
            m_pBicho.SetTipoBicho(TipoBicho.TPB_VEHICULO, m_Info);
            m_Info.SetPadre(m_pBicho);
        }

        // With no impact manager, nothing is written or read for it.
        if (m_pGestorImpactos != null)
            m_pGestorImpactos.Serialise(_pRW);
        return 0;
    }

    // F SERIALISE
    public override int Serialise(ISavRW _pRW)
    {
        // Loading starts from the BorraVars defaults.
        if (_pRW.IsReading()) {
            BorraVars();
        }
        base.Serialise(_pRW);

        // The field order here is the save format. Reading and writing share one sequence, so
        // inserting or moving a value shifts every later value in the stream.
        if (IsOk()) {

            m_fVelNormal = _pRW.savType(m_fVelNormal);
            m_fVelRapida = _pRW.savType(m_fVelRapida);
            m_fVelSuperRapida = _pRW.savType(m_fVelSuperRapida);
            m_angVelGiro = _pRW.savType(m_angVelGiro);

            m_bEstabaRetrocediendo = _pRW.savType(m_bEstabaRetrocediendo);

            // Enums are stored as single bytes.
            m_TipoVel = (TTipoVelVeh)_pRW.savType((byte)m_TipoVel);
            m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);
            m_UltimoTipoAvance = (TAvance)_pRW.savType((byte)m_UltimoTipoAvance);
            m_IniciativaTipoAvance = (TAvance)_pRW.savType((byte)m_IniciativaTipoAvance);
            _pRW.savSerialiseInstance(ref m_pGestorAnimVehiculo);
            m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
            _pRW.savSerialiseInstance(ref m_pGestorPasajerosVehiculo);
            m_GestorEstados.Serialise(_pRW);
            m_iCounter = _pRW.savType(m_iCounter);
            m_iNumTicksPeticionCambioMarchaLargaACorta = _pRW.savType(m_iNumTicksPeticionCambioMarchaLargaACorta);
            m_bEstoyEsperandoEstadoEspecial = _pRW.savType(m_bEstoyEsperandoEstadoEspecial);
            m_bEstadoEspecialMoviendose = _pRW.savType(m_bEstadoEspecialMoviendose);
            m_bActivo = _pRW.savType(m_bActivo);
            m_bMuriendo = _pRW.savType(m_bMuriendo);
            m_EstadoAlPausar = (TEstadoMovVehiculo)_pRW.savType((byte)m_EstadoAlPausar);
            m_OldTipoAvance = (TAvance)_pRW.savType((byte)m_OldTipoAvance);
            m_Info.Serialise(_pRW);

            m_bEsperandoActivacionCache = _pRW.savType(m_bEsperandoActivacionCache);
            m_uCacheTicksRetardoActivacion = _pRW.savType(m_uCacheTicksRetardoActivacion);
            m_bUltimoEstadoCache = _pRW.savType(m_bUltimoEstadoCache);

            m_nManguerasL = _pRW.savType(m_nManguerasL);
            m_nManguerasR = _pRW.savType(m_nManguerasR);
            m_fAvanceAnimATodaPastilla = _pRW.savType(m_fAvanceAnimATodaPastilla);
            m_fAlturaAguaAlHundirse_Actual = _pRW.savType(m_fAlturaAguaAlHundirse_Actual);
            m_fAlturaAguaAlHundirse_Velocidad = _pRW.savType(m_fAlturaAguaAlHundirse_Velocidad);
            m_v3PosRefHundiendose = _pRW.savType(m_v3PosRefHundiendose);
            m_fVelZHundiendose = _pRW.savType(m_fVelZHundiendose);

            m_aOffsetsManguerasL = _pRW.savStandardSerialise(m_aOffsetsManguerasL);
            m_aOffsetsManguerasR = _pRW.savStandardSerialise(m_aOffsetsManguerasR);

            m_bEstropeado = _pRW.savType(m_bEstropeado);
            // Must stay after m_TipoGestor is handled, because MiSav uses it to rebuild the impact
            // manager.
            MiSav(_pRW);
        }
        return Base.RET_OK;
    }
}
