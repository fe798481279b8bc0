/*
 * Lazily created single registry of SniperEffect components. SniperRenderer calls
 * PopulateCommandBuffer while its temporary target is bound, so each registered renderer is drawn
 * into that texture with its shared material, in registration order.
 */
using System.Collections.Generic;
using UnityEngine.Rendering;

public class SniperManager
{
	private static SniperManager  _instance;
	public static SniperManager Instance => _instance ?? (_instance = new SniperManager());

	private readonly List<SniperEffect> _sniperEffects = new List<SniperEffect>();

	public void Register(SniperEffect distortionEffect)
	{
		_sniperEffects.Add(distortionEffect);
	}

	public void Deregister(SniperEffect sniperEffect)
	{
		_sniperEffects.Remove(sniperEffect);
	}

	public void PopulateCommandBuffer(CommandBuffer commandBuffer)
	{
		for (int i = 0, count = _sniperEffects.Count; i < count; i++)
		{
			SniperEffect sniperEffect = _sniperEffects[i];
			commandBuffer.DrawRenderer(sniperEffect.Renderer, sniperEffect.Material);
		}
	}
}
