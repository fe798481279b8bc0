using UnityEngine;

using float2 = Unity.Mathematics.float2;
using int2 = Unity.Mathematics.int2;

using Unity.Mathematics;

using static Unity.Mathematics.math;

using UnityMath = UnityEngine.Mathf;

///////////////////////////////////////////
// A global utility class.
///////////////////////////////////////////

public static class Geometry
{
	//=========================================================================
	// CONSTANTS
	//=========================================================================

	public const double max_flt = 3.402823e+38;

    /// <summary>
    /// Bit flags for segment–shape crossings; box and circle tests OR them together, so 7 means
    /// both ends inside and crossing, 5 start inside, 6 end inside.
    /// </summary>
    public const int g2d_isc_no_contact = 0x0;
    public const int g2d_isc_start_point_contained = 0x1;
    public const int g2d_isc_end_point_contained = 0x2;
    public const int g2d_isc_intersects = 0x4;

    /// <summary>
    /// Sequential codes, not flags: a box test returns exactly one of these.
    /// </summary>
    public const int g2d_icc_no_overlap = 0;
    public const int g2d_icc_first_contained_in_second = 1;
    public const int g2d_icc_second_contained_in_first = 2;
    public const int g2d_icc_overlapped = 3;

    public const int g2d_ipi_point_outside = 0x0;
    public const int g2d_ipi_point_on_border = 0x1;
    public const int g2d_ipi_point_inside = 0x2;

    /// <summary>
    /// Clip result codes; geom2d_clip_segment_to_semiplane returns the same values as plain
    /// literals 0, 1, 2 and 4.
    /// </summary>
    public const int g2d_cs_segment_intact = 0x00;
    public const int g2d_cs_segment_start_point_clipped = 0x01;
    public const int g2d_cs_segment_end_point_clipped = 0x02;
    public const int g2d_cs_segment_eliminated = 0x04;

	//=========================================================================
	// METHODS
	//=========================================================================

    // By the way, the so called 'safety-version' is more precise and safer than
    // the barebone version, thus it should be the version used in all
    // projects

    /*=========================================================================

		math_solve_quadratic_equation_safely

	---------------------------------------------------------------------------
	Function description
	Safety version of math_solve_quadratic_equation.

	Parameters description
    See description of math_solve_quadratic_equation
	===========================================================================*/
    public static uint math_solve_quadratic_equation_safely(float _a, float _b, float _c, ref float _rlo, ref float _rhi)
    {
        // Discriminant in double so b*b and 4ac do not round away a small positive difference
        // before the sign test.
        double t = _b*_b - 4.0*_a*_c;

        if( t < 0.0 )
        {
            return 0; // no real solutions
        }
        else if( t == 0.0 )
        {
            // A trick to ensure that we do things in the safest way from a numeric point of view:

            if( abs(_a*max_flt) > abs(0.5*_b) )
            {
                // Double root -b/(2a); the guard above keeps the quotient inside float range, so a
                // tiny or zero a falls to the next branch instead of dividing.
                _rlo = (float)((-0.5*_b)/_a);
                _rhi = _rlo;
                return 1;
            }
            else
            if( abs(_b*max_flt) > abs(2.0*_c) )
            {
                // Same double root written as -2c/b, usable when a is too small relative to b;
                // e.g. a=0, b=2, c=-4 is not reached here because t=4 is nonzero.
                _rlo = (float)((-2.0*_c)/_b);
                _rhi = _rlo;
                return 1;
            }

            return 0; // no real solutions
        }

        // Picks the sign that adds magnitudes, q = -(b + sign(b)*sqrt(t))/2, so no cancellation;
        // e.g. a=1, b=-3, c=2 gives q=3, roots q/a=3 and c/q=0.6667... wait, c/q=2/3.
        double numerator = (_b < 0f) ? 0.5*(-_b + sqrt((float)t)) : -0.5*(_b + sqrt((float)t));

        // Each root is accepted only when its quotient fits in float range; a=0 with b nonzero
        // keeps just c/q, the linear root.
        bool is_num_good = abs(_a*max_flt) > abs(numerator);
        bool is_cst_good = abs(numerator*max_flt) > abs(_c);

        if( is_num_good && is_cst_good )
        {
            _rlo = (float)(numerator/(double)_a);
            _rhi = (float)(_c/numerator);

            // The two formulas do not yield roots in a fixed order, so they are sorted to keep
            // _rlo <= _rhi.
            if( _rhi < _rlo ) // order
            {
                float tmp = _rlo;
                _rlo = _rhi;
                _rhi = tmp;
            }

            return 2;
        }
        else
        if( is_num_good )
        {
            _rlo = _rhi = (float)(numerator/(double)_a);
            return 1;
        }
        else
        if( is_cst_good )
        {
            _rlo = _rhi = (float)(_c/numerator);
            return 1;
        }

        // Neither quotient fits: reported as no real roots and the out parameters are left
        // unchanged.
        return 0;
    }

    /*=========================================================================

		math_solve_quadratic_equation

	---------------------------------------------------------------------------
	Function description
	Solves the reduced quadratic equation ax^2 + bx + c, ie. returns the roots,
    if any, of the binomium returning their vaue in out parameters _rl and _ru.

    It returns the number of distinct solutions.

    It's _NOT_ safe when some of the 'a','b','c' terms are very big or very
    small compared to the others, it may be devising if not numerically bad.

	Parameters description
	===========================================================================*/
    public static uint math_solve_quadratic_equation(float _a, float _b, float _c, ref float _rlo, ref float _rhi)
    {
        // No guard on a here: a=0 divides by zero and gives infinities or NaN in the outputs.
        double t = _b*_b - 4.0*_a*_c;

        if( t < 0.0 )
        {
            return 0; // no real solutions
        }
        else if( t == 0.0 )
        {
            // Double root -b/(2a) computed in float.
            _rlo = _rhi = -0.5f*_b/_a;
            return 1;
        }

        // Same cancellation-free root pair as the safe version, but without range checks.
        double numerator = ( _b < 0f ) ? 0.5*(-_b + sqrt((float)t)) : -0.5*(_b + sqrt((float)t));

        _rlo = (float)(numerator/(double)_a);
        _rhi = (float)(_c/numerator);

        if( _rhi < _rlo ) // order
        {
            float tmp = _rlo;
            _rlo = _rhi;
            _rhi = tmp;
        }

        return 2;
    }

    /*=========================================================================

		geom2d_if_intersect_line_line

	---------------------------------------------------------------------------
	Function description

	Returns 1 if lines 0 and 1 intersect (they're not parallel).

    ---

	Implementation Notes
	Given

    P_0(lambda) = (x0,y0) + lambda*(Dx0,Dy0)
    P_1(mu) = (x1,y1) + mu*(Dx1,Dy1)

    lambda and mu satisfy

    ( Dx0 -Dx1   ) ( lambda ) = ( x1 - x0 )
    ( Dy0 -Dy1   ) ( mu     ) = ( y1 - y0 )
	===========================================================================*/
    public static int geom2d_if_intersect_line_line(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1)
    {
        // Cross product of the two directions; zero means parallel or a zero-length direction.
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;

        if( det == 0 )
        {
            return g2d_isc_no_contact;
        }

        // Literal 1 as success; not g2d_isc_start_point_contained in meaning.
        return 1;
    }

