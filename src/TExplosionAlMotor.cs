/// <summary>
/// Información de qué explosión se envía o si se machaca o no la explosión con el dummy.
/// </summary>
public class TExplosionAlMotor
{
    public TDatosExplosion DatosExplosion = new TDatosExplosion();

    /// <summary>
    /// ¿Es la explosión del dummy? En este caso se ignora <see cref="DatosExplosion"/> y se machaca con la explosión por defecto del dummy.
    /// </summary>
    public bool bDummyExplosionado;
}
