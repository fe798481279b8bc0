/*
 * Animates an outline sprite held in one slot of a dynamic visual, advancing it one step per Run
 * call. SetVisualDinamico names the visual and its model and outline slots, and SetSilueta picks
 * an effect and builds or reuses the outline graphic. That graphic is generated from the model's
 * render object or from a selection zone, depending on which Init was used. Run grows the
 * selection height or fades and blinks the intensity, removes the graphic when the effect ends,
 * and reports whether one is still active. PostCarga rebuilds it after loading.
 */
using UnityEngine;

public class CUsaSilueta : ISavRWSerialise
{
    private bool m_bOk;

    private TipoSiluetaAnimador m_TipoSilueta;

    /// <summary>
    /// 0 builds the outline from the model slot's render object and 1 from m_pZonaSeleccion; each
    /// Init overload fixes this value.
    /// </summary>
    private int m_iTipoGeneraSilueta;

    /// <summary>
    /// This is a pending fade-out request: SetSilueta with type 0 sets it, Run acts on it, and
    /// rebuilding the graphic clears it.
    /// </summary>
    private bool m_bDesactivar;

    private bool m_bEnmascarar;

    private byte m_R;

    private byte m_G;

    private byte m_B;

    private int m_iAltura;

    /// <summary>
    /// Intensity runs up to 31. The blinking effect also uses negative values, where the sign gives
    /// the fade direction and the magnitude is what is shown.
    /// </summary>
    private int m_iIntens;

    private int m_iModelo;

    private int m_iSilueta;

    private CZonaSeleccion m_pZonaSeleccion;

    private CVisualDinamico m_pVisualDinamico;

