// Stand-in for UnityEngine (rendering): Texture, Texture2D, RenderTexture, ImageConversion and their enums. Pixels are really held; nothing is drawn or decoded.
using System.Linq;

namespace UnityEngine
{
	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, R16 = 9, DXT1 = 10, DXT5 = 12, RGBA4444 = 13, BGRA32 = 14, RHalf = 15, RGHalf = 16, RGBAHalf = 17, RFloat = 18, RGFloat = 19, RGBAFloat = 20, R8 = 63 }
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Shadowmap = 3, RGB565 = 4, ARGB4444 = 5, ARGB1555 = 6, Default = 7, ARGBFloat = 11, RGFloat = 12, RGHalf = 13, RFloat = 14, RHalf = 15, R8 = 16, DefaultHDR = 9 }
	public enum RenderTextureReadWrite { Default, Linear, sRGB }

	public class Texture : Object
	{
		protected int m_width, m_height;
		public virtual int width { get => m_width; set => m_width = value; }
		public virtual int height { get => m_height; set => m_height = value; }
		public FilterMode filterMode = FilterMode.Bilinear;
	}

	public class Texture2D : Texture
	{
		Color[] m_pixels;
		byte[] m_raw;
		public TextureFormat format { get; private set; }

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height, textureFormat, mipChain, false) { }
		/// <summary>
		/// mipChain and linear are ignored, so no mip levels or colour space are kept, though Unity
		/// builds a mip chain when mipChain is true.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain, bool linear)
		{
			m_width = width; m_height = height; format = textureFormat;
			m_pixels = Enumerable.Repeat(new Color(0.804f, 0.804f, 0.804f, 1f), width * height).ToArray();
		}

		static Texture2D s_white;
		static Texture2D Filled(Color c, string n) { var t = new Texture2D(4, 4) { name = n }; t.SetPixels(Enumerable.Repeat(c, 16).ToArray()); return t; }
		public static Texture2D whiteTexture => s_white != null ? s_white : (s_white = Filled(Color.white, "UnityWhite"));

		public void SetPixel(int x, int y, Color color) { if (x >= 0 && y >= 0 && x < m_width && y < m_height) m_pixels[y * m_width + x] = color; }
		public void SetPixels(Color[] colors) { if (colors.Length != m_pixels.Length) throw new System.ArgumentException("Texture2D.SetPixels: size of data to be filled was larger than the size of data available"); m_pixels = (Color[])colors.Clone(); }
		public Color32[] GetPixels32() => m_pixels.Select(c => (Color32)c).ToArray();
		/// <summary>
		/// Empty: Unity uploads the pixels to the GPU here and, if makeNoLongerReadable is true,
		/// drops the readable copy; here the pixels stay readable.
		/// </summary>
		public void Apply(bool updateMipmaps = true, bool makeNoLongerReadable = false) { }
		// Reads from the active render target; nothing is ever drawn, so the pixels read are clear.
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps = true)
		{
			for (int j = 0; j < (int)source.height; j++) for (int i = 0; i < (int)source.width; i++) SetPixel(destX + i, destY + j, Color.clear);
		}
		// The bytes are kept as given: no image is decoded.
		public bool LoadImage(byte[] data, bool markNonReadable = false) { m_raw = data == null ? null : (byte[])data.Clone(); return data != null && data.Length > 0; }
		/// <summary>
		/// Unity returns the data in the texture's format; here it is the loaded bytes, else four
		/// RGBA bytes per pixel whatever format holds.
		/// </summary>
		public byte[] GetRawTextureData() => m_raw != null ? (byte[])m_raw.Clone() : GetPixels32().SelectMany(c => new[] { c.r, c.g, c.b, c.a }).ToArray();
		internal byte[] rawBytes => m_raw;
		protected internal override Object InstantiateCopy() { var t = (Texture2D)base.InstantiateCopy(); t.m_pixels = (Color[])m_pixels.Clone(); return t; }
	}

	// Encoding is not done: the encoders give back the raw bytes a texture was loaded with, else its RGBA bytes.
	public static class ImageConversion
	{
		public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable = false) => tex.LoadImage(data, markNonReadable);
		public static byte[] EncodeToPNG(this Texture2D tex) => tex.rawBytes != null ? (byte[])tex.rawBytes.Clone() : tex.GetRawTextureData();
		public static byte[] EncodeToJPG(this Texture2D tex, int quality = 75) => tex.EncodeToPNG();
	}

	public struct RenderTextureDescriptor
	{
		public int width, height, depthBufferBits, msaaSamples;
		public RenderTextureFormat colorFormat;
		public bool autoGenerateMips, useMipMap;
		public RenderTextureDescriptor(int width, int height) : this(width, height, RenderTextureFormat.Default, 0) { }
		public RenderTextureDescriptor(int width, int height, RenderTextureFormat colorFormat, int depthBufferBits)
		{
			this.width = width; this.height = height; this.colorFormat = colorFormat; this.depthBufferBits = depthBufferBits;
			msaaSamples = 1; autoGenerateMips = true; useMipMap = false;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;
		bool m_created;
		public int depth, antiAliasing = 1;
		public RenderTextureFormat format;
		public bool useMipMap, autoGenerateMips = true;

		public RenderTexture(int width, int height, int depth) : this(width, height, depth, RenderTextureFormat.Default) { }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format, RenderTextureReadWrite readWrite = RenderTextureReadWrite.Default)
		{ m_width = width; m_height = height; this.depth = depth; this.format = format; }
		public RenderTexture(RenderTextureDescriptor desc)
		{ m_width = desc.width; m_height = desc.height; depth = desc.depthBufferBits; format = desc.colorFormat; autoGenerateMips = desc.autoGenerateMips; useMipMap = desc.useMipMap; antiAliasing = desc.msaaSamples; }

		public bool Create() { m_created = true; return true; }
	}
}
