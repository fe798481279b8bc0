/// <summary>
/// Constants under the name the vehicle filters use: RAD_TO_DEG turns radians into degrees.
/// </summary>
public static class GLOBALS
{
	public const float RAD_TO_DEG = 180f / (float)System.Math.PI;
}
