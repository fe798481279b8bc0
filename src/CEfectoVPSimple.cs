/// <summary>
/// Plays a simple frame animation as an effect. Init first runs the base Init, then builds a
/// CVisualSimpleAnimation in the bicho's scenario. Start arms it and Run advances it each frame
/// until the animation reports finished. At that point it drops the animation and returns to not
/// started.
/// </summary>
public class CEfectoVPSimple : CEfecto
{
    private CVisualSimpleAnimation m_pVSG;

    public CEfectoVPSimple()
    {
    }

    public int Init(CBicho pBicho, TVector3 pPos, TSector pSector, CGraphicsResourceLibrary pGrl, float fRadio, uint uPrimerFrame, uint uNumFrames, uint uFlags, float fVel)
    {
        End();
        BorraVars();
        int result = 1;
        // This three-argument call resolves to CEfecto.Init, which sets m_pBicho. A failure there
        // returns 1 without building the animation.
        if (Init(pBicho, pPos, pSector) == 0)
        {
            m_pVSG = new CVisualSimpleAnimation();
            if (m_pVSG != null)
            {
                CEscenarioMundoVisual eMV = Globals.g_pMundo.GetDescEscenario(m_pBicho.m_nEscenario).GetEmv();
                result = m_pVSG.Init(eMV, pPos, fRadio, pGrl, uPrimerFrame, uNumFrames, uFlags, fVel);
            }
        }
        return result;
    }

    /// <summary>
    /// Releases the animation before the base End clears the OK flag. If not OK, nothing happens.
    /// </summary>
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    public override void Start()
    {
        m_bFinished = false;
        m_bStarted = true;
    }

    /// <summary>
    /// Does nothing until Start is called. Once the animation finishes it is discarded, so later
    /// Run calls do nothing until a new Init.
    /// </summary>
    public override void Run()
    {
        if (m_bStarted && m_pVSG != null)
        {
            m_pVSG.Run();
            m_bFinished = m_pVSG.IsFinished();
            if (m_bFinished)
            {
                m_bStarted = false;
                m_bFinished = true;
                m_pVSG = null;
            }
        }
    }

    private void BorraVars()
    {
        m_pVSG = null;
    }

    private void LiberaVars()
    {
        if (m_pVSG != null)
        {
            m_pVSG = null;
        }
    }
}
