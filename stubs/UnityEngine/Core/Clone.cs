// Stand-in for Unity's serialization rules and Object.Instantiate (Unity engine): which fields are serialized, and
// the hierarchy clone that points every reference into the copied hierarchy at its copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.Events;

#pragma warning disable SYSLIB0050 // Unity's [Serializable] / [NonSerialized] rules are read from the type and field attributes

namespace UnityEngine
{
	internal static class Serial
	{
		static readonly Assembly sStubs = typeof(Object).Assembly;
		static readonly Dictionary<Type, FieldInfo[]> sSerialized = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, FieldInfo[]> sCopied = new Dictionary<Type, FieldInfo[]>();
		static readonly Dictionary<Type, bool> sHasRefs = new Dictionary<Type, bool>();

		/// <summary>A type of the engine stand-ins (whose state Unity serializes natively).</summary>
		internal static bool IsStub(Type t) { return t.Assembly == sStubs; }
		internal static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }
		internal static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null; }
		static bool IsEngineBase(Type t)
		{
			return t == typeof(object) || t == typeof(ValueType) || t == typeof(Object) || t == typeof(Component)
				|| t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(Transform);
		}
		internal static bool IsSerializableClass(Type t)
		{
			return !t.IsAbstract && !t.IsPrimitive && !t.IsEnum && (t.Attributes & TypeAttributes.Serializable) != 0 && !t.IsGenericType;
		}

		/// <summary>As Unity: numbers, bools, enums, strings, Objects, UnityEvents, [Serializable] types, engine structs,
		/// and one-dimensional arrays or List&lt;T&gt; of those.</summary>
		internal static bool IsSerializableType(Type t)
		{
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t) || typeof(UnityEventBase).IsAssignableFrom(t)) return true;
			if (typeof(Delegate).IsAssignableFrom(t) || t.IsInterface || t.IsPointer) return false;
			Type e = ElementType(t);
			if (e != null) return (!t.IsArray || t.GetArrayRank() == 1) && ElementType(e) == null && IsSerializableType(e);
			if (t.IsValueType && IsStub(t)) return true;
			return IsSerializableClass(t);
		}

		static IEnumerable<Type> Levels(Type t)
		{
			var chain = new List<Type>();
			for (Type b = t; b != null && !IsEngineBase(b); b = b.BaseType) chain.Insert(0, b);
			return chain;
		}
		const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		/// <summary>Public or [SerializeField] instance fields of serializable types, base class first, in declaration order.</summary>
		internal static FieldInfo[] SerializedFields(Type t)
		{
			if (sSerialized.TryGetValue(t, out FieldInfo[] r)) return r;
			var list = new List<FieldInfo>();
			foreach (Type b in Levels(t))
			{
				FieldInfo[] fs = b.GetFields(Declared);
				Array.Sort(fs, (x, y) => x.MetadataToken.CompareTo(y.MetadataToken));
				foreach (FieldInfo f in fs)
					if (!f.IsInitOnly && !f.IsNotSerialized && (f.IsPublic || f.IsDefined(typeof(SerializeField), true)) && IsSerializableType(f.FieldType))
						list.Add(f);
			}
			return sSerialized[t] = list.ToArray();
		}

		/// <summary>What Instantiate copies: for stand-in types every field but [NonSerialized] and delegates (their state is
		/// native in Unity); for the game's types the serialized fields only, the rest keeping the constructor's values.</summary>
		internal static FieldInfo[] CopiedFields(Type t)
		{
			if (sCopied.TryGetValue(t, out FieldInfo[] r)) return r;
			var list = new List<FieldInfo>();
			foreach (Type b in Levels(t))
			{
				if (!IsStub(b)) { foreach (FieldInfo f in SerializedFields(b)) if (f.DeclaringType == b) list.Add(f); continue; }
				foreach (FieldInfo f in b.GetFields(Declared))
				{
					Type ft = f.FieldType, e = ElementType(ft);
					if (f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(ft) || (e != null && typeof(Delegate).IsAssignableFrom(e))) continue;
					list.Add(f);
				}
			}
			return sCopied[t] = list.ToArray();
		}

		internal static bool HasRefs(Type t)
		{
			if (t.IsPrimitive || t.IsEnum) return false;
			if (sHasRefs.TryGetValue(t, out bool r)) return r;
			sHasRefs[t] = false;
			foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (!f.FieldType.IsValueType || HasRefs(f.FieldType)) { r = true; break; }
			return sHasRefs[t] = r;
		}

		internal static object Create(Type t)
		{
			try { return Activator.CreateInstance(t, true); }
			catch (MissingMethodException) { return RuntimeHelpers.GetUninitializedObject(t); }
		}
	}

	internal static class Cloner
	{
		sealed class Ctx
		{
			public readonly Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			public readonly Dictionary<object, object> done = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			public Object Map(Object o) { return o != null && map.TryGetValue(o, out Object m) ? m : o; }
		}

		internal static Object Instantiate(Object original, Transform parent)
		{
			if (!Object.IsAlive(original)) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject src = original as GameObject ?? (original as Component)?.gameObject;
			var ctx = new Ctx();
			if (src == null)
			{
				Object copy = (Object)Serial.Create(original.GetType());
				CopyFields(original, copy, ctx);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			int templateDepth = Engine.sTemplateDepth;
			Engine.sTemplateDepth = 0;
			Engine.Suspend();
			try
			{
				GameObject clone = CloneTree(src, ctx);
				foreach (var kv in ctx.map)
					if (kv.Key is Component c && !(c is Transform)) CopyFields(c, kv.Value, ctx);
				Transform st = src.mTransform, ct = clone.mTransform;
				if (parent != null) ct.SetParent(parent, false);
				else { ct.position = st.position; ct.rotation = st.rotation; }
				clone.name = src.name + "(Clone)";
				return ctx.map[original];
			}
			finally
			{
				Engine.sTemplateDepth = templateDepth;
				Engine.Resume();
			}
		}

		static GameObject CloneTree(GameObject src, Ctx ctx)
		{
			var go = new GameObject(src.name);
			ctx.map[src] = go;
			go.mActiveSelf = src.mActiveSelf;
			go.layer = src.layer; go.tag = src.tag; go.isStatic = src.isStatic;
			Transform st = src.mTransform, t = st is RectTransform ? Engine.EnsureRectTransform(go) : go.mTransform;
			t.mLocalPosition = st.mLocalPosition; t.mLocalRotation = st.mLocalRotation; t.mLocalScale = st.mLocalScale;
			if (st is RectTransform sr && t is RectTransform tr)
			{
				tr.sizeDelta = sr.sizeDelta; tr.pivot = sr.pivot; tr.anchorMin = sr.anchorMin; tr.anchorMax = sr.anchorMax;
			}
			ctx.map[st] = t;
			foreach (Component c in src.mComponents)
			{
				if (c is Transform || c.mDestroyed) continue;
				var nc = (Component)Serial.Create(c.GetType());
				Engine.AttachComponent(go, nc);
				if (c is Behaviour b) ((Behaviour)nc).mEnabled = b.mEnabled;
				ctx.map[c] = nc;
			}
			foreach (Transform child in st.mChildren.ToArray())
				if (!child.gameObject.mDestroyed) CloneTree(child.gameObject, ctx).mTransform.SetParent(t, false);
			return go;
		}

		static void CopyFields(object src, object dst, Ctx ctx)
		{
			foreach (FieldInfo f in Serial.CopiedFields(src.GetType()))
				f.SetValue(dst, Copy(f.GetValue(src), ctx));
		}

		/// <summary>A copy of a field value: Objects mapped into the clone, containers and serializable data copied deeply.</summary>
		static object Copy(object v, Ctx ctx)
		{
			if (v == null) return null;
			if (v is Object o) return ctx.Map(o);
			Type t = v.GetType();
			if (t.IsPrimitive || t.IsEnum || v is string || v is Delegate) return v;
			if (t.IsValueType)
			{
				if (!Serial.HasRefs(t)) return v;
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					f.SetValue(v, Copy(f.GetValue(v), ctx));
				return v;
			}
			if (ctx.done.TryGetValue(v, out object copied)) return copied;
			if (v is UnityEventBase ev) return ctx.done[v] = ev.CloneRemapped(ctx.Map);
			if (v is Array a && t.GetArrayRank() == 1)
			{
				Array na = Array.CreateInstance(t.GetElementType(), a.Length);
				ctx.done[v] = na;
				for (int i = 0; i < a.Length; i++) na.SetValue(Copy(a.GetValue(i), ctx), i);
				return na;
			}
			if (Serial.IsList(t) || (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(Dictionary<,>)))
			{
				object n = Activator.CreateInstance(t);
				ctx.done[v] = n;
				if (n is IList nl) foreach (object e in (IList)v) nl.Add(Copy(e, ctx));
				else foreach (DictionaryEntry e in (IDictionary)v) ((IDictionary)n)[Copy(e.Key, ctx)] = Copy(e.Value, ctx);
				return n;
			}
			if (Serial.IsStub(t) || Serial.IsSerializableClass(t))
			{
				object n = Serial.Create(t);
				ctx.done[v] = n;
				CopyFields(v, n, ctx);
				return n;
			}
			return v;
		}
	}
}
