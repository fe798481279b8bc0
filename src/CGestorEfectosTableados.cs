/// <summary>
/// Creates two new CBitmap objects in Init and hands them out through the two getters, while m_bOk
/// records whether Init has run. Init first calls End, which clears both references only while
/// m_bOk is true, so a repeat call replaces them with fresh objects. Until Init runs, both getters
/// return null.
/// </summary>
public class CGestorEfectosTableados
{
	public CGestorEfectosTableados()
	{
		this.m_bOk = false;
	}

	public int Init()
	{
		// Nothing in Init can fail, so result stays 0 and Init always returns 0 with m_bOk set to
		// true.
		int result = 0;
		this.End();
		this.BorraVars();
		this.m_pLupaFrancotirador = new CBitmap();
		this.m_pPrismaticos = new CBitmap();
		this.m_bOk = (result == 0);
		return result;
	}

	public void End()
	{
		if (this.IsOk())
		{
			this.LiberaVars();
			this.m_bOk = false;
		}
	}

	public bool IsOk()
	{
		return this.m_bOk;
	}

	public CBitmap GetBitmapLupaFrancotirador()
	{
		return this.m_pLupaFrancotirador;
	}

	public CBitmap GetBitmapPrismaticos()
	{
		return this.m_pPrismaticos;
	}

	private void BorraVars()
	{
		this.m_pLupaFrancotirador = null;
		this.m_pPrismaticos = null;
	}

	private void LiberaVars()
	{
		this.m_pLupaFrancotirador = null;
		this.m_pPrismaticos = null;
	}

	private bool m_bOk;

	private CBitmap m_pLupaFrancotirador;

	private CBitmap m_pPrismaticos;
}
