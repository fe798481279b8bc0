/*
 * Keeps the eight corners of a 3D box and derives integer 2D bounding rectangles from them.
 * CalculaLimite builds an exact rectangle by projecting every corner through a world-to-map
 * transform. CalculaLimiteMaximo builds a larger rectangle from the horizontal radius and the
 * heights around a pivot. Init copies the corners and sets the ok flag that gates End and
 * Serialise. CalculaLimiteMaximo must run before ReCalculaLimiteMaximo, because it sets the stored
 * offset and the rectangle size that ReCalculaLimiteMaximo only repositions. Serialise writes or
 * restores the corners, rectangle and init kind, and zeroes the rectangle size after reading.
 */
using System;

using Unity.Mathematics;

using static GlobalMembers;

public class CControladorCaja3d : ISavRWSerialise {
    public CControladorCaja3d() {
        m_bOk = false;
    }

    /// <summary>
    /// Returns 0 and marks the object ok when paVertex is non-null; otherwise returns 1 and leaves
    /// the box cleared and not ok. Exactly the first eight entries are copied, so a shorter array
    /// throws.
    /// </summary>
    public int Init(TVector3[] paVertex, CControladorCaja3d.TTipoInit TipoInit) {
           // Clearing first means that even a failed Init discards the previous box.
           End();
           BorraVars();

           var iResult = 1;

           if (paVertex != null) {
              for (var i = 0; i < 8; i++) {
                  m_aVertex[i] = paVertex[i];
              }
              m_TipoInit = TipoInit;

              iResult = 0;
           }

           m_bOk = iResult == 0;

           return iResult;
    }
       public void End() {
           if (IsOk()) {
               LiberaVars();
               m_bOk = false;
           }
       }

       public bool IsOk() {
           return m_bOk;
       }

       /// <summary>
       /// Projects all eight corners to map coordinates and stores their enclosing integer
       /// rectangle, replacing both its position and its size.
       /// </summary>
       public void CalculaLimite(CTransformacionMundo TransfMundo) {
           TVector2[] aVertex = new TVector2[8];

           for (int i = 0; i < 8; i++) {
               TransfMundo.MundoAMapa(ref aVertex[i], m_aVertex[i]);
           }

           CreaRectanguloLimite(ref m_RectLimite, aVertex);

       }

       public void CalculaLimiteMaximo(TAngulo AngIncl, TVector3 vPivote) {
           // Both maxima start at the smallest positive normal float, so a result that never
           // exceeds it keeps that value.
           float fMaxQuadrado = 1.1754944e-38f; //Tamaño máximo de la dimensión del cuadrado que engloba la caja (el máximo a lo largo de toda la secuencia)
           float fMaxAlturaCap = 1.1754944e-38f;
           float fMinAlturaCap = float.MaxValue;
           TVector2 Vector2 = new TVector2();

           // Vertices 0-3 give the horizontal extent and the top height; vertices 4-7 give the
           // bottom height.
           for (int i = 0; i < 4; i++) {
               SetVector(ref Vector2,
                   m_aVertex[i].x - vPivote.x,
                   m_aVertex[i].y - vPivote.y);

               float fMod = Mod2Vector(Vector2);
               if (fMod > fMaxQuadrado) {
                   fMaxQuadrado = fMod;
               }

               if (m_aVertex[i].z > fMaxAlturaCap) {
                   fMaxAlturaCap = m_aVertex[i].z;
               }
           }

           for (int i = 4; i < 8; i++) {
               if (m_aVertex[i].z < fMinAlturaCap) {
                   fMinAlturaCap = m_aVertex[i].z;
               }
           }

           // Both heights become distances from the pivot's z, one above it and one below it.
           fMaxAlturaCap -= vPivote.z;
           fMinAlturaCap = vPivote.z - fMinAlturaCap;

    TAngulo AngIncl2 = new TAngulo();
    AngIncl2.SetGrados(40.0f);
    float fSen;
    float fCos;
    AngIncl2.SinCos(out fSen, out fCos);


           // Example: squared maximum 100 gives radius 10; with top 5 and bottom 2 at 40 degrees
           // (sin≈0.643, cos≈0.766), the offset is (-10, -10.26), the width 20 and the height
           // 12.86+3.83+1.53=18.22, truncated to 18.
           float tamCuad = Unity.Mathematics.math.sqrt(fMaxQuadrado);
           SetVector(ref m_vOffsetRectMax, (float)-tamCuad, (float)-(tamCuad * fSen + Math.Abs(fMaxAlturaCap) * fCos));
           m_RectLimite.w = (int)(2 * tamCuad);
           m_RectLimite.h = (int)(2 * (tamCuad * fSen) + Math.Abs(fMaxAlturaCap) * fCos + Math.Abs(fMinAlturaCap) * fCos);
       }

