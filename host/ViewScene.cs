// The start's part of the level scene for the view: the cameras as the scene holds them under MapCamera.
// MapCamera's local x and y carry the map's x and z (its parent lies turned onto the ground), and
// MapCamera turns itself (its incline and the view's turn) about that point on the ground; the main
// camera, which the game casts its rays from, and the world camera look at it from behind, so that
// point is the screen's centre and the view turns about it.
using UnityEngine;

public static partial class Program
{
    // How far the cameras stand back from the point they look at (within the rays' 1000 units).
    const float VIEW_DISTANCE = 100f;

    static void ViewScene(MapCamera mapCamera)
    {
        Transform ground = new GameObject("MapCameraGround").transform;
        ground.rotation = Quaternion.Euler(90f, 0f, 0f);
        mapCamera.transform.SetParent(ground, false);
        foreach (Camera camera in new[] { mapCamera.m_MainCamera, mapCamera.m_WorldCamera })
        {
            camera.orthographic = true;
            camera.transform.SetParent(mapCamera.transform, false);
            camera.transform.localPosition = new Vector3(0f, 0f, -VIEW_DISTANCE);
        }
    }
}
