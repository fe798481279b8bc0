/// <summary>
/// Pressed states of the direction keys, Ctrl, turbo and super-turbo, sent as pilot control input.
/// </summary>
public class TMsgPilotoInfoControl
{
	public bool bLeftKey;

	public bool bRightKey;

	public bool bUpKey;

	public bool bDownKey;

	public bool bCtrl;

	public bool bTurbo;

	public bool bSuperTurbo;

	public TMsgPilotoInfoControl()
	{
		bCtrl = false;
	}
}
