/*
 * Runs the driver seat of a vehicle with the same seating state machine as the gunner seat, using
 * sequence 554 and ending in ST_CONDUCIENDO. Run_Inicio copies normal and fast speed and the turn
 * rate from the vehicle info, and these are saved with the component. While driving, piloting
 * messages go to the vehicle's motor: goto, stop, begin or end direct control, and per-frame key
 * state. Each one also updates the movement state in the vehicle state manager, and Run drops a
 * fast move to idle once the motor reports it finished or failed.
 */
using Unity.Mathematics;

namespace Petardas
{
    // this component is intended as the component to be used by all vehicles
    // that have a singular seats for a man.
    //
    public class CAsientoConductor : CCompor
    {
        /// <summary>
        /// ST_CONDUCIENDO is the seated state; ST_NULO and ST_INUTIL have no Run case.
        /// </summary>
        private enum TEstado { ST_NULO = 0, ST_INICIO = 1, ST_INUTIL, ST_SENTANDO_OCUPANTE, ST_CONDUCIENDO }

        private CBicho m_pVehiculo;
        private CBicho m_pOcupante;
        private string m_szTokenVehiculo;
        private TEstado m_Estado;
        private bool m_bEncarando;
        private int m_iTimer;
        /// <summary>
        /// Shortcut to m_pInfoIntVeh.pGStVehiculo, set in Run_Inicio and PostCarga and not
        /// serialised.
        /// </summary>
        private CGestorEstadosVehiculo m_pGStVehiculo;
        /// <summary>
        /// Copied from the vehicle info in Run_Inicio and serialised, so motor calls after a load
        /// use the saved values.
        /// </summary>
        private float m_fVelNormal;
        private float m_fVelRapida;
        private TAngulo m_AngVelGiro;
        private TInfoIntVehiculo m_pInfoIntVeh;


        public CAsientoConductor()
        {
            m_bOk = false;
        }

        public override void End()
        {
            if (IsOk())
            {
                LiberaVars();
                m_bOk = false;
            }
        }

        public override void Run()
        {
            switch (m_Estado)
            {
                case TEstado.ST_INICIO: Run_Inicio(); break;
                case TEstado.ST_SENTANDO_OCUPANTE: Run_SentandoOcupante(); break;

                // Only ST_MOVIENDOSE_RAPIDO is watched; a motor in ST_FALLADO or ST_CUMPLIDO then
                // drops it to ST_RALENTI, and other movement states are left alone.
                case TEstado.ST_CONDUCIENDO:
                    // codigo regulador de posible parada del motor del coche sin cambiar los botones
                    // porque el motor se ha pasao de largo
                    if (m_pInfoIntVeh.pGStVehiculo.GetEstadoMovimiento() == TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO)
                    {
                        if (m_pVehiculo.GetMotor().GetEstado() == CMotor.TEstado.ST_FALLADO
                            || m_pVehiculo.GetMotor().GetEstado() == CMotor.TEstado.ST_CUMPLIDO)
                        {
                            m_pInfoIntVeh.pGStVehiculo.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                        }
                    }
                    break;
            }
        }

        public override void RecibeMensaje(int iMensaje, object objParam)
        {
            switch ((TMensaje)iMensaje)
            {
                case TMensaje.MSG_ME_QUIERO_SENTAR: Msg_MeQuieroSentar((TMsgMeQuieroSentar)objParam); break;
                case TMensaje.MSG_PILOTO_GOTO: Msg_PilotoGoto((TMsgPilotoGoto)objParam); break;
                case TMensaje.MSG_PILOTO_PARA: Msg_PilotoPara(); break;
                // Hands the cached speeds and turn rate to the motor for direct control.
                case TMensaje.MSG_PILOTO_BEG_CONTROL: m_pVehiculo.GetMotor().BegControl(m_fVelNormal, m_fVelRapida, m_AngVelGiro); break;
                case TMensaje.MSG_PILOTO_END_CONTROL: m_pVehiculo.GetMotor().EndControl(); break;
                case TMensaje.MSG_PILOTO_INFO_CONTROL: Msg_PilotoInfoControl((TMsgPilotoInfoControl)objParam); break;
                case TMensaje.MSG_DEJO_EL_ASIENTO: Msg_DejoElAsiento(); break;
            }
        }

        /// <summary>
        /// Same flow as the gunner seat, but the vehicle token comes from key VEHICULO_QUE_CONDUCE.
        /// </summary>
        public override int Init(CMsb pMsb)
        {
            int iError;

            iError = base.Init(pMsb);
            if (iError == 0)
            {
                BorraVars();

                m_szTokenVehiculo = pMsb.FindKeyedStr("VEHICULO_QUE_CONDUCE", "");
            }
            if (iError == 0)
            {
                m_bOk = true;
                m_Estado = TEstado.ST_INICIO;
            }
            else
            {
                m_Estado = TEstado.ST_INUTIL;
            }

            return (iError);
        }

        public override int Attach(CBicho pBicho)
        {
            return (base.Attach(pBicho));
        }

        public override void Detach()
        {
            base.Detach();
        }

