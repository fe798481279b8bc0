/*
 * Lazily created single registry of DistortionEffect components that records one draw call per
 * registered effect into a given command buffer.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;

public class DistortionManager
{
    private static DistortionManager  _instance;
    public static DistortionManager Instance => _instance ?? (_instance = new DistortionManager());

    /// <summary>
    /// Kept in registration order; a component added twice is drawn twice, and Deregister removes
    /// one occurrence.
    /// </summary>
    private readonly List<DistortionEffect> _distortionEffects = new List<DistortionEffect>();

    public void Register(DistortionEffect distortionEffect)
    {
        _distortionEffects.Add(distortionEffect);
    }

    public void Deregister(DistortionEffect distortionEffect)
    {
        _distortionEffects.Remove(distortionEffect);
    }

    public void PopulateCommandBuffer(CommandBuffer commandBuffer)
    {
        for (int i = 0, count = _distortionEffects.Count; i < count; i++)
        {
            DistortionEffect distortionEffect = _distortionEffects[i];
            // Draws each renderer with its shared material even though the renderer itself is
            // disabled.
            commandBuffer.DrawRenderer(distortionEffect.Renderer, distortionEffect.Material);
        }
    }
}
