/*
 * Holds global game parameters: public fields with hard-coded defaults, plus private groups of
 * settings filled from the configuration file DATA\PARGLOBAL.DAT. Init clears any earlier load
 * with End, zeroes the groups with BorraVars, then LeerFichero loads the file through
 * Globals.g_pGestorCMsb, copies each section it finds into the matching group and unloads the
 * file. m_bOk records whether that load succeeded and is what IsOk reports. The getters only
 * return the group values, so they give zero or false before Init runs and for any section the
 * file lacks.
 */
using System;

public class CParametrosGlobales
{
    /// <summary>
    /// Equals uint.MaxValue (4294967295), the same value given to
    /// TTipoDatoPorNombre.TDPN_DESCONOCIDO.
    /// </summary>
    public const uint INVALID_INDEX = 0xffffffff;
    /// <summary>
    /// LeerFichero prefixes this name with "DATA\\", so the file read is DATA\PARGLOBAL.DAT,
    /// resolved relative to the installation.
    /// </summary>
    public const string FILECONFIG = "PARGLOBAL.DAT";

    //--- Por Directiva
    public bool GetPorIndice_Bool_NO_QUIERO_SANGRE;
    /// <summary>
    /// These fields have no initializers, so they start as false and 0; neither BorraVars nor
    /// LeerFichero assigns them, so Init leaves them as they are.
    /// </summary>
    public bool GetPorIndice_Bool_QUE_NO_APAREZCAN_BICHOS_JAPONESES;
    public bool GetPorIndice_Bool_UN_SOLO_BICHO_INTERESANTE;
    public int GetPorIndice_Int_GRABACARGASENCILLO;
    public int GetPorIndice_Int_VERSION_DATOS;
    //--- Fin de Por Directiva


    public enum TTipoDatoPorNombre : uint
    { 
        /// <summary>
        /// The known kinds take the implicit values 0 to 3 (INT 0, FLOAT 1, STRING 2, BOOL 3); the
        /// unknown marker is placed at 0xffffffff so it cannot clash with them.
        /// </summary>
        TDPN_INT,
        TDPN_FLOAT,
        TDPN_STRING,
        TDPN_BOOL,
        TDPN_DESCONOCIDO = 0xffffffff
    }

    /// <summary>
    /// Pairs a Fli value produced by Base.Str2Fli with an integer radius read from the INFO_RADIO
    /// list. It is a class, so GetInfoRadioSonidoLogico hands out the stored instance itself and
    /// any change made through it alters the table.
    /// </summary>
    public class TInfoRadioSonidoLogico
    {
        public uint Fli;
        public int iRadio;
    }

    /// <summary>
    /// Holds a name, a type tag and one value field for each kind in TTipoDatoPorNombre.
    /// </summary>
    class TPorNombre
    {
        public string pszNombre;
        public TTipoDatoPorNombre Tipo;

        public int iValor;
        public float fValor;
        public string pszValor;
        public bool bValor;

        /// <summary>
        /// Starts with the unknown type and empty strings, so the name and the string value are not
        /// null before anything is assigned.
        /// </summary>
        public TPorNombre()
        {
            Tipo = TTipoDatoPorNombre.TDPN_DESCONOCIDO;
            pszNombre = "";
            pszValor = "";
        }
    }

    //--- Structs
    class TInfoRed
    {
        /// <summary>
        /// Both values come from the [RED] section as int and are cast to uint; see LeerFichero.
        /// </summary>
        public uint uTicksColchonRedLocal;
        public uint uTicksColchonRedRemota;
    }

    class TInfoMotorPeaton
    {
        public bool bEsquivarPeatones;
    }


    class TInfoCompor
    {
        public bool bTeatrillo,
               bAlemanesEscanean,
               bArmaVirtual,
               bUniformeVirtual,
               bACubierto;


    }

    class TInfoGestorAplicacion
    {
        public bool bUsaInterfazConsolas;
    }

    class TInfoVisores
    {
        public bool bScrollEnMargenes;
    }

