/*
 * Per-tick behaviour component for an allied or civilian character, built on CCompor and driven by
 * a global mode state machine. Init reads an MSB configuration block, builds the helper managers
 * (death, senses, shooter, animation, watcher, movement, random) in a fixed order, and folds
 * config keys into the m_uFlagsChusma bit field and the character kind. Run ticks those helpers,
 * then dispatches to one Run_MOD_* handler chosen by m_ModoGlobal, with bit 0x80000000 overriding
 * the mode. End undoes shared-vision group membership before releasing state, so Init calls End
 * first to make re-initialisation start clean.
 */
using UnityEngine;

public partial class CAliadoScript : CCompor
{


    public const float ANGULO_DIFERENCIA_MINIMO_PARA_ENCARAR_APOSTADO = 4f;

    public const float ANG_PARAPETO_MOVIL = 85f;

    public const float VEL_IR_PRI = 2.5f;

    public const int TICKS_IGNORAR_AVISO_ATROPELLO = 5;

    public const int TICKS_ANTES_DE_HUIR_DISFRAZADO = 20;

    public const uint NUM_DISPAROS_PARAPETO_MOVIL = 3u;

    public const uint NUM_DISPAROS_VENTANA = 3u;

    public const uint TIEMPO_ESPERANDO_APOSTADO_A_CUBIERTO = 25u;

    public const int TIEMPO_ESPERANDO_DESENFUNDADO_DESPUES_DE_DISPARAR = 50;

    public const int TIEMPO_SSTI_APV_ESPERAR_ANTES_DE_VOLVER_A_VENTANA = 50;

    public const uint MAX_FRAMES_BUSCANDO_TARGET = 50u;

    public const uint FRAMES_ESPERA_TRAS_DISPARO_O_GIRO_POS = 25u;

    public const int TIEMPO_ESPERA_REINTENTAR_VOLVER_SCRIPT = 7;

    public const int MIN_RAND_TIEMPO_CORTO = 1;

    public const int MAX_RAND_TIEMPO_CORTO = 5;

    public const int MIN_RAND_TIEMPO_NORMAL = 5;

    public const int MAX_RAND_TIEMPO_NORMAL = 15;

    public const int MIN_CANT_DISPAROS = 1;

    public const int MAX_CANT_DISPAROS = 3;

    private const int MAX_TIEMPO_ENTRE_SECS_INERTE = 200;

    public const int TIEMPO_LAMA_REZO = 200;

    /// <summary>
    /// Character kind chosen in Init from the first matching config key (7, 8, 9, 10, 6, 2, 1), or
    /// 4 when the character starts tied and no kind key is present.
    /// </summary>
    private int m_iTipoChusma;





    private int m_iTimerVentanaDramatica;





    private int m_iNumVentanaDramatica;





    private bool m_bHayVentanaDramatica;





    private int m_iTimerTicksIgnorarAvisoAtropello;





    /// <summary>
    /// Bit field set from config in Init and read throughout Run; for example 0x4000000 (67108864)
    /// skips the senses, shooter and watcher, and 0x80000000 routes Run to Run_MOD_HERIDO.
    /// </summary>
    private uint m_uFlagsChusma;





    /// <summary>
    /// Shared-vision group number; it is stored only when the config gives a nonzero value, and
    /// only then is bit 0x20000 set.
    /// </summary>
    private uint m_uGrupoVistaGlobal;





    private uint m_uFlagsCursor;





    /// <summary>
    /// Event id converted from the EVENTO_CURACION string with Base.Str2Fli; left unchanged when
    /// the key is absent.
    /// </summary>
    private uint m_uEventoCuracion;





    private uint m_uTiempoEnModoAtontado;





    private uint m_uTiempoEnModoEmpujado;





    private uint m_uContadorTicksModoAtontado;





    private uint m_uTicksTotalesModoAtontado;





    /// <summary>
    /// Event id from EVENTO_AL_SER_LIBERADO, converted the same way as m_uEventoCuracion.
    /// </summary>
    private uint m_uEventoQueLanzaAlSerLiberado;





