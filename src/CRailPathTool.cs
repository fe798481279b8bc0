/*
 * Drives one CBicho along the rails. It keeps a CRailPath and the CRailPathFollower that walks it.
 * Init creates both objects and Attach gives the follower its bicho, so Attach must come before
 * either Mueve, which reads the bicho's current edge and position. Each Mueve first calls Para,
 * then asks RailPathFinder to fill m_pRailPath from the bicho's current edge and parameter to the
 * destination, and starts the follower on success. Run is then called repeatedly to push the
 * follower on. Serialise and MiSav restore the tool and register it again with RailPathManager.
 */
using UnityEngine;

public class CRailPathTool : ISavRWSerialise
{
  
  // The tool is also created by the manager.
  // This structure contains a rail path, CBicho attached and its state

  public enum TFlags { FL_NADA = 0x00000000, FL_MARCHAATRAS = 0x00000001, FL_TODO = 0x00000001 }

  private bool m_bOk;
  /// <summary>
  /// Attach sets this flag and Detach only clears it; the follower keeps its bicho until the next
  /// Init.
  /// </summary>
  private bool m_bBichoLigado;
  /// <summary>
  /// This is a cached copy of the follower's state. It is refreshed after Start, Run and Stop, and
  /// GetEstado returns this copy rather than asking the follower.
  /// </summary>
  private CRailPathFollower.TEstado m_enmState;
  private CRailPath m_pRailPath;
  private CRailPathFollower m_pRailPathFollower;
  /// <summary>
  /// This is the tool's slot in RailPathManager's table. The manager sets it, and MiSav uses it
  /// after loading to put the tool back in the same slot.
  /// </summary>
  private uint m_nRegIndex;
  /// <summary>
  /// This is true from a successful Mueve until Run sees a state other than EJECUTANDO or Para is
  /// called. Pause and Unpause do nothing while it is false.
  /// </summary>
  private bool m_bHayRuta;
  private bool m_bEnPausa;

  public CRailPathTool()
  {
    m_bOk = false;
  }

  /// <summary>
  /// Returns 0 on success and 1 if m_pRailPath.Init fails; on failure both objects are released and
  /// m_bOk stays false. The follower is created here but only initialised in Attach.
  /// </summary>
  public int Init()
  {
    End();

    int iRes = 1;    
    BorraVars();

    m_pRailPath = new CRailPath();
    m_pRailPathFollower = new CRailPathFollower();

    if(m_pRailPath != null && m_pRailPathFollower != null)
    {
      if(m_pRailPath.Init() == 0)
      {
        m_bOk = true;
        iRes = 0;        
      }
    }
      
    if(iRes != 0)
    {
      LiberaVars();
    }

    return iRes;
  }

  public void End()
  {
    if(IsOk())
    {
      LiberaVars();
      m_bOk = false;
    }
  }

  public bool IsOk()
  {
    return m_bOk;
  }

  // Attaches a Bicho to the rail follower
  public int Attach(CBicho pBicho)
  {
    Detach();
    int iRes = 1;

    // Follower Init resets its path, state and flags and sets its speed back to 1. A later Mueve
    // sets the speed and attaches the path again.
    if(m_pRailPathFollower.Init(pBicho) == 0)
    {
      m_bBichoLigado = true;
      iRes = 0;
    }    

    return iRes;
  }

  public void Detach()
  {
    if(m_bBichoLigado)
    {
      m_bBichoLigado = false;    
    }
  }
  
