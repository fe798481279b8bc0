/// <summary>
/// Stores a 2D polygon as edges, each holding its start vertex and the line running to the next
/// vertex, and tests point containment and overlap with another region. After vertices are set,
/// CalcNormals must run: it compacts repeated consecutive vertices and fills in the edge lines, and
/// both IsInside and Intersects depend on those lines. IsInside counts the crossings of a
/// horizontal ray cast to the right, and Intersects combines two vertex containment tests with an
/// edge crossing test.
/// </summary>
public class TPolygonEdge2 {
    public TVector2 vPos;
    public TLine2 lNormal;
}

public class CPolygonRegion2
{
    protected uint m_nEdges;
    protected TPolygonEdge2[] m_paEdges;

    public CPolygonRegion2()
    {
        m_nEdges = 0;
    }

    public void Dispose()
    {
        End();
    }

    /// <summary>
    /// As with the polygon classes, a call with the current count keeps the existing edges and a
    /// count of 0 leaves the region not OK.
    /// </summary>
    public int Init(uint nEdges)
    {
        if (nEdges != m_nEdges)
        {
            End();
            if (nEdges > 0) {
                m_paEdges = Arrays.NewArray<TPolygonEdge2>(nEdges);
                if (m_paEdges != null)
                {
                    m_nEdges = nEdges;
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
            m_paEdges = null;
            m_nEdges = 0;
        }
    }
    public bool IsOk() { return (m_nEdges != 0); }

    public uint GetNEdges() { return m_nEdges; }
    public TPolygonEdge2 GetEdge(uint nEdge) { return m_paEdges[nEdge]; }
    public TPolygonEdge2[] GetEdges() { return m_paEdges; }
    public TVector2 GetVertex(uint nVertex) { return m_paEdges[nVertex].vPos; }
    public TLine2 GetNormal(uint nNormal) { return m_paEdges[nNormal].lNormal; }
    public void SetEdge(uint nEdge, TPolygonEdge2 edge) { m_paEdges[nEdge] = edge; }
    public void SetVertex(uint nVertex, TVector2 vec) { m_paEdges[nVertex].vPos = vec; }
    public void SetNormal(uint nNormal, TLine2 line) { m_paEdges[nNormal].lNormal = line; }

    /// <summary>
    /// Walks the vertices cyclically with k as the reader and j as the writer, copying each vertex
    /// that differs from the last kept one down to slot j and setting the line from the previous
    /// kept vertex to it. Example: A,B,B,C becomes A,B,C with lines A→B, B→C and C→A, and the count
    /// drops from 4 to 3.
    /// </summary>
    public void CalcNormals() {
        if (IsOk()) {
            int i, j;

            i = 0;
            j = 1;

            int k, l;
            k = 1;
            l = 0;

            // The last pass compares the final kept vertex with vertex 0, so a closing duplicate
            // is dropped too and the closing edge line is built.
            for (uint u=m_nEdges; u>0; --u) {
                // Si consecutivamente es igual el anterior, lo elimina...
                if ((m_paEdges[i].vPos.x == m_paEdges[k].vPos.x) && (m_paEdges[i].vPos.y == m_paEdges[k].vPos.y))
                {
                    ++l;
                }
                else
                {
                    m_paEdges[j].vPos = m_paEdges[k].vPos;
                    // Calcula linea...
                    GlobalMembers.SetLine(ref m_paEdges[i].lNormal, m_paEdges[i].vPos, m_paEdges[j].vPos);

                    i = j;
                    if (j == m_nEdges - 1)
                        j = 0;
                    else
                        ++j;
                }

                if (k == m_nEdges - 1)
                    k = 0;
                else
                    ++k;
            }

        // The region is discarded when fewer than 3 distinct vertices remain. With 2 edges,
        // m_nEdges - 3 wraps as a uint and the cast to int gives -1, so the region always ends.
        if (l > (int)(m_nEdges - 3)) {
            // Libera memoria.
            End();
            return;
        }

        // Aplica el cambio de número de aristas...
        m_nEdges -= (uint)l;
        }
    }

    /// <summary>
    /// Odd crossings means inside. An edge that ends exactly on the ray's y sets
    /// bHorizontalAnterior, so the next edge, which shares that vertex, is not counted a second
    /// time.
    /// </summary>
    public bool IsInside(TVector2 vPos) {
        uint icount = 0;

        if (IsOk()) {
            TPolygonEdge2 pThisEdge = m_paEdges[(int)m_nEdges - 1];
            TPolygonEdge2 pNextEdge = m_paEdges[0];
            int iiNextPos = 0;

            float ypos = vPos.y;
            bool bHorizontalAnterior = false;
            bool bComprobarHaciaAtras = (pThisEdge.vPos.y == pNextEdge.vPos.y);
            for (uint u=m_nEdges; u>0; --u) {
                // An edge whose line has an x coefficient of zero is treated as horizontal and is
                // never counted.
                if (!(pThisEdge.lNormal.x == 0.0f))
                {	// No es horizontal...
                    if (!bHorizontalAnterior)
                    {	// El anterior no fue horizontal
                        // ¿está cortando la recta horizontal?
                        if (((pThisEdge.vPos.y >= ypos) && (pNextEdge.vPos.y <= ypos)) ||
                            ((pThisEdge.vPos.y <= ypos) && (pNextEdge.vPos.y >= ypos)))
                        {	// Lo está cortando...
                            // ¿cortará a la derecha de la posición?
                            if (GlobalMembers.CalcXOfLine(pThisEdge.lNormal, ypos) > vPos.x)
                                ++icount;
                        }
                    }
                    // ¿este lado termina en la línea horizontal?
                    bHorizontalAnterior = (pNextEdge.vPos.y == ypos);
                }
                else
                {	// Es horizontal, no hay que hacer nada...
                    // Unlike the CPolygon2 versions, a horizontal edge clears the flag rather than
                    // carrying it forward.
                    bHorizontalAnterior = false;
                }

                pThisEdge = pNextEdge;

                // The modulo wraps the next edge back to index 0 after the last one.
                iiNextPos = (iiNextPos+1) % (int)m_nEdges;
                pNextEdge = m_paEdges[iiNextPos];
            }
            // Hay que echar el ciclo de nuevo, para comprobar que no está ante un vértice horizontal...
            if (bHorizontalAnterior && // El último fue horizontal
                (!bComprobarHaciaAtras) && // I los inicios y finales son diferentes (no ocurre si es una sola arista)
                ((((int)m_nEdges) - 1 >= 0) && m_paEdges[(int)m_nEdges - 1].vPos.y == vPos.y) &&
                (m_paEdges[(int)m_nEdges - 1].vPos.x > vPos.x))
            {
                icount -= 1;
            }
        }

        return ((icount & 1) == 1);
    }

    public bool Intersects(CPolygonRegion2 pOther) {
        return Intersect(this, pOther);
    }

    /// <summary>
    /// Reports overlap when a vertex of either region lies inside the other, or otherwise when any
    /// pair of edges crosses; a region that is not OK never intersects.
    /// </summary>
    protected static bool Intersect(CPolygonRegion2 pPoly1, CPolygonRegion2 pPoly2) {
        if (!pPoly1.IsOk() || !pPoly2.IsOk()) return false;

        if (VerticesInPoly(pPoly1, pPoly2)) return true;

        if (VerticesInPoly(pPoly2, pPoly1)) return true;

        if (VerticesOutOfAnyFace(pPoly1, pPoly2)) return false;

        return true;
    }

    protected static bool VerticesInPoly(CPolygonRegion2 pPoly1, CPolygonRegion2 pPoly2) {
        for (uint v=0; v<pPoly1.m_nEdges; v++) {
            if (pPoly2.IsInside(pPoly1.m_paEdges[v].vPos))
                return true;
        }
        return false;
    }

    /// <summary>
    /// Each edge is passed as a start point plus a direction vector (end minus start). Returns
    /// false as soon as any edge of pPoly1 crosses any edge of pPoly2, and true when none do.
    /// </summary>
    protected static bool VerticesOutOfAnyFace(CPolygonRegion2 pPoly1, CPolygonRegion2 pPoly2) {
        var pEdges1 = pPoly1.m_paEdges;
        var pEdges2 = pPoly2.m_paEdges;

        TVector2 vBase = pEdges1[(int)pPoly1.m_nEdges - 1].vPos;
        TVector2 vBase2 = new TVector2();
        TVector2 vBase4 = new TVector2();
        for (var v=0; v<pPoly1.m_nEdges; ++v) {
            TVector2 vEdge1 = pEdges1[v].vPos;
            GlobalMembers.SubVector(ref vBase2, vEdge1, vBase);

            TVector2 vEdgeP2 = pEdges2[(int)pPoly2.m_nEdges - 1].vPos;
            for (var q=0; q<pPoly2.m_nEdges; ++q) {
                TVector2 vEdgeC2 = pEdges2[q].vPos;
                GlobalMembers.SubVector(ref vBase4, vEdgeC2, vEdgeP2);

                if (GlobalMembers.geom2d_if_intersect_segment_segment(vBase.x, vBase.y, vBase2.x, vBase2.y, vEdgeP2.x, vEdgeP2.y, vBase4.x, vBase4.y))
                    return false;

                vEdgeP2 = vEdgeC2;
            }

            vBase = vEdge1;
        }
        return true;
    }


};
