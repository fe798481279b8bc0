using UnityEngine;

public class Intersecciones
{		
	/// <summary>
	/// Circle meets polygon if it touches any edge, contains any vertex, or lies inside; edges are
	/// checked in order and the loop stops at the first hit.
	/// </summary>
	public static bool SiIntersecaCirculoPoligono(TVector2 PosCentroCil, float fRadioCil, CPolygonRegion2 PolMundo)
	{
		bool bColisionada = false;
		uint IndiceA = PolMundo.GetNEdges();
		TPolygonEdge2[] Edges = PolMundo.GetEdges();

		int IndiceB = 0;
		// Starts at the last vertex so the first edge pairs vertex n-1 with vertex 0, closing the
		// polygon.
		int IndiceAnt = (int)(IndiceA - 1);

		TVector2 vD = default(TVector2);
		
		// Post-decrement on a uint: with zero edges the test is false at once, so no edge is read
		// and only the inside test runs.
		while (!bColisionada && IndiceA-->0)
		{
			// vD runs from vertex B to its predecessor, so the segment passed next starts at B
			// with direction vD.
			GlobalMembers.SubVector(ref vD, Edges[IndiceAnt].vPos, Edges[IndiceB].vPos);

			bColisionada = (Geometry.geom2d_if_intersect_segment_circle(Edges[IndiceB].vPos.x, Edges[IndiceB].vPos.y,
			                                                            vD.x, vD.y,
			                                                            PosCentroCil.x, PosCentroCil.y, fRadioCil) != 0);			

			if (!bColisionada)
			{
				// Squared distances avoid a square root; a vertex exactly on the circle counts as
				// a hit.
				bColisionada = (GlobalMembers.Dist2Vector(PosCentroCil, Edges[IndiceB].vPos) <= fRadioCil * fRadioCil);
			}			

			IndiceAnt = IndiceB;
			IndiceB++;
		}

		// Neither edges nor vertices touched, so the circle is either fully inside or fully
		// outside; one point on its rim decides which.
		if (!bColisionada)
		{
			bColisionada = PolMundo.IsInside(new TVector2(PosCentroCil.x + fRadioCil, PosCentroCil.y));
		}

		return bColisionada;
	}
	
