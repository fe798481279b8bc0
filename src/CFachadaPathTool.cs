/*
 * Builds and drives routes for an attached CBicho across connected CFachada objects. Init creates
 * the CFachadaPath and CFachadaPathFollower, and Attach binds the CBicho to the follower. After
 * that, Mueve or either SalDeFachada corrects the target with CorrigePunto3D, fills the shared
 * path with FachadaPathFinder, rewrites it with FachadaPathOptimizer and starts the follower. Run
 * then advances the follower each call. When the route completes, Run issues one more motor order
 * for the element that the correction step recorded, and waits on the motor until it finishes.
 * Serialise and MiSav save and restore this state and register the tool again with
 * FachadaPathManager on load.
 */
using UnityEngine;
using System.Runtime.CompilerServices;

public class CFachadaPathTool : ISavRWSerialise
{
    /// <summary>
    /// Becomes true only when Init has created both objects and the path's Init returned 0. End
    /// releases the objects only while this is set.
    /// </summary>
    private bool m_bOk;
    /// <summary>
    /// Set when Attach succeeds. Detach only clears this flag and leaves the follower bound.
    /// </summary>
    private bool m_bBichoLigado;
    /// <summary>
    /// Cached copy of the follower's state. It is refreshed after each start, failure, Run and
    /// Para, and GetEstado returns it.
    /// </summary>
    private TEstadoFachadaPathFollower m_enmState;
    /// <summary>
    /// One path object is reused for every route. Each request resets it with Init, the finder
    /// fills it, the optimizer rewrites its links, and then it is handed to the follower.
    /// </summary>
    private CFachadaPath m_pFachadaPath;
    private CFachadaPathFollower m_pFachadaPathFollower;
    /// <summary>
    /// Given by SetRegIndex and saved, so that MiSav can register this instance with
    /// FachadaPathManager again under the same index.
    /// </summary>
    private uint m_nRegIndex;
    private bool m_bHayRuta;
    /// <summary>
    /// True while the motor runs the order issued after a completed route. While it is set, Run
    /// polls the motor and no longer advances the follower.
    /// </summary>
    private bool m_bEjecutandoOrdenTrasRuta;
    /// <summary>
    /// Element type written by CorrigePunto3D. It chooses the order issued after the route and the
    /// pointer type used in save data.
    /// </summary>
    private TTipoElementoEnTejado m_enmTipoElementoEnTejado;
    /// <summary>
    /// CBicho for ELEMENTO_VALLA and CCable for ELEMENTO_CANALON, as cast in the post-route
    /// handling and in MiSav.
    /// </summary>
    private object m_pElementoEnTejado;

    public CFachadaPathTool()
    {
        // Everything else stays unset until Init runs.
        m_bOk = false;
    }

    /// <summary>
    /// Returns 0 on success and 1 on failure. End runs first, so calling Init again drops the old
    /// objects. BorraVars also clears the binding, so any CBicho must be attached again with
    /// Attach.
    /// </summary>
    public int Init()
    {
        End();
        int iRes = 1;

        BorraVars();
        m_pFachadaPath = new CFachadaPath();
        m_pFachadaPathFollower = new CFachadaPathFollower();
        if (m_pFachadaPath != null && m_pFachadaPathFollower != null)
        {
            if (m_pFachadaPath.Init() == 0)
            {
                m_bOk = true;
                iRes = 0;
            }
        }
        // On failure both references are cleared, so IsOk stays false and no half-built pair
        // remains.
        if (iRes != 0)
        {
            LiberaVars();
        }
        return iRes;
    }

    public void End()
    {
        if (IsOk())
        {
            LiberaVars();
            m_bOk = false;
        }
    }

    public bool IsOk()
    {
        return m_bOk;
    }

