/// <summary>
/// Two plain records. TLambdaPared holds a float value, a start-of-segment flag, an entity and an
/// edge index, and CopyFrom copies the entity through its own CopyFrom. TParedAfectada pairs a wall
/// with a set of these records.
/// </summary>
public class TLambdaPared
{
    public float fLambda;

    public bool bLambdaComienzoTramo;

    public TAlgoEsquivable EnteResponsable = new TAlgoEsquivable();

    public int iIndiceAristaPoly;

    public void CopyFrom(TLambdaPared aSrc)
    {
        fLambda = aSrc.fLambda;
        bLambdaComienzoTramo = aSrc.bLambdaComienzoTramo;
        EnteResponsable.CopyFrom(aSrc.EnteResponsable);
        iIndiceAristaPoly = aSrc.iIndiceAristaPoly;
    }
}
public class TParedAfectada
{
    public TPared pPared;

    public CDynamicSet<TLambdaPared> pConjuntoLambdas;

    /// <summary>
    /// Matches only when both endpoints have exactly equal x and y in the same order, so a wall
    /// with its endpoints swapped does not match.
    /// </summary>
    public bool QuickCompare(TPared aTest)
    {
        if (pPared.pV0.Coords.x == aTest.pV0.Coords.x && pPared.pV0.Coords.y == aTest.pV0.Coords.y && pPared.pV1.Coords.x == aTest.pV1.Coords.x)
        {
            return pPared.pV1.Coords.y == aTest.pV1.Coords.y;
        }
        return false;
    }
}
