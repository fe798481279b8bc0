/// <summary>
/// Orders two volumes, or a volume and a point, for drawing by deciding whether one lies in front
/// of or behind the other. A volume is either a vertical cylinder (base position and radius) or a
/// polygonal prism (base position, side lines and left/right endpoints), and both are topped by a
/// cap plane. The low four bits of m_flags hold the kind, and higher bits mark a tilted or visible
/// cap. Callers set up the shape with InitCylinder or InitPolygon, then fill in sides and endpoints
/// through the setters before calling Compare. Compare first settles cases where one base sits
/// above the other's cap, then falls back to shape tests that mostly compare y, where a smaller y
/// means in front.
/// </summary>
public class CComparableVolume
{
	/// <summary>
	/// Results are from this volume's point of view, and the values are signed so negating the
	/// integer swaps INFRONT and BEHIND, which Compare relies on when it swaps operands.
	/// </summary>
	public enum TCompareResult
	{
		INFRONT = 1,
		UNKNOWN = 0,
		BEHIND = -1
	}

	public struct _UnionCylinder
	{
		public float m_fRadius;
	}

	public struct _UnionPoly
	{
		public int m_nSides;

		/// <summary>
		/// A side whose line has negative y counts as visible, and that sign decides the outcome
		/// when a test point lies on the line's positive side.
		/// </summary>
		public TLine2[] m_paSides;

		public TVector2 m_vLeft;

		public TVector2 m_vRight;

		/// <summary>
		/// GetMaxZ returns this instead of the cap height when the cap is tilted.
		/// </summary>
		public float m_fMaxHeight;
	}

	public const uint TYPE_NONE = 0u;

	public const uint TYPE_CYLINDER = 1u;

	public const uint TYPE_POLYGON = 2u;

	/// <summary>
	/// The low four bits hold the TYPE_ value and the FLAG_ bits sit above them, so both fit in one
	/// word.
	/// </summary>
	public const uint TYPE_MASK = 15u;

	public const uint FLAG_CAP_TILTED = 16u;

	public const uint FLAG_CAP_VISIBLE = 32u;

	/// <summary>
	/// Set by CGraphicVolume.SetupComparable on a polygon whose silhouette turns out concave.
	/// </summary>
	public const uint FLAG_CONCAVE = 64u;

	private bool m_bIsComparable;

	public uint m_flags;

	private TVector3 m_vPos;

	private TPlane3 m_planeCap;

	public TRect m_GfxRect;

	public _UnionCylinder m_VolCilindrico;

	public _UnionPoly m_VolPoligonal;

	public CPolygonRegion2 m_Silueta = new CPolygonRegion2();

	public CComparableVolume()
	{
		m_flags = 0u;
	}

	public int InitCylinder(TVector3 vPos, float fRadius, float fHeight)
	{
		// When this is already a cylinder, the cap is kept and only its dist changes. Otherwise
		// the old shape is released and a horizontal cap is set at base z plus fHeight.
		if (GetType() != 1)
		{
			End();
			SetHorizontalCap(vPos.z + fHeight);
		}
		else
		{
			// A horizontal cap stores minus the height in dist, so base z 2 and height 3 give dist
			// -5.
			m_planeCap.dist = 0f - vPos.z - fHeight;
		}
		// TYPE_CYLINDER | FLAG_CAP_VISIBLE. Writing the whole word also clears the tilt and
		// concave bits.
		m_flags = 33u;
		// After any re-initialisation, SetIsComparable must be called again before IsComparable
		// reports true.
		m_bIsComparable = false;
		m_VolCilindrico.m_fRadius = fRadius;
		m_vPos = vPos;
		return 0;
	}

	public int InitPolygon(TVector3 vPos, uint nSides, TPlane3 pPlane)
	{
		// When the kind and count already match, the side array is reused, so old side lines stay
		// until SetSideNormal overwrites them.
		if (GetType() != 2 || m_VolPoligonal.m_nSides != nSides)
		{
			End();
			m_VolPoligonal.m_paSides = new TLine2[nSides];
			m_VolPoligonal.m_nSides = (int)nSides;
		}
		// Plain TYPE_POLYGON starts with the cap hidden and untilted, and SetPlaneCap then sets
		// the tilt bit if the plane needs it.
		m_flags = 2u;
		m_bIsComparable = false;
		m_vPos = vPos;
		SetPlaneCap(pPlane);
		return 0;
	}

	public void End()
	{
		// On an uninitialised volume this does nothing. Otherwise it drops a polygon's side array,
		// ends the silhouette and clears the type so IsOk turns false.
		if (IsOk())
		{
			if (GetType() == 2)
			{
				m_VolPoligonal.m_paSides = null;
			}
			m_Silueta.End();
			m_flags = 0u;
		}
	}

