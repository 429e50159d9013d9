// Stand-in for UnityEngine.Resources (Unity engine): assets under the Resources folder next to the build. An asset's
// name is its file name less its last extension ("Map/1.txt" is Map/1.txt.json), and less ".prefab.json" for prefabs.
// Text files load as TextAsset, *.prefab.json as prefab templates (see PrefabLoader); missing art is a blank placeholder.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
	/// <summary>
	/// Resolves each path folder by folder and file by file, preferring an exact-case match over a
	/// case-insensitive one, and caches every asset it finds by path plus kind until it is
	/// destroyed, unloaded or the cache is cleared.
	/// </summary>
	public static class Resources
	{
		internal const string PrefabExt = ".prefab.json";
		static readonly string[] sTextExts = { ".txt", ".json", ".csv", ".xml", ".bytes", ".html", ".htm", ".yaml", ".fnt", ".md" };
		static readonly Dictionary<string, Object> sCache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		/// <summary>The Resources folder, next to the program.</summary>
		internal static string Root
		{
			get { return Path.Combine(AppContext.BaseDirectory, "Resources"); }
		}
		internal static void ClearCache() { sCache.Clear(); }
		internal static void Forget(Object asset)
		{
			foreach (var kv in new List<KeyValuePair<string, Object>>(sCache)) if (ReferenceEquals(kv.Value, asset)) sCache.Remove(kv.Key);
		}

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return Load(path, typeof(T)) as T; }
		public static Object Load(string path, Type systemTypeInstance)
		{
			Type type = systemTypeInstance ?? typeof(Object);
			path = (path ?? "").Replace('\\', '/').Trim('/');
			bool wantsPrefab = typeof(GameObject).IsAssignableFrom(type) || typeof(Component).IsAssignableFrom(type);
			if (wantsPrefab || type == typeof(Object))
			{
				GameObject prefab = LoadPrefab(path);
				if (prefab != null) return type == typeof(GameObject) || type == typeof(Object) ? prefab : prefab.GetComponent(type);
				if (wantsPrefab) return null;
			}
			if (type == typeof(Object) || typeof(TextAsset).IsAssignableFrom(type))
			{
				Object text = Cached(path + "|text", () => {
					string file = FindFile(path, f => IsText(f));
					return file == null ? null : new TextAsset(File.ReadAllBytes(file)) { name = Path.GetFileName(path) };
				});
				if (text != null || type == typeof(Object) || type == typeof(TextAsset)) return text;
			}
			// For a sprite, texture or other art type with no file behind it, this stub returns a
			// blank placeholder, whereas Unity's Resources.Load returns null when nothing is found
			// at the path.
			return Cached(path + "|" + type.FullName, () => Placeholder(type, Path.GetFileName(path)));
		}

		public static T[] LoadAll<T>(string path) where T : Object { return Array.ConvertAll(LoadAll(path, typeof(T)), o => (T)o); }
		/// <summary>Every asset of the type in the folder (and its subfolders), or the single asset the path names.</summary>
		public static Object[] LoadAll(string path, Type systemTypeInstance)
		{
			path = (path ?? "").Replace('\\', '/').Trim('/');
			var result = new List<Object>();
			string dir = FindDir(path);
			if (dir != null)
				foreach (string f in Directory.GetFiles(dir, "*", SearchOption.AllDirectories))
				{
					string rel = Path.GetRelativePath(Root, f).Replace('\\', '/');
					string name = AssetName(Path.GetFileName(rel));
					Object o = Load(rel.Substring(0, rel.Length - Path.GetFileName(rel).Length) + name, systemTypeInstance);
					if (o != null && systemTypeInstance.IsInstanceOfType(o) && !result.Contains(o)) result.Add(o);
				}
			else
			{
				Object o = Load(path, systemTypeInstance);
				if (o != null) result.Add(o);
			}
			return result.ToArray();
		}

		/// <summary>
		/// This stub unloads nothing and leaves the cache as it is, whereas Unity frees the assets
		/// that are no longer referenced.
		/// </summary>
		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation(); }
		public static void UnloadAsset(Object assetToUnload) { if (assetToUnload != null) Forget(assetToUnload); }

		// ---- lookup -----------------------------------------------------------------------------
		static Object Cached(string key, Func<Object> make)
		{
			if (sCache.TryGetValue(key, out Object o) && Object.IsAlive(o)) return o;
			o = make();
			if (o != null) sCache[key] = o;
			return o;
		}

		internal static GameObject LoadPrefab(string path)
		{
			return (GameObject)Cached(path + "|prefab", () => {
				string file = FindFile(path, f => f.EndsWith(PrefabExt, StringComparison.OrdinalIgnoreCase));
				return file == null ? null : PrefabLoader.Build(file, Path.GetFileName(path));
			});
		}

		static bool IsText(string file)
		{
			if (file.EndsWith(PrefabExt, StringComparison.OrdinalIgnoreCase)) return false;
			return Array.IndexOf(sTextExts, Path.GetExtension(file).ToLowerInvariant()) >= 0;
		}

		/// <summary>The asset name of a file: less ".prefab.json", else less its last extension.</summary>
		static string AssetName(string fileName)
		{
			if (fileName.EndsWith(PrefabExt, StringComparison.OrdinalIgnoreCase)) return fileName.Substring(0, fileName.Length - PrefabExt.Length);
			return Path.GetFileNameWithoutExtension(fileName);
		}

		/// <summary>A folder under the root, each part matched exactly or else ignoring case.</summary>
		static string FindDir(string relDir)
		{
			string dir = Root;
			if (!Directory.Exists(dir)) return null;
			if (relDir.Length == 0) return dir;
			foreach (string part in relDir.Split('/'))
			{
				string next = Path.Combine(dir, part);
				if (!Directory.Exists(next))
				{
					next = null;
					foreach (string d in Directory.GetDirectories(dir))
						if (string.Equals(Path.GetFileName(d), part, StringComparison.OrdinalIgnoreCase)) { next = d; break; }
					if (next == null) return null;
				}
				dir = next;
			}
			return dir;
		}

		static string FindFile(string path, Func<string, bool> accept)
		{
			int slash = path.LastIndexOf('/');
			string dir = FindDir(slash < 0 ? "" : path.Substring(0, slash));
			if (dir == null) return null;
			string name = path.Substring(slash + 1), loose = null;
			foreach (string f in Directory.GetFiles(dir))
			{
				if (!accept(f)) continue;
				string an = AssetName(Path.GetFileName(f));
				if (an == name) return f;
				if (loose == null && string.Equals(an, name, StringComparison.OrdinalIgnoreCase)) loose = f;
			}
			return loose;
		}

		/// <summary>A blank art asset (Sprite, Texture2D, AudioClip, Material, Font...) with the given name; null for other types.</summary>
		internal static Object Placeholder(Type type, string name)
		{
			if (type == typeof(Object) || typeof(Component).IsAssignableFrom(type) || typeof(GameObject).IsAssignableFrom(type)
				|| typeof(TextAsset).IsAssignableFrom(type) || type.IsInterface) return null;
			if (type.IsAbstract) { if (type.IsAssignableFrom(typeof(Texture2D))) type = typeof(Texture2D); else return null; }
			try
			{
				var o = (Object)Activator.CreateInstance(type, true);
				o.name = name;
				return o;
			}
			catch (Exception e) { Debug.LogException(e); return null; }
		}
	}
}
