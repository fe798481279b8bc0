/*
 * Drives a character's weapon animations (draw, holster, fire, aim) as a small state machine,
 * playing a free sequence on the character and, when CompruebaEstaEnVentana passes, a matching one
 * on its dummy. Play stops whatever is running, takes sequence numbers from the object returned by
 * GetGEL, starts them and sets the collision and render heights for the posture. Run is then
 * called once per tick: it advances the tick counter, keeps the elevation aim on the target while
 * firing or aiming, and switches to aiming once firing or drawing has run out. uint.MaxValue in
 * either sequence field means no sequence is recorded, so Stop only removes one that was started.
 * Serialise writes or reads the whole state through one routine, clearing everything first when
 * reading.
 */
using UnityEngine;

public class CGestorAnimDisparador
{
    public enum TAnimacion
    {
        AN_NULA,
        AN_DESENFUNDAR,
        AN_ENFUNDAR,
        AN_DISPARAR,
        AN_APUNTAR
    };

    /// <summary>
    /// Set by Init and cleared by BorraVars and End; Serialise only stores the remaining fields
    /// when this is true.
    /// </summary>
    bool m_bOk = false;

    CBicho m_pBicho;
    TAnimacion m_uAnimacion;
    /// <summary>
    /// Counted up by Run one per tick; reset to 0 whenever a character sequence starts or stops.
    /// </summary>
    uint m_uTicksAvanzados;
    /// <summary>
    /// Length of the character sequence in ticks, or 0 when there is none; the dummy sequence never
    /// affects it.
    /// </summary>
    uint m_uTicksTotales;
    /// <summary>
    /// uint.MaxValue means no character sequence, which makes StopAnimSecBicho skip its cleanup.
    /// </summary>
    uint m_uSecCorrespondienteBicho;
    uint m_uSecCorrespondienteDummy;
    /// <summary>
    /// Target handed to the elevation aim and fire calls on the character.
    /// </summary>
    TVector3 m_PosicionDestino;

    public CGestorAnimDisparador()
    {
        BorraVars();
    }

    /// <summary>
    /// Returns 0 when m_bOk still holds after the appearance description has been filled from the
    /// animation name, 1 otherwise.
    /// </summary>
    public int Init(CBicho pBicho, string lpszAniName)
    {
        m_bOk = true;

        m_pBicho = pBicho;
        IdentificacionAni.AniIdentif_GetDesc(m_DescApariencia, lpszAniName);

        if (!m_bOk)
            { return 1; }
        return 0;
    }

    #region MAQUINA_DE_ESTADOS
    /// <summary>
    /// Example: a sequence of length 3 is advanced over three calls (0 to 1 to 2 to 3), each
    /// calling RunElevacion; the fourth call sees 3 &lt; 3 fail and, for firing or drawing, plays
    /// aiming. Holstering and aiming stay on their last tick with no transition.
    /// </summary>
    public void Run(bool bArmaSeleccionada, IdArma.Val IdArma, TVector3 PosicionDestino)
    {
        // Stored before anything else so both RunElevacion and a Play triggered below use this
        // tick's target.
        m_PosicionDestino = PosicionDestino;

        if (bArmaSeleccionada)
            { SetArma(IdArma); }

        if (m_uAnimacion != TAnimacion.AN_NULA)
        {
            if (m_uTicksAvanzados < m_uTicksTotales)
            {
                m_uTicksAvanzados += 1;
                RunElevacion();
            }
            else
            {
                if (m_uAnimacion == TAnimacion.AN_DISPARAR)
                {
                    Play(TAnimacion.AN_APUNTAR);
                }
                else if (m_uAnimacion == TAnimacion.AN_DESENFUNDAR)
                {
                    Play(TAnimacion.AN_APUNTAR);
                }
            }
        }
    }

    /// <summary>
    /// Does nothing if the requested animation is already current, so calling it every tick does
    /// not restart the sequence. Requesting AN_NULA matches no case and only stops.
    /// </summary>
    public void Play(TAnimacion uAnimacion, TVector3 pPosicionDestino)
    {
        if (GetAnim() != uAnimacion)
        {
            // Stop first so the previous sequences are removed and the tick counters are cleared
            // before the handler sets new ones.
            Stop();

            m_PosicionDestino = pPosicionDestino;

            switch (uAnimacion)
            {
                case TAnimacion.AN_DESENFUNDAR: OnPlayDesenfundar(); break;
                case TAnimacion.AN_ENFUNDAR: OnPlayEnfundar(); break;
                case TAnimacion.AN_DISPARAR: OnPlayDisparar(); break;
                case TAnimacion.AN_APUNTAR: OnPlayApuntar(); break;
            }

            m_uAnimacion = uAnimacion;
        }
    }

