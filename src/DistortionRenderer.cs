using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.PostProcessing;

/// <summary>
/// Draws the registered distortion effects into an offset texture (down-scaled by the settings'
/// factor), then warps the frame by it with the Custom/Distortion shader; pass 1 shows the offset
/// texture itself for debugging.
/// </summary>
public class DistortionRenderer : PostProcessEffectRenderer<Distortion>
{
	private int   _GlobalDistortionTex;

	private int   _Magnitude;

	private Shader   _distortionShader;

	public override void Init()
	{
		// The property IDs and shader are looked up once per renderer.
		_GlobalDistortionTex = Shader.PropertyToID("_GlobalDistortionTex");
		_Magnitude = Shader.PropertyToID("_Magnitude");

		_distortionShader = Shader.Find("Hidden/Custom/Distortion");

		base.Init();
	}

	public override void Render(PostProcessRenderContext context)
	{
		CommandBuffer command = context.command;
		// Each factor step halves the size: 0 is full size, 2 a quarter on each side.
		int downScale = settings.DownScaleFactor.value;
		int width = context.width >> downScale;
		int height = context.height >> downScale;

		command.GetTemporaryRT(_GlobalDistortionTex, width, height, 0, FilterMode.Bilinear, RenderTextureFormat.RGFloat);
		command.SetRenderTarget(_GlobalDistortionTex);
		command.ClearRenderTarget(false, true, Color.clear);
		// Registered distortion renderers draw their offsets into the texture.
		DistortionManager.Instance.PopulateCommandBuffer(command);

		PropertySheet sheet = context.propertySheets.Get(_distortionShader);
		sheet.properties.SetFloat(_Magnitude, settings.Magnitude.value);

		RuntimeUtilities.BlitFullscreenTriangle(command, context.source, context.destination, sheet, settings.DebugView.value ? 1 : 0);
		command.ReleaseTemporaryRT(_GlobalDistortionTex);
	}
}
