// Stand-in for UnityEngine.Font (engine text module): the font asset that UnityEngine.UI.Text holds; nothing is rendered.
// (Kept here because only Text.font needs it; it belongs with the engine stand-in if one is added there.)
namespace UnityEngine
{
	public sealed class Font : Object { }
}
