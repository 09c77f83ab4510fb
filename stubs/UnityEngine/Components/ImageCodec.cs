// Reads PNG/JPEG sizes and writes a texture's pixels as a minimal PNG (zlib) or a baseline JPEG, for the Texture2D stand-in.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	internal static class ImageCodec
	{
		static int BE(byte[] d, int i) { return d[i] << 24 | d[i + 1] << 16 | d[i + 2] << 8 | d[i + 3]; }
		static void BE(byte[] d, int i, int v) { d[i] = (byte)(v >> 24); d[i + 1] = (byte)(v >> 16); d[i + 2] = (byte)(v >> 8); d[i + 3] = (byte)v; }
		static int Byte(float v) { return Math.Clamp((int)Math.Round(v * 255f), 0, 255); }

		public static bool ReadSize(byte[] d, out int w, out int h, out bool png)
		{
			w = h = 0;
			png = false;
			if (d == null || d.Length < 24) return false;
			if (d[0] == 137 && d[1] == 'P' && d[2] == 'N' && d[3] == 'G')
			{
				png = true;
				w = BE(d, 16);
				h = BE(d, 20);
				return true;
			}
			if (d[0] != 0xFF || d[1] != 0xD8) return false;
			for (int i = 2; i + 9 < d.Length;)
			{
				if (d[i] != 0xFF) return false;
				int m = d[i + 1];
				if (m == 0xFF) { i++; continue; }
				if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
				{
					h = d[i + 5] << 8 | d[i + 6];
					w = d[i + 7] << 8 | d[i + 8];
					return true;
				}
				i += 2 + (d[i + 2] << 8 | d[i + 3]);
			}
			return false;
		}

		// RGBA, 8 bits a channel, no filtering; texture row 0 is the bottom, PNG row 0 the top.
		public static byte[] Png(int w, int h, Color[] px)
		{
			var raw = new byte[h * (1 + 4 * w)];
			for (int r = 0, i = 0; r < h; r++)
			{
				i++;
				for (int x = 0; x < w; x++)
				{
					Color c = px[(h - 1 - r) * w + x];
					raw[i++] = (byte)Byte(c.r); raw[i++] = (byte)Byte(c.g); raw[i++] = (byte)Byte(c.b); raw[i++] = (byte)Byte(c.a);
				}
			}
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw, 0, raw.Length);
			var hdr = new byte[13];
			BE(hdr, 0, w);
			BE(hdr, 4, h);
			hdr[8] = 8;
			hdr[9] = 6;
			var o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			Chunk(o, "IHDR", hdr);
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static void Chunk(Stream o, string type, byte[] data)
		{
			var b = new byte[data.Length + 12];
			BE(b, 0, data.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			data.CopyTo(b, 8);
			uint c = 0xFFFFFFFF;
			for (int i = 4; i < b.Length - 4; i++)
			{
				c ^= b[i];
				for (int k = 0; k < 8; k++) c = (c >> 1) ^ (0xEDB88320 & (0u - (c & 1)));
			}
			BE(b, b.Length - 4, (int)~c);
			o.Write(b, 0, b.Length);
		}

		// Baseline JPEG, YCbCr without subsampling, one flat quantisation table, and Huffman tables in which every
		// DC category has a 4-bit code and every AC symbol an 8-bit code (its index in the table).
		public static byte[] Jpeg(int w, int h, Color[] px, int quality)
		{
			int q = (100 - Math.Clamp(quality, 1, 100)) / 3 + 1;
			var o = new MemoryStream();
			void Seg(int marker, byte[] d)
			{
				o.Write(new byte[] { 0xFF, (byte)marker, (byte)((d.Length + 2) >> 8), (byte)(d.Length + 2) }, 0, 4);
				o.Write(d, 0, d.Length);
			}
			o.Write(new byte[] { 0xFF, 0xD8 }, 0, 2);
			var dqt = new byte[65];
			for (int i = 1; i < 65; i++) dqt[i] = (byte)q;
			Seg(0xDB, dqt);
			Seg(0xC0, new byte[] { 8, (byte)(h >> 8), (byte)h, (byte)(w >> 8), (byte)w, 3, 1, 0x11, 0, 2, 0x11, 0, 3, 0x11, 0 });
			var dht = new byte[1 + 16 + 12 + 1 + 16 + 162];
			dht[4] = 12;
			for (int i = 0; i < 12; i++) dht[17 + i] = (byte)i;
			dht[29] = 0x10;
			dht[30 + 7] = 162;
			dht[47] = 0xF0;
			for (int r = 0, i = 48; r < 16; r++)
				for (int s = 1; s <= 10; s++) dht[i++] = (byte)(r << 4 | s);
			Seg(0xC4, dht);
			Seg(0xDA, new byte[] { 3, 1, 0, 2, 0, 3, 0, 0, 63, 0 });

			int acc = 0, nbits = 0;
			void Put(int bits, int n)
			{
				for (int i = n - 1; i >= 0; i--)
				{
					acc = acc << 1 | (bits >> i & 1);
					if (++nbits < 8) continue;
					o.WriteByte((byte)acc);
					if (acc == 0xFF) o.WriteByte(0);
					acc = nbits = 0;
				}
			}
			int Cat(int v) { v = Math.Abs(v); int n = 0; while (v > 0) { n++; v >>= 1; } return n; }
			void Val(int v, int n) { Put(v < 0 ? v + (1 << n) - 1 : v, n); }

			var m = new double[8, 8];
			for (int u = 0; u < 8; u++)
				for (int x = 0; x < 8; x++) m[u, x] = (u == 0 ? Math.Sqrt(0.125) : 0.5) * Math.Cos((2 * x + 1) * u * Math.PI / 16);
			var zz = new int[64];
			for (int s = 0, k = 0; s < 15; s++)
				for (int i = 0; i < 8; i++)
				{
					int r = s % 2 == 0 ? Math.Min(s, 7) - i : Math.Max(0, s - 7) + i, c = s - r;
					if (r >= 0 && r < 8 && c >= 0 && c < 8) zz[k++] = r * 8 + c;
				}

			var pred = new int[3];
			var f = new double[3, 64];
			var t = new double[64];
			var coef = new int[64];
			for (int by = 0; by < h; by += 8)
				for (int bx = 0; bx < w; bx += 8)
				{
					for (int y = 0; y < 8; y++)
						for (int x = 0; x < 8; x++)
						{
							Color c = px[(h - 1 - Math.Min(by + y, h - 1)) * w + Math.Min(bx + x, w - 1)];
							double R = Byte(c.r), G = Byte(c.g), B = Byte(c.b);
							f[0, y * 8 + x] = 0.299 * R + 0.587 * G + 0.114 * B - 128;
							f[1, y * 8 + x] = -0.168736 * R - 0.331264 * G + 0.5 * B;
							f[2, y * 8 + x] = 0.5 * R - 0.418688 * G - 0.081312 * B;
						}
					for (int ch = 0; ch < 3; ch++)
					{
						for (int u = 0; u < 8; u++)
							for (int x = 0; x < 8; x++)
							{
								double sum = 0;
								for (int y = 0; y < 8; y++) sum += m[u, y] * f[ch, y * 8 + x];
								t[u * 8 + x] = sum;
							}
						for (int u = 0; u < 8; u++)
							for (int v = 0; v < 8; v++)
							{
								double sum = 0;
								for (int x = 0; x < 8; x++) sum += m[v, x] * t[u * 8 + x];
								coef[u * 8 + v] = Math.Clamp((int)Math.Round(sum / q), -1023, 1023);
							}
						int d = coef[0] - pred[ch], n = Cat(d), run = 0;
						pred[ch] = coef[0];
						Put(n, 4);
						Val(d, n);
						for (int i = 1; i < 64; i++)
						{
							int a = coef[zz[i]];
							if (a == 0) { run++; continue; }
							for (; run > 15; run -= 16) Put(1, 8);
							int s = Cat(a);
							Put(2 + run * 10 + s - 1, 8);
							Val(a, s);
							run = 0;
						}
						if (run > 0) Put(0, 8);
					}
				}
			int pad = (8 - nbits) % 8;
			Put((1 << pad) - 1, pad);
			o.Write(new byte[] { 0xFF, 0xD9 }, 0, 2);
			return o.ToArray();
		}
	}
}
