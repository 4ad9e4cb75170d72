// Stand-in for Unity's assets: sprites, text assets, textures (with a real blank PNG encoder), audio clips and Resources.
using System;
using System.Buffers.Binary;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public float pixelsPerUnit { get; private set; } = 100;
		public Texture2D texture { get; private set; }
		public Bounds bounds => new Bounds(Vector3.zero, new Vector3(rect.width / pixelsPerUnit, rect.height / pixelsPerUnit, 0));

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100)
		{
			// The pivot argument is dropped, so bounds are always centred on zero; Unity keeps the
			// pivot and shifts the bounds centre by it.
			return new Sprite { texture = texture, rect = rect, pixelsPerUnit = pixelsPerUnit };
		}
	}

	public class TextAsset : Object
	{
		public string text { get; internal set; }
	}

	public enum TextureFormat { RGB24, ARGB32, RGBA32 }

	public class Texture : Object
	{
		public virtual int width { get; set; }
		public virtual int height { get; set; }
	}

	public class Texture2D : Texture
	{
		public Texture2D(int width, int height)
		{
			this.width = width;
			this.height = height;
		}

		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height)
		{
		}

		// Nothing is rendered here, so there are no pixels to read or upload.
		public void ReadPixels(Rect source, int destX, int destY)
		{
		}

		public void Apply()
		{
		}

		// A valid RGBA PNG of width x height, every pixel transparent.
		public byte[] EncodeToPNG()
		{
			// Unity encodes the texture's own pixels; here the output is blank whatever was drawn.
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			MemoryStream data = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
			{
				// Each row: filter byte 0, then 4 zero bytes a pixel.
				byte[] row = new byte[1 + width * 4];
				for (int y = 0; y < height; y++)
				{
					zlib.Write(row);
				}
			}
			WriteChunk(png, "IDAT", data.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		private static void WriteChunk(Stream stream, string type, byte[] data)
		{
			byte[] number = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(number, data.Length);
			stream.Write(number);
			byte[] typeAndData = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			stream.Write(typeAndData);
			BinaryPrimitives.WriteUInt32BigEndian(number, Crc32(typeAndData));
			stream.Write(number);
		}

		private static uint Crc32(byte[] bytes)
		{
			uint crc = 0xFFFFFFFF;
			foreach (byte b in bytes)
			{
				crc ^= b;
				for (int k = 0; k < 8; k++)
				{
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
				}
			}
			return ~crc;
		}
	}

	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
		}

		public static RenderTexture GetTemporary(int width, int height, int depthBuffer)
		{
			// Always a new texture, and ReleaseTemporary does nothing; Unity hands back pooled
			// textures and returns them to the pool on release.
			return new RenderTexture(width, height, depthBuffer);
		}

		public static void ReleaseTemporary(RenderTexture temp)
		{
		}
	}

	public class AudioClip : Object
	{
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			// Only the name is kept; Unity's clip also records the requested samples, channels and
			// frequency.
			return new AudioClip { name = name };
		}
	}

	// Reads the files under <output>/Resources: .json/.txt as TextAsset, .png as Sprite.
	public static class Resources
	{
		private static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();
		private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

		public static T Load<T>(string path) where T : Object
		{
			string file = Path.Combine(Root, path);
			foreach (string extension in new[] { ".png", ".json", ".txt" })
			{
				if (File.Exists(file + extension) && LoadFile(file + extension) is T asset)
				{
					return asset;
				}
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object
		{
			string folder = Path.Combine(Root, path);
			if (!Directory.Exists(folder))
			{
				return new T[0];
			}
			return Directory.GetFiles(folder, "*", SearchOption.AllDirectories)
				.OrderBy(Path.GetFileName, StringComparer.Ordinal)
				.Select(LoadFile).OfType<T>().ToArray();
		}

		private static Object LoadFile(string file)
		{
			if (cache.TryGetValue(file, out Object cached))
			{
				return cached;
			}
			Object asset = null;
			string extension = Path.GetExtension(file).ToLowerInvariant();
			if (extension == ".json" || extension == ".txt")
			{
				asset = new TextAsset { text = File.ReadAllText(file) };
			}
			else if (extension == ".png")
			{
				// Width and height sit at bytes 16 and 20 of the IHDR chunk.
				byte[] bytes = File.ReadAllBytes(file);
				int width = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(16));
				int height = BinaryPrimitives.ReadInt32BigEndian(bytes.AsSpan(20));
				asset = Sprite.Create(new Texture2D(width, height), new Rect(0, 0, width, height), new Vector2(0.5f, 0.5f));
			}
			if (asset != null)
			{
				asset.name = Path.GetFileNameWithoutExtension(file);
			}
			cache[file] = asset;
			return asset;
		}
	}
}
