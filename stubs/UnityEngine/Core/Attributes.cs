// Stand-in for UnityEngine (engine core): the attributes that scripts put on classes and fields.
using System;

namespace UnityEngine
{
	public sealed class SerializeField : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class SerializeReference : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Field)] public sealed class NonReorderableAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public abstract class PropertyAttribute : Attribute
	{
		public int order { get; set; }
	}
	public sealed class HeaderAttribute : PropertyAttribute { public readonly string header; public HeaderAttribute(string header) { this.header = header; } }
	public sealed class TooltipAttribute : PropertyAttribute { public readonly string tooltip; public TooltipAttribute(string tooltip) { this.tooltip = tooltip; } }
	public sealed class RangeAttribute : PropertyAttribute { public readonly float min, max; public RangeAttribute(float min, float max) { this.min = min; this.max = max; } }
	public sealed class MinAttribute : PropertyAttribute { public readonly float min; public MinAttribute(float min) { this.min = min; } }
	public sealed class SpaceAttribute : PropertyAttribute { public readonly float height; public SpaceAttribute() { height = 8f; } public SpaceAttribute(float height) { this.height = height; } }
	public sealed class TextAreaAttribute : PropertyAttribute { public readonly int minLines, maxLines; public TextAreaAttribute() { minLines = 3; maxLines = 3; } public TextAreaAttribute(int minLines, int maxLines) { this.minLines = minLines; this.maxLines = maxLines; } }
	public sealed class MultilineAttribute : PropertyAttribute { public readonly int lines; public MultilineAttribute() { lines = 3; } public MultilineAttribute(int lines) { this.lines = lines; } }
	public sealed class ColorUsageAttribute : PropertyAttribute
	{
		public readonly bool showAlpha = true, hdr;
		public ColorUsageAttribute(bool showAlpha) { this.showAlpha = showAlpha; }
		public ColorUsageAttribute(bool showAlpha, bool hdr) { this.showAlpha = showAlpha; this.hdr = hdr; }
	}
	public sealed class DelayedAttribute : PropertyAttribute { }
	public sealed class GradientUsageAttribute : PropertyAttribute { public readonly bool hdr; public GradientUsageAttribute(bool hdr) { this.hdr = hdr; } }

	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
	public sealed class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1, m_Type2;
		public RequireComponent(Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
		public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; m_Type2 = requiredComponent3; }
	}
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteInEditMode : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ExecuteAlways : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class DisallowMultipleComponent : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class SelectionBaseAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public sealed class ImageEffectAllowedInSceneView : Attribute { }
	[AttributeUsage(AttributeTargets.Method)] public sealed class ImageEffectOpaque : Attribute { }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class AddComponentMenu : Attribute
	{
		public readonly string componentMenu; public readonly int componentOrder;
		public AddComponentMenu(string menuName) { componentMenu = menuName; }
		public AddComponentMenu(string menuName, int order) { componentMenu = menuName; componentOrder = order; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class CreateAssetMenuAttribute : Attribute
	{
		public string menuName { get; set; }
		public string fileName { get; set; }
		public int order { get; set; }
	}
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class HelpURLAttribute : Attribute { public readonly string URL; public HelpURLAttribute(string url) { URL = url; } }
	[AttributeUsage(AttributeTargets.Class)]
	public sealed class DefaultExecutionOrder : Attribute { public int order { get; } public DefaultExecutionOrder(int order) { this.order = order; } }
	[AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
	public sealed class ContextMenu : Attribute
	{
		public readonly string menuItem; public readonly bool validate; public readonly int priority;
		public ContextMenu(string itemName) { menuItem = itemName; }
		public ContextMenu(string itemName, bool isValidateFunction) { menuItem = itemName; validate = isValidateFunction; }
		public ContextMenu(string itemName, bool isValidateFunction, int priority) { menuItem = itemName; validate = isValidateFunction; this.priority = priority; }
	}
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class ContextMenuItemAttribute : PropertyAttribute
	{
		public readonly string name, function;
		public ContextMenuItemAttribute(string name, string function) { this.name = name; this.function = function; }
	}
	[AttributeUsage(AttributeTargets.Method)]
	public sealed class RuntimeInitializeOnLoadMethodAttribute : Attribute
	{
		public RuntimeInitializeLoadType loadType { get; set; }
		public RuntimeInitializeOnLoadMethodAttribute() { }
		public RuntimeInitializeOnLoadMethodAttribute(RuntimeInitializeLoadType loadType) { this.loadType = loadType; }
	}
	public enum RuntimeInitializeLoadType { AfterSceneLoad, BeforeSceneLoad, AfterAssembliesLoaded, BeforeSplashScreen, SubsystemRegistration }
}

namespace UnityEngine.Serialization
{
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
	public sealed class FormerlySerializedAsAttribute : Attribute
	{
		public string oldName { get; }
		public FormerlySerializedAsAttribute(string oldName) { this.oldName = oldName; }
	}
}
