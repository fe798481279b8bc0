/*
 * Turns a bicho into a seat that passengers enter and leave, combining an animation manager, a
 * CGestorPasajerosEstandar and an optional energy or exact impact manager. Init builds the
 * managers from configuration keys and Attach hooks them to the bicho. RecibeMensaje passes
 * passenger and impact messages to the handlers only while the seat is active. The entry handlers
 * can take the passenger's bicho out of list 8 and the exit handler puts it back, and a seat can
 * lock the habitaculo after one use. TInfoAsiento is shared through SetTipoBicho, and Serialise
 * with MiSav saves the state and rebuilds the managers on load.
 */
using System;

public class TInfoAsiento
{
    /// <summary>
    /// Set from ACERCAMIENTO_POR_LA_ESPALDA in Init and saved with the component.
    /// </summary>
    public bool m_bAcercamientoPorLaEspalda;

    public TInfoAsiento()
    {
    }

    public int Serialise(ISavRW _pRW)
    {
        m_bAcercamientoPorLaEspalda = _pRW.savType(m_bAcercamientoPorLaEspalda);
        return 0;
    }

    public bool EsAcercamientoAPasajerosPorLaEspalda()
    {
        return m_bAcercamientoPorLaEspalda;
    }
};

public class CComporAsiento : CCompor
{
    private bool m_bActivo;
    private bool m_bSoloUsableUnaVez;
    private bool m_bPasajeroNoChocableDentro;
    /// <summary>
    /// Records whether the last entering passenger had list flag 8 before the seat removed it; the
    /// exit handler restores the flag only in that case.
    /// </summary>
    private bool m_bEraChocable;
    private CGestorAnimAsiento m_pGestorAnimAsiento;
    private CGestorPasajerosEstandar m_pGestorPasajeros;
    private CGestorImpactosBase.TTipoGestor m_TipoGestor;
    private CGestorImpactosBase m_pGestorImpactos;
    private TInfoAsiento m_Info = new TInfoAsiento();

    public CComporAsiento()
    {
    }

    //////////
    //
    // ComportamientoBase
    //
    //////////
    public override int Init(CMsb pMsb)
    {
        End();
        BorraVars();

        int iRes = 1;
        // Needs a non-null configuration. The animation and passenger managers are mandatory, and
        // each fails Init when its key is absent.
        if (pMsb != null && base.Init(pMsb) == 0)
        {
            iRes = 0;

            if (iRes == 0)
            {
                iRes = InitGestorAnimAsiento(pMsb);
            }

            if (iRes == 0)
            {
                iRes = InitGestorPasajeros(pMsb);
            }

            if (iRes == 0)
            {
                m_bSoloUsableUnaVez = pMsb.FindKeyedBool("SOLO_USABLE_UNA_VEZ", false);
                m_bPasajeroNoChocableDentro = pMsb.FindKeyedBool("NO_CHOCABLE_DENTRO", false);
                m_Info.m_bAcercamientoPorLaEspalda = pMsb.FindKeyedBool("ACERCAMIENTO_POR_LA_ESPALDA", false);
            }

            // The impact manager is optional. Without TIPO_RECEPCION_IMPACTO, or with an unknown
            // type, Init can still succeed, but Attach then fails because it requires an impact
            // manager.
            CMsb pSubMsbImpacto = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
            if (pSubMsbImpacto != null)
            {
                string pszTipo = pSubMsbImpacto.GetStr();
                if (pszTipo.Length != 0)
                {
                    if (Base.strcmp(pszTipo, "ENERGIA") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosEnergia();
                    }
                    else if (Base.strcmp(pszTipo, "EXACTO") == 0)
                    {
                        m_pGestorImpactos = new CGestorImpactosExacto();
                    }
                }

                // The impact manager's Init result replaces iRes, so if it fails the whole Init
                // fails.
                if (m_pGestorImpactos != null && iRes == 0)
                {
                    CMsb pSubMsb = pMsb.FindKey("RECEPTOR_IMPACTOS");
                    iRes = m_pGestorImpactos.Init(pSubMsb);
                    if (iRes == 0)
                    {
                        m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
                    }
                }
            }
        }

        if (iRes != 0)
        {
            base.End();
        }
        else
        {
            m_bActivo = true;
        }

        return iRes;
    }
    public override void End()
    {
        if (IsOk())
        {
            LiberaVars();
            base.End();
        }
    }
    public override void Run()
    {
        // Runs every tick, active or not. ActualizaInfoCache dereferences both managers, so Init
        // must have succeeded.
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();

        if (m_bActivo)
        {
            // Pasajeros
            if (m_pGestorPasajeros != null)
            {
                m_pGestorPasajeros.Run();
            }

            if (m_pGestorAnimAsiento != null)
            {
                m_pGestorAnimAsiento.Run();
            }
        }

        ActualizaInfoCache();
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
        // Every message, including passenger exits, is ignored while m_bActivo is false.
        if (m_bActivo)
        {
            switch ((TMensaje)iMensaje)
            {
                case TMensaje.MSG_PASAJERO_RECIENENTRADO:
                    OnPasajeroRecienEntrado((TMsgPasajeroAEntrar)objParam);
                    break;

                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_INIT:
                    OnPasajeroRecienEntrado_PostInit((TMsgPasajeroAEntrar)objParam);
                    break;

                case TMensaje.MSG_PASAJERO_RECIENENTRADO_POST_CARGA:
                    OnPasajeroRecienEntrado_PostCarga((TMsgPasajeroAEntrar)objParam);
                    break;

                case TMensaje.MSG_PASAJERO_RECIENSALIDO:
                    OnPasajeroRecienSalido((TInfoPasajeroRecienSalido)objParam);
                    break;

                case TMensaje.MSG_ERES_IMPACTADO:
                    OnEresImpactado((TMsgImpacto)objParam);
                    break;
            }
        }
    }

