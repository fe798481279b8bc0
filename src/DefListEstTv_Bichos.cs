/// <summary>
/// Plain records for bicho data: a flag word with a weapon id, a state-jump entry, and a set of
/// animation parameters. TINFO_ALESCRIPT and ANIM_COSTUMBRISTA read and write their fields through
/// ISavRW in a fixed order, which must be the same when reading as when writing.
/// </summary>
public class TINFO_ALESCRIPT
{
	public const uint F_NULO = 0U;
	/// <summary>
	/// These are separate bits, so both can be set in uFlags at once. For example, 3 means both
	/// F_PUEDE_SALIR_DEL_SITIO and F_ARMADO.
	/// </summary>
	public const uint F_PUEDE_SALIR_DEL_SITIO = 1U;
	public const uint F_ARMADO = 2U;
	public uint uFlags;
	public uint uIdArma;
	public void Clear()
	{
		// Clear returns the flags to F_NULO and the weapon id to 0.
		this.uFlags = 0U;
		this.uIdArma = 0U;
	}
	public int Serialise(ISavRW _pRW)
	{
		this.uFlags = _pRW.savType(this.uFlags);
		this.uIdArma = _pRW.savType(this.uIdArma);
		return 0;
	}
}

/// <summary>
/// Pairs a flag value with a target state number and a bool stored as bLlamaASalirDelEstado.
/// </summary>
public class TEST_EV
{
	public const uint FTV_FIN = 0U;
	public uint uFlag;
	public uint uEstadoASaltar;
	public bool bLlamaASalirDelEstado;
	/// <summary>
	/// The default constructor leaves uFlag at FTV_FIN (0) and the bool false. The three-argument
	/// constructor instead defaults the bool to true when it is omitted.
	/// </summary>
	public TEST_EV()
	{
		this.uFlag = 0U;
		this.uEstadoASaltar = 0U;
		this.bLlamaASalirDelEstado = false;
	}
	public TEST_EV(uint _uFlag, uint _uEstadoASaltar, bool _bLlamaASalirDelEstado = true)
	{
		this.uFlag = _uFlag;
		this.uEstadoASaltar = _uEstadoASaltar;
		this.bLlamaASalirDelEstado = _bLlamaASalirDelEstado;
	}
}

public class ANIM_COSTUMBRISTA : ISavRWSerialise
{
	public ANIM_COSTUMBRISTA()
	{
		this.iTiempoTotal = 0;
		this.uAnim1 = 0U;
		this.uMinVecesAnim1 = 0U;
		this.uMaxVecesAnim1 = 0U;
		this.bHayAnim2 = false;
		this.uAnim2 = 0U;
		this.uMinVecesAnim2 = 0U;
		this.uMaxVecesAnim2 = 0U;
		this.bHayAnimInicio = false;
		this.uAnimInicio = 0U;
		this.bHayAnimFinal = false;
		this.uAnimFinal = 0U;
	}
	/// <summary>
	/// Fields are handled in declaration order. Changing this sequence makes existing saved data
	/// read into the wrong fields.
	/// </summary>
	public int Serialise(ISavRW _pRW)
	{
		this.iTiempoTotal = _pRW.savType(this.iTiempoTotal);
		this.uAnim1 = _pRW.savType(this.uAnim1);
		this.uMinVecesAnim1 = _pRW.savType(this.uMinVecesAnim1);
		this.uMaxVecesAnim1 = _pRW.savType(this.uMaxVecesAnim1);
		this.bHayAnim2 = _pRW.savType(this.bHayAnim2);
		this.uAnim2 = _pRW.savType(this.uAnim2);
		this.uMinVecesAnim2 = _pRW.savType(this.uMinVecesAnim2);
		this.uMaxVecesAnim2 = _pRW.savType(this.uMaxVecesAnim2);
		this.bHayAnimInicio = _pRW.savType(this.bHayAnimInicio);
		this.uAnimInicio = _pRW.savType(this.uAnimInicio);
		this.bHayAnimFinal = _pRW.savType(this.bHayAnimFinal);
		this.uAnimFinal = _pRW.savType(this.uAnimFinal);
		return 0;
	}
	/// <summary>
	/// Each optional animation id is stored next to a bHay bool. Animations 1 and 2 each carry a
	/// minimum and maximum count.
	/// </summary>
	public int iTiempoTotal;
	public uint uAnim1;
	public uint uMinVecesAnim1;
	public uint uMaxVecesAnim1;
	public bool bHayAnim2;
	public uint uAnim2;
	public uint uMinVecesAnim2;
	public uint uMaxVecesAnim2;
	public bool bHayAnimInicio;
	public uint uAnimInicio;
	public bool bHayAnimFinal;
	public uint uAnimFinal;
}
