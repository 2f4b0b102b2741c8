// Stand-in for the Unity engine (UnityEngine.dll): colliders, rigidbodies and the physics queries (there is no physics engine: the 3D scene-wide queries hit nothing; OverlapPoint tests the 2D colliders' shapes, OverlapCircleAll their boxes).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance) { hit = new RaycastHit(); return false; }
		public static bool Raycast(Ray ray, out RaycastHit hit, float distance, int layerMask) { hit = new RaycastHit(); return false; }
		public static Collider[] OverlapSphere(Vector3 position, float radius) { return new Collider[0]; }
		public static void IgnoreCollision(Collider a, Collider b) { }
	}

	public static class Physics2D
	{
		// The enabled 2D collider of an active object on the mask's layers that holds the point (the lowest z of several).
		public static Collider2D OverlapPoint(Vector2 point, int layerMask)
		{
			Collider2D hit = null;
			foreach (GameObject go in StandIn.Player.Objects())
				if (go.activeInHierarchy && (layerMask & (1 << go.layer)) != 0)
					foreach (Component c in go.m_Components)
						if (c is Collider2D col && col.enabled && col.OverlapPoint(point) && (hit == null || col.transform.position.z < hit.transform.position.z)) hit = col;
			return hit;
		}
		// The enabled 2D colliders of active objects whose world box the circle touches.
		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius)
		{
			var hits = new List<Collider2D>();
			foreach (GameObject go in StandIn.Player.Objects())
				if (go.activeInHierarchy)
					foreach (Component c in go.m_Components)
						if (c is Collider2D col && col.enabled && col.Touches(point, radius)) hits.Add(col);
			return hits.ToArray();
		}
	}

	// Unity 4: Collider is a Component with its own enabled flag.
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;
		public Rigidbody attachedRigidbody { get { return m_GameObject != null ? m_GameObject.GetComponentInParent<Rigidbody>() : null; } }
		// World-space box of the collider; a collider without a shape is a point at its transform.
		public virtual Bounds bounds { get { return new Bounds(transform != null ? transform.position : Vector3.zero, Vector3.zero); } }

		// Ray against this collider's world bounds (slab test).
		public bool Raycast(Ray ray, out RaycastHit hit, float distance)
		{
			hit = new RaycastHit();
			if (!enabled || m_GameObject == null || !m_GameObject.activeInHierarchy) return false;
			Bounds b = bounds;
			Vector3 mn = b.min, mx = b.max, o = ray.origin, d = ray.direction;
			float tmin = 0f, tmax = distance;
			for (int i = 0; i < 3; i++)
			{
				if (Math.Abs(d[i]) < 1e-8f)
				{
					if (o[i] < mn[i] || o[i] > mx[i]) return false;
					continue;
				}
				float t1 = (mn[i] - o[i]) / d[i], t2 = (mx[i] - o[i]) / d[i];
				if (t1 > t2) { float s = t1; t1 = t2; t2 = s; }
				tmin = Math.Max(tmin, t1);
				tmax = Math.Min(tmax, t2);
				if (tmin > tmax) return false;
			}
			hit.collider = this;
			hit.distance = tmin;
			hit.point = ray.GetPoint(tmin);
			hit.normal = -d;
			return true;
		}

		// The axis-aligned world box of a local box under the transform.
		internal static Bounds WorldBox(Transform transform, Vector3 localCenter, Vector3 localSize)
		{
			if (transform == null) return new Bounds(localCenter, localSize);
			Matrix4x4 m = transform.localToWorldMatrix;
			Bounds b = new Bounds(m.MultiplyPoint3x4(localCenter), Vector3.zero);
			Vector3 e = localSize * 0.5f;
			for (int i = 0; i < 8; i++)
				b.Encapsulate(m.MultiplyPoint3x4(localCenter + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)));
			return b;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center = Vector3.zero;
		public Vector3 size = Vector3.one;
		public override Bounds bounds { get { return WorldBox(transform, center, size); } }
	}

	// No simulation: forces change the velocity it keeps.
	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public float mass = 1f;
		public bool isKinematic;
		public bool useGravity = true;
		public bool freezeRotation;
		// Impulse away from the explosion, fading to nothing at the radius.
		public void AddExplosionForce(float force, Vector3 position, float radius, float upwardsModifier)
		{
			if (isKinematic) return;
			Vector3 d = (transform != null ? transform.position : Vector3.zero) - (position - Vector3.up * upwardsModifier);
			float dist = d.magnitude;
			if (radius > 0 && dist > radius) return;
			float falloff = radius > 0 ? 1f - dist / radius : 1f;
			velocity += (dist > 1e-5f ? d / dist : Vector3.up) * (force * falloff * 0.02f / mass);
		}
	}

	public class CharacterController : Collider { }

	// Unity 4.3+: Collider2D is a Behaviour.
	public class Collider2D : Behaviour
	{
		public bool isTrigger;
		internal Vector2 ToLocal(Vector2 world)
		{
			if (transform == null) return world;
			return transform.worldToLocalMatrix.MultiplyPoint3x4(new Vector3(world.x, world.y, transform.position.z));
		}
		// Is the world point inside the collider's shape (in its own xy plane)?
		public virtual bool OverlapPoint(Vector2 point) { return false; }
		// The shape's local box; a collider without a shape is a point.
		internal virtual Bounds LocalBox() { return new Bounds(); }
		// Does the circle touch the shape's world box?
		internal bool Touches(Vector2 point, float radius)
		{
			Bounds local = LocalBox(), b = Collider.WorldBox(transform, local.center, local.size);
			float dx = Math.Max(0f, Math.Max(b.min.x - point.x, point.x - b.max.x)), dy = Math.Max(0f, Math.Max(b.min.y - point.y, point.y - b.max.y));
			return dx * dx + dy * dy <= radius * radius;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = Vector2.one;
		public Vector2 offset = Vector2.zero;
		// Unity 4 name of offset.
		public Vector2 center { get { return offset; } set { offset = value; } }
		public override bool OverlapPoint(Vector2 point)
		{
			Vector2 p = ToLocal(point) - offset;
			return Math.Abs(p.x) <= size.x * 0.5f && Math.Abs(p.y) <= size.y * 0.5f;
		}
		internal override Bounds LocalBox() { return new Bounds(offset, size); }
	}

	public class PolygonCollider2D : Collider2D
	{
		List<Vector2[]> m_Paths = new List<Vector2[]> { new Vector2[] { new Vector2(-0.5f, -0.5f), new Vector2(0.5f, -0.5f), new Vector2(0.5f, 0.5f), new Vector2(-0.5f, 0.5f) } };
		public Vector2 offset = Vector2.zero;
		public Vector2[] points
		{
			get { return (Vector2[])m_Paths[0].Clone(); }
			set { m_Paths[0] = value != null ? (Vector2[])value.Clone() : new Vector2[0]; }
		}
		public int pathCount
		{
			get { return m_Paths.Count; }
			set { while (m_Paths.Count < value) m_Paths.Add(new Vector2[0]); if (value >= 1 && value < m_Paths.Count) m_Paths.RemoveRange(value, m_Paths.Count - value); }
		}
		public Vector2[] GetPath(int index) { return (Vector2[])m_Paths[index].Clone(); }
		public void SetPath(int index, Vector2[] path) { if (index >= m_Paths.Count) pathCount = index + 1; m_Paths[index] = (Vector2[])path.Clone(); }
		public int GetTotalPointCount() { int n = 0; foreach (Vector2[] p in m_Paths) n += p.Length; return n; }
		public override bool OverlapPoint(Vector2 point)
		{
			Vector2 q = ToLocal(point) - offset;
			bool inside = false;
			foreach (Vector2[] poly in m_Paths)
				for (int i = 0, j = poly.Length - 1; i < poly.Length; j = i++)
					if ((poly[i].y > q.y) != (poly[j].y > q.y) && q.x < (poly[j].x - poly[i].x) * (q.y - poly[i].y) / (poly[j].y - poly[i].y) + poly[i].x)
						inside = !inside;
			return inside;
		}
		internal override Bounds LocalBox()
		{
			Vector2[] all = m_Paths.SelectMany(p => p).ToArray();
			var b = new Bounds(all.Length > 0 ? all[0] + offset : offset, Vector3.zero);
			foreach (Vector2 p in all) b.Encapsulate(p + offset);
			return b;
		}
	}
}
