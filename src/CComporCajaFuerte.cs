/// <summary>
/// Models a safe that opens once, with TInfoCajaFuerte holding the open flag registered with the
/// creature. Attach sets 2048u in the usable flags. The first MSG_ACTUASOBRE on a closed safe marks
/// it open, sets cursor flag 16u, clears the usable bit and leaves Run to play free sequence 0u on
/// its next call. m_bOk is set and cleared directly in this component.
/// </summary>
public class TInfoCajaFuerte
{
    public bool bAbierta;
    
    public int Serialise(ISavRW _pRW)
    {
        bAbierta = _pRW.savType(bAbierta);

        return Base.RET_OK;
    }


}



public class CCompor_CajaFuerte : CCompor
{
    private bool m_bPonSecuencia;

    private TInfoCajaFuerte m_Info = new TInfoCajaFuerte();


    public CCompor_CajaFuerte()
    {
        // Constructing runs BorraVars, so m_bOk starts false.
        BorraVars();
    }

    public override int Init(CMsb _data)
    {
        End();

        int sal = base.Init(_data);
        // Any result other than RET_FAIL marks the component ok, which gates End and Serialise.
        if (sal != Base.RET_FAIL)
        {
            m_bOk = true;
        }

        return sal;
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


    public override int Attach(CBicho _pb)
    {
        base.Attach(_pb);

    

        m_pBicho.SetTipoBicho(TipoBicho.TPB_CAJAFUERTE, m_Info);
        m_pBicho.GetFlagsUsable().Set(2048u);


        m_pBicho.Anim_Quieto(true);


        return Base.RET_OK;
    }

    public override void Detach()
    {
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, 0);
        m_pBicho.GetFlagsUsable().Clear(2048u);

        base.Detach();
    }


    public override void Run()
    {
        // Deferred from RecibeMensaje; runs once, clears itself and clears the usable bit again.
        if (m_bPonSecuencia)
        {
            m_pBicho.Anim_Quieto(false);
            m_pBicho.Anim_SetSecLibre(0u, -1.0F, 1.0F);

            m_pBicho.GetFlagsUsable().Clear(2048u);

            m_bPonSecuencia = false;
        }

    }

    public override void RecibeMensaje(int _msg, object objParam)
    {
        TMensaje msg = (TMensaje)_msg;

        if ((msg == TMensaje.MSG_ACTUASOBRE) && (!m_Info.bAbierta))
        {
            m_bPonSecuencia = true;
            m_Info.bAbierta = true;
            m_pBicho.GetFlagsCursor().Set(16u);
            m_pBicho.GetFlagsUsable().Clear(2048u);
        }

    }



    void BorraVars()
    {
        m_bOk = false;

        m_Info.bAbierta = false;

        m_bPonSecuencia = false;
    }

    void LiberaVars()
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
        
            m_Info.Serialise(_pRW);

            // A sequence still pending at save time plays after loading.
            m_bPonSecuencia = _pRW.savType(m_bPonSecuencia);

            if (_pRW.IsReading())
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_CAJAFUERTE, m_Info);
            }

        }

        return Base.RET_OK;
    }

}