        public void LiberaVars()
        {
        }

        public void BorraVars()
        {
            m_pVehiculo = null;
            m_szTokenVehiculo = "";
            m_Estado = TEstado.ST_INUTIL;
            m_pOcupante = null;
            m_pGStVehiculo = null;
            m_pInfoIntVeh = null;
        }

        /// <summary>
        /// Restores the two unsaved references after a load; message handlers dereference
        /// m_pGStVehiculo.
        /// </summary>
        public override void PostCarga()
        {
            if (m_pVehiculo != null)
            {
                m_pInfoIntVeh = (TInfoIntVehiculo)m_pVehiculo.GetInfoEspecial();
                m_pGStVehiculo = m_pInfoIntVeh.pGStVehiculo;
            }
        }

        /// <summary>
        /// Clears fields before reading; the sav call order must match between save and load.
        /// </summary>
        public override int Serialise(ISavRW _pRW)
        {
            if (_pRW.IsReading()) BorraVars();

            base.Serialise(_pRW);
            if (IsOk())
            {

                m_pVehiculo = _pRW.savPtr(m_pVehiculo);
                m_pOcupante = _pRW.savPtr(m_pOcupante);
                m_szTokenVehiculo = _pRW.savStandardSerialise(m_szTokenVehiculo);
                m_Estado = (TEstado)_pRW.savType((byte)m_Estado);
                m_bEncarando = _pRW.savType(m_bEncarando);
                m_iTimer = _pRW.savType(m_iTimer);
                m_fVelNormal = _pRW.savType(m_fVelNormal);
                m_fVelRapida = _pRW.savType(m_fVelRapida);
                m_AngVelGiro = _pRW.savType(m_AngVelGiro);
            }

            return (0);
        }

        private void PonEnEstado_SentandoOcupante(CBicho pBicho)
        {
            m_Estado = TEstado.ST_SENTANDO_OCUPANTE;
            m_pOcupante = pBicho;
            if ((m_pOcupante.GetEstadoListas().GetFlags() & 8u) != 0)
            {
                Globals.g_pMundo.SacaBichoDeListas(m_pOcupante, 8u, true);
            }

            m_bEncarando = true;
            Misc.EncaraHacia(m_pOcupante, m_pBicho);
        }

        private void Run_Inicio()
        {
            if (m_pVehiculo == null)
            {
                m_pVehiculo = Globals.g_pMundo.GetBichoPorToken(m_szTokenVehiculo, true);
            }
            if (m_pVehiculo == null)
            {
                m_Estado = TEstado.ST_INUTIL;
            }
            else
            {
                // A vehicle without info keeps ST_INICIO, so the lookup is retried on the next
                // Run.
                m_pInfoIntVeh = (TInfoIntVehiculo)m_pVehiculo.GetInfoEspecial();
                if (m_pInfoIntVeh != null)
                {
                    m_fVelNormal = m_pInfoIntVeh.fVelNormal;
                    m_fVelRapida = m_pInfoIntVeh.fVelRapida;
                    m_AngVelGiro = m_pInfoIntVeh.AngVelGiro;
                    m_pGStVehiculo = m_pInfoIntVeh.pGStVehiculo;
                    m_Estado = TEstado.ST_NULO;
                    // FU_ASIENTO_CONDUCTOR is set while the seat is free, cleared by
                    // CumplidoOcupanteSentado and set again by Msg_DejoElAsiento.
                    m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_ASIENTO_CONDUCTOR);
                    m_pBicho.SetTipoBicho(TipoBicho.TPB_ASIENTO_CONDUCTOR, null);
                }
            }
        }

        private void Run_SentandoOcupante()
        {
            if (m_bEncarando == true)
            {
                // A failed or completed turn both end the wait; other motor states keep waiting.
                switch (m_pOcupante.GetMotor().GetEstado())
                {
                    case CMotor.TEstado.ST_FALLADO:
                    case CMotor.TEstado.ST_CUMPLIDO:
                        {
                            m_iTimer = 0;
                            if (m_pOcupante.Anim_TieneSecuencia(554u) == true)
                            {
                                // A length of 30 calls CumplidoOcupanteSentado on the 31st later
                                // Run; without sequence 554 the occupant is seated at once.
                                m_iTimer = m_pOcupante.Anim_GetLongitudSecuencia(554u);
                                m_pOcupante.Anim_SetSecLibre(554u, -1.0f, 1.0f);
                                m_bEncarando = false;
                            }
                            else
                            {
                                CumplidoOcupanteSentado(m_pOcupante);
                            }
                        }
                        break;
                }
            }
            else
            {
                if (m_iTimer <= 0)
                {
                    CumplidoOcupanteSentado(m_pOcupante);
                }
                m_iTimer = m_iTimer - 1;
            }
        }

        private void Msg_MeQuieroSentar(TMsgMeQuieroSentar pMsgSentar)
        {
            if ((m_pOcupante != null) || (m_Estado == TEstado.ST_INUTIL))
            {
                pMsgSentar.Error = 1;
            }
            else
            {
                pMsgSentar.Error = 0;
                PonEnEstado_SentandoOcupante(pMsgSentar.pBicho);
            }
        }

