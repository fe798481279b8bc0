/*
 * 16.16 fixed-point helpers: multiply through float conversion, and floor by dropping the 16
 * fraction bits.
 */
using System.Runtime.CompilerServices;
using UnityEngine;

public static partial class GlobalMembers
{
	public static int GE_UFIX_MUL(uint in0, int in1)
	{
		float a, b;
		b = in0 / 65536f;
		a = in1 / 65536f;
		return (int)(b * a * 65536f);
	}

	public static int GE_FloorFIX(int iNum)
	{
		return iNum >> 16;
	}
}
