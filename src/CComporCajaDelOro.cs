/// <summary>
/// Carryable gold box with no configuration. Attach marks the creature TPB_CAJADELORO without an
/// info object, sets 65536u in its pickup flags and shows it still. Two messages start and end
/// being carried by another creature, whose reference is saved as a pointer.
/// </summary>
public class CComporCajaDelOro : CCompor
{

    private CBicho m_pBichoQueMeLleva;


    public CComporCajaDelOro()
    {
    }

    public override int Init(CMsb pMsb)
    {
        End();

        return base.Init(pMsb);
    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }

        // BorraVars runs on every End, even when not initialised, which is how Init resets the
        // carrier before base.Init.
        BorraVars();
    }




    public override void RecibeMensaje(int _msg, object objParam)
    {


        switch ((TMensaje)_msg)
        {



            case TMensaje.MSG_TE_COJO_PARA_LLEVARTE:

                // Ignored while already carried.
                if (m_pBichoQueMeLleva == null)
                {
                    m_pBichoQueMeLleva = (CBicho)objParam;
                    m_pBicho.Anim_Quieto(false);
                    m_pBicho.SetBichoRemolqueEnElQueEsta(m_pBichoQueMeLleva);
                }

                break;


            case TMensaje.MSG_DEJO_DE_LLEVARTE:

                if (m_pBichoQueMeLleva != null)
                {
                    m_pBichoQueMeLleva = null;
                    m_pBicho.SetBichoRemolqueEnElQueEsta(null);
                    // Release plays free sequence 4u, then returns to the still pose.
                    m_pBicho.Anim_SetSecLibre(4u, -1.0F, 1.0F);
                    m_pBicho.Anim_Quieto(true);
                }

                break;


        }



    }




    public override int Attach(CBicho pBicho)
    {
        int iReturn = base.Attach(pBicho);


        if (iReturn == Base.RET_OK)
        {
            m_pBicho.SetTipoBicho(TipoBicho.TPB_CAJADELORO, null);
            m_pBicho.GetFlagsCogible().Set(65536u);
            m_pBicho.Anim_Quieto(true);
        }

        return iReturn;
    }
    public override void Detach()
    {
        // Detach only drops the creature reference.
        m_pBicho = null;
    }







    public void BorraVars()
    {
        m_pBichoQueMeLleva = null;
    }


    public void LiberaVars()
    {
    }




    public override int Serialise(ISavRW _pRW)
    {

        if (_pRW.IsReading())
        {
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            m_pBichoQueMeLleva = _pRW.savPtr(m_pBichoQueMeLleva);
        }


        return Base.RET_OK;
    }
    
}
