/// <summary>
/// Variant of CAreaMuro with type TIPOAREA_MUROESCALABLE, whose tooltip is the global string under
/// key MESC; Init and End only wrap CAreaMuro's and add no state.
/// </summary>
public class CAreaMuroEscalable : CAreaMuro
{
	public CAreaMuroEscalable()
	{
		m_TipoArea = TipoArea.TIPOAREA_MUROESCALABLE;
	}

	public override string GetToolTip()
	{
		return Globals.g_pGestorStrGlobal.FindString("MESC", false);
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
	}

	private void LiberaVars()
	{
	}
}