    public void Play(TAnimacion uAnimacion)
    {
        // Reuses the target stored by the last Run or Play.
        Play(uAnimacion, m_PosicionDestino);
    }

    public void Stop()
    {
        StopAnimSecBicho();
        StopAnimSecDummy();
        m_uAnimacion = TAnimacion.AN_NULA;
    }
    #endregion

    public void End()
    {
        LiberaVars();
        m_bOk = false;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Restores the constructor defaults, including invalidating the appearance description.
    /// </summary>
    public void BorraVars()
    {
        m_bOk = false;

        m_pBicho = null;
        m_uAnimacion = TAnimacion.AN_NULA;
        m_uSecCorrespondienteBicho = uint.MaxValue;
        m_uSecCorrespondienteDummy = uint.MaxValue;
        m_uTicksAvanzados = 0;
        m_uTicksTotales = 0;
        m_PosicionDestino = TVector3.Zero;
        IdentificacionAni.AniIdentif_InvalidaDesc(m_DescApariencia);
    }

    public void LiberaVars()
    {
        BorraVars();
    }

    public bool CheckAnimEnInicio()
    {
        // Also true when nothing has been played since the last stop.
        return m_uTicksAvanzados == 0;
    }

    public bool CheckAnimEnFinal()
    {
        // With no sequence both counters are 0, so this reads as finished.
        return m_uTicksAvanzados >= m_uTicksTotales;
    }

    public TAnimacion GetAnim() { return m_uAnimacion; }

    /// <summary>
    /// The same field order is used for reading and writing, so any change must keep both in step;
    /// the enum travels as a byte. Always returns 0.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        int iRes = 0;

        if (_pRW.IsReading())
            { BorraVars(); }

        m_bOk = _pRW.savType(m_bOk);

        if (m_bOk)
        {
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_uAnimacion = (TAnimacion)_pRW.savType((byte)m_uAnimacion);
            m_uTicksAvanzados = _pRW.savType(m_uTicksAvanzados);
            m_uTicksTotales = _pRW.savType(m_uTicksTotales);
            m_uSecCorrespondienteBicho = _pRW.savType(m_uSecCorrespondienteBicho);
            m_uSecCorrespondienteDummy = _pRW.savType(m_uSecCorrespondienteDummy);
            m_DescApariencia.Serialise(_pRW);
            m_PosicionDestino = _pRW.savType(m_PosicionDestino);
        }

        return iRes;
    }
    #region PRIVADO

    void RunElevacion()
    {
        // Only firing and aiming follow the target each tick; drawing and holstering do not.
        switch (m_uAnimacion)
        {
            case TAnimacion.AN_DISPARAR:
            case TAnimacion.AN_APUNTAR:
                m_pBicho.CambiaPosicionApuntaDisparaConElevacion(m_PosicionDestino);
                break;
        }
    }

    #region PLAYANIMACION
    void OnPlayDisparar()
    {
        uint uSecBicho = m_pBicho.GetGEL().GetNumSecuenciaDisparar();
        uint uSecDummy = uint.MaxValue;

        // Without this check the dummy sequence stays uint.MaxValue and PlayAnimSecDummy starts
        // nothing on the dummy.
        if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
        {
            uSecDummy = m_pBicho.GetGEL().GetNumSecuenciaDummyDisparar();
        }

        PlayAnimSecDisparar(uSecBicho, uSecDummy);
        SetPosturaDisparando();
    }

    void OnPlayEnfundar()
    {
        if (m_pBicho.GetGEL() != null)
        {
            uint uSecBicho = m_pBicho.GetGEL().GetNumSecuenciaEnfundar();
            uint uSecDummy = uint.MaxValue;

            if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
            {
                uSecDummy = m_pBicho.GetGEL().GetNumSecuenciaDummyEnfundar();
            }

            PlayAnimSec(uSecBicho, uSecDummy);
            SetPosturaNormal();
        }
    }

