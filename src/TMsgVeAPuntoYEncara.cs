/// <summary>
/// Move order: reach DescPos, then turn to Orientacion.
/// </summary>
public class TMsgVeAPuntoYEncara
{
    // Orientacion final a la que hay que llegar
    public TAngulo Orientacion;
    /// <summary>
    /// Initialized here so a new message always carries a position.
    /// </summary>
    public TDescriptorPosicion DescPos = new TDescriptorPosicion();
}
