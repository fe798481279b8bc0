/*
 * Works out 2D geometry on the horizontal plane for the obelisco, a wedge-shaped region behind a
 * position and angle, and computes reachable access points beside fences and facades. The region
 * is described by six vectors that EI_PrecalculaDatosObelisco fills; every inside or segment test
 * takes those same six vectors by ref and only reads them, so they must be precalculated first
 * with the matching position and angle. EI_CalculaPuntoAccesoFachada calls
 * EI_CalculaPuntoAccesoValla for each fence on a roof, and that method places each side's point
 * with SeparaAccesoValla. The results go into TVallaInteresante and TFachadaInteresante, which
 * save and load through ISavRW alongside CEncuesta and CEnte, whose Serialise methods write a
 * validity flag before the rest of their state.
 */
using Unity.Mathematics;
/// <summary>
/// Holds only static methods and no fields, so each result depends only on the arguments and on the
/// map, sector and facade objects the methods query.
/// </summary>
public class ElementosInteresantes {

  /// <summary>
  /// Fills the six region vectors from a position and angle, reading only x and y of pPos. The side
  /// normals use the angle plus and minus one offset, and the back normals use a wider offset. Each
  /// normal is built as (-first, second) from the two values SinCos returns.
  /// </summary>
  public static void EI_PrecalculaDatosObelisco(
            TVector3 pPos, TAngulo aAngulo,
            ref TVector2 pLadoIz,
            ref TVector2 pLadoDer,
            ref TVector2 pLadoIzCulo,
            ref TVector2 pLadoDerCulo,
            ref TVector2 pEsquIz,
            ref TVector2 pEsquDer)
  {
      TAngulo aAux = new TAngulo(), aAngAux = new TAngulo();

      // The side offset is the 40-degree angle after SetShiftR(1); aAux is added to and subtracted
      // from aAngulo so the left and right sides mirror each other about the heading.
      aAux.Set(TAngulo.MakeAnguloGrados(40));
      aAux.SetShiftR(1);
      aAngAux.SetSuma(aAngulo, aAux);
      float z, z2;
      aAngAux.SinCos(out z, out z2);
      GlobalMembers.SetVector(ref pLadoIz, -z, z2);
      // aAngAux is reused: SetResta overwrites the sum taken before it, so each SinCos must read
      // aAngAux before the next SetSuma or SetResta.
      aAngAux.SetResta(aAngulo, aAux);
      aAngAux.SinCos(out z, out z2);
      GlobalMembers.SetVector(ref pLadoDer, -z, z2);
      // Same mirrored construction for the back edges, using c_120_Ang after SetShiftR(1) as the
      // offset.
      aAux.Set(TAngulo.c_120_Ang);
      aAux.SetShiftR(1);
      aAngAux.SetSuma(aAngulo, aAux);
      aAngAux.SinCos(out z, out z2);
      GlobalMembers.SetVector(ref pLadoIzCulo, -z, z2);
      // The corner is pPos plus (LadoIzCulo.y, -LadoIzCulo.x) scaled by 20, which is perpendicular
      // to LadoIzCulo. So (EsquIz - pPos)·LadoIzCulo = 20*(y*x - x*y) = 0, which puts the corner
      // exactly on the back-left boundary line that EI_EstaBichoDentroObelisto tests.
      pEsquIz.x = (pPos.x + pLadoIzCulo.y * 20);
      pEsquIz.y = (pPos.y - pLadoIzCulo.x * 20);
      aAngAux.SetResta(aAngulo, aAux);
      aAngAux.SinCos(out z, out z2);
      GlobalMembers.SetVector(ref pLadoDerCulo, -z, z2);
      // Mirror of the left corner, lying on the back-right boundary line through pPos.
      pEsquDer.x = (pPos.x + pLadoDerCulo.y * 20);
      pEsquDer.y = (pPos.y - pLadoDerCulo.x * 20);
  }

  /// <summary>
  /// Point-in-region test on x and y only, with z ignored: the point must lie on the allowed side
  /// of four half-planes. The left and right sides are tested through the corners, and both back
  /// edges through the source position. The boundaries count as inside because the tests use &lt;=
  /// and &gt;=.
  /// </summary>
  public static bool EI_EstaBichoDentroObelisto(TVector3 pSrcObelisco, TVector3 pPuntoTest,
            ref TVector2 pLadoIz,
            ref TVector2 pLadoDer,
            ref TVector2 pLadoIzCulo,
            ref TVector2 pLadoDerCulo,
            ref TVector2 pEsquIz,
            ref TVector2 pEsquDer)
  {
      bool bEstaDentro = true;

      // Example with LadoIz = (0,1) and EsquIz = (0,0): a point at (3,-2) gives a dot product of
      // -2 <= 0 and passes, while (3,2) gives 2 and is rejected.
      bEstaDentro = (GlobalMembers.DotProdVector(new TVector2((pPuntoTest.x - pEsquIz.x), (pPuntoTest.y - pEsquIz.y)), pLadoIz) <= 0);
      // Each later test runs only while the earlier ones passed, so a point that fails the left
      // side never reaches the other dot products.
      if (bEstaDentro)
          bEstaDentro = (GlobalMembers.DotProdVector(new TVector2((pPuntoTest.x - pEsquDer.x), (pPuntoTest.y - pEsquDer.y)), pLadoDer) >= 0);
      if (bEstaDentro)
      {
          TVector2 v = new TVector2((pPuntoTest.x - pSrcObelisco.x), (pPuntoTest.y - pSrcObelisco.y));
          // Both back half-planes share the vector from the source, and the point must satisfy
          // both at once.
          bEstaDentro = ((GlobalMembers.DotProdVector(v, pLadoIzCulo) <= 0) && (GlobalMembers.DotProdVector(v, pLadoDerCulo) >= 0));
      }
      return (bEstaDentro);
  }