    /*=========================================================================

		geom2d_point_intersect_line_line

	---------------------------------------------------------------------------
	Function description

	Returns 1 if lines 0 and 1 intersect (they're not parallel) and sets
    _lambda and _mu accordingly. Otherwise returns 0.

	Implementation Notes
	Given

    P_0(lambda) = (x0,y0) + lambda*(Dx0,Dy0)
    P_1(mu) = (x1,y1) + mu*(Dx1,Dy1)

    lambda and mu satisfy

    ( Dx0 -Dx1   ) ( lambda ) = ( x1 - x0 )
    ( Dy0 -Dy1   ) ( mu     ) = ( y1 - y0 )
	===========================================================================*/
    public static int geom2d_point_intersect_line_line(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1, ref float _lambda, ref float _mu)
    {
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;
        float x1mx0 = _x1-_x0;
        float y1my0 = _y1-_y0;

        if( det == 0 )
        {
            return g2d_isc_no_contact;
        }

        // These are det*lambda and det*mu (Cramer numerators); dividing comes later so tests can
        // compare against det directly.
        float lambda = (_Dx1*y1my0 - _Dy1*x1mx0);
        float mu = (_Dx0*y1my0 - _Dy0*x1mx0);

        // Extra safe-scope division
		if( abs(lambda) < max_flt*abs(det) && abs(mu) < max_flt*abs(det) )
		{
			_lambda = lambda / det;
			_mu = mu / det;

        	return 1;
		}

        return g2d_isc_no_contact;
    }

    /*=========================================================================

		geom2d_if_intersect_segment_segment

	---------------------------------------------------------------------------
	Function description

	Returns 1 if segments 0 and 1 cross each other, 0 otherwise.

	Implementation Notes
	Given

    P_0(lambda) = (x0,y0) + lambda*(Dx0,Dy0)
    P_1(mu) = (x1,y1) + mu*(Dx1,Dy1)

    lambda and mu satisfy

    ( Dx0 -Dx1   ) ( lambda ) = ( x1 - x0 )
    ( Dy0 -Dy1   ) ( mu     ) = ( y1 - y0 )
	===========================================================================*/
    public static int geom2d_if_intersect_segment_segment(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1)
    {
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;
        float x1mx0 = _x1-_x0;
        float y1my0 = _y1-_y0;

		float _lambda, _mu;

        _lambda = (_Dx1*y1my0 - _Dy1*x1mx0);
        _mu = (_Dx0*y1my0 - _Dy0*x1mx0);

 		/*
 		Cheaper test: _lambda and _mu are solutions by 'plane symmetry' of equivalent
 		equations up to normalization of _Dx0,_Dy0,_Dx1,_Dy1 and your attempt is equivalent
 		to normalizing test interval [.f,1.f] of _lambda and _mu to [-1.f,0.f]
		*/

		if(
			( det > 0 && _lambda >= 0f && _mu >= 0f && _lambda < det && _mu < det  ) ||
			( det < 0 && _lambda <= 0f && _mu <= 0f && _lambda > det && _mu > det  )
		)
		{
			// Start points count as crossing, end points (parameter exactly 1) do not, so chained
			// segments are not hit twice at shared vertices.
			return 1;
		}

		return g2d_isc_no_contact;
    }

    /*=========================================================================

		geom2d_point_intersect_segment_segment

	---------------------------------------------------------------------------
	Function description

	Returns 1 if segments 0 and 1 intersect and sets _lambda and _mu accordingly,
    otherwise returns 0.

	Implementation Notes
	Given

    P_0(lambda) = (x0,y0) + lambda*(Dx0,Dy0)
    P_1(mu) = (x1,y1) + mu*(Dx1,Dy1)

    lambda and mu satisfy

    ( Dx0 -Dx1   ) ( lambda ) = ( x1 - x0 )
    ( Dy0 -Dy1   ) ( mu     ) = ( y1 - y0 )
	===========================================================================*/
    public static int geom2d_point_intersect_segment_segment(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1, ref float _lambda, ref float _mu)
    {
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;
        float x1mx0 = _x1-_x0;
        float y1my0 = _y1-_y0;

        float lambda = (_Dx1*y1my0 - _Dy1*x1mx0);
        float mu = (_Dx0*y1my0 - _Dy0*x1mx0);

 		/*
 		Cheaper test: _lambda and _mu are solutions by 'plane symmetry' of equivalent
 		equations up to normalization of _Dx0,_Dy0,_Dx1,_Dy1 and your attempt is equivalent
 		to normalizing test interval [.f,1.f] of _lambda and _mu to [-1.f,0.f]
		*/

		if(
			( det > 0 && lambda >= 0f && mu >= 0f && lambda < det && mu < det  ) ||
			( det < 0 && lambda <= 0f && mu <= 0f && lambda > det && mu > det  )
		)
		{
			/* Given the above condition on _lambda and _mu, 'det' is not 0. */
			_lambda = lambda / det;
			_mu = mu / det;

        	return 1;
		}

		return g2d_isc_no_contact;
    }

    /*=========================================================================

		geom2d_if_intersect_or_overlap_segment_segment

	---------------------------------------------------------------------------
	Function description

	Returns 1 if segments 0 and 1 intersect
    or if they overlap.

	Implementation Notes
	Given

    P_0(lambda) = (x0,y0) + lambda*(Dx0,Dy0)
    P_1(mu) = (x1,y1) + mu*(Dx1,Dy1)

    lambda and mu satisfy

    ( Dx0 -Dx1   ) ( lambda ) = ( x1 - x0 )
    ( Dy0 -Dy1   ) ( mu     ) = ( y1 - y0 )
	===========================================================================*/
    public static int geom2d_if_intersect_or_overlap_segment_segment(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1)
    {
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;
        float x1mx0 = _x1-_x0;
        float y1my0 = _y1-_y0;

		float _lambda, _mu;

        _lambda = (_Dx1*y1my0 - _Dy1*x1mx0);
        _mu = (_Dx0*y1my0 - _Dy0*x1mx0);

 		/*
 		Cheaper test: _lambda and _mu are solutions by 'plane symmetry' of equivalent
 		equations up to normalization of _Dx0,_Dy0,_Dx1,_Dy1 and your attempt is equivalent
 		to normalizing test interval [.f,1.f] of _lambda and _mu to [-1.f,0.f]
		*/

		if(
			( det > 0 && _lambda >= 0f && _mu >= 0f && _lambda < det && _mu < det  ) ||
			( det < 0 && _lambda <= 0f && _mu <= 0f && _lambda > det && _mu > det  )
		)
		{
        	return 1;
		}

		// Parallel and lambda numerator zero means the start of segment 1 lies on line 0: the
		// segments are collinear and may overlap.
		if( det == 0f && _lambda == 0f )
		{
			// there's something to test

			float U2UP = x1mx0*_Dx0 + y1my0*_Dy0;
			float UP2VP = _Dx0*_Dx1 + _Dy0*_Dy1;
			float U2 = _Dx0*_Dx0 + _Dy0*_Dy0;

			// Same-direction case: segment 1 spans [U2UP, U2UP+UP2VP] in these units; otherwise
			// the span is reversed.
			if( UP2VP >= 0f )
			{
				if( U2UP + UP2VP < 0f || U2UP >= U2 )
				{
					// Returns the icc 0 value; equal to g2d_isc_no_contact.
					return g2d_icc_no_overlap;
				}
			}
			else
			{
				if( U2UP + UP2VP >= U2 || U2UP < 0f )
				{
					return g2d_icc_no_overlap;
				}
			}

			return 1;
		}

		return g2d_icc_no_overlap;
    }

