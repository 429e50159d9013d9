/*
 * Builds and serializes a map made of a background, objects under an OBJS transform, and way lines
 * drawn by MapDisp children. GetSaveData walks the live hierarchy into the Data struct and stores
 * every position, scale, Euler angle and point as an int times 100. LoadByData parses the same
 * shape from JSON with LitJson and rebuilds the map, multiplying by 0.01. In play mode the
 * background is a tk2d sprite and in the editor a SpriteRenderer. InitComponent activates one of
 * them and has to run before either load path. Objects with local z below LINE_Z get trigger
 * colliders, rotating ones get AnimRotate, and Start collects those rotators for UpdateProcess to
 * advance.
 */
using System.Collections.Generic;
using SOLVITIX;

namespace SOLVITIX
{
	/// <summary>
	/// Awake and the other callbacks also run in the editor, which is why Awake and InitComponent
	/// branch on Application.isPlaying.
	/// </summary>
	[UnityEngine.ExecuteInEditMode]
	public class MapMgr : UnityEngine.MonoBehaviour {
		/// <summary>
		/// Also serves as the fixed-point factor in GetSaveData, while LoadByData hard-codes 0.01,
		/// so changing this value breaks round-tripping of saved data.
		/// </summary>
		public const float BG_Z = 100; // BG用Z座標(***UNITY唯一定義***)
		public const float BG_OBJ_Z = 90; // 一番奥のOBJ
		/// <summary>
		/// Threshold used when building objects: local z below 80 gets a collider, and a motionless
		/// object at 80 or beyond returns early without further setup.
		/// </summary>
		public const float LINE_Z = 80; // ライン
		/// <summary>
		/// The start prefab's gate00 child is moved to this world z, between LINE_Z and OBJ_Z.
		/// </summary>
		public const float WAYPOINT_Z = 70; // ウェイポイント
		public const float BUBBLE_Z = 60; // 吹き出し
		public const float OBJ_Z = 50; // OBJ

		/// <summary>
		/// Name substrings of objects that must keep their own facing. ToggleFlipX and
		/// ChangeColorGear negate their x scale again so that the mirror of ObjParent cancels out.
		/// </summary>
		private static string[] LOCK_FLIP_IMG_NAMES = {
			"bg_new_01", "bg_new_02", "bg_new_08", "bg_new_15", "bg_object13", "bg_object25_00", "bg_object_doodle01", "bg_object_doodle04", "bg_object25"
		};

		/// <summary>
		/// Name substrings whose tk2d sprites ChangeColorGear tints with the gear colour, which
		/// only happens in cost mode.
		/// </summary>
		private static string[] GEAR_IMG_NAMES = {
			"bg_new_04", "bg_new_05", "bg_new_gear00", "bg_new_gear01", "bg_new_gear02",
			"bg_new_gear03", "bg_new_gear04", "bg_object00", "bg_object01", "bg_object02",
			"bg_object03", "bg_object04", "bg_object05", "bg_object06", "bg_object07",
			"bg_object19", "bg_object20"
		};

		/// <summary>
		/// Serialized form of one map, read and written through LitJson. Every length, position,
		/// scale and angle is an int equal to the Unity value times 100.
		/// </summary>
		public struct Data {
			public byte draw_type; // Editor only.
			
			/// <summary>
			/// Saved as ObjParent's x scale truncated to an int. Loading treats 0 and above as
			/// unflipped and anything negative as flipped.
			/// </summary>
			public int x_flip;
			public Obj bg;
			/// <summary>
			/// The order matches ObjParent's child order, which Rot.obj_idx relies on.
			/// </summary>
			public Obj[] objs;
			/// <summary>
			/// Stays null when no object rotates. Each entry points into objs by index.
			/// </summary>
			public Rot[] rots;
			
			/// <summary>
			/// Written as mLineWidth times 100, truncated. LoadByData takes the width from its
			/// _lineW argument instead of this field.
			/// </summary>
			public int line_w;
			public string line_name;
			/// <summary>
			/// Indexed as [MapDisp][way group][point]. Each point is a MapDisp-local position times
			/// 100.
			/// </summary>
			public Pt[][][] ways;
		}

		public enum eDRAW_TYPE : byte {
			CURVE = 0,
			LINE,
		}

		public struct Obj {
			public byte type;	// 0:img, 1:prefab
			public string name;
			public Pt pos;
			public Pt scale;
			public Pt rotation;
			public CColor color;
		}

		public struct Pt {
			public int x;
			public int y;
			public int z;
		}

		public struct CColor {
			public byte r;
			public byte g;
			public byte b;
			public byte a;
		}
		
		public struct Rot {
			public int obj_idx;
			public byte clockwise;
			/// <summary>
			/// A value of 0 or less means no AnimRotate is added on load. The clockwise field holds
			/// 1 for clockwise.
			/// </summary>
			public int angle_per_sec;
		}
		
		/// <summary>
		/// Passed to every MapDisp.Draw call and saved as draw_type.
		/// </summary>
		public eDRAW_TYPE DrawType;
		public UnityEngine.SpriteRenderer Background;
		public tk2dSprite Tk2dBackground;
		public UnityEngine.Transform ObjParent;

		private UnityEngine.Camera mMainCam;

		/// <summary>
		/// Cached in Awake. LoadByPrefab, MakeMapDispEditor and SetTk2dBackground use it, so they
		/// need Awake to have run first.
		/// </summary>
		private UnityEngine.Transform SELF;

		/// <summary>
		/// Filled once in Start and null before it. Rotators added after Start are not in this
		/// array.
		/// </summary>
		private AnimRotate[] mAnimRotates;
		
		// データ値 ------------
		private float mLineWidth = 0.54f;
		public string mLineTextureName = "road01";

		private void Awake() {
			SELF = transform;
			
			mMainCam = UnityEngine.Camera.main;

			// Has to come before the Reset calls below, which read the references InitComponent
			// fills.
			InitComponent();
			
			if (UnityEngine.Application.isPlaying) {
				// Resets whichever background InitComponent left active for the current mode.
				ResetTk2dBackground(Tk2dBackground);
			} else {
				ResetBackground(Background);
			}
		}
		
