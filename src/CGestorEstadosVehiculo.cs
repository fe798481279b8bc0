/*
 * Drives the sounds of one vehicle from a small movement state machine configured by an msb. Init
 * reads the vehicle type, the pitch targets and blend steps, the FLAGS list and the per-type sound
 * files, and succeeds only when every required file is registered and preloaded; Attach must come
 * after it, because Init clears the attached bicho. SetEstadoMovimiento and SetEstadoExtra stop or
 * start sounds and arm pitch blends. Run is called repeatedly: it advances the blend, swaps loops
 * when a blend ends, polls one-shot clips to chain states and keeps each emitter at the bicho's
 * position. Serialise saves and restores every field in one fixed order.
 */
using System;
using System.Globalization;

/**
* @brief Gestion de estados de los vehiculos (Jameos).
* Con esta pieza se implementa la gestion de los estados de
* los que hemos llamado Jameos, que son los coches de la segunda guerra mundial
* donde hay gestion de sonidos asociados a diferentes estados
* Solo para uso exclusivo de los Jameos (CBichoJameo), lógica similar
* a la de la gestion de estados de las programaciones de las puertas (CBichoPuerta).
*
* La gestion de estados esta muy relacionada con msb's (pequeños scripts),
* donde cada uno tiene su propia logica a la hora de cambiar de estado,
* para ello, se debe implementar una funcion para gestionar cada uno de los estados
* que se haya establecido y ademas se gestionan sonidos, a medida que
* el vehiculo pase de un estado a otro en funcion de los flicheros de sonidos
* que se indiquen en el msb del Jameo,
*
* El Jameo puede tener sonidos asociados a los siguientes estados:
* inicializarse(FLI_ST_ARRANCAR),
* ralentizarse(FLI_ST_RALENTI), mover(FLI_ST_MOVIENDOSE),
* quedarse sin gasolina (FLI_ST_APAGANDO), chocar (FLI_ST_DERRAPE)
*/
public class CGestorEstadosVehiculo : ISavRWSerialise
{
    /// <summary>
    /// Used for two things: the volume of the engine and skid emitters, and, in the moving states,
    /// the lowest fraction of m_fFreqActual that the speed-based pitch may fall to. Turret and
    /// cannon play at 0.375, half of it.
    /// </summary>
    private const float VOL_SONIDOS = 0.75f;

    /// <summary>
    /// Set only when Init loads and preloads every sound the vehicle type needs, or when Serialise
    /// reads it back; End does its work only while this is true.
    /// </summary>
    private bool m_bOk;	// Bool que indica que la estructura es valida
    private TEstadoMovVehiculo m_eEstadoMovimiento;	// Estado de movimiento
    /// <summary>
    /// Read only when a new request arrives during a blend. It tells the transition which blend is
    /// under way (a climb from idle, or a descent from moving or fast), so that it can choose the
    /// target and step to turn back with. Transitions out of idle set it to ST_RALENTI.
    /// </summary>
    private TEstadoMovVehiculo m_eEstadoMovDelQueVengo; // Estado de movimiento del que venimos, solo importa para ralenti, movindoseRapido para determinar cuando pasamos de moverse a ralenti
    private TEstadoExtra m_eFlagsEstadoExtra;	// Flags relacionados con estados que no son el movimiento, pueden ocurrir al mismo tiempo que el estado de movimiento
    private TTipoVehiculo m_eTipoVehiculo;	// Tipo de vehiculo
    /// <summary>
    /// Set by Attach and cleared by BorraVars, so Init erases an earlier Attach. Every sound start
    /// and every position update in Run dereferences it.
    /// </summary>
    private CBicho m_pBicho;	// Bicho que contiene el pGestorEstados
    /// <summary>
    /// Records whether the current primary sound was started as a loop or as a one-shot, so polling
    /// and stopping use the matching calls.
    /// </summary>
    private bool m_bSonidoPrimBuclado;	// Sonido buclado (sonido principal)
    /// <summary>
    /// Cleared whenever the primary sound stops. ParaSonidoTorreta and ParaSonidoCanion keep the
    /// shared logical sound alive while this is true.
    /// </summary>
    private bool m_bSonidoActivoMotor;	// Sonido motor activo
    private bool m_bSonidoActivoTorreta;// Sonido torreta activo
    private bool m_bSonidoActivoCanion; // Sonido canion activo
    /// <summary>
    /// Zero means no primary sound is playing. Run moves the emitter, and the pitch is changed,
    /// only through a nonzero id.
    /// </summary>
    private uint m_uIdFliMotorPrim;	    // Identificador para poder parar el sonido cuando estén buclados, inicialmente se llama MotorPrim por que solo cuentan los coches (antes de llamarse DorreVex CGestorEstadosVehiculo se llamaba MotorVehiculo)
    private uint m_uIdFliMotorSec;      // Identificador para motor secundario, por ejemplo para el canion de la patrullera
    private uint m_uIdFliTorreta;	    // Identificador para motor secundario de torreta
    private uint m_uIdFliDerrapando;    // Identificador para motor secundario derrapando
    private uint m_uIdFliCanion;	    // Identificador para motor secundario de canion
    /// <summary>
    /// One logical sound is shared by engine, turret and cannon. Starting the engine sound replaces
    /// the reference, and stopping the engine sound always releases it. Turret or cannon release it
    /// only when neither of the other two is active.
    /// </summary>
    private TSonLog m_pSonLog;	    // Sonido logico buclado (este sonido viaja con la fuente emisora y lo usan otras piezas para, por ejemplo, determinar si los malos escuchan, en el caso del motor del coche, si escuchan a los vehiculos en funcion de el ruido que emiten)
    // Flicheros de sonidos
    private uint m_uFliArrancar;	        // Sonido arranca motor
    /// <summary>
    /// The m_uFli fields hold ids built by Str2Fli from the msb file names. Which ones are filled
    /// depends on the vehicle type; the rest keep the value BorraVars gave them.
    /// </summary>
    private uint m_uFliRalenti;	            // Sonido ralenti
    private uint m_uFliMoviendose;          // Sonido moviendose
    private uint m_uFliMoviendoseRapido;    // Sonido moviendose rapido
    private uint m_uFliMoviendoseSRapido;   // Sonido moviendose super rapido
    private uint m_uFliApagando;	        // Sonido apagando motor
    private uint m_uFliLogico;	        // Sonido logico
    private uint m_uFliInflandose;	        // Sonido inflandose, solo para lanchas
    private uint m_uFliDesinflandose;       // Sonido desinflandose, solo para lanchas
    private uint m_uFliPinchandose;	        // Sonido pinchandose, solo para lanchas
    private uint m_uFliGiraTorre;	        // Sonido tanque girando torreta
    private uint m_uFliDerrapando;	        // Sonido derrapando
    private uint m_uFliInclinaCanion;	    // Sonido tanque inclinando canion
    // Frecuencias y velocidades de interpolacion de estados
    private float m_fFreqMov;			// Frecuencia reproduccion sonido estado mover (estado que siempre sonara salvo cuando este parado en ralenti, inflandose, desinflandose o pichandose, la frecuencia variara si el tráfico transicinado es de ralentí a mover, de mover a mover rápido, etc...)
    /// <summary>
    /// m_fFreqMov, m_fFreqMovRap and m_fFreqMovSRap are the rates the moving, fast and very fast
    /// loops are set to once a blend into that state finishes.
    /// </summary>
    private float m_fFreqMovRap;		// Frecuencia reproduccion sonido estado movimiento rapido (la frecuencia variara si el tráfico transicinado es de ralentí a mover, de mover a mover rápido, etc...)
    private float m_fFreqMovSRap;		// Frecuencia reproduccion sonido estado movimiento rapido (la frecuencia variara si el tráfico transicinado es de ralentí a mover, de mover a mover rápido, etc...)
    /// <summary>
    /// Each FreqFinal is a blend target in relative playback rate, where 1.0 is the clip's own
    /// pitch. Each Vel is a step magnitude added once per Run call; the transitions give the step
    /// its sign, negative when the pitch falls.
    /// </summary>
    private float m_fFreqFinalRalAMov;	// Frecuencia final buscada en el paso de estado ralenti a mover (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelRalAMov;			// Velocidad interpolacion entre la frecuencia sonido de estado ralenti a estado mover (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fFreqFinalRalAMovRap;	// Frecuencia final buscada en el paso de estado ralenti a mover rapido (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelRalAMovRap;		// Velocidad interpolacion entre la frecuencia sonido de estado ralenti a estado mover rapido (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fFreqFinalRalAMovSRap;	// Frecuencia final buscada en el paso de estado ralenti a mover rapido (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelRalAMovSRap;		// Velocidad interpolacion entre la frecuencia sonido de estado ralenti a estado mover rapido (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fFreqFinalMovARal;	// Frecuencia final buscada en el paso de estado mover a ralenti (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelMovARal;			// Velocidad interpolacion entre la frecuencia sonido de estado mover a estado ralenti (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fFreqFinalMovAApagando;	// Frecuencia final buscada en el paso de estado mover a apagando (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelMovAApagando;		// Velocidad interpolacion entre la frecuencia sonido de estado mover a estado apagando (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fFreqFinalMovRapARal;	// Frecuencia final buscada en el paso de estado mover a ralenti (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelMovRapARal;		// Velocidad interpolacion entre la frecuencia sonido de estado mover a estado ralenti (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fFreqFinalMovSRapARal;	// Frecuencia final buscada en el paso de estado mover a ralenti (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelMovSRapARal;		// Velocidad interpolacion entre la frecuencia sonido de estado mover a estado ralenti (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fFreqFinalMovRapAApagando;	// Frecuencia final buscada en el paso de estado mover rapido a apagando (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelMovRapAApagando;	// Velocidad interpolacion entre la frecuencia sonido de estado mover rapido a estado apagando (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fFreqFinalMovSRapAApagando;	// Frecuencia final buscada en el paso de estado mover rapido a apagando (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelMovSRapAApagando;	// Velocidad interpolacion entre la frecuencia sonido de estado mover rapido a estado apagando (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    /// <summary>
    /// Used both for blends between moving and fast, and for turning back a climb from idle toward
    /// m_fFreqMov or m_fFreqMovRap.
    /// </summary>
    private float m_fVelMovMovRap;		// Velocidad interpolacion entre la frecuencia sonido de estado mover y estado mover rapido (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelMovMovSRap;		// Velocidad interpolacion entre la frecuencia sonido de estado mover y estado mover rapido (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVelMovRapMovSRap;    // Velocidad interpolacion entre la frecuencia sonido de estado mover y estado mover rapido (de donde la referencia para simplemente restarse las suyas y sumarse las tuyas)
    private float m_fVolVel;				// Para reflejo doppler por ejemplo del sonido detono del disparo de la patrullera
    // Variables de control de frecuencia de sonido
    private float m_fFreqActual;  // Frecuencia actual de reproduccion de sonido
    private float m_fFreqFinal;	// Frecuencia final buscada al interpolar frecuencia del sonido
    /// <summary>
    /// Signed step added to m_fFreqActual on each Run call while m_bInterpolandoFreq is true. Its
    /// sign decides which overshoot test ActualizaFrecuencia applies.
    /// </summary>
    private float m_fVelFreq;		// Velocidad para interpolar frecuencia del sonido
    /// <summary>
    /// While true, the primary sound is still the loop of the state being left, heard at a shifting
    /// pitch. The Run_ method of the new state swaps in the new loop when ActualizaFrecuencia
    /// clears this flag.
    /// </summary>
    private bool m_bInterpolandoFreq; // Flag para saber si se esta interpolando o no la frecuencia
    /// <summary>
    /// Last pitch computed from vehicle speed in a moving state. Transitions copy it into
    /// m_fFreqActual so that the next blend starts from the pitch actually heard.
    /// </summary>
    private float m_fFreqDinamicaActual;
    /// <summary>
    /// Scales how far the pitch can drop when the vehicle runs below its desired speed. It is 1.0
    /// when the msb has no FACTOR_FRECUENCIA_DINAMICA.
    /// </summary>
    private float m_fFactorFreqDinamica;
    /// <summary>
    /// Ring buffer of the last ten movement states written by PonEstadoInterno. Slot 0 holds the
    /// initial ST_INACTIVO, so writing starts at index 1.
    /// </summary>
    private TEstadoMovVehiculo[] m_aEstados = new TEstadoMovVehiculo[10]; // Array con estados comprimidos
    private uint m_uActual;		// Siguiente posicion del estado a rellenar
    private uint m_uNumEstadosRellenados; // Numero de estados almacenados en el array comprimido
    /// <summary>
    /// With only this flag, PonSonidoMovimientoPrim plays the start, stop, inflate, deflate and
    /// puncture clips but no loops, and the blending transitions are skipped.
    /// </summary>
    private bool m_bGestionSonidoInit; // Flag con el que los sonidos de arrancar y apagar se gestionan
    /// <summary>
    /// Enables every physical sound. The blend transitions run only when this flag is set and
    /// m_bGestionSonidoInit is not.
    /// </summary>
    private bool m_bGestionSonido;	 // Flag con el que todos los sonidos se gestionan en funcion del estado de movimiento
    /// <summary>
    /// Used only while no blend is running. The moving, fast and very fast loops are then pitched
    /// by the ratio of current to desired motor speed.
    /// </summary>
    private bool m_bControlDinamicoFrecuencia; // Flag para controlar los sonidos del moviendose, moviendose rapido o super rapido en funcion de la velocidad
    /// <summary>
    /// Constructor.
    /// </summary>
    public CGestorEstadosVehiculo()
    {
        // Only marks the object as not ready; Init must succeed before End does any work.
        m_bOk = false;
    }
    // Funciones de inicializacion, fin y restauracion de la pieza

