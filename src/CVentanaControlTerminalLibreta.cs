/*
 * A notebook map window that lists the creatures and objects to be plotted on the exterior map.
 * InitBichoEntryParsing starts a pass over the world's creature list, and FetchNextBichoEntry is
 * called repeatedly; each call returns the next showable entry with its colour, 2D position and
 * border flag, or null at the end. The exterior scenario, found by name in Init, is the reference
 * for every visibility and position rule. Helpers also give the selected camera and angle and the
 * world rectangle of the selected scenario.
 */
using System.Globalization;
using UnityEngine;

public class CVentanaControlTerminalLibreta : CVentanaControlTerminal
{
    /// <summary>
    /// The returned entry is one shared object, overwritten by each fetch, so callers must copy
    /// what they need before fetching again.
    /// </summary>
    public class BichoEntry
    {
        public CBicho m_bicho;

        public Vector2 m_pos;

        public Color m_color;

        public bool m_hasBorder;
    }

    private const float TAM_X_CUADRO_EN_3D = 640f;

    private const float TAM_Y_CUADRO_EN_3D = 640f;

    private const int PUNTO_ANCHURA = 2;

    private const int PUNTO_ALTURA = 2;

    private const int RADIO_CIRCUNFERENCIA = 2;

    private const int RECUADRO_X = 1;

    private const int RECUADRO_Y = 1;

    private const int RECUADRO_W = 2;

    private const int RECUADRO_H = 2;

    /// <summary>
    /// Id of the "EXTERIOR" scenario, set in Init.
    /// </summary>
    private int m_iEscenario;

    private string m_mapName = "";

    private CLinkedListPtrPlus<CBicho> m_parseListOfLists;

    private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_parseCurrentList = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    private CLinkedListPtrPlusIterator_ReadOnly<CBicho> m_cachedItter = new CLinkedListPtrPlusIterator_ReadOnly<CBicho>();

    /// <summary>
    /// Grey level for flashing interesting objects, stepped on each new pass.
    /// </summary>
    private uint m_ColorObjetosInteresantes;

    private BichoEntry m_bichoEntry = new BichoEntry();

    /// <summary>
    /// Finds the ELEM_LIBRETA control in the game's terminal and returns its window, or null when
    /// there is no such control or the window is of another type.
    /// </summary>
    public static CVentanaControlTerminalLibreta Instance()
    {
        CControlTerminalLibreta cControlTerminalLibreta = Globals.g_pJuego.GetSupraInterfaz().GetTerminal()
            .FindControl(0, IdElem.Val.ELEM_LIBRETA) as CControlTerminalLibreta;
        if (cControlTerminalLibreta != null)
        {
            return cControlTerminalLibreta.GetVentanaControlTerminal() as CVentanaControlTerminalLibreta;
        }
        return null;
    }

    private void BorraVars()
    {
    }

    private void LiberaVars()
    {
    }

    /// <summary>
    /// A creature must be visible in the notebook. If it is outside the exterior, its scenario must
    /// map onto the 2D map. Any creature whose side is not 0 must also be in a scenario whose
    /// parent is the exterior.
    /// </summary>
    private bool EsBichoMostrableEnLibreta(CBicho pBicho)
    {
        CDescEscenario cDescEscenario =
            Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(pBicho.m_nEscenario);
        if (pBicho == null || !pBicho.GetVisibleEnLibreta())
        {
            return false;
        }

        if (pBicho.m_nEscenario != m_iEscenario)
        {
            if (!cDescEscenario.TieneCorrespondenciaEnMapa2D())
            {
                return false;
            }
            if (pBicho.GetTipoBando() != 0 && (!cDescEscenario.GetTieneEscenarioPadre() ||
                                               (int)cDescEscenario.GetIndiceEscenarioPadre() != m_iEscenario))
            {
                return false;
            }
        }

        return true;
    }

    private void PintarCircunferencia(CRenderContext prc, TRect Rect, uint uiColor)
    {
    }

    /// <summary>
    /// True whenever the selected scenario is not the exterior.
    /// </summary>
    private bool EscenarioActualEs3D()
    {
        return Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado() != m_iEscenario;
    }

