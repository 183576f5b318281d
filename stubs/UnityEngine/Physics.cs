// Stand-in for Unity's physics (Unity cannot be had here), plain: bodies move by their velocity
// under gravity each fixed step; box colliders are axis-aligned boxes; when two begin to overlap and
// one belongs to a moving body, OnTriggerEnter or OnCollisionEnter goes to both objects.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;

		public Vector3 position
		{
			get { return transform.position; }
			set { transform.position = value; }
		}

		public Quaternion rotation
		{
			get { return transform.rotation; }
			set { transform.rotation = value; }
		}

		// ForceMode.Force: the force acts over one fixed step
		public void AddForce(Vector3 force)
		{
			// No mass here: velocity changes at once as if mass were 1, while Unity divides by the
			// body's mass and applies the force in the next physics step.
			velocity += force * Time.fixedDeltaTime;
		}
	}

	public class Collider : Component
	{
		public bool isTrigger;

		public Rigidbody attachedRigidbody
		{
			get
			{
				for (Transform t = transform; t != null; t = t.parent)
				{
					Rigidbody body = t.GetComponent<Rigidbody>();
					if (body != null)
					{
						return body;
					}
				}
				return null;
			}
		}

		public virtual Bounds bounds
		{
			get { return new Bounds(transform.position, Vector3.zero); }
		}

		public bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
		{
			// hitInfo stays empty in this stub; Unity fills in the hit point, normal and distance.
			hitInfo = new RaycastHit();
			Bounds b = bounds;
			float near = 0f, far = maxDistance;
			float[] origin = { ray.origin.x, ray.origin.y, ray.origin.z };
			float[] direction = { ray.direction.x, ray.direction.y, ray.direction.z };
			float[] min = { b.min.x, b.min.y, b.min.z };
			float[] max = { b.max.x, b.max.y, b.max.z };
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(direction[i]) < 1E-06f)
				{
					if (origin[i] < min[i] || origin[i] > max[i])
					{
						return false;
					}
					continue;
				}
				float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
				near = Math.Max(near, Math.Min(t1, t2));
				far = Math.Min(far, Math.Max(t1, t2));
				if (near > far)
				{
					return false;
				}
			}
			return true;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds
		{
			get
			{
				Vector3 s = Vector3.Scale(size, transform.lossyScale);
				return new Bounds(transform.TransformPoint(center), new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z)));
			}
		}
	}

	/// <summary>
	/// Carries no data here, unlike Unity's Collision, which holds contacts, the other collider and
	/// relative velocity.
	/// </summary>
	public class Collision
	{
	}

	public static class Physics
	{
		public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
		internal static HashSet<string> overlaps = new HashSet<string>();

		internal static void Step()
		{
			List<Collider> colliders = new List<Collider>();
			List<Rigidbody> moving = new List<Rigidbody>();
			foreach (GameObject go in Host.world.ToArray())
			{
				if (!go.activeInHierarchy)
				{
					continue;
				}
				foreach (Component c in go.components)
				{
					Collider collider = c as Collider;
					Rigidbody body = c as Rigidbody;
					if (collider != null)
					{
						colliders.Add(collider);
					}
					if (body != null && !body.isKinematic)
					{
						moving.Add(body);
					}
				}
			}
			float dt = Time.fixedDeltaTime;
			foreach (Rigidbody body in moving)
			{
				body.velocity += gravity * dt;
				// Bodies are only moved, never pushed apart, so solid colliders pass through each
				// other, unlike Unity.
				body.position += body.velocity * dt;
			}
			// each collider's body and box, once a step
			Rigidbody[] bodies = new Rigidbody[colliders.Count];
			Bounds[] boxes = new Bounds[colliders.Count];
			for (int i = 0; i < colliders.Count; i++)
			{
				bodies[i] = colliders[i].attachedRigidbody;
				boxes[i] = colliders[i].bounds;
			}
			HashSet<string> now = new HashSet<string>();
			List<Collider[]> entered = new List<Collider[]>();
			for (int i = 0; i < colliders.Count; i++)
			{
				Rigidbody body = bodies[i];
				if (body == null || body.isKinematic)
				{
					continue;
				}
				for (int j = 0; j < colliders.Count; j++)
				{
					if (ReferenceEquals(bodies[j], body) || !Overlap(boxes[i], boxes[j]))
					{
						continue;
					}
					Collider a = colliders[i], b = colliders[j];
					int ia = a.GetHashCode(), ib = b.GetHashCode();
					string key = Math.Min(ia, ib) + ":" + Math.Max(ia, ib);
					if (now.Add(key) && !overlaps.Contains(key))
					{
						entered.Add(new Collider[] { a, b });
					}
				}
			}
			overlaps = now;
			foreach (Collider[] pair in entered)
			{
				Enter(pair[0], pair[1]);
				Enter(pair[1], pair[0]);
			}
		}

		private static void Enter(Collider self, Collider other)
		{
			if (self.destroyed || other.destroyed)
			{
				return;
			}
			if (self.isTrigger || other.isTrigger)
			{
				Host.SendToObject(self.gameObject, "OnTriggerEnter", other);
			}
			else
			{
				Host.SendToObject(self.gameObject, "OnCollisionEnter", new Collision());
			}
		}

		private static bool Overlap(Bounds a, Bounds b)
		{
			Vector3 amin = a.min, amax = a.max, bmin = b.min, bmax = b.max;
			return amin.x < bmax.x && amax.x > bmin.x && amin.y < bmax.y && amax.y > bmin.y && amin.z < bmax.z && amax.z > bmin.z;
		}
	}
}
