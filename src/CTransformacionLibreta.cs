/*
 * Converts between world XY and integer notebook coordinates: a zoom and an orthonormal 2x2 basis
 * come from a reference segment, and a rotation is taken about a centre point. Init sets the base
 * and the centre before SetAngulo reads them, so SetAngulo cannot come first.
 */
using Unity.Mathematics;
using UnityEngine;


public class CTransformacionLibreta
{
	private TVectorI2	m_Base;
	private float		m_fZoom;
    private TAngulo		m_Angulo;

	private float		m_fSinAng;
	private float		m_fCosAng;
	private float		m_fSinAngInv;
	private float		m_fCosAngInv;
	
	private TVectorI2	m_CentroRotacion;
	private TVectorI2	m_BaseRotada;

	private float[][]	m_Rot = new float[][]{ new float[2], new float[2]};

	public CTransformacionLibreta()
	{
	}

	public void Init( int iXm1, int iXl0, int iYl0, int iXl1, int iYl1, TAngulo AngXY,TVectorI2 PosCentroMapita )
	{
		m_Base.x = iXl0;
		m_Base.y = iYl0;
	
		float	X1_menos_X0 = iXl1 - iXl0;
		float	Y1_menos_Y0 = iYl1 - iYl0;
		
		m_CentroRotacion	=	PosCentroMapita;

		float XX = Y1_menos_Y0;
		float XY = -X1_menos_X0;

		// The zoom is the segment length divided by iXm1, so iXm1 world units span the segment.
		// Example: iXm1=100 and points (10,20) to (70,100) give dx=60, dy=80, zoom=1. The first
		// column of m_Rot is then (0.6,0.8) and the second is (0.8,-0.6). With angle zero, world
		// (100,0) maps to (10+60,20+80)=(70,100).
		m_fZoom = math.sqrt( X1_menos_X0 * X1_menos_X0 + Y1_menos_Y0 * Y1_menos_Y0 )/iXm1;

		m_Rot[0][0] = X1_menos_X0/( iXm1 * m_fZoom );
		m_Rot[1][0] = Y1_menos_Y0/( iXm1 * m_fZoom );

		m_Rot[0][1] = XX/( iXm1 * m_fZoom );
		m_Rot[1][1] = XY/( iXm1 * m_fZoom );

		SetAngulo( AngXY );
	}

	public void Init( int iXm1, int iXl0, int iYl0, int iXl1, int iYl1 )
	{
        Init( iXm1, iXl0, iYl0, iXl1, iYl1, TAngulo.c_ZeroAng, TVectorI2.Zero);

	}

	public void SetAngulo( TAngulo Ang )
	{
		// The forward sine and cosine come from the negated angle, and the inverse ones come from
		// the angle itself. The base is rotated about the centre and truncated to int.
		TAngulo	AngInv=new TAngulo();
		AngInv.SetResta( TAngulo.c_ZeroAng, Ang );
		Ang.SinCos( out m_fSinAngInv , out	m_fCosAngInv );
		AngInv.SinCos( out m_fSinAng, out	m_fCosAng );

		m_Angulo.CopyFrom( Ang );

		m_BaseRotada.x = m_CentroRotacion.x + (int) ( ( m_Base.x-m_CentroRotacion.x ) * m_fCosAng + ( m_Base.y-m_CentroRotacion.y) * m_fSinAng);
		m_BaseRotada.y = m_CentroRotacion.y + (int) ( ( m_Base.x-m_CentroRotacion.x ) *-m_fSinAng + ( m_Base.y-m_CentroRotacion.y) * m_fCosAng);
	}

	public TVectorI2 MundoLibreta(TVector3 v3)
	{
		float	flX,flY;
	
		TVector2 v = new TVector2();
		v.x = v3.x * m_fCosAng +  v3.y * -m_fSinAng;
		v.y = v3.x * m_fSinAng +  v3.y * m_fCosAng;

		flX  = m_fZoom *( m_Rot[0][0]*v.x + m_Rot[0][1]*v.y );
		flY  = m_fZoom *( m_Rot[1][0]*v.x + m_Rot[1][1]*v.y );

		return new TVectorI2( m_BaseRotada.x + (int) flX, m_BaseRotada.y + (int) flY );
	}

	public TVector3 LibretaMundo(TVectorI2 v2)
	{
		// The columns of m_Rot are orthonormal, so multiplying by its transpose inverts it. The
		// result is then divided by the zoom and rotated back. z is always 0.
		float	aux1 = v2.x - (float) m_BaseRotada.x;
		float	aux2 = v2.y - (float) m_BaseRotada.y;

		float fAux0	= (1 / m_fZoom) * (m_Rot[0][0]*aux1 + m_Rot[1][0]*aux2);
		float fAux1	= (1 / m_fZoom) * (m_Rot[0][1]*aux1 + m_Rot[1][1]*aux2);

		return new TVector3( fAux0 * m_fCosAngInv - fAux1 * m_fSinAngInv, fAux0 * m_fSinAngInv + fAux1 * m_fCosAngInv, 0.0f );
	}

	/// <summary>
	/// Applies only the zoom and the basis, with no base offset and no angle, which suits lengths
	/// or offsets rather than positions.
	/// </summary>
	public TVectorI2 MundoLibretaDim(TVector3 v3)
	{
		float a = m_fZoom *( m_Rot[0][0]*v3.x + m_Rot[0][1]*v3.y );
		float b =  m_fZoom *( m_Rot[1][0]*v3.x + m_Rot[1][1]*v3.y );
	
		return new TVectorI2 ( (int) a, (int) b );
	}

    public TAngulo GetAngulo()
    {
        return m_Angulo;
    }
}
