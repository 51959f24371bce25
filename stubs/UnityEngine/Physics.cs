// Stand-in for the Unity engine's physics (UnityEngine.Physics, colliders, CharacterController,
// Rigidbody, raycast hits, collisions, layers): plain axis-aligned boxes, no real engine.
// Every collider is a box around its transform's position; the ground is the plane y = 0 (bodies and
// controllers that start above it cannot sink below it). Queries hit triggers, as Unity's do by default.
using System.Collections.Generic;

namespace UnityEngine {

	public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

	public struct LayerMask {
		// The standard layers plus the ones src/ names.
		static readonly string[] names = {
			"Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"AiBullet"
		};

		public static int NameToLayer(string layerName) {
			if (string.IsNullOrEmpty(layerName)) return -1;
			for (int i = 0; i < names.Length; i++)
				if (names[i] == layerName) return i;
			return -1;
		}
	}

	public struct RaycastHit {
		public Vector3 point;
		public Vector3 normal;
		public Collider collider;

		public Rigidbody rigidbody { get { return collider != null ? collider.attachedRigidbody : null; } }
		// As in Unity: the transform of the attached rigidbody if there is one, else the collider's.
		public Transform transform {
			get {
				Rigidbody body = rigidbody;
				if (body != null) return body.transform;
				return collider != null ? collider.transform : null;
			}
		}
	}

	public struct ContactPoint {
		public Vector3 normal;
	}

	/// <summary>What a body is told when it runs into something.</summary>
	public class Collision {
		public Vector3 relativeVelocity;
		public ContactPoint[] contacts = new ContactPoint[0];
	}

	public class Physics {
		// As in Unity, rays skip the "Ignore Raycast" layer.
		const int DefaultRaycastLayers = ~(1 << 2);
		internal static readonly Vector3 gravity = new Vector3(0, -9.81f, 0);