    /// <summary>
    /// Centre is the selected scenario's 2D map point; size is fixed at 640x640, matching the
    /// TAM_*_CUADRO_EN_3D constants.
    /// </summary>
    private void CalcRectCoordMundo(ref TVector3 PosCoorMundoCenter, ref TVector3 PosCoorMundoSize)
    {
        int escenarioSeleccionado = Globals.g_pJuego.GetGestorVentanasVisor().GetEscenarioSeleccionado();
        CDescEscenario cDescEscenario =
            Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(escenarioSeleccionado);
        PosCoorMundoCenter = cDescEscenario.CogerCorrespondenciaEnMapa2D();
        PosCoorMundoSize.x = 640f;
        PosCoorMundoSize.y = 640f;
    }

    private void RecuadraZonaSeleccion(
        CRenderContext pRcLocal,
        TRect RectZonaVisible)
    {
    }

    /// <summary>
    /// Camera -1 means no selected viewer, and then Ang is left unchanged. A viewer in the exterior
    /// gives its current camera and turn; otherwise its last exterior camera and turn are used.
    /// </summary>
    private void CalcularCamaraYAngulo(ref int iCamara, ref TAngulo Ang)
    {
        iCamara = -1;
        CVentanaVisorMundo visorMundoSeleccionado =
            Globals.g_pJuego.GetGestorVentanasVisor().GetVisorMundoSeleccionado();
        if (visorMundoSeleccionado != null)
        {
            if (visorMundoSeleccionado.GetEscenario() == m_iEscenario)
            {
                iCamara = visorMundoSeleccionado.GetCamara();
                Ang.CopyFrom(visorMundoSeleccionado.GetGiro());
            }
            else
            {
                iCamara = visorMundoSeleccionado.GetUltimaCamaraEnEscenarioExterior();
                Ang.CopyFrom(visorMundoSeleccionado.GetUltimoGiroEnEscenarioExterior());
            }
        }
    }

    private void CentrarVisor(TEvInput pEvInput)
    {
    }

    private void CalculaMapa(int iCamara)
    {
        Logging.Output("WARNING: Function not implemented: VentanaControlTerminalLibreta.CalculaMapa");
    }

    public CVentanaControlTerminalLibreta()
    {
    }