    void OnPlayDesenfundar()
    {
        if (m_pBicho.GetGEL() != null)
        {
            uint uSecBicho = m_pBicho.GetGEL().GetNumSecuenciaDesenfundar();
            uint uSecDummy = uint.MaxValue;

            if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
            {
                uSecDummy = m_pBicho.GetGEL().GetNumSecuenciaDummyDesenfundar();
            }

            PlayAnimSec(uSecBicho, uSecDummy);
            SetPosturaDisparando();
        }
    }
    /// <summary>
    /// Reuses the draw sequences but starts them at their final frame, so the character holds the
    /// end pose of drawing while aiming.
    /// </summary>
    void OnPlayApuntar()
    {
        if (m_pBicho.GetGEL() != null)
        {
            uint uSecBicho = m_pBicho.GetGEL().GetNumSecuenciaDesenfundar();
            uint uSecDummy = uint.MaxValue;

            if (m_pBicho.GetGEL().CompruebaEstaEnVentana())
            {
                uSecDummy = m_pBicho.GetGEL().GetNumSecuenciaDummyDesenfundar();
            }

            PlayAnimSecDesenfundar(uSecBicho, uSecDummy, true);
            SetPosturaDisparando();
        }
    }
    #endregion

    void PlayAnimSec(uint uSecBicho, uint uSecDummy, bool bPlayFinal = false)
    {
        PlayAnimSecBicho(uSecBicho, bPlayFinal);
        PlayAnimSecDummy(uSecDummy, bPlayFinal);
    }

    /// <summary>
    /// Example: with a sequence of length 20 and bPlayFinal, the free sequence starts at frame 19,
    /// yet m_uTicksTotales is still 20, so Run still counts 20 ticks; without bPlayFinal the start
    /// frame is -1.
    /// </summary>
    void PlayAnimSecBicho(uint uSecBicho, bool bPlayFinal = false)
    {
        m_uTicksAvanzados = 0;
        m_uTicksTotales = 0;
        m_uSecCorrespondienteBicho = uSecBicho;

        if (uSecBicho != uint.MaxValue)
        {
            uint uLongitudSec = (uint)m_pBicho.Anim_GetLongitudSecuencia(uSecBicho);

            m_uTicksTotales = uLongitudSec;
            m_pBicho.Anim_SetSecLibre(uSecBicho, bPlayFinal ? (uLongitudSec - 1) : -1, 1);
        }
    }

    /// <summary>
    /// Records the sequence even when the character has no dummy, and leaves the tick counters
    /// untouched.
    /// </summary>
    void PlayAnimSecDummy(uint uSecDummy, bool bPlayFinal = false)
    {
        m_uSecCorrespondienteDummy = uSecDummy;

        CDummy pDummy = m_pBicho.GetDummy();

        if (pDummy != null)
        {
            if (uSecDummy != uint.MaxValue)
            {
                uint uLongitudSec = (uint)pDummy.Anim_GetLongitudSecuencia(uSecDummy);

                pDummy.Anim_SetSecLibre(uSecDummy, bPlayFinal ? (uLongitudSec - 1) : -1);
            }
        }
    }

    void PlayAnimSecDisparar(uint uSecBicho, uint uSecDummy)
    {
        PlayAnimSecDispararBicho(uSecBicho);
        PlayAnimSecDummy(uSecDummy);
    }

    /// <summary>
    /// In EL_NORMAL the character itself fires with elevation using the sequence; in any other
    /// logical state the sequence is only played as a free sequence from its start.
    /// </summary>
    void PlayAnimSecDispararBicho(uint uSecBicho)
    {
        m_uTicksAvanzados = 0;
        m_uTicksTotales = 0;
        m_uSecCorrespondienteBicho = uSecBicho;

        if (uSecBicho != uint.MaxValue)
        {
            uint uLongitudSec = (uint)m_pBicho.Anim_GetLongitudSecuencia(uSecBicho);
            m_uTicksTotales = uLongitudSec;

            CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pBicho.GetGEL().GetEstadoLogico();

            if (eEstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_pBicho.DisparaConElevacion(m_PosicionDestino, m_uSecCorrespondienteBicho);
            }
            else
            {
                m_pBicho.Anim_SetSecLibre(uSecBicho, -1, 1);
            }
        }
    }

    void PlayAnimSecDesenfundar(uint uSecBicho, uint uSecDummy, bool bPlayFinal)
    {
        PlayAnimSecDesenfundarBicho(uSecBicho, bPlayFinal);
        PlayAnimSecDummy(uSecDummy, bPlayFinal);
    }