    /*=========================================================================

		geom2d_point_in_segment_distant_to_point

	---------------------------------------------------------------------------
	Function Program

    Computes the lambdas enabling one to compute the points of the segment (x0,y0)+[0,1](Dx0,Dy0)
    with respecy to the distance to some specific point (xp,yp). The points are computed by intersecting
    same segment to the circle of center (xp,yp) and raidus _rmax (_rmax is the absolute distance, so
    that _rmax^2 = _distance2).

    Retuns the number of intersections.

	===========================================================================*/
    public static int geom2d_point_in_segment_distant_to_point(float _x0, float _y0, float _Dx0, float _Dy0, float _xp, float _yp, float _distance2, ref float _l1, ref float _l2)
    {
        // a2(L0,L0)l^2 - 2(U.TC)l + (TC,TC) = _rmax^2

        float xd = _x0 - _xp;
        float yd = _y0 - _yp;

        float k1 = _Dx0*_Dx0;
        float k2 = _Dy0*_Dy0;
        float k3 = xd*xd;
        float k4 = yd*yd;

        // On success _l1 <= _l2; on a zero count they keep their prior values, so only the
        // returned count tells which are valid.
        uint Nr = math_solve_quadratic_equation_safely(k1+k2,2f*(_Dx0*xd+_Dy0*yd),k3+k4-_distance2,ref _l1,ref _l2);

        int nsol = 0;

        switch( Nr )
        {
            default: break;

            case 1:

                // A single root counts only inside [0,1], both ends included, unlike the half-open
                // segment tests.
                if( _l1 >= 0f && _l1 <= 1f ) nsol++;

            break;

            case 2:

            	if( _l1 >= 0f && _l1 <= 1f ) nsol++;
            	if( _l2 >= 0f && _l2 <= 1f ) nsol++;

            break;
        }

        return nsol;
    }

    /*=========================================================================

		geom2d_point_intersect_or_overlap_segment_segment

	---------------------------------------------------------------------------
	Function description

	Returns 1 if segments 0 and 1 intersect or overlap and sets _lambda and _mu
    accordingly, otherwise returns 0.

	Implementation Notes
	Given

    P_0(lambda) = (x0,y0) + lambda*(Dx0,Dy0)
    P_1(mu) = (x1,y1) + mu*(Dx1,Dy1)

    lambda and mu satisfy

    ( Dx0 -Dx1   ) ( lambda ) = ( x1 - x0 )
    ( Dy0 -Dy1   ) ( mu     ) = ( y1 - y0 )
	===========================================================================*/
    public static int geom2d_point_intersect_or_overlap_segment_segment(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1, ref float _lambda, ref float _mu)
    {
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;
        float x1mx0 = _x1-_x0;
        float y1my0 = _y1-_y0;

        float lambda = (_Dx1*y1my0 - _Dy1*x1mx0);
        float mu = (_Dx0*y1my0 - _Dy0*x1mx0);

 		/*
 		Cheaper test: _lambda and _mu are solutions by 'plane symmetry' of equivalent
 		equations up to normalization of _Dx0,_Dy0,_Dx1,_Dy1 and your attempt is equivalent
 		to normalizing test interval [.f,1.f] of _lambda and _mu to [-1.f,0.f]
		*/

		if(
			( det > 0 && lambda >= 0f && mu >= 0f && lambda < det && mu < det  ) ||
			( det < 0 && lambda <= 0f && mu <= 0f && lambda > det && mu > det  )
		)
		{
			/* Given the above condition on _lambda and _mu, 'det' is not 0. */
			_lambda = lambda / det;
			_mu = mu / det;

        	return 1;
		}

		// Collinear overlap branch; also sets parameters at the start of the shared part.
		if( det == 0f && lambda == 0f )
		{
			// there's something to test

			float U2UP = x1mx0*_Dx0 + y1my0*_Dy0;
			float UP2VP = _Dx0*_Dx1 + _Dy0*_Dy1;
			// U2 here is |U|, not |U|^2; U2U restores the squared length for range comparisons.
			float U2 = sqrt(_Dx0*_Dx0 + _Dy0*_Dy0);
			float U2U = U2*U2;

			if( UP2VP >= 0f )
			{
				if( U2UP + UP2VP < 0f || U2UP >= U2U )
				{
					return g2d_isc_no_contact;
				}

				if( U2UP <= 0 )
				{
					// V contains U

					_lambda = 0f;

					// Square root of a zero length here gives mu=inf or NaN when segment 1 is
					// degenerate.
					float V2 = sqrt(_Dx1*_Dx1 + _Dy1*_Dy1);

					// Start of segment 0 lies inside segment 1; mu is its position along V:
					// -U2UP/(|U||V|), which equals the distance ratio only because directions are
					// parallel.
					_mu = -U2UP / (U2*V2);
				}
				else
				{
					// U contains V

					_lambda = U2UP / U2U;
					_mu = 0f;
				}
			}
			else
			{
				if( U2UP < 0f || U2UP + UP2VP >= U2U )
				{
					return g2d_isc_no_contact;
				}

            	// Opposite directions: the far end of segment 1 (mu=1) comes first along U.
            	if( U2UP + UP2VP <= 0f )
				{
					// V contains U

					_lambda = 0f;

					float V2 = sqrt(_Dx1*_Dx1 + _Dy1*_Dy1);

					_mu = U2UP/(U2*V2);
				}
				else
				{
					// U contains V

					_lambda = (U2UP + UP2VP) / U2U;
					_mu = 1f;
				}
			}

        	return 1;
		}


		return g2d_icc_no_overlap;
    }



    /*=========================================================================

		geom2d_if_intersect_segment_box

	---------------------------------------------------------------------------
	Function description

	Computes if segment _x,_y+(1,1)*(_Dx,_Dy) intersects open box of boundary
    [minx,maxx] [miny,maxy] and returns a flag indicating if so and of what kind.

	Implementation Notes
    ---

	The return value can have the following ORs

	#define		g2d_segment_intersect_segbox_no 					0
	#define		g2d_segment_intersect_segbox_yes_start_point_in		1
	#define		g2d_segment_intersect_segbox_yes_end_point_in		2
	#define		g2d_segment_intersect_segbox_yes_intersect			4
	#define		g2d_segment_intersect_segbox_no_start_point_in		8
	#define		g2d_segment_intersect_segbox_no_end_point_in		16

	The following are some interesting class codes:

		#define		g2d_segment_intersect_segbox_intersect_non		0
		#define		g2d_segment_intersect_segbox_intersect_1p		5
		#define		g2d_segment_intersect_segbox_intersect_2p		6
		#define		g2d_segment_intersect_segbox_intersect_both		7
		#define		g2d_segment_intersect_segbox_dont_intersect 	8

    ---

	A segment is a standard parametric line, thus points on segment are specified
    as point+u*delta, with 0<=u<=1

    A segment intersects a box if either vertex are not in the box, but a points of the
    border are or the open segment enters the box.

    Sufficient conditions:

    If both vertexes are inside the box, then we have an intersection.

    We evaluate the discriminant of the equation of the lines through the corners
    of the box and the intersection equations:

    [Discr Corner #0] D(y) - D(x) * Dy :
    [Discr Corner #1] D(y) + (maxx-x) * Dy
    [Discr Corner #2] D(y) + Dy*(maxx-minx) - (maxy-y)*Dx
    [Discr Corner #3] D(y) - (y-miny)*Dx

    [Intersection Edge #0] y = min_y
    [Intersection Edge #1] x = max_x
    [Intersection Edge #2] y = max_y
    [Intersection Edge #3] x = min_x

    (Indeterminate values such as D(y) and D(x) are not computed as they are not required
    by the computation of the discriminants)
	===========================================================================*/
    public static int geom2d_if_intersect_segment_box(float _x, float _y, float _Dx, float _Dy, float _minx, float _miny, float _maxx, float _maxy)
    {
        // Outcodes as in Cohen–Sutherland: bit 1 left, 2 right, 4 below, 8 above. A point on the
        // border counts as outside, so the box is open.
        int start_code = 0;
        int end_code = 0;

        if( _x <= _minx )
        {
            start_code |= 0x1;
        }

        if( _x >= _maxx )
        {
            start_code |= 0x2;
        }

        if( _y <= _miny )
        {
            start_code |= 0x4;
        }

        if( _y >= _maxy )
        {
            start_code |= 0x8;
        }

        float edx = _x + _Dx;
        float edy = _y + _Dy;

        if( edx <= _minx )
        {
            end_code |= 0x1;
        }

        if( edx >= _maxx )
        {
            end_code |= 0x2;
        }

        if( edy <= _miny )
        {
            end_code |= 0x4;
        }

        if( edy >= _maxy )
        {
            end_code |= 0x8;
        }

        // Both ends beyond the same edge: the segment cannot reach the box.
        if( (start_code&end_code) != 0 )
        {
            return 0;
        }

        if( (start_code | end_code) == 0 )
        {
            // 7 = both ends contained and intersects.
            return 7;
        }


        // Cross products of the direction with box edges, relative to the min corner; adding them
        // gives the sign at each corner, and if all four corners lie strictly on the same side the
        // line misses the box.
        float Dy_Dx0 = (_maxy-_miny)*( -_Dx );
        float Dy_Dx1 = (_maxx-_minx)*_Dy;
        float Dy_Dx2 = (_minx-_x)*_Dy - (_miny-_y)*_Dx;

        if(
            ( Dy_Dx2 > 0f && Dy_Dx2 > -Dy_Dx0 && Dy_Dx2 > -Dy_Dx1 && Dy_Dx2 > -Dy_Dx0 - Dy_Dx1 ) ||
           	( Dy_Dx2 < 0f && Dy_Dx2 < -Dy_Dx0 && Dy_Dx2 < -Dy_Dx1 && Dy_Dx2 < -Dy_Dx0 - Dy_Dx1 )
        )
        {
            // Literal 0 equals g2d_isc_no_contact.
            return 0;
        }
        else
        {
            int ret = g2d_isc_intersects;

            if( start_code == 0 ) ret |= g2d_isc_start_point_contained;
            if( end_code == 0 ) ret |= g2d_isc_end_point_contained;

            return ret;
        }
    }

