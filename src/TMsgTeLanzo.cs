/// <summary>
/// Data of MSG_TE_LANZO: who throws the object, where it is thrown to and the transfer it is thrown
/// through (null when none).
/// </summary>
public class TMsgTeLanzo
{
    public CBicho pBichoLanzador;
    /// <summary>
    /// Initialized here so a new message always carries a position, as senders copy into it.
    /// </summary>
    public TDescriptorPosicion DescPosLanzamiento = new TDescriptorPosicion();
    public CBicho pTransfer;
}
