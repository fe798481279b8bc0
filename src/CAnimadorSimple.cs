/*
 * Drives an animator through one free sequence chosen by the caller. Anim_SetSecLibre stores the
 * sequence, start frame and speed and launches it with a transition, and each later RunParticular
 * advances it at the stored speed. The three stored values go into the save after the base
 * animator's data, and uint.MaxValue in m_nSecLibre marks that no free sequence is set.
 */
using UnityEngine;

public class CAnimadorSimple : CAnimador
{
    /// <summary>
    /// uint.MaxValue means no free sequence; both BorraVars and Anim_QuitaSecLibre set it.
    /// </summary>
    private uint m_nSecLibre;

    private float m_fSecLibreFrame;

    private float m_fVelAvance;

    public override int Init(string pszToken, CMsb pMsb, int iEscenario, bool bConSombra)
    {
        End();
        BorraVars();
        return base.Init(pszToken, pMsb, iEscenario, bConSombra);
    }

    public override int Init_ConVolPoligonal(int iEscenario, string pszAni, int nVertices, TVector2[] aVertices, float fAltura, bool bConSombra)
    {
        End();
        BorraVars();
        return base.Init_ConVolPoligonal(iEscenario, pszAni, nVertices, aVertices, fAltura, bConSombra);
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
        // A sequence launched in this frame is not advanced yet, so it is first shown at its
        // requested start frame.
        if (!GetSecuenciaRecienLanzada())
        {
            AvanzaAnimacion(m_fVelAvance);
        }
    }
    public override void Anim_SetSecLibre(uint nSecLibre, float fSecLibreFrame, float fVelAvance = 1f)
    {
        m_nSecLibre = nSecLibre;
        m_fSecLibreFrame = fSecLibreFrame;
        m_fVelAvance = fVelAvance;
        GestionaPasoAAnimLibre(nSecLibre, fSecLibreFrame);
    }
    public override void Anim_QuitaSecLibre()
    {
        GestionaQuitaAnimLibre();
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
            m_nSecLibre = _pRW.savType(m_nSecLibre);
            m_fSecLibreFrame = _pRW.savType(m_fSecLibreFrame);
            m_fVelAvance = _pRW.savType(m_fVelAvance);
        }
        return iRes;
    }
    private void BorraVars()
    {
        m_nSecLibre = uint.MaxValue;
        m_fSecLibreFrame = -1f;
        m_fVelAvance = 0f;
    }
    private void LiberaVars()
    {
    }
    private bool GestionaPasoAAnimLibre(uint nSecLibre, float fSecLibreFrame)
    {
        LanzaLibre(nSecLibre, fSecLibreFrame, true, 5);
        return true;
    }
    private void GestionaQuitaAnimLibre()
    {
        // Only the stored values are cleared; the running sequence and the speed are left as they
        // are, so playback goes on until something else launches a sequence.
        m_nSecLibre = uint.MaxValue;
        m_fSecLibreFrame = -1f;
    }
    private void LanzaLibre(uint nSecLibre, float fSecLibreFrame, bool bConTransicion, int nTicks = 0)
    {
        if (nSecLibre != uint.MaxValue)
        {
            LanzaNumSecMirarTransicion(nSecLibre, false, bConTransicion, (uint)nTicks, false, fSecLibreFrame, 1u);
        }
    }
}
