/// <summary>
/// Adds a bitmap name to the base positions: Init resets, stores the positions, and keeps the
/// object ready only when a non-null name is given.
/// </summary>
public class CPegotesMapa2D : CPegotesMapa
{
    private string m_bitmapName;
    public CPegotesMapa2D() : base()
    {
    }
    public bool Init(TVector3 vPosEnMundo, TVector2 vPosEnMapa, string aBitmapName)
    {
        End();

        base.Init(vPosEnMundo, vPosEnMapa);

        if (IsOk() && aBitmapName != null)
        {
            m_bitmapName = aBitmapName;
        }
        else
            base.End();

        return IsOk();
    }

    public override void End()
    {
        if (IsOk())
        {
            base.End();
        }
    }

    override public string GetBitmapName()
    {
        return m_bitmapName;
    }
}