    public int Init(CMsb pMsb)
    {
        // Stops any sounds from an earlier Init and clears m_bOk, so Init can be called again on
        // the same object.
        End();

        {
            // 1 means failure; it becomes 0 only when the type-specific sound files load.
            int iRes = 1;

            // Resets every field, including m_pBicho and both sound flags. Attach must therefore
            // be called after Init, and ReadFlags starts from false.
            BorraVars();

            // An unknown or missing TIPO matches no branch and leaves m_eTipoVehiculo as it was,
            // because BorraVars does not touch it. InitFlisEspecificos then follows that value.
            string pcAux = pMsb.FindKeyedStr("TIPO", "INDEFINIDO");
            if (Base.strcmp(pcAux, "WILLIS") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_WILLIS;
            }
            else if (Base.strcmp(pcAux, "KUBEL") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_KUBEL;
            }
            else if (Base.strcmp(pcAux, "SCOUT") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_SCOUT;
            }
            else if (Base.strcmp(pcAux, "CAMION") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_CAMION;
            }
            else if (Base.strcmp(pcAux, "TANQUE") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_TANQUE;
            }
            else if (Base.strcmp(pcAux, "ZODIAC") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_ZODIAC;
            }
            else if (Base.strcmp(pcAux, "PATRULLERA") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_PATRULLERA;
            }
            else if (Base.strcmp(pcAux, "BARCAZA") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_BARCAZA;
            }
            else if (Base.strcmp(pcAux, "CANION_ESTATICO") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_CANION_ESTATICO;
            }
            else if (Base.strcmp(pcAux, "LANCHA_MOTORA") == 0)
            {
                m_eTipoVehiculo = TTipoVehiculo.TV_LANCHA_MOTORA;
            }

            m_fFreqMov = pMsb.FindKeyedFloat("FREQ_MOV");
            m_fFreqMovRap = pMsb.FindKeyedFloat("FREQ_MOV_RAP");
            m_fFreqMovSRap = pMsb.FindKeyedFloat("FREQ_MOV_SRAP");

            // Targets for leaving idle: the ralenti loop is pitched up from 1.0 toward these
            // values before the moving loop replaces it.
            m_fFreqFinalRalAMov = pMsb.FindKeyedFloat("FREQ_FINAL_RAL_A_MOV");
            m_fFreqFinalRalAMovRap = pMsb.FindKeyedFloat("FREQ_FINAL_RAL_A_MOV_RAP");
            m_fFreqFinalRalAMovSRap = pMsb.FindKeyedFloat("FREQ_FINAL_RAL_A_MOV_SRAP");

            m_fVelRalAMov = pMsb.FindKeyedFloat("VEL_RAL_A_MOV");
            m_fVelRalAMovRap = pMsb.FindKeyedFloat("VEL_RAL_A_MOV_RAP");
            m_fVelRalAMovSRap = pMsb.FindKeyedFloat("VEL_RAL_A_MOV_SRAP");

            // Targets for leaving the moving state: the moving loop is pitched toward these values
            // before the ralenti loop or the stop clip replaces it.
            m_fFreqFinalMovARal = pMsb.FindKeyedFloat("FREQ_FINAL_MOV_A_RAL");
            m_fFreqFinalMovAApagando = pMsb.FindKeyedFloat("FREQ_FINAL_MOV_A_APAGANDO");

            m_fVelMovARal = pMsb.FindKeyedFloat("VEL_MOV_A_RAL");
            m_fVelMovAApagando = pMsb.FindKeyedFloat("VEL_MOV_A_APAGANDO");

            m_fFreqFinalMovRapARal = pMsb.FindKeyedFloat("FREQ_FINAL_MOV_RAP_A_RAL");
            m_fFreqFinalMovRapAApagando = pMsb.FindKeyedFloat("FREQ_FINAL_MOV_RAP_A_APAGANDO");

            m_fVelMovRapARal = pMsb.FindKeyedFloat("VEL_MOV_RAP_A_RAL");
            m_fVelMovRapAApagando = pMsb.FindKeyedFloat("VEL_MOV_RAP_A_APAGANDO");

            m_fFreqFinalMovSRapARal = pMsb.FindKeyedFloat("FREQ_FINAL_MOV_SRAP_A_RAL");
            m_fFreqFinalMovSRapAApagando = pMsb.FindKeyedFloat("FREQ_FINAL_MOV_SRAP_A_APAGANDO");

            m_fVelMovSRapARal = pMsb.FindKeyedFloat("VEL_MOV_SRAP_A_RAL");
            m_fVelMovSRapAApagando = pMsb.FindKeyedFloat("VEL_MOV_SRAP_A_APAGANDO");

            // The key names order the states differently from the field names; for example,
            // VEL_MOV_RAP_MOV fills m_fVelMovMovRap. Each value is a step magnitude and is used in
            // both directions.
            m_fVelMovMovRap = pMsb.FindKeyedFloat("VEL_MOV_RAP_MOV");
            m_fVelMovMovSRap = pMsb.FindKeyedFloat("VEL_MOV_SRAP_MOV");
            m_fVelMovRapMovSRap = pMsb.FindKeyedFloat("VEL_MOV_SRAP_MOV_RAP");

            m_fVolVel = pMsb.FindKeyedFloat("VEL_VOL_SLIDE");

            m_bControlDinamicoFrecuencia = pMsb.FindKeyedBool("CONTROL_DINAMICO_FRECUENCIA");
            // A factor of 1.0 lets the pitch fall by the full speed shortfall, down to the 0.75
            // floor. A factor of 0 turns the speed effect off, because the percentage becomes 0.
            m_fFactorFreqDinamica = pMsb.FindKeyedFloat("FACTOR_FRECUENCIA_DINAMICA", 1.0f);

            // Must run after BorraVars, which cleared both sound flags; ReadFlags only ever sets
            // them.
            ReadFlags(pMsb);

            // Loads the file ids for the type chosen above. 0 means every required key was found,
            // registered and preloaded.
            if (InitFlisEspecificos(pMsb) == 0)
            {
                m_bOk = true;
                iRes = 0;
            }

            return iRes;
        }
    }
    public void End()
    {
        // Nothing to release when Init failed or End has already run.
        if (IsOk())
        {
            // The stop calls need the bicho only indirectly; without an attached bicho they are
            // skipped and only the variables are reset.
            if (m_pBicho != null)
            {
                ParaSonidoMovimientoPrim();
                ParaSonidoMovimientoSec();
                ParaSonidoTorreta();
                ParaSonidoCanion();
            }
            LiberaVars();
            m_bOk = false;
        }
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    // Funciones de gestión
    public int Attach(CBicho pBicho)
    {
        // Only stores the reference. Call it after a successful Init, because Init resets
        // m_pBicho.
        m_pBicho = pBicho;
        return 0;
    }
    public void Detach()
    {
        // Sounds already playing are not stopped. Later sound starts and Run's position updates
        // need a bicho attached again.
        m_pBicho = null;
    }
    public void Run()
    {
        // The per-state work comes first, so a loop swapped in here gets its position update later
        // in the same call.
        switch (m_eEstadoMovimiento)
        {
            case TEstadoMovVehiculo.ST_INACTIVO:
                Run_Inactivo();
                break;
            case TEstadoMovVehiculo.ST_ARRANCANDO:
                Run_Arrancando();
                break;
            case TEstadoMovVehiculo.ST_RALENTI:
                Run_Ralenti();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE:
                Run_Moviendose();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO:
                Run_MoviendoseRapido();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO:
                Run_MoviendoseSuperRapido();
                break;
            case TEstadoMovVehiculo.ST_APAGANDO:
                Run_Apagando();
                break;
            case TEstadoMovVehiculo.ST_INFLANDOSE:
                Run_Inflandose();
                break;
            case TEstadoMovVehiculo.ST_DESINFLANDOSE:
                Run_Desinflandose();
                break;
            case TEstadoMovVehiculo.ST_PINCHANDOSE:
                Run_Pinchandose();
                break;
        }
        // The two extras are independent bits of m_eFlagsEstadoExtra and can be active alongside
        // any movement state.
        if (EstaActivado(TEstadoExtra.STX_GIRATORRETA))
        {
            Run_GirandoTorreta();
        }
        if (EstaActivado(TEstadoExtra.STX_INCLINACANION))
        {
            Run_InclinaCanion();
        }

        // Looping emitters are moved to the bicho's position on every call. A zero id means that
        // sound is not playing.
        if (m_uIdFliMotorPrim != 0)
        {
            PrimSonidos.UpdateFocoEmisorBucladoPos(m_uIdFliMotorPrim, m_pBicho.GetpPos(), m_pBicho.m_nEscenario, VOL_SONIDOS);
        }
        if (m_uIdFliTorreta != 0)
        {
            // Turret and cannon play at 0.375, half the engine volume.
            PrimSonidos.UpdateFocoEmisorBucladoPos(m_uIdFliTorreta, m_pBicho.GetpPos(), m_pBicho.m_nEscenario, 0.375f);
        }
        if (m_uIdFliCanion != 0)
        {
            PrimSonidos.UpdateFocoEmisorBucladoPos(m_uIdFliCanion, m_pBicho.GetpPos(), m_pBicho.m_nEscenario, 0.375f);
        }
        if (m_uIdFliDerrapando != 0)
        {
            PrimSonidos.UpdateFocoEmisorBucladoPos(m_uIdFliDerrapando, m_pBicho.GetpPos(), m_pBicho.m_nEscenario, VOL_SONIDOS);
        }
        // The logical sound is updated with the bicho's sector as well as its position.
        if (m_pSonLog != null)
        {
            m_pSonLog.ActualizaPos(m_pBicho.GetPos(), m_pBicho.GetSector());
        }
        // Rellena el array lineal
        ReadVars();
    }
    /// <summary>
    /// ST_INACTIVO is always accepted and silences engine, secondary, turret and cannon at once.
    /// ST_ARRANCANDO is accepted only from ST_INACTIVO or ST_APAGANDO. Any other state is accepted
    /// when it differs from the current one. An accepted request goes to the SetEstadoSi method of
    /// the current state, which changes sounds and arms blends, and the requested state is recorded
    /// afterwards.
    /// </summary>
    public void SetEstadoMovimiento(TEstadoMovVehiculo Estado)
    {
        // Estados siempre validos
        bool bPonEstado = false;

        // No SetEstadoSi handler runs for this case; the sounds are simply stopped.
        if (Estado == TEstadoMovVehiculo.ST_INACTIVO)
        {
            ParaSonidoMovimientoPrim();
            ParaSonidoMovimientoSec();
            ParaSonidoTorreta();
            ParaSonidoCanion();
            bPonEstado = true;
        }
        else if (Estado != TEstadoMovVehiculo.ST_ARRANCANDO || m_eEstadoMovimiento == TEstadoMovVehiculo.ST_INACTIVO || m_eEstadoMovimiento == TEstadoMovVehiculo.ST_APAGANDO)
        {
            // A repeated request for the current state does nothing, so the same state can be sent
            // on every frame.
            if (m_eEstadoMovimiento != Estado)
            {
                bPonEstado = true;
                // The dispatch is on the state being left, not on the one requested.
                switch (m_eEstadoMovimiento)
                {
                    case TEstadoMovVehiculo.ST_INACTIVO:
                        SetEstadoSiInactivo(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_ARRANCANDO:
                        SetEstadoSiArrancando(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_RALENTI:
                        SetEstadoSiRalenti(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_MOVIENDOSE:
                        SetEstadoSiMoviendose(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO:
                        SetEstadoSiMoviendoseRapido(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO:
                        SetEstadoSiMoviendoseSRapido(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_APAGANDO:
                        SetEstadoSiApagando(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_INFLANDOSE:
                        SetEstadoSiInflandose(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_DESINFLANDOSE:
                        SetEstadoSiDesinflandose(Estado);
                        break;
                    case TEstadoMovVehiculo.ST_PINCHANDOSE:
                        SetEstadoSiPinchandose(Estado);
                        break;
                }
            }
        }
        // Handlers may already have recorded an intermediate state. Recording the requested state
        // last makes it the current one. Example: a car asked for ST_RALENTI while inactive plays
        // the start clip, records ST_ARRANCANDO, then records ST_RALENTI.
        if (bPonEstado)
        {
            PonEstadoInterno(Estado);
        }
    }
    public TEstadoMovVehiculo GetEstadoMovimiento()
    {
        return m_eEstadoMovimiento;
    }
    public void SetEstadoExtra(TEstadoExtra Estado)
    {
        // Each extra is handled on its own; values other than the three named ones are ignored.
        switch (Estado)
        {
            case TEstadoExtra.STX_GIRATORRETA:
                SetEstadoExtraGiraTorreta();
                break;
            case TEstadoExtra.STX_INCLINACANION:
                SetEstadoExtraInclinaCanion();
                break;
            case TEstadoExtra.STX_DERRAPANDO:
                SetEstadoExtraDerrapando();
                break;
        }
    }
    /// <summary>
    /// Clearing an extra that is not set does nothing, because each Clear method checks the bit
    /// first.
    /// </summary>
    public void ClearEstadoExtra(TEstadoExtra Estado)
    {
        switch (Estado)
        {
            case TEstadoExtra.STX_GIRATORRETA:
                ClearEstadoExtraGiraTorreta();
                break;
            case TEstadoExtra.STX_INCLINACANION:
                ClearEstadoExtraInclinaTorreta();
                break;
            case TEstadoExtra.STX_DERRAPANDO:
                ClearEstadoExtraDerrapando();
                break;
        }
    }
    public bool EstaActivado(TEstadoExtra Estado)
    {
        // True if any bit of the given mask is set, so a combined mask tests for either extra.
        return ((m_eFlagsEstadoExtra & Estado) != 0);
    }
    public TEstadoExtra GetEstadoExtra()
    {
        return m_eFlagsEstadoExtra;
    }
    public bool Quieto()
    {
        // Idle counts as still; starting, stopping and the inflatable states do not.
        return m_eEstadoMovimiento == TEstadoMovVehiculo.ST_INACTIVO || m_eEstadoMovimiento == TEstadoMovVehiculo.ST_RALENTI;
    }
    public TTipoVehiculo GetTipoVehiculo()
    {
        return m_eTipoVehiculo;
    }
    public bool EstoyMoviendome()
    {
        return m_eEstadoMovimiento == TEstadoMovVehiculo.ST_MOVIENDOSE || m_eEstadoMovimiento == TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO ||
            m_eEstadoMovimiento == TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO;
    }
    public bool EstoyMoviendomeConCeleridad()
    {
        return m_eEstadoMovimiento == TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO || m_eEstadoMovimiento == TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO;
    }
    //////////////////////////////////////////////////
    // Funciones de serializado de escenario (save & restore)
    //////////////////////////////////////////////////
    public int Serialise(ISavRW _pRW)
    {
        // Loading first resets everything, so the fields left unread when m_bOk is false keep the
        // values BorraVars gave them.
        if (_pRW.IsReading())
        {
            BorraVars();
        }

        // Each savType call writes the value when saving and returns the stored value when
        // loading. The order of these calls is therefore the file layout and must be the same in
        // both directions.
        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            // Enums are stored as one byte, so their values must stay within 0 to 255.
            m_eEstadoMovimiento = (TEstadoMovVehiculo)_pRW.savType((byte)m_eEstadoMovimiento);
            m_eEstadoMovDelQueVengo = (TEstadoMovVehiculo)_pRW.savType((byte)m_eEstadoMovDelQueVengo);
            // Only the low eight bits of the extra flags survive a save.
            m_eFlagsEstadoExtra = (TEstadoExtra)_pRW.savType((byte)m_eFlagsEstadoExtra);
            m_eTipoVehiculo = (TTipoVehiculo)_pRW.savType((byte)m_eTipoVehiculo);
            // The bicho and the logical sound are references, and they go through savPtr instead
            // of savType.
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_bSonidoPrimBuclado = _pRW.savType(m_bSonidoPrimBuclado);
            m_bSonidoActivoMotor = _pRW.savType(m_bSonidoActivoMotor);
            m_bSonidoActivoTorreta = _pRW.savType(m_bSonidoActivoTorreta);
            m_bSonidoActivoCanion = _pRW.savType(m_bSonidoActivoCanion);
            m_uIdFliMotorPrim = _pRW.savType(m_uIdFliMotorPrim);
            m_uIdFliMotorSec = _pRW.savType(m_uIdFliMotorSec);
            m_uIdFliTorreta = _pRW.savType(m_uIdFliTorreta);
            m_uIdFliDerrapando = _pRW.savType(m_uIdFliDerrapando);
            m_uIdFliCanion = _pRW.savType(m_uIdFliCanion);
            m_pSonLog = _pRW.savPtr(m_pSonLog);
            m_uFliArrancar = _pRW.savType(m_uFliArrancar);
            m_uFliRalenti = _pRW.savType(m_uFliRalenti);
            m_uFliMoviendose = _pRW.savType(m_uFliMoviendose);
            m_uFliMoviendoseRapido = _pRW.savType(m_uFliMoviendoseRapido);
            m_uFliMoviendoseSRapido = _pRW.savType(m_uFliMoviendoseSRapido);
            m_uFliApagando = _pRW.savType(m_uFliApagando);
            m_uFliLogico = _pRW.savType(m_uFliLogico);
            m_uFliInflandose = _pRW.savType(m_uFliInflandose);
            m_uFliDesinflandose = _pRW.savType(m_uFliDesinflandose);
            m_uFliPinchandose = _pRW.savType(m_uFliPinchandose);
            m_uFliGiraTorre = _pRW.savType(m_uFliGiraTorre);
            m_uFliDerrapando = _pRW.savType(m_uFliDerrapando);
            m_uFliInclinaCanion = _pRW.savType(m_uFliInclinaCanion);
            m_fFreqMov = _pRW.savType(m_fFreqMov);
            m_fFreqMovRap = _pRW.savType(m_fFreqMovRap);
            m_fFreqMovSRap = _pRW.savType(m_fFreqMovSRap);
            m_fFreqFinalRalAMov = _pRW.savType(m_fFreqFinalRalAMov);
            m_fVelRalAMov = _pRW.savType(m_fVelRalAMov);
            m_fFreqFinalRalAMovRap = _pRW.savType(m_fFreqFinalRalAMovRap);
            m_fVelRalAMovRap = _pRW.savType(m_fVelRalAMovRap);
            m_fFreqFinalRalAMovSRap = _pRW.savType(m_fFreqFinalRalAMovSRap);
            m_fVelRalAMovSRap = _pRW.savType(m_fVelRalAMovSRap);
            m_fFreqFinalMovARal = _pRW.savType(m_fFreqFinalMovARal);
            m_fVelMovARal = _pRW.savType(m_fVelMovARal);
            m_fFreqFinalMovAApagando = _pRW.savType(m_fFreqFinalMovAApagando);
            m_fVelMovAApagando = _pRW.savType(m_fVelMovAApagando);
            m_fFreqFinalMovRapARal = _pRW.savType(m_fFreqFinalMovRapARal);
            m_fVelMovRapARal = _pRW.savType(m_fVelMovRapARal);
            m_fFreqFinalMovSRapARal = _pRW.savType(m_fFreqFinalMovSRapARal);
            m_fVelMovSRapARal = _pRW.savType(m_fVelMovSRapARal);
            m_fFreqFinalMovRapAApagando = _pRW.savType(m_fFreqFinalMovRapAApagando);
            m_fVelMovRapAApagando = _pRW.savType(m_fVelMovRapAApagando);
            m_fFreqFinalMovSRapAApagando = _pRW.savType(m_fFreqFinalMovSRapAApagando);
            m_fVelMovSRapAApagando = _pRW.savType(m_fVelMovSRapAApagando);
            m_fVelMovMovRap = _pRW.savType(m_fVelMovMovRap);
            m_fVelMovMovSRap = _pRW.savType(m_fVelMovMovSRap);
            m_fVelMovRapMovSRap = _pRW.savType(m_fVelMovRapMovSRap);
            m_fVolVel = _pRW.savType(m_fVolVel);
            m_fFreqActual = _pRW.savType(m_fFreqActual);
            m_fFreqFinal = _pRW.savType(m_fFreqFinal);
            m_fVelFreq = _pRW.savType(m_fVelFreq);
            m_bInterpolandoFreq = _pRW.savType(m_bInterpolandoFreq);
            m_fFreqDinamicaActual = _pRW.savType(m_fFreqDinamicaActual);
            m_fFactorFreqDinamica = _pRW.savType(m_fFactorFreqDinamica);

            // All ten slots are stored, whatever m_uNumEstadosRellenados says.
            for (int i = 0; i < m_aEstados.Length; i++)
            {
                m_aEstados[i] = (TEstadoMovVehiculo)_pRW.savType((byte)m_aEstados[i]);
            }
            m_uActual = _pRW.savType(m_uActual);
            m_uNumEstadosRellenados = _pRW.savType(m_uNumEstadosRellenados);
            m_bGestionSonidoInit = _pRW.savType(m_bGestionSonidoInit);
            m_bGestionSonido = _pRW.savType(m_bGestionSonido);
            m_bControlDinamicoFrecuencia = _pRW.savType(m_bControlDinamicoFrecuencia);
        }

        // Returns 0 in both directions.
        return 0;
    }
    // Funciones privadas de gestion
    private void BorraVars()
    {
        // Puts every field back to its starting value: inactive, no extras, no bicho, no sound
        // ids, rates and steps at zero, dynamic factor 1.0 and both sound flags off.
        // m_eTipoVehiculo is not reset here.
        m_eEstadoMovimiento = TEstadoMovVehiculo.ST_INACTIVO;
        m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_INACTIVO;
        m_eFlagsEstadoExtra = TEstadoExtra.STX_NINGUNO;
        m_pBicho = null;
        m_bSonidoPrimBuclado = false;
        m_bSonidoActivoMotor = false;
        m_bSonidoActivoTorreta = false;
        m_bSonidoActivoCanion = false;
        m_uIdFliMotorPrim = 0;
        m_uIdFliMotorSec = 0;
        m_uIdFliTorreta = 0;
        m_uIdFliDerrapando = 0;
        m_uIdFliCanion = 0;
        m_pSonLog = null;
        m_uFliArrancar = 0;
        m_uFliRalenti = 0;
        m_uFliMoviendose = 0;
        m_uFliMoviendoseRapido = 0;
        m_uFliMoviendoseSRapido = 0;
        m_uFliApagando = 0;

        m_uFliLogico = 0;
        m_uFliInflandose = 0;
        m_uFliDesinflandose = 0;
        m_uFliPinchandose = 0;
        m_uFliGiraTorre = 0;
        m_uFliDerrapando = 0;
        m_uFliInclinaCanion = 0;
        m_fFreqMov = 0;
        m_fFreqMovRap = 0;
        m_fFreqMovSRap = 0;
        m_fFreqFinalRalAMov = 0;
        m_fVelRalAMov = 0;
        m_fFreqFinalRalAMovRap = 0;
        m_fVelRalAMovRap = 0;
        m_fFreqFinalRalAMovSRap = 0;
        m_fVelRalAMovSRap = 0;
        m_fFreqFinalMovARal = 0;
        m_fVelMovARal = 0;
        m_fFreqFinalMovAApagando = 0;
        m_fVelMovAApagando = 0;
        m_fFreqFinalMovRapARal = 0;
        m_fVelMovRapARal = 0;
        m_fFreqFinalMovSRapAApagando = 0;
        m_fVelMovRapAApagando = 0;
        m_fFreqFinalMovRapAApagando = 0;
        m_fVelMovSRapAApagando = 0;
        m_fVelMovMovRap = 0;
        m_fVelMovMovSRap = 0;
        m_fVelMovRapMovSRap = 0;
        m_fVolVel = 0;
        m_fFreqActual = m_fFreqFinal = m_fVelFreq = 0;
        m_bInterpolandoFreq = false;
        m_fFreqDinamicaActual = 0.0f;
        m_fFactorFreqDinamica = 1.0f;

        // Fills the whole history with ST_INACTIVO.
        for (uint i = 0; i < 10u; i++)
        {
            m_aEstados[i] = TEstadoMovVehiculo.ST_INACTIVO;
        }

        // Slot 0 holds the initial inactive state, so the count starts at 1 and the next write
        // goes to index 1.
        m_uActual = 1;
        m_uNumEstadosRellenados = 1;
        m_bGestionSonidoInit = false;
        m_bGestionSonido = false;
        m_bControlDinamicoFrecuencia = false;
    }
    private void LiberaVars()
    {
    }
    private void Run_Inactivo()
    {
    }
    private void Run_Arrancando()
    {
        // Waits for the start clip to finish. It then switches straight to the ralenti loop at its
        // own pitch and to ST_RALENTI, and cancels any blend.
        bool bSonando;
        // The query must match how the clip was started, looped or one-shot, which
        // m_bSonidoPrimBuclado records.
        if (m_bSonidoPrimBuclado)
        {
            bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStatic(m_uIdFliMotorPrim);
        }
        else
        {
            bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStaticNoBuclado(m_uIdFliMotorPrim);
        }

        if (bSonando == false)
        {
            ParaSonidoMovimientoPrim();
            PonSonidoMovimientoPrim(m_uFliRalenti);
            PonEstadoInterno(TEstadoMovVehiculo.ST_RALENTI);
            // Ralenti plays at its own pitch, the same 1.0 that blends from idle start from.
            m_fFreqActual = 1.0f;
            m_bInterpolandoFreq = false;
        }
    }
    private void Run_Ralenti()
    {
        // Acts only during a blend down from a moving state. The moving loop is pitched toward the
        // target, and once it arrives the ralenti loop replaces it at 1.0. Without a blend the
        // ralenti loop plays untouched.
        if (m_bInterpolandoFreq)
        {
            // Steps the pitch; this may clear m_bInterpolandoFreq, which the next test reads.
            ActualizaFrecuencia();
            if (m_bInterpolandoFreq == false)
            {
                ParaSonidoMovimientoPrim();
                PonSonidoMovimientoPrim(m_uFliRalenti);
                m_fFreqActual = 1.0f;
            }

            // This also runs right after the swap, so the freshly started ralenti loop is set to
            // 1.0.
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqActual);
        }
    }
    private void Run_Moviendose()
    {
        // During a blend, the old loop is pitched toward m_fFreqFinal. When it arrives, the moving
        // loop starts and is held at m_fFreqMov. After that, if dynamic control is on, the pitch
        // follows the speed.
        if (m_bInterpolandoFreq)
        {
            ActualizaFrecuencia();
            if (m_bInterpolandoFreq == false)
            {
                ParaSonidoMovimientoPrim();
                PonSonidoMovimientoPrim(m_uFliMoviendose);

                // From here on, m_fFreqActual is the moving loop's base pitch, which the speed
                // formula below scales.
                m_fFreqActual = m_fFreqMov;
            }
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqActual);
        }
        else if (m_bControlDinamicoFrecuencia)
        {
            // Aumenta la frecuencia en funcion de la relacion entre la velocidad actual y la velocidad deseada
            float velDeseada = System.Math.Abs(m_pBicho.GetMotor().GetVel()) / System.Math.Abs(m_pBicho.GetMotor().GetVelDeseada());
            // The ratio computed above is capped at 1, so driving faster than desired never raises
            // the pitch above m_fFreqActual.
            if (velDeseada > 1.0f)
            {
                velDeseada = 1.0f;
            }

            // Worked example with base 1.2 and factor 1. At speed 8 of 10 the ratio is 0.8, the
            // percentage 0.2 and the pitch 1.2*0.8 = 0.96. At speed 5 of 10 the pitch would be
            // 0.6, below the floor of 1.2*0.75 = 0.9, so 0.9 is used.
            float percent = m_fFactorFreqDinamica * (1.0f - velDeseada);

            // m_fFreqActual itself is left unchanged, so every call scales from the same base.
            // Transitions copy m_fFreqDinamicaActual into it when a new blend starts.
            m_fFreqDinamicaActual = m_fFreqActual * (1.0f - percent);

            // The floor is 75 percent of the base pitch, using the VOL_SONIDOS constant.
            if (m_fFreqDinamicaActual < m_fFreqActual * VOL_SONIDOS)
            {
                m_fFreqDinamicaActual = m_fFreqActual * VOL_SONIDOS;
            }
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqDinamicaActual);
        }
    }
    private void Run_MoviendoseRapido()
    {
        // Same scheme as Run_Moviendose, with the fast loop and m_fFreqMovRap as the base pitch.
        if (m_bInterpolandoFreq)
        {
            ActualizaFrecuencia();
            if (m_bInterpolandoFreq == false)
            {
                ParaSonidoMovimientoPrim();
                PonSonidoMovimientoPrim(m_uFliMoviendoseRapido);

                m_fFreqActual = m_fFreqMovRap;
            }
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqActual);
        }
        else if(m_bControlDinamicoFrecuencia)
        {
            
            // Aumenta la frecuencia en funcion de la relacion entre la velocidad actual y la velocidad deseada
            float velDeseada = System.Math.Abs(m_pBicho.GetMotor().GetVel()) / System.Math.Abs(m_pBicho.GetMotor().GetVelDeseada());
            // Example: base 1.6, factor 2 and ratio 0.9 give a percentage of 0.2 and a pitch of
            // 1.28. That is above the floor of 1.6*0.75 = 1.2, so 1.28 is used.
            if (velDeseada > 1.0f)
            {
                velDeseada = 1.0f;
            }
            float percent = m_fFactorFreqDinamica * (1.0f - velDeseada);
            m_fFreqDinamicaActual = m_fFreqActual * (1.0f - percent);

            if (m_fFreqDinamicaActual < m_fFreqActual * VOL_SONIDOS)
            {
                m_fFreqDinamicaActual = m_fFreqActual * VOL_SONIDOS;
            }
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqDinamicaActual);
            
        }
    }
    private void Run_MoviendoseSuperRapido()
    {
        // Same scheme again, with the very fast loop and m_fFreqMovSRap as the base pitch.
        if (m_bInterpolandoFreq)
        {
            ActualizaFrecuencia();
            if (m_bInterpolandoFreq == false)
            {
                ParaSonidoMovimientoPrim();
                PonSonidoMovimientoPrim(m_uFliMoviendoseSRapido);

                m_fFreqActual = m_fFreqMovSRap;
            }
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqActual);
        }
        else if (m_bControlDinamicoFrecuencia)
        {
            
            // Aumenta la frecuencia en funcion de la relacion entre la velocidad actual y la velocidad deseada
            float velDeseada = System.Math.Abs(m_pBicho.GetMotor().GetVel()) / System.Math.Abs(m_pBicho.GetMotor().GetVelDeseada());
            // With factor 1, a stopped vehicle gives ratio 0 and percentage 1, so the pitch would
            // be 0; the floor turns that into 75 percent of the base.
            if (velDeseada > 1.0f)
            {
                velDeseada = 1.0f;
            }
            float percent = m_fFactorFreqDinamica * (1.0f - velDeseada);
            m_fFreqDinamicaActual = m_fFreqActual * (1.0f - percent);

            if (m_fFreqDinamicaActual < m_fFreqActual * VOL_SONIDOS)
            {
                m_fFreqDinamicaActual = m_fFreqActual * VOL_SONIDOS;
            }
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqDinamicaActual);
            
        }
    }
    /// <summary>
    /// Two phases. After leaving a moving state, the running loop first winds down toward its stop
    /// target, and when it arrives the stop clip plays once at 1.0. Then, with no blend, the method
    /// waits for the stop clip to end and goes to ST_INACTIVO. When coming from idle or from
    /// starting, the stop clip is already playing, so only the second phase applies.
    /// </summary>
    private void Run_Apagando()
    {
        if (m_bInterpolandoFreq)
        {
            ActualizaFrecuencia();
            if (m_bInterpolandoFreq == false)
            {
                ParaSonidoMovimientoPrim();
                PonSonidoMovimientoPrim(m_uFliApagando,false);

                m_fFreqActual = 1.0f;
            }
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqActual);
        }
        else
        {
            bool bSonando;

            if (m_bSonidoPrimBuclado)
            {
                bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStatic(m_uIdFliMotorPrim);
            }
            else
            {
                bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStaticNoBuclado(m_uIdFliMotorPrim);
            }
            if (bSonando == false)
            {
                // Recording ST_INACTIVO here does not go through SetEstadoMovimiento, so no other
                // sound is stopped.
                ParaSonidoMovimientoPrim();
                PonEstadoInterno(TEstadoMovVehiculo.ST_INACTIVO);
                m_bSonidoActivoMotor = false;
            }
        }
    }
    /// <summary>
    /// When the inflate clip ends, the boat becomes ST_RALENTI and no new sound is started; the
    /// Zodiac loader loads no ralenti loop.
    /// </summary>
    private void Run_Inflandose()
    {
        bool bSonando;

        if (m_bSonidoPrimBuclado)
        {
            bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStatic(m_uIdFliMotorPrim);
        }
        else
        {
            bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStaticNoBuclado(m_uIdFliMotorPrim);
        }

        if (bSonando == false)
        {
            ParaSonidoMovimientoPrim();
            PonEstadoInterno(TEstadoMovVehiculo.ST_RALENTI);
        }
    }
    /// <summary>
    /// When the deflate clip ends, the boat goes back to ST_INACTIVO. From there, a new
    /// ST_INFLANDOSE request plays the inflate clip again.
    /// </summary>
    private void Run_Desinflandose()
    {

        bool bSonando;

        if (m_bSonidoPrimBuclado)
        {
            bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStatic(m_uIdFliMotorPrim);
        }
        else
        {
            bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStaticNoBuclado(m_uIdFliMotorPrim);
        }

        if (bSonando == false)
        {
            ParaSonidoMovimientoPrim();
            PonEstadoInterno(TEstadoMovVehiculo.ST_INACTIVO);

        }
    }
    /// <summary>
    /// A puncture chains into deflation. When the puncture clip ends, the deflate clip starts as a
    /// one-shot and the state becomes ST_DESINFLANDOSE, which in turn ends in ST_INACTIVO.
    /// </summary>
    private void Run_Pinchandose()
    {
        bool bSonando;

        if (m_bSonidoPrimBuclado)
        {
            bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStatic(m_uIdFliMotorPrim);
        }
        else
        {
            bSonando = Globals.g_pMundo.GetpSonidosFisicos().SonandoStaticNoBuclado(m_uIdFliMotorPrim);
        }

        if (bSonando == false)
        {
            ParaSonidoMovimientoPrim();
            PonSonidoMovimientoPrim(m_uFliDesinflandose,false);
            PonEstadoInterno(TEstadoMovVehiculo.ST_DESINFLANDOSE);

        }
    }
    private void Run_GirandoTorreta()
    {
    }
    private void Run_InclinaCanion()
    {
    }
                                                              