    /// <summary>
    /// Returns 0 when the follower's Init accepts pBicho, otherwise 1. Init must have succeeded
    /// first, because the follower is used here without a null check.
    /// </summary>
    public int Attach(CBicho pBicho)
    {
        Detach();
        int iRes = 1;
        if (m_pFachadaPathFollower.Init(pBicho) == 0)
        {
            m_bBichoLigado = true;
            iRes = 0;
        }
        return iRes;
    }

    public void Detach()
    {
        if (m_bBichoLigado)
        {
            m_bBichoLigado = false;        
        }
    }

    /// <summary>
    /// Returns 0 only when a route was found, optimized and started. Bit 0 of uFlags goes to
    /// CorrigePunto3D as a bool, and the whole uFlags value goes to the path finder.
    /// </summary>
    public int Mueve(TVector3 pDestPos, CFachada pDestFachada, float fSpeed, uint uFlags = 0u)
    {
        TVector3 v3Correg ;
        v3Correg = default(TVector3);
        int iRes = 1;
        // The destination sector is looked up in the map of the destination facade's scenario. If
        // no sector is found, the request is dropped and 1 is returned.
        TSector pDestSec = (pDestFachada != null) ? Globals.g_pMundo.GetMapaSectoresById((int)pDestFachada.GetEscenario()).FindSector3D(pDestPos) : null;
        // This interruption happens before any checks, so it takes effect even when the request is
        // later rejected.
        if (GetBicho().GetMotor().EstadoActualEsInterrumpibleYTerminaEnFachada())
        {
            GetBicho().GetMotor().InterrumpeEstadoActual();
        }
        if (pDestSec!=null && pDestFachada!=null && fSpeed>0.0f && m_pFachadaPathFollower!=null)
        {
            // Routes start only while the CBicho is on a facade or changing facade. In any other
            // state, 1 is returned and the follower is left untouched.
            if (
                GetBicho().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA ||
                GetBicho().GetEstadoFisico() == CBicho.TEstadoFisico.FST_CAMBIANDO_DE_FACHADA)
            {
                // The pending facade order that gets cancelled depends on whether the target is
                // the facade the CBicho is on now.
                if (object.ReferenceEquals(pDestFachada, GetBicho().GetFachadaEnLaQueEsta()))
                {
                    GetBicho().GetMotor().AnulaOrdenFachadaPorGoto();
                }
                else
                {
                    GetBicho().GetMotor().AnulaOrdenFachadaPorGotoBuscador();
                }
                // Writes the corrected target into v3Correg and stores the element type and object
                // into the fields that Run reads once the route ends.
                pDestFachada.CorrigePunto3D(GetBicho(), pDestPos, ref v3Correg, ref m_enmTipoElementoEnTejado, ref m_pElementoEnTejado, (uFlags & 1u)!=0);
                // A corrected point that falls on an element fails the request here. Otherwise the
                // path reset, the finder and the optimizer each must return 0, and they run in
                // that order with short-circuiting.
                if (m_pElementoEnTejado == null &&
                    m_pFachadaPath.Init() == 0 &&
                    FachadaPathFinder.FACHADAPF_FindPath(m_pFachadaPathFollower.GetBicho().m_DescPos.Posicion, m_pFachadaPathFollower.GetBicho().GetFachadaEnLaQueEsta(), v3Correg, pDestFachada, m_pFachadaPath, uFlags) == 0 &&
                    FachadaPathOptimizer.FOPT_Optimize(m_pFachadaPath) == 0)
                {
                    // The speed and path are set before Start, and the state is read right after
                    // Start so that GetEstado reflects the new route.
                    m_pFachadaPathFollower.SetSpeed(fSpeed);
                    m_pFachadaPathFollower.AssignPath(m_pFachadaPath);
                    m_pFachadaPathFollower.Start();
                    m_enmState = m_pFachadaPathFollower.GetEstado();
                    iRes = 0;
                    m_bHayRuta = true;
                }
                else
                {
                    // The follower is forced to FPF_FALLADO so that callers polling GetEstado see
                    // the failure instead of a stale state.
                    m_pFachadaPathFollower.Stop();
                    m_pFachadaPathFollower.SetEstado(TEstadoFachadaPathFollower.FPF_FALLADO);
                    m_enmState = m_pFachadaPathFollower.GetEstado();
                }
            }
        }
        return iRes;
    }

