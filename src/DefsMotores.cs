/*
 * Geometry helpers for movement control in the XY plane, plus a descriptor that pairs a position
 * with the sector holding it. The movement helpers cover several tasks: they measure plain or
 * squared distances, detect when a step has passed its destination, and merge an impulse into a
 * velocity. They also push a point away from a wall along its normal and pull points toward a
 * sector's centroid. The wall-separation methods chain: the overloads that set z first fill x and
 * y through the "SinZ" variant, then read z from the wall sector's height at that point.
 * TDescriptorPosicion is filled from CMsb nodes by resolving a scenario and a 3D sector, and it
 * can be compared, debug-formatted and serialised.
 */
using System;
using System.Globalization;
using Object = System.Object;
using Unity.Mathematics;
using Random = System.Random;

// __________________________________________________________________________
// Defienciones para el motor

public class DefsMotores
{
	// ------------------------------------------------------------------------
	// DPOSicion  /------\    ____________________________________
	// _________ / FUN.  \ENES \	  CONTROL DE MOVIMIENTO
	// -----------------------------------------------------------------------
	public static float Mod2D(TVector3 Pos)
	{
		// Length in the XY plane only, so z is ignored; (3, 4, 9) gives 5.
		return math.sqrt(Pos.x * Pos.x + Pos.y * Pos.y);
	}

	/// <summary>
	/// Squared XY length, which skips the square root; it is enough when only comparing sizes.
	/// </summary>
	public static float Mod2D2(TVector3 Pos)
	{
		return ( Pos.x * Pos.x + Pos.y * Pos.y );
	}

	/// <summary>
	/// Squared XY distance; Dist2D below is its square root.
	/// </summary>
	public static float Dist2D2( TVector3 Uno, TVector3 Dos )
	{
		float fxAux = Uno.x - Dos.x;
		float fyAux = Uno.y - Dos.y;
		return ( fxAux*fxAux + fyAux*fyAux );
	}

	public static float Dist2D( TVector3 Uno, TVector3 Dos )
	{
		float fxAux = Uno.x - Dos.x;
		float fyAux = Uno.y - Dos.y;
		return math.sqrt (fxAux*fxAux + fyAux*fyAux);
	}
	
	/// <summary>
	/// Takes the dot product of the step (new minus old) with the offset from the destination to
	/// the new point; a result of zero or more means the destination has been reached or passed.
	/// Example: old (0,0), destination (10,0), new (12,0) gives 12·2 = 24, so true; new (8,0) gives
	/// 8·(−2) = −16, so false. A zero-length step or an exact landing gives 0, so true.
	/// </summary>
	public static bool DestinoRebasado( TVector3 NuevaPosicion, TVector3 Destino, TVector3 AntiguaPosicion )
	{
		return ((NuevaPosicion.x - AntiguaPosicion.x) * (NuevaPosicion.x - Destino.x ) +
			(NuevaPosicion.y - AntiguaPosicion.y) * (NuevaPosicion.y - Destino.y ) >= 0);
	}
	
	/// <summary>
	/// Same test as the overload above, with a 2D destination.
	/// </summary>
	public static bool DestinoRebasado( TVector3 NuevaPosicion, TVector2 Destino, TVector3 AntiguaPosicion )
	{
		return ((NuevaPosicion.x - AntiguaPosicion.x) * (NuevaPosicion.x - Destino.x ) +
		        (NuevaPosicion.y - AntiguaPosicion.y) * (NuevaPosicion.y - Destino.y ) >= 0);
	}
	
	/// <summary>
	/// Per-axis test instead of a dot product. Each XOR (evaluated before ||) is true when the
	/// destination's coordinate lies on different sides of the old and new values; any one axis
	/// crossing is enough. Example: old x=0, new x=5, destination x=3 gives false ^ true, so true.
	/// </summary>
	public static bool DestinoRebasado3D( TVector3 NuevaPosicion, TVector3 Destino, TVector3 AntiguaPosicion )
	{
		return ((Destino.x > NuevaPosicion.x ) ^ (Destino.x > AntiguaPosicion.x ) ||
			(Destino.y > NuevaPosicion.y ) ^ (Destino.y > AntiguaPosicion.y ) ||
			(Destino.z > NuevaPosicion.z ) ^ (Destino.z > AntiguaPosicion.z ) );
	}

