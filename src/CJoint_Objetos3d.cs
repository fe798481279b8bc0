/// <summary>
/// Only m_pos is stored, and nothing here assigns it, so the pivot keeps its default. Flags and
/// parent read 0, the name reads "&lt;NOWT&gt;", and SetFlags discards its value.
/// </summary>
public class CJoint_Objetos3d
{
	public const uint F_AUTOORIENTAR = 1u;

	private TVector3 m_pos;

	public uint GetFlags()
	{
		return 0u;
	}

	public int GetPadre()
	{
		return 0;
	}

	public string GetNombre()
	{
		return "<NOWT>";
	}

	public TVector3 GetPivote()
	{
		return m_pos;
	}

	public void SetFlags(uint f)
	{
	}

	protected uint Flags()
	{
		return 0u;
	}

	protected int Padre()
	{
		return 0;
	}

	protected string Nombre()
	{
		return "<NOWT>";
	}

	protected TVector3 Pivote()
	{
		return m_pos;
	}
}