	public bool IsOk()
	{
		return GetType() != 0;
	}

	public uint GetType()
	{
		return m_flags & 0xFu;
	}

	public bool IsCapTilted()
	{
		return (m_flags & 0x10) != 0;
	}

	public TRect GetGfxRect()
	{
		return m_GfxRect;
	}

	public TVector3 GetPos()
	{
		return m_vPos;
	}

	public bool IsPointAboveCap(TVector3 vPos)
	{
		if (!IsCapTilted())
		{
			// For a horizontal cap the height is -dist, so with dist -5 a point at z 6 is above
			// and one at z 5 is not.
			return vPos.z > 0f - m_planeCap.dist;
		}
		return GlobalMembers.DistancePlane(m_planeCap, vPos) > 0f;
	}

	public bool IsCapVisible()
	{
		return (m_flags & 0x20) != 0;
	}

	public float GetMaxZ()
	{
		// An untilted cap has a single height. A sloped one has none, so the stored polygon
		// maximum is used.
		if ((m_flags & 0x10) == 0)
		{
			return 0f - m_planeCap.dist;
		}
		return m_VolPoligonal.m_fMaxHeight;
	}

	public uint GetNSides()
	{
		return (uint)m_VolPoligonal.m_nSides;
	}

	public void GetSideNormal(uint nSide, ref TLine2 line)
	{
		line = m_VolPoligonal.m_paSides[nSide];
	}

	public void GetPlaneCap(ref TPlane3 plane)
	{
		plane.CopyFrom(m_planeCap);
	}

	public bool IsVisibleSide(uint nSide)
	{
		return m_VolPoligonal.m_paSides[nSide].y < 0f;
	}

	public bool IsComparable()
	{
		return m_bIsComparable;
	}

	public void SetHorizontalCap(float fCapHeight)
	{
		// The mask clears only FLAG_CAP_TILTED.
		m_flags &= 4294967279u;
		m_planeCap.x = 0f;
		m_planeCap.y = 0f;
		m_planeCap.z = 1f;
		m_planeCap.dist = 0f - fCapHeight;
	}

	public void SetEndpoints(TVector2 vLeft, TVector2 vRight)
	{
		m_VolPoligonal.m_vLeft = vLeft;
		m_VolPoligonal.m_vRight = vRight;
	}

	public void SetSideNormal(uint nSide, TLine2 line)
	{
		m_VolPoligonal.m_paSides[nSide] = line;
	}

	public void SetPlaneCap(TPlane3 plane)
	{
		m_planeCap.CopyFrom(plane);
		// Any x or y component makes the cap tilted, and the plane is kept exactly as given.
		if (m_planeCap.x != 0f || m_planeCap.y != 0f)
		{
			m_flags |= 16u;
			return;
		}
		m_flags &= 4294967279u;
		// A horizontal plane is rescaled so that z is 1 and dist is -height, for example
		// (0,0,2,-10) becomes (0,0,1,-5), a height of 5.
		m_planeCap.dist /= m_planeCap.z;
		m_planeCap.z = 1f;
	}

	public void SetRadius(float fRadius)
	{
		m_VolCilindrico.m_fRadius = fRadius;
	}

	public void SetIsComparable(bool bComparable)
	{
		m_bIsComparable = bComparable;
	}

	public bool AreComparable(CComparableVolume pOther)
	{
		// Volumes whose screen rectangles don't overlap are never comparable. The silhouette test
		// is skipped when both are cylinders, so two cylinders pass on rectangle overlap alone.
		if (!GlobalMembers.Intersect(m_GfxRect, pOther.m_GfxRect))
		{
			return false;
		}
		if ((GetType() != 1 || pOther.GetType() != 1) && !m_Silueta.Intersects(pOther.m_Silueta))
		{
			return false;
		}
		return true;
	}

