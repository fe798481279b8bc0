/// <summary>
/// Creates a CGraphicsResourceLibrary in Init, loads it from a fixed data-file path and exposes it
/// through GetLibIntendencia. IsOk becomes true only when the library's own Init returns 0, and
/// that same code is Init's result. Init calls End first, so calling it again after a success drops
/// the previous library reference.
/// </summary>
public class CGestorGraficosJuegoPermanentes
{
	public CGestorGraficosJuegoPermanentes()
	{
		this.m_bOk = false;
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public int Init()
	{
		this.End();
		int result = 0;
		this.BorraVars();
		if (result == 0)
		{
			this.m_pLibIntendencia = new CGraphicsResourceLibrary();
			result = this.m_pLibIntendencia.Init("DATA\\INTENDENCIA\\Intendencia.grl");
		}
		this.m_bOk = (result == 0);
		return result;
	}

	public void End()
	{
		if (this.IsOk())
		{
			this.m_bOk = false;
			this.LiberaVars();
		}
	}

	public CGraphicsResourceLibrary GetLibIntendencia()
	{
		return this.m_pLibIntendencia;
	}

	private void BorraVars()
	{
		this.m_pLibIntendencia = null;
	}

	private void LiberaVars()
	{
		this.m_pLibIntendencia = null;
	}

	private bool m_bOk;

	private CGraphicsResourceLibrary m_pLibIntendencia;
}
