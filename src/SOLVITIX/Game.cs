/*
 * Runs one stage of the marble game as a window. OnInit builds the static UV tables, icons and
 * marble colour list, then Start and each retry or next stage follow the same order: Clear resets
 * per-run state, InitStage reads stage data and loads the map and marbles, InitMission builds the
 * target icons, RefreshUI draws them, and the GameStart coroutine plays the intro and hands
 * control to the player. During play, bubble removals feed AddRemoveBubble and CheckStageClear,
 * which ends in StageClear or, from outside, GameOver. Much state is static and shared through
 * Instance, so OnInit must run before any static accessor that reads mInst.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace SOLVITIX {
	public class Game : WND {
		/// <summary>
		/// Every 50 stages in turn mode the gear colour moves to the next entry of
		/// TURN_MODE_GEAR_COLORS, wrapping after the last.
		/// </summary>
		const int	TURN_MODE_GEAR_COLOR_CHANGE_OFFSET	= 50;
		const float	TUTORIAL_Z							= 10;
		/// <summary>
		/// Rotation speed multiplier given to every gear while the stage-clear sequence plays; it
		/// is set back to 1 afterwards.
		/// </summary>
		const float	STAGE_CLEAR_TIME_SCALE				= 10;
		const float	STAGE_CLEAR_ANI_TIME				= 1f;
		/// <summary>
		/// Horizontal spacing between targets for ordinary missions; marble missions space their
		/// colour icons 0.4 apart instead.
		/// </summary>
		const float	TARGET_OFFSET_X						= 0.8f;

		static uint[] TURN_MODE_GEAR_COLORS = new uint[ 5 ] { 0xFFED00FF, 0xF2A777FF, 0xEC96FFFF, 0xBDF29EFF, 0x5DD3FFFF };

		#region Define

		public const int MODE_NORMAL	= 0;
		public const int MODE_TURN		= 1;

		public const string BUBBLE_TAG	= "Bubble";
		public const string OBJ_TAG		= "OBJ";

		#endregion

		
		
		#region Public & Private

		/// <summary>
		/// Set in OnInit and cleared in OnFree; static accessors such as EFFMGR and Instance read
		/// it, so they only work while a Game window is alive.
		/// </summary>
		static Game mInst			= null;
		/// <summary>
		/// Shared by every stage: InitStage writes the stage's colour count, speed and length into
		/// it, so values from the last loaded stage persist.
		/// </summary>
		public static BalanceData mBalanceData	= new BalanceData();

		[SerializeField] Sprite[]		mMagicIcons;
		[SerializeField] MeshFilter		mSphere;			// UV 계산을 위해 참조
		[SerializeField] PopupContinue	mPopupContinue = default(PopupContinue);
		[SerializeField] Camera			mUICamera = default(Camera);
		[SerializeField] CamSaver		mLineCamera = default(CamSaver);
		[SerializeField] SpriteRenderer	mSaveLine = default(SpriteRenderer);
		[SerializeField] Cannon			mCannon = default(Cannon);
		[SerializeField] EffMgr			mEffMgr = default(EffMgr);
		[SerializeField] CircleCollider2D	mPauseButton = default(CircleCollider2D);
		[SerializeField] GameObject		mPauseButtonGamma = default(GameObject);
		/// <summary>
		/// Created once by LoadMap and reused across retries and later stages; only its move points
		/// and marbles are replaced.
		/// </summary>
		BubbleMgr		mBubbleMgr			= null;
		[SerializeField] StageMission	mStageMission = default(StageMission);
		[SerializeField] GameObject[]	mTargetGroups = default(GameObject[]);
		[SerializeField] Transform		mBubbleTargetPrefab = default(Transform);
		[SerializeField] TextFont		mTextTargetScore = default(TextFont);
		[SerializeField] tk2dClippedSprite	mScoreGauge = default(tk2dClippedSprite);
		[SerializeField] ImgNum			mImgNumScore = default(ImgNum);
		[SerializeField] ImgNum			mImgNumStage = default(ImgNum);
		[SerializeField] AnimUnity		mAnimComplete = default(AnimUnity);
		[SerializeField] AnimUnity		mAnimTimeBonus = default(AnimUnity);
		[SerializeField] AnimUnity		mAnimTimeBonusScore = default(AnimUnity);
		[SerializeField] ImgNum			mImgNumAnimTimeBonusScore = default(ImgNum);
		[SerializeField] GameObject		mTutorialGroup = default(GameObject);
		[SerializeField] GameObject		mTutorialGamma = default(GameObject);
		[SerializeField] UITextFont		mTextTutorial = default(UITextFont);
		[SerializeField] GameObject		mTutorialSkip;
		[SerializeField] Transform		mGamma = default(Transform);
		[SerializeField] Transform		mTutorialFingerClick = default(Transform);
		[SerializeField] GameObject		mTutorialFingerDragDown = default(GameObject);
		[SerializeField] GameObject		mTutorialFingerDragUp = default(GameObject);
		[SerializeField] tk2dSprite[]	mImgPlaytimes = default(tk2dSprite[]);
		[SerializeField] PopupGameOver	mPopupGameOver = default(PopupGameOver);
		MapMgr			mMapMgr	= null;
		Transform		mBubbleMgrGroup		= null;
		/// <summary>
		/// Real-time clock reading at the last play-time update; each update adds the gap since
		/// this value to PLAY_TIME.
		/// </summary>
		float			mRealTimeSinceStart;
		public TutorialData.Data	mTutorialData;
		bool			IsShowInterstitialAd;
		/// <summary>
		/// TimeScale of BubbleMgr captured by GamePause so GameResume can restore it rather than
		/// forcing 1.
		/// </summary>
		float			BubbleMgrPrevTimeScale;
		bool			IsStart;
		bool			IsPause;
		/// <summary>
		/// Kept so GoMenu and ProcessStageEnd can hide the clear popup before leaving.
		/// </summary>
		PopupStageClear	mPopupStageClear	= null;
		GameObject		mGroupUICanvas		= null;
		/// <summary>
		/// Handle of the seriality tutorial coroutine; while non-null SetSeriality will not start
		/// another, and GameStart stops it.
		/// </summary>
		Coroutine		mCoroutineTutorial	= null;

		[SerializeField] GameObject		mTextItemInfo = default(GameObject);
		[SerializeField] GameObject		mGroupWarning = default(GameObject);
		[SerializeField] tk2dSlicedSprite[]	mWarnings = default(tk2dSlicedSprite[]);
		/// <summary>
		/// For ordinary missions entry n matches mission n; for marble missions it holds one icon
		/// per colour and only the last shows the count.
		/// </summary>
		List<MissionObj>	mMissionObjs = new List<MissionObj> {};

		/// <summary>
		/// Static so GetStar, GetGold and GetContinueNeedGold read the stage set by the latest
		/// InitStage; cleared in OnFree.
		/// </summary>
		static StageData	mStageData		= null;
		/// <summary>
		/// Set by InitStage from the stage data and nulled by Clear, so InitMission and RefreshUI
		/// must run after InitStage.
		/// </summary>
		static List<MissionData>	mMissionLists	= null;
		/// <summary>
		/// Order matters: GetRandomColor and the marble mission icons only use the first
		/// MAX_MARBLE_COLOR entries.
		/// </summary>
		public static List<eCOLOR_TYPE> mMakeMarbleColors = null;

		#endregion



		// Sets & Gets
		public static int	MODE {
			get;
			set;
		}
		public static int	BULLET_LAYER {
			get;
			private set;
		}
		public static int	BUBBLE_LAYER {
			get;
			private set;
		}
		public static int	OBJ_LAYER {
			get;
			private set;
		}
		public Cannon		CANNON {
			get { return mCannon; }
		}
		public static EffMgr EFFMGR {
			get { return mInst.mEffMgr; }
		}
		public static int	MAX_MARBLE_COLOR {
			get { return BALANCE_DATA.m_MakeMarbleMaxColor; }
		}
		public static Dictionary<eCOLOR_TYPE, Sprite>	BUBBLE_MAGIC_ICONS {
			get;
			private set;
		}
		public static Game Instance {
			get { return mInst; }
		}
		public static BalanceData	BALANCE_DATA {
			get { return mBalanceData; }
			set { mBalanceData = value; }
		}

		/// <summary>
		/// Set by GameOver and cleared by Clear or GameContinue; it blocks pausing and a second
		/// GameOver.
		/// </summary>
		public static bool	IsGameOver {
			get;
			private set;
		}
		/// <summary>
		/// Also held true during the GameStart intro, so pausing, warnings and clear checks stay
		/// inactive until play begins.
		/// </summary>
		public static bool	IsStageClear {
			get;
			private set;
		}
		public static string	MapName {
			get;
			set;
		}
		public static int	STAGE {
			get;
			set;
		}
		public static int	SCORE {
			get;
			set;
		}
		static int	STAR1_SCORE {
			get;
			set;
		}
		static int	STAR2_SCORE {
			get;
			set;
		}
		static int	STAR3_SCORE {
			get;
			set;
		}
		public static int	Combo {
			get;
			private set;
		}
		public static int	SerialityCount {
			get;
			private set;
		}
		
		/// <summary>
		/// Seconds of play, fed only by UpdatePlayTime, so time with the clock stopped is not
		/// counted.
		/// </summary>
		float	PLAY_TIME {
			get;
			set;
		}

		public static eTUTORIAL_TYPE	TutorialType {
			get;
			private set;
		}
		
		public static int	TutorialStep {
			get;
			private set;
		}
		public bool	IsTutorialShowing {
			get { return mTutorialGroup.activeSelf; }
		}

		public static Dictionary<eCOLOR_TYPE, Vector2[]>	BUBBLE_UVS {
			get;
			private set;
		}
		public static Dictionary<eCOLOR_TYPE, Vector2[]>	BUBBLE_CHAMELEON_UVS {
			get;
			private set;
		}
		public static List<Vector2[]>	BUBBLE_STONE_UVS {
			get;
			private set;
		}

		/// <summary>
		/// True only while the stage-clear gear animation runs; in turn mode Update drives the map
		/// only while this is set.
		/// </summary>
		public bool	IsGearAnim {
			get;
			set;
		}

		/// <summary>
		/// Prepares data shared by all stages before Start runs: layers, UV tables for each bubble
		/// kind, magic icons, the BubbleMgr parent and the marble colour list.
		/// </summary>
		protected override void OnInit() {
			base.OnInit();

			// 캔버스 사이즈를 맞춤
			mGroupUICanvas = mCanvas.gameObject;
			mCanvas.GetComponent<RectTransform>().sizeDelta = new Vector2( Screen.width, Screen.height );

			
			mInst = this;

			IsStart = false;
			mRealTimeSinceStart	= 0;
			IsGearAnim = false;


			// 필수 레이어
			BULLET_LAYER	= LayerMask.NameToLayer( "Bullet" );
			BUBBLE_LAYER	= LayerMask.NameToLayer( BUBBLE_TAG );
			OBJ_LAYER		= LayerMask.NameToLayer( OBJ_TAG );
			
			
			// u and v are filled by Bubble.GetMeshUV for each bubble kind and then turned into UV
			// arrays by TiledMesh.GetUV on the sphere mesh.
			int u = 0, v = 0;
			Mesh	mesh = mSphere.sharedMesh;

			// The static tables are created once and only cleared on later inits, so the same
			// dictionary objects survive between windows unless OnFree nulls them.
			if( null == BUBBLE_UVS ) {
				BUBBLE_UVS	= new Dictionary<eCOLOR_TYPE, Vector2[]> {};
			}
			BUBBLE_UVS.Clear();
			for( eCOLOR_TYPE n = eCOLOR_TYPE.RED; n <= eCOLOR_TYPE.PURPLE; ++n ) {
				Bubble.GetMeshUV( n, n, 2, ref u, ref v );
				BUBBLE_UVS.Add( n, TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			}
			// Magic colours get their own entries, separate from the base colours, so both ranges
			// can be looked up directly.
			for( eCOLOR_TYPE n = eCOLOR_TYPE.RED_MAGIC; n <= eCOLOR_TYPE.PURPLE_MAGIC; ++n ) {
				Bubble.GetMeshUV( n, n, 2, ref u, ref v );
				BUBBLE_UVS.Add( n, TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			}
			Bubble.GetMeshUV( eCOLOR_TYPE.BLACK, eCOLOR_TYPE.BLACK, 2, ref u, ref v );
			BUBBLE_UVS.Add( eCOLOR_TYPE.BLACK, TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			Bubble.GetMeshUV( eCOLOR_TYPE.FAIRY, eCOLOR_TYPE.FAIRY, 2, ref u, ref v );
			BUBBLE_UVS.Add( eCOLOR_TYPE.FAIRY, TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			// Barrier and iron are looked up with RED as the second colour, while the other
			// special kinds pass themselves twice.
			Bubble.GetMeshUV( eCOLOR_TYPE.BARRIER, eCOLOR_TYPE.RED, 2, ref u, ref v );
			BUBBLE_UVS.Add( eCOLOR_TYPE.BARRIER, TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			Bubble.GetMeshUV( eCOLOR_TYPE.IRON, eCOLOR_TYPE.RED, 2, ref u, ref v );
			BUBBLE_UVS.Add( eCOLOR_TYPE.IRON, TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			Bubble.GetMeshUV( eCOLOR_TYPE.RAINBOW, eCOLOR_TYPE.RAINBOW, 2, ref u, ref v );
			BUBBLE_UVS.Add( eCOLOR_TYPE.RAINBOW, TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			
			if( null == BUBBLE_CHAMELEON_UVS ) {
				BUBBLE_CHAMELEON_UVS	= new Dictionary<eCOLOR_TYPE, Vector2[]> {};
			}
			BUBBLE_CHAMELEON_UVS.Clear();
			for( eCOLOR_TYPE n = eCOLOR_TYPE.RED; n <= eCOLOR_TYPE.PURPLE; ++n ) {
				Bubble.GetMeshUV( eCOLOR_TYPE.CHAMELEON, n, 2, ref u, ref v );
				BUBBLE_CHAMELEON_UVS.Add( n, TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			}
			
			
			// Stone has three entries, one for each value 0 to 2 given as the third argument to
			// GetMeshUV, indexed by that same number.
			if( null == BUBBLE_STONE_UVS ) {
				BUBBLE_STONE_UVS	= new List<Vector2[]> {};
			}
			BUBBLE_STONE_UVS.Clear();
			for( int n = 0; n <= 2; ++n ) {
				Bubble.GetMeshUV( eCOLOR_TYPE.STONE, eCOLOR_TYPE.STONE, n, ref u, ref v );
				BUBBLE_STONE_UVS.Add( TiledMesh.GetUV( mesh, 64, 64, 256, 512, 69, 69, u, v ) );
			}
			
			
			// Each base colour and its magic form share one icon, so mMagicIcons needs at least
			// five sprites.
			if( null == BUBBLE_MAGIC_ICONS ) {
				BUBBLE_MAGIC_ICONS	= new Dictionary<eCOLOR_TYPE, Sprite> {};
			}
			BUBBLE_MAGIC_ICONS.Clear();
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.RED, mMagicIcons[0] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.YELLOW, mMagicIcons[1] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.BLUE, mMagicIcons[2] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.GREEN, mMagicIcons[3] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.PURPLE, mMagicIcons[4] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.RED_MAGIC, mMagicIcons[0] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.YELLOW_MAGIC, mMagicIcons[1] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.BLUE_MAGIC, mMagicIcons[2] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.GREEN_MAGIC, mMagicIcons[3] );
			BUBBLE_MAGIC_ICONS.Add( eCOLOR_TYPE.PURPLE_MAGIC, mMagicIcons[4] );
			

			GameObject	group	= new GameObject( "BubbleMgr" );
			group.transform.SetParent( this.transform );
			mBubbleMgrGroup	= group.transform;

			// Balance sizes are stored in hundredths, so a MARBLE_SIZE of 40 becomes 0.4 world
			// units.
			Bubble.SetSize( BALANCE_DATA.MARBLE_SIZE * 0.01f, BALANCE_DATA.MARBLE_COLLIDER_SIZE * 0.01f );
			
			// The list is appended to, not cleared, so its five colours follow the order RED,
			// YELLOW, GREEN, PURPLE, BLUE used by every later index.
			if( null == mMakeMarbleColors ) {
				mMakeMarbleColors	= new List<eCOLOR_TYPE>();
			}
			mMakeMarbleColors.Add( eCOLOR_TYPE.RED );
			mMakeMarbleColors.Add( eCOLOR_TYPE.YELLOW );
			mMakeMarbleColors.Add( eCOLOR_TYPE.GREEN );
			mMakeMarbleColors.Add( eCOLOR_TYPE.PURPLE );
			mMakeMarbleColors.Add( eCOLOR_TYPE.BLUE );



			// 세이브 텍스쳐의 순서 문제로 인해
			mSaveLine.transform.localPosition	= new Vector3( 0, 0, MapMgr.LINE_Z );
			


			// 버튼 캔슬
			WNDMgr.Instance.IsEnableEventSystem	= false;
			
			// Starts loading an interstitial ad early so one can be ready when a stage ends.
			if( !AdsMgr.IsLoadedInterstitialAd ) {
				AdsMgr.Instance.RequestInterstitial();
			}
		}

		/// <summary>
		/// Runs once after OnInit: hides popups and overlays, then does the same setup as a retry
		/// but with the map loaded, the save line rendered and a banner requested.
		/// </summary>
		IEnumerator Start() {
			InitTutorial( eTUTORIAL_TYPE.NONE );
			
			mStageMission.IsActive	= false;
			HideCompleteAnim();
			mPopupContinue.ResetCanvas();
			mPopupContinue.IsActive	= false;
			mPopupGameOver.ResetCanvas();
			mPopupGameOver.IsActive	= false;

			mGroupUICanvas.SetActive( false );
			mTutorialFingerClick.gameObject.SetActive( false );
			mGroupWarning.SetActive( false );

			// Clear nulls the mission list, so InitStage must follow it before InitMission and
			// RefreshUI.
			Clear();
			InitStage( true );
			InitMission();
			RefreshUI();
			
			yield return StartCoroutine( GameStart( true, true ) );
		}
		
		/// <summary>
		/// Tears down everything OnInit and the stages built: static UV tables and icons, stage
		/// data, the map, mission objects, the saved line sprite and its texture, effects and
		/// loaded resources.
		/// </summary>
		protected override void OnFree() {
			base.OnFree();
			
			mInst = null;

			InitTutorial( eTUTORIAL_TYPE.NONE );

			// 컬랙션
			if( null != BUBBLE_UVS ) {
				// Keys are copied to a list first, since a dictionary's values cannot be assigned
				// while enumerating the dictionary itself.
				var	list = new List<eCOLOR_TYPE>( BUBBLE_UVS.Keys );
				for( int n = 0; n < list.Count; ++n ) {
					BUBBLE_UVS[ list[ n ] ]	= null;
				}
				BUBBLE_UVS.Clear();
				list.Clear();
				list	= null;
			}
			BUBBLE_UVS	= null;

			if( null != BUBBLE_CHAMELEON_UVS ) {
				var	list = new List<eCOLOR_TYPE>( BUBBLE_CHAMELEON_UVS.Keys );
				for( int n = 0; n < list.Count; ++n ) {
					BUBBLE_CHAMELEON_UVS[ list[ n ] ]	= null;
				}
				BUBBLE_CHAMELEON_UVS.Clear();
				list.Clear();
				list	= null;
			}
			BUBBLE_CHAMELEON_UVS	= null;
			
			if( null != BUBBLE_STONE_UVS ) {
				for( int n = 0; n < BUBBLE_STONE_UVS.Count; ++n ) {
					BUBBLE_STONE_UVS[ n ]	= null;
				}
				BUBBLE_STONE_UVS.Clear();
			}
			BUBBLE_STONE_UVS = null;

			if( null != BUBBLE_MAGIC_ICONS ) {
				var	list = new List<eCOLOR_TYPE>( BUBBLE_MAGIC_ICONS.Keys );
				for( int n = 0; n < list.Count; ++n ) {
					BUBBLE_MAGIC_ICONS[ list[ n ] ]	= null;
				}
				BUBBLE_MAGIC_ICONS.Clear();
				list.Clear();
				list	= null;
			}
			BUBBLE_MAGIC_ICONS	= null;

			mBubbleMgr	= null;
			mStageData	= null;
			if( null != mMissionLists ) {
				mMissionLists.Clear();
			}
			mMissionLists	= null;
			if( null != mMapMgr ) {
				GameObject.Destroy( mMapMgr.gameObject );
			}
			mMapMgr		= null;
			mBubbleMgrGroup	= null;
			if( null != mMissionObjs ) {
				mMissionObjs.Clear();
			}
			mMissionObjs = null;
			if( null != mMakeMarbleColors ) {
				mMakeMarbleColors.Clear();
			}
			mMakeMarbleColors		= null;

			// The save-line sprite is built at run time by the line camera, so it is destroyed
			// explicitly with the window.
			if( null != mSaveLine.sprite ) {
				GameObject.Destroy( mSaveLine.sprite );
			}
			mSaveLine.sprite	= null;
			mLineCamera.DestroySaveTexture();
			
			mPopupStageClear	= null;
			mGroupUICanvas		= null;
			mCoroutineTutorial	= null;
			
			mEffMgr.Free();
			
			ResMgr.FreeAll();
		}
		
		/// <summary>
		/// When the app is sent to the background the game pauses as if the pause button were
		/// pressed, without the back-key tutorial skip.
		/// </summary>
		void OnApplicationPause( bool _pause ) {
			if( _pause ) {
				ClickPause( false );
			}
		}

		/// <summary>
		/// Resets per-run state to a fresh start: popups, score, combo, timers, flags, marbles,
		/// cannon and effects. It also stops every coroutine on this component.
		/// </summary>
		void Clear() {
			mPopupContinue.IsActive	= false;
			mPopupGameOver.IsActive	= false;
			
			IsStart	= false;
			SetEnablePauseButton( false );

			SndMgr.StopBgm( eSOUND_TYPE.BG_MISSION_COMPLETE );
			SndMgr.StopBgm( eSOUND_TYPE.BG_MISSION_FAILED );

			InitTutorial( eTUTORIAL_TYPE.NONE );
			HideCompleteAnim();

			PLAY_TIME		= 0;
			SetPlayTime( 0 );

			SCORE			= 0;
			Combo			= 0;
			SerialityCount	= 0;
			IsGameOver		= false;
			IsStageClear	= false;
			
			mCannon.IsLock	= false;
			// Stops any coroutine still running on this window, such as a tutorial display or a
			// previous GameStart.
			StopAllCoroutines();
			
			if( null != mBubbleMgr ) {
				mBubbleMgr.Clear();
			}
			if( null != mMissionLists ) {
				mMissionLists.Clear();
			}
			// Nulled here and rebuilt only by InitStage when STAGE is above zero.
			mMissionLists	= null;
			mCannon.Clear();
			mCannon.InitPos();
			
			mEffMgr.StopAll();

			// UICameraDepthUp sets the UI camera depth to 4, the higher of the two values used.
			UICameraDepthUp();
		}

		/// <summary>
		/// Builds the map for a stage name; an empty name uses a MapMgr already in the scene. The
		/// first map display then supplies the path marbles move along.
		/// </summary>
		void LoadMap( string _name ) {
			if( !string.IsNullOrEmpty( _name ) ) {
				// Reads the map description as a text asset; its text is handed to
				// MapMgr.LoadByData and the asset is unloaded straight after.
				TextAsset	text = (TextAsset)Resources.Load( string.Format( "Map/{0}.txt", _name ), typeof( TextAsset ) );

				GameObject	obj	= (GameObject)UnityEngine.Object.Instantiate( Resources.Load( "Prefab/MapMgr" ) );
				Transform	trans	= obj.transform;
				trans.name		= _name;
				trans.SetParent( mTransform );
				trans.localScale	= Vector3.one;
				trans.localPosition	= Vector3.zero;
				mMapMgr			= trans.GetComponent<MapMgr>();
				mMapMgr.SetLineWidth( BALANCE_DATA.LINE_WIDTH * 0.01f );
				// Normal mode loads with mode 0 and white lines; turn mode passes MODE and a gear
				// colour picked by stage.
				if( MODE_NORMAL == MODE ) {
					mMapMgr.LoadByData( text.text, BALANCE_DATA.LINE_WIDTH * 0.01f, 0, Color.white );
				} else {
					// Example: STAGE 51 gives (50 / 50) % 5 = 1, the second colour; STAGE 251
					// gives 5 % 5 = 0 and wraps back to the first.
					int idx = ((STAGE-1) / TURN_MODE_GEAR_COLOR_CHANGE_OFFSET) % TURN_MODE_GEAR_COLORS.Length;
					mMapMgr.LoadByData( text.text, BALANCE_DATA.LINE_WIDTH * 0.01f, MODE, Util.GetColor( (int)TURN_MODE_GEAR_COLORS[idx] ) );
				}
				Resources.UnloadAsset( text );
			} else {
				// 에디터 모드
				mMapMgr			= UnityEngine.Object.FindObjectOfType<MapMgr>();
			}
			// The map sits at the same depth as the tutorial cover (TUTORIAL_Z), the marble group
			// at 5.
			mMapMgr.transform.localPosition	= new Vector3( 0, 0, TUTORIAL_Z );
			mBubbleMgrGroup.localPosition	= new Vector3( 0, 0, 5 );

			// 첫 맵 경로 가져와 이동경로 설정
			MapDisp[] disps	= mMapMgr.GetMapDispEditors();
			// Only the first map display is switched on and used for marble movement; at least one
			// must exist.
			disps[ 0 ].gameObject.SetActive( true );
			// The BubbleMgr is created only on the first load; later loads reuse it under the same
			// group.
			if( null == mBubbleMgr ) {
				GameObject	group	= new GameObject( "1" );
				Transform	mgr		= group.transform;
				mgr.SetParent( mBubbleMgrGroup );
				mgr.localScale		= Vector3.one;
				mgr.localPosition	= Vector3.zero;
				mBubbleMgr	= mgr.gameObject.AddComponent<BubbleMgr>();
			}
			mBubbleMgr.SetMovePoints( disps[ 0 ].GetMovePoints() );
		}
		
		public static eCOLOR_TYPE GetRandomColor() {
			// GetRand is given MAX_MARBLE_COLOR - 1 as the upper bound. The per-stage max colour
			// count therefore restricts picks to the first entries of mMakeMarbleColors, in the
			// order they were added in OnInit.
			int idx	= Math.GetRand( 0, MAX_MARBLE_COLOR - 1 );
			return mMakeMarbleColors[ idx ];
		}

		/// <summary>
		/// GetRange needs MAX_MARBLE_COLOR to be no larger than mMakeMarbleColors.Count, which is
		/// five after OnInit.
		/// </summary>
		public eCOLOR_TYPE GetExistRandomColor() {
			eCOLOR_TYPE	ret = eCOLOR_TYPE.RED;
			bool	isSet = false;
			// This loops until it finds a colour that is still on the track. If none of the
			// allowed colours remain, the first draw is taken.
			bool	isNone	= !mMakeMarbleColors.GetRange( 0, MAX_MARBLE_COLOR ).Exists( mBubbleMgr.IsExistColor );
			while( false == isSet ) {
				ret	= GetRandomColor();
				if( isNone || mBubbleMgr.IsExistColor( ret ) ) {
					isSet = true;
					break;
				}
			}
			return ret;
		}

		
		// EventSystem에서 처리함
		void			SetEnablePauseButton( bool _b ) {
			mPauseButton.enabled		= _b;
			mPauseButtonGamma.SetActive( !_b );
		}
		
		// 백키를 누르면 팝업이 나옴
		public override void ClickBack() {
			if( mPopupContinue.IsShow ) {
				mPopupContinue.ClickBack();
			} else if( mPopupGameOver.IsShow ) {
				mPopupGameOver.ClickBack();
			} else {
				ClickPause( true );
			}
		}

		/// <summary>
		/// Opens the pause popup. _key is true for the back key, which during a tutorial step skips
		/// the tutorial instead of pausing.
		/// </summary>
		public void ClickPause( bool _key ) {
			if( !IsStart || IsStageClear || IsGameOver || IsPause ) {
				return;
			}

			// Once a tutorial step is showing, pausing is refused; only the back key acts,
			// completing the tutorial.
			if( eTUTORIAL_TYPE.NONE != TutorialType && TutorialStep >= 1 ) {
				if( _key ) {
					TutorialComplete();
				}
				return;
			}
			
			SndMgr.PlayEff( eSOUND_TYPE.FX_MARBLE_CHANGE );

			GamePause();

			// The event-system flag is saved so closing the popup restores whatever state the game
			// was in before pausing.
			var	isEventSystem	= WNDMgr.Instance.IsEnableEventSystem;
			WNDMgr.Instance.IsEnableEventSystem	= true;
			SndMgr.PauseBgm( SndMgr.CURR_BGM );
			var	popup	= Popup.Make<PopupPause>( "PopupPause" );
			popup.Init( delegate() {
				SndMgr.ResumeBgm( SndMgr.CURR_BGM );
				WNDMgr.Instance.IsEnableEventSystem	= isEventSystem;
				GameResume();
			}, GoMenu );
		}
		
		/// <summary>
		/// Freezes both Unity time and the marble clock, and stops play time, so nothing advances
		/// while a popup is up.
		/// </summary>
		public void GamePause() {
			IsPause	= true;

			// Captured before forcing 0 so GameResume restores the real value; calling this twice
			// in a row would store 0, which ClickPause avoids through IsPause.
			BubbleMgrPrevTimeScale	= BubbleMgr.TimeScale;
			Time.timeScale			= 0;
			BubbleMgr.TimeScale		= 0;
			StopPlayTimeClock();
			
			if( mCannon.IsItemUsing ) {
				mCannon.SetItemUseReady();
			}

			SetEnablePauseButton( false );
		}
		
		/// <summary>
		/// Time.timeScale always returns to 1, whatever it was before GamePause.
		/// </summary>
		public void GameResume() {
			IsPause	= false;

			Time.timeScale			= 1;
			BubbleMgr.TimeScale		= BubbleMgrPrevTimeScale;
			StartPlayTimeClock();


			if( mCannon.IsItemUsing ) {
				mCannon.SetItemUseReady();
			}
			
			SetEnablePauseButton( true );
		}

		/// <summary>
		/// Intro sequence for a stage: optionally rebuilds the saved line image, loads effects,
		/// fades in, shows the mission screen, waits for marbles, then unlocks the cannon. _isSave
		/// and _isBanner are true only when a new map was loaded.
		/// </summary>
		IEnumerator GameStart( bool _isSave, bool _isBanner ) {
			// A seriality tutorial still waiting from the last run must not fire into the new one.
			if( null != mCoroutineTutorial ) {
				StopCoroutine( mCoroutineTutorial );
			}
			mCoroutineTutorial = null;
			mGroupWarning.SetActive( false );

			WNDMgr.Instance.IsEnableEventSystem	= false;

			// IsStageClear is held true during the intro so ClickPause, SetVisibleWarning and
			// CheckStageClear do nothing until play starts.
			IsStageClear	= true;
			IsStart			= false;
			IsGearAnim		= false;

			// 버블 세이브는 옵션으로 켠다
			if( _isSave ) {
				// The old saved line sprite is destroyed and memory collected before the line
				// camera renders a new one into mSaveLine; the live background is hidden
				// afterwards.
				if( null != mSaveLine.sprite ) {
					GameObject.Destroy( mSaveLine.sprite );
				}
				mSaveLine.sprite	= null;
				System.GC.Collect();
				yield return Resources.UnloadUnusedAssets();

				mLineCamera.IsActive	= true;
				yield return StartCoroutine( mLineCamera.InitSaveBuf( mSaveLine ) );

				mLineCamera.IsActive	= false;
				mMapMgr.HideBackground();
			}

			yield return StartCoroutine( mEffMgr.Init() );

			System.GC.Collect();
			yield return Resources.UnloadUnusedAssets();
			
			yield return StartCoroutine( FadeObj.Instance.FadeOut() );


			// 배너 갱신
			if( _isBanner ) {
				AdsMgr.Instance.RequestBanner( AdsMgr.eBANNER_TYPE.banner, true, 0 );
			}
			
			yield return OBJ.EndOfFrame;
			
			// Play time restarts from zero here, after loading and fading, so loading time is not
			// counted.
			PLAY_TIME	= 0;
			SetPlayTime( 0 );
			mRealTimeSinceStart	= Time.realtimeSinceStartup;
			StartPlayTimeClock();

			mTextTutorial.IsActive	= false;
			SetVisibleGamma( false, TUTORIAL_Z );
			mCannon.enabled			= false;
			mCannon.IsLock			= true;
			mCannon.SetVisibleGuideLine( false );

			// 미션 화면
			mStageMission.IsActive	= true;
			// The mission screen is started in parallel and polled, rather than awaited, until it
			// reports IsFinish.
			StartCoroutine( mStageMission.Show( mMissionLists ) );
			while( !mStageMission.IsFinish ) {
				yield return OBJ.EndOfFrame;
			}
			mGroupUICanvas.SetActive( false );
			
			// From here the stage counts as started: pause works and the cannon is enabled, but it
			// stays locked until marbles are ready.
			IsStart					= true;
			IsStageClear			= false;
			SetEnablePauseButton( true );
			mCannon.enabled			= true;

			// n초후 게임 스타트
			mBubbleMgr.Init();
			// BubbleMgr.Init is polled until IsReady, so the cannon cannot fire at a track that is
			// still being filled.
			while( !mBubbleMgr.IsReady ) {
				yield return OBJ.EndOfFrame;
			}

			yield return OBJ.EndOfFrame;
			// Step 1 of a tutorial appears immediately; ShowTutorial ignores it when no tutorial
			// is set.
			ShowTutorial( 1, 0.5f );
			
			mCannon.IsLock			= false;
			mCannon.SetVisibleGuideLine( true );

			if( eTUTORIAL_TYPE.NONE != TutorialType ) {
				mCannon.ResetBullet( TutorialData.GetLauncherColor( mTutorialData ) );

				// 스킬 게이지 튜토리얼인 경우
				if( eTUTORIAL_TYPE.SKILL_GAUGE == TutorialType ) {
					// The skill-gauge tutorial starts with one less than SKILL_GAUGE_NUM added to
					// the gauge.
					mCannon.AddGauge( (int)(BALANCE_DATA.SKILL_GAUGE_NUM - 1) );
				}
			} else {
				mCannon.ResetBullet( eCOLOR_TYPE.NONE );
			}

			UICameraDepthUp();
		}

		/// <summary>
		/// Runs once per failure: freezes marbles and cannon, stops the clock and opens the
		/// continue popup.
		/// </summary>
		public void GameOver() {
			if( IsGameOver ) {
				return;
			}

			SetEnablePauseButton( false );
			SndMgr.PlayBgm( eSOUND_TYPE.BG_MISSION_FAILED );
			IsGameOver	= true;
			BubbleMgr.TimeScale	= 0;
			mCannon.Stop();
			
			StopPlayTimeClock();
			Pause();

			WNDMgr.Instance.IsEnableEventSystem	= true;
			// The first callback continues the stage; the second opens the game-over popup with
			// star count and score, which leads to the menu or a retry.
			mPopupContinue.Init( delegate() {
				GameContinue();
			}, delegate() {
				mPopupGameOver.Init( GetStar(), SCORE, delegate() {
					GoMenu();
				}, delegate() {
					ResetGame();
				});
			});
			
			// 게임 종료 이벤트
			if( MODE_NORMAL == MODE ) {
				Flurry.SendEvent( "STAGEFAIL", "stage", STAGE.ToString() );
			} else {
				Flurry.SendEvent( "STAGEFAIL_TURN", "stage", STAGE.ToString() );
			}
		}

		/// <summary>
		/// Resumes after a paid continue: unfreezes, rewinds marbles by balance-table speed and
		/// seconds, restarts the clock and restores the stage BGM if it has one.
		/// </summary>
		void GameContinue() {
			if( MODE_NORMAL == MODE ) {
				Flurry.SendEvent( "STAGECONTINUE", "stage", STAGE.ToString() );
			} else {
				Flurry.SendEvent( "STAGECONTINUE_TURN", "stage", STAGE.ToString() );
			}

			WNDMgr.Instance.IsEnableEventSystem	= false;
			SetEnablePauseButton( true );
			
			Resume();

			IsGameOver	= false;
			mBubbleMgr.RewindBubbles( BalanceData.GetValue( eBALANCE_TYPE.CONTINUE_REWIND_SPD ), BalanceData.GetValue( eBALANCE_TYPE.CONTINUE_REWIND_SEC ) );
			StartPlayTimeClock();

			SndMgr.StopBgm( eSOUND_TYPE.BG_MISSION_FAILED );
			// BGM_ID maps straight to eSOUND_TYPE; NONE means the stage keeps the current music.
			var	bgm	= (eSOUND_TYPE)mStageData.BGM_ID;
			if( eSOUND_TYPE.NONE != bgm && !SndMgr.IsPlayingBgm( bgm ) ) {
				SndMgr.StopBgm( SndMgr.CURR_BGM );
				SndMgr.PlayBgm( bgm, true );
			}
		}

		/// <summary>
		/// Marks the stage cleared once, locks the cannon, stops mission icon coroutines and hands
		/// off to UpdateStageClear for the result sequence and save.
		/// </summary>
		public void StageClear() {
			if( IsStageClear ) {
				return;
			}
			
			SetEnablePauseButton( false );

			StopPlayTimeClock();
			IsStageClear	= true;
			mCannon.IsLock	= true;
			mCannon.SetVisibleGuideLine( false );
			for( int n = 0; n < mMissionObjs.Count; ++n ) {
				mMissionObjs[ n ].StopAllCoroutines();
			}

			StartCoroutine( UpdateStageClear() );
			
			// 게임 종료 이벤트
			if( MODE_NORMAL == MODE ) {
				Flurry.SendEvent( "STAGESUCCESS", "stage", STAGE.ToString() );
			} else {
				Flurry.SendEvent( "STAGESUCCESS_TURN", "stage", STAGE.ToString() );
			}
		}

		/// <summary>
		/// Bonus is the stage's 3-star score times a factor picked by play time: under 60 s uses
		/// TIME_BONUS_1M, 130 s uses TIME_BONUS_3M, 180 s or more uses TIME_BONUS_4M.
		/// </summary>
		int	GetTimeBonus() {
			float	timeBonus	= mStageData.STAR3_SCORE;
			if( 60 > PLAY_TIME ) {
				timeBonus	*= BALANCE_DATA.TIME_BONUS_1M;
			} else if( 120 > PLAY_TIME ) {
				timeBonus	*= BALANCE_DATA.TIME_BONUS_2M;
			} else if( 180 > PLAY_TIME ) {
				timeBonus	*= BALANCE_DATA.TIME_BONUS_3M;
			} else {
				timeBonus	*= BALANCE_DATA.TIME_BONUS_4M;
			}
			
			return Mathf.RoundToInt( timeBonus );
		}
		
		// 스테이지 클리어
		IEnumerator UpdateStageClear() {
			// 효과가 보이고 난 후에 클리어 조건이 맞으면 다른 효과들도 보여주자
			while( IsTutorialShowing || mCannon.IsItemUsing ) {		// 튜토리얼 대사와 아이템 효과가 끝나기를 기다림
				yield return OBJ.EndOfFrame;
			}
			// Waits for pending removals and effects so the bonus is added on a settled board.
			while( !mBubbleMgr.IsProcessFinish() ) {				// 랜덤 아이템 폭발, 효과 등의 후처리 동안 기다림
				yield return OBJ.EndOfFrame;
			}
			// The marble clock is stopped; the waits that follow use real time.
			BubbleMgr.TimeScale	= 0;
			yield return new WaitForSecondsRealtime( 0.5f );

			SndMgr.StopBgm( SndMgr.CURR_BGM );
			SndMgr.PlayBgm( eSOUND_TYPE.BG_MISSION_SUCCESS, false );

			// PLAY_TIME is final here because StageClear already stopped the clock.
			int		time_bonus	= GetTimeBonus();

			mAnimComplete.SELF.parent.gameObject.SetActive( true );

			mAnimComplete.IsActive		= true;
			mAnimComplete.IsStopHide	= false;
			mAnimComplete.Play( "ef_text_result00", Vector3.zero, null ); yield return new WaitForSecondsRealtime( 0.5f );

			mAnimTimeBonus.IsActive		= true;
			mAnimTimeBonus.IsStopHide	= false;
			mAnimTimeBonus.Play( "ef_text_result01", Vector3.zero, null ); yield return new WaitForSecondsRealtime( 0.2f );

			mAnimTimeBonusScore.IsActive		= true;
			mAnimTimeBonusScore.IsStopHide		= false;
			mAnimTimeBonusScore.Play( "ef_text_result02", Vector3.zero, null );
			mImgNumAnimTimeBonusScore.Set( 0 );yield return new WaitForSecondsRealtime( 0.3f );
			// The bonus counts up in at most 30 frames of one tenth each. Example: 1234 gives
			// steps of 123; ten steps add 1230 and the last 4 is added after the loop. A bonus
			// under 10 steps by 1.
			int		time_bonus_offset	= time_bonus / 10;
			if( 1 > time_bonus_offset ) {
				time_bonus_offset	= 1;
			}
			int		total_time_bonus	= 0;
			for( int n = 0; n < 30; ++n ) {
				if( 0 <= time_bonus - time_bonus_offset ) {
					time_bonus			-= time_bonus_offset;
					total_time_bonus	+= time_bonus_offset;
					mImgNumAnimTimeBonusScore.Set( total_time_bonus );
					AddScore( time_bonus_offset );
					RefreshUI();
				}
				yield return OBJ.EndOfFrame;
			}
			// Adds the remainder the tenth-sized steps could not cover, so the full bonus always
			// reaches the score.
			if( 0 < time_bonus ) {
				mImgNumAnimTimeBonusScore.Set( total_time_bonus + time_bonus );
				AddScore( time_bonus );
				RefreshUI();
				yield return OBJ.EndOfFrame;
			}

			yield return new WaitForSecondsRealtime( STAGE_CLEAR_ANI_TIME );

			HideCompleteAnim();
			
			// Gears are reversed and spun at STAGE_CLEAR_TIME_SCALE while BubbleMgr plays its
			// clear sequence; the delayed callback reverses them again, restoring the original
			// direction at speed 1.
			IsGearAnim	= true;
			Time.timeScale			= 1;
			AnimRotate[]	rot_anims = mMapMgr.GetAnimRotates();
			for( int n = 0; n < rot_anims.Length; ++n ) {
				AnimRotate	rot_anim = rot_anims[ n ];
				rot_anim.Clockwise		= !rot_anim.Clockwise;
				rot_anim.TimeScale		= STAGE_CLEAR_TIME_SCALE;
				rot_anim.StartRotate();
			}
			yield return StartCoroutine( mBubbleMgr.StageClear() );

			SndMgr.StopEff( eSOUND_TYPE.FX_SETTLEMENT );

			BubbleMgr.TimeScale		= 0;
			// 스테이지 클리어, 세이브
			int	mode	= MODE;
			int	gold = 0;
			// 골드는 중복으로 받지 못한다
			if( PlayerData.GetStageScore( mode, STAGE ) <= 0 ) {
				gold	= GetGold();
				PlayerData.AddGold( gold );
			}
			// The score is written after the gold check, so the check sees the record from before
			// this clear.
			PlayerData.SetStageScore( mode, STAGE, SCORE );
			PlayerData.SetAchievement( eACHIEVEMENT_TYPE.TOTAL_STAR, PlayerData.GetTotalStageStar() );
			PlayerData.Save();

			// After one real second the clocks and gears are restored and the result popup opens
			// with event input enabled.
			StartCoroutine( WaitForDelayRealtime( 1f, delegate() {
				Time.timeScale			= 1;
				BubbleMgr.TimeScale		= 1;
				for( int n = 0; n < rot_anims.Length; ++n ) {
					AnimRotate	rot_anim = rot_anims[ n ];
					rot_anim.Clockwise		= !rot_anim.Clockwise;
					rot_anim.TimeScale		= 1;
					rot_anim.StartRotate();
				}
				WNDMgr.Instance.IsEnableEventSystem	= true;

				mPopupStageClear	= Popup.Make<PopupStageClear>( "PopupStageClear" );
				// The next-stage button is only offered while a later stage exists.
				if( STAGE < StageData.MAX_CNT ) {
					mPopupStageClear.Init( GetStar(), SCORE, (int)PLAY_TIME, gold, GoMenu, ResetGame, GoNextStage );
				} else {
					mPopupStageClear.Init( GetStar(), SCORE, (int)PLAY_TIME, gold, GoMenu, ResetGame );
				}

				// On clearing stage 15 the review popup shows once; IsReview is saved so it never
				// shows again.
				if( 15 == STAGE && !PlayerData.IsReview ) {
					PlayerData.IsReview	= true;
					PlayerData.Save();
					
					var	pop		= Popup.Make<PopupReview>( "PopupReview" );
					pop.Init( false );
				}
			}) );
		}
		
		/// <summary>
		/// Leaves to the menu: drops the banner, reports scores and achievements, then after the
		/// fade hides popups and switches state.
		/// </summary>
		void GoMenu() {
			AdsMgr.Instance.DestroyBanner( AdsMgr.eBANNER_TYPE.banner );
			PlayerData.ReportLeaderboards();

			// 도전과제 리포트를 보낸다
			PlayerData.ReportAchievements( null );

			FadeObj.Instance.StartFadeIn( 0, delegate() {
				if( null != mPopupStageClear ) {
					mPopupStageClear.Hide( false );
				}
				mPopupStageClear	= null;
				if( null != mPopupGameOver ) {
					mPopupGameOver.Hide();
				}
				Menu.IsShowInterstitialAd	= true;
				WNDMgr.Instance.SetState( WNDMgr.eSTATE.MENU );
			});
		}

		/// <summary>
		/// Common teardown before a retry or next stage: fades out, frees sound, effects and
		/// resources, hides popups, waits for the interstitial ad check to finish, reports, then
		/// calls _callback.
		/// </summary>
		IEnumerator ProcessStageEnd( System.Action _callback ) {
			SndMgr.StopBgm( eSOUND_TYPE.BG_MISSION_COMPLETE );
			SndMgr.StopBgm( eSOUND_TYPE.BG_MISSION_FAILED );

			yield return StartCoroutine( FadeObj.Instance.FadeIn( 1 ) );
			SndMgr.Free();
			mEffMgr.Free();
			ResMgr.FreeAll();
			System.GC.Collect();
			yield return Resources.UnloadUnusedAssets();

			if( null != mPopupStageClear ) {
				mPopupStageClear.Hide( false );
			}
			mPopupStageClear	= null;
			if( null != mPopupGameOver ) {
				mPopupGameOver.Hide();
			}

			// Menu.CheckShowInterstitialAd signals through the callback; the loop below waits for
			// it.
			IsShowInterstitialAd	= false;
			Menu.CheckShowInterstitialAd( delegate() {
				IsShowInterstitialAd	= true;
			});
			while( !IsShowInterstitialAd ) {
				yield return OBJ.EndOfFrame;
			}

			yield return OBJ.EndOfFrame;

			PlayerData.ReportLeaderboards();
			
			// 도전과제 리포트를 보낸다
			PlayerData.ReportAchievements( delegate() {
				if( WNDMgr.eSTATE.GAME == WNDMgr.mState ) {
					if( PlayerData.IsWillAchievementPopup ) {
						// When an achievement popup is pending the banner request gets 3 as its
						// last argument, otherwise 0.
						AdsMgr.Instance.RequestBanner( AdsMgr.eBANNER_TYPE.banner, true, 3 );
					} else {
						AdsMgr.Instance.RequestBanner( AdsMgr.eBANNER_TYPE.banner, true, 0 );
					}
				}
			});

			_callback();
		}


		/// <summary>
		/// Retry from the popups: resumes the window, then ProcessStageEnd calls WaitForResetGame.
		/// </summary>
		public void ResetGame() {
			Resume();

			StartCoroutine( ProcessStageEnd(WaitForResetGame) );
		}
		
		/// <summary>
		/// Restarts the same stage on the map already loaded, so the saved line image is reused and
		/// no banner is requested.
		/// </summary>
		void WaitForResetGame() {
			Clear();
			InitStage( false );
			InitMission();
			RefreshUI();
			StartCoroutine( GameStart( false, false ) );
		}
		
		/// <summary>
		/// The result popup's next-stage button; ProcessStageEnd then calls WaitForGoNextStage.
		/// </summary>
		void GoNextStage() {
			StartCoroutine( ProcessStageEnd(WaitForGoNextStage) );
		}
		
		/// <summary>
		/// The old map is destroyed before Clear, then STAGE advances and InitStage(true) loads the
		/// new map, which GameStart renders into a new saved line.
		/// </summary>
		void WaitForGoNextStage() {
			if( null != mMapMgr ) {
				GameObject.Destroy( mMapMgr.gameObject );
			}
			mMapMgr		= null;

			Clear();
			STAGE++;
			
			InitStage( true );
			InitMission();
			RefreshUI();
			StartCoroutine( GameStart( true, false ) );
		}

		/// <summary>
		/// Star count for the current SCORE from StageData.GetStar; 0 when no stage data is loaded.
		/// </summary>
		int	GetStar() {
			if( null != mStageData ) {
				return StageData.GetStar( mStageData, SCORE );
			}
			return 0;
		}
		int	GetGold() {
			if( null != mStageData ) {
				return mStageData.REWARD;
			}
			return 0;
		}
		
		/// <summary>
		/// Negative values clamp to 0 and give no bonus. Combo n adds (n - 1) times COMBO_BONUS, so
		/// combo 3 with a bonus of 10 adds 20 and combo 1 adds nothing.
		/// </summary>
		public void SetCombo( int _a ) {
			if( 0 > _a ) {
				_a	= 0;
			}
			Combo	= _a;
			if( 0 < Combo ) {
				AddScore( (Combo-1) * BALANCE_DATA.COMBO_BONUS );
			}
		}
		
		/// <summary>
		/// Same rule as SetCombo with SERIAL_BONUS. In the seriality tutorial the first count above
		/// 1 also schedules tutorial step 2, once.
		/// </summary>
		public void SetSeriality( int _a ) {
			if( 0 > _a ) {
				_a	= 0;
			}
			SerialityCount	= _a;
			if( 0 < SerialityCount ) {
				AddScore( (SerialityCount-1) * BALANCE_DATA.SERIAL_BONUS );

				// 연속 타격 튜토리얼 처리
				if( eTUTORIAL_TYPE.SERIALITY == TutorialType && 1 < SerialityCount && null == mCoroutineTutorial ) {
					mCoroutineTutorial	= StartCoroutine( WaitForTutorialSeriality() );
				}
			}
		}

		/// <summary>
		/// Checks every second of scaled time while marbles are moving backwards, and shows step 2
		/// once they stop.
		/// </summary>
		IEnumerator WaitForTutorialSeriality() {
			// 버블이 후퇴하는 상태가 되면 튜토리얼로 넘어간다
			while( mBubbleMgr.IsBackBubble() ) {
				yield return new WaitForSeconds( 1f );
			}
			
			ShowTutorial( 2, 0.5f );
		}
		
		/// <summary>
		/// Indexed by the colour value modulo 10 in GetBubbleColor; values past the last entry use
		/// the first.
		/// </summary>
		static Color[]	BubbleColors = new Color[] {
			new Color32( 255, 255, 255, 255 ),
			new Color32( 255, 0, 0, 255 ),
			new Color32( 255, 132, 0, 255 ),
			new Color32( 0, 160, 255, 255 ),
			new Color32( 62, 255, 0, 255 ),
			new Color32( 209, 0, 255, 255 ),
			new Color32( 0, 0, 0, 255 ),
		};
		/// <summary>
		/// A colour and the same colour plus ten land on the same entry; InitMission builds magic
		/// target icons by adding ten to a base colour. Example: 12 becomes 2.
		/// </summary>
		public static Color GetBubbleColor( eCOLOR_TYPE _ecolor ) {
			byte	temp	= (byte)_ecolor;
			temp	%= 10;

			if( temp < BubbleColors.Length ) {
				return BubbleColors[ temp ];
			}
			return BubbleColors[ 0 ];
		}
		
		// mStageData, MissionData, MapName 셋팅
		void InitStage( bool _mapload ) {
			// Fallback star thresholds when STAGE is 0 or less; the map name is then left as it
			// was, and an empty name loads the map from the scene.
			STAR1_SCORE = 500;
			STAR2_SCORE = 1000;
			STAR3_SCORE = 2000;

			if( 0 < STAGE ) {
				mStageData = StageData.Get( MODE, STAGE );
				STAR1_SCORE = mStageData.STAR1_SCORE;
				STAR2_SCORE = mStageData.STAR2_SCORE;
				STAR3_SCORE = mStageData.STAR3_SCORE;
				// Per-stage settings overwrite the shared balance data, so MAX_MARBLE_COLOR
				// follows the stage's MARBLE_MAX from here on.
				BALANCE_DATA.m_MakeMarbleMaxColor	= mStageData.MARBLE_MAX;
				BALANCE_DATA.MARBLE_MOVE_SPD		= mStageData.MARBLE_SPD;
				BALANCE_DATA.MARBLE_ADD_LENGTH		= mStageData.MARBLE_NUM;
				MapName			= mStageData.STAGE_ID.ToString();
				mMissionLists	= StageData.GetMissionDatas( mStageData );
				

				// A tutorial is set up only for a positive TUTORIAL_ID; Clear has already reset it
				// to NONE.
				if( 0 < mStageData.TUTORIAL_ID ) {
					InitTutorial( (eTUTORIAL_TYPE)mStageData.TUTORIAL_ID );
				}
				
				// 변경할 배경음이 있다면 여기서 검사
				var	bgm	= (eSOUND_TYPE)mStageData.BGM_ID;
				if( eSOUND_TYPE.NONE != bgm && !SndMgr.IsPlayingBgm( bgm ) ) {
					SndMgr.StopBgm( SndMgr.CURR_BGM );
					SndMgr.PlayBgm( bgm, true );
				}
			}
			mImgNumStage.Set( STAGE );

			// A retry passes false and keeps the current map; the marbles are still rebuilt below.
			if( _mapload ) {
				LoadMap( MapName );
			}

			
			// 초기화
			if( eTUTORIAL_TYPE.NONE != TutorialType ) {
				// Tutorial stages place fixed marble types and colours from tutorial data; other
				// stages let BubbleMgr choose.
				mBubbleMgr.InitBubbles( TutorialData.GetMarbleTypes( mTutorialData ), TutorialData.GetMarbleColors( mTutorialData ) );
			} else {
				mBubbleMgr.InitBubbles( null, null );
			}
		}

		
		
		/// <summary>
		/// Returns the target object at _idx, shown. Only one copy of the prefab is added per call,
		/// so _idx may be at most the current child count.
		/// </summary>
		MissionObj GetMissionObj( int _idx ) {
			Transform	parent	= mBubbleTargetPrefab.parent;
			if( _idx >= parent.childCount ) {
				// 여기서 갯수 카운팅
				Transform	trans	= UnityEngine.Object.Instantiate<Transform>( mBubbleTargetPrefab );
				trans.SetParent( mBubbleTargetPrefab.parent );
				trans.localScale	= Vector3.one;
				trans.localPosition	= Vector3.zero;
				trans.SetAsLastSibling();
			}
			Transform	child	= parent.GetChild( _idx );
			child.gameObject.SetActive( true );

			return child.GetComponent<MissionObj>();
		}

		// 미션 초기화
		public void InitMission() {
			// Both target groups start hidden; the first mission type found decides which one is
			// shown.
			mTargetGroups[ 0 ].SetActive( false );
			mTargetGroups[ 1 ].SetActive( false );


			MissionObj	obj	= null;
			if( null != mMissionLists ) {
				if( null != mMissionObjs ) {
					mMissionObjs.Clear();
				}
				
				// 타겟 갯수만큼 오브젝트 보여주고 나머지는 숨김
				Transform	parent	= mBubbleTargetPrefab.parent;
				// All pooled targets are hidden first; only those fetched below are shown again.
				for( int n = 0; n < parent.childCount; ++n ) {
					parent.GetChild( n ).gameObject.SetActive( false );
				}

				// The prefab's own x is the first slot; later slots are offset from it.
				float	startPosOffsetX	= mBubbleTargetPrefab.localPosition.x;

				for( int n = 0; n < mMissionLists.Count; ++n ) {
					// 미션이 스코어 미션뿐이라면 통과
					MissionData	data	= mMissionLists[ n ];
					data.progress	= 0;
					mMissionLists[ n ]	= data;

					// A score mission switches to the score group and stops reading missions;
					// later entries are not shown.
					if( eMISSION_TYPE.SCORE == data.type ) {
						mTargetGroups[ 0 ].SetActive( false );
						mTargetGroups[ 1 ].SetActive( true );
						// "#,#" on a value of 0 prints nothing; the other targets use "#,#0" so 0
						// stays visible.
						mTextTargetScore.TEXT	= data.param.ToString( "#,#" );
						break;
					}

					// 스페셜 버블
					if( eMISSION_TYPE.RAINBOW <= data.type ) {
						// Special-bubble missions show one icon and stop; BubbleMgr also needs the
						// colour and the second mission's value, so this mission type needs at
						// least two entries in the list.
						eCOLOR_TYPE	color	= MissionData.GetColor( data.type );
						
						mTargetGroups[ 0 ].SetActive( true );
						obj	= GetMissionObj( 0 );
						obj.IsActive	= true;
						obj.Init( color, data.param.ToString( "#,#0" ) );
						mMissionObjs.Add( obj );

						// 블락 타격 우선탐색이 필요한 놈
						mBubbleMgr.MissionColor			= color;
						mBubbleMgr.MissionMarbleTerm	= mMissionLists[1].param;
						break;
					}
					
					// Marble missions show one icon per allowed colour with the count only on the
					// last, matching RefreshUI, which updates only the last object.
					if( eMISSION_TYPE.MARBLE == data.type ) {
						mTargetGroups[ 0 ].SetActive( true );
						
						int	len	= MAX_MARBLE_COLOR;
						for( int i = 0; i < len; ++i ) {
							obj	= GetMissionObj( i );
							obj.IsActive	= true;
							obj.POS	= new Vector3( startPosOffsetX + (0.4f * i), 0, 0 );
							if( i < len - 1 ) {
								obj.Init( mMakeMarbleColors[ i ], string.Empty );
							} else {
								obj.Init( mMakeMarbleColors[ i ], string.Format( "x{0:#,#}", data.param ) );
							}
							mMissionObjs.Add( obj );
						}
					} else if( eMISSION_TYPE.MARBLE_MAGIC == data.type ) {
						mTargetGroups[ 0 ].SetActive( true );
						
						int	len	= MAX_MARBLE_COLOR;
						for( int i = 0; i < len; ++i ) {
							obj	= GetMissionObj( i );
							obj.IsActive	= true;
							obj.POS	= new Vector3( startPosOffsetX + (0.4f * i), 0, 0 );
							if( i < len - 1 ) {
								obj.Init( mMakeMarbleColors[ i ] + 10, string.Empty );
							} else {
								obj.Init( mMakeMarbleColors[ i ] + 10, string.Format( "x{0:#,#}", data.param ) );
							}
							mMissionObjs.Add( obj );
						}
					} else if( eMISSION_TYPE.NONE != data.type ) {
						mTargetGroups[ 0 ].SetActive( true );
						// Ordinary missions use the mission index both for the pooled object and
						// its slot, so mMissionObjs[n] matches mMissionLists[n].
						obj	= GetMissionObj( n );
						obj.IsActive	= true;
						obj.POS	= new Vector3( startPosOffsetX + (TARGET_OFFSET_X * n), 0, 0 );
						obj.Init( MissionData.GetColor( data.type ), data.param.ToString( "#,#0" ) );
						mMissionObjs.Add( obj );
					}
				}
			}
		}
		
		// 버블을 제거하고 미션과 스코어를 계산
		public void AddRemoveBubble( eCOLOR_TYPE _color ) {
			AddRemoveMissionBubble( _color );
			
			mCannon.AddGauge( 1 );
			
			AddScore( BALANCE_DATA.MARBLE_SCORE );

			PlayerData.AddAchievementMarbleBreak( _color, 1 );
		}
		
		// 미션 버블만 제거함
		public void AddRemoveMissionBubble( eCOLOR_TYPE _color ) {
			// 미션 처리 추가
			if( null != mMissionLists ) {
				// Ordinary missions are matched by name: the colour's enum name must equal the
				// mission type's enum name.
				string	color	= _color.ToString();
				for( int n = 0; n < mMissionLists.Count; ++n ) {
					MissionData	data	= mMissionLists[ n ];
					// MARBLE counts any colour in the RED to PURPLE range; MARBLE_MAGIC counts any
					// colour Bubble.IsMagicColor accepts.
					if( eMISSION_TYPE.MARBLE == data.type ) {
						if( _color >= eCOLOR_TYPE.RED && _color <= eCOLOR_TYPE.PURPLE ) {
							// 빨노파초보 인지 일반블록이라는 것
							data.progress++;
							mMissionLists[ n ]	= data;
						}
					} else if( eMISSION_TYPE.MARBLE_MAGIC == data.type ) {
						if( Bubble.IsMagicColor( _color ) ) {
							data.progress++;
							mMissionLists[ n ]	= data;
						}
					} else if( color == data.type.ToString() ) {
						data.progress++;
						mMissionLists[ n ]	= data;
						
						// Special-bubble missions stop the search once matched, as InitMission,
						// RefreshUI and CheckStageClear also do.
						if( eMISSION_TYPE.RAINBOW <= data.type ) {
							break;
						}
					}
				}

				// In the black-marble tutorial, removing a black marble moves to step 2.
				if( eCOLOR_TYPE.BLACK == _color && eTUTORIAL_TYPE.BLACK == TutorialType ) {
					ShowTutorial( 2, 0.5f );
				}
			}
		}
		
		// 스코어 추가
		public void AddScore( int _score ) {
			SCORE	+= _score;
		}

		// 현재 진행현황을 업데이트
		public void RefreshUI() {
			if( null != mMissionLists ) {
				if( mTargetGroups[ 0 ].activeSelf ) {
					for( int n = 0; n < mMissionLists.Count; ++n ) {
						MissionData	data	= mMissionLists[ n ];
						// Remaining count is target minus progress, floored at 0 once the target
						// is passed.
						int	cnt	= data.param - data.progress;
						if( 0 > cnt ) {
							cnt	= 0;
						}

						// Marble missions update only the last icon, the only one InitMission gave
						// a label.
						if( eMISSION_TYPE.MARBLE == data.type || eMISSION_TYPE.MARBLE_MAGIC == data.type ) {
							mMissionObjs[ mMissionObjs.Count - 1 ].SetValue( cnt.ToString( "#,#0" ) );
						} else {
							mMissionObjs[ n ].SetValue( cnt.ToString( "#,#0" ) );

							// 레인보우라면 여기까지
							if( eMISSION_TYPE.RAINBOW <= data.type ) {
								break;
							}
						}
					}
				} else {
					for( int n = 0; n < mMissionLists.Count; ++n ) {
						MissionData	data	= mMissionLists[ n ];
						// With the score group shown, the first score mission sets the
						// "score/target" text.
						if( eMISSION_TYPE.SCORE == data.type ) {
							mTextTargetScore.TEXT	= string.Format( "{0}/{1}", SCORE, data.param );
							break;
						}
					}
				}
			}
			
			
			mImgNumScore.Set( SCORE );

			// The gauge fills in three linear pieces: 0 to star1 spans 0 to 20/62, star1 to star2
			// up to 38/62, star2 to star3 up to 53/62, and star3 or more fills it. Example with
			// 500/1000/2000: score 750 gives 20/62 + 18/62 × 0.5 ≈ 0.468.
			float	score	= SCORE;
			float	star1	= STAR1_SCORE;
			float	star2	= STAR2_SCORE;
			float	star3	= STAR3_SCORE;

			float	base1	= 20f / 62f;
			float	base2	= 38f / 62f;
			float	base3	= 53f / 62f;
			float	ret		= 1;
			if( score < star1 ) {
				ret	= base1 * (score / star1);
			} else if( score < star2 ) {
				ret	= base1 + (base2 - base1) * (score-star1) / (star2-star1);
			} else if( score < star3 ) {
				ret	= base2 + (base3 - base2) * (score-star2) / (star3-star2);
			}
			// Anything at or past the third-star point jumps to the full width of 1; negative
			// values clip to 0.
			if( 0 >= ret ) {
				ret = 0;
			} else if( base3 <= ret ) {
				ret = 1;
			}
			mScoreGauge.ClipRect	= new Rect( 0, 0, ret, 1 );
			
			return;
		}
		
		// 스테이지 클리어 조건을 만족했는지 검사
		public bool	CheckStageClear() {
			// 튜토리얼 단계이면 클리어 미션은 검사하지 않음
			if( eTUTORIAL_TYPE.NONE != TutorialType ) {
				// During a tutorial the stage can never clear, whatever the missions say.
				return false;
			}

			if( IsStageClear ) {
				return true;
			}
			
			if( null != mMissionLists ) {
				if( mTargetGroups[ 0 ].activeSelf ) {
					// Counts missions whose progress has reached the target; all must be met to
					// clear.
					int	success	= 0;
					
					for( int n = 0; n < mMissionLists.Count; ++n ) {
						MissionData	data	= mMissionLists[ n ];
						if( data.progress >= data.param ) {
							success++;

							// A met special-bubble mission sets the count to 2, which clears lists
							// of up to two entries.
							if( eMISSION_TYPE.RAINBOW <= data.type ) {
								// 블락이면 이거 하나만 검사
								success	= 2;
								break;
							}
						}
					}
					
					// 모든 조건을 만족
					if( success >= mMissionLists.Count ) {
						// The final counts are drawn before StageClear locks the game.
						RefreshUI();
						StageClear();
						return true;
					}
				} else {
					// With the score group, clearing needs only SCORE to reach a score mission's
					// target.
					for( int n = 0; n < mMissionLists.Count; ++n ) {
						MissionData	data	= mMissionLists[ n ];
						if( eMISSION_TYPE.SCORE == data.type && SCORE >= data.param ) {
							RefreshUI();
							StageClear();
							return true;
						}
					}
				}
			}

			return false;
		}
		
		// 동시에 여러버블 제거가 필요할 때
		public void RemoveBubbles( List<Bubble> _list ) {
			for( int n = 0; n < _list.Count; ++n ) {
				mBubbleMgr.StartRemoveAnim( _list[ n ] );
			}
		}
		
		// 혼란 마블 반환
		public eCOLOR_TYPE	GetDisturber() {
			if( null != mStageData ) {
				// A draw from GetRand(1, 100) at or below DISTURBER_CHN returns the stage's
				// disturber colour; otherwise, and with no stage data, NONE.
				int	rand	= Math.GetRand( 1, 100 );
				if( rand <= mStageData.DISTURBER_CHN ) {
					return DataMgr.StringToColor( mStageData.DISTURBER_TYPE );
				}
			}
			return eCOLOR_TYPE.NONE;
		}

		// 가림막 설정
		public void SetVisibleGamma( bool _b, float _z ) {
			Vector3	pos	= mGamma.localPosition;
			pos.z	= _z;
			mGamma.localPosition	= pos;
			mGamma.gameObject.SetActive( _b );
		}

		public void InitTutorial( eTUTORIAL_TYPE _type ) {
			// Resets the marble clock to 1 and the step to 0. A type whose data has no positive
			// TUTORIAL_ID falls back to NONE.
			BubbleMgr.TimeScale	= 1;

			TutorialStep	= 0;
			TutorialType	= _type;
			if( eTUTORIAL_TYPE.NONE != _type ) {
				mTutorialData	= TutorialData.Get( _type );
				if( 0 >= mTutorialData.TUTORIAL_ID ) {
					TutorialType	= eTUTORIAL_TYPE.NONE;
				}
			}

			HideTutorial();
		}

		public void ShowTutorial( int _step, float _delay = 0.5f ) {
			// Steps only move forward: a step at or below the current one is ignored.
			if( eTUTORIAL_TYPE.NONE == TutorialType || TutorialStep >= _step ) {
				return;
			}
			TutorialStep	= _step;

			HideTutorial();

			// 튜토리얼 시작은 바로 보여줘야 한다
			StartCoroutine( WaitForShowTutorial( _step, (_step>1) ? _delay : 0 ) );
		}

		/// <summary>
		/// Shows a tutorial step after _delay real seconds: enables touch input, stops the clock,
		/// freezes marbles, shows the cover and text. Step 1 adds the skip button and a hint for
		/// the tutorial type.
		/// </summary>
		IEnumerator WaitForShowTutorial( int _step, float _delay ) {
			if( eTUTORIAL_TYPE.NONE == TutorialType ) {
				yield break;
			}

			if( eTUTORIAL_TYPE.NONE != TutorialType ) {
				// 화면 터치 이벤트 TouchDispatcher가 막고 있다
				WNDMgr.Instance.IsEnableEventSystem	= true;

				// Play time is not counted while a tutorial is showing; TutorialComplete restarts
				// it.
				StopPlayTimeClock();
				
				if( 0 < _delay ) {
					yield return new WaitForSecondsRealtime( _delay );
				}
				mGroupUICanvas.SetActive( true );
				
				mTutorialGroup.SetActive( true );
				mTutorialGamma.SetActive( false );
				mTutorialSkip.SetActive( false );
				mTutorialFingerClick.gameObject.SetActive( false );
				mTutorialFingerDragDown.SetActive( false );
				mTutorialFingerDragUp.SetActive( false );
				// Marbles freeze while the text is up; TutorialComplete sets their clock back to 1
				// through InitTutorial.
				BubbleMgr.TimeScale	= 0;
				
				SetVisibleGamma( true, TUTORIAL_Z );
				
				mTextTutorial.IsActive			= true;
				mTextTutorial.TEXT	= TutorialData.GetText( mTutorialData, _step );
				
				// Only step 1 shows the skip button and a finger hint; later steps show text,
				// except ITEM, which points at the item button.
				if( 1 == _step ) {
					mTutorialGamma.SetActive( false );
					mTutorialSkip.SetActive( true );

					if( eTUTORIAL_TYPE.ITEM == TutorialType ) {
						mTutorialFingerDragDown.SetActive( true );
					} else if( eTUTORIAL_TYPE.SWAP_BULLET == TutorialType ) {
						mTutorialFingerDragUp.SetActive( true );
					} else if( eTUTORIAL_TYPE.SKILL_GAUGE == TutorialType ) {
						ShowTutorialFingerClick( mCannon.SELF.position.x + 0.3f, mCannon.SELF.position.y - 0.5f );
					} else {
						ShowTutorialFingerClick( mCannon.SELF.position.x + 0.3f, mCannon.SELF.position.y );
					}

					
					// ACTIVE_MARBLE values are 1-based with 0 meaning unused; each one converts to
					// a live-marble index.
					List<int>	active_marbles	= new List<int> {};
					if( 0 < mTutorialData.ACTIVE_MARBLE1 ) {
						active_marbles.Add( mTutorialData.ACTIVE_MARBLE1 - 1 );
					}
					if( 0 < mTutorialData.ACTIVE_MARBLE2 ) {
						active_marbles.Add( mTutorialData.ACTIVE_MARBLE2 - 1 );
					}
					if( 0 < mTutorialData.ACTIVE_MARBLE3 ) {
						active_marbles.Add( mTutorialData.ACTIVE_MARBLE3 - 1 );
					}
					for( int n = 0; n < active_marbles.Count; ++n ) {
						// Highlighted marbles are moved to z 0, out of the group's depth of 5 and
						// away from the cover at TUTORIAL_Z.
						Bubble	bub		= mBubbleMgr.GetLiveBubble( active_marbles[ n ] );
						Vector3	pos	= bub.SELF.position;
						pos.z	= 0;
						bub.SELF.position	= pos;
					}
					active_marbles	= null;
				} else if( eTUTORIAL_TYPE.ITEM == TutorialType ) {
					ShowTutorialFingerClick( mCannon.TutorialItemButtonPos.x + 0.1f, mCannon.TutorialItemButtonPos.y );
				}
			}
		}
		
		public void HideTutorial() {
			mGroupUICanvas.SetActive( false );
			
			mTutorialGroup.SetActive( false );
			mGamma.gameObject.SetActive( false );
			mTutorialFingerClick.gameObject.SetActive( false );
		}

		// 튜토리얼 가림막은 클릭하면 숨겨짐
		public void ClickGamma() {
			// From step 2 a tap on the cover ends the tutorial, except in the ITEM tutorial.
			if( 2 <= TutorialStep && eTUTORIAL_TYPE.ITEM != TutorialType ) {
				TutorialComplete();
			}
		}

		// 튜토리얼 스킵 버튼을 누르면 처리
		public void ClickTutorialSkip() {
			SndMgr.PlayEff( eSOUND_TYPE.FX_MARBLE_CHANGE );
			TutorialComplete();
		}

		/// <summary>
		/// In the chameleon tutorial each highlighted marble is brought to z 0 and fixed to the
		/// launcher's tutorial colour.
		/// </summary>
		public void TutorialMarbleColorFixed() {
			if( eTUTORIAL_TYPE.CHAMELEON == TutorialType ) {
				List<int>	active_marbles	= new List<int> {};
				if( 0 < mTutorialData.ACTIVE_MARBLE1 ) {
					active_marbles.Add( mTutorialData.ACTIVE_MARBLE1 - 1 );
				}
				if( 0 < mTutorialData.ACTIVE_MARBLE2 ) {
					active_marbles.Add( mTutorialData.ACTIVE_MARBLE2 - 1 );
				}
				if( 0 < mTutorialData.ACTIVE_MARBLE3 ) {
					active_marbles.Add( mTutorialData.ACTIVE_MARBLE3 - 1 );
				}
				for( int n = 0; n < active_marbles.Count; ++n ) {
					Bubble	bub		= mBubbleMgr.GetLiveBubble( active_marbles[ n ] );
					Vector3	pos	= bub.SELF.position;
					pos.z	= 0;
					bub.SELF.position	= pos;
					bub.StopChangeColor( TutorialData.GetLauncherColor( mTutorialData ) );
				}
				active_marbles	= null;
			}
		}
		
		/// <summary>
		/// Ends any tutorial: blocks touch input again, hides the item button in the ITEM tutorial,
		/// resets to NONE and restarts the clock.
		/// </summary>
		public void TutorialComplete() {
			// 화면 터치 이벤트를 막는다
			WNDMgr.Instance.IsEnableEventSystem		= false;

			if( eTUTORIAL_TYPE.ITEM == TutorialType ) {
				mCannon.HideItemButton();
			}
			
			// InitTutorial also sets BubbleMgr.TimeScale back to 1 and hides the cover and text.
			InitTutorial( eTUTORIAL_TYPE.NONE );
			StartPlayTimeClock();
		}

		/// <summary>
		/// Moves the finger hint to a world x and y, keeping its z.
		/// </summary>
		public void ShowTutorialFingerClick( float _x, float _y ) {
			mTutorialFingerClick.gameObject.SetActive( true );
			Vector3	pos	= mTutorialFingerClick.position;
			pos.x	= _x;
			pos.y	= _y;
			mTutorialFingerClick.position	= pos;
		}

		void StopPlayTimeClock() {
			// Cancels the timer, then runs one last update so the time since the last tick is
			// still counted. Example: started at 100.0 and stopped at 101.3, ticks at 100.01,
			// 100.51 and 101.01 plus this call add up to 1.3 s.
			CancelInvoke( "UpdatePlayTime" );
			UpdatePlayTime();
		}
		
		public void StartPlayTimeClock() {
			CancelInvoke( "UpdatePlayTime" );
			// The reference point is reset so the time the clock was stopped is not counted.
			mRealTimeSinceStart	= Time.realtimeSinceStartup;
			// Ticks every half second after a 0.01 s delay; the display changes at most twice per
			// second.
			InvokeRepeating( "UpdatePlayTime", 0.01f, 0.5f );
		}

		void UpdatePlayTime() {
			float	now	= Time.realtimeSinceStartup;
			// Adds real elapsed time since the last tick, so PLAY_TIME is not affected by
			// Time.timeScale.
			float	temp	= now - mRealTimeSinceStart;
			mRealTimeSinceStart	= now;
			PLAY_TIME	+= temp;
			SetPlayTime( (int)PLAY_TIME );
		}
		
		void SetPlayTime( int _t ) {
			// Four digit sprites show mm:ss. Example: 125 s gives 2 minutes 5 seconds, sprites 0,
			// 2, 0, 5. From 3600 s the display stays at 60:00.
			if( 3600 > _t ) {
				int	min = _t / 60;
				int	sec = _t % 60;
				mImgPlaytimes[ 0 ].SetSprite( string.Format( "string{0:D2}", min / 10 ) );
				mImgPlaytimes[ 1 ].SetSprite( string.Format( "string{0:D2}", min % 10 ) );
				mImgPlaytimes[ 2 ].SetSprite( string.Format( "string{0:D2}", sec / 10 ) );
				mImgPlaytimes[ 3 ].SetSprite( string.Format( "string{0:D2}", sec % 10 ) );
			} else {
				mImgPlaytimes[ 0 ].SetSprite( "string06" );
				mImgPlaytimes[ 1 ].SetSprite( "string00" );
				mImgPlaytimes[ 2 ].SetSprite( "string00" );
				mImgPlaytimes[ 3 ].SetSprite( "string00" );
			}
		}
		
		void HideCompleteAnim() {
			mAnimComplete.IsActive		= false;
			mAnimTimeBonus.IsActive		= false;
			mAnimTimeBonusScore.IsActive	= false;
			mAnimComplete.SELF.parent.gameObject.SetActive( false );
		}
		
		// 우선권을 UICamera에게 넘김
		public void UICameraDepthUp() {
			mUICamera.depth	= 4;
		}
		/// <summary>
		/// Depth 2, below the 4 set by UICameraDepthUp.
		/// </summary>
		public void UICameraDepthDown() {
			mUICamera.depth	= 2;
		}

		/// <summary>
		/// Shares the UI canvas group with the tutorial, so HideTutorial also hides this text.
		/// </summary>
		public void SetVisibleItemInfoText( bool _b ) {
			mGroupUICanvas.SetActive( _b );
			mTextItemInfo.SetActive( _b );
		}
		
		
		/// <summary>
		/// Returns a new list that BubbleMgr.GetCollisionList fills with the bubbles hit at _pos.
		/// </summary>
		public List<Bubble> GetCollisionBubbleList( Vector3 _pos, float _radius, float _spd ) {
			List<Bubble>	list	= new List<Bubble> {};	// 이후 제거해야할 목록이 담길 것
			mBubbleMgr.GetCollisionList( _pos, _radius, _spd, ref list );

			return list;
		}

		/// <summary>
		/// Ignored once the stage is cleared; Update also hides the warning then.
		/// </summary>
		public void SetVisibleWarning( bool _b ) {
			if( !IsStageClear ) {
				mGroupWarning.SetActive( _b );
			}
		}
		
		/// <summary>
		/// Needs stage data, so only valid after InitStage ran for a positive STAGE.
		/// </summary>
		public int GetContinueNeedGold() {
			return mStageData.CNTN_COST;
		}

		// 버블 매니저의 프로세스를 시작한다
		public void StartProcess() {
			mBubbleMgr.StartProcess();
		}
		
		
		/// <summary>
		/// Blink state for the warning overlay: 0 fades in, 1 fades out, each over WARNING_TIME
		/// seconds.
		/// </summary>
		int				mWarningState;
		const float		WARNING_TIME	= 0.5f;
		float			mWarningTime;


		void Update() {
			// Drives the map each frame, and while a warning shows during play makes every warning
			// sprite blink.
			if( !enabled ) {
				return;
			}

			// Normal mode updates the map every frame; turn mode only during the stage-clear gear
			// animation.
			if( null != mMapMgr ) {
				if( MODE_NORMAL == MODE ) {
					mMapMgr.UpdateProcess();
				} else {
					if( IsGearAnim ) {
						mMapMgr.UpdateProcess();
					}
				}
			}


			if( IsStart && mGroupWarning.activeSelf ) {
				if( IsStageClear ) {
					mGroupWarning.SetActive( false );
					return;
				}
				// 페이드인 아웃시키기
				Color	c	= mWarnings[ 0 ].color;
				// Alpha follows the first warning sprite's colour and is copied to all of them, so
				// they blink together.
				if( 0 == mWarningState ) {
					c.a	= Mathf.Lerp( 0, 1, mWarningTime / WARNING_TIME );
				} else {
					c.a	= Mathf.Lerp( 1, 0, mWarningTime / WARNING_TIME );
				}
				for( int n = 0; n < mWarnings.Length; ++n ) {
					mWarnings[ n ].color	= c;
				}

				// After WARNING_TIME the timer resets and the state flips between 0 and 1, giving
				// a full blink every second.
				mWarningTime	+= FRAME_DELTA_TIME;
				if( mWarningTime >= WARNING_TIME ) {
					mWarningTime	= 0;
					mWarningState++;
					if( 1 < mWarningState ) {
						mWarningState	= 0;
					}
				}
				
			}
		}
		
		
		
		public static bool		IsEnableSaveBuf = true;
	}
}