  /// <summary>
  /// Gets the fence's end points from the TInfoValla returned by GetInfoEspecial and tests that
  /// segment. When there is no such info it returns false without any geometry.
  /// </summary>
  public static bool EI_EstaVallaDentroObelisto(TVector3 pSrcObelisco, CBicho pValla, float fDistMaxima,
            ref TVector2 pLadoIz, ref TVector2 pLadoDer, ref TVector2 pLadoIzCulo,
            ref TVector2 pLadoDerCulo, ref TVector2 pEsquIz, ref TVector2 pEsquDer)
  {
      bool bEstaDentro = false;
      TInfoValla pInfoValla = (TInfoValla)pValla.GetInfoEspecial();

      if (pInfoValla != null)
          bEstaDentro = EI_SegmentoDentroObelisco(pSrcObelisco, pInfoValla.PosIni, pInfoValla.PosFin,
              fDistMaxima, ref pLadoIz, ref pLadoDer, ref pLadoIzCulo, ref pLadoDerCulo, ref pEsquIz, ref pEsquDer);
      return (bEstaDentro);
  }

  /// <summary>
  /// Same test for a facade, using the two base points from GetBaseFachada; a null facade gives
  /// false.
  /// </summary>
  public static bool EI_EstaFachadaDentroObelisto(TVector3 pSrcObelisco, CFachada pFachada, float fDistMaxima,
            ref TVector2 pLadoIz, ref TVector2 pLadoDer, ref TVector2 pLadoIzCulo,
            ref TVector2 pLadoDerCulo, ref TVector2 pEsquIz, ref TVector2 pEsquDer)
  {
      bool bEstaDentro = false;
      TVector3 v3A = new TVector3(), v3B = new TVector3();

      if (pFachada != null)
      {
          pFachada.GetBaseFachada(ref v3A, ref v3B);
          bEstaDentro = EI_SegmentoDentroObelisco(pSrcObelisco, v3A, v3B, fDistMaxima, ref pLadoIz, ref pLadoDer, ref pLadoIzCulo, ref pLadoDerCulo, ref pEsquIz, ref pEsquDer);
      }
      return (bEstaDentro);
  }

  /// <summary>
  /// Picks a spot on the fence nearest the source in x and y and sets it 3 units above the fence's
  /// higher end. From there it steps fDistHorizontal sideways to each permitted side and records
  /// which side faces the destination facade. It writes into pDestVallaInteresante and does nothing
  /// when either the fence info or the destination is null.
  /// </summary>
  public static void EI_CalculaPuntoAccesoValla(TVector3 pSrcPos, TSector pSector, float fDistHorizontal, CBicho pValla, TVallaInteresante pDestVallaInteresante)
  {
      TInfoValla pInfoValla = pValla != null ? (TInfoValla)pValla.GetInfoEspecial() : null;

      if ((pInfoValla != null) && (pDestVallaInteresante != null))
      {
          TVector2 v2Punto = new TVector2(pSrcPos.x, pSrcPos.y);
          float fAlturaBuscada = (math.max(pInfoValla.PosFin.z, pInfoValla.PosIni.z) + 3.0f);
          TVector2 v2Ini = new TVector2(pInfoValla.PosIni.x, pInfoValla.PosIni.y);
          TVector2 v2Fin = new TVector2(pInfoValla.PosFin.x, pInfoValla.PosFin.y);
          TVector2 v2Dx, v2Sv, v2Dir, v2Calc;

          v2Dir = new TVector2();
          // v2Dir is the unit direction from PosIni to PosFin. v2Sv and v2Dx are its two
          // perpendiculars, (dir.y, -dir.x) and (-dir.y, dir.x), pointing to opposite sides of the
          // fence.
          GlobalMembers.SubVector(ref v2Dir, v2Fin, v2Ini);
          GlobalMembers.NormalizeVector(ref v2Dir);
          v2Sv = new TVector2(v2Dir.y, -v2Dir.x);
          v2Dx = new TVector2(-v2Dir.y, v2Dir.x);
          v2Calc = new TVector2();
          UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(v2Punto, v2Ini, v2Fin, ref v2Calc, 0);
          // Dist2Vector gives squared distances, which is why they are compared with 24*24 and
          // 12*12 instead of 24 and 12.
          float fDist2Ini2Fin = GlobalMembers.Dist2Vector(v2Ini, v2Fin);
          float fDist2IniPtoProy = GlobalMembers.Dist2Vector(v2Ini, v2Calc);
          float fDist2FinPtoProy = GlobalMembers.Dist2Vector(v2Fin, v2Calc);
          //hacemos una especie de ajuste del punto proyeccion:
          //si el segmento es pequeño, me vale el punto medio
          if (fDist2Ini2Fin <= (24 * 24))
          {
              GlobalMembers.AddVector(ref v2Calc, v2Ini, v2Fin);
              GlobalMembers.ScaleVector(ref v2Calc, v2Calc, 0.5f);
          }
          //si hay suficiente espacio, no me lo como los extremos
          else if (fDist2IniPtoProy < (12 * 12))
          {
              v2Calc.x = v2Ini.x + v2Dir.x * 12;
              v2Calc.y = v2Ini.y + v2Dir.y * 12;
          }
          else if (fDist2FinPtoProy < (12 * 12))
          {
              v2Calc.x = v2Fin.x - v2Dir.x * 12;
              v2Calc.y = v2Fin.y - v2Dir.y * 12;
          }
          TVector3 v3PtoProyeccion = new TVector3(v2Calc.x, v2Calc.y, fAlturaBuscada);
          // The nearest sector is searched from the fence start toward the adjusted point,
          // starting in the fence's own start sector.
          TSector pSecCercano = pInfoValla.pSectorIni.GetMapa().FindSectorCercano(
              pInfoValla.PosIni, v3PtoProyeccion, pInfoValla.pSectorIni);

          // Each sector is reset to null before its conditional fill, so a side that is not
          // allowed ends with a null sector; its position field keeps whatever it held before.
          pDestVallaInteresante.pSectorDerecho = null;
          // The flag bHaciaIzquierda drives the right-hand result using v2Sv, and bHaciaDerecha
          // drives the left-hand result using v2Dx.
          if (pInfoValla.bHaciaIzquierda)
              SeparaAccesoValla(v3PtoProyeccion, pSecCercano, v2Sv, fDistHorizontal, ref pDestVallaInteresante.v3PosAccesoDerecha, ref pDestVallaInteresante.pSectorDerecho);
          pDestVallaInteresante.pSectorIzquierdo = null;
          if (pInfoValla.bHaciaDerecha)
              SeparaAccesoValla(v3PtoProyeccion, pSecCercano, v2Dx, fDistHorizontal, ref pDestVallaInteresante.v3PosAccesoIzquierda, ref pDestVallaInteresante.pSectorIzquierdo);
          if (pInfoValla.pFachadaDestino == null)
          {
              pDestVallaInteresante.bPuntoDerechoLlevaAFachada = false;
              pDestVallaInteresante.bPuntoIzquierdoLlevaAFachada = false;
          }
          else
          {
              // Sign of the 2D cross product of the fence direction and the facade normal. A
              // negative value marks the left point as leading to the facade; zero or positive
              // marks the right point.
              if (v2Dir.x * pInfoValla.pFachadaDestino.GetVectorNormal().y - pInfoValla.pFachadaDestino.GetVectorNormal().x * v2Dir.y < 0)
              {
                  pDestVallaInteresante.bPuntoDerechoLlevaAFachada = false;
                  pDestVallaInteresante.bPuntoIzquierdoLlevaAFachada = true;
              }
              else
              {
                  pDestVallaInteresante.bPuntoDerechoLlevaAFachada = true;
                  pDestVallaInteresante.bPuntoIzquierdoLlevaAFachada = false;
              }
          }
      }
  }

