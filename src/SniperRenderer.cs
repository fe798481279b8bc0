/*
 * Renders the registered sniper objects into a temporary screen-sized texture, then blits the
 * camera image through pass 0 of the Hidden/Custom/Sniper shader.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

public class SniperRenderer : PostProcessEffectRenderer<Sniper>
{
	private int   _GlobalSniperTex;

	private Shader   _sniperShader;

	public override DepthTextureMode GetCameraFlags()
	{
		// Asks the camera for a depth texture.
		return DepthTextureMode.Depth;
	}

	public override void Init()
	{
		_GlobalSniperTex = Shader.PropertyToID("_GlobalSniperTex");

		_sniperShader = Shader.Find("Hidden/Custom/Sniper");

		base.Init();
	}

	public override void Render(PostProcessRenderContext context)
	{
		PropertySheet sheet = context.propertySheets.Get(_sniperShader);
		// Temporary target with 24-bit depth, set as the global shader texture _GlobalSniperTex
		// and cleared to transparent, with depth reset, before the registered objects are drawn.
		context.command.GetTemporaryRT(_GlobalSniperTex, context.width, context.height, 24, FilterMode.Bilinear);
		context.command.SetRenderTarget(_GlobalSniperTex);
		context.command.ClearRenderTarget(true, true, Color.clear);
		SniperManager.Instance.PopulateCommandBuffer(context.command);

		RuntimeUtilities.BlitFullscreenTriangle(context.command, context.source, context.destination, sheet, 0);
		// Released after the blit, so the texture exists for the whole effect.
		context.command.ReleaseTemporaryRT(_GlobalSniperTex);
	}
}
