/*
 * Runs the gunner seat of a vehicle as a small state machine. Init stores the owning vehicle's
 * token and enters ST_INICIO. Run_Inicio resolves that token to the vehicle and its
 * TInfoIntVehiculo, marks the seat usable and idles in ST_NULO. A seat request makes the occupant
 * turn toward the seat, optionally play sequence 553, and then be teleported onto it, which gives
 * ST_PREPARADO. In that state fire messages turn the turret and store a target, and Run_Preparado
 * shoots on a later Run; leaving the seat stops the vehicle's motor and frees the seat.
 */
using Unity.Mathematics;

namespace Petardas
{
    // this component is intended as the component to be used by all vehicles
    // that have a singular seats for a man.
    //
    public class CAsientoArtillero : CCompor
    {
        /// <summary>
        /// Run has no case for ST_NULO or ST_INUTIL, so in those states the seat only reacts to
        /// messages; ST_INUTIL is where a failed Init or an unresolved vehicle token ends up.
        /// </summary>
        private enum TEstado { ST_NULO = 0, ST_INICIO = 1, ST_INUTIL, ST_SENTANDO_OCUPANTE, ST_PREPARADO }
        /// <summary>
        /// Passed to SHOOT.Aliado_DisparaTanquePos as its length argument for every shot.
        /// </summary>
        public const float LARGURA_CANON = 10.0f;

        /// <summary>
        /// Resolved from m_szTokenVehiculo in Run_Inicio and saved as a pointer, so a load restores
        /// it without a new token lookup.
        /// </summary>
        private CBicho m_pVehiculo;
        /// <summary>
        /// Set from the accepted seat request until Msg_DejoElAsiento; a non-null value alone makes
        /// Msg_MeQuieroSentar refuse new requests.
        /// </summary>
        private CBicho m_pOcupante;
        private string m_szTokenVehiculo;
        private TEstado m_Estado;
        /// <summary>
        /// True while the occupant is still turning toward the seat; false once the sit sequence
        /// runs and m_iTimer counts its Runs.
        /// </summary>
        private bool m_bEncarando;
        private int m_iTimer;
        /// <summary>
        /// Holds the turret rotation, tank animation and vehicle state managers; it is not
        /// serialised, so PostCarga rebuilds it from m_pVehiculo.
        /// </summary>
        private TInfoIntVehiculo m_pInfoIntVeh;
        /// <summary>
        /// Set by a fire request and cleared by Run_Preparado whether or not a shot was made, so
        /// each request is handled once.
        /// </summary>
        private bool m_bGirandoParaDisparo;
        private TVector3 m_vPosTarget;