		/// <summary>
		/// 生成した処理とスタート時の処理を分ける
		/// スプレッドで座標を修正した場合にスタートで間に合わず処理がずれるため
		/// </summary>
		private void Start() {
			// Any AnimRotate added under ObjParent before Start runs is included here, including
			// those from a LoadByData call made right after creation.
			mAnimRotates = ObjParent.GetComponentsInChildren<AnimRotate>();
		}
		
		/// <summary>
		/// Fills missing references by child name. A "background" child with a SpriteRenderer must
		/// exist, or GetComponent on the null Find result throws. A missing tk2d background is
		/// instead created from the "tk2dSprite" resource.
		/// </summary>
		private void InitComponent() {
			UnityEngine.Transform self = transform;
			if (Background == null) {
				Background = self.Find("background").GetComponent<UnityEngine.SpriteRenderer>();
			}
			if (Tk2dBackground == null) {
				UnityEngine.Transform go = self.Find("tk2d_background");
				if (go == null) {
					go = ((UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("tk2dSprite"))).transform;
					go.name = "tk2d_background";
					go.SetParent(self);
					// Starts at z 200. In play mode, Awake then moves it to BG_Z through
					// ResetTk2dBackground.
					go.localPosition = new UnityEngine.Vector3(0, 0, 200);
					go.localScale = new UnityEngine.Vector3(2f, 1.7f, 1f);
				}
				Tk2dBackground = go.GetComponent<tk2dSprite>();
			}
			if (ObjParent == null) {
				ObjParent = self.Find("OBJS");
			}
			
			if (UnityEngine.Application.isPlaying) {
				Background.gameObject.SetActive(false);
				Tk2dBackground.gameObject.SetActive(true);
			} else {
				Background.gameObject.SetActive(true);
				Tk2dBackground.gameObject.SetActive(false);
			}
		}

		/// <summary>
		/// 終了時の処理
		/// </summary>
		private void OnDestroy() {
			// この関数の終了処理
			StopAllCoroutines();
			
			// Drops the background sprite reference before the sprite asset is destroyed below.
			Clear();
			
			SELF = null;
			
			mMainCam = null;
			
			mAnimRotates = null;

			// 外部リソースを明示的に破棄する
			if (Background != null) {
				if (Background.sprite != null) {
					// Destroys the sprite object held by the renderer, not only the reference to
					// it.
					UnityEngine.Object.Destroy(Background.sprite);
				}

				Background.sprite = null;
			}
			Background = null;
			
			Tk2dBackground = null;
			
			// OBJSの中にあるものはPrefab/Imageとは結びついていないので全て破棄する
			// OBJSはこのGOの子なので、一緒に破棄されるでしょう
			if (ObjParent != null) {
				for (int i = 0, max = ObjParent.childCount; i < max; i++) {
					UnityEngine.Object.Destroy(ObjParent.GetChild(0).gameObject);
				}
			}
			ObjParent = null;
		}
		
		/// <summary>
		/// Only clears the background sprite. Objects and MapDisp lines already present stay in
		/// place, so a following LoadByData adds to them.
		/// </summary>
		public void Clear() {
			if (Background != null) {
				Background.sprite = null;
			}
		}
		
		/// <summary>
		/// Redraws every MapDisp with the current DrawType, for example after DrawType has changed.
		/// </summary>
		public void Draw() {
			MapDisp[] disps = GetMapDispEditors();
			for (int i = 0; i < disps.Length; i++) {
				disps[i].Draw(DrawType);
			}
		}

		/// <summary>
		/// 背景を削除する処理を行う。背景を非アクティブにしても動作の為に削除する必要がある
		/// </summary>
		public void HideBackground() {
			// 背景を非アクティブにしても動作の為に削除する必要がある
			MapDisp[] disps = GetMapDispEditors();
			// Destroys the GameObject of every MapDisp found under this map, which removes the
			// drawn lines.
			for (int i = 0; i < disps.Length; ++i) {
				UnityEngine.Object.Destroy(disps[i].gameObject);
			}
		}

		/// <summary>
		/// Copies each MapDisp's point lists into jagged arrays shaped [disp][group][point]. They
		/// follow GetMapDispEditors order, which is also the order GetSaveData writes ways in.
		/// </summary>
		private UnityEngine.Vector3[][][] GetPoints() {
			MapDisp[] disps = GetMapDispEditors();
			UnityEngine.Vector3[][][] points = new UnityEngine.Vector3[disps.Length][][];
			for (int i = 0; i < disps.Length; i++) {
				List<List<UnityEngine.Vector3>> src = disps[i].GetPoints();
				points[i] = new UnityEngine.Vector3[src.Count][];
				for (int j = 0; j < src.Count; j++) {
					points[i][j] = src[j].ToArray();
				}
			}
			return points;
		}

