/*
 * Records a trace left by a bicho, holding its position, sector, direction and a lifetime counted
 * in ticks. Init fills these values and gives the trace a token name with the "RASTRO" prefix.
 * Each Run lowers the lifetime by one until it reaches zero, and a lifetime of -1 never runs out.
 * Serialise writes and reads the fields in a fixed order.
 */
using Unity.Mathematics;
using UnityEngine;

/////////////////////////////////////////////////////////////
// Esta clase define el comportamienot de los rastros de todos los bichos.
//		En la caché se reservarán tantas instancias de CRastro como máximo para 
//		el bicho se hayan definido.

public class CRastro: ISavRWSerialise
{
  //////////////
  // Metodos publicos

  public CRastro()
  {
    m_bOk = false;
  }

  public virtual void End()
  {
    if(IsOk())
    {
      LiberaVars();

      m_bOk=false;
    }
  }

  public int Init(CBicho pBicho, TVector3 Pos, TSector pSector, TVector2 Dir, int iTicksVida)
  {
    End();
    BorraVars();

    m_iTicksVida=iTicksVida;
    m_Direccion=Dir;
    m_Posicion=Pos;
    m_pBicho=pBicho;
    m_pSector=pSector;

    // The world's automatic name creator fills m_Token with a name based on "RASTRO".
    Globals.g_pMundo.GetCreadorNombresAutomatico().GetName(m_Token, "RASTRO");

    m_bOk=true;

    return(0);
  }

  public bool IsOk()
  {
    return m_bOk;
  }

  public virtual void Run()
  {
    if(!HaDesaparecido())
    {
      // A lifetime of -1 is never decremented, so the trace never disappears. For example, with a
      // life of 3, three Runs bring it to 0, HaDesaparecido then returns true, and later Runs
      // change nothing.
      if(m_iTicksVida!=-1)
      {
        m_iTicksVida--;
      }
    }
  }

  public void SetDireccionNula()
  {
    SetDireccion(TVector2.Zero);
  }

  public void SetDireccion(TVector2 Direccion)
  {
    m_Direccion=Direccion; 
  }

  public void SetVida(int iTicksVida)
  {
    m_iTicksVida=iTicksVida; 
  }

  public bool HaDesaparecido()
  {
    // Only an exact zero counts as gone, so -1 stays permanent.
    return m_iTicksVida==0;
  }

  public int GetVidaRestante()
  {
    return m_iTicksVida;
  }

  public TVector2 GetDireccion()
  {
    return m_Direccion; 
  }

  public TVector3 GetPos()
  {
    return m_Posicion; 
  }

  public TSector GetSector()
  {
    return m_pSector; 
  }

  public CBicho GetBicho()
  {
    return m_pBicho; 
  }

  public CToken GetToken()
  {
    return m_Token;
  }

  //////////////
  // Miembros protegidos
  protected bool m_bOk;

  protected int m_iTicksVida;

  protected TVector2 m_Direccion;
  protected TVector3 m_Posicion;
  protected TSector m_pSector;
  protected CBicho m_pBicho;
  protected CToken  m_Token = new CToken();

  /// <summary>
  /// Unlike Init, this does not call BorraVars before reading. The fields are read in the same
  /// order in which they are written.
  /// </summary>
  public int Serialise(ISavRW _pRW)
  {
    m_bOk=_pRW.savType(m_bOk);
    m_Token.Serialise(_pRW);

    m_iTicksVida=_pRW.savType(m_iTicksVida);
    m_Direccion=_pRW.savType(m_Direccion);
    m_Posicion=_pRW.savType(m_Posicion);
    m_pSector=_pRW.savPtr(m_pSector);
    m_pBicho=_pRW.savPtr(m_pBicho);

    return(0);
  }

  //////////////
  // Metodos privados
  private void BorraVars()
  {
    m_pBicho=null;
    m_pSector=null;
    m_iTicksVida=0;
  }

  private void LiberaVars()
  {
  }
}
