/*
 * Moves a creature's motor along a CFachadaPath one goal at a time. Start sends the first goal and
 * keeps sending while the motor reports each goal done at once. Run is then polled: on each
 * completion it sends the next link, then the path's final point, and ends following after that
 * last goal completes. A failed or idle motor also ends following, and each pass copies the motor
 * state into the follower's own state. Init must be called first, and a path assigned before
 * Start, because Goto reads it.
 */
using UnityEngine;

public class CFachadaPathFollower : ISavRWSerialise {
	private bool m_bOk;
    private TEstadoFachadaPathFollower m_enmEstado;
	private bool m_bAllowedFollowing;
	private CBicho m_pBicho;
	private CFachadaPath m_pPath;
	private float m_fSpeed;
	/// <summary>
	/// Index of the next link to send. It reaches the connection count once every link is sent, and
	/// Goto then targets the final point.
	/// </summary>
	private uint m_nCurrLink;
	/// <summary>
	/// Set when the final-point goal is issued, so the next completion ends following instead of
	/// sending another goal.
	/// </summary>
	private bool m_bGottaStop;

    //--
    public CFachadaPathFollower() {
        m_bOk = false;
    }
    //--
    public int Init(CBicho pBicho) {
        // End and BorraVars clear any earlier use first. A null pBicho returns 1 and leaves m_bOk
        // false.
        End();
        BorraVars();

        int nRes = 1;
        if(pBicho != null) {
            m_pBicho = pBicho;
            m_bOk = true;
            nRes = 0;
        }
        return nRes;
    }

    //--
    public void End() {
        if(IsOk()) {
            LiberaVars();
            m_bOk = false;
        }
    }

    //--
    public bool IsOk() {
        return m_bOk;
    }

    //--
    public void SetSpeed(float fSpeed) {
        m_fSpeed = fSpeed;
    }

    //--
    public void AssignPath(CFachadaPath pPath) {
        if(IsOk() && pPath != null) {
            m_pPath = pPath;
        }
    }

    //--
    public TEstadoFachadaPathFollower GetEstado() {
        return m_enmEstado;
    }

    //--
    public float GetSpeed() {
        return m_fSpeed;
    }

    //--
    public CFachadaPath GetPath() {
        return m_pPath;
    }

    public CBicho GetBicho() {
        return m_pBicho;
    }

    //--
    public void Start() {
        // A dead creature's motor is given nothing, and the follower's flags and state keep their
        // previous values.
        if(m_pBicho.GetMotor().EstaMuerto()==false) {
            //--
            ResetFollowing();
            m_nCurrLink = 0;
            //--
            bool bAbortTiroEnCurso=false;
            CMotor.TEstado enmEstadoMotor = CMotor.TEstado.ST_CUMPLIDO;
            // Completion is the only state that sends a goal here. Any other motor state leaves
            // the loop with that state.
            while(m_bGottaStop == false && 
                  enmEstadoMotor == CMotor.TEstado.ST_CUMPLIDO) {

                switch(enmEstadoMotor) {
                case CMotor.TEstado.ST_CUMPLIDO:
                    Goto();	
                    break;
                case CMotor.TEstado.ST_FALLADO:
                    bAbortTiroEnCurso = true;
                    break;
                }
                enmEstadoMotor = m_pBicho.GetMotor().GetEstado();
            }
        
            //--
            m_enmEstado = CalcEstadoLocal((uint)m_pBicho.GetMotor().GetEstado());
            m_bAllowedFollowing = !bAbortTiroEnCurso;
            //--
        }
    }

    //--
    public void Run() {
        if(m_bAllowedFollowing) {
            CMotor.TEstado enmEstadoMotor = m_pBicho.GetMotor().GetEstado();
            
            // Goals that complete within the same poll are chained here. The loop returns once the
            // motor is executing or following has ended.
            while(m_bAllowedFollowing && 
                  enmEstadoMotor != CMotor.TEstado.ST_EJECUTANDO) {
                switch(enmEstadoMotor) {
                    case CMotor.TEstado.ST_CUMPLIDO:
                        if(m_bGottaStop) {
                            m_bAllowedFollowing = false;
                            m_bGottaStop = false;
                        } else {
                            Goto();	
                        }
                        break;
                    case CMotor.TEstado.ST_FALLADO:
                        m_bAllowedFollowing = false;
                        m_bGottaStop = false;
                        break;
                    // An idle motor, for example one halted elsewhere, also ends following.
                    default:
                        m_bAllowedFollowing = false;
                        m_bGottaStop = false;
                        break;
                }
                enmEstadoMotor = m_pBicho.GetMotor().GetEstado();
            }

		    // The state is computed from the last motor state read, so a path that ended reports
		    // FPF_CUMPLIDO, not FPF_PARADO.
		    m_enmEstado = CalcEstadoLocal((uint)enmEstadoMotor);
        }
    }

