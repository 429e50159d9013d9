// Stand-in for UnityEngine.Quaternion (Unity engine value types).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Quaternion : IEquatable<Quaternion>
	{
		public float x, y, z, w;
		public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

		public static Quaternion identity => new Quaternion(0f, 0f, 0f, 1f);

		/// <summary>Unity's order: rotate about z, then x, then y (q = qy * qx * qz).</summary>
		public static Quaternion Euler(float ex, float ey, float ez)
			=> AngleAxis(ey, Vector3.up) * AngleAxis(ex, Vector3.right) * AngleAxis(ez, Vector3.forward);
		public static Quaternion Euler(Vector3 e) => Euler(e.x, e.y, e.z);

		public static Quaternion AngleAxis(float angle, Vector3 axis)
		{
			Vector3 n = axis.normalized;
			if (n.sqrMagnitude < 1E-10f) return identity;
			double h = angle * Math.PI / 360.0;
			float s = (float)Math.Sin(h);
			return new Quaternion(n.x * s, n.y * s, n.z * s, (float)Math.Cos(h));
		}

		/// <summary>Euler angles in degrees, each in [0, 360), as Unity reports them.</summary>
		public Vector3 eulerAngles {
			get {
				float m12 = 2f * (y * z - w * x);
				float m02 = 2f * (x * z + w * y), m22 = 1f - 2f * (x * x + y * y);
				float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
				double ax, ay, az;
				if (Math.Abs(m12) < 0.999999f) {
					ax = Math.Asin(-m12);
					ay = Math.Atan2(m02, m22);
					az = Math.Atan2(m10, m11);
				} else {
					float m20 = 2f * (x * z - w * y), m00 = 1f - 2f * (y * y + z * z);
					ax = m12 < 0 ? Math.PI / 2 : -Math.PI / 2;
					ay = Math.Atan2(-m20, m00);
					az = 0;
				}
				return new Vector3(Wrap(ax), Wrap(ay), Wrap(az));
			}
			set { this = Euler(value); }
		}
		static float Wrap(double rad)
		{
			float d = (float)(rad * 180.0 / Math.PI) % 360f;
			if (d < 0f) d += 360f;
			if (d >= 360f) d -= 360f;
			return d == 0f ? 0f : d;   // no negative zero
		}

		/// <summary>
		/// Gives identity when the magnitude is below 1e-10, while Unity does so only below
		/// Mathf.Epsilon, so a tiny but nonzero quaternion becomes identity here and not in Unity.
		/// </summary>
		public Quaternion normalized { get { float m = (float)Math.Sqrt(Dot(this, this)); return m < 1E-10f ? identity : new Quaternion(x / m, y / m, z / m, w / m); } }
		public static float Dot(Quaternion a, Quaternion b) => a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
		public static Quaternion Inverse(Quaternion q) { float n = Dot(q, q); return n < 1E-20f ? identity : new Quaternion(-q.x / n, -q.y / n, -q.z / n, q.w / n); }

		public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
			a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
			a.w * b.y + a.y * b.w + a.z * b.x - a.x * b.z,
			a.w * b.z + a.z * b.w + a.x * b.y - a.y * b.x,
			a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
		public static Vector3 operator *(Quaternion q, Vector3 v)
		{
			// v' = v + 2w(u x v) + 2 u x (u x v), u = (x, y, z)
			Vector3 u = new Vector3(q.x, q.y, q.z);
			Vector3 t = Vector3.Cross(u, v) * 2f;
			return v + t * q.w + Vector3.Cross(u, t);
		}

		/// <summary>
		/// Compares with float ==, so a NaN component makes a quaternion unequal to itself; Unity
		/// uses float.Equals per component, where NaN equals NaN.
		/// </summary>
		public bool Equals(Quaternion o) => x == o.x && y == o.y && z == o.z && w == o.w;
		public override bool Equals(object o) => o is Quaternion q && Equals(q);
		public override int GetHashCode() => HashCode.Combine(x, y, z, w);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F5}, {1:F5}, {2:F5}, {3:F5})", x, y, z, w);
	}
}