	/// <summary>
	/// For each axis, if the velocity and the impulse point the same way, the larger magnitude in
	/// that direction is kept; otherwise the impulse is added. Example: velocity 3 with impulse 5
	/// gives 5, and velocity 3 with impulse −2 gives 1.
	/// </summary>
	public static void AplicaImpulsos( ref TVector2 pVecVel, TVector2 Impulso )
	{
		// Zero counts as non-positive, so a zero velocity with impulse −2 takes the min branch and
		// becomes −2.
		bool bVelPos = pVecVel.x > 0;
		bool bImpPos = Impulso.x > 0;
		if( bVelPos == bImpPos )
		{
			if( bVelPos )		pVecVel.x = math.max( Impulso.x, pVecVel.x );
			else				pVecVel.x = math.min( Impulso.x, pVecVel.x );
		}
		else
			pVecVel.x += Impulso.x;
		
		// The y axis is handled exactly like x, independently of it.
		bVelPos = pVecVel.y > 0;
		bImpPos = Impulso.y > 0;
		if( bVelPos == bImpPos )
		{
			if( bVelPos )		pVecVel.y = math.max( Impulso.y, pVecVel.y );
			else				pVecVel.y = math.min( Impulso.y, pVecVel.y );
		}
		else
			pVecVel.y += Impulso.y;
	}

	// Separa y se asegura que el punto anterior y el posterior están dentro del mismo sector
	public static void SeparaParedSinSalirseDelSectorSinZ( TPared pPared, TVector2 PegadoAPared, float fSeparacion, ref TVector3 pAlejadilloDePared )
	{
		// Wooosh! aqui vamos...
		// calcula la normal
		TVector2 Normal = new TVector2();
		// The normal comes from the wall vector and is scaled to fSeparacion; only x and y of the
		// output are written, so z keeps whatever the caller passed in.
		MapaDefs.HallaNormal( ref Normal, pPared.VecPared );
		// pon el vector normal a longitud 1
		GlobalMembers.NormalizeVector( ref Normal );
		// pon el vector normal a longitud Separacion
		GlobalMembers.ScaleVector( ref Normal, Normal, fSeparacion );
		// calcula la posicion
		pAlejadilloDePared.x = PegadoAPared.x + Normal.x;
		pAlejadilloDePared.y = PegadoAPared.y + Normal.y;
		// ajustalo todo al sector
		if( !pPared.pSector.PuntoEnSector( pAlejadilloDePared ) )
		{
			TPared pParedSal = null;
			// When the offset point falls outside the wall's sector, the map returns a parameter
			// along the scaled normal at which that ray leaves the sector. The point is then
			// placed at half of it; a parameter of 0.6, for example, lands the point at 0.3 of the
			// full offset.
			float fLambdaParedSal = pPared.pSector.GetMapa().GetLambdaSalidaSector( pPared.pSector, PegadoAPared, Normal, ref pParedSal );
			pAlejadilloDePared.x = PegadoAPared.x + fLambdaParedSal * 0.5f * Normal.x;
			pAlejadilloDePared.y = PegadoAPared.y + fLambdaParedSal * 0.5f * Normal.y;
		}
	}
	
