using UnityEngine;
using static GlobalMembers;

/// <summary>
/// Trailing bounce visual that follows an actor while its motor runs. Once the motor stops, it
/// waits until the visual is no longer drawn and then removes the actor.
/// </summary>
public class CComporRebote : CCompor
{
    const int E_REBOTANDO = 0;
    const int E_ESPERANDO_DESAPARECER = 1;

    int m_iEstado;
    string m_sABI;
    //Visual dinámico para los rebotes que dejan los personajes al moverse rápidamente
    CAnimChumis m_Anim = new CAnimChumis();

    public CComporRebote() { }

    /// <summary>
    /// Returns 0 on success. Any result from InitBase other than 1 is taken as success here.
    /// </summary>
    public int Init(string _pszABI)
    {
        End();
        BorraVars();
        int _iError = base.InitBase();
        if (_iError != 1)
        {
            m_sABI = _pszABI;
            m_bOk = true;
            _iError = m_bOk ? 0 : 1;
        }

        return _iError;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Run()
    {
        switch (m_iEstado)
        {
            //Mientras esté rebotando mantenemos su Anim a su ángulo y posición
            case E_REBOTANDO:
                run_rebotando();
                break;
            //Una vez parado, comprobamos que su dibujado esté acabado
            case E_ESPERANDO_DESAPARECER:
                {
                    run_esperando_desaparecer();
                    break;
                }
            default:
                break;
        }
    }

    public override int Attach(CBicho _pBicho)
    {
        int _iError;
        if ((_iError = base.Attach(_pBicho)) != 1)
        {
            // The visual is placed only if its Init does not return 1. Its start position and
            // angle are taken from the actor.
            if (m_Anim.Init(m_pBicho.m_nEscenario, m_sABI, null, m_pBicho.GetToken(), ETipoVisualDinamico.TVD_NORMAL) != 1)
            {
                m_Anim.InitVolCilindro(10, 10);
                m_Anim.SetPosicion(m_pBicho.GetPos());
                m_Anim.SetAngulo(m_pBicho.GetAngulo());
            }
        }
        return _iError;
    }
    public override void Detach()
    {
        base.Detach();
    }

    public void BorraVars()
    {
        m_iEstado = E_REBOTANDO;
        m_sABI = "";
    }

    public void LiberaVars()
    {
        // NADA
    }

    private void run_rebotando()
    {
        CMotor pAMotor = m_pBicho.GetMotor();
        if (pAMotor != null)
        {
            // A missing motor leaves the state unchanged. A motor not executing moves the visual
            // to the background and starts the wait to disappear.
            if (pAMotor.GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
            {
                m_Anim.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_FONDO);
                m_iEstado = E_ESPERANDO_DESAPARECER;
            }
            else
            {
                m_Anim.SetPosicion(m_pBicho.GetPos());	//Su posición será la del personaje
                TAngulo aAux = new TAngulo();
                aAux.SetGrados(m_pBicho.GetAngulo().GetGrados()+ 180);    //y su ángulo será el opuesto al del personaje
                m_Anim.SetAngulo(aAux);
                m_Anim.Run();
            }
        }
    }



    //
    //	Si ha acabado de dibujarse, lo borramos del mapa
    //
    	private void run_esperando_desaparecer()
    	{
    		//	Si ha pintado éste frame, pasamos (no lo borremos aún)
    		if(!m_Anim.GetVisualDinamico().FueDibujadoElTick(Globals.g_pJuego.GetLastDrawTick()))
    		Globals.g_pMundo.SentenciaBicho(m_pBicho);
    	}

    /// <summary>
    /// The state, the model name and the visual are saved in this order.
    /// </summary>
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);

        if (IsOk())
        {
            m_iEstado = _pRW.savType(m_iEstado);
            m_sABI = (_pRW.savStandardSerialise(m_sABI));
            m_Anim.Serialise(_pRW);
        }


        return 0;
    }
}
