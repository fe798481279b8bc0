/*
 * Converts a struct to and from its marshaled bytes through an unmanaged buffer of Marshal.SizeOf
 * bytes, freed after the copy.
 */
using System;
using System.Runtime;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

public static partial class GlobalMembers
{
	public static T FromArray<T>(byte[] anArray) where T : struct
	{
		var Entry = new T();

		int iStructSize = Marshal.SizeOf(Entry);
		IntPtr pEntryPointer = Marshal.AllocHGlobal(iStructSize);

		// Reads exactly the struct's size from the start of anArray; a shorter array makes
		// Marshal.Copy throw.
		Marshal.Copy(anArray, 0, pEntryPointer, iStructSize);
		Entry = (T)Marshal.PtrToStructure(pEntryPointer, Entry.GetType());
		Marshal.FreeHGlobal(pEntryPointer);

		return Entry;
	}

	public static byte[] ToArray<T>(T anEntry) where T : struct
	{
		int iStructSize = Marshal.SizeOf(anEntry);
		IntPtr pEntryPointer = Marshal.AllocHGlobal(iStructSize);
		var buff = new byte[iStructSize];

		Marshal.StructureToPtr(anEntry, pEntryPointer, false);
		Marshal.Copy(pEntryPointer, buff, 0, iStructSize);
		Marshal.FreeHGlobal(pEntryPointer);

		return buff;
	}
}