       /// <summary>
       /// Only moves the rectangle: its top-left becomes the map centre plus the stored offset,
       /// truncated toward zero, while width and height are left as they are.
       /// </summary>
       public void ReCalculaLimiteMaximo(TVector2 vCentroMapa, CTransformacionMundo TransfMundo, TVector3 vCentroRot) {
           m_RectLimite.x = (int)(vCentroMapa.x + m_vOffsetRectMax.x);
           m_RectLimite.y = (int)(vCentroMapa.y + m_vOffsetRectMax.y);
       }


    public TRect GetRectLimite() { return m_RectLimite; }
    public TVector3[] GetArrayVertices() { return m_aVertex; }

       public void DrawTraza(CRenderContext pRC, CTransformacionMundo TransfMundo, CTransformacionVisor TransfVisor, uint uColorLimite, uint uColorLoDemas,
           uint uOffsetTxt) {
           }

           /// <summary>
           /// When reading, the state is cleared before loading. Fields beyond the ok flag are
           /// transferred only while that flag is true, so an object that is not ok serialises just
           /// the flag.
           /// </summary>
           public int Serialise(ISavRW _pRW) {
               if (_pRW.IsReading()) {
                   BorraVars();
               }

               m_bOk = _pRW.savType(m_bOk);
               if (m_bOk) {

                   m_aVertex = _pRW.savStandardSerialise(m_aVertex);
                   m_RectLimite = _pRW.savType(m_RectLimite);
                   // The init kind is carried as a single byte.
                   m_TipoInit = (CControladorCaja3d.TTipoInit)_pRW.savType((byte)m_TipoInit);

                   // After loading, only the rectangle position survives; the size is zeroed, so
                   // CalculaLimite or CalculaLimiteMaximo must run before the size is used.
                   if (_pRW.IsReading()) {
                       m_RectLimite.w = 0;
                       m_RectLimite.h = 0;
                   }
               }


               return 0;
           }

           /// <summary>
           /// Zeroes the corners and the rectangle size; the rectangle position, the init kind and
           /// the offset keep their values.
           /// </summary>
           private void BorraVars() {
               m_RectLimite.w = 0;
               m_RectLimite.h = 0;

               for (int i = 0; i < 8; i++) {
                   m_aVertex[i] = TVector3.Zero;
               }
           }

           private void LiberaVars() {
               return;
           }

           private void DrawCruzEnPunto(CRenderContext pRC, TVector2 vPunto, uint uColor) {
           }

