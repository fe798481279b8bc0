/// <summary>
/// Turns a creature into a trap that MSG_ACTIVA_CEPO arms and opens. Once armed, the first soldier
/// or patroller that collides with it gets a savage impact. The trap then closes, plays its sound
/// at its own position and disarms. Init preloads that sound. Attach marks the creature as a
/// generic pickup with the dropped-object cursor, and Serialise keeps only the armed flag.
/// </summary>
public class CComporCepo : CCompor
{
    private const string SEC_CERRADO = "CERRADO";
    private const string SEC_ABIERTO = "ABIERTO";

    // Protegido:
    private bool m_bActivado;

    // Publico:
    public CComporCepo()
    {

    }

    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();
        int iResult = base.Init(pMsb);

        // The same four-character sound code is played when the trap snaps shut.
        PrimSonidos.PreloadSonido(Base.STR2FLI('C', 'E', 'P', 'O'));

        return iResult;
    }


    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }


    public override int Attach(CBicho pBicho)
    {
        base.Attach(pBicho);
        m_pBicho.SetTipoBicho(TipoBicho.TPB_CEPO, null);
        m_pBicho.GetFlagsCogible().Set(CBicho.TFlagsCoger.FC_GENERICO);
        // marcamos la forma de hacer el puntero que es de objeto soltado
        SpriteInstance pSpriteInstance = m_pBicho.GetAnimador2d() != null ? m_pBicho.GetAnimador2d().GetSpriteInstance() : null;
        if (pSpriteInstance != null)
        {
            pSpriteInstance.ChangeCursorMode(SpriteInstance.CursorMode.DroppedObject);
        }
        return 0;
    }


    public override void Detach()
    {
        m_pBicho = null;
    }

    public override void RecibeMensaje(int iMensaje, object objParam)
    {
        TMensaje uMensaje = (TMensaje)(iMensaje);
        switch (uMensaje)
        {
            case TMensaje.MSG_COLISION_DINAMICA:
                {
                    // si nos golpea un bicho activamos el cepo
                    if (m_bActivado == true)
                    {
                        // objParam is cast to CBicho without a check, so a dynamic collision
                        // message must carry the colliding creature.
                        CBicho pBicha = (CBicho)objParam;
                        if (pBicha.GetTipoBicho() == TipoBicho.TPB_SOLDADO || pBicha.GetTipoBicho() == TipoBicho.TPB_PATRULLERO)
                        {
                            CImpacto pImpacto = new CImpacto();
                            pImpacto.Set(CImpacto.TTipoImpacto.IMPACTO_SALVAJE);
                            TMsgImpacto MsgImpacto = new TMsgImpacto();
                            MsgImpacto.pImpacto = pImpacto;
                            MsgImpacto.pBicho = m_pBicho;

                            // The flag is cleared before the impact is sent, so the trap fires at
                            // most once per arming.
                            m_bActivado = false;

                            m_pBicho.GetAnimador2d().SetSecuencia(SEC_CERRADO, 0);

                            pBicha.RecibeMensaje((int)TMensaje.MSG_ERES_IMPACTADO, MsgImpacto);

                            PrimSonidos.PlaySonidoFisicoPos(Base.STR2FLI('C', 'E', 'P', 'O'), m_pBicho.GetPos(), m_pBicho.m_nEscenario);

                        }
                    }
                    break;
                }
            case TMensaje.MSG_ACTIVA_CEPO:
                {
                    m_bActivado = true;
                    // Arming again while already armed just restarts the open sequence.
                    m_pBicho.GetAnimador2d().SetSecuencia(SEC_ABIERTO, 0);
                    break;
                }
        }
    }


    public override int Serialise(ISavRW _pRW)
    {
        // On load the flag is cleared first. The saved value replaces it only when the component
        // is initialised after the base load.
        if (_pRW.IsReading())
        {
            BorraVars();
        }
        base.Serialise(_pRW);
        if (IsOk())
        {
            m_bActivado = _pRW.savType(m_bActivado);
        }
        return 0;
    }

    public void BorraVars()
    {
        m_bActivado = false;
    }


    public void LiberaVars()
    {

    }
}
