/*
 * A terminal face portrait that runs in one of two modes, chosen at Init by the 3D-faces
 * preference. In the 3D mode a sequence viewer is placed at the window's coordinates, with an
 * optional layout offset. In the 2D mode an animation is built from the first button sequence's
 * bitmaps and layout strings. Mouse and cursor events are first handled by the base and then
 * passed to the animation through the base flags. Life, alive and highlight setters forward to the
 * animation when it exists.
 */
using UnityEngine;

public class CVentanaControlTerminalCara : CVentanaControlTerminal
{
    private CVisorSecuencias3D m_pVisorSecuencias;

    private CAnimacionObjectoCaras3d m_pAnimacion;

    private int m_iAspectoFacialSec;

    private bool m_bVivo;

    private bool m_bCaras3D;

    private int m_iPorcentajeVida;

    /// <summary>
    /// Stored by SetIdAliado.
    /// </summary>
    private IdAliado.Val m_IdAliado;

    /// <summary>
    /// Offset from the optional DESPLAZAMIENTO layout key; it is only read in 3D mode.
    /// </summary>
    private int m_DesX;

    private int m_DesY;

    private void BorraVars()
    {
        m_pVisorSecuencias = null;
        m_pAnimacion = null;
        m_iAspectoFacialSec = 0;
        m_bVivo = false;
        m_bCaras3D = false;
        m_iPorcentajeVida = 0;
        m_DesX = 0;
        m_DesY = 0;
    }

    private void LiberaVars()
    {
        m_pVisorSecuencias = null;
        m_pAnimacion = null;
    }

    /// <summary>
    /// Does nothing in 3D mode, where no animation is created.
    /// </summary>
    private void AvanzaAnimacion(bool bRegenerarBitMap)
    {
        if (m_pAnimacion != null)
        {
            m_pAnimacion.AvanzaAnimacion(bRegenerarBitMap);
        }
    }

    private void DrawBarraVida(CRenderContext prc)
    {
    }

    public CVentanaControlTerminalCara()
    {
    }

    /// <summary>
    /// The preference is read on every Init, so switching it takes effect on the next Init. On
    /// success m_bOk is set here, in both modes.
    /// </summary>
    public int Init(CControlTerminal pControlTerminal, CMsb pMsb, TInfoBmpsBotones pInfoBmps)
    {
        End();
        BorraVars();
        int result = base.Init(pControlTerminal, pMsb);
        m_bCaras3D = Globals.g_pPreferencias.GetConCaras3D();
        if (result == 0)
        {
            if (m_bCaras3D)
            {
                m_pVisorSecuencias = new CVisorSecuencias3D();
                m_pVisorSecuencias.Init(GetCoords().x, GetCoords().y);
                // When DESPLAZAMIENTO is present, it must hold both entries 0 and 1, because each
                // is read without a null check.
                CMsb msbDesplazamiento = pMsb.FindKey("DESPLAZAMIENTO");
                if (msbDesplazamiento != null)
                {
                    m_DesX = msbDesplazamiento.GetByIndex(0).GetInt();
                    m_DesY = msbDesplazamiento.GetByIndex(1).GetInt();
                }
            }
            else
            {
                InsertaGRL(pInfoBmps.pszLibreria);
                // Only the first sequence is used; its normal, mask and selected bitmap names feed
                // the animation.
                TInfoSecuenciaBoton tInfoSecuenciaBoton = pInfoBmps.pTablaSecuencias[0];
                CMsb.INIT_STR(pMsb, "BMPS", out var dest, "");
                CMsb.INIT_STR(pMsb, "ABI", out var dest2, "");
                // MUERTO is required; a missing key is reported with the given message and falls
                // back to "Desconocido".
                CMsb.INIT_STR_OBLIGATORIO_FMT(pMsb, "MUERTO", out var dest3, "Desconocido", "ERR: No he encontrado el MUERTO\n");
                if (result == 0)
                {
                    m_pAnimacion = new CAnimacionObjectoCaras3d();
                    result = ((m_pAnimacion != null) ? 0 : 1);
                }
                if (result == 0)
                {
                    result = m_pAnimacion.Init(tInfoSecuenciaBoton.pszBmpNormal, tInfoSecuenciaBoton.pszBmpMascara, tInfoSecuenciaBoton.pszBmpSeleccionado, dest3, dest2);
                }
            }
        }
        if (result != 0)
        {
            LiberaVars();
            base.End();
        }
        else
        {
            m_bOk = true;
        }
        return result;
    }

    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// Pressed state is mirrored from base flag 16 after the base has updated it.
    /// </summary>
    public override void EvCapturaRatonPerdida()
    {
        base.EvCapturaRatonPerdida();
        if (m_pAnimacion != null)
        {
            m_pAnimacion.SetPulsado(m_Flags.IsSet(16u));
        }
    }

    /// <summary>
    /// Cursor-over state is mirrored from base flag 32 after the base handles the event.
    /// </summary>
    public override void EvPierdeCursor()
    {
        base.EvPierdeCursor();
        if (m_pAnimacion != null)
        {
            m_pAnimacion.SetCursorEncima(m_Flags.IsSet(32u));
        }
    }

    public override void EvGanaCursor()
    {
        base.EvGanaCursor();
        if (m_pAnimacion != null)
        {
            m_pAnimacion.SetCursorEncima(m_Flags.IsSet(32u));
        }
    }

    public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
    {
        base.EvRaton(Modo, pEvInput);
        if (m_pAnimacion != null)
        {
            m_pAnimacion.SetPulsado(m_Flags.IsSet(16u));
        }
    }

    public override void Draw(CRenderContext prc)
    {
    }

    public void SetIluminado(bool bIluminado)
    {
        if (m_pAnimacion != null)
        {
            m_pAnimacion.SetIluminado(bIluminado);
        }
    }

    /// <summary>
    /// The percentage is kept even when there is no animation (3D mode).
    /// </summary>
    public void SetVida(int iVida)
    {
        if (m_pAnimacion != null)
        {
            m_pAnimacion.SetPorcentajeVida(iVida);
        }
        m_iPorcentajeVida = iVida;
    }

    public void SetVivo(bool bVivo)
    {
        m_bVivo = bVivo;
        if (m_pAnimacion != null)
        {
            m_pAnimacion.SetVivo(bVivo);
        }
    }

    public void SetIdAliado(IdAliado.Val id)
    {
        m_IdAliado = id;
    }

    public void SetAspectoFacial(int Aspecto)
    {
        m_iAspectoFacialSec = Aspecto;
    }

    /// <summary>
    /// Advances without regenerating the bitmap each frame.
    /// </summary>
    public override void Run()
    {
        // The viewer exists only when 3D faces are enabled, so it is run only on the 3D path.
        if (m_pVisorSecuencias != null)
        {
            m_pVisorSecuencias.Run();
        }
        AvanzaAnimacion(bRegenerarBitMap: false);
    }
}
