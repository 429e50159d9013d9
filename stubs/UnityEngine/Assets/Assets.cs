// Stand-in for UnityEngine.Material, Shader, Font, Mesh, AudioClip and TextAsset (Unity engine assets).
// Nothing is drawn or heard: each keeps the values given to it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace UnityEngine
{
	public sealed class Shader : Object
	{
		static readonly Dictionary<string, Shader> sShaders = new Dictionary<string, Shader>();
		internal Shader() { }
		/// <summary>The named shader (one instance per name).</summary>
		public static Shader Find(string name)
		{
			if (string.IsNullOrEmpty(name)) return null;
			Shader s;
			if (!sShaders.TryGetValue(name, out s) || s == null) { s = new Shader(); s.name = name; sShaders[name] = s; }
			return s;
		}
	}

	public class Material : Object
	{
		readonly Dictionary<string, object> mProps = new Dictionary<string, object>();
		internal Object mInstanceOwner;   // the Renderer whose .material made this copy
		internal Material() { shader = Shader.Find("Standard"); }
		public Material(Shader shader) { this.shader = shader; }
		public Material(Material source)
		{
			shader = source.shader; name = source.name;
			foreach (KeyValuePair<string, object> kv in source.mProps) mProps[kv.Key] = kv.Value;
			renderQueue = source.renderQueue;
		}

		public Shader shader { get; set; }
		public int renderQueue { get; set; } = 2000;
		public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
		public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
		public Vector2 mainTextureOffset { get; set; }
		public Vector2 mainTextureScale { get; set; } = Vector2.one;

		T Get<T>(string n, T def) { object v; return mProps.TryGetValue(n, out v) && v is T t ? t : def; }
		public bool HasProperty(string n) => mProps.ContainsKey(n) || n == "_Color" || n == "_MainTex";
		public void SetColor(string n, Color v) { mProps[n] = v; }
		public Color GetColor(string n) => Get(n, Color.white);
		public void SetTexture(string n, Texture v) { mProps[n] = v; }
		public Texture GetTexture(string n) => Get<Texture>(n, null);
		public void SetFloat(string n, float v) { mProps[n] = v; }
		public float GetFloat(string n) => Get(n, 0f);
		public void SetInt(string n, int v) { mProps[n] = (float)v; }
		public int GetInt(string n) => (int)Get(n, 0f);
		public void SetVector(string n, Vector4 v) { mProps[n] = v; }
		public Vector4 GetVector(string n) => Get(n, Vector4.zero);
		public void CopyPropertiesFromMaterial(Material m) { foreach (KeyValuePair<string, object> kv in m.mProps) mProps[kv.Key] = kv.Value; }
	}

	public sealed class Font : Object
	{
		Material mMaterial;
		public Font() { }
		public Font(string name) { this.name = name; }

		public string[] fontNames { get; set; }
		public int fontSize { get; private set; }
		public bool dynamic { get; private set; } = true;
		/// <summary>The font's atlas material (its texture is the glyph atlas, blank here).</summary>
		public Material material {
			get {
				if (mMaterial == null) {
					mMaterial = new Material(Shader.Find("GUI/Text Shader"));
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
			f.fontNames = new[] { fontname };
			f.fontSize = size;
			return f;
		}
		public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size)
		{
			Font f = CreateDynamicFontFromOSFont(fontnames != null && fontnames.Length > 0 ? fontnames[0] : "Arial", size);
			f.fontNames = fontnames;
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
		Vector3[] mNormals = new Vector3[0];
		Color[] mColors = new Color[0];
		int[] mTriangles = new int[0];
		internal MeshFilter mInstanceOwner;   // the MeshFilter whose .mesh made this copy

		/// <summary>A 1x1 quad centred on the origin (vertices, uv, triangles): the stand-in's mesh,
		/// so code that reads a mesh it did not build (placeholder art) finds a usable one.</summary>
		public Mesh()
		{
			mVertices = new[] { new Vector3(-0.5f, -0.5f, 0f), new Vector3(0.5f, -0.5f, 0f), new Vector3(-0.5f, 0.5f, 0f), new Vector3(0.5f, 0.5f, 0f) };
			mUV = new[] { new Vector2(0f, 0f), new Vector2(1f, 0f), new Vector2(0f, 1f), new Vector2(1f, 1f) };
			mNormals = new[] { Vector3.back, Vector3.back, Vector3.back, Vector3.back };
			mTriangles = new[] { 0, 2, 1, 2, 3, 1 };
			RecalculateBounds();
		}
		internal Mesh(Mesh src)
		{
			name = src.name + " Instance";
			mVertices = (Vector3[])src.mVertices.Clone(); mUV = (Vector2[])src.mUV.Clone();
			mNormals = (Vector3[])src.mNormals.Clone(); mColors = (Color[])src.mColors.Clone();
			mTriangles = (int[])src.mTriangles.Clone(); bounds = src.bounds;
		}

		// Getters hand out copies, as Unity does.
		public Vector3[] vertices { get { return (Vector3[])mVertices.Clone(); } set { mVertices = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Vector2[] uv { get { return (Vector2[])mUV.Clone(); } set { mUV = value != null ? (Vector2[])value.Clone() : new Vector2[0]; } }
		public Vector3[] normals { get { return (Vector3[])mNormals.Clone(); } set { mNormals = value != null ? (Vector3[])value.Clone() : new Vector3[0]; } }
		public Color[] colors { get { return (Color[])mColors.Clone(); } set { mColors = value != null ? (Color[])value.Clone() : new Color[0]; } }
		public int[] triangles { get { return (int[])mTriangles.Clone(); } set { mTriangles = value != null ? (int[])value.Clone() : new int[0]; } }
		public int vertexCount => mVertices.Length;
		public Bounds bounds { get; set; }
		public bool isReadable => true;

		public void Clear() { Clear(true); }
		public void Clear(bool keepVertexLayout)
		{
			mVertices = new Vector3[0]; mUV = new Vector2[0]; mNormals = new Vector3[0]; mColors = new Color[0]; mTriangles = new int[0];
			bounds = new Bounds();
		}
		public void RecalculateBounds()
		{
			if (mVertices.Length == 0) { bounds = new Bounds(); return; }
			Vector3 lo = mVertices[0], hi = mVertices[0];
			foreach (Vector3 v in mVertices) { lo = Vector3.Min(lo, v); hi = Vector3.Max(hi, v); }
			Bounds b = new Bounds(); b.SetMinMax(lo, hi); bounds = b;
		}
		public void RecalculateNormals()
		{
			Vector3[] n = new Vector3[mVertices.Length];
			for (int i = 0; i + 2 < mTriangles.Length; i += 3) {
				int a = mTriangles[i], b = mTriangles[i + 1], c = mTriangles[i + 2];
				Vector3 f = Vector3.Cross(mVertices[b] - mVertices[a], mVertices[c] - mVertices[a]);
				n[a] += f; n[b] += f; n[c] += f;
			}
			for (int i = 0; i < n.Length; i++) n[i] = n[i].normalized;
			mNormals = n;
		}
		public void MarkDynamic() { }
		public void UploadMeshData(bool markNoLongerReadable) { }
	}

	public sealed class AudioClip : Object
	{
		/// <summary>A blank clip one second long (the placeholder for missing sound).</summary>
		internal AudioClip() : this(44100, 1, 44100) { }
		AudioClip(int lengthSamples, int channels, int frequency) { samples = lengthSamples; this.channels = channels; this.frequency = frequency; }

		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
		{
			AudioClip c = new AudioClip(lengthSamples, channels, frequency);
			c.name = name;
			return c;
		}
		public int samples { get; private set; }
		public int channels { get; private set; }
		public int frequency { get; private set; }
		public float length => frequency > 0 ? (float)samples / frequency : 0f;
		public AudioDataLoadState loadState => AudioDataLoadState.Loaded;
		public bool LoadAudioData() => true;
		public bool UnloadAudioData() => true;
	}
	public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

	public class TextAsset : Object
	{
		readonly byte[] mBytes;
		readonly string mText;
		public TextAsset() : this(string.Empty) { }
		public TextAsset(string text) { mText = text ?? string.Empty; mBytes = Encoding.UTF8.GetBytes(mText); }
		internal TextAsset(byte[] bytes) { mBytes = bytes ?? new byte[0]; mText = DecodeText(mBytes); }

		public string text => mText;
		public byte[] bytes => (byte[])mBytes.Clone();
		public override string ToString() => mText;

		static string DecodeText(byte[] b)
		{
			// UTF-8, with a byte order mark dropped as Unity does
			int skip = b.Length >= 3 && b[0] == 0xEF && b[1] == 0xBB && b[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(b, skip, b.Length - skip);
		}
	}
}