		/* データ出力 */
		public Data GetSaveData() {
			float work;
			Data data = new Data();
			data.draw_type = (byte)DrawType;
			// The cast truncates, so 1 and -1 survive unchanged, but a scale of 0.5 would save as
			// 0.
			data.x_flip = (int)ObjParent.localScale.x;
			data.line_name = mLineTextureName;

			// Background
			if (Background.sprite != null) {
				UnityEngine.Transform t = Background.transform;
				{
					// Copies get names such as "bg_object13 (1)". IndexOf returns 12, Substring
					// keeps "bg_object13 ", and TrimEnd drops the trailing space.
					int len = Background.sprite.name.IndexOf("(");
					if (0 <= len) {
						data.bg.name = Background.sprite.name.Substring(0, len).TrimEnd();
					} else {
						data.bg.name = Background.sprite.name;
					}
				}
				// Each component is multiplied by 100 and rounded. For example, a localPosition.x
				// of 1.234 gives 123.4, is saved as 123 and loads back as 1.23. Unity reports
				// Euler angles in 0 to 360, so -10 degrees saves as 35000.
				work = t.localPosition.x * BG_Z;
				data.bg.pos.x = UnityEngine.Mathf.RoundToInt(work);
				work = t.localPosition.y * BG_Z;
				data.bg.pos.y = UnityEngine.Mathf.RoundToInt(work);
				work = t.localPosition.z * BG_Z;
				data.bg.pos.z = UnityEngine.Mathf.RoundToInt(work);
				work = t.localScale.x * BG_Z;
				data.bg.scale.x = UnityEngine.Mathf.RoundToInt(work);
				work = t.localScale.y * BG_Z;
				data.bg.scale.y = UnityEngine.Mathf.RoundToInt(work);
				work = t.localScale.z * BG_Z;
				data.bg.scale.z = UnityEngine.Mathf.RoundToInt(work);
				work = t.localEulerAngles.x * BG_Z;
				data.bg.rotation.x = UnityEngine.Mathf.RoundToInt(work);
				work = t.localEulerAngles.y * BG_Z;
				data.bg.rotation.y = UnityEngine.Mathf.RoundToInt(work);
				work = t.localEulerAngles.z * BG_Z;
				data.bg.rotation.z = UnityEngine.Mathf.RoundToInt(work);

				// Color32 turns 0–1 floats into 0–255 bytes. A saved alpha of 0 is read back as
				// white by LoadByData.
				UnityEngine.Color32 color = Background.color;
				data.bg.color.r = color.r;
				data.bg.color.g = color.g;
				data.bg.color.b = color.b;
				data.bg.color.a = color.a;
			}

			// Objs
			List<Rot> tmpRotList = new List<Rot>();
			// The array is sized by child count, so index i is the child index that Rot.obj_idx
			// refers to.
			data.objs = new Obj[ObjParent.childCount];

			for (int i = 0; i < ObjParent.childCount; i++) {
				UnityEngine.Transform t = ObjParent.GetChild(i);
				Obj obj = new Obj();
				// Defaults to prefab (1); it becomes image (0) when the child has a SpriteRenderer
				// or is a tk2d sprite, as LoadByData builds images, named after its sprite. Anything
				// else saves as a prefab named after the transform.
				obj.type = 1;
				{
					int len = t.name.IndexOf("(");
					if (0 <= len) {
						obj.name = t.name.Substring(0, len).TrimEnd();
					} else {
						obj.name = t.name;
					}
				}
				UnityEngine.SpriteRenderer sr = t.GetComponent<UnityEngine.SpriteRenderer>();
				tk2dSprite tk = t.GetComponent<tk2dSprite>();
				if (sr != null || tk != null) {
					obj.type = 0;
					// A SpriteRenderer with a sprite replaces the stripped transform name with the
					// sprite's name. A tk2d object keeps its transform name, which AddObjTk2d set
					// to the sprite name.
					if (sr != null && sr.sprite != null) {
						obj.name = sr.sprite.name;
					}
					// When only a tk2dSprite is present, its colour is the one saved.
					UnityEngine.Color32 color = sr != null ? sr.color : tk.color;
					obj.color.r = color.r;
					obj.color.g = color.g;
					obj.color.b = color.b;
					obj.color.a = color.a;
				}
				work = t.localPosition.x * BG_Z;
				obj.pos.x = UnityEngine.Mathf.RoundToInt(work);
				work = t.localPosition.y * BG_Z;
				obj.pos.y = UnityEngine.Mathf.RoundToInt(work);
				work = t.localPosition.z * BG_Z;
				obj.pos.z = UnityEngine.Mathf.RoundToInt(work);
				work = t.localScale.x * BG_Z;
				obj.scale.x = UnityEngine.Mathf.RoundToInt(work);
				work = t.localScale.y * BG_Z;
				obj.scale.y = UnityEngine.Mathf.RoundToInt(work);
				work = t.localScale.z * BG_Z;
				obj.scale.z = UnityEngine.Mathf.RoundToInt(work);
				work = t.localEulerAngles.x * BG_Z;
				obj.rotation.x = UnityEngine.Mathf.RoundToInt(work);
				work = t.localEulerAngles.y * BG_Z;
				obj.rotation.y = UnityEngine.Mathf.RoundToInt(work);
				work = t.localEulerAngles.z * BG_Z;
				obj.rotation.z = UnityEngine.Mathf.RoundToInt(work);

				data.objs[i] = obj;

				// Records the rotator by this child's index so the loader can reattach it to the
				// object at the same position.
				AnimRotate animRot = t.GetComponent<AnimRotate>();
				if (animRot != null) {
					Rot rot;
					rot.obj_idx = i;
					rot.clockwise = (byte)(animRot.Clockwise ? 1 : 0);
					rot.angle_per_sec = animRot.AnglePerSec;
					tmpRotList.Add(rot);
				}
			}
			
			// 回転情報を格納
			if (tmpRotList.Count > 0) {
				// Left null when nothing rotates.
				data.rots = tmpRotList.ToArray();
			}
			
			// Ways/MapDisps
			data.line_w = (int)(mLineWidth * BG_Z);

			// Mirrors GetPoints. Each Vector3 becomes three ints through the same times-100
			// rounding.
			UnityEngine.Vector3[][][] points = GetPoints();
			data.ways = new Pt[points.Length][][];
			for (int i = 0; i < points.Length; i++) {
				data.ways[i] = new Pt[points[i].Length][];
				for (int j = 0; j < points[i].Length; j++) {
					data.ways[i][j] = new Pt[points[i][j].Length];
					for (int k = 0; k < points[i][j].Length; k++) {
						work = points[i][j][k].x * BG_Z;
						data.ways[i][j][k].x = UnityEngine.Mathf.RoundToInt(work);
						work = points[i][j][k].y * BG_Z;
						data.ways[i][j][k].y = UnityEngine.Mathf.RoundToInt(work);
						work = points[i][j][k].z * BG_Z;
						data.ways[i][j][k].z = UnityEngine.Mathf.RoundToInt(work);
					}
				}
			}

			return data;
		}
		
		/* どちらもワールド座標で統一、XYの統一は後で見直す */
		private void ResetBackground(UnityEngine.SpriteRenderer _sr) {
			if (_sr == null) { return;	}

			// 100倍はBG数値時
			UnityEngine.Transform t = _sr.transform;
			// Places the background at local z BG_Z, behind every other layer, with a fixed 2 by
			// 1.7 stretch. The scale saved in Data is not used here.
			t.localPosition = new UnityEngine.Vector3(0, 0, BG_Z);
			t.localScale = new UnityEngine.Vector3(2, 1.7f, 1f);

			// レイヤー、レイヤーマスク
			t.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Default");

			//BG
			t.gameObject.isStatic = true;
		}
		