    /*=========================================================================

		geom2d_points_intersect_segment_box

	 ---------------------------------------------------------------------------
     Function description

	 Computes if segment _x,_y+(1,1)*(_Dx,_Dy) intersects open box of boundary
     [minx,maxx] [miny,maxy] and returns a flag indicating if so and of what kind.

     Computes also a range of valildity for the segment, in which it lies inside
     the box.

	 Implementation Notes
	 ---

     The point of intersection is given by
   	 (_x0,_y0)+_lambda_enter*(_Dx0,_Dy0) or (_x0,_y0)+_lambda_leave*(_Dx0,_Dy0)
     depending on the flag value on output. _lambda_enter and _lambda_leave will
     contain valid values in all cases: what changes are the kind of values you can
     specify.

	 The return value can have the following ORs

	 #define		g2d_segment_intersect_segbox_no 					0
	 #define		g2d_segment_intersect_segbox_yes_start_point_in		1
	 #define		g2d_segment_intersect_segbox_yes_end_point_in		2
	 #define		g2d_segment_intersect_segbox_yes_intersect			4
	 #define		g2d_segment_intersect_segbox_no_start_point_in		8
	 #define		g2d_segment_intersect_segbox_no_end_point_in		16

	 The following are some interesting class codes:

	 	#define		g2d_segment_intersect_segbox_intersect_non			0
		#define		g2d_segment_intersect_segbox_intersect_1p			5
		#define		g2d_segment_intersect_segbox_intersect_2p			6
		#define		g2d_segment_intersect_segbox_intersect_both			7
		#define		g2d_segment_intersect_segbox_dont_intersect 		8

     ---

	 A segment is a standard parametric line, thus points on segment are specified
     as point+u*delta, with 0<=u<=1

     A segment intersects a box if either vertex are not in the box, but a points of the
     border are or the open segment enters the box.

     Sufficient conditions:

     If both vertexes are inside the box, then we have an intersection.

     We evaluate the discriminant of the equation of the lines through the corners
     of the box and the intersection equations:

     [Discr Corner #0] D(y) - D(x) * Dy :
     [Discr Corner #1] D(y) + (maxx-x) * Dy
     [Discr Corner #2] D(y) + Dy*(maxx-minx) - (maxy-y)*Dx
     [Discr Corner #3] D(y) - (y-miny)*Dx

     [Intersection Edge #0] y = min_y
     [Intersection Edge #1] x = max_x
     [Intersection Edge #2] y = max_y
     [Intersection Edge #3] x = min_x

     (Indeterminate values such as D(y) and D(x) are not computed as they are not required
     by the computation of the discriminants)
	 ===========================================================================*/
    public static int geom2d_points_intersect_segment_box(float _x, float _y, float _Dx, float _Dy, float _minx, float _miny, float _maxx, float _maxy,ref float _lambda_enter,ref float _lambda_leave)
    {
        int start_code = 0;
        int end_code = 0;

        if( _x <= _minx )
        {
            start_code |= 0x1;
        }

        if( _x >= _maxx )
        {
            start_code |= 0x2;
        }

        if( _y <= _miny )
        {
            start_code |= 0x4;
        }

        if( _y >= _maxy )
        {
            start_code |= 0x8;
        }

        float edx = _x + _Dx;
        float edy = _y + _Dy;

        if( edx <= _minx )
        {
            end_code |= 0x1;
        }

        if( edx >= _maxx )
        {
            end_code |= 0x2;
        }

        if( edy <= _miny )
        {
            end_code |= 0x4;
        }

        if( edy >= _maxy )
        {
            end_code |= 0x8;
        }

        if( (start_code&end_code) != 0 )
        {
            return g2d_isc_no_contact;
        }

        if( (start_code | end_code) == 0 )
        {
            return (g2d_isc_start_point_contained | g2d_isc_end_point_contained | g2d_isc_intersects);
        }

        // Walking the corners from (minx,miny) anticlockwise: each sum gives the line's side at
        // the next corner, and a sign change marks the edge crossed.
        float Dy_Dx0 = (_maxy-_miny)*( -_Dx );
        float Dy_Dx1 = (_maxx-_minx)*_Dy;
        float Dy_Dx2,Dy_Dx3;

        Dy_Dx3 = Dy_Dx2 = (_minx-_x)*_Dy - (_miny-_y)*_Dx;

        int icode = g2d_isc_no_contact;
        float Dy_Dxn1 = Dy_Dx3 + Dy_Dx1;

        // Negative-to-nonnegative change means the line enters across the bottom edge; the
        // opposite change means it leaves.
        if( Dy_Dx3 < 0f && Dy_Dxn1 >= 0f )
        {
            // Division by _Dy is safe only because the sign change implies a nonzero component
            // along that edge.
            _lambda_enter = (_miny-_y)/_Dy;

            icode = 1;
        }
        else
        if( Dy_Dx3 > 0f && Dy_Dxn1 <= 0f )
        {
            _lambda_leave = (_miny-_y)/_Dy;

            icode = 1;
        }

        // Shift: the next corner's value becomes the previous one; order bottom, right, top, left
        // must match the increments Dy_Dx0 and Dy_Dx1.
        Dy_Dx3 = Dy_Dxn1;
        Dy_Dxn1 += Dy_Dx0;

        if( Dy_Dx3 < 0f && Dy_Dxn1 >= 0f )
        {
            _lambda_enter = (_maxx-_x)/_Dx;

            icode = 1;
        }
        else
        if( Dy_Dx3 > 0f && Dy_Dxn1 <= 0f )
        {
            _lambda_leave = (_maxx-_x)/_Dx;

            icode = 1;
        }

        Dy_Dx3 = Dy_Dxn1;
        Dy_Dxn1 -= Dy_Dx1;

        if( Dy_Dx3 < 0f && Dy_Dxn1 >= 0f )
        {
            _lambda_enter = (_maxy-_y)/_Dy;

            icode = 1;
        }
        else
        if( Dy_Dx3 > 0f && Dy_Dxn1 <= 0f )
        {
            _lambda_leave = (_maxy-_y)/_Dy;

            icode = 1;
        }

        Dy_Dx3 = Dy_Dxn1;
        // Back at the starting corner to close the loop across the left edge.
        Dy_Dxn1 = Dy_Dx2;

        if( Dy_Dx3 < 0f && Dy_Dxn1 >= 0f )
        {
            _lambda_enter = (_minx-_x)/_Dx;

            icode = 1;
        }
        else
        if( Dy_Dx3 > 0f && Dy_Dxn1 <= 0f )
        {
            _lambda_leave = (_minx-_x)/_Dx;

            icode = 1;
        }

        // Whichever of _lambda_enter/_lambda_leave was not hit keeps the caller's value, so
        // callers should preset them.
        int ret = 0;

        if( icode != 0 )
        {
            ret = g2d_isc_intersects;

            if( start_code == 0 ) ret |= g2d_isc_start_point_contained;
            if( end_code == 0 ) ret |= g2d_isc_end_point_contained;
        }
        else
        {
            ret = g2d_isc_no_contact;
        }

        return ret;
    }