    /// <summary>
    /// Builds a route inside the current facade. The start and end facade are the same, the CBicho
    /// must be exactly FST_ENFACHADA, and the finder receives flags 0.
    /// </summary>
    public int SalDeFachada(TVector3 pPosSalida, float fSpeed)
    {
        TVector3 v3Correg ;
        v3Correg = default(TVector3);
        int iRes = 1;
        // The facade the CBicho is on serves as both the correction target and the route's
        // destination.
        CFachada pDestFachada = (m_pFachadaPathFollower != null) ? m_pFachadaPathFollower.GetBicho().GetFachadaEnLaQueEsta() : null;
        if (GetBicho().GetMotor().EstadoActualEsInterrumpibleYTerminaEnFachada())
        {
            GetBicho().GetMotor().InterrumpeEstadoActual();
        }
        if (fSpeed > 0.0f && m_pFachadaPathFollower != null && GetBicho().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
        {
            pDestFachada.CorrigePunto3D(GetBicho(), pPosSalida, ref v3Correg, ref m_enmTipoElementoEnTejado, ref m_pElementoEnTejado, false);
            // An ELEMENTO_SALIDA result is accepted even without an element object. Any other type
            // needs a non-null object, and a plain point returns 1.
            if (m_enmTipoElementoEnTejado == TTipoElementoEnTejado.ELEMENTO_SALIDA )
            {
                // Both accepted branches run the same reset, find, optimize and start sequence.
                // The recorded element is then handled by Run after arrival.
                if (m_pFachadaPath.Init() == 0)
                {
                    if (FachadaPathFinder.FACHADAPF_FindPath(m_pFachadaPathFollower.GetBicho().m_DescPos.Posicion, pDestFachada, v3Correg, pDestFachada, m_pFachadaPath, 0) == 0)
                    {
                        if (FachadaPathOptimizer.FOPT_Optimize(m_pFachadaPath) == 0)
                        {
                            m_pFachadaPathFollower.SetSpeed(fSpeed);
                            m_pFachadaPathFollower.AssignPath(m_pFachadaPath);
                            m_pFachadaPathFollower.Start();
                            m_enmState = m_pFachadaPathFollower.GetEstado();
                            iRes = 0;
                            m_bHayRuta = true;
                        }
                    }                    
                }
            }
            else if (m_pElementoEnTejado!=null)
            {
                if (m_pFachadaPath.Init() == 0)
                {
                    if (FachadaPathFinder.FACHADAPF_FindPath(m_pFachadaPathFollower.GetBicho().m_DescPos.Posicion, pDestFachada, v3Correg, pDestFachada, m_pFachadaPath, 0) == 0)
                    {
                        if (FachadaPathOptimizer.FOPT_Optimize(m_pFachadaPath) == 0)
                        {
                            m_pFachadaPathFollower.SetSpeed(fSpeed);
                            m_pFachadaPathFollower.AssignPath(m_pFachadaPath);
                            m_pFachadaPathFollower.Start();
                            m_enmState = m_pFachadaPathFollower.GetEstado();
                            iRes = 0;
                            m_bHayRuta = true;
                        }
                    }
                }
            }
        }
        return iRes;
    }

    /// <summary>
    /// Same acceptance rule as the overload above, but the point is corrected against pDestFachada.
    /// The route goes from the current facade to that facade, and both facades must be non-null.
    /// </summary>
    public int SalDeFachada(TVector3 pPosSalida, CFachada pDestFachada, float fSpeed)
    {
        TVector3 v3Correg ;
        v3Correg = default(TVector3);
        int iRes = 1;
        CFachada pDestFachadaOri = (m_pFachadaPathFollower != null) ? m_pFachadaPathFollower.GetBicho().GetFachadaEnLaQueEsta() : null;
        if (GetBicho().GetMotor().EstadoActualEsInterrumpibleYTerminaEnFachada())
        {
            GetBicho().GetMotor().InterrumpeEstadoActual();
        }
        if (pDestFachadaOri!=null && pDestFachada!=null && fSpeed > 0.0f && m_pFachadaPathFollower != null && GetBicho().GetEstadoFisico() == CBicho.TEstadoFisico.FST_ENFACHADA)
        {
            pDestFachada.CorrigePunto3D(GetBicho(), pPosSalida, ref v3Correg, ref m_enmTipoElementoEnTejado, ref m_pElementoEnTejado, false);
            if (m_enmTipoElementoEnTejado == TTipoElementoEnTejado.ELEMENTO_SALIDA || m_pElementoEnTejado!=null)
            {
                if (m_pFachadaPath.Init() == 0)
                {
                    if (FachadaPathFinder.FACHADAPF_FindPath(m_pFachadaPathFollower.GetBicho().m_DescPos.Posicion, pDestFachadaOri, v3Correg, pDestFachada, m_pFachadaPath, 0) == 0)
                    {
                        if (FachadaPathOptimizer.FOPT_Optimize(m_pFachadaPath) == 0)
                        {
                            m_pFachadaPathFollower.SetSpeed(fSpeed);
                            m_pFachadaPathFollower.AssignPath(m_pFachadaPath);
                            m_pFachadaPathFollower.Start();
                            m_enmState = m_pFachadaPathFollower.GetEstado();
                            iRes = 0;
                            m_bHayRuta = true;
                        }
                    }
                }
            }
        }
        return iRes;
    }

    /// <summary>
    /// Runs in two phases. While a route is followed, each call advances the follower. Once the
    /// follower stops executing, the post-route handling runs one time. From then on, each call
    /// polls the motor until it reports ST_CUMPLIDO or ST_FALLADO. Example: the route completes
    /// with ELEMENTO_VALLA, so the motor is told to climb the stored CBicho. A later call sees
    /// ST_CUMPLIDO, sets the follower to FPF_CUMPLIDO and clears the element.
    /// </summary>
    public void Run()
    {
        if (!m_bEjecutandoOrdenTrasRuta)
        {
            m_pFachadaPathFollower.Run();
            m_enmState = GetEstadoReal();

            // Any state other than FPF_EJECUTANDO ends the route. Only FPF_CUMPLIDO and
            // FPF_FALLADO lead to any element handling.
            if (m_enmState != TEstadoFachadaPathFollower.FPF_EJECUTANDO)
            {
                m_bHayRuta = false;
                GestionElementoTejadoDespuesDeRuta();
            }
        }
        else
        {
            switch (GetBicho().GetMotor().GetEstado())
            {
                // Motor success is reported as follower success, so GetEstadoReal then returns
                // FPF_CUMPLIDO. Any other motor state leaves the order running for the next call.
                case CMotor.TEstado.ST_CUMPLIDO:
                    m_pFachadaPathFollower.SetEstado(TEstadoFachadaPathFollower.FPF_CUMPLIDO);
                    m_bEjecutandoOrdenTrasRuta = false;
                    m_pElementoEnTejado = null;
                    m_enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
                    break;
                case CMotor.TEstado.ST_FALLADO:
                    m_pFachadaPathFollower.SetEstado(TEstadoFachadaPathFollower.FPF_FALLADO);
                    m_bEjecutandoOrdenTrasRuta = false;
                    m_pElementoEnTejado = null;
                    m_enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
                    break;
            }
            m_enmState = GetEstadoReal();
        }
    }

    /// <summary>
    /// Stops the follower, ends the path and drops the recorded element, so a route stopped here
    /// triggers no post-route order. An order already sent to the motor is not cancelled here, and
    /// m_bEjecutandoOrdenTrasRuta is left unchanged.
    /// </summary>
    public void Para()
    {
        m_pFachadaPathFollower.Stop();
        m_enmState = GetEstadoReal(); ;
        m_bHayRuta = false;
        m_pFachadaPath.End();
        m_enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
        m_pElementoEnTejado = null;
    }


    /// <summary>
    /// Returns the cached state, which changes only in Mueve, SalDeFachada, Run and Para.
    /// </summary>
    public TEstadoFachadaPathFollower GetEstado()
    {
        return m_enmState;
    }

    /// <summary>
    /// Returns null before Init and after End. The route methods call this without a null check.
    /// </summary>
    public CBicho GetBicho()
    {
        if (m_pFachadaPathFollower == null)
        {
            return null;
        }
        return m_pFachadaPathFollower.GetBicho();
    }

    /// <summary>
    /// Reads and writes must follow the same order: the path, then the follower, then an element
    /// pointer only for ELEMENTO_VALLA and ELEMENTO_CANALON. The element type must already have
    /// been serialised by Serialise, because it decides whether a pointer is in the stream.
    /// </summary>
    public int MiSav(ISavRW _pRW)
    {
        _pRW.savSerialiseInstance<CFachadaPath>(ref m_pFachadaPath);
        _pRW.savSerialiseInstance<CFachadaPathFollower>(ref m_pFachadaPathFollower);

        if (_pRW.IsReading())
        {
            // After loading, the follower is linked to the restored path again and this tool is
            // registered with FachadaPathManager under the saved index.
            m_pFachadaPathFollower.AssignPath(m_pFachadaPath);
            FachadaPathManager.FPM_AssignFachadaPathTool(m_nRegIndex, this);
            switch (m_enmTipoElementoEnTejado)
            {
                case TTipoElementoEnTejado.ELEMENTO_VALLA:
                    m_pElementoEnTejado = _pRW.savPtr((CBicho)null);
                    break;
                case TTipoElementoEnTejado.ELEMENTO_CANALON:
                    m_pElementoEnTejado = _pRW.savPtr((CCable)null);
                    break;
                case TTipoElementoEnTejado.ELEMENTO_NINGUNO:
                    break;
                case TTipoElementoEnTejado.ELEMENTO_SALIDA:
                    m_pElementoEnTejado = null;
                    break;
            }
        }
        else
        {
            switch (m_enmTipoElementoEnTejado)
            {
                case TTipoElementoEnTejado.ELEMENTO_VALLA:
                    _pRW.savPtr((CBicho)m_pElementoEnTejado);
                    break;
                case TTipoElementoEnTejado.ELEMENTO_CANALON:
                    _pRW.savPtr((CCable)m_pElementoEnTejado);
                    break;
                case TTipoElementoEnTejado.ELEMENTO_NINGUNO:
                    break;
                case TTipoElementoEnTejado.ELEMENTO_SALIDA:
                    break;
            }
        }
        return 0;
    }
    /// <summary>
    /// m_bOk is written first. When it is false nothing else follows, so loading such data leaves
    /// every field reset by BorraVars. The enums are stored as single bytes.
    /// </summary>
    public int Serialise(ISavRW _pRW)
    {
        if (_pRW.IsReading())
        {
            // Clearing first makes sure no state from before the load survives into the restored
            // object.
            BorraVars();
        }

        m_bOk = _pRW.savType(m_bOk);
        if (m_bOk)
        {
            m_bBichoLigado = _pRW.savType(m_bBichoLigado);
            m_enmState = (TEstadoFachadaPathFollower)_pRW.savType((byte)m_enmState);
            m_nRegIndex = _pRW.savType(m_nRegIndex);
            m_bHayRuta = _pRW.savType(m_bHayRuta);
            m_bEjecutandoOrdenTrasRuta = _pRW.savType(m_bEjecutandoOrdenTrasRuta);
            m_enmTipoElementoEnTejado = (TTipoElementoEnTejado)_pRW.savType((byte)m_enmTipoElementoEnTejado);
            

            MiSav(_pRW);
        }
        return 0;
    }

    /// <summary>
    /// Full reset: the owned objects are dropped, the state becomes FPF_PARADO, and all route and
    /// element data is cleared.
    /// </summary>
    private void BorraVars()
    {
        m_bBichoLigado = false;
        m_enmState = TEstadoFachadaPathFollower.FPF_PARADO;
        m_pFachadaPath = null;
        m_pFachadaPathFollower = null;
        m_bHayRuta = false;
        m_bEjecutandoOrdenTrasRuta = false;
        m_enmTipoElementoEnTejado = TTipoElementoEnTejado.ELEMENTO_NINGUNO;
        m_pElementoEnTejado = null;
    }
    /// <summary>
    /// Drops only the two owned objects and leaves the flags and element data as they are.
    /// </summary>
    private void LiberaVars()
    {
        m_pFachadaPath = null;
        m_pFachadaPathFollower = null;
    }

    public void SetRegIndex(uint index)
    {
        m_nRegIndex = index;
    }


    /// <summary>
    /// True from a successful route start until Run sees the follower leave FPF_EJECUTANDO, or
    /// until Para.
    /// </summary>
    public bool HayRuta()
    {
        return m_bHayRuta;
    }


    /// <summary>
    /// The returned path is the shared object, so the next Mueve or SalDeFachada overwrites it.
    /// </summary>
    public CFachadaPath GetRuta()
    {
        return m_pFachadaPath;
    }


    /// <summary>
    /// Reads the follower directly, unlike GetEstado, which returns the cached copy.
    /// </summary>
    private TEstadoFachadaPathFollower GetEstadoReal()
    {
        return m_pFachadaPathFollower.GetEstado();
    }

    /// <summary>
    /// Only FPF_CUMPLIDO and FPF_FALLADO have handling. Every other state does nothing.
    /// </summary>
    void GestionElementoTejadoDespuesDeRuta()
    {
        switch (m_enmState)
        {
            case TEstadoFachadaPathFollower.FPF_CUMPLIDO:
                GestionElementoTejadoDespuesDeRuta_MotorCumplido();
                break;
            case TEstadoFachadaPathFollower.FPF_FALLADO:
                GestionElementoTejadoDespuesDeRuta_MotorFallado();
                break;
        }
    }
    /// <summary>
    /// The flag is raised before the order is issued, so the next Run polls the motor. An
    /// ELEMENTO_VALLA or ELEMENTO_CANALON type without an object fails the guard. ELEMENTO_SALIDA
    /// needs no object.
    /// </summary>
    void GestionElementoTejadoDespuesDeRuta_MotorCumplido()
    {
        if (m_enmTipoElementoEnTejado == TTipoElementoEnTejado.ELEMENTO_SALIDA || m_pElementoEnTejado!=null)
        {
            m_bEjecutandoOrdenTrasRuta = true;
            switch (m_enmTipoElementoEnTejado)
            {
                case TTipoElementoEnTejado.ELEMENTO_VALLA:
                    {
                        CBicho pBicho = (CBicho)m_pElementoEnTejado;
                        GetBicho().GetMotor().EncaramateAVallaDesdeFachada(pBicho);
                    }
                    break;
                case TTipoElementoEnTejado.ELEMENTO_CANALON:
                    {
                        CCable pCable = (CCable)m_pElementoEnTejado;
                        GetBicho().GetMotor().EncaramateACanalonDesdeFachada(pCable);
                    }
                    break;
                case TTipoElementoEnTejado.ELEMENTO_SALIDA:
                    GetBicho().GetMotor().SalDeFachadaPorArriba();
                    break;
            }

        }
    }
    /// <summary>
    /// Only the object is dropped. The type stays until the next CorrigePunto3D call overwrites it.
    /// </summary>
    void GestionElementoTejadoDespuesDeRuta_MotorFallado()
    {
        m_pElementoEnTejado = null;
    }
}
