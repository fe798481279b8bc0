/*
 * Holds a vertex's 2D coordinates, which TPared reads through pV0 and pV1 to build wall vectors
 * and projections.
 */
using System;
using UnityEngine.Profiling;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;
using Unity.Mathematics;


////////////////////////////////////////////////////////////////////////////////////////////////////
//
//	TVERTICE
//
////////////////////////////////////////////////////////////////////////////////////////////////////

public class TVertice
{
	public TVector2 Coords;

	public  TVector2 GetpCoords() { return Coords; }
};
