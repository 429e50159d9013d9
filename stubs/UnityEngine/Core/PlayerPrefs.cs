// Stand-in for UnityEngine.PlayerPrefs and UnityEngine.JsonUtility (Unity engine). PlayerPrefs live in
// <persistentDataPath>/playerprefs.json, written at each change. JsonUtility follows Unity's field rules (public and
// [SerializeField] fields, arrays, List<T>, nested [Serializable] types, enums as numbers).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
	public static class PlayerPrefs
	{
		static Dictionary<string, object> sValues;
		static string sFile;

		static Dictionary<string, object> Values
		{
			get
			{
				string file = Path.Combine(Application.persistentDataPath, "playerprefs.json");
				// The cache is tied to persistentDataPath: a new path drops the cache and reads
				// that path's file. Unity's PlayerPrefs are not stored under persistentDataPath.
				if (sValues != null && sFile == file) return sValues;
				sFile = file;
				sValues = new Dictionary<string, object>();
				if (File.Exists(file))
					using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file)))
						foreach (JsonProperty kind in doc.RootElement.EnumerateObject())
							foreach (JsonProperty p in kind.Value.EnumerateObject())
								sValues[p.Name] = kind.Name == "int" ? p.Value.GetInt32() : kind.Name == "float" ? p.Value.GetSingle() : p.Value.GetString();
				return sValues;
			}
		}
		/// <summary>Reads the file again on next use (the player was reset).</summary>
		internal static void Reload() { sValues = null; }

		static T Get<T>(string key, T defaultValue) { return Values.TryGetValue(key, out object v) && v is T t ? t : defaultValue; }
		/// <summary>
		/// Every set rewrites the whole file, whereas Unity keeps changes in memory until Save is
		/// called or the application quits.
		/// </summary>
		static void Set(string key, object value) { Values[key] = value; Save(); }

		/// <summary>
		/// Only int accessors exist here, though float and string entries in the file are loaded
		/// and written back. Unity's PlayerPrefs also has GetFloat, GetString, HasKey and
		/// DeleteKey.
		/// </summary>
		public static int GetInt(string key, int defaultValue) { return Get(key, defaultValue); }
		public static void SetInt(string key, int value) { Set(key, value); }

		public static void Save()
		{
			var ms = new MemoryStream();
			using (var w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping }))
			{
				w.WriteStartObject();
				foreach (string kind in new[] { "int", "float", "string" })
				{
					w.WriteStartObject(kind);
					foreach (var kv in Values)
						if (kind == "int" && kv.Value is int i) w.WriteNumber(kv.Key, i);
						else if (kind == "float" && kv.Value is float f) w.WriteNumber(kv.Key, f);
						else if (kind == "string" && kv.Value is string s) w.WriteString(kv.Key, s);
					w.WriteEndObject();
				}
				w.WriteEndObject();
			}
			Directory.CreateDirectory(Path.GetDirectoryName(sFile));
			File.WriteAllBytes(sFile, ms.ToArray());
		}
	}

	public static class JsonUtility
	{
		public static string ToJson(object obj) { return ToJson(obj, false); }
		public static string ToJson(object obj, bool prettyPrint)
		{
			if (obj == null) return "";
			var ms = new MemoryStream();
			var options = new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4, Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (var w = new Utf8JsonWriter(ms, options)) WriteObject(w, obj, 0);
			return Encoding.UTF8.GetString(ms.ToArray());
		}

		public static T FromJson<T>(string json) { return (T)FromJson(json, typeof(T)); }
		public static object FromJson(string json, Type type)
		{
			if (string.IsNullOrEmpty(json)) return null;
			try
			{
				using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true }))
				{
					if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
					return Read(doc.RootElement, type, null);
				}
			}
			catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
		}

		static void WriteObject(Utf8JsonWriter w, object obj, int depth)
		{
			w.WriteStartObject();
			foreach (FieldInfo f in Serial.SerializedFields(obj.GetType()))
			{
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType, depth + 1);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
		{
			Type elem = Serial.ElementType(t);
			if (t == typeof(string)) w.WriteStringValue((string)v ?? "");
			else if (t == typeof(bool)) w.WriteBooleanValue((bool)v);
			else if (t == typeof(float) || t == typeof(double))
			{
				double d = System.Convert.ToDouble(v, CultureInfo.InvariantCulture);
				if (double.IsFinite(d)) { if (t == typeof(float)) w.WriteNumberValue((float)v); else w.WriteNumberValue(d); }
				else w.WriteStringValue(d.ToString(CultureInfo.InvariantCulture));
			}
			else if (t == typeof(ulong)) w.WriteNumberValue((ulong)v);
			else if (t.IsEnum || t.IsPrimitive) w.WriteNumberValue(System.Convert.ToInt64(v, CultureInfo.InvariantCulture));
			else if (typeof(Object).IsAssignableFrom(t))
			{
				w.WriteStartObject();
				w.WriteNumber("instanceID", Object.IsAlive(v as Object) ? ((Object)v).GetInstanceID() : 0);
				w.WriteEndObject();
			}
			else if (elem != null)
			{
				w.WriteStartArray();
				if (v != null) foreach (object e in (IList)v) WriteValue(w, e, elem, depth);
				w.WriteEndArray();
			}
			else if (depth > 10) { w.WriteStartObject(); w.WriteEndObject(); }
			else WriteObject(w, v ?? Serial.Create(t), depth);
		}

		static object Read(JsonElement v, Type t, object cur)
		{
			Type elem = Serial.ElementType(t);
			if (v.ValueKind == JsonValueKind.Null) return t.IsValueType ? cur ?? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return v.ValueKind == JsonValueKind.String ? v.GetString() : v.GetRawText();
			if (t == typeof(bool)) return v.ValueKind == JsonValueKind.Number ? v.GetDouble() != 0 : v.GetBoolean();
			if (t.IsEnum)
				return v.ValueKind == JsonValueKind.String ? Enum.Parse(t, v.GetString(), true) : Enum.ToObject(t, v.GetInt64());
			if (t.IsPrimitive)
			{
				object n = v.ValueKind == JsonValueKind.String ? v.GetString()
					: t != typeof(float) && t != typeof(double) && v.TryGetInt64(out long l) ? l : (object)v.GetDouble();
				if (n is double d && t != typeof(float) && t != typeof(double)) n = Math.Truncate(d);
				return System.Convert.ChangeType(n, t, CultureInfo.InvariantCulture);
			}
			if (typeof(Object).IsAssignableFrom(t)) return cur;
			if (elem != null)
			{
				if (v.ValueKind != JsonValueKind.Array) return cur;
				var items = new List<object>();
				foreach (JsonElement e in v.EnumerateArray()) items.Add(Read(e, elem, null));
				IList list = t.IsArray ? Array.CreateInstance(elem, items.Count) : (IList)Activator.CreateInstance(t);
				for (int i = 0; i < items.Count; i++) if (t.IsArray) list[i] = items[i]; else list.Add(items[i]);
				return list;
			}
			if (v.ValueKind != JsonValueKind.Object) return cur;
			object obj = cur ?? Serial.Create(t);
			foreach (FieldInfo f in Serial.SerializedFields(t))
				if (v.TryGetProperty(f.Name, out JsonElement fv)) f.SetValue(obj, Read(fv, f.FieldType, f.GetValue(obj)));
			return obj;
		}
	}
}
