/// <summary>
/// Drives a short-lived gas explosion bicho. Attach marks its type and spawns a HUMO_GAS effect at
/// its position. Run then counts down a fixed 12-tick delay, then the explosion timer from the
/// global parameters, and finally asks the world to remove the bicho. Dynamic collisions forward
/// message 257 to the colliding bicho only after the delay and while the explosion timer is
/// non-zero. Both timers are saved, so a loaded explosion resumes where it stopped.
/// </summary>
public class CComporExplosionGas : CCompor
{
    private const uint TIEMPO_HASTA_MANDAR_MENSAJES = 12u;

    private uint m_uTimer;

    private uint m_uTimerAntesDeMandarMensaje;

    public CComporExplosionGas()
    {
    }

    public override int Init(CMsb pMsb)
    {
        this.End();
        this.BorraVars();
        this.m_uTimer = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_EXPLOSION_GAS;
        this.m_uTimerAntesDeMandarMensaje = TIEMPO_HASTA_MANDAR_MENSAJES;
        return base.Init(pMsb);
    }

    public override void End()
    {
        if (this.IsOk())
        {
            this.LiberaVars();
            base.End();
        }
    }

    public override int Attach(CBicho pBicho)
    {
        int result = base.Attach(pBicho);
        if (result == 0)
        {
            this.m_pBicho.SetTipoBicho(TipoBicho.TPB_EXPLOSION_GAS, null);
            this.m_pBicho.GetFlagsCogible().Set(16u);
            CChumi_HumoGas cChuminada = (CChumi_HumoGas)RegistroChumis.CreaChuminada("HUMO_GAS");
            cChuminada.Init(this.m_pBicho.m_nEscenario, this.m_pBicho.GetPos(), 30u, false, 25u, 25u);
            Globals.g_pMundo.Inserta_Chuminada(cChuminada);
        }
        return result;
    }

    public override void Detach()
    {
        base.Detach();
    }

    public void BorraVars()
    {
        this.m_uTimer = 0u;
        this.m_uTimerAntesDeMandarMensaje = 0u;
    }

    public void LiberaVars()
    {
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        if ((TMensaje)iMensaje == TMensaje.MSG_COLISION_DINAMICA && this.m_uTimer != 0u && this.m_uTimerAntesDeMandarMensaje == 0u)
        {
            this.MandarMensageGas(objParam);
        }
    }

    /// <summary>
    /// Example with the delay at 12 and the timer at 3: calls 1–12 consume the delay, calls 13–15
    /// consume the timer, and call 16 sentences the bicho. Collisions send messages from after call
    /// 12 until the timer reaches 0 on call 15.
    /// </summary>
    public override void Run()
    {
        if (this.m_uTimerAntesDeMandarMensaje != 0u)
        {
            this.m_uTimerAntesDeMandarMensaje--;
            return;
        }
        if (this.m_uTimer != 0u)
        {
            this.m_uTimer--;
            return;
        }
        Globals.g_pMundo.SentenciaBicho(this.m_pBicho);
    }

    public void MandarMensageGas(object uParam)
    {
        // objParam must be a CBicho; any other type makes this cast throw InvalidCastException.
        CBicho cBicho = (CBicho)uParam;
        cBicho.RecibeMensaje(257, null);
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            this.BorraVars();
        }
        base.Serialise(_pRW);
        if (this.IsOk())
        {
            this.m_uTimer = _pRW.savType(this.m_uTimer);
            this.m_uTimerAntesDeMandarMensaje = _pRW.savType(this.m_uTimerAntesDeMandarMensaje);
            if (_pRW.IsReading())
            {
                this.m_pBicho.SetTipoBicho(TipoBicho.TPB_EXPLOSION_GAS, null);
            }
        }
        return 0;
    }
}
