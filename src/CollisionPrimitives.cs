using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the collision volume objects of every camera view (CollisionPrimitiveWrapper) and shows
/// only those of the view the map is drawn from, so the depth camera sees that view's walls.
/// </summary>
public class CollisionPrimitives : MonoBehaviour
{
    public static CollisionPrimitives instance;

    private List<CollisionPrimitiveWrapper> m_primitives = new List<CollisionPrimitiveWrapper>();
    private int m_viewIndex = -1;

    private void Awake()
    {
        instance = this;
    }

    private void OnDestroy()
    {
        if (instance == this)
        {
            instance = null;
        }
    }

    /// <summary>
    /// A new primitive takes the current view's visibility at once.
    /// </summary>
    public void Add(CollisionPrimitiveWrapper aPrimitive)
    {
        if (!m_primitives.Contains(aPrimitive))
        {
            m_primitives.Add(aPrimitive);
        }
        aPrimitive.gameObject.SetActive(aPrimitive.GetCameraIndex() == m_viewIndex);
    }

    public void Remove(CollisionPrimitiveWrapper aPrimitive)
    {
        m_primitives.Remove(aPrimitive);
    }

    /// <summary>
    /// A negative index (3D scenario) hides them all. Destroyed objects are dropped on the way.
    /// </summary>
    public void SetViewIndex(int aView)
    {
        m_viewIndex = aView;
        m_primitives.RemoveAll(p => p == null);
        for (int i = 0; i < m_primitives.Count; i++)
        {
            m_primitives[i].gameObject.SetActive(m_primitives[i].GetCameraIndex() == aView);
        }
    }

    public int GetViewIndex()
    {
        return m_viewIndex;
    }
}