  /// <summary>
  /// Fills pDestFInteresante with a ground-level access point below the facade and, when the roof
  /// has fences, the closest fence crossing as the upper access. Both are computed from the source
  /// position's projection onto the facade base.
  /// </summary>
  public static void EI_CalculaPuntoAccesoFachada(TVector3 pSrcPos, TSector pSector, float fDistHorizontal, float fDistAVallas,
           CFachada pFachada, TFachadaInteresante pDestFInteresante)
  {
      if ((pFachada != null) && (pDestFInteresante != null))
      {
          TVector2 v2Punto = new TVector2(pSrcPos.x, pSrcPos.y);
          TVector2 v2A = new TVector2();
          TVector2 v2B = new TVector2();
          pFachada.GetBaseFachada(ref v2A, ref v2B);
          TVector2 v2VecNorm = new TVector2();
          GlobalMembers.SubVector(ref v2VecNorm, v2B, v2A);
          GlobalMembers.NormalizeVector(ref v2VecNorm);
          TVector2 v2Calc = new TVector2();
          float fZProy = 0;
          // Unlike the fence version, this projection also returns fZProy, which CalcZSobreBase
          // later turns into the height on the base.
          UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento(v2Punto, v2A, v2B, ref v2Calc, 0, ref fZProy);
          
          float fDist2AB = GlobalMembers.Dist2Vector(v2A, v2B);
          float fDist2APtoProy = GlobalMembers.Dist2Vector(v2A, v2Calc);
          float fDist2BPtoProy = GlobalMembers.Dist2Vector(v2B, v2Calc);
          //hacemos una especie de ajuste del punto proyeccion:
          //si el segmento es pequeño, me vale el punto medio
          if (fDist2AB <= (24 * 24))
          {
              GlobalMembers.AddVector(ref v2Calc, v2A, v2B);
              GlobalMembers.ScaleVector(ref v2Calc, v2Calc, 0.5f);
          }
          //si hay suficiente espacio, no me lo como los extremos
          else if (fDist2APtoProy < (12 * 12))
          {
              v2Calc.x = v2A.x + v2VecNorm.x * 12;
              v2Calc.y = v2A.y + v2VecNorm.y * 12;
          }
          else if (fDist2BPtoProy < (12 * 12))
          {
              v2Calc.x = v2B.x - v2VecNorm.x * 12;
              v2Calc.y = v2B.y - v2VecNorm.y * 12;
          }
          
          // Bit 1 of the facade flags set means no lower access is computed.
          if ((pFachada.GetFlags() & 1u) == 0)
          {
              TVector3 v3A = new TVector3(v2Calc.x, v2Calc.y, pFachada.CalcZSobreBase(fZProy));
              pFachada.CorrigePosBase(v3A, ref pDestFInteresante.v3PosAccesoAbajo, true);
              //a veces el corregir la posicion de la base sale al otro lado de una esquina
              //por lo que trazar el sector de esta manera es la unica salida segura
              CMapa pMapa = Globals.g_pMundo.GetMapaSectoresById((int)pFachada.GetEscenario());
              // Lifting z by one before FindSector3D makes the lookup pick the upper level where
              // two levels overlap at this point.
              pDestFInteresante.v3PosAccesoAbajo.z+=1; //para que me ponga siempre arriba y no abajo (no con punto en el que este un nivel por si acaso)
              pDestFInteresante.pSectorAccesoAbajo =  pMapa.FindSector3D(pDestFInteresante.v3PosAccesoAbajo);
              // Only a found sector sets the height and bHayAccesoPorAbajo; when none is found,
              // both the z and that flag keep their earlier values.
              if (pDestFInteresante.pSectorAccesoAbajo != null)
              {
                  pDestFInteresante.v3PosAccesoAbajo.z = pDestFInteresante.pSectorAccesoAbajo.GetAltura(pDestFInteresante.v3PosAccesoAbajo);
                  pDestFInteresante.bHayAccesoPorAbajo = true;
              }
          }
          else
          {
              pDestFInteresante.bHayAccesoPorAbajo = false;
          }

          if (pFachada.HayElementosEnElTejado())
          {
              // Keeps the fence whose facade-side point is nearest the source, by squared
              // distance. auxVallaInt is reused as scratch on every edge, and only the winner is
              // copied out.
              float fDistMinimaEncontrada = float.MaxValue;
              bool bHayPuntoAccesoValla = false;
              TVallaInteresante auxVallaInt = new TVallaInteresante();
              TVallaInteresante vallaIntEncontrada = new TVallaInteresante();
              // Edges are indexed by point number, so a facade with N points is checked on N
              // edges, and edges with no roof element are skipped.
              for (uint i = 0; i < pFachada.GetNumPuntos(); i++)
              {
                  CFachada.TElementoTejado t=pFachada.CalcElementoSobreFachadaByArista(i);
                  if (t!=null)
                  {
                      switch (t.enmTipoElementoEnTejado)
                      {
                          //punto de subida al tejado por una valla
                          case TTipoElementoEnTejado.ELEMENTO_VALLA:
                              // Fence candidates use fDistAVallas as the sideways step instead of
                              // fDistHorizontal.
                              EI_CalculaPuntoAccesoValla(pSrcPos, pSector, fDistAVallas, (CBicho)t.pElementoDelTejado, auxVallaInt);
                              float fDistCandidato = GlobalMembers.Dist2Vector(auxVallaInt.bPuntoDerechoLlevaAFachada ? auxVallaInt.v3PosAccesoDerecha : auxVallaInt.v3PosAccesoIzquierda, pSrcPos);
                              if (fDistCandidato < fDistMinimaEncontrada)
                              {
                                  fDistMinimaEncontrada = fDistCandidato;
                                  vallaIntEncontrada.CopyFrom(auxVallaInt);
                                  bHayPuntoAccesoValla = true;
                              }
                              break;
                              //puntos de subida al tejado por una escalera
                          case TTipoElementoEnTejado.ELEMENTO_SALIDA:
                              //acceso por arriba desde la fachada 1
                              if ((pSector.m_uIdentificador == 256 + 1173) || (pSector.m_uIdentificador == 256 + 439))
                              {
                                  if (pFachada.GetId() == 96)
                                  {
                                      pDestFInteresante.v3PosAccesoArriba = pSrcPos;
                                      pDestFInteresante.pSectorAccesoArriba = pSector;
                                  }
                              }
                              break;
                      }
                  }
              }
              // bHayAccesoPorArriba depends only on whether a fence was found. When one is, its
              // position and sector overwrite anything the exit case stored above.
              pDestFInteresante.bHayAccesoPorArriba = bHayPuntoAccesoValla;
              if (bHayPuntoAccesoValla)
              {
                  pDestFInteresante.bATravesDeValla=true;
                  pDestFInteresante.v3PosAccesoArriba = (vallaIntEncontrada.bPuntoDerechoLlevaAFachada ? vallaIntEncontrada.v3PosAccesoDerecha : vallaIntEncontrada.v3PosAccesoIzquierda);
                  pDestFInteresante.pSectorAccesoArriba = (vallaIntEncontrada.bPuntoDerechoLlevaAFachada ? vallaIntEncontrada.pSectorDerecho : vallaIntEncontrada.pSectorIzquierdo);
              }
          }
          else
          {
              pDestFInteresante.bHayAccesoPorArriba = false;
          }
      }
  }

