/*
 * Implements briefing script lines, each configured from a CMsb node in Init and then driven by
 * the briefing through NotificaPrimerRun, Run and the background hooks. Most Init methods end the
 * line, reset defaults with BorraVars, call the base Init and read their keys; on a nonzero result
 * they release and call base.End. One-shot lines act in NotificaPrimerRun (jumps, events, window
 * format, models, map destruction). The WAIT lines keep Run returning true until a matching
 * message or event arrives. The START lines run per-tick background work on a viewer or interlude
 * until they mark it finished.
 */
using System;

public class CLineaBriefing_STARTGIRACAMARA : CLineaBriefing_STARTGENERICOOPERASOBREVISOR
{
    private uint m_iTicks;
    private TAngulo m_IncGiro = new TAngulo();
    private TAngulo m_IncInclina = new TAngulo();
    private bool m_bLeft;

    public override int Init(CBriefing pBriefing, CMsb pmsbLinea, CBriefing.TTipoStart TipoStart, int iVisor)//virtual
    {
        End();
        BorraVars();

        if (base.Init(pBriefing, pmsbLinea, TipoStart, iVisor) == 0)
        {
            int iIncGiro = pmsbLinea.FindKeyedInt("INC_GIRO", 0);
            int iIncInclina = pmsbLinea.FindKeyedInt("INC_INCLINA", 0);
            
            // TICKS defaults to 1, a single rotation step; INC_GIRO and INC_INCLINA are read as
            // whole degrees.
            m_iTicks = (uint)pmsbLinea.FindKeyedInt("TICKS", 1);

            m_IncGiro.SetGrados(iIncGiro);
            m_IncInclina.SetGrados(iIncInclina);

            m_bLeft = pmsbLinea.FindKeyedBool("LEFT", false);
        }

        // Fields are read only after base.Init succeeds, but the return still comes from IsOk, so
        // a base failure yields RET_FAIL_TRAP.
        return (IsOk()) ? 0 : Base.RET_FAIL_TRAP();

    }

    public override void End()//virtual
    {
        // Releases only when IsOk, so the End call at the start of Init does nothing on a fresh
        // line.
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    protected override void NotificaPrimerRunDeUnaOperacionSobreVisor()//virtual
    {
        
    }
    public override void NotificaUltimoRunBackGroung()//virtual
    {
        
    }
    /// <summary>
    /// Each call rotates the viewer by m_IncGiro in the chosen direction and counts down one tick.
    /// Example: TICKS 3 rotates three times, and the third call marks the background finished. A
    /// missing or non-3D viewer finishes at once.
    /// </summary>
    public override void RunBackGround()//virtual
    {
        if (m_pVisor != null && m_pVisor.Is3D() == true)
        {
            if (m_bLeft == true)
                m_pVisor.GiraLeft(m_IncGiro);
            else
                m_pVisor.GiraRight(m_IncGiro);

            m_iTicks -= 1;
            // m_iTicks is unsigned, so this test holds only at exactly 0.
            if (m_iTicks <= 0)
            {
                SetHasAcabadoBackGround(true);
                return;
            }
        }
        else
        {
            SetHasAcabadoBackGround(true);
        }
    }
    public override void DrawBackGround(CRenderContext prc)//virtual
    {
        
    }
    /// <summary>
    /// Defaults match the Init fallbacks: one tick, no rotation and turning right.
    /// </summary>
    void BorraVars()
    {
        m_IncGiro.SetGrados(0);
        m_IncInclina.SetGrados(0);

        m_iTicks = 1;
        m_bLeft = false;
    }
    void LiberaVars()
    {

    }
}

public class CLineaBriefing_STARTSIGUEBICHO : CLineaBriefing_STARTGENERICOOPERASOBREVISOR
{
    private CBicho m_pBicho;
    private float m_fAccMax;
    private bool m_bPermanecerEnBack;
    private int m_iTicksEnBack;

