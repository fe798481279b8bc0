/// <summary>
/// Target made of a creature, a dummy and a relative angle.
/// </summary>
public class TTarget
{
    //-------------------------------------------------------------------------
    public CBicho pBicho;
    public CDummy pDummy;
    /// <summary>
    /// CopyFrom copies the angle, but TargetsExactos and ClearTarget ignore it.
    /// </summary>
    public TAngulo AngRel;
    //-------------------------------------------------------------------------
    public void CopyFrom(TTarget aSrc)
    {
        pBicho = aSrc.pBicho;
        pDummy = aSrc.pDummy;
        AngRel = aSrc.AngRel;
    }
    //-------------------------------------------------------------------------
    public static bool TargetsExactos(TTarget Uno, TTarget Otro) { return ((Uno.pBicho == Otro.pBicho) && (Uno.pDummy == Otro.pDummy)); }
    /// <summary>
    /// Clears only the creature and the dummy; AngRel keeps its value.
    /// </summary>
    public static void ClearTarget(TTarget pTarget)
    {
        pTarget.pBicho = null;
        pTarget.pDummy = null;
    }
};//class TTarget
