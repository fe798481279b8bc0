/// <summary>
/// Record of a sighting: the creature in pAlemanQueTeHaVisto, a count of those attending, where it
/// happened, and flag bits. F_PROCESADO_Y_ATENDER has both bits set (0x3).
/// </summary>
public class TINFO_TIO_EN_PELOTAS {

    public const uint F_NULO = 0;
    public const uint F_DEBES_ATENDER = (1u << 0);
    public const uint F_MSJ_PROCESADO = (1u << 1);
    public const uint F_PROCESADO_Y_ATENDER = (F_DEBES_ATENDER + F_MSJ_PROCESADO);

// El alemán que te ha visto.
public CBicho pAlemanQueTeHaVisto;
public uint uNumAlemanesAtendiendo;

public TDescriptorPosicion descPosDondeOcurrio = new TDescriptorPosicion();
public uint uFlags;
public TINFO_TIO_EN_PELOTAS() {
	pAlemanQueTeHaVisto = null;
	uNumAlemanesAtendiendo = 0;
	descPosDondeOcurrio.DP_NULL();
	uFlags = F_NULO;
}
}
