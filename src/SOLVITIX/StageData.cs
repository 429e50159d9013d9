/*
 * Holds the stage table: each instance is one CSV row, and two static lists keep the rows for
 * normal mode and turn mode, both loaded on first use. Get chooses the list by mode and clamps the
 * stage number, and the mission and star helpers read the chosen row. MAX_CNT counts only
 * normal-mode rows; PlayerData uses it to size score arrays and to bound stage loops.
 */
using System;
using System.Collections.Generic;
using UnityEngine;


namespace SOLVITIX
{
    public class StageData
    {
        private const string FILE_NAME = "stage_data.csv";
        private const string FILE_NAME_TURN = "stage_data_turn.csv";

        public int STAGE_ID;
        public byte MARBLE_MAX;

        public float MARBLE_SPD;
        public float MARBLE_NUM;

        public string DISTURBER_TYPE;
        public int DISTURBER_CHN;

        public string MISSION_TYPE1;
        public int MISSION_PARAM1;

        public string MISSION_TYPE2;
        public int MISSION_PARAM2;

        public int STAR1_SCORE;
        public int STAR2_SCORE;
        public int STAR3_SCORE;

        public int REWARD;
        public int BGM_ID;
        public int TUTORIAL_ID;
        public int CNTN_COST;

        private static List<StageData> mLists;
        private static List<StageData> mListTurns;

        static StageData()
        {
            mLists = new List<StageData>();
            mListTurns = new List<StageData>();
            Load();
        }

        /// <summary>
        /// Checks only the turn-mode file.
        /// </summary>
        public static bool IsExist { get { return CFile.IsExistFile(FILE_NAME_TURN); } }
        public static int MAX_CNT { get { return mLists.Count; } }

        public static void Load()
        {
            LoadNormal();
            LoadTurn();
        }

        private static void LoadNormal()
        {
            string src = DataMgr.LoadFile(FILE_NAME);
            mLists = CSVReader.MakeList<StageData>(src, 1);
        }

        private static void LoadTurn()
        {
            string src = DataMgr.LoadFile(FILE_NAME_TURN);
            mListTurns = CSVReader.MakeList<StageData>(src, 1);
        }

        /// <summary>
        /// Stage is 1-based, and out-of-range values are clamped: stage 0 gives the first row, and
        /// stage 75 with 50 rows gives the last.
        /// </summary>
        public static StageData Get(int _mode, int _stage)
        {
            var lists = mLists;
            if (_mode == (int)eMODE_TYPE.TURN)
                lists = mListTurns;
            var idx = _stage - 1;
            // 예외 처리.
            if (idx < 0)
                idx = 0;
            else if (idx >= lists.Count)
                idx = lists.Count - 1;
            return lists[idx];
        }
        /// <summary>
        /// Clear Mission.
        /// </summary>
        /// <param name="_mode">Stage mode.</param>
        /// <param name="_stage">Stage number.</param>
        /// <returns>Mission datas.</returns>
        public static List<MissionData> GetMissionDatas(int _mode, int _stage)
        {
            return GetMissionDatas(StageData.Get(_mode, _stage));
        }

        public static List<MissionData> GetMissionDatas(StageData _data)
        {
            // Rows whose STAGE_ID is 0 or less give an empty list.
            var datas = new List<MissionData>();
            // Only mission types above NONE and up to TERM are kept, giving zero to two missions.
            if (_data.STAGE_ID > 0)
            {
                var m_type = MissionData.ConvertType(_data.MISSION_TYPE1);
                if (m_type > eMISSION_TYPE.NONE && m_type <= eMISSION_TYPE.TERM)
                    datas.Add(new MissionData(m_type, _data.MISSION_PARAM1, 0));

                m_type = MissionData.ConvertType(_data.MISSION_TYPE2);
                if (m_type > eMISSION_TYPE.NONE && m_type <= eMISSION_TYPE.TERM)
                    datas.Add(new MissionData(m_type, _data.MISSION_PARAM2, 0));
            }
            return datas;
        }

        public static int GetStar(int _mode, int _stage, int _score)
        {
            return GetStar(StageData.Get(_mode, _stage), _score);
        }

        /// <summary>
        /// Thresholds are checked in order: with 100, 200 and 300, a score of 250 gives 2 stars and
        /// 300 gives 3.
        /// </summary>
        public static int GetStar(StageData _data, int _score)
        {
            if (_score < _data.STAR1_SCORE)
                return 0;
            if (_score < _data.STAR2_SCORE)
                return 1;
            if (_score < _data.STAR3_SCORE)
                return 2;
            return 3;
        }
    }
}
