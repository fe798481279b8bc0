using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;

using UnityEngine;

/// <summary>
/// Class that contains all the serialisation implementation.
/// </summary>
public class UnitySerializer {

	/// <summary>
	/// Defines which filesystem or memory location this class was loaded to.
	/// </summary>
	public enum Type {
		/// <summary>
		/// Designates this serializer was loaded from the filesystem.
		/// </summary>
		ReadFile = 0,
		/// <summary>
		/// Designates that this serializer should be dumped to a file.
		/// </summary>
		WriteFile = 1,
		/// <summary>
		/// Designates that this serializer was loaded from a string.
		/// </summary>
		ReadString = 2,
		/// <summary>
		/// Designates that this serializer should be created and dumped to a string.
		/// </summary>
		WriteString = 3,
		/// <summary>
		/// Designates that this serializer was created from a buffer.
		/// </summary>
		ReadByteBuffer = 4,
		/// <summary>
		/// Designates that this serializer should be created to a byte buffer.
		/// </summary>
		WriteByteBuffer = 5,
		/// <summary>
		/// Designates that this serializer was loaded from a Unity resource.
		/// </summary>
		ReadResource = 6,
		/// <summary>
		/// Designates that this serializer should be dumped to a compressed file.
		/// </summary>
		WriteCompressedFile = 7,
		/// <summary>
		/// Designates that this serializer was loaded from a compressed file.
		/// </summary>
		ReadCompressedFile = 8,
	}

	/* A surrogate class for the serialisation of (Unity) Vector3s. It is a struct containing three floats
	x, y and z, which are much easier to serialise, and is implicitly convertible to and from Vector3. */
	[Serializable] public struct SerializableVector3 {
		public float x;
		public float y;
		public float z;

		public SerializableVector3(float aX, float aY, float aZ) {
			x = aX;
			y = aY;
			z = aZ;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "[{0}, {1}, {2}]", x, y, z);
		}

		public static implicit operator Vector3 (SerializableVector3 aVector3) {
			return new Vector3(aVector3.x, aVector3.y, aVector3.z);
		}

