/*
 * Registers its renderer and shared material with SniperManager while enabled; unlike
 * DistortionEffect the renderer stays enabled, so the object is drawn normally too.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Renderer))]
public class SniperEffect : MonoBehaviour
{
	public Renderer  Renderer { get; private set; }
	public Material  Material { get; private set; }

	void OnEnable()
	{
		Renderer = GetComponent<Renderer>();
		Material = Renderer.sharedMaterial;

		SniperManager.Instance.Register(this);
	}

	void OnDisable()
	{
		SniperManager.Instance.Deregister(this);
	}
}