    private TDescriptorPosicion VeteAPunto_DescPos = new TDescriptorPosicion();





    /// <summary>
    /// Created in Init and run on every tick, including while in MOD_MUERTO.
    /// </summary>
    private CMuerte m_pMuerte;





    /// <summary>
    /// Created only when a DISPARADOR block exists and bit 0x4000000 is clear, so callers must
    /// allow for null.
    /// </summary>
    private CGestorDisparador m_pDisparador;





    private CGestorAnimPeaton m_pGestorAnim;





    /// <summary>
    /// Stays null when bit 0x4000000 is set; Run checks for null before ticking it.
    /// </summary>
    private CVigilador m_pVigilador;





    private CGestorMovimiento m_pGMov;





    private CRandom m_pRandom;





    private CToken m_TipoParametrico = new CToken();





    /// <summary>
    /// Data handed to vista_comp when leaving the shared-vision group in End and refreshed by
    /// ActualizaDCH while bit 0x20000 is set.
    /// </summary>
    private DATOS_CH m_DCH = new DATOS_CH();





    private CBitArray m_uFlagsAQuienVeo = new CBitArray();





    private TInfoAliado m_InfoAliado = new TInfoAliado();





    private TINFO_CHUSMA m_InfoChusma = new TINFO_CHUSMA();





    /// <summary>
    /// Stays null for characters flagged with 0x4000000; Run checks for null before using it.
    /// </summary>
    private CSentidosChusma m_pSentidosCh;





    private string m_szAniInicial;





    private float m_fAlturaColisionNormal;





    private uint m_uFlagsListas;





    private bool m_bParapetoDestruido;





    private bool m_bAcuchillable;





    private CBicho m_pBichoAcechandoSigiloso;





    private bool m_bActivadoCache;





    /// <summary>
    /// Source of the last hit, together with m_DescPosOrigenImpacto; Run forwards both to the
    /// senses on the next tick that has bit 0x40000000 set.
    /// </summary>
    private CBicho m_pBichoOrigenImpacto;





    private TDescriptorPosicion m_DescPosOrigenImpacto = new TDescriptorPosicion();





    /// <summary>
    /// Reset to false on each Init and set only for the CIVIL, CIVIL_ALEMAN and CIVIL_MANEJABLE
    /// kinds.
    /// </summary>
    private bool m_bSinInventario;





    private bool m_bInteractuable;





    private uint m_uEventoAlInteractuar;





    private int m_iContadorTicksAntesDeHuirDisfrazado;





    private CAliadoScript.TEstadoScript m_EstadoScript;





    private CAliadoScript.TSubEstadoScript m_SubEstadoScript;





    private CSigueScript m_pSigueScript;





    private bool m_bHeInterrumpidoScript;





    private bool m_bNuncaMasVolverAlScript;





    private bool m_bAvanzarScript;





    private TStScript m_StScript = new TStScript();





    private int m_nTimer_STS_ESPERANDO;





    private TAngulo m_Angulo_STS_YENDO_A_POSICION;





    private bool m_bAnguloDefinido_STS_YENDO_A_POSICION;





    private CBicho m_pBicho_STS_DISPARANDO;





    private TDescriptorPosicion m_DescPos_STS_DISPARANDO = new TDescriptorPosicion();





    private TDescriptorPosicion PonEnSubEstado_SSTS_APO_YENDO_A_VENTANA_PosicionTransfer = new TDescriptorPosicion();





    private CBicho m_pBichoTransfer_STS_APOSTANDOSE;





    private CGestorEstadosLogicos.TEstadoLogico m_EstadoLogico_STS_APOSTANDOSE;





    private ANIM_COSTUMBRISTA_CHUSMA m_pAnimCostumbrista;





    private int m_iContadorEjecucionPAC;





    private int m_iContadorPAC;





    private int m_iVeces1PAC;





    private int m_iVeces2PAC;





    private int m_iContadorLSA;





    private bool m_bQuitarAlFinalLSA;





    private int m_nTiempo_STS_VIGILANDO_ZONA;





    private int m_nTiempo_SSTS_VIG_ESPERANDO;