    public override int Init(CBriefing pBriefing, CMsb pmsbLinea, CBriefing.TTipoStart TipoStart, int iVisor)//virtual
    {
        End();
        BorraVars();

        if (base.Init(pBriefing, pmsbLinea, TipoStart, iVisor) == 0)
        {
            string tokenBicho = pmsbLinea.FindKeyedStr("BICHO", "");
            // The bicho token is resolved through the world when Init runs, not on first run.
            m_pBicho = Globals.g_pMundo.GetBichoPorToken(tokenBicho, true);

            string velocidad = pmsbLinea.FindKeyedStr("VELOCIDAD", "");
            // Only RAPIDO (80) and LENTO (20) change the maximum acceleration; an empty or other
            // value keeps the 40 set in BorraVars.
            if (velocidad.Length > 0)
            {
                if (Base.stricmp(velocidad, "RAPIDO") == 0)
                {
                    m_fAccMax = 80f;
                }
                if (Base.stricmp(velocidad, "LENTO") == 0)
                {
                    m_fAccMax = 20f;
                }
            }

            // A missing TICKSENBACK leaves -1, which keeps the background running until the viewer
            // stops following; any other value becomes a tick limit.
            m_iTicksEnBack = pmsbLinea.FindKeyedInt("TICKSENBACK", -1);
            m_bPermanecerEnBack = (m_iTicksEnBack == -1);
        }

        return (IsOk()) ? 0 : Base.RET_FAIL_TRAP();

    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    protected override void NotificaPrimerRunDeUnaOperacionSobreVisor()//virtual
    {
        if (m_pVisor != null)
        {
            // Starts the follow with the acceleration chosen in Init; the false and 4 arguments
            // are passed as given.
            m_pVisor.VisorSigueABicho(m_pBicho, false, 4, m_fAccMax);
        }
    }
    public override void NotificaUltimoRunBackGroung()//virtual
    {
        
    }
    /// <summary>
    /// Finishes when the viewer is gone or no longer following. Example: TICKSENBACK 3 also
    /// finishes on the third call, when the counter reaches 0; with -1 the counter still drops but
    /// is ignored.
    /// </summary>
    public override void RunBackGround()//virtual
    {
        
        if (m_pVisor != null)
        {
            if (!m_pVisor.VisorEstaSiguiendoABicho())
            {
                SetHasAcabadoBackGround(true);
            }
        }
        else
        {
            SetHasAcabadoBackGround(true);
        }
        m_iTicksEnBack -= 1;
        if (!m_bPermanecerEnBack && m_iTicksEnBack <= 0)
        {
            SetHasAcabadoBackGround(true);
        }
    }
    public override void DrawBackGround(CRenderContext prc)//virtual
    {
        
    }
    void BorraVars()
    {
        m_pBicho = null;
        m_fAccMax = 40f;
        m_iTicksEnBack = 0;
        m_bPermanecerEnBack = true;
    }
    void LiberaVars()
    {
        
    }

}
 
public class CLineaBriefing_SETFORMATOESCRITORIO : CLineaBriefing
{
    private int m_iFormatoEscritorio;
    private TRect m_RectVentana;

