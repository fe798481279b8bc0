/// <summary>
/// Stores a 3D polygon as a vertex count plus an array of TVector3 that Init allocates. Init
/// reallocates only when the count changes, so calling it again with the same count keeps the
/// existing vertices, and a count of 0 leaves the polygon empty with IsOk false. Vertex access
/// indexes the array directly.
/// </summary>
public class CPolygon3
{
    protected uint m_nVertices;
    protected TVector3[] m_paVertices;

    public CPolygon3()
    {
        m_nVertices = 0;
    }

    public int Init(uint nVertices)
    {
        if (nVertices != m_nVertices)
        {
            End();
            if (nVertices > 0)
            {
                m_paVertices = new TVector3[nVertices];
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
    public TVector3 GetVertex(uint nVertex) { return m_paVertices[nVertex]; }
    public void SetVertex(uint nVertex, TVector3 vec) { m_paVertices[nVertex] = vec; }
}
