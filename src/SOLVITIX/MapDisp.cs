using UnityEngine;
using System.Collections.Generic;

namespace SOLVITIX
{
	/// <summary>
	/// One track of a map: holds its way points and turns them into the move points the marbles
	/// follow. Each list is one segment of the track, in this object's local frame. The line
	/// texture and width are kept for drawing; no line is rendered here.
	/// </summary>
	public class MapDisp : MonoBehaviour
	{
		/// <summary>
		/// Points sampled between two way points on a curved track.
		/// </summary>
		const int CURVE_STEPS = 8;

		List<List<Vector3>>		mWayPoints	= new List<List<Vector3>>();
		List<List<Vector3>>		mMovePoints	= new List<List<Vector3>>();
		MapMgr.eDRAW_TYPE		mDrawType	= MapMgr.eDRAW_TYPE.CURVE;
		Texture2D				mLineTexture;
		float					mLineW		= 0.54f;

		public Texture2D LINE_TEXTURE
		{
			set { mLineTexture = value; }
		}

		public float LINE_W
		{
			set { mLineW = value; }
		}

		public void SetWayPoints(List<List<Vector3>> _pts)
		{
			mWayPoints = _pts;
		}

		/// <summary>
		/// The way points as set, for saving the map.
		/// </summary>
		public List<List<Vector3>> GetPoints()
		{
			return mWayPoints;
		}

		/// <summary>
		/// The track as drawn: the way points themselves for LINE, a smooth curve through them for
		/// CURVE.
		/// </summary>
		public List<List<Vector3>> GetMovePoints()
		{
			return mMovePoints;
		}

		public void Draw(MapMgr.eDRAW_TYPE _type)
		{
			mDrawType = _type;
			mMovePoints = new List<List<Vector3>>();
			for (int i = 0; i < mWayPoints.Count; i++)
			{
				if (_type == MapMgr.eDRAW_TYPE.CURVE)
					mMovePoints.Add(MakeCurve(mWayPoints[i]));
				else
					mMovePoints.Add(new List<Vector3>(mWayPoints[i]));
			}
		}

		/// <summary>
		/// Catmull-Rom curve through every way point; the end points repeat as their own
		/// neighbours.
		/// </summary>
		static List<Vector3> MakeCurve(List<Vector3> _pts)
		{
			List<Vector3> list = new List<Vector3>();
			int last = _pts.Count - 1;
			for (int i = 0; i < last; i++)
			{
				Vector3 p0 = _pts[i > 0 ? i - 1 : i];
				Vector3 p1 = _pts[i];
				Vector3 p2 = _pts[i + 1];
				Vector3 p3 = _pts[i + 2 <= last ? i + 2 : last];
				for (int s = 0; s < CURVE_STEPS; s++)
				{
					float t = (float)s / CURVE_STEPS;
					float t2 = t * t;
					float t3 = t2 * t;
					list.Add(0.5f * ((2f * p1) + (p2 - p0) * t + (2f * p0 - 5f * p1 + 4f * p2 - p3) * t2 + (3f * p1 - p0 - 3f * p2 + p3) * t3));
				}
			}
			if (last >= 0)
				list.Add(_pts[last]);
			return list;
		}

		/// <summary>
		/// The line is drawn on its map's layer.
		/// </summary>
		public void SetLineLayer()
		{
			gameObject.layer = transform.parent.gameObject.layer;
		}

		/// <summary>
		/// Mirrors the track across the map's vertical centre line; twice restores it.
		/// </summary>
		public void ToggleFlipX()
		{
			for (int i = 0; i < mWayPoints.Count; i++)
			{
				for (int j = 0; j < mWayPoints[i].Count; j++)
				{
					Vector3 pt = mWayPoints[i][j];
					pt.x = -pt.x;
					mWayPoints[i][j] = pt;
				}
			}
			Draw(mDrawType);
		}
	}
}