    /// <summary>
    /// This is not an override, so the briefing must call this overload to pass the desktop format.
    /// Only format 10 needs a window rectangle; other formats keep TRect.Zero.
    /// </summary>
    public int Init(CBriefing pBriefing, CMsb pMsbLinea, int iFormatoEscritorio)
    {
        int result = 0;
        End();
        BorraVars();
        result = base.Init(pBriefing, pMsbLinea);

        if (result == 0)
        {
            m_iFormatoEscritorio = iFormatoEscritorio;
            if (m_iFormatoEscritorio == 10)
            {
                CMsb msbRectVentana = pMsbLinea.FindKey("RECTVENTANA");

                // RECTVENTANA must hold exactly four indexed integers, x, y, w and h, or Init
                // fails with 1.
                if (msbRectVentana != null && (msbRectVentana.GetNumIndexed() == 4))
                {
                    m_RectVentana.x = msbRectVentana.GetByIndex(0).GetInt();
                    m_RectVentana.y = msbRectVentana.GetByIndex(1).GetInt();
                    m_RectVentana.w = msbRectVentana.GetByIndex(2).GetInt();
                    m_RectVentana.h = msbRectVentana.GetByIndex(3).GetInt();

                    // Values are authored for 640x480 and scaled to the game resolution,
                    // truncating toward zero. Example: at 1280x960, x 100 and w 200 become 200 and
                    // 400.
                    float fEscalaX = Globals.GAME_RESOLUTION_X / 640f;
                    float fEscalaY = Globals.GAME_RESOLUTION_Y / 480f;

                    m_RectVentana.x = (int)(m_RectVentana.x * fEscalaX);
                    m_RectVentana.y = (int)(m_RectVentana.y * fEscalaY);
                    m_RectVentana.w = (int)(m_RectVentana.w * fEscalaX);
                    m_RectVentana.h = (int)(m_RectVentana.h * fEscalaY);
                }
                else
                {
                    result = 1;
                }
            }

            // On failure both this class and the base are released before the error code returns.
            if (result != 0)
            {
                LiberaVars();
                base.End();
            }
        }

        return result;
    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    void BorraVars()
    {
        m_iFormatoEscritorio = 0;
        m_RectVentana = TRect.Zero;
    }
    void LiberaVars()
    {
        
    }
    public override void NotificaPrimerRun()//virtual
    {
        CGestorVentanasVisor gestorVentanasVisor = Globals.g_pJuego.GetGestorVentanasVisor();


        if (gestorVentanasVisor == null)
        {
            return;
        }
        // Passes the stored format and rectangle, with the true argument passed as given; with no
        // window manager nothing happens.
        gestorVentanasVisor.SetFormatoEscritorio(m_iFormatoEscritorio, true, m_RectVentana);
    }
    public CLineaBriefing_SETFORMATOESCRITORIO()
    {
    }
}

public class CLineaBriefing_STARTINTERLUDIO : CLineaBriefing_STARTGENERICO
{
    private CInterludio m_pInterludio;
    private string m_pszFile;
    private TVectorI2 m_PosVentana;
    private bool m_bFillFondo;

    /// <summary>
    /// Init only stores the settings; the interlude itself is initialised on first run and ended
    /// after the last background run.
    /// </summary>
    public override int Init(CBriefing pBriefing, CMsb pMsbLinea)//virtual
    {
        int result = 0;

        End();
        BorraVars();

        CBriefing.TTipoStart tipoStart = CBriefing.TTipoStart.INTERLUDIO;
        result = base.Init(pBriefing, pMsbLinea, tipoStart);

        if (result == 0)
        {
            // Created here so that NotificaPrimerRun can initialise it; LiberaVars drops the
            // reference on failure.
            m_pInterludio = new CInterludio();
            // FILE and POSVENTANA are required; each later read is skipped once result is nonzero so
            // the first error is kept.
            string strFile = pMsbLinea.FindKeyedStr_OBL("FILE", ref result);
            m_pszFile = strFile;
        }

        if (result == 0)
        {
            pMsbLinea.FindKeyedVectorI2_OBL("POSVENTANA", ref m_PosVentana, ref result);
        }

        if (result == 0)
        {
            m_bFillFondo = pMsbLinea.FindKeyedBool("FILLFONDO", false);
        }

        if (result != 0)
        {
            LiberaVars();
            base.End();
        }
        return result;
    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void NotificaPrimerRun()//virtual
    {
        // Initialises the interlude before the base first-run handling, so RunBackGround finds it
        // ready.
        m_pInterludio.Init(m_pszFile, m_PosVentana, m_bFillFondo);
        base.NotificaPrimerRun();
    }
    public override void NotificaUltimoRunBackGroung()//virtual
    {
        m_pInterludio.End();
    }

    public override void RunBackGround()//virtual
    {
        // The background finishes on the tick where the interlude's Run returns true.
        bool isAcabado = m_pInterludio.Run();
        SetHasAcabadoBackGround(isAcabado);
    }

    public override void DrawBackGround(CRenderContext prc)//virtual
    {
        
    }
    void BorraVars()
    {
        m_pInterludio = null;
        m_pszFile = null;
        m_bFillFondo = false;
        m_PosVentana = TVectorI2.Zero;
    }
    void LiberaVars()
    {
        m_pInterludio = null;
    }
}

public class CLineaBriefing_WAITMENSAJETEXTO : CLineaBriefing
{
    private string m_pszMensaje;
    private bool m_bMensajeRecibido;

