using UnityEngine;

/// <summary>
/// The engine-side object of one scenario volume's masks for one camera view
/// (CMascarasVolumenCamara): made from the collision volume prefab, put on that view's collision
/// layer (the depth cameras cull by it) and handed to CollisionPrimitives.
/// </summary>
public class CollisionPrimitiveWrapper : MonoBehaviour
{
    private CMascarasVolumenCamara m_masks;
    private int m_cameraIndex;

    /// <summary>
    /// Returns null when there is no prefab to make the object from.
    /// </summary>
    public static CollisionPrimitiveWrapper Init(CMascarasVolumenCamara aMasks, int aCameraIndex)
    {
        GameObject collisionObject = GameToUnity.InstantiatePrefabInWorld(OriginalGame.Instance().m_collisionVolumePrefab, "COLLISION");
        if (collisionObject == null)
        {
            return null;
        }
        CollisionPrimitiveWrapper wrapper = collisionObject.GetComponent<CollisionPrimitiveWrapper>();
        if (wrapper == null)
        {
            wrapper = collisionObject.AddComponent<CollisionPrimitiveWrapper>();
        }
        wrapper.m_masks = aMasks;
        wrapper.m_cameraIndex = aCameraIndex;
        int[] layers = MapCamera.Instance().m_collisionPrimitvesLayers;
        if (layers != null && aCameraIndex >= 0 && aCameraIndex < layers.Length)
        {
            GameToUnity.SetLayer(collisionObject, layers[aCameraIndex]);
        }
        if (CollisionPrimitives.instance != null)
        {
            CollisionPrimitives.instance.Add(wrapper);
        }
        return wrapper;
    }

    public CMascarasVolumenCamara GetMasks()
    {
        return m_masks;
    }

    public int GetCameraIndex()
    {
        return m_cameraIndex;
    }

    private void OnDestroy()
    {
        if (CollisionPrimitives.instance != null)
        {
            CollisionPrimitives.instance.Remove(this);
        }
    }
}