  /// <summary>
  /// Decides whether segment s0–s1 reaches into the region within fMaxDist of the source, using x
  /// and y only. It intersects the segment with the region's four boundaries (the two back edges
  /// from the source to the corners, and the two side rays from the corners) and keeps the
  /// intersection nearest the source.
  /// </summary>
  public static bool EI_SegmentoDentroObelisco(TVector3 pSrcObelisco, TVector3 s0, TVector3 s1, float fMaxDist,
            ref TVector2 pLadoIz, ref TVector2 pLadoDer, ref TVector2 pLadoIzCulo, ref TVector2 pLadoDerCulo,
            ref TVector2 pEsquIz, ref TVector2 pEsquDer)
  {
      bool bEstaDentro = false;

      TVector2 v2Inter = new TVector2(), aSrc, aDest;
      // The nearest-hit tracking uses squared distances, so the limit is squared once here. For
      // example, fMaxDist 10 becomes 100, and a hit 8 away gives 64 and counts.
      float fDistMin = float.MaxValue, fCuadradoMaxDist = fMaxDist*fMaxDist;
      TVector2 v0 = new TVector2(s0.x, s0.y), v1 = new TVector2(s1.x, s1.y);
      TVector2 vSrcObelisco = new TVector2(pSrcObelisco.x, pSrcObelisco.y);
      aSrc = new TVector2(pSrcObelisco.x, pSrcObelisco.y);
      bool bIntersecciona = false;
      aDest = pEsquIz;
      // The back edges are finite segments from the source to each corner, which lie on the back
      // boundary lines.
      if (UtilGeometry.GEOM_CalculateSegmentSegmentIntersection(v0, v1, aSrc, aDest, ref v2Inter))
      {
          float fDist = GlobalMembers.Dist2Vector(v2Inter, vSrcObelisco);
          if (fDist < fDistMin)
          {
              fDistMin = fDist;
              bIntersecciona = true;
          }
      }
      aSrc = new TVector2(pSrcObelisco.x, pSrcObelisco.y);
      aDest = pEsquDer;
      if (UtilGeometry.GEOM_CalculateSegmentSegmentIntersection(v0, v1, aSrc, aDest, ref v2Inter))
      {
          float fDist = GlobalMembers.Dist2Vector(v2Inter, vSrcObelisco);
          if (fDist < fDistMin)
          {
              fDistMin = fDist;
              bIntersecciona = true;
          }
      }

      TVector2 v2AuxDir;
      // (LadoIz.y, -LadoIz.x) runs along the left side boundary, which is perpendicular to LadoIz,
      // so the ray from EsquIz follows that side outward indefinitely.
      v2AuxDir = new TVector2(pLadoIz.y, -pLadoIz.x);
      if (UtilGeometry.GEOM_CalculateSegmentSemilineIntersection(v0, v1, pEsquIz, v2AuxDir, ref v2Inter))
      {
          float fDist = GlobalMembers.Dist2Vector(v2Inter, vSrcObelisco);
          if (fDist < fDistMin)
          {
              fDistMin = fDist;
              bIntersecciona = true;
          }
      }
      v2AuxDir = new TVector2(pLadoDer.y, -pLadoDer.x);
      if (UtilGeometry.GEOM_CalculateSegmentSemilineIntersection(v0, v1, pEsquDer, v2AuxDir, ref v2Inter))
      {
          float fDist = GlobalMembers.Dist2Vector(v2Inter, vSrcObelisco);
          if (fDist < fDistMin)
          {
              fDistMin = fDist;
              bIntersecciona = true;
          }
      }

      // Both end points are tested in all cases, because either branch below may need them.
      bool bDentroIni = EI_EstaBichoDentroObelisto(pSrcObelisco, s0, ref pLadoIz, ref pLadoDer, ref pLadoIzCulo, ref pLadoDerCulo, ref pEsquIz, ref pEsquDer),
      bDentroFin = EI_EstaBichoDentroObelisto(pSrcObelisco, s1, ref pLadoIz, ref pLadoDer, ref pLadoIzCulo, ref pLadoDerCulo, ref pEsquIz, ref pEsquDer);
      // When the segment crosses a boundary, the nearest crossing decides. If it is too far, an
      // end point that is inside and within range still counts.
      if (bIntersecciona)
      {
          //me quedo con la interseccion si es menor que la distancia maxima
          bEstaDentro = (fDistMin <= fCuadradoMaxDist);
          //sino puede ser que los extremos del segmento esten cerca del obelisco
          if (!bEstaDentro)
          {
              if (bDentroIni && (GlobalMembers.Dist2Vector(v0, vSrcObelisco) < fCuadradoMaxDist))
                  bEstaDentro = true;
              else if (bDentroFin && (GlobalMembers.Dist2Vector(v1, vSrcObelisco) < fCuadradoMaxDist))
                  bEstaDentro = true;
          }
      }
      //si estan algo dentro, puede ser que concentrando estoy a distancia maxima y me deja fuera:
      else if (bDentroIni || bDentroFin)
          bEstaDentro = (UtilGeometry.GEOM_CalcDistanciaSegmentoPunto(v0, v1, pSrcObelisco) < fMaxDist);
      return (bEstaDentro);
  }

