/// <summary>
/// Maps a laser-trace color index to its RGB bytes from a fixed table.
/// </summary>
public class TiposColorTrazasLaser
{
	private static TColor[] s_TablaColoresTrazasLaser = new TColor[9]
	{
		new TColor
		{
			r = 0,
			g = 0,
			b = 0
		},
		new TColor
		{
			r = 128,
			g = 0,
			b = 0
		},
		new TColor
		{
			r = 0,
			g = 128,
			b = 0
		},
		new TColor
		{
			r = 0,
			g = 0,
			b = 128
		},
		new TColor
		{
			r = 128,
			g = 128,
			b = 0
		},
		new TColor
		{
			r = 0,
			g = 128,
			b = 128
		},
		new TColor
		{
			r = 64,
			g = 0,
			b = 128
		},
		new TColor
		{
			r = 128,
			g = 64,
			b = 0
		},
		new TColor
		{
			r = 128,
			g = 128,
			b = 128
		}
	};

	/// <summary>
	/// The index must be 0 to 8, the table's size; any other value throws IndexOutOfRangeException.
	/// </summary>
	public static void GetRGBTipoColorTrazaLaser(uint uTCL, ref byte uR, ref byte uG, ref byte uB)
	{
		uR = s_TablaColoresTrazasLaser[uTCL].r;
		uG = s_TablaColoresTrazasLaser[uTCL].g;
		uB = s_TablaColoresTrazasLaser[uTCL].b;
	}
}
