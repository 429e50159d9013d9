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
		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;
		public int anisoLevel { get; set; } = 1;
		public Vector2 texelSize => new Vector2(mWidth > 0 ? 1f / mWidth : 0f, mHeight > 0 ? 1f / mHeight : 0f);
	}

	public class Texture2D : Texture
	{
		Color[] mPixels;      // null = all blank (clear)
		byte[] mImageBytes;   // the encoded image last given to LoadImage

		/// <summary>A blank 64x64 texture (the placeholder for missing art).</summary>
		internal Texture2D() : this(64, 64) { }
		public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }
		public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
		{
			mWidth = width; mHeight = height; format = textureFormat;
		}

		public TextureFormat format { get; private set; }
		public override int width { get { return mWidth; } set { throw new NotSupportedException("Texture2D.width is read-only"); } }
		public override int height { get { return mHeight; } set { throw new NotSupportedException("Texture2D.height is read-only"); } }

		/// <summary>Reads a PNG's size from its IHDR and keeps the bytes; pixels are not decoded (they read blank).</summary>
		public bool LoadImage(byte[] data) => LoadImage(data, false);
		public bool LoadImage(byte[] data, bool markNonReadable)
		{
			int w, h;
			if (!PngCodec.ReadSize(data, out w, out h)) return false;
			mWidth = w; mHeight = h; mPixels = null; mImageBytes = (byte[])data.Clone();
			format = TextureFormat.RGBA32;
			return true;
		}
		public bool LoadRawTextureData(byte[] data) => data != null;

		public void Resize(int width, int height) { Reinitialize(width, height); }
		public bool Reinitialize(int width, int height) { mWidth = width; mHeight = height; mPixels = null; mImageBytes = null; return true; }

		Color[] Pixels => mPixels ?? (mPixels = new Color[Math.Max(0, mWidth * mHeight)]);

		public Color GetPixel(int x, int y)
		{
			if (mPixels == null || mWidth <= 0 || mHeight <= 0) return Color.clear;
			x = Mathf.Clamp(x, 0, mWidth - 1); y = Mathf.Clamp(y, 0, mHeight - 1);
			return mPixels[y * mWidth + x];
		}
		public void SetPixel(int x, int y, Color c)
		{
			if (x < 0 || y < 0 || x >= mWidth || y >= mHeight) return;
			Pixels[y * mWidth + x] = c;
		}
		public Color[] GetPixels() => (Color[])Pixels.Clone();
		public Color[] GetPixels(int x, int y, int bw, int bh)
		{
			Color[] r = new Color[bw * bh];
			for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) r[j * bw + i] = GetPixel(x + i, y + j);
			return r;
		}
		public void SetPixels(Color[] colors)
		{
			if (colors == null || colors.Length != mWidth * mHeight) throw new ArgumentException("Array size must be at least width*height");
			mPixels = (Color[])colors.Clone();
		}
		public void SetPixels(int x, int y, int bw, int bh, Color[] colors)
		{
			for (int j = 0; j < bh; j++) for (int i = 0; i < bw; i++) SetPixel(x + i, y + j, colors[j * bw + i]);
		}
		public Color32[] GetPixels32()
		{
			Color[] p = Pixels; Color32[] r = new Color32[p.Length];
			for (int i = 0; i < p.Length; i++) r[i] = p[i];
			return r;
		}
		public void SetPixels32(Color32[] colors)
		{
			Color[] p = new Color[colors.Length];
			for (int i = 0; i < p.Length; i++) p[i] = colors[i];
			SetPixels(p);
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
		public void Apply(bool updateMipmaps) { }
		public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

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
		bool mCreated;
		public static RenderTexture active { get; set; }
		public RenderTexture(int width, int height, int depth) { mWidth = width; mHeight = height; this.depth = depth; }
		public RenderTexture(int width, int height, int depth, RenderTextureFormat format) : this(width, height, depth) { this.format = format; }
		public int depth { get; set; }
		public RenderTextureFormat format { get; set; }
		public bool Create() { mCreated = true; return true; }
		public bool IsCreated() => mCreated;
		public void Release() { mCreated = false; }
		public void DiscardContents() { }
	}
	public enum RenderTextureFormat { ARGB32 = 0, Depth = 1, ARGBHalf = 2, Default = 7 }

	public sealed class Sprite : Object
	{
		Texture2D mTexture;
		Rect mRect;
		Vector2 mPivot;       // in pixels, from the rect's bottom-left
		float mPixelsPerUnit;

		/// <summary>A blank 64x64-pixel sprite at 100 pixels per unit (the placeholder for missing art).</summary>
		internal Sprite() { mRect = new Rect(0f, 0f, 64f, 64f); mPivot = new Vector2(32f, 32f); mPixelsPerUnit = 100f; }

		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => Create(texture, rect, pivot, 100f);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit)
			=> Create(texture, rect, pivot, pixelsPerUnit, 0u, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude)
			=> Create(texture, rect, pivot, pixelsPerUnit, extrude, SpriteMeshType.Tight, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType)
			=> Create(texture, rect, pivot, pixelsPerUnit, extrude, meshType, Vector4.zero);
		public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit, uint extrude, SpriteMeshType meshType, Vector4 border)
		{
			if (texture == null) return null;
			if (rect.xMin < 0 || rect.yMin < 0 || rect.xMax > texture.width || rect.yMax > texture.height)
				throw new ArgumentException("Could not create sprite: the rect lies outside the texture.");
			Sprite s = new Sprite();
			s.mTexture = texture; s.mRect = rect; s.mPixelsPerUnit = pixelsPerUnit > 0 ? pixelsPerUnit : 100f;
			s.mPivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height);
			s.border = border;
			return s;
		}

		public Texture2D texture {
			get {
				if (mTexture == null) { mTexture = new Texture2D((int)mRect.width, (int)mRect.height); mTexture.name = name; }
				return mTexture;
			}
		}
		public Rect rect => mRect;
		public Rect textureRect => mRect;
		public Vector2 textureRectOffset => Vector2.zero;
		public Vector2 pivot => mPivot;
		public float pixelsPerUnit => mPixelsPerUnit;
		public Vector4 border { get; private set; }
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
		public static void Clear(bool clearDepth, bool clearColor, Color backgroundColor, float depth) { }
		public static void PushMatrix() { }
		public static void PopMatrix() { }
		public static void Flush() { }
	}
}