  /// <summary>
  /// A fence counts as reachable when the height difference is at most 10. For example, a source at
  /// z 5 and a fence at z 14 differ by 9 and pass. A null fence gives false.
  /// </summary>
  public static bool EI_VallaAccesibleDesdeMiAltura(TVector3 pSrcPos, CBicho pValla)
  {
      bool bAccesible = false;

      if (pValla != null)
          bAccesible = (math.abs(pSrcPos.z - pValla.m_DescPos.Posicion.z) <= 10);
      return (bAccesible);
  }

  /// <summary>
  /// Moves fDistancia from pSrcPos along pDireccion in the horizontal plane, then finds the sector
  /// there. If that sector is not walkable, it keeps walking in the same direction through
  /// neighbouring sectors until it reaches a walkable one or runs out. It writes the final point
  /// and sector through the ref parameters.
  /// </summary>
  static void SeparaAccesoValla(TVector3 pSrcPos, TSector pSrcSector, TVector2 pDireccion, float fDistancia, ref TVector3 pDestPos, ref TSector ppDestSector)
  {
      // The direction is normalised with z set to 0, so the step is horizontal and exactly
      // fDistancia long whatever the input length. The start point's z carries into pDestPos until
      // it is replaced.
      TVector3 v3Aux = new TVector3(pDireccion.x, pDireccion.y, 0);
      GlobalMembers.NormalizeVector(ref v3Aux);
      TVector2 v2Dir = new TVector2(v3Aux.x, v3Aux.y);
      GlobalMembers.ScaleVector(ref v3Aux, v3Aux, fDistancia);
      GlobalMembers.AddVector(ref pDestPos, pSrcPos, v3Aux);
      ppDestSector = pSrcSector.GetMapa().FindSectorCercano(pSrcPos, pDestPos, pSrcSector);
      if (!ppDestSector.EsTransitable())
      {
          TSector pAux = ppDestSector;
          TVector2 v2Punto = new TVector2(pDestPos.x, pDestPos.y), v2Aux;
          v2Aux = new TVector2();
          TPared pParedSalida = null;

          // Each pass advances the point to where it leaves the current sector through
          // pParedSalida and moves into the sector on that wall's other side. The loop ends at a
          // walkable sector or when the other side is null.
          while ((pAux != null) && !pAux.EsTransitable())
          {
              float fLambda = pAux.GetMapa().GetLambdaSalidaSector(pAux, v2Punto, v2Dir, ref pParedSalida);
              v2Aux = v2Dir;
              GlobalMembers.ScaleVector(ref v2Aux, v2Aux, fLambda);
              GlobalMembers.AddVector(ref v2Punto, v2Punto, v2Aux);
              pAux = pParedSalida.pOtroSector;
          }
          pDestPos.x = v2Punto.x;
          pDestPos.y = v2Punto.y;
          // z is reset to 0 first, so when the walk ends with no sector the result is the exit
          // point at height 0 with a null sector.
          pDestPos.z = 0;
          ppDestSector = pAux;
          if (pAux != null)
          {
              // A found walkable sector pulls the point toward its centroid before taking the
              // floor height, moving it off the wall it was entered through.
              pAux.TiraHaciaCentroide(ref pDestPos);
              pDestPos.z = pAux.GetAltura(pDestPos);
          }
      }
      else
      {
          pDestPos.z = ppDestSector.GetAltura(pDestPos);
      }
  }