    public override int Attach(CBicho pBicho)
    {
        int iRes = 1;
        if (pBicho != null && base.Attach(pBicho) == 0)
        {
            pBicho.SetTipoBicho(TipoBicho.TPB_ASIENTO, m_Info);

            // Succeeds only when an impact manager exists and all three managers attach. They
            // attach in this order and stop at the first failure.
            if (m_pGestorImpactos != null
                && m_pGestorImpactos.Attach(pBicho) == 0
                && m_pGestorPasajeros.Attach(pBicho) == 0
                && m_pGestorAnimAsiento.Attach(pBicho) == 0)
            {
                iRes = 0;
            }

            // Runs whenever the base attach succeeded, even if a manager failed to attach.
            pBicho.Anim_Quieto(true);
        }

        return iRes;
    }
    public override void Detach()
    {
        base.Detach();
        m_pGestorPasajeros.Detach();
        m_pGestorImpactos.Detach();
    }

    //////////
    //
    // METODOS PRIVADOS
    //
    //////////
    private void BorraVars()
    {
        m_bActivo = false;
        m_bSoloUsableUnaVez = false;
        m_bPasajeroNoChocableDentro = false;
        m_bEraChocable = false;
        m_pGestorAnimAsiento = null;
        m_pGestorPasajeros = null;
        m_TipoGestor = CGestorImpactosBase.TTipoGestor.TG_VOID;
        m_pGestorImpactos = null;
    }
    private void LiberaVars()
    {
        m_pGestorAnimAsiento = null;
        m_pGestorPasajeros = null;
        m_pGestorImpactos = null;
    }

    public override void PostInit()
    {
        // A seat whose habitaculo cannot be used by allies is removed from the world lists with
        // purge value 1.
        if (m_pBicho != null && m_pBicho.GetHabitaculo() != null)
        {
            if (!m_pBicho.GetHabitaculo().EsUsablePorAliados())
            {
                UInt32 uCaractPurga = 1;
                Globals.g_pMundo.SacaBichoDeListas(m_pBicho, uCaractPurga, true);
            }
        }
    }
    public override void PostCarga()
    {
    }

    private void OnPasajeroRecienEntrado(TMsgPasajeroAEntrar pPasajeroAEntrar)
    {
        // Animación
        if (m_pGestorAnimAsiento != null)
        {
            // Shows the passenger through the animation manager before the passenger manager
            // handles the entry.
            m_pGestorAnimAsiento.AsomaPasajero(pPasajeroAEntrar.pPasajero);
        }

        // Pasajeros
        if (m_pGestorPasajeros != null)
        {
            m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, false);
        }