    class TInfoTicksArmamento
    {
        public int iPistolaNumTicksRecargando;
        public int iRifleNumTicksRecargando;
        public int iPistolaNumTicksPreparandoApuntarTCorto;
        public int iPistolaNumTicksPreparandoApuntarTMedio;
        public int iPistolaNumTicksPreparandoApuntarTLargo;
        public int iRifleNumTicksPreparandoApuntarTCorto;
        public int iRifleNumTicksPreparandoApuntarTMedio;
        public int iRifleNumTicksPreparandoApuntarTLargo;
    }

    class TInfoSonidosLogicos
    {
        /// <summary>
        /// When iNumInfoRadio is greater than zero this array has exactly that many slots; when it
        /// is zero the array stays null.
        /// </summary>
        public TInfoRadioSonidoLogico[] paInfoRadio;
        public int iNumInfoRadio;
    }
    //--- FIN Structs

    TInfoRed m_InfoRed = new TInfoRed();
    /// <summary>
    /// Each group object, m_InfoRed included, is created once at construction and never replaced;
    /// BorraVars and LeerFichero write into these same instances, so the getters never meet a null
    /// group.
    /// </summary>
    TInfoMotorPeaton m_InfoMotorPeaton = new TInfoMotorPeaton();
    TInfoCompor m_InfoCompor = new TInfoCompor();
    TInfoGestorAplicacion m_InfoGestorAplicacion = new TInfoGestorAplicacion();
    TInfoTicksArmamento m_InfoTicksArmamento = new TInfoTicksArmamento();
    TInfoVisores m_InfoVisores = new TInfoVisores();
    TInfoSonidosLogicos m_InfoSonidosLogicos = new TInfoSonidosLogicos();

    //---

    //--- Por Nombre

    public bool GetPorIndice_Bool_QUIERO_CADAVERES = true;
    /// <summary>
    /// Every field from here to the end of the Por Nombre block gets its default at construction;
    /// BorraVars and LeerFichero assign none of them, so Init keeps these values.
    /// </summary>
    public bool GetPorIndice_Bool_SILUETAS_CON_ALIAS = true;
    public bool GetPorIndice_Bool_USAR_SOMBRAS_SIMPLIFICADAS = true;

    public int GetPorIndice_Int_MAXARPONESFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXBAZOOKASFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXBOMBASGASFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXBOMBASHUMOFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXGRANADASFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXMETRALLETASFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXMINASCONTRACARROFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXMINASFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXMOLOTOVSFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXPISTOLASFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXRETALESUNIFORME = 3000;
    public int GetPorIndice_Int_MAXRIFLEFSRANCOFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXRIFLESFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXSABANASESCALA = 10;
    public int GetPorIndice_Int_MAXAMPOLLAS = 10;
    public int GetPorIndice_Int_MAXBOTIQUINESFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXJERINGUILLAS = 20;
    public int GetPorIndice_Int_MAXLATASCOMIDAFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXTABACOSFUSIONABLES = 10;
    public int GetPorIndice_Int_MAXUNIFORMES = 10;
    public int GetPorIndice_Int_MINRETALESUNIFORME = 900;
    public int GetPorIndice_Int_NUMBALASARPONALEMAN = 3;
    public int GetPorIndice_Int_NUMBALASBAZOOKAALEMAN = 2;
    public int GetPorIndice_Int_NUMBALASMETRALLETAALEMANA = 30;
    public int GetPorIndice_Int_NUMBALASPISTOLAALEMANA = 3;
    public int GetPorIndice_Int_NUMBALASRIFLEALEMAN = 3;
    public int GetPorIndice_Int_NUMBALASRIFLEFRANCOALEMAN = 5;
    public int GetPorIndice_Int_NUMEROMAXIMODERUNSINPINTAR = 4;


    public int GetPorIndice_Int_MAXMUNICIONARPON = 20;
    public int GetPorIndice_Int_MAXMUNICIONBAZOOKA = 6;
    /// <summary>
    /// Declares two public int fields in one statement: the machine-gun maximum of 150 and the
    /// pistol maximum of 120.
    /// </summary>
    public int GetPorIndice_Int_MAXMUNICIONMETRALLETA = 150,
    GetPorIndice_Int_MAXMUNICIONPISTOLA = 120;
    public int GetPorIndice_Int_MAXMUNICIONRIFLE = 15;
    public int GetPorIndice_Int_MAXMUNICIONRIFLEFRANCO = 25;
    /// <summary>
    /// The three difficulty radii are related by simple ratios: easy 142.5 is 95 × 1.5 and normal
    /// 114 is 95 × 1.2.
    /// </summary>
    public float GetPorIndice_Float_RADIO_GRANADA_MODO_DIFICIL = 95;
    public float GetPorIndice_Float_RADIO_GRANADA_MODO_FACIL = 142.5f;
    public float GetPorIndice_Float_RADIO_GRANADA_MODO_NORMAL = 114;

