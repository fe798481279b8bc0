// Stand-in for UnityEngine.Assertions: src/ names the namespace only (a using); Assert gives it a body.
namespace UnityEngine.Assertions
{
	public static class Assert
	{
	}
}