	public static void SeparaParedYDejaEnTransitable( TPared pPared, TVector3 PosAPegarAPared,
	                                                  float fSeparacion, ref TVector3 pAlejadoDePared, ref TSector ppSectorTransitable )
	{
		// Finds a point fSeparacion away from the wall, in a transitable sector. It projects the
		// input onto the wall segment, pulls that spot toward the sector centroid, and offsets it
		// along the wall normal. If the sector found there is not transitable, it traces further
		// along the normal to the next wall and uses that wall's other sector. On every failure
		// the output sector is null and pAlejadoDePared is left unchanged.
		TVector2 LinParedProy = new TVector2();
		TVector3 PosAux = new TVector3();
		TVector3 PosPared = new TVector3();
		TSector psecBacktrackeado = null;
		float fDistParedBacktrackeada = 0.0f;
		TPared ParedChocada = null;

		TVector2 ProyAPared = new TVector2();
		UtilGeometry.GEOM_CalcProyeccionPuntoSobreSegmento( PosAPegarAPared, pPared.GetCoordInicial(), pPared.GetCoordFinal(), ref ProyAPared, 0.0f );
		TVector3 PosCalc = new TVector3();
		PosCalc.x = ProyAPared.x;
		PosCalc.y = ProyAPared.y;
		PosCalc.z = pPared.pSector.GetAltura( PosCalc );
		
		// Cleared first so that each failure branch below ends with a null sector.
		ppSectorTransitable = null;
		// buscar la normal y desplazarse desde la PosPared la que hubiera
		GlobalMembers.SubVector( ref LinParedProy, pPared.GetCoordFinal(), pPared.GetCoordInicial() );
		// (−y, x) rotates the wall direction a quarter turn counter-clockwise; a wall running
		// along (1,0) gets normal (0,1). Because of math.abs below, a negative fSeparacion does
		// not flip the side.
		TVector2 VecNormal = new TVector2( -LinParedProy.y, LinParedProy.x );
		GlobalMembers.NormalizeVector( ref VecNormal );
		GlobalMembers.ScaleVector( ref VecNormal, VecNormal, math.abs( fSeparacion ) );
	
		// Starts from the projected point moved toward the sector centroid, with z re-read from
		// the sector at the new XY.
		PosAux = PosCalc;
		pPared.GetSector().TiraHaciaCentroide( ref PosAux );
		PosAux.z = pPared.GetSector().GetAltura( PosAux );
	
		PosPared = PosAux;
		PosPared.x += VecNormal.x;
		PosPared.y += VecNormal.y;
	
		// Looks for the sector near the offset point, starting from the nudged point in the wall's
		// own sector. A null result ends the method with no sector.
		psecBacktrackeado = pPared.GetSector().GetMapa().FindSectorCercano( PosAux, PosPared, pPared.GetSector() );//nuevo porque puede haber en diagonal
		if( psecBacktrackeado != null )
		{
			// ha ido al sector correcto
			if( psecBacktrackeado.EsTransitable() )
			{
				ppSectorTransitable = psecBacktrackeado;
				pAlejadoDePared = PosPared;
				pAlejadoDePared.z = psecBacktrackeado.GetAltura( pAlejadoDePared );
			}
			else
			{
				// no ha ido al sector correcto
				GlobalMembers.NormalizeVector( ref VecNormal );
				// Stretches the normal to 1000 units, so the trace below can reach past the
				// non-transitable sector.
				GlobalMembers.ScaleVector( ref VecNormal, VecNormal, (1000) );
	
				PosAux = PosPared;
				PosPared.x += VecNormal.x;
				PosPared.y += VecNormal.y;
				
				TVector2 AuxAux1 = new TVector2( PosAux.x, PosAux.y );
				TVector2 AuxAux2 = new TVector2( PosPared.x, PosPared.y );
				psecBacktrackeado.GetMapa().TraceLineMoveBuscaParedDeschoque( AuxAux1, AuxAux2, psecBacktrackeado, 10.0f, 10.0f, ref ParedChocada, ref fDistParedBacktrackeada );
				if( ParedChocada != null )
				{
					ppSectorTransitable = ParedChocada.GetOtroSector();
					// Placement is the normal (now 1000 long) scaled by the traced distance,
					// measured from the previous offset point. The result is then pulled toward
					// the centroid of the sector across the hit wall and given that sector's
					// height.
					pAlejadoDePared.x = PosAux.x + VecNormal.x * fDistParedBacktrackeada;
					pAlejadoDePared.y = PosAux.y + VecNormal.y * fDistParedBacktrackeada;
					ppSectorTransitable.TiraHaciaCentroide( ref pAlejadoDePared );
					pAlejadoDePared.z = ppSectorTransitable.GetAltura( pAlejadoDePared );
				}
				else
				{
					ppSectorTransitable = null;
				}
			}
		}
		else
		{
			ppSectorTransitable = null;
		}
	}

