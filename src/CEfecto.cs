/// <summary>
/// Base class for one-off effects attached to a bicho at a position and sector. Init records these
/// and marks the effect OK only when both bicho and sector are non-null. Subclasses drive it with
/// Start and then repeated Run, and set m_bStarted and m_bFinished.
/// </summary>
public abstract class CEfecto
{
    private bool m_bOk;

    protected CBicho m_pBicho;

    protected TVector3 m_vec3Pos;

    protected TSector m_pSector;

    protected bool m_bStarted;

    protected bool m_bFinished;

    public abstract void Start();

    public abstract void Run();

    public CEfecto()
    {
        m_bOk = false;
    }

    public int Init(CBicho pBicho, TVector3 pPos, TSector pSector)
    {
        End();
        BorraVars();
        int result = 1;
        if (pBicho != null && pSector != null)
        {
            m_pBicho = pBicho;
            m_vec3Pos = pPos;
            m_pSector = pSector;
            m_bOk = true;
            result = 0;
        }
        return result;
    }

    public virtual void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public bool IsFinished()
    {
        return m_bFinished;
    }

    /// <summary>
    /// m_bFinished starts as true, so an effect that was never started already reports IsFinished.
    /// </summary>
    private void BorraVars()
    {
        m_pBicho = null;
        m_vec3Pos = TVector3.Zero;
        m_pSector = null;
        m_bStarted = false;
        m_bFinished = true;
    }

    private void LiberaVars()
    {
    }
}
