/*
 * Opens the mapped save file for compressed reading through UnitySerializer and reports itself as
 * a reader.
 */
using UnityEngine;
using System;

public class SavR : ISavRW
{
	public SavR( string aFilename )
	{
		string realFilename = UnitySaveData.GetUnityName( aFilename );

		m_serializer = new UnitySerializer( realFilename, UnitySerializer.Type.ReadCompressedFile, null );
	}

	public override bool IsReading()
	{
		return true;
	}

	public override bool IsWriting()
	{
		return false;
	}
}
