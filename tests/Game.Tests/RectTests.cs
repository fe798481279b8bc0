/*
 * Checks the rectangle helpers on hand-worked cases: intersection, union, point containment,
 * overlap, and clipping that also counts the cut columns and rows.
 */
using Xunit;

public class RectTests
{
	static (int, int, int, int) T(TRect r) => (r.x, r.y, r.w, r.h);

	[Fact]
	public void RectsIntersectClipAndJoin()
	{
		TRect d = new TRect();
		GlobalMembers.IntersectRect(ref d, new TRect(0, 0, 10, 10), new TRect(5, 5, 10, 10));
		Assert.Equal((5, 5, 5, 5), T(d));
		// The union takes the smallest left and top (0, -5) and the largest right and bottom (15,
		// 10), so it is 15 by 15.
		GlobalMembers.AddRect(ref d, new TRect(0, 0, 10, 10), new TRect(5, -5, 10, 10));
		Assert.Equal((0, -5, 15, 15), T(d));
		Assert.True(GlobalMembers.RectContains(new TRect(0, 0, 10, 10), 9, 0));
		// The right edge is exclusive, so x 10 falls outside, and rects that only touch at x 10 do
		// not overlap.
		Assert.False(GlobalMembers.RectContains(new TRect(0, 0, 10, 10), 10, 5));
		Assert.False(GlobalMembers.Intersect(new TRect(0, 0, 10, 10), new TRect(10, 0, 5, 5)));
		Assert.True(GlobalMembers.Intersect(new TRect(3, 3, 1, 1), new TRect(0, 0, 10, 10)));
	}

	[Fact]
	public void ClippingCountsTheHiddenColumnsAndRows()
	{
		TRect d = new TRect();
		TVectorI2 skip = new TVectorI2();
		// Offset by the second rect's origin, the first spans 97..107 by 52..62; clipped to
		// 100..105 by 50..58, it loses three columns on the left and no rows.
		Assert.True(GlobalMembers.IntersectClippingRect(ref d, ref skip, new TRect(-3, 2, 10, 10), new TRect(100, 50, 5, 8)));
		Assert.Equal((100, 52, 5, 6), T(d));
		Assert.Equal((3, 0), (skip.x, skip.y));
		Assert.False(GlobalMembers.IntersectClippingRect(ref d, ref skip, new TRect(-10, 0, 10, 10), new TRect(0, 0, 5, 5)));
	}
}
