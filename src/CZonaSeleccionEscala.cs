/*
 * Provides a selectable zone for a ladder object. Init reads the half-width from a config block,
 * and LigaEscala then binds a ladder and takes its height, facing angle and radius from the
 * ladder's info. Hit tests, the outline trace and the pick-up test use a projected quad when the
 * ladder is deployed or cannot be deployed. Otherwise they fall back to a fixed-size screen
 * rectangle built by GetRect. GetPoly2dMapa picks one of three quad shapes from how the wall
 * normal faces the camera. Each test fills the shared static polygon and then calls End on it so
 * the next caller can Init it again.
 */
using Unity.Mathematics;
using UnityEngine;

public class CZonaSeleccionEscala : CZonaSeleccion
{
  /// <summary>
  /// Sideways offset of each vertical edge of the quad from m_Pos, read from SEMI_ANCHURA in Init.
  /// </summary>
  private float m_fSemiAnchura = 0;
  /// <summary>
  /// Height of the quad in world z. It is only set by LigaEscala when the ladder is raised, so it
  /// can stay 0.
  /// </summary>
  public float m_fAltura = 0;
  /// <summary>
  /// When true, GetPoly2dMapa always uses a front-facing quad and EstaPorDetras always returns
  /// false, whatever the camera angle.
  /// </summary>
  private bool m_bIgualCuandoInvertida = false;
  /// <summary>
  /// Facing of the ladder. Quad edges are placed at this angle minus and plus 90 degrees from
  /// m_Pos.
  /// </summary>
  private TAngulo m_Angulo = new TAngulo();
  /// <summary>
  /// Linked ladder. The hit tests check it for null first, but GetPoly2dMapa and EstaPorDetras read
  /// it directly and rely on that check.
  /// </summary>
  private CBicho m_pEscala = null;
  /// <summary>
  /// Box sizes used only by GetRect. LigaEscala fixes them at 10 and 12 for every accepted ladder
  /// type.
  /// </summary>
  private float m_fAltura_ModoNoDesplegada;
  private float m_fRadio_ModoNoDesplegada;
  /// <summary>
  /// Offset subtracted from the top vertices of the front quad only.
  /// </summary>
  private TVector2 m_v2Profundidad;

  public CZonaSeleccionEscala()
  {
  }

  /// <summary>
  /// Returns 0 on success and 1 when SEMI_ANCHURA is missing; on failure the base Init is never
  /// run. IGUAL_CUANDO_INVERTIDA is optional and defaults to false.
  /// </summary>
  public override int Init(CMsb pMsb)
  {
    int iRes = 0;
    // End runs before BorraVars so that calling Init again starts from a fully reset state.
    End();
    BorraVars();


    if (iRes == 0)
    {
      CMsb pSemiAnchura = pMsb.FindKey("SEMI_ANCHURA");
      if (pSemiAnchura != null)
        m_fSemiAnchura = pSemiAnchura.GetFloat();
      else
        m_fSemiAnchura = 0;
      if (pSemiAnchura == null)
        iRes = 1;
    }

    if (iRes == 0)
    {
      CMsb pIgual = pMsb.FindKey("IGUAL_CUANDO_INVERTIDA");
      if (pIgual != null)
        m_bIgualCuandoInvertida = pIgual.GetBool();
      else
        m_bIgualCuandoInvertida = false;
    }

    TVector3 v3PuntoAlto = new TVector3();
    pMsb.FindKeyedVector3("PUNTOALTO", ref v3PuntoAlto, TVector3.Zero);


    if (iRes == 0)
      iRes = Init(CalcularRadio());

    return (iRes);
  }
  public override void End()
  {
    // Only an initialised zone passes End on to the base.
    if (IsOk())
    {
      base.End();
    }
  }
  public override int GetTipoZonaSeleccion()
  {
    // Type code for this zone kind; CZonaSeleccionLinea returns 10.
    return 11;
  }

