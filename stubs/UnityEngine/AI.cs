// Stand-in for the Unity engine's navigation (UnityEngine.AI: NavMesh, NavMeshAgent, NavMeshHit): a flat
// walkable world on the ground plane y = 0, agents walk straight to their destination; no real engine.
namespace UnityEngine.AI {

	public struct NavMeshHit {
		public Vector3 position;
	}

	public static class NavMesh {
		public const int AllAreas = -1;

		/// <summary>The ground point straight below (or above) sourcePosition, if that is within
		/// maxDistance; otherwise false, with a position at infinity (as Unity leaves it).</summary>
		public static bool SamplePosition(Vector3 sourcePosition, out NavMeshHit hit, float maxDistance, int areaMask) {
			hit = new NavMeshHit();
			float d = System.Math.Abs(sourcePosition.y);
			if (float.IsNaN(d) || d > maxDistance) {
				hit.position = new Vector3(float.PositiveInfinity, float.PositiveInfinity, float.PositiveInfinity);
				return false;
			}
			hit.position = new Vector3(sourcePosition.x, 0f, sourcePosition.z);
			return true;
		}
	}

	/// <summary>Walks its transform straight (on its own height) to the destination at speed in its
	/// own Update, facing the way it walks, and stops within stoppingDistance or while isStopped.
	/// Distances are measured across the ground (x and z).</summary>
	public class NavMeshAgent : Behaviour {
		public float speed = 3.5f;
		public float angularSpeed = 120f;
		public float stoppingDistance;
		public bool isStopped;
		public bool hasPath;
		Vector3 target;

		public Vector3 destination {
			get { return hasPath ? target : transform.position; }
		}

		public bool pathPending { get { return false; } }

		public bool isOnNavMesh { get { return isActiveAndEnabled; } }

		/// <summary>Where the agent is heading: the destination at the agent's own height.</summary>
		public Vector3 steeringTarget {
			get {
				Vector3 p = transform.position;
				return hasPath ? new Vector3(target.x, p.y, target.z) : p;
			}
		}

		/// <summary>The distance left to the destination; 0 without a path or once there.</summary>
		public float remainingDistance {
			get {
				if (!hasPath) return 0f;
				Vector3 p = transform.position;
				return Flat(target.x - p.x, target.z - p.z);
			}
		}

		public bool SetDestination(Vector3 target) {
			if (!isOnNavMesh) return false;
			if (float.IsInfinity(target.x) || float.IsNaN(target.x) || float.IsInfinity(target.z) || float.IsNaN(target.z))
				return false;
			this.target = target;
			hasPath = true;
			return true;
		}

		void Update() {
			if (!hasPath || isStopped) return;
			Vector3 p = transform.position;
			float dx = target.x - p.x, dz = target.z - p.z;
			float left = Flat(dx, dz);
			if (left <= stoppingDistance || left <= 0f) return;
			float step = speed * Time.deltaTime;
			if (step <= 0f) return;
			float ux = dx / left, uz = dz / left;
			if (step > left) step = left;
			transform.position = new Vector3(p.x + ux * step, p.y, p.z + uz * step);
			transform.rotation = Quaternion.LookRotation(new Vector3(ux, 0f, uz));
		}

		static float Flat(float dx, float dz) { return (float)System.Math.Sqrt(dx * dx + dz * dz); }
	}
}
