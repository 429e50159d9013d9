// Stand-in for UnityEngine.Material, Font, Mesh, AudioClip and TextAsset (Unity engine assets).
// Nothing is drawn or heard: each keeps the values given to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public class Material : Object
	{
		readonly Dictionary<string, object> mProps = new Dictionary<string, object>();
		internal Material() { }

		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

		T Get<T>(string n, T def) { object v; return mProps.TryGetValue(n, out v) && v is T t ? t : def; }
		public void SetTexture(string n, Texture v) { mProps[n] = v; }
		public Texture GetTexture(string n) => Get<Texture>(n, null);
	}

	public sealed class Font : Object
	{
		Material mMaterial;
		public Font() { }
		public Font(string name) { this.name = name; }

		public int fontSize { get; private set; }
		/// <summary>The font's atlas material (its texture is the glyph atlas, blank here).</summary>
		public Material material {
			get {
				if (mMaterial == null) {
					mMaterial = new Material();
					mMaterial.name = "Font Material";
					Texture2D atlas = new Texture2D(256, 256, TextureFormat.Alpha8, false);
					atlas.name = "Font Texture";
					mMaterial.mainTexture = atlas;
				}
				return mMaterial;
			}
			set { mMaterial = value; }
		}

		public static Font CreateDynamicFontFromOSFont(string fontname, int size)
		{
			Font f = new Font(fontname);
			f.fontSize = size;
			return f;
		}

		static string[] sOSFonts;
		/// <summary>Names of the font files in this machine's usual font folders, sorted.</summary>
		public static string[] GetOSInstalledFontNames()
		{
			if (sOSFonts == null) {
				SortedSet<string> names = new SortedSet<string>(StringComparer.OrdinalIgnoreCase);
				string home = Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
				string[] dirs = { "/usr/share/fonts", "/usr/local/share/fonts", Path.Combine(home ?? "", ".fonts"),
					Path.Combine(home ?? "", ".local/share/fonts"), "/System/Library/Fonts", "/Library/Fonts",
					Environment.GetFolderPath(Environment.SpecialFolder.Fonts) };
				foreach (string d in dirs) {
					try {
						if (string.IsNullOrEmpty(d) || !Directory.Exists(d)) continue;
						foreach (string f in Directory.EnumerateFiles(d, "*.*", SearchOption.AllDirectories)) {
							string ext = Path.GetExtension(f).ToLowerInvariant();
							if (ext == ".ttf" || ext == ".otf" || ext == ".ttc") names.Add(Path.GetFileNameWithoutExtension(f));
						}
					} catch (Exception) { }
				}
				sOSFonts = new string[names.Count];
				names.CopyTo(sOSFonts);
			}
			return (string[])sOSFonts.Clone();
		}
	}

	public sealed class Mesh : Object
	{
		Vector3[] mVertices = new Vector3[0];
		Vector2[] mUV = new Vector2[0];
		internal MeshFilter mInstanceOwner;   // the MeshFilter whose .mesh made this copy

		/// <summary>A 1x1 quad centred on the origin (vertices, uv): the stand-in's mesh,
		/// so code that reads a mesh it did not build (placeholder art) finds a usable one.</summary>
		public Mesh()
		{
			mVertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
			mUV = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
			RecalculateBounds();
		}
		internal Mesh(Mesh src)
		{
			name = src.name + " Instance";
			mVertices = (Vector3[])src.mVertices.Clone(); mUV = (Vector2[])src.mUV.Clone();
			bounds = src.bounds;
		}

		// Getters hand out copies, as Unity does.
		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Vector2[] uv { get { return (Vector2[])mUV.Clone(); } set { mUV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		public Bounds bounds { get; set; }

		public void RecalculateBounds()
		{
			if (mVertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 lo = mVertices[0], hi = mVertices[0];
			foreach (Vector3 v in mVertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
			Bounds b = new Bounds(); b.SetMinMax(lo, hi); bounds = b;
		}
	}

	public sealed class AudioClip : Object
	{
		/// <summary>A blank clip one second long (the placeholder for missing sound).</summary>
		internal AudioClip() { samples = 44100; frequency = 44100; }

		public int samples { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
	}

	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		readonly string mText;
		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text) { mText = text ?? string.Empty; mBytes = Encoding.UTF8.GetBytes(mText); }
		internal TextAsset(byte[] bytes) { mBytes = bytes ?? new byte[0]; mText = DecodeText(mBytes); }

		public string text => mText;
		public override string ToString() => mText;

		static string DecodeText(byte[] b)
		{
			// UTF-8, with a byte order mark dropped as Unity does
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}
	}
}