	/// <summary>
	/// Expects pEsquinaNO to hold the smaller x and y and pEsquinaSE the larger; NumVertices must
	/// be at least 1 or Poly[NumVertices-1] fails.
	/// </summary>
	public static bool IntersecaBoxPoly(TVector2 pEsquinaNO, TVector2 pEsquinaSE, TVector2[] Poly, int NumVertices) //Bounding box is axis aligned
	{
		int iCountInsidePoints = 0;

		float LinePointX0 = Poly[NumVertices-1].x;
		float LinePointY0 = Poly[NumVertices-1].y;
		int iCont = 0;

		for (int k=0;k<NumVertices;k++)
		{	
			float LinePointX1 = Poly[iCont].x;
			float LinePointY1 = Poly[iCont].y;
						

			// Any polygon vertex inside the box, edges included, is an immediate hit.
			if ((LinePointX1 >= pEsquinaNO.x) && (LinePointX1 <= pEsquinaSE.x) &&
				(LinePointY1 >= pEsquinaNO.y) && (LinePointY1 <= pEsquinaSE.y))
			{
				return true;
			}

					float width  = LinePointX1 - LinePointX0;
					float height = LinePointY1 - LinePointY0;
			
					// Check Vertical lines 
			
					if(width!=0)
					{
						// Get X var on Y base (y=a+bx)
						float x01 = LinePointY0 + height*(pEsquinaNO.x - LinePointX0)/width;
						// Check if it is inside of the edge an the line
						if(x01>pEsquinaNO.y && x01<pEsquinaSE.y && (pEsquinaNO.x - LinePointX0)*(pEsquinaNO.x - LinePointX1) <= 0.0f) return true;
			
						// Solves the edge's line for y at the box's right side, x = pEsquinaSE.x;
						// strict bounds leave corner hits to the vertex test.
						x01 = LinePointY0 + height*(pEsquinaSE.x - LinePointX0)/width;
						if(x01>pEsquinaNO.y && x01<pEsquinaSE.y && (pEsquinaSE.x - LinePointX0)*(pEsquinaSE.x - LinePointX1) <= 0.0f) return true;
					}
					// Check the alterative orientation
					if(height!=0)
					{
						// Get Y var on X base (x=a+by)
						float y01 = LinePointX0 + width*(pEsquinaNO.y - LinePointY0)/height;
						if(y01>pEsquinaNO.x && y01<pEsquinaSE.x && (pEsquinaNO.y - LinePointY0)*(pEsquinaNO.y - LinePointY1) <= 0.0f) return true;
			
						// Same idea with axes swapped: x where the line crosses the box's bottom
						// side y = pEsquinaSE.y.
						y01 = LinePointX0 + width*(pEsquinaSE.y - LinePointY0)/height;
						if(y01>pEsquinaNO.x && y01<pEsquinaSE.x && (pEsquinaSE.y - LinePointY0)*(pEsquinaSE.y - LinePointY1) <= 0.0f) return true;
					}

					// When no edge crosses the box, the box may still lie inside the polygon;
					// count the edges that have the NO corner on their positive side.
					TVector2 line0_to_pEsquinaNO, perpendicularVector_0;

					line0_to_pEsquinaNO.x = pEsquinaNO.x - LinePointX0;
					line0_to_pEsquinaNO.y = pEsquinaNO.y - LinePointY0;

					perpendicularVector_0.x = -height;
					perpendicularVector_0.y = width;

					float DotProd = GlobalMembers.DotProdVector(line0_to_pEsquinaNO,perpendicularVector_0);

					if(DotProd > 0.0f) iCountInsidePoints++;

			LinePointX0 = LinePointX1;
			LinePointY0 = LinePointY1;

			iCont ++;
		}

		// Only if the corner lies on the same side of every edge is the box taken to be inside the
		// polygon.
		if (iCountInsidePoints == NumVertices) return true;

		return false;
	}
	
	/// <summary>
	/// Tests one segment from (pLineX0, pLineY0) to (pLineX1, pLineY1); only the end point gets the
	/// point-in-box check.
	/// </summary>
	public static bool IntersecaBoxLine(TVector2 pEsquinaNO, TVector2 pEsquinaSE, float pLineX0, float pLineY0, float pLineX1, float pLineY1)
	{
		float LinePointX0 = pLineX0;
		float LinePointY0 = pLineY0;
		float LinePointX1 = pLineX1;
		float LinePointY1 = pLineY1;
		
		if ((LinePointX1 >= pEsquinaNO.x) && (LinePointX1 <= pEsquinaSE.x) &&
			(LinePointY1 >= pEsquinaNO.y) && (LinePointY1 <= pEsquinaSE.y))
		{
			return true;
		}

		float width  = LinePointX1 - LinePointX0;
		float height = LinePointY1 - LinePointY0;

		// Check Vertical lines 

		if(width!=0)
		{
			// Get X var on Y base (y=a+bx)
			float x01 = LinePointY0 + height*(pEsquinaNO.x - LinePointX0)/width;
			// Check if it is inside of the edge an the line
			if(x01>pEsquinaNO.y && x01<pEsquinaSE.y && (pEsquinaNO.x - LinePointX0)*(pEsquinaNO.x - LinePointX1) <= 0.0f) return true;

			x01 = LinePointY0 + height*(pEsquinaSE.x - LinePointX0)/width;
			if(x01>pEsquinaNO.y && x01<pEsquinaSE.y && (pEsquinaSE.x - LinePointX0)*(pEsquinaSE.x - LinePointX1) <= 0.0f) return true;
		}
		// Check the alterative orientation
		if(height!=0)
		{
			// Get Y var on X base (x=a+by)
			float y01 = LinePointX0 + width*(pEsquinaNO.y - LinePointY0)/height;
			if(y01>pEsquinaNO.x && y01<pEsquinaSE.x && (pEsquinaNO.y - LinePointY0)*(pEsquinaNO.y - LinePointY1) <= 0.0f) return true;

			y01 = LinePointX0 + width*(pEsquinaSE.y - LinePointY0)/height;
			if(y01>pEsquinaNO.x && y01<pEsquinaSE.x && (pEsquinaSE.y - LinePointY0)*(pEsquinaSE.y - LinePointY1) <= 0.0f) return true;
		}

	TVector2 line0_to_pEsquinaNO, perpendicularVector_0;
		
		line0_to_pEsquinaNO.x = pEsquinaNO.x - LinePointX0;
		line0_to_pEsquinaNO.y = pEsquinaNO.y - LinePointY0;
		
		perpendicularVector_0.x = -height;
		perpendicularVector_0.y = width;
		
		// With a single segment there is nothing to count, so the side of the NO corner alone
		// cannot show an intersection.
		if(GlobalMembers.DotProdVector(line0_to_pEsquinaNO,perpendicularVector_0) > 0.0f) return false;
		
		return false;
	}

