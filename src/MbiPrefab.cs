/*
 * Inspector data read by MbiInstance: lighting prefab, local positions, ambient and background
 * colours.
 */
using UnityEngine;

public class MbiPrefab : MonoBehaviour
{
    public GameObject m_geometry;
    public Vector3 m_geometryPos;
    public GameObject m_lightingPrefab;
    public Vector3 m_lightingPos;
    public Color m_sceneColor;
    public Color m_sceneBackground = Color.black;
}
