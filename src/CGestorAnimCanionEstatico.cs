/*
 * Drives a stationary gun's firing and destruction for the CBicho it is attached to. Init reads
 * tuning keys from a CMsb, Attach binds the body, and Run is then called every tick. HazDisparo
 * arms a shot and moves the state machine from ST_PREDISPARO to ST_DISPARANDO and back to
 * ST_SIN_HACER_NADA. Cannon types wait a delay derived from distance and bullet speed, then
 * explode at the target. Machine-gun types sweep an arc and spawn bullets. InformaExplosionado
 * starts a destruction sequence that GestionExplotando finishes, and Serialise saves or restores
 * all of this state in one fixed field order.
 */
using System;
using FLI = System.UInt32;
using uint32 = System.UInt32;
using int32_t = System.Int32;
using int32 = System.Int32;
using uint8 = System.Byte;
using boolean = System.Boolean;
using int8 = System.SByte;
using uint16 = System.UInt16;
using uint8_t = System.Byte;
using size_t = System.UInt32;
using vec3_t = UnityEngine.Vector3;
using qboolean = System.UInt32;
using cvar_t = System.Int32;



/// <summary>
/// Holds per-shot and per-explosion state between ticks; most methods assume Init has set m_bOk and
/// Attach has set m_pBicho.
/// </summary>
public class CGestorAnimCanionEstatico : ISavRWSerialise
{
    /// <summary>
    /// Volume passed for the impact sound played where a cannon shell lands.
    /// </summary>
    private const float VOL_SONIDO = 0.75f;
    /// <summary>
    /// A machine-gun bullet spawns only if ground height at its start point is within this many
    /// units of the target height; with target z 10 and ground z 30 the gap is 20, so that tick
    /// spawns nothing.
    /// </summary>
    private const float MAX_SALTO_Z_DE_BALA = 15.0f;
    /// <summary>
    /// Distance by which HazDisparo pulls the target point back toward the gun on the horizontal
    /// plane.
    /// </summary>
    private const float EPSILON_CERCANIA_DISPARO = 0.5f;

    /// <summary>
    /// Set by Init and cleared by End; when false, Serialise stores nothing else, GestionExplotando
    /// does nothing and CalcPosYAngAsiento leaves its outputs untouched.
    /// </summary>
    bool m_bOk;
    CBicho m_pBicho;
    /// <summary>
    /// Turret rotation manager; Run reads it every tick without a null check, so it must be linked
    /// before the first Run, while Quieto treats null as stopped.
    /// </summary>
    CGestorGiros m_pGestorGirosTorre;

    /// <summary>
    /// Shot phases: idle, waiting for the animation mark that releases the shot, and shot in flight
    /// or sweep running.
    /// </summary>
    private enum TEstado
    {
        ST_SIN_HACER_NADA,
        ST_PREDISPARO,
        ST_DISPARANDO
    }

    TEstado m_Estado;

    bool m_bSeHaMovidoTorreta;

    /// <summary>
    /// Set to 0 on entry to ST_DISPARANDO and raised once per cannon tick through
    /// IncContadorEfecto, so it holds the ticks spent in flight and is compared with
    /// m_uBoomRetardo.
    /// </summary>
    uint m_uTDisparo;   //Contador para los efectos internos del animador.
    /// <summary>
    /// Frames left in the gunner's firing sequence; counted down in both cannon phases and used to
    /// decide when the gun goes idle.
    /// </summary>
    uint m_uCntAnimDisparoCanionero;
    /// <summary>
    /// Frames left in the gun's own firing sequence; the machine-gun sweep waits for it to reach 0
    /// before going idle.
    /// </summary>
    uint m_uCntAnimDisparoCanion;
    /// <summary>
    /// Frame of the animation at which the shot is released; set to 1 when no mark exists.
    /// </summary>
    uint m_uMarcaFrameInicioDisparo;
    uint m_uMarcaFrameFinDisparo;
    /// <summary>
    /// When true, the shot is released without waiting for a frame mark, and cannon firing ends
    /// once the shell has arrived.
    /// </summary>
    bool m_bHacerDisparoPorCojones;
    uint m_uNumBrazosExplosionBala;
    float m_fBoomRadioInicial;
    float m_fBoomRadioFinal;
    float m_fBoomAltura;
    float m_fBoomVelExpansion;
    uint m_uBoomDuracion;
    float m_fBoomVelBala;
    uint m_uBoomRetardo;    //Tiempo para que la explosion se materialice (eest tiempo es la distancia / velocidad de la bala).
    bool m_bBalaLlegada; //Para saber si hay que incrementar m_uBoomRetardo
    bool m_bHazExplosion;
    bool m_bElevarPosOrdenacion;    //Por defecto true;
    TVector3 m_vec3PosDestinoBala;  //Pista: se le ha restado la longitud del proyectil para que la bala apunte hacia ese punto.
    TAngulo m_angUltimoAngulo;
    /// <summary>
    /// Sector holding the target point; HazDisparo cancels the shot when it is null.
    /// </summary>
    TSector m_pSectorDestBala;
    /// <summary>
    /// Zeroed in Attach and only handed out by GetPivoteTorreta.
    /// </summary>
    TVector3 m_vec3PivoteGiro;
    int m_iSecCanionero;   //secuencia de disparo del señor artillero
    int m_iSecCanion;     //secuencia de animacion del cañon (si la tiene);

    /// <summary>
    /// Chooses between the cannon path and the machine-gun sweep, and decides which types skip
    /// ground effects or bullets.
    /// </summary>
    TTipoDisparoCanion m_TipoDisparo;
    float m_fLongBaseArcoRafagaMetralleta;      //Recibida por parametros
    /// <summary>
    /// Angle added to m_aAnguloGirado on every tick the sweep is still inside its arc.
    /// </summary>
    TAngulo m_aVelGiroRafaga;
    uint m_uNumTicksEntreBalaYBala;     //Esto es para las metralletas
    /// <summary>
    /// Ticks to wait between bullets for the current shot, scaled from m_uNumTicksEntreBalaYBala by
    /// target distance.
    /// </summary>
    uint m_uNumTicksActualAEsperar;
    /// <summary>
    /// Full angle of the sweep; firing stops once m_aAnguloGirado is no longer below it.
    /// </summary>
    TAngulo m_aAnguloArcoRafagaAmetralladora;
    TAngulo m_aAnguloGirado;
    /// <summary>
    /// Ticks since the last bullet was spawned; it is not increased on a tick whose spawn attempt
    /// fails, so the spawn is retried on the next tick.
    /// </summary>
    uint m_uTicksTrasLaUltimaBala;
    /// <summary>
    /// Gun-to-target vector turned by half the arc; it marks one edge of the sweep and is turned
    /// back by the swept angle for each bullet.
    /// </summary>
    TVector3 m_v3VectorDisparoInicial;

    /// <summary>
    /// True from InformaExplosionado until GestionExplotando finishes the destruction sequence; it
    /// also keeps Quieto false.
    /// </summary>
    bool m_bExplotando;
    bool m_bHacerCambioAni;
    string m_pszFicheroAniExplosion = new string(new char[100]);
    /// <summary>
    /// Tick count after the destruction starts at which the animation file and sequence are
    /// swapped.
    /// </summary>
    uint m_uFrameDePonerAni;
    /// <summary>
    /// Counts ticks since the destruction started, up to one past m_uFrameDePonerAni.
    /// </summary>
    uint m_uCntrExplosionLlamas;
    /// <summary>
    /// FLI.MaxValue when no SEC_EXPLOTANDO name was configured.
    /// </summary>
    uint m_uSecExplosion;
    /// <summary>
    /// Ticks left in the destruction sequence before the body is marked dead.
    /// </summary>
    uint m_uCntrExplosionado;

    
    /// <summary>
    /// Leaves the object unready; Init must run before the object is used.
    /// </summary>
    public CGestorAnimCanionEstatico()
    {
        m_bOk = false;
    }
	