    /// <summary>
    /// Elevation aiming is used only in EL_NORMAL and when playing from the final frame; otherwise
    /// the sequence plays as a free sequence.
    /// </summary>
    void PlayAnimSecDesenfundarBicho(uint uSecBicho, bool bPlayFinal)
    {
        m_uTicksAvanzados = 0;
        m_uTicksTotales = 0;
        m_uSecCorrespondienteBicho = uSecBicho;

        if (uSecBicho != uint.MaxValue)
        {
            uint uLongitudSec = (uint)m_pBicho.Anim_GetLongitudSecuencia(uSecBicho);
            m_uTicksTotales = uLongitudSec;

            if (m_pBicho.GetGEL().GetEstadoLogico() == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL && bPlayFinal)
            {
                m_pBicho.ApuntaConElevacion(m_PosicionDestino, m_uSecCorrespondienteBicho);
            }
            else
            {
                m_pBicho.Anim_SetSecLibre(uSecBicho, bPlayFinal ? (uLongitudSec - 1) : -1, 1);
            }
        }
    }

    #region STOPANIMACION
    /// <summary>
    /// Counters are cleared even when no sequence is recorded. In EL_NORMAL the elevation aim or
    /// fire is ended before the free sequence is removed.
    /// </summary>
    void StopAnimSecBicho()
    {
        m_uTicksAvanzados = 0;
        m_uTicksTotales = 0;

        if (m_uSecCorrespondienteBicho != uint.MaxValue)
        {
            CGestorEstadosLogicos.TEstadoLogico eEstadoLogico = m_pBicho.GetGEL().GetEstadoLogico();

            if (eEstadoLogico == CGestorEstadosLogicos.TEstadoLogico.EL_NORMAL)
            {
                m_pBicho.TerminaApuntaDisparaConElevacion();
            }

            m_pBicho.Anim_QuitaSecLibre();
            m_uSecCorrespondienteBicho = uint.MaxValue;
        }
    }

    /// <summary>
    /// The recorded dummy sequence is only cleared when the character currently has a dummy.
    /// </summary>
    void StopAnimSecDummy()
    {
        CDummy pDummy = m_pBicho.GetDummy();

        if (pDummy != null)
        {
            if (m_uSecCorrespondienteDummy != uint.MaxValue)
            {
                pDummy.Anim_QuitaSecLibre();
                m_uSecCorrespondienteDummy = uint.MaxValue;
            }
        }
    }
    #endregion

    /// <summary>
    /// Heights for the collision volume and render volume come from the object returned by GetGEL
    /// for each posture.
    /// </summary>
    void SetPosturaNormal()
    {
        m_pBicho.GetVolColision().SetAltura(m_pBicho.GetGEL().GetAltVolColision_Normal());
        m_pBicho.Anim_SetAlturaVolRender(m_pBicho.GetGEL().GetAltVolRender_Normal());
    }

    void SetPosturaApuntando()
    {
        m_pBicho.GetVolColision().SetAltura(m_pBicho.GetGEL().GetAltVolColision_Apuntando());
        m_pBicho.Anim_SetAlturaVolRender(m_pBicho.GetGEL().GetAltVolRender_Apuntando());
    }

    void SetPosturaDisparando()
    {
        m_pBicho.GetVolColision().SetAltura(m_pBicho.GetGEL().GetAltVolColision_Disparando());
        m_pBicho.Anim_SetAlturaVolRender(m_pBicho.GetGEL().GetAltVolRender_Disparando());
    }

    void SetArma(IdArma.Val IdArma)
    {
    }

    /// <summary>
    /// Applies the new description only if it can be built from the animation name.
    /// </summary>
    void SetApariencia(string pszAniName)
    {
        TDescApariencia nuevaApariencia = new TDescApariencia();

        if (IdentificacionAni.AniIdentif_GetDesc(nuevaApariencia, pszAniName))
        {
            SetApariencia(nuevaApariencia);
        }
    }

    /// <summary>
    /// Acts only when the description differs; m_DescApariencia is overwritten even if no animation
    /// file name is found for it.
    /// </summary>
    void SetApariencia(TDescApariencia pDescApariencia)
    {
        if (!IdentificacionAni.AniIdentif_ComparaDescs(pDescApariencia, m_DescApariencia))
        {
            string pszAniName = null;

            m_DescApariencia.CopyFrom(pDescApariencia);
            pszAniName = IdentificacionAni.AniIdentif_GetAni(m_DescApariencia);

            if (pszAniName != null)
            {
                // Stop before loading so sequence numbers from the old file are removed first; the
                // dummy loads the same file.
                Stop();

                m_pBicho.Anim_CargaFicheroAni(pszAniName);

                CDummy pDummy = m_pBicho.GetDummy();

                if (pDummy != null)
                {
                    pDummy.Anim_CargaFicheroAni(pszAniName);
                }
            }
        }
    }


    /// <summary>
    /// Filled by Init, invalidated by BorraVars and saved or loaded by Serialise.
    /// </summary>
    TDescApariencia m_DescApariencia = new TDescApariencia();

    #endregion
};
