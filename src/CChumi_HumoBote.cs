/// <summary>
/// Runs a smoke effect at a point. Init stores the parameters and builds a CPSystemSmoke. Run ticks
/// the system, shifts the emitter by a decaying velocity when one was given, and switches emission
/// off once the total duration has counted down. Once the system reports finished, m_bAcabado is
/// latched and Run stops working. Serialise streams the fields after the base and then, through
/// Sav, rebuilds the system on load.
/// </summary>
public class CChumi_HumoBote : CChuminada
{
    private int m_iEscenario;
    private bool m_bAcabado;
    private uint m_uDuracion;
    private uint m_uDuracionTotal;
    private uint m_uNumParticulas;
    private uint m_uNumParticulasLogicas;
    private uint m_uEsperaCreacion;
    private bool m_bDark;
    private bool m_bPreferente;
    private TVector3 m_Posicion;
    private float m_fCounter;
    private float m_fParticulasPorFrame;
    private bool m_bHayVel;
    private TVector3 m_vVel;
    private CPSystemSmoke m_pSmokeSystem;

    public CChumi_HumoBote()
    {
        BorraVars();
    }

    public virtual int Init(int _iEscenario,
                            TVector3 _tPos,
                            uint _uNumParticulas,
                            uint _uEsperaCreacion,
                            bool _bDark,
                            uint _uDuracion,
                            uint _uDuracionTotal,
                            TVector3 _pVel,
                            bool _bPreferente = false)
    {
        // The shown base Init sets m_bOk and returns 0, so this block runs. 1 is the failure code
        // used throughout.
        if (base.Init() != 1)
        {
            m_iEscenario = _iEscenario;
            m_uDuracion = _uDuracion;
            m_uDuracionTotal = _uDuracionTotal;
            m_uNumParticulas = _uNumParticulas;
            m_Posicion = _tPos;
            m_uEsperaCreacion = _uEsperaCreacion;
            m_bDark = _bDark;
            m_bPreferente = _bPreferente;
            // Spreads the particle count over m_uDuracion; for example, 300 particles over 100
            // frames gives 3.0, while a duration of 0 gives infinity or NaN.
            m_fParticulasPorFrame = (float)m_uNumParticulas / (float)m_uDuracion;

            // Drift is enabled only by a valid velocity. Otherwise m_bHayVel stays false from
            // BorraVars, and the emitter stays put.
            if (_pVel.IsValid())
            {
                m_vVel = _pVel;
                m_bHayVel = true;
            }

            // m_bOk is true only if the smoke system initialised. On failure the system is
            // released and Init returns 1.
            m_bOk = crea_particulas();

            if (m_bOk == false)
            {
                LiberaVars();
            }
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
        if (false == m_bAcabado)
        {
            // Counts down once per tick. Once it reaches 0, emission is switched off on every
            // later tick, while the system keeps running until it reports finished.
            if (m_uDuracionTotal > 0)
                m_uDuracionTotal--;
            else
                m_pSmokeSystem.DesactivarSistema();

            if (m_bHayVel)
            {
                // Each tick moves the emitter by the velocity and then keeps 97.5% of it; for
                // example, a speed of 10 becomes 9.75 and then about 9.51.
                GlobalMembers.AddVector(ref m_Posicion, m_Posicion, m_vVel);
                GlobalMembers.ScaleVector(ref m_vVel, m_vVel, 0.975f);
            }

            m_pSmokeSystem.Run();
            // m_bAcabado is latched here, and from then on Run does nothing and Sav no longer
            // streams particles.
            if (m_pSmokeSystem.IsFinished())
                m_bAcabado = true;
        }
    }

    public override bool HaTerminado()
    {
        // True from the latch, or from the system itself.
        return m_bAcabado || m_pSmokeSystem.IsFinished();
    }

    public void AcabaHumoBote()
    {
        m_pSmokeSystem.DesactivarSistema();
    }

    public void LiberaVars()
    {
        // A null system is skipped, and the reference is dropped either way.
        if (m_pSmokeSystem != null)
            m_pSmokeSystem.End();
        m_pSmokeSystem = null;
    }

    public void BorraVars()
    {
        m_bAcabado = false;

        m_iEscenario = 0;
        m_pSmokeSystem = null;
        m_uDuracion = 0;
        m_uDuracionTotal = 0;
        m_vVel = TVector3.Zero;
        m_bHayVel = false;
        m_fCounter = 0.0f;
        m_fParticulasPorFrame = 0.0f;
        m_uNumParticulas = 0;
        m_uNumParticulasLogicas = 0;
    }

    public int Sav(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // On load, rebuilds the system from the position, darkness and scene just read, then
            // switches emission off at once if the effect had already finished.
            crea_particulas();
            if (m_bAcabado && m_pSmokeSystem != null)
                m_pSmokeSystem.DesactivarSistema();
        }

        if (!m_bAcabado)
        {

            TParticula pPart = null;
            for (uint i = 0; i < m_uNumParticulasLogicas; i++)
            {
                if (pPart == null)
                {
                    pPart = new TParticula();
                }

                if (_pRW.IsReading())
                {
                    pPart.pParticula.Init(null);
                }

                pPart.pParticula.Serialise(_pRW);
            }
        }
        return 0;
    }

    private bool crea_particulas()
    {
        bool bRet = false;

        // Creates a new system on each call. Any Init result other than 1 counts as success, after
        // which darkness is applied and emission starts.
        m_pSmokeSystem = new CPSystemSmoke();

        if (m_pSmokeSystem.Init(GameToUnity.ParticleSystem.SmokeBomb,
                                m_Posicion, TVector3.Zero, m_iEscenario) != 1)
        {
            m_pSmokeSystem.SetDark(m_bDark);
            m_pSmokeSystem.ActivarSistema(false);

            bRet = true;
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

        // Only an initialised effect stores its fields, and this order must match between writing
        // and reading.
        if (IsOk())
        {
            m_iEscenario = _pRW.savType(m_iEscenario);
            m_bAcabado = _pRW.savType(m_bAcabado);
            m_uDuracion = _pRW.savType(m_uDuracion);
            m_uDuracionTotal = _pRW.savType(m_uDuracionTotal);
            m_uNumParticulas = _pRW.savType(m_uNumParticulas);
            m_uNumParticulasLogicas = _pRW.savType(m_uNumParticulasLogicas);
            m_uEsperaCreacion = _pRW.savType(m_uEsperaCreacion);
            m_bDark = _pRW.savType(m_bDark);
            m_bPreferente = _pRW.savType(m_bPreferente);
            m_Posicion = _pRW.savType(m_Posicion);
            m_fCounter = _pRW.savType(m_fCounter);
            m_fParticulasPorFrame = _pRW.savType(m_fParticulasPorFrame);
            m_bHayVel = _pRW.savType(m_bHayVel);
            m_vVel = _pRW.savType(m_vVel);
            Sav(_pRW);
        }
        return 0;
    }

    private class TParticula
    {
        public CParticula3D pParticula;
        public TVector3 vJitter;

        //Constructors
        public TParticula()
        {
        }
    }
}