  /// <summary>
  /// True only for a non-null sector that is walkable.
  /// </summary>
  static bool SecValidoAccesoElementoInteresante(TSector pSector)
  {
      return pSector != null && pSector.EsTransitable();
  }

  
}//class ElementosInteresantes
/// <summary>
/// Result of EI_CalculaPuntoAccesoValla: one access point and sector for each side of a fence, plus
/// which side leads to the destination facade.
/// </summary>
public class TVallaInteresante {
  public CBicho pValla=null;
  public bool bPuntoDerechoLlevaAFachada;
  public TVector3 v3PosAccesoDerecha=new TVector3();
  public TSector pSectorDerecho=null;

  public bool bPuntoIzquierdoLlevaAFachada;
  public TVector3 v3PosAccesoIzquierda=new TVector3();
  public TSector pSectorIzquierdo=null;

  /// <summary>
  /// Fields are read or written in this fixed order; savType and savPtr return the value to store,
  /// so the same code serves both saving and loading, and the order must match between them.
  /// </summary>
  public int Serialise(ISavRW _pRW) {
    pValla = _pRW.savPtr(pValla);
    bPuntoDerechoLlevaAFachada = _pRW.savType(bPuntoDerechoLlevaAFachada);
    v3PosAccesoDerecha = _pRW.savType(v3PosAccesoDerecha);
    pSectorDerecho = _pRW.savPtr(pSectorDerecho);
    bPuntoIzquierdoLlevaAFachada = _pRW.savType(bPuntoIzquierdoLlevaAFachada);
    v3PosAccesoIzquierda = _pRW.savType(v3PosAccesoIzquierda);
    pSectorIzquierdo = _pRW.savPtr(pSectorIzquierdo);
    return (0);
  }

  /// <summary>
  /// Copies every field except pValla, so the copy keeps its own fence reference.
  /// </summary>
  public void            CopyFrom(TVallaInteresante aSrc) {
    bPuntoDerechoLlevaAFachada = aSrc.bPuntoDerechoLlevaAFachada;
    v3PosAccesoDerecha = aSrc.v3PosAccesoDerecha;
    pSectorDerecho = aSrc.pSectorDerecho;
    bPuntoIzquierdoLlevaAFachada = aSrc.bPuntoIzquierdoLlevaAFachada;
    v3PosAccesoIzquierda = aSrc.v3PosAccesoIzquierda;
    pSectorIzquierdo = aSrc.pSectorIzquierdo;
  }

}//class TVallaInteresante

/// <summary>
/// Result of EI_CalculaPuntoAccesoFachada. The upper access (with bATravesDeValla marking that it
/// comes from a fence) and the lower access each have a presence flag, a position and a sector.
/// </summary>
public class TFachadaInteresante {
  public CFachada pFachada=null;
  public bool bHayAccesoPorArriba;
  public bool bATravesDeValla;
  public TVector3 v3PosAccesoArriba=new TVector3();
  public TSector pSectorAccesoArriba=null;

  public bool bHayAccesoPorAbajo;
  public TVector3 v3PosAccesoAbajo=new TVector3();
  public TSector pSectorAccesoAbajo=null;

  /// <summary>
  /// Same fixed-order save and load as TVallaInteresante; reordering these lines would break
  /// existing saves.
  /// </summary>
  public int Serialise(ISavRW _pRW) {
    pFachada = _pRW.savPtr(pFachada);
    bHayAccesoPorArriba = _pRW.savType(bHayAccesoPorArriba);
    bATravesDeValla = _pRW.savType(bATravesDeValla);
    v3PosAccesoArriba = _pRW.savType(v3PosAccesoArriba);
    pSectorAccesoArriba = _pRW.savPtr(pSectorAccesoArriba);
    bHayAccesoPorAbajo = _pRW.savType(bHayAccesoPorAbajo);
    v3PosAccesoAbajo = _pRW.savType(v3PosAccesoAbajo);
    pSectorAccesoAbajo = _pRW.savPtr(pSectorAccesoAbajo);
    return (0);
  }