	/// <summary>
	/// Box is given as corner (x, y) plus size; the SE corner is built as x + w, y + h, e.g. x 2, w
	/// 3 gives 5.
	/// </summary>
	public static bool IntersecaBoxPoly(TRect pBox, CPolygon2 pPoly) //Bounding box is axis aligned
	{
		uint iCountInsidePoints = 0;

		uint NumVertices = pPoly.GetNVertices();
		TVector2 pEsquinaSE;
		pEsquinaSE = TVector2.Zero;

		pEsquinaSE.x = pBox.x + pBox.w;
		pEsquinaSE.y = pBox.y + pBox.h;

		// Reading vertex NumVertices-1 first closes the polygon; on a uint count of zero this
		// index wraps.
		float LinePointX0 = pPoly.GetVertex(NumVertices-1).x;
		float LinePointY0 = pPoly.GetVertex(NumVertices-1).y;
		
		int iCont=0;
		
		TVector2[] Poly = pPoly.GetVertices();
		
		for (uint k=0; k<NumVertices; k++)
		{	
			float LinePointX1 = Poly[iCont].x;
			float LinePointY1 = Poly[iCont].y;
			
			if ((LinePointX1 >= pBox.x) && (LinePointX1 <= pEsquinaSE.x) &&
			    (LinePointY1 >= pBox.y) && (LinePointY1 <= pEsquinaSE.y))
			{
				return true;
			}

			float width  = LinePointX1 - LinePointX0;
			float height = LinePointY1 - LinePointY0;
			
			// Check Vertical lines 
			if(width!=0)
			{
				// Get X var on Y base (y=a+bx)
				float x01 = LinePointY0 + height*(pBox.x - LinePointX0)/width;
				// Check if it is inside of the edge an the line
				if(x01>pBox.y && x01<pEsquinaSE.y && (pBox.x - LinePointX0)*(pBox.x - LinePointX1) <= 0.0f) return true;
				x01 = LinePointY0 + height*(pEsquinaSE.x - LinePointX0)/width;
				if(x01>pBox.y && x01<pEsquinaSE.y && (pEsquinaSE.x - LinePointX0)*(pEsquinaSE.x - LinePointX1) <= 0.0f) return true;
			}
			// Check the alterative orientation
			if(height!=0)
			{
				// Get Y var on X base (x=a+by)
				float y01 = LinePointX0 + width*(pBox.y - LinePointY0)/height;
				if(y01>pBox.x && y01<pEsquinaSE.x && (pBox.y - LinePointY0)*(pBox.y - LinePointY1) <= 0.0f) return true;
				y01 = LinePointX0 + width*(pEsquinaSE.y - LinePointY0)/height;
				if(y01>pBox.x && y01<pEsquinaSE.x && (pEsquinaSE.y - LinePointY0)*(pEsquinaSE.y - LinePointY1) <= 0.0f) return true;
			}

			TVector2 line0_to_pEsquinaNO = default(TVector2);
			line0_to_pEsquinaNO.x = pBox.x - LinePointX0;
			line0_to_pEsquinaNO.y = pBox.y - LinePointY0;

			TVector2 perpendicularVector_0 = default(TVector2);
			// This overload dots with the same perpendicular used in the array overload.
			perpendicularVector_0.x = -height;
			perpendicularVector_0.y = width;

			if(GlobalMembers.DotProdVector(line0_to_pEsquinaNO, perpendicularVector_0) > 0.0f)
				iCountInsidePoints++;

			LinePointX0 = LinePointX1;
			LinePointY0 = LinePointY1;

			iCont ++;
		}

		if (iCountInsidePoints == NumVertices) return true;
		
		return false;
	}

