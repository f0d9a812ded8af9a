// Stand-in for UnityEngine (the Unity engine is not here): Texture and Texture2D. Nothing is drawn: a
// texture keeps its size and the pixels written into it. LoadImage reads the size of a PNG; EncodeToPNG
// writes a real PNG of the pixels (blank unless set), so a screenshot file is a valid image.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_width;
		protected int m_height;

		public int width { get { return m_width; } }
		public int height { get { return m_height; } }
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; }
		public int anisoLevel { get; set; } = 1;
	}

	public class Texture2D : Texture
	{
		private Color32[] m_pixels;
		private byte[] m_encoded;

		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
		{
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_width = Math.Max(0, width);
			m_height = Math.Max(0, height);
			this.format = format;
		}

		public TextureFormat format { get; private set; }
		public int mipmapCount { get { return 1; } }

		private Color32[] Pixels
		{
			get
			{
				if (m_pixels == null || m_pixels.Length != m_width * m_height) m_pixels = new Color32[m_width * m_height];
				return m_pixels;
			}
		}

		// Takes the size of a PNG (IHDR) or JPEG (SOFn); the pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data == null || !ReadImageSize(data, out w, out h)) return false;
			m_width = w;
			m_height = h;
			m_pixels = null;
			m_encoded = (byte[])data.Clone();
			return true;
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= m_width || y >= m_height) return;
			Pixels[y * m_width + x] = color;
			m_encoded = null;
		}

		public Color GetPixel(int x, int y)
		{
			if (m_width == 0 || m_height == 0) return Color.clear;
			x = Mathf.Clamp(x, 0, m_width - 1);
			y = Mathf.Clamp(y, 0, m_height - 1);
			return Pixels[y * m_width + x];
		}

		public void SetPixels(Color[] colors)
		{
			Color32[] p = Pixels;
			for (int i = 0; i < p.Length && i < colors.Length; i++) p[i] = colors[i];
			m_encoded = null;
		}

		public Color[] GetPixels()
		{
			Color32[] p = Pixels;
			Color[] colors = new Color[p.Length];
			for (int i = 0; i < p.Length; i++) colors[i] = p[i];
			return colors;
		}

		public void SetPixels32(Color32[] colors)
		{
			Color32[] p = Pixels;
			Array.Copy(colors, p, Math.Min(colors.Length, p.Length));
			m_encoded = null;
		}

		public Color32[] GetPixels32() { return (Color32[])Pixels.Clone(); }

		// The screen is never drawn, so reading it leaves the pixels as they are.
		public void ReadPixels(Rect source, int destX, int destY) { }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps) { }

		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

		public bool Resize(int width, int height)
		{
			m_width = width;
			m_height = height;
			m_pixels = null;
			m_encoded = null;
			return true;
		}

		public bool Resize(int width, int height, TextureFormat format, bool hasMipMap)
		{
			this.format = format;
			return Resize(width, height);
		}

		// A loaded PNG is given back as it came; otherwise the pixels are encoded as 8-bit RGBA.
		public byte[] EncodeToPNG()
		{
			if (m_encoded != null && m_encoded.Length > 8 && m_encoded[0] == 0x89 && m_encoded[1] == (byte)'P') return (byte[])m_encoded.Clone();
			return Png.Encode(m_width, m_height, Pixels);
		}

		private static bool ReadImageSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d.Length >= 24 && d[0] == 0x89 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				w = (d[16] << 24) | (d[17] << 16) | (d[18] << 8) | d[19];
				h = (d[20] << 24) | (d[21] << 16) | (d[22] << 8) | d[23];
				return w > 0 && h > 0;
			}
			if (d.Length >= 4 && d[0] == 0xFF && d[1] == 0xD8)
			{
				int i = 2;
				while (i + 9 < d.Length)
				{
					if (d[i] != 0xFF) { i++; continue; }
					byte marker = d[i + 1];
					int length = (d[i + 2] << 8) | d[i + 3];
					if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC)
					{
						h = (d[i + 5] << 8) | d[i + 6];
						w = (d[i + 7] << 8) | d[i + 8];
						return w > 0 && h > 0;
					}
					i += 2 + length;
				}
			}
			return false;
		}
	}

	// A minimal PNG writer: 8-bit RGBA, no filtering, zlib-compressed.
	internal static class Png
	{
		private static uint[] s_crcTable;

		internal static byte[] Encode(int width, int height, Color32[] pixels)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

			byte[] header = new byte[13];
			PutInt(header, 0, width);
			PutInt(header, 4, height);
			header[8] = 8;   // bit depth
			header[9] = 6;   // colour type RGBA
			WriteChunk(png, "IHDR", header);

			// PNG rows run top to bottom; Unity's pixel rows run bottom to top.
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int y = height - 1; y >= 0; y--)
				{
					row[0] = 0;
					for (int x = 0; x < width; x++)
					{
						Color32 c = pixels[y * width + x];
						int o = 1 + x * 4;
						row[o] = c.r;
						row[o + 1] = c.g;
						row[o + 2] = c.b;
						row[o + 3] = c.a;
					}
					z.Write(row, 0, row.Length);
				}
			}
			WriteChunk(png, "IDAT", raw.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void PutInt(byte[] b, int offset, int value)
		{
			b[offset] = (byte)(value >> 24);
			b[offset + 1] = (byte)(value >> 16);
			b[offset + 2] = (byte)(value >> 8);
			b[offset + 3] = (byte)value;
		}

		private static void WriteChunk(Stream s, string type, byte[] data)
		{
			byte[] length = new byte[4];
			PutInt(length, 0, data.Length);
			s.Write(length, 0, 4);
			byte[] typeAndData = new byte[4 + data.Length];
			for (int i = 0; i < 4; i++) typeAndData[i] = (byte)type[i];
			Array.Copy(data, 0, typeAndData, 4, data.Length);
			s.Write(typeAndData, 0, typeAndData.Length);
			byte[] crc = new byte[4];
			PutInt(crc, 0, (int)Crc(typeAndData));
			s.Write(crc, 0, 4);
		}

		private static uint Crc(byte[] data)
		{
			if (s_crcTable == null)
			{
				uint[] table = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					table[n] = c;
				}
				s_crcTable = table;
			}
			uint crc = 0xFFFFFFFFu;
			foreach (byte b in data) crc = s_crcTable[(crc ^ b) & 0xFF] ^ (crc >> 8);
			return crc ^ 0xFFFFFFFFu;
		}
	}

	public enum TextureFormat
	{
		Alpha8 = 1,
		ARGB4444 = 2,
		RGB24 = 3,
		RGBA32 = 4,
		ARGB32 = 5,
		RGB565 = 7
	}

	public enum FilterMode
	{
		Point = 0,
		Bilinear = 1,
		Trilinear = 2
	}

	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}
}
