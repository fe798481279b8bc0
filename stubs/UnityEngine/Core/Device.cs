// Stand-in for UnityEngine (engine core): UnityEngine.Device.
using System.IO;

namespace UnityEngine.Device
{
	// The device-simulator aliases of the engine's classes: on a player they are the same.
	public static class Application
	{
	}
}