	public TCompareResult Compare(CComparableVolume pOther)
	{
		if (!IsOk() || !pOther.IsOk())
		{
			return TCompareResult.UNKNOWN;
		}
		if (IsCapTilted())
		{
			// If this cap's top is below the other's base, this volume is BEHIND at once.
			if (GetMaxZ() < pOther.m_vPos.z)
			{
				return TCompareResult.BEHIND;
			}
			// A cylinder is tested by its base point. A polygon needs both endpoints, taken at its
			// base height, above this cap.
			if (pOther.GetType() == 1)
			{
				if (IsPointAboveCap(pOther.m_vPos))
				{
					// When the other stands above this cap, a hidden cap gives INFRONT and a
					// visible one gives BEHIND.
					if (!IsCapVisible())
					{
						return TCompareResult.INFRONT;
					}
					return TCompareResult.BEHIND;
				}
			}
			else if (IsPointAboveCap(new TVector3(pOther.m_VolPoligonal.m_vLeft.x, pOther.m_VolPoligonal.m_vLeft.y, pOther.m_vPos.z)) && IsPointAboveCap(new TVector3(pOther.m_VolPoligonal.m_vRight.x, pOther.m_VolPoligonal.m_vRight.y, pOther.m_vPos.z)))
			{
				if (!IsCapVisible())
				{
					return TCompareResult.INFRONT;
				}
				return TCompareResult.BEHIND;
			}
		}
		else if (IsPointAboveCap(pOther.m_vPos))
		{
			if (!IsCapVisible())
			{
				return TCompareResult.INFRONT;
			}
			return TCompareResult.BEHIND;
		}
		// The same tests run with the roles swapped, so every outcome is inverted.
		if (pOther.IsCapTilted())
		{
			if (pOther.GetMaxZ() < m_vPos.z)
			{
				return TCompareResult.INFRONT;
			}
			if (GetType() == 1)
			{
				if (pOther.IsPointAboveCap(m_vPos))
				{
					if (!pOther.IsCapVisible())
					{
						return TCompareResult.BEHIND;
					}
					return TCompareResult.INFRONT;
				}
			}
			else if (pOther.IsPointAboveCap(new TVector3(m_VolPoligonal.m_vLeft.x, m_VolPoligonal.m_vLeft.y, m_vPos.z)) && pOther.IsPointAboveCap(new TVector3(m_VolPoligonal.m_vRight.x, m_VolPoligonal.m_vRight.y, m_vPos.z)))
			{
				if (!pOther.IsCapVisible())
				{
					return TCompareResult.BEHIND;
				}
				return TCompareResult.INFRONT;
			}
		}
		else if (pOther.IsPointAboveCap(m_vPos))
		{
			if (!pOther.IsCapVisible())
			{
				return TCompareResult.BEHIND;
			}
			return TCompareResult.INFRONT;
		}
		// Neither base is above the other's cap, so the shape-specific tests decide.
		if (GetType() == 1 && pOther.GetType() == 1)
		{
			return CylinderVsCylinder(this, pOther);
		}
		if (GetType() == 1 && pOther.GetType() == 2)
		{
			return CylinderVsPolygon(this, pOther);
		}
		if (GetType() == 2 && pOther.GetType() == 1)
		{
			// The cylinder test is reused with the operands swapped. Negating the enum turns
			// INFRONT (1) into BEHIND (-1) and leaves UNKNOWN at 0.
			return (TCompareResult)(0 - (int)CylinderVsPolygon(pOther, this));
		}
		return PolygonVsPolygon(this, pOther);
	}

	public TCompareResult Compare(TVector3 vPosOther)
	{
		TCompareResult tCompareResult = TCompareResult.UNKNOWN;
		if (IsOk())
		{
			if (IsPointAboveCap(vPosOther))
			{
				if (!IsCapVisible())
				{
					return TCompareResult.INFRONT;
				}
				return TCompareResult.BEHIND;
			}
			// A point lower than the base counts as INFRONT.
			if (vPosOther.z < m_vPos.z)
			{
				return TCompareResult.INFRONT;
			}
			if (GetType() == 1)
			{
				tCompareResult = CylinderVsPoint(this, vPosOther);
			}
			if (GetType() == 2)
			{
				tCompareResult = PolygonVsPoint(this, vPosOther);
			}
		}
		return tCompareResult;
	}

	/// <summary>
	/// The smaller y is in front, and equal y gives BEHIND.
	/// </summary>
	private static TCompareResult CylinderVsCylinder(CComparableVolume A, CComparableVolume B)
	{
		if (!(A.m_vPos.y < B.m_vPos.y))
		{
			return TCompareResult.BEHIND;
		}
		return TCompareResult.INFRONT;
	}

