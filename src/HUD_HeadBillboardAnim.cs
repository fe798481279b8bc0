/*
 * Holds inspector settings for a head billboard texture's frames and playback; no logic.
 */
using UnityEngine;

public class HUD_HeadBillboardAnim : MonoBehaviour
{
    public Vector2 FrameScale = new Vector2(1f / 12.8f, 1f / 8f);
    public Texture2D BillboardTexture;
    public Vector2Int FrameCount;

    public Vector2Int AnimRange;
    public float PlaySpeed = 1f;
}