    /*=========================================================================

		geom2d_points_intersect_line_box

	 ---------------------------------------------------------------------------
     Function description

	 Computes points of intersection between line starting from
     _x, _y and with direction [_Dx,_Dy] and the open
     box of boundaries [minx,maxx] [miny,maxy].

     In addition computes also a range of luves in which the line lies within the
     box, such that the selecte points for intersections is controlled by the flag.

	 Implementation Notes
	 ---

     The point of intersection is given by
	 (_x0,_y0)+_lambda_enter*(_Dx0,_Dy0) or (_x0,_y0)+_lambda_leave*(_Dx0,_Dy0)
     depending on the flag value on output. _lambda_enter and _lambda_leave will
     contain valid values in all cases: what changes are the kind of values you can
     specify.

	 The return value can have the following ORs

	 #define		g2d_segment_intersect_segbox_no 					0
	 #define		g2d_segment_intersect_segbox_yes_start_point_in		1
	 #define		g2d_segment_intersect_segbox_yes_end_point_in		2
	 #define		g2d_segment_intersect_segbox_yes_intersect			4
	 #define		g2d_segment_intersect_segbox_no_start_point_in		8
	 #define		g2d_segment_intersect_segbox_no_end_point_in		16

	 The following are some interesting class codes:

	 #define		g2d_segment_intersect_segbox_intersect_non			0
	 #define		g2d_segment_intersect_segbox_intersect_1p			5
	 #define		g2d_segment_intersect_segbox_intersect_2p			6
	 #define		g2d_segment_intersect_segbox_intersect_both			7
	 #define		g2d_segment_intersect_segbox_dont_intersect 		8

     ---

     We evaluate the discriminant of the equation of the lines through the corners
     of the box and the intersection equations:

     [Discr Corner #0] D(y) - D(x) * Dy :
     [Discr Corner #1] D(y) + (maxx-x) * Dy
     [Discr Corner #2] D(y) + Dy*(maxx-minx) - (maxy-y)*Dx
     [Discr Corner #3] D(y) - (y-miny)*Dx

     [Intersection Edge #0] y = min_y
     [Intersection Edge #1] x = max_x
     [Intersection Edge #2] y = max_y
     [Intersection Edge #3] x = min_x

     (Indeterminate values such as D(y) and D(x) are not computed as they are not required
     by the computation of the discriminants)
	 ===========================================================================*/
    public static int geom2d_points_intersect_line_box(float _x, float _y, float _Dx, float _Dy, float _minx, float _miny, float _maxx, float _maxy, ref float _lambda_enter, ref float _lambda_leave)
    {
        // Defaults cover the case where the line is clipped only on the dominant axis.
        _lambda_enter = 0f;
        _lambda_leave = 1f;

        float lx0,lx1,ly0,ly1;

        // Divides by the larger component so lx0/lx1 stay bounded; the other axis is then clipped
        // by value.
        if( Mathf.Abs(_Dx) >= Mathf.Abs(_Dy) )
        {
            /* Ext-safe scope checks */
            if( abs(_minx-_x) >= max_flt*abs(_Dx) ) return g2d_isc_no_contact;

            lx0 = (_minx-_x)/_Dx;

            if( abs(_maxx-_x) >= max_flt*abs(_Dx) ) return g2d_isc_no_contact;

            lx1 = (_maxx-_x)/_Dx;

            if( _Dx < 0f )
            {
                // After the swap lx0 is where the line crosses the near x-edge, whatever the
                // direction sign.
                float tmp = lx0; lx0 = lx1; lx1 = tmp;
            }

            ly0 =  _y + _Dy * lx0;
            ly1 =  _y + _Dy * lx1;

          // Both x-edge crossings above or below the box on the same side: the line misses.
          if( ly0 <= _miny && ly1 <= _miny ) return g2d_isc_no_contact;
          if( ly0 >= _maxy && ly1 >= _maxy ) return g2d_isc_no_contact;

          if( ly0 < _miny )
          {
            _lambda_enter = (_miny - _y)/_Dy;

            // Y range narrows the enter point; the leave point is the x edge unless y leaves
            // first.
            if( ly1 < _maxy ) _lambda_leave = lx1;
            else _lambda_leave = (_maxy - _y)/_Dy;
          }
          else
          if( ly0 > _maxy )
          {
            _lambda_enter = (_maxy - _y)/_Dy;

            if( ly1 > _miny ) _lambda_leave = lx1;
            else _lambda_leave = (_miny - _y)/_Dy;
          }
          else
          {
            _lambda_enter = lx0;

            // Enter is on the x edge; leave may come earlier on a y edge.
            if( ly1 < _miny ) _lambda_leave = (float)((_miny - _y)/_Dy);
            else if( ly1 > _maxy ) _lambda_leave = (float)((_maxy - _y)/_Dy);
            else _lambda_leave = lx1;
          }
        }
        else
        {
            /* Ext-safe scope checks */
            if( abs(_miny-_y) >= max_flt*abs(_Dy) ) return g2d_isc_no_contact;

            ly0 = (_miny-_y)/_Dy;

            if( abs(_maxy-_y) >= max_flt*abs(_Dy) ) return g2d_isc_no_contact;

            ly1 = (_maxy-_y)/_Dy;

          if( _Dy < 0f )
          {
            float tmp = ly0; ly0 = ly1; ly1 = tmp;
          }

          lx0 =  _x + _Dx * ly0;
          lx1 =  _x + _Dx * ly1;

          if( lx0 <= _minx && lx1 <= _minx ) return g2d_isc_no_contact;
          if( lx0 >= _maxx && lx1 >= _maxx ) return g2d_isc_no_contact;

          if( lx0 < _minx )
          {
            _lambda_enter = (_minx- _x)/_Dx;

            if( lx1 < _maxx ) _lambda_leave = ly1;
            else _lambda_leave = (_maxx - _x)/_Dx;
          }
          else
          if( lx0 > _maxx )
          {
            _lambda_enter = (_maxx - _x)/_Dx;

            if( lx1 > _minx ) _lambda_leave = ly1;
            else _lambda_leave = (_minx - _x)/_Dx;
          }
          else
          {
            _lambda_enter = ly0;

            if( lx1 < _minx ) _lambda_leave = (float)((_minx-_x)/_Dx);
            else
            if( lx1 > _maxx ) _lambda_leave = (float)((_maxx - _x)/_Dx);
            else _lambda_leave = ly1;
          }
        }

      // Always reports only the intersects flag; start/end containment has no meaning for an
      // unbounded line.
      return g2d_isc_intersects;
    }

