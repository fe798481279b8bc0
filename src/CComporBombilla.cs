using System;

/// <summary>
/// Light bulb that owns a logical spotlight. It can rotate its target around a point, blink through
/// a fixed timing table, be switched on and off, and break when hit if marked breakable.
/// </summary>
public class CComporBombilla : CCompor
{
    #region CONSTANTES
    private const float RADIO_LUZ_DEFECTO = 64;  // Radio que ilumina la luz
    #endregion

    private bool m_bGiratoria;
    private bool m_bParpadeante;
    private bool m_bConFocoGrafico;     // Indica si crea foco gráfico o no
    private bool m_bEncendida;
    private bool m_bRota;               // Para saber si está rota o no
    private bool m_bEsRompible;         // Para saber si la bombilla es rompible o no
    private int m_iIdDestrozoAsociado;              // Id del destrozo asociado cuando se rompe la bombilla
    private int m_iVelGiro;             // Velocidad de giro de la antorcha
    private int m_iIndValParpadear;     // Indice del valor de parpadeo que se está usando
    private int m_iTimerParpadear;      // Tiempo que le queda con el valor actual de parpadeo;
    private float m_fRadioLuz;             // Radio que ilumina la luz
    private float m_fRadioGiro;
    private TAngulo m_AngGiro;             // Ángulo que indica dónde se apunta la luz
    private TVector3 m_vPosTargetLuz;            // Posición target de la luz
    private String m_szDestrozoAsociado;    // String sin procesar para ID de destrozo
    CFocoLogico m_pFoco;

    public CComporBombilla() { }

    public override int Init(CMsb pMsb) {
        int iResultado = Base.RET_OK;
        End();
        BorraVars();

        // Inicialización de la posición del foco
        if (iResultado == Base.RET_OK) {
            CMsb pSub = pMsb.FindKey("POS_TARGET_LUZ");
            if (pSub != null) {
                pSub.GetVector3(ref m_vPosTargetLuz);
            } else {
                m_vPosTargetLuz = TVector3.Zero;
            }

            // A missing POS_TARGET_LUZ makes Init fail: every step after this one is skipped,
            // including the base Init.
            if (pSub == null) {
                iResultado = Base.RET_FAIL;
            }
        }

        //Si hay radio de luz lo metemos, y si no le damos un valor por defecto
        if (iResultado == Base.RET_OK) {
            CMsb pCMsbRadioLuz = pMsb.FindKey("RADIO_LUZ");
            if (pCMsbRadioLuz != null) {
                m_fRadioLuz = pCMsbRadioLuz.GetFloat();
            } else {
                m_fRadioLuz = RADIO_LUZ_DEFECTO;
            }
        }

        //Si tiene velocidad de giro lo inicializamos, y si no ponemos un valor por defecto
        if (iResultado == Base.RET_OK) {
            CMsb pCMsbVelGiro = pMsb.FindKey("VEL_GIRO");
            if (pCMsbVelGiro != null) {
                m_iVelGiro = pCMsbVelGiro.GetInt();
            } else {
                m_iVelGiro = 0;
            }
        }

        if (iResultado == Base.RET_OK) {
            CMsb pCMsbParpadear = pMsb.FindKey("PARPADEANTE");
            if (pCMsbParpadear != null) {
                m_bParpadeante = pCMsbParpadear.GetBool();
            } else {
                m_bParpadeante = false;
            }
        }

        if (iResultado == Base.RET_OK) {
            CMsb pCMsbConFocoGrafico = pMsb.FindKey("CON_FOCOGRAFICO");
            if (pCMsbConFocoGrafico != null) {
                m_bConFocoGrafico = pCMsbConFocoGrafico.GetBool();
            } else {
                m_bConFocoGrafico = false;
            }
        }

        // Read even if an earlier step failed; it is resolved to a map destruction id in Attach.
        m_szDestrozoAsociado = pMsb.FindKeyedStr("DESTROZO_ASOCIADO", "");

        if (0 != m_iVelGiro) { m_bGiratoria = true; }

        // Loads the first blink interval so that blinking starts with a defined timer.
        if (m_bParpadeante) { AvanzaValParpadear(); }

        // Inicialización de si es rompible o no
        if (iResultado == Base.RET_OK) {
            m_bEsRompible = pMsb.FindKeyedBool("ROMPIBLE", false);
        }

        // Llamada al ancestro
        if (iResultado == Base.RET_OK) {
            iResultado = base.Init(pMsb);
        }
        return iResultado;
    }
    public override void End() {
        if (IsOk()) {
            LiberaVars();
            base.End();
            if (null != m_pFoco) {
                Globals.g_pMundo.DestruirFoco(m_pFoco);
            }
        }
    }

