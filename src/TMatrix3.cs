/*
 * A 3x3 float matrix stored as three row arrays indexed m[row][col]; the parameterless constructor
 * builds the identity.
 */
using System;

[Serializable]
public class TMatrix3
{
	/// <summary>
	/// Each instance gets its own three rows here, before either constructor fills them.
	/// </summary>
	public float[][] m = new float[][] { new float[3], new float[3], new float[3] };

	// Literals are in Row/Column order
	public TMatrix3(float m00, float m01, float m02,
						 float m10, float m11, float m12,
						 float m20, float m21, float m22)
	{
		m[0][0] = m00;
		m[0][1] = m01;
		m[0][2] = m02;
		m[1][0] = m10;
		m[1][1] = m11;
		m[1][2] = m12;
		m[2][0] = m20;
		m[2][1] = m21;
		m[2][2] = m22;
	}

	public TMatrix3()
	{
		m[0][0] = 1.0f;
		m[0][1] = 0.0f;
		m[0][2] = 0.0f;
		m[1][0] = 0.0f;
		m[1][1] = 1.0f;
		m[1][2] = 0.0f;
		m[2][0] = 0.0f;
		m[2][1] = 0.0f;
		m[2][2] = 1.0f;
	}

	// Default values
	public static readonly TMatrix3 Identity = new TMatrix3(
		1.0f, 0.0f, 0.0f,
		0.0f, 1.0f, 0.0f,
		0.0f, 0.0f, 1.0f
		);

	public void CopyFrom(TMatrix3 aSrc)
	{
		for (int i = 0; i < 3; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				// Values are copied element by element, so the two matrices keep separate arrays.
				m[i][j] = aSrc.m[i][j];
			}
		}
	}
}//TMatrix3
