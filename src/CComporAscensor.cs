/*
 * Drives a bicho between the stops of a CMotorPuntos on MSG_ASCENSOR_SUBE and MSG_ASCENSOR_BAJA.
 * It carries passengers through a CGestorPasajerosEstandar and takes hits through an energy or
 * exact impact manager. Init builds both managers from the configuration, Attach hooks them to the
 * bicho, and PostInit switches the registered type to TPB_ASCENSOR_INTERESCENARIOS when the stops
 * span more than one escenario. Each Run refreshes the TInfoAscensor flags shared through
 * SetTipoBicho, runs the passenger manager and feeds a debounced stillness value to Anim_Quieto.
 * Serialise and MiSav save this state and rebuild the managers on load.
 */
using System;

public class TInfoAscensor
{
    public bool bSeEstaMoviendo;
    public bool bPuedeSubir;
    public bool bPuedeBajar;

    public TInfoAscensor()
    {
    }

    /// <summary>
    /// The field order here is part of the save format, so reading and writing must keep it.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        bSeEstaMoviendo = _pRW.savType(bSeEstaMoviendo);
        bPuedeSubir = _pRW.savType(bPuedeSubir);
        bPuedeBajar = _pRW.savType(bPuedeBajar);
        return 0;
    }
};

//////////
//
// COMPORTAMIENTO
//
//////////
public class CComporAscensor : CCompor
{
    /// <summary>
    /// Number of still ticks PonQuieto counts down before it reports the lift as still.
    /// </summary>
    public const int CACHE_TICKS_RETARDO_ACTIVACION = 6;

    private float m_fVelSubida;
    private float m_fVelBajada;
    private TVector3 m_vec3UltimaPos;
    private TAngulo m_angUltimoAngulo;
    private bool m_bActivo;
    /// <summary>
    /// True while PonQuieto is counting down before it reports stillness.
    /// </summary>
    private bool m_bEsperandoActivacionCache;
    private uint m_uCacheTicksRetardoActivacion;
    /// <summary>
    /// Value sent to Anim_Quieto on the previous tick; a new countdown starts only when this is
    /// false.
    /// </summary>
    private bool m_bUltimoEstadoCache;
    private bool m_bEstropeado;
    /// <summary>
    /// Set by PostInit when the stops belong to different escenarios; MiSav uses it to choose the
    /// type registered on load.
    /// </summary>
    private bool m_bInterEscenario;
    private CGestorPasajerosEstandar m_pGestorPasajerosEstandar;
    /// <summary>
    /// Saved apart from the manager so that a load can create the right manager class before that
    /// manager reads its own data.
    /// </summary>
    private CGestorImpactosBase.TTipoGestor m_TipoGestor;
    private CGestorImpactosBase m_pGestorImpactos;
    private TInfoAscensor m_Info = new TInfoAscensor();

    public CComporAscensor()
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
        // Starts as failure. Only a VEL key plus a recognised impact type whose manager Init
        // succeeds clears it.
        int iRes = 1;

        if (base.Init(pMsb) == 0)
        {
            m_bEstropeado = pMsb.FindKeyedBool("ESTROPEADO", false);

            CMsb pSubMsb = pMsb.FindKey("VEL");
            if (pSubMsb != null)
            {
                m_fVelSubida = pSubMsb.FindKeyedFloat("SUBIDA", 0);
                m_fVelBajada = pSubMsb.FindKeyedFloat("BAJADA", 0);

                CMsb pSubMsbImpacto;

                // Impacto
                CMsb pTipoMsb = pMsb.FindKey("TIPO_RECEPCION_IMPACTO");
                string pszTipo = (pTipoMsb != null) ? pTipoMsb.GetStr() : null;

                if (!string.IsNullOrEmpty(pszTipo))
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

                // An unknown or missing TIPO_RECEPCION_IMPACTO leaves no impact manager, so Init
                // fails.
                if (m_pGestorImpactos != null)
                {
                    pSubMsbImpacto = pMsb.FindKey("RECEPTOR_IMPACTOS");
                    if (m_pGestorImpactos.Init(pSubMsbImpacto) == 0)
                    {
                        m_TipoGestor = m_pGestorImpactos.GetTipoGestor();
                        iRes = 0;
                    }
                }
            }
        }

        // Pasajeros
        if (iRes == 0)
        {
            iRes = InitGestorPasajeros(pMsb);
        }

        // On failure the base is ended and m_bActivo stays false, so Run and RecibeMensaje do
        // nothing active.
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
        TPasajero pConductor = m_pBicho.GetHabitaculo().GetpConductor();
        