    public override int Init(CBriefing pBriefing, CMsb pMsbLinea)//virtual
    {
        int result = 0;
        End();
        BorraVars();

        result = base.Init(pBriefing, pMsbLinea);
        if (result == 0)
        {
            // MENSAJE is required; incoming text messages are later compared against it.
            m_pszMensaje = pMsbLinea.FindKeyedStr_OBL("MENSAJE", ref result);
        }

        if (result != 0)
        {
            LiberaVars();
            base.End();
        }
        return result;


    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void NotificaMensajeTextoRecibido(string pszMensaje)//virtual
    {
        // Uses Base.EqualStringNoCase; unmatched messages are ignored, so the line keeps waiting.
        if (Base.EqualStringNoCase(pszMensaje, m_pszMensaje) == true)
        {
            m_bMensajeRecibido = true;
        }
    }
    void BorraVars()
    {
        m_pszMensaje = null;
        m_bMensajeRecibido = false;
    }
    void LiberaVars()
    {
        m_pszMensaje = null;
    }
    public override bool Run()//virtual
    {
        // Returns true while still waiting; the first matching message flips it to false.
        return m_bMensajeRecibido == false;
    }
    public override void TerminaEjecucionForzosamente()//virtual
    {
        // Marks the message as received, so a forced end also lets Run return false.
        m_bMensajeRecibido = true;
        base.TerminaEjecucionForzosamente();
    }
}

public class CLineaBriefing_WAITEVENTO : CLineaBriefing
{
    private uint m_uEvento;
    private bool m_bEventoRecibido;

    public override int Init(CBriefing pBriefing, CMsb pMsbLinea)//virtual
    {
        int result = 0;

        End();
        BorraVars();
        result = base.Init(pBriefing, pMsbLinea);

        if (result == 0)
        {
            String strEvento = pMsbLinea.FindKeyedStr_OBL("EVENTO", ref result);

            // Converts the event name to the numeric id that NotificaEventoRecibido compares
            // against.
            m_uEvento = Base.Str2Fli(strEvento);
        }

        if (result != 0)
        {
            LiberaVars();
            base.End();
        }
        return result;
    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void NotificaEventoRecibido(uint uEvento)//virtual
    {
        if (m_uEvento == uEvento)
        {
            m_bEventoRecibido = true;
        }
    }
    void BorraVars()
    {
        m_uEvento = 0u;
        m_bEventoRecibido = false;
    }
    void LiberaVars()
    {
        
    }
    /// <summary>
    /// Keeps returning true until an event with the same id arrives or execution is forced to end.
    /// </summary>
    public override bool Run()//virtual
    {
        return m_bEventoRecibido == false;
    }
    public override void TerminaEjecucionForzosamente()//virtual
    {
        m_bEventoRecibido = true;
        base.TerminaEjecucionForzosamente();
    }
}

public class CLineaBriefing_LANZAEVENTOINTENDENCIA : CLineaBriefing
{
    private uint m_uEvento;

    public override int Init(CBriefing pBriefing, CMsb pMsbLinea)//virtual
    {
        int result = 0;

        End();
        BorraVars();
        result = base.Init(pBriefing, pMsbLinea);

        if (result == 0)
        {
            string strEvento = pMsbLinea.FindKeyedStr_OBL("EVENTO", ref result);

            // The event name is converted once, at Init, through Base.Str2Fli.
            m_uEvento = Base.Str2Fli(strEvento);

            if (result != 0)
            {
                LiberaVars();
                base.End();
            }
        }

        return result;
    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    void BorraVars()
    {
        m_uEvento = 0u;
    }
    void LiberaVars()
    {
        
    }
    /// <summary>
    /// Fires the event once, on the first run; with no world loaded it is skipped.
    /// </summary>
    public override void NotificaPrimerRun()//virtual
    {
        if (Globals.g_pMundo != null)
        {
            Globals.g_pMundo.GetIntendencia().LanzarEvento(m_uEvento);
        }

    }
    
}

public class CLineaBriefing_IF_GOTO : CLineaBriefing
{
    private int m_iLinea;
    private int m_iLineaElse;
    private uint m_uVar;

