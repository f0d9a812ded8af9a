// Stand-in for UnityEngine (the Unity engine is not here): Texture and Texture2D, a plain renderer stand-in.
// Nothing is drawn, so reading the screen (ReadPixels) leaves a texture blank: it keeps its size, and
// EncodeToPNG writes a real, blank PNG of that size. LoadImage reads the size of a PNG or JPEG.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int m_width;
		protected int m_height;
	}

	public class Texture2D : Texture
	{
		private byte[] m_encoded;

		public Texture2D(int width, int height)
		{
			m_width = Math.Max(0, width);
			m_height = Math.Max(0, height);
		}

		// Takes the size of a PNG (IHDR) or JPEG (SOFn); the pixels are not decoded.
		public bool LoadImage(byte[] data)
		{
			int w, h;
			if (data == null || !ReadImageSize(data, out w, out h)) return false;
			m_width = w;
			m_height = h;
			m_encoded = (byte[])data.Clone();
			return true;
		}

		// The screen is never drawn, so the pixels read stay blank.
		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }

		// A loaded PNG is given back as it came; otherwise a blank 8-bit RGBA image of the texture's size.
		public byte[] EncodeToPNG()
		{
			if (m_encoded != null && m_encoded.Length > 8 && m_encoded[0] == 0x89 && m_encoded[1] == (byte)'P') return (byte[])m_encoded.Clone();
			return Png.Encode(m_width, m_height);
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

	// A minimal PNG writer: blank 8-bit RGBA rows, no filtering, zlib-compressed.
	internal static class Png
	{
		private static uint[] s_crcTable;

		internal static byte[] Encode(int width, int height)
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A }, 0, 8);

			byte[] header = new byte[13];
			PutInt(header, 0, width);
			PutInt(header, 4, height);
			header[8] = 8;   // bit depth
			header[9] = 6;   // colour type RGBA
			WriteChunk(png, "IHDR", header);

			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Optimal, true))
			{
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++)
				{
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
}