		/* どちらもワールド座標で統一、XYの統一は後で見直す */
		private void ResetTk2dBackground(tk2dSprite _sr) {
			if (_sr == null) { return;	}

			// 100倍はBG数値時
			UnityEngine.Transform t = _sr.transform;
			// Reparents the sprite because SetTk2dBackground may have just created a free-standing
			// one.
			t.SetParent(transform);
			t.localPosition = new UnityEngine.Vector3(0, 0, BG_Z);
			t.localScale = new UnityEngine.Vector3(2, 1.7f, 1f);

			// レイヤー、レイヤーマスク
			t.gameObject.layer = UnityEngine.LayerMask.NameToLayer("Default");
			
			//BG
			t.gameObject.isStatic = true;
		}

		/* 編集モード用関数 */
		public void LoadByPrefab() {
			// Rebuilds line state from the existing hierarchy rather than from JSON, and reapplies
			// background, texture and width to it.
			UnityEngine.Transform self = SELF;
			
			InitComponent();
			// Passes the current sprite and colour back in so ResetBackground normalizes the
			// background transform.
			SetBackground(Background.sprite, Background.color);

			ObjParent = self.Find("OBJS");

			// Reloads the line texture by its current name from Resources/Image. If none is found,
			// null is assigned to every MapDisp.
			ChangeLineImg((UnityEngine.Texture2D)UnityEngine.Resources.Load("Image/" + mLineTextureName, typeof(UnityEngine.Texture2D)), mLineWidth);

			MapDisp[] disps = self.GetComponentsInChildren<MapDisp>();
			for (int i = 0; i < disps.Length; i++) {
				UnityEngine.Transform dt = disps[i].transform;
				disps[i].SetLineLayer();

				List<List<UnityEngine.Vector3>> pts = new List<List<UnityEngine.Vector3>>();
				// Each MapDisp needs a WayPointGroup child whose children are ways and whose
				// grandchildren are points. If WayPointGroup is missing, group is null and
				// childCount throws.
				UnityEngine.Transform group = dt.Find("WayPointGroup");
				for (int j = 0; j < group.childCount; j++) {
					pts.Add(new List<UnityEngine.Vector3>());
					UnityEngine.Transform wayPoints = group.GetChild(j);
					for (int k = 0; k < wayPoints.childCount; k++) {
						pts[j].Add(wayPoints.GetChild(k).localPosition);
					}
				}

				disps[i].SetWayPoints(pts);
				disps[i].Draw(DrawType);
			}
		}

