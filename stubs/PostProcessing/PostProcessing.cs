// Stand-in for the post-processing stack (UnityEngine.Rendering.PostProcessing): effect settings,
// their parameters, renderers, the layer and volume components. They hold their settings; nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine.Rendering.PostProcessing
{
	public enum PostProcessEvent
	{
		BeforeTransparent = 0,
		BeforeStack = 1,
		AfterStack = 2
	}

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
	public sealed class PostProcessAttribute : Attribute
	{
		public readonly Type renderer;
		public readonly PostProcessEvent eventType;
		public readonly string menuItem;
		public readonly bool allowInSceneView;

		public PostProcessAttribute(Type renderer, PostProcessEvent eventType, string menuItem, bool allowInSceneView = true)
		{
			this.renderer = renderer;
			this.eventType = eventType;
			this.menuItem = menuItem;
			this.allowInSceneView = allowInSceneView;
		}
	}

	[Serializable]
	public class ParameterOverride<T>
	{
		public T value;
	}

	[Serializable] public sealed class FloatParameter : ParameterOverride<float> { }
	[Serializable] public sealed class IntParameter : ParameterOverride<int> { }
	[Serializable] public sealed class BoolParameter : ParameterOverride<bool> { }

	[Serializable]
	public class PostProcessEffectSettings : ScriptableObject
	{
	}

	public abstract class PostProcessEffectRenderer
	{
		public virtual void Init() { }
		public virtual DepthTextureMode GetCameraFlags() { return DepthTextureMode.None; }
		public abstract void Render(PostProcessRenderContext context);
	}

	public abstract class PostProcessEffectRenderer<T> : PostProcessEffectRenderer where T : PostProcessEffectSettings
	{
		// The effect's settings as the stack hands them to its renderer.
		public T settings { get; internal set; }
	}

	public sealed class PropertySheet
	{
		public Material material { get; private set; }
		public MaterialPropertyBlock properties { get; private set; }

		internal PropertySheet(Material material) { this.material = material; properties = new MaterialPropertyBlock(); }
	}

	public sealed class PropertySheetFactory
	{
		readonly Dictionary<Shader, PropertySheet> m_Sheets = new Dictionary<Shader, PropertySheet>();

		// One sheet per shader, made on first use.
		public PropertySheet Get(Shader shader)
		{
			if (shader == null)
				throw new ArgumentException("Invalid shader (null)");
			if (!m_Sheets.TryGetValue(shader, out PropertySheet sheet))
			{
				sheet = new PropertySheet(new Material(shader));
				m_Sheets.Add(shader, sheet);
			}
			return sheet;
		}
	}

	public sealed class PostProcessRenderContext
	{
		public CommandBuffer command { get; set; }
		public RenderTargetIdentifier source { get; set; }
		public RenderTargetIdentifier destination { get; set; }
		public PropertySheetFactory propertySheets { get; internal set; } = new PropertySheetFactory();
		// Size of the camera's target in pixels.
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class RuntimeUtilities
	{
		public static void BlitFullscreenTriangle(CommandBuffer cmd, RenderTargetIdentifier source, RenderTargetIdentifier destination, PropertySheet propertySheet, int pass, bool clear = false)
		{
			// Nothing is drawn here: the blit is not recorded or run.
		}
	}

	public sealed class PostProcessLayer : MonoBehaviour
	{
		public enum Antialiasing
		{
			None,
			FastApproximateAntialiasing,
			SubpixelMorphologicalAntialiasing,
			TemporalAntialiasing
		}

		public Antialiasing antialiasingMode = Antialiasing.None;
	}

	public sealed class PostProcessVolume : MonoBehaviour
	{
	}
}

namespace UnityEngine.Rendering
{
	// Names a render target of a command buffer; only the post-processing context hands these round.
	public struct RenderTargetIdentifier
	{
	}
}