	public static void SeparaParedSinZ( TPared pPared, TVector2 PegadoAPared, float fSeparacion, ref TVector3 pAlejadilloDePared )
	{
		// Wooosh! aqui vamos...
		// calcula la normal
		TVector2 Normal = new TVector2();
		MapaDefs.HallaNormal( ref Normal, pPared.VecPared );
		// pon el vector normal a longitud 1
		GlobalMembers.NormalizeVector( ref Normal );
		// pon el vector normal a longitud Separacion
		GlobalMembers.ScaleVector( ref Normal, Normal, fSeparacion );
		// calcula la posicion
		pAlejadilloDePared.x = PegadoAPared.x + Normal.x;
		// Same offset as the "SinSalirseDelSector" variant but with no sector check, so the point
		// may land outside the wall's sector; z is untouched.
		pAlejadilloDePared.y = PegadoAPared.y + Normal.y;
	}

	public static void SeparaParedSinSalirseDelSector( TPared pPared, TVector2 PegadoAPared, float fSeparacion, ref TVector3 pAlejadilloDePared )
	{
		SeparaParedSinSalirseDelSectorSinZ( pPared, PegadoAPared, fSeparacion, ref pAlejadilloDePared );
		// Fills z from the wall sector's height at the adjusted XY, after the sector-bounded
		// offset.
		pAlejadilloDePared.z = pPared.pSector.GetAltura( pAlejadilloDePared );
	}

	// Separa y se asegura que el punto anterior y el posterior están dentro del mismo sector
	public static void SeparaParedSinSalirseDelSector( TPared pPared, TVector3 PegadoAPared, float fSeparacion, ref TVector3 pAlejadilloDePared )
	{
		// Only x and y of the given point are used; its z is dropped before the offset.
		SeparaParedSinSalirseDelSectorSinZ( pPared, new TVector2(PegadoAPared.x, PegadoAPared.y), fSeparacion, ref pAlejadilloDePared );
		pAlejadilloDePared.z = pPared.pSector.GetAltura( pAlejadilloDePared );
	}

	/// <summary>
	/// Moves the point toward the centroid by a step of at most 0.2 units. Note that dpos is the
	/// squared distance, both in the comparison and in the short step. Example: 0.4 units away
	/// gives dpos 0.16 &lt; 0.2, so the step is 0.08; 1 unit away gives a step of 0.2.
	/// </summary>
	public static void TiraHaciaCentroide( ref TVector3 Pos, TSector pSector )
	{
		// Se define lo largo que desea moverse hacia el centro del sector
		float lElem = 0.2f;
		// Distancia (al cuadrado) del indicador al centro del sector
		float dpos = Dist2D2( Pos, pSector.GetCentroide() );
		// Vector de movimiento
		TVector2 VecMov = new TVector2();
		// Distancia hasta el centro del sector
		VecMov.x = pSector.GetCentroide().x - Pos.x;
		VecMov.y = pSector.GetCentroide().y - Pos.y;
		GlobalMembers.NormalizeVector( ref VecMov );
		if( dpos < lElem )
			GlobalMembers.ScaleVector( ref VecMov, VecMov, dpos * 0.5f );
		else
			GlobalMembers.ScaleVector( ref VecMov, VecMov, lElem );
		Pos.x += VecMov.x;
		Pos.y += VecMov.y; 
	}

