/// <summary>
/// Bits of a creature's flash flags (CBicho.FlagsFlash_*), one per reason to draw its outline.
/// ComprobacionesFlasheable tests them in priority order: selection (64), click (32, timed by
/// the click countdown) and inventory view (128, timed by the container countdown).
/// </summary>
public static class CFlashBichoConstants
{
	public const uint TFLASHBICHO_POR_CLICK = 32u;
	public const uint TFLASHBICHO_POR_SELECCION = 64u;
	public const uint TFLASHBICHO_POR_VERAINVENTARIO = 128u;
}