    public override int Init(CBriefing pBriefing, CMsb pMsbLinea)//virtual
    {
        int result = 0;

        End();
        BorraVars();
        result = base.Init(pBriefing, pMsbLinea);
        if (result == 0)
        {
            string strVar = pMsbLinea.FindKeyedStr_OBL("VAR", ref result);

            // Looks up the flag id in the world's flags at Init, so the world must already exist.
            m_uVar = Globals.g_pMundo.GetIntendencia().GetFlags().GetIdByNombre(strVar);
            
            if (result == 0)
            {
                // GOTO_TRUE is required and resolved to a line number now; GOTO_FALSE is optional
                // and read with an empty default.
                string strEtiq = pMsbLinea.FindKeyedStr_OBL("GOTO_TRUE", ref result);
                m_iLinea = pBriefing.GetNumLineaEtiqueta(strEtiq);
            }
            if (result == 0)
            {
                string strEtiq = pMsbLinea.FindKeyedStr("GOTO_FALSE", "");
                m_iLineaElse = pBriefing.GetNumLineaEtiqueta(strEtiq);
            }

            if (result != 0)
            {
                LiberaVars();
                base.End();
            }
        }

        return result;
    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    void BorraVars()
    {
        m_uVar = uint.MaxValue;
        m_iLinea = -1;
        m_iLineaElse = -1;
    }
    void LiberaVars()
    {
        
    }

    /// <summary>
    /// A true flag jumps to the GOTO_TRUE line. Otherwise any m_iLineaElse other than -1 jumps
    /// there, and -1 leaves the briefing's next line unchanged.
    /// </summary>
    public override void NotificaPrimerRun()//virtual
    {
        if (Globals.g_pMundo.GetIntendencia().GetFlags().IsTrue(m_uVar))
        {
            m_pBriefing.SetSiguienteLinea(m_iLinea);
            return;
        }
        if (m_iLineaElse != -1)
        {
            m_pBriefing.SetSiguienteLinea(m_iLineaElse);
        }
    }
};

public class CLineaBriefing_GOTO : CLineaBriefing
{
    private int m_iLinea;

    public override int Init(CBriefing pBriefing, CMsb pMsbLinea)//virtual
    {
        int result = 0;
        End();
        BorraVars();
        result = base.Init(pBriefing, pMsbLinea);

        if (result == 0)
        {
            if (result == 0)
            {
                string strEtiq = pMsbLinea.FindKeyedStr_OBL("ETIQ", ref result);
                m_iLinea = pBriefing.GetNumLineaEtiqueta(strEtiq);
            }

            if (result != 0)
            {
                LiberaVars();
                base.End();
            }
        }

        return result;
    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    void BorraVars()
    {
        m_iLinea = -1;
    }
    void LiberaVars()
    {
        
    }
    /// <summary>
    /// Unconditional jump to the ETIQ line, which was resolved during Init.
    /// </summary>
    public override void NotificaPrimerRun()//virtual
    {
        m_pBriefing.SetSiguienteLinea(m_iLinea);
    }
};

public class CLineaBriefing_ON_ESC_GOTO : CLineaBriefing
{
    private int m_iLinea;

    public override int Init(CBriefing pBriefing, CMsb pMsbLinea)//virtual
    {
        int result = 0;

        End();
        BorraVars();
        result = base.Init(pBriefing, pMsbLinea);


        if (result == 0)
        {
            CMsb msbEtiq = pMsbLinea.FindKey("ETIQ");
            CMsb msbEnd = pMsbLinea.FindKey("END");
            // ETIQ and END are mutually exclusive; having both fails with RET_FAIL_TRAP.
            bool bAmbasKeys = msbEtiq != null && msbEnd != null;
            
            if (bAmbasKeys == true)
            {
                result = Base.RET_FAIL_TRAP();
            }
            if (result == 0 && msbEtiq != null)
            {
                string pszNombre = msbEtiq.GetStr();
                m_iLinea = pBriefing.GetNumLineaEtiqueta(pszNombre);
            }
            // END must be true, and then it stores -1; END false fails with 1. With neither key,
            // m_iLinea stays -1 from BorraVars.
            if (result == 0 && msbEnd != null)
            {
                if (msbEnd.GetBool() == true)
                {
                    m_iLinea = -1;
                }
                else
                {
                    result = 1;
                }
            }
            if (result != 0)
            {
                LiberaVars();
                base.End();
            }

        }

        return result;
    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    void BorraVars()
    {
        m_iLinea = -1;
    }
    void LiberaVars()
    {
        
    }
    /// <summary>
    /// Only registers the line to use on a break; it does not change the next line now.
    /// </summary>
    public override void NotificaPrimerRun()//virtual
    {
        m_pBriefing.SetSiguienteLineaOnBreak(m_iLinea);
    }
};

public class CLineaBriefing_QUITARCARA : CLineaBriefing
{
    public override int Init(CBriefing pBriefing, CMsb pMsbLinea)//virtual
    {
        End();
        BorraVars();


        // Returns the base result directly, since the line has no keys of its own.
        return base.Init(pBriefing, pMsbLinea);
    }
    public override void End()//virtual
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    void BorraVars()
    {
        
    }
    void LiberaVars()
    {
        
    }
    public override void NotificaPrimerRun()//virtual
    {
        m_pBriefing.QuitarCaraAnimadaAct();
    }
}

public class CLineaBriefing_CHANGEBLOCK : CLineaBriefing
{
    private int m_index;