    public int GetPorIndice_Int_MULTIPLO_VIDA_ALEMANES_DIFICIL = 1;
    public int GetPorIndice_Int_MULTIPLO_VIDA_ALEMANES_FACIL = 1;
    public int GetPorIndice_Int_MULTIPLO_VIDA_ALEMANES_NORMAL = 1;
    public int GetPorIndice_Int_MULTIPLO_VIDA_ALIADOS_DIFICIL = 4;
    public int GetPorIndice_Int_MULTIPLO_VIDA_ALIADOS_FACIL = 4;
    public int GetPorIndice_Int_MULTIPLO_VIDA_ALIADOS_NORMAL = 4;

    public int GetPorIndice_Int_FRAMES_DURACION_BOTE_HUMO = 200;
    public float GetPorIndice_Float_DISTANCIA_MAXIMA_BOTEHUMO = 1000;
    public int GetPorIndice_Int_NUM_TICKS_DOBERMAN_COMIENDO = 200;
    public int GetPorIndice_Int_NUM_TICKS_DOBERMAN_NARCOTIZADO = 1500;
    public int GetPorIndice_Int_PUERTA_TICKS_SONANDO_ALARMA = 250;
    public int GetPorIndice_Int_TICKSENTREGOLPESJAIMITO = 25;
    public int GetPorIndice_Int_TICKS_DESLUMBRADO = 100;
    public int GetPorIndice_Int_TICKS_DURACION_PRIMERA_DOSIS_VENENO = 125;
    public int GetPorIndice_Int_TICKS_DURACION_SEGUNDA_DOSIS_VENENO = 500;
    public int GetPorIndice_Int_TICKS_DURACION_ZONA_ALARMA = 2000;
    public int GetPorIndice_Int_TICKS_EXPLOSION_GAS = 5;
    public int GetPorIndice_Int_TICKS_EXPLOSION_MOLOTOV_ANIMACION = 150;
    public int GetPorIndice_Int_TICKS_EXPLOSION_MOLOTOV_VOLUMEN = 2;
    public int GetPorIndice_Int_TICKS_HASTA_BEBER_DE_LA_BOTELLA = 250;
    public int GetPorIndice_Int_TICKS_HASTA_FUMARSE_PITILLO = 250;
    public int GetPorIndice_Int_TICKS_LADRANDO = 100;
    public int GetPorIndice_Int_TICKS_MIRANDO_DISTRAIDO = 100;
    public int GetPorIndice_Int_TICKS_SALIENDO_VAPOR = 200;
    public int GetPorIndice_Int_TICKS_TOCANDO_WILSON = 100;
    public int GetPorIndice_Int_TICKS_VENTANA_INTERESANTE_GRANADEROS = 20;
    public int GetPorIndice_Int_TIEMPO_CADAVER = 100;
    public int GetPorIndice_Int_TIEMPO_PECES_COMIENDO = 301;
    public int GetPorIndice_Int_TIEMPO_SENUELO = 100;
    public int GetPorIndice_Int_TIEMPO_TABACO = 100;
    public int GetPorIndice_Int_TIEMPO_GOLPE_PARED = 200;
    public int GetPorIndice_Int_TIEMPO_PARA_LA_CALMA = 1000;
    public int GetPorIndice_Int_TIEMPO_ATONTADO = 400;
    public int GetPorIndice_Int_TIEMPO_ATONTADO_FACIL = 800;
    public int GetPorIndice_Int_TIEMPO_EMPUJADO = 200;
    public int GetPorIndice_Int_TIEMPO_EN_TRAMPA_FOSO = 400;
    public int GetPorIndice_Int_TIEMPO_APUNTANDO_FIJO = 300;
    public int GetPorIndice_Int_TIEMPO_ESPERA_GMOV_FALLADO_INV = 100;
    public int GetPorIndice_Int_TIEMPO_FUMANDO_PITILLO = 100;
    public int GetPorIndice_Int_TIEMPO_HASTA_NUEVA_ALARMA = 750;
    public int GetPorIndice_Int_TIEMPO_MUNECO_ACTIVO = 70;
    public int GetPorIndice_Int_TPAT_BOTELLA = 100;
    public int GetPorIndice_Int_TPAT_CADAVER = 100;
    public int GetPorIndice_Int_TPAT_GOLPE_PARED = 200;
    public int GetPorIndice_Int_TPAT_SENUELO = 100;
    public int GetPorIndice_Int_TPAT_TABACO = 100;