  /// <summary>
  /// Returns 0 on success and 1 otherwise. A null object or a non-ladder type stores nothing. For a
  /// raised ladder whose top is not above its bottom and that was not deployed from a window, the
  /// result stays 1, although the reference, angle and radius are still set. A deployable ladder
  /// that is not deployed succeeds and keeps its angle from the object but leaves the height
  /// unchanged.
  /// </summary>
  public int LigaEscala(CBicho pEscala)
  {
    int iRes = 1;
    TVector2 v2Helpp = new TVector2();

    if (pEscala != null)
    {
      if ((pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA) || (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_ENROLLABLE) || (pEscala.GetTipoBicho() == TipoBicho.TPB_ESCALA_SABANA))
      {
        m_pEscala = pEscala;


        TInfoEscala info = (TInfoEscala)pEscala.GetInfoEspecial();

        // These are set before the branch, so the rectangle fallback always has a size once a
        // ladder is bound.
        m_fAltura_ModoNoDesplegada = 10;
        m_fRadio_ModoNoDesplegada = 12;

        if (info.EsDesplegable() == false || info.EstaDesplegada())
        {
          // The height is taken only when the ladder really rises, either from a window or with
          // its top point higher than its bottom point.
          if (info.EstaDesplegadaDesdeVentana() || info.GetPuntoAlto().z > info.GetPuntoBajo().z)
          {
            m_fAltura = info.GetAltura();
            iRes = 0;
          }

          if (!info.EstaDesplegadaDesdeVentana())
          {

            // The angle comes from the normal of the wall the ladder hangs on. In the window case
            // it comes from the object's own angle.
            info.GetParedBajada().CalcNormal(ref v2Helpp);
            m_Angulo.SetFromVector(v2Helpp.x, v2Helpp.y);
          }
          else
          {
            m_Angulo.Set(pEscala.GetAngulo());
          }

          // Recomputed with the real height. For example, half-width 6 and height 16 give the
          // length of (6, 8), which is 10.
          m_iRadio = CalcularRadio();
        }
        else
        {
          m_Angulo.Set(m_pEscala.GetAngulo());
          iRes = 0;
        }
      }
    }

    return (iRes);
  }
  public float GetSemiAnchura()
  {
    return m_fSemiAnchura;
  }
  public float GetAltura()
  {
    return m_fAltura;
  }
  public TAngulo GetAng()
  {
    return m_Angulo;
  }
  
