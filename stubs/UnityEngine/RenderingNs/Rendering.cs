// Stand-in for UnityEngine.Rendering: render enums and CommandBuffer. A command buffer records the draws asked of it; nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine.Rendering
{
	public enum ShadowCastingMode { Off, On, TwoSided, ShadowsOnly }
	public enum LightProbeUsage { Off = 0, BlendProbes = 1, UseProxyVolume = 2, CustomProvided = 4 }
	public enum ReflectionProbeUsage { Off, BlendProbes, BlendProbesAndSkybox, Simple }

	public class CommandBuffer : System.IDisposable
	{
		public struct DrawCommand { public Renderer renderer; public Material material; public int submeshIndex, shaderPass; }
		readonly List<DrawCommand> m_draws = new List<DrawCommand>();
		public void DrawRenderer(Renderer renderer, Material material, int submeshIndex = 0, int shaderPass = -1)
			=> m_draws.Add(new DrawCommand { renderer = renderer, material = material, submeshIndex = submeshIndex, shaderPass = shaderPass });
		// Temporary targets by property id, and the target last set, as recorded state.
		readonly Dictionary<int, RenderTexture> m_temporary = new Dictionary<int, RenderTexture>();
		public object activeTarget { get; private set; }
		public void GetTemporaryRT(int nameID, int width, int height, int depthBuffer = 0, FilterMode filter = FilterMode.Point, RenderTextureFormat format = RenderTextureFormat.Default)
			=> m_temporary[nameID] = new RenderTexture(width, height, depthBuffer, format) { filterMode = filter };
		public void ReleaseTemporaryRT(int nameID) => m_temporary.Remove(nameID);
		public void SetRenderTarget(int nameID) => activeTarget = m_temporary.TryGetValue(nameID, out var rt) ? rt : (object)nameID;
		public void ClearRenderTarget(bool clearDepth, bool clearColor, Color backgroundColor, float depth = 1f) { }
		public void Clear() { m_draws.Clear(); m_temporary.Clear(); activeTarget = null; }
		public void Release() => Clear();
		public void Dispose() => Release();
	}
}

namespace UnityEngine
{
	// Stand-in for UnityEngine.GraphicsBuffer: src/ only imports its members (a using static) and uses none of them.
	public sealed class GraphicsBuffer
	{
	}
}
