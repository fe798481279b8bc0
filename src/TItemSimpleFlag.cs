/// <summary>
/// Plain record pairing a simple item identifier with a flag value.
/// </summary>
public class TItemSimpleFlag
{
    public IdItemSimple.Val IdItem;
    public uint Flag;

    public TItemSimpleFlag()
    {
    }
}