	/// <summary>
	/// Outside the polygon's x span, the cylinder's y is compared with the nearer endpoint: for
	/// endpoints at x 0 and 10, a centre at x -2 uses the left one. Inside the span, the first side
	/// with the centre on its positive side decides by that side's visibility, and UNKNOWN results
	/// when no side does.
	/// </summary>
	private static TCompareResult CylinderVsPolygon(CComparableVolume A, CComparableVolume B)
	{
		if (A.m_vPos.x <= B.m_VolPoligonal.m_vLeft.x)
		{
			if (A.m_vPos.y < B.m_VolPoligonal.m_vLeft.y)
			{
				return TCompareResult.INFRONT;
			}
			return TCompareResult.BEHIND;
		}
		if (A.m_vPos.x >= B.m_VolPoligonal.m_vRight.x)
		{
			if (A.m_vPos.y < B.m_VolPoligonal.m_vRight.y)
			{
				return TCompareResult.INFRONT;
			}
			return TCompareResult.BEHIND;
		}
		TVector2 P = default(TVector2);
		GlobalMembers.SetVector(ref P, A.m_vPos.x, A.m_vPos.y);
		for (int i = 0; i < B.m_VolPoligonal.m_nSides; i++)
		{
			if (GlobalMembers.DistanceLine(B.m_VolPoligonal.m_paSides[i], P) > 0f)
			{
				if (B.m_VolPoligonal.m_paSides[i].y < 0f)
				{
					return TCompareResult.INFRONT;
				}
				return TCompareResult.BEHIND;
			}
		}
		return TCompareResult.UNKNOWN;
	}

	private static TCompareResult PolygonVsPolygon(CComparableVolume A, CComparableVolume B)
	{
		// When A lies wholly left or right of B in x, the y values of the facing endpoints are
		// compared.
		if (A.m_VolPoligonal.m_vRight.x <= B.m_VolPoligonal.m_vLeft.x)
		{
			if (A.m_VolPoligonal.m_vRight.y < B.m_VolPoligonal.m_vLeft.y)
			{
				return TCompareResult.INFRONT;
			}
			return TCompareResult.BEHIND;
		}
		if (A.m_VolPoligonal.m_vLeft.x >= B.m_VolPoligonal.m_vRight.x)
		{
			if (A.m_VolPoligonal.m_vLeft.y < B.m_VolPoligonal.m_vRight.y)
			{
				return TCompareResult.INFRONT;
			}
			return TCompareResult.BEHIND;
		}
		TVector2 P = default(TVector2);
		// When A spans B's whole x range, B's left endpoint is tested against A's sides, and the
		// results are inverted because the sides belong to A.
		if (A.m_VolPoligonal.m_vLeft.x < B.m_VolPoligonal.m_vLeft.x && A.m_VolPoligonal.m_vRight.x > B.m_VolPoligonal.m_vRight.x)
		{
			GlobalMembers.SetVector(ref P, B.m_VolPoligonal.m_vLeft.x, B.m_VolPoligonal.m_vLeft.y);
			for (int i = 0; i < A.m_VolPoligonal.m_nSides; i++)
			{
				if (GlobalMembers.DistanceLine(A.m_VolPoligonal.m_paSides[i], P) > 0f)
				{
					if (A.m_VolPoligonal.m_paSides[i].y < 0f)
					{
						return TCompareResult.BEHIND;
					}
					return TCompareResult.INFRONT;
				}
			}
		}
		else
		{
			// Otherwise an A endpoint inside B's span is chosen: A's left when it lies right of
			// B's left, else A's right. That point is tested against B's sides.
			if (A.m_VolPoligonal.m_vLeft.x > B.m_VolPoligonal.m_vLeft.x)
			{
				GlobalMembers.SetVector(ref P, A.m_VolPoligonal.m_vLeft.x, A.m_VolPoligonal.m_vLeft.y);
			}
			else
			{
				GlobalMembers.SetVector(ref P, A.m_VolPoligonal.m_vRight.x, A.m_VolPoligonal.m_vRight.y);
			}
			for (int j = 0; j < B.m_VolPoligonal.m_nSides; j++)
			{
				if (GlobalMembers.DistanceLine(B.m_VolPoligonal.m_paSides[j], P) > 0f)
				{
					if (B.m_VolPoligonal.m_paSides[j].y < 0f)
					{
						return TCompareResult.INFRONT;
					}
					return TCompareResult.BEHIND;
				}
			}
		}
		return TCompareResult.UNKNOWN;
	}

	/// <summary>
	/// Both point tests compare only base y and ignore the shape.
	/// </summary>
	private static TCompareResult PolygonVsPoint(CComparableVolume A, TVector3 vPoint)
	{
		if (A.m_vPos.y < vPoint.y)
		{
			return TCompareResult.INFRONT;
		}
		return TCompareResult.BEHIND;
	}

	private static TCompareResult CylinderVsPoint(CComparableVolume A, TVector3 vPoint)
	{
		if (A.m_vPos.y < vPoint.y)
		{
			return TCompareResult.INFRONT;
		}
		return TCompareResult.BEHIND;
	}
}
