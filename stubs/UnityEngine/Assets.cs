// Stand-in for Unity assets and simple components: Resources, TextAsset, Texture2D (RGBA32, real PNG encoding), Sprite, Material, audio, Animator, Camera, Canvas.
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		// A TextAsset from <assembly folder>/Resources/<path>.<any extension>, or null.
		public static Object Load(string path)
		{
			string dir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path) ?? "");
			string f = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").OrderBy(x => x).FirstOrDefault() : null;
			// Any file whose name matches is returned as a TextAsset, the first in name order when
			// several extensions match. Unity's Load returns the asset's own type, such as a
			// texture or prefab, rather than raw bytes.
			return f == null ? null : new TextAsset(File.ReadAllBytes(f)) { m_Name = Path.GetFileName(path) };
		}

		public static T Load<T>(string path) where T : Object { return Load(path) as T; }
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
	}

	public class TextAsset : Object
	{
		readonly byte[] m_Bytes;
		internal TextAsset(byte[] b) { m_Bytes = b; }
		public string text { get { return Encoding.UTF8.GetString(m_Bytes).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return m_Bytes; } }
	}

	public enum FilterMode { Point, Bilinear, Trilinear }
	public enum TextureFormat { RGBA32 = 4 }

	public class Texture : Object
	{
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public int width { get; protected set; }
		public int height { get; protected set; }
	}

	// RGBA32 pixels, bottom row first.
	public class Texture2D : Texture
	{
		readonly byte[] m_Px;

		/// <summary>
		/// textureFormat and mipChain are ignored here, so storage is always four bytes per pixel
		/// with no mip levels. Unity honours both.
		/// </summary>
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			this.width = width;
			this.height = height;
			m_Px = new byte[width * height * 4];
		}

		public void LoadRawTextureData(byte[] data)
		{
			if (data.Length < m_Px.Length) throw new ArgumentException("LoadRawTextureData: not enough data provided (will result in overread).");
			Buffer.BlockCopy(data, 0, m_Px, 0, m_Px.Length);
		}

		public void Apply() { }

		int Index(int x, int y) { return (Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)) * 4; }

		public Color GetPixel(int x, int y)
		{
			int i = Index(x, y);
			return new Color(m_Px[i] / 255f, m_Px[i + 1] / 255f, m_Px[i + 2] / 255f, m_Px[i + 3] / 255f);
		}

		public void SetPixel(int x, int y, Color color)
		{
			if (x < 0 || y < 0 || x >= width || y >= height) return;
			int i = Index(x, y);
			Color32 c = color;
			m_Px[i] = c.r; m_Px[i + 1] = c.g; m_Px[i + 2] = c.b; m_Px[i + 3] = c.a;
		}

		// 8-bit RGBA PNG, top row first, zlib-compressed IDAT.
		public byte[] EncodeToPNG()
		{
			int w = width, h = height, s = w * 4 + 1;
			var raw = new byte[s * h];
			for (int y = 0; y < h; y++) Buffer.BlockCopy(m_Px, (h - 1 - y) * w * 4, raw, y * s + 1, w * 4);
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Fastest, true)) zs.Write(raw, 0, raw.Length);
			var o = new MemoryStream();
			o.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 }, 0, 8);
			var hdr = new byte[13];
			BE(hdr, 0, w); BE(hdr, 4, h);
			hdr[8] = 8; hdr[9] = 6;
			Chunk(o, "IHDR", hdr);
			Chunk(o, "IDAT", z.ToArray());
			Chunk(o, "IEND", new byte[0]);
			return o.ToArray();
		}

		static void BE(byte[] b, int i, int v) { b[i] = (byte)(v >> 24); b[i + 1] = (byte)(v >> 16); b[i + 2] = (byte)(v >> 8); b[i + 3] = (byte)v; }

		static uint[] crc;

		static void Chunk(Stream o, string type, byte[] d)
		{
			if (crc == null)
			{
				crc = new uint[256];
				for (uint n = 0; n < 256; n++)
				{
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320 ^ (c >> 1) : c >> 1;
					crc[n] = c;
				}
			}
			var b = new byte[d.Length + 12];
			BE(b, 0, d.Length);
			Encoding.ASCII.GetBytes(type, 0, 4, b, 4);
			Buffer.BlockCopy(d, 0, b, 8, d.Length);
			uint r = 0xFFFFFFFF;
			for (int i = 4; i < d.Length + 8; i++) r = crc[(r ^ b[i]) & 0xFF] ^ (r >> 8);
			BE(b, d.Length + 8, (int)~r);
			o.Write(b, 0, b.Length);
		}
	}

	public class Sprite : Object
	{
		public Rect rect { get; private set; }
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) { return new Sprite { rect = rect }; }
	}

	public class Material : Object { public Material(Shader shader) { } }

	/// <summary>
	/// Any name yields a shader in this stub, while Unity's Shader.Find returns null for a name it
	/// doesn't know.
	/// </summary>
	public class Shader : Object { public static Shader Find(string name) { return new Shader { m_Name = name }; } }

	public class AudioClip : Object
	{
		public float length { get; private set; }
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return new AudioClip { m_Name = name, length = (float)lengthSamples / frequency }; }
	}

	// Plays for the clip's length in unscaled time.
	public class AudioSource : Behaviour
	{
		double m_Start = double.NaN;
		public AudioClip clip { get; set; }
		public float volume { get; set; } = 1f;
		public bool isPlaying { get { return clip != null && Time.m_Real - m_Start < clip.length; } }
		public void Play() { m_Start = Time.m_Real; }
		public void Stop() { m_Start = double.NaN; }
	}

	public class Animator : Behaviour
	{
		// Host side: the last state played.
		public string State { get; private set; }
		public void Play(string stateName) { State = stateName; }
		public void StopPlayback() { }
	}

	public class Camera : Behaviour { }
	public class Canvas : Behaviour { }
}

namespace UnityEngine.Audio
{
	public class AudioMixerSnapshot : Object
	{
		// Host side: the snapshot last transitioned to.
		public static AudioMixerSnapshot Current { get; internal set; }
		/// <summary>
		/// The switch is instant and timeToReach goes unused, whereas Unity blends toward the
		/// snapshot over that many seconds.
		/// </summary>
		public void TransitionTo(float timeToReach) { Current = this; }
	}
}
