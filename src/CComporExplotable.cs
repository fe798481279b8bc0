/// <summary>
/// Makes a bicho react once to a strong enough explosion. Init reads from the CMsb a detection
/// grade, optional event, destrozo gráfico and script-of-events identifiers, and the animation file
/// to load afterwards. The first MSG_ERES_IMPACTADO of type EXPLOSION whose registered grade
/// reaches the detection grade fires each configured identifier. It then plays sequence
/// SEC_EXPLOSION from that file and sets m_bExplotado, after which Run only counts down the
/// sequence length. The parsed settings and m_bExplotado are saved, so a loaded bicho that already
/// exploded does not fire again.
/// </summary>
public class CComporExplotable : CCompor
{
    private const uint SEC_EXPLOSION = 458u;

    private uint m_uEvento;

    private bool m_bExplotado;

    private bool m_bHayQueActivarCache;

    private string m_szAniDespuesExplosion;

    private uint m_uGradoDeteccion;

    private uint m_uFliDestrozoGrafico;

    private uint m_uFliScriptEventos;

    private uint m_uTimerAnim;

    public CComporExplotable()
    {
    }

    public override int Init(CMsb pMsb)
    {
        this.BorraVars();
        this.End();
        int result = 1;
        if (base.Init(pMsb) == 0)
        {
            if (pMsb != null)
            {
                CMsb cMsb = pMsb.FindKey("INTENSIDAD_DETECCION");
                if (cMsb != null)
                {
                    // Unrecognised or missing values leave the grade at 0 from BorraVars, and
                    // because the grade is unsigned, every explosion grade then passes the test in
                    // RecibeMensaje.
                    string intensidad = cMsb.GetStr();
                    if (Base.strcmp(intensidad, "EXPLOSION_MENOR") == 0)
                    {
                        this.m_uGradoDeteccion = 0u;
                    }
                    else if (Base.strcmp(intensidad, "EXPLOSION_MEDIANA") == 0)
                    {
                        this.m_uGradoDeteccion = 1u;
                    }
                    else if (Base.strcmp(intensidad, "EXPLOSION_MAYOR") == 0)
                    {
                        this.m_uGradoDeteccion = 2u;
                    }
                }
                string nombreFli = pMsb.FindKeyedStr("EVENTO", "");
                // An empty result stands for an absent key. The identifier then stays 0, and
                // RecibeMensaje skips any identifier equal to 0.
                this.m_uEvento = ((nombreFli.Length != 0) ? Base.Str2Fli(nombreFli) : 0u);
                nombreFli = pMsb.FindKeyedStr("DESTROZOOGRAFICO", "");
                this.m_uFliDestrozoGrafico = ((nombreFli.Length != 0) ? Base.Str2Fli(nombreFli) : 0u);
                nombreFli = pMsb.FindKeyedStr("SCRIPTEVENTOS", "");
                this.m_uFliScriptEventos = ((nombreFli.Length != 0) ? Base.Str2Fli(nombreFli) : 0u);
                this.m_szAniDespuesExplosion = pMsb.FindKeyedStr("ANIEXPLOSION", "");
                this.m_bHayQueActivarCache = pMsb.FindKeyedBool("CACHE", false);
            }
            result = 0;
        }
        return result;
    }

    public override void End()
    {
        if (this.IsOk())
        {
            this.LiberaVars();
            base.End();
        }
    }

    /// <summary>
    /// The countdown stops at 0 rather than wrapping.
    /// </summary>
    public override void Run()
    {
        if (this.m_uTimerAnim != 0u)
        {
            this.m_uTimerAnim -= 1u;
        }
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        TMensaje tMensaje = (TMensaje)iMensaje;
        if (tMensaje == TMensaje.MSG_ERES_IMPACTADO)
        {
            TMsgImpacto tMsgImpacto = (TMsgImpacto)objParam;
            // Example: with EXPLOSION_MEDIANA (1), an explosion registered with grade 0 is
            // ignored, while grades 1 and 2 trigger. m_bExplotado blocks any second trigger.
            if (!this.m_bExplotado && tMsgImpacto.pImpacto.GetInfo().TipoImpacto == CImpacto.TTipoImpacto.EXPLOSION && TRegistroTiposExplosion.GetRegistroTiposExplosion(tMsgImpacto.pImpacto.GetInfo().TipoExplosion).uGradoExplosion >= this.m_uGradoDeteccion)
            {
                if (this.m_uEvento != 0u)
                {
                    Globals.g_pMundo.GetIntendencia().LanzarEvento(this.m_uEvento);
                }
                if (this.m_uFliDestrozoGrafico != 0u)
                {
                    Globals.g_pMundo.ActivaDestrozoGrafico(this.m_uFliDestrozoGrafico);
                }
                if (this.m_uFliScriptEventos != 0u)
                {
                    Globals.g_pMundo.ActivaScriptEventos(this.m_uFliScriptEventos);
                }
                // The timer is taken from the sequence length only after the file is loaded and
                // the sequence started.
                this.m_pBicho.Anim_CargaFicheroAni(this.m_szAniDespuesExplosion);
                this.m_pBicho.Anim_SetSecLibre(SEC_EXPLOSION, -1f, 1f);
                this.m_uTimerAnim = (uint)this.m_pBicho.Anim_GetLongitudSecuencia(SEC_EXPLOSION);
                this.m_bExplotado = true;
            }
        }
    }

    public override int Attach(CBicho pBicho)
    {
        int result = base.Attach(pBicho);
        if (result == 0)
        {
            this.m_pBicho.SetTipoBicho(TipoBicho.TPB_EXPLOTABLE, null);
        }
        return result;
    }

    public override void Detach()
    {
        // Only drops the owner reference; base.Detach is not called here.
        this.m_pBicho = null;
    }

    public void BorraVars()
    {
        this.m_uEvento = 0u;
        this.m_bHayQueActivarCache = false;
        this.m_uFliDestrozoGrafico = 0u;
        this.m_uFliScriptEventos = 0u;
        this.m_uTimerAnim = 0u;
        this.m_uGradoDeteccion = 0u;
        this.m_bExplotado = false;
    }

    public void LiberaVars()
    {
    }

    public override int Serialise(ISavRW _pRW)
    {
        // Resets to defaults before reading, so fields stay at their defaults if the base reports
        // not ok.
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            this.m_uEvento = _pRW.savType(this.m_uEvento);
            this.m_bExplotado = _pRW.savType(this.m_bExplotado);
            this.m_bHayQueActivarCache = _pRW.savType(this.m_bHayQueActivarCache);
            this.m_szAniDespuesExplosion = _pRW.savStandardSerialise(this.m_szAniDespuesExplosion);
            this.m_uGradoDeteccion = _pRW.savType(this.m_uGradoDeteccion);
            this.m_uFliDestrozoGrafico = _pRW.savType(this.m_uFliDestrozoGrafico);
            this.m_uFliScriptEventos = _pRW.savType(this.m_uFliScriptEventos);
            this.m_uTimerAnim = _pRW.savType(this.m_uTimerAnim);
        }
        return 0;
    }
}
