// Stand-in for the Unity engine's built-in components and assets: physics 2D (no solver: Engine.cs
// moves bodies, the player sends the contacts), renderers, text, particles, animator, camera, audio,
// sprites and textures. No rendering and no sound: they keep the state the scripts set.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public bool isKinematic;
		public float gravityScale = 1f;
		public float mass = 1f;

		public void AddForce(Vector2 force) => velocity += force / mass * 0.02f;
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger;
	}

	public class CircleCollider2D : Collider2D
	{
	}

	public class BoxCollider2D : Collider2D
	{
	}

	public class Collision2D
	{
		public GameObject gameObject { get; }

		public Collision2D(GameObject other) { gameObject = other; }
	}

	public class SpriteRenderer : Component
	{
		public Color color = Color.white;
		public bool enabled = true;
		public Sprite sprite;
	}

	public class TextMesh : Component
	{
		public string text = "";
		public Color color = Color.white;
	}

	public class ParticleSystem : Component
	{
		public Color startColor = Color.white;
	}

	public class Animator : Behaviour
	{
	}

	public class Camera : Behaviour
	{
	}

	public class Sprite : Object
	{
	}

	public class AudioClip : Object
	{
	}

	public static class AudioListener
	{
		public static float volume = 1f;
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float volume = 1f;

		public void Play() { }
		public void PlayOneShot(AudioClip clip, float volumeScale) { }
		public void PlayDelayed(float delay) { }
	}

	public enum TextureFormat
	{
		RGBA32 = 4,
		RGB24 = 3,
	}

	public class Texture2D : Object
	{
		readonly byte[] pixels;

		public int width { get; }
		public int height { get; }

		public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true)
		{
			this.width = width;
			this.height = height;
			// The format argument is ignored: four bytes a pixel whatever is asked, and
			// EncodeToPNG always writes RGBA, where Unity's RGB24 texture holds three bytes a
			// pixel.
			pixels = new byte[width * height * 4];
		}

		/// <summary>There is no renderer: the pixels stay blank.</summary>
		public void ReadPixels(Rect source, int destX, int destY) { }

		public void Apply() { }

		/// <summary>A PNG (RGBA, 8 bits) of the texture's pixels.</summary>
		public byte[] EncodeToPNG()
		{
			MemoryStream png = new MemoryStream();
			png.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			byte[] header = new byte[13];
			WriteInt(header, 0, width);
			WriteInt(header, 4, height);
			header[8] = 8;
			header[9] = 6;
			WriteChunk(png, "IHDR", header);
			MemoryStream data = new MemoryStream();
			using (ZLibStream zlib = new ZLibStream(data, CompressionLevel.Optimal, true))
				for (int row = 0; row < height; row++)
				{
					zlib.WriteByte(0);
					zlib.Write(pixels, row * width * 4, width * 4);
				}
			WriteChunk(png, "IDAT", data.ToArray());
			WriteChunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void WriteInt(byte[] buffer, int at, int value)
		{
			buffer[at] = (byte)(value >> 24);
			buffer[at + 1] = (byte)(value >> 16);
			buffer[at + 2] = (byte)(value >> 8);
			buffer[at + 3] = (byte)value;
		}

		static void WriteChunk(Stream png, string type, byte[] data)
		{
			byte[] chunk = new byte[data.Length + 12];
			WriteInt(chunk, 0, data.Length);
			for (int i = 0; i < 4; i++)
				chunk[4 + i] = (byte)type[i];
			data.CopyTo(chunk, 8);
			uint crc = 0xFFFFFFFF;
			for (int i = 4; i < data.Length + 8; i++)
			{
				crc ^= chunk[i];
				for (int bit = 0; bit < 8; bit++)
					crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
			}
			WriteInt(chunk, data.Length + 8, (int)~crc);
			png.Write(chunk);
		}
	}
}