    //--
    public void Stop() {
        if(m_bAllowedFollowing) {
            m_bAllowedFollowing = false;
            m_bGottaStop = false;

            // Only an active following halts the motor. Calling Stop when idle changes nothing.
            m_pBicho.GetMotor().Para();

            m_enmEstado = TEstadoFachadaPathFollower.FPF_PARADO;
        }
    }



    //- save and load methods.
    //--
    public int Serialise(ISavRW _pRW) {
        if(_pRW.IsReading()) {
            BorraVars();
        }
        
        // m_bOk is written before the other fields so a reader knows whether they follow.
        m_bOk = _pRW.savType(m_bOk);
        if(m_bOk == true) {
            // The state travels as a byte and is cast back on reading.
            m_enmEstado = (TEstadoFachadaPathFollower)_pRW.savType((byte)m_enmEstado);
            m_bAllowedFollowing = _pRW.savType(m_bAllowedFollowing);
            m_pBicho = _pRW.savPtr(m_pBicho);
            m_fSpeed = _pRW.savType(m_fSpeed);
            m_nCurrLink = _pRW.savType(m_nCurrLink);
            m_bGottaStop = _pRW.savType(m_bGottaStop);
        }

        return 0;
    }




    //- Private methods
    //--
    private void BorraVars() {
        m_enmEstado = TEstadoFachadaPathFollower.FPF_PARADO;
        m_bAllowedFollowing = false;
        m_pBicho = null;
        m_pPath = null;
        m_fSpeed = 0;
        m_nCurrLink = 0;
        m_bGottaStop = false;
    }

    //--
    private void LiberaVars() {
    }

    //--
    /// Manda programa al motor para ir al siguiente punto de la ruta
    private void Goto() {
        // Example with three connections: m_nCurrLink values 0, 1 and 2 send links. At 3, the
        // final point is sent.
        if(m_nCurrLink < m_pPath.GetNumConexiones()) {
            Goto_NoUltimoLink();
        } else {
            Goto_UltimoLink();
        }
    }

    //--
    private void Goto_NoUltimoLink() {
        TLinkInterFachadas pCurLink;

        pCurLink = m_pPath.GetConexion(m_nCurrLink);
        if(pCurLink != null) {
            m_pBicho.GetMotor().GotoBuscadorFachada(pCurLink.vec3ConexionFachadaFuente,
                                                    pCurLink.pDestFachada,
                                                    pCurLink.vec3ConexionFachadaDestino,
                                                    pCurLink.bAnimCambioFachada);

            // The index only advances when a link was returned and sent.
            m_nCurrLink++;
        }
    }

    //--
    private void Goto_UltimoLink() {
        m_pBicho.GetMotor().GotoFachada(m_pPath.GetPuntoFinal());
        m_bGottaStop = true;
    }

    //--
    private void ResetFollowing() {
        if(m_bAllowedFollowing==true) {
            m_bAllowedFollowing = false;
            m_bGottaStop = false;
            m_enmEstado = TEstadoFachadaPathFollower.FPF_PARADO;
        }
    }

    //--
    private TEstadoFachadaPathFollower CalcEstadoLocal(uint EstadoMotor) {
        // A motor state missing from the cases below maps to FPF_PARADO.
        TEstadoFachadaPathFollower enmEstadoRes = TEstadoFachadaPathFollower.FPF_PARADO;

        switch((CMotor.TEstado)EstadoMotor) {
        case CMotor.TEstado.ST_SIN_HACER_NADA:
            enmEstadoRes = TEstadoFachadaPathFollower.FPF_PARADO;
            break;
        case CMotor.TEstado.ST_EJECUTANDO:
            enmEstadoRes = TEstadoFachadaPathFollower.FPF_EJECUTANDO;
            break;
        case CMotor.TEstado.ST_CUMPLIDO:
            enmEstadoRes = TEstadoFachadaPathFollower.FPF_CUMPLIDO;
            break;
        case CMotor.TEstado.ST_FALLADO:
            enmEstadoRes = TEstadoFachadaPathFollower.FPF_FALLADO;
            break;
        }

        return enmEstadoRes;
    }

    //-
    //--
    public void SetEstado(TEstadoFachadaPathFollower Estado) {
        // This overwrites the state without touching the motor. The next Start or Run recomputes
        // it from the motor.
        m_enmEstado = Estado;
    }
}
