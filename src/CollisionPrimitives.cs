using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the collision volume objects of every camera view (CollisionPrimitiveWrapper). Each sits on
/// its view's collision layer, and the depth cameras' culling masks pick the layer of the view drawn
/// (MapManager.ChangeViewIndex and Pip), so the objects themselves stay active.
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

    public void Add(CollisionPrimitiveWrapper aPrimitive)
    {
        if (!m_primitives.Contains(aPrimitive))
        {
            m_primitives.Add(aPrimitive);
        }
    }

    public void Remove(CollisionPrimitiveWrapper aPrimitive)
    {
        m_primitives.Remove(aPrimitive);
    }

    /// <summary>
    /// Records the view set for a pip render (negative for a 3D scenario). Destroyed objects are
    /// dropped on the way.
    /// </summary>
    public void SetViewIndex(int aView)
    {
        m_viewIndex = aView;
        m_primitives.RemoveAll(p => p == null);
    }

}