		/// <summary>
		/// MapMgrをデータから読み込むときの処理。エディタで読み込む場合使用する
		/// 処理が重たくなる可能性があるので、ボタンなどで手動で使用できるようにすることが望ましい
		/// </summary>
		/// <param name="_json">Json.</param>
		/// <param name="_lineW">Line w.</param>
		/// <param name="_mode">Mode.</param>
		public void LoadByData(string _json, float _lineW, int _mode, UnityEngine.Color _gearColor) {
			// Clear only empties the background sprite. InitComponent then makes sure the
			// references used below exist.
			Clear();
			
			InitComponent();

			// The objs, rots and ways fields are null-checked below because the JSON may leave
			// them unset.
			Data data = LitJson.JsonMapper.ToObject<Data>(_json);

			DrawType = (eDRAW_TYPE)data.draw_type;

			UnityEngine.Vector3 scale = ObjParent.localScale;
			// Maps x_flip to a clean 1 or -1 scale on ObjParent, keeping its y and z.
			scale.x = (data.x_flip >= 0) ? 1 : -1;
			ObjParent.localScale = scale;

			// Background
			if (UnityEngine.Application.isPlaying) {
				// Alpha 0 falls back to white, which also covers data saved without a background
				// colour.
				if (data.bg.color.a <= 0) {
					SetTk2dBackground(data.bg.name, UnityEngine.Color.white);
				} else {
					SetTk2dBackground(data.bg.name, new UnityEngine.Color32(data.bg.color.r, data.bg.color.g, data.bg.color.b, data.bg.color.a));
				}
			}

			// Objs 回転情報があるものは回転情報も登録
			if (data.objs != null) {
				Dictionary<int, Rot> rotDict = new Dictionary<int, Rot>();
				if (data.rots != null) {
					for (int i = 0; i < data.rots.Length; i++) {
						Rot rot = data.rots[i];
						// Dictionary.Add throws ArgumentException if two rots share the same
						// obj_idx.
						rotDict.Add(rot.obj_idx, rot);
					}
				}

				// A _mode of 0 or below is normal mode. A value above 0 is cost mode, which builds
				// the same objects and then tints gear images.
				if (_mode <= 0) {
					// 通常モード
					for (int i = 0; i < data.objs.Length; i++) {
						Obj obj = data.objs[i];
						int len = obj.name.IndexOf("(");
						if (0 <= len) {
							obj.name = obj.name.Substring(0, len).TrimEnd();
						}
						UnityEngine.Color color = UnityEngine.Color.white;
						// An alpha of 0 loads as white. Prefabs always save an alpha of 0 because
						// no colour is recorded for them.
						if (obj.color.a > 0) {
							color = new UnityEngine.Color32(obj.color.r, obj.color.g, obj.color.b, obj.color.a);
						}

						// Type 0 builds a tk2d image and anything else a prefab. rotDict[i]
						// matches because objects are re-added in saved array order. default(Rot)
						// has angle_per_sec 0, so no rotator is attached.
						if (data.objs[i].type == 0) {
							if (rotDict.ContainsKey(i)) {
								AddObj(obj.name,
										new UnityEngine.Vector3(obj.pos.x * 0.01f, obj.pos.y * 0.01f, obj.pos.z * 0.01f),
										new UnityEngine.Vector3(obj.scale.x * 0.01f, obj.scale.y * 0.01f, obj.scale.z * 0.01f),
										new UnityEngine.Vector3(obj.rotation.x * 0.01f, obj.rotation.y * 0.01f, obj.rotation.z * 0.01f),
										color, rotDict[i]
								);
							} else {
								AddObj(obj.name,
										new UnityEngine.Vector3(obj.pos.x * 0.01f, obj.pos.y * 0.01f, obj.pos.z * 0.01f),
										new UnityEngine.Vector3(obj.scale.x * 0.01f, obj.scale.y * 0.01f, obj.scale.z * 0.01f),
										new UnityEngine.Vector3(obj.rotation.x * 0.01f, obj.rotation.y * 0.01f, obj.rotation.z * 0.01f),
										color, default(Rot)
								);
							}
						} else {
							if (rotDict.ContainsKey(i)) {
								AddPrefab(obj.name,
										new UnityEngine.Vector3(obj.pos.x * 0.01f, obj.pos.y * 0.01f, obj.pos.z * 0.01f),
										new UnityEngine.Vector3(obj.scale.x * 0.01f, obj.scale.y * 0.01f, obj.scale.z * 0.01f),
										new UnityEngine.Vector3(obj.rotation.x * 0.01f, obj.rotation.y * 0.01f, obj.rotation.z * 0.01f),
										rotDict[i]
								);
							} else {
								AddPrefab(obj.name,
										new UnityEngine.Vector3(obj.pos.x * 0.01f, obj.pos.y * 0.01f, obj.pos.z * 0.01f),
										new UnityEngine.Vector3(obj.scale.x * 0.01f, obj.scale.y * 0.01f, obj.scale.z * 0.01f),
										new UnityEngine.Vector3(obj.rotation.x * 0.01f, obj.rotation.y * 0.01f, obj.rotation.z * 0.01f),
										default(Rot)
								);
							}
						}
					}
				} else {
					// コストモード
					for (int i = 0; i < data.objs.Length; i++) {
						Obj obj = data.objs[i];
						int len = obj.name.IndexOf("(");
						if (0 <= len) {
							obj.name = obj.name.Substring(0, len).TrimEnd();
						}
						UnityEngine.Color color = UnityEngine.Color.white;
						if (obj.color.a > 0) {
							color = new UnityEngine.Color32(obj.color.r, obj.color.g, obj.color.b, obj.color.a);
						}

						UnityEngine.GameObject go = null;

						if (data.objs[i].type == 0) { // image
							if (rotDict.ContainsKey(i)) {
								go = AddObj(obj.name,
										new UnityEngine.Vector3(obj.pos.x * 0.01f, obj.pos.y * 0.01f, obj.pos.z * 0.01f),
										new UnityEngine.Vector3(obj.scale.x * 0.01f, obj.scale.y * 0.01f, obj.scale.z * 0.01f),
										new UnityEngine.Vector3(obj.rotation.x * 0.01f, obj.rotation.y * 0.01f, obj.rotation.z * 0.01f),
										color, rotDict[i]
								);
							} else {
								go = AddObj(obj.name,
										new UnityEngine.Vector3(obj.pos.x * 0.01f, obj.pos.y * 0.01f, obj.pos.z * 0.01f),
										new UnityEngine.Vector3(obj.scale.x * 0.01f, obj.scale.y * 0.01f, obj.scale.z * 0.01f),
										new UnityEngine.Vector3(obj.rotation.x * 0.01f, obj.rotation.y * 0.01f, obj.rotation.z * 0.01f),
										color, default(Rot)
								);
							}
						} else {
							if (rotDict.ContainsKey(i)) {
								go = AddPrefab(obj.name,
										new UnityEngine.Vector3(obj.pos.x * 0.01f, obj.pos.y * 0.01f, obj.pos.z * 0.01f),
										new UnityEngine.Vector3(obj.scale.x * 0.01f, obj.scale.y * 0.01f, obj.scale.z * 0.01f),
										new UnityEngine.Vector3(obj.rotation.x * 0.01f, obj.rotation.y * 0.01f, obj.rotation.z * 0.01f),
										rotDict[i]
								);
							} else {
								go = AddPrefab(obj.name,
										new UnityEngine.Vector3(obj.pos.x * 0.01f, obj.pos.y * 0.01f, obj.pos.z * 0.01f),
										new UnityEngine.Vector3(obj.scale.x * 0.01f, obj.scale.y * 0.01f, obj.scale.z * 0.01f),
										new UnityEngine.Vector3(obj.rotation.x * 0.01f, obj.rotation.y * 0.01f, obj.rotation.z * 0.01f),
										default(Rot)
								);
							}
						}

						// Tints gear images in go and all of its descendants, and also corrects
						// locked-flip images when ObjParent is mirrored.
						ChangeColorGear(go.transform, _gearColor);
					}
				}
			}

			// The line width comes from the argument, not from data.line_w.
			mLineWidth = _lineW;

			// An empty or missing line_name falls back to road01.
			if (!string.IsNullOrEmpty(data.line_name)) {
				mLineTextureName = data.line_name;
			} else {
				mLineTextureName = "road01";
			}

			// Ways
			if (data.ways != null) {
				for (int k = 0; k < data.ways.Length; k++) {
					// A MapDisp is created even for a null entry, and stays without points and
					// undrawn.
					MapDisp disp = MakeMapDispEditor(mLineWidth);
					if (data.ways[k] != null) {
						List<List<UnityEngine.Vector3>> pts = new List<List<UnityEngine.Vector3>>();
						for (int j = 0; j < data.ways[k].Length; j++) {
							pts.Add(new List<UnityEngine.Vector3>());
							for (int i = 0; i < data.ways[k][j].Length; i++) {
								// Points are multiplied by 0.01, undoing the times-100 scaling in
								// GetSaveData.
								pts[j].Add(new UnityEngine.Vector3(
										data.ways[k][j][i].x * 0.01f,
										data.ways[k][j][i].y * 0.01f,
										data.ways[k][j][i].z * 0.01f)
								);
							}
						}
						
						disp.SetWayPoints(pts);
						disp.Draw(DrawType);
					}
				}
			}
		}
		
