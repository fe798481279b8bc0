/// <summary>
/// Same polygon, but up to MAXVERTICES uses a preallocated buffer, so there is no allocation per
/// Init.
/// </summary>
public class CPolygon2_Static
{
    public const int MAXVERTICES = 20;

    protected uint m_nVertices;
    protected TVector2[] m_paVertices;

    protected TVector2[] m_aVerticesStatic = new TVector2[MAXVERTICES];

    public CPolygon2_Static()
    {
        m_nVertices			= 0;
        m_paVertices		= null;
    }

    public void Dispose()
    {
        End();
    }

    public int Init(uint nVertices)
    {
        if (nVertices != m_nVertices)
        {
            End();
            if (nVertices > 0) {
                if (nVertices <= MAXVERTICES)
                    m_paVertices = m_aVerticesStatic;
                else
                    m_paVertices = new TVector2[nVertices];

                if (m_paVertices != null)
                {
                    m_nVertices = nVertices;
                }
            }
        }

        if (IsOk())
            return 0;   // exito
        else
            return 1;   // fallo
    }

    public void End()
    {
        if (IsOk())
        {
            // Only drops the reference. The preallocated buffer stays with the object.
            m_paVertices = null;
            m_nVertices = 0;
        }
    }
    public bool IsOk() { return (m_nVertices != 0); }

    public uint GetNVertices() { return m_nVertices; }
    public TVector2 GetVertex(uint nVertex) { return m_paVertices[nVertex]; }
    public TVector2[] GetVertices() { return m_paVertices; }
    public void SetVertex(uint nVertex, TVector2 vec) { m_paVertices[nVertex] = vec; }

    /// <summary>
    /// Same even-odd test as CPolygon2.IsInside, walking with cached vertex copies instead of
    /// indices.
    /// </summary>
    public bool IsInside(TVector2 vPos) {
        uint icount = 0;

        if (IsOk())
        {
            TVector2 vLastPos = m_paVertices[(int)m_nVertices - 1];
            TVector2 vPos0 = m_paVertices[0];
            int iiNextPos = 0;

            float ypos = vPos.y;
            float variacionY_lado = 0f;
            bool bHorizontalAnterior = false;
            bool bComprobarHaciaAtras = (vLastPos.y == vPos0.y);
            for (uint v = m_nVertices; v>0; --v) {
                if (!(vLastPos.y == vPos0.y))
                {	// No es horizontal...
                    if (!bHorizontalAnterior)
                    {	// El anterior no fue horizontal
                        // ¿está cortando la recta horizontal?
                        if (((vLastPos.y >= ypos) && (vPos0.y <= ypos)) ||
                            ((vLastPos.y <= ypos) && (vPos0.y >= ypos)))
                        {	// Lo está cortando...
                            // ¿cortará a la derecha de la posición?
                            if (vLastPos.x + (vPos0.x - vLastPos.x) * (vPos.y - vLastPos.y) / (vPos0.y - vLastPos.y) > vPos.x)
                                icount += 1;
                        }
                    }
                    // ¿este lado termina en la línea horizontal?
                    if (bHorizontalAnterior = (vPos0.y == vPos.y))
                        variacionY_lado = vPos0.y - vLastPos.y;
                }
                else
                {	// Es horizontal, no hay que hacer nada...
                    // Se conserva bHorizontalAnterior para el siguiente lado no horizontal.
                }
                vLastPos = vPos0;
                ++iiNextPos;
                // Wraps back to vertex 0 after the last vertex, so the final step pairs n-1 with 0
                // again.
                vPos0 = (iiNextPos < (int)m_nVertices) ? m_paVertices[iiNextPos] : m_paVertices[0];
                // Si el anterior fue horizontal, hay que comprobar que el siguiente se halle en la misma dirección (dentro o fuera)...
                bHorizontalAnterior = bHorizontalAnterior && ((vPos0.y == vLastPos.y) || ((vPos0.y - vLastPos.y >= 0) ? (variacionY_lado >= 0) : (variacionY_lado < 0)));
            }
            // Hay que echar el ciclo de nuevo, para comprobar que no está ante un vértice horizontal...
            if (bHorizontalAnterior && // El último fue horizontal
                (!bComprobarHaciaAtras) && // I los inicios y finales son diferentes (no ocurre si es una sola arista)
                ((((int)m_nVertices) - 1 >= 0) && m_paVertices[(int)m_nVertices - 1].y == vPos.y) &&
                (m_paVertices[(int)m_nVertices - 1].x > vPos.x)) {
                icount -= 1;
            }
        }

        return ((icount & 1) == 1);
    }

