// Stand-in for UnityEngine.UI.Graphic, MaskableGraphic, Text and Image (Unity UI): they keep their values and draw
// nothing; sizes come from the content (a Text's length and font size, an Image's sprite).
using System;
using System.Text.RegularExpressions;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = new Color(1f, 1f, 1f, 1f);

		public virtual Color color { get { return m_Color; } set { m_Color = value; } }
		public RectTransform rectTransform { get { return GetComponent<RectTransform>(); } }

		public virtual void SetNativeSize() { }
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		static readonly Regex sRichTag = new Regex(@"</?(b|i|size|color|material|quad)(=[^>]*)?>", RegexOptions.IgnoreCase);

		[SerializeField] string m_Text = "";
		[SerializeField] Font m_Font;
		[SerializeField] int m_FontSize = 14;
		[SerializeField] float m_LineSpacing = 1f;
		[SerializeField] bool m_RichText = true;

		public virtual string text { get { return m_Text; } set { m_Text = value ?? ""; } }
		public Font font { get { return m_Font; } set { m_Font = value; } }

		string[] Lines()
		{
			string s = m_Text ?? "";
			if (m_RichText) s = sRichTag.Replace(s, "");
			return s.Length == 0 ? new string[0] : s.Replace("\r", "").Split('\n');
		}

		/// <summary>The unwrapped width: the widest line, half the font size per narrow character, the full size per wide (CJK) one.</summary>
		public float preferredWidth
		{
			get
			{
				float widest = 0;
				foreach (string line in Lines())
				{
					float w = 0;
					foreach (char c in line) w += c >= 0x1100 ? 1f : 0.5f;
					widest = Math.Max(widest, w);
				}
				return widest * m_FontSize;
			}
		}

		/// <summary>Lines times the font size times the line spacing (0 for no text).</summary>
		public float preferredHeight { get { return Lines().Length * m_FontSize * m_LineSpacing; } }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;

		public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

		// The sprite's pixel size (its bounds at the canvas's 100 reference pixels per unit).
		public float preferredWidth { get { return m_Sprite != null ? m_Sprite.bounds.size.x * 100f : 0f; } }
		public float preferredHeight { get { return m_Sprite != null ? m_Sprite.bounds.size.y * 100f : 0f; } }

		/// <summary>Sizes the rect to the sprite's pixel size.</summary>
		public override void SetNativeSize()
		{
			RectTransform rt = rectTransform;
			if (m_Sprite != null && rt != null) rt.sizeDelta = new Vector2(preferredWidth, preferredHeight);
		}
	}
}
