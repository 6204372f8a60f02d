// Stand-in for the Unity engine's physics: Rigidbody, BoxCollider, SphereCollider, triggers and collisions, and
// the queries the game makes. Not Unity's code: a plain integrator with overlap tests and no contact response.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public float mass = 1;
		public float drag;
		public float angularDrag = 0.05f;
		public bool useGravity = true;
		public bool isKinematic;
		public Vector3 velocity;
		public Vector3 angularVelocity;
		Vector3 force, torque;

		public void AddForce(Vector3 f) { force += f; }
		public void AddTorque(Vector3 t) { torque += t; }
		/// <summary>
		/// The position is set at once here; Unity moves the body during the next physics step.
		/// </summary>
		public void MovePosition(Vector3 p) { transform.position = p; }

		internal void Integrate(float dt)
		{
			if (!isKinematic)
			{
				// Gravity is fixed at this value here, whereas Unity reads it from
				// Physics.gravity.
				velocity += (force / mass + (useGravity ? new Vector3(0, -9.81f, 0) : Vector3.zero)) * dt;
				velocity *= 1 / (1 + drag * dt);
				// Torque is divided by mass here; Unity divides it by the body's inertia tensor.
				angularVelocity += torque / mass * dt;
				angularVelocity *= 1 / (1 + angularDrag * dt);
				transform.position += velocity * dt;
				float angle = angularVelocity.magnitude * dt * Mathf.Rad2Deg;
				if (angle > 0) transform.rotation = (Quaternion.AngleAxis(angle, angularVelocity) * transform.rotation).Normalized();
			}
			force = torque = Vector3.zero;
		}
	}

	public abstract class Collider : Component
	{
		public bool isTrigger;
		public Vector3 center;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody rb = t.GetComponent<Rigidbody>();
					if (rb) return rb;
				}
				return null;
			}
		}

		internal Vector3 WorldCenter { get { return transform.TransformPoint(center); } }
		internal abstract float BoundingRadius { get; }
		internal abstract Vector3 ClosestPoint(Vector3 p);
		internal abstract bool Raycast(Ray ray, out float distance);
	}

	public class SphereCollider : Collider
	{
		public float radius = 0.5f;

		internal override float BoundingRadius
		{
			get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(Mathf.Abs(s.x), Mathf.Max(Mathf.Abs(s.y), Mathf.Abs(s.z))); }
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 d = p - WorldCenter;
			return d.magnitude <= BoundingRadius ? p : WorldCenter + d.normalized * BoundingRadius;
		}

		internal override bool Raycast(Ray ray, out float distance)
		{
			Vector3 oc = ray.origin - WorldCenter;
			float b = Vector3.Dot(oc, ray.direction), c = oc.sqrMagnitude - BoundingRadius * BoundingRadius;
			float disc = b * b - c;
			distance = -b - (float)System.Math.Sqrt(System.Math.Max(disc, 0));
			if (distance < 0) distance = 0;
			return disc >= 0 && -b + (float)System.Math.Sqrt(disc) >= 0;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 size = Vector3.one;

		internal Vector3 HalfExtents { get { return Vector3.Scale(size, transform.lossyScale) * 0.5f; } }
		internal override float BoundingRadius { get { return HalfExtents.magnitude; } }

		internal Vector3[] HalfAxes()
		{
			Quaternion r = transform.rotation;
			Vector3 h = HalfExtents;
			return new[] { r * Vector3.right * h.x, r * Vector3.up * h.y, r * Vector3.forward * h.z };
		}

		internal override Vector3 ClosestPoint(Vector3 p)
		{
			Vector3 h = HalfExtents;
			Vector3 l = Quaternion.Inverse(transform.rotation) * (p - WorldCenter);
			l = new Vector3(Mathf.Clamp(l.x, -h.x, h.x), Mathf.Clamp(l.y, -h.y, h.y), Mathf.Clamp(l.z, -h.z, h.z));
			return WorldCenter + transform.rotation * l;
		}

		// slab test in the box's own axes
		internal override bool Raycast(Ray ray, out float distance)
		{
			Quaternion inv = Quaternion.Inverse(transform.rotation);
			Vector3 o = inv * (ray.origin - WorldCenter), d = inv * ray.direction, h = HalfExtents;
			float near = 0, far = float.PositiveInfinity;
			float[] os = { o.x, o.y, o.z }, ds = { d.x, d.y, d.z }, hs = { h.x, h.y, h.z };
			for (int i = 0; i < 3; i++)
			{
				if (System.Math.Abs(ds[i]) < 1e-8f)
				{
					if (System.Math.Abs(os[i]) > hs[i]) { distance = 0; return false; }
					continue;
				}
				float t1 = (-hs[i] - os[i]) / ds[i], t2 = (hs[i] - os[i]) / ds[i];
				near = System.Math.Max(near, System.Math.Min(t1, t2));
				far = System.Math.Min(far, System.Math.Max(t1, t2));
			}
			distance = near;
			return near <= far;
		}
	}

	public struct Ray
	{
		public Vector3 origin, direction;
		public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
		public Vector3 GetPoint(float distance) { return origin + direction * distance; }
	}

	public struct RaycastHit
	{
		public Vector3 point;
		public float distance;
		public Collider collider;
	}

	public struct ContactPoint
	{
		public Vector3 point;
	}

	public class Collision
	{
		public Collider collider;
		public ContactPoint[] contacts;
		public GameObject gameObject { get { return collider.gameObject; } }
		public Transform transform { get { Rigidbody rb = collider.attachedRigidbody; return rb ? rb.transform : collider.transform; } }
	}

	public static class Physics
	{
		/// <summary>
		/// Bodies never sleep in this stub; the threshold is only stored.
		/// </summary>
		public static float sleepThreshold = 0.005f;
		// the pairs of bodies in contact at the last step
		internal static HashSet<(Object, Object)> contacts = new HashSet<(Object, Object)>();

		static List<Collider> Colliders()
		{
			return Engine.components.OfType<Collider>().Where(c => !c.destroyed && c.gameObject.activeInHierarchy).ToList();
		}

		internal static void Step(float dt)
		{
			foreach (Rigidbody rb in Engine.components.OfType<Rigidbody>().Where(r => !r.destroyed && r.gameObject.activeInHierarchy).ToList())
			{
				rb.Integrate(dt);
			}
			List<Collider> cols = Colliders();
			var bodies = cols.Select(c => c.attachedRigidbody).ToList();
			var centers = cols.Select(c => c.WorldCenter).ToList();
			var radii = cols.Select(c => c.BoundingRadius).ToList();
			var now = new HashSet<(Object, Object)>();
			var messages = new List<(GameObject to, string message, object arg)>();
			for (int i = 0; i < cols.Count; i++)
			{
				for (int j = i + 1; j < cols.Count; j++)
				{
					Collider a = cols[i], b = cols[j];
					if ((!bodies[i] && !bodies[j]) || bodies[i] == bodies[j]) continue;
					if ((centers[i] - centers[j]).magnitude > radii[i] + radii[j] || !Overlap(a, b)) continue;
					// Triggers get only OnTriggerStay, on each step they overlap; Unity also sends
					// OnTriggerEnter and OnTriggerExit.
					if (a.isTrigger || b.isTrigger)
					{
						foreach (GameObject to in Receivers(a, bodies[i])) messages.Add((to, "OnTriggerStay", b));
						foreach (GameObject to in Receivers(b, bodies[j])) messages.Add((to, "OnTriggerStay", a));
						continue;
					}
					var key = ((Object)bodies[i] ?? a, (Object)bodies[j] ?? b);
					// Only OnCollisionEnter is sent; OnCollisionStay and OnCollisionExit, which
					// Unity sends, never are.
					if (now.Add(key) && !contacts.Contains(key))
					{
						messages.Add(((bodies[i] ? bodies[i].gameObject : a.gameObject), "OnCollisionEnter", Contact(b, centers[i])));
						messages.Add(((bodies[j] ? bodies[j].gameObject : b.gameObject), "OnCollisionEnter", Contact(a, centers[j])));
					}
				}
			}
			contacts = now;
			foreach (var m in messages)
			{
				if (m.to) Engine.Send(m.to, m.message, m.arg);
			}
		}

		static IEnumerable<GameObject> Receivers(Collider c, Rigidbody body)
		{
			return body && body.gameObject != c.gameObject ? new[] { c.gameObject, body.gameObject } : new[] { c.gameObject };
		}

		static Collision Contact(Collider other, Vector3 from)
		{
			return new Collision { collider = other, contacts = new[] { new ContactPoint { point = other.ClosestPoint(from) } } };
		}

		static bool Overlap(Collider a, Collider b)
		{
			if (a is SphereCollider || b is SphereCollider)
			{
				Collider sphere = a is SphereCollider ? a : b, other = sphere == a ? b : a;
				return (other.ClosestPoint(sphere.WorldCenter) - sphere.WorldCenter).magnitude <= sphere.BoundingRadius;
			}
			// two boxes: separating axis test
			BoxCollider x = (BoxCollider)a, y = (BoxCollider)b;
			Vector3[] ha = x.HalfAxes(), hb = y.HalfAxes();
			var axes = new List<Vector3>(ha.Concat(hb));
			foreach (Vector3 u in ha) foreach (Vector3 v in hb) axes.Add(Vector3.Cross(u, v));
			Vector3 d = y.WorldCenter - x.WorldCenter;
			foreach (Vector3 axis in axes)
			{
				if (axis.sqrMagnitude < 1e-8f) continue;
				Vector3 n = axis.normalized;
				float ra = ha.Sum(h => Mathf.Abs(Vector3.Dot(h, n))), rb = hb.Sum(h => Mathf.Abs(Vector3.Dot(h, n)));
				if (Mathf.Abs(Vector3.Dot(d, n)) > ra + rb) return false;
			}
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
		{
			hitInfo = new RaycastHit { distance = float.PositiveInfinity };
			foreach (Collider c in Colliders())
			{
				// A ray starting inside a collider hits it at distance 0 here, whereas Unity's
				// raycast does not report colliders that contain its origin.
				if ((layerMask & (1 << c.gameObject.layer)) != 0 && c.Raycast(ray, out float d) && d <= maxDistance && d < hitInfo.distance)
				{
					hitInfo = new RaycastHit { distance = d, point = ray.GetPoint(d), collider = c };
				}
			}
			return hitInfo.collider != null;
		}

		public static Collider[] OverlapSphere(Vector3 position, float radius)
		{
			return Colliders().Where(c => (c.ClosestPoint(position) - position).magnitude <= radius).ToArray();
		}

		// An unbounded sweep of the capsule from point1 to point2 along direction; colliders taken by their bounds
		public static RaycastHit[] CapsuleCastAll(Vector3 point1, Vector3 point2, float radius, Vector3 direction)
		{
			var hits = new List<RaycastHit>();
			Vector3 dir = direction.normalized, axis = point2 - point1;
			foreach (Collider c in Colliders())
			{
				Vector3 p = c.WorldCenter - point1;
				float along = Mathf.Max(0, Vector3.Dot(p, dir));
				Vector3 q = p - dir * along;
				Vector3 off = q - axis * Mathf.Clamp01(Vector3.Dot(q, axis) / axis.sqrMagnitude);
				if (off.magnitude <= radius + c.BoundingRadius)
				{
					// The reported distance is how far the collider's center lies along the sweep,
					// and the point is that center, not the first contact that Unity reports.
					hits.Add(new RaycastHit { collider = c, distance = along, point = c.WorldCenter });
				}
			}
			return hits.ToArray();
		}
	}
}
