/// <summary>
/// Component with no state of its own. Init, End, Attach and Serialise only defer to CCompor, and
/// messages are ignored.
/// </summary>
public class CComporCache : CCompor
{

    public CComporCache()
    {
    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        return base.Init(pMsb);
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }



    public override int Attach(CBicho pBicho)
    {
        return base.Attach(pBicho);
    }

    public override void Detach()
    {

        // Clears the value 1024u from the usable flags, then drops the creature reference.
        m_pBicho.GetFlagsUsable().Clear(1024u);

        m_pBicho = null;
    }



    public override void RecibeMensaje(int iMensaje, object objParam)
    {
    }


    public override int Serialise(ISavRW _pRW)
    {

        if (_pRW.IsReading())
        {
            BorraVars();
        }


        base.Serialise(_pRW);


        return Base.RET_OK;
    }



    void BorraVars()
    {
    }


    void LiberaVars()
    {
    }


}
