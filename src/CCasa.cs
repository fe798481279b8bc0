/// <summary>
/// Tracks only whether the component is initialised: Init first ends any earlier state, then sets
/// m_bOk only when the base Init returns zero, and End releases once and clears the flag.
/// </summary>
public class CCasa : CCompor
{
    // Publico:
    public CCasa()
    {
        m_bOk = false;
    }

    public override int Init(CMsb pMsb)
    {
        End();
        if (base.Init(pMsb) != 0)
        {
            return 1;
        }
        m_bOk = true;
        return 0;
    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
            m_bOk = false;
        }
    }


    public override void RecibeMensaje(int iMensaje, object objParam)
    {
    }


    public override int Attach(CBicho pBicho)
    {
        base.Attach(pBicho);
        return 0;
    }


    public override void Detach()
    {
        m_pBicho = null;
    }

    public void BorraVars()
    {
    }


    public void LiberaVars()
    {
    }
}
