/// <summary>
/// 2D polygon with a heap vertex array. A count of 0 means not initialised.
/// </summary>
public class CPolygon2
{
    protected uint m_nVertices;
    protected TVector2[] m_paVertices;

    public CPolygon2()
    {
        m_nVertices = 0;
    }

    public int Init(uint nVertices)
    {
        // Init with the same count keeps the existing vertices. Any other count frees them and
        // allocates a zeroed array.
        if (nVertices != m_nVertices)
        {
            End();
            if (nVertices > 0)
            {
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
            m_paVertices = null;
            m_nVertices = 0;
        }
    }
    public bool IsOk() { return (m_nVertices != 0); }

    public uint GetNVertices() { return m_nVertices; }
    public TVector2 GetVertex(uint nVertex) { return m_paVertices[nVertex]; }
    public void SetVertex(uint nVertex, TVector2 vec) { m_paVertices[nVertex] = vec; }
    public TVector2[] GetVertices() { return m_paVertices; }

    /// <summary>
    /// Even-odd ray cast towards +x. When the point's y passes exactly through vertices, crossings
    /// are counted so that a vertex where the boundary passes straight through counts once and an
    /// extremum counts as zero or two.
    /// </summary>
    public bool IsInside(TVector2 vPos) {
        uint icount = 0;

        if (IsOk())
        {
            int i, j;	// Índices de los vértices...
            i = (int)m_nVertices - 1;
            j = 0;

            float ypos = vPos.y;
            float variacionY_lado = 0f;
            bool bHorizontalAnterior = false;
            // Records whether the closing edge (last to first vertex) is horizontal. The
            // wrap-around correction below is skipped in that case.
            bool bComprobarHaciaAtras = (m_paVertices[i].y == m_paVertices[j].y);
            for (uint v = m_nVertices; v>0; --v) {
                if (!(m_paVertices[i].y == m_paVertices[j].y))
                {	// No es horizontal...
                    if (!bHorizontalAnterior)
                    {	// El anterior no fue horizontal
                        // ¿está cortando la recta horizontal?
                        if (((m_paVertices[i].y >= ypos) && (m_paVertices[j].y <= ypos)) ||
                            ((m_paVertices[i].y <= ypos) && (m_paVertices[j].y >= ypos)))
                        {	// Lo está cortando...
                            // ¿cortará a la derecha de la posición?
                            if (m_paVertices[i].x + (m_paVertices[j].x - m_paVertices[i].x) * (vPos.y - m_paVertices[i].y) / (m_paVertices[j].y - m_paVertices[i].y) > vPos.x)
                                icount += 1;
                        }
                    }
                    // ¿este lado termina en la línea horizontal?
                    if (bHorizontalAnterior = (m_paVertices[j].y == vPos.y))
                        variacionY_lado = m_paVertices[j].y - m_paVertices[i].y;
                }
                else
                {	// Es horizontal, no hay que hacer nada...
                    // Se conserva bHorizontalAnterior para el siguiente lado no horizontal.
                }
                // Steps (i, j) around the ring: (n-1,0), (0,1), ... (n-2,n-1).
                i = j;
                if (++j == m_nVertices)
                    j = 0;
                // Si el anterior fue horizontal, hay que comprobar que el siguiente se halle en la misma dirección (dentro o fuera)...
                bHorizontalAnterior = bHorizontalAnterior && ((m_paVertices[j].y == m_paVertices[i].y) || ((m_paVertices[j].y - m_paVertices[i].y >= 0) ? (variacionY_lado >= 0) : (variacionY_lado < 0)));
            }
            // Hay que echar el ciclo de nuevo, para comprobar que no está ante un vértice horizontal...
            if (bHorizontalAnterior && // El último fue horizontal
                (!bComprobarHaciaAtras) && // I los inicios y finales son diferentes (no ocurre si es una sola arista)
                ((((int)m_nVertices) - 1 >= 0) && m_paVertices[(int)m_nVertices - 1].y == vPos.y) &&
                (m_paVertices[(int)m_nVertices - 1].x > vPos.x)) {
                // The last edge ended on the ray and continues into edge 0, which was counted
                // again at the start, so one crossing is removed. icount is unsigned, so this
                // relies on at least one crossing having been counted.
                icount -= 1;
            }
        }

        return ((icount & 1) == 1);
    }

    /// <summary>
    /// Writes the rotated and translated vertices into Pol, which must already hold at least as
    /// many vertices. The y result is negated, so y is mirrored as in a y-down frame.
    /// </summary>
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
    /// Reverses the vertex order if the signed value from PoligonoConvexo is negative. Returns
    /// false, unchanged, for non-convex or degenerate polygons.
    /// </summary>
    public static bool ForceConvexoAntiHorario(CPolygon2 pPoly) {
        bool bRet = true;
        var fArea = PoligonoConvexo(pPoly);
        if (fArea == 0) {
            bRet = false;
        }
        else {
            if (fArea < 0) {
                // Invierte los vértices...
                uint uIndex1 = 0;
                // Requires at least one vertex. With 0 this wraps to uint.MaxValue, though
                // PoligonoConvexo already returns 0 for fewer than 3.
                uint uIndex2 = pPoly.GetNVertices()-1;
                TVector2 temp = new TVector2();
                while (uIndex2 > uIndex1) {
                    temp = pPoly.GetVertex(uIndex1);
                    pPoly.SetVertex(uIndex1, pPoly.GetVertex(uIndex2));
                    pPoly.SetVertex(uIndex2, temp);
                    ++uIndex1;
                    --uIndex2;
                }
            }
        }
        return bRet;
    }

    /// <summary>
    /// Mirror of ForceConvexoAntiHorario: reverses the order when the value is positive.
    /// </summary>
    public static bool ForceConvexoHorario(CPolygon2 pPoly) {
        bool bRet = true;
        var fArea = PoligonoConvexo(pPoly);
        if (fArea == 0) {
            bRet = false;
        }
        else {
            if (fArea > 0) {
                // Invierte los vértices...
                uint uIndex1 = 0;
                uint uIndex2 = pPoly.GetNVertices()-1;
                TVector2 temp = new TVector2();
                while (uIndex2 > uIndex1) {
                    temp = pPoly.GetVertex(uIndex1);
                    pPoly.SetVertex(uIndex1, pPoly.GetVertex(uIndex2));
                    pPoly.SetVertex(uIndex2, temp);
                    ++uIndex1;
                    --uIndex2;
                }
            }
        }
        return bRet;
    }

    //	Toma nVertices vértices, construyendo un polígono.
    //	Si es convexo, devolvera el área si es positiva entonces el poligono es horario
    //	y negativa antihorario
    //	Tambien se pueden forzar los vertices a la posicion que queremos
    public static float PoligonoConvexo(CPolygon2 Poly) {
        bool bRet = true;
        uint nVertices = Poly.GetNVertices();
        float fde_area = 0.0f;
        if (nVertices >= 3) {
            // Hacemos una comprobación inicial que permita invertir los vértices
            // como están... (es más rápido que forzar y comproborar)
            TVector2 v1 = Poly.GetVertex(nVertices - 2);
            TVector2 v2 = Poly.GetVertex(nVertices - 1);
            TVector2 n = new TVector2();
            TVector2 w = new TVector2();
            TVector2 v3 = Poly.GetVertex(0);
            // n is the left normal of v1->v2, and n·(v3-v2) is the cross product. Its sign gives
            // the turn direction at v2.
            n.x = -(v2.y - v1.y);
            n.y = (v2.x - v1.x);
            GlobalMembers.SubVector(ref w, v3, v2);
            fde_area = GlobalMembers.DotProdVector(n, w);
            for (uint u=1; u<nVertices && bRet; u++) {
                v1 = v2;
                v2 = v3;
                v3 = Poly.GetVertex(u);
                n.x = -(v2.y - v1.y);
                n.y = (v2.x - v1.x);
                GlobalMembers.SubVector(ref w, v3, v2);
                float de_area = GlobalMembers.DotProdVector(n, w);
                if (de_area != 0.0f) {
                    if (fde_area == 0.0f) {
                        fde_area = de_area;
                    }
                    else {	// Si algún punto se sale de la recta, es no convexo
                        // Passes when both signs are equal or either is 0.
                        bRet = (fde_area >= 0 || de_area <= 0) && (fde_area <= 0 || de_area >= 0);
                    }
                }
            }

            if (bRet) {
                // Finalmente comprueba que no haya dos vértices contínuos
                uint last = nVertices - 1;
                v2 = Poly.GetVertex(last);
                for (uint u=0; u<(nVertices - 1) && bRet; u++) {
                    v3 = Poly.GetVertex(u);
                    n.x = -(v3.y - v2.y);
                    n.y = (v3.x - v2.x);
                    for (uint r=u+1; r<nVertices && bRet; r++) {
                        // Skips the edge's own start vertex. The end vertex gives 0, which passes
                        // anyway.
                        if (r != last) {
                            TVector2 vec1 = Poly.GetVertex(r);
                            GlobalMembers.SubVector(ref w, vec1, v3);
                            float de_area = GlobalMembers.DotProdVector(n, w);
                            bRet = (fde_area >= 0 || de_area <= 0) && (fde_area <= 0 || de_area >= 0);
                        }
                    }
                    last = u;
                    v2 = v3;
                }
            }
        }

        return bRet ? fde_area : 0.0f;
    }

    //	Serialisation
    public int Serialise(ISavRW _pRW)
    {
        // Order matters: the count is read or written before the array, and the two must stay
        // consistent.
        m_nVertices		= _pRW.savType(m_nVertices);
        m_paVertices	= _pRW.savStandardSerialise(m_paVertices);

        return 0;
    }


};
