/*
 * Holds a polygon's vertices and classifies a point against it by summing winding-table increments
 * as the vertices move between the four quadrants around the point, which handles concave
 * outlines. Init sizes the array, SetVertex fills it, and IsInside reads it through N, X and Y.
 */
using System;

public class CPolygon2Concavo
{
    protected UInt32 m_nVertices;	//	// Numero de vertices del poligono
    protected TVector2[] m_paVertices;	//	// Listra de vertices.

    public CPolygon2Concavo()
    {
        m_nVertices = 0;
    }

    /// <summary>
    /// Reallocates only when the count changes, so the same count keeps the old vertices; a count
    /// of 0 releases the array and returns 1.
    /// </summary>
    public int Init(UInt32 nVertices)
    {
        if (nVertices != m_nVertices)
        {
            End();

            if (nVertices > 0)
            {
                m_paVertices = new TVector2[nVertices];

                m_nVertices = nVertices;

            }
        }
        
        if (!IsOk())
        {
            return 1;
        }

        return 0;
    }

    public void End()
    {
        if (IsOk())
        {
            m_paVertices = null;
            m_nVertices = 0;
        }
    }

    public bool IsOk()
    {
        return (m_nVertices != 0);
    }

    public uint GetNVertices()
    {
        return m_nVertices;
    }

    public TVector2 GetVertex(uint nVertex)
    {
        return m_paVertices[nVertex];
    }

    public void SetVertex(uint nVertex, TVector2 vec)
    {
        m_paVertices[nVertex] = vec;
    }

    /// <summary>
    /// Both the on-border result 1 and the inside result 2 yield true.
    /// </summary>
    public bool IsInside(TVector2 vPos)
    {
        if (geom2d_is_point_in_general_poly(vPos.x, vPos.y) != 0)
        {
            return true;
        }
        return false;
    }

    public uint N() { return m_nVertices; }
    public float X(uint n) { return m_paVertices[n].x; }
    public float Y(uint n) { return m_paVertices[n].y; }


    // Devuelve 0 si el punto esta fuera, 1 si esta sobre el borde y 2 si esta dentro.
    int geom2d_is_point_in_general_poly(float _x, float _y)
    {
        short[] aWindingTable = { 0, 1, -1, 2, -1, 0, 2, 1, 1, 2, 0, -1, 2, -1, 1, 0 };

        int wn = 0;
        int n = (int)N();
        float dx = X((uint)(n - 1)) - _x;
        float dy = Y((uint)(n - 1)) - _y;
        // Bit 2 is set when the vertex lies below the point and bit 1 when it lies to its left.
        uint quadrant_mask = (uint)(((dy < 0f) ? 2 : 0) | ((dx < 0f) ? 1 : 0));

        if (dx == 0f && dy == 0f) return 1;

        for (int i = 0; i < n; ++i)
        {
            float tdx = X((uint)i) - _x;
            float tdy = Y((uint)i) - _y;

            if (tdx == 0f && tdy == 0f)
            {
                return 1; /* Vertex case */
            }

            uint quadrant = (uint)(((tdy < 0f) ? 2 : 0) | ((tdx < 0f) ? 1 : 0));

            if (quadrant != quadrant_mask) /* transition */
            {
                if (tdy == dy && tdy == 0f)
                {
                    return 1; 	/* horizontal edge case */
                }

                if (tdx == dx && tdx == 0f)
                {
                    return 1;   /* vertical edge case */
                }

                // Index is the current quadrant plus the previous quadrant times 4. Example:
                // square (0,0),(1,0),(1,1),(0,1) with point (0.5,0.5) starts at quadrant 1 and
                // visits 3,2,0,1, reading entries 7,14,8,1; each is 1, so wn reaches 4.
                int inc = aWindingTable[(int)quadrant | ((int)quadrant_mask << 2)];
                // Entry 2 marks a jump to the opposite quadrant; the cross-product sign picks +2
                // or -2, and equal products put the point on the edge.
                if (inc == 2)
                {
                    float fA = dx * tdy;
                    float fB = tdx * dy;
                    if (fA == fB)
                    {
                        return 1; /* edge case */
                    }

                    if (fA > fB) wn += 2;
                    else
                        wn -= 2;
                }
                else
                {
                    wn += inc;
                }
            }
            dx = tdx;
            dy = tdy;
            quadrant_mask = quadrant;
        }

        // Only a nonzero multiple of 4 counts as inside.
        if (wn == 0 || ((wn & 3) != 0)) return 0;

        return 2;
    }
}