  //mueve a un punto
  public int Mueve(TSector pDestSector, TVector3 pDestPoint, float fSpeed, uint uFlags = (uint) CRailPathTool.TFlags.FL_NADA)
  {
      // Returns 0 when a route was found and started, otherwise 1. The earlier route is already
      // stopped and cleared by then.
      int iRes = 1;
  
      Para();
      
      m_bHayRuta = false;

      CSistemaRailes pSistemaRailesMov;
      TRailArista pAristaMovFianl = null;
      float fDistAristaMov = 0f;
      bool bDobleCaraMov = false;
      TAngulo AngNull;
      AngNull = new TAngulo();
      TTipoTransformacion enmTipoOrig = TTipoTransformacion.TT_NORMAL;
      uint uIdGrupoOrig = 0;

      // How the destination is projected depends on the bicho's current edge. On a maneuver edge,
      // the maneuverable type and that edge's group id are used; otherwise maneuverable edges are
      // excluded.
      if (GetBicho().GetAristaRailes().EsDeManiobras()) {
        enmTipoOrig = TTipoTransformacion.TT_CON_MANIOBRABLES_DE_UN_LAZO;
        uIdGrupoOrig = GetBicho().GetAristaRailes().uIdGrupo;
      }
      else {
        enmTipoOrig = TTipoTransformacion.TT_SIN_MANIOBRABLES;
      }

      AngNull = TAngulo.c_ZeroAng;

      // The rail system comes from the destination sector's scenario, not from the bicho's.
      pSistemaRailesMov = Globals.g_pMundo.GetMundoRailes().GetSistemaRailesByEscenario(pDestSector.GetIndiceEscenario());

      // Fills the destination edge, the distance along it and bDobleCaraMov by reference. The edge
      // and the distance become the target of the path search.
      UtilRailes.RAILUT_MundoARailes(pDestPoint, pDestSector, AngNull, pSistemaRailesMov, ref pAristaMovFianl, ref fDistAristaMov, ref bDobleCaraMov, enmTipoOrig, uIdGrupoOrig);

      // The parameter is read once, so both searches below start from the same origin.
      float fOriginalPathParam = m_pRailPathFollower.GetBicho().GetAristaParam();

      if (m_pRailPathFollower == null || RailPathFinder.RAILPF_FindPath(m_pRailPathFollower.GetBicho().GetAristaRailes(),
                                                              fOriginalPathParam,
                                                              m_pRailPathFollower.GetBicho().IsSentidoAristaDefecto(),
                                                              m_pRailPathFollower.GetBicho().m_DescPos.Posicion,
                                                              m_pRailPathFollower.GetBicho().GetSector(),
                                                              pAristaMovFianl,
                                                              fDistAristaMov,
                                                              pDestPoint,
                                                              pDestSector, m_pRailPath, uFlags) != 0)
      {
        return 1;
      }

      // This stays true when the first search succeeds and no second search is needed. It becomes
      // false only if the second search, made without maneuverable edges, fails.
      bool bExitoNavegacion = true;

      // Si el camino está bien, la ruta sale del lazo y estábamos dentro de uno, intentamos con tipo de conversión sin lazos  
      if (GetBicho().GetAristaRailes().EsDeManiobras() && m_pRailPath.SaleDelLazo())
      {
        enmTipoOrig = TTipoTransformacion.TT_SIN_MANIOBRABLES;
        // Projects the destination again with maneuverable edges excluded and uint.MaxValue as the
        // group id, then searches again into the same m_pRailPath.
        UtilRailes.RAILUT_MundoARailes(pDestPoint, pDestSector, AngNull, pSistemaRailesMov, ref pAristaMovFianl, ref fDistAristaMov, ref bDobleCaraMov, enmTipoOrig, uint.MaxValue);
        if (RailPathFinder.RAILPF_FindPath(m_pRailPathFollower.GetBicho().GetAristaRailes(),
                                         fOriginalPathParam,
                                         m_pRailPathFollower.GetBicho().IsSentidoAristaDefecto(),
                                         m_pRailPathFollower.GetBicho().m_DescPos.Posicion,
                                         m_pRailPathFollower.GetBicho().GetSector(),
                                         pAristaMovFianl,
                                         fDistAristaMov,
                                         pDestPoint,
                                         pDestSector, m_pRailPath, uFlags) != 0)
        {
            bExitoNavegacion = false;
        }
      }

      if (bExitoNavegacion)
      {
        // Speed and path must be set before Start, since Start calls Goto at once, reading the
        // path from node 1 and sending m_fSpeed to the motor.
        m_pRailPathFollower.SetSpeed(fSpeed);
        m_pRailPathFollower.AttachRailPath(m_pRailPath);
        m_pRailPathFollower.Start();
        m_enmState = m_pRailPathFollower.GetEstado();          
        iRes = 0;
        m_bHayRuta = true;
      }
      return iRes;
  }

  // MOVE WITH RAILS TO A RAIL ARRIVE POINT
  public int Mueve(TRailArista pDestArista, float fDestParam, float fSpeed, uint uFlags = (uint) CRailPathTool.TFlags.FL_NADA)
  {
    // The destination is given as an edge and a parameter. With a null edge or a null node, this
    // returns 1 at once and the current route is not stopped.
    int iRes = 1;
    TVector3 vDestPoint;
    vDestPoint = new TVector3();
    TSector pDestSector = null;
    TAngulo Zero;
    Zero = new TAngulo();

    if(pDestArista != null && pDestArista.pNodo0 != null && pDestArista.pNodo1 != null)
    {
      Para();
      
      m_bHayRuta = false;

      // The edge point is first turned into a world point and sector, in the rail system of the
      // edge's node 0, because the finder also needs them. If that conversion fails, no search is
      // made and 1 is returned.
      if(UtilRailes.RAILUT_RailesAMundo(pDestArista, fDestParam, true, pDestArista.pNodo0.pSistemaRailes, ref vDestPoint, ref pDestSector, ref Zero) == 0 &&
        m_pRailPathFollower != null &&
        RailPathFinder.RAILPF_FindPath(
          m_pRailPathFollower.GetBicho().GetAristaRailes(),
          m_pRailPathFollower.GetBicho().GetAristaParam(),
          m_pRailPathFollower.GetBicho().IsSentidoAristaDefecto(),
          m_pRailPathFollower.GetBicho().m_DescPos.Posicion,
          m_pRailPathFollower.GetBicho().GetSector(),
          pDestArista, 
          fDestParam, 
          vDestPoint, 
          pDestSector,
          m_pRailPath,
          uFlags) == 0)
      {
    
        m_pRailPathFollower.SetSpeed(fSpeed); 
        m_pRailPathFollower.AttachRailPath(m_pRailPath);
        m_pRailPathFollower.Start();
        m_enmState = m_pRailPathFollower.GetEstado();
        iRes = 0;
        m_bHayRuta = true;

      }
      
    }
    return iRes;
  }

