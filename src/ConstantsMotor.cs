/// <summary>
/// Constants under the name the electric fence uses: its render volume is the rectangle
/// init_vol_render fills, four corners.
/// </summary>
public static class ConstantsMotor
{
	public const uint NUM_VERTICES_VOL_RENDER = 4;
}