    public CUsaSilueta()
    {
        m_bOk = false;
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    public int Init()
    {
        End();
        // BorraVars drops the visual and the zone, so SetVisualDinamico must be called again after
        // Init before SetSilueta can build anything.
        BorraVars();
        m_iTipoGeneraSilueta = 0;
        m_bOk = true;
        return 0;
    }

    public int Init(CZonaSeleccion pZona)
    {
        End();
        BorraVars();
        m_iTipoGeneraSilueta = 1;
        m_pZonaSeleccion = pZona;
        m_bOk = true;
        return 0;
    }

    public void End()
    {
        if (!IsOk())
        {
            return;
        }
        LiberaVars();
        m_bOk = false;
    }

    public bool Run()
    {
        if (m_TipoSilueta != 0)
        {
            // If the outline slot is empty or holds another kind of graphic, the effect is dropped
            // and Run returns false.
            if (m_pVisualDinamico != null && m_pVisualDinamico.GetVisualGrafico((uint)m_iSilueta) is CVisualGraficoSpriteSilueta)
            {
                CVisualGraficoSpriteSilueta cVisualGraficoSpriteSilueta = (CVisualGraficoSpriteSilueta)m_pVisualDinamico.GetVisualGrafico((uint)m_iSilueta);
                bool bQuitar = false;
                switch (m_TipoSilueta)
                {
                case TipoSiluetaAnimador.SILUETA_SELECCION:
                    // Height grows by 4 per call, and the graphic is removed once it passes the
                    // maximum: with a maximum of 20 the sequence is 4, 8, ..., 20, then 24 removes
                    // it.
                    m_iAltura += 4;
                    if (m_iAltura > cVisualGraficoSpriteSilueta.GetAlturaMaxima())
                    {
                        bQuitar = true;
                    }
                    cVisualGraficoSpriteSilueta.SetAltura(m_iAltura);
                    break;
                case TipoSiluetaAnimador.SILUETA_CONSTANTE:
                    if (m_bDesactivar)
                    {
                        // Fading out by 4 from 31 goes 27, 23, ..., 3, then -1, which removes the
                        // graphic; fading in stops at 31.
                        m_iIntens -= 4;
                        if (m_iIntens < 0)
                        {
                            bQuitar = true;
                        }
                    }
                    else
                    {
                        m_iIntens += 4;
                        if (m_iIntens >= 31)
                        {
                            m_iIntens = 31;
                        }
                    }
                    cVisualGraficoSpriteSilueta.SetIntensidad(m_iIntens);
                    break;
                case TipoSiluetaAnimador.SILUETA_CONSTANTE_INSTANTANEA:
                    if (m_bDesactivar)
                    {
                        bQuitar = true;
                    }
                    else
                    {
                        m_iIntens = 31;
                    }
                    cVisualGraficoSpriteSilueta.SetIntensidad(m_iIntens);
                    break;
                case TipoSiluetaAnimador.SILUETA_INTERMITENTE:
                    if (m_bDesactivar)
                    {
                        // Deactivating steps the value toward 0 by 4 from either sign and removes
                        // the graphic once it is within 4 of 0. For example, 30 gives 26, ..., 6,
                        // 2, and 2 removes it.
                        if (m_iIntens < 0)
                        {
                            m_iIntens += 4;
                        }
                        else
                        {
                            m_iIntens -= 4;
                        }
                        if (m_iIntens >= -4 && m_iIntens <= 4)
                        {
                            bQuitar = true;
                        }
                    }
                    else
                    {
                        // Past 31 the value jumps to -31 and keeps climbing, so the shown
                        // magnitude blinks: 28, then 32 becomes -31 shown as 31, then -27 shown as
                        // 27, down through -3 and up again from 1.
                        m_iIntens += 4;
                        if (m_iIntens >= 31)
                        {
                            m_iIntens = -31;
                        }
                    }
                    cVisualGraficoSpriteSilueta.SetIntensidad((m_iIntens <= 0) ? (-m_iIntens) : m_iIntens);
                    break;
                case TipoSiluetaAnimador.SILUETA_NINGUNA_INSTANTANEA:
                    bQuitar = true;
                    break;
                }
                if (bQuitar)
                {
                    // Clearing the slot and the type makes the next Run return false until
                    // SetSilueta starts a new effect.
                    m_pVisualDinamico.SetVisualGrafico(null, (uint)m_iSilueta);
                    m_TipoSilueta = TipoSiluetaAnimador.SILUETA_NINGUNA;
                }
            }
            else
            {
                m_TipoSilueta = TipoSiluetaAnimador.SILUETA_NINGUNA;
            }
        }
        return m_TipoSilueta != TipoSiluetaAnimador.SILUETA_NINGUNA;
    }

    public void BorraVars()
    {
        m_TipoSilueta = TipoSiluetaAnimador.SILUETA_NINGUNA;
        m_bDesactivar = false;
        m_R = 0;
        m_G = 0;
        m_B = 0;
        m_iAltura = 0;
        m_iIntens = 0;
        m_pZonaSeleccion = null;
        m_pVisualDinamico = null;
    }

    public void LiberaVars()
    {
    }

    public void PostCarga()
    {
        CreaVisualGraficoSilueta();
    }

    public int GetTipoGeneraSilueta()
    {
        return m_iTipoGeneraSilueta;
    }

    public void SetSilueta(TipoSiluetaAnimador Silueta, bool bEnmascarable = false)
    {
        if (Silueta != 0)
        {
            // Asking for the type already running changes nothing: height, intensity and any
            // pending fade-out are kept, so this call does not cancel a fade-out of the same type.
            if (Silueta != m_TipoSilueta)
            {
                m_iAltura = 0;
                m_iIntens = 0;
                m_TipoSilueta = Silueta;
                m_bEnmascarar = bEnmascarable;
                CreaVisualGraficoSilueta();
            }
        }
        else
        {
            m_bDesactivar = true;
        }
    }

    public void SetColor(byte r, byte g, byte b)
    {
        m_R = r;
        m_G = g;
        m_B = b;
        // The colour is stored for later rebuilds and is also pushed to the current outline
        // graphic when one exists.
        if (m_pVisualDinamico != null && m_pVisualDinamico.GetVisualGrafico((uint)m_iSilueta) != null)
        {
            (m_pVisualDinamico.GetVisualGrafico((uint)m_iSilueta) as CVisualGraficoSpriteSilueta).SetColor(r, g, b);
        }
    }

    public void SetVisualDinamico(CVisualDinamico pVisualDinamico, int iModelo, int iSilueta)
    {
        m_pVisualDinamico = pVisualDinamico;
        m_iModelo = iModelo;
        m_iSilueta = iSilueta;
    }

    public void SetZonaSeleccion(CZonaSeleccion pZona)
    {
        m_pZonaSeleccion = pZona;
    }

    public virtual int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Reading starts from cleared fields. The visual, the zone and the fade-out flag
            // aren't stored, so they stay cleared until set again, and the remaining fields are
            // only read or written when the object was ok.
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_TipoSilueta = (TipoSiluetaAnimador)_pRW.savType((int)m_TipoSilueta);
            m_iTipoGeneraSilueta = _pRW.savType(m_iTipoGeneraSilueta);
            m_bEnmascarar = _pRW.savType(m_bEnmascarar);
            m_R = _pRW.savType(m_R);
            m_G = _pRW.savType(m_G);
            m_B = _pRW.savType(m_B);
            m_iAltura = _pRW.savType(m_iAltura);
            m_iIntens = _pRW.savType(m_iIntens);
            m_iModelo = _pRW.savType(m_iModelo);
            m_iSilueta = _pRW.savType(m_iSilueta);
        }
        return 0;
    }

    private void CreaVisualGraficoSilueta()
    {
        // Without a visual, or with a type at or below SILUETA_NINGUNA, there is nothing to build.
        if (m_pVisualDinamico == null || m_TipoSilueta <= TipoSiluetaAnimador.SILUETA_NINGUNA)
        {
            return;
        }
        m_bDesactivar = false;
        TipoSpriteSilueta tipoSpriteSilueta = TipoSpriteSilueta.SPRITESILUETA_UNIFORME;
        switch (m_TipoSilueta)
        {
        case TipoSiluetaAnimador.SILUETA_NINGUNA:
        case TipoSiluetaAnimador.SILUETA_NINGUNA_INSTANTANEA:
        case TipoSiluetaAnimador.SILUETA_CONSTANTE:
        case TipoSiluetaAnimador.SILUETA_CONSTANTE_INSTANTANEA:
        case TipoSiluetaAnimador.SILUETA_INTERMITENTE:
            tipoSpriteSilueta = TipoSpriteSilueta.SPRITESILUETA_UNIFORME;
            break;
        case TipoSiluetaAnimador.SILUETA_SELECCION:
            tipoSpriteSilueta = TipoSpriteSilueta.SPRITESILUETA_GRADIENTE;
            break;
        }
        // An existing outline in the slot is reused and re-initialised; otherwise a new one is
        // created and placed in the slot.
        CVisualGraficoSpriteSilueta cVisualGraficoSpriteSilueta = m_pVisualDinamico.GetVisualGrafico((uint)m_iSilueta) as CVisualGraficoSpriteSilueta;
        if (cVisualGraficoSpriteSilueta == null)
        {
            cVisualGraficoSpriteSilueta = new CVisualGraficoSpriteSilueta();
            m_pVisualDinamico.SetVisualGrafico(cVisualGraficoSpriteSilueta, (uint)m_iSilueta);
        }
        cVisualGraficoSpriteSilueta.Init(tipoSpriteSilueta);
        cVisualGraficoSpriteSilueta.SetColor(m_R, m_G, m_B);
        cVisualGraficoSpriteSilueta.SetEnmascarable(m_bEnmascarar);
        switch (m_iTipoGeneraSilueta)
        {
        case 0:
            OutlineRenderObject pRenderObject = null;
            // The source is the render object of the 3D model's animator prefab, or the sprite
            // instance in the model slot; when neither is found, null is passed on.
            if (m_pVisualDinamico.GetVisualGrafico((uint)m_iModelo) is CVisualGraficoModelo3d && ((CVisualGraficoModelo3d)m_pVisualDinamico.GetVisualGrafico((uint)m_iModelo)).GetFrame3D() != null)
            {
                CControladorAnimacion3d pAnimator = ((CVisualGraficoModelo3d)m_pVisualDinamico.GetVisualGrafico((uint)m_iModelo)).GetFrame3D().m_pAnimator;
                if (pAnimator != null)
                {
                    AbiInstance abiPrefab = pAnimator.m_abiPrefab;
                    if (abiPrefab != null)
                    {
                        pRenderObject = abiPrefab.GetModelRender();
                    }
                }
            }
            else if (m_pVisualDinamico.GetVisualGrafico((uint)m_iModelo) is CVisualGraficoSprite)
            {
                SpriteInstance spriteInstance = ((CVisualGraficoSprite)m_pVisualDinamico.GetVisualGrafico((uint)m_iModelo)).GetSpriteInstance();
                pRenderObject = ((spriteInstance == null) ? null : spriteInstance);
            }
            TInfoGeneraSilueta.SetGeneraDeBitmap(cVisualGraficoSpriteSilueta, pRenderObject);
            break;
        case 1:
            TInfoGeneraSilueta.SetGeneraDeZona(cVisualGraficoSpriteSilueta, m_pZonaSeleccion);
            break;
        }
        // Restoring the stored height or intensity lets a rebuilt graphic, for example after
        // PostCarga, resume the effect where it stood.
        switch (m_TipoSilueta)
        {
        case TipoSiluetaAnimador.SILUETA_NINGUNA:
        case TipoSiluetaAnimador.SILUETA_NINGUNA_INSTANTANEA:
            break;
        case TipoSiluetaAnimador.SILUETA_SELECCION:
            cVisualGraficoSpriteSilueta.SetAltura(m_iAltura);
            break;
        case TipoSiluetaAnimador.SILUETA_CONSTANTE:
        case TipoSiluetaAnimador.SILUETA_CONSTANTE_INSTANTANEA:
        case TipoSiluetaAnimador.SILUETA_INTERMITENTE:
            cVisualGraficoSpriteSilueta.SetIntensidad(m_iIntens);
            break;
        }
    }
}
