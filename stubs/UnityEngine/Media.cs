// Stand-in for the Unity engine's media and view parts (UnityEngine.Animation, AudioSource, ParticleSystem,
// Light, Renderer, Material, Texture, Sprite, Font, Camera, GeometryUtility, Screen): plain records with
// timing computed from Time.time, no real playback or drawing.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public enum WrapMode {
		Default = 0,
		Once = 1,
		Clamp = 1,
		Loop = 2,
		PingPong = 4,
		ClampForever = 8
	}

	/// <summary>A named clip: only its length and wrap mode matter here.</summary>
	public class AnimationClip : Object {
		float clipLength;
		public WrapMode wrapMode = WrapMode.Default;

		/// <summary>Host: a placeholder clip of the given length in seconds.</summary>
		public AnimationClip(string name, float length) {
			this.name = name;
			clipLength = length;
		}

		public float length { get { return clipLength; } }
	}

	/// <summary>One clip of an Animation, with its own speed, time and wrap mode.</summary>
	public class AnimationState {
		public string name;
		public AnimationClip clip;
		public WrapMode wrapMode = WrapMode.Default;
		public float weight;

		internal Animation owner;
		internal bool playing;
		internal float time0;
		internal float startedAt;
		float stateSpeed = 1f;

		internal AnimationState CopyFor(Animation animation) {
			AnimationState s = (AnimationState)MemberwiseClone();
			s.owner = animation;
			return s;
		}

		public float length { get { return clip != null ? clip.length : 0f; } }

		public float speed {
			get { return stateSpeed; }
			set {
				Rebase();
				stateSpeed = value;
			}
		}

		public float time {
			set {
				time0 = value;
				startedAt = Time.time;
			}
		}

		internal float Now() {
			return playing ? time0 + (Time.time - startedAt) * stateSpeed : time0;
		}

		void Rebase() {
			if (owner != null)
				owner.Advance();
			time0 = Now();
			startedAt = Time.time;
		}
	}

	/// <summary>
	/// Legacy animation: clips by name, one playing at a time plus a queue. A clip that does not loop
	/// stops after its length divided by its speed (scaled time).
	/// </summary>
	public class Animation : Behaviour {
		public AnimationClip clip;
		public WrapMode wrapMode = WrapMode.Default;
		/// <summary>Host: names of the clips in the order they started (from the beginning).</summary>
		public List<string> Played = new List<string>();

		List<AnimationState> states = new List<AnimationState>();
		List<AnimationState> queue = new List<AnimationState>();
		AnimationState current;

		public void AddClip(AnimationClip clip, string newName) {
			if (clip == null)
				return;
			Own();
			AnimationState s = Find(newName);
			if (s != null) {
				s.clip = clip;
				return;
			}
			s = new AnimationState();
			s.name = newName;
			s.clip = clip;
			s.owner = this;
			states.Add(s);
		}

		public AnimationClip GetClip(string name) {
			AnimationState s = this[name];
			return s != null ? s.clip : null;
		}

		public AnimationState this[string name] {
			get {
				Own();
				return Find(name);
			}
		}

		public bool isPlaying {
			get {
				Own();
				Advance();
				return current != null;
			}
		}

		/// <summary>Plays the default clip (added under its own name if it is not there yet).</summary>
		public bool Play() {
			if (clip == null)
				return false;
			Own();
			if (Find(clip.name) == null)
				AddClip(clip, clip.name);
			return Play(clip.name);
		}

		public bool Play(string animation) {
			Own();
			Advance();
			AnimationState s = Find(animation);
			if (s == null)
				return false;
			Begin(s);
			return true;
		}

		/// <summary>No blending here: the fade is instant.</summary>
		public void CrossFade(string animation) {
			Play(animation);
		}

		public void CrossFade(string animation, float fadeLength) {
			Play(animation);
		}

		/// <summary>Queues a copy of the state that starts once everything before it has ended.</summary>
		public AnimationState CrossFadeQueued(string animation) {
			Own();
			Advance();
			AnimationState s = Find(animation);
			if (s == null)
				return null;
			AnimationState q = s.CopyFor(this);
			q.playing = false;
			q.time0 = 0f;
			if (current == null) {
				StartNow(q, Time.time);
			} else {
				queue.Add(q);
			}
			return q;
		}

		public void Rewind(string name) {
			Own();
			Advance();
			AnimationState s = Find(name);
			if (s != null)
				s.time = 0f;
			if (current != null && current != s && current.name == name)
				current.time = 0f;
		}

		public void Stop() {
			Own();
			foreach (AnimationState s in states)
				Reset(s);
			queue.Clear();
			current = null;
		}

		public void Stop(string name) {
			Own();
			Advance();
			AnimationState s = Find(name);
			if (s != null)
				Reset(s);
			queue.RemoveAll(q => q.name == name);
			if (current != null && current.name == name) {
				Reset(current);
				current = null;
			}
			Advance();
		}

		AnimationState Find(string name) {
			foreach (AnimationState s in states)
				if (s.name == name)
					return s;
			return null;
		}

		internal void Begin(AnimationState s) {
			bool fromStart = current != s || s.Now() == 0f;
			if (current != null && current != s)
				Reset(current);
			queue.Clear();
			if (current != s) {
				s.playing = true;
				s.startedAt = Time.time;
				current = s;
			}
			s.weight = 1f;
			if (fromStart)
				Played.Add(s.name);
		}

		void StartNow(AnimationState s, float at) {
			s.playing = true;
			s.time0 = 0f;
			s.startedAt = at;
			s.weight = 1f;
			current = s;
			Played.Add(s.name);
		}

		static void Reset(AnimationState s) {
			s.playing = false;
			s.time0 = 0f;
			s.weight = 0f;
		}

		WrapMode Wrap(AnimationState s) {
			if (s.wrapMode != WrapMode.Default)
				return s.wrapMode;
			if (s.clip != null && s.clip.wrapMode != WrapMode.Default)
				return s.clip.wrapMode;
			return wrapMode;
		}

		/// <summary>Ends a finished clip and starts the queued ones, each at the moment the one before ended.</summary>
		internal void Advance() {
			float now = Time.time;
			while (true) {
				if (current == null) {
					if (queue.Count == 0)
						return;
					AnimationState next = queue[0];
					queue.RemoveAt(0);
					StartNow(next, now);
					continue;
				}
				WrapMode wrap = Wrap(current);
				if (wrap == WrapMode.Loop || wrap == WrapMode.PingPong || wrap == WrapMode.ClampForever)
					return;
				float speed = current.speed;
				float endAt;
				if (speed > 0f)
					endAt = current.startedAt + (current.length - current.time0) / speed;
				else if (speed < 0f)
					endAt = current.startedAt + current.time0 / -speed;
				else
					return;
				if (endAt > now)
					return;
				Reset(current);
				current = null;
				if (queue.Count == 0)
					return;
				AnimationState queued = queue[0];
				queue.RemoveAt(0);
				StartNow(queued, endAt);
			}
		}

		/// <summary>An Instantiate copy may share the original's states: give it its own.</summary>
		void Own() {
			bool mine = current == null || ReferenceEquals(current.owner, this);
			foreach (AnimationState s in states)
				if (!ReferenceEquals(s.owner, this))
					mine = false;
			foreach (AnimationState q in queue)
				if (!ReferenceEquals(q.owner, this))
					mine = false;
			if (mine)
				return;
			List<AnimationState> own = new List<AnimationState>();
			AnimationState newCurrent = null;
			foreach (AnimationState s in states) {
				AnimationState c = s.CopyFor(this);
				if (ReferenceEquals(s, current))
					newCurrent = c;
				own.Add(c);
			}
			if (current != null && newCurrent == null)
				newCurrent = current.CopyFor(this);
			List<AnimationState> ownQueue = new List<AnimationState>();
			foreach (AnimationState q in queue)
				ownQueue.Add(q.CopyFor(this));
			states = own;
			queue = ownQueue;
			current = newCurrent;
			Played = new List<string>(Played);
		}
	}

	/// <summary>A named sound of a given length.</summary>
	public class AudioClip : Object {
		float clipLength;

		/// <summary>Host: a placeholder clip of the given length in seconds.</summary>
		public AudioClip(string name, float length) {
			this.name = name;
			clipLength = length;
		}

		public float length { get { return clipLength; } }
	}

	/// <summary>
	/// Plays nothing; isPlaying is true from Play() for clip.length scaled seconds (always while loop).
	/// </summary>
	public class AudioSource : Behaviour {
		public AudioClip clip;
		public float volume = 1f;
		public bool loop;
		public bool playOnAwake = true;
		/// <summary>Host: how many times Play was called.</summary>
		public int playCount;
		/// <summary>Host: the clip of the last Play.</summary>
		public AudioClip lastPlayed;

		bool playing;
		float startedAt;

		void OnEnable() {
			if (playOnAwake && clip != null)
				Play();
		}

		void OnDisable() {
			playing = false;
		}

		public void Play() {
			playCount++;
			lastPlayed = clip;
			if (clip == null)
				return;
			playing = true;
			startedAt = Time.time;
		}

		public void Stop() {
			playing = false;
		}

		public bool isPlaying {
			get {
				if (!playing || clip == null)
					return false;
				return loop || Time.time - startedAt < clip.length;
			}
		}
	}

	/// <summary>Emits nothing: Play and Stop do nothing.</summary>
	public class ParticleSystem : Component {
		public void Play() { }

		public void Stop() { }
	}

	public class Light : Behaviour { }

	/// <summary>Draws nothing: holds its materials. `material` gives this renderer its own copy, as in Unity.</summary>
	public class Renderer : Component {
		Material[] mats = new Material[1];

		public Material sharedMaterial {
			set {
				Material[] m = mats.Length > 0 ? (Material[])mats.Clone() : new Material[1];
				m[0] = value;
				mats = m;
			}
		}

		public Material material {
			get {
				if (mats.Length == 0)
					mats = new Material[1];
				return OwnAt(0);
			}
		}

		Material OwnAt(int i) {
			Material m = mats[i];
			if (m != null && ReferenceEquals(m.owner, this))
				return m;
			Material own = m != null ? new Material(m) : new Material("Default-Material");
			own.name = (m != null ? m.name : "Default-Material") + " (Instance)";
			own.owner = this;
			Material[] copy = (Material[])mats.Clone();
			copy[i] = own;
			mats = copy;
			return own;
		}
	}

	public class MeshRenderer : Renderer { }

	public class SkinnedMeshRenderer : Renderer { }

	public class Material : Object {
		public Color color = Color.white;
		public Texture mainTexture;
		internal Renderer owner;

		/// <summary>Host: a placeholder material.</summary>
		public Material(string name) {
			this.name = name;
		}

		public Material(Material source) {
			name = source.name;
			color = source.color;
			mainTexture = source.mainTexture;
		}
	}

	public class Texture : Object {
		protected Texture() { }

		public virtual int width { get { return 0; } }
		public virtual int height { get { return 0; } }
	}

	/// <summary>A blank placeholder image of a given size.</summary>
	public class Texture2D : Texture {
		int w, h;

		public Texture2D(int width, int height) {
			w = width;
			h = height;
		}

		public override int width { get { return w; } }
		public override int height { get { return h; } }
	}

	public class Sprite : Object {
		/// <summary>Host: a placeholder sprite.</summary>
		public Sprite(string name) {
			this.name = name;
		}
	}

	public class Font : Object {
		public Font(string name) {
			this.name = name;
		}
	}

	/// <summary>A perspective camera looking along its transform.forward onto a Screen-sized view.</summary>
	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;

		/// <summary>The first enabled Camera on an active object tagged "MainCamera".</summary>
		public static Camera main {
			get {
				foreach (Camera c in FindObjectsOfType<Camera>())
					if (c.enabled && c.gameObject.activeInHierarchy && c.CompareTag("MainCamera"))
						return c;
				return null;
			}
		}

		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		/// <summary>Pixels from the bottom left; z is the distance in front of the camera.</summary>
		public Vector3 WorldToScreenPoint(Vector3 position) {
			Transform t = transform;
			Vector3 d = position - t.position;
			float x = Dot(d, t.right);
			float y = Dot(d, t.up);
			float z = Dot(d, t.forward);
			float f = 1f / MathF.Tan(fieldOfView * 0.5f * MathF.PI / 180f);
			float depth = z == 0f ? 1e-6f : z;
			float ndcX = x * f / aspect / depth;
			float ndcY = y * f / depth;
			return new Vector3((ndcX + 1f) * 0.5f * Screen.width, (ndcY + 1f) * 0.5f * Screen.height, z);
		}

		internal static float Dot(Vector3 a, Vector3 b) {
			return a.x * b.x + a.y * b.y + a.z * b.z;
		}
	}

	public static class GeometryUtility {
		/// <summary>Left, right, bottom, top, near, far; normals point into the view.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera) {
			Transform t = camera.transform;
			Vector3 p = t.position, f = t.forward, r = t.right, u = t.up;
			float tanV = MathF.Tan(camera.fieldOfView * 0.5f * MathF.PI / 180f);
			float tanH = tanV * camera.aspect;
			return new Plane[] {
				new Plane(Unit(r + f * tanH), p),
				new Plane(Unit(f * tanH - r), p),
				new Plane(Unit(u + f * tanV), p),
				new Plane(Unit(f * tanV - u), p),
				new Plane(Unit(f), p + f * camera.nearClipPlane),
				new Plane(Unit(f * -1f), p + f * camera.farClipPlane)
			};
		}

		/// <summary>False when the box lies wholly behind any plane.</summary>
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds) {
			Vector3 c = bounds.center, e = bounds.extents;
			foreach (Plane plane in planes) {
				Vector3 n = plane.normal;
				float reach = e.x * MathF.Abs(n.x) + e.y * MathF.Abs(n.y) + e.z * MathF.Abs(n.z);
				if (Camera.Dot(n, c) + plane.distance + reach < 0f)
					return false;
			}
			return true;
		}

		static Vector3 Unit(Vector3 v) {
			float m = MathF.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return m > 0f ? new Vector3(v.x / m, v.y / m, v.z / m) : v;
		}
	}

	/// <summary>The view size: 1280x720 unless the host sets it.</summary>
	public static class Screen {
		public static int width { get; set; }
		public static int height { get; set; }

		static Screen() {
			Defaults();
			EngineLoop.Resetting += Defaults;
		}

		static void Defaults() {
			width = 1280;
			height = 720;
		}
	}
}