        public CAsientoArtillero()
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
                case TEstado.ST_PREPARADO: Run_Preparado(); break;
            }
        }

        public override void RecibeMensaje(int iMensaje, object objParam)
        {
            switch ((TMensaje)iMensaje)
            {
                case TMensaje.MSG_ME_QUIERO_SENTAR: Msg_MeQuieroSentar((TMsgMeQuieroSentar)objParam); break;
                case TMensaje.MSG_DEJO_EL_ASIENTO: Msg_DejoElAsiento(); break;
                case TMensaje.MSG_PILOTO_DISPARA_PUNTO: Msg_PilotoDisparaPunto((TVector3)objParam); break;
                case TMensaje.MSG_PILOTO_DISPARA_BICHO: Msg_PilotoDisparaBicho((CBicho)objParam); break;
            }
        }

        /// <summary>
        /// Runs base init first; only on success are fields cleared and the token read from key
        /// VEHICULO_DUENO (empty when absent); a nonzero error leaves the seat in ST_INUTIL.
        /// </summary>
        public override int Init(CMsb pMsb)
        {
            int iError;

            iError = base.Init(pMsb);
            if (iError == 0)
            {
                BorraVars();

                m_szTokenVehiculo = pMsb.FindKeyedStr("VEHICULO_DUENO", "");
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
            m_pInfoIntVeh = null;
            m_bGirandoParaDisparo = false;
        }

        public override void PostCarga()
        {
            if (m_pVehiculo != null)
            {
                m_pInfoIntVeh = (TInfoIntVehiculo)m_pVehiculo.GetInfoEspecial();
            }
        }

        /// <summary>
        /// On read, fields are cleared first, so a component that was not Ok keeps defaults; the
        /// sav calls must keep the same order when writing and reading.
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
                m_bGirandoParaDisparo = _pRW.savType(m_bGirandoParaDisparo);
                m_vPosTarget = _pRW.savType(m_vPosTarget);
            }

            return (0);
        }

        /// <summary>
        /// Only removes the occupant from list 8 when that flag is set, then starts the turn that
        /// Run_SentandoOcupante waits on through the occupant's motor.
        /// </summary>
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

        /// <summary>
        /// A missing vehicle ends in ST_INUTIL at once, but a vehicle without info keeps the state
        /// at ST_INICIO, so the lookup is retried on the next Run.
        /// </summary>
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
                m_pInfoIntVeh = (TInfoIntVehiculo)m_pVehiculo.GetInfoEspecial();
                if (m_pInfoIntVeh != null)
                {
                    m_Estado = TEstado.ST_NULO;
                    // Flag 16384 is set here and by Msg_DejoElAsiento and cleared by
                    // CumplidoOcupanteSentado, tracking whether the seat is free.
                    m_pBicho.GetFlagsUsable().Set(16384u);
                    m_pBicho.SetTipoBicho(TipoBicho.TPB_ASIENTO_ARTILLERO, null);
                }
            }
        }

        private void Run_SentandoOcupante()
        {
            if (m_bEncarando == true)
            {
                // Both a failed and a completed turn end the wait; any other motor state waits
                // another Run.
                switch (m_pOcupante.GetMotor().GetEstado())
                {
                    case CMotor.TEstado.ST_FALLADO:
                    case CMotor.TEstado.ST_CUMPLIDO:
                        {
                            m_iTimer = 0;
                            if (m_pOcupante.Anim_TieneSecuencia(553u) == true)
                            {
                                // With a sequence length of 30, later Runs count 30 down to 0 and
                                // call CumplidoOcupanteSentado on the 31st; without the sequence
                                // the occupant is seated now.
                                m_iTimer = m_pOcupante.Anim_GetLongitudSecuencia(553u);
                                m_pOcupante.Anim_SetSecLibre(553u, -1.0f, 1.0f);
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

        private void Run_Preparado()
        {
            if (m_bGirandoParaDisparo)
            {
                // Shoots on the first Run in which the turret manager reports a state other than
                // ST_PARADO; the shot is skipped if the tank animation is already firing.
                if (m_pInfoIntVeh.pGGirosTorreta.GetEstado() != CGestorGiros.TState.ST_PARADO)
                {
                    if (m_pInfoIntVeh.pGAnimTanque.EstaDisparando() == false)
                    {
                        SHOOT.Aliado_DisparaTanquePos(
                            m_pVehiculo, m_vPosTarget,
                            LARGURA_CANON,
                            m_pInfoIntVeh.pGGirosTorreta.GetAnguloRel().GetGrados(),
                            TShootAliado.TA_COMANDO, 1, 1.0f);

                        // The target's sector comes from the sector map of the vehicle's scenario.
                        m_pInfoIntVeh.pGAnimTanque.HazDisparo(m_vPosTarget, Globals.g_pMundo.GetMapaSectoresById(m_pVehiculo.m_nEscenario).FindSector(m_vPosTarget));
                    }
                    m_pInfoIntVeh.pGStVehiculo.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
                    m_bGirandoParaDisparo = false;
                }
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

        private void Msg_DejoElAsiento()
        {
            m_pVehiculo.GetMotor().Para();
            m_pBicho.GetFlagsUsable().Set(16384u);
            m_pOcupante.SetAsientoArtilleroEnElQueEsta(null);
            m_pOcupante = null;
            m_Estado = TEstado.ST_NULO;
        }

        /// <summary>
        /// Requests outside ST_PREPARADO are dropped, including while the occupant is still sitting
        /// down.
        /// </summary>
        private void Msg_PilotoDisparaPunto(TVector3 pvTarget)
        {
            TMsgPilotoGira pMsg;
            bool bSentidoGiro;

            if (m_Estado == TEstado.ST_PREPARADO)
            {
                pMsg = new TMsgPilotoGira();

                // Read before Gira so the turn direction can be compared afterwards.
                bSentidoGiro = m_pInfoIntVeh.pGGirosTorreta.IsGiroClockWise();

                // Angle from the vehicle to the target in the x/y plane; subtracting the vehicle's
                // own heading below makes it relative to the hull.
                pMsg.angAngulo.SetFromVector(pvTarget.x - m_pVehiculo.GetPos().x, pvTarget.y - m_pVehiculo.GetPos().y);

                // se le quita lo que ya esta girado
                pMsg.angAngulo.SetResta(pMsg.angAngulo, m_pVehiculo.GetAngulo());

                m_pInfoIntVeh.pGGirosTorreta.Gira(pMsg, true);

                m_vPosTarget = pvTarget;
                m_bGirandoParaDisparo = true;

                // metemos estado de giro
                if ((m_pInfoIntVeh.pGStVehiculo.GetEstadoExtra() & TEstadoExtra.STX_GIRATORRETA) == 0)
                {
                    m_pInfoIntVeh.pGStVehiculo.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
                }
                else
                {
                    if (bSentidoGiro != m_pInfoIntVeh.pGGirosTorreta.IsGiroClockWise())
                    {
                        // hay que quitar y meter el estado porque con el cambio de sentido se va al sistema de eventos
                        m_pInfoIntVeh.pGStVehiculo.ClearEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
                        m_pInfoIntVeh.pGStVehiculo.SetEstadoExtra(TEstadoExtra.STX_GIRATORRETA);
                    }
                }
            }
        }
        /// <summary>
        /// Aims at the creature's position at this moment; later movement of the target is not
        /// followed.
        /// </summary>
        private void Msg_PilotoDisparaBicho(CBicho pBichoTarget)
        {
            TVector3 vTarget;

            vTarget = pBichoTarget.GetPos();
            Msg_PilotoDisparaPunto(vTarget);
        }

        /// <summary>
        /// Sends message 105 to the occupant, snaps them to the seat's position, angle, scenario
        /// and sector, then enters ST_PREPARADO and links the occupant back to this seat.
        /// </summary>
        private void CumplidoOcupanteSentado(CBicho pBicho)
        {
            TAngulo Ang;

            pBicho.RecibeMensaje(105, null);
            Ang = m_pBicho.GetAngulo();
            pBicho.Teleport(m_pBicho.GetPos(), Ang, (uint)(m_pBicho.m_nEscenario),
                            m_pBicho.GetSector(), true);
            m_Estado = TEstado.ST_PREPARADO;
            m_pBicho.GetFlagsUsable().Clear(16384u);
            m_pOcupante.SetAsientoArtilleroEnElQueEsta(m_pBicho);
        }
    }
}
