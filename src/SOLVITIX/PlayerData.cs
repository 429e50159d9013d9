/*
 * Keeps the player's progress and settings in one static serializable struct, which is loaded from
 * a local JSON file the first time the class is used and written back by Save. Load starts from
 * Init's defaults and pads arrays from older, shorter saves up to the current sizes. Cloud sync
 * goes through CGPGS: GameCenterLogin signs in first when needed, and SetBytes merges a downloaded
 * copy into the local data and saves it. Achievement and leaderboard reporting step through every
 * type one at a time through callbacks, so each CGPGS call finishes before the next one starts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
    public class PlayerData
    {
        /// <summary>
        /// Serializable so JsonUtility can write and read it; each array is indexed by an enum
        /// value or by stage number minus one, and Init sets its length.
        /// </summary>
        [Serializable]
        public struct Data
        {
            // 유저 정보.
            public string player_id;

            // 환경 설정.
            public bool bgm_on;
            public bool fx_on;
            /// <summary>
            /// Once this is true locally, SetBytes never sets it back to false from incoming data.
            /// </summary>
            public bool is_review;
            public eLANGUAGE_TYPE language;
            /// <summary>
            /// Starts as device; it becomes google after a successful sign-in or a cloud merge, and
            /// goes back to device after a failed sign-in.
            /// </summary>
            public ePLATFORM_TYPE platform;

            // 게임 정보.
            public long login_time; // 최초 로그인 시간.
            public long last_save_time; // 마지막 로그인 시간.
            public long gold; // 보유 금액.
            /// <summary>
            /// Length is eITEM_TYPE.MAX, and SetItemCnt keeps each entry between 0 and
            /// MAX_ITEM_CNT.
            /// </summary>
            public int[] item_cnts; // 아이템 보유개수.
            /// <summary>
            /// Index is stage number minus one and each entry holds the best score. Init gives it
            /// at least 1000 slots, and more when the stage table has more rows.
            /// </summary>
            public int[] scores; // 스테이지 점수.
            /// <summary>
            /// Same layout as scores, but for turn mode.
            /// </summary>
            public int[] scores_turn; // 스테이지 점수.(턴 제한 모드)
            /// <summary>
            /// Indexed by eACHIEVEMENT_TYPE; these are plain counters with no clamp.
            /// </summary>
            public int[] achievements; // 업적.
        }

        /// <summary>
        /// The same name is passed to CFile for the local file and to CGPGS for cloud load and
        /// save.
        /// </summary>
        public const string FILE_NAME = "savedata";
        /// <summary>
        /// The single copy of all player data; every property setter below changes only this
        /// struct, so nothing persists until Save is called.
        /// </summary>
        private static Data mData;
        private const int MAX_ITEM_CNT = 999;

        /// <summary>
        /// Runs on first access to any member, so the data is loaded before anything reads it; Init
        /// in turn touches StageData and BalanceData, which start their own loading.
        /// </summary>
        static PlayerData()
        {
            Load();
        }

        public static string USER_ID
        {
            set { mData.player_id = value; }
            get { return mData.player_id; }
        }

        public static long LOGIN_TIME
        {
            set { mData.login_time = value; }
            get { return mData.login_time; }
        }

        public static long LAST_SAVE_TIME
        {
            set { mData.last_save_time = value; }
            get { return mData.last_save_time; }
        }

        /// <summary>
        /// Read-only; gold changes go through AddGold.
        /// </summary>
        public static long GOLD
        {
            get { return mData.gold; }
        }

        public static bool BGM
        {
            set { mData.bgm_on = value; }
            get { return mData.bgm_on; }
        }

        public static bool FX
        {
            set { mData.fx_on = value; }
            get { return mData.fx_on; }
        }

        public static eLANGUAGE_TYPE LANGUAGE
        {
            set { mData.language = value; }
            get { return mData.language; }
        }

        public static ePLATFORM_TYPE PLATFORM
        {
            set { mData.platform = value; }
            get { return mData.platform; }
        }

        public static bool IsReview
        {
            set { mData.is_review = value; }
            get { return mData.is_review; }
        }

        /// <summary>
        /// Kept in PlayerPrefs rather than in the struct, so it is not part of the JSON file,
        /// GetBytes or cloud merges.
        /// </summary>
        public static int GameMode
        {
            get { return PlayerPrefs.GetInt("game_mode", 0); }
            set { PlayerPrefs.SetInt("game_mode", value); }
        }

        /// <summary>
        /// Also kept in PlayerPrefs, stored as 1 or 0.
        /// </summary>
        public static bool IsGameModeSelect
        {
            get { return PlayerPrefs.GetInt("IsGameModeSelect", 0) > 0 ? true : false; }
            set { PlayerPrefs.SetInt("IsGameModeSelect", value == true ? 1 : 0); }
        }

        /// <summary>
        /// Resets every field to first-run defaults. Load calls it first, so array slots beyond a
        /// short saved array keep these values.
        /// </summary>
        public static void Init()
        {
            mData.player_id = string.Empty;
            mData.login_time = 0;
            mData.last_save_time = 0;
            mData.gold = (int)BalanceData.GetValue(eBALANCE_TYPE.START_GOLD);
            mData.item_cnts = new int[(int)eITEM_TYPE.MAX];
            mData.bgm_on = true;
            mData.fx_on = true;
            // Picks the text language from the device language; any language not listed falls back
            // to English.
            switch (Application.systemLanguage)
            {
                case SystemLanguage.Korean:
                    mData.language = eLANGUAGE_TYPE.ko;
                    break;
                case SystemLanguage.English:
                    mData.language = eLANGUAGE_TYPE.en;
                    break;
                case SystemLanguage.Chinese:
                    mData.language = eLANGUAGE_TYPE.zh_chs;
                    break;
                case SystemLanguage.ChineseSimplified:
                    mData.language = eLANGUAGE_TYPE.zh_chs;
                    break;
                case SystemLanguage.ChineseTraditional:
                    mData.language = eLANGUAGE_TYPE.zh_cht;
                    break;
                case SystemLanguage.Japanese:
                    mData.language = eLANGUAGE_TYPE.ja;
                    break;
                case SystemLanguage.Thai:
                    mData.language = eLANGUAGE_TYPE.th;
                    break;
                case SystemLanguage.Vietnamese:
                    mData.language = eLANGUAGE_TYPE.vie;
                    break;
                case SystemLanguage.German:
                    mData.language = eLANGUAGE_TYPE.de;
                    break;
                case SystemLanguage.French:
                    mData.language = eLANGUAGE_TYPE.fr;
                    break;
                case SystemLanguage.Italian:
                    mData.language = eLANGUAGE_TYPE.it;
                    break;
                case SystemLanguage.Russian:
                    mData.language = eLANGUAGE_TYPE.ru;
                    break;
                case SystemLanguage.Spanish:
                    mData.language = eLANGUAGE_TYPE.es;
                    break;
                case SystemLanguage.Portuguese:
                    mData.language = eLANGUAGE_TYPE.pt;
                    break;
                case SystemLanguage.Indonesian:
                    mData.language = eLANGUAGE_TYPE.hi;
                    break;
                default:
                    mData.language = eLANGUAGE_TYPE.en;
                    break;
            }

            mData.platform = ePLATFORM_TYPE.device;

            int cnt = (int)eITEM_TYPE.MAX;
            mData.item_cnts = new int[cnt];

            // Score arrays get the larger of the stage count and 1000: 1200 stages give 1200
            // slots, and 300 stages still give 1000.
            cnt = StageData.MAX_CNT > 1000 ? StageData.MAX_CNT : 1000;
            mData.scores = new int[cnt];
            mData.scores_turn = new int[cnt];
            mData.achievements = new int[(int)eACHIEVEMENT_TYPE.MAX];
        }

        /// <summary>
        /// When no file exists, the defaults from Init are saved at once, so a file exists from
        /// then on.
        /// </summary>
        public static void Load()
        {
            Init();

            if (CFile.IsExistFile(FILE_NAME))
            {
                string json_src = CFile.Read(FILE_NAME);

                // This is a new struct, so fields missing from the JSON get JsonUtility's defaults
                // rather than Init's values.
                var data = JsonUtility.FromJson<Data>(json_src);
                int cnt = (int)eITEM_TYPE.MAX;
                // A saved array shorter than the current size is copied into the front of Init's
                // zeroed array: 5 saved items with 8 item types give the 5 values followed by 3
                // zeros. Longer arrays are kept unchanged.
                if (data.item_cnts.Length < cnt)
                {
                    for (int i = 0; i < data.item_cnts.Length; i++)
                        mData.item_cnts[i] = data.item_cnts[i];
                    data.item_cnts = mData.item_cnts;
                }

                cnt = StageData.MAX_CNT > 1000 ? StageData.MAX_CNT : 1000;
                if (data.scores.Length < cnt)
                {
                    for (int i = 0; i < data.scores.Length; i++)
                        mData.scores[i] = data.scores[i];
                    data.scores = mData.scores;
                }

                // A save without turn scores gets a zeroed array of full size in its place.
                if (data.scores_turn == null)
                {
                    data.scores_turn = new int[cnt];
                }
                if (data.scores_turn.Length < cnt)
                {
                    for (int i = 0; i < data.scores_turn.Length; i++)
                        mData.scores_turn[i] = data.scores_turn[i];
                    data.scores_turn = mData.scores_turn;
                }

                cnt = (int)eACHIEVEMENT_TYPE.MAX;
                if (data.achievements.Length < cnt)
                {
                    for (int i = 0; i < data.achievements.Length; i++)
                        mData.achievements[i] = data.achievements[i];
                    data.achievements = mData.achievements;
                }

                // Replaces the whole struct, so only the arrays padded above come from Init.
                mData = data;
            }
            else
                Save();
        }

        /// <summary>
        /// Signs in first when needed. The callback gets false if sign-in fails; otherwise it is
        /// passed to CGPGS.LoadGame.
        /// </summary>
        public static void LoadCloud(Action<bool> _onResult)
        {
            if (CGPGS.Authenticated == true)
            {
                CGPGS.LoadGame(FILE_NAME, _onResult);
            }
            else
            {
                GameCenterLogin((_login) =>
                {
                    if (_login == true)
                    {
                        CGPGS.LoadGame(FILE_NAME, _onResult);
                    }
                    else
                    {
                        if (_onResult != null)
                            _onResult(false);
                    }
                });
            }
        }

        /// <summary>
        /// Writes the whole struct as JSON to the local file.
        /// </summary>
        public static void Save()
        {
            string json = JsonUtility.ToJson(mData);

            CFile.Write(FILE_NAME, json);
        }

        /// <summary>
        /// Always writes the local file first, even if sign-in then fails. The callback gets false
        /// on a failed sign-in, otherwise the cloud save result.
        /// </summary>
        public static void SaveCloud(Action<bool> _onResult)
        {
            Save();
            if (CGPGS.Authenticated == true)
            {
                CGPGS.SaveGame(FILE_NAME, _onResult);
            }
            else
            {
                GameCenterLogin((_login) =>
                {
                    if (_login == true)
                    {
                        CGPGS.SaveGame(FILE_NAME, (_saved) =>
                        {
                            if (_onResult != null)
                                _onResult(_saved);
                        });
                    }
                    else
                    {
                        if (_onResult != null)
                            _onResult(false);
                    }
                });
            }
        }

        /// <summary>
        /// Same JSON as the save file, returned as text.
        /// </summary>
        public static string GetString()
        {
            return JsonUtility.ToJson(mData);
        }

        /// <summary>
        /// Same JSON as the save file, turned into bytes by Util.StrToBytes; SetBytes reads this
        /// form back.
        /// </summary>
        public static byte[] GetBytes()
        {
            var json_src = JsonUtility.ToJson(mData);
            return Util.StrToBytes(json_src);
        }

        /// <summary>
        /// Merges another copy of the data into the current one and then saves it; input that turns
        /// into an empty string does nothing.
        /// </summary>
        public static void SetBytes(byte[] _src)
        {
            var json_str = Util.BytesToStr(_src);
            if (string.IsNullOrEmpty(json_str) == true)
                return;

            var json = JsonUtility.FromJson<Data>(json_str);
            // An empty incoming id leaves the local id unchanged.
            if (string.IsNullOrEmpty(json.player_id) == false)
                mData.player_id = json.player_id;

            // Texts are reloaded only when the language actually changes.
            if (mData.language != json.language)
            {
                mData.language = json.language;
                TextData.Load(mData.language);
            }

            if (mData.is_review == false)
                mData.is_review = json.is_review;
            // Any merge marks the platform as google.
            mData.platform = ePLATFORM_TYPE.google;

            // Times keep the later value: local 500 and incoming 700 give 700.
            mData.login_time = (mData.login_time > json.login_time) ? mData.login_time : json.login_time;
            mData.last_save_time = (mData.last_save_time > json.last_save_time) ? mData.last_save_time : json.last_save_time;
            // Gold is taken from the incoming copy as it is, not compared.
            mData.gold = json.gold;
            // Arrays keep their local length: incoming entries past it are dropped, and local
            // entries past the incoming length keep their values.
            for (int i = 0; i < mData.item_cnts.Length; ++i)
            {
                if (i < json.item_cnts.Length)
                    mData.item_cnts[i] = json.item_cnts[i];
            }
            for (int i = 0; i < mData.scores.Length; ++i)
            {
                if (i < json.scores.Length)
                    mData.scores[i] = json.scores[i];
            }
            // A missing turn-score array is replaced by a zeroed one of the local length, so the
            // copy loop below can run.
            if (json.scores_turn == null)
            {
                json.scores_turn = new int[mData.scores_turn.Length];
            }
            for (int i = 0; i < mData.scores_turn.Length; ++i)
            {
                if (i < json.scores_turn.Length)
                    mData.scores_turn[i] = json.scores_turn[i];
            }
            for (int i = 0; i < mData.achievements.Length; ++i)
            {
                if (i < json.achievements.Length)
                    mData.achievements[i] = json.achievements[i];
            }
            // 유저 데이터 저장.
            Save();
        }

        /// <summary>
        /// Negative amounts spend gold, and any result of zero or below stores 0: gold 50 with -80
        /// or -50 gives 0, and with +30 gives 80.
        /// </summary>
        public static void AddGold(int _a)
        {
            if (mData.gold + _a <= 0)
            {
                mData.gold = 0;
                return;
            }

            mData.gold += _a;
        }

        /// <summary>
        /// Returns 0 when the array has not been created.
        /// </summary>
        public static int GetItemCnt(eITEM_TYPE _type)
        {
            if (mData.item_cnts != null)
                return mData.item_cnts[(int)_type];
            return 0;
        }

        /// <summary>
        /// Clamps to 0..MAX_ITEM_CNT: -3 becomes 0 and 1200 becomes 999.
        /// </summary>
        public static void SetItemCnt(eITEM_TYPE _type, int _a)
        {
            if (_a <= 0)
                _a = 0;
            else if (_a > MAX_ITEM_CNT)
                _a = MAX_ITEM_CNT;

            mData.item_cnts[(int)_type] = _a;
        }

        /// <summary>
        /// Goes through SetItemCnt, so adding 5 to 998 gives 999.
        /// </summary>
        public static void AddItemCnt(eITEM_TYPE _type, int _a)
        {
            SetItemCnt(_type, GetItemCnt(_type) + _a);
        }

        /// <summary>
        /// Stage is 1-based. Only a score higher than the stored one is kept, and stages past the
        /// array end are ignored. Any mode other than NORMAL writes the turn array.
        /// </summary>
        public static void SetStageScore(int _mode, int _stage, int _score)
        {
            if (_mode == (int)eMODE_TYPE.NORMAL)
            {
                // An array created here is sized by the stage count, not by the 1000-slot minimum
                // that Init uses.
                if (mData.scores == null)
                    mData.scores = new int[StageData.MAX_CNT];

                if (((_stage - 1) < mData.scores.Length) && (_score > mData.scores[_stage - 1]))
                    mData.scores[_stage - 1] = _score;
            }
            else
            {
                if (mData.scores_turn == null)
                    mData.scores_turn = new int[StageData.MAX_CNT];

                if (((_stage - 1) < mData.scores_turn.Length) && (_score > mData.scores_turn[_stage - 1]))
                    mData.scores_turn[_stage - 1] = _score;
            }
        }

        /// <summary>
        /// Returns 0 for stages past the array end.
        /// </summary>
        public static int GetStageScore(int _mode, int _stage)
        {
            if (_mode == (int)eMODE_TYPE.NORMAL)
            {
                if (mData.scores == null)
                    mData.scores = new int[StageData.MAX_CNT];

                if ((_stage - 1) < mData.scores.Length)
                    return mData.scores[_stage - 1];
            }
            else
            {
                if (mData.scores_turn == null)
                    mData.scores_turn = new int[StageData.MAX_CNT];

                if ((_stage - 1) < mData.scores_turn.Length)
                    return mData.scores_turn[_stage - 1];
            }
            return 0;
        }

        /// <summary>
        /// Adds stars from both modes for every stage, up to 3 per mode, so 100 stages give at most
        /// 600 stars.
        /// </summary>
        public static int GetTotalStageStar()
        {
            var star = 0;

            var max_cnt = StageData.MAX_CNT;
            for (var i = 0; i < max_cnt; ++i)
            {
                star += StageData.GetStar((int)eMODE_TYPE.NORMAL, i + 1, PlayerData.GetStageScore((int)eMODE_TYPE.NORMAL, i + 1));
                star += StageData.GetStar((int)eMODE_TYPE.TURN, i + 1, PlayerData.GetStageScore((int)eMODE_TYPE.TURN, i + 1));
            }
            return star;
        }

        /// <summary>
        /// Returns the first stage with no positive score, 1-based; when every stage has a score
        /// it returns the stage count.
        /// </summary>
        public static int GetCurrStage(int _mode)
        {
            // The loops stop at the stage count, not at the array length, which can be larger.
            if (_mode == (int)eMODE_TYPE.NORMAL)
            {
                for (int i = 0; i < StageData.MAX_CNT; ++i)
                {
                    if (mData.scores[i] <= 0)
                        return i + 1;
                }
            }
            else
            {
                for (int i = 0; i < StageData.MAX_CNT; ++i)
                {
                    if (mData.scores_turn[i] <= 0)
                        return i + 1;
                }
            }

            return StageData.MAX_CNT;
        }

        /// <summary>
        /// Counters are stored with no limit.
        /// </summary>
        public static void AddAchievement(eACHIEVEMENT_TYPE _type, int _a)
        {
            SetAchievement(_type, GetAchievement(_type) + _a);
        }

        public static int GetAchievement(eACHIEVEMENT_TYPE _type)
        {
            return mData.achievements[(int)_type];
        }

        public static void SetAchievement(eACHIEVEMENT_TYPE _type, int _a)
        {
            mData.achievements[(int)_type] = _a;
        }

        /// <summary>
        /// Every break adds to the overall total, plus the counter for its colour when it is one of
        /// the six basic colours; any other colour adds only to the total.
        /// </summary>
        public static void AddAchievementMarbleBreak(eCOLOR_TYPE _color, int _a)
        {
            AddAchievement(eACHIEVEMENT_TYPE.MARBLE_BREAK, _a);
            if (_color == eCOLOR_TYPE.RED)
                AddAchievement(eACHIEVEMENT_TYPE.RED_BREAK, _a);
            if (_color == eCOLOR_TYPE.YELLOW)
                AddAchievement(eACHIEVEMENT_TYPE.YEL_BREAK, _a);
            if (_color == eCOLOR_TYPE.BLUE)
                AddAchievement(eACHIEVEMENT_TYPE.BLU_BREAK, _a);
            if (_color == eCOLOR_TYPE.GREEN)
                AddAchievement(eACHIEVEMENT_TYPE.GRN_BREAK, _a);
            if (_color == eCOLOR_TYPE.PURPLE)
                AddAchievement(eACHIEVEMENT_TYPE.PPL_BREAK, _a);
            if (_color == eCOLOR_TYPE.BLACK)
                AddAchievement(eACHIEVEMENT_TYPE.BLK_BREAK, _a);
        }

        /// <summary>
        /// Match sizes 3, 4 and 5-or-more add to the match counters, and smaller sizes add nothing
        /// there. Magic colours also count by size 1, 2 or 3-or-more.
        /// </summary>
        public static void AddAchievementMarbleMatch(eCOLOR_TYPE _color, int _matchCnt, int _a)
        {
            if (_matchCnt == 3)
                AddAchievement(eACHIEVEMENT_TYPE.MATCH3, _a);
            else if (_matchCnt == 4)
                AddAchievement(eACHIEVEMENT_TYPE.MATCH4, _a);
            else if (_matchCnt >= 5)
                AddAchievement(eACHIEVEMENT_TYPE.MATCH5, _a);

            if (_color == eCOLOR_TYPE.RED_MAGIC)
            {
                if (_matchCnt == 1)
                    AddAchievement(eACHIEVEMENT_TYPE.RED_M1_MATCH, _a);
                else if (_matchCnt == 2)
                    AddAchievement(eACHIEVEMENT_TYPE.RED_M2_MATCH, _a);
                else if (_matchCnt >= 3)
                    AddAchievement(eACHIEVEMENT_TYPE.RED_M3_MATCH, _a);
            }
            else if (_color == eCOLOR_TYPE.YELLOW_MAGIC)
            {
                if (_matchCnt == 1)
                    AddAchievement(eACHIEVEMENT_TYPE.YEL_M1_MATCH, _a);
                else if (_matchCnt == 2)
                    AddAchievement(eACHIEVEMENT_TYPE.YEL_M2_MATCH, _a);
                else if (_matchCnt >= 3)
                    AddAchievement(eACHIEVEMENT_TYPE.YEL_M3_MATCH, _a);
            }
            else if (_color == eCOLOR_TYPE.BLUE_MAGIC)
            {
                if (_matchCnt == 1)
                    AddAchievement(eACHIEVEMENT_TYPE.BLU_M1_MATCH, _a);
                else if (_matchCnt == 2)
                    AddAchievement(eACHIEVEMENT_TYPE.BLU_M2_MATCH, _a);
                else if (_matchCnt >= 3)
                    AddAchievement(eACHIEVEMENT_TYPE.BLU_M3_MATCH, _a);
            }
            else if (_color == eCOLOR_TYPE.GREEN_MAGIC)
            {
                if (_matchCnt == 1)
                    AddAchievement(eACHIEVEMENT_TYPE.GRN_M1_MATCH, _a);
                else if (_matchCnt == 2)
                    AddAchievement(eACHIEVEMENT_TYPE.GRN_M2_MATCH, _a);
                else if (_matchCnt >= 3)
                    AddAchievement(eACHIEVEMENT_TYPE.GRN_M3_MATCH, _a);
            }
            else if (_color == eCOLOR_TYPE.PURPLE_MAGIC)
            {
                if (_matchCnt == 1)
                    AddAchievement(eACHIEVEMENT_TYPE.PPL_M1_MATCH, _a);
                else if (_matchCnt == 2)
                    AddAchievement(eACHIEVEMENT_TYPE.PPL_M2_MATCH, _a);
                else if (_matchCnt >= 3)
                    AddAchievement(eACHIEVEMENT_TYPE.PPL_M3_MATCH, _a);
            }
        }

        /// <summary>
        /// Blocks reentry: a second call while a report chain is running returns at once without
        /// calling its callback.
        /// </summary>
        private static bool IsAchievementReporting = false;

        /// <summary>
        /// Set when at least one unlock is sent during the latest report.
        /// </summary>
        public static bool IsWillAchievementPopup { get; private set; }

        /// <summary>
        /// When signed in, checks every achievement type in order, and the callback runs once the
        /// whole chain ends. When not signed in, the callback runs right away.
        /// </summary>
        public static void ReportAchievements(Action _callback)
        {
            if (IsAchievementReporting == true)
                return;
            IsAchievementReporting = true;
            IsWillAchievementPopup = false;

            if (CGPGS.Authenticated == true)
            {
                // Starts just after NONE; the next type is reported only after the current type's
                // list has been fully handled.
                ReportAchievement(eACHIEVEMENT_TYPE.NONE + 1, () =>
                {
                    IsAchievementReporting = false;
                    if (_callback != null)
                        _callback();
                });
            }
            else
            {
                IsAchievementReporting = false;
                if (_callback != null)
                    _callback();
            }
        }

        private static void ReportAchievement(eACHIEVEMENT_TYPE _type, Action _callback)
        {
            if (_type >= eACHIEVEMENT_TYPE.MAX)
            {
                if (_callback != null)
                    _callback();
                return;
            }

            // Each type has a list of tiers from AchievementData, and the player's counter for
            // that type is checked against each tier.
            ReportAchievement(AchievementData.Get(_type), 0, GetAchievement(_type), () =>
            {
                ReportAchievement(_type + 1, _callback);
            });
        }

        private static void ReportAchievement(List<AchievementData.Data> _list, int _idx, int _value, Action _callback)
        {
            if (_idx >= _list.Count)
            {
                if (_callback != null)
                    _callback();
                return;
            }

            AchievementData.Data data = _list[_idx];
            // Unlocks a tier when the counter reaches its Acv_Num and it is not unlocked yet: a
            // counter of 12 with tiers 10 and 50 unlocks only the first. The banner ad is hidden
            // whenever an unlock is sent.
            if (_value >= data.Acv_Num && CGPGS.IsUnlockAchievement(data.Acv_GPGS) == false)
            {
                IsWillAchievementPopup = true;
                Singleton<AdsMgr>.Instance.HideBanner(AdsMgr.eBANNER_TYPE.banner);
                CGPGS.UnlockAchievement(data.Acv_GPGS, (_success) =>
                {
                    // Moves on whether or not the unlock succeeded.
                    ReportAchievement(_list, _idx + 1, _value, _callback);
                });
            }
            else
            {
                ReportAchievement(_list, _idx + 1, _value, _callback);
            }
        }

        /// <summary>
        /// The best score is the highest single stage score across both modes; every other type
        /// reports 0.
        /// </summary>
        public static long GetLeaderboard(eLEADERBOARD_TYPE _type)
        {
            long value = 0;

            if (_type == eLEADERBOARD_TYPE.BEST_SCORE)
            {
                for (int i = 0; i < mData.scores.Length; ++i)
                {
                    var score = mData.scores[i];
                    if (score > value)
                        value = score;
                }
                for (int i = 0; i < mData.scores_turn.Length; ++i)
                {
                    var score = mData.scores_turn[i];
                    if (score > value)
                        value = score;
                }
            }

            return value;
        }

        /// <summary>
        /// When not signed in, this only calls the callback.
        /// </summary>
        public static void ReportLeaderboards(Action _callback = null)
        {
            if (CGPGS.Authenticated == false)
            {
                if (_callback != null)
                    _callback();
                return;
            }

            ReportLeaderboard(eLEADERBOARD_TYPE.BEST_SCORE, _callback);
        }

        /// <summary>
        /// Reports each type from BEST_SCORE up to MAX one at a time, moving on whatever the
        /// result.
        /// </summary>
        private static void ReportLeaderboard(eLEADERBOARD_TYPE _type, Action _callback)
        {
            if (_type >= eLEADERBOARD_TYPE.MAX)
            {
                if (_callback != null)
                    _callback();
                return;
            }

            CGPGS.ReportLeaderboard(LeaderboardData.GetID(_type), GetLeaderboard(_type), (_result) =>
            {
                ReportLeaderboard(_type + 1, _callback);
            });
        }

        /// <summary>
        /// Succeeds at once when already signed in. Otherwise it signs in and records the platform,
        /// google on success and device on failure, saving only if the value changed. On success it
        /// loads achievement state before reporting true.
        /// </summary>
        public static void GameCenterLogin(Action<bool> _callback)
        {
            if (CGPGS.Authenticated == true)
            {
                if (_callback != null)
                    _callback(true);
                return;
            }

            CGPGS.Login((_b) =>
            {
                if (_b == true)
                {
                    var platform = ePLATFORM_TYPE.google;
                    if (PlayerData.PLATFORM != platform)
                    {
                        PlayerData.PLATFORM = platform;
                        PlayerData.Save();
                    }
                    CGPGS.LoadAchievement(() =>
                    {
                        if (_callback != null)
                            _callback(true);
                    });
                }
                else
                {
                    if (PlayerData.PLATFORM != ePLATFORM_TYPE.device)
                    {
                        PlayerData.PLATFORM = ePLATFORM_TYPE.device;
                        PlayerData.Save();
                    }
                    if (_callback != null)
                        _callback(false);
                }
            });
        }
    }
}