  /// <summary>
  /// Unlike TVallaInteresante.CopyFrom, this one also copies the owning pFachada.
  /// </summary>
  public void            CopyFrom(TFachadaInteresante aSrc) {
    pFachada = aSrc.pFachada;
    bHayAccesoPorArriba = aSrc.bHayAccesoPorArriba;
    bATravesDeValla = aSrc.bATravesDeValla;
    v3PosAccesoArriba = aSrc.v3PosAccesoArriba;
    pSectorAccesoArriba = aSrc.pSectorAccesoArriba;
    bHayAccesoPorAbajo = aSrc.bHayAccesoPorAbajo;
    v3PosAccesoAbajo = aSrc.v3PosAccesoAbajo;
    pSectorAccesoAbajo = aSrc.pSectorAccesoAbajo;
  }

}//class TFachadaInteresante

/// <summary>
/// Tracks, for one creature, how many others are shooting at it, aiming at it or targeting it, plus
/// a flag saying whether it can be shot. Other code updates the counts through the paired increment
/// and decrement calls.
/// </summary>
public class CEncuesta : ISavRWSerialise {
  enum TFlag {
    FL_NINGUNO = 0,
    FL_DISPARABLE = 1 << 0
  }

  bool m_bOk;
  CBicho m_pBicho;

  int m_iNumBichosQueMeDisparan;
  int m_iNumBichosQueMeApuntan;
  int m_iNumBichosQueMeTienenDeTarget;

  CFlags m_Flags = new CFlags();

  public CEncuesta() {
    m_bOk = false;
  }
  //INFORMACION TEMPORAL (los boolean se revisan o flashean)
  public int Init(CMsb pMsb) {
    End();
    BorraVars();
    m_bOk=true;
    return 0;
  }
  public void End() {
    // End only acts after a successful Init, so calling it twice, or before Init, does nothing.
    if (m_bOk) {
      LiberaVars();
      m_bOk=false;
    }
  }
//CONSULTA
  public void Attach(CBicho pBicho) { m_pBicho=pBicho; }
//INFORMACION PERMANENTE
  public void BorraVars() {
    m_Flags.ClearAll();
    m_pBicho=null;

    m_iNumBichosQueMeDisparan=0;
    m_iNumBichosQueMeApuntan=0;
    m_iNumBichosQueMeTienenDeTarget=0;
  }
  public void LiberaVars() {}

//CONSULTAS DE RESPUESTA IMEDIATA
  public bool CompruebaEsDisparable() { return m_Flags.IsSet((uint)TFlag.FL_DISPARABLE); }
  /// <summary>
  /// The counts are not clamped, and these checks test only for nonzero, so each Dejan… or DejoDe…
  /// call must match an earlier increment to keep them meaningful.
  /// </summary>
  public bool CompruebaTeEstanDisparando() { return m_iNumBichosQueMeDisparan != 0; }
  public bool CompruebaEresTargetDeAlguien() { return m_iNumBichosQueMeTienenDeTarget != 0; }
  public bool CompruebaTeEstanApuntando() { return m_iNumBichosQueMeApuntan != 0; }
//ACTUALIZACION DE INFORMACION
  public void MeHeMuerto() {
    // Clearing the flag makes CompruebaEsDisparable false; the three counts stay as they were.
    m_Flags.Clear((uint)TFlag.FL_DISPARABLE);
  }
  public void MeEstanDisparando(CBicho pBichoQueMeDispara = null) {
    m_iNumBichosQueMeDisparan++;
  }
  public void MeEstanApuntando(CBicho pBichoQueMeApunta = null) {
    m_iNumBichosQueMeApuntan++;
  }
  public void SoyTargetDeAlguien(CBicho pBichoQueMeTieneComoTarget = null) {
    m_iNumBichosQueMeTienenDeTarget++;
  }
  public void DejanDeDispararme(CBicho pBichoQueDejaDeDispararme = null) {
    m_iNumBichosQueMeDisparan--;
  }
  public void DejanDeApuntarme(CBicho pBichoQueDejaDeApuntarme = null) {
    m_iNumBichosQueMeApuntan--;
  }
  public void DejoDeSerTarget(CBicho pBichoQueDejaDeTenermeComoTarget = null) {
    m_iNumBichosQueMeTienenDeTarget--;
  }
  public void SoyDisparable() {
    m_Flags.Set((uint)TFlag.FL_DISPARABLE);
  }
  public int Serialise(ISavRW _pRW) {
    // On load, everything is reset first, so a saved m_bOk of false leaves the object cleared
    // instead of holding stale values.
    if (_pRW.IsReading())
      BorraVars();

    m_bOk = _pRW.savType(m_bOk);
    if (m_bOk)
    {
      m_Flags.Serialise(_pRW);
      m_pBicho = _pRW.savPtr(m_pBicho);
      m_iNumBichosQueMeDisparan = _pRW.savType(m_iNumBichosQueMeDisparan);
      m_iNumBichosQueMeApuntan = _pRW.savType(m_iNumBichosQueMeApuntan);
      m_iNumBichosQueMeTienenDeTarget = _pRW.savType(m_iNumBichosQueMeTienenDeTarget);
    }
    return(0);
  }

}//CEncuesta

/// <summary>
/// Base entity: reads its token and type from a CMsb configuration node and saves and loads its own
/// state. Run, RecibeMensaje and PostCarga do nothing here.
/// </summary>
public class CEnte : CReceptorMensajes
{
    public enum TFlags
    {
        FL_ENTE_EJECUTABLE=1
    }

    /// <summary>
    /// Creation parameters: a token string and a type number, with null and 0 as defaults.
    /// </summary>
    public class ParamsInitCEnte
    {
        public string m_pacToken      ;
        public uint m_uTipoEnte;
        public ParamsInitCEnte()
        {
            m_pacToken = null; 
            m_uTipoEnte = 0;
        }
    }

