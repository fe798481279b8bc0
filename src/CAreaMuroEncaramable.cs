/// <summary>
/// Variant of CAreaMuro with type TIPOAREA_MUROENCARAMABLE: it sets usable flag 512 before calling
/// CAreaMuro's Init, and its tooltip is the global string under key MENC.
/// </summary>
public class CAreaMuroEncaramable : CAreaMuro
{
	public CAreaMuroEncaramable()
	{
		m_TipoArea = TipoArea.TIPOAREA_MUROENCARAMABLE;
	}

	public override string GetToolTip()
	{
		return Globals.g_pGestorStrGlobal.FindString("MENC", false);
	}

	public override int Init(int iEscenario, TPared pPared)
	{
		End();
		BorraVars();
		if (base.Init(iEscenario, pPared) != 0)
		{
			LiberaVars();
			base.End();
		}
		if (!IsOk())
		{
			return 1;
		}
		return 0;
	}

	public override void End()
	{
		if (IsOk())
		{
			LiberaVars();
			base.End();
		}
	}

	private void BorraVars()
	{
		m_FlagsUsable.Set(512u);
	}

	private void LiberaVars()
	{
	}
}