		/// <summary>
		/// Instantiates the MapDisp prefab under this map at zero offset. The texture is looked up
		/// by mLineTextureName, so LoadByData sets that name before creating lines. A missing
		/// texture leaves the prefab's own texture in place.
		/// </summary>
		public MapDisp MakeMapDispEditor(float _lineW) {
			UnityEngine.Transform go = UnityEngine.Object.Instantiate(
				ResMgr.Load("Prefab/MapDisp")).transform;
			go.SetParent(SELF);
			go.localPosition = UnityEngine.Vector3.zero;
			go.localScale = UnityEngine.Vector3.one;
			
			MapDisp disp = go.GetComponent<MapDisp>();
			disp.LINE_W = _lineW;

			UnityEngine.Texture2D tex = (UnityEngine.Texture2D)UnityEngine.Resources.Load("Image/" + mLineTextureName, typeof(UnityEngine.Texture2D));
			if (tex != null) {
				disp.LINE_TEXTURE = tex;
			}

			return disp;
		}

		/// <summary>
		/// MapDispの取得、編集する目的で作られた。
		/// つまりこの関数で呼んだものを破棄したりするのは
		/// 関数の目的と外れるので破棄などが必要だったら、新しい
		/// 処理を作らないといけない。
		/// </summary>
		/// <returns>The map disp editors.</returns>
		public MapDisp[] GetMapDispEditors() {
			// Searches all depths below this map. Inactive MapDisps are skipped because
			// includeInactive defaults to false.
			return GetComponentsInChildren<MapDisp>();
		}

		public void SetLineWidth(float _w) {
			mLineWidth = _w;
		}

		/// <summary>
		/// Falls back to finding the "background" child if the reference is missing, then
		/// normalizes its transform through ResetBackground.
		/// </summary>
		public void SetBackground(UnityEngine.Sprite _sprite, UnityEngine.Color32 _color) {
			if (Background == null) {
				Background = SELF.Find("background").GetComponent<UnityEngine.SpriteRenderer>();
			}
			Background.sprite = _sprite;
			Background.color = _color;

			ResetBackground(Background);
		}
		
		/// <summary>
		/// Creates a tk2d sprite from Resources if none exists. SetSprite then selects the named
		/// sprite from that sprite's collection.
		/// </summary>
		private void SetTk2dBackground(string _name, UnityEngine.Color32 _color) {
			if (Tk2dBackground == null) {
				UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("tk2dSprite"));
				Tk2dBackground = go.GetComponent<tk2dSprite>();
				go.transform.SetParent(SELF);
			}

			Tk2dBackground.SetSprite(_name);
			Tk2dBackground.color = _color;

			ResetTk2dBackground(Tk2dBackground);
		}

		/// <summary>
		/// Converts Euler angles to a quaternion and builds a tk2d image.
		/// </summary>
		private UnityEngine.GameObject AddObj(string _name, UnityEngine.Vector3 _pos, UnityEngine.Vector3 _scale, UnityEngine.Vector3 _rotation, UnityEngine.Color32 _color, Rot _rot) {
			return AddObjTk2d(_name, _pos, _scale, UnityEngine.Quaternion.Euler(_rotation), _color, _rot);
		}

		/* 利用できないかもしれない */
		public UnityEngine.GameObject AddObj(UnityEngine.Sprite _sprite, UnityEngine.Vector3 _pos, UnityEngine.Vector3 _scale, UnityEngine.Vector3 _rotation, UnityEngine.Color32 _color, Rot _rot) {
			string name = "obj";
			if (_sprite != null) {
				name = _sprite.name;
			}
			
			UnityEngine.GameObject go = new UnityEngine.GameObject(name);
			UnityEngine.SpriteRenderer sr = go.AddComponent<UnityEngine.SpriteRenderer>();
			sr.sprite = _sprite;
			sr.color = _color;
			
			UnityEngine.Transform t = go.transform;
			t.SetParent(ObjParent);
			t.localPosition = _pos;
			t.localScale = _scale;
			t.localRotation = UnityEngine.Quaternion.Euler(_rotation);
			go.isStatic = true;

			// 回転情報があったら追加
			if (_rot.angle_per_sec > 0) {
				// A rotator is added only for a positive speed, and clockwise is true only when
				// the stored byte is 1.
				AddAnimRotate(t, _rot.clockwise == 1 ? true : false, _rot.angle_per_sec);
			}
			
			return go;
		}

		/// <summary>
		/// Instantiates the "tk2dSprite" template and names the object after the sprite, which
		/// GetSaveData later saves as the object's name.
		/// </summary>
		private UnityEngine.GameObject AddObjTk2d(string _name, UnityEngine.Vector3 _pos, UnityEngine.Vector3 _scale, UnityEngine.Quaternion _rotation, UnityEngine.Color32 _color, Rot _rot) {
			UnityEngine.GameObject go = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(UnityEngine.Resources.Load("tk2dSprite"));
			go.name = _name;
			tk2dSprite sr = go.GetComponent<tk2dSprite>();
			sr.SetSprite(_name);
			sr.color = _color;

			UnityEngine.Transform t = go.transform;
			UnityEngine.Animator anim = go.GetComponent<UnityEngine.Animator>();
			UnityEngine.ParticleSystem particleSystem = go.GetComponent<UnityEngine.ParticleSystem>();
			t.SetParent(ObjParent);
			t.localPosition = _pos;
			t.localScale = _scale;
			t.localRotation = _rotation;

			// 常に動かない、動かないでよい場合はそのまま返却して処理ｋ全体を早める
			if (anim == null && particleSystem == null && _rot.angle_per_sec <= 0 && _pos.z >= LINE_Z) {
				return go;
			}
			
			// The object is static only when nothing moves it: no Animator, no ParticleSystem and
			// no rotation speed.
			go.isStatic = (anim == null && particleSystem == null && !(_rot.angle_per_sec > 0));
			
			//note ギミックなどで必要になってくることを考えて
			if (_pos.z < LINE_Z) {
				AddCollider(t);
			}

			// 回転情報があったら追加
			if (_rot.angle_per_sec > 0) {
				AddAnimRotate(t, _rot.clockwise == 1 ? true : false, _rot.angle_per_sec);
			}

			return go;
		}

		private UnityEngine.GameObject AddPrefab(string _name, UnityEngine.Vector3 _pos, UnityEngine.Vector3 _scale, UnityEngine.Vector3 _rotation, Rot _rot) {
			// The prefab is loaded by name under Prefab/. The instance is renamed to drop Unity's
			// "(Clone)" suffix.
			UnityEngine.GameObject go = UnityEngine.Object.Instantiate(ResMgr.Load("Prefab/" + _name));
			go.name = _name;

			return AddPrefab(go, _pos, _scale, _rotation, _rot);
		}

