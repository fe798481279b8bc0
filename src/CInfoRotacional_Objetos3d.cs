/*
 * Answers per-joint queries for one object. A two-word bit mask says which joints are enabled, and
 * positions are read from the node transforms of the attached AbiInstance. Until SetGameObject is
 * called, every position is zero.
 */
using UnityEngine;

public class CInfoRotacional_Objetos3d
{
	private uint m_uNumJoints;

	private uint[] auNodosValidos = new uint[2];

	private AbiInstance m_gameObject;

	public void Init(uint uNumJoints, uint[] uaNodosVisibles)
	{
		m_uNumJoints = uNumJoints;
		// uaNodosVisibles needs at least two elements.
		auNodosValidos[0] = uaNodosVisibles[0];
		auNodosValidos[1] = uaNodosVisibles[1];
	}

	public TVector3 GetEstadoJoint(uint uJ)
	{
		return EstadoJoint(uJ);
	}

	public bool EstaActivo(uint uJ)
	{
		// A uJ below 32 tests word 1 and any other tests word 0; C# keeps only the low five shift
		// bits, so uJ 35 tests bit 3 of word 0.
		return (auNodosValidos[(uJ < 32) ? 1u : 0u] & (1 << (int)uJ)) != 0;
	}

	public TVector3 EstadoJoint(uint uJ)
	{
		if (m_gameObject != null)
		{
			Transform nodeTransform = m_gameObject.GetNodeTransform((int)uJ);
			if (nodeTransform != null)
			{
				Vector3 vector = nodeTransform.position - m_gameObject.transform.position;
				vector *= OriginalGame.s_invWorldScale;
				vector = World.s_invWorldRotation * vector;
				// Y and Z are swapped in the result.
				return new TVector3(vector.x, vector.z, vector.y);
			}
		}
		return TVector3.Zero;
	}

	public uint[] NodosValidos()
	{
		return auNodosValidos;
	}

	public uint[] GetNodosValidos()
	{
		return auNodosValidos;
	}

	public uint GetNumJoints()
	{
		return m_uNumJoints;
	}

	public void SetGameObject(AbiInstance anObject)
	{
		m_gameObject = anObject;
	}
}
