/*
 * A pooled ball that travels along a path owned by a BubbleMgr and shows its kind through mesh
 * UVs, overlay sprites and magic effects. SetSize must run first, because it fixes the static
 * size, the collider size and the roll rate shared by every ball. A ball is then built with Make,
 * given a type and color through SetColor, and advanced each step by Move or MoveBack. Those
 * methods change MOVE_LEN, turn it into a world position through the manager, and roll the sphere
 * mesh. SetColor and SetLife pick the overlays and start or stop per-kind coroutines for chameleon
 * color cycling and fairy gear spinning.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using LitJson;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
	//┏ Bubble : public
	public class Bubble : OBJ
	{
		/// <summary>
		/// Base sphere size that the prefab is built for; OBJ_SCALE is SIZE divided by this value,
		/// so a SIZE of 0.64 gives a scale of 1 and a SIZE of 0.48 gives 0.75.
		/// </summary>
		public		const			float			SPHERE_SIZE			= 0.64f;

		/// <summary>
		/// Kind of ball (plain, magic, stone, barrier, iron, chameleon, fairy and so on), while
		/// COLOR holds the color it shows or matches as.
		/// </summary>
		public						eCOLOR_TYPE		TYPE;

		[SerializeField]	private	Transform		mGroup;
		[SerializeField]	private	Transform		mSphere;						// 구체
		[SerializeField]	private	GameObject		mBallLight;						// 버블 빛
		[SerializeField]	private	GameObject		mMagicIcon;						// 조건 충족 마법 아이콘
		[SerializeField]	private	SpriteRenderer	mImgMagicIcon;					// 조건 충족 마법 아이콘 이미지

		[SerializeField]	private	Animator		mAnimatorMagicBg;				// 조건 충족 마법 배경 애니메이션
		[SerializeField]	private	SpriteRenderer	mImgMagicBg;					// 조건 충족 마법 배경 이미지

		[SerializeField]	private	Animator		mAnimatorMagicEnable;			// 조건 충족되었을 때 마법 사용가능 표시 애니메이션
		[SerializeField]	private	SpriteRenderer	mImgMagicEnable;				// 조건 충족되었을 때 마법 사용가능 표시 이미지

		[SerializeField]	private	GameObject		mImgBarrier;
		[SerializeField]	private	tk2dSprite		mImgType;

		/// <summary>
		/// Waypoint index that the manager reports for the current MOVE_LEN; SetNextPosition
		/// refreshes it on every step.
		/// </summary>
		public						int				WayPointID;						// 현재 진행중 WayPoint ID
		/// <summary>
		/// Distance travelled along the manager's path; every position is derived from it through
		/// MGR.GetPosition, so it is the real position state.
		/// </summary>
		public						float			MOVE_LEN;						// 움직인 거리

		private						Coroutine		mChameleonCoroutine;
		private						Coroutine		mImgTypeCoroutine;
		private						AnimParticle	mBarrierExplosion;
		private						Mesh			mMesh;
		private						Transform		mImgTypeTran;
		private						GameObject		mMagicBg;
		private						GameObject		mMagicEnable;

		/// <summary>
		/// One static hit buffer shared by all balls, so IsOverlap sees at most 10 colliders per
		/// query.
		/// </summary>
		private	static				Collider2D[]	mHitColliderObjs	= null;

		public	static		float	SIZE				{get; private set;}				// 크기
		public	static		float	COLLIDER_SIZE		{get; private set;}				// 충돌범위
		public	static		float	OBJ_SCALE			{get { return (SIZE / SPHERE_SIZE); } }		// 그룹 크기
		private	static		float	ANGLE_PER_PIXEL		{get; set;}						// 픽셀당 회전값

		public				eCOLOR_TYPE				COLOR				{get; private set;}				// 색깔
		public				bool					IsLive				{get; set;}						// 살았는가?
		public				int						LIFE				{get; private set;}				// 체력
		public				int						DIR					{get; private set;}				// 현재 방향
		public				float					SPD					{get; private set;}				// 속도
		public				BubbleMgr				MGR					{get; private set;}				// 버블 매니저
		public				Quaternion				ROTATION			{get { return mSphere.localRotation; } }
		/// <summary>
		/// Degrees the type sprite turns each frame in RotateImgType; Clear sets it to 1 and
		/// EnableFairy raises it to 10.
		/// </summary>
		private				float					ImgTypeRotateAngle	{get; set;}

		protected override void	OnInit()
		{
			// Allocates the shared hit buffer only for the first ball, then scales the group by
			// OBJ_SCALE. SetSize has to have run before this, or SIZE is 0 and the group scales to
			// zero.
			base.OnInit();

			if (mHitColliderObjs == null) {
				mHitColliderObjs	= new	Collider2D[10];
			}

			// ---------------------------------------------------------------------------
			// 크기에 맞게 조정
			// ---------------------------------------------------------------------------
			mGroup.localScale		= OBJ_SCALE * Vector3.one;

			// MeshFilter.mesh gives this renderer its own mesh instance, so UV writes in SetMeshUV
			// change only this ball.
			mMesh					= mSphere.GetComponent<MeshFilter>().mesh;
			mImgTypeTran			= mImgType.transform;
			mMagicBg				= mAnimatorMagicBg.gameObject;
			mMagicEnable			= mAnimatorMagicEnable.gameObject;
			// Clear uses the cached magic objects, so it has to come after they are looked up.
			Clear();
		}

		protected override void OnFree()
		{
			base.OnFree();
			MGR						= null;
			// The shared buffer is kept: other marbles still use it.
			mChameleonCoroutine		= null;
			mImgTypeCoroutine		= null;
			mBarrierExplosion		= null;
			mMesh					= null;
			mImgTypeTran			= null;
			mMagicBg				= null;
			mMagicEnable			= null;
		}

		public void	Clear()
		{
			// Returns the ball to a neutral, dead and stopped state with its default rotation and
			// overlays hidden. Running coroutines and any borrowed barrier effect are released so
			// a pooled ball starts fresh.
			COLOR				= eCOLOR_TYPE.NONE;

			IsLive				= false;
			LIFE				= 0;
			DIR					= 0;
			SPD					= 0;
			WayPointID			= 0;
			MOVE_LEN			= 0;
			ImgTypeRotateAngle	= 1;

			InitRotation();

			// Turn off
			mBallLight.SetActive(true);
			mMagicIcon.SetActive(false);
			mMagicBg.SetActive(false);
			mMagicEnable.SetActive(false);

			if (mChameleonCoroutine != null)	StopCoroutine(mChameleonCoroutine);
			mChameleonCoroutine					= null;

			if (mImgTypeCoroutine != null)		StopCoroutine(mImgTypeCoroutine);
			mImgTypeCoroutine					= null;
			StopBarrierExplosion();
		}

		// ================================================================================
		// Ball Color, Life
		// ================================================================================
	//┏ public [static]
		public	static	void	SetSize(float _size, float _colliderSize)
		{
			// Computes the roll rate from the ball's circumference. For example, a size of 0.64
			// gives a length of about 2.011, so ANGLE_PER_PIXEL is 4.8 / 2.011, about 2.39 degrees
			// per 0.01 units moved.
			SIZE				= _size;
			COLLIDER_SIZE		= _colliderSize;
			float	length		= (_size * Mathf.PI);
			ANGLE_PER_PIXEL		= 240f / 50f / length;
		}

		public	static	void	GetMeshUV(eCOLOR_TYPE _etype, eCOLOR_TYPE _ecolor, int _life, ref int _xindex, ref int _yindex)
		{
			// Returns atlas cell indices for a type and color. Types with no case keep the default
			// cell (0, 1).
			int	x	= 0;
			int	y	= 1;
			switch (_etype)
			{
				case eCOLOR_TYPE.RED:			case eCOLOR_TYPE.RED_MAGIC:			x		= 0;	y		= 6;		break;
				case eCOLOR_TYPE.YELLOW:		case eCOLOR_TYPE.YELLOW_MAGIC:		x		= 0;	y		= 2;		break;
				case eCOLOR_TYPE.BLUE:			case eCOLOR_TYPE.BLUE_MAGIC:		x		= 0;	y		= 3;		break;
				case eCOLOR_TYPE.GREEN:			case eCOLOR_TYPE.GREEN_MAGIC:		x		= 2;	y		= 1;		break;
				case eCOLOR_TYPE.PURPLE:		case eCOLOR_TYPE.PURPLE_MAGIC:		x		= 0;	y		= 5;		break;

				case eCOLOR_TYPE.BLACK:															x		= 1;	y		= 0;		break;
				case eCOLOR_TYPE.CHAMELEON:			// 카멜레온
					// A chameleon picks its cell from its current color; any other color leaves
					// the default (0, 1).
					if (_ecolor.Equals(eCOLOR_TYPE.RED))			{	x	= 2;	y	= 2;	break;	}
					if (_ecolor.Equals(eCOLOR_TYPE.YELLOW))			{	x	= 1;	y	= 3;	break;	}
					if (_ecolor.Equals(eCOLOR_TYPE.BLUE))			{	x	= 0;	y	= 4;	break;	}
					if (_ecolor.Equals(eCOLOR_TYPE.GREEN))			{	x	= 1;	y	= 2;	break;	}
					if (_ecolor.Equals(eCOLOR_TYPE.PURPLE))			{	x	= 2;	y	= 3;	break;	}
					break;
				case eCOLOR_TYPE.BARRIER:		case eCOLOR_TYPE.IRON:
					// Barrier and iron balls use the same cells as the plain ball of their color.
					if (_ecolor.Equals(eCOLOR_TYPE.RED))			{	x	= 0;	y	= 6;	break;	}
					if (_ecolor.Equals(eCOLOR_TYPE.YELLOW))			{	x	= 0;	y	= 2;	break;	}
					if (_ecolor.Equals(eCOLOR_TYPE.BLUE))			{	x	= 0;	y	= 3;	break;	}
					if (_ecolor.Equals(eCOLOR_TYPE.GREEN))			{	x	= 2;	y	= 1;	break;	}
					if (_ecolor.Equals(eCOLOR_TYPE.PURPLE))			{	x	= 0;	y	= 5;	break;	}
					break;
				case eCOLOR_TYPE.STONE:
					// A stone's cell follows its life: 0 or less gives (2, 0), 1 gives (0, 0), and
					// 2 or more gives (1, 1).
					if (_life <= 0)					{	x		= 2;		y		= 0;	}
					else if (_life <= 1)			{	x		= 0;		y		= 0;	}
					else							{	x		= 1;		y		= 1;	}
					break;
			};
			_xindex		= x;
			_yindex		= y;
		}

		public		void	SetMeshUV(eCOLOR_TYPE _etype, eCOLOR_TYPE _ecolor, int _life)
		{
			// Writes the mesh UVs from lookup tables. Chameleons are keyed by color, stones by
			// life (SetLife keeps this within 0 to 2), and every other type by color alone, so
			// barrier and iron take their color's UVs.
			if (_etype == eCOLOR_TYPE.CHAMELEON)			mMesh.uv	= Game.BUBBLE_CHAMELEON_UVS[_ecolor];
			else if (_etype == eCOLOR_TYPE.STONE)			mMesh.uv	= Game.BUBBLE_STONE_UVS[_life];
			else											mMesh.uv	= Game.BUBBLE_UVS[_ecolor];
		}

		/// <summary>
		/// 색깔, 라이프로 공 설정(라이프 : 돌)
		/// </summary>
		public		void	SetColor(eCOLOR_TYPE _type, eCOLOR_TYPE _color)
		{
			// Default life is 1 for a colored ball and 2 for a stone; the three-argument overload
			// may still force it to 0.
			LIFE				= 1;			// 색깔은 라이프가 1
			if (_type.Equals(eCOLOR_TYPE.STONE))	LIFE	= 2;			// 돌은 라이프가 2
			SetColor(_type, _color, LIFE);
		}

		/// <summary>
		/// 색깔, 라이프로 공 설정
		/// </summary>
		public		void	SetColor(eCOLOR_TYPE _type, eCOLOR_TYPE _color, int _life)
		{
			// Sets type, color and life, then rebuilds all visuals. Types ordered at or before
			// BLACK in the enum, and chameleons, always end with LIFE 0.
			LIFE				= _life;

			// 라이프값 보정
			if (_type <= eCOLOR_TYPE.BLACK || _type.Equals(eCOLOR_TYPE.CHAMELEON))		LIFE	= 0;

			TYPE				= _type;
			COLOR				= _color;

			// ---------------------------------------------------------------------------
			// 구 스케일 초기화
			mSphere.localScale		= SPHERE_SIZE * Vector3.one;

			// UV 셋팅
			SetMeshUV(_type, _color, _life);

			// Only types before BLACK, and chameleons, get a magic icon sprite keyed by their
			// color.
			if (_type < eCOLOR_TYPE.BLACK || _type.Equals(eCOLOR_TYPE.CHAMELEON))	mImgMagicIcon.sprite	= Game.BUBBLE_MAGIC_ICONS[_color];

			// Both magic effects are tinted with the ball's color.
			mImgMagicBg.color		= Game.GetBubbleColor(_color);
			mImgMagicEnable.color	= Game.GetBubbleColor(_color);

			// 마법색
			mMagicIcon.SetActive(false);
			mMagicBg.SetActive(false);
			mMagicEnable.SetActive(false);

			// Stones have no light glow; every other type turns it back on.
			if (_type.Equals(eCOLOR_TYPE.STONE))		mBallLight.SetActive(false);
			else									mBallLight.SetActive(true);

			// SetLife chooses the overlay and any coroutine for the new type.
			SetLife();
		}

		private		void	SetLife()
		{
			// Stops both per-kind coroutines and resets the overlays to defaults before the branch
			// below turns on what the type needs.
			if (mChameleonCoroutine != null)	StopCoroutine(mChameleonCoroutine);
			mChameleonCoroutine					= null;
			if (mImgTypeCoroutine != null)		StopCoroutine(mImgTypeCoroutine);
			mImgTypeCoroutine					= null;

			mImgBarrier.SetActive(false);
			mImgType.gameObject.SetActive(false);
			mImgType.transform.localScale		= Vector3.one;
			mImgType.transform.localRotation	= Quaternion.identity;
			mSphere.gameObject.SetActive(true);

			// ---------------------------------------------------------------------------
			// 특수공
			// ---------------------------------------------------------------------------
			if (TYPE.Equals(eCOLOR_TYPE.FAIRY))				// 요정
			{
				// 체력 남아있으면
				if (LIFE > 0)
				{
					// A living fairy ball hides its sphere and shows the gear sprite at 0.8 scale.
					// The gear spins only while the ball is active.
					mImgBarrier.SetActive(true);
					mImgType.gameObject.SetActive(true);
					mImgType.SetSprite("target_goldengear00");
					mImgType.transform.localScale		= Vector3.one * 0.8f;
					mSphere.gameObject.SetActive(false);

					if (IsActive)					mImgTypeCoroutine				= StartCoroutine(RotateImgType());
				}
			}
			else if (TYPE.Equals(eCOLOR_TYPE.CHAMELEON))	// 카멜레온
			{
				// 공 활성화 상태면
				if (IsActive)
				{
					// 게임 중이면
					if (Game.MODE == (int)eGAME_MODE.NORMAL)
					{
						// In NORMAL mode a chameleon cycles colors over time; in other modes it
						// gets only a one-off color setup with no random change.
						mChameleonCoroutine			= StartCoroutine(ProcessChangeChameleonColor());
					}
					// 이외에는
					else
					{
						ChangeChameleonColor(false);
					}
				}
			}
			else if (TYPE.Equals(eCOLOR_TYPE.BARRIER))		// 방어막
			{
				// 체력 남아있으면
				if (LIFE > 0)
				{
					mImgBarrier.SetActive(true);
					// A living barrier ball shrinks its sphere inside the barrier sprite: 0.8 * 32
					// / 50 = 0.512.
					float	s			= 0.8f * 32.0f / 50.0f;
					mSphere.localScale	= s * Vector3.one;
				}
			}
			else if (TYPE.Equals(eCOLOR_TYPE.IRON))			// 철
			{
				if (LIFE > 0)
				{
					mImgType.gameObject.SetActive(true);
					mImgType.SetSprite("target_steel00");
					// A living iron ball shows the steel sprite turned 45 degrees over the sphere.
					mImgType.transform.localRotation	= Quaternion.Euler(new Vector3(0, 0, 45));
				}
			}
			else if (TYPE.Equals(eCOLOR_TYPE.STONE))		// 돌
			{
				// Clamps stone life to the range 0 to 2 before it is used as the UV table index.
				if (LIFE <= 0)				LIFE		= 0;

				// 라이프 범위체크
				else if (LIFE >= 2)			LIFE		= 2;

				// UV 셋팅
				SetMeshUV(TYPE, COLOR, LIFE);
			}
		}

		/// <summary>
		/// 체력 설정
		/// 카멜레온 변경 로직때문에 일단 만들어놓음.
		/// </summary>
		public		void	SetLife(int _a)
		{
			// Life 0 or less rebuilds the ball through SetColor with life 0. A barrier is rebuilt
			// as a plain ball of its own color, so it loses its barrier type. Positive life only
			// refreshes the overlays.
			LIFE				= _a;

			if (LIFE <= 0)		// 체력이 없으면
			{
				if (TYPE.Equals(eCOLOR_TYPE.BARRIER))				SetColor(COLOR, COLOR, 0);
				else												SetColor(TYPE, COLOR, 0);
			}
			else
			{
				SetLife();
			}
		}
		// ================================================================================


		// ================================================================================
		// Special Bubble Features
		// ================================================================================
	//┏ public
		/* fairy : 요정 황금톱니바퀴 구슬 */
		/// <summary>
		/// 요정 황금톱니바퀴 구슬 사용 가능
		/// </summary>
		public		void	EnableFairy()
		{
			// Works only once for a living ball, because it marks the ball dead first.
			if (!IsLive)		return;

			IsLive				= false;
			// Speeds the gear spin up tenfold, to 10 degrees per frame, and shows it at full scale
			// without the barrier or sphere.
			ImgTypeRotateAngle	= 10;

			mImgBarrier.SetActive(false);
			mImgType.gameObject.SetActive(true);
			mImgType.transform.localScale	= Vector3.one;
			mSphere.gameObject.SetActive(false);

			SndMgr.PlayEff(eSOUND_TYPE.FX_GOLDEN_GEAR, false);
		}

		private		IEnumerator	RotateImgType()
		{
			// Loops until SetLife or Clear stops it, turning the type sprite once per frame.
			while (true)
			{
				yield return StartCoroutine(WaitForEndOfFrame());

				mImgTypeTran.Rotate(Vector3.back, ImgTypeRotateAngle);
			}
		}

		/* chameleon : 카멜레온 구슬 */
		/// <summary>
		/// 카멜레온 구슬 색깔 멈추기
		/// </summary>
		/// <param name="_color">멈출 색깔</param>
		public		void	StopChangeColor(eCOLOR_TYPE _color)
		{
			// Does nothing for non-chameleon balls and outside NORMAL mode.
			if (!TYPE.Equals(eCOLOR_TYPE.CHAMELEON))		return;

			if (Game.MODE == (int)eGAME_MODE.NORMAL)
			{
				// ---------------------------------------------------------------------------
				// 특수공치고는 이상하다. 다른 특수공은 대부분 로직이 여기서 처리하는데
				// 이거는 멈추라고 해서 멈추는 형식이라... 카멜레온구슬이 발사후에도 돌아가고 있음.
				// 그래서 일단 강제로 색을 발사한 색으로 체인지를 함.
				// 그리고 멈추도록 코루틴 설정.
				// ---------------------------------------------------------------------------
				SetColor(TYPE, _color);
				// SetColor reaches SetLife, which restarts the color-cycle coroutine when the ball
				// is active. The stop therefore has to come after it to freeze the ball on the
				// given color.
				if (mChameleonCoroutine != null)	StopCoroutine(mChameleonCoroutine);
				mChameleonCoroutine					= null;
			}
		}

		/// <summary>
		/// 카멜레온 색깔 프로세스
		/// </summary>
		private		IEnumerator	ProcessChangeChameleonColor()
		{
			// 특수공이 아니면 스탑
			if (!TYPE.Equals(eCOLOR_TYPE.CHAMELEON))
			{
				// Ends the coroutine at once for any ball that is not a chameleon.
				yield break;
			}

			// # Set
			mMagicBg.SetActive(true);
			// Shows the magic background in animator state 1 for as long as the cycle runs.
			mAnimatorMagicBg.SetInteger("State", 1);

			while (true)
			{
				// Waits the balance-data interval, then draws random colors until one differs from
				// the current one. It then updates the UVs and the background tint.
				yield return StartCoroutine(WaitForSeconds(Game.BALANCE_DATA.RANDOM_MARBLE_TIME));

				// 자기 색깔 아니면 듀프를 하기위해서 DO-WHILE 구문
				eCOLOR_TYPE	e	= eCOLOR_TYPE.NONE;
				do
				{
					e			= Game.GetRandomColor();
				} while(COLOR.Equals(e));
				COLOR			= e;

				// ---------------------------------------------------------------------------
				// 색깔 : UV, 도장색, 마법색
				SetMeshUV(TYPE, COLOR, LIFE);
				mImgMagicBg.color		= Game.GetBubbleColor(COLOR);
			}
		}

		/// <summary>
		/// 카멜레온 색깔 변경
		/// </summary>
		/// <param name="_change">초기화 여부</param>
		public		void	ChangeChameleonColor(bool _change)
		{
			// 특수공이 아니면 스탑
			if (!TYPE.Equals(eCOLOR_TYPE.CHAMELEON))		return;

			// Always shows the magic background. With _change false it only reapplies the UVs and
			// tint for the current color.
			mMagicBg.SetActive(true);
			mAnimatorMagicBg.SetInteger("State", 1);

			// 자기 색깔 아니면 듀프를 하기위해서 WHILE 구문
			while (_change)
			{
				// Keeps drawing random colors until one differs from the current color, then
				// stores it and leaves the loop.
				eCOLOR_TYPE	e	= Game.GetRandomColor();
				if (!COLOR.Equals(e))
				{
					COLOR		= e;
					break;
				}
			}

			SetMeshUV(TYPE, COLOR, LIFE);
			mImgMagicBg.color	= Game.GetBubbleColor(COLOR);
		}

		/// <summary>
		/// 마법 이미지 작동(마법 연출 구슬이 움직일때)
		/// </summary>
		public		void	StartAnimMagicIcon()
		{
			// 마법공 아니면
			if (!IsMagicColor())				return;

			// Only magic balls, judged by type or by color, show the icon and the ready-effect
			// background.
			mMagicIcon.SetActive(true);
			mMagicBg.SetActive(true);
			mAnimatorMagicBg.Play("ef_itemready01");
			mAnimatorMagicBg.SetInteger("State", 1);
		}

		/// <summary>
		/// 마법 사용가능 이미지 작동
		/// </summary>
		public		void	StartAnimMagicEnabled()
		{
			// Cancels any delayed hide first, so an earlier StopAnimMagicEnabled can't hide the
			// effect just restarted here. The effect is replayed from its start.
			CancelInvoke("WaitForStopAnimMagicEnabled");
			mMagicEnable.SetActive(true);
			mAnimatorMagicEnable.Play("ef_itemready00", -1, 0);
			mAnimatorMagicEnable.SetInteger("State", 0);
		}

		/// <summary>
		/// 마법 사용가능 이미지 중지
		/// </summary>
		/// <param name="_delay">계산되는 시간</param>
		public		void	StopAnimMagicEnabled(float _delay)
		{
			// Cancels any pending delayed hide so repeated calls don't stack. A positive delay
			// hides the effect later by name; zero or less hides it at once.
			CancelInvoke("WaitForStopAnimMagicEnabled");
			if (_delay > 0)
			{
				Invoke("WaitForStopAnimMagicEnabled", _delay);
			}
			else
			{
				mMagicEnable.SetActive(false);
			}
		}
		private		void	WaitForStopAnimMagicEnabled()
		{
			// Target of the delayed Invoke above; a rename must match the string used there.
			mMagicEnable.SetActive(false);
		}
		// ================================================================================


		// ================================================================================
		// Bubble Function
		// ================================================================================
		public		void	InitRotation()
		{
			// Resets the ball's own rotation and turns the sphere 90 degrees about its local x
			// axis, its resting orientation.
			SELF.localRotation	= Quaternion.identity;

			mSphere.localRotation	= Quaternion.identity;
			mSphere.Rotate(Vector3.right, 90);
		}

		/// <summary>
		/// 회전
		/// </summary>
		/// <param name="_rotation">회전 각도</param>
		public		void	SetRotation(Quaternion _rotation)
		{
			// Copies a sphere rotation while clearing the ball's own rotation, so only the sphere
			// carries the roll.
			SELF.localRotation	= Quaternion.identity;

			mSphere.localRotation	= _rotation;
		}

		public		void	Rotate(Vector2 _dir, float _spd)
		{
			// Rolls the sphere around a world axis perpendicular to the move direction, (dir.y,
			// -dir.x). For example, a speed of 0.02 with a rate of 2.39 turns it about 4.8
			// degrees.
			float	angle	= _spd / 0.01f * ANGLE_PER_PIXEL;
			mSphere.Rotate(new Vector3(_dir.y, -_dir.x, 0), angle, Space.World);
		}

		/// <summary>
		/// 위치 설정
		/// </summary>
		/// <param name="_pos">목표 좌표</param>
		public		void	SetPos(Vector3 _pos)
		{
			// Positions with z at or below 0 go on the bubble layer; anything deeper goes on layer
			// 0.
			POS					= _pos;
			LAYER				= 0;
			if (POS.z <= 0)     LAYER   = Game.BUBBLE_LAYER;
		}

		public		Vector2	GetNextDir(int _dir)
		{
			int		iEmpty = 0;
			// Gives the direction of travel from the current path length to a point one step ahead
			// along the given direction. It uses SPD as the step while moving and SIZE when
			// stopped.
			if (SPD <= 0)			return Math.GetLookAt((Vector2)MGR.GetPosition(MOVE_LEN, ref iEmpty), (Vector2)MGR.GetPosition(MOVE_LEN + SIZE * _dir, ref iEmpty));
			else					return Math.GetLookAt((Vector2)MGR.GetPosition(MOVE_LEN, ref iEmpty), (Vector2)MGR.GetPosition(MOVE_LEN + SPD * _dir, ref iEmpty));
		}
		// ================================================================================


		// ================================================================================
		// Bubble Function For Move
		// ================================================================================