    /// <summary>
    /// The Zodiac takes the requested state directly and plays the inflate clip when ST_INFLANDOSE
    /// is asked for. Every other type plays the start clip and records ST_ARRANCANDO with pitch 1.0
    /// and no blend, whatever was requested. SetEstadoMovimiento then records the requested state
    /// on top.
    /// </summary>
    private void SetEstadoSiInactivo(TEstadoMovVehiculo Estado)
    {
        if (GetTipoVehiculo() == TTipoVehiculo.TV_ZODIAC)
        {
            if (Estado == TEstadoMovVehiculo.ST_INFLANDOSE)
            {
                PonSonidoMovimientoPrim(m_uFliInflandose, false);
            }
            PonEstadoInterno(Estado);
            m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_INACTIVO;
        }
        else
        {
            PonSonidoMovimientoPrim(m_uFliArrancar,false);
            PonEstadoInterno(TEstadoMovVehiculo.ST_ARRANCANDO);
            m_fFreqActual = 1.0f;
            m_bInterpolandoFreq = false;
        }


    }
    /// <summary>
    /// The start clip is cut first. Toward ST_APAGANDO the stop clip plays; toward a moving state
    /// the ralenti loop starts and blends up. Other targets, such as ST_RALENTI, get only the cut.
    /// </summary>
    private void SetEstadoSiArrancando(TEstadoMovVehiculo Estado)
    {
        ParaSonidoMovimientoPrim();
        switch (Estado)
        {
            case TEstadoMovVehiculo.ST_APAGANDO:
                PasaDeArrancandoAApagando();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE:
                PasaDeArrancandoAMoviendose();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO:
                PasaDeArrancandoAMoviendoseRapido();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO:
                PasaDeArrancandoAMoviendoseSRapido();
                break;
        }
        PonEstadoInterno(Estado);
    }
    /// <summary>
    /// The origin is marked after the transition has run, so a reversal during the blend heads back
    /// to 1.0.
    /// </summary>
    private void SetEstadoSiRalenti(TEstadoMovVehiculo Estado)
    {
        switch (Estado)
        {
            case TEstadoMovVehiculo.ST_APAGANDO:
                PasaDeRalentiAApagando();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE:
                PasaDeRalentiAMoviendose();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO:
                PasaDeRalentiAMoviendoseRapido();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO:
                PasaDeRalentiAMoviendoseSRapido();
                break;
            case TEstadoMovVehiculo.ST_PINCHANDOSE:
                PasaDeRalentiAPinchandose();
                break;
            case TEstadoMovVehiculo.ST_DESINFLANDOSE:
                PasaDeRalentiADesinflandose();
                break;

        }
        m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
        PonEstadoInterno(Estado);
    }
    /// <summary>
    /// Only a restart changes the sound: the stop clip is cut and the start clip plays. Any other
    /// accepted request from ST_APAGANDO leaves the stop clip playing while SetEstadoMovimiento
    /// records the new state.
    /// </summary>
    private void SetEstadoSiApagando(TEstadoMovVehiculo Estado)
    {
        if (Estado == TEstadoMovVehiculo.ST_ARRANCANDO)
        {
            ParaSonidoMovimientoPrim();
            PonSonidoMovimientoPrim(m_uFliArrancar,false);
            PonEstadoInterno(TEstadoMovVehiculo.ST_ARRANCANDO);
            m_fFreqActual = 1.0f;
            m_bInterpolandoFreq = false;
        }
    }
    /// <summary>
    /// Requests for ST_INFLANDOSE or ST_ARRANCANDO find no case here. ST_ARRANCANDO never reaches
    /// this method, because SetEstadoMovimiento rejects it from a moving state.
    /// </summary>
    private void SetEstadoSiMoviendose(TEstadoMovVehiculo Estado)
    {
        switch (Estado)
        {
            case TEstadoMovVehiculo.ST_APAGANDO:
                PasaDeMoviendoseAApagando();
                break;
            case TEstadoMovVehiculo.ST_RALENTI:
                PasaDeMoviendoseARalenti();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO:
                PasaDeMoviendoseAMoviendoseRapido();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO:
                PasaDeMoviendoseAMoviendoseSRapido();
                break;
            case TEstadoMovVehiculo.ST_DESINFLANDOSE:
                PasaDeMoviendoseADesinflandose();
                break;
            case TEstadoMovVehiculo.ST_PINCHANDOSE:
                PasaDeMoviendoseAPinchandose();
                break;
        }
        PonEstadoInterno(Estado);

    }
    /// <summary>
    /// Handles the same targets as from ST_MOVIENDOSE; here ST_MOVIENDOSE itself is reached by
    /// blending the pitch down.
    /// </summary>
    private void SetEstadoSiMoviendoseRapido(TEstadoMovVehiculo Estado)
    {
        switch (Estado)
        {
            case TEstadoMovVehiculo.ST_APAGANDO:
                PasaDeMoviendoseRapidoAApagado();
                break;
            case TEstadoMovVehiculo.ST_RALENTI:
                PasaDeMoviendoseRapidoARalenti();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE:
                PasaDeMoviendoseRapidoAMoviendose();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO:
                PasaDeMoviendoseRapidoAMoviendoseSRapido();
                break;
            case TEstadoMovVehiculo.ST_DESINFLANDOSE:
                PasaDeMoviendoseRapidoADesinflandose();
                break;
            case TEstadoMovVehiculo.ST_PINCHANDOSE:
                PasaDeMoviendoseRapidoAPinchandose();
                break;
        }
        PonEstadoInterno(Estado);

    }
    /// <summary>
    /// Handles the very fast state in the same way as the fast one.
    /// </summary>
    private void SetEstadoSiMoviendoseSRapido(TEstadoMovVehiculo Estado)
    {
        switch (Estado)
        {
            case TEstadoMovVehiculo.ST_APAGANDO:
                PasaDeMoviendoseSRapidoAApagado();
                break;
            case TEstadoMovVehiculo.ST_RALENTI:
                PasaDeMoviendoseSRapidoARalenti();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE:
                PasaDeMoviendoseSRapidoAMoviendose();
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO:
                PasaDeMoviendoseSRapidoAMoviendoseRapido();
                break;
            case TEstadoMovVehiculo.ST_DESINFLANDOSE:
                PasaDeMoviendoseSRapidoADesinflandose();
                break;
            case TEstadoMovVehiculo.ST_PINCHANDOSE:
                PasaDeMoviendoseSRapidoAPinchandose();
                break;
        }
        PonEstadoInterno(Estado);
    }
    /// <summary>
    /// The inflate clip is cut whatever the target; only deflating and puncturing start a new clip.
    /// </summary>
    private void SetEstadoSiInflandose(TEstadoMovVehiculo Estado)
    {
        ParaSonidoMovimientoPrim();
        switch (Estado)
        {
            case TEstadoMovVehiculo.ST_DESINFLANDOSE:
                PasaDeInflandoseADesinflandose();
                break;
            case TEstadoMovVehiculo.ST_PINCHANDOSE:
                PasaDeInflandoseAPinchandose();
                break;
        }
        PonEstadoInterno(Estado);
    }
    /// <summary>
    /// Leaves the deflate clip playing; SetEstadoMovimiento still records the requested state.
    /// </summary>
    private void SetEstadoSiDesinflandose(TEstadoMovVehiculo Estado)
    {
    }
    /// <summary>
    /// Leaves the puncture clip playing; SetEstadoMovimiento still records the requested state.
    /// </summary>
    private void SetEstadoSiPinchandose(TEstadoMovVehiculo Estado)
    {
    }