		public static implicit operator SerializableVector3(Vector3 aVector3) {
			return new SerializableVector3(aVector3.x, aVector3.y, aVector3.z);
		}
	}

	// A surrogate selector class for Vector3 serialisation.
	private sealed class Vector3SerializationSurrogate : ISerializationSurrogate {
		public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context) {
			Vector3 v3 = (Vector3)obj;
			info.AddValue("x", v3.x);
			info.AddValue("y", v3.y);
			info.AddValue("z", v3.z);
		}

		public object SetObjectData(System.Object obj, SerializationInfo info,
										StreamingContext context, ISurrogateSelector selector) {
			Vector3 v3 = (Vector3)obj;
			v3.x = (float)info.GetValue("x", typeof(float));
			v3.y = (float)info.GetValue("y", typeof(float));
			v3.z = (float)info.GetValue("z", typeof(float));
			obj = v3;
			return obj;
		}
	}

	/* A surrogate class for the serialisation of (Unity) Quaternions. See remarks for SerializableVector3. */
	[Serializable]
	public struct SerializableQuaternion {
		public float x;
		public float y;
		public float z;
		public float w;

		public SerializableQuaternion(float aX, float aY, float aZ, float aW) {
			x = aX;
			y = aY;
			z = aZ;
			w = aW;
		}

		public override string ToString() {
			return string.Format(CultureInfo.InvariantCulture, "[{0}, {1}, {2}, {3}]", x, y, z, w);
		}

		public static implicit operator Quaternion(SerializableQuaternion aQuat) {
			return new Quaternion(aQuat.x, aQuat.y, aQuat.z, aQuat.w);
		}

		public static implicit operator SerializableQuaternion(Quaternion aQuat) {
			return new SerializableQuaternion(aQuat.x, aQuat.y, aQuat.z, aQuat.w);
		}
	}

	// A surrogate selector class for Quaternion serialisation
	private sealed class QuaternionSerializationSurrogate : ISerializationSurrogate {
		public void GetObjectData(System.Object obj, SerializationInfo info, StreamingContext context) {
			Quaternion quat = (Quaternion)obj;
			info.AddValue("x", quat.x);
			info.AddValue("y", quat.y);
			info.AddValue("z", quat.z);
			info.AddValue("w", quat.w);
		}

		public object SetObjectData(System.Object obj, SerializationInfo info,
										StreamingContext context, ISurrogateSelector selector) {
			Quaternion quat = (Quaternion)obj;
			quat.x = (float)info.GetValue("x", typeof(float));
			quat.y = (float)info.GetValue("y", typeof(float));
			quat.z = (float)info.GetValue("z", typeof(float));
			quat.w = (float)info.GetValue("w", typeof(float));
			obj = quat;
			return obj;
		}
	}

	#region The Core Serializer
	// One persistent formatter for a given serialiser
	private BinaryFormatter m_formatter;
	private Type m_type;    // the serialiser type
	private string m_filename; // filename or resource location the serialiser was created with
	public Stream m_stream; // stream used for writing on top of

	public static System.Action SaveCompleted;

	/// <summary>
	/// Creates a serializer.
	/// </summary>
	/// <param name="aString">A string to use as a filename or resource location. If using a buffer then set to null.</param>
	/// <param name="aType">The type of serializer to build.</param>
	/// <param name="aBuffer">A byte buffer to be parsed if using a byte buffer serializer. Else set to null.</param>
	public UnitySerializer(string aString, Type aType, byte[] aBuffer = null) {
		Initialise(aString, aType, aBuffer);
	}

	~UnitySerializer() {
		// A serializer that was never closed is dropped unwritten: only an explicit Close writes its file.
		m_filename = null;
		Close();
	}

	/// <summary>
	/// Returns if the stream has been opened or not (if it is null or not).
	/// </summary>
	/// <returns>True if the stream is not null, false if it is null.</returns>
	public bool IsOpen() { return(m_stream != null); }

	/// <summary>
	/// Returns if the serializer has been opened with the intention of reading from it.
	/// </summary>
	/// <returns>True if carrying the ReadFile, ReadString, ReadResource, ReadByteBuffer or ReadCompressedFile tags, and stream is opened.</returns>
	public bool IsReading() {
		return(((m_stream != null) && ((m_type == Type.ReadFile) || (m_type == Type.ReadString) || (m_type == Type.ReadResource) ||
			(m_type == Type.ReadByteBuffer) || ( m_type == Type.ReadCompressedFile))));
	}

	/// <summary>
	/// Returns if the serializer has been opened with the intention of writing to it.
	/// </summary>
	/// <returns>True if carrying the WriteFile, WriteString, WriteByteBuffer or WriteCompressedFile tags, and stream is opened.</returns>
	public bool IsWriting() {
		return (((m_stream != null) && ((m_type == UnitySerializer.Type.WriteFile) || ( m_type == Type.WriteString) || (m_type == Type.WriteByteBuffer) || (m_type == UnitySerializer.Type.WriteCompressedFile))));
	}

	/// <summary>
	/// Serialize an arbitrary object to the constructed serializer.
	/// Note: If the serializer stream is not initialised this function does nothing.
	/// </summary>
	/// <param name="anObject">The object to serialise.</param>
	public void Serialize(System.Object anObject) { if(m_stream != null) m_formatter.Serialize(m_stream, anObject); }

	/// <summary>
	/// Deserializes the current item from the serializer.
	/// Note: If the serializer stream is not initialised this function does return null, so always check that
	///	the deserialization actually works.
	/// </summary>
	/// <returns>The deserialized object, or null if the serializer is uninitialised.</returns>
	public System.Object Deserialize() { if (m_stream != null) { return m_formatter.Deserialize(m_stream); } return null; }

	/// <summary>
	/// Serializes an object of an arbitrary type.
	/// </summary>
	/// <typeparam name="T">The type to serialise to.</typeparam>
	/// <param name="anObject">The object to serialise.</param>
	public void SerializeType<T>(T anObject) { if (m_stream != null) { m_formatter.Serialize(m_stream, anObject); } }

	/// <summary>
	/// Deserializes an object of an arbitrary type.
	/// </summary>
	/// <typeparam name="T">The type to deserialise to.</typeparam>
	/// <returns>The deserialyzed object if the stream is open. If it is not it will return a default class (usually null).</returns>
	public T DeserializeType<T>() { if (m_stream != null) { return (T)m_formatter.Deserialize(m_stream); } return default(T); }

	/// <summary>
	/// Returns a serialized string of the data in Base64 encoding.
	/// </summary>
	/// <returns>A serialized string.</returns>
	public string GetSerializedString() {
		if (m_type == Type.WriteString) {
			MemoryStream memoryStream = (m_stream as MemoryStream);
			if(memoryStream != null) {
				return(Convert.ToBase64String(memoryStream.ToArray()));
			}
		}
		return null;
	}

	/// <summary>
	/// Returns the currently serialized byte buffer.
	/// </summary>
	/// <returns>The byte buffer of the memory stream.</returns>
	public byte[] GetSerializedBuffer() {
		if ((m_type == Type.WriteByteBuffer) || (m_type == Type.WriteCompressedFile)) {
			MemoryStream memoryStream = (m_stream as MemoryStream);
			if (memoryStream != null) {
				return memoryStream.ToArray();
			}
		}
		return null;
	}

	/// <summary>
	/// Determines whether this instance is at the end of the stream.
	/// </summary>
	/// <returns><c>true</c> if this instance is eof; otherwise, <c>false</c>.</returns>
	public bool IsEof() { return (m_stream == null) || (m_stream.Position >= m_stream.Length); }


	// Initialises the unity serializer.
	private void Initialise(string aString, Type aType, byte[] aBuffer) {

		//Construct a SurrogateSelector object and tell it which surrogate to use for
		//objects of Vector3 and Quaternion type
		SurrogateSelector surrogateSelector = new SurrogateSelector();
		surrogateSelector.AddSurrogate(typeof(Vector3),
			new StreamingContext(StreamingContextStates.All), new Vector3SerializationSurrogate());
		surrogateSelector.AddSurrogate(typeof(Quaternion),
			new StreamingContext(StreamingContextStates.All), new QuaternionSerializationSurrogate());

		m_filename = aString;
		m_formatter = new BinaryFormatter();
		m_formatter.SurrogateSelector = surrogateSelector;
		m_type = aType;
		switch (aType) {
		default:
			break;
		case Type.ReadFile:
			try {
				m_stream = File.OpenRead(aString);
			} catch (Exception) { m_stream = null; }
			break;
		case Type.WriteFile:
			try {
				m_stream = File.Create(aString);
			} catch (Exception) { m_stream = null; }
			break;
		case Type.ReadString:
			m_stream = new MemoryStream(Convert.FromBase64String(aString), false);
			break;
		case Type.WriteString:
			m_stream = new MemoryStream();
			break;
		case Type.ReadByteBuffer:
			m_stream = new MemoryStream(aBuffer, false);
			break;
		case Type.WriteByteBuffer:
			m_stream = new MemoryStream();
			break;
		case Type.ReadResource:
			TextAsset text = (Resources.Load(aString) as TextAsset);
			m_stream = text != null ? new MemoryStream(text.bytes) : null;
			break;
		case Type.ReadCompressedFile:
			try {
				// wrap binary in memstream
				MemoryStream compressedMemStream = new MemoryStream(UnitySaveData.ReadFile(aString));
				using (MemoryStream decompressedMemstream = new MemoryStream()) {
					using (DeflateStream decompressedStream = new DeflateStream(compressedMemStream, CompressionMode.Decompress, true)) {
						decompressedStream.CopyTo(decompressedMemstream);
						decompressedStream.Close();
						m_stream = new MemoryStream(decompressedMemstream.ToArray());
					}
				}
				compressedMemStream.Close();
			} catch (Exception) {
				m_stream = null;
			}
			break;
		case Type.WriteCompressedFile:
			m_stream = new MemoryStream();
			break;
		}
	}

	/// <summary>
	/// Close the unity serializer and allow another one to be opened.
	/// Byte buffer and compressed file serializers are written to the filename they were created with.
	/// </summary>
	/// <param name="aFilename">Not used.</param>
	public void Close(string aFilename = null) {
		if (m_stream != null) {
			//Flush any data
			m_stream.Flush();
			switch (m_type) {
			case UnitySerializer.Type.WriteByteBuffer:
				if (!string.IsNullOrEmpty(m_filename)) {
					byte[] buffer = (m_stream as MemoryStream).ToArray();
					UnitySaveData.WriteFile(m_filename, buffer);
					if (SaveCompleted != null) {
						SaveCompleted();
					}
				}
				break;
			case UnitySerializer.Type.WriteCompressedFile:
				if (!string.IsNullOrEmpty(m_filename)) {
					using (MemoryStream memstream = new MemoryStream()) {
						using (DeflateStream compressedStream = new DeflateStream(memstream, CompressionMode.Compress)) {
							m_stream.Seek(0, SeekOrigin.Begin);
							m_stream.CopyTo(compressedStream);
							compressedStream.Close();
							byte[] buffer = memstream.ToArray();
							UnitySaveData.WriteFile(m_filename, buffer);
							if (SaveCompleted != null) {
								SaveCompleted();
							}
						}
					}
				}
				break;
			default:
				break;
			}
			m_stream.Close();
			m_stream = null;  // marks it as null so it can be reused
		}
	}
	#endregion
}
