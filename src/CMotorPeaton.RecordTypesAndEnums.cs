/// <summary>
/// Bundles one activity entry for the pedestrian motor, together with the serialisable record of a
/// scenario transfer point and the enums that the motor's modes and activities draw on. The
/// constructor casts its enum arguments to uint, and single-bit tests then read the stored flag
/// word back. The transfer record moves each field through an ISavRW in a fixed order. The nested
/// enums name the motor's flags, modes, bone indices and activity kinds.
/// </summary>
public class TRegistroEstados
{
    public uint uActividad;
    public uint uEstadoFallar;
    public uint uFlags;
    public bool bActivo;
    public delegate void PFSubRunDelegate(CMotorPeaton UnnamedParameter);
    public TRegistroEstados.PFSubRunDelegate PFSubRun;
    /// <summary>
    /// Activity, failure state and flags are each stored as the uint of the enum passed in. The
    /// sub-run delegate is kept exactly as given and takes the motor as its only argument.
    /// </summary>
    public TRegistroEstados(CMotorPeaton.TipoActividad anActiv, EstadosMotorPeaton aEstados, FlagsEstados aFlags, bool anActive, TRegistroEstados.PFSubRunDelegate aDele)
    {
        this.uActividad = (uint)anActiv;
        this.uEstadoFallar = (uint)aEstados;
        this.uFlags = (uint)aFlags;
        this.bActivo = anActive;
        this.PFSubRun = aDele;
    }
    /// <summary>
    /// Each query below masks a single bit of uFlags. For example, with uFlags = 5 (bits 1 and 4),
    /// InterrupcionDiferida and PausarHerido return true and SecuenciaLibre returns false.
    /// </summary>
    public bool InterrupcionDiferida()
    {
        return (this.uFlags & 1u) != 0;
    }
    public bool SecuenciaLibre()
    {
        return (this.uFlags & 2u) != 0;
    }
    public bool PausarHerido()
    {
        return (this.uFlags & 4u) != 0;
    }
    public bool DespegadoSuelo()
    {
        return (this.uFlags & 8u) != 0;
    }
    public bool RestringirVelocidad()
    {
        return (this.uFlags & 16u) != 0;
    }
    /// <summary>
    /// The mask here is 64, not 32: the next query after RestringirVelocidad tests the bit after
    /// next.
    /// </summary>
    public bool IntTerminaHorizontal()
    {
        return (this.uFlags & 64u) != 0;
    }
    public bool IntTerminaEnFachada()
    {
        return (this.uFlags & 128u) != 0;
    }
}
public class TEscalaInterescenario : ISavRWSerialise
{
    public TVector3 v3Punto;
    public TAngulo Angulo;
    public int iEscenario;
    public bool bIntercambio;
    public bool bEsDePaso;
    public TVector3 v3PuntoAcceso;
    public TAngulo aAnguloAcceso;
    /// <summary>
    /// The field starts as a non-null string, so a Serialise call made before any assignment still
    /// hands savStandardSerialise a string.
    /// </summary>
    public string szABI_Asociado = "";
    public int iZBias;
    public float fFactorVolumenRender;
    public bool bVisibleDeAQuiParaArriba;
    /// <summary>
    /// Only the scenario index (set to -1) and the Z bias (set to 0) are reset; every other field
    /// keeps its value.
    /// </summary>
    public void Init()
    {
        this.iEscenario = -1;
        this.iZBias = 0;
    }
    /// <summary>
    /// Fields pass through _pRW in a fixed sequence and are reassigned from each call's return.
    /// Reordering, adding or removing a line changes the sequence the stream sees. The method
    /// returns 0 on every path.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        this.v3Punto = _pRW.savType(this.v3Punto);
        this.Angulo = _pRW.savType(this.Angulo);
        this.iEscenario = _pRW.savType(this.iEscenario);
        this.bIntercambio = _pRW.savType(this.bIntercambio);
        this.bEsDePaso = _pRW.savType(this.bEsDePaso);
        this.v3PuntoAcceso = _pRW.savType(this.v3PuntoAcceso);
        this.aAnguloAcceso = _pRW.savType(this.aAnguloAcceso);
        // The string is the only field routed through savStandardSerialise instead of savType.
        this.szABI_Asociado = _pRW.savStandardSerialise(this.szABI_Asociado);
        this.iZBias = _pRW.savType(this.iZBias);
        this.fFactorVolumenRender = _pRW.savType(this.fFactorVolumenRender);
        this.bVisibleDeAQuiParaArriba = _pRW.savType(this.bVisibleDeAQuiParaArriba);
        return 0;
    }
}
public partial class CMotorPeaton : CMotor
{
    /// <summary>
    /// The animation values are distinct powers of two, from 1 up to 16384, so they can be OR-ed
    /// into one mask and tested bit by bit.
    /// </summary>
    private enum PeatonFlag : uint
    {
        FL_ANIM_SUBIR_ESCALERAS = 1,
        FL_ANIM_BAJAR_ESCALERAS = 2,
        FL_ANIM_CORRER_SUBIR_ESCALERAS = 4,
        FL_ANIM_CORRER_BAJAR_ESCALERAS = 8,
        FL_ANIM_ESCALAR_MURO = 16,
        FL_ANIM_COMIENZA_ANDAR_GIRO = 32,
        FL_ANIM_GIRO_ESTATICO = 64,
        FL_ANIM_GIRO_CORRIENDO = 128,
        FL_ANIM_NUEVA_ESCALADA = 256,
        FL_ANIM_FRENADA = 512,
        FL_ANIM_ARRASTRARSE_GIRO = 1024,
        FL_ANIM_SALTAR_VALLA_DESDE_FACHADA = 2048,
        FL_ANIM_SALTAR_VALLA_DESDE_FACHADA_ENANA = 4096,
        FL_ANIM_PEGAR_FACHADA_POR_VALLA = 8192,
        FL_ANIM_SALIR_DE_FACHADA_POR_ARRIBA = 16384,
        FL_NONE = 0,
        FL_RECIEN_AUTOTRANSFERIDO = 1,
    }
    private enum ModoDeLadoMotor
    {
        MODO_DE_LADO_MOTOR_NINGUNO,
        MODO_DE_LADO_MOTOR_ANDANDO
    }
    private enum ModoCambioModoMotor
    {
        MODO_CAMBIO_MODO_MOTOR_NINGUNO
    }
    private enum ModoHorizontalMotor
    {
        MODO_HORIZONTAL_MOTOR_NINGUNO,
        MODO_HORIZONTAL_MOTOR_NADANDO,
        MODO_HORIZONTAL_MOTOR_ANDANDO,
        MODO_HORIZONTAL_MOTOR_AGACHADO,
        MODO_HORIZONTAL_MOTOR_ENCORVADO,
        MODO_HORIZONTAL_MOTOR_LLEVANDO_ALGO,
        MODO_HORIZONTAL_MOTOR_ARRASTRANDO_CABLE
    }
    private enum Modo3DFreeMotor
    {
        MODO_3DFREE_MOTOR_NINGUNO,
        MODO_3DFREE_MOTOR_BUCEANDO
    }
    private enum ModoEstaticoMotor
    {
        MODO_ESTATICO_MOTOR_NINGUNO,
        MODO_ESTATICO_MOTOR_ARRODILLADO,
        MODO_ESTATICO_MOTOR_TUMBADO,
        MODO_ESTATICO_MOTOR_VENTANA_ABAJO,
        MODO_ESTATICO_MOTOR_VENTANA_LATERAL,
        MODO_ESTATICO_MOTOR_VIGILANDO_VENTANA,
        MODO_ESTATICO_MOTOR_PARAPETADO_ABAJO,
        MODO_ESTATICO_MOTOR_PARAPETADO_LATERAL,
        MODO_ESTATICO_MOTOR_PARAPETADO_ALTO,
        MODO_ESTATICO_MOTOR_BUSCANDO_EN_VENTANA
    }
    private enum ModoIninterrumpibleMotor
    {
        MODO_ININTERRUMPIBLE_MOTOR_NINGUNO,
        MODO_ININTERRUMPIBLE_MOTOR_CAYENDO,
        MODO_ININTERRUMPIBLE_MOTOR_ENCARAMANDOSE,
        MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VALLA,
        MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_AL_VACIO,
        MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_VENTANA,
        MODO_ININTERRUMPIBLE_MOTOR_DERRIBANDO_PUERTA,
        MODO_ININTERRUMPIBLE_MOTOR_SALTANDO_ACANTILADO
    }
    /// <summary>
    /// Members number from 0 in order, so HCOCODRILO_NUM equals 7, the count of bones listed before
    /// it.
    /// </summary>
    private enum THuesosCocodrilo
    {
        HCOCODRILO_RAIZ = 0,
        HCOCODRILO_PECHO,
        HCOCODRILO_CUELLO,
        HCOCODRILO_COLA1,
        HCOCODRILO_COLA2,
        HCOCODRILO_COLA3,
        HCOCODRILO_COLA4,
        HCOCODRILO_NUM
    }
    /// <summary>
    /// The layout matches the crocodile enum: HMORSA_NUM is 7, one past HMORSA_COLA4 at 6.
    /// </summary>
    private enum THuesosMorsa
    {
        HMORSA_RAIZ = 0,
        HMORSA_PECHO,
        HMORSA_CUELLO,
        HMORSA_COLA1,
        HMORSA_COLA2,
        HMORSA_COLA3,
        HMORSA_COLA4,
        HMORSA_NUM
    }
    /// <summary>
    /// TAT_NINGUNO is 0, the default value of a field of this type.
    /// </summary>
    private enum TTipoAnimalTorsionable
    {
        TAT_NINGUNO = 0,
        TAT_MORSA,
        TAT_COCODRILO
    }
    /// <summary>
    /// Values run from 0 (ACTIVIDAD_HORIZONTAL) to 19 (ACTIVIDAD_NO_ESPECIFICA). TRegistroEstados
    /// stores them cast to uint in uActividad.
    /// </summary>
    public enum TipoActividad
    {
        ACTIVIDAD_HORIZONTAL,
        ACTIVIDAD_HORIZONTAL_DE_LADO,
        ACTIVIDAD_ESQUINA,
        ACTIVIDAD_ESCALANDO,
        ACTIVIDAD_ESCALANDO_GANCHO,
        ACTIVIDAD_PASANDO_CABLE,
        ACTIVIDAD_PASANDO_CANALON,
        ACTIVIDAD_PEGADO_PARED,
        ACTIVIDAD_TREPANDO,
        ACTIVIDAD_TREPANDO_POSTE,
        ACTIVIDAD_3DFREE,
        ACTIVIDAD_CAMBIANDO_MODO,
        ACTIVIDAD_ESTATICA,
        ACTIVIDAD_ININTERRUMPIBLE,
        ACTIVIDAD_FUNERARIA,
        ACTIVIDAD_FACHADA,
        ACTIVIDAD_EXTERIOR_HABITACULO,
        ACTIVIDAD_HABITACULO,
        ACTIVIDAD_ARRASTRANDO_CABLE_GARFIO,
        ACTIVIDAD_NO_ESPECIFICA,
        // Walking is the horizontal activity, under the name some callers use.
        ACTIVIDAD_ANDAR = ACTIVIDAD_HORIZONTAL
    }
    /// <summary>
    /// The members are implicitly numbered 0 to 5, with FINGOTOBUSC_NINGUNO last at 5, not at 0.
    /// </summary>
    private enum TFinGotoBusc
    {
        FINGOTOBUSC_RECTO,
        FINGOTOBUSC_IZQ,
        FINGOTOBUSC_DER,
        FINGOTOBUSC_CLOCKW_ENRUTADO,
        FINGOTOBUSC_COUNTERCLOCW_ENRUTADO,
        FINGOTOBUSC_NINGUNO
    }
    /// <summary>
    /// The members are public and implicitly numbered 0 to 5 in the order listed.
    /// </summary>
    public enum TiposFuncionVolumenValido
    {
        PF_VOLVALIDO_ANDANDO,
        PF_VOLVALIDO_NADANDO,
        PF_VOLVALIDO_AGACHADO,
        PF_VOLVALIDO_AGACHADO_ALAMBRADA,
        PF_VOLVALIDO_BUCEANDO,
        PF_VOLVALIDO_ALAMBRADA
    }
}