    public int GetPorIndice_Int_TICKS_ESPERA_VISTA_MODO_FACIL = 125;
    public int GetPorIndice_Int_TRECARGAARPONDIFICIL = 30;
    public int GetPorIndice_Int_TRECARGAARPONFACIL = 30;
    public int GetPorIndice_Int_TRECARGAARPONNORMAL = 30;
    public int GetPorIndice_Int_TRECARGABAZOOKADIFICIL = 30;
    public int GetPorIndice_Int_TRECARGABAZOOKAFACIL = 30;
    public int GetPorIndice_Int_TRECARGABAZOOKANORMAL = 30;
    public int GetPorIndice_Int_TRECARGAMETRALLETADIFICIL = 10;
    public int GetPorIndice_Int_TRECARGAMETRALLETAFACIL = 10;
    public int GetPorIndice_Int_TRECARGAMETRALLETANORMAL = 10;
    public int GetPorIndice_Int_TRECARGAPISTOLADIFICIL = 30;
    public int GetPorIndice_Int_TRECARGAPISTOLAFACIL = 10;
    public int GetPorIndice_Int_TRECARGAPISTOLANORMAL = 20;
    public int GetPorIndice_Int_TRECARGARIFLECORTODIFICIL = 100;
    public int GetPorIndice_Int_TRECARGARIFLECORTOFACIL = 10;
    public int GetPorIndice_Int_TRECARGARIFLECORTONORMAL = 50;
    public int GetPorIndice_Int_TRECARGATIRACHINASDIFICIL = 20;
    public int GetPorIndice_Int_TRECARGATIRACHINASFACIL = 20;
    public int GetPorIndice_Int_TRECARGATIRACHINASNORMAL = 20;
    public int GetPorIndice_Int_VIDA_CURA_DOSIS_BOTIQUIN = 50;
    public int GetPorIndice_Int_VIDA_CURA_LATA_COMIDA = 50;

    public int GetPorIndice_Int_PONDERACION_BAJAS_ENEMIGAS = 1;
    public int GetPorIndice_Int_PONDERACION_BAJAS_ENEMIGAS_SIN_DISPARAR = 1;
    public int GetPorIndice_Int_PONDERACION_DANO_RECIBIDO = 1;
    public int GetPorIndice_Int_PONDERACION_ESCENARIOS_VISITADOS = 1;
    public int GetPorIndice_Int_PONDERACION_MEDIA_ENEMIGOS_AMORDAZADOS = 1;
    public int GetPorIndice_Int_PONDERACION_MEDIA_OBJETIVOS_SECUNDARIOS_CONSEGUIDOS = 1;
    public int GetPorIndice_Int_PONDERACION_MEDIA_VECES_VISTO = 1;
    public int GetPorIndice_Int_PONDERACION_TIEMPO_EMPLEADO = 1;

    public float GetPorIndice_Float_AVANCE_FOCO_IR_A_POR_TARGET_VISTO_POR_VISTA = 13;
    public float GetPorIndice_Float_AVANCE_FOCO_SIGUIENDO_TARGET = 9;
    public float GetPorIndice_Float_AVANCE_FOCO_VOLVIENDO_A_RUTA = 9;