    public void CalculaPoligonoMundo(CPolygon2 Pol, TVector2 vPos, TAngulo Angulo) {
        // Calcula el seno y coseno
        float fSen, fCos;
        Angulo.SinCos(out fSen, out fCos);

        // Rota y translada todos los vértices
        TVector2 vector = new TVector2();
        for (uint u=0; u<GetNVertices(); u++)
        {
            TVector2 vertex = GetVertex(u);
            vector.x = vertex.x * fCos + vertex.y * fSen + vPos.x;
            vector.y = -(-vertex.x * fSen + vertex.y * fCos) + vPos.y;
            Pol.SetVertex(u, vector);
        }
    }

    /// <summary>
    /// Rectangle as polygon (x,y)-(x+w,y+h). They overlap if any edges cross or if either one
    /// contains a vertex of the other. The containment checks catch full nesting.
    /// </summary>
    public bool IntersecaRect(TRect pRect) {
        bool bRet = false;

        // Convierte el rectángulo en polígono...
        if (IsOk()) {
            CPolygon2_Static pPol2 = new CPolygon2_Static();
            pPol2.Init(4);
            pPol2.SetVertex(0, new TVector2(pRect.x,pRect.y));
            pPol2.SetVertex(1, new TVector2(pRect.x+pRect.w,pRect.y));
            pPol2.SetVertex(2, new TVector2(pRect.x+pRect.w,pRect.y+pRect.h));
            pPol2.SetVertex(3, new TVector2(pRect.x,pRect.y+pRect.h));

            // Comprueba colisiones entre lados...
            uint uIndex1, uIndex2;
            for (uIndex1=0; !bRet && uIndex1<GetNVertices(); ++uIndex1) {
                // Calcula el siguiente vértice...
                TVector2 vPos1 = GetVertex(uIndex1);
                TVector2 vPos2V = (uIndex1+1 < GetNVertices() ? GetVertex(uIndex1+1) : GetVertex(0));
                // Edges are passed as start point plus direction vector, not as two endpoints.
                TVector2 vPos2 = new TVector2(vPos2V.x - vPos1.x, vPos2V.y - vPos1.y);
                for (uIndex2=0; !bRet && uIndex2<pPol2.GetNVertices(); ++uIndex2) {
                    // Calcula el siguiente vértice...
                    TVector2 vPosTemp1 = pPol2.GetVertex(uIndex2);
                    TVector2 vPosTemp2V = (uIndex2+1 < pPol2.GetNVertices() ? pPol2.GetVertex(uIndex2+1) : pPol2.GetVertex(0));
                    TVector2 vPosTemp2 = new TVector2(vPosTemp2V.x - vPosTemp1.x, vPosTemp2V.y - vPosTemp1.y);
                    if (GlobalMembers.geom2d_if_intersect_segment_segment(vPos1.x, vPos1.y, vPos2.x, vPos2.y, vPosTemp1.x, vPosTemp1.y, vPosTemp2.x, vPosTemp2.y)) {
                        bRet = true;
                    }
                }
            }

            // Si no se intersecan, comprueba si algún vértice de pPol2 está dentro de este...
            if (!bRet) {
                for (uIndex1=0; !bRet && uIndex1<pPol2.GetNVertices(); ++uIndex1) {
                    bRet = IsInside(pPol2.GetVertex(uIndex1));
                }
            }

            // Si no se intersecan, comprueba si algún vértice de este está dentro de pPol2...
            if (!bRet) {
                for (uIndex1=0; !bRet && uIndex1<GetNVertices(); ++uIndex1) {
                    bRet = pPol2.IsInside(GetVertex(uIndex1));
                }
            }
        }

        return bRet;
    }


};
