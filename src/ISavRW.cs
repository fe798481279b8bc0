/*
 * Reads or writes a game save as one little-endian binary stream, with the same calls serving both
 * directions: each savType, savPtr or collection method takes the current value, writes it when
 * writing, and returns the value read when reading, so callers always assign the result back.
 * Direction comes from the abstract IsReading/IsWriting and from m_serializer, whose stream every
 * primitive overload touches. Collections are stored as a count followed by their elements, and
 * references to world objects are stored as tokens, names or indices that are resolved through
 * Globals.g_pMundo on load. Reads must come in exactly the order of the writes, because the format
 * has no tags or field names.
 */
using System;
using System.Collections.Generic;
using Tiempo = System.UInt32;

public abstract class ISavRW
{

	/// <summary>
	/// Header metadata for the save, held for users of the reader/writer; nothing in this class
	/// reads or writes it.
	/// </summary>
	public UnitySaveData.Metadata m_header;

	/// <summary>
	/// Owns the stream that all primitive overloads access; while it is null, IsEof reports true.
	/// </summary>
	protected UnitySerializer m_serializer;

	/// <summary>
	/// Reused by every string read, so each read clears it first instead of allocating a new
	/// builder.
	/// </summary>
	private System.Text.StringBuilder m_stringBuilder = new System.Text.StringBuilder();

	/// <summary>
	/// Scratch space shared by the string path (chunks of up to 256 bytes) and the float path (4
	/// bytes); each call overwrites it.
	/// </summary>
	private byte[] m_tempBuffer = new byte[256];

	private const string m_nullString = "~\f";

	/// <summary>
	/// A missing serializer counts as end of stream, so a loop polling IsEof stops before any
	/// stream access.
	/// </summary>
	public bool IsEof()
	{
		if (this.m_serializer == null)
		{
			return true;
		}
		return this.m_serializer.IsEof();
	}

	public void SetLogging(bool shouldLogFlag)
	{
	}

	public void Log(string aString)
	{
	}

	/// <summary>
	/// Closes the serializer; every later savType call needs a serializer that is still open.
	/// </summary>
	public void End()
	{
		this.m_serializer.Close(null);
	}

	/// <summary>
	/// Stores a set of creatures as a 4-byte count followed by one token per creature. On write the
	/// first Cuenta() entries of m_paElementos are used; on read a null set is created, Init is
	/// sized with the count, and each token is resolved and inserted.
	/// </summary>
	public CDynamicSet<CBicho> savPtrSet(CDynamicSet<CBicho> aSet)
	{
		// A null set is written as count 0, so on read it comes back as an empty, non-null set.
		int anState = this.savType(aSet != null ? aSet.Cuenta() : 0);
		if (this.IsWriting())
		{
			CBicho[] elementos = aSet.m_paElementos;
			for (int i = 0; i < anState; i++)
			{
				CBicho anObject = elementos[i];
				this.savPtr(anObject);
			}
		}
		else
		{
			CBicho aPtr = null;
			if (aSet == null)
			{
				aSet = new CDynamicSet<CBicho>();
			}
			aSet.Init(anState);
			for (int j = 0; j < anState; j++)
			{
				// aPtr is always null here; savPtr ignores its argument on read and returns the
				// looked-up creature.
				CBicho cBicho = this.savPtr(aPtr);
				aSet.Inserta(cBicho);
			}
		}
		return aSet;
	}

