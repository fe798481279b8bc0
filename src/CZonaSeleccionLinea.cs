/*
 * Provides a selectable band from an object's position to an end point m_vPosF. The band's contour
 * is a quad 16 units wide that is projected to the map, and both the point test and GetTraza use
 * it. Init binds the object, and SetPosF moves the end and recomputes the radius. Serialise
 * exchanges the object reference, end point and scenario after the base part.
 */
using Unity.Mathematics;
using UnityEngine;


public class CZonaSeleccionLinea : CZonaSeleccion
{
  private CBicho m_pBicho;
  private TVector3 m_vPosF;
  private int m_iEscenario;

  public CZonaSeleccionLinea()
  {
  }

  /// <summary>
  /// Returns 0 only when the base Init(0) succeeds. A null pBicho leaves the zone unbound; the
  /// radius stays 0 until SetPosF is called.
  /// </summary>
  public virtual int Init(CBicho pBicho, TVector3 vF, int iEscenario)
  {
    End();
    BorraVars();

    if ((Init(0) == 0) && (pBicho != null))
    {
      m_pBicho = pBicho;
      m_vPosF = vF;
      m_iEscenario = iEscenario;
      SetPos(m_pBicho.m_DescPos.Posicion, 0.0f);
    }

    return (IsOk() ? 0 : 1);
  }

  public override void End()
  {
    if (IsOk())
    {
      base.End();
    }
  }

  public override int GetTipoZonaSeleccion()
  {
    // Type code for this zone kind; CZonaSeleccionEscala returns 11.
    return 10;
  }

  protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
  {
    bool b = GetPoly2dContorno(pTrans, s_Poly_Temp1);
    TVector2 v = new TVector2(_PosMapaPunto.x, _PosMapaPunto.y);
    bool res = b && s_Poly_Temp1.IsInside(v);
    s_Poly_Temp1.End();

    return (res);
  }

  public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
  {
    return GetPoly2dContorno(pTrans, pPoly);
  }
  
  public CBicho GetBicho()
  {
    return m_pBicho;
  }

  public void SetBicho(CBicho pB)
  {
    m_pBicho = pB;
  }

  /// <summary>
  /// Requires m_pBicho to be set. The radius becomes the distance from the object to the new end;
  /// for example, (0,0,0) to (30,40,0) gives 50.
  /// </summary>
  public void SetPosF(TVector3 vF){
	m_vPosF = vF;
    SetPos(m_pBicho.m_DescPos.Posicion, 0.0f);
    m_iRadio = (int)GlobalMembers.DistVector(m_pBicho.m_DescPos.Posicion, m_vPosF);
  }

  public TVector3 GetPosF(){
   	return m_vPosF;
  }
  
	public override void SetEscenario(int iEsc){
	   m_iEscenario = iEsc;
   }

  public int GetEscenario(){
   	return m_iEscenario;
  }
  
  private void BorraVars()
  {
    m_pBicho = null;
    m_iEscenario = -1;
  }
  
  private void LiberaVars()
  {
  }
  
  /// <summary>
  /// The quad is offset ±8 along a unit vector from HallaNormal, so the band is 16 units wide. A
  /// horizontal run gives corners 8 units above and below each end.
  /// </summary>
  private bool GetPoly2dContorno(CTransformacionMundo pTrans, CPolygon2_Static pPolyDest)
  {
	TVector2 Normal = new TVector2();
	MapaDefs.HallaNormal(ref Normal,new TVector2(m_vPosF.x - m_pBicho.m_DescPos.Posicion.x, m_vPosF.y - m_pBicho.m_DescPos.Posicion.y));
	GlobalMembers.NormalizeVector(ref Normal);
	
    pPolyDest.Init(4);
  
    TVector3 v3Aux = new TVector3();
  	v3Aux = m_pBicho.m_DescPos.Posicion;
  	v3Aux.x += Normal.x*8;
  	v3Aux.y += Normal.y*8;
  
   	pPolyDest.SetVertex(0, new TVector2(v3Aux.x, v3Aux.y));
  
  	v3Aux = m_pBicho.m_DescPos.Posicion;
  	v3Aux.x -= Normal.x*8;
  	v3Aux.y -= Normal.y*8;
  
   	pPolyDest.SetVertex(1, new TVector2(v3Aux.x, v3Aux.y));
  	
   	v3Aux = m_vPosF;
  	v3Aux.x -= Normal.x*8;
  	v3Aux.y -= Normal.y*8;
  
   	pPolyDest.SetVertex(2, new TVector2(v3Aux.x, v3Aux.y));
  
   	v3Aux = m_vPosF;
  	v3Aux.x += Normal.x*8;
  	v3Aux.y += Normal.y*8;
  
   	pPolyDest.SetVertex(3, new TVector2(v3Aux.x, v3Aux.y));
  	
      // The near corners are lifted 20 above the object's z and the far corners take m_vPosF.z.
      // Each corner is then replaced by its map projection.
      for(uint i=0; i<pPolyDest.GetNVertices(); i++)
       {
         TVector2 vPunto = new TVector2();
         if(i<2)
         {
           v3Aux.x = pPolyDest.GetVertex(i).x;
           v3Aux.y = pPolyDest.GetVertex(i).y;
           v3Aux.z = m_pBicho.m_DescPos.Posicion.z + 20;
         }
         else
         {
           v3Aux.x = pPolyDest.GetVertex(i).x; 
           v3Aux.y = pPolyDest.GetVertex(i).y; 
           v3Aux.z = m_vPosF.z;
         }
         PuntoDelanteNearPlane(pTrans,v3Aux,ref vPunto);
         pPolyDest.SetVertex(i, vPunto);
       }
    
    return true;
  }

  /// <summary>
  /// On read, the zone is cleared first. The object, end and scenario are exchanged after the base
  /// part, and only while the base reports the zone valid.
  /// </summary>
  public override int Serialise(ISavRW _pRW)
  {
    if (_pRW.IsReading())
    {
      BorraVars();
    }

    // Serializar la parte de clase base
    base.Serialise(_pRW);

    if (IsOk())
    {
      m_pBicho = _pRW.savPtr(m_pBicho);
      m_vPosF = _pRW.savType(m_vPosF);
      m_iEscenario = _pRW.savType(m_iEscenario);
    }

    return 0;
  }
  public override void GenerateOutline(ZoneOutlineInstance anOutline)
  {
    Debug.LogError("OUTLINE NOT IMPLEMENTED");
    base.GenerateOutline(anOutline);
  }

}