    #region "Run, Render, mensajes"
    public override void Run() {
        if (!m_bRota) {
            // Each frame the angle advances by VEL_GIRO degrees. The light target is moved on a
            // circle of radius m_fRadioGiro around the configured target, in the XY plane.
            if (m_bGiratoria) {
                TAngulo pAngle = new TAngulo();
                pAngle.SetGrados(m_iVelGiro);

                m_AngGiro.SetSuma(m_AngGiro, pAngle);

                float fSin, fCos;
                m_AngGiro.SinCos(out fSin, out fCos);
                TVector3 vDest = m_vPosTargetLuz;
                vDest.x += fCos * m_fRadioGiro;
                vDest.y += fSin * m_fRadioGiro;
                m_pFoco.SetPosTarget(vDest);
            }
            // When the timer runs out the light toggles and the next interval is loaded, so
            // intervals alternate between on and off periods.
            if (m_bEncendida && m_bParpadeante) {
                m_iTimerParpadear--;
                if (m_iTimerParpadear <= 0) {
                    if (m_pFoco.EstaIluminando()) {
                        m_pFoco.SetIluminando(false);
                    } else {
                        m_pFoco.SetIluminando(true);
                    }
                    AvanzaValParpadear();
                }
            }
        }
    }

    #region "Colision"
    public override void RecibeMensaje(int iMsg, System.Object objParam) {
        // pMsgContObj is written only for switch on and switch off; senders of those messages are
        // expected to pass a MsgTypeContainer.
        MsgTypeContainer pMsgContObj = (objParam as MsgTypeContainer);
        TMensaje mensaje = (TMensaje)iMsg;
        switch (mensaje) {
            case TMensaje.MSG_ENCIENDETE: {
                    // Broken or already lit bulbs ignore the message and leave the reply flag
                    // unset.
                    if (m_bRota || m_bEncendida) {
                        break;
                    }

                    // Se enciende la luz
                    m_bEncendida = true;
                    m_pFoco.SetIluminando(true);

                    // Si tenemos asociado un destrozo lo activamos
                    if (-1 != m_iIdDestrozoAsociado) {
                        Globals.g_pMundo.ActivaDestruccionMapa(m_pBicho.m_nEscenario, (uint)m_iIdDestrozoAsociado, true);
                    }

                    // Indicamos que la acción ha sido correcta
                    pMsgContObj.m_bool = true;
                    break;
                }
            case TMensaje.MSG_APAGATE: {
                    if (m_bRota) {
                        break;
                    }
                    // Se apaga la bombilla
                    m_bEncendida = false;
                    m_pFoco.SetIluminando(false);

                    // Si tenemos asociado un destrozo lo desactivamos
                    if (-1 != m_iIdDestrozoAsociado) {
                        Globals.g_pMundo.ActivaDestruccionMapa(m_pBicho.m_nEscenario, (uint)m_iIdDestrozoAsociado, false);
                    }

                    // Indicamos que la acción ha sido correcta
                    pMsgContObj.m_bool = true;
                    break;
                }
            case TMensaje.MSG_TE_METO_UN_CHINAZO: {
                    if (!m_bEsRompible || m_bRota) {
                        break;
                    }
                    // Se rompe la bombilla
                    m_bRota = true;
                    m_pFoco.SetIluminando(false);

                    // Si tenemos asociado un destrozo lo desactivamos
                    if (-1 != m_iIdDestrozoAsociado) {
                        Globals.g_pMundo.ActivaDestruccionMapa(m_pBicho.m_nEscenario, (uint)m_iIdDestrozoAsociado, false);
                    }
                    break;
                }
            // Any impact breaks a breakable bulb, the same way as a thrown stone.
            case TMensaje.MSG_ERES_IMPACTADO: {
                    if (m_bEsRompible && !m_bRota) {

                        m_bRota = true;
                        m_pFoco.SetIluminando(false);

                        // Si tenemos asociado un destrozo lo desactivamos
                        if (-1 != m_iIdDestrozoAsociado) {
                            Globals.g_pMundo.ActivaDestruccionMapa(m_pBicho.m_nEscenario, (uint)m_iIdDestrozoAsociado, false);
                        }
                    }
                    break;
                }
            case TMensaje.MSG_NECESITO_QUE_DETENGAS_ALIADO:
            case TMensaje.MSG_ACTIVA_MUNECO: {
                    // no hago nada
                }
                break;
        }
    }
    #endregion

    #endregion