		/// <summary>
		/// Only reparents and positions the object, keeping its scale and rotation. It marks the
		/// object and its direct children static, but not deeper descendants.
		/// </summary>
		public UnityEngine.GameObject AddPrefab(UnityEngine.GameObject _go, UnityEngine.Vector3 _pos) {
			UnityEngine.Transform pt = _go.transform;
			
			pt.transform.SetParent(ObjParent);
			pt.transform.localPosition = _pos;
			
			_go.isStatic = true;
			for (int i = 0; i < pt.childCount; i++) {
				pt.GetChild(i).gameObject.isStatic = true;
			}

			return _go;
		}

		private UnityEngine.GameObject AddPrefab(UnityEngine.GameObject _go, UnityEngine.Vector3 _pos, UnityEngine.Vector3 _scale, UnityEngine.Vector3 _rotation, Rot _rot) {
			UnityEngine.Transform t = _go.transform;

			UnityEngine.Transform tImg = t;

			UnityEngine.Animator anim = _go.GetComponent<UnityEngine.Animator>();
			UnityEngine.ParticleSystem particleSystem = _go.GetComponent<UnityEngine.ParticleSystem>();
			AnimRotate animRot = _go.GetComponent<AnimRotate>();
			
			t.SetParent(ObjParent);
			t.localPosition = _pos;
			t.localScale = _scale;
			t.localRotation = UnityEngine.Quaternion.Euler(_rotation);

			// 常に動かない、動かないでよい場合はそのまま返却して処理ｋ全体を早める
			if (UnityEngine.Application.isPlaying &&
				anim == null && particleSystem == null && animRot == null && _rot.angle_per_sec <= 0 && _pos.z >= LINE_Z) {
				return _go;
			}
			
			// An AnimRotate already on the prefab also counts as motion and keeps it non-static.
			_go.isStatic = (anim == null && particleSystem == null && animRot == null && !(_rot.angle_per_sec > 0));
			
			Util.ChangeStaticRecursively(t, _go.isStatic);

			//note ギミックなどで必要になってくることを考えて
			if (_pos.z < LINE_Z) {
				// 子の SpriteRenderer から Collider を作成する
				// こうしないとColliderだけ回転処理から取り残され挙動が可笑しくなる
				AddCollider(t);

				/* 「start」始点プレハブのgate00を検索し、z座標をWAYPOINTにする */
				if (_go.name.Equals("start")) {
					for (int i = 0; i < t.childCount; i++) {
						tImg = t.GetChild(i);
						// Only the first child named gate00 is moved, and its world z becomes
						// WAYPOINT_Z.
						if (tImg.name.Equals("gate00")) {	//子の「gate00」を始点とする
							UnityEngine.Vector3 pos = tImg.position;
							pos.z = WAYPOINT_Z;
							tImg.position = pos;
							break;
						}
					}
				}
			}
			
			// 回転情報があったら追加
			if (_rot.angle_per_sec > 0) {
				AddAnimRotate(t, _rot.clockwise == 1 ? true : false, _rot.angle_per_sec);
			}

			return _go;
		}

		/// <summary>
		/// OBJSを探しそれを編集する処理
		/// </summary>
		/// <param name="_obj">Object.</param>
		public void AddComponentAnimRotate(UnityEngine.GameObject _obj) {
			// Matches only direct children of ObjParent and does nothing if _obj is not one. The
			// added AnimRotate keeps its own default settings.
			for (int i = 0; i < ObjParent.childCount; i++) {
				UnityEngine.GameObject go = ObjParent.GetChild(i).gameObject;
				if (go == _obj) {
					go.isStatic = false;
					UnityEngine.Transform gT = go.transform;
					for (int j = 0; j < gT.childCount; j++) {
						gT.GetChild(j).gameObject.isStatic = false;
					}
					
					if (go.GetComponent<AnimRotate>() == null) {
						go.AddComponent<AnimRotate>();
					}
					break;
				}
			}
		}

		/// <summary>
		/// Adds a new AnimRotate on every call. Static is cleared on the object and its direct
		/// children only.
		/// </summary>
		private void AddAnimRotate(UnityEngine.Transform _obj, bool _clockwise, int _angle) {
			UnityEngine.GameObject go = _obj.gameObject;
			AnimRotate animRot = go.AddComponent<AnimRotate>();
			animRot.Clockwise = _clockwise;
			animRot.AnglePerSec = _angle;
			go.isStatic = false;
			
			//回転オブジェクトの子供もStaticを解除しておく
			for (int i = 0; i < _obj.childCount; i++) {
				_obj.GetChild(i).gameObject.isStatic = false;
			}
		}
		
		/// <summary>
		/// プレファブ作成時に情報があれば回転情報も作成する。
		///	アンダースコアの処理は使わないで直接代入する処理に統一がよいか
		/// </summary>
		public void AddAnimRotate(int _idx, bool _clockwise, int _angle) {
			// The index is a child index of ObjParent, the same one stored in Rot.obj_idx.
			UnityEngine.Transform go = ObjParent.GetChild(_idx);
			if (go != null) {
				AddAnimRotate(go, _clockwise, _angle);
			}
		}

		/// <summary>
		/// マテリアルの変更
		/// </summary>
		public void ChangeLineImg(UnityEngine.Texture2D _tex, float _lineW) {
			// A null texture keeps the stored name but is still assigned to every MapDisp.
			if (_tex != null) {
				mLineTextureName = _tex.name;
			}
			mLineWidth = _lineW;

			MapDisp[] disps = GetMapDispEditors();
			for (int i = 0; i < disps.Length; i++) {
				disps[i].LINE_TEXTURE = _tex;
				disps[i].LINE_W = _lineW;
			}
		}
		
		/// <summary>
		/// 太さの変更
		/// </summary>
		public void ChangeLineWidth(float _lineW) {
			// Stores the width for future lines and pushes it to every existing MapDisp.
			mLineWidth = _lineW;

			MapDisp[] disps = GetMapDispEditors();
			for (int i = 0; i < disps.Length; i++) {
				disps[i].LINE_W = _lineW;
			}
		}
		
