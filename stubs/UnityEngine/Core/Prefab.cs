// Stand-in for Unity's prefab assets (Unity engine): builds a template GameObject tree from a Resources *.prefab.json file
// (see DESIGN.md "Prefabs"): "components", "fields", "active", "layer", "tag", "children". Serialized reference fields
// the file leaves out get placeholders, as an assigned inspector slot would not be null. Templates get no messages.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text.Json;
using UnityEngine.Events;

namespace UnityEngine
{
	internal static class PrefabLoader
	{
		const int MaxDepth = 3;
		static readonly HashSet<string> sBuilding = new HashSet<string>();
		static readonly Dictionary<string, Type> sTypes = new Dictionary<string, Type>();

		sealed class Ctx
		{
			public string file;
			public GameObject root;
			public readonly List<(JsonElement node, GameObject go)> nodes = new List<(JsonElement, GameObject)>();
			public readonly HashSet<(object, string)> given = new HashSet<(object, string)>();
		}

		internal static GameObject Build(string file, string name)
		{
			if (!sBuilding.Add(file)) { Debug.LogError("Prefab " + file + " refers to itself"); return null; }
			Engine.sTemplateDepth++;
			var ctx = new Ctx { file = file };
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file),
					new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true }))
				{
					ctx.root = BuildNode(doc.RootElement, name, null, ctx);
					foreach (var (node, go) in ctx.nodes) ApplyFields(node, go, ctx);
					foreach (var (node, go) in ctx.nodes)
						foreach (Component c in go.mComponents.ToArray()) Fill(c, go, ctx, 0, new List<Type>());
				}
				return ctx.root;
			}
			catch (Exception e) { Debug.LogError("Prefab " + file + ": " + e); return null; }
			finally { Engine.sTemplateDepth--; sBuilding.Remove(file); }
		}

		static GameObject BuildNode(JsonElement node, string name, Transform parent, Ctx ctx)
		{
			var go = new GameObject(name);
			if (parent != null) go.mTransform.SetParent(parent, false);
			// A type is added only when the object lacks a component of exactly that type, so a
			// type listed twice yields one component. A Unity GameObject can carry several
			// components of one type.
			if (node.TryGetProperty("components", out JsonElement comps))
				foreach (JsonElement ce in comps.EnumerateArray())
				{
					Type t = FindType(ce.GetString());
					if (t == null) Debug.LogError("Prefab " + ctx.file + ": unknown component " + ce.GetString());
					else if (go.GetComponent(t) == null || go.GetComponent(t).GetType() != t) go.AddComponent(t);
				}
			if (node.TryGetProperty("active", out JsonElement a)) go.mActiveSelf = a.GetBoolean();
			if (node.TryGetProperty("tag", out JsonElement tag)) go.tag = tag.GetString();
			if (node.TryGetProperty("layer", out JsonElement layer))
				go.layer = layer.ValueKind == JsonValueKind.Number ? layer.GetInt32() : LayerMask.NameToLayer(layer.GetString());
			ctx.nodes.Add((node, go));
			if (node.TryGetProperty("children", out JsonElement children))
				foreach (JsonProperty p in children.EnumerateObject()) BuildNode(p.Value, p.Name, go.mTransform, ctx);
			return go;
		}

		/// <summary>A component type by full name, else by simple name (the game's own types first).</summary>
		internal static Type FindType(string name)
		{
			if (sTypes.TryGetValue(name, out Type found)) return found;
			try { System.Reflection.Assembly.Load("Assembly-CSharp"); } catch (Exception) { }
			var candidates = new List<Type>();
			foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
			{
				string an = asm.GetName().Name;
				if (asm.IsDynamic || an.StartsWith("System") || an.StartsWith("Microsoft") || an.StartsWith("xunit")) continue;
				Type[] types;
				try { types = asm.GetTypes(); }
				catch (ReflectionTypeLoadException e) { types = e.Types; }
				foreach (Type t in types)
				{
					if (t == null || !typeof(Component).IsAssignableFrom(t)) continue;
					if (t.FullName == name) { found = t; break; }
					if (t.Name == name) candidates.Add(t);
				}
				if (found != null) break;
			}
			if (found == null && candidates.Count > 0)
				found = candidates.Find(t => t.Assembly.GetName().Name == "Assembly-CSharp") ?? candidates[0];
			if (found != null) sTypes[name] = found;
			return found;
		}

		// ---- given fields -----------------------------------------------------------------------
		static void ApplyFields(JsonElement node, GameObject go, Ctx ctx)
		{
			if (!node.TryGetProperty("fields", out JsonElement fields)) return;
			foreach (JsonProperty p in fields.EnumerateObject())
			{
				string key = p.Name, typeName = null;
				int dot = key.LastIndexOf('.');
				if (dot > 0) { typeName = key.Substring(0, dot); key = key.Substring(dot + 1); }
				bool set = false;
				for (int i = 1; i <= go.mComponents.Count && !set; i++)
				{
					Component c = go.mComponents[i % go.mComponents.Count];
					if (typeName != null && c.GetType().Name != typeName && c.GetType().FullName != typeName) continue;
					MemberInfo m = FindMember(c.GetType(), key);
					if (m == null) continue;
					try { SetMember(c, m, p.Value, go, ctx); }
					catch (Exception e) { Debug.LogError("Prefab " + ctx.file + ": field " + p.Name + " on " + go.name + ": " + e.Message); }
					ctx.given.Add((c, m.Name));
					set = true;
				}
				if (!set) Debug.LogError("Prefab " + ctx.file + ": no field " + p.Name + " on " + go.name);
			}
		}

		/// <summary>An instance field by name (any visibility, up the bases), else a public property.</summary>
		static MemberInfo FindMember(Type t, string name)
		{
			const BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
			for (Type b = t; b != null; b = b.BaseType)
			{
				FieldInfo f = b.GetField(name, flags);
				if (f != null) return f;
			}
			// When no field matches, a public writable property is accepted, as is a UnityEvent
			// property without a setter. Unity's serializer stores only fields.
			PropertyInfo p = t.GetProperty(name, BindingFlags.Instance | BindingFlags.Public);
			return p != null && p.GetIndexParameters().Length == 0 && (p.CanWrite || typeof(UnityEventBase).IsAssignableFrom(p.PropertyType)) ? p : null;
		}
		static Type MemberType(MemberInfo m) { return m is FieldInfo f ? f.FieldType : ((PropertyInfo)m).PropertyType; }
		static object GetMember(object target, MemberInfo m) { return m is FieldInfo f ? f.GetValue(target) : ((PropertyInfo)m).GetValue(target); }
		static void SetMember(object target, MemberInfo m, object value)
		{
			if (m is FieldInfo f) f.SetValue(target, value); else ((PropertyInfo)m).SetValue(target, value);
		}

		static void SetMember(object target, MemberInfo m, JsonElement v, GameObject go, Ctx ctx)
		{
			Type ft = MemberType(m);
			object cur = GetMember(target, m);
			if (typeof(UnityEventBase).IsAssignableFrom(ft))
			{
				var ev = (UnityEventBase)cur;
				if (ev == null) SetMember(target, m, ev = (UnityEventBase)Serial.Create(ft));
				if (v.ValueKind == JsonValueKind.Array) foreach (JsonElement e in v.EnumerateArray()) AddCall(ev, e.GetString(), go, ctx);
				else if (v.ValueKind == JsonValueKind.String) AddCall(ev, v.GetString(), go, ctx);
				return;
			}
			SetMember(target, m, Convert(v, ft, cur, m.Name, go, ctx));
		}

		static object Convert(JsonElement v, Type t, object cur, string name, GameObject go, Ctx ctx)
		{
			Type elem = Serial.ElementType(t);
			switch (v.ValueKind)
			{
				case JsonValueKind.Null: return t.IsValueType ? Activator.CreateInstance(t) : null;
				case JsonValueKind.True: case JsonValueKind.False: return v.GetBoolean();
				case JsonValueKind.Number:
					if (elem != null)
					{
						int n = v.GetInt32();
						IList list = t.IsArray ? Array.CreateInstance(elem, n) : (IList)Activator.CreateInstance(t);
						for (int i = 0; i < n; i++)
						{
							object e = Placeholder(elem, name + i, go, ctx, 0, new List<Type>(), true);
							if (t.IsArray) list[i] = e; else list.Add(e);
						}
						return list;
					}
					if (t.IsEnum) return Enum.ToObject(t, v.GetInt64());
					return System.Convert.ChangeType(v.TryGetInt64(out long l) ? (object)l : v.GetDouble(), t, CultureInfo.InvariantCulture);
				case JsonValueKind.String:
					string s = v.GetString();
					if (t == typeof(string) || t == typeof(object)) return s;
					if (t.IsEnum) return Enum.Parse(t, s, true);
					if (typeof(Object).IsAssignableFrom(t)) return Reference(s, t, go, ctx);
					return System.Convert.ChangeType(s, t, CultureInfo.InvariantCulture);
				case JsonValueKind.Array:
					if (elem != null)
					{
						var items = new List<object>();
						foreach (JsonElement e in v.EnumerateArray()) items.Add(Convert(e, elem, null, name + items.Count, go, ctx));
						IList list = t.IsArray ? Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(t);
						for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
						return list;
					}
					return StructFromArray(v, t, cur);
				case JsonValueKind.Object:
					object obj = cur ?? Serial.Create(t);
					foreach (JsonProperty p in v.EnumerateObject())
					{
						MemberInfo m = FindMember(t, p.Name);
						if (m == null) { Debug.LogError("Prefab " + ctx.file + ": no field " + p.Name + " in " + t.Name); continue; }
						SetMember(obj, m, p.Value, go, ctx);
					}
					return obj;
			}
			return cur;
		}

		/// <summary>[x, y(, z(, w))] or [r, g, b(, a)] into a vector/colour-like struct (alpha 1 when left out).</summary>
		static object StructFromArray(JsonElement v, Type t, object cur)
		{
			object box = cur ?? Activator.CreateInstance(t);
			var members = new List<MemberInfo>();
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public)) if (f.FieldType == typeof(float)) members.Add(f);
			if (members.Count == 0)
				foreach (PropertyInfo p in t.GetProperties(BindingFlags.Instance | BindingFlags.Public))
					if (p.PropertyType == typeof(float) && p.CanWrite && p.GetIndexParameters().Length == 0) members.Add(p);
			members.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
			int i = 0;
			foreach (JsonElement e in v.EnumerateArray()) if (i < members.Count) SetMember(box, members[i++], e.GetSingle());
			for (; i < members.Count; i++) if (members[i].Name == "a") SetMember(box, members[i], 1f);
			return box;
		}

		/// <summary>"." is this object; else a child path from this object or from the prefab root; else a Resources path.</summary>
		static Object Reference(string path, Type t, GameObject go, Ctx ctx)
		{
			Transform hit = path == "." || path == "" ? go.mTransform : go.mTransform.Find(path) ?? ctx.root.mTransform.Find(path);
			if (hit == null && (path == ctx.root.name || path.StartsWith(ctx.root.name + "/")))
				hit = path == ctx.root.name ? ctx.root.mTransform : ctx.root.mTransform.Find(path.Substring(ctx.root.name.Length + 1));
			if (hit != null)
			{
				if (t == typeof(GameObject) || t == typeof(Object)) return hit.gameObject;
				// When the referenced object lacks the component, a concrete component type is
				// added to it. A Unity reference can only point at a component that already
				// exists.
				if (typeof(Component).IsAssignableFrom(t))
					return hit.gameObject.GetComponent(t) ?? (t.IsAbstract ? null : hit.gameObject.AddComponent(t));
			}
			Object asset = Resources.Load(path, t);
			if (asset == null) Debug.LogWarning("Prefab " + ctx.file + ": '" + path + "' is neither a child nor a " + t.Name + " asset");
			return asset;
		}

		/// <summary>A persistent call "Type.Method(arg)" or "Method(arg)" to a component on this object, else in the prefab.</summary>
		static void AddCall(UnityEventBase ev, string call, GameObject go, Ctx ctx)
		{
			string arg = null, head = call.Trim();
			int open = head.IndexOf('(');
			if (open >= 0)
			{
				int close = head.LastIndexOf(')');
				arg = head.Substring(open + 1, (close > open ? close : head.Length) - open - 1).Trim();
				if (arg.Length == 0) arg = null;
				head = head.Substring(0, open).Trim();
			}
			int dot = head.LastIndexOf('.');
			string typeName = dot >= 0 ? head.Substring(0, dot) : null, method = head.Substring(dot + 1);
			Component target = null;
			foreach (GameObject g in new[] { go }.Concat(GameObject.Walk(ctx.root, true)))
			{
				foreach (Component c in g.mComponents)
					if (typeName != null ? IsNamed(c.GetType(), typeName) : HasMethod(c.GetType(), method)) { target = c; break; }
				if (target != null) break;
			}
			if (target == null) { Debug.LogError("Prefab " + ctx.file + ": no target for " + call); return; }
			try { ev.AddPersistentCall(target, method, arg); }
			catch (Exception e) { Debug.LogError("Prefab " + ctx.file + ": " + call + ": " + e.Message); }
		}
		static bool IsNamed(Type t, string name)
		{
			for (; t != null; t = t.BaseType) if (t.Name == name || t.FullName == name) return true;
			return false;
		}
		static bool HasMethod(Type t, string name)
		{
			for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name) return true;
			return false;
		}
		static IEnumerable<T> Concat<T>(this IEnumerable<T> a, IEnumerable<T> b) { foreach (T x in a) yield return x; foreach (T x in b) yield return x; }

		// ---- placeholders for fields left out ---------------------------------------------------
		/// <summary>Fills the game component's (or serializable object's) serialized fields the file left out.</summary>
		static void Fill(object target, GameObject owner, Ctx ctx, int depth, List<Type> chain)
		{
			if (Serial.IsStub(target.GetType())) return;
			foreach (FieldInfo f in Serial.SerializedFields(target.GetType()))
			{
				if (ctx.given.Contains((target, f.Name))) continue;
				object cur = f.GetValue(target);
				if (cur is Object o ? Object.IsAlive(o) : cur != null) continue;
				object v = Placeholder(f.FieldType, f.Name, owner, ctx, depth, chain);
				if (v != null) f.SetValue(target, v);
			}
		}

		static object Placeholder(Type t, string name, GameObject owner, Ctx ctx, int depth, List<Type> chain, bool element = false)
		{
			Type elem = Serial.ElementType(t);
			if (elem != null) return t.IsArray ? Array.CreateInstance(elem, 0) : Activator.CreateInstance(t);
			if (typeof(UnityEventBase).IsAssignableFrom(t)) return Serial.Create(t);
			if (t == typeof(GameObject)) return depth >= MaxDepth ? null : Child(owner, name).gameObject;
			if (typeof(Component).IsAssignableFrom(t))
			{
				bool isTransform = typeof(Transform).IsAssignableFrom(t);
				if (!element && !isTransform && owner.GetComponent(t) is Component here) return here;
				if (!element && !Serial.IsStub(t))
					for (Transform p = owner.mTransform.mParent; p != null; p = p.mParent)
						if (p.gameObject.GetComponent(t) is Component up) return up;
				if (t.IsAbstract || depth >= MaxDepth || chain.Contains(t)) return null;
				Transform child = Child(owner, name);
				if (isTransform) return t == typeof(RectTransform) ? Engine.EnsureRectTransform(child.gameObject) : child;
				Component c = child.gameObject.GetComponent(t);
				if (c != null) return c;
				c = child.gameObject.AddComponent(t);
				var sub = new List<Type>(chain) { t };
				foreach (Component cc in child.gameObject.mComponents.ToArray()) Fill(cc, child.gameObject, ctx, depth + 1, sub);
				return c;
			}
			if (typeof(Object).IsAssignableFrom(t))
				return typeof(TextAsset).IsAssignableFrom(t) && !t.IsAbstract ? new TextAsset("") { name = name } : Resources.Placeholder(t, name);
			if (Serial.IsSerializableClass(t) && !t.IsValueType && depth < MaxDepth)
			{
				object obj = Serial.Create(t);
				Fill(obj, owner, ctx, depth + 1, chain);
				return obj;
			}
			return null;
		}

		/// <summary>The child of that name (made if missing).</summary>
		static Transform Child(GameObject owner, string name)
		{
			foreach (Transform c in owner.mTransform.mChildren) if (c.gameObject.name == name) return c;
			var go = new GameObject(name);
			go.mTransform.SetParent(owner.mTransform, false);
			return go.mTransform;
		}
	}
}
