// Stand-in for UnityEngine (engine core): Debug, writing to standard output.
using System;

namespace UnityEngine
{
	public enum LogType { Error, Assert, Warning, Log, Exception }

	public static class Debug
	{
		/// <summary>
		/// Settable here; in Unity it is read-only and set by the build.
		/// </summary>
		public static bool isDebugBuild { get; set; } = true;

		internal static void Write(LogType type, object message)
		{
			string text = message is Exception ex ? ex.ToString() : message?.ToString() ?? "Null";
			string prefix = type == LogType.Log ? "" : type == LogType.Warning ? "Warning: " : type == LogType.Exception ? "Exception: " : type == LogType.Assert ? "Assert: " : "Error: ";
			Console.Out.WriteLine(prefix + text);
		}

		public static void Log(object message) => Write(LogType.Log, message);
		public static void LogWarning(object message) => Write(LogType.Warning, message);
		public static void LogWarningFormat(string format, params object[] args) => Write(LogType.Warning, string.Format(format, args));
		public static void LogError(object message) => Write(LogType.Error, message);
		public static void LogException(Exception exception) => Write(LogType.Exception, exception);

		public static void Assert(bool condition) { if (!condition) Write(LogType.Assert, "Assertion failed"); }

		// Nothing is drawn.
		public static void DrawLine(Vector3 start, Vector3 end) { }
	}

}
