// Stand-in for Unity.Collections: src/ names the namespace only (a using); the Allocator enum gives it a body.
namespace Unity.Collections
{
	public enum Allocator { Invalid, None, Temp, TempJob, Persistent }
}