        if (m_bPasajeroNoChocableDentro && pPasajeroAEntrar != null)
        {
            if (pPasajeroAEntrar.pPasajero != null && pPasajeroAEntrar.pPasajero.pBicho != null)
            {
                // Flag 8 is read before the removal so that OnPasajeroRecienSalido knows whether
                // to put the passenger back.
                m_bEraChocable = (pPasajeroAEntrar.pPasajero.pBicho.GetEstadoListas().GetFlags() & 8) != 0;
                if (m_bEraChocable)
                {
                    Globals.g_pMundo.SacaBichoDeListas(pPasajeroAEntrar.pPasajero.pBicho, 8, true);
                }
            }
        }

        // A single-use seat closes the habitaculo to further entries once someone has entered.
        if (m_bSoloUsableUnaVez)
        {
            m_pBicho.GetHabitaculo().SetFlagEntradaPermitida(false);
        }
    }

    /// <summary>
    /// Same steps as OnPasajeroRecienEntrado, run for MSG_PASAJERO_RECIENENTRADO_POST_INIT.
    /// </summary>
    private void OnPasajeroRecienEntrado_PostInit(TMsgPasajeroAEntrar pPasajeroAEntrar)
    {
        // Animación
        if (m_pGestorAnimAsiento != null)
        {
            m_pGestorAnimAsiento.AsomaPasajero(pPasajeroAEntrar.pPasajero);
        }

        // Pasajeros
        if (m_pGestorPasajeros != null)
        {
            m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, false);
        }

        if (m_bPasajeroNoChocableDentro && pPasajeroAEntrar != null)
        {
            if (pPasajeroAEntrar.pPasajero != null && pPasajeroAEntrar.pPasajero.pBicho != null)
            {
                m_bEraChocable = (pPasajeroAEntrar.pPasajero.pBicho.GetEstadoListas().GetFlags() & 8) != 0;
                if (m_bEraChocable)
                {
                    Globals.g_pMundo.SacaBichoDeListas(pPasajeroAEntrar.pPasajero.pBicho, 8, true);
                }
            }
        }

        if (m_bSoloUsableUnaVez)
        {
            m_pBicho.GetHabitaculo().SetFlagEntradaPermitida(false);
        }
    }

    /// <summary>
    /// Unlike the other entry handlers, this one does not show the passenger through the animation
    /// manager and applies no single-use lock, and it passes true rather than false to the
    /// passenger manager.
    /// </summary>
    private void OnPasajeroRecienEntrado_PostCarga(TMsgPasajeroAEntrar pPasajeroAEntrar)
    {
        // Pasajeros
        if (m_pGestorPasajeros != null)
        {
            m_pGestorPasajeros.GestionPasajeroEntrando(pPasajeroAEntrar, true);
        }

        if (m_bPasajeroNoChocableDentro && pPasajeroAEntrar != null)
        {
            if (pPasajeroAEntrar.pPasajero != null && pPasajeroAEntrar.pPasajero.pBicho != null)
            {
                m_bEraChocable = (pPasajeroAEntrar.pPasajero.pBicho.GetEstadoListas().GetFlags() & 8) != 0;
                if (m_bEraChocable)
                {
                    Globals.g_pMundo.SacaBichoDeListas(pPasajeroAEntrar.pPasajero.pBicho, 8, true);
                }
            }
        }
    }

    private void OnPasajeroRecienSalido(TInfoPasajeroRecienSalido pPasajeroASalir)
    {
        // Animación
        if (m_pGestorAnimAsiento != null)
        {
            // Hides the passenger at the seat it occupied, given by uAsientoQueOcupaba.
            m_pGestorAnimAsiento.EscondePasajero(pPasajeroASalir.pBicho, pPasajeroASalir.uAsientoQueOcupaba, true);
        }

        if (m_bPasajeroNoChocableDentro && pPasajeroASalir != null)
        {
            if( pPasajeroASalir.pBicho != null)
            {
                // The passenger rejoins list 8 only if it was in it on entry and is not in it
                // already.
                if (m_bEraChocable)
                {
                    if( (pPasajeroASalir.pBicho.GetEstadoListas().GetFlags() & 8 )== 0)
                        Globals.g_pMundo.MeteBichoEnListas(pPasajeroASalir.pBicho, 8, true);
                }
            }
        }

        // Pasajeros
        if (m_pGestorPasajeros != null)
        {
            // The passenger manager handles the exit last, after the animation and list updates.
            m_pGestorPasajeros.GestionPasajeroSaliendo(pPasajeroASalir);
        }
    }

    private void OnEresImpactado(TMsgImpacto pImpacto)
    {
        // Same damage filter as the lift: skipped only when the game is invulnerable, the bando is
        // 0, and there is no habitaculo or one with allies. There is no explosion handling here.
        if (!Globals.g_pJuego.IsInvulnerable()
            || m_pBicho.GetTipoBando() != 0
            || (m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0))
        {
            m_pGestorImpactos.RecibeImpacto(pImpacto);
        }
    }

    private int InitGestorAnimAsiento(CMsb pMsb)
    {
        int iRes = 1;

        // Returns failure when GESTOR_ANIMACIONES is missing.
        CMsb pSubMsbAnim = pMsb.FindKey("GESTOR_ANIMACIONES");
        if (pSubMsbAnim != null)
        {
            m_pGestorAnimAsiento = new CGestorAnimAsiento();
            if (m_pGestorAnimAsiento != null)
            {
                iRes = m_pGestorAnimAsiento.Init(pSubMsbAnim);
            }
        }

        return iRes;
    }

    private int InitGestorPasajeros(CMsb pMsb)
    {
        int iRes = 1;

        // Returns failure when GESTOR_PASAJEROS is missing.
        CMsb pSubMsbPasajeros = pMsb.FindKey("GESTOR_PASAJEROS");
        if (pSubMsbPasajeros != null)
        {
            m_pGestorPasajeros = new CGestorPasajerosEstandar();
            if (m_pGestorPasajeros != null)
            {
                iRes = m_pGestorPasajeros.Init(pSubMsbPasajeros);
            }
        }
        return iRes;
    }

    private void ActualizaInfoCache()
    {
        bool bQuieto;

        // The seat is quiet only when both the animation and the passenger managers report quiet.
        bQuieto = m_pGestorAnimAsiento.Quieto() && m_pGestorPasajeros.Quieto();
        PonQuieto(bQuieto);
    }
    private void PonQuieto(bool bQuieto)
    {
    }

    //////////
    //
    // SAV
    //
    //////////
    private int MiSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance(ref m_pGestorAnimAsiento);
        _pRW.savSerialiseInstance(ref m_pGestorPasajeros);

        if (_pRW.IsReading())
        {
            // Re-registers the loaded TInfoAsiento with the bicho.
            m_pBicho.SetTipoBicho(TipoBicho.TPB_ASIENTO, m_Info);

            // A saved type of 0 creates no impact manager, so no impact data is read or written.
            if (m_TipoGestor != 0)
            {
                switch (m_TipoGestor)
                {
                    case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
                        m_pGestorImpactos = new CGestorImpactosEnergia();
                        break;

                    case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
                        m_pGestorImpactos = new CGestorImpactosExacto();
                        break;
                }
            }
        }

        if (m_pGestorImpactos != null)
        {
            m_pGestorImpactos.Serialise(_pRW);
        }

        return 0;
    }

    public override int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Loading starts from the BorraVars defaults, including TG_VOID.
            BorraVars();
        }

        base.Serialise(_pRW);

        if (IsOk())
        {
            //Vars
            m_bActivo = _pRW.savType(m_bActivo);
            m_bSoloUsableUnaVez = _pRW.savType(m_bSoloUsableUnaVez);
            m_bPasajeroNoChocableDentro = _pRW.savType(m_bPasajeroNoChocableDentro);
            m_bEraChocable = _pRW.savType(m_bEraChocable);
            
            //Info
            m_Info.Serialise(_pRW);
            m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);

            MiSav(_pRW);
        }

        return 0;
    }


};
