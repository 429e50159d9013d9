// Stand-in for UnityEngine.Rect and UnityEngine.Bounds (Unity engine value types).
using System;
using System.Globalization;

namespace UnityEngine
{
	public struct Rect : IEquatable<Rect>
	{
		float mX, mY, mW, mH;
		public Rect(float x, float y, float width, float height) { mX = x; mY = y; mW = width; mH = height; }

		public float x { get { return mX; } set { mX = value; } }
		public float y { get { return mY; } set { mY = value; } }
		public float width { get { return mW; } set { mW = value; } }
		public float height { get { return mH; } set { mH = value; } }
		public Vector2 size { get { return new Vector2(mW, mH); } set { mW = value.x; mH = value.y; } }
		public float xMin { get { return mX; } set { float xm = xMax; mX = value; mW = xm - mX; } }
		public float yMin { get { return mY; } set { float ym = yMax; mY = value; mH = ym - mY; } }
		public float xMax { get { return mX + mW; } set { mW = value - mX; } }
		public float yMax { get { return mY + mH; } set { mH = value - mY; } }

		/// <summary>
		/// Fields are compared with ==, so a rect holding NaN never equals itself, unlike Unity,
		/// whose Rect.Equals uses float.Equals and treats NaN as equal.
		/// </summary>
		public bool Equals(Rect o) => mX == o.mX && mY == o.mY && mW == o.mW && mH == o.mH;
		public override bool Equals(object o) => o is Rect r && Equals(r);
		public override int GetHashCode() => HashCode.Combine(mX, mY, mW, mH);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "(x:{0:F2}, y:{1:F2}, width:{2:F2}, height:{3:F2})", mX, mY, mW, mH);
	}

	public struct Bounds : IEquatable<Bounds>
	{
		Vector3 mCenter, mExtents;
		public Bounds(Vector3 center, Vector3 size) { mCenter = center; mExtents = size * 0.5f; }

		public Vector3 center { get { return mCenter; } set { mCenter = value; } }
		public Vector3 size { get { return mExtents * 2f; } set { mExtents = value * 0.5f; } }
		public Vector3 min { get { return mCenter - mExtents; } set { SetMinMax(value, max); } }
		public Vector3 max { get { return mCenter + mExtents; } set { SetMinMax(min, value); } }

		public void SetMinMax(Vector3 min, Vector3 max) { mExtents = (max - min) * 0.5f; mCenter = min + mExtents; }
		public void Encapsulate(Vector3 p) => SetMinMax(Vector3.Min(min, p), Vector3.Max(max, p));

		public bool Equals(Bounds o) => mCenter.Equals(o.mCenter) && mExtents.Equals(o.mExtents);
		public override bool Equals(object o) => o is Bounds b && Equals(b);
		public override int GetHashCode() => mCenter.GetHashCode() ^ (mExtents.GetHashCode() << 2);
		public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Center: {0}, Extents: {1}", mCenter, mExtents);
	}
}
