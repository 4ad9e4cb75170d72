// Stand-in for Unity's JsonUtility (on System.Text.Json, fields only) and PlayerPrefs (a JSON file).
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;
using System.Text.Json.Serialization.Metadata;

namespace UnityEngine
{
	public static class JsonUtility
	{
		static readonly JsonSerializerOptions compact = Options(false);
		static readonly JsonSerializerOptions pretty = Options(true);

		public static string ToJson(object obj, bool prettyPrint = false)
		{
			return obj == null ? "" : JsonSerializer.Serialize(obj, obj.GetType(), prettyPrint ? pretty : compact);
		}

		public static T FromJson<T>(string json)
		{
			return string.IsNullOrEmpty(json) ? default : JsonSerializer.Deserialize<T>(json, compact);
		}

		static JsonSerializerOptions Options(bool indented)
		{
			return new JsonSerializerOptions
			{
				WriteIndented = indented,
				TypeInfoResolver = new DefaultJsonTypeInfoResolver { Modifiers = { UseFields } },
			};
		}

		// Unity's rules: public fields and [SerializeField] ones, base class first; no properties,
		// no [NonSerialized], readonly or static fields. References to engine objects are left out.
		static void UseFields(JsonTypeInfo info)
		{
			if (info.Kind != JsonTypeInfoKind.Object)
			{
				return;
			}
			info.Properties.Clear();
			List<Type> types = new List<Type>();
			for (Type t = info.Type; t != null && t != typeof(object); t = t.BaseType)
			{
				types.Insert(0, t);
			}
			foreach (Type t in types)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if ((f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute)) && !f.IsInitOnly
						&& !typeof(Object).IsAssignableFrom(f.FieldType))
					{
						JsonPropertyInfo p = info.CreateJsonPropertyInfo(f.FieldType, f.Name);
						p.Get = f.GetValue;
						p.Set = f.SetValue;
						info.Properties.Add(p);
					}
				}
			}
		}
	}

	// Kept in PlayerPrefs.json under Application.persistentDataPath, written on every change.
	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints = new Dictionary<string, int>();
			public Dictionary<string, float> floats = new Dictionary<string, float>();
			public Dictionary<string, string> strings = new Dictionary<string, string>();
		}

		static readonly object gate = new object();
		static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true, WriteIndented = true };
		static string folder;
		static Store store;

		// Called under the lock; reloads when the host moved persistentDataPath.
		static Store Current()
		{
			string path = Application.persistentDataPath;
			if (store == null || path != folder)
			{
				folder = path;
				string file = Path.Combine(folder, "PlayerPrefs.json");
				store = File.Exists(file) ? JsonSerializer.Deserialize<Store>(File.ReadAllText(file), options) : new Store();
			}
			return store;
		}

		static void Write()
		{
			Directory.CreateDirectory(folder);
			File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), JsonSerializer.Serialize(store, options));
		}

		static T Get<T>(Func<Store, Dictionary<string, T>> pick, string key, T defaultValue)
		{
			lock (gate)
			{
				return pick(Current()).TryGetValue(key, out T value) ? value : defaultValue;
			}
		}

		static void Set<T>(Func<Store, Dictionary<string, T>> pick, string key, T value)
		{
			lock (gate)
			{
				Remove(Current(), key);
				pick(store)[key] = value;
				Write();
			}
		}

		static void Remove(Store s, string key)
		{
			s.ints.Remove(key);
			s.floats.Remove(key);
			s.strings.Remove(key);
		}

		public static int GetInt(string key, int defaultValue) => Get(s => s.ints, key, defaultValue);
		public static void SetInt(string key, int value) => Set(s => s.ints, key, value);
		public static float GetFloat(string key, float defaultValue) => Get(s => s.floats, key, defaultValue);
		public static void SetFloat(string key, float value) => Set(s => s.floats, key, value);
		public static string GetString(string key, string defaultValue) => Get(s => s.strings, key, defaultValue);
		public static string GetString(string key) => GetString(key, "");
		public static void SetString(string key, string value) => Set(s => s.strings, key, value);

		public static bool HasKey(string key)
		{
			lock (gate)
			{
				Store s = Current();
				return s.ints.ContainsKey(key) || s.floats.ContainsKey(key) || s.strings.ContainsKey(key);
			}
		}
	}
}
