using UnityEngine;

namespace SOLVITIX
{
	/// <summary>
	/// Game math. Inside namespace SOLVITIX this class hides System.Math, so it carries its own
	/// Abs.
	/// </summary>
	public static class Math
	{
		static System.Random	mRand	= new System.Random();

		public static void RandSeed(int _seed)
		{
			mRand = new System.Random(_seed);
		}

		/// <summary>
		/// Both ends included: GetRand(1, 100) gives 1 to 100.
		/// </summary>
		public static int GetRand(int _min, int _max)
		{
			return mRand.Next(_min, _max + 1);
		}

		public static float GetRand(float _min, float _max)
		{
			return _min + (float)mRand.NextDouble() * (_max - _min);
		}

		public static float Abs(float _v)
		{
			return _v < 0 ? -_v : _v;
		}

		/// <summary>
		/// Point in the rect whose left-bottom corner is (_x, _y); edges count as inside.
		/// </summary>
		public static bool IsInRect(float _px, float _py, float _x, float _y, float _w, float _h)
		{
			return _px >= _x && _px <= _x + _w && _py >= _y && _py <= _y + _h;
		}

		/// <summary>
		/// Overlap of two rects given by left, bottom, width and height.
		/// </summary>
		public static bool IsCollision(float _x1, float _y1, float _w1, float _h1, float _x2, float _y2, float _w2, float _h2)
		{
			return _x1 < _x2 + _w2 && _x2 < _x1 + _w1 && _y1 < _y2 + _h2 && _y2 < _y1 + _h1;
		}

		/// <summary>
		/// Unit direction from _from to _to; zero when they are the same point.
		/// </summary>
		public static Vector2 GetLookAt(Vector2 _from, Vector2 _to)
		{
			return (_to - _from).normalized;
		}

		/// <summary>
		/// Rotates (_x, _y) about (_cx, _cy) by _angle degrees, counter-clockwise for a positive
		/// angle.
		/// </summary>
		public static Vector2 RotateZ(float _x, float _y, float _cx, float _cy, float _angle)
		{
			float rad = _angle * (System.MathF.PI / 180f);
			float cos = System.MathF.Cos(rad);
			float sin = System.MathF.Sin(rad);
			float dx = _x - _cx;
			float dy = _y - _cy;
			return new Vector2(_cx + dx * cos - dy * sin, _cy + dx * sin + dy * cos);
		}

		static float Cross(Vector2 _o, Vector2 _a, Vector2 _b)
		{
			return (_a.x - _o.x) * (_b.y - _o.y) - (_a.y - _o.y) * (_b.x - _o.x);
		}

		static bool IsOnSegment(Vector2 _a, Vector2 _b, Vector2 _p)
		{
			return System.MathF.Min(_a.x, _b.x) <= _p.x && _p.x <= System.MathF.Max(_a.x, _b.x)
				&& System.MathF.Min(_a.y, _b.y) <= _p.y && _p.y <= System.MathF.Max(_a.y, _b.y);
		}

		/// <summary>
		/// Whether segment _a1-_a2 crosses or touches segment _b1-_b2.
		/// </summary>
		public static bool IsLineCross(Vector2 _a1, Vector2 _a2, Vector2 _b1, Vector2 _b2)
		{
			float d1 = Cross(_b1, _b2, _a1);
			float d2 = Cross(_b1, _b2, _a2);
			float d3 = Cross(_a1, _a2, _b1);
			float d4 = Cross(_a1, _a2, _b2);

			if (((d1 > 0 && d2 < 0) || (d1 < 0 && d2 > 0)) && ((d3 > 0 && d4 < 0) || (d3 < 0 && d4 > 0)))
				return true;

			// Touching or collinear: an end point lies on the other segment.
			return (d1 == 0 && IsOnSegment(_b1, _b2, _a1)) || (d2 == 0 && IsOnSegment(_b1, _b2, _a2))
				|| (d3 == 0 && IsOnSegment(_a1, _a2, _b1)) || (d4 == 0 && IsOnSegment(_a1, _a2, _b2));
		}

		/// <summary>
		/// Crossings of the circle (_cx, _cy, _r) with the segment (_x1, _y1)-(_x2, _y2): returns
		/// 0, 1 or 2 and puts them in _p1 and _p2 in order from the segment's start.
		/// </summary>
		public static int CircleLineIntersection(float _cx, float _cy, float _r, float _x1, float _y1, float _x2, float _y2, ref Vector2 _p1, ref Vector2 _p2)
		{
			float dx = _x2 - _x1;
			float dy = _y2 - _y1;
			float fx = _x1 - _cx;
			float fy = _y1 - _cy;

			float a = dx * dx + dy * dy;
			float b = 2f * (fx * dx + fy * dy);
			float c = fx * fx + fy * fy - _r * _r;
			float disc = b * b - 4f * a * c;
			if (disc < 0f)
				return 0;

			float sq = System.MathF.Sqrt(disc);
			float t1 = (-b - sq) / (2f * a);
			float t2 = (-b + sq) / (2f * a);

			int cnt = 0;
			if (t1 >= 0f && t1 <= 1f)
			{
				_p1 = new Vector2(_x1 + dx * t1, _y1 + dy * t1);
				cnt++;
			}
			if (disc > 0f && t2 >= 0f && t2 <= 1f)
			{
				Vector2 p = new Vector2(_x1 + dx * t2, _y1 + dy * t2);
				if (cnt == 0)	_p1 = p;
				else			_p2 = p;
				cnt++;
			}
			return cnt;
		}
	}
}