    /// <summary>
    /// The start clip was already cut by SetEstadoSiArrancando. The stop clip plays as a one-shot
    /// and turret and cannon are silenced.
    /// </summary>
    private void PasaDeArrancandoAApagando()
    {
        PonSonidoMovimientoPrim(m_uFliApagando,false);
        if (EstaActivado(TEstadoExtra.STX_GIRATORRETA))
        {
            ClearEstadoExtraGiraTorreta();
        }
        if (EstaActivado(TEstadoExtra.STX_INCLINACANION))
        {
            ClearEstadoExtraInclinaTorreta();
        }
        // Any blend armed earlier is cancelled, so Run_Apagando goes straight to waiting for the
        // stop clip.
        m_bInterpolandoFreq = false;
    }
    /// <summary>
    /// Starts the ralenti loop and blends it up toward m_fFreqFinalRalAMov; Run_Moviendose swaps in
    /// the moving loop when the target is reached. The state is recorded here and again by the
    /// callers, and the equality check in PonEstadoInterno turns that into one entry.
    /// </summary>
    private void PasaDeArrancandoAMoviendose()
    {
        PonSonidoMovimientoPrim(m_uFliRalenti);
        PonEstadoInterno(TEstadoMovVehiculo.ST_MOVIENDOSE);

        // The blend starts from the m_fFreqActual of 1.0 that SetEstadoSiInactivo,
        // SetEstadoSiApagando or Run_Arrancando left when entering ST_ARRANCANDO.
        m_bInterpolandoFreq = true;
        m_fFreqFinal = m_fFreqFinalRalAMov;
        m_fVelFreq = m_fVelRalAMov;
        // Marks the climb as starting from idle, for any reversal that arrives before it ends.
        m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
    }
    /// <summary>
    /// Like the moving case, but it sets the blend start to 1.0 explicitly and aims at
    /// m_fFreqFinalRalAMovRap.
    /// </summary>
    private void PasaDeArrancandoAMoviendoseRapido()
    {
        PonSonidoMovimientoPrim(m_uFliRalenti);
        PonEstadoInterno(TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO);

        m_bInterpolandoFreq = true;
        m_fFreqActual = 1.0f;
        m_fFreqFinal = m_fFreqFinalRalAMovRap;
        m_fVelFreq = m_fVelRalAMovRap;
        m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
    }
    /// <summary>
    /// The very fast case, with its own target m_fFreqFinalRalAMovSRap and step m_fVelRalAMovSRap.
    /// </summary>
    private void PasaDeArrancandoAMoviendoseSRapido()
    {
        PonSonidoMovimientoPrim(m_uFliRalenti);
        PonEstadoInterno(TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO);

        m_bInterpolandoFreq = true;
        m_fFreqActual = 1.0f;
        m_fFreqFinal = m_fFreqFinalRalAMovSRap;
        m_fVelFreq = m_fVelRalAMovSRap;
        m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
    }
    /// <summary>
    /// Blends run only with SONIDO set and SONIDO_INIT unset. From a steady ralenti, the loop is
    /// pitched from its current value toward m_fFreqFinalRalAMov. If a blend is already under way,
    /// such as a wind-down from moving, it is turned back toward m_fFreqMov from wherever the pitch
    /// is.
    /// </summary>
    private void PasaDeRalentiAMoviendose()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                m_fFreqFinal = m_fFreqMov;

