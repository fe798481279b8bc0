/*
 * State record for one particle effect: flags, type, start and end ticks, position, direction and
 * system.
 */
using UnityEngine;

public class TInfoParticula
{
	public bool bOk;
	
	public bool bFinished;
	public bool bDesactivada;
	
	public bool bOnce;
	public int iTipo;
	public int iTickIni;
	public int iTickEnd;					
	public TVector3 vPos = new TVector3();
	public TVector3 vDir = new TVector3();   // direccion del movimiento
	public CParticleSystem3D pParticula = null;
};
