/*
 * Disables its own renderer and registers it with DistortionManager, so the object is not drawn
 * normally but is drawn with its shared material when the manager fills a command buffer.
 */
using UnityEngine;

[ExecuteInEditMode, RequireComponent(typeof(Renderer))]
public class DistortionEffect : MonoBehaviour
{
    public Renderer  Renderer { get; private set; }
    public Material  Material { get; private set; }

    void OnEnable()
    {
        Renderer = GetComponent<Renderer>();
        Renderer.enabled = false;
        Material = Renderer.sharedMaterial;

        DistortionManager.Instance.Register(this);
    }

    void OnDisable()
    {
        DistortionManager.Instance.Deregister(this);
    }
}
