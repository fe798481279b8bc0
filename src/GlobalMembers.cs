public static partial class GlobalMembers
{
	/// <summary> The pedestrian motor's state of slow swimming (CMotorPeaton.m_uEstado). </summary>
	public const uint NADANDO_LENTO = 141u;
	/// <summary>
	/// Segments are P+t*D0 and Q+s*D1. True only when both parameters lie in [0,1) of a proper
	/// crossing; parallel or collinear segments (zero cross product) always return false.
	/// </summary>
	public static bool geom2d_if_intersect_segment_segment(float _x0, float _y0, float _Dx0, float _Dy0,
		float _x1, float _y1, float _Dx1, float _Dy1)
	{
		float _Cross = _Dy0 * _Dx1 - _Dx0 * _Dy1;
		float QPx = _x1 - _x0;
		float QPy = _y1 - _y0;
		float _QPxD1 = _Dx1 * QPy - _Dy1 * QPx; // xcr = [Q-P, D1]
		float _QPxD0 = _Dx0 * QPy - _Dy0 * QPx; // xcr = [Q-P, D0]
		// Both cross products are compared against _Cross instead of being divided by it, so the
		// sign of _Cross decides which way the inequalities run.
		if (_Cross > 0)
		{
			if (_QPxD1 >= 0 && _QPxD0 >= 0)
				if (_QPxD1 < _Cross && _QPxD0 < _Cross)
					return true;
		}
		else if (_Cross < 0)
		{
			if (_QPxD1 <= 0 && _QPxD0 <= 0)
				if (_QPxD1 > _Cross && _QPxD0 > _Cross)
					return true;
		}

		return false;
	}
}
