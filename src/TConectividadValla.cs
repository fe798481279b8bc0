using System;
using UnityEngine.Profiling;
using Debug = UnityEngine.Debug;
using Object = UnityEngine.Object;

public class TConectividadValla
{
	public TVector3 PosIni;
	public TVector3 PosFin;
	public TSector pSectorFin;
	public uint uNumVisita;
	/// <summary>
	/// Counts ticks while falling; it is set back to 0 as soon as a destination is marked.
	/// </summary>
	public uint uTicksCayendo;			// Al principio cayendo cuenta los ticks. En cuanto marca algun destino, vuelve a 0.
	public CBicho pValla;

	/// <summary>
	/// A visit mark is valid only while it equals the map's current visit counter, so advancing
	/// that counter clears every mark at once.
	/// </summary>
	public void SetVisitado() { uNumVisita = pSectorFin.GetMapa().GetNumVisita(); }
	public bool EstaVisitado() { return uNumVisita == pSectorFin.GetMapa().GetNumVisita(); }
};