    public float GetPorIndice_Float_DISTANCIAGOLPEJAIMITO = 100;
    public float GetPorIndice_Float_DISTANCIAMUERDODOBERMAN = 50;
    public float GetPorIndice_Float_DISTANCIA_CAIDA_CON_RUIDO = 30;
    public float GetPorIndice_Float_DISTANCIA_CAIDA_SUMERGIRSE = 40;
    public float GetPorIndice_Float_DISTANCIA_LANZAMIENTO_GRUPO = 800;
    public float GetPorIndice_Float_DISTANCIA_LANZAMIENTO_VENTANA = 300;
    public float GetPorIndice_Float_LONGITUD_SABANA = 65;
    public float GetPorIndice_Float_MINIMO_RADIO_CORRER = 123;
    public float GetPorIndice_Float_MINIMO_RADIO_MOVERSE = 15;
    public float GetPorIndice_Float_RADIO_DETECTOR_MINAS = 100;

    public int GetPorIndice_Int_MAXDISTANCIAORDENAR_2 = 65000;
    public int GetPorIndice_Int_ANGULO_BICHOS_INTERESANTES_CERCANOS = 60;

    public float GetPorIndice_Float_VELOCIDAD_PATRULLERA_RAILES = 2.5f;

    /// <summary>
    /// Four characters long, the same length LeerFichero requires before it passes a Fli string to
    /// Base.Str2Fli.
    /// </summary>
    public string GetPorIndice_Str_PUERTA_FLI_ALARMA = "PUAL"; 
    //--- FIN de Por Nombre

    TPorNombre[] m_paPorNombre;
    /// <summary>
    /// Count for m_paPorNombre; BorraVars resets both together.
    /// </summary>
    uint m_uCantDatosPorNombre;

    #region Constructor
    /// <summary>
    /// True only from an Init whose LeerFichero returned 0 until the next End or Init.
    /// </summary>
    bool m_bOk;

    /// <summary>
    /// Leaves the object not ready; the groups hold their default zero and false values until Init
    /// is called.
    /// </summary>
    public CParametrosGlobales()
    {
        m_bOk = false;
    }
    #endregion

    #region Inits/Ends

    /// <summary>
    /// The order matters: End drops the arrays of an earlier load and clears readiness, BorraVars
    /// zeroes every group so a section missing from the new file does not keep an older value, and
    /// only then is the file read. Returns 0 on success or -1 when the file cannot be loaded, and
    /// can be called again to reload.
    /// </summary>
    public int Init()
    {
        int iError = 0;

        // On the first call the object is not ready, so End does nothing; BorraVars still performs
        // the full reset.
        End();
        BorraVars();

        iError = LeerFichero();

        // The object counts as ready only when LeerFichero returns 0. LeerFichero returns a
        // non-zero value when the file could not be loaded.
        m_bOk = iError == 0;
        return iError;
    }

    /// <summary>
    /// Libera las estructuras de información correspondiente al función Init. Establece que el
    /// el objeto no está listo para funcionar
    /// </summary>
    public void End()
    {
        // Skips the release when Init never succeeded, so calling End twice or before Init is
        // harmless.
        if (IsOk() == true)
        {
            // LiberaVars only drops the array references; the remaining group values stay until
            // the next BorraVars.
            LiberaVars();

            m_bOk = false;
        }
    }

    /// <summary>
    /// Establece si el objeto está dispuesto para poder ser accedido sin fallos de programación
    /// </summary>
    /// <returns> Retorna m_bOk</returns>
    public bool IsOk()
    {
        return m_bOk;
    }
    #endregion


    public uint GetTicksColchonRedLocal()
    {
        // Filled from TICKS_COLCHON_RED_LOCAL in [RED]; stays 0 when that section is absent.
        return m_InfoRed.uTicksColchonRedLocal;
    }

    public uint GetTicksColchonRedRemota()
    {
        return m_InfoRed.uTicksColchonRedRemota;
    }


    #region Métodos Específicos

    public bool GetEsquivarPeatones()
    {
        // Read from ESQUIVAR_PEATONES in [MOTOR_PEATON]; false when the section is absent.
        return m_InfoMotorPeaton.bEsquivarPeatones;
    }

    /// <summary>
    /// Retorna true si el usuario ha indicado que quiere el teatrillo de los alemanes al entrar
    /// o el cambio de status del andratti
    /// </summary>
    public bool GetTeatrillo()
    {
        return m_InfoCompor.bTeatrillo;
    }

    public bool GetAlemanesEscanean()
    {
        // This getter and the other [COMPOR] getters return the flags read from keys TEATRILLO,
        // ALEMANES_ESCANEAN, ARMA_VIRTUAL, UNIFORME_VIRTUAL and ACUBIERTO, each false when the
        // section is absent.
        return m_InfoCompor.bAlemanesEscanean;
    }

