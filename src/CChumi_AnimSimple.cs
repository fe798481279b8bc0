/// <summary>
/// Plays one sequence from an animation file at a fixed spot as a small world object. It can be set
/// up from explicit arguments or from a data block's keys. Both Init forms end the previous setup
/// and defer to init, which starts the animator, gives it a cylinder volume, places it and sets its
/// sequence.
/// </summary>
public class CChumi_AnimSimple : CChuminada
{
    private CAnimChumis m_Animador = new CAnimChumis();
    public CChumi_AnimSimple()
    {
    }
    public int Init(string _pszabi, string _pszseq, int _iescenario, TVector3 _posicion, TAngulo _ang, string aDebugName, int _iradio, int _ialtura, float _iframeinicial = 0.0f)
    {
        End();
        if (1 != base.Init())
        {
            m_bOk = init(_pszabi, _pszseq, _iescenario, _posicion, _ang, aDebugName, _iradio, _ialtura, _iframeinicial);
        }
        // m_bOk is false after End, so a failing base Init or a failing animator Init returns 1.
        if (!m_bOk)
            return 1;
        else
            return 0;
    }
    public override int Init(CMsb _pblock)
    {
        End();
        if (1 != base.Init(_pblock))
        {
            TVector3 posicion = new TVector3();
            posicion = TVector3.Zero;
            _pblock.FindKeyedVector3("XYZ", ref posicion);
            TAngulo angulo = new TAngulo();
            // ANG is read as a whole number of degrees; XYZ stays at zero when that key is
            // missing.
            angulo.SetGrados(_pblock.FindKeyedInt("ANG", 0));
            string abi = _pblock.FindKeyedStr("ABI", "");
            string seq = _pblock.FindKeyedStr("SECUENCIA", "");
            m_bOk = init(abi, seq, _pblock.FindKeyedInt("ESC", 0), posicion, angulo, null, _pblock.FindKeyedInt("RADIO", 0), _pblock.FindKeyedInt("ALTURA", 0), _pblock.FindKeyedFloat("FRAMEINICIAL", 0.0f));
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
            m_Animador.End();
            m_bOk = false;
        }
    }
    public override void Run()
    {
        m_Animador.Run();
    }
    private bool init(string _pszabi, string _pszseq, int _iescenario, TVector3 _posicion, TAngulo _ang, string aDebugName, int _iradio, int _ialtura, float _fframeinicial = 0.0f)
    {
        bool bOk = false;
        int iRet = m_Animador.Init(_iescenario, _pszabi, null, aDebugName, ETipoVisualDinamico.TVD_NORMAL);
        // Only the animator's Init decides success: a return of 1 leaves bOk false, and any other
        // value leads to placement and the sequence being set.
        if (iRet != 1)
        {
            iRet = m_Animador.InitVolCilindro(_iradio, _ialtura);
            m_Animador.SetPosicion(_posicion);
            m_Animador.SetAngulo(_ang);
            m_Animador.SetSecuencia(_pszseq, _fframeinicial);
            bOk = true;
        }
        return bOk;
    }
}