	/// <summary>
	/// Same stepping as the TVector3 overload, but dpos comes from DistVector instead of the
	/// squared distance.
	/// </summary>
	public static void TiraHaciaCentroide( ref TVector2 _vPos, TSector pSector )
	{
		// Se define lo largo que desea moverse hacia el centro del sector
		float lElem = 0.2f;
		TVector3 Centroide = pSector.GetCentroide();
		TVector2 CentroideVector2 = new TVector2( Centroide.x, Centroide.y );
		
		// Distancia del indicador al centro del sector
		float dpos = GlobalMembers.DistVector( _vPos, CentroideVector2 );
		// Vector de movimiento
		TVector2 VecMov = new TVector2();
		// Distancia hasta el centro del sector
		VecMov.x = CentroideVector2.x - _vPos.x;
		VecMov.y = CentroideVector2.y - _vPos.y;
		GlobalMembers.NormalizeVector( ref VecMov );
		if( dpos < lElem )
			GlobalMembers.ScaleVector( ref VecMov, VecMov, dpos * 0.5f );
		else
			GlobalMembers.ScaleVector( ref VecMov, VecMov, lElem );
		_vPos.x += VecMov.x;
		_vPos.y += VecMov.y; 
	}
	
	public static void ProyectaPosSobreSegmento( TVector3 Pos, TVector2 OrigSegmento, TVector2 VecSegmento, ref TVector2 pPosFinal ) 
	{ 
		// The projection gives the point's parameter along VecSegmento; it is clamped to the
		// segment's ends. Example: origin (0,0), vector (10,0) and point (13,2) give 1.3, so
		// (10,0); the point (4,5) gives 0.4, so (4,0).
		float pfLambda = 0; 
		Geometry.geom2d_project_point_on_line( Pos.x, Pos.y, OrigSegmento.x, OrigSegmento.y, 
			VecSegmento.x, VecSegmento.y, ref pfLambda ); 
		if(pfLambda >= 1.0 ) 
			GlobalMembers.AddVector( ref pPosFinal, OrigSegmento, VecSegmento ); 
		else if( pfLambda <= 0.0 ) 
			pPosFinal = OrigSegmento; 
		else 
			GlobalMembers.AddScaledVector( ref pPosFinal, OrigSegmento, VecSegmento, pfLambda ); 
	} 
	
	/// <summary>
	/// Same clamping, but only x and y of the 3D output are written, so its z survives.
	/// </summary>
	public static void ProyectaPosSobreSegmento( TVector3 Pos, TVector2 OrigSegmento, TVector2 VecSegmento, ref TVector3 pPosFinal ) 
	{ 
		float pfLambda = 0; 
		Geometry.geom2d_project_point_on_line( Pos.x, Pos.y, OrigSegmento.x, OrigSegmento.y, 
			VecSegmento.x, VecSegmento.y, ref pfLambda ); 
		if(pfLambda >= 1.0 ) 
		{
			pPosFinal.x = OrigSegmento.x + VecSegmento.x;
			pPosFinal.y = OrigSegmento.y + VecSegmento.y;
		}
		else if( pfLambda <= 0.0 ) 
		{
			pPosFinal.x = OrigSegmento.x;
			pPosFinal.y = OrigSegmento.y;
		}
		else 
		{
			pPosFinal.x = OrigSegmento.x + VecSegmento.x * pfLambda;
			pPosFinal.y = OrigSegmento.y + VecSegmento.y * pfLambda;
		}
	} 
	
	/// <summary>
	/// Only x and y of the 3D origin take part; its z is ignored.
	/// </summary>
	public static void ProyectaPosSobreSegmento( TVector3 Pos, TVector3 OrigSegmento, TVector2 VecSegmento, ref TVector3 pPosFinal ) 
	{ 
		float pfLambda = 0; 
		Geometry.geom2d_project_point_on_line( Pos.x, Pos.y, OrigSegmento.x, OrigSegmento.y, 
			VecSegmento.x, VecSegmento.y, ref pfLambda ); 
		if(pfLambda >= 1.0 ) 
		{
			pPosFinal.x = OrigSegmento.x + VecSegmento.x;
			pPosFinal.y = OrigSegmento.y + VecSegmento.y;
		}
		else if( pfLambda <= 0.0 ) 
		{
			pPosFinal.x = OrigSegmento.x;
			pPosFinal.y = OrigSegmento.y;
		}
		else 
		{
			pPosFinal.x = OrigSegmento.x + VecSegmento.x * pfLambda;
			pPosFinal.y = OrigSegmento.y + VecSegmento.y * pfLambda;
		}
	} 

}


