/// <summary>
/// Holds world and map positions plus a ready flag: Init stores both and sets the flag, End clears
/// it, and subclasses supply the bitmap name.
/// </summary>
public abstract class CPegotesMapa
{
    protected bool m_bOk;
    protected TVector3 m_vPosEnMundo;
    protected TVector2 m_vPosEnMapa;

    public CPegotesMapa()
    {
        m_bOk = false;
    }
    public bool Init(TVector3 vPosEnMundo, TVector2 vPosEnMapa)
    {
        m_vPosEnMundo = vPosEnMundo;
        m_vPosEnMapa = vPosEnMapa;
        m_bOk = true;

        // Always succeeds; subclasses read IsOk afterwards.
        return true;
    }
    public virtual void End()
    {
        m_bOk = false;
    }
    public bool IsOk()
    {
        return m_bOk;
    }
    public TVector2 GetPosEnMapa()
    {
        return m_vPosEnMapa;
    }
    public TVector3 GetPosEnMundo()
    {
        return m_vPosEnMundo;
    }

    public abstract string GetBitmapName();
}