    /// <summary>
    /// Calls End first so any previous setup is released, then resets every field and reloads it
    /// from keys, each with its own default. It always returns 0, because iError is never changed.
    /// </summary>
    public int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        m_uNumBrazosExplosionBala = (uint) pMsb.FindKeyedInt("NUM_BRAZOS_EXPLOSION_BALA_TNK", 0);
        m_fBoomRadioInicial = pMsb.FindKeyedFloat("EXPL_RADIOINI", 0);
        m_fBoomRadioFinal = pMsb.FindKeyedFloat("EXPL_RADIOFIN", 0);
        m_fBoomAltura = pMsb.FindKeyedFloat("EXPL_ALTURA", 0);
        m_fBoomVelExpansion = pMsb.FindKeyedFloat("EXPL_VELEXP", 0);
        m_uBoomDuracion = (uint)pMsb.FindKeyedInt("EXPL_DURACION", 0);

        m_fBoomVelBala = pMsb.FindKeyedFloat("EXPL_VEL_BALA", 0);
	
        m_bHazExplosion = pMsb.FindKeyedBool("HACER_EXPLOSION", false);
        m_bElevarPosOrdenacion = pMsb.FindKeyedBool("ELEVAR_POS_ORD", true);

        m_fLongBaseArcoRafagaMetralleta = pMsb.FindKeyedFloat("RAFAGA_AMETRALLADORA_LONG_ARCO_DISPARO", 0);
        m_aVelGiroRafaga.SetGrados(pMsb.FindKeyedFloat("RAFAGA_AMETRALLADORA_VEL_GIRO", 0));
        m_uNumTicksEntreBalaYBala = (uint) pMsb.FindKeyedInt("RAFAGA_AMETRALLADORA_NUM_TICKS_ENTRE_BALAS", 0);

        m_bHacerCambioAni = pMsb.FindKeyedBool("CAMBIAR_ANI", false);
        string pszEstrAni = pMsb.FindKeyedStr("ANI_EXPLOTANDO", "");
        m_pszFicheroAniExplosion = pszEstrAni;

        pszEstrAni = pMsb.FindKeyedStr("SEC_EXPLOTANDO", "");
        // An empty name yields the same FLI.MaxValue marker that BorraVars sets, so later code
        // sees a missing sequence.
        m_uSecExplosion = ((pszEstrAni.Length == 0) ? FLI.MaxValue : CInfoAnim.ENUMSEC_FindByName(pszEstrAni, false));

        m_uFrameDePonerAni = (uint) pMsb.FindKeyedInt("FRAME_INICIO", 0);
        m_bOk = true;

        int iError = 0;
	