/// <summary>
/// A position tied to a sector, readable from CMsb data and saved through ISavRW.
/// </summary>
public class TDescriptorPosicion : ISavRWSerialise
{
	public TVector3				Posicion;	// esta puede ser ignorada según pSector sea nulo o no.
											// Según pSector esta será global o local al sector apuntado.
	public TSector				pSector;	// Si no tiene pSector, entonces Posicion es global.
	
	// Constructores ___________________________________________
	public TDescriptorPosicion()
	{
	}

	/// <summary>
	/// A null source leaves the new descriptor with its field defaults.
	/// </summary>
	public TDescriptorPosicion( TDescriptorPosicion aSrc )
	{
		if( aSrc != null )
			CopyFrom( aSrc );
	}

	// Métodos _________________________________________________
	// Métodos estáticos _________________________
	public static int Init_DPos(CMsb pMsb, TDescriptorPosicion pDPos, bool bYaTaMsb, string pszLitLugarCode, bool bAvisarNoHay=true)
	{
		// Returns 0 on success and 1 on failure. It reads the POS node (or uses pMsb itself when
		// bYaTaMsb is set), then the ESC scenario name and an XYZ list of exactly three floats. It
		// resolves the scenario by name (−1 fails) and finds the 3D sector at that position. If
		// POS is missing, the descriptor is zeroed and the result is 1 only when bAvisarNoHay is
		// set.
		int uResult = 0;
		CMsb pMsbPos = null;
		if( pMsb != null )
		{
			if( bYaTaMsb )		pMsbPos = pMsb;
			else				pMsbPos = pMsb.FindKey( "POS" );
		}
		if( pMsbPos == null )
		{
			pDPos.pSector = null;
			pDPos.Posicion = TVector3.Zero;
			if( bAvisarNoHay )
				uResult = 1;
		}
		
		string pstrAux = "";
		if( pMsbPos != null )
		{
			if( uResult == 0 )
			{
				CMsb pMsbAux = pMsbPos.FindKey("ESC");
				if(pMsbAux != null)		pstrAux = pMsbAux.GetStr();
				else					pstrAux = " ";
	
				if( pMsbAux == null )
					uResult = 1;
			}
			CMsb pxyz = pMsbPos.FindKey("XYZ");
			if(uResult == 0 && pxyz != null && pxyz.GetNumIndexed() == 3 )
			{
				pDPos.Posicion.x = pxyz.GetByIndex(0).GetFloat();
				pDPos.Posicion.y = pxyz.GetByIndex(1).GetFloat();
				pDPos.Posicion.z = pxyz.GetByIndex(2).GetFloat();
			}
			else
				uResult = 1;
		}//pMsbPos
		
		if( uResult == 0 && pMsbPos != null )
		{
			// Ahora al sector apuntado por el descriptor
			int identificadorEscenario = Globals.g_pMundo.GetIdEscenarioMundoVisualByName(pstrAux);
			// When this or the sector lookup fails, Posicion has already been overwritten from XYZ
			// while pSector keeps its earlier value.
			if(identificadorEscenario == -1)
			{
				uResult = 1;
			}
			
			if( uResult == 0 )
			{
				pDPos.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa(identificadorEscenario)
					.FindSector3D( pDPos.Posicion );
				if( pDPos.pSector == null )
					uResult = 1;
			}
		}

		return uResult;
	}

