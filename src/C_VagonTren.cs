/// <summary>
/// A component with no behaviour of its own. Init counts as successful whenever base.Init does not
/// return 1, because the local init always yields true. On failure Init calls base.End and returns
/// 1; on success it returns 0. Attach and Detach only delegate to the base, and PostInit and Run do
/// nothing.
/// </summary>
public class C_VagonTren : CCompor
{
    // Public methods
    public C_VagonTren() { }

    public override int Init(CMsb _pInitData)
    {
        End();
        BorraVars();

        if (base.Init(_pInitData) != 1)
        {
            m_bOk = init(_pInitData);
            if (!m_bOk)
                base.End();
        }

        return m_bOk ? 0 : 1;
    }

    public override void PostInit()
    {
    }

    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }

    public override int Attach(CBicho _pBicho)
    {
        return base.Attach(_pBicho);
    }
    public override void Detach()
    {
        base.Detach();
    }

    // Private methods
    public void BorraVars()
    { }
    public void LiberaVars()
    { }
    public override void Run()
    {
    }

    bool init(CMsb _pInitData)
    {
        return (true);
    }
}