    public override int Init(CBriefing pBriefing, CMsb pmsbLinea)
    {
        // The base result is not checked and Init returns 0; INDEX defaults to 0 and is cast to
        // uint for GameToUnity.ChangeBlockEvent on first run.
        base.Init(pBriefing, pmsbLinea);

        m_index = (pmsbLinea.FindKeyedInt("INDEX", 0));

        return 0;
    }
    public override void End()
    {
        base.End();
    }
    public override void NotificaPrimerRun()
    {
        GameToUnity.ChangeBlockEvent((uint)m_index);
    }

}

public class CLineaBriefing_ENABLEMODEL : CLineaBriefing
{
    private string m_model;

    public override int Init(CBriefing pBriefing, CMsb pmsbLinea)//virtual
    {
        base.Init(pBriefing, pmsbLinea);

        // NAME defaults to UNKNOWN; the bicho is looked up only at first run, so a missing one
        // just does nothing.
        m_model = pmsbLinea.FindKeyedStr("NAME", "UNKNOWN");

        return 0;
    }

    public override void End()//virtual
    {
        base.End();
    }
    public override void NotificaPrimerRun()//virtual
    {
        CBicho bichoPorToken = Globals.g_pMundo.GetBichoPorToken(m_model, true);

        if (bichoPorToken != null)
        {
            AbiInstance abiInstance = bichoPorToken.GetAbiInstance();
            if (abiInstance != null)
            {
                
                // An index of -1 tells Unity the renderer uses no baked or realtime lightmap;
                // receiving shadows is also turned off.
                abiInstance.GetRenderer().lightmapIndex = -1;
                abiInstance.GetRenderer().realtimeLightmapIndex = -1;
                abiInstance.GetRenderer().receiveShadows = false;
                if(abiInstance.m_anim3D != null)
                {
                    abiInstance.m_anim3D.Stop();
                }
                
                CVisualDinamico visualDinamico = abiInstance.GetVisualDinamico();
                if (visualDinamico != null)
                {
                    // The visual is placed at the bicho's current position and angle before it is
                    // shown.
                    visualDinamico.SetPos(bichoPorToken.GetPos());
                    visualDinamico.SetAngle(bichoPorToken.GetAngulo());
                    visualDinamico.Show(true);
                }
            }
        }
    }


}

public class CLineaBriefing_DESTROYMAP : CLineaBriefing
{
    private int m_scenario;
    private uint m_id;

    public override int Init(CBriefing pBriefing, CMsb pmsbLinea)//virtual
    {
        base.Init(pBriefing, pmsbLinea);
        // ESCENARIO defaults to EXTERIOR; the scenario id and the destruction id under it are both
        // resolved at Init, and the base result is not checked.
        m_scenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pmsbLinea.FindKeyedStr("ESCENARIO", "EXTERIOR"));
        m_id = Globals.g_pMundo.GetIdDestruccionMapa(m_scenario, pmsbLinea.FindKeyedStr("NAME", ""));
        return 0;
    }

    public override void End()//virtual
    {
        base.End();
    }
    public override void NotificaPrimerRun()//virtual
    {
        // Activates the stored destruction, passing true, on first run.
        Globals.g_pMundo.ActivaDestruccionMapa(m_scenario, m_id, true);
    }

}