    //---
    /// <summary>
    /// Retorna true si el usuario ha indicado que quiere usar el arma virtual
    /// </summary>
    public bool GetArmaVirtual()
    {
        return m_InfoCompor.bArmaVirtual;
    }

    //---
    /// <summary>
    /// Retorna true si el usuario ha indicado que quiere usar el uniforme virtual
    /// </summary>
    public bool GetUniformeVirtual()
    {
        return m_InfoCompor.bUniformeVirtual;
    }


    //---
    public bool GetACubierto()
    {
        return m_InfoCompor.bACubierto;
    }


    //---
    public bool GetUsaInterfazConsolas()
    {
        // Read from INTERFAZ_CONSOLAS in [GESTOR_APLICACION].
        return m_InfoGestorAplicacion.bUsaInterfazConsolas;
    }

    public int GetPistolaNumTicksRecargando()
    {
        // The eight tick getters return values read from [TICKS_ARMAMENTO], one key per field, for
        // example PISTOLA_NUM_TICKS_RECARGANDO for this one; each stays 0 without that section.
        return m_InfoTicksArmamento.iPistolaNumTicksRecargando;
    }

    public int GetRifleNumTicksRecargando()
    {
        return m_InfoTicksArmamento.iRifleNumTicksRecargando;
    }

    public int GetPistolaNumTicksPreparandoApuntarTCorto()
    {
        return m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTCorto;
    }

    public int GetPistolaNumTicksPreparandoApuntarTMedio()
    {
        return m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTMedio;
    }

    public int GetPistolaNumTicksPreparandoApuntarTLargo()
    {
        return m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTLargo;
    }

    public int GetRifleNumTicksPreparandoApuntarTCorto()
    {
        return m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTCorto;
    }

    public int GetRifleNumTicksPreparandoApuntarTMedio()
    {
        return m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTMedio;
    }

    public int GetRifleNumTicksPreparandoApuntarTLargo()
    {
        return m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTLargo;
    }

    public bool GetScrollEnMargenes()
    {
        // Read from SCROLLENMARGENES in [VISORES].
        return m_InfoVisores.bScrollEnMargenes;
    }

    public TInfoRadioSonidoLogico GetInfoRadioSonidoLogico(int iNumSonido)
    {
        // Indexes the array with no range check. Valid indices run from 0 to
        // GetNumInfoRadioSonidoLogico() - 1. With a count of 0 the array is null, so any call
        // throws NullReferenceException; an index outside the range throws
        // IndexOutOfRangeException.
        return m_InfoSonidosLogicos.paInfoRadio[iNumSonido];
    }

    public int GetNumInfoRadioSonidoLogico()
    {
        // Equals the number of indexed entries under INFO_RADIO, which also counts entries
        // LeerFichero skipped for not having exactly two children.
        return m_InfoSonidosLogicos.iNumInfoRadio;
    }

    #endregion

    /// <summary>
    /// Vuelve todos los valores a cero
    /// </summary>
    void BorraVars()
    {
        // Resets every group value, the radio table and the by-name table; the public default
        // fields are left untouched.
        m_InfoRed.uTicksColchonRedRemota = 0;
        m_InfoRed.uTicksColchonRedLocal = 0;
        m_InfoMotorPeaton.bEsquivarPeatones = false;
        m_InfoCompor.bTeatrillo = false;
        m_InfoCompor.bAlemanesEscanean = false;
        m_InfoCompor.bArmaVirtual = false;
        m_InfoCompor.bUniformeVirtual = false;
        m_InfoCompor.bACubierto = false;
        m_InfoGestorAplicacion.bUsaInterfazConsolas = false;
        m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTCorto = 0;
        m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTLargo = 0;
        m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTMedio = 0;
        m_InfoTicksArmamento.iPistolaNumTicksRecargando = 0;
        m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTCorto = 0;
        m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTLargo = 0;
        m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTMedio = 0;
        m_InfoTicksArmamento.iRifleNumTicksRecargando = 0;
        m_InfoVisores.bScrollEnMargenes = false;
        m_InfoSonidosLogicos.paInfoRadio = null;
        m_InfoSonidosLogicos.iNumInfoRadio = 0;
        m_paPorNombre = null;
        m_uCantDatosPorNombre = 0;
    }

