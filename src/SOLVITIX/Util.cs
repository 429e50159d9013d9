using UnityEngine;
using System.Collections;
using System.IO;
using System.Text;

namespace SOLVITIX
{
	/// <summary>
	/// Small helpers: objects from prefabs, sprites from PNG data, text assets, encodings.
	/// </summary>
	public static class Util
	{
		/// <summary>
		/// Instantiates the prefab at _resPath under _parent at local origin and scale one, named
		/// like the prefab, and returns its T. Awake (and so OnInit) has run on return.
		/// </summary>
		public static T MakeObj<T>(Transform _parent, string _resPath) where T : Component
		{
			GameObject prefab = ResMgr.Load(_resPath);
			GameObject go = Object.Instantiate<GameObject>(prefab, _parent);
			go.name = prefab.name;

			Transform t = go.transform;
			t.localPosition = Vector3.zero;
			t.localScale = Vector3.one;

			return go.GetComponent<T>();
		}

		public static void Exit()
		{
			Application.Quit();
		}

		/// <summary>
		/// Reads a PNG or JPG file into a sprite at 100 pixels per unit; null when the file is
		/// missing or is no image.
		/// </summary>
		public static Sprite LoadSprite(string _filePath, SpriteAlignment _pivot)
		{
			if (!File.Exists(_filePath))
				return null;
			return LoadSprite(File.ReadAllBytes(_filePath), _pivot);
		}

		public static Sprite LoadSprite(byte[] _png)
		{
			return LoadSprite(_png, SpriteAlignment.Center);
		}

		static Sprite LoadSprite(byte[] _png, SpriteAlignment _pivot)
		{
			Texture2D tex = new Texture2D(2, 2);
			if (!tex.LoadImage(_png))
				return null;

			return Sprite.Create(tex, new Rect(0, 0, tex.width, tex.height), GetPivot(_pivot), 100f);
		}

		static Vector2 GetPivot(SpriteAlignment _align)
		{
			switch (_align)
			{
				case SpriteAlignment.TopLeft:		return new Vector2(0f, 1f);
				case SpriteAlignment.TopCenter:		return new Vector2(0.5f, 1f);
				case SpriteAlignment.TopRight:		return new Vector2(1f, 1f);
				case SpriteAlignment.LeftCenter:	return new Vector2(0f, 0.5f);
				case SpriteAlignment.RightCenter:	return new Vector2(1f, 0.5f);
				case SpriteAlignment.BottomLeft:	return new Vector2(0f, 0f);
				case SpriteAlignment.BottomCenter:	return new Vector2(0.5f, 0f);
				case SpriteAlignment.BottomRight:	return new Vector2(1f, 0f);
			}
			return new Vector2(0.5f, 0.5f);
		}

		/// <summary>
		/// Downloads _url and saves the bytes as Application.persistentDataPath/_fileName, where
		/// Menu reads the banner image. A failed download writes nothing.
		/// </summary>
		public static IEnumerator DownloadTexture(string _url, string _fileName)
		{
			using (WWW www = new WWW(_url))
			{
				yield return www;

				if (!string.IsNullOrEmpty(www.error))
				{
					Debug.Log("Util.DownloadTexture failed: " + _url + " " + www.error);
					yield break;
				}

				File.WriteAllBytes(Application.persistentDataPath + "/" + _fileName, www.bytes);
			}
		}

		/// <summary>
		/// UTF-8 text to base64.
		/// </summary>
		public static string Base64Encoding(string _src)
		{
			return System.Convert.ToBase64String(StrToBytes(_src));
		}

		/// <summary>
		/// Base64 to UTF-8 text.
		/// </summary>
		public static string Base64Decoding(string _src)
		{
			return BytesToStr(System.Convert.FromBase64String(_src));
		}

		public static byte[] StrToBytes(string _src)
		{
			return Encoding.UTF8.GetBytes(_src);
		}

		public static string BytesToStr(byte[] _src)
		{
			return Encoding.UTF8.GetString(_src);
		}

		/// <summary>
		/// Text of the TextAsset at a Resources path. Resources paths carry no extension, so the
		/// file's extension is dropped: "Data/stage_data.csv" loads "Data/stage_data".
		/// </summary>
		public static string LoadTextAsset(string _path)
		{
			return Resources.Load<TextAsset>(Path.ChangeExtension(_path, null)).text;
		}

		/// <summary>
		/// Sets isStatic on _trans's object and every descendant.
		/// </summary>
		public static void ChangeStaticRecursively(Transform _trans, bool _isStatic)
		{
			_trans.gameObject.isStatic = _isStatic;
			for (int i = 0; i < _trans.childCount; i++)
			{
				ChangeStaticRecursively(_trans.GetChild(i), _isStatic);
			}
		}

		/// <summary>
		/// 0xRRGGBBAA packed in an int, e.g. (int)0xFFED00FFu is opaque yellow.
		/// </summary>
		public static Color GetColor(int _rgba)
		{
			return new Color32((byte)(_rgba >> 24), (byte)(_rgba >> 16), (byte)(_rgba >> 8), (byte)_rgba);
		}
	}
}
