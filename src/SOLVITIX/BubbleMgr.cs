/*
 * Moves a chain of marbles along a sampled track, spawns new ones at the start, resolves colour
 * matches, and runs the magic-marble effects. SetMovePoints must run first, because START_POS,
 * MAX_WAYPOINT_LENGTH and GetPosition read the waypoints. InitBubbles comes next and fills the
 * pools, then Init starts the per-frame process coroutine: UpdateProcess in NORMAL mode,
 * UpdateProcessTurnMode otherwise. Marbles are pooled under three child transforms: live ones
 * under mLiveGroup and in mBubbles, freed ones under mDeadGroup, and marbles queued for respawn
 * under mRewindGroup, which MakeBubble reads before rolling a random colour. In mBubbles, index 0
 * is the head, furthest along the track, and the last index is the tail nearest START_POS.
 * Insertions and magic effects lock the cannon and stop the process coroutine, then restart it
 * when they finish.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace SOLVITIX
{
	public class BubbleMgr : OBJ
	{
		#region STATIC
		/// <summary>
		/// Multiplies the forward step in MoveBubbles and the spawn-side travel in both update
		/// loops. It is static, so every instance shares it, and Clear, Init and OnFree reset it to
		/// 1.
		/// </summary>
		public static float TimeScale = 1f;
		/// <summary>
		/// Its sign steers forward travel: -1 during a rewind, 0 once the stage is cleared, 1
		/// otherwise. A value above 0 is also the gate for spawning and CheckStop in the update
		/// loops.
		/// </summary>
		public static float ForwardSpdScale = 1f;

		#endregion

		#region ENUM
		/// <summary>
		/// Read only by the turn-mode loop: MOVE while the chain still advances this turn, WAIT
		/// once the turn's advance is used up.
		/// </summary>
		public enum eSTATE
		{
			NONE = 0,
			MOVE,
			WAIT,
		}

		#endregion

		#region MEMBER VARIABLE
		private eSTATE		mState = eSTATE.NONE;
		/// <summary>
		/// Distance the chain may still advance in the current turn. StartProcess sets it and
		/// UpdateProcessTurnMode lowers it each frame by the distance travelled at spawn speed.
		/// </summary>
		private float		mMoveLenTurnMode = 0f;
		private List<Vector3> mMovePoints = new List<Vector3>();
		private List<Bubble> mBubbles = new List<Bubble>();
		/// <summary>
		/// True while the opening run is being spawned at start speed. It is cleared once the chain
		/// reaches the start count, and set again when the chain shrinks below MARBLE_START_MOVE_ON
		/// or empties.
		/// </summary>
		private bool		mIsMakeOn;
		private Coroutine	mProcessCoroutine;
		/// <summary>
		/// Counts random spawns since the last mission marble; when it reaches MissionMarbleTerm it
		/// goes back to 0 and that spawn takes MissionColor.
		/// </summary>
		private int			mMakeMarbleCnt;
		/// <summary>
		/// Set for the duration of StageClear so that MoveBubbles releases no further lead fairies.
		/// </summary>
		private bool		IsStartStageClear;
		/// <summary>
		/// Shot marble that is sliding into the chain but is not yet in mBubbles. RewindBubbles
		/// frees it if it never got inserted, and WaitForFairyGoal holds off a removal until this
		/// is null again.
		/// </summary>
		private Bubble		mInsertBubble;
		/// <summary>
		/// Tracks the running blue-magic coroutine so that a new blue effect can stop the previous
		/// one before starting.
		/// </summary>
		private Coroutine	mBlueMagicCoroutine;
		/// <summary>
		/// Number of marbles that fit on the track, set by InitBubbles as track length / SIZE
		/// rounded. The warning and turn-advance percentages divide by it, so InitBubbles must run
		/// before them.
		/// </summary>
		private int			mMaximumCnt;
		/// <summary>
		/// Blocks game over while an insertion or a match removal is in progress. Both update loops
		/// check it, and so do ChangeChameleonColor and IsProcessFinish.
		/// </summary>
		private bool		mIsWaitForGameOver;

		#endregion

		#region CONST
		/// <summary>
		/// Spacing between consecutive waypoints, so waypoint i lies at distance i * 0.1 from the
		/// track start. The same value is also reused as a short real-time wait in seconds.
		/// </summary>
		private const float WAYPOINT_LENGTH = 0.1f;
		/// <summary>
		/// Length of the insertion slide in frames at Time.timeScale 1.
		/// </summary>
		private const int MAX_FRAME_INSERT = 5;
		/// <summary>
		/// Cooldown in frames between releasing one lead fairy and the next.
		/// </summary>
		private const int MAX_DELAY_FRAME_FAIRY_START = 60;
		private int			mDelayFrameFairyStart = 0;

		#endregion

		#region GROUP
		private Transform	mLiveGroup;
		private Transform	mDeadGroup;
		private Transform	mRewindGroup;

		#endregion

		#region ACCESSOR
		public int MAX_WAYPOINT_CNT { get { return mMovePoints.Count; } }
		/// <summary>
		/// Track length is taken as waypoint count times spacing; for example, 500 waypoints give
		/// 50 units. GetPosition extrapolates beyond this length.
		/// </summary>
		public float MAX_WAYPOINT_LENGTH { get { return MAX_WAYPOINT_CNT * WAYPOINT_LENGTH; } }
		/// <summary>
		/// Throws if SetMovePoints has not produced any waypoint.
		/// </summary>
		public Vector3 START_POS { get { return mMovePoints[0]; } }
		/// <summary>
		/// Becomes true when the opening run reaches its start count. It then switches
		/// GetForwardMoveSpd to the normal speed and lets MoveBubbles release fairies.
		/// </summary>
		public bool IsReady { get; private set; }
		/// <summary>
		/// Per-frame drop in ForwardSpd once the opening ends, set to 1% of ForwardSpd at that
		/// moment. For example, ForwardSpd 3 gives 0.03, so reaching a base speed of 1.5 takes 50
		/// frames at TimeScale 1.
		/// </summary>
		private float Acceleration { get; set; }
		private float ForwardSpd { get; set; }
		private float PushBackSpd { get; set; }
		/// <summary>
		/// Remaining push-back distance. While it is above 0, the update loops run the push-back
		/// branch instead of spawning; CheckMatch adds to it and blue magic in turn mode adds to
		/// it.
		/// </summary>
		private float TotalPushBackLength { get; set; }
		/// <summary>
		/// A value of 0 turns off the mission marbles in MakeBubble.
		/// </summary>
		public int MissionMarbleTerm { get; set; }
		public eCOLOR_TYPE MissionColor { get; set; }
		
		#endregion

		#region OVERRIDE FROM OBJ
		/// <summary>
		/// Finds each group by name or creates it, then re-parents it under this object. Clear at
		/// the end returns any leftover live or queued marbles to the dead pool.
		/// </summary>
		protected override void OnInit()
		{
			base.OnInit();

			IsReady = false;
			mIsMakeOn = false;
			TotalPushBackLength = 0;

			mDeadGroup = SELF.Find("DeadGroup");
			if (mDeadGroup == null)
			{
				mDeadGroup = (new GameObject("DeadGroup")).transform;
			}
			mDeadGroup.SetParent(SELF);
			mDeadGroup.localPosition = Vector3.zero;
			mDeadGroup.localScale = Vector3.one;
			
			mRewindGroup = SELF.Find("RewindGroup");
			if (mRewindGroup == null)
			{
				mRewindGroup = (new GameObject("RewindGroup")).transform;
			}
			mRewindGroup.SetParent(SELF);
			mRewindGroup.localPosition = Vector3.zero;
			mRewindGroup.localScale = Vector3.one;
			
			mLiveGroup = SELF.Find("LiveGroup");
			if (mLiveGroup == null)
			{
				mLiveGroup = (new GameObject("LiveGroup")).transform;
			}
			mLiveGroup.SetParent(SELF);
			// Only the live group is offset, by 60 on z; the dead and rewind groups sit at the
			// local origin.
			mLiveGroup.localPosition = new Vector3(0f, 0f, 60f);
			mLiveGroup.localScale = Vector3.one;

			Clear();
		}
		/// <summary>
		/// Drops the waypoint and marble lists and the group references. Clear and the update loops
		/// read these, so they must not run again on this instance afterwards.
		/// </summary>
		protected override void OnFree()
		{
			base.OnFree();
			
			TimeScale = 1f;
			ForwardSpdScale = 1f;
			IsReady = false;
			mIsMakeOn = false;
			TotalPushBackLength = 0;

			if (mMovePoints != null)
			{
				mMovePoints.Clear();
			}
			mMovePoints = null;

			if (mBubbles != null)
			{
				mBubbles.Clear();
			}
			mBubbles = null;

			mLiveGroup = null;
			mDeadGroup = null;
			mRewindGroup = null;

			mProcessCoroutine = null;
			mInsertBubble = null;
			mBlueMagicCoroutine = null;
		}

		#endregion

		#region PUBLIC FUNCTION
		/// <summary>
		/// Coroutines and invokes are stopped first so that no process or effect coroutine touches
		/// mBubbles while it is emptied.
		/// </summary>
		public void Clear()
		{
			mIsWaitForGameOver = false;

			StopProcess();
			StopAllCoroutines();
			CancelInvoke();
			
			mDelayFrameFairyStart = 0;
			IsStartStageClear = false;
			TimeScale = 1f;
			ForwardSpdScale = 1f;
			Acceleration = 0;
			ForwardSpd = 0;
			PushBackSpd = 0;
			TotalPushBackLength = 0f;
			mInsertBubble = null;
			mProcessCoroutine = null;
			mBlueMagicCoroutine = null;

			MissionMarbleTerm = 0;
			mMakeMarbleCnt = 0;

			IsReady = false;
			mIsMakeOn = false;
			for (int i = 0; i < mBubbles.Count; i++)
			{
				mBubbles[i].Clear();
			}
			mBubbles.Clear();

			if (mLiveGroup != null)
			{
				// SetParent moves child 0 out of mLiveGroup, so childCount falls by one on each
				// pass and the loop ends once the group is empty.
				while (mLiveGroup.childCount > 0)
				{
					Transform child = mLiveGroup.GetChild(0);
					if (child != null)
					{
						child.gameObject.SetActive(false);
						child.SetParent(mDeadGroup);
					}
				}
			}
			if (mRewindGroup != null)
			{
				while (mRewindGroup.childCount > 0)
				{
					Transform child = mRewindGroup.GetChild(0);
					if (child != null)
					{
						child.gameObject.SetActive(false);
						child.SetParent(mDeadGroup);
					}
				}
			}
		}

		/// <summary>
		/// Warns above 80% of capacity, with truncation: for mMaximumCnt 99 the cutoff is (int)79.2
		/// = 79, so 80 marbles or more warn.
		/// </summary>
		public bool IsWarning()
		{
			int non_warning = (int)(mMaximumCnt * 0.8f);
			return mBubbles.Count > non_warning;
		}
		public float GetWarningForwardSpdScale()
		{
			if (Game.MODE.Equals(eMODE.NORMAL))
			{
				// Integer percent of capacity. For example, 90 of 100 marbles gives 90, which
				// halves forward speed in NORMAL mode.
				int per = mBubbles.Count * 100 / mMaximumCnt;
				if (per < 90)
				{
					return 1f;
				}
				return 0.5f;
			}
			return 1f;
		}
		public float GetAddBubbleLenTurnMode()
		{
			// Base advance per turn, in track length.
			float total = Bubble.SIZE * Game.BALANCE_DATA.MARBLE_ADD_LENGTH;
			
			// Below 80% fill the full advance is used; from 80% up it shrinks in steps.
			int cr = mBubbles.Count * 100 / mMaximumCnt;
			if (cr < 80)
			{
				return total;
			}
			
			float per = Game.BALANCE_DATA.DANGER_MARBLE_NUM;
			// per starts at DANGER_MARBLE_NUM and gains DANGER_MARBLE_NUM for i = 80 and for each
			// further DANGER_MARBLE_PER step up to cr. With NUM 10, PER 5 and cr 87, i takes 80
			// and 85, so per is 30 and the advance is cut to 70%.
			for (int i= 80; i <= cr; i += Game.BALANCE_DATA.DANGER_MARBLE_PER)
			{
				per += Game.BALANCE_DATA.DANGER_MARBLE_NUM;
			}
			
			total *= (100f - per) / 100f;
			// The advance is floored at 0.01 so a full track still moves a little each turn.
			if (total < 0.01f)
			{
				return 0.01f;
			}
			return total;
		}
		
		public void InitBubbles(List<eCOLOR_TYPE> _types, List<eCOLOR_TYPE> _colors)
		{
			float total_len = MAX_WAYPOINT_LENGTH;
			// Capacity is track length over marble size, rounded. For example, a 50-unit track
			// with SIZE 1 gives 50.
			int cnt = Mathf.RoundToInt(total_len / Bubble.SIZE);
			
			mMaximumCnt = cnt;
			// Only tops up the dead pool to capacity, so repeated calls don't create more marbles
			// than needed.
			cnt = cnt > mDeadGroup.childCount ? cnt - mDeadGroup.childCount : 0;
			for (int i = 0; i < cnt; i++)
			{
				// The RED colour is temporary; GetBubble or MakeBubble calls SetColor again before
				// use.
				ClearBubble(Bubble.Make(eCOLOR_TYPE.RED, mDeadGroup, this), mDeadGroup);
			}
			
			// Preset marbles are moved from the dead pool into the rewind queue in list order, so
			// MakeBubble, which reads rewind child 0, spawns them first and in this order. _colors
			// must be at least as long as _types, and the dead pool must hold _types.Count
			// marbles.
			if (_types != null && _types.Count > 0)
			{
				for (int i = 0; i < _types.Count; i++)
				{
					Bubble ball = mDeadGroup.GetChild(0).GetComponent<Bubble>();
					ball.Clear();
					// CHAMELEON takes its shown colour from _colors and sets its mesh UV; a NONE
					// colour means the type doubles as the colour.
					if (_types[i].Equals(eCOLOR_TYPE.CHAMELEON))
					{
						ball.SetColor(_types[i], _colors[i]);
						ball.SetMeshUV(_types[i], _colors[i], 1);
					}
					else if (_colors[i].Equals(eCOLOR_TYPE.NONE))
					{
						ball.SetColor(_types[i], _types[i]);
					}
					else
					{
						ball.SetColor(_types[i], _colors[i]);
					}
					ball.SELF.SetParent(mRewindGroup);
					ball.SELF.SetAsLastSibling();
				}
			}
		}
		/// <summary>
		/// Resets a marble, parks it at START_POS inactive, and re-parents it. It leaves mBubbles
		/// alone, so callers remove the marble from the list themselves.
		/// </summary>
		private void ClearBubble(Bubble _obj, Transform _parent)
		{
			_obj.Clear();
			_obj.SetPos(START_POS);
			_obj.SELF.SetParent(_parent);
			_obj.IsActive = false;
		}
		
		/// <summary>
		/// IsSameColor matches a plain colour and its magic variant, and dead marbles still in the
		/// list are ignored.
		/// </summary>
		public bool IsExistColor(eCOLOR_TYPE _ecolor)
		{
			for (int i = 0; i < mBubbles.Count; i++)
			{
				Bubble bb = mBubbles[i];
				if (bb.IsLive && IsSameColor(bb.COLOR, _ecolor))
				{
					return true;
				}
			}
			return false;
		}
		
		/// <summary>
		/// Rebuilds mMovePoints from the polylines in _pts. The first polyline gets a lead-in of
		/// one marble SIZE, sampled every 0.1 at z 300, so a new marble can sit one SIZE before the
		/// track proper. Each polyline is then resampled at 0.1 spacing, and the gap to the next
		/// polyline's first point is bridged at z 300. The effect code plays only at positions with
		/// z &lt;= 0, so lead-in and bridge points get no effects.
		/// </summary>
		public void SetMovePoints(List<List<Vector3>> _pts)
		{
			mMovePoints.Clear();
			
			float z = 300f;
			for (int i = 0, iCnt = _pts.Count; i < iCnt; i++)
			{
				if (_pts[i].Count <= 0)
				{
					continue;
				}
				
				int next_idx = 0;
				int last_idx = _pts[i].Count - 1;
				Vector3 next_pos = _pts[i][next_idx];
				
				if (i <= 0)
				{
					float dis = Bubble.SIZE;
					// Needs at least two points in the first polyline.
					Vector3 dir = Math.GetLookAt(_pts[0][1], _pts[0][0]);
					var pos = next_pos + dir * dis;
					pos.z = z;
					// Samples from j = 0 to SIZE inclusive; for SIZE 1 that is about 11 points,
					// though float steps can drop the last one.
					for (float j = 0; j <= dis; j += WAYPOINT_LENGTH)
					{
						var target = Vector3.Lerp(pos, next_pos, j / dis);
						target.z = z;
						mMovePoints.Add(target);
					}
					// When the lead-in stops short of the first track point, its last sample keeps
					// its x and y but takes that point's z.
					pos = mMovePoints[mMovePoints.Count - 1];
					pos.z = next_pos.z;
					if (pos.x != next_pos.x || pos.y != next_pos.y)
					{
						mMovePoints[mMovePoints.Count - 1] = pos;
					}
				}
				else
				{
					mMovePoints.Add(next_pos);
				}
				
				while (next_idx < last_idx)
				{
					// GetNextWaypoint goes through Vector2, so these walked samples have z 0.
					next_idx = GetNextWaypoint(_pts[i], next_pos, next_idx, WAYPOINT_LENGTH, out next_pos);
					mMovePoints.Add(next_pos);
				}
				
				if (i + 1 < _pts.Count)
				{
					mMovePoints.AddRange(GetWaypoint(next_pos, _pts[i + 1][0], WAYPOINT_LENGTH, z));
				}
			}
		}
		/// <summary>
		/// Steps from _pt1 toward _pt2 in 2D by _spd at depth _z. For example, a gap of 0.35 gives
		/// 4 samples at 0.1, 0.2, 0.3 and 0.35. A last sample equal to _pt2 (z included) is
		/// dropped, since the next polyline adds that point itself.
		/// </summary>
		private List<Vector3> GetWaypoint(Vector3 _pt1, Vector3 _pt2, float _spd, float _z)
		{
			List<Vector3> pts = new List<Vector3>();
			
			Vector3 cur_pt = _pt1;
			float dis = Vector2.Distance(_pt1, _pt2);
			for (float i = 0f; i < dis; i += _spd)
			{
				cur_pt = Vector2.MoveTowards(cur_pt, _pt2, _spd);
				cur_pt.z = _z;
				pts.Add(cur_pt);
			}
			if (pts.Count > 0 && _pt2.Equals(pts[pts.Count - 1]))
			{
				pts.RemoveAt(pts.Count - 1);
			}
			
			return pts;
		}
		/// <summary>
		/// Walks the polyline from _pos, summing segment lengths until they pass _spd, then backs
		/// off along the last segment by the overshoot. For example, with pts[3] 0.04 ahead and
		/// pts[4] 0.1 beyond it: len reaches 0.14 and the overshoot is 0.04, so _ret lies 0.06 past
		/// pts[3] and 3 is returned. If the end is reached first, it returns max_idx and the last
		/// point, which ends the caller's loop.
		/// </summary>
		private int GetNextWaypoint(List<Vector3> _pts, Vector3 _pos, int _idx, float _spd, out Vector3 _ret)
		{
			float len = 0f;
			Vector3 point = Vector3.zero;
			int max_idx = _pts.Count - 1;
			for (int i = _idx; i <= max_idx - 1; i++)
			{
				point = _pts[i + 1];
				len += Vector2.Distance(_pos, point);
				if (len > _spd)
				{
					float dis = len - _spd;
					_pos = Vector2.MoveTowards(point, _pos, dis);
					_ret = _pos;
					return i;
				}
				else if (len == _spd)
				{
					_ret = point;
					return i;
				}
				_pos = point;
			}
			_pos = _pts[max_idx];
			_ret = _pos;
			return max_idx;
		}
		/// <summary>
		/// Reports the waypoint index at _moveLen moved by _dir * _spd, using GetPosition only for
		/// its index.
		/// </summary>
		public int GetNextWaypoint(float _moveLen, int _dir, float _spd)
		{
			_moveLen += _dir * _spd;
			int waypoint = 0;
			GetPosition(_moveLen, ref waypoint);
			return waypoint;
		}
		/// <summary>
		/// Maps a distance along the track to a position, and sets _waypoint to the waypoint at or
		/// just past it. A distance of 0 or less clamps to the first point. A distance past the end
		/// is extrapolated along the last segment at z 300, which needs at least two waypoints.
		/// </summary>
		public Vector3 GetPosition(float _moveLen, ref int _waypoint)
		{
			if (_moveLen <= 0)
			{
				_waypoint = 0;
				return mMovePoints[_waypoint];
			}

			if (_moveLen >= MAX_WAYPOINT_LENGTH)
			{
				_waypoint = mMovePoints.Count - 1;

				Vector3 dir = Math.GetLookAt(mMovePoints[_waypoint - 1], mMovePoints[_waypoint]);
				Vector3 pos = mMovePoints[_waypoint] + dir * (_moveLen - MAX_WAYPOINT_LENGTH);
				pos.z = 300f;
				return pos;
			}
			
			// Example: _moveLen 1.23 gives index 12 and pos_len 1.2. The forward branch then
			// returns the point 0.07 back from waypoint 13 toward 12, which is 0.03 past waypoint
			// 12, and sets _waypoint to 13.
			_waypoint = Mathf.FloorToInt(_moveLen / WAYPOINT_LENGTH);
			float pos_len = _waypoint * WAYPOINT_LENGTH;

			if (pos_len < _moveLen)
			{
				float ret_len =  0f;
				float src_len = _moveLen - pos_len;
				
				for (int i = _waypoint; i < mMovePoints.Count; i++)
				{
					if (ret_len >= src_len)
					{
						_waypoint = i;
						return Vector3.MoveTowards(mMovePoints[i], mMovePoints[i - 1], ret_len - src_len);
					}
					ret_len += WAYPOINT_LENGTH;
				}
				
				_waypoint = mMovePoints.Count - 1;
			}
			else if (pos_len > _moveLen)
			{
				float ret_len =  0f;
				float src_len = pos_len - _moveLen;
				
				for (int i = _waypoint; i >= 0; i--)
				{
					if (ret_len >= src_len)
					{
						_waypoint = i;
						return Vector3.MoveTowards(mMovePoints[i], mMovePoints[i+1], ret_len - src_len);
					}
					ret_len += WAYPOINT_LENGTH;
				}
				
				_waypoint = 0;
			}

			return mMovePoints[_waypoint];
		}

		/// <summary>
		/// MOVE state plus mIsMakeOn start the opening spawn. IsReady is false here, so
		/// GetForwardMoveSpd returns the start speed.
		/// </summary>
		public void Init(float _delay = 0f)
		{
			mState = eSTATE.MOVE;
			mDelayFrameFairyStart = 0;
			TimeScale = 1f;
			ForwardSpdScale = 1f;
			IsReady = false;
			mIsMakeOn = true;
			ForwardSpd = GetForwardMoveSpd();
			
			StartProcess(_delay);
		}
		/// <summary>
		/// Differences under 0.01 count as equal and give false: IsSmaller(0.995, 1) is false,
		/// IsSmaller(0.98, 1) is true.
		/// </summary>
		public static bool IsSmaller(float _a, float _b)
		{
			float dif = _a - _b;
			dif = dif >= 0f ? dif : -dif;
			if (dif < 0.01f)
			{
				return false;
			}

			return _a < _b;
		}
		/// <summary>
		/// Same 0.01 tolerance as IsSmaller: IsBigger(1.005, 1) is false.
		/// </summary>
		public static bool IsBigger(float _a, float _b)
		{
			float dif = _a - _b;
			dif = dif >= 0f ? dif : -dif;
			if (dif < 0.01f)
			{
				return false;
			}

			return _a > _b;
		}
		/// <summary>
		/// MOVE_LEN is distance along the track from START_POS, so for the tail it tells whether
		/// there is room to spawn. A null marble counts as 0.
		/// </summary>
		public static float DistanceBubbleFromStart(Bubble _b)
		{
			if (_b == null)
			{
				return 0f;
			}

			return _b.MOVE_LEN;
		}
		/// <summary>
		/// Measured along the track, not in a straight line, so marbles on opposite sides of a bend
		/// are compared by path distance.
		/// </summary>
		public static float DistanceBubble(Bubble _b1, Bubble _b2)
		{
			if (_b1 == null || _b2 == null)
			{
				return 0f;
			}

			if (_b1.MOVE_LEN >= _b2.MOVE_LEN)
			{
				return (_b1.MOVE_LEN - _b2.MOVE_LEN);
			}
			return (_b2.MOVE_LEN - _b1.MOVE_LEN);
		}
		/// <summary>
		/// The result is true exactly when the along-track gap is at most SIZE + 0.05. For SIZE 1,
		/// a gap of 1.04 touches and 1.06 doesn't.
		/// </summary>
		public static bool IsCollisionBubble(Bubble _b1, Bubble _b2)
		{
			if (_b1 == null || _b2 == null)
			{
				return false;
			}
			
			float size = Bubble.SIZE + 0.05f;
			float dis = DistanceBubble(_b1, _b2);
			float dif = size - dis;
			dif = dif >= 0f ? dif : -dif;
			if (dis < size && dif > 0.01f)
			{
				return true;
			}

			return dis <= size;
		}
		
		/// <summary>
		/// Depends on mode only, unlike GetForwardMoveSpd, which also needs IsReady.
		/// </summary>
		public static float GetForwardMoveBaseSpd()
		{
			if (Game.MODE.Equals(eMODE.NORMAL))
			{
				return Game.BALANCE_DATA.MARBLE_MOVE_SPD;
			}
			return Game.BALANCE_DATA.MARBLE_START_MOVE_SPD;
		}
		public float GetForwardMoveSpd()
		{
			if (Game.MODE.Equals(eMODE.NORMAL) && IsReady)
			{
				return Game.BALANCE_DATA.MARBLE_MOVE_SPD;
			}
			return Game.BALANCE_DATA.MARBLE_START_MOVE_SPD;
		}
		/// <summary>
		/// Combo values 0 or less use tier 0, and 3 or more use tier 3.
		/// </summary>
		private float GetBackwardMoveSpd(int _combo)
		{
			if (_combo <= 0)
			{
				return Game.BALANCE_DATA.MARBLE_MOVE_BACK_SPD_0;
			}
			
			if (_combo <= 1)
			{
				return Game.BALANCE_DATA.MARBLE_MOVE_BACK_SPD_1;
			}

			if (_combo <= 2)
			{
				return Game.BALANCE_DATA.MARBLE_MOVE_BACK_SPD_2;
			}
			
			return Game.BALANCE_DATA.MARBLE_MOVE_BACK_SPD_3;
		}
		/// <summary>
		/// These balance values are used as push-back lengths by CheckMatch, with the same tier
		/// clamping as GetBackwardMoveSpd.
		/// </summary>
		private float GetBackwardMoveLength(int _combo)
		{
			if (_combo <= 0)
			{
				return Game.BALANCE_DATA.MARBLE_MOVE_BACK_SPD_COMBO_0;
			}
			
			if (_combo <= 1)
			{
				return Game.BALANCE_DATA.MARBLE_MOVE_BACK_SPD_COMBO_1;
			}
			
			if (_combo <= 2)
			{
				return Game.BALANCE_DATA.MARBLE_MOVE_BACK_SPD_COMBO_2;
			}
			
			return Game.BALANCE_DATA.MARBLE_MOVE_BACK_SPD_COMBO_3;
		}
		/// <summary>
		/// Stops all coroutines, including insert slides and magic effects, before handing over to
		/// Game.
		/// </summary>
		private void GameOver()
		{
			StopBubbles();
			StopProcess();
			StopAllCoroutines();
			Game.Instance.GameOver();
		}

		/// <summary>
		/// Starts every live marble backward at _spd. Backward steps in MoveBubbles ignore
		/// ForwardSpdScale; the -1 here only keeps the loop from spawning or running CheckStop.
		/// Pending push-back is cleared so the loop stays in the spawn branch. The delegate handed
		/// to WaitForDelay with _sec sets the scale back to 1, unlocks the cannon and halts the
		/// chain.
		/// </summary>
		public void RewindBubbles(float _spd, float _sec)
		{
			ForwardSpdScale = -1f;
			Acceleration = 0f;
			TotalPushBackLength = 0;
			PushBackSpd = 0;

			// A shot still sliding in is not in mBubbles yet, so it goes straight back to the dead
			// pool.
			if (mInsertBubble != null && !mBubbles.Contains(mInsertBubble))
			{
				ClearBubble(mInsertBubble, mDeadGroup);
			}

			MoveStartBubbles(-1, _spd);
			
			TimeScale = 1f;
			StartProcess();
			
			StartCoroutine(WaitForDelay(_sec, delegate
				{
					ForwardSpdScale = 1f;
					Game.Instance.CANNON.IsLock = false;
					StopBubbles();
				}));
		}
		
		#endregion

		#region PROCESS
		public void StopProcess()
		{
			if (mProcessCoroutine != null)
			{
				StopCoroutine(mProcessCoroutine);
			}
			mProcessCoroutine = null;
		}
		/// <summary>
		/// Starts the loop only if none is running, so effect coroutines can call this freely. In
		/// turn mode, every call still grants a fresh turn advance and locks the cannon, and the
		/// seriality tutorial grants no advance.
		/// </summary>
		public void StartProcess(float _delay = 0f)
		{
			if (Game.MODE.Equals(eMODE.NORMAL))
			{
				if (mProcessCoroutine == null)
				{
					mProcessCoroutine = StartCoroutine(UpdateProcess(_delay));
				}
			}
			else
			{
				mMoveLenTurnMode = GetAddBubbleLenTurnMode();
				if (Game.TutorialType.Equals(eTUTORIAL_TYPE.SERIALITY))
				{
					mMoveLenTurnMode = 0;
				}
				Game.Instance.IsGearAnim = true;
				Game.Instance.CANNON.IsLock = true;
				if (mProcessCoroutine == null)
				{
					mProcessCoroutine = StartCoroutine(UpdateProcessTurnMode(_delay));
				}
			}
		}
		/// <summary>
		/// Per-frame order: game-over check, MoveBubbles, CheckMatch, ResetPositionForward from the
		/// tail, then either spawning with deceleration or push-back, and the warning every 50
		/// frames. The start delay is in real time, unaffected by Time.timeScale.
		/// </summary>
		private IEnumerator UpdateProcess(float _delay)
		{
			if (_delay > 0)
			{
				yield return new WaitForSecondsRealtime (_delay);
			}
			
			int start_make_on = Game.BALANCE_DATA.MARBLE_START_MOVE_ON;
			int start_make_cnt = Game.BALANCE_DATA.MARBLE_START_MAKE_COUNT;
			float base_spd = Game.BALANCE_DATA.MARBLE_MOVE_SPD;
			float start_spd = Game.BALANCE_DATA.MARBLE_START_MOVE_SPD;
			float bubble_size = Bubble.SIZE;
			int bubble_cnt = mBubbles.Count;
			int last_idx = bubble_cnt - 1;
			Bubble bubble_last = null;
			float distance = 0f;
			
			while (true)
			{
				yield return EndOfFrame;

				// Game over needs a non-fairy head past the track end that is not moving backward,
				// with no insertion or match removal pending. A fairy at the head may run off the
				// end.
				if (mBubbles.Count > 0 && !mBubbles[0].TYPE.Equals(eCOLOR_TYPE.FAIRY) && mBubbles[0].MOVE_LEN > MAX_WAYPOINT_LENGTH && mBubbles[0].DIR >= 0 && !mIsWaitForGameOver)
				{
					GameOver();
					yield break;
				}
				
				MoveBubbles();
				CheckMatch();

				bubble_cnt = mBubbles.Count;
				last_idx = bubble_cnt - 1;
				// Starting at the last index makes ResetPositionForward close overlaps from the
				// tail up to the head.
				ResetPositionForward(last_idx, true);

				if (TotalPushBackLength <= 0)
				{
					if(Game.Instance.CheckStageClear())
					{
						// A scale of 0 zeroes the forward step in MoveBubbles and also blocks
						// spawning and CheckStop.
						ForwardSpdScale = 0f;
					}
					else
					{
						// The seriality tutorial's first step spawns at double start speed and
						// needs 70 marbles before the opening ends.
						int start_cnt = start_make_cnt;
						float make_spd = ForwardSpd;

						if(mIsMakeOn)
						{
							make_spd = start_spd;
							if (Game.TutorialType.Equals(eTUTORIAL_TYPE.SERIALITY)
							    && Game.TutorialStep <= 0)
							{
								make_spd = start_spd * 2;
								start_cnt = 70;
							}
						}
						
						if (bubble_cnt > 0)
						{
							// A chain that has shrunk below MARBLE_START_MOVE_ON goes back to
							// opening mode, and its tail group is pushed if it is close to the
							// start.
							if (!mIsMakeOn && bubble_cnt < start_make_on)
							{
								make_spd = start_spd;
								mIsMakeOn = true;
								MoveBubblesFromTail(start_spd);
							}
							
							bubble_last = mBubbles[last_idx];
							// A dead tail that is waiting for removal blocks spawning unless it is
							// a fairy.
							if (bubble_last.IsLive || bubble_last.TYPE.Equals(eCOLOR_TYPE.FAIRY))
							{
								// Distance the tail travels this frame, used as the tolerance for
								// spawning slightly early.
								float add_dist = bubble_last.SPD * TimeScale * FRAME_DELTA_TIME * ForwardSpdScale;
								if (ForwardSpdScale > 0)
								{
									distance = DistanceBubbleFromStart(bubble_last);
									// A tail moving backward spawns only with a full SIZE of room
									// behind it.
									if (bubble_last.DIR == -1 && distance >= bubble_size)
									{
										MakeBubble(make_spd);
										
										// The opening ends when the count reaches start_cnt;
										// deceleration from start speed toward base speed then
										// begins.
										if (mIsMakeOn && mBubbles.Count >= start_cnt)
										{
											IsReady = true;
											mIsMakeOn = false;
											Acceleration = ForwardSpd * 0.01f;
										}
									}
									else if (bubble_last.DIR == 1 && distance >= bubble_size - add_dist)
									{
										// A forward tail spawns once it is within one frame's
										// travel of SIZE. When the gap lies between SIZE and SIZE
										// + add_dist, the new marble is snapped exactly one SIZE
										// behind the tail; otherwise it starts at START_POS. With
										// SIZE 1 and add_dist 0.05, a gap of 1.02 snaps and a gap
										// of 0.97 doesn't.
										if (distance >= bubble_size && distance <= bubble_size + add_dist)
										{
											MakeBubble(make_spd, true);
										}
										else
										{
											MakeBubble(make_spd);
										}
										
										if (mIsMakeOn && mBubbles.Count >= start_cnt)
										{
											IsReady = true;
											mIsMakeOn = false;
											Acceleration = ForwardSpd * 0.01f;
										}
									}
									else if (bubble_last.DIR == 0 || bubble_last.SPD <= 0)
									{
										// A stopped tail still within SIZE of the start is
										// restarted instead of getting a new marble behind it.
										if (distance <= bubble_size)
										{
											bubble_last.MoveStart(1, make_spd);
										}
										else
										{
											MakeBubble(make_spd);
										}
									}
								}
							}
						}
						else
						{
							// An empty chain restarts the opening with one marble.
							mIsMakeOn = true;
							MakeBubble(start_spd);
						}
						
						// ForwardSpd falls by Acceleration * TimeScale per frame until it reaches
						// base_spd, and the new speed is applied to every live marble moving
						// forward. If the opening has resumed, speed returns to start speed and
						// deceleration stops.
						if (Acceleration > 0f)
						{
							if (mIsMakeOn)
							{
								Acceleration = 0;
								ForwardSpd = start_spd;
							}
							else
							{
								ForwardSpd -= Acceleration * TimeScale;
								if (ForwardSpd <= base_spd)
								{
									Acceleration = 0f;
									ForwardSpd = base_spd;
								}
							}

							for (int i = 0; i < mBubbles.Count; i++)
							{
								if (mBubbles[i].DIR == 1 && mBubbles[i].IsLive)
								{
									mBubbles[i].MoveStart(1, ForwardSpd);
								}
							}
						}
					}
					
					// CheckStop halts groups that have lost contact, but only while the chain is
					// moving forward.
					if(ForwardSpdScale > 0f)
					{
						CheckStop();
					}
				}
				else
				{
					// Counts down the push-back distance at PushBackSpd per frame. For example,
					// length 3 at speed 6 with a 1/60 frame step takes 30 frames. At the end, a
					// tail within SIZE of the start has its group pushed forward again; otherwise
					// that group halts.
					float move_len = PushBackSpd * FRAME_DELTA_TIME;
					TotalPushBackLength -= move_len;
					if (TotalPushBackLength <= 0 || PushBackSpd <= 0f)
					{
						PushBackSpd = 0f;
						TotalPushBackLength = 0f;
						
						if (bubble_cnt > 0)
						{
							if (DistanceBubbleFromStart(mBubbles[last_idx]) <= bubble_size)
							{
								MoveForwardBubblesByBack(last_idx, ForwardSpd);
							}
							else
							{
								StopForwardBubbles(last_idx);
							}
						}
					}
				}

				// The warning is refreshed every 50th frame instead of every frame.
				if ((Time.frameCount % 50) == 0)
				{
					Game.Instance.SetVisibleWarning(IsWarning());
				}
			}
		}
		/// <summary>
		/// Same frame order as UpdateProcess. The differences are that spawns always use start
		/// speed, there is no deceleration, and the chain advances only while mState is MOVE or
		/// turn advance remains. The cannon is locked during the advance and during push-back.
		/// </summary>
		private IEnumerator UpdateProcessTurnMode(float _delay)
		{
			if (_delay > 0)
			{
				yield return new WaitForSecondsRealtime (_delay);
			}
			
			int start_make_on = Game.BALANCE_DATA.MARBLE_START_MOVE_ON;
			int start_make_cnt = Game.BALANCE_DATA.MARBLE_START_MAKE_COUNT;
			float start_spd = Game.BALANCE_DATA.MARBLE_START_MOVE_SPD;
			float bubble_size = Bubble.SIZE;
			int bubble_cnt = mBubbles.Count;
			int last_idx = bubble_cnt - 1;
			Bubble bubble_last = null;
			float distance = 0f;
			
			while (true)
			{
				yield return EndOfFrame;

				if (mBubbles.Count > 0 && !mBubbles[0].TYPE.Equals(eCOLOR_TYPE.FAIRY) && mBubbles[0].MOVE_LEN > MAX_WAYPOINT_LENGTH && mBubbles[0].DIR >= 0 && !mIsWaitForGameOver)
				{
					GameOver();
					yield break;
				}
				
				MoveBubbles();
				CheckMatch();

				bubble_cnt = mBubbles.Count;
				last_idx = bubble_cnt - 1;
				ResetPositionForward(last_idx, true);

				if (TotalPushBackLength <= 0)
				{
					if(Game.Instance.CheckStageClear())
					{
						ForwardSpdScale = 0f;
					}
					else
					{
						int start_cnt = start_make_cnt;
						float make_spd = start_spd;
						if(mIsMakeOn)
						{
							if (Game.TutorialType.Equals(eTUTORIAL_TYPE.SERIALITY)
							    && Game.TutorialStep <= 0)
							{
								make_spd = start_spd * 2;
								start_cnt = 70;
							}
						}
						
						if (bubble_cnt > 0)
						{
							if (!mIsMakeOn && bubble_cnt < start_make_on)
							{
								make_spd = start_spd;
								mIsMakeOn = true;
								MoveBubblesFromTail(make_spd);
							}

							bubble_last = mBubbles[last_idx];
							// MOVE with no advance left still runs this block, so the turn can end
							// below through the count check.
							if (mState == eSTATE.MOVE || mMoveLenTurnMode > 0)
							{
								Game.Instance.CANNON.IsLock = true;
								if (bubble_last.IsLive || bubble_last.TYPE.Equals(eCOLOR_TYPE.FAIRY))
								{
									float add_dist = bubble_last.SPD * TimeScale * FRAME_DELTA_TIME * ForwardSpdScale;
									if (ForwardSpdScale > 0)
									{
										distance = DistanceBubbleFromStart(bubble_last);
										if (bubble_last.DIR == -1 && distance >= bubble_size)
										{
											MakeBubble(make_spd);
											
											if (mIsMakeOn && mBubbles.Count >= start_cnt)
											{
												IsReady = true;
												mIsMakeOn = false;
											}
										}
										else if (bubble_last.DIR == 1 && distance >= bubble_size - add_dist)
										{
											if (distance >= bubble_size && distance <= bubble_size + add_dist)
											{
												MakeBubble(make_spd, true);
											}
											else
											{
												MakeBubble(make_spd);
											}
											
											if (mIsMakeOn && mBubbles.Count >= start_cnt)
											{
												IsReady = true;
												mIsMakeOn = false;
											}
										}
										else if (bubble_last.DIR == 0 || bubble_last.SPD <= 0)
										{
											if (distance <= bubble_size)
											{
												bubble_last.MoveStart(1, make_spd);
											}
											else
											{
												MakeBubble(make_spd);
											}
										}
									}
								}
								
								if (ForwardSpdScale >= 0f)
								{
									// The turn's advance shrinks by the distance travelled at
									// spawn speed. For example, start speed 6 at 1/60 s uses 0.1
									// per frame, so an advance of 3 lasts 30 frames.
									mMoveLenTurnMode -= make_spd * TimeScale * FRAME_DELTA_TIME * ForwardSpdScale;
								}
								// The turn ends once the chain holds at least start_cnt marbles
								// and the advance is used up. The cannon is unlocked, the state
								// becomes WAIT, and chameleon marbles recolour after the chain
								// settles.
								if (mBubbles.Count >= start_cnt && mMoveLenTurnMode <= 0)
								{
									mMoveLenTurnMode = 0;
									Game.Instance.IsGearAnim = false;
									Game.Instance.CANNON.IsLock = false;
									mState = eSTATE.WAIT;
									StartCoroutine(ChangeChameleonColor());
								}
							}
							else if (mBubbles.Count < start_cnt)
							{
								// In WAIT, a chain that has dropped below the start count goes
								// back to advancing.
								mState = eSTATE.MOVE;
							}
						}
						else
						{
							mIsMakeOn = true;
							MakeBubble(make_spd);
							mState = eSTATE.MOVE;
						}
					}
					
					if(ForwardSpdScale > 0f)
					{
						CheckStop();
					}
				}
				else
				{
					Game.Instance.CANNON.IsLock = true;
					float move_len = PushBackSpd * FRAME_DELTA_TIME;
					TotalPushBackLength -= move_len;
					if (TotalPushBackLength <= 0 || PushBackSpd <= 0f)
					{
						Game.Instance.CANNON.IsLock = false;
						PushBackSpd = 0f;
						TotalPushBackLength = 0f;

						if (bubble_cnt > 0)
						{
							if (DistanceBubbleFromStart(mBubbles[last_idx]) <= bubble_size)
							{
								// Turn mode pushes the tail group forward at start speed instead
								// of ForwardSpd.
								MoveForwardBubblesByBack(last_idx, start_spd);
							}
							else
							{
								StopForwardBubbles(last_idx);
							}
						}
					}
				}
				
				if ((Time.frameCount % 50) == 0)
				{
					Game.Instance.SetVisibleWarning(IsWarning());
				}
			}
		}

		#endregion

		#region BUBBLES
		/// <summary>
		/// Reuses the first dead marble when one exists, otherwise creates one, then re-parents it
		/// under _parent and activates it.
		/// </summary>
		private Bubble GetBubble(eCOLOR_TYPE _type, eCOLOR_TYPE _color, Transform _parent)
		{
			Bubble bb = null;
			if (mDeadGroup != null && mDeadGroup.childCount > 0)
			{
				Transform child = mDeadGroup.GetChild(0);
				if (child != null)
				{
					bb = child.GetComponent<Bubble>();
				}
			}
			if (bb == null)
			{
				bb = Bubble.Make(_type, _color, _parent, this);
			}
			else
			{
				bb.Clear();
				bb.SetColor(_type, _color);
			}
			bb.SELF.SetParent(_parent);
			bb.IsActive = true;
			return bb;
		}
		
		/// <summary>
		/// Spawns a marble at START_POS and appends it as the new tail. A queued rewind marble is
		/// used first, keeping its LIFE, type and colour. Otherwise a colour is rolled and may be
		/// overridden by a disturber or a mission type.
		/// </summary>
		private Bubble MakeBubble(float _spd, bool _repos = false)
		{
			int life = -1;
			eCOLOR_TYPE type = eCOLOR_TYPE.NONE;
			eCOLOR_TYPE color = eCOLOR_TYPE.NONE;
			
			Bubble bb = null;
			Bubble last = null;
			if (mBubbles.Count > 0)
			{
				last = mBubbles[mBubbles.Count - 1];
			}
			
			if (mRewindGroup != null)
			{
				Transform child = null;
				if (mRewindGroup.childCount > 0)
				{
					child = mRewindGroup.GetChild(0);
					if (child != null)
					{
						bb = child.GetComponent<Bubble>();
						// The queued marble stays under mRewindGroup until it is re-parented
						// below, so it is still child 0 until then.
						life = bb.LIFE;
						type = bb.TYPE;
						color = bb.COLOR;
					}
				}
			}
			
			// Type NONE here means no queued marble was found.
			if (type.Equals(eCOLOR_TYPE.NONE))
			{
				if (mBubbles.Count > 0)
				{
					int last_idx = mBubbles.Count - 1;
					// Rerolls until the run of exactly equal colours at the tail is shorter than
					// START_SAME_MARBLE. With a limit of 3, a tail ending in three reds rejects
					// red, while one ending in two reds accepts it.
					while (true)
					{
						int same_cnt = 0;
						color = Game.GetRandomColor();
						for (int i = last_idx; i >= 0; i--)
						{
							if (mBubbles[i].COLOR.Equals(color))
							{
								same_cnt++;
							}
							else
							{
								break;
							}
						}
						if (same_cnt < Game.BALANCE_DATA.START_SAME_MARBLE)
						{
							break;
						}
					}
				}
				else
				{
					color = Game.GetRandomColor();
				}
				
				// The rolled colour becomes the type unless a disturber or a mission marble
				// replaces it.
				type = color;
				
				eCOLOR_TYPE disturber = Game.Instance.GetDisturber();
				if (!disturber.Equals(eCOLOR_TYPE.NONE))
				{
					type = disturber;
				}
				
				if (MissionMarbleTerm > 0)
				{
					mMakeMarbleCnt++;
					if (mMakeMarbleCnt >= MissionMarbleTerm)
					{
						mMakeMarbleCnt = 0;
						type = MissionColor;
						
						if(type != eCOLOR_TYPE.CHAMELEON 
						   && type != eCOLOR_TYPE.BARRIER
						   && type != eCOLOR_TYPE.IRON)
						{
							color = type;
						}
					}
				}
				
				// CHAMELEON, BARRIER and IRON keep the rolled colour underneath; any other type
				// also becomes the colour.
				if(type != eCOLOR_TYPE.CHAMELEON 
				   && type != eCOLOR_TYPE.BARRIER
				   && type != eCOLOR_TYPE.IRON)
				{
					color = type;
				}
			}
			
			if (bb == null)
			{
				bb = GetBubble(type, color, mLiveGroup);
			}
			else
			{
				bb.Clear();
				bb.SELF.SetParent(mLiveGroup);
				bb.IsActive = true;
			}
			bb.SELF.SetAsLastSibling();
			bb.IsLive = true;
			
			// life < 0 means nothing was queued, so the marble gets the default life of its
			// colour.
			if (life < 0)
			{
				bb.SetColor(type, color);
			}
			else
			{
				bb.SetColor(type, color, life);
			}
			bb.StartAnimMagicIcon();
			bb.SetPos(START_POS);
			
			// With _repos, the marble is placed exactly one SIZE behind the current tail instead
			// of at START_POS.
			if (last != null && _repos)
			{
				bb.Move(last, -1, Bubble.SIZE);
			}
			
			bb.MoveStart(bb.WayPointID, 1, _spd);
			
			mBubbles.Add(bb);
			return bb;
		}
		/// <summary>
		/// Sends the marble to the dead pool and drops it from the list. Indices after it shift
		/// down by one, so callers read IndexOf before calling this.
		/// </summary>
		public void RemoveBubble(Bubble _obj)
		{
			ClearBubble(_obj, mDeadGroup);
			if (mBubbles.Contains(_obj))
			{
				mBubbles.Remove(_obj);
			}
		}
		/// <summary>
		/// Type, colour and LIFE are saved first because ClearBubble resets them. The marble
		/// becomes child 0 of the rewind group, so it is the next one MakeBubble spawns, ahead of
		/// presets from InitBubbles.
		/// </summary>
		public void PushRewindList(Bubble _obj)
		{
			int life = _obj.LIFE;
			eCOLOR_TYPE type = _obj.TYPE;
			eCOLOR_TYPE color = _obj.COLOR;
			
			ClearBubble(_obj, mRewindGroup);
			_obj.SetColor(type, color, life);
			_obj.SELF.SetAsFirstSibling();
			
			if (mBubbles.Contains(_obj))
			{
				mBubbles.Remove(_obj);
			}
		}
		/// <summary>
		/// Starts marbles forward from _idx toward the tail, stopping after the first gap larger
		/// than SIZE (with 0.01 tolerance), so only the group touching _idx moves. Dead marbles are
		/// skipped.
		/// </summary>
		public void MoveForwardBubblesByFront(int _idx, float _spd)
		{
			float bubble_size = Bubble.SIZE;
			for (int i = _idx; i < mBubbles.Count; i++)
			{
				if (i < 0)
				{
					continue;
				}
				if (!mBubbles[i].IsLive)
				{
					continue;
				}
				mBubbles[i].MoveStart(1, _spd);
				
				if (i + 1 < mBubbles.Count)
				{
					float dis = DistanceBubble(mBubbles[i], mBubbles[i + 1]);
					if (IsBigger(dis, bubble_size))
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Mirror of MoveForwardBubblesByFront, walking from _idx toward the head.
		/// </summary>
		public void MoveForwardBubblesByBack(int _idx, float _spd)
		{
			float bubble_size = Bubble.SIZE;
			for (int i = _idx; i >= 0; i--)
			{
				if (i >= mBubbles.Count)
				{
					continue;
				}
				if (!mBubbles[i].IsLive)
				{
					continue;
				}
				mBubbles[i].MoveStart(1, _spd);
				
				if (i - 1 >= 0)
				{
					float dis = DistanceBubble(mBubbles[i], mBubbles[i - 1]);
					if (IsBigger(dis, bubble_size))
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Walks from _idx toward the head like MoveForwardBubblesByBack, but stops at the first
		/// dead marble instead of skipping it.
		/// </summary>
		public void MoveBackwardBubblesByBack(int _idx, float _spd)
		{
			float bubble_size = Bubble.SIZE;
			for (int i = _idx; i >= 0; i--)
			{
				if (i >= mBubbles.Count)
				{
					break;
				}
				if (!mBubbles[i].IsLive)
				{
					break;
				}
				mBubbles[i].MoveStart(-1, _spd);
				
				if (i > 0)
				{
					float dis = DistanceBubble(mBubbles[i], mBubbles[i - 1]);
					if (IsBigger(dis, bubble_size))
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Sends the touching group from _idx toward the tail backward; dead marbles are skipped.
		/// </summary>
		public void MoveBackwardBubblesByFront(int _idx, float _spd)
		{
			float bubble_size = Bubble.SIZE;
			for (int i = _idx; i < mBubbles.Count; i++)
			{
				if (i < 0)
				{
					continue;
				}
				if (!mBubbles[i].IsLive)
				{
					continue;
				}
				mBubbles[i].MoveStart(-1, _spd);
				
				if (i + 1 < mBubbles.Count)
				{
					float dis = DistanceBubble(mBubbles[i], mBubbles[i + 1]);
					if (IsBigger(dis, bubble_size))
					{
						break;
					}
				}
			}
		}


		/// <summary>
		/// _insertIdx is the list slot, and _targetIdx is the marble the shot lines up with. _dir
		/// +1 puts the slot one SIZE ahead of the target and -1 one SIZE behind it, while _sortIdx
		/// is where spacing is reset during the slide.
		/// </summary>
		private void InsertBubbleByFront(int _insertIdx, Bubble _bubble, Vector2 _start, int _targetIdx, int _dir, int _sortIdx)
		{
			StartCoroutine(UpdateInsertBubbleByFront(_insertIdx, _bubble, _start, _targetIdx, _dir, _sortIdx));
		}
		/// <summary>
		/// Slides the shot from its hit point into the slot over MAX_FRAME_INSERT frames, tracking
		/// the target as the chain keeps moving, and pushes the neighbour on the slot side out of
		/// the way. It then inserts the shot, respaces the chain and removes any matches. Game over
		/// stays blocked and the cannon stays locked until the match check ends.
		/// </summary>
		private IEnumerator UpdateInsertBubbleByFront(int _insertIdx, Bubble _bubble, Vector2 _start, int _targetIdx, int _dir, int _sortIdx)
		{
			mIsWaitForGameOver = true;

			mInsertBubble = _bubble;
			Game.Instance.CANNON.IsLock = true;

			float max_t = MAX_FRAME_INSERT;
			float bubble_size = Bubble.SIZE;
			float distance = 0;
			float z = -SELF.position.z;
			Bubble bubble_temp = null;
			Bubble bubble_target = mBubbles[_targetIdx];
			List<List<Bubble>> match_list = new List<List<Bubble>>();
			
			// The neighbour is on the side of the slot: the marble ahead (lower index) for _dir >=
			// 0, or the one behind for _dir < 0.
			if (_dir >= 0)
			{
				int prev_idx = _targetIdx - 1;
				if (prev_idx >= 0)
				{
					bubble_temp = mBubbles[prev_idx];
				}
			}
			else
			{
				int next_idx = _targetIdx + 1;
				if (next_idx < mBubbles.Count)
				{
					bubble_temp = mBubbles[next_idx];
				}
			}

			_bubble.SetPos(new Vector3(_start.x, _start.y, z));
			_bubble.SetRotation(bubble_target.ROTATION);
			
			// t advances by Time.timeScale, so the slide lasts 5 frames at scale 1 and 10 frames
			// at scale 0.5.
			for (float t = 0; t < max_t; t += Time.timeScale)
			{
				yield return EndOfFrame;
				
				// per runs 0, 0.2 ... 0.8 and never reaches 1 inside the loop; the exact slot
				// position is set after the loop.
				float per = t / max_t;
				int waypoint = 0;
				Vector2 next_pos = GetPosition(bubble_target.MOVE_LEN + _dir * bubble_size, ref waypoint);
				
				// A slot before the track start is left to the Move after the slide. The shot is in the
				// chain by then, so it is queued for respawn from there like any marble pushed past the start.
				if (bubble_target.MOVE_LEN + _dir * bubble_size >= 0)
				{
					_bubble.Move(bubble_target, _dir, bubble_size);
				}

				// Vector3.Slerp interpolates angle and length about the world origin, so the path
				// curves instead of running straight to the slot.
				next_pos = Vector3.Slerp(_start, next_pos, per);
				_bubble.SetPos(new Vector3(next_pos.x, next_pos.y, z));
				
				// A neighbour that a match has removed meanwhile is left alone: pushed back past the
				// start, its cleared marble would be queued for respawn.
				if (bubble_temp != null && bubble_temp.IsLive)
				{
					distance = Vector2.Distance(_bubble.POS, bubble_temp.POS);
					if (IsSmaller(distance, bubble_size))
					{
						// The neighbour is pushed by the overlap scaled by progress. ResetPosition
						// then respaces from _sortIdx without changing directions.
						bubble_temp.Move(_dir, (bubble_size - distance) * per);
						ResetPosition(_dir, _sortIdx, false);
					}
				}
				
				// A match anywhere in the chain ends the slide early, and the found runs are
				// removed after the insertion.
				match_list = CheckMatchList();
				if (match_list.Count > 0)
				{
					break;
				}
			}
			yield return EndOfFrame;
			
			// Marbles removed during the slide shift the slot as far as they shift the target.
			int target_idx = mBubbles.IndexOf(bubble_target);
			if (target_idx >= 0) _insertIdx += target_idx - _targetIdx;
			// The sibling index is kept equal to the list index in mLiveGroup, which green magic
			// relies on when it rebuilds mBubbles from child order.
			mBubbles.Insert(_insertIdx, _bubble);
			_bubble.SELF.SetSiblingIndex(_insertIdx);
			// The shot snaps into its slot and takes the target's direction and speed.
			_bubble.Move(bubble_target, _dir, bubble_size);
			_bubble.MoveStart(bubble_target.DIR, bubble_target.SPD);

			ResetPosition(_dir, _insertIdx, true);
			
			mInsertBubble = null;

			yield return EndOfFrame;

			// The removals run in parallel without waiting, each with the shot as origin.
			if (match_list.Count > 0)
			{
				for (int i = 0; i < match_list.Count; i++)
				{
					StartCoroutine(RemoveMatchBubbles(match_list[i], _bubble));
				}
				yield return EndOfFrame;
			}
			mIsWaitForGameOver = false;

			// Checks for a match at the shot's own position, then hands control back to the cannon
			// and the process loop.
			yield return StartCoroutine(CheckMatchByInsert(_bubble));
			match_list = null;
			Game.Instance.CANNON.IsLock = false;
			StartProcess();
		}


		/// <summary>
		/// Entry point when a shot hits _target. It picks the shot's marble, then chooses a slot
		/// ahead of or behind the target from the shot direction and the overlap flags. Nothing
		/// happens if the target is no longer in the chain.
		/// </summary>
		public void InsertBubble(eCOLOR_TYPE _ecolor, Bubble _target, Vector2 _pos, Vector2 _forceDir, bool _isOverlapFront, bool _isOverlapBack)
		{
			if (!mBubbles.Contains(_target))
			{
				return;
			}

			int origin_idx = mBubbles.IndexOf(_target);
			int cnt_idx = mBubbles.Count - 1;
			float size = Bubble.SIZE;
			Bubble bb = null;
			if (_ecolor.Equals(eCOLOR_TYPE.RAINBOW))
			{
				_ecolor = _target.COLOR;
				// A target colour of 1010 or more has no base colour to copy, so a random colour
				// present in the chain is used.
				if ((int)_target.COLOR >= 1010)
				{
					_ecolor = Game.Instance.GetExistRandomColor();
				}
				// NORMAL COLOR TO MAGIC COLOR
				int temp_color_key = (int)_ecolor;
				// Keeps the base digit and adds 10, which maps a plain value such as 3 and its
				// magic value 13 to 13.
				temp_color_key %= 10;
				eCOLOR_TYPE new_color = (eCOLOR_TYPE)(temp_color_key + 10);
				// NORMAL COLOR TO MAGIC COLOR END
				
				bb = GetBubble(new_color, new_color, mLiveGroup);
			}
			else
			{
				bb = GetBubble(_ecolor, _ecolor, mLiveGroup);
			}
			bb.IsLive = true;
			if (bb.IsMagicColor())
			{
				bb.StartAnimMagicEnabled();
				bb.StartAnimMagicIcon();
			}
			
			// A barrier target explodes when it is hit.
			if (_target.TYPE.Equals(eCOLOR_TYPE.BARRIER))
			{
				_target.BarrierExplosion();
			}

			bool left_insert = true;
			Vector2 origin_dir = Vector2.down;
			if (_target.DIR == 0)
			{
				origin_dir = _target.GetNextDir(1);
			}
			else
			{
				origin_dir = _target.GetNextDir(_target.DIR);
			}
			// An angle above 90 degrees means the shot moves against the chain's local direction
			// at the target. The shot then goes to the "left" side unless it overlaps the back;
			// otherwise it goes right unless it overlaps the front.
			float angle_move_dir = Vector2.Angle(origin_dir, _forceDir);
			if (angle_move_dir > 90f)
			{
				if (_isOverlapBack)
				{
					left_insert = false;
				}
			}
			else
			{
				left_insert = false;
				if (_isOverlapFront)
				{
					left_insert = true;
				}
			}
			if(left_insert)
			{
				if (_target.DIR >= 0)
				{
					// A forward or stopped target with its tail-side neighbour within 2 SIZE gets
					// the shot between them, lined up ahead of that neighbour. Otherwise the shot
					// lines up behind the target.
					if (origin_idx + 1 <= cnt_idx && DistanceBubble(mBubbles[origin_idx], mBubbles[origin_idx + 1]) <= size * 2)
					{
						InsertBubbleByFront(origin_idx + 1, bb, _pos, origin_idx + 1, 1, origin_idx);
					}
					else
					{
						InsertBubbleByFront(origin_idx + 1, bb, _pos, origin_idx, -1, origin_idx);
					}
				}
				else
				{
					// A target moving backward reverses the sides: the head-side neighbour within
					// 2 SIZE is used, lined up behind it, or else the slot is ahead of the target.
					if (origin_idx - 1 >= 0 && DistanceBubble(mBubbles[origin_idx], mBubbles[origin_idx - 1]) <= size * 2)
					{
						InsertBubbleByFront(origin_idx, bb, _pos, origin_idx - 1, -1, origin_idx - 1);
					}
					else
					{
						InsertBubbleByFront(origin_idx, bb, _pos, origin_idx, 1, origin_idx);
					}
				}
			}
			else
			{
				if (_target.DIR >= 0)
				{
					// A right-side insertion lines up ahead of a forward target, or behind a
					// backward one.
					InsertBubbleByFront(origin_idx, bb, _pos, origin_idx, 1, origin_idx - 1);
				}
				else
				{
					InsertBubbleByFront(origin_idx + 1, bb, _pos, origin_idx, -1, origin_idx);
				}
			}
		}
		
		/// <summary>
		/// A run of 3 or more through _idx is removed. Otherwise the combo resets and
		/// CheckEmptySpaceCenter may pull a nearby same-colour group toward the shot.
		/// </summary>
		private IEnumerator CheckMatchByInsert(int _idx)
		{
			List<int> match_idxs = GetMatchList(_idx);
			if (match_idxs.Count >= 3)
			{
				List<Bubble> match_list = new List<Bubble>();
				for (int matchIdx = 0; matchIdx < match_idxs.Count; matchIdx++)
				{
					match_list.Add(mBubbles[match_idxs[matchIdx]]);
				}
				yield return StartCoroutine(RemoveMatchBubbles(match_list, mBubbles[_idx]));
				match_list = null;
			}
			else
			{
				Game.Instance.SetCombo(0);
				CheckEmptySpaceCenter(_idx);
			}
		}
		/// <summary>
		/// Skips the check when the shot has already been removed by an earlier match.
		/// </summary>
		private IEnumerator CheckMatchByInsert(Bubble _bubble)
		{
			if (mBubbles.Contains(_bubble))
			{
				yield return StartCoroutine(CheckMatchByInsert(mBubbles.IndexOf(_bubble)));
			}
		}
		
		/// <summary>
		/// Removes a matched run and counts the combo. Runs without magic remove adjacent stones
		/// and the run itself, and a run of 4 or more gives the cannon a magic colour. Runs with
		/// magic start an effect of strength magic_cnt + Count / 4: for example, 5 marbles with one
		/// magic give 1 + 1 = 2.
		/// </summary>
		private IEnumerator RemoveMatchBubbles(List<Bubble> _matchList, Bubble _origin)
		{
			mIsWaitForGameOver = true;

			Vector2 center_pos = Vector2.zero;
			if (_matchList.Count > 0)
			{
				int waypoint = 0;
				// The effect is placed at the midpoint of the run's first and last along-track
				// distances.
				center_pos = GetPosition((_matchList[0].MOVE_LEN + _matchList[_matchList.Count - 1].MOVE_LEN) * 0.5f, ref waypoint);
			}

			float bubble_size = Bubble.SIZE;
			int color_index = (int)_matchList[0].COLOR;
			// The base colour is the value modulo 10, and the magic variant is the base plus 10.
			eCOLOR_TYPE color = (eCOLOR_TYPE)(color_index % 10);
			eCOLOR_TYPE color_magic = (eCOLOR_TYPE)(color_index % 10 + 10);
			
			int magic_cnt = 0;
			if (Bubble.IsMagicColor(color_magic))
			{
				for (int i = 0; i < _matchList.Count; i++)
				{
					if (_matchList[i].COLOR.Equals(color_magic))
					{
						magic_cnt++;
					}
				}
			}
			
			// The chain-combo effect uses the seriality count from before the increment just
			// below.
			Game.EFFMGR.PlayEffChainCombo(Game.SerialityCount, Game.SerialityCount * Game.BALANCE_DATA.SERIAL_BONUS, center_pos);
			Game.Instance.SetCombo(Game.Combo + 1);
			Game.Instance.SetSeriality(Game.SerialityCount + 1);

			if (magic_cnt <= 0)
			{
				SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_MATCH, false);
				yield return StartCoroutine(CheckRemoveStone(_matchList));
				yield return StartCoroutine(StartRemoveAnim(_matchList));
				mIsWaitForGameOver = false;
				if (_matchList.Count >= 4)
				{
					Game.Instance.CANNON.AddMagicColor(color_magic);
				}
				PlayerData.AddAchievementMarbleMatch(color, _matchList.Count, 1);
				yield break;
			}
			else
			{
				yield return StartCoroutine(UpdateAnimMagicBubble(_matchList, color_magic, magic_cnt + _matchList.Count / 4));
				mIsWaitForGameOver = false;
			}
		}
		/// <summary>
		/// Checks the marbles directly before and after the run. A live stone touching the run end
		/// takes a hit: at LIFE 0 it is removed through UpdateRemoveAnim, otherwise it loses one
		/// life. Either way the break sound and effect play.
		/// </summary>
		private IEnumerator CheckRemoveStone(List<Bubble> _matchList)
		{
			if (_matchList.Count >= 3)
			{
				int sidx = mBubbles.IndexOf(_matchList[0]) - 1;
				int eidx = mBubbles.IndexOf(_matchList[_matchList.Count - 1]) + 1;
				
				Bubble bubble = _matchList[0];
				Bubble bubble_temp = null;
				List<Bubble> list_stone = new List<Bubble>();
				if (sidx >= 0)
				{
					bubble_temp = mBubbles[sidx];
					if (bubble_temp != null)
					{
						if (bubble_temp.IsLive && bubble_temp.TYPE.Equals(eCOLOR_TYPE.STONE)
						    && IsCollisionBubble(bubble, bubble_temp))
						{
							list_stone.Add(bubble_temp);
						}
					}
				}
				
				bubble = _matchList[_matchList.Count - 1];
				if (eidx >= 0 && eidx < mBubbles.Count)
				{
					bubble_temp = mBubbles[eidx];
					if (bubble_temp != null)
					{
						if (bubble_temp.IsLive && bubble_temp.TYPE.Equals(eCOLOR_TYPE.STONE)
						    && IsCollisionBubble(bubble, bubble_temp))
						{
							list_stone.Add(bubble_temp);
						}
					}
				}
				
				List<Bubble> remove_list = new List<Bubble>();
				for (int i = 0; i < list_stone.Count; i++)
				{
					bubble_temp = list_stone[i];
					if (bubble_temp != null && bubble_temp.IsLive && bubble_temp.TYPE.Equals(eCOLOR_TYPE.STONE))
					{
						if (bubble_temp.LIFE <= 0)
						{
							remove_list.Add(bubble_temp);
						}
						else
						{
							bubble_temp.SetLife(bubble_temp.LIFE - 1);
						}
						SndMgr.PlayEff(eSOUND_TYPE.FX_STONE_BREAK, false);
						Game.EFFMGR.PlayEffStoneExplosion(bubble_temp.SELF.position);
					}
				}
				
				if (remove_list.Count > 0)
				{
					yield return StartCoroutine(UpdateRemoveAnim(remove_list));
				}
				list_stone = null;
				remove_list = null;
			}
		}
		private bool ResetPosition(int _dir, int _idx, bool _resetDir)
		{
			if (_dir >= 0)
			{
				return ResetPositionForward(_idx, _resetDir);
			}
			return ResetPositionBackward(_idx, _resetDir);
		}
		/// <summary>
		/// Walks from _idx toward the head. It snaps each live marble one SIZE ahead of the live
		/// marble behind it when they overlap or cross, or when they are closer than SIZE beyond
		/// the 0.01 tolerance. With _resetDir it also copies the rear marble's direction and speed,
		/// using forward if that marble is stopped. It returns true if any snapped pair had
		/// differing directions.
		/// </summary>
		public bool ResetPositionForward(int _idx, bool _resetDir)
		{
			bool check_pos = false;
			float bubble_size = Bubble.SIZE;
			for (int i = _idx; i >= 0; i--)
			{
				if (i >= mBubbles.Count)
				{
					continue;
				}

				Bubble bb1 = mBubbles[i];
				if (!bb1.IsLive)
				{
					continue;
				}

				if (i + 1 < mBubbles.Count)
				{
					Bubble bb2 = mBubbles[i + 1];
					if (!bb2.IsLive)
					{
						// A dead marble behind breaks the pair, so spacing isn't taken from a
						// marble waiting for removal.
						continue;
					}
					
					if (bb1.MOVE_LEN <= bb2.MOVE_LEN)
					{
						if (bb2.DIR != bb1.DIR)
						{
							check_pos = true;
						}
						bb1.Move(bb2, 1, bubble_size);
						if (_resetDir)
						{
							bb1.MoveStart(bb2.DIR, bb2.SPD);
						}
					}
					else
					{
						float distance = DistanceBubble(bb1, bb2);
						if (IsSmaller(distance, bubble_size))
						{
							if (bb2.DIR != bb1.DIR)
							{
								check_pos = true;
							}
							
							int resetDir = bb2.DIR == 0 ? 1 : bb2.DIR;
							bb1.Move(bb2, 1, bubble_size);
							if (_resetDir)
							{
								bb1.MoveStart(resetDir, bb2.SPD);
							}
						}
					}
				}
			}
			return check_pos;
		}
		/// <summary>
		/// Mirror of ResetPositionForward: walks from _idx toward the tail, snapping each marble
		/// one SIZE behind the one ahead of it.
		/// </summary>
		public bool ResetPositionBackward(int _idx, bool _resetDir)
		{
			bool check_pos = false;
			float bubble_size = Bubble.SIZE;
			for (int i = _idx; i < mBubbles.Count; i++)
			{
				if (i < 0)
				{
					continue;
				}
				
				Bubble bb1 = mBubbles[i];
				if (!bb1.IsLive)
				{
					continue;
				}
				
				if (i - 1 >= 0)
				{
					Bubble bb2 = mBubbles[i - 1];
					if (!bb2.IsLive)
					{
						continue;
					}
					
					if (bb1.MOVE_LEN >= bb2.MOVE_LEN)
					{
						if (bb2.DIR != bb1.DIR)
						{
							check_pos = true;
						}
						bb1.Move(bb2, -1, bubble_size);
						if (_resetDir)
						{
							bb1.MoveStart(bb2.DIR, bb2.SPD);
						}
					}
					else
					{
						float distance = DistanceBubble(bb1, bb2);
						if (IsSmaller(distance, bubble_size))
						{
							if (bb2.DIR != bb1.DIR)
							{
								check_pos = true;
							}
							
							int resetDir = bb2.DIR == 0 ? 1 : bb2.DIR;
							bb1.Move(bb2, -1, bubble_size);
							if (_resetDir)
							{
								bb1.MoveStart(resetDir, bb2.SPD);
							}
						}
					}
				}
			}
			return check_pos;
		}

		/// <summary>
		/// Stops marbles from _idx toward the head until a gap larger than SIZE, which halts the
		/// group that contained _idx. An _idx past the end is clamped to the tail, and a negative
		/// _idx stops nothing. Dead marbles are skipped, and they do not end the group.
		/// </summary>
		public void StopForwardBubbles(int _idx)
		{
			if (mBubbles.Count <= 0)
			{
				return;
			}

			int idx = _idx;
			if (idx >= mBubbles.Count - 1)
			{
				idx = mBubbles.Count - 1;
			}

			float bubble_size = Bubble.SIZE;
			for (int i = idx; i >= 0; i--)
			{
				if (!mBubbles[i].IsLive)
				{
					continue;
				}

				mBubbles[i].MoveStop();
				if (i - 1 >= 0)
				{
					if (!mBubbles[i-1].IsLive)
					{
						continue;
					}

					float distance = DistanceBubble(mBubbles[i], mBubbles[i-1]);
					if (IsBigger(distance, bubble_size))
					{
						break;
					}
				}
			}
		}
		/// <summary>
		/// Looks from _idx toward the tail for the end of the touching group. If the group reaches
		/// the tail and the tail is less than SIZE from the start, it returns without stopping
		/// anything. Otherwise it stops only the forward-moving marbles in the group.
		/// </summary>
		public void StopForwardBubblesBack(int _idx)
		{
			if (mBubbles.Count <= 0)
			{
				return;
			}

			int eidx = mBubbles.Count - 1;
			int idx = _idx;
			if (idx < 0)
			{
				idx = 0;
			}
			else if (idx >= eidx)
			{
				idx = eidx;
			}
			
			float distance = 0f;
			float bubble_size = Bubble.SIZE;
			
			for (int i = idx; i < mBubbles.Count; i++)
			{
				if (!mBubbles[i].IsLive)
				{
					continue;
				}

				if (i + 1 < mBubbles.Count)
				{
					if (!mBubbles[i + 1].IsLive)
					{
						continue;
					}
					
					distance = DistanceBubble(mBubbles[i], mBubbles[i + 1]);
					if (IsBigger(distance, bubble_size))
					{
						eidx = i;
						break;
					}
				}
				else
				{
					distance = DistanceBubbleFromStart(mBubbles[i]);
					if (IsSmaller(distance, bubble_size))
					{
						return;
					}
				}
			}
			
			for (int i = idx; i <= eidx; i++)
			{
				if (mBubbles[i].DIR > 0)
				{
					mBubbles[i].MoveStop();
				}
			}
		}
		/// <summary>
		/// Stops every marble from _idx to the head, whatever its gaps; _idx must be below Count.
		/// </summary>
		public void StopForwardAllBubbles(int _idx)
		{
			if (mBubbles.Count <= 0)
			{
				return;
			}

			for (int i = _idx; i >= 0; i--)
			{
				mBubbles[i].MoveStop();
			}
		}
		public void StopBubbles()
		{
			for (int i = 0; i < mBubbles.Count; i++)
			{
				mBubbles[i].MoveStop();
			}
		}
		/// <summary>
		/// Advances each marble one frame. Forward steps use TimeScale, ForwardSpdScale and the
		/// warning scale; backward steps use FRAME_DELTA_TIME_FOR_SCALE alone. Dead fairies keep
		/// running forward at least at start speed. A live fairy among the leading fairies is
		/// released once IsReady is set, no stage clear is running and the cooldown is over.
		/// Returns whether any Move returned a positive value.
		/// </summary>
		private bool MoveBubbles()
		{
			bool check_pos = false;
			
			float backward_spd = FRAME_DELTA_TIME_FOR_SCALE;
			float forward_spd = TimeScale * FRAME_DELTA_TIME * ForwardSpdScale * GetWarningForwardSpdScale();
			float forward_spd_temp = forward_spd;
			float fairy_spd = FRAME_DELTA_TIME_FOR_SCALE;
			
			// The fairy tutorial's first steps freeze released fairies by giving them a zero step.
			if (Game.TutorialType == eTUTORIAL_TYPE.FAIRY && Game.TutorialStep <= 2)
			{
				fairy_spd = 0;
			}
			
			bool isFairyMove = true;
			for (int i = 0; i < mBubbles.Count; i++)
			{
				Bubble bb = mBubbles[i];

				forward_spd = forward_spd_temp;
				if (bb.TYPE.Equals(eCOLOR_TYPE.FAIRY))
				{
					if (!bb.IsLive)
					{
						forward_spd = fairy_spd;

						if (bb.DIR != 1 || bb.SPD < Game.BALANCE_DATA.MARBLE_START_MOVE_SPD)
						{
							bb.MoveStart(1, Game.BALANCE_DATA.MARBLE_START_MOVE_SPD);
						}
					}
					else if (i == 0 || (i > 0 && isFairyMove))
					{
						// Only fairies in the unbroken run at the head qualify, because
						// isFairyMove turns false at the first non-fairy. Each release restarts
						// the 60-frame cooldown.
						if (IsReady && !IsStartStageClear && mDelayFrameFairyStart <= 0)
						{
							forward_spd = fairy_spd;
							mDelayFrameFairyStart = MAX_DELAY_FRAME_FAIRY_START;
							
							bb.EnableFairy();
							bb.MoveStart(1, Game.BALANCE_DATA.MARBLE_START_MOVE_SPD);
						}
					}
				}
				else
				{
					isFairyMove = false;
				}

				float spd = bb.SPD;
				if (bb.DIR >= 0)
				{
					spd *= forward_spd;
				}
				else
				{
					spd *= backward_spd;
				}
				
				if (bb.Move(bb.DIR, spd) > 0)
				{
					check_pos = true;
				}
			}

			// A released fairy at the head that has finished moving counts as reaching the goal.
			// It is deactivated once, so the sound and count happen once, and its removal waits
			// for any insertion.
			if (mBubbles.Count > 0 && check_pos && mBubbles[0].TYPE.Equals(eCOLOR_TYPE.FAIRY) && !mBubbles[0].IsLive)
			{
				check_pos = false;
				if (mBubbles[0].IsActive)
				{
					mBubbles[0].IsActive = false;
				
					SndMgr.PlayEff(eSOUND_TYPE.FX_GOLDEN_GEAR_IN, false);
					
					Game.Instance.AddRemoveBubble(eCOLOR_TYPE.FAIRY);
					Game.Instance.RefreshUI();
					StartCoroutine(WaitForFairyGoal(mBubbles[0]));
				}
			}
			
			// The cooldown counts down by one frame and is floored at 0.
			mDelayFrameFairyStart--;
			if (mDelayFrameFairyStart <= 0)
			{
				mDelayFrameFairyStart = 0;
			}

			return check_pos;
		}

		/// <summary>
		/// Removal waits until no shot is sliding in, so mBubbles doesn't shrink under the
		/// insertion coroutine.
		/// </summary>
		private IEnumerator WaitForFairyGoal(Bubble _bubble)
		{
			while (mInsertBubble != null)
			{
				yield return null;
			}
			RemoveBubble(_bubble);
		}

		public void MoveStartBubbles(int _dir, float _spd)
		{
			for (int i = 0; i < mBubbles.Count; i++)
			{
				if (mBubbles[i].IsLive)
				{
					mBubbles[i].MoveStart(_dir, _spd);
				}
			}
		}
		private void MoveBubblesFromTail()
		{
			MoveBubblesFromTail(GetForwardMoveBaseSpd());
		}
		/// <summary>
		/// Pushes the tail's touching group forward when the tail is within SIZE + _spd of the
		/// start.
		/// </summary>
		private void MoveBubblesFromTail(float _spd)
		{
			if (mBubbles.Count > 0)
			{
				int tail_idx = mBubbles.Count - 1;
				Bubble bubble = mBubbles[tail_idx];
				if (DistanceBubbleFromStart(bubble) <= Bubble.SIZE + _spd)
				{
					MoveForwardBubblesByBack(tail_idx, _spd);
				}
			}
		}


		/// <summary>
		/// Finds matches formed by contact. Adjacent pairs moving with the same direction and speed
		/// are skipped, since they can't have just met. For touching pairs, CheckForwardMatchList
		/// supplies the run, and after a run is found the scan resumes past its end.
		/// </summary>
		private List<List<Bubble>> CheckMatchList()
		{
			float bubble_size = Bubble.SIZE;
			List<List<Bubble>> ret = new List<List<Bubble>>();
			
			if (mBubbles.Count > 1)
			{
				for (int i = 0; i < mBubbles.Count - 1; i++)
				{
					Bubble bb1 = mBubbles[i];
					Bubble bb2 = mBubbles[i + 1];
					
					if (bb1.DIR == bb2.DIR && bb1.SPD == bb2.SPD)
					{
						continue;
					}
					
					if (IsCollisionBubble(bb1, bb2))
					{
						List<int> matches = CheckForwardMatchList(i, i + 1);
						if (matches.Count >= 3)
						{
							List<Bubble> temp = new List<Bubble>();
							for (int j = 0; j < matches.Count; j++)
							{
								temp.Add(mBubbles[matches[j]]);
							}
							ret.Add(temp);
							// Jumps to the run's last marble; the loop's own i++ then checks the pair
							// right after the run.
							i = matches[matches.Count - 1];
							temp = null;
						}
					}
				}
			}
			
			return ret;
		}
		/// <summary>
		/// A contact counts only if either marble is moving backward. The run is grown from the
		/// lower index, and a result shorter than 3 comes back empty.
		/// </summary>
		private List<int> CheckForwardMatchList(int _originIdx, int _targetIdx)
		{
			Bubble origin = mBubbles[_originIdx];
			Bubble target = mBubbles[_targetIdx];
			
			int origin_dir = origin.DIR;
			int target_dir = target.DIR;
			List<int> ret = new List<int>();
			if (origin_dir == -1 || target_dir == -1)
			{
				ret = GetMatchList(_originIdx < _targetIdx ? _originIdx : _targetIdx);
				if (ret.Count < 3)
				{
					ret.Clear();
				}
			}
			return ret;
		}
		/// <summary>
		/// Returns the ascending indices of the run around _idx: same base colour per IsSameColor,
		/// each neighbour touching, ending at any FAIRY, BARRIER or RAINBOW. If _idx itself has one
		/// of those types, the list is empty.
		/// </summary>
		private List<int> GetMatchList(int _idx)
		{
			eCOLOR_TYPE type = mBubbles[_idx].TYPE;
			eCOLOR_TYPE color = mBubbles[_idx].COLOR;
			List<int> ret = new List<int>();
			if (!type.Equals(eCOLOR_TYPE.FAIRY)
				&& !type.Equals(eCOLOR_TYPE.BARRIER) 
				&& !type.Equals(eCOLOR_TYPE.RAINBOW))
			{
				ret.Add(_idx);
				
				for (int i = _idx - 1; i >= 0 ; i--)
				{
					if (mBubbles[i].TYPE.Equals(eCOLOR_TYPE.FAIRY)
					    || mBubbles[i].TYPE.Equals(eCOLOR_TYPE.BARRIER)
					    || mBubbles[i].TYPE.Equals(eCOLOR_TYPE.RAINBOW))
					{
						break;
					}
					if (!IsSameColor(color, mBubbles[i].COLOR))
					{
						break;
					}
					if (i + 1 < mBubbles.Count && !IsCollisionBubble(mBubbles[i], mBubbles[i + 1]))
					{
						break;
					}
					ret.Insert(0, i);
				}
				
				for (int i = _idx + 1; i < mBubbles.Count; i++)
				{
					if (mBubbles[i].TYPE.Equals(eCOLOR_TYPE.FAIRY)
					    || mBubbles[i].TYPE.Equals(eCOLOR_TYPE.BARRIER)
					    || mBubbles[i].TYPE.Equals(eCOLOR_TYPE.RAINBOW))
					{
						break;
					}
					if (!IsSameColor(color, mBubbles[i].COLOR))
					{
						break;
					}
					if (i > 0 && !IsCollisionBubble(mBubbles[i], mBubbles[i - 1]))
					{
						break;
					}
					ret.Add(i);
				}
			}
			return ret;
		}
		/// <summary>
		/// Each match adds its own push-back length, but PushBackSpd is set from the speed of the
		/// last match only. Both use the serial count at the time of the call.
		/// </summary>
		private void CheckMatch()
		{
			List<List<Bubble>> list_match = CheckMatchList();
			if (list_match.Count > 0)
			{
				float dir_spd = 0f;
				for (int i = 0; i < list_match.Count; i++)
				{
					dir_spd = GetBackwardMoveSpd(Game.SerialityCount);
					float dir_len = GetBackwardMoveLength(Game.SerialityCount);
					
					Bubble bubble_prev = null;
					Bubble bubble_next = null;
					
					// The neighbours are looked up before the removal starts, while the run is
					// still in mBubbles.
					int idx = mBubbles.IndexOf(list_match[i][0]) - 1;
					if (idx >= 0)
					{
						bubble_prev = mBubbles[idx];
					}
					
					idx = mBubbles.IndexOf(list_match[i][list_match[i].Count - 1]) + 1;
					
					if (idx < mBubbles.Count)
					{
						bubble_next = mBubbles[idx];
					}
					
					TotalPushBackLength += dir_len;
					
					// Started without waiting. bubble_next's index is looked up again below
					// because the removal can already change the list.
					StartCoroutine(RemoveMatchBubbles(list_match[i], null));
					
					// The part behind the run starts moving backward toward the gap at the combo
					// speed.
					if (bubble_next != null)
					{
						MoveBackwardBubblesByFront(mBubbles.IndexOf(bubble_next), dir_spd);
					}
				}
				PushBackSpd = dir_spd;
			}
		}
		
		/// <summary>
		/// Both ends are clamped into the list range; if _sidx ends up above _eidx, nothing stops.
		/// </summary>
		private void MoveStopBubbles(int _sidx, int _eidx)
		{
			if (mBubbles.Count <= 0)
			{
				return;
			}
			
			int max_idx = mBubbles.Count - 1;
			
			if (_sidx < 0)
			{
				_sidx = 0;
			}
			else if (_sidx > max_idx)
			{
				_sidx = max_idx;
			}
			
			if (_eidx < 0)
			{
				_eidx = 0;
			}
			else if (_eidx > max_idx)
			{
				_eidx = max_idx;
			}
			
			for (int i = _sidx; i <= _eidx; i++)
			{
				mBubbles[i].MoveStop();
			}
		}
		/// <summary>
		/// Splits the chain into groups, with stop_idx marking where the current group starts. The
		/// tail group stops once the tail is a full SIZE from the start. A forward marble that has
		/// lost contact with the marble behind it stops along with its group, since nothing pushes
		/// it anymore. A backward marble stops with its group when the marble behind is a different
		/// colour and not touching. A stopped marble starts a new group.
		/// </summary>
		private void CheckStop()
		{
			int stop_idx = 0;
			float bubble_size = Bubble.SIZE;
			
			for (int i = 0; i < mBubbles.Count; i++)
			{
				if (i >= mBubbles.Count - 1)
				{
					if(ForwardSpdScale >= 0f
					   && DistanceBubbleFromStart(mBubbles[i]) >= bubble_size)
					{
						StopForwardBubbles(i);
					}
				}
				else
				{
					if (ForwardSpdScale >= 0f && mBubbles[i].DIR < 0)
					{
						if (!IsSameColor(mBubbles[i].COLOR, mBubbles[i + 1].COLOR)
						    && !IsCollisionBubble(mBubbles[i], mBubbles[i + 1]))
						{
							MoveStopBubbles(stop_idx, i);
							stop_idx = i + 1;
						}
					}
					else if (mBubbles[i].DIR > 0)
					{
						if (!IsCollisionBubble(mBubbles[i], mBubbles[i + 1]))
						{
							MoveStopBubbles(stop_idx, i);
							stop_idx = i + 1;
						}
					}
					else
					{
						stop_idx = i + 1;
					}
				}
			}
		}

		/// <summary>
		/// Values below 1010 compare by their last digit, so 3 and 13 (plain and magic) match.
		/// Values of 1010 or more match only themselves.
		/// </summary>
		private bool IsSameColor(eCOLOR_TYPE _c1, eCOLOR_TYPE _c2)
		{
			if ((int)_c1 < 1010 && (int)_c2 < 1010)
			{
				int c1 = (int)_c1;
				int c2 = (int)_c2;
				if ((c1 % 10) == (c2 % 10))
				{
					return true;
				}
			}
			else if (_c1.Equals(_c2))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Starts the enable animation on every live magic marble in the list, then waits 0.1 s in
		/// real time.
		/// </summary>
		private IEnumerator StartAnimMagicEnabled(List<Bubble> _list, int _magicCnt)
		{
			if (_list.Count <= 0)
			{
				yield break;
			}

			for (int i = 0; i < _list.Count; i++)
			{
				if (_list[i] != null && _list[i].IsLive && _list[i].IsMagicColor())
				{
					_list[i].StartAnimMagicEnabled();
				}
			}
			yield return new WaitForSecondsRealtime (WAYPOINT_LENGTH);
		}
		/// <summary>
		/// Plays the magic effect at _pos with the sound for its colour, then waits the effect
		/// length in real time.
		/// </summary>
		private IEnumerator StartAnimMagicBubble(eCOLOR_TYPE _color, int _magicCnt, Vector3 _pos)
		{
			Game.EFFMGR.PlayEffMagicBubble(_color, _magicCnt, _pos);
			if (_color.Equals(eCOLOR_TYPE.RED_MAGIC))
			{
				SndMgr.PlayEff(eSOUND_TYPE.FX_RED_MAGIC, false);
			}
			else if (_color.Equals(eCOLOR_TYPE.YELLOW_MAGIC))
			{
				SndMgr.PlayEff(eSOUND_TYPE.FX_YELLOW_MAGIC, false);
			}
			else if (_color.Equals(eCOLOR_TYPE.BLUE_MAGIC))
			{
				SndMgr.PlayEff(eSOUND_TYPE.FX_BLUE_MAGIC, false);
			}
			else if (_color.Equals(eCOLOR_TYPE.GREEN_MAGIC))
			{
				SndMgr.PlayEff(eSOUND_TYPE.FX_GREEN_MAGIC, false);
			}
			else if (_color.Equals(eCOLOR_TYPE.PURPLE_MAGIC))
			{
				SndMgr.PlayEff(eSOUND_TYPE.FX_PURPLE_MAGIC, false);
			}
			yield return new WaitForSecondsRealtime (EffMgr.ANIM_MAGIC_BUBBLE_ENABLE_LENGTH);
		}
		/// <summary>
		/// Locks the cannon, stops the process, plays the central effect, and dispatches on colour
		/// with a strength from MagicData. Restarting the process is left to the effect coroutine:
		/// the inner green or blue one, or CheckOtherMagicBubble at the end of red, yellow and
		/// purple.
		/// </summary>
		private IEnumerator UpdateAnimMagicBubble(List<Bubble> _matchList, eCOLOR_TYPE _color, int _magicCnt)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			PlayerData.AddAchievementMarbleMatch(_color, _magicCnt, 1);
			StartCoroutine(StartAnimMagicEnabled(_matchList, _magicCnt));
			
			int waypoint = 0;
			Vector3 center = Vector3.zero;
			if (_matchList.Count > 1)
			{
				center = GetPosition((_matchList[0].MOVE_LEN + _matchList[_matchList.Count - 1].MOVE_LEN) * 0.5f, ref waypoint);
			}
			else
			{
				center = GetPosition(_matchList[0].MOVE_LEN, ref waypoint);
			}
			yield return StartCoroutine(StartAnimMagicBubble(_color, _magicCnt, center));

			float magic_value = MagicData.GetValue(Game.MODE, _color, _magicCnt);
			if (_color.Equals(eCOLOR_TYPE.RED_MAGIC))
			{
				yield return StartCoroutine(UpdateAnimRedMagic(_matchList, (int)magic_value));
			}
			else if (_color.Equals(eCOLOR_TYPE.YELLOW_MAGIC))
			{
				yield return StartCoroutine(UpdateAnimYellowMagic(_matchList, (int)magic_value));
			}
			else if (_color.Equals(eCOLOR_TYPE.BLUE_MAGIC))
			{
				yield return StartCoroutine(UpdateAnimBlueMagic(_matchList, _magicCnt, (int)magic_value));
			}
			else if (_color.Equals(eCOLOR_TYPE.GREEN_MAGIC))
			{
				yield return StartCoroutine(UpdateAnimGreenMagic(_matchList, (int)magic_value));
			}
			else if (_color.Equals(eCOLOR_TYPE.PURPLE_MAGIC))
			{
				yield return StartCoroutine(UpdateAnimPurpleMagic(_matchList, (int)magic_value));
			}
		}
		private IEnumerator UpdateAnimRedMagic(List<Bubble> _matchList, int _cnt)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			
			float bubble_size = Bubble.SIZE;
			// Reaches half a marble plus _cnt marbles past each end of the run. For example, SIZE
			// 1 and _cnt 2 give 2.5, so a run from 10 to 14 burns from 7.5 to 16.5.
			float len = bubble_size * 0.5f + _cnt * bubble_size;
			
			// The last marble in the run has the smallest MOVE_LEN because it is nearest the tail,
			// so it sets the lower bound.
			yield return StartCoroutine(UpdateAnimRedMagic(_matchList, _matchList[_matchList.Count - 1].MOVE_LEN - len, _matchList[0].MOVE_LEN + len));
		}
		private IEnumerator UpdateAnimRedMagic(float _moveLen, int _cnt)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			
			float bubble_size = Bubble.SIZE;
			float len = bubble_size * 0.5f + _cnt * bubble_size;
			
			yield return StartCoroutine(UpdateAnimRedMagic(new List<Bubble>(), _moveLen - len, _moveLen + len));
		}
		/// <summary>
		/// Clamps the range to the track, places fire points every SIZE out from the centre in both
		/// directions, and plays them one pair per frame. It then removes the matched run with any
		/// adjacent stones, then every live marble strictly inside the range, chaining into further
		/// magic.
		/// </summary>
		private IEnumerator UpdateAnimRedMagic(List<Bubble> _list, float _minLen, float _maxLen)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			
			float total_len = MAX_WAYPOINT_LENGTH;
			if (_minLen <= 0)
			{
				_minLen = 0;
			}
			else if (_minLen >= total_len)
			{
				_minLen = total_len;
			}

			if (_maxLen <= 0)
			{
				_maxLen = 0;
			}
			else if (_maxLen >= total_len)
			{
				_maxLen = total_len;
			}

			float bubble_size = Bubble.SIZE;
			float clen = (_minLen + _maxLen) * 0.5f;
			float width = (_maxLen - _minLen) * 0.5f;
			int waypoint = 0;
			Vector3 center = GetPosition(clen, ref waypoint);
			Vector3 temp_pos = center;
			List<Vector3> list_forward = new List<Vector3>();
			List<Vector3> list_backward = new List<Vector3>();
			
			float forwardLen = clen;
			float backwardLen = clen;
			// Range 7.5 to 16.5 gives centre 12 and half-width 4.5, so the loop runs 5 times.
			// Forward points at 13 through 16 fall inside the range and 17 is skipped; backward
			// points fall at 11 down to 8 and 7 is skipped. Points with z above 0 get no effect.
			while (width > 0)
			{
				width -= bubble_size;
				forwardLen += bubble_size;
				if (forwardLen <= _maxLen)
				{
					temp_pos = GetPosition(forwardLen, ref waypoint);
					if (temp_pos.z <= 0)
					{
						list_forward.Add(temp_pos);
					}
				}
				
				backwardLen -= bubble_size;
				if (backwardLen >= _minLen)
				{
					temp_pos = GetPosition(backwardLen, ref waypoint);
					if (temp_pos.z <= 0)
					{
						list_backward.Add(temp_pos);
					}
				}
			}

			List<AnimParticle> list_anims = new List<AnimParticle>();
			if (center.z <= 0)
			{
				list_anims.Add(Game.EFFMGR.PlayEffFire(center));
			}
			int cnt = list_forward.Count;
			// Fires pairs one per frame; the count follows the forward list.
			for (int i = 0; i < cnt; i++)
			{
				if (i < list_forward.Count)
				{
					list_anims.Add(Game.EFFMGR.PlayEffFire(list_forward[i]));
				}
				
				if (i < list_backward.Count)
				{
					list_anims.Add(Game.EFFMGR.PlayEffFire(list_backward[i]));
				}
				
				yield return EndOfFrame;
			}
			yield return new WaitForSecondsRealtime (WAYPOINT_LENGTH);
			
			if (_list.Count > 0)
			{
				yield return StartCoroutine(CheckRemoveStone(_list));
				yield return StartCoroutine(UpdateRemoveAnim(_list));
			}
			
			List<Bubble> list_remove = new List<Bubble>();
			for (int i = 0; i < mBubbles.Count; i++)
			{
				if (mBubbles[i].IsLive && mBubbles[i].MOVE_LEN > _minLen && mBubbles[i].MOVE_LEN < _maxLen)
				{
					list_remove.Add(mBubbles[i]);
				}
			}

			for (int i = 0; i < list_anims.Count; i++)
			{
				list_anims[i].Stop(0.5f);
			}

			yield return StartCoroutine(CheckOtherMagicBubble(list_remove, true));
			list_forward = null;
			list_backward = null;
			list_anims = null;
			
			list_remove = null;
		}
		
		/// <summary>
		/// The thunder is centred on the first magic marble in the run, read before the run is
		/// removed.
		/// </summary>
		private IEnumerator UpdateAnimYellowMagic(List<Bubble> _matchList, int _step)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			
			int match_cnt = _matchList.Count;
			Vector3 center_pos = Vector3.zero;
			for (int i = 0; i < match_cnt; i++)
			{
				if (_matchList[i].IsMagicColor())
				{
					center_pos = _matchList[i].SELF.position;
					break;
				}
			}

			yield return StartCoroutine(CheckRemoveStone(_matchList));
			yield return StartCoroutine(UpdateRemoveAnim(_matchList));

			if (match_cnt > 0)
			{
				yield return StartCoroutine(UpdateAnimYellowMagic(center_pos, _step));
			}
		}

		/// <summary>
		/// Builds 1, 2 or 4 bands of length 30 through _pos, depending on _step, with the last two
		/// rotated by ±45 degrees. A removable marble is hit when any edge of its square crosses a
		/// band edge. Band thickness is just under SIZE, so a marble straddling a band crosses its
		/// long edges.
		/// </summary>
		private IEnumerator UpdateAnimYellowMagic(Vector3 _pos, int _step)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			StopBubbles();
			
			const float WAIT_SEC = EffMgr.ANIM_THUNDER_LENGTH;

			float line_w = Bubble.SIZE - FRAME_DELTA_TIME;
			float line_max_w = 30f;
			List<Vector2> list_size = new List<Vector2>();
			List<float> list_angle = new List<float>();

			if (_step <= 1)
			{
				Game.EFFMGR.PlayEffThunder(_pos, 90f);
				list_size.Add(new Vector2(line_max_w, line_w));
				list_angle.Add(0f);
			}
			else if (_step <= 2)
			{
				Game.EFFMGR.PlayEffThunder(_pos, 0f);
				list_size.Add(new Vector2(line_w, line_max_w));
				list_angle.Add(0f);
				Game.EFFMGR.PlayEffThunder(_pos, 90f);
				list_size.Add(new Vector2(line_max_w, line_w));
				list_angle.Add(0f);
			}
			else
			{
				Game.EFFMGR.PlayEffThunder(_pos, 0f);
				list_size.Add(new Vector2(line_w, line_max_w));
				list_angle.Add(0f);
			
				Game.EFFMGR.PlayEffThunder(_pos, 45f);
				list_size.Add(new Vector2(line_max_w, line_w));
				list_angle.Add(45f);

				Game.EFFMGR.PlayEffThunder(_pos, 90f);
				list_size.Add(new Vector2(line_max_w, line_w));
				list_angle.Add(0f);

				Game.EFFMGR.PlayEffThunder(_pos, -45f);
				list_size.Add(new Vector2(line_max_w, line_w));
				list_angle.Add(-45f);
			}
			
			float bubble_half_size = Bubble.SIZE * 0.5f;
			Bubble bubble_temp = null;
			List<Bubble> list_remove = new List<Bubble>();
			
			for (int i = 0; i < list_size.Count; i++)
			{
				float half_width = list_size[i].x * 0.5f;
				float half_height = list_size[i].y * 0.5f;
				
				Vector2 left_top = Math.RotateZ(_pos.x - half_width, _pos.y + half_height, _pos.x, _pos.y, list_angle[i]);
				Vector2 right_top = Math.RotateZ(_pos.x + half_width, _pos.y + half_height, _pos.x, _pos.y, list_angle[i]);
				Vector2 left_bottom = Math.RotateZ(_pos.x - half_width, _pos.y - half_height, _pos.x, _pos.y, list_angle[i]);
				Vector2 right_bottom = Math.RotateZ(_pos.x + half_width, _pos.y - half_height, _pos.x, _pos.y, list_angle[i]);

				for (int j = 0; j < mBubbles.Count; j++)
				{
					bubble_temp = mBubbles[j];
					if (bubble_temp.IsEnableRemove() && !list_remove.Contains(bubble_temp))
					{
						Vector2 pos = bubble_temp.SELF.position;
						Vector2 temp_lt = new Vector2(pos.x - bubble_half_size, pos.y + bubble_half_size);
						Vector2 temp_rt = new Vector2(pos.x + bubble_half_size, pos.y + bubble_half_size);
						Vector2 temp_lb = new Vector2(pos.x - bubble_half_size, pos.y - bubble_half_size);
						Vector2 temp_rb = new Vector2(pos.x + bubble_half_size, pos.y - bubble_half_size);

						if (Math.IsLineCross(left_top, right_top, temp_lt, temp_rt)
						    || Math.IsLineCross(left_top, right_top, temp_rt, temp_rb)
						    || Math.IsLineCross(left_top, right_top, temp_rb, temp_lb)
						    || Math.IsLineCross(left_top, right_top, temp_lb, temp_lt)
						    || Math.IsLineCross(right_top, right_bottom, temp_lt, temp_rt)
						    || Math.IsLineCross(right_top, right_bottom, temp_rt, temp_rb)
						    || Math.IsLineCross(right_top, right_bottom, temp_rb, temp_lb)
						    || Math.IsLineCross(right_top, right_bottom, temp_lb, temp_lt)
						    || Math.IsLineCross(right_bottom, left_bottom, temp_lt, temp_rt)
						    || Math.IsLineCross(right_bottom, left_bottom, temp_rt, temp_rb)
						    || Math.IsLineCross(right_bottom, left_bottom, temp_rb, temp_lb)
						    || Math.IsLineCross(right_bottom, left_bottom, temp_lb, temp_lt)
						    || Math.IsLineCross(left_bottom, left_top, temp_lt, temp_rt)
						    || Math.IsLineCross(left_bottom, left_top, temp_rt, temp_rb)
						    || Math.IsLineCross(left_bottom, left_top, temp_rb, temp_lb)
						    || Math.IsLineCross(left_bottom, left_top, temp_lb, temp_lt))
						{
							list_remove.Add(bubble_temp);
						}
					}
				}
			}

			// The hits are collected at once, but removal waits for the thunder animation.
			yield return new WaitForSecondsRealtime (WAIT_SEC);

			yield return StartCoroutine(CheckOtherMagicBubble(list_remove, false));
			list_size = null;
			list_angle = null;
			list_remove = null;
		}

		/// <summary>
		/// Removes the run with adjacent stones, then starts the rewind, replacing any blue rewind
		/// already running.
		/// </summary>
		private IEnumerator UpdateAnimBlueMagic(List<Bubble> _matchList, int _step, float _val)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			
			yield return StartCoroutine(CheckRemoveStone(_matchList));
			yield return StartCoroutine(StartRemoveAnim(_matchList));

			if(mBlueMagicCoroutine != null)
			{
				StopCoroutine(mBlueMagicCoroutine);
			}
			mBlueMagicCoroutine = StartCoroutine(UpdateAnimBlueMagic(_step, _val));
		}
		/// <summary>
		/// Unlocks the cannon and restarts the process at once, so play continues during the
		/// rewind. In NORMAL mode, every live marble runs backward at 0.6 for _val real seconds
		/// while ForwardSpdScale -1 suppresses spawning. In turn mode, push-back grows by SIZE *
		/// _val; for example, _val 3 with SIZE 1 gives 3 units, handled by the loop's push-back
		/// branch.
		/// </summary>
		private IEnumerator UpdateAnimBlueMagic(int _step, float _val)
		{
			Game.Instance.CANNON.IsLock = false;
			StartProcess();
			if (Game.MODE.Equals(eMODE.NORMAL))
			{
				ForwardSpdScale = -1f;
				Acceleration = 0;
				TotalPushBackLength = 0;
				PushBackSpd = 0;
				
				MoveStartBubbles(-1, 0.6f);
				yield return new WaitForSecondsRealtime (_val);
				
				ForwardSpdScale = 1f;
				StopBubbles();
			}
			else
			{
				ForwardSpdScale = 1f;
				TotalPushBackLength += Bubble.SIZE * _val;
				PushBackSpd = GetForwardMoveBaseSpd();
				MoveStartBubbles(-1, PushBackSpd);
				yield return null;
			}
		}
		private IEnumerator UpdateAnimGreenMagic(List<Bubble> _matchList, int _step)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();

			yield return StartCoroutine(CheckRemoveStone(_matchList));
			yield return StartCoroutine(UpdateRemoveAnim(_matchList));
			yield return StartCoroutine(UpdateAnimGreenMagic(_step));
		}
		/// <summary>
		/// Regroups the first _cnt marbles from the head by base colour, larger groups first. Each
		/// live marble in that order takes the next live slot from the head, with that slot's
		/// position, direction, MOVE_LEN and speed. For example, R B R G B becomes R R B B G.
		/// mBubbles is then rebuilt from mLiveGroup's child order, which SetSiblingIndex has just
		/// set.
		/// </summary>
		private IEnumerator UpdateAnimGreenMagic(int _cnt)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();

			Dictionary<eCOLOR_TYPE, List<Bubble>> list_color = new Dictionary<eCOLOR_TYPE, List<Bubble>>();
			int sort_cnt = _cnt < mBubbles.Count ? _cnt : mBubbles.Count;
			for (int i = 0; i < sort_cnt; i++)
			{
				int temp_color_key = (int)mBubbles[i].COLOR;
				// MAGIC COLOR TO NORMAL COLOR
				temp_color_key %= 10;
				// MAGIC COLOR TO NORMAL COLOR END
				eCOLOR_TYPE new_color = (eCOLOR_TYPE)temp_color_key;

				if (!list_color.ContainsKey(new_color))
				{
					list_color.Add(new_color, new List<Bubble>());
				}
				
				list_color[new_color].Add(mBubbles[i]);
			}

			List<int> target_idx = new List<int>();
			List<Bubble> swap_list = new List<Bubble>();
			List<List<Vector3>> swap_pos = new List<List<Vector3>>();
			List<List<Bubble>> list_sort = new List<List<Bubble>>();
			List<eCOLOR_TYPE> list_key = new List<eCOLOR_TYPE>(list_color.Keys);
			for (int i = 0; i < list_key.Count; i++)
			{
				eCOLOR_TYPE key = list_key[i];
				int cnt = list_color[key].Count;
				if (list_sort.Count <= 0)
				{
					list_sort.Add(list_color[key]);
				}
				else
				{
					bool insert = false;
					// Inserts before the first smaller group, so a group of equal size goes after
					// the ones already placed.
					for (int j = 0; j < list_sort.Count; j++)
					{
						if (list_sort[j].Count < cnt)
						{
							insert = true;
							list_sort.Insert(j, list_color[key]);
							break;
						}
					}
					if (!insert)
					{
						list_sort.Add(list_color[key]);
					}
				}
			}
			
			int index = 0;
			List<int> swap_life = new List<int>();
			List<eCOLOR_TYPE> swap_type = new List<eCOLOR_TYPE>();
			List<eCOLOR_TYPE> swap_color = new List<eCOLOR_TYPE>();
			List<int> target_dir = new List<int>();
			List<float> target_move_len = new List<float>();
			List<float> target_spd = new List<float>();
			
			for (int k = 0; k < list_sort.Count; k++)
			{
				for (int i = 0; i < list_sort[k].Count; i++)
				{
					Bubble bubble = list_sort[k][i];
					if (bubble.IsLive)
					{
						swap_list.Add(bubble);
						swap_type.Add(bubble.TYPE);
						swap_color.Add(bubble.COLOR);
						swap_life.Add(bubble.LIFE);
						swap_pos.Add(new List<Vector3>());
						swap_pos[swap_pos.Count - 1].Add(bubble.POS);
						
						for (int j = index; j < mBubbles.Count; j++)
						{
							if (mBubbles[j].IsLive)
							{
								swap_pos[swap_pos.Count - 1].Add(mBubbles[j].POS);
								target_dir.Add(mBubbles[j].DIR);
								target_move_len.Add(mBubbles[j].MOVE_LEN);
								target_spd.Add(mBubbles[j].SPD);
								target_idx.Add(j);
								index = j + 1;
								break;
							}
						}
					}
				}
			}
			
			if (swap_list.Count > 0)
			{
				for (int i = 0; i < swap_list.Count; i++)
				{
					// Only marbles at z 0 or below play the enable animation.
					if (swap_list[i].Z <= 0)
					{
						swap_list[i].StartAnimMagicEnabled();
					}
				}

				yield return new WaitForSecondsRealtime (WAYPOINT_LENGTH);

				float t = 0f;
				float max_t = WAYPOINT_LENGTH;
				// Lerps every swapped marble to its new slot over 0.1 s of FRAME_DELTA_TIME steps.
				while (t < max_t)
				{
					yield return EndOfFrame;
					
					float per = t / max_t;
					
					for (int i = 0; i < swap_list.Count; i++)
					{
						swap_list[i].SetPos(Vector3.Lerp(swap_pos[i][0], swap_pos[i][1], per));
					}
					t += FRAME_DELTA_TIME;
				}
				yield return EndOfFrame;

				for (int i = 0; i < swap_list.Count; i++)
				{
					if (mBubbles.Count <= 0)
					{
						break;
					}
					if (swap_list[i] != null && mBubbles.Contains(swap_list[i]))
					{
						int idx = target_idx[i];
						if (idx < mBubbles.Count)
						{
							swap_list[i].SetPos(swap_pos[i][1]);
							swap_list[i].SELF.SetSiblingIndex(idx);
							int waypoint = 0;
							GetPosition(target_move_len[i], ref waypoint);
							swap_list[i].MOVE_LEN = target_move_len[i];
							swap_list[i].MoveStart(waypoint, target_dir[i], target_spd[i]);
							swap_list[i].StopAnimMagicEnabled(WAYPOINT_LENGTH);
						}
					}
				}

				for (int i = 0; i < target_idx.Count; i++)
				{
					if (mBubbles.Count <= 0)
					{
						break;
					}
					int idx = target_idx[i];
					if (idx < mBubbles.Count)
					{
						// Reading the child back makes list order follow the new sibling order.
						mBubbles[idx] = mLiveGroup.GetChild(idx).GetComponent<Bubble>();
					}
				}

				yield return EndOfFrame;
			}

			list_color = null;
			target_idx = null;
			swap_list = null;
			swap_pos = null;
			list_sort = null;
			list_key = null;
			swap_life = null;
			swap_type = null;
			swap_color = null;
			target_dir = null;
			target_move_len = null;
			target_spd = null;
			StartProcess(0f);
			Game.Instance.CANNON.IsLock = false;
		}
		private IEnumerator UpdateAnimPurpleMagic(List<Bubble> _matchList, int _cnt)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			
			yield return StartCoroutine(CheckRemoveStone(_matchList));
			yield return StartCoroutine(UpdateRemoveAnim(_matchList));
			yield return StartCoroutine(UpdateAnimPurpleMagic(_cnt));
		}
		/// <summary>
		/// Groups removable marbles with colour values below 1010 by base colour. If there are
		/// fewer colours than _cnt, every grouped marble goes. Otherwise _cnt distinct colour
		/// groups are picked at random and all their marbles go, with chained magic.
		/// </summary>
		private IEnumerator UpdateAnimPurpleMagic(int _cnt)
		{
			Game.Instance.CANNON.IsLock = true;
			StopProcess();
			StopBubbles();
			
			List<Bubble> list_remove = new List<Bubble>();
			Dictionary<eCOLOR_TYPE, List<Bubble>> list_color = new Dictionary<eCOLOR_TYPE, List<Bubble>>();
			
			for (int i = 0; i < mBubbles.Count; i++)
			{
				Bubble bubble = mBubbles[i];
				if ((int)(bubble.COLOR) >= 1010 || !bubble.IsEnableRemove())
				{
					continue;
				}
				
				int color_key = (int)bubble.COLOR;
				eCOLOR_TYPE new_color = (eCOLOR_TYPE)(color_key % 10);
				if (!list_color.ContainsKey(new_color))
				{
					list_color.Add(new_color, new List<Bubble>());
				}
				list_color[new_color].Add(bubble);
			}
			
			List<eCOLOR_TYPE> temp_keys = new List<eCOLOR_TYPE>(list_color.Keys);
			if (list_color.Count < _cnt)
			{
				for (int i = 0; i < temp_keys.Count; i++)
				{
					List<Bubble> temp  = list_color[temp_keys[i]];
					for (int j = 0; j < temp.Count; j++)
					{
						list_remove.Add(temp[j]);
					}
				}
			}
			else
			{
				List<int> temp_remove_key = new List<int>();
				while (temp_remove_key.Count < _cnt)
				{
					// Picks indices into temp_keys; Contains keeps them distinct.
					int rand = Math.GetRand(0, list_color.Count - 1);
					if (!temp_remove_key.Contains(rand))
					{
						temp_remove_key.Add(rand);
					}
				}
				for (int i = 0; i < temp_keys.Count; i++)
				{
					if (temp_remove_key.Contains(i))
					{
						List<Bubble> temp = list_color[temp_keys[i]];
						for (int j = 0; j < temp.Count; j++)
						{
							list_remove.Add(temp[j]);
						}
					}
				}
				temp_remove_key = null;
			}
			
			for (int i = 0; i < list_remove.Count; i++)
			{
				list_remove[i].StartAnimMagicEnabled();
			}
			
			yield return new WaitForSecondsRealtime (WAYPOINT_LENGTH);
			
			yield return StartCoroutine(CheckOtherMagicBubble(list_remove));
			list_remove = null;
			list_color = null;
			temp_keys = null;
		}

		/// <summary>
		/// Removes _list and then fires any magic in it as a chain reaction. The colour and
		/// along-track position of live magic marbles still in the chain are saved before removal.
		/// Each then plays at strength 1 in turn, and nested effects can call back here. Blue is
		/// started without waiting. The cannon is unlocked and the process restarted at the end.
		/// </summary>
		public IEnumerator CheckOtherMagicBubble(List<Bubble> _list, bool _checkEmpty = false)
		{
			Bubble bubble_temp = null;
			eCOLOR_TYPE bubble_color = eCOLOR_TYPE.NONE;
			List<Bubble> list_magic = new List<Bubble>();
			for (int i = 0; i < _list.Count; i++)
			{
				bubble_temp = _list[i];
				if (bubble_temp.IsLive && mBubbles.Contains(bubble_temp))
				{
					bubble_color = bubble_temp.COLOR;
					if (Bubble.IsMagicColor(bubble_color))
					{
						list_magic.Add(bubble_temp);
					}
				}
			}
			
			StartCoroutine(StartAnimMagicEnabled(list_magic, 1));
			List<float> list_magic_movelen = new List<float>();
			List<eCOLOR_TYPE> list_magic_color = new List<eCOLOR_TYPE>();
			for (int i = 0; i < list_magic.Count; i++)
			{
				list_magic_movelen.Add(list_magic[i].MOVE_LEN);
				list_magic_color.Add(list_magic[i].COLOR);
			}
			
			yield return StartCoroutine(UpdateRemoveAnim(_list));
			
			for (int i = 0; i < list_magic_color.Count; i++)
			{
				bubble_color = list_magic_color[i];
				int waypoint = 0;
				Vector3 magic_pos = GetPosition(list_magic_movelen[i], ref waypoint);
				yield return StartCoroutine(StartAnimMagicBubble(bubble_color, 1, magic_pos));
				
				float magic_value = MagicData.GetValue(Game.MODE, bubble_color, 1);
				if (bubble_color.Equals(eCOLOR_TYPE.RED_MAGIC))
				{
					yield return StartCoroutine(UpdateAnimRedMagic(list_magic_movelen[i], (int)magic_value));
				}
				else if (bubble_color.Equals(eCOLOR_TYPE.YELLOW_MAGIC))
				{
					yield return StartCoroutine(UpdateAnimYellowMagic(GetPosition(list_magic_movelen[i], ref waypoint), 1));
				}
				else if (bubble_color.Equals(eCOLOR_TYPE.BLUE_MAGIC))
				{
					if(mBlueMagicCoroutine != null)
					{
						StopCoroutine(mBlueMagicCoroutine);
					}
					mBlueMagicCoroutine = StartCoroutine(UpdateAnimBlueMagic(1, magic_value));
				}
				else if (bubble_color.Equals(eCOLOR_TYPE.GREEN_MAGIC))
				{
					yield return StartCoroutine(UpdateAnimGreenMagic((int)magic_value));
				}
				else if (bubble_color.Equals(eCOLOR_TYPE.PURPLE_MAGIC))
				{
					yield return StartCoroutine(UpdateAnimPurpleMagic((int)magic_value));
				}
			}
			list_magic = null;
			list_magic_movelen = null;
			list_magic_color = null;
			
			Game.Instance.CANNON.IsLock = false;
			StartProcess();
		}
		
		/// <summary>
		/// Hits each live marble once. Fairies are untouched, and a barrier with life explodes
		/// without being removed. A marble with LIFE above 0 loses one life and stays: an iron one
		/// breaking stops the groups on both sides, and stones play their break effect. A marble
		/// already at LIFE 0 is counted, exploded if visible and returned to the pool.
		/// </summary>
		private IEnumerator UpdateRemoveAnim(List<Bubble> _matchList)
		{
			if (_matchList != null && _matchList.Count > 0)
			{
				for (int i = 0; i < _matchList.Count; i++)
				{
					Bubble bubble = _matchList[i];
					if(bubble != null && bubble.IsLive)
					{
						if (bubble.TYPE.Equals(eCOLOR_TYPE.FAIRY) || bubble.TYPE.Equals(eCOLOR_TYPE.BARRIER))
						{
							if (bubble.TYPE.Equals(eCOLOR_TYPE.BARRIER) && bubble.LIFE > 0)
							{
								bubble.BarrierExplosion();
							}
						}
						else
						{
							if (bubble.LIFE > 0)
							{
								bubble.SetLife(bubble.LIFE - 1);
								if (bubble.LIFE <= 0)
								{
									if (!bubble.TYPE.Equals(eCOLOR_TYPE.STONE))
									{
										Game.Instance.AddRemoveMissionBubble(bubble.TYPE);
									}
									if(bubble.TYPE.Equals(eCOLOR_TYPE.IRON))
									{
										SndMgr.PlayEff(eSOUND_TYPE.FX_IRON_BREAK, false);
										Game.EFFMGR.PlayIronObj(bubble.SELF.position);
										int origin = mBubbles.IndexOf(bubble);
										StopForwardBubbles(origin);
										StopForwardBubblesBack(origin);
									}
								}
								if(bubble.TYPE.Equals(eCOLOR_TYPE.STONE))
								{
									Game.EFFMGR.PlayEffStoneExplosion(bubble.SELF.position);
									SndMgr.PlayEff(eSOUND_TYPE.FX_STONE_BREAK, false);
								}
							}
							else
							{
								if(bubble.TYPE.Equals(eCOLOR_TYPE.CHAMELEON))
								{
									Game.Instance.AddRemoveBubble(eCOLOR_TYPE.CHAMELEON);
								}
								else
								{
									if(bubble.TYPE.Equals(eCOLOR_TYPE.STONE))
									{
										SndMgr.PlayEff(eSOUND_TYPE.FX_STONE_BREAK, false);
										Game.EFFMGR.PlayEffStoneExplosion(bubble.SELF.position);
									}
									Game.Instance.AddRemoveBubble(bubble.COLOR);
								}

								// The index is read before RemoveBubble, so afterwards origin
								// points at the marble that was behind it. The group ahead stops
								// from origin - 1, and the group behind from origin.
								int origin = mBubbles.IndexOf(bubble);
								bubble.MoveStop();
								if (bubble.Z <= 0)
								{
									Game.EFFMGR.PlayEffExplosion(bubble.COLOR, bubble.SELF.position);
								}
								RemoveBubble(bubble);

								StopForwardBubbles(origin - 1);
								if(ForwardSpdScale >= 0f)
								{
									StopForwardBubblesBack(origin);
								}
							}
						}
					}
				}
				yield return new WaitForSecondsRealtime(WAYPOINT_LENGTH);
				
				Game.Instance.RefreshUI();
				
				if (!Game.TutorialType.Equals(eTUTORIAL_TYPE.BLACK)
				    && !Game.TutorialType.Equals(eTUTORIAL_TYPE.SERIALITY)
				    && !Game.TutorialType.Equals(eTUTORIAL_TYPE.SKILL_GAUGE))
				{
					if (Game.TutorialType.Equals(eTUTORIAL_TYPE.FAIRY))
					{
						Game.Instance.ShowTutorial(2, 0);
					}
					else
					{
						Game.Instance.ShowTutorial(2, WAYPOINT_LENGTH * 5f);
					}
				}
				else
				{
					// In the excluded tutorials, TimeScale goes back to 1 during the early steps.
					if(Game.TutorialStep < 2)
						TimeScale = 1f;
				}
			}
		}

		/// <summary>
		/// Removes a single marble from outside; a magic marble goes through the chain-reaction
		/// path.
		/// </summary>
		public void StartRemoveAnim(Bubble _bubble)
		{
			if (!mBubbles.Contains(_bubble))
			{
				return;
			}
			
			List<Bubble> list_temp = new List<Bubble>();
			list_temp.Add(_bubble);

			if (_bubble.IsMagicColor())
			{
				StartCoroutine(CheckOtherMagicBubble(list_temp));
			}
			else
			{
				StartCoroutine(StartRemoveAnim(list_temp));
			}
			list_temp = null;
		}
		
		/// <summary>
		/// The index of the marble ahead of the run is saved before removal. Once the run is gone,
		/// that marble and the one now at sidx + 1 sit on either side of the gap.
		/// </summary>
		private IEnumerator StartRemoveAnim(List<Bubble> _matchList)
		{
			int sidx = -1;
			if (_matchList.Count > 0)
			{
				sidx = mBubbles.IndexOf(_matchList[0]) - 1;
			}
			yield return StartCoroutine(UpdateRemoveAnim(_matchList));
			
			if (sidx >= 0)
			{
				if (!mBubbles.Contains(_matchList[0]))
				{
					CheckEmptySpace(sidx);
				}
			}
		}
		
		/// <summary>
		/// If the marbles on both sides of a gap share a base colour, the part ahead is pulled back
		/// at tier-0 speed to close it.
		/// </summary>
		private void CheckEmptySpace(int _forwardIdx)
		{
			int idx = mBubbles.Count - 1;
			if (_forwardIdx < 0 || _forwardIdx > idx)
			{
				return;
			}
			
			int nidx = _forwardIdx + 1;
			if (nidx < 0 || nidx > idx)
			{
				return;
			}

			if (IsSameColor(mBubbles[_forwardIdx].COLOR, mBubbles[nidx].COLOR))
			{
				MoveBackwardBubblesByBack(_forwardIdx, GetBackwardMoveSpd(0));
			}
		}
		/// <summary>
		/// After a shot that made no match: if a same-colour neighbour ahead or behind is more than
		/// SIZE away, the group ahead of the gap is pulled back. The neighbour ahead is checked
		/// first.
		/// </summary>
		private void CheckEmptySpaceCenter(int _idx)
		{
			int last_idx = mBubbles.Count - 1;

			int prevIdx = _idx - 1;
			int nextIdx = _idx + 1;
			
			if (prevIdx >= 0 && prevIdx <= last_idx)
			{
				float dis = DistanceBubble(mBubbles[prevIdx], mBubbles[_idx]);
				if (IsSameColor(mBubbles[prevIdx].COLOR, mBubbles[_idx].COLOR) && IsBigger(dis, Bubble.SIZE))
				{
					MoveBackwardBubblesByBack(prevIdx, GetBackwardMoveSpd(0));
					return;
				}
			}

			if (nextIdx >= 0 && nextIdx <= last_idx)
			{
				float dis = DistanceBubble(mBubbles[_idx], mBubbles[nextIdx]);
				if (IsSameColor(mBubbles[_idx].COLOR, mBubbles[nextIdx].COLOR) && IsBigger(dis, Bubble.SIZE))
				{
					MoveBackwardBubblesByBack(_idx, GetBackwardMoveSpd(0));
					return;
				}
			}
		}

		/// <summary>
		/// Blue marbles are scored and removed without their effect. For the other colours, the
		/// first live marble of that colour fires its effect, and the scan then restarts from the
		/// head, since the effect changes the list.
		/// </summary>
		private IEnumerator StageClearRemoveMagicBubbles(eCOLOR_TYPE _color)
		{
			if (_color.Equals(eCOLOR_TYPE.BLUE_MAGIC))
			{
				List<Bubble> magic_bubbles = new List<Bubble>();
				for (int i = 0; i < mBubbles.Count; i++)
				{
					if (mBubbles[i].IsLive)
					{
						if (mBubbles[i].COLOR.Equals(_color))
						{
							magic_bubbles.Add(mBubbles[i]);
						}
					}
				}

				for (int i = 0; i < magic_bubbles.Count; i++)
				{
					Game.EFFMGR.PlayAnimUpHideNum(Game.BALANCE_DATA.TIME_MAGIC_MARBLE_SCORE, magic_bubbles[i].SELF.position, magic_bubbles[i].SELF.position + Vector3.up, 40f);
				}
				
				yield return StartCoroutine(UpdateRemoveAnim(magic_bubbles));
				Game.Instance.AddScore(Game.BALANCE_DATA.TIME_MAGIC_MARBLE_SCORE * magic_bubbles.Count);
				Game.Instance.RefreshUI();
				
				magic_bubbles = null;
			}
			else
			{
				int index = 0;
				while (true)
				{
					if (mBubbles.Count <= 0 || index >= mBubbles.Count)
					{
						break;
					}

					Bubble bubble_temp = mBubbles[index++];
					if (bubble_temp.IsLive)
					{
						if (bubble_temp.COLOR.Equals(_color))
						{
							index = 0;

							List<Bubble> temp = new List<Bubble>();
							temp.Add(bubble_temp);
							yield return StartCoroutine(CheckOtherMagicBubble(temp));
						}
					}
				}
			}
		}
		/// <summary>
		/// Fires the remaining magic in a fixed order: blue, green, purple, yellow, red. It then
		/// repeatedly packs the chain back against the start and removes runs of 3 or more until
		/// none remain. Finally it awards SETTLING_BONUS for each visible free slot up to the track
		/// end. IsStartStageClear is held the whole time so no fairy is released.
		/// </summary>
		public IEnumerator StageClear()
		{
			IsStartStageClear = true;

			StopBubbles();
			TimeScale = 1f;
			
			yield return StartCoroutine(StageClearRemoveMagicBubbles(eCOLOR_TYPE.BLUE_MAGIC));
			yield return StartCoroutine(StageClearRemoveMagicBubbles(eCOLOR_TYPE.GREEN_MAGIC));
			yield return StartCoroutine(StageClearRemoveMagicBubbles(eCOLOR_TYPE.PURPLE_MAGIC));
			yield return StartCoroutine(StageClearRemoveMagicBubbles(eCOLOR_TYPE.YELLOW_MAGIC));
			yield return StartCoroutine(StageClearRemoveMagicBubbles(eCOLOR_TYPE.RED_MAGIC));

			// CheckOtherMagicBubble restarts the process, so it is stopped again before packing.
			StopProcess();
			yield return new WaitForSecondsRealtime (WAYPOINT_LENGTH);

			Bubble bubble_temp = null;
			int bubble_cnt = 0;
			float bubble_size = Bubble.SIZE;
			
			while (mBubbles.Count > 0)
			{
				bubble_cnt = 0;
				float target_len = 0f;
				int eidx = mBubbles.Count - 1;
				float back_spd = GetBackwardMoveSpd(3);
				// Marble i from the tail is sent back to target length 0, SIZE, 2 SIZE and so on.
				// The packing ends when every marble reports false from MoveBack. eidx is read
				// once before the loop.
				while (bubble_cnt < mBubbles.Count)
				{
					yield return EndOfFrame;
					bubble_cnt = 0;
					target_len = 0f;
					for (int i = eidx; i >= 0; i--)
					{
						bubble_temp = mBubbles[i];
						
						if (!bubble_temp.MoveBack(back_spd * FRAME_DELTA_TIME, target_len))
						{
							bubble_cnt++;
						}
						target_len += bubble_size;
					}
				}
				yield return new WaitForSecondsRealtime (WAYPOINT_LENGTH);
				
				List<Bubble> list_remove = new List<Bubble>();
				int index = 0;
				// Jumps past each run found, so no marble is added twice.
				while (index < mBubbles.Count)
				{
					List<int> matchs = GetMatchList(index);
					if (matchs.Count >= 3)
					{
						for (int i = 0; i < matchs.Count; i++)
						{
							list_remove.Add(mBubbles[matchs[i]]);
						}
						index = matchs[matchs.Count - 1] +1;
					}
					else
					{
						index++;
					}
				}
				
				if (list_remove.Count > 0)
				{
					SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_MATCH, false);
					yield return StartCoroutine(StartRemoveAnim(list_remove));
					list_remove = null;
				}
				else
				{
					list_remove = null;	
					break;
				}
			}
			
			yield return new WaitForSecondsRealtime (WAYPOINT_LENGTH);
			SndMgr.PlayEff(eSOUND_TYPE.FX_SETTLEMENT, true);
			SndMgr.PlayEff(eSOUND_TYPE.FX_STEAMGEAR, false);
			
			List<Vector2> list_pos = new List<Vector2>();
			bubble_cnt = 0;
			int waypoint = 0;
			float total_len = MAX_WAYPOINT_LENGTH;
			float move_len = bubble_size;
			if (mBubbles.Count > 0)
			{
				move_len += mBubbles[0].MOVE_LEN;
			}
			Vector3 way_pos = Vector3.zero;
			int bonus = Game.BALANCE_DATA.SETTLING_BONUS;
			// Slots start one SIZE past the head. For example, track length 50 with the head at 20
			// and SIZE 1 gives slots 21 to 49, which is 29 bonuses if all are visible.
			while (move_len < total_len)
			{
				way_pos = GetPosition(move_len, ref waypoint);
				if (way_pos.z <= 0)
				{
					list_pos.Add(way_pos);
				}
				move_len += bubble_size;
			}

			List<AnimUnity> list_anim = new List<AnimUnity>();
			int max_cnt = list_pos.Count;
			for (int i = 0; i < max_cnt; i++)
			{
				way_pos = list_pos[i];
				list_anim.Add(Game.EFFMGR.PlayEffReady(way_pos, 0.5f));
				Game.EFFMGR.PlayEffResult(way_pos);
				yield return EndOfFrame;
			}
			yield return new WaitForSecondsRealtime (WAYPOINT_LENGTH);

			for (int i = max_cnt - 1; i >= 0; i--)
			{
				way_pos = list_pos[i];
				list_anim[i].Stop();
				Game.EFFMGR.PlayAnimUpHideNum(bonus, way_pos, way_pos + Vector3.up, 30f);
				Game.Instance.AddScore(bonus);
				Game.Instance.RefreshUI();
				yield return EndOfFrame;
			}

			list_pos = null;
			list_anim = null;
			IsStartStageClear = false;
			yield return EndOfFrame;
		}
		#endregion

		#region GET SET
		/// <summary>
		/// No bounds check; index 0 is the head.
		/// </summary>
		public Bubble GetLiveBubble(int _idx)
		{
			return mBubbles[_idx];
		}
		public bool IsBackBubble()
		{
			for (int i = 0; i < mBubbles.Count; i++)
			{
				Bubble bb = mBubbles[i];
				if (bb.IsLive && bb.DIR < 0)
				{
					return true;
				}
			}
			return false;
		}
		/// <summary>
		/// True when the head is a fairy.
		/// </summary>
		public bool IsFairyMove()
		{
			int cnt = 0;
			for (int i = 0, iCnt = mBubbles.Count; i < iCnt; i++)
			{
				if (!mBubbles[i].TYPE.Equals(eCOLOR_TYPE.FAIRY))
				{
					break;
				}
				cnt++;
			}

			return cnt > 0;
		}
		/// <summary>
		/// Builds a rectangle 2 * _radius wide, from _radius below _pos to _length + _radius above
		/// it, and appends every live marble whose square overlaps it per Math.IsCollision. A cheap
		/// edge test skips marbles that are clearly outside first. _list is appended to, not
		/// cleared.
		/// </summary>
		public void GetCollisionList(Vector3 _pos, float _radius, float _length, ref List<Bubble> _list)
		{
			Vector3 top = _pos + Vector3.up * (_length + _radius);
			Vector3 bottom = _pos + Vector3.down * _radius;
			float size = _radius * 2;
			float bubble_size = Bubble.SIZE;
			float half_size = bubble_size * 0.5f;
			
			float left = _pos.x - _radius;
			float right = _pos.x + _radius;
			float height = top.y - bottom.y;
			
			for (int i = 0; i < mBubbles.Count; i++)
			{
				Bubble bb = mBubbles[i];
				if (bb == null || !bb.IsLive)
				{
					continue;
				}
				
				Vector3 bb_pos = bb.SELF.position;
				float bb_left = bb_pos.x - half_size;
				float bb_right = bb_pos.x + half_size;
				float bb_bottom = bb_pos.y - half_size;
				
				if(bb_right < left || bb_left > right || bb_bottom > top.y)
				{
					continue;
				}

				if(Math.IsCollision(left, bottom.y, size, height, bb_left, bb_bottom, bubble_size, bubble_size))
				{
					_list.Add(bb);
				}
			}
		}
		

		/// <summary>
		/// Waits until no marble moves backward and no insertion or match is pending, then
		/// recolours every live marble in turn mode. Early steps of the chameleon tutorial skip it.
		/// </summary>
		private IEnumerator ChangeChameleonColor()
		{
			if (Game.TutorialType == eTUTORIAL_TYPE.CHAMELEON && Game.TutorialStep <= 1)
			{
				yield break;
			}
			while(IsBackBubble() || mIsWaitForGameOver)
			{
				yield return EndOfFrame;
			}
			if (Game.MODE == eMODE.TURN)
			{
				for (int i = 0; i < mBubbles.Count; i++)
				{
					if(mBubbles[i].IsLive)
					{
						mBubbles[i].ChangeChameleonColor(true);
					}
				}
			}
		}
		
		/// <summary>
		/// True when nothing is rolling back, no fairy leads the chain, and no insertion or match
		/// removal is pending.
		/// </summary>
		public bool IsProcessFinish()
		{
			return !IsBackBubble() && !IsFairyMove()
				&& !mIsWaitForGameOver;
		}
		#endregion
	}
}
