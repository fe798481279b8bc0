/// <summary>
/// Drives a molotov explosion bicho with two independent countdowns taken from global parameters: a
/// volume timer and an animation timer. The volume timer gates collision impacts. Attach marks the
/// bicho type, sets a visibility flag and inserts the molotov graphic explosion. While the volume
/// timer runs, dynamic collisions send a LANZALLAMAS impact to the other bicho. Once both timers
/// reach zero, Run clears the flag and asks the world to remove the bicho.
/// </summary>
public class CComporExplosionMolotov : CCompor
{
    private uint m_uTimerVolumen;

    private uint m_uTimerAnimacion;

    public CComporExplosionMolotov()
    {
    }

    public override int Init(CMsb pMsb)
    {
        this.End();
        this.BorraVars();
        this.m_uTimerAnimacion = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_EXPLOSION_MOLOTOV_ANIMACION;
        this.m_uTimerVolumen = (uint)Globals.g_pParametrosGlobales.GetPorIndice_Int_TICKS_EXPLOSION_MOLOTOV_VOLUMEN;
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
            this.m_pBicho.SetTipoBicho(TipoBicho.TPB_EXPLOSION_MOLOTOV, null);
            this.m_pBicho.GetFlagsVisibilidad().Set(40);
        }
        // Runs whatever base.Attach returned, unlike the type and flag setup above.
        Globals.g_pMundo.InsertaExplosionGrafica(this.m_pBicho.GetPos(), this.m_pBicho.GetSector(), TTipoExplosionGrafica.EXPLO_GRA_MOLOTOV);
        return result;
    }

    public override void Detach()
    {
        base.Detach();
    }

    public void BorraVars()
    {
        this.m_uTimerVolumen = 0u;
        this.m_uTimerAnimacion = 0u;
    }

    public void LiberaVars()
    {
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        if ((TMensaje)iMensaje == TMensaje.MSG_COLISION_DINAMICA && this.m_uTimerVolumen != 0u)
        {
            this.MandarMensageMolotov(objParam);
        }
    }

    public override void Run()
    {
        if (this.m_uTimerAnimacion != 0u)
        {
            this.m_uTimerAnimacion--;
        }
        if (this.m_uTimerVolumen != 0u)
        {
            this.m_uTimerVolumen--;
        }
        // Removal waits for the longer timer. With animation 5 and volume 8, impacts stop after
        // call 8, and the bicho is sentenced on that same call.
        if (this.m_uTimerVolumen == 0u && this.m_uTimerAnimacion == 0u)
        {
            this.m_pBicho.GetFlagsVisibilidad().Clear(40);
            Globals.g_pMundo.SentenciaBicho(this.m_pBicho);
        }
    }

    public void MandarMensageMolotov(object uParam)
    {
        CImpacto cImpacto = new CImpacto();
        TMsgImpacto tMsgImpacto = new TMsgImpacto();
        CBicho cBicho = (CBicho)uParam;
        cImpacto.Set(CImpacto.TTipoImpacto.LANZALLAMAS);
        // No attacking bicho is given; the impact origin is taken from this bicho's own position
        // descriptor.
        tMsgImpacto.pBicho = null;
        tMsgImpacto.DescPosOrigen.CopyFrom(this.m_pBicho.GetpDescPos());
        tMsgImpacto.pImpacto = cImpacto;
        // Message 5 carries the TMsgImpacto; uParam must be a CBicho, or the cast above throws.
        cBicho.RecibeMensaje(5, tMsgImpacto);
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
            this.m_uTimerVolumen = _pRW.savType(this.m_uTimerVolumen);
            this.m_uTimerAnimacion = _pRW.savType(this.m_uTimerAnimacion);
            if (_pRW.IsReading())
            {
                this.m_pBicho.SetTipoBicho(TipoBicho.TPB_EXPLOSION_MOLOTOV, null);
            }
        }
        return 0;
    }
}