	/// <summary>
	/// Same test as the CPolygon2 overload, for CPolygon2_Static.
	/// </summary>
	public static bool IntersecaBoxPoly(TRect pBox, CPolygon2_Static pPoly) //Bounding box is axis aligned
	{
		uint iCountInsidePoints = 0;

		uint NumVertices = pPoly.GetNVertices();
		TVector2 pEsquinaSE;
		pEsquinaSE = TVector2.Zero;

		pEsquinaSE.x = pBox.x + pBox.w;
		pEsquinaSE.y = pBox.y + pBox.h;

		float LinePointX0 = pPoly.GetVertex(NumVertices-1).x;
		float LinePointY0 = pPoly.GetVertex(NumVertices-1).y;

		int iCont=0;

		TVector2[] Poly = pPoly.GetVertices();
		
		for (uint k=0; k<NumVertices; k++)
		{	
			float LinePointX1 = Poly[iCont].x;
			float LinePointY1 = Poly[iCont].y;
			
			if ((LinePointX1 >= pBox.x) && (LinePointX1 <= pEsquinaSE.x) &&
			    (LinePointY1 >= pBox.y) && (LinePointY1 <= pEsquinaSE.y))
			{
				return true;
			}

			float width  = LinePointX1 - LinePointX0;
			float height = LinePointY1 - LinePointY0;
			
			// Check Vertical lines 
			if(width!=0)
			{
				// Get X var on Y base (y=a+bx)
				float x01 = LinePointY0 + height*(pBox.x - LinePointX0)/width;
				// Check if it is inside of the edge an the line
				if(x01>pBox.y && x01<pEsquinaSE.y && (pBox.x - LinePointX0)*(pBox.x - LinePointX1) <= 0.0f) return true;
				x01 = LinePointY0 + height*(pEsquinaSE.x - LinePointX0)/width;
				if(x01>pBox.y && x01<pEsquinaSE.y && (pEsquinaSE.x - LinePointX0)*(pEsquinaSE.x - LinePointX1) <= 0.0f) return true;
			}
			// Check the alterative orientation
			if(height!=0)
			{
				// Get Y var on X base (x=a+by)
				float y01 = LinePointX0 + width*(pBox.y - LinePointY0)/height;
				if(y01>pBox.x && y01<pEsquinaSE.x && (pBox.y - LinePointY0)*(pBox.y - LinePointY1) <= 0.0f) return true;
				y01 = LinePointX0 + width*(pEsquinaSE.y - LinePointY0)/height;
				if(y01>pBox.x && y01<pEsquinaSE.x && (pEsquinaSE.y - LinePointY0)*(pEsquinaSE.y - LinePointY1) <= 0.0f) return true;
			}
			
			TVector2 line0_to_pEsquinaNO = default(TVector2);
			line0_to_pEsquinaNO.x = pBox.x - LinePointX0;
			line0_to_pEsquinaNO.y = pBox.y - LinePointY0;
			
			TVector2 perpendicularVector_0 = default(TVector2);
			perpendicularVector_0.x = -height;
			perpendicularVector_0.y = width;
			
			if(GlobalMembers.DotProdVector(line0_to_pEsquinaNO, perpendicularVector_0) > 0.0f)
				iCountInsidePoints++;
			
			LinePointX0 = LinePointX1;
			LinePointY0 = LinePointY1;
			
			iCont ++;
		}
		
		if (iCountInsidePoints == NumVertices) return true;
		
		return false;
	}
	