           /// <summary>
           /// Fills six polygon slots, three from face 0-3 and three from face 4-7. Each face skips
           /// one chosen corner and takes the three corners that follow it cyclically.
           /// </summary>
           private void CreaPoligonoLimite(CPolygon2 pPoly2d, TVector2[] aVertex) {
               int[] aBottomVertex = new int[3] { 0, 1, 2 };
               int[] aTopVertex = new int[3] { 4, 5, 6 };

               //Encontrar el vertice mas bajo  y mas a la izquierda de la cara dequalenex
               int iMin = 3;
               int iTemp = 3;
               // Ends with iMin on the corner of greatest y, breaking ties by greater x. iTemp
               // always equals iMin afterwards, and stays 3 when no swap happens.
               for (int i = 0; i < 3; i++) {
                   if ((aVertex[iMin].y < aVertex[aBottomVertex[i]].y) ||
                       (aVertex[iMin].y == aVertex[aBottomVertex[i]].y && aVertex[iMin].x < aVertex[aBottomVertex[i]].x)) {
                       iTemp = aBottomVertex[i];
                       aBottomVertex[i] = iMin;
                       iMin = iTemp;
                   }
               }

               //Asignar los vertices del 0 al 3 rotandolos hasta que el 4º sea el elegido 
               switch (iTemp) {
                   case 0: pPoly2d.SetVertex(0, aVertex[1]);
                       pPoly2d.SetVertex(1, aVertex[2]);
                       pPoly2d.SetVertex(2, aVertex[3]);
                       break;
                   case 1: pPoly2d.SetVertex(0, aVertex[2]);
                       pPoly2d.SetVertex(1, aVertex[3]);
                       pPoly2d.SetVertex(2, aVertex[0]);
                       break;
                   case 2: pPoly2d.SetVertex(0, aVertex[3]);
                       pPoly2d.SetVertex(1, aVertex[0]);
                       pPoly2d.SetVertex(2, aVertex[1]);
                       break;
                   case 3: pPoly2d.SetVertex(0, aVertex[0]);
                       pPoly2d.SetVertex(1, aVertex[1]);
                       pPoly2d.SetVertex(2, aVertex[2]);
                       break;
               }

               // Encontrar el vertice más alto y mas a la derecha de la cara trasera
               iMin = 7;
               iTemp = 7;
               // Same search on the other face, but it keeps the corner of smallest y and breaks
               // ties by smaller x.
               for (int i = 0; i < 3; i++) {
                   if ((aVertex[iMin].y > aVertex[aTopVertex[i]].y) ||
                       (aVertex[iMin].y == aVertex[aTopVertex[i]].y && aVertex[iMin].x > aVertex[aTopVertex[i]].x)) {
                       iTemp = aTopVertex[i];
                       aTopVertex[i] = iMin;
                       iMin = iTemp;
                   }
               }

               // Asignar los vertices del 4 al 7 rotandolos hasta que el 0 sea el elegido
               switch (iTemp) {
                   case 4: pPoly2d.SetVertex(3, aVertex[5]);
                       pPoly2d.SetVertex(4, aVertex[6]);
                       pPoly2d.SetVertex(5, aVertex[7]);
                       break;
                   case 5: pPoly2d.SetVertex(3, aVertex[6]);
                       pPoly2d.SetVertex(4, aVertex[7]);
                       pPoly2d.SetVertex(5, aVertex[4]);
                       break;
                   case 6: pPoly2d.SetVertex(3, aVertex[7]);
                       pPoly2d.SetVertex(4, aVertex[4]);
                       pPoly2d.SetVertex(5, aVertex[5]);
                       break;
                   case 7: pPoly2d.SetVertex(3, aVertex[4]);
                       pPoly2d.SetVertex(4, aVertex[5]);
                       pPoly2d.SetVertex(5, aVertex[6]);
                       break;
               }
           }




           /// <summary>
           /// Expects at least eight points. Min and max start from point 0 and scan the other
           /// seven.
           /// </summary>
           private void CreaRectanguloLimite(ref TRect pRectLimite, TVector2[] aVertex) {
               Single fMinX = aVertex[0].x;
               Single fMinY = aVertex[0].y;
               Single fMaxX = aVertex[0].x;
               Single fMaxY = aVertex[0].y;

               // Calcular los máximos y mínimos //
               for (int i = 1; i < 8; i++) {
                   Single fX = aVertex[i].x;
                   Single fY = aVertex[i].y;

                   if (fX < fMinX) {
                       fMinX = fX;
                   }
                   if (fY < fMinY) {
                       fMinY = fY;
                   }

                   if (fX > fMaxX) {
                       fMaxX = fX;
                   }
                   if (fY > fMaxY) {
                       fMaxY = fY;
                   }
               }

               // Construir el rectángulo //
               pRectLimite.x = (int)(Math.Floor(fMinX));
               pRectLimite.y = (int)(Math.Floor(fMinY));

               pRectLimite.w = (int)(Math.Ceiling(fMaxX)) - pRectLimite.x;
               pRectLimite.h = (int)(Math.Ceiling(fMaxY)) - pRectLimite.y;
           }



           public enum TTipoInit {
               TINIT_NULO = 0,
               TINIT_CAJA_3D = 1,
               TINIT_CAJA_SECTORES = 2,
               TINIT_CAJA_LIMITE = 3
           }

           /// <summary>
           /// Always eight corners; Init and BorraVars index 0-7 directly.
           /// </summary>
           private TVector3[] m_aVertex = new TVector3[8];
           /// <summary>
           /// Set only by Init, End and Serialise; End frees and Serialise transfers data only
           /// while it is true.
           /// </summary>
           private bool m_bOk;
           private TRect m_RectLimite;
           private TTipoInit m_TipoInit;
           /// <summary>
           /// Offset from the map centre to the top-left of the rectangle, set by
           /// CalculaLimiteMaximo and not serialised.
           /// </summary>
           private TVector2 m_vOffsetRectMax;
       }
