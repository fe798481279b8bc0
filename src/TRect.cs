using System;

[Serializable]
public struct TRect
{
	public int x, y, w, h;

	// Default values
	public static readonly TRect Zero = new TRect(0, 0, 0, 0);
	/// <summary>
	/// Inverted extents, suited as a start value for growing a bounding rectangle.
	/// </summary>
	public static readonly TRect Min = new TRect(int.MaxValue, int.MaxValue, -int.MaxValue, -int.MaxValue);
	/// <summary>
	/// Sentinel with every field set; IsValid is false only when all four match.
	/// </summary>
	public static readonly TRect Invalid = new TRect(0x7f7f7f7f, 0x7f7f7f7f, 0x7f7f7f7f, 0x7f7f7f7f);

	// Constructors
	public TRect(int _x, int _y, int _w, int _h)
	{
		x = _x;
		y = _y;
		w = _w;
		h = _h;
	}

	// Public Methods

	public void CopyFrom(TRect aRect)
	{
		x = aRect.x;
		y = aRect.y;
		w = aRect.w;
		h = aRect.h;
	}

	/// <summary>
	/// Checks if the rect has ints at the
	/// default positions as invalid.
	/// </summary>
	/// <returns>
	/// True if x, y, w or h are different to
	/// 0x7f7f7f7f = TRect.Invalid.x, TRect.Invalid.y, TRect.Invalid.w, TRect.Invalid.h
	/// </returns>
	public bool IsValid()
	{
		// Any one differing field makes the rect valid.
		return (x != TRect.Invalid.x
			|| y != TRect.Invalid.y
			|| w != TRect.Invalid.w
			|| h != TRect.Invalid.h);
	}
}