		/// <summary>
		/// 回転コンポーネントのListを取得
		/// </summary>
		/// <returns></returns>
		public AnimRotate[] GetAnimRotates() {
			// Returns null before Start has run.
			return mAnimRotates;
		}
		
		/// <summary>
		/// Spriteから当たり判定を作成して張りつける
		/// 将来的には 地面・障害物・動くモノ の3グループの物理フィルタにわける
		/// </summary>
		/// <param name="_group">画像のグループ</param>
		private void AddCollider(UnityEngine.Transform _group) {
			// Tags the group and each tk2d sprite under it with "OBJ" on Game.OBJ_LAYER. Each
			// custom collider definition of a sprite's current sprite becomes a 2D trigger, and
			// any type other than Box becomes a circle. The colliders sit on the sprite objects
			// themselves, so they turn with them.
			UnityEngine.GameObject parentWall = _group.gameObject;
			parentWall.tag = "OBJ";
			parentWall.layer = Game.OBJ_LAYER;
			tk2dSprite[] sprites = _group.GetComponentsInChildren<tk2dSprite>();
			if (sprites != null && sprites.Length > 0) {
				for (int i = 0; i < sprites.Length; ++i) {
					UnityEngine.GameObject go = sprites[i].gameObject;
					foreach (tk2dSpriteColliderDefinition def in sprites[i].CurrentSprite.customColliders) {
						if (def.type == tk2dSpriteColliderDefinition.Type.Box) {
							UnityEngine.BoxCollider2D col = go.AddComponent<UnityEngine.BoxCollider2D>();
							col.offset = def.origin;
							col.size = def.Size;
							col.isTrigger = true;
						} else {
							UnityEngine.CircleCollider2D col = go.AddComponent<UnityEngine.CircleCollider2D>();
							col.offset = def.origin;
							col.radius = def.Radius;
							col.isTrigger = true;
						}
					}
					go.tag = "OBJ";
					go.layer = Game.OBJ_LAYER;
				}
			}
		}

		/// <summary>
		/// OBJ毎にAnimRotateが設定されているので、全て更新する
		/// 将来的にはOBJの配置に変更があることも考慮しておく
		/// </summary>
		public void UpdateProcess() {
			// Rotation advances only when this is called, and only for rotators collected in
			// Start.
			if (mAnimRotates != null) {
				for (int i = 0; i < mAnimRotates.Length; i++) {
					mAnimRotates[i].UpdateRotate();
				}
			}
		}

		/// <summary>
		/// 反転関数
		/// </summary>
		public void ToggleFlipX() {
			// Negates ObjParent's x scale, then negates it again on each direct child whose name
			// contains a LOCK_FLIP_IMG_NAMES entry. With the parent going from 1 to -1 and such a
			// child from 1 to -1, the child's world x stays 1.
			UnityEngine.Vector3 scale = ObjParent.localScale;
			scale.x *= -1;
			ObjParent.localScale = scale;

			// 予め決まった名前が含まれるImage/Prefabを探して反転させる
			for (int i = 0; i < ObjParent.childCount; i++) {
				UnityEngine.Transform t = ObjParent.GetChild(i);
				for (int j = 0; j < LOCK_FLIP_IMG_NAMES.Length; j++) {
					if (t.name.IndexOf(LOCK_FLIP_IMG_NAMES[j]) >= 0) {
						scale = t.localScale;
						scale.x *= -1;
						t.localScale = scale;
						// The break means a child matching two entries is flipped only once.
						break;
					}
				}
			}

			MapDisp[] disps = GetMapDispEditors();
			for (int i = 0; i < disps.Length; i++) {
				// Each MapDisp mirrors its own lines.
				disps[i].ToggleFlipX();
			}
		}

		/// <summary>
		/// GetComponentsInChildren includes _obj itself, so the root is checked against both name
		/// lists as well.
		/// </summary>
		private void ChangeColorGear(UnityEngine.Transform _obj, UnityEngine.Color _color) {
			UnityEngine.Transform[] children = _obj.GetComponentsInChildren<UnityEngine.Transform>();
			if (children != null) {
				// xがマイナスの場合、アーチ内に子がある場合があるので、アタッチをチェックし
				// 正常にしておく
				if (ObjParent.localScale.x < 0) {
					for (int i = 0; i < children.Length; i++) {
						string name = children[i].name;
						for (int j = 0; j < GEAR_IMG_NAMES.Length; j++) {
							if (name.IndexOf(GEAR_IMG_NAMES[j]) >= 0) {
								// カラーを変更
								tk2dBaseSprite sprite = children[i].GetComponent<tk2dBaseSprite>();
								if (sprite != null) {
									sprite.color = _color;
								}
								break;
							}
						}
						for (int k = 0; k < LOCK_FLIP_IMG_NAMES.Length; k++) {
							if (name.IndexOf(LOCK_FLIP_IMG_NAMES[k]) >= 0) {
								// 反転の修正
								if (_obj == children[i]) {
									UnityEngine.Vector3 scale = children[i].localScale;
									scale.x = (scale.x > 0) ? -scale.x : scale.x;
									children[i].localScale = scale;
								} else {
									UnityEngine.Vector3 scale = children[i].localScale;
									// A nested child gets the sign opposite to _obj's. With _obj
									// at 1, a child at 1 becomes -1, giving -1 × 1 × -1 = 1
									// (intermediate transforms ignored). With _obj at -1, the
									// child is forced positive, again giving 1.
									if (_obj.localScale.x < 0) {
										scale.x = (scale.x < 0) ? -scale.x : scale.x;
									} else {
										scale.x = (scale.x > 0) ? -scale.x : scale.x;
									}
									children[i].localScale = scale;
								}
								break;
							}
						}
					}
				} else {
					// When ObjParent is not mirrored, only the gear tint is applied.
					for (int i = 0; i < children.Length; i++) {
						string name = children[i].name;
						for (int j = 0; j < GEAR_IMG_NAMES.Length; j++) {
							if (name.IndexOf(GEAR_IMG_NAMES[j]) >= 0) {
								// カラーを変更
								tk2dBaseSprite sprite = children[i].GetComponent<tk2dBaseSprite>();
								if (sprite != null) {
									sprite.color = _color;
								}
								break;
							}
						}
					}
				}
			}
		}
	}
}