    /*=========================================================================

		geom2d_if_intersect_segment_circle

	---------------------------------------------------------------------------
	Function description

	Computes if the open segment starting_from _x,_y with direction of
    [_Dx,_Dy] intersects circle centered in _xc,_yc of radius _rc.

    The following values can be returned, as ORs of the below:

    #define		g2d_segment_intersect_segcir_no 					0
    #define		g2d_segment_intersect_segcir_yes_start_point_in		1
    #define		g2d_segment_intersect_segcir_yes_end_point_in		2
    #define		g2d_segment_intersect_segcir_yes_intersect			4

    #define		g2d_segment_intersect_segcir_intersect_non          0
    #define		g2d_segment_intersect_segcir_intersect_1p 		    5
    #define		g2d_segment_intersect_segcir_intersect_2p			6
    #define		g2d_segment_intersect_segcir_intersect_both 		7

	 ---

     So we seek for the values of lambda which ensure the equality between the segment

     (x,y) + _lambda_([_Dx,_Dy])

	===========================================================================*/
    public static int geom2d_if_intersect_segment_circle(float _x, float _y, float _Dx, float _Dy, float _xc, float _yc, float _rc)
    {
        /*	In the assumption the segment is,parametrically speaking:

        	P(t) = P_0 + t*D, 0<=t<=1

        	and the circle has center C and radius r, the
        	intersection equation is

        	-	P = P_0 + t*D
        	-	|P-C|^2 = |P_0 + t*D - C|^2		=
        					|D|^2*t^2 + 2*(P_0-C).D*t + |P_0-C|^2 = r^2

        	that is

        	|D|^2*t^2 + 2*(P_0-C).D*t + |P_0-C|^2 - r^2 = 0

        */

       double a2 = _Dx*_Dx + _Dy*_Dy;
       double pc2 = (_x-_xc)*(_x-_xc) + (_y-_yc)*(_y-_yc);
       double cd = (_x-_xc) * _Dx + (_y-_yc) * _Dy;
       double r2 = _rc*_rc;

        // 1/|D|^2; computed before the degeneracy check, so a zero direction yields infinity here,
        // unused in that case.
        double k = (1f/a2);
        double pdr2k = r2 - pc2;
        double s = cd*cd*k;

		// Direction too short to divide by: treated as the single point _x,_y, inside or outside.
		if( (a2*max_flt) <= _rc )
		{
			if( pc2 < r2 )
			{
				return (g2d_isc_start_point_contained|g2d_isc_end_point_contained|g2d_isc_intersects);
			}
			else
			{
				return g2d_isc_no_contact;
			}
		}

      // Discriminant scaled by 1/|D|^2; zero or negative means the line misses or only touches, so
      // tangency counts as no contact.
      if( pdr2k + s <= 0 )
      {
        return g2d_isc_no_contact;
      }

      // Parameter of the closest approach to the centre; roots are t±d.
      double t = -cd * k; /* Average */

      double d = sqrt((float)((pdr2k + s) * k));
      double t1 = t-d;
      double t2 = t+d;

      // Both crossings before the start or at or beyond the end; t1 equal to 1 is excluded.
      if( t2 < 0.0 || t1 >= 1.0 )
      {
        /* Both points are out */
        return g2d_isc_no_contact;
      }

      int n = g2d_isc_intersects;

      // First crossing before 0 means the segment starts inside the circle.
      if( t1 < 0 ) n |= g2d_isc_start_point_contained;
      if( t2 > 1.0 ) n |= g2d_isc_end_point_contained;

      return n;
    }

    /*=========================================================================

		geom2d_points_intersect_segment_circle

	---------------------------------------------------------------------------
	Function description

	Computes entering and leaving points between the segment by starting at the
    lines specified by _x,_y and direction ( _Dx, _Dy ) with the circle of center
    (_xc,_yc) and radius _rc.

    In addition, it computes lambda of intersection.

	===========================================================================*/
    public static int geom2d_points_intersect_segment_circle(float _x, float _y, float _Dx, float _Dy, float _xc, float _yc, float _rc, ref float _lambda_enter, ref float _lambda_leave)
    {
        double a2 = _Dx*_Dx + _Dy*_Dy;
        double pc2 = (_x-_xc)*(_x-_xc) + (_y-_yc)*(_y-_yc);
        double cd = (_x-_xc) * _Dx + (_y-_yc) * _Dy;
        double r2 = _rc*_rc;

        // Degenerate-direction check done before k is formed, unlike the test-only version.
        if( (a2*max_flt) <= _rc )
		{
			if( pc2 < r2 )
			{
				return (g2d_isc_start_point_contained|g2d_isc_end_point_contained|g2d_isc_intersects);
			}
			else
			{
				return g2d_isc_no_contact;
			}
		}

        double k = (1f/a2);
        double pdr2k = r2-pc2;
        double s = cd*cd*k;

        if( pdr2k + s <= 0 )
        {
            return g2d_isc_no_contact;
        }

        double t = -cd * k;
        double d = sqrt((float)((pdr2k + s) * k));
        double t1 = t-d;
        double t2 = t+d;

        if( t2 < 0.0 || t1 >= 1.0 )
        {
            /* Both points are out */
            return g2d_isc_no_contact;
        }

        int n = g2d_isc_intersects;

        if( t1 < 0 ) n |= g2d_isc_start_point_contained;
        if( t2 > 1.0 ) n |= g2d_isc_end_point_contained;

        // Not clamped to [0,1]; values below 0 or above 1 go with the contained flags.
        _lambda_enter = (float)t1;
        _lambda_leave = (float)t2;

        return n;
    }

    /*=========================================================================

		geom2d_if_overlap_box_box

	---------------------------------------------------------------------------
	Function description

	Returns g2d_icc_no_overlap if the two boxes don't overlap, or if they do tells
    if the one Is contained in the other, or if they overlap (g2d_icc_overlap).

	===========================================================================*/
    public static int geom2d_if_overlap_box_box(float _0minx, float _0miny, float _0maxx, float _0maxy, float _1minx, float _1miny, float _1maxx, float _1maxy)
    {
        // Touching edges are not overlap: boxes are open.
        if( _1maxx <= _0minx || _1minx >= _0maxx || _1maxy <= _0miny || _1miny >= _0maxy )
        {
            return g2d_icc_no_overlap;
        }

        // Checked first, so two identical boxes return first_contained_in_second.
        if( _0minx >= _1minx )
        {
            if( _0maxx <= _1maxx )
            {
                if( _0miny >= _1miny )
                {
                    if( _0maxy <= _1maxy )
                    {
                        return g2d_icc_first_contained_in_second;
                    }
                }
            }
        }

        if( _1minx >= _0minx )
        {
            if( _1maxx <= _0maxx )
            {
                if( _1miny >= _0miny )
                {
                    if( _1maxy <= _0maxy )
                    {
                        return g2d_icc_second_contained_in_first;
                    }
                }
            }
        }

        return g2d_icc_overlapped;
    }

