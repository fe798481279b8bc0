using UnityEngine;

public class CRailPathFollower: ISavRWSerialise
{
  // This class is used to navigate by rails a character. Start() method begins the journey to all nodes
  // from the ones to be followed. Attributes m_bAllowedFollowing and m_bGottaStop control correct functioning
  // and are different because is allowed to be not going anywhere
  
  public enum TEstado { PARADO, EJECUTANDO, CUMPLIDO, PAUSADO, FALLADO };

  private bool m_bOk;
  private CBicho m_pBicho;
  private CRailPath m_pPath;
  private TEstado m_enmEstado;
  private bool m_bAllowedFollowing;
  private bool m_bGottaStop;
  private bool m_bEnPausa;
  private uint m_uCurrNodo;
  private float m_fSpeed;


  public CRailPathFollower()
  {
    m_bOk = false;
  }
  
  public int Init(CBicho pBicho)
  {
    End();
    BorraVars();

    m_pBicho = pBicho;

    m_bOk = true;
    return 0;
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

  public TEstado GetEstado()
  {
    return m_enmEstado; 
  }

  public void SetSpeed(float fSpeed)
  {
    m_fSpeed = fSpeed;  
  }

  public void AttachRailPath(CRailPath pPath)
  {
    m_pPath = pPath;  
  }

  public void Start()
  {
    if(!m_pBicho.GetMotor().EstaMuerto())
    {
      ResetFollowing();

      m_uCurrNodo = 1;
      
      CMotor.TEstado enmMotorState;
      bool bFallado = false;

      enmMotorState = CMotor.TEstado.ST_CUMPLIDO;
      // Mientras no hayan fallado o nos hayan pedido que parar
      while(!m_bGottaStop && (enmMotorState == CMotor.TEstado.ST_CUMPLIDO))
      {
        switch(enmMotorState)
        {
          case CMotor.TEstado.ST_CUMPLIDO:
            Goto();
            break;
          
          case CMotor.TEstado.ST_FALLADO:
            bFallado = true;
            break;
        }
        #if UNITY_EDITOR_WIN
        CMapa2DView.RefreshView();
        #endif
        enmMotorState = m_pBicho.GetMotor().GetEstado();
      }  
      m_enmEstado = CalcEstadoLocal((uint)m_pBicho.GetMotor().GetEstado());

      m_bAllowedFollowing = !bFallado;
    }
  }

  public void Pause()
  {
    if(!m_bEnPausa)
    {
      m_bEnPausa = true;
      m_bAllowedFollowing = false;
      m_enmEstado = TEstado.PAUSADO;
      
      m_pBicho.GetMotor().Pausa();
    }
  }

  public void Unpause()
  {
    if(m_bEnPausa)
    {
      m_bEnPausa = false;
      m_bAllowedFollowing = true;

      m_enmEstado = TEstado.EJECUTANDO;
      
      m_pBicho.GetMotor().Despausa();
    }
  }

  public void Run()
  {
    if(m_bAllowedFollowing)
    {
      CMotor.TEstado enmMotorState;
      
      enmMotorState = m_pBicho.GetMotor().GetEstado();
      // mientras no se haya puesto en marcha
      while((m_bAllowedFollowing) && (enmMotorState != CMotor.TEstado.ST_EJECUTANDO))
      {
        switch(enmMotorState)
        {
          case CMotor.TEstado.ST_CUMPLIDO:
            if(m_bGottaStop)
            {
              m_bAllowedFollowing = false;
              m_bGottaStop = false;
            
            }
            else
            {
              Goto();
            }
            break;
          
          case CMotor.TEstado.ST_FALLADO:
            m_bAllowedFollowing = false;
            m_bGottaStop = false;
            break;

          // An idle motor, never given an order because Goto had none to send, also ends following.
          default:
            m_bAllowedFollowing = false;
            m_bGottaStop = false;
            break;
        }
        #if UNITY_EDITOR_WIN
        CMapa2DView.RefreshView();
        #endif
        enmMotorState = m_pBicho.GetMotor().GetEstado();
      }  
      m_enmEstado = CalcEstadoLocal((uint)m_pBicho.GetMotor().GetEstado());
    }
  }

  public void Stop()
  {
    if(m_bAllowedFollowing)
    {
      m_pBicho.GetMotor().Para();        
      m_bAllowedFollowing = false;
      m_bGottaStop = false;
      m_enmEstado = TEstado.PARADO;    
    }
  }

  
  public CRailPath GetPath()
  {
    return m_pPath;  
  }

  public CBicho GetBicho()
  {
    return m_pBicho;
  }

  public int Serialise(ISavRW _pRW)
  {
    if(_pRW.IsReading()) BorraVars();

    m_bOk = _pRW.savType(m_bOk);
    if(m_bOk)
    {
      m_pBicho = _pRW.savPtr(m_pBicho);
      m_enmEstado = (TEstado)_pRW.savType((int)m_enmEstado);
      
      m_bAllowedFollowing = _pRW.savType(m_bAllowedFollowing);
      m_bGottaStop = _pRW.savType(m_bGottaStop);
      m_bEnPausa = _pRW.savType(m_bEnPausa);
  
      m_uCurrNodo = _pRW.savType(m_uCurrNodo);

      m_fSpeed = _pRW.savType(m_fSpeed);
    }
    return(0);
  }
  
  private void BorraVars()
  {
    m_pBicho = null;
    m_pPath = null;
    m_enmEstado = TEstado.PARADO;
    m_bAllowedFollowing = false;
    m_bGottaStop = false;
    m_bEnPausa = false;
    m_uCurrNodo = 0;
    m_fSpeed = 1f;
  }

  private void LiberaVars()
  {
  }

  private void ResetFollowing()
  {
    if(m_bAllowedFollowing)
    {
      m_bAllowedFollowing = false;
      m_bGottaStop = false;
      m_enmEstado = TEstado.PARADO;
    }
  }

  private void Goto()
  {
    if(m_uCurrNodo < m_pPath.GetNumNodos())
    {
      if(m_uCurrNodo < m_pPath.GetNumNodos() - 1)
      {
        m_pBicho.GetMotor().GotoRailesBuscador(m_pPath.GetNodo(m_uCurrNodo), m_pPath.GetArista(m_uCurrNodo), m_fSpeed);
        m_uCurrNodo++;
      }
      else
      {
        m_pBicho.GetMotor().GotoRailes(m_pPath.GetParamFinal(), m_fSpeed);        
        m_bGottaStop = true;
      }
    }
    else
    {
      m_bGottaStop = true;
    }
  }

  private TEstado CalcEstadoLocal(uint EstadoMotor)
  {
    TEstado enmEstado = TEstado.PARADO;

    switch((CMotor.TEstado)EstadoMotor)
    {
      case CMotor.TEstado.ST_SIN_HACER_NADA:
        enmEstado = TEstado.PARADO;
        break;

      case CMotor.TEstado.ST_EJECUTANDO:
        enmEstado = TEstado.EJECUTANDO;
        break;

      case CMotor.TEstado.ST_CUMPLIDO:
        enmEstado = TEstado.CUMPLIDO;
        break;

      case CMotor.TEstado.ST_FALLADO:
      enmEstado = TEstado.FALLADO;
      break;
    }
    
    return enmEstado;
  }
}
