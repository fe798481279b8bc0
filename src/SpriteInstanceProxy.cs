/*
 * Holds references to a renderer, mesh filter, and normal and outline materials.
 */
using UnityEngine;

public class SpriteInstanceProxy : MonoBehaviour {
	public Renderer m_renderer;
	public MeshFilter m_mesh;
	public Material m_normalMaterial;
	public Material m_outlineMaterial;
}
