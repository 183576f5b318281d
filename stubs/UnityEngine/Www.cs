// Stand-in for Unity's WWW and textures (Unity cannot be had here). A file:// URL reads the file; an
// http(s) URL goes to the network stand-in that the host sets, and fails without one, as offline.
// Textures have a size and blank pixels; EncodeToPNG writes a real PNG of them.
using System;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace UnityEngine
{
	public enum TextureFormat
	{
		RGB24 = 3
	}

	public class Texture : Object
	{
		public int width;
		public int height;
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active;

		/// <summary>
		/// The depth argument is ignored in this stub; Unity's RenderTexture uses it for the depth
		/// buffer.
		/// </summary>
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat format, bool mipmap) : this(width, height)
		{
		}

		// Reads the active render target, which is always blank
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
		}

		public void Apply()
		{
		}

		/// <summary>
		/// Always encodes black pixels, since the data is all zeros, unlike Unity, which encodes
		/// the texture's pixels.
		/// </summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			MemoryStream header = new MemoryStream();
			WriteInt(header, width);
			WriteInt(header, height);
			header.Write(new byte[] { 8, 2, 0, 0, 0 }, 0, 5);
			Chunk(png, "IHDR", header.ToArray());
			byte[] raw = new byte[(width * 3 + 1) * height];
			MemoryStream data = new MemoryStream();
			data.WriteByte(0x78);
			data.WriteByte(0x9C);
			using (DeflateStream deflate = new DeflateStream(data, CompressionMode.Compress, true))
			{
				deflate.Write(raw, 0, raw.Length);
			}
			uint a = 1, b = 0;
			foreach (byte x in raw)
			{
				a = (a + x) % 65521;
				b = (b + a) % 65521;
			}
			WriteInt(data, (int)((b << 16) | a));
			Chunk(png, "IDAT", data.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		// Data that is not a PNG (none at all after a failed download) gives Unity's small placeholder image
		internal static Texture2D FromPNG(byte[] bytes)
		{
			if (bytes == null || bytes.Length < 24 || bytes[1] != 'P' || bytes[2] != 'N' || bytes[3] != 'G')
			{
				return new Texture2D(8, 8);
			}
			return new Texture2D(ReadInt(bytes, 16), ReadInt(bytes, 20));
		}

		private static int ReadInt(byte[] bytes, int at)
		{
			return (bytes[at] << 24) | (bytes[at + 1] << 16) | (bytes[at + 2] << 8) | bytes[at + 3];
		}

		private static void WriteInt(Stream s, int value)
		{
			s.Write(new byte[] { (byte)(value >> 24), (byte)(value >> 16), (byte)(value >> 8), (byte)value }, 0, 4);
		}

		private static void Chunk(Stream png, string type, byte[] data)
		{
			byte[] typeBytes = Encoding.ASCII.GetBytes(type);
			WriteInt(png, data.Length);
			png.Write(typeBytes, 0, 4);
			png.Write(data, 0, data.Length);
			uint crc = 0xFFFFFFFF;
			foreach (byte[] part in new byte[][] { typeBytes, data })
			{
				foreach (byte x in part)
				{
					crc ^= x;
					for (int k = 0; k < 8; k++)
					{
						crc = (crc & 1) != 0 ? 0xEDB88320 ^ (crc >> 1) : crc >> 1;
					}
				}
			}
			WriteInt(png, (int)~crc);
		}
	}

	public class WWW
	{
		private readonly string requested;
		private byte[] data;
		private string failure;
		private bool done;

		public WWW(string url)
		{
			requested = url;
			if (url.StartsWith("file://"))
			{
				try
				{
					data = File.ReadAllBytes(new Uri(url).LocalPath);
				}
				catch (Exception e)
				{
					failure = e.Message;
				}
				done = true;
			}
			else
			{
				Poll();
			}
		}

		private void Poll()
		{
			if (Host.network == null)
			{
				failure = "Could not resolve host";
				done = true;
				return;
			}
			try
			{
				data = Host.network(requested);
				done = data != null;
			}
			catch (Exception e)
			{
				failure = e.Message;
				done = true;
			}
		}

		public string url
		{
			get { return requested; }
		}

		public bool isDone
		{
			get
			{
				if (!done)
				{
					Poll();
				}
				return done;
			}
		}

		public string error
		{
			get { return failure; }
		}

		public byte[] bytes
		{
			get { return data; }
		}

		public string text
		{
			get { return data == null ? null : Encoding.UTF8.GetString(data); }
		}

		public Texture2D texture
		{
			get { return Texture2D.FromPNG(data); }
		}

		public static string EscapeURL(string s)
		{
			return Uri.EscapeDataString(s).Replace("%20", "+");
		}
	}
}