    #region "Funciones de attach, borraVars, ..."
    public override int Attach(CBicho pBicho) {
        int iResultado = base.Attach(pBicho);

        // Creamos y nos enganchamos a un foco lógico
        m_pFoco = Globals.g_pMundo.CrearFoco(m_pBicho.GetToken(), m_bConFocoGrafico);
        m_pFoco.SetDatos(m_pBicho.m_nEscenario, m_pBicho.GetPos(),
            m_vPosTargetLuz, m_fRadioLuz);
        m_pFoco.SetIluminando(true);

        // Por ahora también es un mensajero y que se pueda activar
        m_pBicho.GetFlagsCursor().Set((uint)ECogeCursor.CoCuMensajero);

        if (m_szDestrozoAsociado.Length > 0) {
            // A name that is not found presumably yields an id that casts to -1, which keeps the
            // destruction disabled.
            m_iIdDestrozoAsociado = (int)Globals.g_pMundo.GetIdDestruccionMapa(m_pBicho.m_nEscenario, m_szDestrozoAsociado);
        }

        // Si tenemos asociado un destrozo lo activamos
        if (-1 != m_iIdDestrozoAsociado) {
            Globals.g_pMundo.ActivaDestruccionMapa(m_pBicho.m_nEscenario, (uint)m_iIdDestrozoAsociado, true);
        }

        if (m_bGiratoria) {
            // The rotation radius is the distance from the bulb to its target, so a rotating light
            // keeps its starting distance.
            m_fRadioGiro = GlobalMembers.DistVector(m_pBicho.GetPos(), m_vPosTargetLuz);
        }

        if (null != m_pBicho && null != m_pBicho.GetAbiInstance()) {
            m_pBicho.GetAbiInstance().SetDisableShadowCasting(true);
        }

        return iResultado;
    }
    public override void Detach() {
        m_pBicho = null;
    }
    public void BorraVars() {
        m_bGiratoria = false;
        m_bParpadeante = false;
        m_bConFocoGrafico = false;
        // Bulbs start switched on, consistent with the spotlight being lit in Attach.
        m_bEncendida = true;
        m_bRota = false;
        m_bEsRompible = false;
        m_pFoco = null;
        m_vPosTargetLuz = TVector3.Zero;
        m_fRadioLuz = 0;
        m_fRadioGiro = 0;
        m_iVelGiro = 0;
        m_iIndValParpadear = 0;
        m_iTimerParpadear = 0;
        m_AngGiro.SetZero();
        m_iIdDestrozoAsociado = -1;
        m_szDestrozoAsociado = "";
    }
    public void LiberaVars() { }
    #endregion

    #region "Serialización" 
    public override int Serialise(ISavRW _pRW) {
        if (_pRW.IsReading()) {
            // Inicializo los valores del objeto antes de cargar nada.
            BorraVars();
        }

        base.Serialise(_pRW);
        if (IsOk()) {
            m_bGiratoria = _pRW.savType(m_bGiratoria);
            m_bParpadeante = _pRW.savType(m_bParpadeante);
            m_bConFocoGrafico = _pRW.savType(m_bConFocoGrafico);
            m_bEncendida = _pRW.savType(m_bEncendida);
            m_bRota = _pRW.savType(m_bRota);
            m_bEsRompible = _pRW.savType(m_bEsRompible);
            m_iIdDestrozoAsociado = _pRW.savType(m_iIdDestrozoAsociado);
            m_iVelGiro = _pRW.savType(m_iVelGiro);
            m_iIndValParpadear = _pRW.savType(m_iIndValParpadear);
            m_iTimerParpadear = _pRW.savType(m_iTimerParpadear);
            m_fRadioLuz = _pRW.savType(m_fRadioLuz);
            m_fRadioGiro = _pRW.savType(m_fRadioGiro);
            m_AngGiro = _pRW.savType(m_AngGiro);
            m_vPosTargetLuz = _pRW.savType(m_vPosTargetLuz);
            m_szDestrozoAsociado = _pRW.savStandardSerialise(m_szDestrozoAsociado);
            // The spotlight is restored as a saved pointer, not recreated.
            m_pFoco = _pRW.savPtr(m_pFoco);
        }
        return Base.RET_OK;
    }
    #endregion

    /// <summary>
    /// Blink intervals in frames, cycled in order. Each entry is the length of one on or off
    /// period.
    /// </summary>
    static int[] ST_aiTiemposParpadear = new int[] { 20, 2, 30, 3, 3, 20, 30, 1 };

    private void AvanzaValParpadear() {
        m_iTimerParpadear = ST_aiTiemposParpadear[m_iIndValParpadear];
        m_iIndValParpadear++;
        // Wraps to the start, for example after the eighth entry (1) the next is 20 again.
        if (m_iIndValParpadear >= ST_aiTiemposParpadear.Length) {
            m_iIndValParpadear = 0;
        }
    }

}