    private uint m_uTipoEnte;

    private bool m_bOk;
    private CEstadoEnMundo   m_EstadoEnMundo = new CEstadoEnMundo();
    
    CFlags m_Flags = new CFlags();

    public CEnte()
    {
        m_bOk = false;
    }

    public  bool IsOk() {
        return m_bOk;
}
   
    
    /// <summary>
    /// Returns 0 on success and 1 on failure. It resets the entity first and sets the executable
    /// flag by default. The TOKEN key is required; TIPO is optional and defaults to 0.
    /// </summary>
    public virtual int  Init(CMsb pMsb)
    {
        End();
        BorraVars();
    
    // FLAGS POR DEFECTO:
        m_Flags.Set((uint)TFlags.FL_ENTE_EJECUTABLE);
        
    //INICIALIZA TWO PHASE
        int   iRes = 0;
        // iRes chains the steps: each step runs only while all earlier ones succeeded.
        if(iRes == 0)
        {
            CMsb pMsbAux = pMsb.FindKey("TOKEN");
            // A missing TOKEN still leaves the name "DESCONOCIDO" in m_Token, but it sets iRes to
            // 1 and so fails Init.
            if (pMsbAux != null)
                pMsbAux.GetToken(ref m_Token);
            else
                m_Token.SetString("DESCONOCIDO");

            if(pMsbAux == null)
                iRes = 1;
        }
            
        if(iRes == 0)
        {
            CMsb pMsbAux = pMsb.FindKey("TIPO");
            if(pMsbAux != null) {
                // The integer from TIPO is cast to uint, so a negative value in the configuration
                // becomes a large type number.
                m_uTipoEnte = (uint)pMsbAux.GetInt();
            } else {
                m_uTipoEnte = 0;
            }
        }                                                                      

        
        if(iRes == 0)
        {
            m_bOk = true;
        }
        else            
        {
            LiberaVars();
        }
        
        // The executable flag set above stays set even when Init fails.
        if(!IsOk()) return(1);
        else          return(0);
    }

    public virtual void End()
    {
        if(IsOk())
        {
            m_bOk = false;
        }        
    }
    
    public virtual void Run()
    {
    }

    public override void  RecibeMensaje(int iMensaje, object objParam)
    {
    }
// ----------------- CONSULTAS -----------------------

    public virtual void PostCarga()
    {
    }

    public uint GetTipoEnte()
    {
        return m_uTipoEnte; 
    }

    public  bool       EstaEnMundo() { return m_EstadoEnMundo.EstaEnMundo();  }

    public  CEstadoEnMundo      GetEstadoEnMundo() { return m_EstadoEnMundo; }

    public  CFlags GetFlags() { return m_Flags; }
//----------------- SERIALIZACION DEL OBJETO --------


    public virtual int  Serialise(ISavRW _pRW)
    {                                          
        // As in CEncuesta, loading resets first and m_bOk gates the rest. The type, flags, token
        // and in-world state follow in a fixed order.
        if(_pRW.IsReading())
        {
            BorraVars();
        }
        m_bOk = _pRW.savType(m_bOk);

        if(m_bOk)
        {
            m_uTipoEnte = _pRW.savType(m_uTipoEnte);
            m_Flags.Serialise(_pRW);
            m_Token.Serialise(_pRW);
            m_EstadoEnMundo.Serialise(_pRW);
        }

        return(0);
    }

   
    void BorraVars()
    {
    }

    void LiberaVars()
    {
    }
    /// <summary>
    /// Both registry helpers pass straight to RegistroEntes: one gives an entity's type name, the
    /// other builds an entity from that name.
    /// </summary>
    public static string RegistroName(CEnte pObj){return RegistroEntes.GetTipoEnte(pObj);}
    public static CEnte  RegistroCreate(string pszNombre){return RegistroEntes.CreaEnte(pszNombre);}

}//class CEnte
/// <summary>
/// Colour bytes r, g and b, which default to 0, plus a name.
/// </summary>
public class TTrazaBichoInfo {
    public byte r;//0
    public byte g;//0
    public byte b;//0

    public string pszNombre ;
}
public class TWAVFile {
  public string Fichero= "";
}
public class TLargoCorto {
  /// <summary>
  /// Two slots whose inner arrays are not allocated here, each paired by index with an entry of
  /// SiguienteSonidoASonar and NumSonidos.
  /// </summary>
  public TWAVFile[][] Longitud=new TWAVFile[2][];
  public int[]  SiguienteSonidoASonar=new int[2];// 0
  public int[] NumSonidos= new int[2];// {0,0}
}
public class TMultiSimple {
  public TLargoCorto [] FormaSonido=Arrays.NewArray<TLargoCorto>(2);
}
public class TPrecavidoNormal {
  public TMultiSimple [] ModoSonido=Arrays.NewArray<TMultiSimple>(2);
}
/// <summary>
/// Nested sound table: 10 TipoSonido entries, each holding 2 ModoSonido entries, each holding 2
/// FormaSonido entries, each holding 2 Longitud lists. That gives 10×2×2×2 = 80 file lists in all.
/// </summary>
public class TTablaSonidosESA {
  public TPrecavidoNormal [] TipoSonido=Arrays.NewArray<TPrecavidoNormal>(10);
}
/// <summary>
/// A fixed list of up to 5 sound ids with a count and the index of the next one to play.
/// </summary>
public class TTablaSonidosESAEspeciales {
  public TTiposSonidosEspeciales Tipo;
  public int NumSonidos;// = 0;
  public int SiguienteSonidoASonar;// = 0;
  public uint[] Sonidos=new uint[5];
}
