/*
 * Animates a vehicle in two modes: in advance mode sequence 5 moves forward in step with the
 * distance the vehicle travelled, and in free mode a caller-chosen sequence plays at its own
 * speed. The first RunParticular launches sequence 5 and enters advance mode. Anim_SetSecLibre
 * switches to free mode, and Anim_QuitaSecLibre, or a put-and-forget free sequence reaching its
 * end, switches back. BeforeDrawParticular passes angle and position to the base on each draw.
 */
using UnityEngine;

public class CAnimadorVehiculo : CAnimador
{
    /// <summary>
    /// World distance that counts as one full pass of the advance sequence; see EjecutaAnimAvance.
    /// </summary>
    private const float PASO_ANIMACION_AVANCE = 50f;
    private CAnimadorVehiculo.TEstado m_Estado;
    private uint m_nSecLibre;
    private float m_fSecLibreFrame;
    private float m_fVelAvanceSecLibre;
    private bool m_bHechoPrimerRun;

    public override int Init(string pszToken, CMsb pMsb, int iEscenario, bool bConSombra)
    {
        End();
        BorraVars();
        base.Init(pszToken, pMsb, iEscenario, bConSombra);
        return (IsOk() ? 0 : 1);
    }
    public override void End()
    {
        if (IsOk())
        {
            base.End();
            LiberaVars();
        }
    }
    public override void RunParticular()
    {
        if (!m_bHechoPrimerRun)
        {
            AntesPrimerRun();
            m_bHechoPrimerRun = true;
        }
        if (GetSecuenciaRecienLanzada())
        {
            return;
        }
        switch (m_Estado)
        {
            case CAnimadorVehiculo.TEstado.ANMST_LIBRE:
                AvanzaAnimacion(m_fVelAvanceSecLibre);
                // A put-and-forget sequence that has reached its end hands control back to advance
                // mode, which relaunches sequence 5.
                if (SecActEsPonerYOlvidar() && SecuenciaIsAtEnd())
                {
                    Anim_QuitaSecLibre();
                    return;
                }
                break;
            case CAnimadorVehiculo.TEstado.ANMST_AVANCE:
                EjecutaAnimAvance();
                return;
            default:
                return;
        }
    }
    public override void BeforeDrawParticular(TAngulo Angulo, TDescriptorPosicion DescPos, uint uEscenario)
    {
        Update(Angulo, DescPos, uEscenario, false);
    }
    public override void Anim_SetSecLibre(uint nSecLibre, float fSecLibreFrame, float fVelAvance = 1f)
    {
        // uint.MaxValue is the no-sequence marker, so passing it leaves the current mode and
        // sequence untouched.
        if (nSecLibre != uint.MaxValue)
        {
            m_nSecLibre = nSecLibre;
            m_fSecLibreFrame = fSecLibreFrame;
            m_fVelAvanceSecLibre = fVelAvance;
            LanzaNumSecMirarTransicion(nSecLibre, false, false, 0u, false, fSecLibreFrame, 1u);
            m_Estado = CAnimadorVehiculo.TEstado.ANMST_LIBRE;
        }
    }
    public override void Anim_SetVelAvanceSecLibre(float fVelAvance)
    {
        m_fVelAvanceSecLibre = fVelAvance;
        // Negative speeds are clamped to 0, so a negative request stops the free sequence from
        // advancing.
        if (m_fVelAvanceSecLibre < 0f)
        {
            m_fVelAvanceSecLibre = 0f;
        }
    }
    public override void Anim_QuitaSecLibre()
    {
        m_nSecLibre = uint.MaxValue;
        m_fSecLibreFrame = -1f;
        LanzaNumSecMirarTransicion(5u, false, false, 0u, false, -1f, 1u);
        m_Estado = CAnimadorVehiculo.TEstado.ANMST_AVANCE;
    }
    public override int Serialise(ISavRW _pRW)
    {
        int iRes = 0;
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        iRes = base.Serialise(_pRW);
        if (IsOk() && iRes == 0)
        {
            // m_Estado is not in the save; after a load it is derived from the saved free sequence.
            m_nSecLibre = _pRW.savType(m_nSecLibre);
            m_fSecLibreFrame = _pRW.savType(m_fSecLibreFrame);
            m_fVelAvanceSecLibre = _pRW.savType(m_fVelAvanceSecLibre);
            // m_bHechoPrimerRun is saved so that a loaded vehicle does not relaunch sequence 5 and
            // reset its mode on its next run.
            m_bHechoPrimerRun = _pRW.savType(m_bHechoPrimerRun);
            if (_pRW.IsReading())
            {
                m_Estado = (m_nSecLibre == uint.MaxValue) ? CAnimadorVehiculo.TEstado.ANMST_AVANCE : CAnimadorVehiculo.TEstado.ANMST_LIBRE;
            }
        }
        return iRes;
    }
    private void BorraVars()
    {
        m_bHechoPrimerRun = false;
        m_nSecLibre = uint.MaxValue;
    }
    private void LiberaVars()
    {
    }
    private void EjecutaAnimAvance()
    {
        float fPaso = PASO_ANIMACION_AVANCE;
        // Advance is proportional to movement: steps = distance between the last and current
        // position / 50, multiplied by the current sequence length. For example, moving 25 units
        // with a sequence length of 40 gives 0.5 steps and an advance of 20, and a vehicle that
        // did not move advances 0.
        float fPasos = GlobalMembers.DistVectorXY(m_vecUltPos, m_VecPosAct) / fPaso;
        float fSincAnim = m_fLongSecActual * fPasos;
        AvanzaAnimacion(fSincAnim);
    }
    private void AntesPrimerRun()
    {
        LanzaNumSecMirarTransicion(5u, false, false, 0u, false, -1f, 1u);
        m_Estado = CAnimadorVehiculo.TEstado.ANMST_AVANCE;
    }

    private enum TEstado
    {
        ANMST_LIBRE,
        ANMST_AVANCE
    }
}
