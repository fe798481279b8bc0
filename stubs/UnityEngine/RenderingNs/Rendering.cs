// Stand-in for UnityEngine.Rendering: render enums and CommandBuffer. A command buffer records the draws asked of it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
	public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }
	public enum IndexFormat { UInt16, UInt32 }
	public enum BlendMode { Zero, One, DstColor, SrcColor, OneMinusDstColor, SrcAlpha, OneMinusSrcColor, DstAlpha, OneMinusDstAlpha, SrcAlphaSaturate, OneMinusSrcAlpha }
	public enum CompareFunction { Disabled, Never, Less, Equal, LessEqual, Greater, NotEqual, GreaterEqual, Always }
	public enum CameraEvent { BeforeDepthTexture, AfterDepthTexture, BeforeDepthNormalsTexture, AfterDepthNormalsTexture, BeforeGBuffer, AfterGBuffer, BeforeLighting, AfterLighting, BeforeFinalPass, AfterFinalPass, BeforeForwardOpaque, AfterForwardOpaque, BeforeImageEffectsOpaque, AfterImageEffectsOpaque, BeforeSkybox, AfterSkybox, BeforeForwardAlpha, AfterForwardAlpha, BeforeImageEffects, AfterImageEffects, AfterEverything }

	public class CommandBuffer : System.IDisposable
	{
		public struct DrawCommand { public Renderer renderer; public Material material; public int submeshIndex, shaderPass; }
		readonly List<DrawCommand> m_draws = new List<DrawCommand>();
		public string name = "";
		public int sizeInBytes => m_draws.Count;
		public IReadOnlyList<DrawCommand> draws => m_draws;
		public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1)
			=> m_draws.Add(new DrawCommand { renderer = renderer, material = material, submeshIndex = submeshIndex, shaderPass = shaderPass });
		public void Clear() => m_draws.Clear();
		public void Release() => m_draws.Clear();
		public void Dispose() => Release();
	}
}
