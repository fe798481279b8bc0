/// <summary>
/// Only iGeometriaModelo holds state. Every method is empty or returns true, so both loop queries
/// answer true whatever was set or cleared.
/// </summary>
public class TPeticionSecuencia_Objetos3d
{
	public const uint FLAG_LOOP_PRINCIPAL = 1u;

	public int iGeometriaModelo;

	public void CopyFrom(TPeticionSecuencia_Objetos3d aSrc)
	{
	}

	public void Init()
	{
	}

	public void Reset()
	{
	}

	public bool IsLoopPrincipal()
	{
		return true;
	}

	public bool IsLoopSecundaria()
	{
		return true;
	}

	public void SetLoopPrincipal()
	{
	}

	public void SetLoopSecundaria()
	{
	}

	public void ClearLoopPrincipal()
	{
	}

	public void ClearLoopSecundaria()
	{
	}
}
