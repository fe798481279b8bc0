/*
 * Describes the headers of a DES file as explicit byte layouts and holds per-camera lists of index
 * values. Each header's Load reads exactly SIZE bytes from the file and reinterprets them as the
 * struct, so the field offsets must match the file. UpdateFromTablaConversion rewrites one
 * camera's mask lists through a lookup table.
 */
using System.Runtime.InteropServices;

[StructLayout(LayoutKind.Explicit)]
public struct TFicheroDES_Header_Base
{
	public const int SIZE = 8;
	/// <summary>
	/// Four characters packed into one uint, the first in the most significant byte.
	/// </summary>
	public const uint DES_FILE_MAGIC = (('S' << 24) | ('E' << 16) | ('D' << 8) | 'F');

	[FieldOffset(0)]
	public uint uMagic;
	[FieldOffset(4)]
	public uint uVersion;

	public static TFicheroDES_Header_Base Load(CFichero aFile)
	{
		byte[] abyData = new byte[SIZE];
		aFile.Read(abyData, SIZE);
		return GlobalMembers.FromArray<TFicheroDES_Header_Base>(abyData);
	}
}

[StructLayout(LayoutKind.Explicit)]
public struct TFicheroDES_Header_v01_00
{
	/// <summary>
	/// Five offsets followed by three counts, eight 32-bit fields in 32 bytes.
	/// </summary>
	public const int SIZE = 32;

	[FieldOffset(0)]
	public uint uOffsetPegotes;
	[FieldOffset(4)]
	public uint uOffsetDestrucciones;

	[FieldOffset(8)]
	public uint uOffsetPegotesEncendidos;
	[FieldOffset(12)]
	public uint uOffsetDestruccionesEncendidas;

	[FieldOffset(16)]
	public uint uOffsetMascarasApagadas;

	[FieldOffset(20)]
	public uint uNumCamaras;
	[FieldOffset(24)]
	public uint uNumPegotes;
	[FieldOffset(28)]
	public uint uNumDestrucciones;

	public static TFicheroDES_Header_v01_00 Load(CFichero aFile)
	{
		byte[] abyData = new byte[SIZE];
		aFile.Read(abyData, SIZE);
		return GlobalMembers.FromArray<TFicheroDES_Header_v01_00>(abyData);
	}
}

public class CDestruccionesMapa
{
	public const int LONGITUD_NOMBRE = 32;

	public class TInformacionPegotes
	{
		public CArrayDin<uint> aduApagados = new CArrayDin<uint>();
		public CArrayDin<uint> aduEncendidos = new CArrayDin<uint>();
	}
	public class TInformacionMascaras
	{
		public CArrayDin<uint> aduApagadas = new CArrayDin<uint>();
		public CArrayDin<uint> aduEncendidas = new CArrayDin<uint>();
	}
	public class TInformacionPorCamara
	{
		public TInformacionPegotes Pegotes = new TInformacionPegotes();
		public TInformacionMascaras Mascaras = new TInformacionMascaras();
	}

	private bool m_bOk;

	public string m_szNombre;

	public CArrayDin<TInformacionPorCamara> m_adInformacion = new CArrayDin<TInformacionPorCamara>();

	public CDestruccionesMapa()
	{
		m_bOk = false;
	}

	/// <summary>
	/// Only an object marked as ok releases its camera list.
	/// </summary>
	public void End()
	{
		if (IsOk())
		{
			m_bOk = false;
			m_adInformacion.End();
		}
	}

	public bool IsOk()
	{
		return m_bOk;
	}

	public string GetName()
	{
		return m_szNombre;
	}

	public uint GetNumCamaras()
	{
		return m_adInformacion.Size();
	}

	public TInformacionPorCamara GetInformacionCamara(uint uCamara)
	{
		return m_adInformacion[uCamara];
	}

	/// <summary>
	/// Replaces each mask value in place with the table entry it indexes, so apagadas [2, 0] with
	/// table [7, 8, 9] becomes [9, 7]. Every value must be a valid table index, and pegote lists
	/// are left unchanged; running it twice on one camera remaps twice.
	/// </summary>
	public void UpdateFromTablaConversion(uint uCamara, uint[] auTablaConversionLinks, uint nLinks)
	{
		TInformacionPorCamara rInformacion = InformacionCamara(uCamara);

		for (uint i = 0; i < rInformacion.Mascaras.aduApagadas.Size(); ++i)
		{
			uint uMascara = rInformacion.Mascaras.aduApagadas[i];
			rInformacion.Mascaras.aduApagadas[i] = auTablaConversionLinks[uMascara];
		}

		for (uint i = 0; i < rInformacion.Mascaras.aduEncendidas.Size(); ++i)
		{
			uint uMascara = rInformacion.Mascaras.aduEncendidas[i];
			rInformacion.Mascaras.aduEncendidas[i] = auTablaConversionLinks[uMascara];
		}
	}

	protected TInformacionPorCamara InformacionCamara(uint uCamara)
	{
		return m_adInformacion[uCamara];
	}
}
