/// <summary>
/// Plays a 2D animation at a fixed place and ends a tick after its last frame has been shown.
/// </summary>
public class CChumi_Anim2d : CChuminada
{
    public CChumi_Anim2d()
    {
        BorraVars();
    }
    public override int Init(CMsb _pdata)
    {
        End();
        int iRetVal = base.Init(_pdata);
        // A return of 1 means failure; any other value counts as success.
        if (iRetVal != 1)
        {
            TVector3 vPos = new TVector3();
            TAngulo Angulo = new TAngulo();
            // Scenario, position, angle and animation come from keyed script data; missing radius,
            // height and start frame default to 0.
            int iescenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(_pdata.FindKey("ESC").GetStr());
            _pdata.FindKeyedVector3("XYZ", ref vPos);
            _pdata.FindKey("ANG").GetAngulo(ref Angulo);
            iRetVal = m_animador.Init(iescenario, _pdata.FindKeyedFloat("RADIO", 0.0f), _pdata.FindKeyedFloat("ALTURA", 0.0f), _pdata.FindKey("AN2").GetStr());
            if (iRetVal != 1)
            {
                m_animador.Update(vPos, Angulo);
                m_animador.SetFrame(_pdata.FindKeyedFloat("FRAME_INICIAL", 0.0f));
            }
        }
        return iRetVal;
    }
    public int Init(int _iEscenario, TVector3 _Pos, TAngulo _Ang, float _fRadio, float _fAltura, float _fFrameInicial, string _StrAN2)
    {
        End();
        int iRetVal = base.Init(null);
        if (iRetVal != 1)
        {
            iRetVal = m_animador.Init(_iEscenario, _fRadio, _fAltura, _StrAN2);
            if (iRetVal != 1)
            {
                m_animador.Update(_Pos, _Ang);
                m_animador.SetFrame(_fFrameInicial);
            }
        }
        return iRetVal;
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            BorraVars();
        }
    }
    public override void Run()
    {
        m_animador.Run(0f);
    }
    public void BorraVars()
    {
        m_bTerminaAlSiguienteTick = false;
        m_bPrimerRun = true;
    }
    public void LiberaVars()
    {
    }
    public override bool HaTerminado()
    {
        bool bHaTerminado = false;
        /* BUG si estamos en el frame final del ULTIMO tick y en el PINTADO, se cierra no dibujando el ultimo frame 
         * Hacerlo como alli, es peor idea, porque solo funciona si no se vereifica si se ha pintado.*/

        if (m_animador.IsLoop() == false)
        {
            if (m_bTerminaAlSiguienteTick == true)
            {
                bHaTerminado = true;
            }
            else
            {
                // Ending is put off by one tick, so the final frame is drawn before the effect is
                // removed.
                int iSecActual = (int)m_animador.GetFrameActual();
                int iNumFramesSec = (int)m_animador.GetNumFramesSecActual();
                /* Se asegura que siempre pinte el primer frame */
                if (m_bPrimerRun == true)
                {
                    // On the first run, an animation that already starts on its last frame still
                    // gets one tick of drawing.
                    if (iSecActual >= iNumFramesSec - 1)
                        m_bTerminaAlSiguienteTick = true;
                    m_bPrimerRun = false;
                }
                else
                {
                    /* si no se ha pintado en el tick anterior
                     * pintar y marcar el terminado en el siguiente. */
                    if (m_animador.GetPintadoEnTickAnterior() == false)
                        m_bTerminaAlSiguienteTick = true;
                    /* Si ya estamos en el ultimo tic
                     * dejaremos pintado el ultimo frame
                     * y lo daremos por terminado en el siguiente tick. */
                    else if (iSecActual >= iNumFramesSec - 1)
                        m_bTerminaAlSiguienteTick = true;
                }
            }
        }
        return bHaTerminado;
    }
    public override int Serialise(ISavRW _pRW)
    {
        // Reading clears the flags first so that an invalid saved instance does not keep stale
        // values.
        if (_pRW.IsReading())
            BorraVars();
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_animador.Serialise(_pRW);
            m_bTerminaAlSiguienteTick = _pRW.savType(m_bTerminaAlSiguienteTick);
            m_bPrimerRun = _pRW.savType(m_bPrimerRun);
        }
        return 0;
    }
    public CAnm2D GetAnimador2d()
    {
        return m_animador;
    }
    private bool m_bTerminaAlSiguienteTick;
    private bool m_bPrimerRun;
    CAnm2D m_animador = new CAnm2D();
}