        /// <summary>
        /// With bVelRapida true the motor gets m_fVelRapida and the state becomes
        /// ST_MOVIENDOSE_RAPIDO, which Run then watches for the end of the move.
        /// </summary>
        private void Msg_PilotoGoto(TMsgPilotoGoto pPilotoGoto)
        {
            m_pVehiculo.GetMotor().GotoVehiculo(pPilotoGoto.vec3DestPos,
                                                pPilotoGoto.bVelRapida ? m_fVelRapida : m_fVelNormal,
                                                pPilotoGoto.bVelRapida);
            m_pGStVehiculo.SetEstadoMovimiento(pPilotoGoto.bVelRapida ? TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO
                                                                         : TEstadoMovVehiculo.ST_MOVIENDOSE);
        }

        /// <summary>
        /// Only a vehicle that is moving is stopped and set to idle; otherwise nothing changes.
        /// </summary>
        private void Msg_PilotoPara()
        {
            if (m_pGStVehiculo.EstoyMoviendome())
            {
                m_pVehiculo.GetMotor().Para();
                m_pGStVehiculo.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
            }
        }

        /// <summary>
        /// Ignored while bCtrl is true. Keys map to bits up 1, down 2, left 4, right 8, turbo 64;
        /// left with turbo gives 68 and ST_MOVIENDOSE_RAPIDO, turbo alone gives 64 and idle. The
        /// mask is always passed to the motor.
        /// </summary>
        private void Msg_PilotoInfoControl(TMsgPilotoInfoControl pInfoControl)
        {
            uint TeclasPulsadas;

            if (pInfoControl.bCtrl == false)
            {
                TeclasPulsadas = 0;

                if (pInfoControl.bDownKey == true)
                {
                    TeclasPulsadas |= 2u;
                }

                if (pInfoControl.bLeftKey == true)
                {
                    TeclasPulsadas |= 4u;
                }

                if (pInfoControl.bRightKey == true)
                {
                    TeclasPulsadas |= 8u;
                }

                if (pInfoControl.bUpKey == true)
                {
                    TeclasPulsadas |= 1u;
                }

                if (pInfoControl.bTurbo == true)
                {
                    TeclasPulsadas |= 64u;
                }

                // a partir de las teclas pulsadas, determinamos estados de fase de arranqe/parada/movimiento
                if ((TeclasPulsadas & (2u | 4u
                                       | 8u | 1u)) != 0)
                {
                    m_pGStVehiculo.SetEstadoMovimiento(pInfoControl.bTurbo ?
                                                            TEstadoMovVehiculo.ST_MOVIENDOSE_RAPIDO
                                                                : TEstadoMovVehiculo.ST_MOVIENDOSE);
                }
                else
                {
                    // Without direction keys the state goes idle, except during ST_ARRANCANDO, so
                    // the start phase set on seating is not cut short.
                    if (m_pGStVehiculo.GetEstadoMovimiento() != TEstadoMovVehiculo.ST_ARRANCANDO)
                    {
                        m_pGStVehiculo.SetEstadoMovimiento(TEstadoMovVehiculo.ST_RALENTI);
                    }
                }
                m_pVehiculo.GetMotor().RecibeEstadoTeclas(TeclasPulsadas);
            }
        }

        /// <summary>
        /// Expects a seated occupant; the vehicle is stopped and set to ST_APAGANDO before the seat
        /// is marked free and unlinked.
        /// </summary>
        private void Msg_DejoElAsiento()
        {
            m_pVehiculo.GetMotor().Para();
            m_pGStVehiculo.SetEstadoMovimiento(TEstadoMovVehiculo.ST_APAGANDO);
            m_pBicho.GetFlagsUsable().Set(CBicho.TFlagsUsar.FU_ASIENTO_CONDUCTOR);
            m_pOcupante.SetAsientoConductorEnElQueEsta(null);
            m_pOcupante = null;
            m_Estado = TEstado.ST_NULO;
        }

        /// <summary>
        /// After the teleport and the link, sets ST_ARRANCANDO, which Msg_PilotoInfoControl keeps
        /// until a direction key is pressed.
        /// </summary>
        private void CumplidoOcupanteSentado(CBicho pBicho)
        {
            TAngulo Ang;

            pBicho.RecibeMensaje(105, null);
            Ang = m_pBicho.GetAngulo();
            pBicho.Teleport(m_pBicho.GetPos(), Ang, (uint)(m_pBicho.m_nEscenario),
                            m_pBicho.GetSector(), true);
            m_Estado = TEstado.ST_CONDUCIENDO;
            m_pBicho.GetFlagsUsable().Clear(CBicho.TFlagsUsar.FU_ASIENTO_CONDUCTOR);
            m_pOcupante.SetAsientoConductorEnElQueEsta(m_pBicho);
            m_pGStVehiculo.SetEstadoMovimiento(TEstadoMovVehiculo.ST_ARRANCANDO);
        }
    }
}
