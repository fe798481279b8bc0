using UnityEngine;

/// <summary>
/// Waypoints are this object's child transforms, taken in hierarchy order.
/// </summary>
public class TestPath : MonoBehaviour
{
	public float m_gizmoRadius = 0.2f;
	public Color m_gizmoLineColorNormal = new Color(200, 200, 200, 255);
	public Color m_gizmoLineColorLoop = Color.red;
	public Color m_gizmoSphereColor = Color.white;
	// Start is called before the first frame update
	void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
        
    }

	// Renders debug gizmos in the scene to view the route
	void OnDrawGizmos()
	{
		Transform prevWayPoint = null;
		foreach (Transform wayPoint in transform)
		{
			Gizmos.color = m_gizmoSphereColor;
			Gizmos.DrawWireSphere(wayPoint.position, m_gizmoRadius);

			if (prevWayPoint != null)
			{
				Gizmos.color = m_gizmoLineColorNormal;
				Gizmos.DrawLine(wayPoint.position, prevWayPoint.position);
			}
			prevWayPoint = wayPoint;
		}

		// The closing segment is drawn only with three or more points; with two it would retrace
		// the single line. prevWayPoint is the last child here.
		if (transform.childCount > 2)
		{
			Gizmos.color = m_gizmoLineColorLoop;
			Gizmos.DrawLine(transform.GetChild(0).position, prevWayPoint.position);
		}
	}

	// Get waypoint at specified index
	public Transform GetWayPoint(int anIndex)
	{
		// Wraps the index so the route loops; needs at least one child.
		anIndex %= transform.childCount;
		return transform.GetChild(anIndex);
	}
}