    /*=========================================================================

		geom2d_box_overlap_box_box

	---------------------------------------------------------------------------
	Function description

	If the boxes are not disjoint, calculates the coordinates of the box where the overlap
    takes place, else returns 0.

	===========================================================================*/
    public static int geom2d_box_overlap_box_box(float _0minx, float _0miny, float _0maxx, float _0maxy, float _1minx, float _1miny, float _1maxx, float _1maxy, ref float _minx, ref float _miny, ref float _maxx, ref float _maxy)
    {
        if( _1maxx <= _0minx || _1minx >= _0maxx || _1maxy <= _0miny || _1miny >= _0maxy )
        {
            return g2d_icc_no_overlap;
        }

        if( _0minx >= _1minx )
        {
            if( _0maxx <= _1maxx )
            {
                if( _0miny >= _1miny )
                {
                    if( _0maxy <= _1maxy )
                    {
                        _minx = _0minx;
                        _miny = _0miny;
                        _maxx = _0maxx;
                        _maxy = _0maxy;

                        return g2d_icc_first_contained_in_second;
                    }
                }
            }
        }

        if( _1minx >= _0minx )
        {
            if( _1maxx <= _0maxx )
            {
                if( _1miny >= _0miny )
                {
                    if( _1maxy <= _0maxy )
                    {
                        _minx = _1minx;
                        _miny = _1miny;
                        _maxx = _1maxx;
                        _maxy = _1maxy;

                        return g2d_icc_second_contained_in_first;
                    }
                }
            }
        }

        // Intersection of two overlapping boxes is max of mins and min of maxes.
        _minx = _1minx > _0minx ? _1minx : _0minx;
        _miny = _1miny > _0miny ? _1miny : _0miny;
        _maxx = _1maxx < _0maxx ? _1maxx : _0maxx;
        _maxy = _1maxy < _0maxy ? _1maxy : _0maxy;

        return g2d_icc_overlapped;
    }

    /*=========================================================================

		geom2d_if_overlap_box_circle

	---------------------------------------------------------------------------
	Function description

	Returns g2d_icc_no_overlap if the box and the circle don't overlap, or if they
    do tells if the one is contained in the other (g2d_icc_first_contained_in_second
    or g2d_icc_second_contained_in_first) or if they overlap (g2d_icc_overlapped).

	===========================================================================*/
    public static int geom2d_if_overlap_box_circle(float _minx, float _miny, float _maxx, float _maxy, float _xc, float _yc, float _rc)
    {
        // We compute the [-maxy,.-miny["x[minx,.-maxx[ in terms of offsets from the circle

        float dminx = _minx-_xc;
        float dmaxx = _maxx-_xc;
        float dminy = _miny-_yc;
        float dmaxy = _maxy-_yc;

        // Comparing the box's edge offsets to the radius is a bounding-square test: a box near a
        // corner of that square may be reported overlapped though it misses the circle.
        if( dminx >= _rc || dminy >= _rc || dmaxx <= -_rc || dmaxy <= -_rc )
        {
            return g2d_icc_no_overlap;
        }

        // Box reaches at least r past the centre on every side, so it holds the circle.
        if( dminx <= -_rc && dminy <= -_rc && dmaxx >= _rc && dmaxy >= _rc )
        {
            return g2d_icc_second_contained_in_first;
        }

        if( dminx >= -_rc && dminy >= -_rc && dmaxx <= _rc && dmaxy <= _rc )
        {
            float rc2 = _rc*_rc;

            // All four corners must lie inside the circle.
            if( dminx*dminx + dminy*dminy <= rc2 && dmaxx*dmaxx + dmaxy*dmaxy <= rc2 &&
                dminx*dminx + dmaxy*dmaxy <= rc2 && dmaxx*dmaxx + dminy*dminy <= rc2 )
            {
                return g2d_icc_first_contained_in_second;
            }
        }

        return g2d_icc_overlapped;
    }

    /*=========================================================================

		geom2d_signed_dist_point_to_line

	 ---------------------------------------------------------------------------
     Function description

     Computes signed distance of point _x _y from line _x0,_y0 , _dx,_dy.

	 Implementation Notes
	 ---

     Numerically safe.
	 ===========================================================================*/
    public static float geom2d_signed_dist_point_to_line(float _x, float _y, float _x0, float _y0, float _dx, float _dy)
    {
        // Cross product; positive when the point lies to the left of the direction.
        double numerator = -_dy * ( _x - _x0 ) + _dx * ( _y - _y0 );

        if( numerator == 0 )
        {
            return (float)(0.0);
        }

        double denominator = (double)sqrt(_dx*_dx+_dy*_dy);

        // Quotient would overflow float, including a zero-length direction; 0 is returned.
        if( abs(numerator) >= max_flt*denominator )
        {
            return (float)(0.0);
        }

        return (float)(numerator/denominator);
    }


    /*=========================================================================

		geom2d_project_point_on_line

	 ---------------------------------------------------------------------------
     Function description

	 Projects a point _x, _y on infinite line specified by _x0,_y0+(_dx,_dy)
	 and returns the value to which to multiply _dx,_dy to obtain the projection
     and the signed distance of _x,_y from the line.

	 Implementation Notes
	 ---
     The signed distance is positive if the vector from _x,_y is clockwise with
     respect to _dx,_dy and negative if counter-clockwise.
	 ===========================================================================*/
    public static void geom2d_project_point_on_line(float _x, float _y, float _x0, float _y0, float _dx, float _dy, ref float _lambda, ref float _signeddistance)
    {
        float diffx = _x - _x0;
        float diffy = _y - _y0;
        double scalar = _dx*diffx + _dy*diffy;
        // Cross product gives the perpendicular part, dot product the along part.
        double signed = -_dy*diffx + _dx*diffy;
        double d = _dx*_dx + _dy*_dy;

        _signeddistance = 0.0f;

        if( signed != 0 )
        {
            double td = d;

            td = sqrt((float)td);

            if( abs(signed) < max_flt*td )
            {
                _signeddistance = (float)(signed/td);
            }
        }

        _lambda = 0f;

        // Lambda is along-distance over |d|^2, so it is 1 at the line point _x0+_dx; e.g. d=(2,0),
        // point (1,5): 2/4 = 0.5.
        if( scalar != 0 && abs(scalar) < max_flt*d )
        {
            _lambda = (float)(scalar/d);
        }
    }

    /*=========================================================================

		geom2d_project_point_on_segment

	 ---------------------------------------------------------------------------
     Function description

	 Projects a point _x, _y on a segment specified by _x0,_y0 and _dx,_dy starting
     at _x0 and continuing of d[x,y].

	 Implementation Notes
	 ---

     Clamps _lambda to [0,1].

     Numerically safe.
	 ===========================================================================*/
    public static void geom2d_project_point_on_segment(float _x, float _y, float _x0, float _y0, float _dx, float _dy, ref float _lambda)
    {
        float Dx = (_x-_x0);
        float Dy = (_y-_y0);
        double powDx = _dx*Dx;
        double powDy = _dy*Dy;
        double powU = powDx+powDy;
        double orpowU = powU;
        float usquaredx = _dx*_dx;
        float usquaredy = _dy*_dy;
        double usquared = usquaredx+usquaredy;

        _lambda = 0f;

        if( powU != 0 && abs(orpowU) < max_flt*usquared )
        {
            _lambda = (float)(powU/usquared);
        }

        // Clamped so the projection stays on the segment ends.
        if( _lambda > 1f ) _lambda = 1f;
        else
        if( _lambda < 0f ) _lambda = 0f;
    }

    /*=========================================================================

		geom2d_signed_dist_point_to_segment

	 ---------------------------------------------------------------------------
     Function description

	 Signed distance of pooint _x,_y from segment _x0,_y0 + (_Dx,_Dy).

	 Implementation Notes
	 ---

     Signed distance is positive if vector of _x,_y from _x0,_y0 is clockwise
     and arc-wise the shortest one among segment and _x,_y

     Signed distance is negative if vector of _x,_y from _x0,_y0 is counter-clockwise,
     or distance from segment ends otherwise returned with + sign.

	 ===========================================================================*/
    public static float geom2d_signed_dist_point_to_segment(float _x,float _y,float _x0,float _y0,float _Dx,float _Dy)
    {
        float rx = _x - _x0;
        float ry = _y - _y0;

        float distl = _Dx*rx + _Dy*ry;
        float distn = -_Dy*rx + _Dx*ry;

        // Before the start: distance to the start point, with the side sign of the line.
        if( distl < 0f )
        {
            return (distn<0f? -1f : 1f) * sqrt(rx*rx + ry*ry);
        }

        float lsquared = _Dx*_Dx+_Dy*_Dy;

        if( distl > lsquared )
        {
            // Past the end: |r-D|^2 expanded as |D|^2 + r.(r-2D).
            return (distn<0f? -1f : 1f) * sqrt(lsquared + rx*(rx-2f*_Dx) + ry*(ry-2f*_Dy));
        }

        /* Computation */

        double _lambdanorm = (double)sqrt(lsquared);

        // Overflow guard returns unsigned distance to the start point, not the line distance.
        if( abs(distn) >= max_flt*_lambdanorm )
        {
            return sqrt(rx*rx + ry*ry);
        }

        return (float)(distn / _lambdanorm);
    }

