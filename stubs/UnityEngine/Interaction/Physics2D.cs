// Stand-in for UnityEngine.Physics2D, Collider2D, BoxCollider2D, CircleCollider2D and LayerMask (Unity 2D physics):
// overlap queries only, over the active, enabled colliders, in world space (x and y; z is ignored as in Unity 2D).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>A layer bit mask; the layer names are a fixed list (Unity's built-in layers and the game's own).</summary>
	public struct LayerMask
	{
		static readonly string[] sNames = new string[32];
		static LayerMask()
		{
			sNames[0] = "Default"; sNames[1] = "TransparentFX"; sNames[2] = "Ignore Raycast"; sNames[4] = "Water";
			sNames[5] = "UI"; sNames[8] = "Bullet"; sNames[9] = "Bubble"; sNames[10] = "OBJ";
		}

		public static int NameToLayer(string layerName)
		{
			for (int i = 0; i < 32; i++)
				if (sNames[i] != null && sNames[i] == layerName) return i;
			return -1;
		}
	}

	/// <summary>A transform's local-to-world mapping, composed from the local position, rotation and scale up the parents.</summary>
	internal struct WorldXform
	{
		// Columns of the linear part (x, y, z axes) and the translation.
		public Vector3 ax, ay, az, t;

		public static WorldXform Of(Transform tr)
		{
			WorldXform w = Identity();
			var chain = new List<Transform>();
			for (Transform p = tr; p != null; p = p.parent) chain.Add(p);
			for (int i = chain.Count - 1; i >= 0; i--)
			{
				Transform c = chain[i];
				Quaternion q = c.localRotation;
				Vector3 s = c.localScale;
				Vector3 lx = q * new Vector3(s.x, 0, 0), ly = q * new Vector3(0, s.y, 0), lz = q * new Vector3(0, 0, s.z);
				WorldXform n;
				n.ax = w.Dir(lx); n.ay = w.Dir(ly); n.az = w.Dir(lz);
				n.t = w.Point(c.localPosition);
				w = n;
			}
			return w;
		}

		public static WorldXform Identity()
		{
			WorldXform w;
			w.ax = new Vector3(1, 0, 0); w.ay = new Vector3(0, 1, 0); w.az = new Vector3(0, 0, 1); w.t = new Vector3(0, 0, 0);
			return w;
		}

		public Vector3 Dir(Vector3 v)
		{
			return new Vector3(ax.x * v.x + ay.x * v.y + az.x * v.z, ax.y * v.x + ay.y * v.y + az.y * v.z, ax.z * v.x + ay.z * v.y + az.z * v.z);
		}

		public Vector3 Point(Vector3 v) { Vector3 d = Dir(v); return new Vector3(d.x + t.x, d.y + t.y, d.z + t.z); }

		/// <summary>Local x/y (on the local z = 0 plane) of a world x/y, using the x/y part of the mapping.</summary>
		public bool LocalXY(float wx, float wy, out float lx, out float ly)
		{
			float det = ax.x * ay.y - ay.x * ax.y;
			lx = ly = 0;
			if (Math.Abs(det) < 1e-12f) return false;
			float dx = wx - t.x, dy = wy - t.y;
			lx = (dx * ay.y - ay.x * dy) / det;
			ly = (ax.x * dy - dx * ax.y) / det;
			return true;
		}
	}

	public abstract class Collider2D : Behaviour
	{
		[SerializeField] Vector2 m_Offset;
		[SerializeField] bool m_IsTrigger;

		public Vector2 offset { get { return m_Offset; } set { m_Offset = value; } }
		public bool isTrigger { get { return m_IsTrigger; } set { m_IsTrigger = value; } }

		/// <summary>The world-space bounding box (z at the object's z, no depth).</summary>
		public Bounds bounds
		{
			get
			{
				float minX, minY, maxX, maxY;
				WorldBox(WorldXform.Of(transform), out minX, out minY, out maxX, out maxY);
				return new Bounds(new Vector3((minX + maxX) * 0.5f, (minY + maxY) * 0.5f, transform.position.z),
					new Vector3(maxX - minX, maxY - minY, 0));
			}
		}

		public bool OverlapPoint(Vector2 point) { return ContainsPoint(WorldXform.Of(transform), point.x, point.y); }

		internal bool IsLive { get { return enabled && gameObject.activeInHierarchy; } }

		internal abstract bool ContainsPoint(WorldXform w, float x, float y);
		internal abstract bool OverlapsCircle(WorldXform w, float x, float y, float r);
		internal abstract void WorldBox(WorldXform w, out float minX, out float minY, out float maxX, out float maxY);
	}

	public class BoxCollider2D : Collider2D
	{
		[SerializeField] Vector2 m_Size = new Vector2(1, 1);
		public Vector2 size { get { return m_Size; } set { m_Size = value; } }

		internal override bool ContainsPoint(WorldXform w, float x, float y)
		{
			float lx, ly;
			if (!w.LocalXY(x, y, out lx, out ly)) return false;
			return Math.Abs(lx - offset.x) <= Math.Abs(m_Size.x) * 0.5f + 1e-6f && Math.Abs(ly - offset.y) <= Math.Abs(m_Size.y) * 0.5f + 1e-6f;
		}

		internal override bool OverlapsCircle(WorldXform w, float x, float y, float r)
		{
			// The box in the world is a rectangle with centre c and half-axes u, v (rotation and scale about z).
			Vector3 c = w.Point(new Vector3(offset.x, offset.y, 0));
			Vector3 u = w.Dir(new Vector3(m_Size.x * 0.5f, 0, 0)), v = w.Dir(new Vector3(0, m_Size.y * 0.5f, 0));
			float lu = (float)Math.Sqrt(u.x * u.x + u.y * u.y), lv = (float)Math.Sqrt(v.x * v.x + v.y * v.y);
			float dx = x - c.x, dy = y - c.y, px = c.x, py = c.y;
			if (lu > 1e-9f) { float a = Clamp((dx * u.x + dy * u.y) / lu, lu); px += u.x / lu * a; py += u.y / lu * a; }
			if (lv > 1e-9f) { float b = Clamp((dx * v.x + dy * v.y) / lv, lv); px += v.x / lv * b; py += v.y / lv * b; }
			float ex = x - px, ey = y - py;
			return ex * ex + ey * ey <= r * r + 1e-6f;
		}

		static float Clamp(float a, float h) { return a < -h ? -h : (a > h ? h : a); }

		internal override void WorldBox(WorldXform w, out float minX, out float minY, out float maxX, out float maxY)
		{
			minX = minY = float.MaxValue; maxX = maxY = float.MinValue;
			for (int i = 0; i < 4; i++)
			{
				float sx = (i & 1) == 0 ? -0.5f : 0.5f, sy = (i & 2) == 0 ? -0.5f : 0.5f;
				Vector3 p = w.Point(new Vector3(offset.x + sx * m_Size.x, offset.y + sy * m_Size.y, 0));
				minX = Math.Min(minX, p.x); maxX = Math.Max(maxX, p.x); minY = Math.Min(minY, p.y); maxY = Math.Max(maxY, p.y);
			}
		}
	}

	public class CircleCollider2D : Collider2D
	{
		[SerializeField] float m_Radius = 0.5f;
		public float radius { get { return m_Radius; } set { m_Radius = value; } }

		// As in Unity the radius scales with the larger of the x/y scales.
		void World(WorldXform w, out float cx, out float cy, out float r)
		{
			Vector3 c = w.Point(new Vector3(offset.x, offset.y, 0));
			float sx = (float)Math.Sqrt(w.ax.x * w.ax.x + w.ax.y * w.ax.y), sy = (float)Math.Sqrt(w.ay.x * w.ay.x + w.ay.y * w.ay.y);
			cx = c.x; cy = c.y; r = Math.Abs(m_Radius) * Math.Max(sx, sy);
		}

		internal override bool ContainsPoint(WorldXform w, float x, float y) { return OverlapsCircle(w, x, y, 0); }

		internal override bool OverlapsCircle(WorldXform w, float x, float y, float r)
		{
			float cx, cy, cr;
			World(w, out cx, out cy, out cr);
			float dx = x - cx, dy = y - cy, s = cr + r;
			return dx * dx + dy * dy <= s * s + 1e-6f;
		}

		internal override void WorldBox(WorldXform w, out float minX, out float minY, out float maxX, out float maxY)
		{
			float cx, cy, r;
			World(w, out cx, out cy, out r);
			minX = cx - r; maxX = cx + r; minY = cy - r; maxY = cy + r;
		}
	}

	/// <summary>Overlap queries over the active, enabled 2D colliders (triggers included), filtered by layer mask.</summary>
	public static class Physics2D
	{
		public const int DefaultRaycastLayers = ~(1 << 2);

		/// <summary>Live colliders in hierarchy order whose layer is in the mask and that pass the test.</summary>
		internal static List<Collider2D> Query(int layerMask, Func<Collider2D, WorldXform, bool> test)
		{
			var hits = new List<Collider2D>();
			foreach (Collider2D c in Object.FindObjectsOfType<Collider2D>())
			{
				if (c == null || !c.IsLive || (layerMask & (1 << c.gameObject.layer)) == 0) continue;
				if (test(c, WorldXform.Of(c.transform))) hits.Add(c);
			}
			return hits;
		}

		static int Fill(List<Collider2D> hits, Collider2D[] results)
		{
			int n = Math.Min(hits.Count, results.Length);
			for (int i = 0; i < n; i++) results[i] = hits[i];
			return n;
		}

		public static int OverlapPointNonAlloc(Vector2 point, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			return Fill(Query(layerMask, (c, w) => c.ContainsPoint(w, point.x, point.y)), results);
		}

		public static int OverlapCircleNonAlloc(Vector2 point, float radius, Collider2D[] results, int layerMask = DefaultRaycastLayers)
		{
			return Fill(Query(layerMask, (c, w) => c.OverlapsCircle(w, point.x, point.y, radius)), results);
		}
	}
}
