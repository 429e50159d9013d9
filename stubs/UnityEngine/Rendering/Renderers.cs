// Stand-in for UnityEngine.Renderer, SpriteRenderer, MeshRenderer, MeshFilter and TextMesh (Unity engine).
// Nothing is drawn; each keeps its values, and bounds are worked out from the sprite, mesh or text.
using System;

namespace UnityEngine
{
	public class Renderer : Component
	{
		public bool enabled { get; set; } = true;
		public Material sharedMaterial { get; set; }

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
		[SerializeField] Vector2 m_Size;
		bool mSizeSet;

		public Sprite sprite {
			get { return m_Sprite; }
			// the draw size follows the sprite (simple draw mode, as Unity)
			set { m_Sprite = value; mSizeSet = false; }
		}
		public Color color { get { return m_Color; } set { m_Color = value; } }
		/// <summary>Draw size in units (the sprite's own size until set).</summary>
		public Vector2 size {
			get { return mSizeSet || m_Sprite == null ? m_Size : (Vector2)m_Sprite.bounds.size; }
			set { m_Size = value; mSizeSet = true; }
		}

		internal override Bounds LocalBounds() => m_Sprite == null ? base.LocalBounds() : m_Sprite.bounds;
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
		[SerializeField] float m_CharacterSize = 1f;
		[SerializeField] float m_LineSpacing = 1f;
		[SerializeField] TextAnchor m_Anchor = TextAnchor.UpperLeft;
		[SerializeField] TextAlignment m_Alignment = TextAlignment.Left;
		[SerializeField] bool m_RichText = true;
		[SerializeField] Color m_Color = Color.white;

		public string text { get { return m_Text; } set { m_Text = value; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }
		public int fontSize { get { return m_FontSize; } set { m_FontSize = value; } }
		public TextAnchor anchor { get { return m_Anchor; } set { m_Anchor = value; } }
		public TextAlignment alignment { get { return m_Alignment; } set { m_Alignment = value; } }
		public Color color { get { return m_Color; } set { m_Color = value; } }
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
