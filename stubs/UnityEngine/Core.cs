// Stand-in for the Unity engine's core object model and frame loop (UnityEngine.Object, GameObject, Component,
// Behaviour, MonoBehaviour, Transform, coroutines, Time, messages by name): plain C# objects that the host drives
// frame by frame through EngineLoop.Step; no native engine behind them.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	public enum Space { World = 0, Self = 1 }

	public class Object {
		static int s_NextId;
		readonly int m_InstanceId;
		internal bool destroyed;
		internal bool destroyQueued;

		public Object() { m_InstanceId = ++s_NextId; }

		public virtual string name { get; set; } = "";

		public static bool operator ==(Object x, Object y) {
			bool xNull = x is null || x.destroyed, yNull = y is null || y.destroyed;
			if (xNull || yNull) return xNull && yNull;
			return ReferenceEquals(x, y);
		}
		public static bool operator !=(Object x, Object y) { return !(x == y); }
		public static implicit operator bool(Object exists) { return !(exists is null) && !exists.destroyed; }
		public override bool Equals(object other) {
			if (other != null && !(other is Object)) return false;
			return this == (Object)other;
		}
		public override int GetHashCode() { return m_InstanceId; }
		public override string ToString() { return destroyed ? "null" : name + " (" + GetType().FullName + ")"; }

		public static void Destroy(Object obj) { EngineLoop.QueueDestroy(obj); }
		public static void Destroy(Object obj, float t) {
			if (t <= 0) EngineLoop.QueueDestroy(obj);
			else EngineLoop.DestroyLater(obj, t);
		}
		public static void DestroyImmediate(Object obj) { EngineLoop.DestroyNow(obj); }

		public static Object Instantiate(Object original) {
			return Cloner.Clone(original, null, true, false, Vector3.zero, Quaternion.identity);
		}
		public static Object Instantiate(Object original, Transform parent) {
			return Cloner.Clone(original, parent, false, false, Vector3.zero, Quaternion.identity);
		}
		public static Object Instantiate(Object original, Vector3 position, Quaternion rotation) {
			return Cloner.Clone(original, null, true, true, position, rotation);
		}
		public static T Instantiate<T>(T original) where T : Object { return (T)Instantiate((Object)original); }
		public static T Instantiate<T>(T original, Transform parent) where T : Object { return (T)Instantiate((Object)original, parent); }
		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object {
			return (T)Instantiate((Object)original, position, rotation);
		}

		public static T FindObjectOfType<T>() where T : Object { return (T)FindObjectOfType(typeof(T)); }
		public static T[] FindObjectsOfType<T>() where T : Object { return FindObjectsOfType(typeof(T)).Cast<T>().ToArray(); }
		public static Object FindObjectOfType(Type type) { return EngineLoop.FindAll(type).FirstOrDefault(); }
		public static Object[] FindObjectsOfType(Type type) {
			List<Object> found = EngineLoop.FindAll(type).ToList();
			Array result = Array.CreateInstance(type, found.Count);
			for (int i = 0; i < found.Count; i++) result.SetValue(found[i], i);
			return (Object[])result;
		}
	}

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal Transform m_Transform;
		internal bool m_ActiveSelf = true;
		internal string m_Tag = "Untagged";
		internal int m_Layer;
		internal bool isAsset;
		// Activation messages sent (active in the scene hierarchy as far as the components know).
		internal bool live;

		public GameObject(string name) : this(name, true) {
			EngineLoop.UpdateActive(this);
		}
		internal GameObject(string name, bool raw) {
			this.name = name;
			m_Transform = new Transform();
			m_Transform.m_GameObject = this;
			this.components.Add(m_Transform);
			EngineLoop.Register(this);
		}

		public GameObject gameObject { get { return this; } }
		public Transform transform { get { return m_Transform; } }
		public bool activeSelf { get { return m_ActiveSelf; } }
		public bool activeInHierarchy {
			get {
				for (Transform t = m_Transform; t != null; t = t.m_Parent) if (!t.m_GameObject.m_ActiveSelf) return false;
				return !destroyed;
			}
		}
		/// <summary>
		/// Any tag string is accepted here, and null becomes "Untagged". Unity throws when a tag
		/// has not been defined in its tag list.
		/// </summary>
		public string tag { get { return m_Tag; } set { m_Tag = value ?? "Untagged"; } }
		/// <summary>
		/// Any int is stored here. Unity only accepts layers 0 to 31 and logs an error for any
		/// other value.
		/// </summary>
		public int layer { get { return m_Layer; } set { m_Layer = value; } }
		/// <summary>
		/// This stub compares the strings directly, so an undefined tag simply gives false. Unity
		/// logs an error when CompareTag is given a tag that is not defined.
		/// </summary>
		public bool CompareTag(string tag) { return m_Tag == tag; }

		public void SetActive(bool value) {
			if (m_ActiveSelf == value) return;
			m_ActiveSelf = value;
			EngineLoop.UpdateActive(this);
		}

		public T AddComponent<T>() where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent(Type componentType) {
			foreach (Type req in EngineLoop.RequiredComponents(componentType))
				if (GetComponent(req) is null) AddComponent(req);
			Component c = EngineLoop.CreateComponent(componentType);
			c.m_GameObject = this;
			components.Add(c);
			if (live) EngineLoop.Activate(c);
			return c;
		}

		public T GetComponent<T>() {
			foreach (Component c in components) if (c is T t) return t;
			return default(T);
		}
		public Component GetComponent(Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c)) return c;
			return null;
		}
		public T[] GetComponents<T>() { return components.OfType<T>().ToArray(); }
		public T GetComponentInChildren<T>() { return GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) {
			foreach (GameObject g in Subtree(includeInactive)) {
				T found = g.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
		public T[] GetComponentsInChildren<T>() { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T>(bool includeInactive) {
			return Subtree(includeInactive).SelectMany(g => g.components.OfType<T>()).ToArray();
		}
		public T GetComponentInParent<T>() {
			for (Transform t = m_Transform; t != null; t = t.m_Parent) {
				if (!t.m_GameObject.activeInHierarchy) continue;
				T found = t.m_GameObject.GetComponent<T>();
				if (found != null) return found;
			}
			return default(T);
		}
		// Depth first, this object first; inactive branches left out unless asked for.
		internal IEnumerable<GameObject> Subtree(bool includeInactive) {
			if (!includeInactive && !activeInHierarchy) yield break;
			yield return this;
			foreach (Transform child in m_Transform.m_Children.ToArray())
				foreach (GameObject g in child.m_GameObject.Subtree(includeInactive)) yield return g;
		}

		public void SendMessage(string methodName) { SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver); }
		public void SendMessage(string methodName, object value, SendMessageOptions options) { SendMessage(methodName, value, true, options); }
		void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options) {
			bool received = EngineLoop.SendTo(this, methodName, value, hasValue, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { SendMessageUpwards(methodName, value, true, options); }
		void SendMessageUpwards(string methodName, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			for (Transform t = m_Transform; t != null; t = t.m_Parent)
				received |= EngineLoop.SendTo(t.m_GameObject, methodName, value, hasValue, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessageUpwards " + methodName + " has no receiver!");
		}
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { BroadcastMessage(methodName, parameter, true, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, false, options); }
		void BroadcastMessage(string methodName, object value, bool hasValue, SendMessageOptions options) {
			bool received = false;
			foreach (GameObject g in Subtree(false).ToList())
				received |= EngineLoop.SendTo(g, methodName, value, hasValue, true);
			if (!received && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("BroadcastMessage " + methodName + " has no receiver!");
		}

		public static GameObject Find(string name) {
			if (name == null) return null;
			if (name.Contains('/')) {
				string[] parts = name.TrimStart('/').Split(new[] { '/' }, 2);
				foreach (GameObject g in EngineLoop.SceneObjects())
					if (g.m_Transform.m_Parent == null && g.name == parts[0]) {
						if (parts.Length == 1) return g;
						Transform t = g.m_Transform.Find(parts[1]);
						if (t != null && t.m_GameObject.activeInHierarchy) return t.m_GameObject;
					}
				return null;
			}
			return EngineLoop.SceneObjects().FirstOrDefault(g => g.name == name);
		}
		/// <summary>
		/// An unknown tag gives null here, and an empty array from FindGameObjectsWithTag. Unity
		/// throws when the tag is not defined.
		/// </summary>
		public static GameObject FindGameObjectWithTag(string tag) { return EngineLoop.SceneObjects().FirstOrDefault(g => g.m_Tag == tag); }
		public static GameObject[] FindGameObjectsWithTag(string tag) { return EngineLoop.SceneObjects().Where(g => g.m_Tag == tag).ToArray(); }
	}

	public class Component : Object {
		internal GameObject m_GameObject;
		internal bool awoken, started, enabledSent, startQueued;

		public GameObject gameObject { get { return m_GameObject; } }
		public Transform transform { get { return m_GameObject?.m_Transform; } }
		public override string name {
			get { return m_GameObject != null ? m_GameObject.name : base.name; }
			set { if (m_GameObject != null) m_GameObject.name = value; else base.name = value; }
		}
		/// <summary>
		/// This stub has only a getter. Unity's Component.tag can also be set, which changes the
		/// tag of its GameObject.
		/// </summary>
		public string tag { get { return m_GameObject.tag; } }
		public bool CompareTag(string tag) { return m_GameObject.CompareTag(tag); }

		public T GetComponent<T>() { return m_GameObject.GetComponent<T>(); }
		public T[] GetComponents<T>() { return m_GameObject.GetComponents<T>(); }
		public T GetComponentInChildren<T>() { return m_GameObject.GetComponentInChildren<T>(false); }
		public T GetComponentInChildren<T>(bool includeInactive) { return m_GameObject.GetComponentInChildren<T>(includeInactive); }
		public T GetComponentInParent<T>() { return m_GameObject.GetComponentInParent<T>(); }

		public void SendMessage(string methodName) { m_GameObject.SendMessage(methodName); }
		public void SendMessageUpwards(string methodName, object value, SendMessageOptions options) { m_GameObject.SendMessageUpwards(methodName, value, options); }
		public void BroadcastMessage(string methodName, object parameter, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, parameter, options); }
		public void BroadcastMessage(string methodName, SendMessageOptions options) { m_GameObject.BroadcastMessage(methodName, options); }
	}

	public class Behaviour : Component {
		internal bool m_Enabled = true;

		public bool enabled {
			get { return m_Enabled; }
			set {
				if (m_Enabled == value) return;
				m_Enabled = value;
				EngineLoop.EnabledChanged(this);
			}
		}
		public bool isActiveAndEnabled { get { return m_Enabled && m_GameObject != null && m_GameObject.live && !destroyed; } }
	}

	/// <summary>
	/// This stub offers only the IEnumerator forms of StartCoroutine and StopCoroutine and a
	/// one-shot Invoke. Unity's MonoBehaviour also has string forms of both coroutine methods,
	/// StopAllCoroutines, InvokeRepeating, CancelInvoke and IsInvoking.
	/// </summary>
	public class MonoBehaviour : Behaviour {
		public bool useGUILayout { get; set; } = true;

		public Coroutine StartCoroutine(IEnumerator routine) { return EngineLoop.StartRoutine(this, routine); }
		public void StopCoroutine(IEnumerator routine) {
			foreach (Coroutine c in EngineLoop.coroutines.Where(c => c.owner == this && c.root == routine).ToList()) EngineLoop.StopRoutine(c);
		}

		public void Invoke(string methodName, float time) { EngineLoop.AddInvoke(this, methodName, time, -1); }
	}

	public class Transform : Component, IEnumerable {
		internal Vector3 m_LocalPosition;
		internal Quaternion m_LocalRotation = Quaternion.identity;
		internal Vector3 m_LocalScale = Vector3.one;
		internal Transform m_Parent;
		internal readonly List<Transform> m_Children = new List<Transform>();

		internal Transform() { }

		/// <summary>
		/// Here localPosition can only be written and localScale only read, and there is no
		/// localRotation. In Unity all three can be both read and written.
		/// </summary>
		public Vector3 localPosition { set { m_LocalPosition = value; } }
		public Vector3 localScale { get { return m_LocalScale; } }
		public Vector3 position {
			get { return m_Parent == null ? m_LocalPosition : m_Parent.TransformPoint(m_LocalPosition); }
			set { m_LocalPosition = m_Parent == null ? value : m_Parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return m_Parent == null ? m_LocalRotation : m_Parent.rotation * m_LocalRotation; }
			set { m_LocalRotation = Quaternion.Normalize(m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value); }
		}
		public Vector3 lossyScale {
			get { return m_Parent == null ? m_LocalScale : Vector3.Scale(m_Parent.lossyScale, m_LocalScale); }
		}
		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } set { rotation = Quaternion.FromToRotation(Vector3.right, value); } }
		public Vector3 up { get { return rotation * Vector3.up; } }

		public Transform parent { get { return m_Parent; } }
		public Transform root {
			get {
				Transform t = this;
				while (t.m_Parent != null) t = t.m_Parent;
				return t;
			}
		}
		public int childCount { get { return m_Children.Count; } }
		public Transform GetChild(int index) { return m_Children[index]; }
		public IEnumerator GetEnumerator() { return m_Children.ToArray().GetEnumerator(); }

		public void SetParent(Transform parent) { SetParent(parent, true); }
		public void SetParent(Transform parent, bool worldPositionStays) {
			if (ReferenceEquals(parent, m_Parent)) return;
			for (Transform t = parent; t != null; t = t.m_Parent)
				if (ReferenceEquals(t, this)) { Debug.LogError("Cannot make a transform a child of itself or of its children."); return; }
			Vector3 wp = position, ls = lossyScale;
			Quaternion wr = rotation;
			if (m_Parent != null) EngineLoop.RemoveRef(m_Parent.m_Children, this);
			m_Parent = parent;
			parent?.m_Children.Add(this);
			if (worldPositionStays) {
				position = wp;
				rotation = wr;
				Vector3 ps = parent == null ? Vector3.one : parent.lossyScale;
				m_LocalScale = new Vector3(Div(ls.x, ps.x), Div(ls.y, ps.y), Div(ls.z, ps.z));
			}
			EngineLoop.UpdateActive(m_GameObject);
		}
		static float Div(float a, float b) { return Math.Abs(b) < 1e-12f ? a : a / b; }
		public void DetachChildren() { foreach (Transform c in m_Children.ToArray()) c.SetParent(null, true); }
		public Transform Find(string n) {
			Transform t = this;
			foreach (string part in n.Split('/')) {
				if (part.Length == 0) continue;
				t = t.m_Children.FirstOrDefault(c => c.m_GameObject.name == part);
				if (t == null) return null;
			}
			return t;
		}
		public bool IsChildOf(Transform parent) {
			for (Transform t = this; t != null; t = t.m_Parent) if (ReferenceEquals(t, parent)) return true;
			return false;
		}

		public void LookAt(Transform target) { LookAt(target.position, Vector3.up); }
		public void LookAt(Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt(Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d.sqrMagnitude > 1e-12f) rotation = Quaternion.LookRotation(d, worldUp);
		}

		public Vector3 TransformPoint(Vector3 p) {
			Vector3 local = m_LocalPosition + m_LocalRotation * Vector3.Scale(m_LocalScale, p);
			return m_Parent == null ? local : m_Parent.TransformPoint(local);
		}
		public Vector3 InverseTransformPoint(Vector3 p) {
			Vector3 q = m_Parent == null ? p : m_Parent.InverseTransformPoint(p);
			Vector3 v = Quaternion.Inverse(m_LocalRotation) * (q - m_LocalPosition);
			return new Vector3(Div(v.x, m_LocalScale.x), Div(v.y, m_LocalScale.y), Div(v.z, m_LocalScale.z));
		}
	}

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction {
		internal MonoBehaviour owner;
		internal IEnumerator root;
		internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
		internal bool done;
		internal EngineLoop.Wait wait;
		internal int resumeFrame;
		internal double resumeTime;
		internal readonly List<Coroutine> waiters = new List<Coroutine>();

		internal Coroutine() { }
	}

	public sealed class WaitForSeconds : YieldInstruction {
		internal readonly float m_Seconds;
		public WaitForSeconds(float seconds) { m_Seconds = seconds; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }

	public sealed class WaitForFixedUpdate : YieldInstruction { }

	public abstract class CustomYieldInstruction : IEnumerator {
		public abstract bool keepWaiting { get; }
		public object Current { get { return null; } }
		public bool MoveNext() { return keepWaiting; }
		public virtual void Reset() { }
	}

	public class WaitForSecondsRealtime : CustomYieldInstruction {
		double m_WaitUntil = -1;
		public float waitTime { get; set; }

		public WaitForSecondsRealtime(float time) { waitTime = time; }

		public override bool keepWaiting {
			get {
				// Time here is counted in Time.s_Unscaled, which moves by EngineLoop.FrameTime at
				// the end of each Step, rather than in wall-clock time as Unity's
				// realtimeSinceStartup does. For example, a 0.05 s wait with FrameTime 0.02 is
				// first checked when the coroutine reaches it. It still waits after one and two
				// Steps (0.02 and 0.04) and ends on the third (0.06).
				if (m_WaitUntil < 0) m_WaitUntil = Time.s_Unscaled + waitTime;
				bool wait = Time.s_Unscaled + 1e-5 < m_WaitUntil;
				if (!wait) m_WaitUntil = -1;
				return wait;
			}
		}
		public override void Reset() { m_WaitUntil = -1; }
	}

	public static class Time {
		internal static double s_Time, s_Unscaled;
		internal static float s_Delta = 0.02f, s_TimeScale = 1f, s_Fixed = 0.02f;
		internal static int s_Frame;

		/// <summary>
		/// This value stays at the frame's start during FixedUpdate. Unity returns Time.fixedTime
		/// there instead.
		/// </summary>
		public static float time { get { return (float)s_Time; } }
		/// <summary>
		/// Each frame this is FrameTime times timeScale, set at the top of Step. Unity gives the
		/// measured length of the last frame instead.
		/// </summary>
		public static float deltaTime { get { return s_Delta; } }
		/// <summary>
		/// This advances by FrameTime per Step, not by real elapsed time as in Unity.
		/// </summary>
		public static float unscaledTime { get { return (float)s_Unscaled; } }
		/// <summary>
		/// This stub has only a getter. Unity's Time.timeScale can also be set.
		/// </summary>
		public static float timeScale { get { return s_TimeScale; } }
		public static int frameCount { get { return s_Frame; } }
	}

	// The host's side of the engine: runs frames, keeps the scene, timers, coroutines and the message tables.
	public static class EngineLoop {
		public static float FrameTime = 0.02f;
		public static event Action Resetting;

		internal enum Wait { Frame, Seconds, Fixed, EndOfFrame, Coroutine }
		enum Phase { Idle, Early, Fixed, Update, Late, EndOfFrame }

		sealed class Timer {
			public double due, repeat = -1;
			public MonoBehaviour owner;
			public string method;
			public Object target;
		}

		sealed class AssetScope : IDisposable {
			bool closed;
			public void Dispose() {
				if (closed) return;
				closed = true;
				if (s_AssetDepth > 0) s_AssetDepth--;
			}
		}

		static readonly List<GameObject> s_Scene = new List<GameObject>();
		static readonly List<GameObject> s_Assets = new List<GameObject>();
		static List<Component> s_PendingStart = new List<Component>();
		static readonly List<Object> s_DestroyQueue = new List<Object>();
		static readonly List<Timer> s_Timers = new List<Timer>();
		internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static int s_AssetDepth;
		static double s_FixedAccumulator;
		static Phase s_Phase = Phase.Idle;

		// ---- host API ----

		public static void Step() {
			Time.s_Frame++;
			Time.s_Delta = FrameTime * Time.s_TimeScale;
			try {
				s_Phase = Phase.Early;
				// Destroys asked for between frames (by the host, or in an Awake it caused) land first.
				ProcessDestroys();
				RunTimers();
				RunStarts();
				s_Phase = Phase.Fixed;
				RunFixed();
				s_Phase = Phase.Update;
				CallAll("Update");
				RunCoroutines(Phase.Update);
				s_Phase = Phase.Late;
				CallAll("LateUpdate");
				IMGUIHost.RunFrame(() => CallAll("OnGUI"));
				s_Phase = Phase.EndOfFrame;
				RunCoroutines(Phase.EndOfFrame);
				ProcessDestroys();
			} finally {
				s_Phase = Phase.Idle;
			}
			Time.s_Time += Time.s_Delta;
			Time.s_Unscaled += FrameTime;
		}

		public static void Run(float seconds) {
			double elapsed = 0;
			while (elapsed + 1e-6 < seconds) {
				Step();
				elapsed += FrameTime;
			}
		}

		public static void Reset() {
			foreach (GameObject g in s_Scene.Concat(s_Assets).ToList()) {
				foreach (Component c in g.components) c.destroyed = true;
				g.live = false;
				g.destroyed = true;
			}
			s_Scene.Clear();
			s_Assets.Clear();
			s_PendingStart.Clear();
			s_DestroyQueue.Clear();
			s_Timers.Clear();
			foreach (Coroutine c in coroutines) c.done = true;
			coroutines.Clear();
			s_AssetDepth = 0;
			s_FixedAccumulator = 0;
			s_Phase = Phase.Idle;
			FrameTime = 0.02f;
			Time.s_Time = 0;
			Time.s_Unscaled = 0;
			Time.s_Frame = 0;
			Time.s_TimeScale = 1f;
			Time.s_Fixed = 0.02f;
			Time.s_Delta = FrameTime;
			Resetting?.Invoke();
		}

		public static IDisposable Assets() {
			s_AssetDepth++;
			return new AssetScope();
		}

		// Calls the message on every enabled Behaviour or plain Component of go that has it; no receiver error.
		internal static void SendToAll(GameObject go, string message, object arg) {
			if (go is null || !go.live) return;
			foreach (Component c in go.components.ToArray()) {
				if (c.destroyed || (c is Behaviour b && !b.m_Enabled)) continue;
				Deliver(c, message, arg, true);
			}
		}

		// ---- scene registry ----

		internal static void Register(GameObject go) {
			if (s_AssetDepth > 0) {
				go.isAsset = true;
				s_Assets.Add(go);
			} else {
				s_Scene.Add(go);
			}
		}

		internal static IEnumerable<GameObject> SceneObjects() {
			return s_Scene.Where(g => !g.destroyed && g.activeInHierarchy).ToList();
		}

		internal static IEnumerable<Object> FindAll(Type type) {
			foreach (GameObject g in SceneObjects()) {
				if (type.IsInstanceOfType(g)) { yield return g; continue; }
				foreach (Component c in g.components.ToArray())
					if (!c.destroyed && type.IsInstanceOfType(c)) yield return c;
			}
		}

		internal static Component CreateComponent(Type type) {
			if (!typeof(Component).IsAssignableFrom(type) || type.IsAbstract)
				throw new ArgumentException("AddComponent asking for invalid type " + type);
			try {
				return (Component)Activator.CreateInstance(type, true);
			} catch (MissingMethodException) {
				return (Component)RuntimeHelpers.GetUninitializedObject(type);
			}
		}

		internal static IEnumerable<Type> RequiredComponents(Type type) {
			foreach (Attribute a in type.GetCustomAttributes(true).OfType<Attribute>()) {
				if (a.GetType().Name != "RequireComponent" && a.GetType().Name != "RequireComponentAttribute") continue;
				foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
					if (f.FieldType == typeof(Type) && f.GetValue(a) is Type t && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract)
						yield return t;
			}
		}

		// ---- activation ----

		internal static void UpdateActive(GameObject go) {
			if (go is null || go.destroyed) return;
			bool want = !go.isAsset && go.activeInHierarchy;
			if (want && !go.live) {
				go.live = true;
				foreach (Component c in go.components.ToArray()) {
					if (!go.live) break;
					if (!c.destroyed) Activate(c);
				}
			} else if (!want && go.live) {
				go.live = false;
				foreach (Component c in go.components.ToArray()) Deactivate(c);
			}
			foreach (Transform child in go.m_Transform.m_Children.ToArray()) UpdateActive(child.m_GameObject);
		}

		internal static void Activate(Component c) {
			if (c is Transform) { c.awoken = c.started = true; return; }
			if (!c.awoken) {
				c.awoken = true;
				CallMessage(c, "Awake");
			}
			if (c.destroyed || !c.m_GameObject.live) return;
			if (IsEnabled(c) && !c.enabledSent) {
				c.enabledSent = true;
				CallMessage(c, "OnEnable");
			}
			if (!c.started && !c.startQueued && !c.destroyed) {
				c.startQueued = true;
				s_PendingStart.Add(c);
			}
		}

		static void Deactivate(Component c) {
			if (c.enabledSent) {
				c.enabledSent = false;
				CallMessage(c, "OnDisable");
			}
			if (c is MonoBehaviour mb) StopRoutines(mb);
		}

		internal static void EnabledChanged(Behaviour b) {
			if (b.destroyed || b.m_GameObject == null || !b.m_GameObject.live || !b.awoken) return;
			if (b.m_Enabled && !b.enabledSent) {
				b.enabledSent = true;
				CallMessage(b, "OnEnable");
				if (!b.started && !b.startQueued) {
					b.startQueued = true;
					s_PendingStart.Add(b);
				}
			} else if (!b.m_Enabled && b.enabledSent) {
				b.enabledSent = false;
				CallMessage(b, "OnDisable");
			}
		}

		static bool IsEnabled(Component c) { return !(c is Behaviour b) || b.m_Enabled; }

		// ---- destruction ----

		internal static void QueueDestroy(Object obj) {
			if (obj is null || obj.destroyed || obj.destroyQueued) return;
			obj.destroyQueued = true;
			s_DestroyQueue.Add(obj);
		}

		internal static void DestroyLater(Object obj, float t) {
			if (obj is null || obj.destroyed) return;
			s_Timers.Add(new Timer { due = Time.s_Time + t, target = obj });
		}

		static void ProcessDestroys() {
			while (s_DestroyQueue.Count > 0) {
				Object[] batch = s_DestroyQueue.ToArray();
				s_DestroyQueue.Clear();
				foreach (Object o in batch) DestroyNow(o);
			}
		}

		internal static void DestroyNow(Object obj) {
			if (obj is null || obj.destroyed) return;
			if (obj is GameObject go) {
				List<GameObject> all = go.Subtree(true).ToList();
				foreach (GameObject g in all) {
					if (!g.live) continue;
					g.live = false;
					foreach (Component c in g.components.ToArray()) Deactivate(c);
				}
				foreach (GameObject g in all) {
					foreach (Component c in g.components.ToArray()) {
						if (c.awoken && !c.destroyed) CallMessage(c, "OnDestroy");
						Forget(c);
					}
					g.destroyed = true;
					RemoveRef(g.isAsset ? s_Assets : s_Scene, g);
				}
				if (go.m_Transform.m_Parent != null) RemoveRef(go.m_Transform.m_Parent.m_Children, go.m_Transform);
			} else if (obj is Transform) {
				Debug.LogError("Destroying the transform component is not allowed.");
			} else if (obj is Component comp) {
				if (comp.m_GameObject != null && comp.m_GameObject.live) Deactivate(comp);
				if (comp.awoken) CallMessage(comp, "OnDestroy");
				Forget(comp);
				if (comp.m_GameObject != null) RemoveRef(comp.m_GameObject.components, comp);
			} else {
				obj.destroyed = true;
			}
		}

		internal static void RemoveRef<T>(List<T> list, T item) where T : class {
			int i = list.FindIndex(x => ReferenceEquals(x, item));
			if (i >= 0) list.RemoveAt(i);
		}

		static void Forget(Component c) {
			c.destroyed = true;
			if (c is MonoBehaviour mb) {
				StopRoutines(mb);
				s_Timers.RemoveAll(t => ReferenceEquals(t.owner, mb));
			}
		}

		// ---- the frame ----

		static void RunTimers() {
			List<Timer> due = s_Timers.Where(t => t.due <= Time.s_Time + 1e-6).OrderBy(t => t.due).ToList();
			foreach (Timer t in due) {
				if (!s_Timers.Contains(t)) continue;
				if (!(t.target is null)) {
					s_Timers.Remove(t);
					QueueDestroy(t.target);
					continue;
				}
				MonoBehaviour owner = t.owner;
				if (owner.destroyed) { s_Timers.Remove(t); continue; }
				if (t.repeat > 0) t.due += t.repeat;
				else s_Timers.Remove(t);
				if (!owner.m_GameObject.live) continue;
				MethodInfo m = FindMessage(owner.GetType(), t.method);
				if (m == null) Debug.LogError("Trying to Invoke method: " + owner.GetType().Name + "." + t.method + " couldn't be called.");
				else Call(owner, m, null);
			}
		}

		static void RunStarts() {
			for (int round = 0; round < 100 && s_PendingStart.Count > 0; round++) {
				List<Component> batch = s_PendingStart;
				s_PendingStart = new List<Component>();
				List<Component> waiting = new List<Component>();
				bool any = false;
				foreach (Component c in batch) {
					if (c.destroyed || c.started) { c.startQueued = false; continue; }
					if (!c.m_GameObject.live || !IsEnabled(c)) { waiting.Add(c); continue; }
					c.started = true;
					c.startQueued = false;
					any = true;
					CallMessage(c, "Start");
				}
				waiting.AddRange(s_PendingStart);
				s_PendingStart = waiting;
				if (!any) break;
			}
		}

		static void RunFixed() {
			s_FixedAccumulator += Time.s_Delta;
			float frameDelta = Time.s_Delta;
			for (int n = 0; n < 10000 && s_FixedAccumulator + 1e-6 >= Time.s_Fixed; n++) {
				s_FixedAccumulator -= Time.s_Fixed;
				Time.s_Delta = Time.s_Fixed;
				try {
					CallAll("FixedUpdate");
					RunCoroutines(Phase.Fixed);
				} finally {
					Time.s_Delta = frameDelta;
				}
			}
		}

		static void CallAll(string message) {
			foreach (GameObject g in s_Scene.ToArray()) {
				if (!g.live) continue;
				foreach (Component c in g.components.ToArray()) {
					if (!g.live) break;
					if (c.destroyed || !c.started || !IsEnabled(c)) continue;
					MethodInfo m = FindMessage(c.GetType(), message);
					if (m != null) Receive(c, m, null);
				}
			}
		}

		// ---- coroutines ----

		internal static Coroutine StartRoutine(MonoBehaviour owner, IEnumerator routine) {
			if (routine == null) {
				Debug.LogError("StartCoroutine: routine is null");
				return null;
			}
			if (owner.destroyed || owner.m_GameObject == null || !owner.m_GameObject.live) {
				Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
				return null;
			}
			Coroutine co = new Coroutine { owner = owner, root = routine };
			co.stack.Push(routine);
			coroutines.Add(co);
			Advance(co);
			return co;
		}

		internal static void StopRoutine(Coroutine co) {
			co.done = true;
			coroutines.Remove(co);
		}

		internal static void StopRoutines(MonoBehaviour owner) {
			foreach (Coroutine c in coroutines.Where(c => ReferenceEquals(c.owner, owner)).ToList()) StopRoutine(c);
		}

		static void RunCoroutines(Phase phase) {
			foreach (Coroutine co in coroutines.ToArray()) {
				if (co.done || Time.s_Frame < co.resumeFrame) continue;
				bool ready;
				switch (co.wait) {
					case Wait.Frame: ready = phase == Phase.Update; break;
					case Wait.Seconds: ready = phase == Phase.Update && Time.s_Time + 1e-5 >= co.resumeTime; break;
					case Wait.Fixed: ready = phase == Phase.Fixed; break;
					case Wait.EndOfFrame: ready = phase == Phase.EndOfFrame; break;
					default: ready = false; break;
				}
				if (!ready) continue;
				if (co.owner.destroyed || !co.owner.m_GameObject.live) { StopRoutine(co); continue; }
				Advance(co);
			}
		}

		static void Advance(Coroutine co) {
			while (!co.done) {
				if (co.stack.Count == 0) { Finish(co); return; }
				IEnumerator top = co.stack.Peek();
				bool more;
				try {
					more = top.MoveNext();
				} catch (Exception e) {
					LogException(e);
					StopRoutine(co);
					return;
				}
				if (co.done) return;
				if (!more) { co.stack.Pop(); continue; }
				object y = top.Current;
				if (y is IEnumerator nested) { co.stack.Push(nested); continue; }
				int next = Time.s_Frame + 1;
				if (y is WaitForSeconds ws) {
					co.wait = Wait.Seconds;
					co.resumeTime = Time.s_Time + ws.m_Seconds;
					co.resumeFrame = next;
				} else if (y is WaitForEndOfFrame) {
					co.wait = Wait.EndOfFrame;
					co.resumeFrame = s_Phase != Phase.Idle && s_Phase < Phase.EndOfFrame ? Time.s_Frame : next;
				} else if (y is WaitForFixedUpdate) {
					co.wait = Wait.Fixed;
					co.resumeFrame = s_Phase == Phase.Early ? Time.s_Frame : next;
				} else if (y is Coroutine other && !other.done) {
					co.wait = Wait.Coroutine;
					other.waiters.Add(co);
				} else {
					co.wait = Wait.Frame;
					co.resumeFrame = next;
				}
				return;
			}
		}

		static void Finish(Coroutine co) {
			StopRoutine(co);
			foreach (Coroutine w in co.waiters.ToArray()) {
				if (w.done || w.wait != Wait.Coroutine) continue;
				if (w.owner.destroyed || !w.owner.m_GameObject.live) StopRoutine(w);
				else Advance(w);
			}
			co.waiters.Clear();
		}

		// ---- Invoke ----

		internal static void AddInvoke(MonoBehaviour owner, string method, float time, float repeat) {
			s_Timers.Add(new Timer { due = Time.s_Time + Math.Max(0f, time), repeat = repeat, owner = owner, method = method });
		}

		// ---- messages by name ----

		static readonly Dictionary<Type, Dictionary<string, MethodInfo[]>> s_Methods = new Dictionary<Type, Dictionary<string, MethodInfo[]>>();
		static readonly Dictionary<(Type, string), MethodInfo> s_Messages = new Dictionary<(Type, string), MethodInfo>();

		internal static bool IsCoreType(Type t) {
			return t == typeof(Object) || t == typeof(Component) || t == typeof(Behaviour) || t == typeof(MonoBehaviour)
				|| t == typeof(GameObject) || t == typeof(Transform) || t == typeof(object);
		}

		// Instance methods of that name, public or not, declared anywhere in the class chain; most derived first.
		internal static MethodInfo[] Methods(Type type, string name) {
			if (!s_Methods.TryGetValue(type, out Dictionary<string, MethodInfo[]> table)) {
				Dictionary<string, List<MethodInfo>> lists = new Dictionary<string, List<MethodInfo>>();
				for (Type t = type; t != null && !IsCoreType(t); t = t.BaseType) {
					foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
						if (m.IsGenericMethodDefinition || m.IsSpecialName) continue;
						if (!lists.TryGetValue(m.Name, out List<MethodInfo> l)) lists[m.Name] = l = new List<MethodInfo>();
						Type[] ps = m.GetParameters().Select(p => p.ParameterType).ToArray();
						if (l.Any(x => x.GetParameters().Select(p => p.ParameterType).SequenceEqual(ps))) continue;
						l.Add(m);
					}
				}
				table = lists.ToDictionary(kv => kv.Key, kv => kv.Value.ToArray());
				s_Methods[type] = table;
			}
			return table.TryGetValue(name, out MethodInfo[] found) ? found : Array.Empty<MethodInfo>();
		}

		internal static MethodInfo FindMessage(Type type, string name) {
			if (!s_Messages.TryGetValue((type, name), out MethodInfo m)) {
				m = Methods(type, name).FirstOrDefault(x => x.GetParameters().Length == 0);
				s_Messages[(type, name)] = m;
			}
			return m;
		}

		static void CallMessage(Component c, string name) {
			MethodInfo m = FindMessage(c.GetType(), name);
			if (m != null) Receive(c, m, null);
		}

		// Invokes a method; exceptions are logged as errors and the frame goes on, as in Unity.
		internal static object Call(Component c, MethodInfo m, object[] args) {
			try {
				return m.Invoke(c, args);
			} catch (TargetInvocationException e) {
				LogException(e.InnerException ?? e);
				return null;
			}
		}

		// Invokes a message receiver; an IEnumerator it returns runs as a coroutine of its MonoBehaviour.
		static void Receive(Component c, MethodInfo m, object[] args) {
			if (Call(c, m, args) is IEnumerator routine && c is MonoBehaviour mb) StartRoutine(mb, routine);
		}

		internal static void LogException(Exception e) {
			IEnumerable<string> frames = (e.StackTrace ?? "").Split('\n').Where(l => !l.Contains(" System.Reflection."));
			Debug.LogError(e.GetType().Name + ": " + e.Message + "\n" + string.Join("\n", frames));
		}

		// Delivers a SendMessage to every component of a live object (disabled Behaviours too). True if any had it.
		internal static bool SendTo(GameObject go, string name, object arg, bool hasArg, bool includeDisabled) {
			if (go is null || !go.live) return false;
			bool received = false;
			foreach (Component c in go.components.ToArray()) {
				if (c.destroyed || (!includeDisabled && !IsEnabled(c))) continue;
				received |= Deliver(c, name, arg, hasArg);
			}
			return received;
		}

		static bool Deliver(Component c, string name, object arg, bool hasArg) {
			MethodInfo[] ms = Methods(c.GetType(), name);
			if (ms.Length == 0) return false;
			MethodInfo pick = null;
			object[] args = null;
			if (hasArg) {
				foreach (MethodInfo m in ms) {
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length == 1 && (arg == null ? !ps[0].ParameterType.IsValueType : ps[0].ParameterType.IsInstanceOfType(arg))) {
						pick = m;
						args = new[] { arg };
						break;
					}
				}
			}
			if (pick == null) pick = ms.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (pick == null) {
				foreach (MethodInfo m in ms) {
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != 1) continue;
					Type pt = ps[0].ParameterType;
					try {
						object v = !hasArg || arg == null ? (pt.IsValueType ? Activator.CreateInstance(pt) : null)
							: pt.IsEnum ? Enum.ToObject(pt, arg) : Convert.ChangeType(arg, pt);
						pick = m;
						args = new[] { v };
						break;
					} catch (Exception) {
					}
				}
			}
			if (pick == null) {
				Debug.LogError("Failed to call function " + name + " of class " + c.GetType().Name + ": the parameter does not fit.");
				return true;
			}
			Receive(c, pick, args);
			return true;
		}
	}

	// Object.Instantiate: copies a GameObject hierarchy with its components and their fields; references into the
	// copied hierarchy are pointed at the copies.
	static class Cloner {
		sealed class Context {
			public readonly Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
		}

		internal static Object Clone(Object original, Transform parent, bool worldStays, bool hasPose, Vector3 pos, Quaternion rot) {
			if (original is null || original.destroyed) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject source = original as GameObject ?? (original as Component)?.m_GameObject;
			Context ctx = new Context();
			if (source is null) {
				Object copy = (Object)NewInstance(original.GetType());
				ctx.map[original] = copy;
				CopyFields(original, copy, ctx);
				copy.name = original.name + "(Clone)";
				return copy;
			}
			List<(Component, Component)> pairs = new List<(Component, Component)>();
			GameObject root = CloneTree(source, ctx, pairs);
			root.name = source.name + "(Clone)";
			Transform rt = root.m_Transform;
			if (parent != null) {
				rt.m_Parent = parent;
				parent.m_Children.Add(rt);
			}
			if (hasPose) {
				rt.position = pos;
				rt.rotation = rot;
			} else if (parent == null || worldStays) {
				rt.position = source.m_Transform.position;
				rt.rotation = source.m_Transform.rotation;
			}
			foreach ((Component from, Component to) in pairs) CopyFields(from, to, ctx);
			EngineLoop.UpdateActive(root);
			return (Object)ctx.map[original];
		}

		static GameObject CloneTree(GameObject src, Context ctx, List<(Component, Component)> pairs) {
			GameObject g = new GameObject(src.name, true);
			g.m_ActiveSelf = src.m_ActiveSelf;
			g.m_Tag = src.m_Tag;
			g.m_Layer = src.m_Layer;
			ctx.map[src] = g;
			ctx.map[src.m_Transform] = g.m_Transform;
			g.m_Transform.m_LocalPosition = src.m_Transform.m_LocalPosition;
			g.m_Transform.m_LocalRotation = src.m_Transform.m_LocalRotation;
			g.m_Transform.m_LocalScale = src.m_Transform.m_LocalScale;
			foreach (Component c in src.components) {
				if (c is Transform || c.destroyed) continue;
				Component copy = EngineLoop.CreateComponent(c.GetType());
				copy.m_GameObject = g;
				g.components.Add(copy);
				ctx.map[c] = copy;
				pairs.Add((c, copy));
			}
			foreach (Transform child in src.m_Transform.m_Children) {
				GameObject cg = CloneTree(child.m_GameObject, ctx, pairs);
				cg.m_Transform.m_Parent = g.m_Transform;
				g.m_Transform.m_Children.Add(cg.m_Transform);
			}
			return g;
		}

		// Engine stand-ins (UnityEngine.*, Photon, the other SDK stand-ins) keep all their state in fields, so all
		// of it is copied; game scripts get what Unity serializes.
		static bool IsEngineType(Type t) {
			string ns = t.Namespace ?? "";
			return ns.StartsWith("UnityEngine") || ns.StartsWith("Photon") || ns.StartsWith("ExitGames")
				|| ns.StartsWith("ControlFreak2") || ns.StartsWith("CnControls") || (ns.Length == 0 && t.Name.StartsWith("Photon"));
		}

		static void CopyFields(object from, object to, Context ctx) {
			for (Type t = from.GetType(); t != null && !EngineLoop.IsCoreType(t); t = t.BaseType) {
				bool engine = IsEngineType(t);
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
					if (!engine && !IsSerialized(f)) continue;
					f.SetValue(to, CopyValue(f.GetValue(from), ctx));
				}
			}
			if (from is Behaviour b) ((Behaviour)to).m_Enabled = b.m_Enabled;
			if (from is MonoBehaviour mb) ((MonoBehaviour)to).useGUILayout = mb.useGUILayout;
		}

		static bool IsSerialized(FieldInfo f) {
			if (f.IsStatic || f.IsInitOnly || f.IsNotSerialized) return false;
			if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), true)) return false;
			return IsSerializableType(f.FieldType, true);
		}

		static bool IsSerializableType(Type t, bool allowCollection) {
			if (t.IsPrimitive || t.IsEnum || t == typeof(string)) return true;
			if (typeof(Object).IsAssignableFrom(t)) return true;
			if (t.IsArray) return allowCollection && t.GetArrayRank() == 1 && IsSerializableType(t.GetElementType(), false);
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
				return allowCollection && IsSerializableType(t.GetGenericArguments()[0], false);
			if (t.IsInterface || t.IsAbstract || t.IsPointer || typeof(Delegate).IsAssignableFrom(t)) return false;
			if ((t.Namespace ?? "").StartsWith("UnityEngine")) return true;
			if ((t.Namespace ?? "").StartsWith("System") || typeof(IDictionary).IsAssignableFrom(t)) return false;
			return t.IsDefined(typeof(SerializableAttribute), false);
		}

		static object CopyValue(object v, Context ctx) {
			if (v == null) return null;
			Type t = v.GetType();
			if (v is Object o) return ctx.map.TryGetValue(o, out object mapped) ? mapped : o;
			if (t.IsPrimitive || t.IsEnum || t.IsValueType || v is string || v is Type || v is MemberInfo) return v;
			if (v is Delegate d) return RemapDelegate(d, ctx);
			if (v is YieldInstruction || v is IEnumerator || t.IsDefined(typeof(CompilerGeneratedAttribute), false)) return v;
			if (ctx.map.TryGetValue(v, out object done)) return done;
			if (v is Array a) {
				Array na = (Array)a.Clone();
				ctx.map[v] = na;
				if (a.Rank == 1 && !t.GetElementType().IsPrimitive)
					for (int i = 0; i < a.Length; i++) na.SetValue(CopyValue(a.GetValue(i), ctx), i);
				return na;
			}
			bool system = (t.Namespace ?? "").StartsWith("System");
			if (v is IDictionary dict && t.GetConstructor(Type.EmptyTypes) != null) {
				IDictionary nd = (IDictionary)Activator.CreateInstance(t);
				ctx.map[v] = nd;
				foreach (DictionaryEntry e in dict) nd[CopyValue(e.Key, ctx)] = CopyValue(e.Value, ctx);
				return nd;
			}
			if (system && t.IsGenericType && t.GetGenericArguments().Length == 1 && t.GetConstructor(Type.EmptyTypes) != null && v is IEnumerable items) {
				MethodInfo add = t.GetMethod("Add", new[] { t.GetGenericArguments()[0] });
				if (add != null) {
					object nc = Activator.CreateInstance(t);
					ctx.map[v] = nc;
					foreach (object item in items) add.Invoke(nc, new[] { CopyValue(item, ctx) });
					return nc;
				}
			}
			if (system) return v;
			if ((t.Namespace ?? "").StartsWith("UnityEngine") || t.IsDefined(typeof(SerializableAttribute), false)) {
				object copy = NewInstance(t);
				ctx.map[v] = copy;
				CopyFields(v, copy, ctx);
				return copy;
			}
			return v;
		}

		static object NewInstance(Type t) {
			try {
				return Activator.CreateInstance(t, true);
			} catch (MissingMethodException) {
				return RuntimeHelpers.GetUninitializedObject(t);
			}
		}

		static Delegate RemapDelegate(Delegate d, Context ctx) {
			Delegate result = null;
			foreach (Delegate part in d.GetInvocationList()) {
				Delegate p = part;
				if (part.Target is Object target && ctx.map.TryGetValue(target, out object nt))
					p = Delegate.CreateDelegate(part.GetType(), nt, part.Method);
				result = Delegate.Combine(result, p);
			}
			return result;
		}
	}
}
