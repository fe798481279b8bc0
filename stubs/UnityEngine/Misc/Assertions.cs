// Stand-in for UnityEngine.Assertions: Assert with real checks; a failed check throws AssertionException.
using System;
using System.Collections.Generic;

namespace UnityEngine.Assertions
{
	public class AssertionException : Exception
	{
		public AssertionException(string message, string userMessage) : base(userMessage == null ? message : message + "\n" + userMessage) { }
	}

	public static class Assert
	{
		public static bool raiseExceptions = true;
		static void Fail(string message, string userMessage)
		{
			if (raiseExceptions) throw new AssertionException(message, userMessage);
			Debug.LogError(userMessage == null ? message : message + "\n" + userMessage);
		}
		public static void IsTrue(bool condition, string message = null) { if (!condition) Fail("Value was False", message); }
	}
}