  /// <summary>
  /// Called repeatedly while a route runs. Any follower state other than EJECUTANDO, whether
  /// CUMPLIDO, FALLADO, PARADO or PAUSADO, clears m_bHayRuta.
  /// </summary>
  public void Run()
  {    
    m_pRailPathFollower.Run();
    m_enmState = m_pRailPathFollower.GetEstado();
    
    if(m_enmState != CRailPathFollower.TEstado.EJECUTANDO)
    {
      m_bHayRuta = false;
    }
    
  }

  public void Para()
  {
    // A paused follower is resumed first, so Stop releases its motor and its pause.
    if(m_bEnPausa)
    {
      m_pRailPathFollower.Unpause();
    }
    // Stop acts only while the follower is still following, and it then reports PARADO.
    m_pRailPathFollower.Stop();
    m_enmState = m_pRailPathFollower.GetEstado();
    
    m_bHayRuta = false;
    m_bEnPausa = false;

    // The path is emptied so that the next Mueve's search fills it fresh.
    m_pRailPath.Clear(); 
  }

  public void Pause()
  {
    // Needs a running route; a second Pause is ignored.
    if(!m_bEnPausa && m_bHayRuta)
    {
      m_pRailPathFollower.Pause();
      m_bEnPausa = true;
    }
  }

  public void Unpause()
  {
    if(m_bEnPausa && m_bHayRuta)
    {
      m_pRailPathFollower.Unpause();
      m_bEnPausa = false;
    }
  }

  public CRailPathFollower.TEstado GetEstado()
  {
    return m_enmState;
  }
  
  public CBicho GetBicho()
  {
    // This is null before Init or after End, when the follower is not there.
    if(m_pRailPathFollower == null)
    {
      return null;
    }
    else
    {
      return m_pRailPathFollower.GetBicho();
    }
  }
  
  /// <summary>
  /// On reading, the follower gets the path again, because its own Serialise does not store it, and
  /// the tool goes back to its saved slot in RailPathManager. Writing does nothing here.
  /// </summary>
  public int MiSav(ISavRW _pRW)
  {
    if(_pRW.IsReading())
    {
      m_pRailPathFollower.AttachRailPath(m_pRailPath);
      RailPathManager.RPM_AssignRailPathTool(m_nRegIndex, this);
    }
    return(0);
  }


  /// <summary>
  /// Read and write go through the same field order. MiSav comes last because it needs both loaded
  /// instances and m_nRegIndex.
  /// </summary>
  public int Serialise(ISavRW _pRW)
  {
    if(_pRW.IsReading()) BorraVars();

    m_bOk = _pRW.savType(m_bOk);
    if(m_bOk)
    {
      m_bBichoLigado = _pRW.savType(m_bBichoLigado);  
      // The state is stored here as a byte, while the follower stores its own state as an int.
      m_enmState = (CRailPathFollower.TEstado)_pRW.savType((byte)m_enmState);
      _pRW.savSerialiseInstance(ref m_pRailPath);
      _pRW.savSerialiseInstance(ref m_pRailPathFollower);
      m_nRegIndex = _pRW.savType(m_nRegIndex);
      m_bHayRuta = _pRW.savType(m_bHayRuta);
      m_bEnPausa = _pRW.savType(m_bEnPausa);

      MiSav( _pRW );
    }
    return(0);
  }

  /// <summary>
  /// m_bOk and m_nRegIndex are left as they are; Serialise reads m_bOk next and the manager owns
  /// the index.
  /// </summary>
  private void BorraVars()
  {
    m_bBichoLigado = false;
    m_enmState = CRailPathFollower.TEstado.PARADO;
    m_pRailPath = null;
    m_pRailPathFollower = null;
    m_bHayRuta = false;
    m_bEnPausa = false;
  }

  private void LiberaVars()
  {
    m_pRailPath = null;
    m_pRailPathFollower = null;
  }

  /// <summary>
  /// Called by RailPathManager on creation and when another tool is moved into this tool's slot
  /// after a removal.
  /// </summary>
  public void SetRegIndex(uint index)
  {
    m_nRegIndex = index;
  }
 
  public bool HayRuta()
  {
    return m_bHayRuta;
  }

  public CRailPath GetRuta()
  {
    return m_pRailPath;  
  }


}
