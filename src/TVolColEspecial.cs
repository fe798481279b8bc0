/// <summary>
/// Per-volume data for a special collision volume: placement, sectors, and visit marks for sector
/// traversal.
/// </summary>
public class TVolColEspecial : ISavRWSerialise {
    public uint uFlags;					//uFlags de volPuntual
    public TVector3 vPos;				//Posicion volPuntual
    public TVector3 vPosSecundaria;
    public TAngulo tAng;				//Angulo del Volumen
    public CLinkedListPtr<TSector> SectoresTrameados = new CLinkedListPtr<TSector>();
    public uint uNumVisitaTramos;
    public TSector pSector;
    public TSector pSectorSecundario;
    public CVolColision pVolCol;
    /// <summary>
    /// The 1e8 start value never matches a real position, so the segments are generated on first
    /// use.
    /// </summary>
    public TVector3 vPosTramosCreados; //para fuerzaregeneracion tramos, hacemos vPosTramos.x++, exceptuando el 1e^8, no se regera nunca
    public TAngulo AngTramosCreados;

    public TVolColEspecial()
    {
        // Because the initial position is unreachable, ProvocaRegenacionTramos reports true until
        // segments are built at the real position.
        vPosTramosCreados = new TVector3(1.0e8f, 1.0e8f, 1.0e8f);
        uNumVisitaTramos = 0;
        uFlags = (uint) EFlags.FL_CLEAR;
    }
    // Flags
    public enum EFlags {
        FL_CLEAR = 0x00,
        FL_CHOCABLE = 0x01,					// flag para chocabilidad. Si activado, el volumen resuelve colisiones.
        FL_OCLUSOR = 0x02,					// Flag de occlusor. Pasa a True, si el cubo tapa la posible visibilidad de lo que hay detras de él.
        FL_ESQUIVABLE = 0x04				// Flag para las esquivabilidad. Si esta activado, Axel hace la cancion del esquiva sobrepasandolo y no choca con él,
        // A no ser que sea en plan suicidio.

    };
    

	//Miscelanea
	public void SetVisitado(uint uNumVisita) {
		uNumVisitaTramos = uNumVisita;
	}
	/// <summary>
	/// A visit counter avoids clearing marks: each traversal uses a new number, and anything
	/// holding an older number counts as unvisited.
	/// </summary>
	public bool EstaVisitado(uint uNumVisita) {
		return uNumVisita == uNumVisitaTramos;
	}

	public void FuerzaRegeneracionTramos() {
		// Bumping x makes the stored position differ from vPos, so the next check asks for
		// regeneration.
		++vPosTramosCreados.x;
	}
	public bool ProvocaRegenacionTramos() {
		//Si cambia algo de la posición o la rotación, hay que regenerar los tramos
		if(vPosTramosCreados.x != vPos.x || vPosTramosCreados.y != vPos.y || vPosTramosCreados.z != vPos.z || !tAng.EsIgual(AngTramosCreados)) {
			return true;
		}
		return false;
	}

	//Metodo Flags 
	public void SetFlags(uint flags) {
		// SetFlags ORs the bits in and ClrFlags removes them; UpdateFlags replaces the whole
		// value.
		uFlags |= flags;
	}
	public void ClrFlags(uint flags) {
		uFlags &= ~flags;
	}
	public void UpdateFlags(uint flags) {
		uFlags = flags;
	}
   
	public bool EsChocable()
	{
		if ((uFlags & (uint)EFlags.FL_CHOCABLE) == 0) return false;
		return true;
	}
	public bool EsOclusor()
	{
		if ((uFlags & (uint)EFlags.FL_OCLUSOR) == 0) return false;
		return true;
	}
	public bool EsEsquivable()
	{
		if ((uFlags & (uint)EFlags.FL_ESQUIVABLE) == 0) return false;
		return true;
	}
    
	/// <summary>
	/// On load the volume re-registers with the world, because the registry itself is not in the
	/// save.
	/// </summary>
	public int Serialise(ISavRW _pRW) {
		uFlags = _pRW.savType(uFlags);
		vPos = _pRW.savType(vPos);
		vPosSecundaria = _pRW.savType(vPosSecundaria);
		tAng = _pRW.savType(tAng);
		vPosTramosCreados = _pRW.savType(vPosTramosCreados);
		AngTramosCreados = _pRW.savType(AngTramosCreados);
		uNumVisitaTramos = _pRW.savType(uNumVisitaTramos);
		pSector = _pRW.savPtr(pSector);
		pSectorSecundario = _pRW.savPtr(pSectorSecundario);
		pVolCol = _pRW.savRegistro(pVolCol);
		if(_pRW.IsReading()) {
			Globals.g_pMundo.RegVolColisionEspecial(this);
		}
		return 0;
	}
}
