/// <summary>
/// Per-camera view of a scene: rotation, tilt, pivot, background photo and object volume masks.
/// </summary>
public class CCamaraEscenarioVisual {
    //####################################################################
    // FUNCIONES PUBLICAS
    public CCamaraEscenarioVisual() {
        // The background bitmap exists from construction and survives End and Init.
        this.m_pEscenario = null; this.m_pBitmapFondo = new CBitmapFondo(); // Guarda los datos.
    }

    public int Init(CEscenarioMundoVisual pEscenario, uint uNumCamara) {
        End(); // por si estaba inicializado se libera
        m_pEscenario = pEscenario;
        // The default tilt is 90 degrees with no rotation and the pivot at the origin.
        m_giro.SetZero(); m_inclinacion.SetGrados(90);
        GlobalMembers.SetVector(ref m_vPivote, 0, 0);
        this.m_flags = (0);
        this.m_nMascarasVolumen = (0);
        this.m_paMascarasVolumen = null;
        this.m_pabDatosMascaras = null;
        this.m_uNumCamara = uNumCamara;
        // Only the last camera is the overhead one, and only when the scene includes an overhead
        // view.
        m_bZenital = pEscenario.GetIncluyeVistaZenital() && (uNumCamara == pEscenario.GetNumCamaras() - 1);
        return 0;
    }
    public void End() {
        // IsOk depends on the scene being set, so End does nothing until Init has run.
        if (IsOk()) {
            this.m_pEscenario = null;
            // borra los datos de las mascaras
            this.m_paMascarasVolumen = null;
            this.m_pabDatosMascaras = null;
        }
    }
    public bool IsOk() {
        return this.m_pEscenario != null;
    }

    public bool IsLoaded() {
        return (this.m_flags & FLAG_LOADED) != 0;
    }

    public bool IsMasksLoaded() {
        return (this.m_flags & FLAG_MASKSLOADED) != 0;
    }

    public TAngulo GetGiro() {
        return this.m_giro;
    }
    public TAngulo GetInclinacion() {
        return this.m_inclinacion;
    }
    public TVector2 GetPivote() {
        return this.m_vPivote;
    }

    public CBitmapFondo GetFondo() {
        return this.m_pBitmapFondo;
    }

    public uint GetNumCamara() {
        return this.m_uNumCamara;
    }

    public bool EsZenital() {
        return m_bZenital;
    }

    // MASCARAS DE OBJETOS
    public int InitMascarasVolumen(uint nMascarasVolumen, uint uTamTotal) {
        int iStatus = 0;
        if (!IsOk()) {
            iStatus = 1;
        }
        else {
            // no liberar datos ni con error. Si tira bien nuevos, si no tira 
            // entonces se queda con los antiguos
            this.m_paMascarasVolumen = null;
            // The old masks are always dropped; the count is stored before allocation and reset to
            // zero on failure.
            this.m_nMascarasVolumen = nMascarasVolumen;
            if (nMascarasVolumen > 0) {
                // With a count of zero no mask data is allocated and the old byte buffer is kept.
                this.m_pabDatosMascaras = new byte[uTamTotal];
                // Se inicializan a null como preparacion a Init
                this.m_paMascarasVolumen = Arrays.NewArray<CMascarasVolumenCamara>(nMascarasVolumen); // alojamiento rapido cero
                if ((this.m_paMascarasVolumen == null) || (this.m_pabDatosMascaras == null)) {
                    this.m_pabDatosMascaras = null;
                    this.m_paMascarasVolumen = null;
                    this.m_nMascarasVolumen = 0;
                    iStatus = 1;
                }
            }
        }
        return iStatus;
    }

    public void LiberaMascarasVolumen() {
        this.m_paMascarasVolumen = null;
        this.m_pabDatosMascaras = null;
        this.m_nMascarasVolumen = 0;
        return;
    }

    // indica el numero de volumenes de los objetos
    public uint GetNumMascarasVolumen() {
        return this.m_nMascarasVolumen;
    }

    // lee la mascara en el raster dado
    public CMascarasVolumenCamara GetMascaraVolumen(uint nMascara) {
        // Does no range check; nMascara must be below GetNumMascarasVolumen.
        return this.m_paMascarasVolumen[nMascara];
    }

    // devuelve un vector de mascaras en bruto 
    public CMascarasVolumenCamara[] GetMascarasVolumen() {
        return this.m_paMascarasVolumen;
    }

    // devuelve los datos de mascaras de volumen en bruto por si los necesitan para modificarlos
    public byte[] GetDatosMascaras() {
        return this.m_pabDatosMascaras;
    }

    /// <summary>
    /// Replaces the buffer without checking its size against the masks.
    /// </summary>
    public void SetDatosMascaras(byte[] pData) {
        m_pabDatosMascaras = pData;
    }

    // - CTransformableObjetoVisual::
    public void SetTransformacion(TAngulo giro, TAngulo inclinacion, TVector2 vPivote)
    {
        // Angles are copied into the camera's own values; the pivot is assigned.
        m_giro.CopyFrom(giro);
        m_inclinacion.CopyFrom(inclinacion);
        m_vPivote = vPivote;
    }

    // CCamaraEscenarioVisual
    public void MarkAsLoaded(bool bLoaded) {
        // Sets or clears only the loaded bit and leaves the other flags as they are.
        this.m_flags = (bLoaded ? (this.m_flags | FLAG_LOADED) : (this.m_flags & ~FLAG_LOADED));
    }

    public void MarkMasksLoaded(bool bLoaded) {
        this.m_flags = (bLoaded ? (this.m_flags | FLAG_MASKSLOADED) : (this.m_flags & ~FLAG_MASKSLOADED));
    }

    //####################################################################
    // VARS
    private const uint FLAG_LOADED = 0x02;
    private const uint FLAG_MASKSLOADED = 0x04;

    private CEscenarioMundoVisual m_pEscenario;
    private uint m_flags;
    private uint m_uNumCamara;
    private bool m_bZenital; // es camara zenital 
    private TAngulo m_giro; // para rotar la geometria en el eje Y // angulo de tipo TAngulo
    private TAngulo m_inclinacion; //para rotar la geometri,a con respecto al eje X
    private TVector2 m_vPivote; // punto pivote para la rotacion 
    private CBitmapFondo m_pBitmapFondo; // foto de fondo , va a memoria de bitmap
    // mascaras volumen de los objetos en el escenario
    private uint m_nMascarasVolumen;
    private CMascarasVolumenCamara[] m_paMascarasVolumen;
    private byte[] m_pabDatosMascaras;
}