    private int m_nDisparosQuedan;





    private CAliadoScript.TTiempoEspera m_TipoTiempoEspera_STS_VIGILANDO_ZONA;





    private bool m_bScriptTrasScript;





    private CAliadoScript.TEstadoIndep m_EstadoIndep;





    private CAliadoScript.TSubEstadoIndep m_SubEstadoIndep;





    /// <summary>
    /// Set only by HUIDA_LOCAL, which also loads m_szPosHuida; the position name defaults to ""
    /// when POS_HUIDA is missing.
    /// </summary>
    private bool m_bCivilConHuidaLocal;





    private string m_szPosHuida;





    private TDescriptorPosicion PonEnEstado_STI_HUYENDO_DESPUES_DE_VER_MUERTO_DescPos = new TDescriptorPosicion();





    private CGestorEstadosLogicos.TEstadoLogico m_EstadoLogico_STI_APOSTADO;





    private uint m_uEventosAPO;





    private TAngulo m_Angulo_STI_APOSTADO;





    private uint m_uTimerAPO;





    private CTargetVisto m_TargetVisto_STI_APOSTADO = new CTargetVisto();





    private uint m_uTiempoEsperaTrasDisparoGiro_APO;





    private TDescriptorPosicion m_DescPosSonidoAPO = new TDescriptorPosicion();





    private int m_nTiempo_STI_APOSTADO_VENTANA;





    private TDescriptorPosicion m_DescPos_STI_APOSTADO_VENTANA = new TDescriptorPosicion();





    private CBicho m_pBichoVentana_STI_APOSTADO_VENTANA;





    private CTargetVisto m_TargetVisto_STI_APOSTADO_VENTANA = new CTargetVisto();





    private int m_nTiempo_SSTI_DIS_ESPERANDO_DESENFUNDADO;





    private CTargetVisto m_TargetVisto_STI_DISPARANDO = new CTargetVisto();





    private int m_nTiempoSec_STI_RYAN_RETORCIENDOSE_DE_DOLOR;





    private int m_nTiempoSec_STI_RYAN_SIENDO_CURADO;





    private CBicho m_pBicho_STI_MATANDO_A_BICHO;





    private uint m_uEventosGHS;





    private uint m_uTimerGHS;





    private TDescriptorPosicion m_DescPosSonidoGHS = new TDescriptorPosicion();





    private CTargetVisto m_TargetVistoGHS = new CTargetVisto();





    private TDescriptorPosicion PonEnEstado_STI_HUYENDO_DISFRAZADO_DISIMULADAMENTE_DescPos = new TDescriptorPosicion();





    private uint m_uEventosPRI;





    private uint m_uTimerPRI;





    private TDescriptorPosicion m_DescPosSonidoPRI = new TDescriptorPosicion();





    private CTargetVisto m_TargetVistoPRI = new CTargetVisto();





    private bool m_bTengoQueBorrarFlagLibre;





    private CTargetVisto m_TargetALiberar = new CTargetVisto();





    private CAliadoScript.TEstadoEjecutandoOrden m_EstadoEjecutandoOrden;





    private CAliadoScript.TSubEstadoEjecutandoOrden m_SubEstadoEjecutandoOrden;





    private CAcScript m_pASActiva;





    private TOrdenUsuario m_OrdenUsuarioEnCola = new TOrdenUsuario();





    private CLinkedListPtr<CAcScript> m_ListaAcScript = new CLinkedListPtr<CAcScript>();





    private bool m_bComienzaRezando;





    private int m_nTimerLamaRezo;





    /// <summary>
    /// Starts as MOD_INICIO at the end of Init and picks which Run_MOD_* handler Run calls on each
    /// tick.
    /// </summary>
    private CAliadoScript.TModoGlobal m_ModoGlobal;





    private CAliadoScript.TModoGlobal m_ModoGlobalEstadoAnterior;





    private CAliadoScript.TEstadosAtontado m_SiguienteEstado_MOD_ATONTADO;





    private CAliadoScript.TTipoAtontamiento m_TipoAtontamiento;





