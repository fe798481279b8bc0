using UnityEngine;

public class TestPathFollow : MonoBehaviour
{
	public float m_moveSpeed = 1.0f;
	public float m_collideDistance = 0.01f;
	public TestPath m_path;

	// The current waypoint being moved towards
	int m_waypointTarget;

	// Start is called before the first frame update
	void Start()
    {
		if (m_path)
		{
			// Take the first waypoint and set the next one as target
			Vector3 startWayPoint = m_path.GetWayPoint(0).position;
			m_waypointTarget = 1;

			// Snap to first waypoint and point the sphere towards the next one
			transform.position = startWayPoint;
			transform.rotation = Quaternion.LookRotation(m_path.GetWayPoint(1).position - startWayPoint);
		}
	}

    // Update is called once per frame
    void Update()
    {
		if (m_path)
		{
			// Get the waypoint
			Transform wayPoint = m_path.GetWayPoint(m_waypointTarget);

			// Move sphere
			Vector3 sphereMove = Vector3.MoveTowards(transform.position, wayPoint.position, Time.deltaTime * m_moveSpeed);
			transform.position = sphereMove;

			// Check if we're at the destination
			float distance = Vector3.Distance(sphereMove, wayPoint.position);
			// MoveTowards never overshoots, so the target is reached exactly once a step covers
			// the remaining distance.
			if (distance < m_collideDistance)
			{
				// The counter keeps growing and GetWayPoint wraps it, so the object loops the
				// route: with 4 points, target 5 is point 1.
				m_waypointTarget++;
			}

			// Rotate to face target and end destination
			transform.rotation = Quaternion.LookRotation(wayPoint.position - sphereMove);
		}
    }
}