		// Gaps below this count as touching, overlaps below it as not overlapping.
		internal const float Eps = 1e-4f;

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo) {
			return Raycast(origin, direction, out hitInfo, float.PositiveInfinity, DefaultRaycastLayers);
		}

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance) {
			return Raycast(origin, direction, out hitInfo, maxDistance, DefaultRaycastLayers);
		}

		/// <summary>The nearest collider box the ray enters within maxDistance; a box the ray starts
		/// inside is not hit.</summary>
		static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask) {
			hitInfo = new RaycastHit();
			float len = Length(direction);
			if (len <= 0f) return false;
			Vector3 dir = Mul(direction, 1f / len);
			bool found = false;
			float best = maxDistance;
			foreach (Collider c in Colliders()) {
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 min, max;
				c.WorldBox(out min, out max);
				float t;
				Vector3 n;
				if (!RayBox(origin, dir, min, max, out t, out n)) continue;
				if (t > best) continue;
				best = t;
				found = true;
				hitInfo.collider = c;
				hitInfo.point = origin + Mul(dir, t);
				hitInfo.normal = n;
			}
			return found;
		}

		public static bool Linecast(Vector3 start, Vector3 end, out RaycastHit hitInfo) {
			return Raycast(start, end - start, out hitInfo, Length(end - start), DefaultRaycastLayers);
		}

		/// <summary>Every collider whose box comes within radius of position.</summary>
		public static Collider[] OverlapSphere(Vector3 position, float radius) {
			List<Collider> found = new List<Collider>();
			foreach (Collider c in Colliders()) {
				Vector3 p = c.ClosestPointOnBounds(position);
				if (Length(p - position) <= radius) found.Add(c);
			}
			return found.ToArray();
		}

		// ---- shared by the colliders, controllers and bodies below ----

		/// <summary>Enabled colliders of active scene objects.</summary>
		internal static List<Collider> Colliders() {
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Object.FindObjectsOfType<Collider>())
				if (c != null && c.enabled && c.gameObject.activeInHierarchy) list.Add(c);
			return list;
		}

		/// <summary>Colliders that do not belong to the hierarchy under own.</summary>
		internal static List<Collider> Others(Transform own) {
			List<Collider> list = new List<Collider>();
			foreach (Collider c in Colliders())
				if (c.transform != own && !c.transform.IsChildOf(own)) list.Add(c);
			return list;
		}

		internal static void Send(Collider target, string message, object arg) {
			if (target == null) return;
			GameObject go = target.gameObject;
			EngineLoop.SendToAll(go, message, arg);
			Rigidbody body = target.attachedRigidbody;
			if (body != null && body.gameObject != go) EngineLoop.SendToAll(body.gameObject, message, arg);
		}

		/// <summary>Ray (unit dir) against a box: entry distance and the entered face's normal. A ray
		/// starting inside the box misses it.</summary>
		internal static bool RayBox(Vector3 o, Vector3 d, Vector3 min, Vector3 max, out float tHit, out Vector3 normal) {
			tHit = 0f;
			normal = Vector3.zero;
			if (o.x > min.x && o.x < max.x && o.y > min.y && o.y < max.y && o.z > min.z && o.z < max.z) return false;
			float tEnter = float.NegativeInfinity, tExit = float.PositiveInfinity;
			int enterAxis = -1;
			for (int i = 0; i < 3; i++) {
				float oi = Get(o, i), di = Get(d, i), lo = Get(min, i), hi = Get(max, i);
				if (di == 0f) {
					if (oi < lo || oi > hi) return false;
					continue;
				}
				float t1 = (lo - oi) / di, t2 = (hi - oi) / di;
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				if (t1 > tEnter) { tEnter = t1; enterAxis = i; }
				if (t2 < tExit) tExit = t2;
			}
			if (enterAxis < 0 || tEnter > tExit || tEnter < 0f) return false;
			tHit = tEnter;
			normal = Axis(enterAxis, Get(d, enterAxis) > 0 ? -1f : 1f);
			return true;
		}

		/// <summary>Whether two boxes overlap by more than Eps on every axis.</summary>
		internal static bool Overlap(Vector3 aMin, Vector3 aMax, Vector3 bMin, Vector3 bMax) {
			return aMin.x < bMax.x - Eps && aMax.x > bMin.x + Eps
				&& aMin.y < bMax.y - Eps && aMax.y > bMin.y + Eps
				&& aMin.z < bMax.z - Eps && aMax.z > bMin.z + Eps;
		}

		internal static float Get(Vector3 v, int i) { return i == 0 ? v.x : (i == 1 ? v.y : v.z); }

		internal static Vector3 Axis(int i, float s) {
			return i == 0 ? new Vector3(s, 0, 0) : (i == 1 ? new Vector3(0, s, 0) : new Vector3(0, 0, s));
		}

		internal static Vector3 Mul(Vector3 v, float s) { return new Vector3(v.x * s, v.y * s, v.z * s); }

		internal static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }

		internal static float Length(Vector3 v) { return (float)System.Math.Sqrt(Dot(v, v)); }
	}

	/// <summary>An axis-aligned box: center (in the transform's space) and size, scaled by the
	/// transform's scale; rotation moves the center but does not turn the box.</summary>
	public class Collider : Component {
		public bool enabled = true;
		public bool isTrigger;
		public Vector3 center;
		public Vector3 size = new Vector3(1, 1, 1);

		/// <summary>The Rigidbody on this object or the nearest parent.</summary>
		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		public Bounds bounds {
			get {
				Vector3 min, max;
				WorldBox(out min, out max);
				return new Bounds(Physics.Mul(min + max, 0.5f), max - min);
			}
		}

		public Vector3 ClosestPointOnBounds(Vector3 position) {
			Vector3 min, max;
			WorldBox(out min, out max);
			return new Vector3(Clamp(position.x, min.x, max.x), Clamp(position.y, min.y, max.y), Clamp(position.z, min.z, max.z));
		}

		/// <summary>The box's size in the transform's space (CharacterController builds it from its
		/// height and radius).</summary>
		internal virtual Vector3 BoxSize() { return size; }

		internal void WorldBox(out Vector3 min, out Vector3 max) {
			Transform t = transform;
			Vector3 c = t.TransformPoint(center);
			Vector3 s = BoxSize();
			for (Transform p = t; p != null; p = p.parent) {
				Vector3 ls = p.localScale;
				s = new Vector3(s.x * ls.x, s.y * ls.y, s.z * ls.z);
			}
			Vector3 half = new Vector3(System.Math.Abs(s.x) * 0.5f, System.Math.Abs(s.y) * 0.5f, System.Math.Abs(s.z) * 0.5f);
			min = c - half;
			max = c + half;
		}

		static float Clamp(float v, float lo, float hi) { return v < lo ? lo : (v > hi ? hi : v); }
	}

	public class BoxCollider : Collider {
	}

	/// <summary>An upright box of height by 2 * radius around center. Move slides it along solid boxes
	/// (not triggers), and sends OnTriggerEnter/Exit for the trigger boxes it enters and leaves.</summary>
	public class CharacterController : Collider {
		public float height = 2f;
		public float radius = 0.5f;
		List<Collider> triggersInside = new List<Collider>();

		public bool isGrounded { get; private set; }

		internal override Vector3 BoxSize() {
			float w = 2f * radius;
			return new Vector3(w, height > w ? height : w, w);
		}

		/// <summary>Moves by motion, axis by axis (x, z, then y), stopping at solid boxes and the
		/// ground plane y = 0.</summary>
		public void Move(Vector3 motion) {
			if (!enabled || !gameObject.activeInHierarchy) return;
			List<Collider> solids = new List<Collider>();
			List<Collider> others = Physics.Others(transform);
			foreach (Collider c in others)
				if (!c.isTrigger) solids.Add(c);

			Vector3 min, max;
			WorldBox(out min, out max);
			bool aboveGround = min.y >= -Physics.Eps;
			float[] delta = { motion.x, motion.y, motion.z };
			int[] order = { 0, 2, 1 };
			foreach (int axis in order) {
				float d = delta[axis];
				if (d == 0f) continue;
				float allowed = Allowed(axis, d, min, max, solids, aboveGround);
				Vector3 step = Physics.Axis(axis, allowed);
				min += step;
				max += step;
				transform.position = transform.position + step;
			}

			isGrounded = motion.y <= 0f && SupportGap(min, max, solids, aboveGround) <= 1e-3f;
			UpdateTriggers(min, max, others);
		}

		// How far the box may go along axis (signed d) before touching a solid box or the ground.
		static float Allowed(int axis, float d, Vector3 min, Vector3 max, List<Collider> solids, bool aboveGround) {
			float allowed = d;
			int a1 = (axis + 1) % 3, a2 = (axis + 2) % 3;
			foreach (Collider c in solids) {
				Vector3 bMin, bMax;
				c.WorldBox(out bMin, out bMax);
				if (!(Physics.Get(min, a1) < Physics.Get(bMax, a1) - Physics.Eps && Physics.Get(max, a1) > Physics.Get(bMin, a1) + Physics.Eps)) continue;
				if (!(Physics.Get(min, a2) < Physics.Get(bMax, a2) - Physics.Eps && Physics.Get(max, a2) > Physics.Get(bMin, a2) + Physics.Eps)) continue;
				if (d > 0f) {
					float gap = Physics.Get(bMin, axis) - Physics.Get(max, axis);
					if (gap < -Physics.Eps) continue;
					if (gap < 0f) gap = 0f;
					if (gap < allowed) allowed = gap;
				} else {
					float gap = Physics.Get(bMax, axis) - Physics.Get(min, axis);
					if (gap > Physics.Eps) continue;
					if (gap > 0f) gap = 0f;
					if (gap > allowed) allowed = gap;
				}
			}
			if (axis == 1 && d < 0f && aboveGround) {
				float gap = -min.y;
				if (gap > 0f) gap = 0f;
				if (gap > allowed) allowed = gap;
			}
			return allowed;
		}

		// Distance from the box's bottom down to what stands under it.
		static float SupportGap(Vector3 min, Vector3 max, List<Collider> solids, bool aboveGround) {
			float best = aboveGround ? min.y : float.PositiveInfinity;
			foreach (Collider c in solids) {
				Vector3 bMin, bMax;
				c.WorldBox(out bMin, out bMax);
				if (!(min.x < bMax.x - Physics.Eps && max.x > bMin.x + Physics.Eps && min.z < bMax.z - Physics.Eps && max.z > bMin.z + Physics.Eps)) continue;
				float gap = min.y - bMax.y;
				if (gap < -Physics.Eps) continue;
				if (gap < best) best = gap;
			}
			return best;
		}

		void UpdateTriggers(Vector3 min, Vector3 max, List<Collider> others) {
			List<Collider> now = new List<Collider>();
			foreach (Collider c in others) {
				if (!c.isTrigger && !isTrigger) continue;
				Vector3 bMin, bMax;
				c.WorldBox(out bMin, out bMax);
				if (Physics.Overlap(min, max, bMin, bMax)) now.Add(c);
			}
			Rigidbody.ExchangeTriggers(this, triggersInside, now);
		}
	}

	/// <summary>A body moved by its velocity each FixedUpdate, with gravity. Its box is the
	/// first enabled collider on its own object (a body without one only meets the ground); entering a
	/// solid box stops it along that box's face and sends OnCollisionEnter to both objects, entering a
	/// trigger sends OnTriggerEnter (and OnTriggerExit on leaving).</summary>
	public class Rigidbody : Component {
		public Vector3 velocity;
		public float mass = 1f;
		public bool useGravity = true;
		Vector3 pendingAcceleration;
		List<Collider> touching = new List<Collider>();
		List<Collider> triggersInside = new List<Collider>();

		const float Skin = 1e-3f;

		// A force or an impulse moves a light body more: it is divided by the mass.
		public void AddForce(Vector3 force, ForceMode mode) {
			if (mode == ForceMode.Force || mode == ForceMode.Impulse) force = Physics.Mul(force, 1f / mass);
			switch (mode) {
			case ForceMode.Force:
			case ForceMode.Acceleration: pendingAcceleration += force; break;
			case ForceMode.Impulse:
			case ForceMode.VelocityChange: velocity += force; break;
			}
		}

		/// <summary>Pushes away from explosionPosition (moved down by upwardsModifier), with force
		/// falling off linearly to nothing at explosionRadius.</summary>
		public void AddExplosionForce(float explosionForce, Vector3 explosionPosition, float explosionRadius, float upwardsModifier) {
			Vector3 pos = BodyCenter();
			float dist = Physics.Length(pos - explosionPosition);
			if (explosionRadius > 0f && dist >= explosionRadius) return;
			float falloff = explosionRadius > 0f ? 1f - dist / explosionRadius : 1f;
			Vector3 dir = pos - (explosionPosition - new Vector3(0, upwardsModifier, 0));
			float len = Physics.Length(dir);
			dir = len > 0f ? Physics.Mul(dir, 1f / len) : new Vector3(0, 1, 0);
			AddForce(Physics.Mul(dir, explosionForce * falloff), ForceMode.Force);
		}

		void FixedUpdate() {
			float dt = Time.deltaTime;
			if (dt <= 0f) return;
			if (useGravity) velocity += Physics.Mul(Physics.gravity, dt);
			velocity += Physics.Mul(pendingAcceleration, dt);
			pendingAcceleration = Vector3.zero;

			Collider own = OwnCollider();
			Vector3 min, max;
			if (own != null) own.WorldBox(out min, out max);
			else min = max = transform.position;
			bool aboveGround = min.y >= -Physics.Eps;
			List<Collider> others = own != null ? Physics.Others(transform) : new List<Collider>();
			List<Collider> solids = new List<Collider>();
			if (own != null && !own.isTrigger)
				foreach (Collider c in others)
					if (!c.isTrigger) {
						Vector3 bMin, bMax;
						c.WorldBox(out bMin, out bMax);
						// A box the body already overlaps cannot be entered.
						if (!Physics.Overlap(min, max, bMin, bMax)) solids.Add(c);
					}

			List<Collider> hitNow = new List<Collider>();
			Vector3 motion = Physics.Mul(velocity, dt);
			for (int pass = 0; pass < 3 && Physics.Dot(motion, motion) > 0f; pass++) {
				float tBest = 1f;
				Vector3 nBest = Vector3.zero;
				Collider cBest = null;
				bool hitGround = false;
				Vector3 half = Physics.Mul(max - min, 0.5f);
				Vector3 c0 = min + half;
				float len = Physics.Length(motion);
				Vector3 dir = Physics.Mul(motion, 1f / len);
				foreach (Collider c in solids) {
					Vector3 bMin, bMax;
					c.WorldBox(out bMin, out bMax);
					float t;
					Vector3 n;
					// The body's center against the box grown by the body's half size.
					if (!Physics.RayBox(c0, dir, bMin - half, bMax + half, out t, out n)) continue;
					t /= len;
					if (t > tBest || Physics.Dot(n, motion) >= 0f) continue;
					tBest = t;
					nBest = n;
					cBest = c;
					hitGround = false;
				}
				if (aboveGround && motion.y < 0f && min.y + motion.y < 0f) {
					float t = -min.y / motion.y;
					if (t < 0f) t = 0f;
					if (t < tBest || (cBest == null && t <= tBest)) {
						tBest = t;
						nBest = new Vector3(0, 1, 0);
						cBest = null;
						hitGround = true;
					}
				}
				if (cBest == null && !hitGround) {
					Translate(motion, ref min, ref max);
					break;
				}
				Vector3 step = Physics.Mul(motion, tBest) + Physics.Mul(nBest, Skin);
				Translate(step, ref min, ref max);
				if (cBest != null && !hitNow.Contains(cBest)) {
					hitNow.Add(cBest);
					if (!touching.Contains(cBest)) SendCollision(own, cBest, nBest);
				}
				// Stop along the face; keep sliding along it with what is left of the motion.
				float vn = Physics.Dot(velocity, nBest);
				if (vn < 0f) velocity -= Physics.Mul(nBest, vn);
				motion = Physics.Mul(motion, 1f - tBest);
				float mn = Physics.Dot(motion, nBest);
				if (mn < 0f) motion -= Physics.Mul(nBest, mn);
			}
			touching = hitNow;

			if (own != null) {
				List<Collider> now = new List<Collider>();
				foreach (Collider c in others) {
					if (!c.isTrigger && !own.isTrigger) continue;
					Vector3 bMin, bMax;
					c.WorldBox(out bMin, out bMax);
					if (Physics.Overlap(min, max, bMin, bMax)) now.Add(c);
				}
				ExchangeTriggers(own, triggersInside, now);
			}
		}

		void Translate(Vector3 step, ref Vector3 min, ref Vector3 max) {
			transform.position = transform.position + step;
			min += step;
			max += step;
		}

		Collider OwnCollider() {
			foreach (Collider c in GetComponents<Collider>())
				if (c != null && c.enabled) return c;
			return null;
		}

		Vector3 BodyCenter() {
			Collider own = OwnCollider();
			if (own == null) return transform.position;
			Vector3 min, max;
			own.WorldBox(out min, out max);
			return Physics.Mul(min + max, 0.5f);
		}

		// OnCollisionEnter to both: the relative velocity and a contact whose normal points toward the receiver.
		void SendCollision(Collider own, Collider other, Vector3 normal) {
			Rigidbody otherBody = other.attachedRigidbody;
			Vector3 relative = velocity - (otherBody != null ? otherBody.velocity : Vector3.zero);

			Collision toSelf = new Collision();
			toSelf.relativeVelocity = relative;
			toSelf.contacts = new ContactPoint[] { new ContactPoint { normal = normal } };

			Collision toOther = new Collision();
			toOther.relativeVelocity = relative;
			toOther.contacts = new ContactPoint[] { new ContactPoint { normal = Physics.Mul(normal, -1f) } };

			Physics.Send(own, "OnCollisionEnter", toSelf);
			Physics.Send(other, "OnCollisionEnter", toOther);
		}

		/// <summary>Sends OnTriggerEnter for the colliders in now but not in inside and OnTriggerExit
		/// for those that were inside and are gone (a destroyed or disabled one just drops out), then
		/// makes inside equal to now.</summary>
		internal static void ExchangeTriggers(Collider own, List<Collider> inside, List<Collider> now) {
			foreach (Collider c in now) {
				if (inside.Contains(c)) continue;
				Physics.Send(c, "OnTriggerEnter", own);
				Physics.Send(own, "OnTriggerEnter", c);
			}
			foreach (Collider c in inside) {
				if (now.Contains(c)) continue;
				if (c == null || !c.enabled || !c.gameObject.activeInHierarchy) continue;
				Physics.Send(c, "OnTriggerExit", own);
				Physics.Send(own, "OnTriggerExit", c);
			}
			inside.Clear();
			inside.AddRange(now);
		}
	}
}