    /// <summary>
    /// Libera la memoria reservada dinámicamente
    /// </summary>
    void LiberaVars()
    {
        // Only the two arrays are released here; their counts keep their values until BorraVars
        // resets them.
        m_InfoSonidosLogicos.paInfoRadio = null;
        m_paPorNombre = null;
    }

    /// <summary>
    /// Lee del fichero PARGLOBAL.DAT
    /// </summary>
    int LeerFichero()
    {
        // 0 means loaded; -1 is set only when the load call returns null.
        int iError = 0;
        string pszFicheroConfig = "DATA\\" + FILECONFIG;

        // The returned info object owns the loaded data and is handed back to UnLoadMsb once every
        // section has been copied out.
        CInfoCMsb pInfo = Globals.g_pGestorCMsb.LoadMsbDesdeFichero(pszFicheroConfig, CSistemaFicheros.TTipoAcceso.TA_INSTALLATION_RELATIVE);
        if (pInfo != null)
        {
            CMsb pMsbDataFile = pInfo.GetMsb();

            //----//------------//----
            //---- [RED]
            CMsb pMsbRed = pMsbDataFile.FindKey("RED");
            // Each section is optional: when FindKey returns null the block is skipped and its
            // fields keep the zero or false values BorraVars gave them.
            if (pMsbRed != null)
            {
                // The value is read as int and cast to uint, so a negative entry wraps around; for
                // example -1 becomes 4294967295.
                m_InfoRed.uTicksColchonRedLocal = (uint)pMsbRed.FindKeyedInt_OBL("TICKS_COLCHON_RED_LOCAL");
                m_InfoRed.uTicksColchonRedRemota = (uint)pMsbRed.FindKeyedInt_OBL("TICKS_COLCHON_RED_REMOTA");
            }
            //----//------------//----
            // [MOTOR_PEATON]
            CMsb pMsbMotorPeaton = pMsbDataFile.FindKey("MOTOR_PEATON");
            if (pMsbMotorPeaton != null)
            {
                m_InfoMotorPeaton.bEsquivarPeatones = pMsbMotorPeaton.FindKeyedBool_OBL("ESQUIVAR_PEATONES");
            }
            //---//------------//----
            // [COMPOR]
            CMsb pMsbCompor = pMsbDataFile.FindKey("COMPOR");
            if (pMsbCompor != null)
            {
                m_InfoCompor.bTeatrillo = pMsbCompor.FindKeyedBool_OBL("TEATRILLO");
                m_InfoCompor.bAlemanesEscanean = pMsbCompor.FindKeyedBool_OBL("ALEMANES_ESCANEAN");
                m_InfoCompor.bArmaVirtual = pMsbCompor.FindKeyedBool_OBL("ARMA_VIRTUAL");
                m_InfoCompor.bUniformeVirtual = pMsbCompor.FindKeyedBool_OBL("UNIFORME_VIRTUAL");
                m_InfoCompor.bACubierto = pMsbCompor.FindKeyedBool_OBL("ACUBIERTO");
            }
            //---//------------//----
            // [GESTOR_APLICACION]
            CMsb pMsbGestorAplicacion = pMsbDataFile.FindKey("GESTOR_APLICACION");
            if (pMsbGestorAplicacion != null)
            {
                m_InfoGestorAplicacion.bUsaInterfazConsolas = pMsbGestorAplicacion.FindKeyedBool_OBL("INTERFAZ_CONSOLAS");
            }
            //---//------------//----
            //---- [TICKS_ARMAMENTO]
            CMsb pMsbTicksArmamento = pMsbDataFile.FindKey("TICKS_ARMAMENTO");
            if (pMsbTicksArmamento != null)
            {
                m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTCorto = pMsbTicksArmamento.FindKeyedInt_OBL("PISTOLA_NUM_TICKS_PREPARANDO_APUNTAR_T_CORTO");
                m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTMedio = pMsbTicksArmamento.FindKeyedInt_OBL("PISTOLA_NUM_TICKS_PREPARANDO_APUNTAR_T_MEDIO");
                m_InfoTicksArmamento.iPistolaNumTicksPreparandoApuntarTLargo = pMsbTicksArmamento.FindKeyedInt_OBL("PISTOLA_NUM_TICKS_PREPARANDO_APUNTAR_T_LARGO");
                m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTCorto = pMsbTicksArmamento.FindKeyedInt_OBL("RIFLE_NUM_TICKS_PREPARANDO_APUNTAR_T_CORTO");
                m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTMedio = pMsbTicksArmamento.FindKeyedInt_OBL("RIFLE_NUM_TICKS_PREPARANDO_APUNTAR_T_MEDIO");
                m_InfoTicksArmamento.iRifleNumTicksPreparandoApuntarTLargo = pMsbTicksArmamento.FindKeyedInt_OBL("RIFLE_NUM_TICKS_PREPARANDO_APUNTAR_T_LARGO");
                m_InfoTicksArmamento.iPistolaNumTicksRecargando = pMsbTicksArmamento.FindKeyedInt_OBL("PISTOLA_NUM_TICKS_RECARGANDO");
                m_InfoTicksArmamento.iRifleNumTicksRecargando = pMsbTicksArmamento.FindKeyedInt_OBL("RIFLE_NUM_TICKS_RECARGANDO");
            }
            //---//------------//----
            //---- [VISORES]
            CMsb pMsbVisores = pMsbDataFile.FindKey("VISORES");
            if (pMsbVisores != null)
            {
                m_InfoVisores.bScrollEnMargenes = pMsbVisores.FindKeyedBool_OBL("SCROLLENMARGENES");
            }
            //---//------------//----
            // [SONIDOS_LOGICOS]
            CMsb pMsbSonidosLogicos = pMsbDataFile.FindKey("SONIDOS_LOGICOS");
            if (pMsbSonidosLogicos != null)
            {
                CMsb pMsbInfoRadio = pMsbSonidosLogicos.FindKey("INFO_RADIO");
                // INFO_RADIO is looked up inside SONIDOS_LOGICOS, not at the top level of the
                // file.
                if (pMsbInfoRadio != null)
                {
                    // Stored before allocating, so the count is set even when it is 0 and no array
                    // is created.
                    m_InfoSonidosLogicos.iNumInfoRadio = pMsbInfoRadio.GetNumIndexed();
                    // A count of 0 leaves paInfoRadio null, and the loop below then does not run.
                    if (m_InfoSonidosLogicos.iNumInfoRadio > 0)
                        m_InfoSonidosLogicos.paInfoRadio = Arrays.NewArray<TInfoRadioSonidoLogico>(m_InfoSonidosLogicos.iNumInfoRadio);

                    for (int i = 0; i < m_InfoSonidosLogicos.iNumInfoRadio; ++i)
                    {
                        CMsb pItemInfoRadio = pMsbInfoRadio.GetByIndex(i);
                        // Only items with exactly two indexed children are read: child 0 is the
                        // Fli string and child 1 the radius. Any other item is skipped and its
                        // slot stays as allocated.
                        if (pItemInfoRadio.GetNumIndexed() == 2)
                        {
                            // Este en principio es un string
                            string pszFli = pItemInfoRadio.GetByIndex(0).GetStr();
                            // Only a four-character string is converted; for example "ABCD" is
                            // passed on, while "ABC" or "ABCDE" is replaced by the fallback string
                            // of four underscores.
                            if (Convert.ToString(pszFli).Length == 4)
                                m_InfoSonidosLogicos.paInfoRadio[i].Fli = Base.Str2Fli(pszFli);
                            else
                                m_InfoSonidosLogicos.paInfoRadio[i].Fli = Base.Str2Fli("____");
                            // The radius is taken as an int from the second child, with no range
                            // applied.
                            m_InfoSonidosLogicos.paInfoRadio[i].iRadio = pItemInfoRadio.GetByIndex(1).GetInt();
                        }
                    }
                }
            }



            // Unloaded only after every section has been copied into the groups, and only on this
            // branch, because nothing was loaded in the other.
            Globals.g_pGestorCMsb.UnLoadMsb(pInfo);
        }
        else
        {
            // With -1 Init leaves m_bOk false, and every group keeps the zeros set by BorraVars.
            iError = -1;
        }


        return iError;
    }
}
