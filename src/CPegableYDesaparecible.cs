/// <summary>
/// Plays an animation sequence once at a given spot, then freezes it on its last frame as a
/// background visual. The object ends once that visual is no longer drawn. Init resets the flags
/// and passes to init, Run steps the animation until the sequence ends, and HaTerminado checks the
/// last draw tick.
/// </summary>
public class CPegableYDesaparecible : CChuminada
{
    private bool m_bAnimIsAtEnd;
    private uint m_uTicksAlive;
    private CAnimChumis m_Animador = new CAnimChumis();
    public CPegableYDesaparecible()
    {
        m_bOk = false;
    }
    public int Init(string _pszABI, string _pszSec, int _iEsc, TVector3 _vPos, TAngulo _tAng)
    {
        End();
        BorraVars();

        if (1 != base.Init())
        {
            m_bOk = init(_pszABI, _pszSec, _iEsc, _vPos, _tAng);
            if (!m_bOk)
                base.End();
        }


        if (!m_bOk)
            return 1;
        else
            return 0;
    }
    public override void End()
    {
        if (m_bOk)
        {
            LiberaVars();
            base.End();
        }
    }
    public override void Run()
    {
        if (!m_bAnimIsAtEnd)
        {
            m_Animador.Run();
            if (m_Animador.SecuenciaHaAcabado())
                on_anim_ends();
        }
        else
            if (m_uTicksAlive != 0)
            m_uTicksAlive--;

    }
    public override bool HaTerminado()
    {
        return debe_terminar();
    }
    public void BorraVars()
    {
        m_bAnimIsAtEnd = false;
        m_uTicksAlive = 0;
    }
    public void LiberaVars()
    {
    }
    bool init(string _pszABI, string _pszSec, int _iEsc, TVector3 _vPos, TAngulo _tAng)
    {
        bool bRetVal = false;
        int iOk = m_Animador.Init(_iEsc, _pszABI, _pszSec, null, ETipoVisualDinamico.TVD_NORMAL);
        if (1 != iOk)
        {
            // The collision volume is a fixed cylinder with radius 8 and height 70.
            float radio = 8.0f;
            float altura = 70.0f;
            iOk = m_Animador.InitVolCilindro(radio, altura);

            m_Animador.SetPosicion(_vPos);
            m_Animador.SetAngulo(_tAng);
            m_Animador.SetAnimQuieto(false);

            bRetVal = true;
        }
        if (!bRetVal)
            LiberaVars();
        return bRetVal;
    }
    void on_anim_ends()
    {
        // Freezing the animation, setting the 100-tick counter and switching to TVD_FONDO happen
        // once, on the tick the sequence ends; after that Run only counts the ticks down.
        m_Animador.SetAnimQuieto(true);
        m_bAnimIsAtEnd = true;
        m_uTicksAlive = 100;
        m_Animador.SetTipoVisualDinamicos(ETipoVisualDinamico.TVD_FONDO);

    }
    bool debe_terminar()
    {
        bool bRetVal = false;
        if (m_bAnimIsAtEnd)
        {
            // The object is finished only after the sequence has ended and the visual was not
            // drawn on the game's last draw tick; while it keeps being drawn, the object stays.
            bRetVal = !m_Animador.GetVisualDinamico().FueDibujadoElTick(Globals.g_pJuego.GetLastDrawTick());
        }
        return bRetVal;
    }
    public override int Serialise(ISavRW _pRW)
    {
        int iRetVal = 0;
        if (_pRW.IsReading())
            BorraVars();
        iRetVal = base.Serialise(_pRW);
        if (0 == iRetVal && IsOk())
        {
            // The end flag and the tick counter are restored before the animator's own state.
            m_bAnimIsAtEnd = _pRW.savType(m_bAnimIsAtEnd);
            m_uTicksAlive = _pRW.savType(m_uTicksAlive);
            m_Animador.Serialise(_pRW);
        }
        return iRetVal;
    }
}
