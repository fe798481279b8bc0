/// <summary>
/// Stores a 3D polygon like CPolygon3, but counts up to 20 reuse the object's preallocated
/// m_aVerticesStatic buffer, so small polygons avoid allocating; larger counts get a new array.
/// Because that buffer is kept across End and Init, values left from an earlier use stay in place
/// until they are overwritten.
/// </summary>
public class CPolygon3_Static {
    private const int MAXVERTICES = 20;

	protected uint m_nVertices;
	protected TVector3[] m_paVertices;

    protected TVector3[] m_aVerticesStatic = new TVector3[MAXVERTICES];

	public CPolygon3_Static() {
		m_nVertices = 0;
		m_paVertices = null;
	}

	public int Init(uint nVertices) {
		if (nVertices != m_nVertices) {
			End();
			if (nVertices > 0) {
                if (nVertices <= MAXVERTICES)
                    m_paVertices = m_aVerticesStatic;
                else
				    m_paVertices = new TVector3[nVertices];
                if (m_paVertices != null) {
					m_nVertices = nVertices;
				}
			}
		}
		
		if (IsOk())
			return 0;	// exito
		else
			return 1;	// fallo
	}

	public void End() {
		if (IsOk()) {
			m_paVertices = null;
			m_nVertices = 0;
		}
	}
	public bool IsOk() { return (m_nVertices != 0); }

	public uint GetNVertices() { return m_nVertices; }
	public TVector3 GetVertex(uint nVertex) { return m_paVertices[nVertex]; }
	public void SetVertex(uint nVertex, TVector3 vec) { m_paVertices[nVertex] = vec; }
};