    /// <summary>
    /// The map name is the bitmap prefix plus "Mapa", e.g. "X" gives "XMapa". The weight comes from
    /// PESO (default 0), and size comes from the GetWidth/GetHeight overrides.
    /// </summary>
    public int Init(CControlTerminal pControlTerminal, CMsb pMsb, string pacBmp, int Xm1, int Xl0, int Yl0, int Xl1,
        int Yl1, int OffsetX, int OffsetY)
    {
        End();
        BorraVars();
        int result = 0;
        m_mapName = string.Format(CultureInfo.InvariantCulture, "{0}Mapa", pacBmp);
        m_iEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName("EXTERIOR");
        if (result == 0)
        {
            result = base.Init(pControlTerminal, pMsb.FindKeyedInt("PESO", 0), -(int)GetWidth(), 80, (int)GetWidth(),
                (int)GetHeight(), bPintarCentrado: false, bAreaRectangular: false, bDobleClickComoClick: true);
        }

        if (result != 0)
        {
            LiberaVars();
            base.End();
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

    public override void Draw(CRenderContext prc)
    {
    }

    public override void EvRaton(ModosAplicacionEventos.Val Modo, TEvInput pEvInput)
    {
    }

    public override bool Contiene(int x, int y)
    {
        return false;
    }

    protected override uint GetWidth()
    {
        return 0u;
    }

    protected override uint GetHeight()
    {
        return 0u;
    }


    protected override bool BitmapActualContiene(int iX, int iY)
    {
        return false;
    }

    protected bool ContieneDentroDelMapa(int iX, int iY)
    {
        return false;
    }

    /// <summary>
    /// In the exterior the creature's own position is used; elsewhere its position descriptor is
    /// mapped through its scenario's 2D correspondence.
    /// </summary>
    protected TVector3 CalcularPosBichoEnExterior(CBicho pBicho)
    {
        TVector3 result = default;
        if (pBicho.m_nEscenario == m_iEscenario)
        {
            result = pBicho.GetPos();
        }
        else
        {
            CDescEscenario cDescEscenario =
                Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(pBicho.m_nEscenario);
            TDescriptorPosicion descPos = pBicho.GetpDescPos();
            result = cDescEscenario.CogerCorrespondenciaEnMapa2D(descPos);
        }

        return result;
    }

    /// <summary>
    /// Each pass raises the grey level by 30 modulo 256, e.g. 240 becomes 270 &amp; 255 = 14, which
    /// makes interesting objects pulse across passes.
    /// </summary>
    public void InitBichoEntryParsing()
    {
        m_parseListOfLists = Globals.g_pMundo.GetListaBichos();
        if (m_parseListOfLists != null)
        {
            m_cachedItter.Set(m_parseListOfLists, true);
            m_parseCurrentList = m_cachedItter;
        }
        else
        {
            m_parseListOfLists = null;
        }

        m_ColorObjetosInteresantes += 30u;
        m_ColorObjetosInteresantes &= 255u;
    }

    /// <summary>
    /// Entries are skipped while the iterator moves on, until a showable creature with a colour is
    /// found. After the list ends, the iterator is ended and the fields are cleared, so later calls
    /// return null until the next InitBichoEntryParsing.
    /// </summary>
    public BichoEntry FetchNextBichoEntry()
    {
        if (m_parseListOfLists != null && m_parseCurrentList != null)
        {
            m_bichoEntry.m_bicho = null;
            while (!m_parseCurrentList.IsAtEnd)
            {
                CBicho cBicho = (CBicho)m_parseCurrentList;
                m_parseCurrentList++;
                if (!EsBichoMostrableEnLibreta(cBicho))
                {
                    continue;
                }

                CBicho.TColorPuntoLibreta tColorPuntoLibreta = cBicho.GetColorPuntoLibreta();
                switch (tColorPuntoLibreta)
                {
                    case CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALIADO:
                        m_bichoEntry.m_color = Color.blue;
                        break;
                    case CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN:
                    case CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_ATONTADO:
                        m_bichoEntry.m_color = Color.red;
                        break;
                    case CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ALEMAN_INUTIL:
                        m_bichoEntry.m_color = new Color(100f / 255f, 0f, 0f);
                        break;
                    case CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_ANIMAL:
                        m_bichoEntry.m_color = new Color(242f / 255f, 232f / 255f, 65f / 255f);
                        break;
                    case CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_OBJETO:
                        m_bichoEntry.m_color = new Color(105f / 255f, 206f / 255f, 107f / 255f);
                        break;
                    case CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_DEPENDEBANDO:
                        // The colour depends on the side: 0 blue, 1 red, 2 green.
                        switch (cBicho.GetTipoBando())
                        {
                            case 0:
                                m_bichoEntry.m_color = Color.blue;
                                break;
                            case 1:
                                m_bichoEntry.m_color = Color.red;
                                break;
                            case 2:
                                m_bichoEntry.m_color = new Color(105f / 255f, 206f / 255f, 107f / 255f);
                                break;
                        }

                        break;
                    case CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_OBJETO_INTERESANTE:
                        // Interesting objects are drawn in the pulsing grey only while flash flag
                        // 2 is set; otherwise they are reset to INDEFINIDO for the check below.
                        if (Globals.g_pJuego.FlagsFlash_IsSet(2u))
                        {
                            float gris = m_ColorObjetosInteresantes / 255f;
                            m_bichoEntry.m_color = new Color(gris, gris, gris);
                        }
                        else
                        {
                            tColorPuntoLibreta = CBicho.TColorPuntoLibreta.COLORPUNTOLIBRETA_INDEFINIDO;
                        }

                        break;
                }

                // Only a non-zero colour kind produces an entry.
                if (tColorPuntoLibreta != 0)
                {
                    m_bichoEntry.m_bicho = cBicho;
                    TVector3 tVector = CalcularPosBichoEnExterior(cBicho);
                    m_bichoEntry.m_pos.Set(tVector.x, tVector.y);
                    CDescEscenario cDescEscenario =
                        Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario(cBicho.m_nEscenario);
                    // A border marks creatures outside the exterior whose scenario is not a direct
                    // child of it.
                    m_bichoEntry.m_hasBorder = cBicho.m_nEscenario != m_iEscenario &&
                                               (!cDescEscenario.GetTieneEscenarioPadre() ||
                                                !((int)cDescEscenario.GetIndiceEscenarioPadre() ==
                                                  m_iEscenario));
                    return m_bichoEntry;
                }
            }

            m_parseCurrentList.End();
            m_parseCurrentList = null;
            m_parseListOfLists = null;
        }

        return null;
    }

    public string GetMapName()
    {
        return m_mapName;
    }
}