    private CAliadoScript.TEstadosAtadoYAmordazado m_SiguienteEstado_MOD_ATADO_Y_AMORDAZADO;





    private int m_uContadorTicksModoAtado;





    private TDescriptorPosicion PonEnModo_MOD_HUYENDO_ZONA_ATROPELLO_DescPosEscape = new TDescriptorPosicion();





    /// <summary>
    /// Deferred request that Run consumes at the start of the next tick by calling FinDeEstado and
    /// then clearing the flag.
    /// </summary>
    private bool m_bFinDeEstado_Pendiente;





    private string m_szPosPredefInicial;





    private CGestorEstadosLogicos.TEstadoLogico m_EstadoLogicoInicial;





    private bool m_bSoyBazokero;





    private bool m_bEstabaEnModoAtaqueAntesDeQuitarmeElArma;





    private string m_sAniPosArma;





    private CBitArray m_nFlagsVisibilidad = new CBitArray();





    private CScript.TDatosLineaIrAPos m_Linea = new CScript.TDatosLineaIrAPos();





    private TTargetDisparoScript m_TargetDisparoScript = new TTargetDisparoScript();





    /// <summary>
    /// Starts as a 32-character string of '\0' characters, not as an empty string.
    /// </summary>
    private string m_szNombreRuta = new string(new char[32]);



    private CScript.TDatosLineaPonAnimSecuencia m_AnimSec = new CScript.TDatosLineaPonAnimSecuencia();




