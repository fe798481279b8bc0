// Stand-in for UnityEngine (rendering): ScreenCapture. Nothing is drawn, so there is no frame to save and no file is written.
namespace UnityEngine
{
	public static class ScreenCapture
	{
		public static void CaptureScreenshot(string filename) { }
	}
}
