/*
 * Serialized data with no behaviour: per-entry texture, size, origin, model and cursor-mode
 * settings, plus one shared model prefab with its layer, offsets, masking flag and cursor mode.
 */
using System;
using UnityEngine;

public class GrlPrefab : MonoBehaviour
{
    [Serializable]
    public class GrlEntry
    {
        public Texture2D m_texture;
        public int m_width;
        public int m_height;
        public int m_originX;
        public int m_originY;
        public GameObject m_modelPrefab;
        public SpriteInstance.CursorMode m_cursorMode;
    }

    public GrlEntry[] m_entries;

    public GameObject m_modelPrefab;
    public int m_modelLayer = 11;
    public Vector3 m_modelOffset = Vector3.zero;
    public bool m_modelEnableMasking;
    public Vector3[] m_modelOffsetPerView;
    public SpriteInstance.CursorMode m_cursorMode;
}
