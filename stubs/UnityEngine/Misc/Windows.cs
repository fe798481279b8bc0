// Stand-in for UnityEngine.Windows: File over System.IO.
namespace UnityEngine.Windows
{
	public static class File
	{
		public static bool Exists(string path) => System.IO.File.Exists(path);
		public static byte[] ReadAllBytes(string path) => System.IO.File.ReadAllBytes(path);
		public static void WriteAllBytes(string path, byte[] bytes) => System.IO.File.WriteAllBytes(path, bytes);
		public static void Delete(string path) => System.IO.File.Delete(path);
	}
}
