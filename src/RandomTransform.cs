/*
 * Once, at Start, shifts and rotates the object by uniform random amounts within ± each axis
 * limit. It also scales the object by one random factor and randomises the speed of a child
 * Animator.
 */
using UnityEngine;

public class RandomTransform : MonoBehaviour
{
	private Animator vAnim;

	public Vector3 m_PositionLimits = new Vector3(0f, 0f, 0f);

	public Vector3 m_RotationLimits = new Vector3(0f, 0f, 0f);

	public Vector2 m_ScaleBetween = new Vector2(1f, 1f);

	public Vector2 m_AnimSpeedBetween = new Vector2(1f, 1f);

	private void Start()
	{
		base.transform.localPosition += new Vector3(Random.Range(0f - m_PositionLimits.x, m_PositionLimits.x), Random.Range(0f - m_PositionLimits.y, m_PositionLimits.y), Random.Range(0f - m_PositionLimits.z, m_PositionLimits.z));
		// Rotate turns relative to the current rotation in local space, adding to the existing
		// orientation rather than replacing it.
		base.transform.Rotate(new Vector3(Random.Range(0f - m_RotationLimits.x, m_RotationLimits.x), Random.Range(0f - m_RotationLimits.y, m_RotationLimits.y), Random.Range(0f - m_RotationLimits.z, m_RotationLimits.z)));
		// All three axes get the same factor, so the proportions are kept; the default (1, 1)
		// leaves the scale unchanged.
		base.transform.localScale *= Random.Range(m_ScaleBetween.x, m_ScaleBetween.y);
		vAnim = GetComponentInChildren<Animator>();
		if ((bool)vAnim)
		{
			vAnim.speed = Random.Range(m_AnimSpeedBetween.x, m_AnimSpeedBetween.y);
		}
	}
}