	/// <summary>
	/// Walks the box corners NO, (NO.x, SE.y), SE, (SE.x, NO.y), back to NO, testing which side of
	/// the ray each lies on; a sign change between two corners means the ray's line crosses that
	/// side.
	/// </summary>
	public static TLadosBox GetLadoSalidaBox(TVector2 EsquinaNO, TVector2 EsquinaSE, TVector2 PosFrom, TVector2 Direc)
	{
		TVector2 DirFrom;
		DirFrom = TVector2.Zero;

		TVector2 DirTo;
		DirTo = TVector2.Zero;

		TVector2 Normal;
		Normal = TVector2.Zero;
		// Normal is perpendicular to Direc; only the sign of each dot product is used, so its
		// length does not matter.
		MapaDefs.HallaNormal(ref Normal, Direc);
		GlobalMembers.NormalizeVector(ref Normal);

		DirFrom.x = EsquinaNO.x - PosFrom.x;
		DirFrom.y = EsquinaNO.y - PosFrom.y;
		GlobalMembers.NormalizeVector(ref DirFrom);
		bool Dote1 = (GlobalMembers.DotProdVector(DirFrom,Normal) > 0f);
		
		DirTo.x = EsquinaNO.x - PosFrom.x;
		DirTo.y = EsquinaSE.y - PosFrom.y;
		GlobalMembers.NormalizeVector(ref DirTo);
		bool Dote2 = (GlobalMembers.DotProdVector(DirTo,Normal) > 0f);
		
		//El dote tb tiene q cambiar de signo
		if (Dote1 ^ Dote2) //A ^ B = A*(!B) + (!A)*B
		{
			// The line crosses both left and right sides; Direc.x chooses the one ahead of the
			// ray, otherwise the new sign is kept for the next side.
			if (Direc.x < 0f) //Hay salida por la izquierda y por la derecha...
				return TLadosBox.LADO_IZQUIERDO;
			else
				Dote1 = Dote2;
		}
		
		//Calcular por la parte de abajo si sale o no.
		DirFrom = DirTo;
		DirTo.x = EsquinaSE.x - PosFrom.x;
		DirTo.y = EsquinaSE.y - PosFrom.y;
		GlobalMembers.NormalizeVector(ref DirTo);
		Dote2 = (GlobalMembers.DotProdVector(DirTo,Normal) > 0f);
		
		//El dote tb tiene q cambiar de signo
		if (Dote1 ^ Dote2) //A ^ B = A*(!B) + (!A)*B
		{
			if (Direc.y > 0f) //Hay salida por abajo y por arriba...
				return TLadosBox.LADO_ABAJO;
			else
				Dote1 = Dote2;
		}
		
		//Calcular por la derecha...
		DirFrom = DirTo;
		DirTo.x = EsquinaSE.x - PosFrom.x;
		DirTo.y = EsquinaNO.y - PosFrom.y;
		GlobalMembers.NormalizeVector(ref DirTo);
		Dote2 = (GlobalMembers.DotProdVector(DirTo,Normal) > 0f);
		
		//El dote tb tiene q cambiar de signo
		if (Dote1 ^ Dote2) //A ^ B = A*(!B) + (!A)*B
		{
			if (Direc.x > 0f) //Hay salida por la izquierda y por la derecha...
				return TLadosBox.LADO_DERECHO;
			else
				Dote1 = Dote2;
		}
		
		//Calcular por la parte de arriba si sale o no.
		DirFrom = DirTo;
		DirTo.x = EsquinaNO.x - PosFrom.x;
		DirTo.y = EsquinaNO.y - PosFrom.y;
		GlobalMembers.NormalizeVector(ref DirTo);
		Dote2 = (GlobalMembers.DotProdVector(DirTo,Normal) > 0f);
		
		//El dote tb tiene q cambiar de signo
		if (Dote1 ^ Dote2) //A ^ B = A*(!B) + (!A)*B
		{
			if (Direc.y < 0f) //Hay salida por abajo y por arriba...
				return TLadosBox.LADO_ARRIBA;
			else
				Dote1 = Dote2;
		}
		
		// No side changed sign in the ray's direction, so the ray's line misses the box.
		return TLadosBox.LADO_NINGUNO;
	}
	
}
