/*
 * Checks the geometry and vector helpers on hand-worked cases: quadratic roots come back low then
 * high with their count, each segment is a start and a direction, distances to a segment are
 * signed by side, and turns are about z.
 */
using Xunit;

public class GeometryTests
{
	[Fact]
	public void QuadraticRootsComeInOrder()
	{
		float lo = 0f, hi = 0f;
		Assert.Equal(2u, Geometry.math_solve_quadratic_equation(1f, -3f, 2f, ref lo, ref hi));
		Assert.Equal((1f, 2f), (lo, hi));
		// -x²-x+6 has roots -3 and 2; a negative leading coefficient still gives the lower root
		// first.
		Assert.Equal(2u, Geometry.math_solve_quadratic_equation(-1f, -1f, 6f, ref lo, ref hi));
		Assert.Equal((-3f, 2f), (lo, hi));
		Assert.Equal(0u, Geometry.math_solve_quadratic_equation(1f, 0f, 1f, ref lo, ref hi));
	}

	[Fact]
	public void CrossingSegmentsMeetWhereBothParametersSay()
	{
		float l = 0f, m = 0f;
		// (0,0)->(2,0) and (1,-1)->(1,3): they meet at (1,0).
		Assert.Equal(1, Geometry.geom2d_point_intersect_segment_segment(0f, 0f, 2f, 0f, 1f, -1f, 0f, 4f, ref l, ref m));
		// The crossing is 1 of the first direction's 2 and 1 of the second's 4 from their starts.
		Assert.Equal((0.5f, 0.25f), (l, m));
		// The same cross the other way round gives the parameters swapped over.
		Assert.Equal(1, Geometry.geom2d_point_intersect_segment_segment(1f, -1f, 0f, 4f, 0f, 0f, 2f, 0f, ref l, ref m));
		Assert.Equal((0.25f, 0.5f), (l, m));
		// Too short to reach, and parallel.
		Assert.Equal(0, Geometry.geom2d_point_intersect_segment_segment(0f, 0f, 0.5f, 0f, 1f, -1f, 0f, 4f, ref l, ref m));
		Assert.Equal(0, Geometry.geom2d_point_intersect_segment_segment(0f, 0f, 4f, 0f, 0f, 1f, 4f, 0f, ref l, ref m));
	}

	[Fact]
	public void SignedDistanceToASegmentTakesTheSideAndTheEnds()
	{
		Assert.Equal(2f, Geometry.geom2d_signed_dist_point_to_segment(1f, 2f, 0f, 0f, 4f, 0f));
		Assert.Equal(-2f, Geometry.geom2d_signed_dist_point_to_segment(1f, -2f, 0f, 0f, 4f, 0f));
		// Past the end the distance is to the endpoint: (3,4) away is 5, positive on the left.
		Assert.Equal(5f, Geometry.geom2d_signed_dist_point_to_segment(7f, 4f, 0f, 0f, 4f, 0f));
		Assert.Equal(-5f, Geometry.geom2d_signed_dist_point_to_segment(-3f, -4f, 0f, 0f, 4f, 0f));
	}
}

public class VectorTests
{
	[Fact]
	public void AQuarterTurnTakesXOntoYAndTheCrossProductFollowsTheRightHand()
	{
		TVector3 d = new TVector3();
		// (2,0,3) turned a quarter becomes (0,2,3) and is added to (10,0,1), z included.
		GlobalMembers.AddRotatedVectorZ(ref d, new TVector3(10f, 0f, 1f), new TVector3(2f, 0f, 3f), 0f, 1f);
		Assert.Equal((10f, 2f, 4f), (d.x, d.y, d.z));
		GlobalMembers.RotateVectorZ(ref d, new TVector3(0f, 2f, 3f), 0f, 1f);
		Assert.Equal((-2f, 0f, 3f), (d.x, d.y, d.z));
		GlobalMembers.CrossProdVector(ref d, new TVector3(1f, 0f, 0f), new TVector3(0f, 1f, 0f));
		Assert.Equal((0f, 0f, 1f), (d.x, d.y, d.z));
	}
}
