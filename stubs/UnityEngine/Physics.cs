// Stand-in for the Unity engine's physics: box colliders (trigger or not), rigidbodies moved by their
// velocity, enter/exit messages for triggers and collisions, and a raycast. Bounds are the boxes' world
// axis-aligned bounds; bodies pass through each other, but a body moved into a solid collider of the static
// world (one without a Rigidbody) is put back against it, so it touches it while it pushes. The raycast sees
// the static world (colliders without a Rigidbody), as if the cars sat on the Ignore Raycast layer.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Collider : Component
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;
		public bool isTrigger;

		public Rigidbody attachedRigidbody { get { return GetComponentInParent<Rigidbody>(); } }

		internal void Bounds(out Vector3 min, out Vector3 max)
		{
			Quaternion rot = transform.rotation;
			Vector3 c = transform.position + rot * center;
			Vector3 r = rot * Vector3.right, u = rot * Vector3.up, f = rot * Vector3.forward;
			Vector3 h = size * 0.5f;
			Vector3 ext = new Vector3(
				Mathf.Abs(r.x) * h.x + Mathf.Abs(u.x) * h.y + Mathf.Abs(f.x) * h.z,
				Mathf.Abs(r.y) * h.x + Mathf.Abs(u.y) * h.y + Mathf.Abs(f.y) * h.z,
				Mathf.Abs(r.z) * h.x + Mathf.Abs(u.z) * h.y + Mathf.Abs(f.z) * h.z);
			min = c - ext;
			max = c + ext;
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public Vector3 angularVelocity;
		bool kinematic;

		// A kinematic body is not moved by the physics, so it keeps no velocity of its own.
		public bool isKinematic
		{
			get { return kinematic; }
			set
			{
				kinematic = value;
				if (value) velocity = angularVelocity = Vector3.zero;
			}
		}
	}

	public struct ContactPoint
	{
		public Vector3 point;
		public Collider thisCollider;
		public Collider otherCollider;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { return collider.transform; } }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
		public Transform transform { get { return collider.transform; } }
	}

	public static class Physics
	{
		internal static readonly Dictionary<(int, int), (Collider a, Collider b, Vector3 point)> contacts = new Dictionary<(int, int), (Collider, Collider, Vector3)>();

		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance = Mathf.Infinity)
		{
			hit = new RaycastHit { distance = maxDistance };
			bool found = false;
			Vector3 dir = direction.normalized;
			foreach (Collider col in EngineHost.FindAll(typeof(Collider)).Cast<Collider>())
			{
				if (col.isTrigger || col.attachedRigidbody != null) continue;
				col.Bounds(out Vector3 min, out Vector3 max);
				float near = 0f, far = maxDistance;
				if (!Slab(origin.x, dir.x, min.x, max.x, ref near, ref far) || !Slab(origin.y, dir.y, min.y, max.y, ref near, ref far) ||
					!Slab(origin.z, dir.z, min.z, max.z, ref near, ref far) || near >= hit.distance) continue;
				hit = new RaycastHit { point = origin + dir * near, distance = near, collider = col };
				found = true;
			}
			return found;
		}

		static bool Slab(float o, float d, float min, float max, ref float near, ref float far)
		{
			if (Mathf.Abs(d) < 1e-8f) return o >= min && o <= max;
			float t1 = (min - o) / d, t2 = (max - o) / d;
			near = Mathf.Max(near, Mathf.Min(t1, t2));
			far = Mathf.Min(far, Mathf.Max(t1, t2));
			return near <= far;
		}

		// Moves the bodies, then sends the enter and exit messages of the pairs that began or stopped
		// touching.
		internal static void Step(float dt)
		{
			foreach (Rigidbody body in EngineHost.FindAll(typeof(Rigidbody)).Cast<Rigidbody>())
			{
				if (body.isKinematic) continue;
				body.transform.position = body.transform.position + body.velocity * dt;
				float spin = body.angularVelocity.magnitude;
				if (spin > 0f) body.transform.rotation = Quaternion.AngleAxis(spin * Mathf.Rad2Deg * dt, body.angularVelocity) * body.transform.rotation;
			}

			Collider[] colliders = EngineHost.FindAll(typeof(Collider)).Cast<Collider>().ToArray();
			var touching = new Dictionary<(int, int), (Collider a, Collider b, Vector3 point)>();
			for (int i = 0; i < colliders.Length; i++)
				for (int j = i + 1; j < colliders.Length; j++)
				{
					Collider a = colliders[i], b = colliders[j];
					Rigidbody ra = a.attachedRigidbody, rb = b.attachedRigidbody;
					if ((ra == null && rb == null) || (ra != null && ra == rb)) continue;
					bool trigger = a.isTrigger || b.isTrigger;
					if (!trigger && (ra == null || ra.isKinematic) && (rb == null || rb.isKinematic)) continue;
					if (!Overlap(a, b, out Vector3 point)) continue;
					touching[(a.id, b.id)] = (a, b, point);
					if (!trigger && ra == null) PushOut(b, a);
					else if (!trigger && rb == null) PushOut(a, b);
				}

			foreach (var pair in touching.Where(p => !contacts.ContainsKey(p.Key)).ToArray())
				Send(pair.Value, "Enter");
			foreach (var pair in contacts.Where(p => !touching.ContainsKey(p.Key)).ToArray())
				if (pair.Value.a != null && pair.Value.b != null) Send(pair.Value, "Exit");
			contacts.Clear();
			foreach (var pair in touching) contacts[pair.Key] = pair.Value;
		}

		static bool Overlap(Collider a, Collider b, out Vector3 point)
		{
			a.Bounds(out Vector3 amin, out Vector3 amax);
			b.Bounds(out Vector3 bmin, out Vector3 bmax);
			Vector3 lo = new Vector3(Mathf.Max(amin.x, bmin.x), Mathf.Max(amin.y, bmin.y), Mathf.Max(amin.z, bmin.z));
			Vector3 hi = new Vector3(Mathf.Min(amax.x, bmax.x), Mathf.Min(amax.y, bmax.y), Mathf.Min(amax.z, bmax.z));
			point = (lo + hi) * 0.5f;
			return lo.x < hi.x && lo.y < hi.y && lo.z < hi.z;
		}

		// Moves the body of mover out of the solid wall along the axis on which they overlap least.
		static void PushOut(Collider mover, Collider wall)
		{
			mover.Bounds(out Vector3 amin, out Vector3 amax);
			wall.Bounds(out Vector3 bmin, out Vector3 bmax);
			float[] moves = { bmax.x - amin.x, bmin.x - amax.x, bmax.y - amin.y, bmin.y - amax.y, bmax.z - amin.z, bmin.z - amax.z };
			int least = 0;
			for (int i = 1; i < moves.Length; i++)
				if (Mathf.Abs(moves[i]) < Mathf.Abs(moves[least])) least = i;
			float move = moves[least];
			Transform body = mover.attachedRigidbody.transform;
			body.position = body.position + (least < 2 ? new Vector3(move, 0f, 0f) : least < 4 ? new Vector3(0f, move, 0f) : new Vector3(0f, 0f, move));
		}

		// Exit messages carry the last point of contact.
		static void Send((Collider a, Collider b, Vector3 point) pair, string phase)
		{
			Collider a = pair.a, b = pair.b;
			if (a.isTrigger || b.isTrigger)
			{
				Receiver(a).SendMessage("OnTrigger" + phase, b, SendMessageOptions.DontRequireReceiver);
				Receiver(b).SendMessage("OnTrigger" + phase, a, SendMessageOptions.DontRequireReceiver);
				return;
			}
			Receiver(a).SendMessage("OnCollision" + phase, Contact(a, b, pair.point), SendMessageOptions.DontRequireReceiver);
			Receiver(b).SendMessage("OnCollision" + phase, Contact(b, a, pair.point), SendMessageOptions.DontRequireReceiver);
		}

		static Collision Contact(Collider self, Collider other, Vector3 point)
		{
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = point, thisCollider = self, otherCollider = other } } };
		}

		static GameObject Receiver(Collider c)
		{
			Rigidbody body = c.attachedRigidbody;
			return body != null ? body.gameObject : c.gameObject;
		}
	}
}
