using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.Headless;
using SOLVITIX;

namespace Host
{
	/// <summary>
	/// What a player would see: the window stack, then each active object's texts, numbers and sprite names,
	/// the marbles and the loaded shots.
	/// </summary>
	public static class ScreenDump
	{
		public static List<string> Windows()
		{
			List<string> names = new List<string>();
			WNDMgr mgr = Object.FindObjectOfType<WNDMgr>();
			IList list = mgr == null ? null : typeof(WNDMgr).GetField("mList", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(mgr) as IList;
			if (list != null)
				foreach (object w in list)
					if (w as WND != null)
						names.Add(w.GetType().Name);
			return names;
		}

		public static string Dump()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine("== frame " + Time.frameCount + " ==");
			sb.AppendLine("windows: " + string.Join(" > ", Windows()));
			foreach (GameObject root in Player.Roots)
				Walk(root.transform, root.name, sb);
			return sb.ToString();
		}

		static void Walk(Transform t, string path, StringBuilder sb)
		{
			if (!t.gameObject.activeSelf)
				return;
			ImgNum num = t.GetComponent<ImgNum>();
			if (num != null)
			{
				sb.AppendLine(path + ": number " + Digits(t));
				return;
			}
			Bubble marble = t.GetComponent<Bubble>();
			if (marble != null)
			{
				string kind = marble.TYPE == marble.COLOR ? marble.COLOR.ToString() : marble.TYPE + "/" + marble.COLOR;
				sb.AppendLine(path + ": marble " + kind + At(t));
				return;
			}
			Bullet shot = t.GetComponent<Bullet>();
			if (shot != null)
				sb.AppendLine(path + ": shot " + shot.COLOR + At(t));
			StageScrollItem cell = t.GetComponent<StageScrollItem>();
			if (cell != null)
			{
				// The list shows only the cells inside its area, the ScrollPanel's collider.
				if (Object.FindObjectOfType<ScrollPanel>().GetComponent<Collider2D>().OverlapPoint(t.position))
					sb.AppendLine(path + ": " + Cell(cell));
				return;
			}
			foreach (string item in Items(t.gameObject))
				sb.AppendLine(path + ": " + item);
			for (int i = 0; i < t.childCount; i++)
				Walk(t.GetChild(i), path + "/" + t.GetChild(i).name, sb);
		}

		static IEnumerable<string> Items(GameObject go)
		{
			UnityEngine.UI.Text text = go.GetComponent<UnityEngine.UI.Text>();
			if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
				yield return "text \"" + text.text.Replace("\n", "\\n") + "\"";
			TextMesh mesh = go.GetComponent<TextMesh>();
			if (mesh != null && !string.IsNullOrEmpty(mesh.text))
				yield return "text \"" + mesh.text.Replace("\n", "\\n") + "\"";
			SpriteRenderer sr = go.GetComponent<SpriteRenderer>();
			if (sr != null && sr.enabled && sr.sprite != null)
				yield return "sprite " + (sr.sprite.name.Length > 0 ? sr.sprite.name : "(" + sr.sprite.texture.width + "x" + sr.sprite.texture.height + " image)");
			UnityEngine.UI.Image img = go.GetComponent<UnityEngine.UI.Image>();
			if (img != null && img.enabled && img.sprite != null)
				yield return "image " + img.sprite.name + (img.color.a < 1f ? " (faded)" : "") + (img.color == Color.gray ? " (gray)" : "");
			tk2dBaseSprite tk = go.GetComponent<tk2dBaseSprite>();
			if (tk != null && tk.CurrentSprite != null)
				yield return "sprite " + tk.CurrentSprite.name;
			if (go.GetComponent<UnityEngine.UI.Button>() != null || go.GetComponent<SOLVITIX.Button>() != null)
				yield return "button";
		}

		// A Menu stage cell in one line: its number; "dimmed" under the steady 0.6 shade of a locked stage,
		// "pulsing" while the current stage's shade fades in and out (0..0.5); its earned stars; its mission icon;
		// its centre in screen pixels (where to touch it; it moves as the list scrolls).
		static string Cell(StageScrollItem c)
		{
			SpriteRenderer gamma = (SpriteRenderer)Field(c, "mGamma");
			tk2dSlicedSprite mission = (tk2dSlicedSprite)Field(c, "mImgMission");
			string s = "number " + Digits(((ImgNum)Field(c, "mImgNumStage")).transform);
			if (gamma.gameObject.activeSelf)
				s += gamma.color.a >= 0.6f ? " dimmed" : " pulsing";
			int shown = 0, earned = 0;
			foreach (tk2dSlicedSprite star in (tk2dSlicedSprite[])Field(c, "mStars"))
				if (star.gameObject.activeSelf) { shown++; if (star.color == Color.white) earned++; }
			if (shown > 0)
				s += " stars " + earned + "/" + shown;
			if (mission.gameObject.activeSelf && mission.CurrentSprite != null)
				s += " mission " + mission.CurrentSprite.name;
			return s + At(c.transform);
		}

		// Where an object is on the screen, in pixels (where to touch it).
		static string At(Transform t)
		{
			if (Camera.main == null)
				return "";
			Vector3 p = Camera.main.WorldToScreenPoint(t.position);
			return " at " + Mathf.RoundToInt(p.x) + "," + Mathf.RoundToInt(p.y);
		}

		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(o);
		}

		// ImgNum draws digits with the sprites string00..string09, string10 '+', string11 'x', string12 ','.
		static string Digits(Transform t)
		{
			StringBuilder sb = new StringBuilder();
			foreach (SpriteRenderer r in t.GetComponentsInChildren<SpriteRenderer>())
				sb.Append(Glyph(r.sprite));
			foreach (UnityEngine.UI.Image i in t.GetComponentsInChildren<UnityEngine.UI.Image>())
				sb.Append(Glyph(i.sprite));
			return sb.ToString();
		}

		static string Glyph(Sprite s)
		{
			if (s == null || !s.name.StartsWith("string") || !int.TryParse(s.name.Substring(6), out int n))
				return "";
			return n < 10 ? n.ToString() : n == 10 ? "+" : n == 11 ? "x" : ",";
		}
	}
}