	/// <summary>
	/// Count first, then each element's own Serialise body in order; a null array is written as
	/// count 0 and therefore reads back as an empty array rather than null.
	/// </summary>
	public T[] savSerialiseArray<T>(T[] anArray) where T : ISavRWSerialise, new()
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : 0);
		if (this.IsReading())
		{
			// Reading replaces the caller's array entirely; its length comes from the stream, not
			// from the argument.
			anArray = Arrays.NewArray<T>(anNumElements);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i].Serialise(this);
		}
		return anArray;
	}

	/// <summary>
	/// Same layout as savSerialiseArray, but elements go into a CDynamicSet; on read each element
	/// is a fresh instance built with Activator and filled by its own Serialise before Inserta.
	/// </summary>
	public CDynamicSet<T> savSerialiseSet<T>(CDynamicSet<T> aSet) where T : ISavRWSerialise, new()
	{
		int anState = this.savType((aSet != null) ? aSet.Cuenta() : 0);
		if (this.IsWriting())
		{
			T[] elementos = aSet.m_paElementos;
			for (int i = 0; i < anState; i++)
			{
				T t = elementos[i];
				t.Serialise(this);
			}
		}
		else
		{
			if (aSet == null)
			{
				aSet = new CDynamicSet<T>();
			}
			aSet.Init(anState);
			for (int j = 0; j < anState; j++)
			{
				T t2 = Activator.CreateInstance<T>();
				t2.Serialise(this);
				aSet.Inserta(t2);
			}
		}
		return aSet;
	}

	/// <summary>
	/// Writes the count as uint, then each node's body from first to last. The read path appends to
	/// the list passed in, so on read the caller must supply an existing list, and entries already
	/// in it stay ahead of the loaded ones.
	/// </summary>
	public void SavSerialiseList<T>(CLinkedList<T> aList) where T : ISavRWSerialise, new()
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (LinkedListNode<T> linkedListNode = aList.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				linkedListNode.Value.Serialise(this);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				T t = Activator.CreateInstance<T>();
				t.Serialise(this);
				aList.Inserta(t);
			}
		}
	}

	/// <summary>
	/// Same format as the CLinkedList overload; only the container type differs.
	/// </summary>
	public void SavSerialiseList<T>(CLinkedListPtr<T> aList) where T : ISavRWSerialise, new()
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (LinkedListNode<T> linkedListNode = aList.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				linkedListNode.Value.Serialise(this);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				T t = Activator.CreateInstance<T>();
				t.Serialise(this);
				aList.Inserta(t);
			}
		}
	}

	/// <summary>
	/// Each entry is stored as its key string followed by the value's body. The order follows the
	/// dictionary's enumeration, and on read the indexer assigns each key, so a duplicate key in
	/// the stream keeps the last value. The dictionary must exist on read.
	/// </summary>
	public void SavSerialiseDictionary<T>(Dictionary<string, T> aDictionary) where T : ISavRWSerialise, new()
	{
		int count = this.savType(aDictionary != null ? aDictionary.Count : 0);
		if (this.IsWriting())
		{
			foreach (KeyValuePair<string, T> keyValuePair in aDictionary)
			{
				this.savType(keyValuePair.Key);
				keyValuePair.Value.Serialise(this);
			}
		}
		else
		{
			for (int i = 0; i < count; i++)
			{
				// The string cast picks the string overload; the null argument is ignored because
				// reading returns the stored key.
				string anObject = this.savType((string)null);
				T t = Activator.CreateInstance<T>();
				t.Serialise(this);
				aDictionary[anObject] = t;
			}
		}
	}

	/// <summary>
	/// Reference lists store only tokens (through savPtr), not object bodies, so the objects must
	/// already exist in the world before load resolves them.
	/// </summary>
	public void SavSerialisePtrList(CLinkedListPtr<CBicho> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (LinkedListNode<CBicho> linkedListNode = aList.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				CBicho anObject = linkedListNode.Value;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CBicho aPtr = this.savPtr((CBicho)null);
				aList.Inserta(aPtr);
			}
		}
	}

	/// <summary>
	/// Same as the CLinkedListPtr overload, except that Actualiza runs once after all inserts, not
	/// after each one.
	/// </summary>
	public void SavSerialisePtrList(CLinkedListPtrPlus<CBicho> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (LinkedListNode<CBicho> linkedListNode = aList.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				CBicho anObject = linkedListNode.Value;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CBicho aPtr = this.savPtr((CBicho)null);
				aList.Inserta(aPtr);
			}
			aList.Actualiza();
		}
	}

	/// <summary>
	/// Logical sounds are stored as their index in the world's sound registry; see savPtr(TSonLog).
	/// </summary>
	public void SavSerialisePtrList(CLinkedListPtr<TSonLog> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (LinkedListNode<TSonLog> linkedListNode = aList.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				TSonLog anObject = linkedListNode.Value;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				TSonLog aPtr = this.savPtr((TSonLog)null);
				aList.Inserta(aPtr);
			}
		}
	}

	public void SavSerialisePtrList(CLinkedListPtr<CDummy> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (LinkedListNode<CDummy> linkedListNode = aList.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				CDummy anObject = linkedListNode.Value;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CDummy aPtr = this.savPtr((CDummy)null);
				aList.Inserta(aPtr);
			}
		}
	}

	public void SavSerialisePtrList(CLinkedListPtr<CCable> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (LinkedListNode<CCable> linkedListNode = aList.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				CCable anObject = linkedListNode.Value;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CCable aPtr = this.savPtr((CCable)null);
				aList.Inserta(aPtr);
			}
		}
	}

	public void SavSerialisePtrList(CLinkedListPtr<TSector> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (LinkedListNode<TSector> linkedListNode = aList.realList.First; linkedListNode != null; linkedListNode = linkedListNode.Next)
			{
				TSector anObject = linkedListNode.Value;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				TSector aPtr = this.savPtr((TSector)null);
				aList.Inserta(aPtr);
			}
		}
	}

	/// <summary>
	/// Writing walks the list with CLinkedListPtrIterator instead of realList; the stored format is
	/// unchanged: count, then one reference each.
	/// </summary>
	public void SavSerialisePtrList(CLinkedListPtr<CFachada> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (CLinkedListPtrIterator<CFachada> cLinkedListPtrIterator = new CLinkedListPtrIterator<CFachada>(aList, true); !cLinkedListPtrIterator.IsAtEnd; cLinkedListPtrIterator++)
			{
				CFachada anObject = (CFachada)cLinkedListPtrIterator;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CFachada aPtr = this.savPtr((CFachada)null);
				aList.Inserta(aPtr);
			}
		}
	}

	public void SavSerialisePtrList(CLinkedListPtr<CEnte> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (CLinkedListPtrIterator<CEnte> cLinkedListPtrIterator = new CLinkedListPtrIterator<CEnte>(aList, true); !cLinkedListPtrIterator.IsAtEnd; cLinkedListPtrIterator++)
			{
				CEnte anObject = (CEnte)cLinkedListPtrIterator;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CEnte aPtr = this.savPtr((CEnte)null);
				aList.Inserta(aPtr);
			}
		}
	}

	public void SavSerialisePtrList(CLinkedListPtr<CPosicion> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (CLinkedListPtrIterator<CPosicion> cLinkedListPtrIterator = new CLinkedListPtrIterator<CPosicion>(aList, true); !cLinkedListPtrIterator.IsAtEnd; cLinkedListPtrIterator++)
			{
				CPosicion anObject = (CPosicion)cLinkedListPtrIterator;
				this.savPtr(anObject);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CPosicion aPtr = this.savPtr((CPosicion)null);
				aList.Inserta(aPtr);
			}
		}
	}

	/// <summary>
	/// Count, then one sector reference per slot; each sector reference takes two ints, see
	/// savPtr(TSector). On read a new array of the stored length is filled with the resolved
	/// sectors.
	/// </summary>
	public TSector[] savSerialiseArrayPtr(TSector[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : 0);
		if (this.IsReading())
		{
			anArray = new TSector[anNumElements];
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savPtr(anArray[i]);
		}
		return anArray;
	}

	public CPosicion[] savSerialiseArrayPtr(CPosicion[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : 0);
		if (this.IsReading())
		{
			anArray = new CPosicion[anNumElements];
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savPtr(anArray[i]);
		}
		return anArray;
	}

	/// <summary>
	/// Produces the same bytes as savPtrSet, but writes through CDynamicSetIterator instead of
	/// indexing m_paElementos.
	/// </summary>
	public CDynamicSet<CBicho> savSerialisePtrSet(CDynamicSet<CBicho> aSet)
	{
		int anState = this.savType((aSet != null) ? aSet.Cuenta() : 0);
		if (this.IsWriting())
		{
			for (CDynamicSetIterator<CBicho> cDynamicSetIterator = new CDynamicSetIterator<CBicho>(aSet, false); !cDynamicSetIterator.IsAtEnd; cDynamicSetIterator++)
			{
				CBicho anObject = (CBicho)cDynamicSetIterator;
				this.savPtr(anObject);
			}
		}
		else
		{
			if (aSet == null)
			{
				aSet = new CDynamicSet<CBicho>();
			}
			aSet.Init(anState);
			for (int i = 0; i < anState; i++)
			{
				CBicho aPtr = this.savPtr((CBicho)null);
				aSet.Inserta(aPtr);
			}
		}
		return aSet;
	}

	/// <summary>
	/// Layout is a presence byte, then a count, then for each element its registry name and its
	/// body. A null array writes only the false byte and stays null on read. On read, an element
	/// whose stored name is empty is left null and no body is read for it, so the next element's
	/// name follows at once.
	/// </summary>
	public CCondicion[] savRegistroArray(CCondicion[] anArray)
	{
		if (this.savType(anArray != null))
		{
			int anNumElements = this.savType((anArray != null) ? anArray.Length : 0);
			if (this.IsReading())
			{
				anArray = new CCondicion[anNumElements];
				for (uint i = 0u; i < anNumElements; i++)
				{
					string aName = this.savType((string)null);
					if (aName.Length > 0)
					{
						// RegistroCreate builds the concrete subtype from the stored name; the
						// body must be read by that subtype's Serialise so that the fields line
						// up.
						anArray[(int)i] = CCondicion.RegistroCreate(aName);
						anArray[(int)i].Serialise(this);
					}
				}
			}
			else
			{
				for (uint i = 0u; i < anNumElements; i++)
				{
					this.savType(CCondicion.RegistroName(anArray[(int)i]));
					anArray[(int)i].Serialise(this);
				}
			}
		}
		return anArray;
	}

	/// <summary>
	/// Same presence/count/name/body layout as the CCondicion overload, using the COperacion
	/// registry.
	/// </summary>
	public COperacion[] savRegistroArray(COperacion[] anArray)
	{
		if (this.savType(anArray != null))
		{
			int anNumElements = this.savType((anArray != null) ? anArray.Length : 0);
			if (this.IsReading())
			{
				anArray = new COperacion[anNumElements];
				for (uint i = 0u; i < anNumElements; i++)
				{
					string aName = this.savType((string)null);
					if (aName.Length > 0)
					{
						anArray[(int)i] = COperacion.RegistroCreate(aName);
						anArray[(int)i].Serialise(this);
					}
				}
			}
			else
			{
				for (uint i = 0u; i < anNumElements; i++)
				{
					this.savType(COperacion.RegistroName(anArray[(int)i]));
					anArray[(int)i].Serialise(this);
				}
			}
		}
		return anArray;
	}

	/// <summary>
	/// Polymorphic list: each entry is its registry name followed by its body. On read,
	/// RegistroCreate picks the type from the name before the body is read, and the result is
	/// appended to the existing list.
	/// </summary>
	public void savRegistroList(CLinkedListPtr<CArea> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (CLinkedListPtrIterator<CArea> cLinkedListPtrIterator = new CLinkedListPtrIterator<CArea>(aList, true); !cLinkedListPtrIterator.IsAtEnd; cLinkedListPtrIterator++)
			{
				CArea cArea = (CArea)cLinkedListPtrIterator;
				this.savType(CArea.RegistroName(cArea));
				cArea.Serialise(this);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CArea cArea2 = CArea.RegistroCreate(this.savType((string)null));
				cArea2.Serialise(this);
				aList.Inserta(cArea2);
			}
		}
	}

	/// <summary>
	/// The count is taken from Cuenta() and the first Cuenta() entries of m_paElementos are
	/// written; on read, entries are appended with Inserta without any Init call first.
	/// </summary>
	public void savRegistroList(CDynamicSet<CArea> aList)
	{
		uint count = this.savType((uint)((aList != null) ? aList.Cuenta() : 0));
		if (this.IsWriting())
		{
			CArea[] elementos = aList.m_paElementos;
			int numElementos = aList.Cuenta();
			for (int i = 0; i < numElementos; i++)
			{
				CArea cArea = elementos[i];
				this.savType(CArea.RegistroName(cArea));
				cArea.Serialise(this);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CArea cArea2 = CArea.RegistroCreate(this.savType((string)null));
				cArea2.Serialise(this);
				aList.Inserta(cArea2);
			}
		}
	}

	/// <summary>
	/// Same name-then-body format as the CArea lists, using the CChuminada registry.
	/// </summary>
	public void savRegistroList(CLinkedListPtr<CChuminada> aList)
	{
		uint count = this.savType((uint)((aList != null) ? ((int)aList.Cuenta()) : 0));
		if (this.IsWriting())
		{
			for (CLinkedListPtrIterator<CChuminada> cLinkedListPtrIterator = new CLinkedListPtrIterator<CChuminada>(aList, true); !cLinkedListPtrIterator.IsAtEnd; cLinkedListPtrIterator++)
			{
				CChuminada cChuminada = (CChuminada)cLinkedListPtrIterator;
				this.savType(CChuminada.RegistroName(cChuminada));
				cChuminada.Serialise(this);
			}
		}
		else
		{
			for (uint i = 0u; i < count; i += 1u)
			{
				CChuminada cChuminada2 = CChuminada.RegistroCreate(this.savType((string)null));
				cChuminada2.Serialise(this);
				aList.Inserta(cChuminada2);
			}
		}
	}

	/// <summary>
	/// A single polymorphic object: an empty name stands for null and no body follows it, so a null
	/// collision volume costs just the 4-byte length 0. A null name from RegistroName is also
	/// written as empty.
	/// </summary>
	public CVolColision savRegistro(CVolColision anObj)
	{
		if (this.IsWriting())
		{
			string text = "";
			if (anObj != null)
			{
				text = CVolColision.RegistroName(anObj);
			}
			this.savType((text != null) ? text : "");
			if (anObj != null)
			{
				anObj.Serialise(this);
			}
		}
		else
		{
			string aName = this.savType((string)null);
			anObj = null;
			if (aName.Length > 0)
			{
				anObj = CVolColision.RegistroCreate(aName);
				anObj.Serialise(this);
			}
		}
		return anObj;
	}

	/// <summary>
	/// Unlike the other array readers, a new array is allocated only when the count is positive;
	/// with count 0 the argument is returned unchanged, and that may be null.
	/// </summary>
	public CBicho[] savPtrArray(CBicho[] anArray)
	{
		int count = this.savType((anArray != null) ? anArray.Length : 0);
		if (this.IsReading() && count > 0)
		{
			anArray = new CBicho[count];
		}
		for (int i = 0; i < count; i++)
		{
			anArray[i] = this.savPtr(anArray[i]);
		}
		return anArray;
	}

	public TRailNodo[] savPtrArray(TRailNodo[] anArray)
	{
		int count = this.savType((anArray != null) ? anArray.Length : 0);
		if (this.IsReading() && count > 0)
		{
			anArray = new TRailNodo[count];
		}
		for (int i = 0; i < count; i++)
		{
			anArray[i] = this.savPtr(anArray[i]);
		}
		return anArray;
	}

	/// <summary>
	/// Shares the uint encoding; for example -1 is written as the bytes FF FF FF FF and casts back
	/// to -1 on read.
	/// </summary>
	public int savType(int aValue)
	{
		return (int)this.savType((uint)aValue);
	}

	/// <summary>
	/// Four bytes, least significant first: 0x12345678 is written as 78 56 34 12, and on read each
	/// byte is shifted back into place and ORed in.
	/// </summary>
	public uint savType(uint aValue)
	{
		if (this.m_serializer.IsReading())
		{
			aValue = (uint)this.m_serializer.m_stream.ReadByte();
			aValue |= (uint)(this.m_serializer.m_stream.ReadByte() << 8);
			aValue |= (uint)(this.m_serializer.m_stream.ReadByte() << 16);
			aValue |= (uint)(this.m_serializer.m_stream.ReadByte() << 24);
		}
		else
		{
			this.m_serializer.m_stream.WriteByte((byte)(aValue & 255u));
			this.m_serializer.m_stream.WriteByte((byte)(aValue >> 8 & 255u));
			this.m_serializer.m_stream.WriteByte((byte)(aValue >> 16 & 255u));
			this.m_serializer.m_stream.WriteByte((byte)(aValue >> 24 & 255u));
		}
		return aValue;
	}

	public byte savType(byte aValue)
	{
		if (this.m_serializer.IsReading())
		{
			aValue = (byte)this.m_serializer.m_stream.ReadByte();
		}
		else
		{
			this.m_serializer.m_stream.WriteByte(aValue);
		}
		return aValue;
	}

	/// <summary>
	/// Two bytes, low byte first; on read the high byte is shifted left by 8 and ORed over the low
	/// byte.
	/// </summary>
	public short savType(short aValue)
	{
		if (this.m_serializer.IsReading())
		{
			aValue = (short)this.m_serializer.m_stream.ReadByte();
			aValue |= (short)(this.m_serializer.m_stream.ReadByte() << 8);
		}
		else
		{
			this.m_serializer.m_stream.WriteByte((byte)(aValue & 255));
			this.m_serializer.m_stream.WriteByte((byte)(aValue >> 8 & 255));
		}
		return aValue;
	}

	public ushort savType(ushort aValue)
	{
		if (this.m_serializer.IsReading())
		{
			aValue = (ushort)this.m_serializer.m_stream.ReadByte();
			aValue |= (ushort)(this.m_serializer.m_stream.ReadByte() << 8);
		}
		else
		{
			this.m_serializer.m_stream.WriteByte((byte)(aValue & 255));
			this.m_serializer.m_stream.WriteByte((byte)(aValue >> 8 & 255));
		}
		return aValue;
	}

	/// <summary>
	/// The 4-byte layout comes from BitConverter and so follows the machine's byte order, unlike
	/// the integer overloads, which fix little-endian order.
	/// </summary>
	public float savType(float aValue)
	{
		if (this.m_serializer.IsReading())
		{
			this.m_serializer.m_stream.Read(this.m_tempBuffer, 0, 4);
			aValue = BitConverter.ToSingle(this.m_tempBuffer, 0);
		}
		else
		{
			byte[] bytes = BitConverter.GetBytes(aValue);
			this.m_serializer.m_stream.Write(bytes, 0, 4);
		}
		return aValue;
	}

	/// <summary>
	/// Stored as the angle's raw m_uiValor, then Dist, then Altura; each field goes through its own
	/// type's overload, and the rebuilt value is returned.
	/// </summary>
	public TVectorCyl savType(TVectorCyl aValue)
	{
		aValue.Ang.m_uiValor = this.savType(aValue.Ang.m_uiValor);
		aValue.Dist = this.savType(aValue.Dist);
		aValue.Altura = this.savType(aValue.Altura);
		return aValue;
	}

	public TVector3 savType(TVector3 aValue)
	{
		aValue.x = this.savType(aValue.x);
		aValue.y = this.savType(aValue.y);
		aValue.z = this.savType(aValue.z);
		return aValue;
	}

	public TVector2 savType(TVector2 aValue)
	{
		aValue.x = this.savType(aValue.x);
		aValue.y = this.savType(aValue.y);
		return aValue;
	}

	public TVectorI2 savType(TVectorI2 aValue)
	{
		aValue.x = this.savType(aValue.x);
		aValue.y = this.savType(aValue.y);
		return aValue;
	}

	/// <summary>
	/// An angle is stored only as its raw m_uiValor, through the overload that matches that field's
	/// type.
	/// </summary>
	public TAngulo savType(TAngulo aValue)
	{
		aValue.m_uiValor = this.savType(aValue.m_uiValor);
		return aValue;
	}

	public TColor savType(TColor aColor)
	{
		aColor.r = this.savType(aColor.r);
		aColor.g = this.savType(aColor.g);
		aColor.b = this.savType(aColor.b);
		return aColor;
	}

	public TRect savType(TRect aRect)
	{
		aRect.x = this.savType(aRect.x);
		aRect.y = this.savType(aRect.y);
		aRect.w = this.savType(aRect.w);
		aRect.h = this.savType(aRect.h);
		return aRect;
	}

	/// <summary>
	/// A string is stored as an int length followed by one byte per character; length -1 means null
	/// and 0 means empty. Writing keeps only the low 8 bits of each character, and reading turns
	/// each byte back into a char from 0 to 255, so only characters below 256 survive a round trip.
	/// Example: "abc" becomes 03 00 00 00 followed by three bytes.
	/// </summary>
	public string savType(string aValue)
	{
		if (this.m_serializer.IsReading())
		{
			// Passing 0 selects the int overload; the argument is ignored on read.
			int longitud = this.savType(0);
			if (longitud >= 0)
			{
				if (longitud > 0)
				{
					this.m_stringBuilder.Clear();
					int remaining = longitud;
					// Reads in chunks of at most 256 bytes; if the stream runs out, the loop stops
					// and the string holds only the characters that were read.
					while (remaining > 0)
					{
						int read = this.m_serializer.m_stream.Read(this.m_tempBuffer, 0, Math.Min(remaining, this.m_tempBuffer.Length));
						if (read <= 0)
						{
							break;
						}
						for (int i = 0; i < read; i++)
						{
							this.m_stringBuilder.Append((char)this.m_tempBuffer[i]);
						}
						remaining -= read;
					}
					aValue = this.m_stringBuilder.ToString();
				}
				else
				{
					aValue = "";
				}
			}
			else
			{
				aValue = null;
			}
		}
		else if (aValue != null)
		{
			this.savType(aValue.Length);
			// Characters are copied into m_tempBuffer in 256-byte chunks so that each chunk needs
			// only one Write call; a 600-character string takes chunks of 256, 256 and 88.
			for (int start = 0; start < aValue.Length; start += this.m_tempBuffer.Length)
			{
				int count = Math.Min(aValue.Length - start, this.m_tempBuffer.Length);
				for (int j = 0; j < count; j++)
				{
					this.m_tempBuffer[j] = (byte)(aValue[start + j] & 255);
				}
				this.m_serializer.m_stream.Write(this.m_tempBuffer, 0, count);
			}
		}
		else
		{
			this.savType(-1);
		}
		return aValue;
	}

	/// <summary>
	/// One byte: 1 for true, 0 for false; on read any nonzero byte means true.
	/// </summary>
	public bool savType(bool aValue)
	{
		if (this.m_serializer.IsReading())
		{
			aValue = (this.m_serializer.m_stream.ReadByte() != 0);
		}
		else
		{
			this.m_serializer.m_stream.WriteByte(aValue ? (byte)1 : (byte)0);
		}
		return aValue;
	}

	/// <summary>
	/// Stored as the three components and then dist, in that order.
	/// </summary>
	public TPlane3 savType(TPlane3 aValue)
	{
		aValue.x = this.savType(aValue.x);
		aValue.y = this.savType(aValue.y);
		aValue.z = this.savType(aValue.z);
		aValue.dist = this.savType(aValue.dist);
		return aValue;
	}

	/// <summary>
	/// Falls back to the serializer's general object encoding. A null object is written as the
	/// boolean false, and on read any bool that comes back is treated as that null marker and
	/// turned into null. If the serializer reports neither direction, nothing is touched.
	/// </summary>
	public object savStandardSerialise(object anObject)
	{
		if (this.m_serializer.IsReading())
		{
			anObject = this.m_serializer.Deserialize();
			if (anObject is bool)
			{
				anObject = null;
			}
		}
		else if (this.m_serializer.IsWriting())
		{
			if (anObject == null)
			{
				this.m_serializer.Serialize(false);
			}
			else
			{
				this.m_serializer.Serialize(anObject);
			}
		}
		return anObject;
	}

	public string savStandardSerialise(string anObject)
	{
		return this.savType(anObject);
	}

	/// <summary>
	/// Standard arrays store -1 for null, so null and empty stay distinct on a round trip; on read
	/// a negative count makes the result null and the loop runs zero times.
	/// </summary>
	public bool[] savStandardSerialise(bool[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? new bool[anNumElements] : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savType(anArray[i]);
		}
		return anArray;
	}

	public float[] savStandardSerialise(float[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? new float[anNumElements] : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savType(anArray[i]);
		}
		return anArray;
	}

	public int[] savStandardSerialise(int[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? new int[anNumElements] : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savType(anArray[i]);
		}
		return anArray;
	}

	public uint[] savStandardSerialise(uint[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? new uint[anNumElements] : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savType(anArray[i]);
		}
		return anArray;
	}

	/// <summary>
	/// Bytes are copied as one raw block after the length, with no per-element calls; -1 again
	/// means null.
	/// </summary>
	public byte[] savStandardSerialise(byte[] anArray)
	{
		int longitud = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((longitud >= 0) ? new byte[longitud] : null);
			if (anArray != null)
			{
				this.m_serializer.m_stream.Read(anArray, 0, longitud);
			}
		}
		else if (anArray != null)
		{
			this.m_serializer.m_stream.Write(anArray, 0, longitud);
		}
		return anArray;
	}

	public TVector2[] savStandardSerialise(TVector2[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? new TVector2[anNumElements] : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savType(anArray[i]);
		}
		return anArray;
	}

	public TVector3[] savStandardSerialise(TVector3[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? new TVector3[anNumElements] : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savType(anArray[i]);
		}
		return anArray;
	}

	public TAngulo[] savStandardSerialise(TAngulo[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? new TAngulo[anNumElements] : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savType(anArray[i]);
		}
		return anArray;
	}

	/// <summary>
	/// Each element uses the string encoding, so null entries inside the array are kept as length
	/// -1.
	/// </summary>
	public string[] savStandardSerialise(string[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? new string[anNumElements] : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i] = this.savType(anArray[i]);
		}
		return anArray;
	}

	/// <summary>
	/// A presence byte, then nine values taken with the first index in the outer loop: m[0][0],
	/// m[0][1], m[0][2], m[1][0], and so on. On read a new TMatrix3 is created before it is filled.
	/// </summary>
	public TMatrix3 savStandardSerialise(TMatrix3 aMatrix)
	{
		if (this.savType(aMatrix != null))
		{
			if (this.m_serializer.IsReading())
			{
				aMatrix = new TMatrix3();
			}
			for (int i = 0; i < 3; i++)
			{
				for (int j = 0; j < 3; j++)
				{
					aMatrix.m[i][j] = this.savType(aMatrix.m[i][j]);
				}
			}
		}
		else
		{
			aMatrix = null;
		}
		return aMatrix;
	}

	/// <summary>
	/// Only each holder's anIndex field is stored, after the usual -1-for-null count.
	/// </summary>
	public CRailPath.IdxHolder[] savStandardSerialise(CRailPath.IdxHolder[] anArray)
	{
		int anNumElements = this.savType((anArray != null) ? anArray.Length : -1);
		if (this.m_serializer.IsReading())
		{
			anArray = ((anNumElements >= 0) ? Arrays.NewArray<CRailPath.IdxHolder>(anNumElements) : null);
		}
		for (int i = 0; i < anNumElements; i++)
		{
			anArray[i].anIndex = this.savType(anArray[i].anIndex);
		}
		return anArray;
	}

	/// <summary>
	/// A creature is stored as its token string. Writing uses the empty string for null; on read
	/// the token is resolved through the world, so the creature must already exist when this
	/// reference is loaded.
	/// </summary>
	public CBicho savPtr(CBicho _pBicho)
	{
		string aPtr = (_pBicho != null && this.IsWriting()) ? _pBicho.GetToken() : "";
		aPtr = this.savType(aPtr);
		if (this.IsReading())
		{
			_pBicho = Globals.g_pMundo.GetBichoPorToken(aPtr, true);
		}
		return _pBicho;
	}

	/// <summary>
	/// A dummy is stored as the token of its creature; on read the creature is found first and then
	/// its dummy.
	/// </summary>
	public CDummy savPtr(CDummy _pDummy)
	{
		string aPtr = (_pDummy != null && this.IsWriting()) ? _pDummy.GetBicho().GetToken() : "";
		aPtr = this.savType(aPtr);
		if (this.IsReading())
		{
			_pDummy = Globals.g_pMundo.FindDummyPorBicho(Globals.g_pMundo.GetBichoPorToken(aPtr, true));
		}
		return _pDummy;
	}

	/// <summary>
	/// A sector is stored as two ints: its identifier, then its map's index in the world's sector
	/// set. Either one is -1 when the sector is null or the world has no sector set. On read, both
	/// must be other than -1, and the identifier then indexes into that map's sector collection.
	/// </summary>
	public TSector savPtr(TSector _pSector)
	{
		if (this.IsWriting())
		{
			int anObject = -1;
			int anObject2 = -1;
			if (_pSector != null)
			{
				CMundoSectores mundoSectores = Globals.g_pMundo.GetMundoSectores();
				if (mundoSectores != null)
				{
					anObject2 = mundoSectores.GetIndiceMapa(_pSector.GetMapa());
					anObject = (int)_pSector.GetIdentificador();
				}
			}
			this.savType(anObject);
			this.savType(anObject2);
		}
		else
		{
			_pSector = null;
			int aValue = this.savType(0);
			int aValue2 = this.savType(0);
			if (aValue != -1 && aValue2 != -1)
			{
				CMundoSectores mundoSectores2 = Globals.g_pMundo.GetMundoSectores();
				if (mundoSectores2 != null && aValue != -1 && aValue2 != -1)
				{
					CMapa mapa = mundoSectores2.GetMapa(aValue2);
					if (mapa != null)
					{
						_pSector = mapa.GetSectores()[aValue];
					}
				}
			}
		}
		return _pSector;
	}

	public CLineaColision savPtr(CLineaColision aPtr)
	{
		// A null collision line is stored as (uint)-1, which is 0xFFFFFFFF; the lookup on read is
		// still made with that value.
		uint aValue = (uint)((aPtr != null) ? (int)aPtr.GetId() : -1);
		aValue = this.savType(aValue);
		if (this.IsReading())
		{
			aPtr = Globals.g_pMundo.BuscaLineaColisionDeMundo(aValue);
		}
		return aPtr;
	}

	public CFachada savPtr(CFachada aPtr)
	{
		uint aValue = (uint)((aPtr != null) ? (int)aPtr.GetId() : -1);
		aValue = this.savType(aValue);
		if (this.IsReading())
		{
			aPtr = Globals.g_pMundo.FindFachadaPorId(aValue);
		}
		return aPtr;
	}

	/// <summary>
	/// An edge is stored as its uId and then the scenario of its first node; null or missing data
	/// gives uint.MaxValue, which is the same bit pattern as the (uint)-1 on the second write. On
	/// read, both values must differ from MaxValue before the edge is looked up by id within that
	/// scenario's rail system.
	/// </summary>
	public TRailArista savPtr(TRailArista aPtr)
	{
		uint aValue = this.savType((aPtr != null) ? aPtr.uId : uint.MaxValue);
		uint aValue2 = this.savType((uint)((aPtr != null && Globals.g_pMundo.GetMundoRailes() != null && aPtr.pNodo0 != null) ? (int)aPtr.pNodo0.uEscenario : -1));
		if (this.IsReading())
		{
			aPtr = null;
			if (aValue != uint.MaxValue && aValue2 != uint.MaxValue)
			{
				CMundoRailes mundoRailes = Globals.g_pMundo.GetMundoRailes();
				if (mundoRailes != null)
				{
					CSistemaRailes sistemaRailesByEscenario = mundoRailes.GetSistemaRailesByEscenario((int)aValue2);
					if (sistemaRailesByEscenario != null)
					{
						aPtr = sistemaRailesByEscenario.GetAristaById(aValue);
					}
				}
			}
		}
		return aPtr;
	}

	public CFocoLogico savPtr(CFocoLogico aPtr)
	{
		// Focus objects are matched by name; an empty name reads back as null without any lookup.
		string aPtr2 = aPtr != null ? aPtr.GetNombre() : "";
		aPtr2 = this.savType(aPtr2);
		if (this.IsReading())
		{
			aPtr = (!string.IsNullOrEmpty(aPtr2) ? Globals.g_pMundo.GetFocoPorToken(aPtr2) : null);
		}
		return aPtr;
	}

	public CPosicion savPtr(CPosicion aPtr)
	{
		string aPtr2 = (aPtr != null) ? aPtr.GetNombre() : "";
		aPtr2 = this.savType(aPtr2);
		if (this.IsReading())
		{
			aPtr = (!string.IsNullOrEmpty(aPtr2) ? Globals.g_pMundo.GetBancoPosiciones().GetPosicionByName(aPtr2) : null);
		}
		return aPtr;
	}

	public CCable savPtr(CCable aPtr)
	{
		string aPtr2 = (aPtr != null) ? aPtr.GetNombre() : "";
		aPtr2 = this.savType(aPtr2);
		if (this.IsReading())
		{
			aPtr = (!string.IsNullOrEmpty(aPtr2) ? Globals.g_pMundo.FindCablePorToken(aPtr2) : null);
		}
		return aPtr;
	}

	/// <summary>
	/// A wall is stored as its sector reference (two ints) followed by the wall's number within
	/// that sector, or -1 when there is no sector. Reading needs the sector to resolve the wall.
	/// </summary>
	public TPared savPtr(TPared aPtr)
	{
		TSector tsector = this.savPtr((aPtr != null) ? aPtr.pSector : null);
		int aValue = this.savType((tsector != null) ? tsector.GetNumPared(aPtr) : -1);
		if (this.IsReading())
		{
			aPtr = ((tsector != null) ? tsector.GetPared((uint)aValue) : null);
		}
		return aPtr;
	}

	/// <summary>
	/// The index is looked up only when writing; null is stored as -1, and any negative value reads
	/// back as null.
	/// </summary>
	public TSonLog savPtr(TSonLog aPtr)
	{
		int aValue = (this.IsWriting() && aPtr != null) ? Globals.g_pMundo.GetpSonidosLogicos().FindIndiceSonidoLogico(aPtr) : -1;
		aValue = this.savType(aValue);
		if (this.IsReading())
		{
			aPtr = ((aValue >= 0) ? Globals.g_pMundo.GetpSonidosLogicos().GetSonidoLogico((uint)aValue) : null);
		}
		return aPtr;
	}

	/// <summary>
	/// Routes are matched by the string from GetNombreString and resolved through the world's
	/// Intendencia on read.
	/// </summary>
	public CRuta savPtr(CRuta aPtr)
	{
		string aPtr2 = (aPtr != null) ? aPtr.GetNombreString() : "";
		aPtr2 = this.savType(aPtr2);
		if (this.IsReading())
		{
			aPtr = (!string.IsNullOrEmpty(aPtr2) ? Globals.g_pMundo.GetIntendencia().GetRuta(aPtr2) : null);
		}
		return aPtr;
	}

	public CEnte savPtr(CEnte aPtr)
	{
		string aPtr2 = (aPtr != null) ? aPtr.GetToken() : "";
		aPtr2 = this.savType(aPtr2);
		if (this.IsReading())
		{
			aPtr = (!string.IsNullOrEmpty(aPtr2) ? Globals.g_pMundo.GetEntePorToken(aPtr2, true) : null);
		}
		return aPtr;
	}

	/// <summary>
	/// A node is stored as its uId, then the index of its rail system within the world's rails;
	/// both are -1 when writing a null node or when no rail world exists. On read, either -1 gives
	/// null.
	/// </summary>
	public TRailNodo savPtr(TRailNodo aPtr)
	{
		int anObject = -1;
		int anObject2 = -1;
		if (this.IsWriting() && aPtr != null && Globals.g_pMundo.GetMundoRailes() != null)
		{
			anObject2 = Globals.g_pMundo.GetMundoRailes().GetIndiceSistemaRailes(aPtr.pSistemaRailes);
			anObject = (int)aPtr.uId;
		}
		anObject = this.savType(anObject);
		anObject2 = this.savType(anObject2);
		if (this.IsReading())
		{
			aPtr = null;
			if (anObject != -1 && anObject2 != -1)
			{
				CMundoRailes mundoRailes = Globals.g_pMundo.GetMundoRailes();
				if (mundoRailes != null)
				{
					CSistemaRailes sistemaRailes = mundoRailes.GetSistemaRailes((uint)anObject2);
					if (sistemaRailes != null)
					{
						aPtr = sistemaRailes.GetNodoById((uint)anObject);
					}
				}
			}
		}
		return aPtr;
	}

	/// <summary>
	/// The registry index is stored, with -1 for null. When -1 is read, the argument is returned
	/// unchanged instead of being set to null, so callers reading into a fresh field should pass
	/// null.
	/// </summary>
	public CPathTool savPtr(CPathTool aPtr)
	{
		int aValue = this.savType((aPtr != null) ? ((int)aPtr.GetRegIndex()) : -1);
		if (this.IsReading() && aValue != -1)
		{
			aPtr = PathManager.PM_GetPathTool((uint)aValue);
		}
		return aPtr;
	}

	/// <summary>
	/// Stored as a presence byte followed by the object's body. On read a new instance is created
	/// only when the flag is true; when it is false, the ref variable keeps whatever it held
	/// before.
	/// </summary>
	public void savSerialiseInstance<T>(ref T aPtr) where T : ISavRWSerialise, new()
	{
		if (this.savType(aPtr != null))
		{
			if (this.IsReading())
			{
				aPtr = Activator.CreateInstance<T>();
			}
			aPtr.Serialise(this);
		}
	}

	/// <summary>
	/// Same format as savSerialiseInstance, but the result is returned instead of written through a
	/// ref parameter.
	/// </summary>
	public T savSerialiseInstanceNoRef<T>(T aPtr) where T : ISavRWSerialise, new()
	{
		if (this.savType(aPtr != null))
		{
			if (this.IsReading())
			{
				aPtr = Activator.CreateInstance<T>();
			}
			aPtr.Serialise(this);
		}
		return aPtr;
	}

	/// <summary>
	/// The collection and reference helpers branch on these, while the primitive overloads branch
	/// on m_serializer.IsReading(); the two must report the same direction, or the bytes will not
	/// line up.
	/// </summary>
	public abstract bool IsReading();

	public abstract bool IsWriting();
}
