/// <summary>
/// Shows a line of eight bubble particles leaving a creature's ARPON joint toward a target point.
/// CreaParticulas sets the start point and the step between particles. Run re-places the eight
/// particles along that line each tick, and the object is finished when the particle manager
/// reports it.
/// </summary>
public class CChumi_Arpon : CChuminada
{
    private CBicho m_pBicho;
    private CGestorParticulas m_pParticulas;
    private TVector3 m_vPosDestino;
    private TVector3 m_vPosBurbujas;
    private TVector3 m_vVelBurbujas;
    private TVector3 m_vVelInterp;
    public CChumi_Arpon()
    {
        BorraVars();
    }
    public virtual int Init(CBicho pBicho, TVector3 vPos)
    {
        if (1 != base.Init())
        {
            m_pBicho = pBicho;
            m_vPosDestino = vPos;
            m_bOk = CreaParticulas();
            if (!m_bOk)
                LiberaVars();
        }
        if (!m_bOk)
            return 1;
        else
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
        if (m_pParticulas != null)
        {
            m_pParticulas.Run();
            // Each tick the eight particles are laid 3.125 units apart starting from
            // m_vPosBurbujas, which moves eight steps, so the chain advances a full 25 units per
            // tick.
            for (int i = 0; i < 8; i++)
            {
                m_pParticulas.UpdatePosParticula(i, m_vPosBurbujas);
                GlobalMembers.AddVector(ref m_vPosBurbujas, m_vPosBurbujas, m_vVelInterp);
            }
        }
    }
    public override bool HaTerminado()
    {
        return m_pParticulas.IsFinished();
    }
    public void LiberaVars()
    {
        m_pParticulas = null;
    }
    public void BorraVars()
    {
        m_pBicho = null;
        m_pParticulas = null;
    }
    private bool CreaParticulas()
    {
        bool bRetVal = false;
        m_pParticulas = null;
        m_pParticulas = new CGestorParticulas();
        if (m_pParticulas != null)
        {
            /* Esamos al lado del Bicho, solo cogemos su posicion */
            TVector3 vAchinPos = m_pBicho.GetAnimador().FindPosJointSecActual("ARPON", TVector3.Zero);
            GlobalMembers.AddVector(ref vAchinPos, vAchinPos, m_pBicho.GetPos());
            if (0 == m_pParticulas.Init((uint)(m_pBicho.GetSector().GetIndiceEscenario()), vAchinPos, m_pBicho.GetAngulo(), 8u, -1.0f/*Velocidad en unid por seg*/, -1.0f/*distancia maxima a separarlas*/, false))
            {
                GlobalMembers.SubVector(ref m_vVelBurbujas, m_vPosDestino, vAchinPos);
                GlobalMembers.ModVector(m_vVelBurbujas);
                const float vTravel = 25.0f;
                // With a start-to-target length L, fVel is 25 / L, so the scaled vector is 25
                // units long and one eighth of it, 3.125 units, separates neighbouring particles.
                // For L = 200, fVel is 0.125 and iTickMax is 8.
                float fVel = vTravel / GlobalMembers.ModVector(m_vVelBurbujas);
                GlobalMembers.ScaleVector(ref m_vVelBurbujas, m_vVelBurbujas, fVel);
                GlobalMembers.ScaleVector(ref m_vVelInterp, m_vVelBurbujas, 0.125f);
                m_vPosBurbujas = vAchinPos;
                /* las Inicializa con distinta posición que la del destino */
                int iTickMax = (int)(1 / fVel);

                for (int i = 0; i < 8; i++)
                {
                    m_pParticulas.SetParticula(i, 10/*velocidad de cada particula*/, m_vPosBurbujas, m_vVelInterp, 0 /*RND*/, iTickMax - 1);
                    m_pParticulas.ParticulaSetOnce(i, true);
                    GlobalMembers.AddVector(ref m_vPosBurbujas, m_vPosBurbujas, m_vVelInterp);
                }
                bRetVal = true;
            }
        }
        return bRetVal;
    }
    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
            BorraVars();
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_vPosDestino = _pRW.savType(m_vPosDestino);
            m_vPosBurbujas = _pRW.savType(m_vPosBurbujas);
            m_vVelBurbujas = _pRW.savType(m_vVelBurbujas);
            m_vVelInterp = _pRW.savType(m_vVelInterp);
            // The particle manager isn't stored, so reading rebuilds it from the creature and
            // target read above.
            if (_pRW.IsReading())
                this.CreaParticulas();
        }
        return 0;
    }
}
