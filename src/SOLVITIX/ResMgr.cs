using UnityEngine;
using System.Collections.Generic;

namespace SOLVITIX
{
	/// <summary>
	/// Cache over Resources: each path is loaded once until FreeAll, which the screen changes
	/// call before unloading unused assets.
	/// </summary>
	public static class ResMgr
	{
		static Dictionary<string, Object>					mObjs		= new Dictionary<string, Object>();
		static Dictionary<string, Dictionary<string, Sprite>>	mAtlases	= new Dictionary<string, Dictionary<string, Sprite>>();

		public static GameObject Load(string _path)
		{
			return Load(_path, typeof(GameObject)) as GameObject;
		}

		/// <summary>
		/// Null when there is no such resource.
		/// </summary>
		public static Object Load(string _path, System.Type _type)
		{
			string key = _type.Name + ":" + _path;
			Object obj;
			if (!mObjs.TryGetValue(key, out obj))
			{
				obj = Resources.Load(_path, _type);
				mObjs[key] = obj;
			}
			return obj;
		}

		public static Sprite LoadSprite(string _path)
		{
			return Load(_path, typeof(Sprite)) as Sprite;
		}

		/// <summary>
		/// The sprite named _name among the sprites of the atlas at _atlasPath. When the atlas has
		/// none of that name, Resources' answer for "_atlasPath/_name" is used instead, so the
		/// result is never null where Resources gives a blank placeholder for missing art.
		/// </summary>
		public static Sprite LoadSprite(string _atlasPath, string _name)
		{
			Dictionary<string, Sprite> sprites;
			if (!mAtlases.TryGetValue(_atlasPath, out sprites))
			{
				sprites = new Dictionary<string, Sprite>();
				Sprite[] all = Resources.LoadAll<Sprite>(_atlasPath);
				for (int i = 0; i < all.Length; i++)
					sprites[all[i].name] = all[i];
				mAtlases.Add(_atlasPath, sprites);
			}

			Sprite spr;
			if (!sprites.TryGetValue(_name, out spr))
			{
				spr = Resources.Load<Sprite>(_atlasPath + "/" + _name);
				sprites[_name] = spr;
			}
			return spr;
		}

		public static void FreeAll()
		{
			mObjs.Clear();
			mAtlases.Clear();
		}
	}
}