//┏ public 
		/// <summary>
		/// 움직임 중지
		/// </summary>
		public		void	MoveStop()
		{
			// Dead balls keep their DIR and SPD.
			if (!IsLive)		return;

			DIR					= 0;
			SPD					= 0;
		}

		/// <summary>
		/// 움직임 시작
		/// </summary>
		/// <param name="_dir">이동 방향</param>
		public		void	MoveStart(int _dir)
		{
			// This overload keeps the current waypoint and speed.
			MoveStart(WayPointID, _dir, SPD);
		}

		/// <summary>
		/// 움직임 시작
		/// </summary>
		/// <param name="_dir">이동 방향</param>
		/// <param name="_spd">이동 속도</param>
		public		void	MoveStart(int _dir, float _spd)
		{
			MoveStart(WayPointID, _dir, _spd);
		}

		/// <summary>
		/// 움직임 시작
		/// </summary>
		/// <param name="_way">WayPoint ID</param>
		/// <param name="_dir">이동 방향</param>
		/// <param name="_spd">이동 속도</param>
		public		void	MoveStart(int _way, int _dir, float _spd)
		{
			WayPointID			= _way;
			// Direction 0 means stop, so DIR and SPD are cleared instead of being set.
			if (_dir == 0)		{		MoveStop();		}
			else
			{
				DIR				= _dir;
				SPD				= _spd;
			}
		}

		/// <summary>
		/// 움직이기
		/// </summary>
		/// <param name="_dir">이동 방향</param>
		/// <param name="_spd">이동 속도</param>
		/// <returns>발사된 공인가?</returns>
		public		int		Move(int _dir, float _spd)
		{
			// 정지인 경우
			if ((_dir == 0) || (_spd <= 0))
			{
				// A stopped call still reports 1 when the ball is already past the path's end, and
				// 0 otherwise.
				if (MOVE_LEN > MGR.MAX_WAYPOINT_LENGTH)			return 1;
				else											return 0;
			}

			#region 회전 구현
			// ---------------------------------------------------------------------------
			// 방향 보정
			// ---------------------------------------------------------------------------
			float	fdir		= _dir;
			// Advances MOVE_LEN by direction times speed. For example, a length of 0.01 moved
			// backward at 0.02 gives -0.01, so the ball is marked dead, handed to the manager's
			// rewind list, and -1 is returned.
			MOVE_LEN		   += fdir * _spd;
			if (MOVE_LEN < 0)
			{
				IsLive					= false;
				MoveStop();
				MGR.PushRewindList(this);
				return -1;
			}
			// 방향
			Vector2	prevPos		= POS;
			// The previous position is kept so the roll axis follows the actual screen movement
			// between the two path points.
			SetNextPosition(MOVE_LEN);

			// ---------------------------------------------------------------------------
			// 구체 회전
			// ---------------------------------------------------------------------------
			float	angle		= _spd / 0.01f * ANGLE_PER_PIXEL;
			Vector2	dir			= Math.GetLookAt(prevPos, POS);
			mSphere.Rotate(new Vector3(dir.y, -dir.x, 0), angle, Space.World);
			#endregion 회전 구현

			// ---------------------------------------------------------------------------
			// 라인 끝에 도착
			// ---------------------------------------------------------------------------
			if (MOVE_LEN > MGR.MAX_WAYPOINT_LENGTH && _dir > 0)
			{
				// Moving forward past the path's end stops the ball and returns 1; backward motion
				// past it still returns 0.
				MoveStop();
				return 1;
			}

			return 0;
		}

		/// <summary>
		/// 뒤로 움직임
		/// </summary>
		/// <param name="_spd">이동속도</param>
		public		bool	MoveBack(float _spd, float _targetLen)
		{
			// Pulls the ball back by _spd but never behind _targetLen. It returns false once
			// clamped to the target, and that final step skips the roll.
			bool	isBack	= true;
			MOVE_LEN       -= _spd;
			if (MOVE_LEN <= _targetLen)
			{
				MOVE_LEN	= _targetLen;
				isBack		= false;
			}

			#region 회전 구현
			// ---------------------------------------------------------------------------
			// 방향
			Vector2	prevPos		= POS;
			SetNextPosition(MOVE_LEN);

			// ---------------------------------------------------------------------------
			// 구체 회전
			// ---------------------------------------------------------------------------
			if (isBack)
			{
				float	angle		= _spd / 0.01f * ANGLE_PER_PIXEL;
				Vector2	dir			= Math.GetLookAt(prevPos, POS);
				mSphere.Rotate(new Vector3(dir.y, -dir.x, 0), angle, Space.World);
			}
			#endregion 회전 구현

			return isBack;
		}

		/// <summary>
		/// 움직임
		/// </summary>
		/// <param name="_src">움직일 버블</param>
		/// <param name="_dir">이동 방향</param>
		/// <param name="_spd">이동 속도</param>
		public		void	Move(Bubble _src, int _dir, float _spd)
		{
			// Copies the source ball's path state, position and rotation, then advances this ball
			// one step from there.
			WayPointID			= _src.WayPointID;
			MOVE_LEN			= _src.MOVE_LEN;
			SetPos(_src.POS);
			SetRotation(_src.ROTATION);
			Move(_dir, _spd);
		}

		private		void	SetNextPosition(float _moveLen)
		{
			int		WPID		= 0;
			// Turns a path length into a world position; the manager also reports the waypoint
			// through the ref argument.
			SetPos(MGR.GetPosition(_moveLen, ref WPID));
			WayPointID			= WPID;
		}
		// ================================================================================


		// ================================================================================
		// Bubble Static Function
		// ================================================================================
		public		static	Bubble	Make(Transform _parent, BubbleMgr _mgr)
		{
			// Builds a new ball from the prefab with the bubble tag and layer, parents it,
			// activates it and binds the manager. No color is set here, so the overloads below
			// follow up with SetColor.
			GameObject	obj		= GameObject.Instantiate(ResMgr.Load("Prefab/Bubble"));
			obj.tag				= "Bubble";
			obj.layer			= Game.BUBBLE_LAYER;
			Bubble		bubble	= obj.GetComponent<Bubble>();
			bubble.enabled		= true;
			bubble.SELF.SetParent(_parent);
			bubble.IsActive		= true;
			bubble.MGR			= _mgr;

			// 회전
			bubble.InitRotation();

			return bubble;
		}

		public		static	Bubble	Make(eCOLOR_TYPE _ecolor, Transform _parent, BubbleMgr _mgr)
		{
			Bubble	bubble		= Bubble.Make(_parent, _mgr);
			// Uses the same value as both type and color, so a plain color gets its matching look.
			bubble.SetColor(_ecolor, _ecolor);
			return bubble;
		}

		public		static	Bubble	Make(eCOLOR_TYPE _etype, eCOLOR_TYPE _ecolor, Transform _parent, BubbleMgr _mgr)
		{
			Bubble	bubble		= Bubble.Make(_parent, _mgr);
			bubble.SetColor(_etype, _ecolor);
			return bubble;
		}

		/// <summary>
		/// 타입과 색상을 이용하여 마법색인지 체크.
		/// eCOLOR_TYPE값 보정과 사이즈를 줄이기 위해서 추가.
		/// </summary>
		public		bool	IsMagicColor()
		{
			// A ball counts as magic when either its type or its shown color is a magic value.
			return (IsMagicColor(TYPE) || IsMagicColor(COLOR));
		}

		/// <summary>
		/// 본체의 마법색인지 체크
		/// </summary>
		public		static	bool	IsMagicColor(eCOLOR_TYPE _ecolor)
		{
			// 마법 범위면
			if (_ecolor >= eCOLOR_TYPE.RED_MAGIC && _ecolor <= eCOLOR_TYPE.PURPLE_MAGIC)	return true;

			return false;
		}

		/// <summary>
		/// 충돌여부 체크
		/// </summary>
		/// <param name="_layer">레이어</param>
		public		bool	IsOverlap(int _layer, ref bool _isOverlapFront, ref bool _isOverlapBack)
		{
			// Tests whether colliders on _layer cover the path points half a ball ahead of and
			// behind this living ball. A stopped ball treats forward as direction 1.
			if (!IsLive)					return	false;

			// 이동중이었으면 이동 방향, 멈췄으면 시작 방향
			float	_dir					= DIR;
			if (DIR == 0)					_dir	= 1;

			int		iempty					= 0;
			float	halfSize				= SIZE * 0.5f;
			float	adj						= _dir * halfSize;
			// Because "ahead" follows DIR, a ball moving backward has these two probe points
			// swapped.
			Vector2	next					= (Vector2) MGR.GetPosition(MOVE_LEN +		adj, ref iempty);	// 1     : 앞쪽
			Vector2	prev					= (Vector2) MGR.GetPosition(MOVE_LEN -		adj, ref iempty);	// 이동방향 : 뒤쪽

			// 반경 체크
			int		hit						= Physics2D.OverlapCircleNonAlloc(SELF.position, halfSize, mHitColliderObjs, _layer);

			if (hit > 0)
			{
				for (int i = 0; i < hit; i++)
				{
					// The flags are only ever set, never cleared, so values the caller passes in
					// carry over. The method returns true only once both sides are covered and at
					// least one collider is hit.
					if (!_isOverlapFront && mHitColliderObjs[i].OverlapPoint(next))		_isOverlapFront	= true;
					if (!_isOverlapBack  && mHitColliderObjs[i].OverlapPoint(prev))		_isOverlapBack	= true;
					if (_isOverlapFront && _isOverlapBack)
					{
						return true;
					}
				}
			}

			return false;
		}

		private		void	StopBarrierExplosion()
		{
			// Clears the finish callback before stopping a borrowed effect, then moves the effect
			// back under the effect manager's transform.
			if (mBarrierExplosion != null)			{		mBarrierExplosion.mOnFinish = null;	mBarrierExplosion.Stop();	mBarrierExplosion.SELF.SetParent(Game.EFFMGR.SELF);	}
			mBarrierExplosion		= null;
		}

		public		void	BarrierExplosion()
		{
			// Breaking a barrier plays the sound and drops its life to 0, which turns it into a
			// plain ball of its color. It also reports the removal to the game's mission count.
			SndMgr.PlayEff(eSOUND_TYPE.FX_BARRIER_BREAK, false);

			StopBarrierExplosion();
			SetLife(0);
			Game.Instance.AddRemoveMissionBubble(eCOLOR_TYPE.BARRIER);
			mBarrierExplosion		= Game.EFFMGR.GetEffBarrierExplosion();
			// The effect is parented to this ball so it follows the ball. When it finishes it
			// releases itself through StopBarrierExplosion.
			mBarrierExplosion.SELF.SetParent(SELF);
			mBarrierExplosion.Play(SELF.position, () => {
				StopBarrierExplosion();
			} );
		}

		/// <summary>
		/// 제거 가능 체크
		/// </summary>
		public		bool	IsEnableRemove()
		{
			// 살아 있는가 or 라인에 깔려서 계속 밀리고 있는가
			if (!IsLive ||
				((Z > 0) && (MOVE_LEN < MGR.MAX_WAYPOINT_LENGTH))
				)			return false;
			// Removable only while alive, and not when Z is above 0 while the ball is still short
			// of the path's end.
			return true;
		}
		// ================================================================================
	}
	//┗ Bubble : public
}