        if (m_bActivo)
        {
            // While the motor has initiative, neither direction is offered. At rest, up needs a
            // stop above the current point and down needs a point of 1 or more; for example, with
            // 3 stops and the lift at point 2, only down is offered.
            m_Info.bSeEstaMoviendo = m_pBicho.GetMotor().TengoIniciativaMovimiento();
            
            if (m_Info.bSeEstaMoviendo)
            {
                m_Info.bPuedeSubir = m_Info.bPuedeBajar = false;
            }
            else
            {
                float iPuntoActual = m_pBicho.GetMotor().GetPuntoNum();
                m_Info.bPuedeSubir = iPuntoActual < m_pBicho.GetMotor().GetNumEscalas() - 1;
                m_Info.bPuedeBajar = iPuntoActual >= 1;
            }


            // Pasajeros
            if (m_pGestorPasajerosEstandar != null)
            {
                m_pGestorPasajerosEstandar.Run();
            }
        }

        // Runs even when the lift is inactive, and relies on the passenger manager that Init
        // created.
        ActualizaInfoCache();
    }

    public override void RecibeMensaje(int iMensaje, System.Object objParam)
    {
        switch ((TMensaje)iMensaje)
        {
            case TMensaje.MSG_ASCENSOR_SUBE:
                // A broken lift ignores move requests but still takes passengers and hits.
                if (m_bActivo && !m_bEstropeado)
                {
                    OnAscensorSube();
                }
                break;

            case TMensaje.MSG_ASCENSOR_BAJA:
                if (m_bActivo && !m_bEstropeado)
                {
                    OnAscensorBaja();
                }
                break;

            case TMensaje.MSG_PASAJERO_RECIENENTRADO:
                if (m_bActivo && m_pGestorPasajerosEstandar != null)
                {
                    m_pGestorPasajerosEstandar.GestionPasajeroEntrando((TMsgPasajeroAEntrar)objParam, false);
                }
                break;
            // Unlike entering, leaving is not gated by m_bActivo, so it still runs after an
            // explosion has deactivated the lift.
            case TMensaje.MSG_PASAJERO_RECIENSALIDO:
                if (m_pGestorPasajerosEstandar != null)
                {
                    m_pGestorPasajerosEstandar.GestionPasajeroSaliendo((TInfoPasajeroRecienSalido)objParam);
                }
                break;

            case TMensaje.MSG_ERES_IMPACTADO:
                if (m_bActivo)
                {
                    OnEresImpactado((TMsgImpacto)objParam);
                }

                break;
        }
    }

    public override int Attach(CBicho pBicho)
    {
        int iRes = 1;
        if (base.Attach(pBicho) == 0)
        {
            pBicho.SetTipoBicho(TipoBicho.TPB_ASCENSOR, m_Info);
            pBicho.SetTipoTrazaBicho(TTipoTrazaBicho.TRAZA_TT_VEHICULO);
            pBicho.SetSubTipoTrazaBicho(TSubTipoTrazaBicho.TRAZA_TT_SUBTIPO_0);
            
            // Both managers must attach for success. Both are dereferenced here, so Init must have
            // succeeded first.
            if (m_pGestorImpactos.Attach(m_pBicho) == 0 && m_pGestorPasajerosEstandar.Attach(m_pBicho) == 0)
                iRes = 0;
        }

        return iRes;
    }
    public override void Detach()
    {
        // The type is cleared while m_pBicho is still set, before base.Detach runs.
        m_pBicho.SetTipoBicho(TipoBicho.TPB_NULL, null);
        base.Detach();
        m_pGestorPasajerosEstandar.Detach();
        m_pGestorImpactos.Detach();
    }

    //////////
    //
    // METODOS PRIVADOS
    //
    //////////
    private void BorraVars()
    {
        m_fVelSubida = 0.0f;
        m_fVelBajada = 0.0f;
        m_Info.bSeEstaMoviendo= false;
        m_Info.bPuedeSubir = false;
        m_Info.bPuedeBajar = false;
        m_vec3UltimaPos = TVector3.Zero;
        m_angUltimoAngulo = TAngulo.c_ZeroAng;
        m_bActivo = false;
        m_bEsperandoActivacionCache = false;
        m_uCacheTicksRetardoActivacion = 0;
        m_bUltimoEstadoCache = false;
        m_bEstropeado = false;
        m_bInterEscenario = false;
        m_pGestorPasajerosEstandar = null;
        m_pGestorImpactos = null;
    }
    private void LiberaVars()
    {
        m_pGestorImpactos = null;
        m_pGestorPasajerosEstandar = null;
    }

    public override void PostInit()
    {
        uint uNumEscalas;
        uint uEsc;
        int iTallaEsc = -1;
        m_bInterEscenario = false;

        CMotorPuntos pMotorPuntos = (CMotorPuntos)m_pBicho.GetMotor();
        if (pMotorPuntos != null)
        {
            // The first non-null stop fixes the reference escenario. The first later stop with a
            // different escenario switches the type, and the loop's type check then ends the loop.
            for (uNumEscalas = pMotorPuntos.GetNumEscalas(), uEsc = 0;
                m_pBicho.GetTipoBicho() == TipoBicho.TPB_ASCENSOR && uEsc < uNumEscalas; ++uEsc)
            {
                TEscalaInterescenario pEsc = pMotorPuntos.GetEscala(uEsc);
                if (pEsc != null)
                {
                    if (iTallaEsc == -1)
                    {
                        iTallaEsc = pEsc.iEscenario;
                    }
                    else if (pEsc.iEscenario != iTallaEsc)
                    {
                        m_pBicho.SetTipoBicho(TipoBicho.TPB_ASCENSOR_INTERESCENARIOS, m_Info);
                        m_bInterEscenario = true;
                    }
                }
            }
        }

    }
    public override void PostCarga()
    {
    }

    private void OnAscensorSube()
    {
        // Requests that arrive while the motor is executing a move are ignored.
        if(m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
        {
            int iEscala = CalculaSiguienteEscala(true);
            if (iEscala != -1)
            {
                m_pBicho.GetMotor().SetVel(m_fVelSubida);
                m_pBicho.GetMotor().GotoPuntoNum(iEscala);
            }
        }
    }
    private void OnAscensorBaja()
    {
        if (m_pBicho.GetMotor().GetEstado() != CMotor.TEstado.ST_EJECUTANDO)
        {
            int iEscala = CalculaSiguienteEscala(false);
            if (iEscala != -1)
            {
                m_pBicho.GetMotor().SetVel(m_fVelBajada);
                m_pBicho.GetMotor().GotoPuntoNum(iEscala);
            }
        }
    }
    private void OnEresImpactado(TMsgImpacto pImpacto)
    {
        // Damage applies unless all three hold: the game is invulnerable, the bando is 0, and the
        // bicho has either no habitaculo or one with allies inside.
        if (!Globals.g_pJuego.IsInvulnerable()
            || m_pBicho.GetTipoBando() != 0
            || (m_pBicho.GetHabitaculo() != null && m_pBicho.GetHabitaculo().CalcNumAliados() == 0))
        {
            m_pGestorImpactos.RecibeImpacto(pImpacto);

            if (m_bActivo)
            {
                // On explosion the lift deactivates itself and informs the habitaculo and the
                // survey. It then sets bicho flag 1, kills the motor, leaves the world lists and
                // changes its bando. After that, m_bActivo being false blocks all further moves,
                // entries and hits.
                if (m_pGestorImpactos.HayExplosion())
                {
                    m_bActivo = false;
                    m_pBicho.GetHabitaculo().InformaExplosion();
                    m_pBicho.GetEncuesta().MeHeMuerto();
                    m_pBicho.GetFlags().Set(1);
                    m_pBicho.GetMotor().Muerete();

                    UInt32 uCaractPurga = 5;
                    Globals.g_pMundo.SacaBichoDeListas(m_pBicho, uCaractPurga, true);
                    m_pBicho.SetTipoBando(2);
                }
            }
        }
    }

    private int InitGestorPasajeros(CMsb pMsb)
    {
        int iRes = 1;

        CMsb pSubMsbPasajeros = pMsb.FindKey("GESTOR_PASAJEROS");
        // The manager is always created and is handed the GESTOR_PASAJEROS sub-key even when that
        // key is null.
        m_pGestorPasajerosEstandar = new CGestorPasajerosEstandar();
        if (m_pGestorPasajerosEstandar != null)
        {
            iRes = m_pGestorPasajerosEstandar.Init(pSubMsbPasajeros);
        }

        return iRes;
    }

    private void ActualizaInfoCache()
    {
        bool bQuieto = false;

        // The pose counts as unchanged only if x, y, z and the angle all exactly match the values
        // stored on the previous tick.
        if (m_vec3UltimaPos.x == m_pBicho.GetPos().x && m_vec3UltimaPos.y == m_pBicho.GetPos().y && m_vec3UltimaPos.z == m_pBicho.GetPos().z
            && m_angUltimoAngulo.EsIgual( m_pBicho.GetAngulo()))
            {
                bQuieto = true;
            }
            m_vec3UltimaPos = m_pBicho.GetPos();
            m_angUltimoAngulo.Set(m_pBicho.GetAngulo());

            // Stillness also requires the passenger manager to report quiet.
            bQuieto = bQuieto && m_pGestorPasajerosEstandar.Quieto();
        
            PonQuieto(bQuieto);
    }
    /// <summary>
    /// Debounces stillness. A still tick after a reported moving tick arms a 6-tick countdown and
    /// reports moving. Each further still tick counts down, and the tick after the counter reaches
    /// 0 reports still, which is the eighth consecutive still tick. Any moving tick during the wait
    /// cancels the countdown and is reported at once.
    /// </summary>
    private void PonQuieto(bool bQuieto)
    {
        bool bQuySeAnim = bQuieto;

        //Antialiasing de 6 ticks
        if (m_bEsperandoActivacionCache)
        { 
            if (!bQuySeAnim)
            { 
                m_bEsperandoActivacionCache = false; 
            }
            else if (m_uCacheTicksRetardoActivacion > 0)
            { 
                m_uCacheTicksRetardoActivacion--;
                bQuySeAnim = false;
            }
            else 
            { 
                m_bEsperandoActivacionCache = false; 
            }
        }
        else if (bQuySeAnim && !m_bUltimoEstadoCache)
        {
            m_bEsperandoActivacionCache = true;
            m_uCacheTicksRetardoActivacion = CACHE_TICKS_RETARDO_ACTIVACION;
            bQuySeAnim = false;
        }

        m_pBicho.Anim_Quieto(bQuySeAnim);
        m_bUltimoEstadoCache = bQuySeAnim;
    }

    //TMotorPuntos
    private int CalculaSiguienteEscala(bool bSubiendo)
    {
        int iRes = -1;
           
        // Only a motor of type 6 is searched; any other motor, or none, gives -1.
        if (m_pBicho.GetMotor() != null && m_pBicho.GetMotor().GetTipoMotor() == 6)
        {
            CMotorPuntos mot = (CMotorPuntos)m_pBicho.GetMotor();
            // Rounds the current point to the nearest stop, so 1.6 gives 2 and 1.4 gives 1. It
            // then searches away from that stop for the first existing stop not marked bEsDePaso.
            // A result of -1 means none was found, and the callers then ignore the request.
            uint uiPt = (uint)Math.Floor(mot.GetPuntoNum() + 0.5f);
            int i;

            if(bSubiendo)
            {
                for (i = (int)(uiPt + 1); iRes == -1 && i < mot.GetNumEscalas(); i++)
                {
                    TEscalaInterescenario esc = mot.GetEscala((uint)i);
                    if (esc != null && esc.bEsDePaso == false)
                    {
                        iRes = i;
                    }
                }
            }
            else
            {
                for (i = (int)(uiPt - 1); iRes == -1 && i >= 0; i--)
                {
                    TEscalaInterescenario esc = mot.GetEscala((uint)i);
                    if (esc != null && esc.bEsDePaso == false)
                    {
                        iRes = i;
                    }
                }

            }
        }

        return iRes;
    }

    //////////
    //
    // SAV
    //
    //////////
    private int MiSav(ISavRW _pRW)
    {
        // On load, Serialise has already read m_TipoGestor, so the matching impact manager class
        // is created here before that manager reads its own data.
        _pRW.savSerialiseInstance(ref m_pGestorPasajerosEstandar);

        if (_pRW.IsReading())
        {
            switch(m_TipoGestor)
            { 
                case CGestorImpactosBase.TTipoGestor.TG_ENERGIA:
                    m_pGestorImpactos = new CGestorImpactosEnergia();
                    break;

                case CGestorImpactosBase.TTipoGestor.TG_EXACTO:
                    m_pGestorImpactos = new CGestorImpactosExacto();
                    break;
            }

            if (m_bInterEscenario)
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_ASCENSOR_INTERESCENARIOS, m_Info);
            }
            else
            {
                m_pBicho.SetTipoBicho(TipoBicho.TPB_ASCENSOR, m_Info);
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
        if(_pRW.IsReading())
        {
            // Loading starts from the BorraVars defaults.
            BorraVars();
        }

        base.Serialise(_pRW);

        if(IsOk())
        {
            //Vars
            m_fVelSubida = _pRW.savType(m_fVelSubida);
            m_fVelBajada = _pRW.savType(m_fVelBajada);

            //Info
            m_Info.Serialise(_pRW);

            // Estado
            m_vec3UltimaPos = _pRW.savType(m_vec3UltimaPos);
            m_angUltimoAngulo = _pRW.savType(m_angUltimoAngulo);
            m_bActivo = _pRW.savType(m_bActivo);
            m_bEsperandoActivacionCache = _pRW.savType(m_bEsperandoActivacionCache);
            m_uCacheTicksRetardoActivacion = _pRW.savType(m_uCacheTicksRetardoActivacion);
            m_bUltimoEstadoCache = _pRW.savType(m_bUltimoEstadoCache);
            m_bEstropeado = _pRW.savType(m_bEstropeado);
            m_bInterEscenario = _pRW.savType(m_bInterEscenario);
            m_TipoGestor = (CGestorImpactosBase.TTipoGestor)_pRW.savType((byte)m_TipoGestor);
            
            MiSav(_pRW);
        }

        return 0;
 
    }
};
