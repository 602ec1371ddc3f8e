// Plain stand-in for the Unity engine's physics: rigidbodies that integrate their velocity,
// axis-aligned box colliders scaled by their object, contacts, raycasts and sphere checks.
// No solver: overlapping bodies are not pushed apart.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum ForceMode { Force, VelocityChange }

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
		public bool useGravity = true;
		public Vector3 position { get { return transform.position; } }
		public void MovePosition(Vector3 position) { transform.position = position; }
		/// <summary>
		/// Force mode takes the push as lasting one 0.02-second step on a body of mass 1; Unity
		/// divides by the body's mass and scales by the fixed time step in use.
		/// </summary>
		public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force) { velocity += mode == ForceMode.Force ? force * 0.02f : force; }
		public void AddRelativeForce(Vector3 force, ForceMode mode) { AddForce(transform.rotation * force, mode); }
		// The push falls off linearly to nothing at radius; upwardsModifier lowers the centre the
		// direction is taken from, so bodies are thrown upwards.
		public void AddExplosionForce(float force, Vector3 explosionPosition, float radius, float upwardsModifier, ForceMode mode)
		{
			float distance = Vector3.Distance(transform.position, explosionPosition);
			if (distance > radius) return;
			Vector3 direction = (transform.position - (explosionPosition - Vector3.up * upwardsModifier)).normalized;
			AddForce(direction * force * (1 - distance / radius), mode);
		}
	}

	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		/// <summary>
		/// A collider that is not a box has no size here, only its object's position, unlike
		/// Unity's shaped colliders.
		/// </summary>
		internal virtual Vector3 Min { get { return transform.position; } }
		internal virtual Vector3 Max { get { return transform.position; } }
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;
		public Vector3 center;
		Vector3 Half { get { Vector3 s = Vector3.Scale(size, transform.lossyScale); return new Vector3(System.Math.Abs(s.x), System.Math.Abs(s.y), System.Math.Abs(s.z)) * 0.5f; } }
		Vector3 Centre { get { return transform.position + Vector3.Scale(center, transform.lossyScale); } }
		internal override Vector3 Min { get { return Centre - Half; } }
		internal override Vector3 Max { get { return Centre + Half; } }
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public GameObject gameObject;
		public Collider collider;
		public ContactPoint[] contacts;
	}

	public struct RaycastHit
	{
		public Collider collider;
		public Vector3 point;
		public float distance;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0, -9.81f, 0);
		static HashSet<(Collider, Collider)> ignored = new HashSet<(Collider, Collider)>();
		static HashSet<(Collider, Collider)> touching = new HashSet<(Collider, Collider)>();

		public static void IgnoreCollision(Collider a, Collider b) { ignored.Add((a, b)); ignored.Add((b, a)); }

		internal static void Reset() { ignored.Clear(); touching.Clear(); }

		static List<Collider> Colliders()
		{
			var list = new List<Collider>();
			foreach (GameObject go in Engine.objects.ToArray())
				if (go.activeInHierarchy)
					foreach (Component c in go.components)
						if (c is Collider col && col.enabled && !col.destroyed) list.Add(col);
			return list;
		}

		internal static void Step(float dt)
		{
			foreach (GameObject go in Engine.objects.ToArray())
			{
				Rigidbody body = go.rigidbody;
				if (body == null || body.isKinematic || !go.activeInHierarchy) continue;
				if (body.useGravity) body.velocity += gravity * dt;
				go.transform.position += body.velocity * dt;
			}
			List<Collider> all = Colliders();
			var now = new HashSet<(Collider, Collider)>();
			for (int i = 0; i < all.Count; i++)
				for (int j = i + 1; j < all.Count; j++)
				{
					Collider a = all[i], b = all[j];
					Rigidbody ra = a.rigidbody, rb = b.rigidbody;
					// A pair in which neither body moves under physics is never tested; in Unity a
					// kinematic body entering a static trigger still gets OnTriggerEnter.
					bool moving = (ra != null && !ra.isKinematic) || (rb != null && !rb.isKinematic);
					if (a.gameObject == b.gameObject || !moving || ignored.Contains((a, b)) || !Overlap(a, b)) continue;
					now.Add((a, b));
					if (touching.Contains((a, b))) continue;
					Vector3 point = (Vector3.Max(a.Min, b.Min) + Vector3.Min(a.Max, b.Max)) * 0.5f;
					string message = a.isTrigger || b.isTrigger ? "OnTriggerEnter" : "OnCollisionEnter";
					Send(a, b, message, point);
					Send(b, a, message, point);
				}
			// Pairs in which either side is a trigger send nothing when they part, unlike Unity,
			// which sends OnTriggerExit; no Stay messages are sent either.
			foreach (var pair in touching)
				if (!now.Contains(pair) && pair.Item1 && pair.Item2 && !pair.Item1.isTrigger && !pair.Item2.isTrigger)
				{
					Send(pair.Item1, pair.Item2, "OnCollisionExit", Vector3.zero);
					Send(pair.Item2, pair.Item1, "OnCollisionExit", Vector3.zero);
				}
			touching = now;
		}

		static void Send(Collider to, Collider other, string message, Vector3 point)
		{
			object info = message == "OnTriggerEnter" ? (object)other : new Collision { gameObject = other.gameObject, collider = other, contacts = new[] { new ContactPoint { point = point } } };
			foreach (Component c in to.gameObject.components.ToArray())
				if (c is MonoBehaviour mb && !mb.destroyed) Engine.Call(mb, message, info);
		}

		static bool Overlap(Collider a, Collider b)
		{
			Vector3 amin = a.Min, amax = a.Max, bmin = b.Min, bmax = b.Max;
			return amin.x < bmax.x && bmin.x < amax.x && amin.y < bmax.y && bmin.y < amax.y && amin.z < bmax.z && bmin.z < amax.z;
		}

		// The nearest box along the ray; triggers and boxes that hold the origin are skipped.
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance)
		{
			hitInfo = new RaycastHit();
			direction = direction.normalized;
			float best = distance;
			bool found = false;
			foreach (Collider c in Colliders())
			{
				// Triggers are never hit here; Unity's Raycast hits triggers by default.
				if (c.isTrigger) continue;
				Vector3 min = c.Min, max = c.Max;
				if (origin.x >= min.x && origin.x <= max.x && origin.y >= min.y && origin.y <= max.y && origin.z >= min.z && origin.z <= max.z) continue;
				float near = 0, far = best;
				if (!Slab(origin.x, direction.x, min.x, max.x, ref near, ref far) || !Slab(origin.y, direction.y, min.y, max.y, ref near, ref far)
					|| !Slab(origin.z, direction.z, min.z, max.z, ref near, ref far)) continue;
				best = near;
				found = true;
				hitInfo = new RaycastHit { collider = c, distance = near, point = origin + direction * near };
			}
			return found;
		}

		static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
		{
			if (System.Math.Abs(d) < 1e-8f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			if (t1 > t2) { float t = t1; t1 = t2; t2 = t; }
			near = Mathf.Max(near, t1);
			far = Mathf.Min(far, t2);
			return near <= far;
		}

		// Any box within radius of position on a layer whose bit is set in layerMask.
		public static bool CheckSphere(Vector3 position, float radius, int layerMask)
		{
			foreach (Collider c in Colliders())
			{
				if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
				Vector3 min = c.Min, max = c.Max;
				Vector3 nearest = new Vector3(Mathf.Clamp(position.x, min.x, max.x), Mathf.Clamp(position.y, min.y, max.y), Mathf.Clamp(position.z, min.z, max.z));
				if ((nearest - position).sqrMagnitude <= radius * radius) return true;
			}
			return false;
		}
	}
}