    public static int geom2d_clip_segment_to_semiplane(ref float _x0, ref float _y0, ref float _Dx, ref float _Dy, float _xL, float _yL, float _dx, float _dy)
    {
        /* Some details:

        -	The line of _xL,_yL and direction _dx,_dy acts an ACW border of the semiplane.
        -	_x0,_y0 and _Dx,_Dy are either modified or not.
        -	If the segment is left intact, the return value is 0.
        -	If the segment is entirely clipped, _Dx,_Dy are zeroed and the return
        	value is 4.
        -	If only its start or its end point is clipped, the return value is
        	1 or 2 respectively. */

        double m1,m3;

        // m1 is the side of the start against the border line, m1+m3 that of the end; negative is
        // the kept side.
        m1 = ( _x0 - _xL ) * _dy - ( _y0 - _yL ) * _dx;
        m3 = _Dx * _dy - _Dy * _dx;

        if( m1 < 0f && m3 + m1 < 0f )
        {
            return 0;
        }

        if( m1 >= 0f && m3 + m1 >= 0f )
        {
            // Whole segment on the removed side; only the direction is zeroed, the start stays.
            _Dx = _Dy = 0;

            return 4;
        }

        // Guards -m1/m3, including m3 zero, returning intact.
        if( abs(m1) >= max_flt*abs(m3) )
        {
            return 0;
        }

        // Fraction along the segment where it meets the border.
        double _lambda = -m1/m3;

        if( m1 >= 0f )
        {
            // Start removed: move the start to the crossing and shorten the direction by the same
            // amount so the end is unchanged.
            double dx2 = _lambda * _Dx;
            double dy2 = _lambda * _Dy;

            _x0 = (float)(_x0 + dx2);
            _y0 = (float)(_y0 + dy2);
            _Dx = (float)(_Dx - dx2);
            _Dy = (float)(_Dy - dy2);

            return 1;
        }

        // End removed: keep the start, shorten to the crossing.
        _Dx = (float)(_Dx * _lambda);
        _Dy = (float)(_Dy * _lambda);

        return 2;
    }

    /*=========================================================================

		geom2d_point_intersect_segment_line_only_segment_mu

	---------------------------------------------------------------------------
	Function description

	See geom2d_point_intersect_segment_segment, this sets only the values of lambda
    regarding the segment with direction ( _Dx0, _Dy0 ).

	===========================================================================*/
    public static int geom2d_point_intersect_segment_line_only_segment_mu(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1, ref float _lambda)
    {
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;
        float x1mx0 = _x1-_x0;
        float y1my0 = _y1-_y0;

        float lambda = (_Dx1*y1my0 - _Dy1*x1mx0);

 		/*
 		Cheaper test: _lambda is a solution by 'plane symmetry' of an equivalent
 		equation up to normalization of _Dx0,_Dy0, and your attempt is equivalent
 		to normalizing test interval [.f,1.f] of _lambda to [-1.f,0.f]
		*/

        if(
        	( det > 0 && lambda >= 0f && lambda < det ) ||
        	( det < 0 && lambda <= 0f && lambda > det  )
		)
		{
			_lambda = lambda / det;

        	return 1;
		}

		return g2d_isc_no_contact ;
    }

    /*=========================================================================

		geom2d_point_intersect_segment_segment_only_lambda

	---------------------------------------------------------------------------
	Function description

	See geom2d_point_intersect_segment_segment, this sets only the values of lambda.

	===========================================================================*/
    public static int geom2d_point_intersect_segment_segment_only_lambda(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1, ref float _lambda)
    {
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;
        float x1mx0 = _x1-_x0;
        float y1my0 = _y1-_y0;
        float lambda, _mu;


        lambda = (_Dx1*y1my0 - _Dy1*x1mx0);
        _mu = (_Dx0*y1my0 - _Dy0*x1mx0);

 		/*
 		Cheaper test: _lambda and _mu are solutions by 'plane symmetry' of equivalent
 		equations up to normalization of _Dx0,_Dy0,_Dx1,_Dy1 and your attempt is equivalent
 		to normalizing test interval [.f,1.f] of _lambda and _mu to [-1.f,0.f]
		*/

		if(
			( det > 0 && lambda >= 0f && _mu >= 0f && lambda < det && _mu < det  ) ||
			( det < 0 && lambda <= 0f && _mu <= 0f && lambda > det && _mu > det  )
		)
		{
			/* Given the above condition on _lambda and _mu, 'det' is not 0. */
			_lambda = lambda / det;

        	return 1;
		}

		return g2d_isc_no_contact ;
    }

   /*=========================================================================

		geom2d_point_intersect_segment_line_only_line_mu

	---------------------------------------------------------------------------
	Function description

	See geom2d_point_intersect_segment_segment, this sets only the values of mu
    regarding the line ( _Dx1, _Dy1 ).

	===========================================================================*/
    public static int geom2d_point_intersect_segment_line_only_line_mu(float _x0, float _y0, float _Dx0, float _Dy0, float _x1, float _y1, float _Dx1, float _Dy1, ref float _mu)
    {
        float det = _Dy0*_Dx1 - _Dx0*_Dy1;
        float x1mx0 = _x1-_x0;
        float y1my0 = _y1-_y0;

        float _lambda = (_Dx1*y1my0 - _Dy1*x1mx0);
        float mu = (_Dx0*y1my0 - _Dy0*x1mx0);

 		/*
 		Cheaper test: _lambda is a solution by 'plane symmetry' of an equivalent
 		equation up to normalization of _Dx0,_Dy0, and your attempt is equivalent
 		to normalizing test interval [.f,1.f] of _lambda to [-1.f,0.f]
		*/

        if(
	        ( det > 0f && _lambda >= 0f && _lambda < det ) ||
	        ( det < 0 && _lambda <= 0f && _lambda > det  )
        )
        {
	        _mu = mu / det;

	        return 1;
        }

        return g2d_isc_no_contact;

    }



    /*=========================================================================

		geom2d_project_point_on_line

	 ---------------------------------------------------------------------------
     Function description

	 Projects a point _x, _y on infinite line specified by _x0,_y0+(_dx,_dy)
     and returns the value to which to multiply _dx,_dy to obtain the projection.

	 Implementation Notes
	 ---

     Numerically safe
	 ===========================================================================*/
    public static void geom2d_project_point_on_line(float _x, float _y, float _x0, float _y0, float _dx, float _dy, ref float _lambda)
    {
        float Dx = (_x-_x0);
        float Dy = (_y-_y0);
        double powDx = _dx*Dx;
        double powDy = _dy*Dy;
        double powU = powDx+powDy;
        double orpowU = powU;
        float usquaredx = _dx*_dx;
        float usquaredy = _dy*_dy;
        double usquared = usquaredx+usquaredy;

        _lambda = 0f;

        // Same as the segment projection but unclamped; also zero when the direction has zero
        // length.
        if( powU != 0 && abs(orpowU) < max_flt*usquared )
        {
            _lambda = (float)(powU/usquared);
        }
    }

	//=========================================================================
}
