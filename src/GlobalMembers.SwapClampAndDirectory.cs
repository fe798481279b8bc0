/*
 * Small helpers: value swap, inclusive integer clamp, and a backslash test on a path string.
 */
using System.Runtime.CompilerServices;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Networking;

public static partial class GlobalMembers
{
	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static void Swap<T>(ref T a, ref T b)
	{
		T t = a;
		a = b;
		b = t;
	}

	[MethodImpl(MethodImplOptions.AggressiveInlining)]
	public static int Clamp(int iVal, int iMin, int iMax)
	{
		// If iMin exceeds iMax, the result is iMin for values below it and iMax otherwise.
		if (iVal < iMin)
			iVal = iMin;
		else if (iVal > iMax)
			iVal = iMax;

		return iVal;
	}

	public static bool EsUnDirectorio(string pszFile)
	{
		for (int i = 0; i < pszFile.Length; i++)
			if (pszFile[i] == '\\')
				return true;

		return false;
	}
}
