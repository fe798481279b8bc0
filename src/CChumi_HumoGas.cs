/// <summary>
/// Runs a gas smoke effect at a fixed point with a visual in the scene. CreaParticulas builds a
/// CPSystemSmoke, wraps it in a CVisualParticulas3D, and registers a dynamic visual with a cylinder
/// volume in the scene's Emv. Run counts the total duration down, switches emission off and latches
/// m_bAcabado at zero, and ticks the system on every call. On load, Serialise reads the fields, and
/// MiSav rebuilds the system.
/// </summary>
public class CChumi_HumoGas : CChuminada
{
    private int m_iEscenario;
    private bool m_bAcabado;
    private uint m_uDuracion;
    private uint m_uDuracionTotal;
    private uint m_uNumParticulas;
    private uint m_uNumParticulasLogicas;
    private bool m_bDark;
    private TVector3 m_Posicion;
    private float m_fCounter;
    private float m_fParticulasPorFrame;
    private CPSystemSmoke m_pSmokeSystem;
    private CVisualDinamico m_pVisualDinamico;

    public CChumi_HumoGas()
    {
        BorraVars();
    }

    public virtual int Init(int iEscenario,
                            TVector3 vPos,
                            uint uNumParticulas,
                            bool bDark,
                            uint uDuracion,
                            uint uDuracionTotal)
    {
        if (base.Init() != 1)
        {
            m_iEscenario = iEscenario;
            m_uDuracion = uDuracion;
            m_uDuracionTotal = uDuracionTotal;
            m_uNumParticulas = uNumParticulas;
            m_Posicion = vPos;
            m_bDark = bDark;
            // Same spread as the other smoke effect; for example, 200 particles over 50 frames
            // gives 4.0.
            m_fParticulasPorFrame = (float)m_uNumParticulas / (float)m_uDuracion;
            m_bOk = CreaParticulas();
        }

        if (m_bOk == false)
        {
            return 1;
        }
        return 0;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public override void Run()
    {
        if (m_bAcabado == false)
        {
            // The post-decrement tests the old value, so a total of 3 ends on the fourth tick.
            // After that the latch stops further decrements of the unsigned counter.
            if (m_uDuracionTotal-- == 0)
            {
                m_pSmokeSystem.DesactivarSistema();
                m_bAcabado = true;
            }
        }

        // The system keeps running after emission stops, until it reports finished.
        m_pSmokeSystem.Run();
    }

    public int MiSav(ISavRW _pRW)
    {
        // Rebuilds on load. When m_bAcabado was read as true, CreaParticulas leaves the new system
        // uninitialised and returns false.
        if (_pRW.IsReading())
            CreaParticulas();

        return 0;
    }

    public override bool HaTerminado()
    {
        return m_pSmokeSystem.IsFinished();
    }

    public void LiberaVars()
    {
        m_pSmokeSystem = null;

        // The dynamic visual is removed only when the scene and its Emv both exist.
        CDescEscenario pEscenario = Globals.g_pMundo.GetDescEscenario(m_iEscenario);
        if (pEscenario != null && pEscenario.GetEmv() != null)
        {
            pEscenario.GetEmv().BorrarVisualDinamico(m_pVisualDinamico);
        }
    }

    public void BorraVars()
    {
        m_bAcabado = false;

        m_iEscenario = 0;
        m_pSmokeSystem = null;
        m_pVisualDinamico = null;
        m_uDuracion = 0;
        m_uDuracionTotal = 0;
        m_fCounter = 0.0f;
        m_fParticulasPorFrame = 0.0f;
    }

    private bool CreaParticulas()
    {
        bool bRet = false;

        m_pSmokeSystem = new CPSystemSmoke();

        // A finished effect skips the system's Init, so no visual is created, and the method
        // returns false.
        if (m_bAcabado == false
            && m_pSmokeSystem.Init(GameToUnity.ParticleSystem.GasGrenade,
                                   m_Posicion, TVector3.Zero,
                                   m_iEscenario) != 1)
        {
            m_pSmokeSystem.SetPos(m_Posicion);
            m_pSmokeSystem.SetDark(m_bDark);

            var pVisual = new CVisualParticulas3D();
            // Any visual Init result other than 1 counts as success. Only then is emission started
            // and the dynamic visual created.
            if (pVisual.Init(m_pSmokeSystem) != 1)
            {
                m_pSmokeSystem.ActivarSistema(false);

                CDescEscenario pEscenario = Globals.g_pMundo.GetDescEscenario(m_iEscenario);

                m_pVisualDinamico = pEscenario.GetEmv().CrearVisualDinamico(ETipoVisualDinamico.TVD_NORMAL);
                m_pVisualDinamico.SetNumVisualesGraficos(1);
                m_pVisualDinamico.SetVisualGrafico(pVisual, 0);

                // The volume is a cylinder initialised with 50 and 60. It is placed at the
                // effect's position, marked as a special volume and shown.
                m_pVisualDinamico.GetVolume().InitCylinder(50.0f, 60.0f);

                m_pVisualDinamico.SetPos(m_Posicion);
                m_pVisualDinamico.SetEsVolEspecial(true);

                m_pVisualDinamico.Show(true);

                bRet = true;
            }
        }

        return bRet;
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
            m_iEscenario = _pRW.savType(m_iEscenario);
            m_bAcabado = _pRW.savType(m_bAcabado);
            m_uDuracion = _pRW.savType(m_uDuracion);
            m_uDuracionTotal = _pRW.savType(m_uDuracionTotal);
            m_uNumParticulas = _pRW.savType(m_uNumParticulas);
            m_uNumParticulasLogicas = _pRW.savType(m_uNumParticulasLogicas);
            m_bDark = _pRW.savType(m_bDark);
            m_Posicion = _pRW.savType(m_Posicion);
            m_fCounter = _pRW.savType(m_fCounter);
            m_fParticulasPorFrame = _pRW.savType(m_fParticulasPorFrame);
            MiSav(_pRW);
        }
        return 0;
    }
}
