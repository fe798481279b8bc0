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
		public static void IsNull<T>(T value, string message = null) where T : class { if (!(value is Object o ? o == null : value == null)) Fail("Value was not Null", message); }
		public static void IsNotNull<T>(T value, string message = null) where T : class { if (value is Object o ? o == null : value == null) Fail("Value was Null", message); }
		public static void AreEqual<T>(T expected, T actual, string message = null) { if (!EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are not equal.\nExpected: " + expected + " == " + actual, message); }
		public static void AreNotEqual<T>(T expected, T actual, string message = null) { if (EqualityComparer<T>.Default.Equals(actual, expected)) Fail("Values are equal.\nExpected: " + expected + " != " + actual, message); }
	}
}
