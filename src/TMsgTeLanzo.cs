/// <summary>
/// "You are thrown" message (TMensaje.MSG_TE_LANZO): who threw the item, where it lands and, when
/// thrown into a transfer, that transfer (whose position then sets the flight time).
/// </summary>
public class TMsgTeLanzo
{
    public CBicho pBichoLanzador;
    /// <summary>
    /// Initialized here so the sender can CopyFrom into a new message.
    /// </summary>
    public TDescriptorPosicion DescPosLanzamiento = new TDescriptorPosicion();
    public CBicho pTransfer;
}