	//                      _____________________/
	public static int Init_DPos_SoloXYZ( CMsb pMsb, TDescriptorPosicion pDPos, string pszLitLugarCode, uint uEscenario, bool bAvisarNoHay=true )
	{
		// Same result codes as Init_DPos, but pMsb is itself the three-value list and the scenario
		// is given by index instead of by name.
		int uResult = 0;
		if( pMsb == null )
		{
			pDPos.pSector = null;
			pDPos.Posicion = TVector3.Zero;
			// With bAvisarNoHay false, a null pMsb returns 0 with a zeroed, sector-less
			// descriptor.
			if( bAvisarNoHay )		uResult = 1;
		}
		
		if( pMsb != null && uResult == 0 )
		{
			if(pMsb.GetNumIndexed() == 3 )
			{
				pDPos.Posicion.x = pMsb.GetByIndex(0).GetFloat();
				pDPos.Posicion.y = pMsb.GetByIndex(1).GetFloat();
				pDPos.Posicion.z = pMsb.GetByIndex(2).GetFloat();
			}
			else
				uResult = 1;
		}//pMsbPos
		
		if( uResult == 0 && pMsb != null )
		{
			// Ahora al sector apuntado por el descriptor
			pDPos.pSector = Globals.g_pMundo.GetMundoSectores().GetMapa( uEscenario ).FindSector3D( pDPos.Posicion );
			if( pDPos.pSector == null )		uResult = 1;
		}
		
		return uResult;
	}

	public static void GetInfoDebugDPos( TDescriptorPosicion pDPos, ref string pszBuf, uint uTam )
	{
		string pszAux = "NULL";
		if( pDPos.pSector != null )
			pszAux = string.Format(CultureInfo.InvariantCulture, "{0} ) Nsec: {1:D} ", Globals.g_pMundo.GetGestorEscenarios().GetDescEscenario( pDPos.pSector.GetIndiceEscenario() ).GetNombre(), pDPos.pSector.GetIdentificador() );
		// Each coordinate is printed width 5 with one decimal; (12.34, 0, −3) with no sector gives
		// "(  12.3   0.0  -3.0 NULL".
		pszBuf = string.Format( CultureInfo.InvariantCulture, "( {0,5:f1} {1,5:f1} {2,5:f1} {3}", pDPos.Posicion.x, pDPos.Posicion.y, pDPos.Posicion.z, pszAux );
	}

	public static TDescriptorPosicion MakeDescPos(TVector3 Posicion, TSector pSector)
	{
		return new TDescriptorPosicion() { Posicion = Posicion, pSector = pSector };
	}
	
	public static bool SonExactamenteIguales( TDescriptorPosicion DescPos1, TDescriptorPosicion DescPos2 )
	{
		// Exact float equality plus the same sector reference, so positions that differ by
		// rounding, or NaN coordinates, never match.
		return (DescPos1.Posicion.x == DescPos2.Posicion.x) && (DescPos1.Posicion.y == DescPos2.Posicion.y) &&
		       (DescPos1.Posicion.z == DescPos2.Posicion.z) && (DescPos1.pSector == DescPos2.pSector);
	}

	// Métodos de instancia ______________________
	public void DP_NULL()
	{
		// Restores the state that Init_DPos sets when no position is found.
		Posicion = TVector3.Zero;
		pSector = null;
	}

	public void CopyFrom( TDescriptorPosicion aPos )
	{
		Posicion = aPos.Posicion;
		// The sector is shared by reference, not duplicated.
		pSector = aPos.pSector;
	}
	
	public int memcmp( TDescriptorPosicion anOther )
	{
		// Returns 0 when the sector reference and all three coordinates match exactly, and −1
		// otherwise; it never returns a positive value, so it cannot order descriptors.
		if( pSector != anOther.pSector)
		{
			return -1;
		}
		if ( Posicion.x != anOther.Posicion.x ){
			return -1;
		}
		if ( Posicion.y != anOther.Posicion.y ){
			return -1;
		}
		if ( Posicion.z != anOther.Posicion.z ){
			return -1;
		}
		return 0;
	}

	public int Serialise(ISavRW _pRW)
	{
		// The same call sequence serves both save and load, with each result assigned back;
		// Posicion must stay before pSector so both directions line up.
		Posicion = _pRW.savType(Posicion);
		pSector = _pRW.savPtr( pSector );

		return 0;
	}
}