                // The direction follows the current pitch. At 1.4 with an m_fFreqMov of 1.2 the
                // step is negative and the blend descends to 1.2; at 1.0 it ascends.
                if (m_fFreqActual > m_fFreqFinal)
                {
                    m_fVelFreq = -m_fVelMovMovRap;
                }
                else
                {
                    m_fVelFreq = m_fVelMovMovRap;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqFinalRalAMov;
                m_fVelFreq = m_fVelRalAMov;
            }
            // Set in both branches, so Run_Moviendose now steps the still-playing old loop on each
            // call.
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// Cuts the ralenti loop and plays the stop clip at once, with no blend, so Run_Apagando only
    /// waits for the clip to finish. Turret and cannon are silenced.
    /// </summary>
    private void PasaDeRalentiAApagando()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliApagando, false);
        if (EstaActivado(TEstadoExtra.STX_GIRATORRETA))
        {
            ClearEstadoExtraGiraTorreta();
        }
        if (EstaActivado(TEstadoExtra.STX_INCLINACANION))
        {
            ClearEstadoExtraInclinaTorreta();
        }
        m_bInterpolandoFreq = false;
    }
    /// <summary>
    /// The fast version of PasaDeRalentiAMoviendose; a blend already running is redirected to
    /// m_fFreqMovRap.
    /// </summary>
    private void PasaDeRalentiAMoviendoseRapido()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                m_fFreqFinal = m_fFreqMovRap;

                if (m_fFreqActual > m_fFreqFinal)
                {
                    m_fVelFreq = -m_fVelMovMovRap;
                }
                else
                {
                    m_fVelFreq = m_fVelMovMovRap;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqFinalRalAMovRap;
                m_fVelFreq = m_fVelRalAMovRap;
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// The very fast version; a blend already running is redirected to m_fFreqMovSRap with the step
    /// m_fVelMovMovSRap.
    /// </summary>
    private void PasaDeRalentiAMoviendoseSRapido()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                m_fFreqFinal = m_fFreqMovSRap;

                if (m_fFreqActual > m_fFreqFinal)
                {
                    m_fVelFreq = -m_fVelMovMovSRap;
                }
                else
                {
                    m_fVelFreq = m_fVelMovMovSRap;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqFinalRalAMovSRap;
                m_fVelFreq = m_fVelRalAMovSRap;
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// From a steady moving loop, the pitch winds down toward m_fFreqFinalMovARal, starting from
    /// the speed-adjusted pitch when dynamic control is on. During a blend, the origin decides the
    /// reversal: a climb from idle goes back to 1.0, and a descent from the fast state heads for
    /// m_fFreqFinalMovRapARal. For any other origin, the current target and step are kept.
    /// </summary>
    private void PasaDeMoviendoseARalenti()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                // Example: an idle car asked to move starts a climb from 1.0 with origin
                // ST_RALENTI. Asking for idle again mid-climb sets target 1.0 and step
                // -m_fVelRalAMov, so the ralenti loop, still playing, falls back to its own pitch.
                switch (m_eEstadoMovDelQueVengo)
                {
                    case TEstadoMovVehiculo.ST_RALENTI:
                        {
                            m_fFreqFinal = 1.0f;
                            m_fVelFreq = -m_fVelRalAMov;

                            m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                        }
                        break;
                    case TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO:
                        {
                            m_fFreqFinal = m_fFreqFinalMovRapARal;
                            m_fVelFreq = -m_fVelMovRapARal;

                            m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                        }
                        break;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqFinalMovARal;
                m_fVelFreq = -m_fVelMovARal;

                // Recorded so that a request arriving during this wind-down knows it started from
                // the moving state.
                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE;
                if (m_bControlDinamicoFrecuencia)
                {
                    // Starts the wind-down from the pitch being heard; otherwise the first step
                    // would start from the base pitch.
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// Not gated by the sound flags. Turret and cannon are cleared and the moving loop winds down
    /// toward m_fFreqFinalMovAApagando.
    /// </summary>
    private void PasaDeMoviendoseAApagando()
    {
        if (EstaActivado(TEstadoExtra.STX_GIRATORRETA))
        {
            ClearEstadoExtraGiraTorreta();
        }
        if (EstaActivado(TEstadoExtra.STX_INCLINACANION))
        {
            ClearEstadoExtraInclinaTorreta();
        }
        m_fFreqFinal = m_fFreqFinalMovAApagando;
        m_fVelFreq = -m_fVelMovAApagando;
        if (m_bControlDinamicoFrecuencia)
        {
            m_fFreqActual = m_fFreqDinamicaActual;
        }
        // Run_Apagando now steps the moving loop down and then plays the stop clip.
        m_bInterpolandoFreq = true;
    }
    /// <summary>
    /// From a steady moving loop, the pitch rises toward m_fFreqMovRap, and when it arrives
    /// Run_MoviendoseRapido swaps in the fast loop. During a blend, only a climb from idle is
    /// redirected, toward m_fFreqFinalRalAMovRap, with the sign taken from the current pitch; other
    /// origins keep their target.
    /// </summary>
    private void PasaDeMoviendoseAMoviendoseRapido()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                TEstadoMovVehiculo estado = m_eEstadoMovDelQueVengo;

                if (estado == TEstadoMovVehiculo.ST_RALENTI)
                {
                    m_fFreqFinal = m_fFreqFinalRalAMovRap;

                    if (m_fFreqActual > m_fFreqFinal)
                    {
                        m_fVelFreq = -m_fVelRalAMovRap;
                    }
                    else
                    {
                        m_fVelFreq = m_fVelRalAMovRap;
                    }

                    m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqMovRap;
                m_fVelFreq = m_fVelMovMovRap;

                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE;
                if (m_bControlDinamicoFrecuencia)
                {
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// The very fast version, aiming at m_fFreqMovSRap with the step m_fVelMovMovSRap.
    /// </summary>
    private void PasaDeMoviendoseAMoviendoseSRapido()
    {
        if (m_bGestionSonido && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                TEstadoMovVehiculo estado = m_eEstadoMovDelQueVengo;

                if (estado == TEstadoMovVehiculo.ST_RALENTI)
                {
                    m_fFreqFinal = m_fFreqFinalRalAMovSRap;
                    if (m_fFreqActual > m_fFreqFinal)
                    {
                        m_fVelFreq = -m_fVelRalAMovSRap;
                    }
                    else
                    {
                        m_fVelFreq = m_fVelRalAMovSRap;
                    }
                    m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqMovSRap;
                m_fVelFreq = m_fVelMovMovSRap;

                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE;
                if (m_bControlDinamicoFrecuencia)
                {
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// Stop transition from the fast state: the extras are cleared and the fast loop winds down
    /// toward m_fFreqFinalMovRapAApagando.
    /// </summary>
    private void PasaDeMoviendoseRapidoAApagado()
    {
        if (EstaActivado(TEstadoExtra.STX_GIRATORRETA))
        {
            ClearEstadoExtraGiraTorreta();
        }
        if (EstaActivado(TEstadoExtra.STX_INCLINACANION))
        {
            ClearEstadoExtraInclinaTorreta();
        }
        m_fFreqFinal = m_fFreqFinalMovRapAApagando;
        m_fVelFreq = -m_fVelMovRapAApagando;
        if (m_bControlDinamicoFrecuencia)
        {
            m_fFreqActual = m_fFreqDinamicaActual;
        }
        m_bInterpolandoFreq = true;
    }
    /// <summary>
    /// The steady case winds the fast loop down toward m_fFreqFinalMovRapARal and records
    /// ST_MOVIENDOSE_RAPIDO as the origin. During a blend, a climb from idle returns to 1.0, and a
    /// blend from the moving state heads for m_fFreqFinalMovARal.
    /// </summary>
    private void PasaDeMoviendoseRapidoARalenti()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                switch (m_eEstadoMovDelQueVengo)
                {
                    case TEstadoMovVehiculo.ST_RALENTI:
                        {
                            m_fFreqFinal = 1.0f;
                            m_fVelFreq = -m_fVelRalAMovRap;

                            m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                        }
                        break;
                    case TEstadoMovVehiculo.ST_MOVIENDOSE:
                        {
                            m_fFreqFinal = m_fFreqFinalMovARal;
                            m_fVelFreq = -m_fVelMovARal;

                            m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE;
                        }
                        break;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqFinalMovRapARal;
                m_fVelFreq = -m_fVelMovRapARal;

                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;

                if (m_bControlDinamicoFrecuencia)
                {
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }

            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// The steady case lowers the pitch toward m_fFreqMov, and Run_Moviendose then swaps in the
    /// moving loop. During a blend, a climb from idle is redirected toward m_fFreqFinalRalAMov.
    /// </summary>
    private void PasaDeMoviendoseRapidoAMoviendose()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                TEstadoMovVehiculo estado = m_eEstadoMovDelQueVengo;

                if (estado == TEstadoMovVehiculo.ST_RALENTI)
                {
                    m_fFreqFinal = m_fFreqFinalRalAMov;

                    if (m_fFreqActual > m_fFreqFinal)
                    {
                        m_fVelFreq = -m_fVelRalAMovRap;
                    }
                    else
                    {
                        m_fVelFreq = m_fVelRalAMovRap;
                    }

                    m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqMov;
                // The step is negative, so the blend ends only once the pitch falls below
                // m_fFreqMov. A start already below it ends the blend on the first call, which
                // snaps the pitch to m_fFreqMov.
                m_fVelFreq = -m_fVelMovMovRap;

                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                if (m_bControlDinamicoFrecuencia)
                {
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// The steady case raises the fast loop toward m_fFreqMovSRap using the step
    /// m_fVelMovRapMovSRap.
    /// </summary>
    private void PasaDeMoviendoseRapidoAMoviendoseSRapido()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                TEstadoMovVehiculo estado = m_eEstadoMovDelQueVengo;

                if (estado == TEstadoMovVehiculo.ST_RALENTI)
                {
                    m_fFreqFinal = m_fFreqFinalRalAMovSRap;

                    if (m_fFreqActual > m_fFreqFinal)
                    {
                        m_fVelFreq = -m_fVelRalAMovSRap;
                    }
                    else
                    {
                        m_fVelFreq = m_fVelRalAMovSRap;
                    }

                    m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqMovSRap;

                m_fVelFreq = m_fVelMovRapMovSRap;

                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                if (m_bControlDinamicoFrecuencia)
                {
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// Stop transition from the very fast state: the extras are cleared and the loop winds down
    /// toward m_fFreqFinalMovSRapAApagando.
    /// </summary>
    private void PasaDeMoviendoseSRapidoAApagado()
    {

        if (EstaActivado(TEstadoExtra.STX_GIRATORRETA))
        {
            ClearEstadoExtraGiraTorreta();
        }
        if (EstaActivado(TEstadoExtra.STX_INCLINACANION))
        {
            ClearEstadoExtraInclinaTorreta();
        }
        m_fFreqFinal = m_fFreqFinalMovSRapAApagando;
        m_fVelFreq = -m_fVelMovSRapAApagando;
        if (m_bControlDinamicoFrecuencia)
        {
            m_fFreqActual = m_fFreqDinamicaActual;
        }
        m_bInterpolandoFreq = true;
    }
    /// <summary>
    /// The steady case winds the very fast loop down toward m_fFreqFinalMovSRapARal. During a
    /// blend, a climb from idle returns to 1.0, and a blend from the moving state also heads for
    /// m_fFreqFinalMovSRapARal.
    /// </summary>
    private void PasaDeMoviendoseSRapidoARalenti()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                switch (m_eEstadoMovDelQueVengo)
                {
                    case TEstadoMovVehiculo.ST_RALENTI:
                        m_fFreqFinal = 1.0f;
                        m_fVelFreq = -m_fVelRalAMovSRap;

                        m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                        break;
                    case TEstadoMovVehiculo.ST_MOVIENDOSE:
                        m_fFreqFinal = m_fFreqFinalMovSRapARal;
                        m_fVelFreq = -m_fVelMovSRapARal;

                        m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE;
                        break;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqFinalMovSRapARal;
                m_fVelFreq = -m_fVelMovSRapARal;

                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                if (m_bControlDinamicoFrecuencia)
                {
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// The steady case lowers the pitch toward m_fFreqMov with the step -m_fVelMovMovSRap. During a
    /// blend, a climb from idle is redirected toward m_fFreqFinalRalAMov.
    /// </summary>
    private void PasaDeMoviendoseSRapidoAMoviendose()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                TEstadoMovVehiculo estado = m_eEstadoMovDelQueVengo;

                if (estado == TEstadoMovVehiculo.ST_RALENTI)
                {
                    m_fFreqFinal = m_fFreqFinalRalAMov;

                    if (m_fFreqActual > m_fFreqFinal)
                    {
                        m_fVelFreq = -m_fVelRalAMovSRap;
                    }
                    else
                    {
                        m_fVelFreq = m_fVelRalAMovSRap;
                    }

                    m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqMov;
                m_fVelFreq = -m_fVelMovMovSRap;

                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                if (m_bControlDinamicoFrecuencia)
                {
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// The steady case lowers the pitch toward m_fFreqMovRap with the step -m_fVelMovRapMovSRap.
    /// </summary>
    private void PasaDeMoviendoseSRapidoAMoviendoseRapido()
    {
        if ((m_bGestionSonido) && (m_bGestionSonidoInit == false))
        {
            if (m_bInterpolandoFreq)
            {
                TEstadoMovVehiculo estado = m_eEstadoMovDelQueVengo;

                if (estado == TEstadoMovVehiculo.ST_RALENTI)
                {
                    m_fFreqFinal = m_fFreqFinalRalAMovRap;

                    if (m_fFreqActual > m_fFreqFinal)
                    {
                        m_fVelFreq = -m_fVelRalAMovRap;
                    }
                    else
                    {
                        m_fVelFreq = m_fVelRalAMovRap;
                    }

                    m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_RALENTI;
                }
            }
            else
            {
                m_fFreqFinal = m_fFreqMovRap;
                m_fVelFreq = -m_fVelMovRapMovSRap;

                m_eEstadoMovDelQueVengo = TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO;
                if (m_bControlDinamicoFrecuencia)
                {
                    m_fFreqActual = m_fFreqDinamicaActual;
                }
            }
            m_bInterpolandoFreq = true;
        }
    }
    /// <summary>
    /// The Zodiac goes from idle straight to the one-shot, with no blend; the idle loop is stopped
    /// first.
    /// </summary>
    private void PasaDeRalentiAPinchandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliPinchandose, false);
    }
    private void PasaDeRalentiADesinflandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliDesinflandose, false);
    }
    private void PasaDeMoviendoseADesinflandose()
    {
        // The engine loop is stopped first, in every moving state, before the deflate or
        // puncture one-shot starts.
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliDesinflandose, false);
    }
    private void PasaDeMoviendoseAPinchandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliPinchandose, false);
    }
    private void PasaDeMoviendoseRapidoADesinflandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliDesinflandose, false);
    }
    private void PasaDeMoviendoseRapidoAPinchandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliPinchandose, false);
    }
    private void PasaDeMoviendoseSRapidoADesinflandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliDesinflandose, false);
    }
    private void PasaDeMoviendoseSRapidoAPinchandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliPinchandose, false);
    }
    /// <summary>
    /// SetEstadoSiInflandose has already stopped the inflate clip, so this stop finds both
    /// references cleared; the deflate clip then plays once.
    /// </summary>
    private void PasaDeInflandoseADesinflandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliDesinflandose, false);
    }
    private void PasaDeInflandoseAPinchandose()
    {
        ParaSonidoMovimientoPrim();
        PonSonidoMovimientoPrim(m_uFliPinchandose, false);
    }

    /// <summary>
    /// Sets the turret bit and starts its loop, together with the logical sound if none is playing.
    /// A second call while the bit is set does nothing, so the loop is never started twice. The bit
    /// is set even when sound is off; the loop starts only under SONIDO.
    /// </summary>
    private void SetEstadoExtraGiraTorreta()
    {
        // The flag enum is widened to uint for the bit operation and cast back afterwards.
        uint EstadoExtra = (uint)m_eFlagsEstadoExtra;
        if (!EstaActivado(TEstadoExtra.STX_GIRATORRETA))
        {
            if ((m_eFlagsEstadoExtra & TEstadoExtra.STX_GIRATORRETA) != 0)
            {
                ParaSonidoTorreta();
            }
            EstadoExtra |= (uint)TEstadoExtra.STX_GIRATORRETA;
            m_eFlagsEstadoExtra = (TEstadoExtra)EstadoExtra;
            PonSonidoTorreta(true);
        }
    }
    /// <summary>
    /// The cannon counterpart: sets STX_INCLINACANION and starts the tilt loop with the logical
    /// sound, once per set.
    /// </summary>
    private void SetEstadoExtraInclinaCanion()
    {
        uint EstadoExtra = (uint)m_eFlagsEstadoExtra;
        if (!EstaActivado(TEstadoExtra.STX_INCLINACANION))
        {
            if ((m_eFlagsEstadoExtra & TEstadoExtra.STX_INCLINACANION) != 0)
            {
                ParaSonidoCanion();
            }
            EstadoExtra |= (uint)TEstadoExtra.STX_INCLINACANION;
            m_eFlagsEstadoExtra = (TEstadoExtra)EstadoExtra;
            PonSonidoCanion(true);
        }
    }
    /// <summary>
    /// Skid has no logical sound. Its loop plays at engine volume and is stopped only through
    /// ClearEstadoExtra.
    /// </summary>
    private void SetEstadoExtraDerrapando()
    {
        uint EstadoExtra = (uint)m_eFlagsEstadoExtra;
        if (!EstaActivado(TEstadoExtra.STX_DERRAPANDO))
        {
            EstadoExtra |= (uint)TEstadoExtra.STX_DERRAPANDO;
            m_eFlagsEstadoExtra = (TEstadoExtra)EstadoExtra;
            PonSonidoDerrapando();
        }
    }
    /// <summary>
    /// Clears the bit and stops the turret loop; the shared logical sound is released only if the
    /// engine and the cannon are both silent.
    /// </summary>
    private void ClearEstadoExtraGiraTorreta()
    {
        uint EstadoExtra = (uint)m_eFlagsEstadoExtra;
        uint clear = (uint)TEstadoExtra.STX_GIRATORRETA;
        if (EstaActivado(TEstadoExtra.STX_GIRATORRETA))
        {
            EstadoExtra &= ~clear;
            m_eFlagsEstadoExtra = (TEstadoExtra)EstadoExtra;
            ParaSonidoTorreta();
        }
    }
    private void ClearEstadoExtraDerrapando()
    {
        uint EstadoExtra = (uint)m_eFlagsEstadoExtra;
        uint clear = (uint)TEstadoExtra.STX_DERRAPANDO;
        if (EstaActivado(TEstadoExtra.STX_DERRAPANDO))
        {
            EstadoExtra &= ~clear;
            m_eFlagsEstadoExtra = (TEstadoExtra)EstadoExtra;
            ParaSonidoDerrapando();
        }
    }
    /// <summary>
    /// Clears STX_INCLINACANION and stops the cannon loop, releasing the logical sound only if the
    /// engine and the turret are silent.
    /// </summary>
    private void ClearEstadoExtraInclinaTorreta()
    {
        uint EstadoExtra = (uint)m_eFlagsEstadoExtra;
        uint clear = (uint)TEstadoExtra.STX_INCLINACANION;
        if (EstaActivado(TEstadoExtra.STX_INCLINACANION))
        {
            EstadoExtra &= ~clear;
            m_eFlagsEstadoExtra = (TEstadoExtra)EstadoExtra;
            ParaSonidoCanion();
        }
    }

    /// <summary>
    /// Starts the primary sound: a looped clip by default, or a one-shot when bFisicoBuclado is
    /// false. The logical sound starts in every case and replaces the stored reference. The
    /// physical clip plays under SONIDO, or under SONIDO_INIT alone when it is one of the control
    /// clips.
    /// </summary>
    private void PonSonidoMovimientoPrim(uint uFli, bool bFisicoBuclado = true)
    {
        // Control clips are matched by id. Example: with only SONIDO_INIT, m_uFliArrancar plays
        // but m_uFliRalenti does not, and m_uIdFliMotorPrim stays unchanged.
        bool control = (uFli == m_uFliArrancar || uFli == m_uFliApagando || uFli == m_uFliInflandose || uFli == m_uFliDesinflandose || uFli == m_uFliPinchandose);
        
        // Al emisor de sonido se le pasa el contexto
        m_pSonLog = PrimSonidos.PlaySonidoLogicoBuclado(m_uFliLogico, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);

        if(m_bGestionSonido || (m_bGestionSonidoInit && control))
        {
            if (bFisicoBuclado)
            {
                m_uIdFliMotorPrim = PrimSonidos.PlaySonidoFisicoBucladoPos(uFli, m_pBicho.GetPos(), m_pBicho.m_nEscenario,VOL_SONIDOS);
            }
            else
            {
                // Cuando no sea buclada quizas se pueda llamar al metodo de SONIDOS_FISICOS PlaySonidoInMiembro para que de la sensacion de que sale del centro del propio vehiculo
                m_uIdFliMotorPrim = PrimSonidos.PlaySonidoFisicoPos(uFli, m_pBicho.GetPos(), m_pBicho.m_nEscenario, m_pBicho.GetToken(), VOL_SONIDOS);
            }
            // Stored so that the stop and the playing queries use the looped or one-shot calls
            // that match.
            m_bSonidoPrimBuclado = bFisicoBuclado;
            m_bSonidoActivoMotor = true;

            // During a blend, the new clip starts at the current blend pitch instead of its own,
            // so swapping loops causes no jump.
            if (m_bInterpolandoFreq && m_uIdFliMotorPrim != 0)
            {
                PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqActual);
            }
        }
    }
    /// <summary>
    /// Always releases the logical sound, even if turret or cannon are active, and stops the clip
    /// with the call that matches how it was started. A second call finds nothing to stop, because
    /// both references are cleared.
    /// </summary>
    private void ParaSonidoMovimientoPrim()
    {
        if (m_pSonLog != null)
        {
            PrimSonidos.StopSonidoLogicoBuclado(m_pSonLog);
            m_pSonLog = null;
        }
        if (m_uIdFliMotorPrim != 0)
        {
            if (m_bSonidoPrimBuclado)
            {
                PrimSonidos.StopSonidoFisicoBuclado(m_uIdFliMotorPrim);
            }
            else
            {
                PrimSonidos.StopSonidoFisico(m_uIdFliMotorPrim);
            }
            m_uIdFliMotorPrim = 0;
        }
        m_bSonidoActivoMotor = false;
    }
    // Método que poner la frecuencia incial aquí
    private void PonSonidoMovimientoSec(uint uFli, float fVol)
    {
        m_uIdFliMotorPrim = PrimSonidos.PlaySonidoFisicoBucladoPos(uFli, m_pBicho.GetPos(), m_pBicho.m_nEscenario, VOL_SONIDOS);
        m_bSonidoPrimBuclado = true;
        m_bSonidoActivoMotor = true;
        if (m_bInterpolandoFreq && m_uIdFliMotorPrim != 0)
        {
            PrimSonidos.SetFrecuenciaSonidoFisico(m_uIdFliMotorPrim, m_fFreqActual);
        }
    }
    private void ParaSonidoMovimientoSec()
    {
        if (m_uIdFliMotorSec != 0)
        {
            PrimSonidos.StopSonidoFisicoBuclado(m_uIdFliMotorSec);
            m_uIdFliMotorSec = 0;
        }
    }
    /// <summary>
    /// Under SONIDO, starts the turret loop at 0.375 and, when asked, the shared logical sound if
    /// none exists yet. Without SONIDO nothing starts and the activity flag stays false.
    /// </summary>
    private void PonSonidoTorreta(bool bSonidoLogico)
    {
        if (m_bGestionSonido)
        {
            if (bSonidoLogico && (m_pSonLog == null))
            {
                m_pSonLog = PrimSonidos.PlaySonidoLogicoBuclado(m_uFliLogico, m_pBicho.GetPos(),m_pBicho.GetSector(), m_pBicho);
            }
            m_uIdFliTorreta = PrimSonidos.PlaySonidoFisicoBucladoPos(m_uFliGiraTorre, m_pBicho.GetPos(), m_pBicho.m_nEscenario, 0.375f);
            m_bSonidoActivoTorreta = true;
        }
    }
    /// <summary>
    /// The logical sound is kept while the engine or the cannon still uses it; the turret loop is
    /// stopped and its id zeroed either way.
    /// </summary>
    private void ParaSonidoTorreta()
    {
        if (m_pSonLog != null)
        {
            if (m_bSonidoActivoMotor == false && m_bSonidoActivoCanion == false)
            {
                PrimSonidos.StopSonidoLogicoBuclado(m_pSonLog);
                m_pSonLog = null;
            }
        }
        if (m_uIdFliTorreta != 0)
        {
            PrimSonidos.StopSonidoFisicoBuclado(m_uIdFliTorreta);
            m_uIdFliTorreta = 0;
        }
        m_bSonidoActivoTorreta = false;
    }
    /// <summary>
    /// Under SONIDO, starts the skid loop at engine volume. Unlike turret and cannon, it sets no
    /// activity flag and no logical sound.
    /// </summary>
    private void PonSonidoDerrapando()
    {
        if (m_bGestionSonido)
        {
            m_uIdFliDerrapando = PrimSonidos.PlaySonidoFisicoBucladoPos(m_uFliDerrapando, m_pBicho.GetpPos(), m_pBicho.m_nEscenario, VOL_SONIDOS);
        }
    }
    private void ParaSonidoDerrapando()
    {
        if (m_uIdFliDerrapando != 0)
        {
            PrimSonidos.StopSonidoFisicoBuclado(m_uIdFliDerrapando);
            m_uIdFliDerrapando = 0;
        }
    }
    /// <summary>
    /// The cannon counterpart of PonSonidoTorreta, using the cannon tilt clip.
    /// </summary>
    private void PonSonidoCanion(bool bSonidoLogico)
    {
        if (m_bGestionSonido)
        {
            if (bSonidoLogico && (m_pSonLog == null))
            {
                m_pSonLog = PrimSonidos.PlaySonidoLogicoBuclado(m_uFliLogico, m_pBicho.GetPos(), m_pBicho.GetSector(), m_pBicho);
            }
            m_uIdFliCanion = PrimSonidos.PlaySonidoFisicoBucladoPos(m_uFliInclinaCanion, m_pBicho.GetPos(), m_pBicho.m_nEscenario, 0.375f);
            m_bSonidoActivoCanion = true;
        }
    }
    /// <summary>
    /// The cannon counterpart of ParaSonidoTorreta; it keeps the logical sound while the engine or
    /// the turret is active.
    /// </summary>
    private void ParaSonidoCanion()
    {
        if (m_pSonLog != null)
        {
            if (m_bSonidoActivoMotor == false && m_bSonidoActivoTorreta == false)
            {
                PrimSonidos.StopSonidoLogicoBuclado(m_pSonLog);
                m_pSonLog = null;
            }
        }
        if (m_uIdFliCanion != 0)
        {
            PrimSonidos.StopSonidoFisicoBuclado(m_uIdFliCanion);
            m_uIdFliCanion = 0;
        }
        m_bSonidoActivoCanion = false;
    }
    /// <summary>
    /// Advances the blend by one step and ends it once the target is passed, clamping to the
    /// target. The test is strict: start 1.0, step 0.25 and target 1.5 give 1.25, then 1.5 with the
    /// blend still on, then 1.75 clamped to 1.5, ending the blend on the third call. A step of zero
    /// matches neither branch, so the blend never ends.
    /// </summary>
    private void ActualizaFrecuencia()
    {
        m_fFreqActual += m_fVelFreq;
        if (m_fVelFreq > 0)
        {
            if (m_fFreqActual > m_fFreqFinal)
            {
                m_fFreqActual = m_fFreqFinal;
                m_bInterpolandoFreq = false;
            }
        }
        else if (m_fVelFreq < 0)
        {
            if (m_fFreqActual < m_fFreqFinal)
            {
                m_fFreqActual = m_fFreqFinal;
                m_bInterpolandoFreq = false;
            }
        }
    }
    /// <summary>
    /// Counts the set bits over all 32 bits of the flag value; a value with two bits set gives 2.
    /// </summary>
    private uint GetNumEstadosExtra(TEstadoExtra Estado)
    {
        uint Estados = 0, i;
        uint EstadoAux = (uint)Estado;
        for (i = 0; i < (sizeof(uint) << 3); i++)
        {
            if ((EstadoAux & (1 << (int)i)) != 0)
            {
                Estados++;
            }
        }
        return Estados;
    }
    /// <summary>
    /// Builds the names of the set extras in a fixed order, each followed by a newline, and
    /// overwrites pStr; when no extra is set the result holds no text.
    /// </summary>
    void FlagsEstadoExtra(ref string pStr, int iMaxCaracteres)
    {
        CFlags Flags = new CFlags();
        Flags.Set((uint)m_eFlagsEstadoExtra);
        pStr = string.Format(CultureInfo.InvariantCulture, "{0}{1}{2}",
            (Flags.IsSet((uint)TEstadoExtra.STX_GIRATORRETA) ? "STX_GIRATORRETA\n" : ""),
            (Flags.IsSet((uint)TEstadoExtra.STX_INCLINACANION) ? "STX_INCLINACANION\n" : ""),
            (Flags.IsSet((uint)TEstadoExtra.STX_DERRAPANDO) ? "STX_DERRAPANDO\n" : ""));
    }
    /// <summary>
    /// Only TV_TANQUE counts here. Precarga uses this to decide whether the turret and cannon clips
    /// are preloaded.
    /// </summary>
    private bool EsGestionTanque()
    {
        return m_eTipoVehiculo == TTipoVehiculo.TV_TANQUE;
    }
    /// <summary>
    /// Called at the end of every Run. It dispatches by vehicle type, and types without a case do
    /// nothing.
    /// </summary>
    private void ReadVars()
    {
        switch (GetTipoVehiculo())
        {
            case TTipoVehiculo.TV_WILLIS:
                ReadVars_Willis();
                break;
            case TTipoVehiculo.TV_KUBEL:
                ReadVars_Kubel();
                break;
            case TTipoVehiculo.TV_SCOUT:
                ReadVars_Scout();
                break;
            case TTipoVehiculo.TV_TANQUE:
                ReadVars_Tanque();
                break;
            case TTipoVehiculo.TV_CAMION:
                ReadVars_Camion();
                break;
            case TTipoVehiculo.TV_ZODIAC:
                ReadVars_Zodiac();
                break;
            case TTipoVehiculo.TV_CANION_ESTATICO:
                ReadVars_CanionEstatico();
                break;
            case TTipoVehiculo.TV_PATRULLERA:
                ReadVars_Patrullera();
                break;
            case TTipoVehiculo.TV_BARCAZA:
                ReadVars_Barcaza();
                break;
            case TTipoVehiculo.TV_LANCHA_MOTORA:
                ReadVars_LanchaMotora();
                break;
        }
    }
    private void ReadVars_Willis()
    {
    }
    private void ReadVars_Kubel()
    {
    }
    private void ReadVars_Scout()
    {
    }
    private void ReadVars_Tanque()
    {
    }
    private void ReadVars_Camion()
    {
    }
    private void ReadVars_Zodiac()
    {
    }
    private void ReadVars_CanionEstatico()
    {
    }
    private void ReadVars_Patrullera()
    {
    }
    private void ReadVars_Barcaza()
    {
    }
    private void ReadVars_LanchaMotora()
    {
    }

	/// <summary>
	/// Records a state change in the ten-slot ring buffer; the same state twice in a row is stored
	/// once. Example: with m_uActual at 9, the change goes to slot 9 and m_uActual wraps to 0. The
	/// count stops at 10 once the buffer is full.
	/// </summary>
	private void PonEstadoInterno( TEstadoMovVehiculo Estado )
    {
        if (Estado != m_eEstadoMovimiento)
        {
            m_eEstadoMovimiento = Estado;
            m_aEstados[m_uActual] = m_eEstadoMovimiento;
            m_uActual = (m_uActual < (10u - 1) ? m_uActual + 1 : 0);
            m_uNumEstadosRellenados++;
            if (m_uNumEstadosRellenados > 10u)
            {
                m_uNumEstadosRellenados = 10u;
            }
        }
	}

	/// <summary>
	/// Names the seven engine states. The inflatable states and any other value give DESCONOCIDO
	/// followed by a newline, while the named states have no newline.
	/// </summary>
	private string GetEstadoStr(TEstadoMovVehiculo Estado)
    {

        string pStr;
        switch (Estado)
        {
            case TEstadoMovVehiculo.ST_INACTIVO:
                pStr = "ST_INACTIVO";
                break;
            case TEstadoMovVehiculo.ST_ARRANCANDO:
                pStr = "ST_ARRANCANDO";
                break;
            case TEstadoMovVehiculo.ST_RALENTI:
                pStr = "ST_RALENTI";
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE:
                pStr = "ST_MOVIENDOSE";
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO:
                pStr = "ST_MOVIENDOSE_RAPIDO";
                break;
            case TEstadoMovVehiculo.ST_MOVIENDOSE_SUPER_RAPIDO:
                pStr = "ST_MOVIENDOSE_SUPER_RAPIDO";
                break;
            case TEstadoMovVehiculo.ST_APAGANDO:
                pStr = "ST_APAGANDO";
                break;
            default:
                pStr = "DESCONOCIDO\n";
                break;
        }
        return pStr;
    }
    private uint Str2Fli(string pStr)
    {
        return Base.Str2Fli(pStr);
    }
    
    /// <summary>
    /// Dispatches to the loader for the vehicle type. A null msb or a type with no loader returns
    /// 1, which keeps Init from marking the object ready.
    /// </summary>
    private int InitFlisEspecificos(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            switch (m_eTipoVehiculo)
            {
                case TTipoVehiculo.TV_WILLIS:
                    iRes = InitFlisEspecificos_Willis(pMsb);
                    break;
                case TTipoVehiculo.TV_KUBEL:
                    iRes = InitFlisEspecificos_Kubel(pMsb);
                    break;
                case TTipoVehiculo.TV_SCOUT:
                    iRes = InitFlisEspecificos_Scout(pMsb);
                    break;
                case TTipoVehiculo.TV_CAMION:
                    iRes = InitFlisEspecificos_Camion(pMsb);
                    break;
                case TTipoVehiculo.TV_TANQUE:
                    iRes = InitFlisEspecificos_Tanque(pMsb);
                    break;
                case TTipoVehiculo.TV_ZODIAC:
                    iRes = InitFlisEspecificos_Zodiak(pMsb);
                    break;
                case TTipoVehiculo.TV_CANION_ESTATICO:
                    iRes = InitFlisEspecificos_CanionEstatico(pMsb);
                    break;
                case TTipoVehiculo.TV_PATRULLERA:
                    iRes = InitFlisEspecificos_Patrullera(pMsb);
                    break;
                case TTipoVehiculo.TV_BARCAZA:
                    iRes = InitFlisEspecificos_Barcaza(pMsb);
                    break;
                case TTipoVehiculo.TV_LANCHA_MOTORA:
                    iRes = InitFlisEspecificos_LanchaMotora(pMsb);
                    break;
            }
        }
        return iRes;
    }
    /// <summary>
    /// Requires the logical, start, ralenti, three moving, stop and skid keys; if any is missing,
    /// the method returns 1 without setting anything. The ids are then checked against the physical
    /// sound registry, except the logical one, and only when all are registered does Precarga
    /// decide the result.
    /// </summary>
    private int InitFlisEspecificos_Willis(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_ARRANCAR");
            CMsb pRalenti = pMsb.FindKey("FLI_ST_RALENTI");
            CMsb pMoviendo = pMsb.FindKey("FLI_ST_MOVIENDOSE");
            CMsb pMoviendoRap = pMsb.FindKey("FLI_ST_MOVIENDOSERAPIDO");
            CMsb pMoviendoSRap = pMsb.FindKey("FLI_ST_MOVIENDOSESRAPIDO");
            CMsb pApagando = pMsb.FindKey("FLI_ST_APAGANDO");
            CMsb pDerrapando = pMsb.FindKey("FLI_ST_DERRAPE");
            // All keys must be present before any id is written.
            if ((pLog != null) && (pArrancar != null) && (pRalenti != null) && (pMoviendo != null) && (pMoviendoRap != null) && (pMoviendoSRap != null) && (pApagando != null) && (pDerrapando != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliArrancar = Str2Fli(pStr);
                pStr = pRalenti.GetStr();
                m_uFliRalenti = Str2Fli(pStr);
                pStr = pMoviendo.GetStr();
                m_uFliMoviendose = Str2Fli(pStr);
                pStr = pMoviendoRap.GetStr();
                m_uFliMoviendoseRapido = Str2Fli(pStr);
                pStr = pMoviendoSRap.GetStr();
                m_uFliMoviendoseSRapido = Str2Fli(pStr);
                pStr = pApagando.GetStr();
                m_uFliApagando = Str2Fli(pStr);
                pStr = pDerrapando.GetStr();
                m_uFliDerrapando = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);
                // The logical id is not checked here; it is played through the logical sound
                // calls.
                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliArrancar) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliRalenti) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseSRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliApagando) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliDerrapando))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Uses the same keys and checks as the Willis loader.
    /// </summary>
    private int InitFlisEspecificos_Kubel(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_ARRANCAR");
            CMsb pRalenti = pMsb.FindKey("FLI_ST_RALENTI");
            CMsb pMoviendo = pMsb.FindKey("FLI_ST_MOVIENDOSE");
            CMsb pMoviendoRap = pMsb.FindKey("FLI_ST_MOVIENDOSERAPIDO");
            CMsb pMoviendoSRap = pMsb.FindKey("FLI_ST_MOVIENDOSESRAPIDO");
            CMsb pApagando = pMsb.FindKey("FLI_ST_APAGANDO");
            CMsb pDerrapando = pMsb.FindKey("FLI_ST_DERRAPE");
            if ((pLog != null) && (pArrancar != null) && (pRalenti != null) && (pMoviendo != null) && (pMoviendoRap != null) && (pMoviendoSRap != null) && (pApagando != null) && (pDerrapando != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliArrancar = Str2Fli(pStr);
                pStr = pRalenti.GetStr();
                m_uFliRalenti = Str2Fli(pStr);
                pStr = pMoviendo.GetStr();
                m_uFliMoviendose = Str2Fli(pStr);
                pStr = pMoviendoRap.GetStr();
                m_uFliMoviendoseRapido = Str2Fli(pStr);
                pStr = pMoviendoSRap.GetStr();
                m_uFliMoviendoseSRapido = Str2Fli(pStr);
                pStr = pApagando.GetStr();
                m_uFliApagando = Str2Fli(pStr);
                pStr = pDerrapando.GetStr();
                m_uFliDerrapando = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);
                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliArrancar) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliRalenti) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseSRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliApagando) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliDerrapando))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Uses the same keys and checks as the Willis loader.
    /// </summary>
    private int InitFlisEspecificos_Scout(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_ARRANCAR");
            CMsb pRalenti = pMsb.FindKey("FLI_ST_RALENTI");
            CMsb pMoviendo = pMsb.FindKey("FLI_ST_MOVIENDOSE");
            CMsb pMoviendoRap = pMsb.FindKey("FLI_ST_MOVIENDOSERAPIDO");
            CMsb pMoviendoSRap = pMsb.FindKey("FLI_ST_MOVIENDOSESRAPIDO");
            CMsb pApagando = pMsb.FindKey("FLI_ST_APAGANDO");
            CMsb pDerrapando = pMsb.FindKey("FLI_ST_DERRAPE");
            if ((pLog != null) && (pArrancar != null) && (pRalenti != null) && (pMoviendo != null) && (pMoviendoRap != null) && (pMoviendoSRap != null) && (pApagando != null) && (pDerrapando != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliArrancar = Str2Fli(pStr);
                pStr = pRalenti.GetStr();
                m_uFliRalenti = Str2Fli(pStr);
                pStr = pMoviendo.GetStr();
                m_uFliMoviendose = Str2Fli(pStr);
                pStr = pMoviendoRap.GetStr();
                m_uFliMoviendoseRapido = Str2Fli(pStr);
                pStr = pMoviendoSRap.GetStr();
                m_uFliMoviendoseSRapido = Str2Fli(pStr);
                pStr = pApagando.GetStr();
                m_uFliApagando = Str2Fli(pStr);
                pStr = pDerrapando.GetStr();
                m_uFliDerrapando = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);

                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliArrancar) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliRalenti) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseSRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliApagando) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliDerrapando))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Like the cars but without a skid key, so m_uFliDerrapando is not loaded for this type.
    /// </summary>
    private int InitFlisEspecificos_Camion(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_ARRANCAR");
            CMsb pRalenti = pMsb.FindKey("FLI_ST_RALENTI");
            CMsb pMoviendo = pMsb.FindKey("FLI_ST_MOVIENDOSE");
            CMsb pMoviendoRap = pMsb.FindKey("FLI_ST_MOVIENDOSERAPIDO");
            CMsb pMoviendoSRap = pMsb.FindKey("FLI_ST_MOVIENDOSESRAPIDO");
            CMsb pApagando = pMsb.FindKey("FLI_ST_APAGANDO");
            if ((pLog != null) && (pArrancar != null) && (pRalenti != null) && (pMoviendo != null) && (pMoviendoRap != null) && (pMoviendoSRap != null) && (pApagando != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliArrancar = Str2Fli(pStr);
                pStr = pRalenti.GetStr();
                m_uFliRalenti = Str2Fli(pStr);
                pStr = pMoviendo.GetStr();
                m_uFliMoviendose = Str2Fli(pStr);
                pStr = pMoviendoRap.GetStr();
                m_uFliMoviendoseRapido = Str2Fli(pStr);
                pStr = pMoviendoSRap.GetStr();
                m_uFliMoviendoseSRapido = Str2Fli(pStr);
                pStr = pApagando.GetStr();
                m_uFliApagando = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);

                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliArrancar) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliRalenti) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseSRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliApagando))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Tanks have no very fast loop. They add the turret rotation and cannon tilt clips, which
    /// Precarga preloads only for this type.
    /// </summary>
    private int InitFlisEspecificos_Tanque(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_ARRANCAR");
            CMsb pRalenti = pMsb.FindKey("FLI_ST_RALENTI");
            CMsb pMoviendo = pMsb.FindKey("FLI_ST_MOVIENDOSE");
            CMsb pMoviendoRap = pMsb.FindKey("FLI_ST_MOVIENDOSERAPIDO");
            CMsb pApagando = pMsb.FindKey("FLI_ST_APAGANDO");
            CMsb pGiraTorre = pMsb.FindKey("FLI_ST_EXTRA_GIRATORRETA");
            CMsb pInclinaCanion = pMsb.FindKey("FLI_ST_EXTRA_INCLINACANION");
            if ((pLog != null) && (pArrancar != null) && (pRalenti != null) && (pMoviendo != null) && (pMoviendoRap != null) && (pApagando != null) && (pGiraTorre != null) && (pInclinaCanion != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliArrancar = Str2Fli(pStr);
                pStr = pRalenti.GetStr();
                m_uFliRalenti = Str2Fli(pStr);
                pStr = pMoviendo.GetStr();
                m_uFliMoviendose = Str2Fli(pStr);
                pStr = pMoviendoRap.GetStr();
                m_uFliMoviendoseRapido = Str2Fli(pStr);
                pStr = pApagando.GetStr();
                m_uFliApagando = Str2Fli(pStr);
                pStr = pGiraTorre.GetStr();
                m_uFliGiraTorre = Str2Fli(pStr);
                pStr = pInclinaCanion.GetStr();
                m_uFliInclinaCanion = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);

                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliArrancar) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliRalenti) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliApagando) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliGiraTorre) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliInclinaCanion))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Loads only the inflate, deflate and puncture clips plus the logical one. FLI_ST_INFLAR fills
    /// m_uFliInflandose, which SetEstadoSiInactivo plays on an ST_INFLANDOSE request.
    /// </summary>
    private int InitFlisEspecificos_Zodiak(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_INFLAR");
            CMsb pDesinflando = pMsb.FindKey("FLI_ST_DESINFLAR");
            CMsb pPinchando = pMsb.FindKey("FLI_ST_PINCHAR");
            if ((pLog != null) && (pArrancar != null) && (pDesinflando != null) && (pPinchando != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliInflandose = Str2Fli(pStr);
                pStr = pDesinflando.GetStr();
                m_uFliDesinflandose = Str2Fli(pStr);
                pStr = pPinchando.GetStr();
                m_uFliPinchandose = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);

                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliInflandose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliDesinflandose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliPinchandose))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Loads only the turret and cannon clips and the logical one; the engine clip fields are not
    /// loaded.
    /// </summary>
    private int InitFlisEspecificos_CanionEstatico(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pGiraTorre = pMsb.FindKey("FLI_ST_EXTRA_GIRATORRETA");
            CMsb pInclinaCanion = pMsb.FindKey("FLI_ST_EXTRA_INCLINACANION");
            if ((pLog != null) && (pGiraTorre != null) && (pInclinaCanion != null))
            {
                string pStr = pGiraTorre.GetStr();
                m_uFliGiraTorre = Str2Fli(pStr);
                pStr = pInclinaCanion.GetStr();
                m_uFliInclinaCanion = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);

                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliGiraTorre) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliInclinaCanion))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Uses the same keys as the tank loader. The turret and cannon clips are checked as registered
    /// here, but Precarga does not preload them for this type, because EsGestionTanque is false.
    /// </summary>
    private int InitFlisEspecificos_Patrullera(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_ARRANCAR");
            CMsb pRalenti = pMsb.FindKey("FLI_ST_RALENTI");
            CMsb pMoviendo = pMsb.FindKey("FLI_ST_MOVIENDOSE");
            CMsb pMoviendoRap = pMsb.FindKey("FLI_ST_MOVIENDOSERAPIDO");
            CMsb pApagando = pMsb.FindKey("FLI_ST_APAGANDO");
            CMsb pGiraTorre = pMsb.FindKey("FLI_ST_EXTRA_GIRATORRETA");
            CMsb pInclinaCanion = pMsb.FindKey("FLI_ST_EXTRA_INCLINACANION");
            if ((pLog != null) && (pArrancar != null) && (pRalenti != null) && (pMoviendo != null) && (pMoviendoRap != null) && (pApagando != null) && (pGiraTorre != null) && (pInclinaCanion != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliArrancar = Str2Fli(pStr);
                pStr = pRalenti.GetStr();
                m_uFliRalenti = Str2Fli(pStr);
                pStr = pMoviendo.GetStr();
                m_uFliMoviendose = Str2Fli(pStr);
                pStr = pMoviendoRap.GetStr();
                m_uFliMoviendoseRapido = Str2Fli(pStr);
                pStr = pApagando.GetStr();
                m_uFliApagando = Str2Fli(pStr);
                pStr = pGiraTorre.GetStr();
                m_uFliGiraTorre = Str2Fli(pStr);
                pStr = pInclinaCanion.GetStr();
                m_uFliInclinaCanion = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);
                
                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliArrancar) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliRalenti) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliApagando) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliGiraTorre) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliInclinaCanion))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Uses the same keys and checks as the tank and patrol boat loaders, with the same Precarga
    /// behaviour as the patrol boat.
    /// </summary>
    private int InitFlisEspecificos_Barcaza(CMsb pMsb)
    {
        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_ARRANCAR");
            CMsb pRalenti = pMsb.FindKey("FLI_ST_RALENTI");
            CMsb pMoviendo = pMsb.FindKey("FLI_ST_MOVIENDOSE");
            CMsb pMoviendoRap = pMsb.FindKey("FLI_ST_MOVIENDOSERAPIDO");
            CMsb pApagando = pMsb.FindKey("FLI_ST_APAGANDO");
            CMsb pGiraTorre = pMsb.FindKey("FLI_ST_EXTRA_GIRATORRETA");
            CMsb pInclinaCanion = pMsb.FindKey("FLI_ST_EXTRA_INCLINACANION");
            if ((pLog != null) && (pArrancar != null) && (pRalenti != null) && (pMoviendo != null) && (pMoviendoRap != null) && (pApagando != null) && (pGiraTorre != null) && (pInclinaCanion != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliArrancar = Str2Fli(pStr);
                pStr = pRalenti.GetStr();
                m_uFliRalenti = Str2Fli(pStr);
                pStr = pMoviendo.GetStr();
                m_uFliMoviendose = Str2Fli(pStr);
                pStr = pMoviendoRap.GetStr();
                m_uFliMoviendoseRapido = Str2Fli(pStr);
                pStr = pApagando.GetStr();
                m_uFliApagando = Str2Fli(pStr);
                pStr = pGiraTorre.GetStr();
                m_uFliGiraTorre = Str2Fli(pStr);
                pStr = pInclinaCanion.GetStr();
                m_uFliInclinaCanion = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);
                
                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliArrancar) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliRalenti) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliApagando) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliGiraTorre) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliInclinaCanion))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    /// <summary>
    /// Uses the same keys as the truck loader: engine loops up to very fast, and no skid, turret or
    /// cannon.
    /// </summary>
    private int InitFlisEspecificos_LanchaMotora(CMsb pMsb)
    {

        int iRes = 1;
        if (pMsb != null)
        {
            CMsb pLog = pMsb.FindKey("FLI_LOGICO");
            CMsb pArrancar = pMsb.FindKey("FLI_ST_ARRANCAR");
            CMsb pRalenti = pMsb.FindKey("FLI_ST_RALENTI");
            CMsb pMoviendo = pMsb.FindKey("FLI_ST_MOVIENDOSE");
            CMsb pMoviendoRap = pMsb.FindKey("FLI_ST_MOVIENDOSERAPIDO");
            CMsb pMoviendoSRap = pMsb.FindKey("FLI_ST_MOVIENDOSESRAPIDO");
            CMsb pApagando = pMsb.FindKey("FLI_ST_APAGANDO");
            if ((pLog != null) && (pArrancar != null) && (pRalenti != null) && (pMoviendo != null) && (pMoviendoRap != null) && (pMoviendoSRap != null) && (pApagando != null))
            {
                string pStr = pArrancar.GetStr();
                m_uFliArrancar = Str2Fli(pStr);
                pStr = pRalenti.GetStr();
                m_uFliRalenti = Str2Fli(pStr);
                pStr = pMoviendo.GetStr();
                m_uFliMoviendose = Str2Fli(pStr);
                pStr = pMoviendoRap.GetStr();
                m_uFliMoviendoseRapido = Str2Fli(pStr);
                pStr = pMoviendoSRap.GetStr();
                m_uFliMoviendoseSRapido = Str2Fli(pStr);
                pStr = pApagando.GetStr();
                m_uFliApagando = Str2Fli(pStr);
                pStr = pLog.GetStr();
                m_uFliLogico = Str2Fli(pStr);

                if (Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliArrancar) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliRalenti) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendose) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliMoviendoseSRapido) &&
                    Globals.g_pMundo.GetpSonidosFisicos().EstaFliRegistrado(m_uFliApagando))
                {
                    iRes = Precarga();
                }
            }
        }
        return iRes;
    }
    
    /// <summary>
    /// Preloads the clips in a fixed order and stops at the first preload that returns nonzero,
    /// giving 1. Every engine, inflatable and skid field is passed in turn, whether or not this
    /// type loaded it. Turret and cannon come last, and only for tanks.
    /// </summary>
    private int Precarga()
    {
        int iRes = 0;

        if (PrimSonidos.PreloadSonido(m_uFliArrancar) != 0)
        {
            iRes = 1;
        }
        else if (PrimSonidos.PreloadSonido(m_uFliRalenti) != 0)
        {
            iRes = 1;
        }
        else if (PrimSonidos.PreloadSonido(m_uFliMoviendose) != 0)
        {
            iRes = 1;
        }
        else if (PrimSonidos.PreloadSonido(m_uFliMoviendoseRapido) != 0)
        {
            iRes = 1;
        }
        else if (PrimSonidos.PreloadSonido(m_uFliMoviendoseSRapido) != 0)
        {
            iRes = 1;
        }
        else if (PrimSonidos.PreloadSonido(m_uFliApagando) != 0)
        {
            iRes = 1;
        }
        else if (PrimSonidos.PreloadSonido(m_uFliInflandose) != 0)
        {
            iRes = 1;
        } 
        else if (PrimSonidos.PreloadSonido(m_uFliDesinflandose) != 0)
        {
            iRes = 1;
        }
        else if (PrimSonidos.PreloadSonido(m_uFliPinchandose) != 0)
        {
            iRes = 1;
        }
        else if (PrimSonidos.PreloadSonido(m_uFliDerrapando) != 0)
        {
            iRes = 1;
        }
        else if (EsGestionTanque())
        {
            if (PrimSonidos.PreloadSonido(m_uFliGiraTorre) != 0)
            {
                iRes = 1;
            }
            else if (PrimSonidos.PreloadSonido(m_uFliInclinaCanion) != 0)
            {
                iRes = 1;
            }
        }
        return iRes;
    }

    /// <summary>
    /// Scans the indexed FLAGS entries. SONIDO_INIT and SONIDO set their flags, while other and
    /// empty entries are ignored. A missing FLAGS key leaves both flags off, so no physical sound
    /// plays, although the logical sound still starts with the engine.
    /// </summary>
    private void ReadFlags(CMsb pMsb)
    {
        if (pMsb != null)
        {
            CMsb pFlags = pMsb.FindKey("FLAGS");
            if (pFlags != null)
            {
                // Entries are read by index from 0 to GetNumIndexed minus one.
                uint uMaxFlags = (uint)pFlags.GetNumIndexed();
                for (uint nFlag = 0; nFlag < uMaxFlags; nFlag++)
                {
                    string pFlag = pFlags.GetByIndex((int)nFlag).GetStr();
                    if (pFlag.Length > 0)
                    {
                        // Both flags can be set. With both, every sound plays but the blending
                        // transitions are skipped.
                        if (Base.strcmp(pFlag, "SONIDO_INIT") == 0)
                        {
                            m_bGestionSonidoInit = true;
                        }
                        else if (Base.strcmp(pFlag, "SONIDO") == 0)
                        {
                            m_bGestionSonido = true;
                        }
                    }
                }
            }
        }
    }
}