    /// <summary>
    /// Returns 0 on success; the first failing step sets a nonzero code, and the later creation
    /// steps check the code and are skipped. The flag and string keys from ACUCHILLABLE onward are
    /// read whatever the code is.
    /// </summary>
    public override int Init(CMsb pMsb)
    {
        int i = 0;
        // Clears any earlier setup through End and BorraVars before the base class initialises, so
        // calling Init twice starts from a clean state.
        End();
        BorraVars();
        i = base.Init(pMsb);
        if (i == 0)
        {
            // Each ACCIONES entry is a pair: index 0 names the script type for RegistroAcScript,
            // and index 1 is its own config block. An unknown type or a failed Init sets code 1
            // and ends the loop.
            CMsb msbAcciones = pMsb.FindKey("ACCIONES");
            if (msbAcciones != null)
            {
                int numIndexed = msbAcciones.GetNumIndexed();
                for (int j = 0; j < numIndexed && i == 0; j++)
                {
                    CMsb byIndex = msbAcciones.GetByIndex(j);
                    CAcScript cAcScript = RegistroAcScript.CreaAcScript(byIndex.GetByIndex(0).GetStr());
                    if (cAcScript != null && cAcScript.Init(byIndex.GetByIndex(1)) == 0)
                    {
                        i = InsertaAcScript(cAcScript);
                    }
                    else
                    {
                        i = 1;
                    }
                }
            }
        }

        if (i == 0)
        {
            m_pSigueScript = new CSigueScript();
            if (m_pSigueScript != null)
            {
                i = m_pSigueScript.Init();
            }
            else
            {
                i = 1;
            }
        }

        if (i == 0)
        {
            m_pMuerte = new CMuerte();
            if (m_pMuerte != null)
            {
                i = m_pMuerte.Init(pMsb, bSecuenciaArdiendo: true);
            }
            else
            {
                i = 1;
            }
        }

        // MINUSVALIDO is read before the senses, shooter and watcher are created, because each of
        // those steps checks bit 0x4000000, the same bit as 67108864.
        if (pMsb.FindKeyedInt("MINUSVALIDO", 0) != 0)
        {
            m_uFlagsChusma |= 67108864u;
        }

        if (i == 0 && (m_uFlagsChusma & 0x4000000) == 0)
        {
            m_pSentidosCh = new CSentidosChusma();
            if (m_pSentidosCh != null)
            {
                i = m_pSentidosCh.Init();
            }
            else
            {
                i = 1;
            }
        }

        // The shooter is optional: without a DISPARADOR block m_pDisparador stays null and the
        // code stays 0.
        if (i == 0 && (m_uFlagsChusma & 0x4000000) == 0)
        {
            CMsb msbDisparador = pMsb.FindKey("DISPARADOR");
            if (msbDisparador != null)
            {
                m_pDisparador = new CGestorDisparador();
                if (m_pDisparador != null)
                {
                    i = m_pDisparador.Init(msbDisparador);
                }
                else
                {
                    i = 1;
                }
            }
        }

        if (i == 0)
        {
            m_pGestorAnim = new CGestorAnimPeaton();
            if (m_pGestorAnim != null)
            {
                i = m_pGestorAnim.Init();
            }
            else
            {
                i = 1;
            }
        }

        if (i == 0 && (m_uFlagsChusma & 0x4000000) == 0)
        {
            m_pVigilador = new CVigilador();
            if (m_pVigilador != null)
            {
                CMsb msbVigilador = pMsb.FindKey("VIGILADOR");
                i = m_pVigilador.Init(msbVigilador);
            }
            else
            {
                i = 1;
            }
        }

        if (i == 0)
        {
            m_pGMov = new CGestorMovimiento();
            if (m_pGMov != null)
            {
                CMsb msbGestorMovimiento = pMsb.FindKey("GESTOR_MOVIMIENTO");
                // The return value of the movement manager's Init is not stored in the code, so a
                // failure here does not stop the chain.
                m_pGMov.Init(msbGestorMovimiento);
            }
            else
            {
                i = 1;
            }
        }

        if (i == 0)
        {
            m_pRandom = new CRandom();
        }

        if (i == 0)
        {
            // The initial predefined position name and posture are kept for later use; an unknown
            // or empty posture string is resolved by GetEstadoLogicoByStr.
            m_szPosPredefInicial = pMsb.FindKeyedStr("POS_PREDEF_INICIAL", "");
            string arg = pMsb.FindKeyedStr("POSTURA_INICIAL", "");
            m_EstadoLogicoInicial = CGestorEstadosLogicos.GetEstadoLogicoByStr(arg);
        }

        m_bAcuchillable = pMsb.FindKeyedBool("ACUCHILLABLE", bValorDefecto: false);
        m_szAniInicial = pMsb.FindKeyedStr("ANIMINICIAL", "");
        CMsb msbEventoCuracion = pMsb.FindKey("EVENTO_CURACION");
        if (msbEventoCuracion != null)
        {
            string fliStr = msbEventoCuracion.GetStr();
            m_uEventoCuracion = Base.Str2Fli(fliStr);
        }

        CMsb msbEventoLiberado = pMsb.FindKey("EVENTO_AL_SER_LIBERADO");
        if (msbEventoLiberado != null)
        {
            string fliStrLiberado = msbEventoLiberado.GetStr();
            m_uEventoQueLanzaAlSerLiberado = Base.Str2Fli(fliStrLiberado);
        }

        // A tied start sets bits 1 and 8; bit 1 alone also makes the character kind 4 when no kind
        // key matches below.
        if (pMsb.FindKeyedInt("EMPIEZA_ATADO", 0) != 0)
        {
            m_uFlagsChusma |= 1u;
            m_uFlagsChusma |= 8u;
        }

        if (pMsb.FindKeyedInt("EMPIEZA_SIN_ARMA", 0) != 0)
        {
            m_uFlagsChusma |= 512u;
        }

        if (pMsb.FindKeyedInt("EMPIEZA_INVISIBLE", 0) != 0)
        {
            m_uFlagsChusma |= 32768u;
        }

        if (pMsb.FindKeyedInt("SOY_NINO", 0) != 0)
        {
            m_uFlagsChusma |= 4194304u;
        }

        // m_pGMov may be null here if an earlier step failed, hence the check before passing on
        // the no-noise setting.
        if (pMsb.FindKeyedInt("NO_HACE_RUIDO", 0) != 0)
        {
            m_uFlagsChusma |= 256u;
            if (m_pGMov != null)
            {
                m_pGMov.SetNoHagoRuido(bNoHagoRuido: true);
            }
        }

        // The interaction event is converted only when EVENTO_AL_INTERACTUAR is non-empty;
        // otherwise the character is interactable without an event id.
        if (pMsb.FindKeyedInt("INTERACTUABLE", 0) != 0)
        {
            m_bInteractuable = true;
            string pszEventoInteractuar = pMsb.FindKeyedStr("EVENTO_AL_INTERACTUAR", "");
            if (pszEventoInteractuar.Length != 0)
            {
                m_uEventoAlInteractuar = Base.Str2Fli(pszEventoInteractuar);
            }
        }

        if (pMsb.FindKeyedInt("NO_MANEJABLE_HASTA_INTERACTUAR", 0) != 0)
        {
            m_uFlagsChusma |= 16u;
        }

        if (pMsb.FindKeyedInt("PUEDO_DISFRAZARME", 0) != 0)
        {
            m_uFlagsChusma |= 8388608u;
        }

        if (pMsb.FindKeyedInt("HUIDA_LOCAL", 0) != 0)
        {
            m_bCivilConHuidaLocal = true;
            m_szPosHuida = pMsb.FindKeyedStr("POS_HUIDA", "");
        }

        if (pMsb.FindKeyedInt("COMIENZA_REZANDO", 0) != 0)
        {
            m_bComienzaRezando = true;
        }

        // The kind keys are tested in priority order and the first match wins, so a config with
        // both CIVIL and RYAN gives kind 7. When nothing matches and bit 1 is clear, m_iTipoChusma
        // is left as it was.
        m_bSinInventario = false;
        if (pMsb.FindKeyedInt("CIVIL", 0) != 0)
        {
            m_iTipoChusma = 7;
            m_bSinInventario = true;
        }
        else if (pMsb.FindKeyedInt("CIVIL_ALEMAN", 0) != 0)
        {
            m_iTipoChusma = 8;
            m_bSinInventario = true;
        }
        else if (pMsb.FindKeyedInt("CIVIL_MANEJABLE", 0) != 0)
        {
            m_iTipoChusma = 9;
            m_bSinInventario = true;
        }
        else if (pMsb.FindKeyedInt("CIVIL_CON_INVENTARIO", 0) != 0)
        {
            m_iTipoChusma = 10;
        }
        else if (pMsb.FindKeyedInt("RYAN", 0) != 0)
        {
            m_iTipoChusma = 6;
        }
        else if (pMsb.FindKeyedInt("SOLDADO_ALIADO", 0) != 0)
        {
            m_iTipoChusma = 2;
        }
        else if (pMsb.FindKeyedInt("SOLDADO_ALEMAN", 0) != 0)
        {
            m_iTipoChusma = 1;
        }
        else if ((m_uFlagsChusma & 1) != 0)
        {
            m_iTipoChusma = 4;
        }

        // Parametric setup needs both a valid global parameter table and PARAMETRICO. Bit 0x10000
        // is set only when the named definition exists, so the default "NULO" does nothing unless
        // a definition has that name.
        if (params_ch.IsOK() && (pMsb.FindKeyedInt("PARAMETRICO", 0) != 0))
        {
            string def = pMsb.FindKeyedStr("TIPO_CHUSMA_PARAMETRICO", "NULO");
            m_TipoParametrico.SetString(def);
            if (params_ch.DefChusmaPorNombre(m_TipoParametrico.GetString()) != null)
            {
                m_uFlagsChusma |= 65536u;
                if (pMsb.FindKeyedInt("VISTA_GLOBAL", 0) != 0)
                {
                    // Shared vision is enabled only with a nonzero group; GRUPO_VISTA_GLOBAL 3
                    // stores group 3 and sets bit 0x20000, while 0 leaves both unchanged.
                    uint uGrupoVista = (uint)pMsb.FindKeyedInt("GRUPO_VISTA_GLOBAL", 0);
                    if (uGrupoVista != 0)
                    {
                        m_uGrupoVistaGlobal = uGrupoVista;
                        m_uFlagsChusma |= 131072u;
                    }
                }
            }
        }

        // Daze and push durations come from the global parameters on every Init, not from this
        // character's config.
        m_uTiempoEnModoAtontado = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_ATONTADO;
        m_uTiempoEnModoEmpujado = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TIEMPO_EMPUJADO;
        m_uFlagsChusma |= 16384u;
        m_ModoGlobal = TModoGlobal.MOD_INICIO;
        return i;
    }

