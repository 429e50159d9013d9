/*
 * Loads tutorial rows from a CSV file into a static list and serves lookups by tutorial type. Each
 * type's enum value is a 1-based position in that list. Text IDs are resolved through TextData,
 * and marble strings are turned into colors through DataMgr.StringToColor. The static constructor
 * runs Load before any member is used, and a later Load call replaces the whole list.
 */
namespace SOLVITIX {
	/// <summary>
	/// チュートリアルデータ
	/// </summary>
	public class TutorialData {
		private const string FILE_NAME = "tutorial_data.csv";

		/// <summary>
		/// Row order matters here: row N is what Get returns for the enum value N + 1.
		/// </summary>
		private static System.Collections.Generic.List<Data> mDatas;

		static TutorialData() {
			mDatas = new System.Collections.Generic.List<Data>();

			Load();
		}

		public static bool IsExist{
			get{ return CFile.IsExistFile(FILE_NAME);}
		}

		/// <summary>
		/// csvデータの読み込み
		/// </summary>
		public static void Load() {
			string csvStr = DataMgr.LoadFile(FILE_NAME);
			// The list is replaced, not appended to, so calling Load again drops the rows from the
			// previous load.
			mDatas = CSVReader.MakeList<Data>(csvStr, 1);
		}

		/// <summary>
		/// データの取得
		/// </summary>
		public static Data Get(eTUTORIAL_TYPE _type) {
			// The enum is 1-based, so value 3 maps to index 2; value 0 gives -1 and falls through
			// to the default below.
			int idx = (int)_type - 1;

			if (idx >= 0 && idx < mDatas.Count) {
				// Data is a struct, so the caller gets a copy and changing it does not alter the
				// cached row.
				return mDatas[idx];
			}

			// An out-of-range type yields a zeroed Data: the IDs are 0 and every string field is
			// null.
			return new Data();
		}

		/// <summary>
		/// テキストの取得
		/// </summary>
		public static string GetText(eTUTORIAL_TYPE _type , int _idx) {
			return GetText(Get(_type), _idx);
		}

		/// <summary>
		/// テキストの取得
		/// </summary>
		public static string GetText(Data _data , int _idx) {
			// Only 1 selects the first text; any other value, such as 0 or 3, selects TEXT2_ID.
			if (_idx == 1) {
				return TextData.GetText(_data.TEXT1_ID);
			}
			else {
				return TextData.GetText(_data.TEXT2_ID);
			}
		}

		/// <summary>
		/// マーブルの取得
		/// </summary>
		public static System.Collections.Generic.List<eCOLOR_TYPE> GetMarbleTypes(Data _data) {
			System.Collections.Generic.List<eCOLOR_TYPE> ret = new System.Collections.Generic.List<eCOLOR_TYPE>();

			// Tutorial ID 4 repeats the ten board marbles seven times in MARBLE1 to MARBLE10
			// order, giving 70 entries; every other ID gives exactly 10.
			if (_data.TUTORIAL_ID == 4) {
				for (int i = 0; i < 7; ++i) {
					ret.Add(DataMgr.StringToColor(_data.MARBLE1, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE2, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE3, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE4, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE5, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE6, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE7, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE8, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE9, 0));
					ret.Add(DataMgr.StringToColor(_data.MARBLE10, 0));
				}
			}
			else {
				ret.Add(DataMgr.StringToColor(_data.MARBLE1, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE2, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE3, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE4, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE5, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE6, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE7, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE8, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE9, 0));
				ret.Add(DataMgr.StringToColor(_data.MARBLE10, 0));
			}

			return ret;
		}

		/// <summary>
		/// マーブルの取得
		/// </summary>
		public static System.Collections.Generic.List<eCOLOR_TYPE> GetMarbleColors(Data _data) {
			// Builds the same layout as GetMarbleTypes, including the 70-entry case for ID 4, but
			// passes 1 instead of 0 to StringToColor.
			System.Collections.Generic.List<eCOLOR_TYPE> ret = new System.Collections.Generic.List<eCOLOR_TYPE>();

			if (_data.TUTORIAL_ID == 4) 
			{
				for (int i = 0; i < 7; ++i) {
					ret.Add(DataMgr.StringToColor(_data.MARBLE1, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE2, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE3, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE4, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE5, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE6, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE7, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE8, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE9, 1));
					ret.Add(DataMgr.StringToColor(_data.MARBLE10, 1));
				}
			}
			else {
				ret.Add(DataMgr.StringToColor(_data.MARBLE1, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE2, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE3, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE4, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE5, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE6, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE7, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE8, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE9, 1));
				ret.Add(DataMgr.StringToColor(_data.MARBLE10, 1));
			}

			return ret;
		}

		/// <summary>
		/// ランチャー色取得
		/// </summary>
		public static eCOLOR_TYPE GetLauncherColor(eTUTORIAL_TYPE _type) {
			return GetLauncherColor(Get(_type));
		}

		/// <summary>
		/// ランチャー色取得
		/// </summary>
		public static eCOLOR_TYPE GetLauncherColor(Data _data) {
			// Uses the one-argument StringToColor overload, unlike the marble lists, which pass 0
			// or 1.
			return DataMgr.StringToColor(_data.LAUNCHER_MARBLE);
		}

		/// <summary>
		/// Holds one CSV row; CSVReader.MakeList fills it when the file is loaded.
		/// </summary>
		public struct Data {
			public int			TUTORIAL_ID;
			//!< チュートリアルID
			public int			TEXT1_ID;
			//!< テキストID
			public int			TEXT2_ID;
			// テキストID
			public string		LAUNCHER_MARBLE;
			//!< ランチャーに設置するマーブル
			public string		MARBLE1;
			// ボードに設置するマーブル
			public string		MARBLE2;
			// ボードに設置するマーブル
			public string		MARBLE3;
			// ボードに設置するマーブル
			public string		MARBLE4;
			// ボードに設置するマーブル
			public string		MARBLE5;
			// ボードに設置するマーブル
			public string		MARBLE6;
			// ボードに設置するマーブル
			public string		MARBLE7;
			// ボードに設置するマーブル
			public string		MARBLE8;
			// ボードに設置するマーブル
			public string		MARBLE9;
			// ボードに設置するマーブル
			public string		MARBLE10;
			// ボードに設置するマーブル
			public int			ACTIVE_MARBLE1;
			// 有効なマーブル
			public int			ACTIVE_MARBLE2;
			// 有効なマーブル
			public int			ACTIVE_MARBLE3;
			// 有効なマーブル
		}
	}
}
