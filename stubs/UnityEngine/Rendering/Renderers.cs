// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, MeshFilter and TextMesh (Unity engine).
// Nothing is drawn; each keeps its values, and bounds are worked out from the sprite, mesh or text.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		Material[] mShared = new Material[0];
		public bool enabled { get; set; } = true;
		public int sortingOrder { get; set; }
		public int sortingLayerID { get; set; }
		public string sortingLayerName { get; set; } = "Default";
		public bool isVisible => enabled && gameObject != null && gameObject.activeInHierarchy;

		public Material sharedMaterial {
			get { return mShared.Length > 0 ? mShared[0] : null; }
			set { Material[] a = mShared.Length > 1 ? (Material[])mShared.Clone() : new Material[1]; a[0] = value; mShared = a; }
		}
		public Material[] sharedMaterials { get { return (Material[])mShared.Clone(); } set { mShared = value != null ? (Material[])value.Clone() : new Material[0]; } }
		/// <summary>This renderer's own copy of its material, made on first use as Unity does.</summary>
		public Material material {
			get {
				Material m = Own(sharedMaterial);
				sharedMaterial = m;
				return m;
			}
			set { sharedMaterial = value; }
		}
		public Material[] materials {
			get { Material[] a = new Material[mShared.Length]; for (int i = 0; i < a.Length; i++) a[i] = Own(mShared[i]); mShared = a; return (Material[])a.Clone(); }
			set { sharedMaterials = value; }
		}
		Material Own(Material m)
		{
			if (m != null && ReferenceEquals(m.mInstanceOwner, this)) return m;
			Material copy = m != null ? new Material(m) : new Material(Shader.Find("Standard"));
			copy.name = (m != null ? m.name : "Default-Material") + " (Instance)";
			copy.mInstanceOwner = this;
			return copy;
		}

		/// <summary>World-space bounds; a renderer with nothing to draw is a point at its position.</summary>
		public Bounds bounds => WorldBounds(LocalBounds());
		internal virtual Bounds LocalBounds() => new Bounds(Vector3.zero, Vector3.zero);
		internal Bounds WorldBounds(Bounds local)
		{
			Transform t = transform;
			Vector3 lo = local.min, hi = local.max;
			Bounds b = new Bounds(t.TransformPoint(lo), Vector3.zero);
			for (int i = 1; i < 8; i++)
				b.Encapsulate(t.TransformPoint(new Vector3((i & 1) != 0 ? hi.x : lo.x, (i & 2) != 0 ? hi.y : lo.y, (i & 4) != 0 ? hi.z : lo.z)));
			return b;
		}
	}

	/// <summary>Its serialized fields carry Unity's own names, so a prefab can set them.</summary>
	public sealed class SpriteRenderer : Renderer
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_FlipX, m_FlipY;
		[SerializeField] SpriteDrawMode m_DrawMode;
		[SerializeField] Vector2 m_Size;
		bool mSizeSet;

		public Sprite sprite {
			get { return m_Sprite; }
			// the draw size follows the sprite in simple mode (as Unity)
			set { m_Sprite = value; if (m_DrawMode == SpriteDrawMode.Simple) mSizeSet = false; }
		}
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public bool flipX { get { return m_FlipX; } set { m_FlipX = value; } }
		public bool flipY { get { return m_FlipY; } set { m_FlipY = value; } }
		public SpriteDrawMode drawMode { get { return m_DrawMode; } set { m_DrawMode = value; } }
		/// <summary>Draw size in units (the sprite's own size until set), used by the sliced and tiled modes.</summary>
		public Vector2 size {
			get { return mSizeSet || m_DrawMode != SpriteDrawMode.Simple || m_Sprite == null ? m_Size : (Vector2)m_Sprite.bounds.size; }
			set { m_Size = value; mSizeSet = true; }
		}

		internal override Bounds LocalBounds()
		{
			if (m_Sprite == null) return base.LocalBounds();
			Bounds b = m_Sprite.bounds;
			if (m_DrawMode != SpriteDrawMode.Simple) {
				// the sliced/tiled area is laid out around the same pivot
				Vector2 sz = size, piv = new Vector2(m_Sprite.pivot.x / Math.Max(1f, m_Sprite.rect.width), m_Sprite.pivot.y / Math.Max(1f, m_Sprite.rect.height));
				b = new Bounds(new Vector3((0.5f - piv.x) * sz.x, (0.5f - piv.y) * sz.y, 0f), new Vector3(sz.x, sz.y, b.size.z));
			}
			Vector3 c = b.center;
			if (m_FlipX) c.x = -c.x;
			if (m_FlipY) c.y = -c.y;
			b.center = c;
			return b;
		}
	}

	public class MeshRenderer : Renderer
	{
		internal override Bounds LocalBounds()
		{
			TextMesh text = GetComponent<TextMesh>();
			if (text != null) return text.LocalBounds();
			MeshFilter mf = GetComponent<MeshFilter>();
			if (mf != null && mf.sharedMesh != null) return mf.sharedMesh.bounds;
			return base.LocalBounds();
		}
	}

	public sealed class MeshFilter : Component
	{
		[SerializeField] Mesh m_Mesh;
		public Mesh sharedMesh { get { return m_Mesh; } set { m_Mesh = value; } }
		/// <summary>This filter's own copy of its mesh, made on first use as Unity does (an empty
		/// filter gets a new mesh); sharedMesh then is that copy.</summary>
		public Mesh mesh {
			get {
				Mesh m = sharedMesh;
				if (m != null && ReferenceEquals(m.mInstanceOwner, this)) return m;
				Mesh copy = m != null ? new Mesh(m) : new Mesh();
				copy.mInstanceOwner = this;
				sharedMesh = copy;
				return copy;
			}
			set { sharedMesh = value; }
		}
	}

	/// <summary>3D text. Its size (for MeshRenderer.bounds) is estimated: a line is
	/// fontSize * characterSize / 10 units high, a character half that wide (full width for CJK).</summary>
	public sealed class TextMesh : Component
	{
		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize;
		[SerializeField] FontStyle m_FontStyle;
		[SerializeField] float m_CharacterSize = 1f;
		[SerializeField] float m_LineSpacing = 1f;
		[SerializeField] TextAnchor m_Anchor = TextAnchor.UpperLeft;
		[SerializeField] TextAlignment m_Alignment = TextAlignment.Left;
		[SerializeField] bool m_RichText = true;
		[SerializeField] Color m_Color = Color.white;

		public string text { get { return m_Text; } set { m_Text = value; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public FontStyle fontStyle { get { return m_FontStyle; } set { m_FontStyle = value; } }
		public float characterSize { get { return m_CharacterSize; } set { m_CharacterSize = value; } }
		public float lineSpacing { get { return m_LineSpacing; } set { m_LineSpacing = value; } }
		public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public TextAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public bool richText { get { return m_RichText; } set { m_RichText = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
		public float offsetZ { get; set; }
		public int tabSize { get; set; } = 4;

		internal Bounds LocalBounds()
		{
			int size = m_FontSize > 0 ? m_FontSize : (m_Font != null && m_Font.fontSize > 0 ? font.fontSize : 16);
			float lineH = size * m_CharacterSize * 0.1f;
			float maxW = 0f, w = 0f;
			int lines = 1;
			string s = m_Text ?? "";
			for (int i = 0; i < s.Length; i++) {
				char ch = s[i];
				if (m_RichText && ch == '<') {
					int close = s.IndexOf('>', i);
					if (close > i) { i = close; continue; }
				}
				if (ch == '\n') { lines++; maxW = Math.Max(maxW, w); w = 0f; continue; }
				if (ch == '\r') continue;
				w += (ch >= 0x1100 ? 1f : ch == '\t' ? 0.5f * tabSize : 0.5f) * lineH;
			}
			maxW = Math.Max(maxW, w);
			float h = s.Length == 0 ? 0f : lineH * (1 + (lines - 1) * m_LineSpacing);
			int col = (int)m_Anchor % 3, row = (int)m_Anchor / 3;
			float x0 = -maxW * col * 0.5f, y1 = h * row * 0.5f;
			return new Bounds(new Vector3(x0 + maxW * 0.5f, y1 - h * 0.5f, 0f), new Vector3(maxW, h, 0f));
		}
	}
}
