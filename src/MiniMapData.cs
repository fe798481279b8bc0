/*
 * Per-mission minimap placement: container centre offset and base map dimensions.
 */
using UnityEngine;

public class MiniMapData
{
    public Vector2 minimapCentre = Vector2.zero;
    public Vector2 viewZeroMapSize = Vector2.zero;
}
