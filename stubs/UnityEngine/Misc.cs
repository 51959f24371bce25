// Stand-in for the Unity engine's services (UnityEngine.Application, PlayerPrefs, Resources, JsonUtility, Debug)
// and the inspector attributes: in-memory stores the host can read and fill, no files, no browser.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine {

	/// <summary>A desktop player outside any web page: absoluteURL is always empty.</summary>
	public static class Application {
		/// <summary>Host: every URL the game asked to open, in order.</summary>
		public static readonly List<string> OpenedUrls = new List<string>();

		static Application() {
			EngineLoop.Resetting += OpenedUrls.Clear;
		}

		/// <summary>Not a web page, so there is no URL: always "", with no way to change it.</summary>
		public static string absoluteURL { get { return ""; } }

		/// <summary>
		/// A fixed string here, while Unity returns the version of the engine that is running.
		/// </summary>
		public static string unityVersion { get { return "5.6.7f1"; } }

		/// <summary>
		/// Prints and records the URL without opening anything, unlike Unity, which hands it to the
		/// system's browser or handler.
		/// </summary>
		public static void OpenURL(string url) {
			Console.WriteLine("OpenURL: " + url);
			OpenedUrls.Add(url);
		}
	}

	/// <summary>Saved settings, kept in memory only.</summary>
	public static class PlayerPrefs {
		static readonly Dictionary<string, object> values = new Dictionary<string, object>();

		static PlayerPrefs() {
			EngineLoop.Resetting += DeleteAll;
		}

		public static void SetInt(string key, int value) { values[key] = value; }
		public static void SetString(string key, string value) { values[key] = value; }

		public static int GetInt(string key) { return GetInt(key, 0); }
		public static string GetString(string key) { return GetString(key, ""); }

		public static int GetInt(string key, int defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is int ? (int)v : defaultValue;
		}

		public static string GetString(string key, string defaultValue) {
			object v;
			return values.TryGetValue(key, out v) && v is string ? (string)v : defaultValue;
		}

		public static bool HasKey(string key) { return values.ContainsKey(key); }
		public static void DeleteKey(string key) { values.Remove(key); }
		public static void DeleteAll() { values.Clear(); }
		/// <summary>
		/// Does nothing, since values live only in memory, while Unity writes the prefs to disk
		/// here.
		/// </summary>
		public static void Save() { }
	}

	/// <summary>
	/// Assets the host registers under paths ("Characters/Team1/Soldier"); Load finds one, LoadAll a
	/// folder (direct children and deeper). A GameObject also answers for the components it carries.
	/// </summary>
	public static class Resources {
		static readonly List<KeyValuePair<string, Object>> assets = new List<KeyValuePair<string, Object>>();

		static Resources() {
			EngineLoop.Resetting += assets.Clear;
		}

		/// <summary>Host: makes the asset loadable under the path (one of the same type there is replaced).</summary>
		public static void Register(string path, Object asset) {
			path = Norm(path);
			assets.RemoveAll(a => a.Key == path && (object)a.Value != null && (object)asset != null && a.Value.GetType() == asset.GetType());
			assets.Add(new KeyValuePair<string, Object>(path, asset));
		}

		public static Object Load(string path) {
			return Load(path, typeof(Object));
		}

		public static T Load<T>(string path) where T : Object {
			return Load(path, typeof(T)) as T;
		}

		public static Object Load(string path, Type systemTypeInstance) {
			path = Norm(path);
			foreach (KeyValuePair<string, Object> a in assets) {
				if (a.Key != path)
					continue;
				Object found = Match(a.Value, systemTypeInstance);
				if (found != null)
					return found;
			}
			return null;
		}

		public static T[] LoadAll<T>(string path) where T : Object {
			path = Norm(path);
			string prefix = path.Length == 0 ? "" : path + "/";
			List<T> found = new List<T>();
			foreach (KeyValuePair<string, Object> a in assets) {
				if (a.Key != path && !a.Key.StartsWith(prefix, StringComparison.Ordinal))
					continue;
				T t = Match(a.Value, typeof(T)) as T;
				if (t != null)
					found.Add(t);
			}
			return found.ToArray();
		}

		static Object Match(Object asset, Type type) {
			if (asset == null)
				return null;
			if (type.IsInstanceOfType(asset))
				return asset;
			GameObject go = asset as GameObject;
			if (go != null && typeof(Component).IsAssignableFrom(type)) {
				Component c = go.GetComponent(type);
				if (c != null)
					return c;
			}
			return null;
		}

		static string Norm(string path) {
			return (path ?? "").Replace('\\', '/').Trim('/');
		}
	}

	/// <summary>JSON to and from the public (and [SerializeField]) fields of [Serializable] classes.</summary>
	public static class JsonUtility {
		public static T FromJson<T>(string json) {
			if (string.IsNullOrEmpty(json))
				return (T)(object)null;
			using (JsonDocument doc = JsonDocument.Parse(json)) {
				if (doc.RootElement.ValueKind != JsonValueKind.Object)
					throw new ArgumentException("JSON must represent an object type.");
				return (T)Read(doc.RootElement, typeof(T));
			}
		}

		public static string ToJson(object obj) {
			if (obj == null)
				return "";
			JsonWriterOptions options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
			using (MemoryStream stream = new MemoryStream()) {
				using (Utf8JsonWriter writer = new Utf8JsonWriter(stream, options))
					WriteObject(writer, obj);
				return Encoding.UTF8.GetString(stream.ToArray());
			}
		}

		static IEnumerable<FieldInfo> Fields(Type type) {
			foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)) {
				if (f.IsInitOnly || f.IsDefined(typeof(NonSerializedAttribute), false))
					continue;
				if (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)
					continue;
				if (!Supported(f.FieldType))
					continue;
				yield return f;
			}
		}

		static bool Supported(Type t) {
			if (t.IsPrimitive || t == typeof(string) || t.IsEnum)
				return true;
			Type element = Element(t);
			if (element != null)
				return Element(element) == null && Supported(element);
			if (typeof(Object).IsAssignableFrom(t) || t.IsAbstract || t.IsInterface)
				return false;
			if (t.IsValueType && t.Namespace == "UnityEngine")
				return true;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static Type Element(Type t) {
			if (t.IsArray)
				return t.GetElementType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return t.GetGenericArguments()[0];
			return null;
		}

		static object Create(Type type) {
			if (type.IsValueType || type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null)
				return Activator.CreateInstance(type, true);
			return RuntimeHelpers.GetUninitializedObject(type);
		}

		static object Read(JsonElement e, Type type) {
			if (type == typeof(string))
				return e.ValueKind == JsonValueKind.String ? e.GetString() : e.ValueKind == JsonValueKind.Null ? null : e.GetRawText();
			if (type == typeof(bool))
				return e.ValueKind == JsonValueKind.True;
			if (type.IsEnum)
				return Enum.ToObject(type, Convert.ToInt64(Number(e), CultureInfo.InvariantCulture));
			if (type.IsPrimitive)
				return Convert.ChangeType(type == typeof(float) || type == typeof(double) ? Number(e) : Math.Round(Number(e)), type, CultureInfo.InvariantCulture);
			Type element = Element(type);
			if (element != null) {
				List<object> items = new List<object>();
				if (e.ValueKind == JsonValueKind.Array)
					foreach (JsonElement item in e.EnumerateArray())
						items.Add(Read(item, element));
				if (type.IsArray) {
					Array array = Array.CreateInstance(element, items.Count);
					for (int i = 0; i < items.Count; i++)
						array.SetValue(items[i], i);
					return array;
				}
				IList list = (IList)Activator.CreateInstance(type);
				foreach (object item in items)
					list.Add(item);
				return list;
			}
			object obj = Create(type);
			if (e.ValueKind != JsonValueKind.Object)
				return obj;
			foreach (FieldInfo f in Fields(type)) {
				JsonElement value;
				if (e.TryGetProperty(f.Name, out value))
					f.SetValue(obj, Read(value, f.FieldType));
			}
			return obj;
		}

		static double Number(JsonElement e) {
			if (e.ValueKind == JsonValueKind.Number)
				return e.GetDouble();
			if (e.ValueKind == JsonValueKind.True)
				return 1;
			return 0;
		}

		static void WriteObject(Utf8JsonWriter w, object obj) {
			w.WriteStartObject();
			foreach (FieldInfo f in Fields(obj.GetType())) {
				w.WritePropertyName(f.Name);
				WriteValue(w, f.GetValue(obj), f.FieldType);
			}
			w.WriteEndObject();
		}

		static void WriteValue(Utf8JsonWriter w, object value, Type type) {
			if (type == typeof(string)) {
				w.WriteStringValue((string)value ?? "");
			} else if (type == typeof(bool)) {
				w.WriteBooleanValue((bool)value);
			} else if (type.IsEnum) {
				w.WriteNumberValue(Convert.ToInt64(value, CultureInfo.InvariantCulture));
			} else if (type == typeof(float)) {
				w.WriteNumberValue((float)value);
			} else if (type == typeof(double)) {
				w.WriteNumberValue((double)value);
			} else if (type.IsPrimitive) {
				w.WriteNumberValue(Convert.ToDecimal(value, CultureInfo.InvariantCulture));
			} else if (Element(type) != null) {
				Type element = Element(type);
				w.WriteStartArray();
				if (value != null)
					foreach (object item in (IEnumerable)value)
						WriteValue(w, item, element);
				w.WriteEndArray();
			} else {
				WriteObject(w, value ?? Create(type));
			}
		}
	}

	/// <summary>Each message is written to stdout and kept in Debug.Output (warnings and errors prefixed).</summary>
	public static class Debug {
		/// <summary>Host: the messages logged since the host last cleared it.</summary>
		public static readonly List<string> Output = new List<string>();

		static Debug() {
			EngineLoop.Resetting += Output.Clear;
		}

		static string Text(object message) {
			return message == null ? "Null" : message.ToString();
		}

		static void Emit(string line) {
			Output.Add(line);
			Console.WriteLine(line);
		}

		public static void Log(object message) { Emit(Text(message)); }
		public static void LogWarning(object message) { Emit("Warning: " + Text(message)); }
		public static void LogError(object message) { Emit("Error: " + Text(message)); }

		/// <summary>
		/// Keeps only the exception's type name and message, while Unity's log entry also holds its
		/// stack trace.
		/// </summary>
		public static void LogException(Exception exception) {
			Emit("Error: " + exception.GetType().Name + ": " + exception.Message);
		}

		/// <summary>
		/// Draws nothing, while in Unity the line shows in the editor's Scene view.
		/// </summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
	}

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = true)]
	public class HeaderAttribute : Attribute {
		/// <summary>
		/// The header text is dropped, while Unity's HeaderAttribute keeps it in its header field.
		/// </summary>
		public HeaderAttribute(string header) { }
	}

	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public class SpaceAttribute : Attribute { }

	[AttributeUsage(AttributeTargets.Field, Inherited = true, AllowMultiple = false)]
	public class TooltipAttribute : Attribute {
		public TooltipAttribute(string tooltip) { }
	}

	public class HideInInspector : Attribute { }

	/// <summary>Private fields with it are copied by Instantiate and written by JsonUtility.</summary>
	public class SerializeField : Attribute { }

	[AttributeUsage(AttributeTargets.Class, Inherited = true, AllowMultiple = true)]
	public class RequireComponent : Attribute {
		/// <summary>
		/// The required type is dropped here, while Unity's attribute keeps it, and the editor adds
		/// that component along with this one.
		/// </summary>
		public RequireComponent(Type requiredComponent) { }
	}

	[AttributeUsage(AttributeTargets.Class, Inherited = false, AllowMultiple = false)]
	public class AddComponentMenu : Attribute {
		public AddComponentMenu(string menuName) { }
	}
}