        // Preloads the sound that InformaExplosionado and cannon impacts play later.
        PrimSonidos.PreloadSonido(Base.STR2FLI('E', 'X', 'B', '2'));
        return iError;
    }

    /// <summary>
    /// Releases only when ready, so repeated calls or a call before Init do nothing.
    /// </summary>
    public void End() 
    {
        if (IsOk()) 
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk() 
    {
        return m_bOk;
    }

    /// <summary>
    /// Binds the body only if it and its animator exist; otherwise m_pBicho keeps its old value. It
    /// returns 0 in every path.
    /// </summary>
    public int Attach(CBicho pBicho)
    {
        int error = 0;
        TVector3 v3PosOrdenacion = new TVector3();

        if ((null != pBicho) && (pBicho.GetAnimador() != null))
        {
            error = 0;

            m_pBicho = pBicho;

            // Forces the animator's sort position 30 units above the gun; with the gun at z 100
            // the sort point is z 130.
            if (m_bElevarPosOrdenacion)
            {
                v3PosOrdenacion = pBicho.GetPos();
                v3PosOrdenacion.z += 30.0f;
                pBicho.GetAnimador().Anim_FuerzaPosOrdenacion(v3PosOrdenacion);
            }

            m_vec3PivoteGiro = TVector3.Zero;
        }

        return error;
    }

    public void Detach()
    {
        m_pBicho = null;
    }

    /// <summary>
    /// The order matters: turret state and heading are read first, then the shot state machine
    /// runs, then the destruction step, and last passengers are placed from the gun's current pose.
    /// The body must have a habitaculo, because ActualizaPasajeros reads it without a check.
    /// </summary>
    public void Run()
    {
        CalculaParametrosMovimiento();

        SubRun();

        GestionExplotando();

        Run_Extras();

        ActualizaPasajeros();

        AplicaParametros();

        ReadVars();
    }

    /// <summary>
    /// Stores the body's current angle, so it must follow Attach.
    /// </summary>
    public void PostInit()
    {
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo());
    }

    public void PostCarga()
    {
    }

    /// <summary>
    /// Same link as AssignGestorGirosTorreta, but it returns a status, which is always 0.
    /// </summary>
    public int LigaGestorGirosTorreta(CGestorGiros pGestor)
    {
        m_pGestorGirosTorre = pGestor;
        
    	return 0;
    } 

    public void DesligaGestorGirosTorreta()
    {
        m_pGestorGirosTorre = null;
    } 

    /// <summary>
    /// Arms a shot at pPos. It picks sequences from the type, starts the gun's sequence, and sets
    /// the countdowns and release frame from the gunner's animation if a driver sits in the
    /// habitaculo, or to 1 with a direct release if not. It then works out the ground target.
    /// pSector must not be null, because its map is used to find the target sector.
    /// </summary>
    public void HazDisparo(TVector3 pPos, TSector pSector, TTipoDisparoCanion TipoDisparo)
    {
        CHabitaculo pHab;
        TPasajero pPas;
        TVector2 v2;

        v2 = new TVector2();

        m_TipoDisparo = TipoDisparo;

        //Aqui ya puedo saber las secuencias!!!
        CalcSecCanion(m_TipoDisparo, out m_iSecCanion, out m_iSecCanionero);

        //Ponermos la secuencia del cañon:
        m_pBicho.Anim_SetSecLibre((uint) m_iSecCanion, -1, 1);
        // The sequence length becomes the gun's frame countdown for the machine-gun sweep.
        m_uCntAnimDisparoCanion = (uint) m_pBicho.Anim_GetLongitudSecuencia((uint) m_iSecCanion);

        pHab = m_pBicho.GetHabitaculo();
        pPas = (pHab != null) ? pHab.GetpConductor() : null;

        //El artillero solo disparará si hay artillero.
        if (pPas != null)
        {
            m_uCntAnimDisparoCanionero = (uint) pPas.pBicho.Anim_GetLongitudSecuencia((uint) m_iSecCanionero);

            //Ponermos la secuencia del artillero.
            pPas.pBicho.Anim_SetSecLibre((uint) m_iSecCanionero, -1, 1);

            //Ahora, seteare la marca de inicio y de fin de disparo.
            if (EsTipoDeDisparoDeCanionazo())
            {
                // Looks up the MOV_CANION time mark in the gunner's sequence; FLI.MaxValue means
                // the mark is missing, so release falls back to frame 1 with no waiting.
                m_uMarcaFrameInicioDisparo = pPas.pBicho.GetAnimador().GetFrameMarcaTiempoNumSec((uint) m_iSecCanionero, "MOV_CANION");
                m_bHacerDisparoPorCojones = false;
                if (FLI.MaxValue == m_uMarcaFrameInicioDisparo)
                {
                    m_uMarcaFrameInicioDisparo = 1;
                    m_bHacerDisparoPorCojones = true;
                }
            }
            else
            {
                m_uMarcaFrameInicioDisparo = 1;
                m_uMarcaFrameInicioDisparo = 1;
                m_bHacerDisparoPorCojones = true;
            }
        }
        else
        {
            // With no gunner, every countdown and mark is 1 and the shot is released directly, so
            // it does not wait for any animation.
            m_uCntAnimDisparoCanionero = 1;
            m_uCntAnimDisparoCanion = 1;

            m_uMarcaFrameInicioDisparo = 1;
            m_uMarcaFrameFinDisparo = 1;
            m_bHacerDisparoPorCojones = true;
        }


        // The shot starts in the release-wait phase, but is reset to idle below if no target
        // sector is found.
        m_Estado = TEstado.ST_PREDISPARO;

        //Ahora calculo la pos que solicita cuando no recibe direccion
        v2.x = pPos.x - m_pBicho.GetPos().x;
        v2.y = pPos.y - m_pBicho.GetPos().y;
        GlobalMembers.NormalizeVector(ref v2);
        GlobalMembers.ScaleVector(ref v2, v2, -EPSILON_CERCANIA_DISPARO);

        m_vec3PosDestinoBala.x = pPos.x + v2.x;
        m_vec3PosDestinoBala.y = pPos.y + v2.y;
        m_vec3PosDestinoBala.z = pPos.z;

        // The sector is searched starting from pPos, and the target z is then snapped to that
        // sector's ground height.
        m_pSectorDestBala = pSector.GetMapa().FindSectorCercano(pPos, m_vec3PosDestinoBala, pSector);

        if (null != m_pSectorDestBala)
        {
            m_vec3PosDestinoBala.z = m_pSectorDestBala.GetAltura(m_vec3PosDestinoBala);
        }
        else
        {
            //No hago nada
    	    m_Estado = TEstado.ST_SIN_HACER_NADA;
        }
    }

    /// <summary>
    /// Removes the free sequence from the gun body and returns to idle at once, whatever phase the
    /// shot was in.
    /// </summary>
    public void DetenDisparo()
    {
        CHabitaculo pHab = m_pBicho.GetHabitaculo();
        TPasajero pPas = (pHab != null)? pHab.GetpConductor() : null;

        m_pBicho.Anim_QuitaSecLibre();
        m_Estado = TEstado.ST_SIN_HACER_NADA;
    }

    /// <summary>
    /// Empty hook; entering passengers cause no animation change here.
    /// </summary>
    public void AvisaPasajeroEntrando(bool bEsConductor, bool bConAnimacion = true)
    {
    }

    public void AvisaFinEntrando(bool bConductor)
    {
    }

    /// <summary>
    /// True only when no shot is active, no destruction is running and the turret is stopped or
    /// absent.
    /// </summary>
    public bool Quieto()
    {
        if((m_Estado == TEstado.ST_SIN_HACER_NADA) && !m_bExplotando)
        {
            return (null == m_pGestorGirosTorre) || (m_pGestorGirosTorre.GetEstado() == CGestorGiros.TState.ST_PARADO);
        }

        return false;
    }

    /// <summary>
    /// Covers both the wait for the release frame and the shot in flight.
    /// </summary>
    public bool EstaDisparando()
    {
        return (m_Estado == TEstado.ST_PREDISPARO) || (m_Estado == TEstado.ST_DISPARANDO);
    }

    public bool EstaExplosionando()
    {
        return m_bExplotando;
    }

    /// <summary>
    /// True only after the release frame, while the shell flies or the sweep runs.
    /// </summary>
    public bool SeHaDisparadoYa()
    {
        return (m_Estado == TEstado.ST_DISPARANDO);
    }

    /// <summary>
    /// Cannon types report whether the shell has landed; machine-gun types report true at once,
    /// because their bullets are separate objects; any other type reports false.
    /// </summary>
    public bool HaLlegadoLaBala()
    {
        bool bRes = false;

        switch (m_TipoDisparo)
        {
            case TTipoDisparoCanion.TD_CANION_LIGERO:
            case TTipoDisparoCanion.TD_CANION_PESADO:
            case TTipoDisparoCanion.TD_CANION_ANTIAEREO:
                bRes = m_bBalaLlegada;
                break;
            case TTipoDisparoCanion.TD_CANION_METRALLETA:
            case TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO:
                bRes = true;
                break;
            default:
                bRes = false;
                break;
        }

        return bRes;
    }

    public TVector3 GetPivoteTorreta() 
    {
        return m_vec3PivoteGiro; 
    }

    /// <summary>
    /// Starts the destruction only once; later calls while m_bExplotando is set do nothing. It
    /// lowers the sort position, adds a graphic explosion at the body's mid-height and plays the
    /// explosion sound.
    /// </summary>
    public void InformaExplosionado()
    {
        if (!m_bExplotando)
        {
            TVector3 centroBicho;
            m_bExplotando = true;


            //Le meto 1 metro, debajo porque no se entera el motor que está dentro de un habitaculo y se sale antes.
            TVector3 bajarPosParaAtrapoUnPasajero= m_pBicho.GetPos();
            bajarPosParaAtrapoUnPasajero.z -= 1.0f; //Le meto 1 metro, debajo porque no se entera el motor que está dentro de un habitaculo y se sale antes.
            m_pBicho.GetAnimador().Anim_FuerzaPosOrdenacion(bajarPosParaAtrapoUnPasajero);

            //meto la explosion en el mundo, sin requisitos pero con comportamientos.
            centroBicho = m_pBicho.GetPos();
            // Lifts the centre by half the collision height; with the body at z 0 and a height of
            // 40 the explosion sits at z 20.
            centroBicho.z += (m_pBicho.GetVolColision().GetAltura() / 2.0f);


            TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(centroBicho, m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_CANION_ESTATICO, UtilVehiculos.UTV_PuntoDentroDeAlgunVehiculo(centroBicho, m_pBicho.GetSector()));

            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '2'), m_pBicho.GetPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), 0.75f);

        }
    }

    /// <summary>
    /// Puts a seated passenger outside: it makes the body visible, hooks it to the gun unless
    /// already hooked, places it at the seat's outside pose and turns sight and hearing on.
    /// </summary>
    public void AsomaPasajero(TPasajero pPasajero)
    {
        TVector3 vPos = new TVector3();
        TAngulo angDir = new TAngulo();
        TSector pSector = null;

        if ((null != pPasajero) && (null != pPasajero.pAsiento))
        {
            pPasajero.pBicho.SetPintable(true);

            if (!pPasajero.pBicho.GetAnimador().EstaEnganchadoAAlguien())
            { //Si ya está enganchado, se le ha concedido la permision de rehacer...
                pPasajero.pBicho.GetAnimador().Engancha(m_pBicho);
            }

            // Must come before CalcPosYAngAsiento, which branches on this flag to choose the
            // outside position and look up a sector.
            pPasajero.pAsiento.bEstaFuera = true;

            CalcPosYAngAsiento(pPasajero.pAsiento, ref vPos, ref pSector, ref angDir);

            pPasajero.pBicho.SetPos(vPos);
            pPasajero.pBicho.SetAngulo(angDir);
            pPasajero.pBicho.SetSector(pSector);
            pPasajero.pBicho.GetUsaHab().SetListasOriginales(0); //Hago que la lista original de habitaculos tenga el mundo
            pPasajero.pBicho.PermiteVista(true);
            pPasajero.pBicho.PermiteOido(true);

        }
    }

    /// <summary>
    /// Reverses AsomaPasajero for the seat index given: it unhooks the body, marks the seat inside,
    /// restores the seat's drawable flag, stops the body's motor and places it at the inside pose.
    /// The gun must have a habitaculo, because the seat is read from it without a check.
    /// </summary>
    public void EscondePasajero(CBicho pBicho, uint uAsientoQueOcupa, bool bSaliendoVehiculo = false)
    {
        TVector3 vPos = new TVector3();
        TAngulo angDir = new TAngulo();
        TSector pSector = null;
        if (null != pBicho)
        {
            TAsientoHabitaculo pAsiento = m_pBicho.GetHabitaculo().GetAsiento(uAsientoQueOcupa);

            pBicho.GetAnimador().Desengancha();
            // Cleared before CalcPosYAngAsiento so the inside position is used, which sets the
            // sector to null.
            pAsiento.bEstaFuera = false;
            pBicho.SetPintable(pAsiento.bPintable);

            // Cuando salimos porque el vehiculo se destruye
            // (mono en el fuego), no se puede apagar el oido/vista
            if (!bSaliendoVehiculo)
            {
                pBicho.PermiteVista(false);
                pBicho.PermiteOido(false);
            }

            pBicho.GetMotor().Para();

            ///////////////Calculo Pos y angulo del asiento
            CalcPosYAngAsiento(pAsiento, ref vPos, ref pSector, ref angDir);

            pBicho.SetPos(vPos);
            pBicho.SetAngulo(angDir);
            pBicho.SetSector(pSector);
            ///////////////
            pBicho.GetUsaHab().SetListasDentroBicho(); //Le pongo mis habitaculos
        }
    }

    /// <summary>
    /// On reading, all fields are reset first; m_bOk is then handled before anything else, so an
    /// unready object stores or loads only that flag. Read and write go through the same sequence,
    /// so the field order must stay identical in both directions. m_pGestorGirosTorre is not
    /// stored, so after a load it stays null until it is linked again. Returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
    	if (_pRW.IsReading()) 
    	{
    	    BorraVars();
    	} 

        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk) 
    	{
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_Estado = (TEstado) _pRW.savType((int) m_Estado);
            m_bSeHaMovidoTorreta = _pRW.savType(m_bSeHaMovidoTorreta);
            m_uTDisparo = _pRW.savType(m_uTDisparo);
            m_uCntAnimDisparoCanionero = _pRW.savType(m_uCntAnimDisparoCanionero);
            m_uCntAnimDisparoCanion = _pRW.savType(m_uCntAnimDisparoCanion);
            m_uMarcaFrameInicioDisparo = _pRW.savType(m_uMarcaFrameInicioDisparo);
            m_uMarcaFrameFinDisparo = _pRW.savType(m_uMarcaFrameFinDisparo);
            m_bHacerDisparoPorCojones = _pRW.savType(m_bHacerDisparoPorCojones);
            m_uNumBrazosExplosionBala = _pRW.savType(m_uNumBrazosExplosionBala);
            m_fBoomRadioInicial = _pRW.savType(m_fBoomRadioInicial);
            m_fBoomRadioFinal = _pRW.savType(m_fBoomRadioFinal);
            m_fBoomAltura = _pRW.savType(m_fBoomAltura);
            m_fBoomVelExpansion = _pRW.savType(m_fBoomVelExpansion);
            m_uBoomDuracion = _pRW.savType(m_uBoomDuracion);
            m_fBoomVelBala = _pRW.savType(m_fBoomVelBala);
            m_uBoomRetardo = _pRW.savType(m_uBoomRetardo);   //Tiempo para que la explosion se materialice (eest tiempo es la distancia / velocidad de la bala).
            m_bBalaLlegada = _pRW.savType(m_bBalaLlegada); //Para saber si hay que incrementar m_uBoomRetardo
            m_bHazExplosion = _pRW.savType(m_bHazExplosion);
            m_bElevarPosOrdenacion = _pRW.savType(m_bElevarPosOrdenacion);
            m_vec3PosDestinoBala = _pRW.savType(m_vec3PosDestinoBala);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
            m_pSectorDestBala = _pRW.savPtr(m_pSectorDestBala);
            m_vec3PivoteGiro = _pRW.savType(m_vec3PivoteGiro);
            m_iSecCanionero = _pRW.savType(m_iSecCanionero);   //secuencia de disparo del señor artillero
            m_iSecCanion = _pRW.savType(m_iSecCanion);     //secuencia de animacion del cañon (si la tiene)
            m_TipoDisparo = (TTipoDisparoCanion) _pRW.savType((int) m_TipoDisparo);
            m_fLongBaseArcoRafagaMetralleta = _pRW.savType(m_fLongBaseArcoRafagaMetralleta);      //Recibida por parametros
            m_aVelGiroRafaga = _pRW.savType(m_aVelGiroRafaga);
            m_uNumTicksEntreBalaYBala = _pRW.savType(m_uNumTicksEntreBalaYBala);     //Esto es para las metralletas
            m_uNumTicksActualAEsperar = _pRW.savType(m_uNumTicksActualAEsperar);
            m_aAnguloArcoRafagaAmetralladora = _pRW.savType(m_aAnguloArcoRafagaAmetralladora);
            m_aAnguloGirado = _pRW.savType(m_aAnguloGirado);
            m_uTicksTrasLaUltimaBala = _pRW.savType(m_uTicksTrasLaUltimaBala);
            m_v3VectorDisparoInicial = _pRW.savType(m_v3VectorDisparoInicial);
            m_bExplotando = _pRW.savType(m_bExplotando);
            m_pszFicheroAniExplosion = _pRW.savStandardSerialise(m_pszFicheroAniExplosion);
            m_bHacerCambioAni = _pRW.savType(m_bHacerCambioAni);
            m_uFrameDePonerAni = _pRW.savType(m_uFrameDePonerAni);
            m_uCntrExplosionLlamas = _pRW.savType(m_uCntrExplosionLlamas);
            m_uSecExplosion = _pRW.savType(m_uSecExplosion);
            m_uCntrExplosionado = _pRW.savType(m_uCntrExplosionado);
        }

    	return 0;
    }

    public void AssignGestorGirosTorreta(CGestorGiros pGestor)
    {
        m_pGestorGirosTorre = pGestor;
    }
	
    /// <summary>
    /// Sets neutral defaults: idle, no shell in flight (m_bBalaLlegada true), no sequences (-1) and
    /// no explosion sequence (FLI.MaxValue). Init then overwrites the tuning values from keys.
    /// </summary>
    void BorraVars()
    {
        m_pBicho = null;
        m_pGestorGirosTorre = null;
        m_Estado = TEstado.ST_SIN_HACER_NADA;
        m_bSeHaMovidoTorreta = false;
        m_uTDisparo = 0;
        m_uCntAnimDisparoCanionero = 0;
        m_uMarcaFrameInicioDisparo = 0;
        m_uMarcaFrameFinDisparo = 0;
        m_bHacerDisparoPorCojones = false;
        m_uNumBrazosExplosionBala = 0;
        m_fBoomRadioInicial = 0.0f;
        m_fBoomRadioFinal = 0.0f;
        m_fBoomAltura = 0.0f;
        m_fBoomVelExpansion = 0.0f;
        m_uBoomDuracion = 0;
        m_fBoomVelBala = 0.0f;
        m_uBoomRetardo = 0;
        m_bBalaLlegada = true;
        m_bHazExplosion = false;
        m_bElevarPosOrdenacion = true;
        m_vec3PosDestinoBala = TVector3.Zero;
        m_angUltimoAngulo = TAngulo.c_ZeroAng;
        m_pSectorDestBala = null;
        m_vec3PivoteGiro = TVector3.Zero;
        m_iSecCanionero = -1;   //secuencia de disparo del señor artillero);
        m_iSecCanion = -1;     //secuencia de animacion del cañon (si la tiene)

        m_TipoDisparo = TTipoDisparoCanion.TD_CANION_PESADO;
        m_fLongBaseArcoRafagaMetralleta = 0.0f;      //Recibida por parametros);
        m_aVelGiroRafaga = TAngulo.c_ZeroAng;
        m_uNumTicksEntreBalaYBala = 5;     //Esto es para las metralletas);
        m_uNumTicksActualAEsperar = 0;
        m_aAnguloArcoRafagaAmetralladora = TAngulo.c_ZeroAng;
        m_aAnguloGirado = TAngulo.c_ZeroAng;
        m_uTicksTrasLaUltimaBala = 0;
        m_v3VectorDisparoInicial = TVector3.Zero;

        m_bExplotando = false;
        m_pszFicheroAniExplosion = "";
        m_bHacerCambioAni = false;
        m_uFrameDePonerAni = 0;
        m_uCntrExplosionLlamas = 0;
        m_uSecExplosion = FLI.MaxValue;
        m_uCntrExplosionado = 0;
    }

    void LiberaVars()
    {
    }

    /// <summary>
    /// Runs before the state machine each tick, so the rest of Run sees this tick's turret motion
    /// and heading.
    /// </summary>
    void CalculaParametrosMovimiento()
    {
        m_bSeHaMovidoTorreta = m_pGestorGirosTorre.EstaGirando();
        m_angUltimoAngulo.Set(m_pBicho.GetAngulo()); //Para saber el ángulo que me han aplicado al bicho del exterior.
    }

    void Run_Extras()
    {

    }

    //MAQUINA DE ESTADOS
    void SubRun()
    {
        switch (m_Estado)
        {
            case TEstado.ST_PREDISPARO:
                Run_PreDisparo();
                break;
            case TEstado.ST_DISPARANDO:
                Run_Disparando();
                break;
        }

    }

    void Run_Disparando()
    {
        if (EsTipoDeDisparoDeCanionazo())
        {
            Run_Disparando_Caniones();
        }
        else
        {
            Run_Disparando_Ametralladoras();
        }
    }

    /// <summary>
    /// Counts down the gunner frames each tick. The first tick on which m_uTDisparo reaches
    /// m_uBoomRetardo lands the shell: it is marked as arrived and, for non-AA types, the
    /// explosion, sounds and effects are applied at the target. After that, the gun goes idle once
    /// a direct release is set or the gunner countdown hits 0. With a delay of 3, ticks with
    /// m_uTDisparo at 0, 1 and 2 only wait, and the fourth tick lands.
    /// </summary>
    void Run_Disparando_Caniones()
    {
        m_uCntAnimDisparoCanionero--;

        //Miro el retardo, la onda expansiva y todo eso

        if ((m_uTDisparo >= m_uBoomRetardo) && !m_bBalaLlegada)
        {
            m_bBalaLlegada = true;
            // If the gunner animation ends on the same tick the shell lands, the gun goes idle at
            // once.
            if (0 == m_uCntAnimDisparoCanionero)
            {
                m_Estado = TEstado.ST_SIN_HACER_NADA;
            }

            // An AA cannon only marks the shell as arrived; it creates no ground explosion or
            // sound.
            if (TTipoDisparoCanion.TD_CANION_ANTIAEREO != m_TipoDisparo)
            {
                //Gran american show!!!!!!! Sólo lo quiero hacver si el cañon no es tipo antiaereo
                if (m_bHazExplosion)
                {
                    bool centroEstaDentroVehiculo = UtilVehiculos.UTV_PuntoDentroDeAlgunVehiculo(m_vec3PosDestinoBala, m_pSectorDestBala);
                    TRegistroTiposExplosionGrafica.InsertaExplosionGraficaEnMundo(m_vec3PosDestinoBala, m_pSectorDestBala, TTipoExplosionGrafica.EXPLO_GRA_CANION_ESTATICO, centroEstaDentroVehiculo);
                }
                Globals.g_pMundo.InsertaExplosion(m_vec3PosDestinoBala, m_pSectorDestBala, TTipoExplosion.EXPLO_CANION, m_pBicho);

                PrimSonidos.PlaySonidoLogico(SHOOT.Aliado_GetFliPing(), m_vec3PosDestinoBala, m_pSectorDestBala, m_pBicho);

                PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('E', 'X', 'B', '2'), m_vec3PosDestinoBala, m_pSectorDestBala.GetIndiceEscenario(), null, VOL_SONIDO);
            }
        }
        else if ((m_bHacerDisparoPorCojones && m_bBalaLlegada) || (0 == m_uCntAnimDisparoCanionero))
        { 
            m_Estado = TEstado.ST_SIN_HACER_NADA;
        }

        // Counting after the checks makes m_uTDisparo equal the ticks already spent in flight when
        // the next tick compares it.
        IncContadorEfecto(TTipoEfecto.FX_DISPARO);
    }

    void Run_Disparando_Ametralladoras()
    {
        if (m_bHacerDisparoPorCojones)
        {
            Run_Disparando_Ametralladoras_PorCojones();
        }
        else
        {
            Run_Disparando_Ametralladoras_Normal();
        }
    }

    /// <summary>
    /// Sweep used when the release is direct: the gun countdown runs down, bullets spawn at a
    /// limited rate while the swept angle is inside the arc, and the gun goes idle once the arc is
    /// done and the countdown is 0.
    /// </summary>
    void Run_Disparando_Ametralladoras_PorCojones()
    {
        CBala pBala = null;
        TVector3 vec3FuentePartBala = new TVector3();
        TSector pSector;
        TAngulo anguloTorsion = new TAngulo();

        // The countdown stops at 0 rather than wrapping round as an unsigned value, because 0 is
        // the test for ending the sweep.
        if (0 != m_uCntAnimDisparoCanion)
        {
            m_uCntAnimDisparoCanion--;
        }

        // Fake types, both AA, sweep no bullets; they only wait for the countdown.
        if (m_aAnguloGirado.EsMenorQue(m_aAnguloArcoRafagaAmetralladora) && (!EsTipoDisparoFake()))
        {
            // Rate limit: with a wait of 2 the counter goes 0, 1, 2, 3 after a bullet, so a new
            // bullet spawns every fourth tick.
            if (m_uTicksTrasLaUltimaBala > m_uNumTicksActualAEsperar)
            {
                // Turns the start vector by the negative swept angle using the 2D rotation x' =
                // x·cos − y·sin, y' = x·sin + y·cos, so bullets walk from one arc edge toward the
                // other.
                anguloTorsion.CopyFrom(m_aAnguloGirado);
                anguloTorsion.SetNegate();

                float Cosa, Sina;
                anguloTorsion.SinCos(out Sina, out Cosa);
                vec3FuentePartBala.x = m_v3VectorDisparoInicial.x * Cosa - m_v3VectorDisparoInicial.y * Sina;
                vec3FuentePartBala.y = m_v3VectorDisparoInicial.x * Sina + m_v3VectorDisparoInicial.y * Cosa;
                vec3FuentePartBala.z = m_v3VectorDisparoInicial.z;

                // The rotated vector is relative to the gun; adding the gun position gives the
                // world point where the bullet appears.
                GlobalMembers.AddVector(ref vec3FuentePartBala, vec3FuentePartBala, m_pBicho.GetPos());

                pSector = m_pBicho.GetSector().GetMapa().FindSector(vec3FuentePartBala);
                if (null != pSector)
                {
                    // The bullet start is set on the ground of its sector before the height check
                    // against the target.
                    vec3FuentePartBala.z = pSector.GetAltura(vec3FuentePartBala);

                    if (Math.Abs(m_vec3PosDestinoBala.z - vec3FuentePartBala.z) < MAX_SALTO_Z_DE_BALA)
                    {
                        // The bullet class follows the gun's side; any other side leaves pBala
                        // null, and no bullet spawns.
                        switch (m_pBicho.GetTipoBando())
                        {
                            case TipoBando.TBA_ALIADO:
                                pBala = new CBalaAliada();
                                break;
                            case TipoBando.TBA_ALEMAN:
                                pBala = new CBalaAlemana();
                                break;
                            case TipoBando.TBA_NEUTRAL:
                                pBala = new CBalaNeutral();
                                break;
                        }

                        // A bullet counts only if both its Init and its insertion into the world
                        // return 0; only then does the wait counter restart.
                        if ((null != pBala) && (0 == pBala.Init(m_pBicho, vec3FuentePartBala, pSector, CImpacto.TTipoImpacto.METRALLETA, false, false, true, false, 0)) && (0 == Globals.g_pMundo.MeteBalaEnMundo(pBala)))
                        {
                            pBala.Start(false);
                            m_uTicksTrasLaUltimaBala = 0;
                        }
                        else
                        {
                            pBala = null;
                        }
                    }
                }
            }
            else
            {
                m_uTicksTrasLaUltimaBala++;
            }

            // The angle advances on every tick inside the arc, whether or not a bullet spawned, so
            // the sweep takes a fixed time.
            m_aAnguloGirado.SetSuma(m_aAnguloGirado, m_aVelGiroRafaga);
        }
        else
        {
            if (0 == m_uCntAnimDisparoCanion)
            {
                m_Estado = TEstado.ST_SIN_HACER_NADA;
                m_pBicho.Anim_SetSecLibre(5, -1, 1);
            }
        }
    }

    /// <summary>
    /// Same sweep as the direct-release one, but it also stops spawning once the gun's sequence
    /// reaches m_uMarcaFrameFinDisparo; the gun countdown is decremented every tick with no lower
    /// guard.
    /// </summary>
    void Run_Disparando_Ametralladoras_Normal()
    {
        CBala pBala = null;
        TVector3 vec3FuentePartBala = new TVector3();
        TSector pSector;
        TAngulo anguloTorsion = new TAngulo();


        m_uCntAnimDisparoCanion--;

        if (m_aAnguloGirado.EsMenorQue(m_aAnguloArcoRafagaAmetralladora) && (!EsTipoDisparoFake()))
        {
            //Aqui miro si hay que hacer la ultima bala antes de que se pille el cañon.
            if ((-1 == m_iSecCanion) || ((null != m_pBicho.GetAnimador()) && (m_pBicho.GetAnimador().EstaSecEnFrame((uint)m_iSecCanion, m_uMarcaFrameFinDisparo) == false)))
            {
                if (m_uTicksTrasLaUltimaBala > m_uNumTicksActualAEsperar)
                {
                    anguloTorsion.CopyFrom(m_aAnguloGirado);
                    anguloTorsion.SetNegate();

                    float Cosa, Sina;
                    anguloTorsion.SinCos(out Sina, out Cosa);
                    vec3FuentePartBala.x = m_v3VectorDisparoInicial.x * Cosa - m_v3VectorDisparoInicial.y * Sina;
                    vec3FuentePartBala.y = m_v3VectorDisparoInicial.x * Sina + m_v3VectorDisparoInicial.y * Cosa;
                    vec3FuentePartBala.z = m_v3VectorDisparoInicial.z;

                    GlobalMembers.AddVector(ref vec3FuentePartBala, vec3FuentePartBala, m_pBicho.GetPos());

                    pSector = m_pBicho.GetSector().GetMapa().FindSector(vec3FuentePartBala);
                    if (null != pSector)
                    {
                        vec3FuentePartBala.z = pSector.GetAltura(vec3FuentePartBala);

                        if (Math.Abs(m_vec3PosDestinoBala.z - vec3FuentePartBala.z) < MAX_SALTO_Z_DE_BALA)
                        {
                            switch (m_pBicho.GetTipoBando())
                            {
                                case TipoBando.TBA_ALIADO:
                                    pBala = new CBalaAliada();
                                    break;
                                case TipoBando.TBA_ALEMAN:
                                    pBala = new CBalaAlemana();
                                    break;
                                case TipoBando.TBA_NEUTRAL:
                                    pBala = new CBalaNeutral();
                                    break;
                            }

                            if (null != pBala && (0 == pBala.Init(m_pBicho, vec3FuentePartBala, pSector, CImpacto.TTipoImpacto.METRALLETA, false, false, true, false, 0)) && (0 == Globals.g_pMundo.MeteBalaEnMundo(pBala)))
                            {
                                pBala.Start(false);
                                m_uTicksTrasLaUltimaBala = 0;
                            }
                            else
                            {
                                pBala = null;
                            }
                        }
                    }
                }
                else
                {
                    m_uTicksTrasLaUltimaBala++;
                }

                m_aAnguloGirado.SetSuma(m_aAnguloGirado, m_aVelGiroRafaga);
            }
            else
            {
                if (0 == m_uCntAnimDisparoCanion)
                {
                    m_Estado = TEstado.ST_SIN_HACER_NADA;
                    m_pBicho.Anim_SetSecLibre(5, -1, 1);
                }
            }
        }
        else
        {
            if (0 == m_uCntAnimDisparoCanion)
            {
                m_Estado = TEstado.ST_SIN_HACER_NADA;
                m_pBicho.Anim_SetSecLibre(5, -1, 1);
            }
        }
    }

    /// <summary>
    /// Waits for the frame that releases the shot, then sets up the cannon flight or the
    /// machine-gun sweep.
    /// </summary>
    void Run_PreDisparo()
    {
        if (EsTipoDeDisparoDeCanionazo())
        {
            Run_PreDisparo_Caniones();
        }
        else
        {
            Run_PreDisparo_Ametralladoras();
        }
    }

    // Lo que cambia.
    void Run_PreDisparo_Caniones()
    {
        TVector3[] vec3PasoPartRozamiento = new TVector3[3];
        uint i, uNumPuntosDisparo =0;
        bool bRes;
        TAngulo angBase = new TAngulo();
        CVPSHumoDisparoTanque pHumo = null;
        CEscenarioMundoVisual pEmv;
        CBicho pPasConductor = (m_pBicho.GetHabitaculo() != null) && (m_pBicho.GetHabitaculo().GetpConductor() != null) ? m_pBicho.GetHabitaculo().GetpConductor().pBicho : null;

        // The wait runs only while a gunner exists with more than one frame left, or with a direct
        // release; otherwise the shot is released with no delay.
        if ((m_uCntAnimDisparoCanionero > 1) && (null != pPasConductor) || (m_bHacerDisparoPorCojones))
        {
            m_uCntAnimDisparoCanionero--;

            if (m_bHacerDisparoPorCojones || (null != pPasConductor.GetAnimador()) && (pPasConductor.GetAnimador().EstaSecEnFrame((uint) m_iSecCanionero, m_uMarcaFrameInicioDisparo)))
            {
                m_Estado = TEstado.ST_DISPARANDO;
                m_uTDisparo = 0;

                //El GetPosicionPuntaCanion me mete en vec3PasoPartRozamiento los 'uNumPuntosDisparo' posiciones a calcular
                //Nos aplica el desplazamiento, giro e inclinaciones.
                GetPosicionPuntaCanion(vec3PasoPartRozamiento, ref uNumPuntosDisparo, ref angBase);

                // Smoke needs the visual scene of the gun's scenario, so it is fetched only when
                // there are muzzle points.
                if (uNumPuntosDisparo > 0)
                {
                    pEmv = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).GetEmv();

                    bRes = true;
                    // Smoke creation stops after the first muzzle point that fails to initialise
                    // or enter the world.
                    for (i = 0; (true == bRes) && (i < uNumPuntosDisparo); i++)
                    {
                        pHumo = new CVPSHumoDisparoTanque();

                        if ((null == pHumo) || (0 != pHumo.Init(pEmv, vec3PasoPartRozamiento[i], m_pBicho.GetAngulo(), angBase)) || (0 != Globals.g_pMundo.MeteParticulaEnMundo(pHumo)))
                        {
                            pHumo = null;
                            bRes = false;
                        }
                    }
                }

                m_bBalaLlegada = false;
                // Delay in ticks is distance over bullet speed, rounded by adding 0.5 before
                // truncation; a distance of 1000 at speed 200 gives 0.5 + 5 = 5.5, so 5 ticks.
                m_uBoomRetardo = (uint) ((float) 0.5f + (GlobalMembers.DistVector(m_pBicho.GetPos(), m_vec3PosDestinoBala) / m_fBoomVelBala));
            }
        }
        else 
        { 
            // A delay of 0 makes the shell land on the first ST_DISPARANDO tick.
            m_Estado = TEstado.ST_DISPARANDO;
            m_uTDisparo = 0;
            m_bBalaLlegada = false;
            m_uBoomRetardo = 0;
        }
    }

    /// <summary>
    /// Once the gun's sequence reaches its start mark, or at once when there is no sequence, it
    /// builds the sweep: the arc angle is the angle that the base length spans at the target
    /// distance, 2·atan(L/(2d)). With L 26 and d 100 that is 2·atan(0.13) ≈ 0.2585 rad, about
    /// 14.8°. The spawn wait scales as 266/d, so with 5 ticks between bullets at d 100 the wait is
    /// 5 · 2.66 = 13.3, truncated to 13.
    /// </summary>
    void Run_PreDisparo_Ametralladoras()
    {
        TVector3 vec3VectorInicialDisparo = new TVector3();
        TAngulo anguloBase = new TAngulo();

        if ((-1 == m_iSecCanion) || ((null != m_pBicho.GetAnimador()) && (m_pBicho.GetAnimador().EstaSecEnFrame((uint)m_iSecCanion, m_uMarcaFrameInicioDisparo))))
        {
            m_Estado = TEstado.ST_DISPARANDO;
            m_uTDisparo = 0;

            //Lo primero que hago es ver qué angulo forman estos 2 vectores:
            GlobalMembers.SubVector(ref vec3VectorInicialDisparo, m_vec3PosDestinoBala, m_pBicho.GetPos());
            float fDistVectAuxiliar = GlobalMembers.ModVector(vec3VectorInicialDisparo);

            m_aAnguloArcoRafagaAmetralladora.SetRadianes(2 * Unity.Mathematics.math.atan(m_fLongBaseArcoRafagaMetralleta / (2*fDistVectAuxiliar)));

            //8.5f *.3f*10f= 25.5   (8.5 es el factor de velocidad ideal;  //.3f* es el factor de velocidad del editor, 10* Multiplicador para que se vea mejor.)
            //266=  m_fLongBaseArcoRafagaMetralleta (26) * 1.02f * 10f

            float fFactor = 266.0f / (float) fDistVectAuxiliar;

            // Half the arc; turning the gun-to-target vector by +half places the start on one
            // edge, and the later turn by −m_aAnguloGirado carries bullets across to the other
            // edge.
            anguloBase.Set(m_aAnguloArcoRafagaAmetralladora); anguloBase.SetDiv(2);

            //Aqui ya puedo calcular el vector correcto (vector que parte de la posicion de la punta del cañon, aqui será el origen de coordenadas);
            float Cosa, Sina;
            anguloBase.SinCos(out Sina, out Cosa);
            m_v3VectorDisparoInicial.x = vec3VectorInicialDisparo.x * Cosa - vec3VectorInicialDisparo.y * Sina;
            m_v3VectorDisparoInicial.y = vec3VectorInicialDisparo.x * Sina + vec3VectorInicialDisparo.y * Cosa;
            // Height is kept, because the turn is only about the vertical axis.
            m_v3VectorDisparoInicial.z = vec3VectorInicialDisparo.z;

            m_aAnguloGirado.SetZero();

            // Starts above any normal wait, so the first sweep tick spawns a bullet at once.
            m_uTicksTrasLaUltimaBala = 1000;
            m_uNumTicksActualAEsperar = (uint)(m_uNumTicksEntreBalaYBala * fFactor);

        }
    }

    void AplicaParametros()
    {
    }

    void ReadVars()
    {
    }

    /// <summary>
    /// Only FX_DISPARO exists, and it advances the flight counter used against m_uBoomRetardo.
    /// </summary>
    private void IncContadorEfecto(TTipoEfecto efecto)
    {
        if (TTipoEfecto.FX_DISPARO == efecto)
        {
            m_uTDisparo++;
        }
    }

    /// <summary>
    /// Fills pDestPosiciones with world muzzle points and gives the point count and barrel
    /// inclination. Cannon types take fixed offsets relative to the gun, turn them by the gun's
    /// heading and add the gun position; an offset of (10,0) at a heading of 90° becomes (0,10).
    /// The array must hold at least 3 entries, because the AA cannon writes three points.
    /// </summary>
    void GetPosicionPuntaCanion(TVector3[] pDestPosiciones , ref uint puNumPuntosDisparo, ref TAngulo paInclinacion)
    {
        TVector3[] pPosAnyadirRelRotEstatica = new TVector3[3];
        if (EsTipoDeDisparoDeCanionazo()) 
        {
            switch (m_TipoDisparo)
            {
                case TTipoDisparoCanion.TD_CANION_PESADO:
                    puNumPuntosDisparo = 1;
                    paInclinacion = TAngulo.c_ZeroAng;
                    pPosAnyadirRelRotEstatica[0].x = 130.08609f;
                    pPosAnyadirRelRotEstatica[0].y = 0.0f;
                    pPosAnyadirRelRotEstatica[0].z = 37.924923f;
                    break;
                case TTipoDisparoCanion.TD_CANION_LIGERO:
                    puNumPuntosDisparo = 1;
                    paInclinacion = TAngulo.c_ZeroAng;
                    pPosAnyadirRelRotEstatica[0].x = 130.08609f;
                    pPosAnyadirRelRotEstatica[0].y =  0.0f;
                    pPosAnyadirRelRotEstatica[0].z = 37.924923f;
                    break;
                case TTipoDisparoCanion.TD_CANION_ANTIAEREO:
                    puNumPuntosDisparo = 3;
                    paInclinacion = TAngulo.MakeAnguloGrados(34.46f);

                    pPosAnyadirRelRotEstatica[0].x = 71.420662f;
                    pPosAnyadirRelRotEstatica[0].y = -4.152364f;
                    pPosAnyadirRelRotEstatica[0].z = 93.843437f;

                    pPosAnyadirRelRotEstatica[1].x = 71.420662f;
                    pPosAnyadirRelRotEstatica[1].y = 8.5815525f;
                    pPosAnyadirRelRotEstatica[1].z = 93.843437f;

                    pPosAnyadirRelRotEstatica[2].x = 71.420662f;
                    pPosAnyadirRelRotEstatica[2].y = -17.716753f;
                    pPosAnyadirRelRotEstatica[2].z = 93.843437f;
                    break;
                default:
                    break;
            }

            float cosa, sina;
            float velGirado = m_pBicho.GetAngulo().GetRadianes();
            cosa = (float)Math.Cos(velGirado);
            sina = (float)Math.Sin(velGirado);

            for (uint i = 0; i < puNumPuntosDisparo; i++)
            {
                pDestPosiciones[i].x = pPosAnyadirRelRotEstatica[i].x * cosa - pPosAnyadirRelRotEstatica[i].y * sina + m_pBicho.GetPos().x;
                pDestPosiciones[i].y = pPosAnyadirRelRotEstatica[i].x * sina + pPosAnyadirRelRotEstatica[i].y * cosa + m_pBicho.GetPos().y;
                // Height offsets are added unrotated, because only the heading turns the offsets.
                pDestPosiciones[i].z = pPosAnyadirRelRotEstatica[i].z + m_pBicho.GetPos().z;
            }
        }
        else 
        {
            //Si no es un tipo disparo de canionazo, simplemente tengo el punto de disparo en la misma posición del tanque.
            pDestPosiciones[0] = m_pBicho.GetPos();
            paInclinacion = TAngulo.c_ZeroAng;
            puNumPuntosDisparo = 1;
        }
    }

    // Cambia
    void CalcSecCanion(TTipoDisparoCanion TipoDisparo, out int piSecCanion, out int piSecCanionero)
    {
        switch (m_TipoDisparo)
        {
            case TTipoDisparoCanion.TD_CANION_PESADO:
                piSecCanion = 329; piSecCanionero = 696;
                break;
            case TTipoDisparoCanion.TD_CANION_LIGERO:
                piSecCanion = 329; piSecCanionero = 696;
                break;
            case TTipoDisparoCanion.TD_CANION_METRALLETA  :
                piSecCanion = 439; piSecCanionero = -1;
                break;
            case TTipoDisparoCanion.TD_CANION_ANTIAEREO   :
                piSecCanion = 329; piSecCanionero = 696;
                break;
            case TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO:
                piSecCanion = 439; piSecCanionero = 733;
                break;
            default:
                piSecCanion = -1; piSecCanionero = -1;
                break;
        }
    }

    /// <summary>
    /// The three cannon types use the delayed-shell path; the two machine-gun types use the sweep.
    /// </summary>
    bool EsTipoDeDisparoDeCanionazo()
    {
        return (TTipoDisparoCanion.TD_CANION_PESADO == m_TipoDisparo) || (TTipoDisparoCanion.TD_CANION_LIGERO == m_TipoDisparo) || (TTipoDisparoCanion.TD_CANION_ANTIAEREO == m_TipoDisparo);
    }

    // No cambia
    bool EsTipoDisparoFake()
    {
        return ((TTipoDisparoCanion.TD_CANION_ANTIAEREO == m_TipoDisparo) || (TTipoDisparoCanion.TD_CANION_METRALLETA_ANTIAEREO_SUBMARINO == m_TipoDisparo));
    }

   //Si quiero añadir algún otro tipo de funcionalidad al explotar, hago lo mismo.
    void GestionExplotando()
    {
    	if (IsOk() && null != m_pBicho && m_bExplotando) 
    	{
            if (m_uCntrExplosionLlamas <= m_uFrameDePonerAni)
    	    {
                if ((m_uCntrExplosionLlamas == m_uFrameDePonerAni) && (m_bHacerCambioAni))
    	        {
                    m_pBicho.Anim_CargaFicheroAni(m_pszFicheroAniExplosion);
                    m_pBicho.Anim_SetSecLibre(m_uSecExplosion, -1, 1);

                    m_uCntrExplosionado = (uint) m_pBicho.Anim_GetLongitudSecuencia(m_uSecExplosion);
                }
                m_uCntrExplosionLlamas++;
            }
            else
            {
                if (0 != m_uCntrExplosionado)
                {
                    // Pre-decrement, so a length of 4 returns on 3, 2 and 1 and ends on the tick
                    // that reaches 0.
                    if (0 != (--m_uCntrExplosionado))
                    {
                        return;
                    }
                }
                m_bExplotando = false;
                m_pBicho.GetAnimador().Anim_Muerto(true);
            }
    	}
    }

    //Aqui cuando menos actualizo las posiciones de los pasajeros que no estan entrando
    void ActualizaPasajeros()
    {
        CLinkedListIterator<TPasajero> i = new CLinkedListIterator<TPasajero>(m_pBicho.GetHabitaculo().GetListaPasajeros(), true);
        TPasajero pPasajero;
        TVector3 v3PosPasajero = new TVector3();
        TAngulo angDirPasajero = new TAngulo();
        TSector pSector = null;

        TInfoVehiculo iv = ((TInfoVehiculo)m_pBicho.GetInfoEspecial());

        for (; !i.IsAtEnd; i++)
        {
            pPasajero = (TPasajero)i;

            if (pPasajero.bEntrando)
            {
                continue;
            }

            CalcPosYAngAsiento(pPasajero.pAsiento, ref v3PosPasajero, ref pSector, ref angDirPasajero);

            pPasajero.pBicho.SetPos(v3PosPasajero);
            pPasajero.pBicho.SetSector(pSector);
            if (false == pPasajero.pBicho.GetMotor().EstaEjecutandoGiroEnExtHab())
            {
                pPasajero.pBicho.SetAngulo(angDirPasajero);
            }
        }
    }

    /// <summary>
    /// An outside seat converts its outside offset to world space and looks up the nearest sector
    /// from the gun's position. An inside seat converts its inside offset and sets the sector to
    /// null. If the object is not ready or the seat is null, the outputs keep the caller's values.
    /// </summary>
    void CalcPosYAngAsiento(TAsientoHabitaculo pAsiento, ref TVector3 pDestPos, ref TSector ppSector, ref TAngulo pDestAng)
    {
        TAngulo angAux = new TAngulo();
        TAngulo angBicho = new TAngulo();

        if (IsOk() && (null != pAsiento))
        {
            if (pAsiento.bEstaFuera)
            {
                TVector3 v3PosCoordenadasLocales = pAsiento.vec3PosFuera;

                angAux.Set(pAsiento.angAnguloEnHabitaculo);
                angBicho.CopyFrom(m_pBicho.GetAngulo());

                UtilVehiculos.UTV_Local2Mundo(v3PosCoordenadasLocales, angAux, m_pBicho.GetPos(), m_pBicho.GetSector(), angBicho, ref pDestPos, ref pDestAng);
                ppSector = m_pBicho.GetSector().GetMapa().FindSectorCercano(m_pBicho.GetPos(), pDestPos, m_pBicho.GetSector());
            }
            else
            {
                TVector3 v3PosCoordenadasLocales = pAsiento.vec3PosDentro;

                angAux.Set(pAsiento.angAnguloEnHabitaculo);
                angBicho.CopyFrom(m_pBicho.GetAngulo());

                UtilVehiculos.UTV_Local2Mundo(v3PosCoordenadasLocales, angAux, m_pBicho.GetPos(), m_pBicho.GetSector(), angBicho, ref pDestPos, ref pDestAng);
                ppSector = null;
            }
        }
    }

    /// <summary>
    /// Effect counters handled by IncContadorEfecto.
    /// </summary>
    private enum TTipoEfecto
    {
        FX_DISPARO
    }
}