    /// <summary>
    /// Does nothing unless IsOk reports the component as set up. Otherwise it leaves the
    /// shared-vision group and clears the character's link to the shared data before LiberaVars
    /// releases the fields.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            if ((m_uFlagsChusma & 0x20000) != 0)
            {
                vista_comp.SacaDeGrupo(m_uGrupoVistaGlobal, m_DCH);
                m_pBicho.SetDatosVistaCompartidaChusma(null);
            }

            LiberaVars();
            base.End();
        }
    }

    public override void Run()
    {
        // FinDeEstado runs before this tick's senses and mode handler, so they see the state it
        // leaves.
        if (m_bFinDeEstado_Pendiente)
        {
            FinDeEstado();
            m_bFinDeEstado_Pendiente = false;
        }

        // The death component runs before the mode check so that it also keeps running in
        // MOD_MUERTO.
        m_pMuerte.Run();
        if (m_ModoGlobal != TModoGlobal.MOD_MUERTO)
        {
            RunTesteosVarios();
            // A stored hit is delivered only while bit 0x80000000 is clear; masking with
            // 3221225471 (0xBFFFFFFF) clears bit 0x40000000 so the hit is reported once. While
            // 0x80000000 is set, the bit stays set and the hit waits.
            if ((m_uFlagsChusma & 0x80000000u) == 0 && (m_uFlagsChusma & 0x40000000) != 0)
            {
                if (m_pSentidosCh != null)
                {
                    m_pSentidosCh.ImpactoRecibidoDesde(m_DescPosOrigenImpacto, m_pBichoOrigenImpacto);
                }

                m_uFlagsChusma &= 3221225471u;
            }

            if (m_pSentidosCh != null)
            {
                m_pSentidosCh.Run();
            }

            // The shooter is not ticked while bit 0x80000000 is set, even though the other helpers
            // still run.
            if ((m_uFlagsChusma & 0x80000000u) == 0 && m_pDisparador != null)
            {
                m_pDisparador.Run();
            }

            m_pGestorAnim.Run();
            if (m_pVigilador != null)
            {
                m_pVigilador.Run(1);
            }

            m_pGMov.Run();
            m_InfoChusma.Run();
        }

        // Bit 0x80000000 takes priority over m_ModoGlobal, so the stored mode is kept but not run
        // until the bit is cleared.
        if ((m_uFlagsChusma & 0x80000000u) != 0)
        {
            Run_MOD_HERIDO();
        }
        else
        {
            switch (m_ModoGlobal)
            {
                case TModoGlobal.MOD_SCRIPT:
                    Run_MOD_SCRIPT();
                    break;
                case TModoGlobal.MOD_INDEPENDIENTE:
                    Run_MOD_INDEPENDIENTE();
                    break;
                case TModoGlobal.MOD_EJECUTANDO_ORDEN:
                    Run_MOD_EJECUTANDO_ORDEN();
                    break;
                case TModoGlobal.MOD_MUERTO:
                    Run_MOD_MUERTO();
                    break;
                case TModoGlobal.MOD_INICIO:
                    Run_MOD_INICIO();
                    break;
                case TModoGlobal.MOD_ATONTADO:
                    Run_MOD_ATONTADO();
                    break;
                case TModoGlobal.MOD_ATADO_Y_AMORDAZADO:
                    Run_MOD_ATADO_Y_AMORDAZADO();
                    break;
                case TModoGlobal.MOD_HUYENDO_ZONA_ATROPELLO:
                    Run_MOD_HUYENDO_ZONA_ATROPELLO();
                    break;
            }
        }

        // Ally info is refreshed on every tick after the mode handler, including while dead; the
        // shared-vision data is refreshed only for characters in a group.
        ActualizaInfoAliado();
        if ((m_uFlagsChusma & 0x20000) != 0)
        {
            ActualizaDCH();
        }
    }
}
