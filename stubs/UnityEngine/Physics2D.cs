// Stand-in for UnityEngine's 2D physics: box and circle colliders, overlap queries filtered by layer mask, and plain bodies
// (velocity, gravity, MovePosition) that raise OnCollisionEnter2D / OnTriggerEnter2D / OnTriggerStay2D and stop at, or bounce
// off, solid colliders.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		public Vector2 offset;
		internal bool Live { get { return enabled && !destroyed && gameObject.activeInHierarchy; } }
		internal Vector2 center { get { return transform.TransformPoint(offset); } }
		// Nearest point of the shape to p (p itself when inside).
		internal virtual Vector2 Closest(Vector2 p) { return center; }
		public bool OverlapPoint(Vector2 p) { return (Closest(p) - p).sqrMagnitude < 1e-6f; }
		internal bool OverlapCircle(Vector2 p, float r) { return (Closest(p) - p).sqrMagnitude <= r * r; }
		internal virtual float Reach { get { return 0; } }
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2 Closest(Vector2 p)
		{
			Transform t = transform;
			Vector3 s = t.lossyScale;
			Vector3 local = t.InverseTransformPoint(p);
			float hx = size.x / 2, hy = size.y / 2;
			Vector3 q = new Vector3(Math.Clamp(local.x, offset.x - hx, offset.x + hx), Math.Clamp(local.y, offset.y - hy, offset.y + hy), local.z);
			return s.x == 0 || s.y == 0 ? center : (Vector2)t.TransformPoint(q);
		}
		internal override float Reach { get { Vector3 s = transform.lossyScale; return Math.Max(Math.Abs(s.x) * size.x, Math.Abs(s.y) * size.y) / 2; } }
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2 Closest(Vector2 p)
		{
			Vector2 c = center, d = p - c;
			float m = d.magnitude;
			return m <= Reach ? p : c + d * (Reach / m);
		}
		internal override float Reach { get { Vector3 s = transform.lossyScale; return radius * Math.Max(Math.Abs(s.x), Math.Abs(s.y)); } }
	}

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float gravityScale = 1, angularVelocity;
		public bool isKinematic;
		public void MovePosition(Vector2 p) { transform.position = new Vector3(p.x, p.y, transform.position.z); }
	}

	public struct ContactPoint2D
	{
		public Vector2 point;
	}

	public class Collision2D
	{
		public GameObject gameObject;
		public ContactPoint2D[] contacts;
	}

	public static class Physics2D
	{
		const float gravity = -9.81f;
		static HashSet<(Collider2D, Collider2D)> touching = new HashSet<(Collider2D, Collider2D)>();

		static IEnumerable<Collider2D> Colliders(int mask)
		{
			foreach (GameObject go in Player.sceneObjects.ToArray())
				if ((mask & (1 << go.layer)) != 0)
					foreach (Component c in go.components)
						if (c is Collider2D && ((Collider2D)c).Live)
							yield return (Collider2D)c;
		}

		public static Collider2D OverlapCircle(Vector2 point, float radius, int layerMask = -5)
		{
			foreach (Collider2D c in Colliders(layerMask))
				if (c.OverlapCircle(point, radius))
					return c;
			return null;
		}

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -5)
		{
			List<Collider2D> hits = new List<Collider2D>();
			foreach (Collider2D c in Colliders(layerMask))
				if (c.OverlapCircle(point, radius))
					hits.Add(c);
			return hits.ToArray();
		}

		// One fixed step: move the dynamic bodies, then report and resolve what each body's collider meets.
		internal static void Step()
		{
			List<Collider2D> all = new List<Collider2D>(Colliders(-1));
			HashSet<(Collider2D, Collider2D)> now = new HashSet<(Collider2D, Collider2D)>();
			foreach (GameObject go in Player.sceneObjects.ToArray())
			{
				Rigidbody2D body = go.GetComponent<Rigidbody2D>();
				// Kinematic bodies are skipped entirely in this stub, whereas Unity still moves
				// them by their velocity and only leaves out gravity.
				if (body == null || body.isKinematic || !go.activeInHierarchy)
					continue;
				Transform t = body.transform;
				Vector3 before = t.position;
				body.velocity += new Vector2(0, gravity * body.gravityScale * 0.02f);
				t.position = before + (Vector3)(body.velocity * 0.02f);
				Collider2D own = go.GetComponent<Collider2D>();
				if (own == null || !own.Live)
					continue;
				foreach (Collider2D other in all)
				{
					if (other.gameObject == own.gameObject || !other.Live || !own.Live)
						continue;
					Vector2 c = own.center, p = other.Closest(c);
					// Contacts are tested as if the moving collider were a circle of radius Reach,
					// whereas Unity uses the real shape of both colliders.
					if ((p - c).magnitude > own.Reach)
						continue;
					(Collider2D, Collider2D) pair = own.GetHashCode() < other.GetHashCode() ? (own, other) : (other, own);
					bool fresh = !touching.Contains(pair) && !now.Contains(pair);
					now.Add(pair);
					if (own.isTrigger || other.isTrigger)
					{
						Send(own.gameObject, fresh ? "OnTriggerEnter2D" : "OnTriggerStay2D", other);
						Send(other.gameObject, fresh ? "OnTriggerEnter2D" : "OnTriggerStay2D", own);
						continue;
					}
					Vector2 normal = c - p;
					if (normal.sqrMagnitude < 1e-8f)
						normal = (Vector2)before - p;
					normal.Normalize();
					float along = body.velocity.x * normal.x + body.velocity.y * normal.y;
					if (along < 0)
						body.velocity -= normal * (body.gravityScale == 0 ? 2 * along : along);
					t.position = before;
					if (fresh)
					{
						Send(own.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = other.gameObject, contacts = new[] { new ContactPoint2D { point = p } } });
						Send(other.gameObject, "OnCollisionEnter2D", new Collision2D { gameObject = own.gameObject, contacts = new[] { new ContactPoint2D { point = p } } });
					}
				}
			}
			// Pairs that stop touching raise nothing in this stub, and neither does a collision
			// that lasts, whereas Unity sends OnCollisionExit2D, OnTriggerExit2D and
			// OnCollisionStay2D.
			touching = now;
		}

		static void Send(GameObject go, string message, object arg)
		{
			foreach (Component c in go.components.ToArray())
			{
				MonoBehaviour b = c as MonoBehaviour;
				if (b == null || !b.enabled || b.destroyed)
					continue;
				MethodInfo m = Player.FindMethod(b.GetType(), message);
				if (m != null)
					Player.Call(() => m.Invoke(b, new[] { arg }));
			}
		}
	}
}
