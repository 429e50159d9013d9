// Stand-in for UnityEngine.Texture, Texture2D, RenderTexture, Sprite and GL (Unity engine assets).
// Nothing is drawn: textures keep their size and the pixels set on them, sprites their geometry.
using System;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
	public class Texture : Object
	{
		protected int mWidth, mHeight;
		public virtual int width { get { return mWidth; } set { mWidth = value; } }
		public virtual int height { get { return mHeight; } set { mHeight = value; } }
	}

	public class Texture2D : Texture
	{
		Color[] mPixels;      // null = all blank (clear)

		/// <summary>A blank 64x64 texture (the placeholder for missing art).</summary>
		internal Texture2D() : this(64, 64) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			mWidth = width; mHeight = height;
		}

		public override int width { get { return mWidth; } set { throw new NotSupportedException("Texture2D.width is read-only"); } }
		public override int height { get { return mHeight; } set { throw new NotSupportedException("Texture2D.height is read-only"); } }

		/// <summary>Reads a PNG's size from its IHDR; pixels are not decoded (they read blank).</summary>
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int w, h;
			if (!PngCodec.ReadSize(data, out w, out h)) return false;
			mWidth = w; mHeight = h; mPixels = null;
			return true;
		}

		Color[] Pixels => mPixels ?? (mPixels = new Color[Math.Max(0, mWidth * mHeight)]);

		public void SetPixel(int x, int y, Color c)
		{
			if (x < 0 || y < 0 || x >= mWidth || y >= mHeight) return;
			Pixels[y * mWidth + x] = c;
		}

		/// <summary>Copies from RenderTexture.active; nothing is rendered here, so the area reads blank (clear).</summary>
		public void ReadPixels(Rect source, int destX, int destY) => ReadPixels(source, destX, destY, true);
		public void ReadPixels(Rect source, int destX, int destY, bool recalculateMipMaps)
		{
			int w = (int)source.width, h = (int)source.height;
			if (mPixels == null) return; // already blank
			for (int j = 0; j < h; j++) for (int i = 0; i < w; i++) SetPixel(destX + i, destY + j, Color.clear);
		}
		public void Apply() { }

		/// <summary>A valid RGBA PNG of this texture's size and pixels.</summary>
		public byte[] EncodeToPNG()
		{
			byte[] rgba = new byte[mWidth * mHeight * 4];
			if (mPixels != null) {
				// PNG rows go top to bottom; texture rows bottom to top
				for (int y = 0; y < mHeight; y++)
					for (int x = 0; x < mWidth; x++) {
						Color32 c = mPixels[y * mWidth + x];
						int o = ((mHeight - 1 - y) * mWidth + x) * 4;
						rgba[o] = c.r; rgba[o + 1] = c.g; rgba[o + 2] = c.b; rgba[o + 3] = c.a;
					}
			}
			return PngCodec.Encode(mWidth, mHeight, rgba);
		}
	}

	/// <summary>Minimal PNG support: size from IHDR, and an encoder for 8-bit RGBA.</summary>
	static class PngCodec
	{
		static readonly byte[] Signature = { 137, 80, 78, 71, 13, 10, 26, 10 };
		static uint[] sCrcTable;

		public static bool ReadSize(byte[] d, out int w, out int h)
		{
			w = h = 0;
			if (d == null || d.Length < 24) return false;
			for (int i = 0; i < 8; i++) if (d[i] != Signature[i]) return false;
			if (d[12] != 'I' || d[13] != 'H' || d[14] != 'D' || d[15] != 'R') return false;
			w = d[16] << 24 | d[17] << 16 | d[18] << 8 | d[19];
			h = d[20] << 24 | d[21] << 16 | d[22] << 8 | d[23];
			return w > 0 && h > 0;
		}

		public static byte[] Encode(int w, int h, byte[] rgba)
		{
			MemoryStream png = new MemoryStream();
			png.Write(Signature, 0, 8);
			byte[] ihdr = new byte[13];
			Put32(ihdr, 0, (uint)w); Put32(ihdr, 4, (uint)h);
			ihdr[8] = 8; ihdr[9] = 6; // 8 bits, RGBA; compression, filter, interlace 0
			Chunk(png, "IHDR", ihdr);
			MemoryStream raw = new MemoryStream();
			using (ZLibStream z = new ZLibStream(raw, CompressionLevel.Fastest, true)) {
				for (int y = 0; y < h; y++) {
					z.WriteByte(0); // filter: none
					z.Write(rgba, y * w * 4, w * 4);
				}
			}
			Chunk(png, "IDAT", raw.ToArray());
			Chunk(png, "IEND", new byte[0]);
			return png.ToArray();
		}

		static void Put32(byte[] b, int o, uint v) { b[o] = (byte)(v >> 24); b[o + 1] = (byte)(v >> 16); b[o + 2] = (byte)(v >> 8); b[o + 3] = (byte)v; }

		static void Chunk(Stream s, string type, byte[] data)
		{
			byte[] head = new byte[8];
			Put32(head, 0, (uint)data.Length);
			for (int i = 0; i < 4; i++) head[4 + i] = (byte)type[i];
			s.Write(head, 0, 8);
			s.Write(data, 0, data.Length);
			uint crc = Crc(0xFFFFFFFFu, head, 4, 4);
			crc = Crc(crc, data, 0, data.Length) ^ 0xFFFFFFFFu;
			byte[] tail = new byte[4];
			Put32(tail, 0, crc);
			s.Write(tail, 0, 4);
		}

		static uint Crc(uint crc, byte[] b, int off, int len)
		{
			if (sCrcTable == null) {
				uint[] t = new uint[256];
				for (uint n = 0; n < 256; n++) {
					uint c = n;
					for (int k = 0; k < 8; k++) c = (c & 1) != 0 ? 0xEDB88320u ^ (c >> 1) : c >> 1;
					t[n] = c;
				}
				sCrcTable = t;
			}
			for (int i = off; i < off + len; i++) crc = sCrcTable[(crc ^ b[i]) & 0xFF] ^ (crc >> 8);
			return crc;
		}
	}

	public class RenderTexture : Texture
	{
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { mWidth = width; mHeight = height; }
		public void Release() { }
	}

	public sealed class Sprite : Object
	{
		Texture2D mTexture;
		Rect mRect;
		Vector2 mPivot;       // in pixels, from the rect's bottom-left
		float mPixelsPerUnit;

		/// <summary>A blank 64x64-pixel sprite at 100 pixels per unit (the placeholder for missing art).</summary>
		internal Sprite() { mRect = new Rect(0f, 0f, 64f, 64f); mPivot = new Vector2(32f, 32f); mPixelsPerUnit = 100f; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
		{
			if (texture == null) return null;
			if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
				throw new ArgumentException("Could not create sprite: the rect lies outside the texture.");
			Sprite s = new Sprite();
			s.mTexture = texture; s.mRect = rect; s.mPixelsPerUnit = pixelsPerUnit > 0 ? pixelsPerUnit : 100f;
			s.mPivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			return s;
		}

		public Texture2D texture {
			get {
				if (mTexture == null) { mTexture = new Texture2D((int)mRect.width, (int)mRect.height); mTexture.name = name; }
				return mTexture;
			}
		}
		/// <summary>Local bounds in units: the rect around the pivot.</summary>
		public Bounds bounds {
			get {
				Vector2 size = mRect.size / mPixelsPerUnit;
				Vector2 center = (mRect.size * 0.5f - mPivot) / mPixelsPerUnit;
				return new Bounds(new Vector3(center.x, center.y, 0f), new Vector3(size.x, size.y, 0.2f));
			}
		}
	}

	/// <summary>Immediate-mode drawing: nothing is drawn and nothing kept.</summary>
	public static class GL
	{
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor) { }
	}
}
