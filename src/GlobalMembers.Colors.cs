/*
 * Unpacks and packs 32-bit colors per channel using each GE_TColorSpaceInfo's mask and two shift
 * counts; GE_ConvertColor unpacks with the source layout and repacks with the destination one.
 */
using System.Runtime.CompilerServices;


public static partial class GlobalMembers
{
	public static void GE_GetColor(uint color, GE_TColorSpaceInfo ColorSpace, ref uint r, ref uint g, ref uint b)
	{
		r = (color & ColorSpace.maskR);
		// Example: maskR 0xF800, shlR 11, shrR 3 maps 0xF800 to 31, then 248.
		r >>= ColorSpace.shlR;
		r <<= ColorSpace.shrR;

		g = (color & ColorSpace.maskG);
		g >>= ColorSpace.shlG;
		g <<= ColorSpace.shrG;

		b = (color & ColorSpace.maskB);
		b >>= ColorSpace.shlB;
		b <<= ColorSpace.shrB;
	}

	public static uint GE_MakeColor(uint r, uint g, uint b)
	{
		return (r | (g << 8) | (b << 16));
	}

	public static uint GE_MakeColor(uint r, uint g, uint b, GE_TColorSpaceInfo ColorSpace)
	{
		uint gen_color;

		// Channels are joined with +, so overlapping bits carry instead of merging.
		gen_color = (r >> ColorSpace.shrR << ColorSpace.shlR) + (g >> ColorSpace.shrG << ColorSpace.shlG) +
		            (b >> ColorSpace.shrB << ColorSpace.shlB);

		return gen_color;
	}

	public static uint GE_ConvertColor(uint color, GE_TColorSpaceInfo ColorSpaceSrc, GE_TColorSpaceInfo ColorSpaceDest)
	{
		uint r = 0, g = 0, b = 0;

		GE_GetColor(color, ColorSpaceSrc, ref r, ref g, ref b);
		color = GE_MakeColor(r, g, b, ColorSpaceDest);

		return color;
	}
}