  /// <summary>
  /// Point test. With no ladder it returns false. A raised ladder that is not in bed is tested
  /// against its projected quad; otherwise the point is tested against the GetRect rectangle in map
  /// pixels.
  /// </summary>
  protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto, TVectorI2 PosMapaSel)
  {
   
    
    bool Retorno = false;
    TVector2 v2Helppoint = new TVector2();

    TInfoEscala pInfo = m_pEscala!=null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;
    if (pInfo!=null)
    {
      if ((pInfo.EsDesplegable()==false || pInfo.EstaDesplegada()) && pInfo.EstaEnCama()==false)
      {
        GetPoly2dMapa(pTrans, s_Poly_Temp1);
        v2Helppoint.x =_PosMapaPunto.x;
        v2Helppoint.y =_PosMapaPunto.y;

        Retorno = s_Poly_Temp1.IsInside(v2Helppoint);   
        // Releases the shared static polygon so later tests can Init it again.
        s_Poly_Temp1.End();

      }
      else
      { 
        TRect R = GetRect(pTrans);
        Retorno = GlobalMembers.RectContains(R, _PosMapaPunto.x, _PosMapaPunto.y);
        
      }
    }

    return (Retorno);
  }
  /// <summary>
  /// Rectangle version of the point test, with the same choice between quad and GetRect rectangle,
  /// and false when no ladder is linked.
  /// </summary>
  protected override bool ContieneAlPunto(CTransformacionMundo pTrans, TRect RectSeleccion, TVectorI2 PosMapaSel)
  {

    TInfoEscala pInfo = m_pEscala!=null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;
    
    if (pInfo!=null)
    {
      bool Retorno = false;
      if ((pInfo.EsDesplegable()==false || pInfo.EstaDesplegada()) && pInfo.EstaEnCama()==false)
      {
        // If GetPoly2dMapa fails, the && skips the intersection test and the result is false. End
        // still runs afterwards.
        Retorno =GetPoly2dMapa(pTrans, s_Poly_Temp1) && Intersecciones.IntersecaBoxPoly(RectSeleccion, s_Poly_Temp1);   
        s_Poly_Temp1.End();
      }
      else
      { 
        TRect R = GetRect(pTrans);
        Retorno = GlobalMembers.Intersect(R, RectSeleccion);
      }
      return Retorno;
    }

    return false;
  }

  
  /// <summary>
  /// Returns true only when the point lies inside the projected quad, the quad is not facing away
  /// (unless the ladder is in bed), and the point falls in the lower band whose limit is computed
  /// below. A ladder that is not deployed is never picked up here.
  /// </summary>
  public override bool EsPuntoParaRecogerEscala(CTransformacionMundo pTrans, TVectorI2 _PosMapaPunto)
  {
    bool Retorno = false;
    TVector2 v2Help = new TVector2();

    TInfoEscala pInfo = m_pEscala!=null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;
    TVector2 PuntoAux;
    // Seeded at opposite extremes so the first vertex sets both bounds.
    float VerticeMinY = float.MaxValue;
    float VerticeMaxY = float.MinValue;

    if (pInfo!=null)
    {
      if (pInfo.EsDesplegable()==false || pInfo.EstaDesplegada())
      {
        GetPoly2dMapa(pTrans, s_Poly_Temp1);
        v2Help.x =_PosMapaPunto.x;
        v2Help.y =_PosMapaPunto.y;

        if (s_Poly_Temp1.IsInside(v2Help))
        {
          // El punto está dentro de la zona 2d de la escala
          // Ahora hay dos posibilidades para seleccionarla
          //  - que la escala esté abajo y el punto sea en la mitad inferior de la zona de seleccion
          //  - que la escala esté arriba del todo y sea una escalera de riesgo por tanto tengamos que seleccionarla en cualquier punto de la zona seleccionable

          if (pInfo.EstaEnCama()==false && EstaPorDetras(pTrans, s_Poly_Temp1))
            Retorno = false;
          else
          {
            // calcular verticeminy y vertice max y
            for(uint i=0; i<s_Poly_Temp1.GetNVertices(); i++)
            {
              // Scans every vertex of the screen quad to find its vertical extent in map y.
              PuntoAux = s_Poly_Temp1.GetVertex(i);
              if (PuntoAux.y>VerticeMaxY)
                VerticeMaxY=PuntoAux.y;

              if (PuntoAux.y<VerticeMinY)
                VerticeMinY=PuntoAux.y;
            }

            float FrontierBichoY;
              // Only the lowest 25 screen units of a tall ladder count as the pick-up area; a
              // shorter one uses its lower half. E.g. y from 100 to 200 gives a limit of 175; from
              // 100 to 120 gives 110.
              if ((VerticeMaxY-VerticeMinY) > 25)
              FrontierBichoY = VerticeMaxY-25;
              else FrontierBichoY = (VerticeMinY+VerticeMaxY)*0.5f;

            // This takes larger y as the lower part of the zone, since map y grows
            // downward.
            if (v2Help.y >= FrontierBichoY)
              Retorno = true;
            else
              Retorno = false;
              
          }

        }

        // Runs whether or not the point was inside, so the shared polygon is always released.
        s_Poly_Temp1.End();
      }
    }

    
    return (Retorno);

  
  }

  /// <summary>
  /// Fills pPoly with the zone outline in map coordinates. With no ladder, pPoly is left untouched
  /// and the result is still true.
  /// </summary>
  public override bool GetTraza(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
  {
    bool bRes = true;

    TInfoEscala pInfo = m_pEscala!=null ? (TInfoEscala)m_pEscala.GetInfoEspecial() : null;
    TRect newrect = new TRect();
    TVector2 v2A;

    if (pInfo!=null)
    {
      if (pInfo.EsDesplegable()==false || pInfo.EstaDesplegada())
      {
        bRes = GetPoly2dMapa(pTrans, pPoly);
      }
      else
      {
        //Traza rectangular
        pPoly.Init(4);
        newrect = GetRect(pTrans);
        
        // Corners go (x,y), (x+w,y), (x+w,y+h), (x,y+h), tracing the rectangle's perimeter.
        v2A = new TVector2(newrect.x, newrect.y);
        pPoly.SetVertex(0, v2A);
        v2A = new TVector2(newrect.x + newrect.w, newrect.y);
        pPoly.SetVertex(1, v2A);
        v2A = new TVector2(newrect.x + newrect.w, newrect.y + newrect.h);
        pPoly.SetVertex(2, v2A);
        v2A = new TVector2(newrect.x, newrect.y + newrect.h);
        pPoly.SetVertex(3, v2A);
    
      }
    }

    return bRes;
  }
  
  /// <summary>
  /// Only stored here; it takes effect the next time GetPoly2dMapaDeFrente runs.
  /// </summary>
  public override void SetProfundidad(TVector2 v2Profundidad)
  {
    m_v2Profundidad = v2Profundidad;
  }

  /// <summary>
  /// Matches the four entries written by RellenaListaPuntosOcluiblesPorSectores.
  /// </summary>
  protected uint GetCantPuntosOcluiblesPorSectores()
  {
    return 4;
  }
  /// <summary>
  /// pTabla must hold at least four entries. It receives the world corners from GetPoly3dMundo:
  /// bottom and top of one side, then bottom and top of the other.
  /// </summary>
  protected override void RellenaListaPuntosOcluiblesPorSectores(TVector3[] pTabla, CTransformacionMundo pTrans)
  {

    //no tiene sentido radio porque es rectangular
    GetPoly3dMundo(s_Poly_3_Temp);

    for (int i = 0; i < 4; i++)
    {
      pTabla[i].x = s_Poly_3_Temp.GetVertex((uint)i).x;
      pTabla[i].y = s_Poly_3_Temp.GetVertex((uint)i).y;
      pTabla[i].z = s_Poly_3_Temp.GetVertex((uint)i).z;
    }
    s_Poly_3_Temp.End();
   
  }
  /// <summary>
  /// Builds a box facing the camera. Two columns sit at ±m_fRadio_ModoNoDesplegada along the view
  /// rotation, spanning z from Pos.z-12 to Pos.z+12+10, which is 34 units high with the fixed
  /// sizes. The box is then projected to the map. The origin is the floor of projected vertex 3 and
  /// the far corner is the ceiling of vertex 0, so w and h are positive only when vertex 0 lands
  /// right of and below vertex 3.
  /// </summary>
  private TRect GetRect(CTransformacionMundo pTrans)
  {
    TRect r = new TRect();  
    TVector2[] v2Polypoints = new TVector2[4];
    TVector3[] v3PolyPoints = new TVector3[4];

    v3PolyPoints[0].x = m_Pos.x + pTrans.GetCosGiro()*m_fRadio_ModoNoDesplegada;
    v3PolyPoints[0].y = m_Pos.y + pTrans.GetSinGiro()*m_fRadio_ModoNoDesplegada;
    v3PolyPoints[0].z = m_Pos.z-m_fRadio_ModoNoDesplegada;

    v3PolyPoints[1].x = m_Pos.x + pTrans.GetCosGiro()*m_fRadio_ModoNoDesplegada;
    v3PolyPoints[1].y = m_Pos.y + pTrans.GetSinGiro()*m_fRadio_ModoNoDesplegada;
    v3PolyPoints[1].z = m_Pos.z+m_fRadio_ModoNoDesplegada+m_fAltura_ModoNoDesplegada;

    v3PolyPoints[2].x = m_Pos.x + (-pTrans.GetCosGiro())*m_fRadio_ModoNoDesplegada;
    v3PolyPoints[2].y = m_Pos.y + (-pTrans.GetSinGiro())*m_fRadio_ModoNoDesplegada;
    v3PolyPoints[2].z = m_Pos.z-m_fRadio_ModoNoDesplegada;

    v3PolyPoints[3].x = m_Pos.x + (-pTrans.GetCosGiro())*m_fRadio_ModoNoDesplegada;
    v3PolyPoints[3].y = m_Pos.y + (-pTrans.GetSinGiro())*m_fRadio_ModoNoDesplegada;
    v3PolyPoints[3].z = m_Pos.z+m_fRadio_ModoNoDesplegada+m_fAltura_ModoNoDesplegada;
      
    for(byte j=0; j<4; j++)
      pTrans.MundoAMapa(ref v2Polypoints[j], v3PolyPoints[j]);
   
    r.x = (int)math.floor(v2Polypoints[3].x);
    r.y = (int)math.floor(v2Polypoints[3].y);
    r.w = (int)math.ceil(v2Polypoints[0].x)-r.x;
    r.h = (int)math.ceil(v2Polypoints[0].y)-r.y;
  
    return r;
  }
  /// <summary>
  /// On read, the zone is cleared first so fields absent from the stream stay at their reset
  /// values. Fields after the base part are exchanged only when the base reports the zone valid,
  /// and always in this order, so reading and writing must match. The method always returns 0.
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
      m_fSemiAnchura = _pRW.savType(m_fSemiAnchura);
      m_fAltura = _pRW.savType(m_fAltura);
      m_bIgualCuandoInvertida = _pRW.savType(m_bIgualCuandoInvertida);
      m_Angulo = _pRW.savType(m_Angulo);
            
      // The ladder is exchanged as a reference through savPtr, not as a copy of its value.
      m_pEscala = _pRW.savPtr(m_pEscala);
      
      m_fAltura_ModoNoDesplegada = _pRW.savType(m_fAltura_ModoNoDesplegada);
      m_fRadio_ModoNoDesplegada = _pRW.savType(m_fRadio_ModoNoDesplegada);
      m_v2Profundidad = _pRW.savType(m_v2Profundidad);
    }

    return 0;
  }

  /// <summary>
  /// Resets every field to its empty value, including the box sizes that LigaEscala later sets to
  /// 10 and 12.
  /// </summary>
  private void BorraVars()
  {
    m_fAltura = 0;
    m_fSemiAnchura = 0;
    m_pEscala = null;
    m_bIgualCuandoInvertida = false;
    m_Angulo.SetZero();
    m_fAltura_ModoNoDesplegada = 0;
    m_fRadio_ModoNoDesplegada = 0;
    m_v2Profundidad.x =0;
    m_v2Profundidad.y =0;
  }

  private void LiberaVars()
  {
  }

  /// <summary>
  /// Distance from the zone centre to a corner, truncated to int. Half-width 6 and height 16 give
  /// |(6, 8)| = 10.
  /// </summary>
  private int CalcularRadio()
  {
    return (int)GlobalMembers.ModVector(new TVector2(m_fSemiAnchura, m_fAltura * 0.5f));
  }

  /// <summary>
  /// Raises the selection position to mid-height of the quad.
  /// </summary>
  protected override float GetDespZPosSel()
  {
    return (m_fAltura*0.5f);
  }
  /// <summary>
  /// Expects m_pEscala to be set. The facing normal comes from the wall, or from the negated object
  /// angle for a window ladder. It is rotated into view space, and its y sign picks the shape:
  /// front, front for an automatic ladder that is not deployed, or back.
  /// </summary>
  private bool GetPoly2dMapa(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
  {
    TVector2 v2Normal = new TVector2();
    TVector2 v2ScreenNormal = new TVector2();
    bool esta_detras, bRes=false;

    TInfoEscala pInfo = (TInfoEscala)m_pEscala.GetInfoEspecial();
    if (!pInfo.EstaDesplegadaDesdeVentana())
    {
      pInfo.GetParedBajada().CalcNormal(ref v2Normal);
    }
    else
    {
      v2Normal.x = -m_pEscala.GetAngulo().Cos();
      v2Normal.y = -m_pEscala.GetAngulo().Sin();
    }


    pTrans.GirarEnMundo(ref v2ScreenNormal, v2Normal);
    // A positive view-space y, or the forcing flag, selects a front-facing shape.
    esta_detras = (v2ScreenNormal.y > 0 || m_bIgualCuandoInvertida);

    if (esta_detras && (!pInfo.EsAutomatica() || pInfo.EstaDesplegada()))
      bRes = GetPoly2dMapaDeFrente(pTrans, pPoly);
    else if (esta_detras && pInfo.EsAutomatica() && !pInfo.EstaDesplegada()) bRes = GetPoly2dMapaDeFrenteAutomatica(pTrans, pPoly);
    else bRes = GetPoly2dMapaDetras(pTrans, pPoly);

    return bRes;
    
  }

  /// <summary>
  /// Vertical quad at m_Pos spanning ±m_fSemiAnchura perpendicular to m_Angulo, with height
  /// m_fAltura. The top edge is shifted back by m_v2Profundidad. Vertices 0-1-2-3 run bottom, top,
  /// top, bottom around the edge, and each is projected through PuntoDelanteNearPlane.
  /// </summary>
  private bool GetPoly2dMapaDeFrente(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
  {
    pPoly.Init(4);
    TVector3[] v2Polypoints = new TVector3[4];

    TVector2 vMapa = new TVector2();
    TAngulo tAngulo = new TAngulo();

    // Angle minus 90 gives one side edge; the later plus 90 gives the other.
    tAngulo.SetResta(m_Angulo, TAngulo.c_90_Ang);
    float sin, cos;
    tAngulo.SinCos(out sin, out cos);

    v2Polypoints[0].x = cos * m_fSemiAnchura + m_Pos.x;
    v2Polypoints[0].y = sin * m_fSemiAnchura + m_Pos.y;
    v2Polypoints[0].z = m_Pos.z;

    v2Polypoints[1].x = cos * m_fSemiAnchura + m_Pos.x - m_v2Profundidad.x;
    v2Polypoints[1].y = sin * m_fSemiAnchura + m_Pos.y - m_v2Profundidad.y;
    v2Polypoints[1].z = v2Polypoints[0].z + m_fAltura;


    tAngulo.SetSuma(m_Angulo, TAngulo.c_90_Ang);
    tAngulo.SinCos(out sin, out cos);


    v2Polypoints[3].x = cos * m_fSemiAnchura + m_Pos.x;
    v2Polypoints[3].y = sin * m_fSemiAnchura + m_Pos.y;
    v2Polypoints[3].z = v2Polypoints[0].z;

    v2Polypoints[2].x = cos * m_fSemiAnchura + m_Pos.x - m_v2Profundidad.x;
    v2Polypoints[2].y = sin * m_fSemiAnchura + m_Pos.y - m_v2Profundidad.y;
    v2Polypoints[2].z = v2Polypoints[1].z;


    for (uint j = 0; j < 4; j++)
    {
      PuntoDelanteNearPlane(pTrans, v2Polypoints[j], ref vMapa);
      pPoly.SetVertex(j, vMapa);
    }

    return true;

  }
  /// <summary>
  /// Automatic ladder that is not deployed. This quad starts at the ladder top (Pos.z + m_fAltura)
  /// and rises 55 more units. It is 1.45 times wider, so a half-width of 10 spans 14.5 to each
  /// side, and it has no depth offset.
  /// </summary>
  private bool GetPoly2dMapaDeFrenteAutomatica(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
  {
    pPoly.Init(4);
    TVector3[] v2Polypoints = new TVector3[4];
    TVector2 vMapa = new TVector2();
    TAngulo tAngulo = new TAngulo();

    tAngulo.SetResta(m_Angulo, TAngulo.c_90_Ang);
    float sin, cos;
    tAngulo.SinCos(out sin, out cos);

    v2Polypoints[0].x = cos * m_fSemiAnchura * 1.45f + m_Pos.x;
    v2Polypoints[0].y = sin * m_fSemiAnchura * 1.45f + m_Pos.y;
    v2Polypoints[0].z = m_Pos.z + m_fAltura;

    v2Polypoints[1].x = v2Polypoints[0].x;
    v2Polypoints[1].y = v2Polypoints[0].y;
    v2Polypoints[1].z = v2Polypoints[0].z + 55;

    tAngulo.SetSuma(m_Angulo, TAngulo.c_90_Ang);
    tAngulo.SinCos(out sin, out cos);


    v2Polypoints[3].x = cos * m_fSemiAnchura * 1.45f + m_Pos.x;
    v2Polypoints[3].y = sin * m_fSemiAnchura * 1.45f + m_Pos.y;
    v2Polypoints[3].z = v2Polypoints[0].z;

    v2Polypoints[2].x = v2Polypoints[3].x;
    v2Polypoints[2].y = v2Polypoints[3].y;
    v2Polypoints[2].z = v2Polypoints[1].z;


    for (uint j = 0; j < 4; j++)
    {
      PuntoDelanteNearPlane(pTrans, v2Polypoints[j], ref vMapa);
      pPoly.SetVertex(j,vMapa);
    }

    return true;

  }
  /// <summary>
  /// desp_x and desp_y are half of 20 units along m_Angulo; angle 0 gives (10, 0). One edge is
  /// built around SubVector's result and the opposite edge around AddVector's, each spread
  /// ±m_fSemiAnchura sideways.
  /// </summary>
  private bool GetPoly2dMapaDetras(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
  {
    pPoly.Init(4);
    TVector3[] v2Polypoints = new TVector3[4];
    TVector2 vMapa = new TVector2();
    TAngulo tAngulo = new TAngulo();
    float rio_de_ayuda, rio_de_ayuda1, desp_x, desp_y;
    TVector3 v3Helppoint = new TVector3();
    float sin, cos;

    m_Angulo.SinCos(out sin, out cos);
    desp_x = cos * 20 * 0.5f;
    desp_y = sin * 20 * 0.5f;

    GlobalMembers.SubVector(ref v3Helppoint, m_Pos, new TVector3(desp_x, desp_y, -m_fAltura));

    tAngulo.SetResta(m_Angulo, TAngulo.c_90_Ang);
    tAngulo.SinCos(out sin, out cos);

    rio_de_ayuda1 = cos * m_fSemiAnchura;
    rio_de_ayuda = sin * m_fSemiAnchura;

    v2Polypoints[0].x = rio_de_ayuda1 + v3Helppoint.x;
    v2Polypoints[0].y = rio_de_ayuda + v3Helppoint.y;
    v2Polypoints[0].z = v3Helppoint.z;

    v2Polypoints[3].x = v3Helppoint.x - rio_de_ayuda1;
    v2Polypoints[3].y = v3Helppoint.y - rio_de_ayuda;
    v2Polypoints[3].z = v3Helppoint.z;

    GlobalMembers.AddVector(ref v3Helppoint, m_Pos, new TVector3(desp_x, desp_y, m_fAltura));

    v2Polypoints[1].x = rio_de_ayuda1 + v3Helppoint.x;
    v2Polypoints[1].y = rio_de_ayuda + v3Helppoint.y;
    v2Polypoints[1].z = v3Helppoint.z;

    v2Polypoints[2].x = v3Helppoint.x - rio_de_ayuda1;
    v2Polypoints[2].y = v3Helppoint.y - rio_de_ayuda;
    v2Polypoints[2].z = v3Helppoint.z;

    for (uint j = 0; j < 4; j++)
    {
      PuntoDelanteNearPlane(pTrans, v2Polypoints[j], ref vMapa);
      pPoly.SetVertex(j, vMapa);
    }

    return true;
  }

  /// <summary>
  /// Unprojected world quad with no depth offset. Vertices 0 and 1 are bottom and top on one side,
  /// 2 and 3 bottom and top on the other.
  /// </summary>
  private void GetPoly3dMundo(CPolygon3_Static pPoly)
  {
    pPoly.Init(4);

    float sin, cos;
    TAngulo tAngulo = new TAngulo();
    tAngulo.SetResta(m_Angulo, TAngulo.c_90_Ang);
    tAngulo.SinCos(out sin, out cos);


    pPoly.SetVertex(0, new TVector3(m_Pos.x + cos * m_fSemiAnchura, m_Pos.y + sin * m_fSemiAnchura, (m_Pos.z)));
    pPoly.SetVertex(1, new TVector3(m_Pos.x + cos * m_fSemiAnchura, m_Pos.y + sin * m_fSemiAnchura, (m_Pos.z) + m_fAltura));

    tAngulo.SetSuma(m_Angulo, TAngulo.c_90_Ang);
    tAngulo.SinCos(out sin, out cos);

    pPoly.SetVertex(2, new TVector3(m_Pos.x + cos * m_fSemiAnchura, m_Pos.y + sin * m_fSemiAnchura, (m_Pos.z)));
    pPoly.SetVertex(3, new TVector3(m_Pos.x + cos * m_fSemiAnchura, m_Pos.y + sin * m_fSemiAnchura, (m_Pos.z) + m_fAltura));
  }
  /// <summary>
  /// Uses the same normal and flag test as GetPoly2dMapa and returns its negation. It is true only
  /// when the view-space normal y is at most 0 and IGUAL_CUANDO_INVERTIDA is off.
  /// </summary>
  private bool EstaPorDetras(CTransformacionMundo pTrans, CPolygon2_Static pPoly)
  {
    TVector2 v2Normal = new TVector2();
    TVector2 v2ScreenNormal = new TVector2();
    bool esta_detras;

    TInfoEscala pInfo = (TInfoEscala)m_pEscala.GetInfoEspecial();
    if (!pInfo.EstaDesplegadaDesdeVentana())
    {
      pInfo.GetParedBajada().CalcNormal(ref v2Normal);
    }
    else
    {
      v2Normal.x = -m_pEscala.GetAngulo().Cos();
      v2Normal.y = -m_pEscala.GetAngulo().Sin();
    }


    pTrans.GirarEnMundo(ref v2ScreenNormal, v2Normal);
    esta_detras = (v2ScreenNormal.y > 0 || m_bIgualCuandoInvertida);

    return (!esta_detras);
  }
  /// <summary>
  /// Builds the quad corners relative to m_Pos and swaps y and z for the engine's vertical axis.
  /// The corners are scaled by world times outline scale, but the centre by world scale alone.
  /// </summary>
  public override void GenerateOutline(ZoneOutlineInstance anOutline)
  {
    TVector3[] v3PolyPoints = new TVector3[4];
    TAngulo tAngulo = new TAngulo();
    tAngulo.SetResta(m_Angulo, TAngulo.c_90_Ang);
    float sin,cos;
    tAngulo.SinCos(out sin, out cos);

    v3PolyPoints[0].x = cos * m_fSemiAnchura;
    v3PolyPoints[0].y = sin * m_fSemiAnchura;
    v3PolyPoints[0].z = 0;

    v3PolyPoints[1].x = cos * m_fSemiAnchura;
    v3PolyPoints[1].y = sin * m_fSemiAnchura;
    v3PolyPoints[1].z = m_fAltura;
        
    tAngulo.SetSuma(m_Angulo, TAngulo.c_90_Ang);
    tAngulo.SinCos(out sin, out cos);


    v3PolyPoints[3].x = cos * m_fSemiAnchura;
    v3PolyPoints[3].y = sin * m_fSemiAnchura;
    v3PolyPoints[3].z = 0;

    v3PolyPoints[2].x = cos * m_fSemiAnchura;
    v3PolyPoints[2].y = sin * m_fSemiAnchura;
    v3PolyPoints[2].z = m_fAltura;

    float worldscale = OriginalGame.Instance().m_worldScale;
    float outlinescale = OriginalGame.Instance().m_outlineScale;
    Vector3[] v3Unity = new Vector3[4];
    for (int i = 0; i < 4; i++)
    {
      // en unity y es vertical
      v3Unity[i].Set(v3PolyPoints[i].x, v3PolyPoints[i].z, v3PolyPoints[i].y);
      // Only the corner offsets get the outline scale, so the outline grows around the centre
      // without moving it.
      v3Unity[i] *= (worldscale * outlinescale);
    }
            
    // Centro del poligono
    Vector3 v3Center = new Vector3(m_Pos.x, m_Pos.z, m_Pos.y) * worldscale;
    anOutline.Init(v3Center,v3Unity,0.75f);
  }
}
