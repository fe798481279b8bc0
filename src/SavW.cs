/*
 * Opens the mapped save file for compressed writing through UnitySerializer and reports itself as
 * a writer only.
 */
using UnityEngine;
using System;

public class SavW : ISavRW
{
	public SavW( string aFilename )
	{
		string realFilename = UnitySaveData.GetUnityName( aFilename );

        m_serializer = new UnitySerializer(realFilename, UnitySerializer.Type.WriteCompressedFile, null);
	}

	public override bool IsReading()
	{
		return false;
	}

	public override bool IsWriting()
	{
		return true;
	}
}
