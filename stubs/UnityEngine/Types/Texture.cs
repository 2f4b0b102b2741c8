// Stand-in for the Unity engine (UnityEngine.dll): textures with a real pixel array (PNG in and out, 8-bit non-interlaced).
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public enum TextureFormat { Alpha8 = 1, ARGB4444 = 2, RGB24 = 3, RGBA32 = 4, ARGB32 = 5, RGB565 = 7, DXT1 = 10, DXT5 = 12, BGRA32 = 14 }

	public class Texture : Object
	{
		protected int m_Width, m_Height;
		public int width { get { return m_Width; } }
		public int height { get { return m_Height; } }
	}

	public class Texture2D : Texture
	{
		Color32[] m_Pixels;
		public TextureFormat format;
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat format, bool mipmap)
		{
			m_Width = width; m_Height = height; this.format = format;
			m_Pixels = new Color32[width * height];
		}

		public bool Resize(int w, int h) { m_Width = w; m_Height = h; m_Pixels = new Color32[w * h]; return true; }
		public Color GetPixel(int x, int y)
		{
			x = Math.Min(Math.Max(x, 0), m_Width - 1); y = Math.Min(Math.Max(y, 0), m_Height - 1);
			return m_Pixels.Length == 0 ? Color.clear : (Color)m_Pixels[y * m_Width + x];
		}
		public void SetPixel(int x, int y, Color c) { if (x >= 0 && y >= 0 && x < m_Width && y < m_Height) m_Pixels[y * m_Width + x] = c; }
		public Color[] GetPixels() { Color[] r = new Color[m_Pixels.Length]; for (int i = 0; i < r.Length; i++) r[i] = m_Pixels[i]; return r; }
		public void SetPixels(Color[] colors) { for (int i = 0; i < m_Pixels.Length && i < colors.Length; i++) m_Pixels[i] = colors[i]; }
		public Color32[] GetPixels32() { return (Color32[])m_Pixels.Clone(); }
		public void SetPixels32(Color32[] colors) { Array.Copy(colors, m_Pixels, Math.Min(colors.Length, m_Pixels.Length)); }
		/// <summary>
		/// This stub keeps pixels only in the managed array, so Apply and its overloads do nothing.
		/// Unity's Apply uploads the pixels to the GPU, and the makeNoLongerReadable flag would
		/// free the CPU copy.
		/// </summary>
		public void Apply() { }
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
		/// <summary>
		/// Compress leaves the pixels and format unchanged here. Unity converts the texture to a
		/// compressed GPU format such as DXT.
		/// </summary>
		public void Compress(bool highQuality) { }

		// Nothing is rendered, so the screen reads as opaque black.
		public void ReadPixels(Rect source, int destX, int destY) { ReadPixels(source, destX, destY, true); }
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			for (int y = 0; y < (int)source.height; y++)
				for (int x = 0; x < (int)source.width; x++)
					SetPixel(destX + x, destY + y, Color.black);
		}

		public byte[] EncodeToPNG()
		{
			var raw = new MemoryStream();
			for (int y = m_Height - 1; y >= 0; y--)  // PNG rows run top-down, Unity rows bottom-up
			{
				raw.WriteByte(0);
				for (int x = 0; x < m_Width; x++) { Color32 c = m_Pixels[y * m_Width + x]; raw.WriteByte(c.r); raw.WriteByte(c.g); raw.WriteByte(c.b); raw.WriteByte(c.a); }
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) raw.WriteTo(zs);
			var png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			byte[] ihdr = new byte[13];
			BE(ihdr, 0, m_Width); BE(ihdr, 4, m_Height);
			ihdr[8] = 8; ihdr[9] = 6;
			Chunk(png, "IHDR", ihdr);
			Chunk(png, "IDAT", z.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Decodes an 8-bit, non-interlaced PNG (grey, RGB, palette, grey+alpha, RGBA); false for anything else.
		public bool LoadImage(byte[] data)
		{
			// Unity's LoadImage also decodes JPG data, which this stub rejects by returning false.
			if (data == null || data.Length < 33 || data[0] != 137 || data[1] != 80) return false;
			int w = 0, h = 0, depth = 0, ctype = 0, interlace = 0;
			byte[] palette = null, trns = null;
			var idat = new MemoryStream();
			for (int p = 8; p + 8 <= data.Length;)
			{
				int len = (data[p] << 24) | (data[p + 1] << 16) | (data[p + 2] << 8) | data[p + 3];
				string type = System.Text.Encoding.ASCII.GetString(data, p + 4, 4);
				int d = p + 8;
				if (len < 0 || d + len > data.Length) return false;
				if (type == "IHDR") { w = (data[d] << 24) | (data[d + 1] << 16) | (data[d + 2] << 8) | data[d + 3]; h = (data[d + 4] << 24) | (data[d + 5] << 16) | (data[d + 6] << 8) | data[d + 7]; depth = data[d + 8]; ctype = data[d + 9]; interlace = data[d + 12]; }
				else if (type == "PLTE") { palette = new byte[len]; Array.Copy(data, d, palette, 0, len); }
				else if (type == "tRNS") { trns = new byte[len]; Array.Copy(data, d, trns, 0, len); }
				else if (type == "IDAT") idat.Write(data, d, len);
				else if (type == "IEND") break;
				p = d + len + 4;
			}
			int bpp = ctype == 0 ? 1 : ctype == 2 ? 3 : ctype == 3 ? 1 : ctype == 4 ? 2 : ctype == 6 ? 4 : 0;
			if (w <= 0 || h <= 0 || depth != 8 || interlace != 0 || bpp == 0 || (ctype == 3 && palette == null)) return false;
			int stride = w * bpp;
			byte[] img = new byte[stride * h];
			try
			{
				idat.Position = 0;
				using (var zs = new ZLibStream(idat, CompressionMode.Decompress))
				{
					byte[] prev = new byte[stride], cur = new byte[stride];
					for (int y = 0; y < h; y++)
					{
						int f = zs.ReadByte();
						zs.ReadExactly(cur, 0, stride);
						for (int i = 0; i < stride; i++)
						{
							int a = i >= bpp ? cur[i - bpp] : 0, b = prev[i], c = i >= bpp ? prev[i - bpp] : 0;
							int add = f == 1 ? a : f == 2 ? b : f == 3 ? (a + b) / 2 : f == 4 ? Paeth(a, b, c) : 0;
							cur[i] = (byte)(cur[i] + add);
						}
						Array.Copy(cur, 0, img, y * stride, stride);
						byte[] t = prev; prev = cur; cur = t;
					}
				}
			}
			catch (Exception) { return false; }
			m_Width = w; m_Height = h;
			m_Pixels = new Color32[w * h];
			for (int y = 0; y < h; y++)
				for (int x = 0; x < w; x++)
				{
					int s = y * stride + x * bpp;
					Color32 c;
					switch (ctype)
					{
						case 0: c = new Color32(img[s], img[s], img[s], 255); break;
						case 2: c = new Color32(img[s], img[s + 1], img[s + 2], 255); break;
						case 3: int k = img[s]; c = new Color32(palette[k * 3], palette[k * 3 + 1], palette[k * 3 + 2], trns != null && k < trns.Length ? trns[k] : (byte)255); break;
						case 4: c = new Color32(img[s], img[s], img[s], img[s + 1]); break;
						default: c = new Color32(img[s], img[s + 1], img[s + 2], img[s + 3]); break;
					}
					m_Pixels[(h - 1 - y) * w + x] = c;
				}
			return true;
		}

		static int Paeth(int a, int b, int c)
		{
			int p = a + b - c, pa = Math.Abs(p - a), pb = Math.Abs(p - b), pc = Math.Abs(p - c);
			return pa <= pb && pa <= pc ? a : pb <= pc ? b : c;
		}
		static void BE(byte[] b, int o, int v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }
		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			BE(head, 0, data.Length);
			System.Text.Encoding.ASCII.GetBytes(type, 0, 4, head, 4);
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < 8; i++) crc = Crc(crc, head[i]);
			foreach (byte b in data) crc = Crc(crc, b);
			crc ^= 0xFFFFFFFF;
			byte[] t = new byte[4];
			BE(t, 0, (int)crc);
			s.Write(t, 0, 4);
		}
		static uint Crc(uint crc, byte b)
		{
			crc ^= b;
			for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
			return crc;
		}
	}
}
