/*
 * Holds the game's tuning values. The static Load reads balance_data.csv into the shared mValues
 * dictionary, keyed by name. It then calls ResetData on the shared Game.BALANCE_DATA instance,
 * which copies each entry into the matching field through GetValue. The field initializers are
 * only defaults, and they stay in effect until ResetData runs. GetValue loads the file by itself
 * on first use, so callers don't need to call Load first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
    [System.Serializable]
    public class BalanceData
    {

        private const string FILE_NAME = "balance_data.csv";

        /// <summary>
        /// Row shape read from balance_data.csv: one named value per row. It is used only while
        /// Load fills mValues.
        /// </summary>
        public struct Data
        {
            public string   BALANCE_ID;     // 밸런스 ID
            public float    BALANCE_VALUE;  // 밸런스 값
        }

        // Instance
        public static Dictionary<string, float> mValues = new Dictionary<string, float>();


        public float LINE_WIDTH = 54;           //라인 넓이. 두 개의 구슬(원)이 붙었을 때(중점 간의 거리) 길이. 원의 지름임. 
        public float MARBLE_SIZE = 54;          //구슬 크기 (지름)
        public float MARBLE_COLLIDER_SIZE = 54; //구슬 충돌사이즈 (반지름)

        public int m_MakeMarbleMaxColor = 3;       // 최초 구슬이 만들어지는 종류 값


        public float MARBLE_MOVE_SPD = 0.4f;    //라인 따라 구슬 이동 속도
        public float MARBLE_START_MOVE_SPD = 5;

        public int MARBLE_START_MAKE_COUNT = 10;// 시작시 몇개의 구슬을 만들지

        /// <summary>
        /// ResetData never assigns this field, so it keeps its initializer value of 1.
        /// </summary>
        public float MARBLE_ADD_LENGTH = 1;     //구슬 추가되는 길이
        public float MARBLE_SHOT_SPD = 15;      //발사되는 속도

        public float MARBLE_MOVE_BACK_SPD_0 = 8;//리와인드 되치기는 속도
        public float MARBLE_MOVE_BACK_SPD_1 = 8;//콤보(리와인드) 되치기는 속도
        public float MARBLE_MOVE_BACK_SPD_2 = 8;
        public float MARBLE_MOVE_BACK_SPD_3 = 8;
        public float MARBLE_MOVE_BACK_SPD_COMBO_0 = .5f;//리와인드 되치기는 속도
        public float MARBLE_MOVE_BACK_SPD_COMBO_1 = .8f;//콤보(리와인드) 되치기는 속도
        public float MARBLE_MOVE_BACK_SPD_COMBO_2 = 1.2f;
        public float MARBLE_MOVE_BACK_SPD_COMBO_3 = 2;

        public float CONTINUE_REWIND_SEC = 10;  //컨티뉴 되치기는 시간
        public float CONTINUE_REWIND_SPD = 5;   //컨티뉴 되치기는 속도 

        public int MARBLE_SCORE = 10;           //구슬 하나당 점수
        public int COMBO_BONUS = 30;
        public int SERIAL_BONUS = 30;
        public int SETTLING_BONUS = 10;

        public int MARBLE_START_MOVE_ON = 5;    // 시작시 5개 이상 구슬이 밀려옴.

        public float RANDOM_MARBLE_TIME = 3.0f;  // 3.0 랜덤 발사되는 구슬이 바뀌는 시간 단위

        public int METEOR_NUM = 15;             // 15;   메테오 라인 스킬의 경우 몇개정도 라인으로 시작할지
        public float METEOR_TERM = 0.1f;             // 0.1; 메테오 만들때 한개씩 만들어지는 텀

        public float SKILL_GAUGE_NUM = 50;

        public int START_SAME_MARBLE = 3;       // 스타트 발사, 되치기 시 최대로 만들 수 있는 같은 색 구슬의 개수
        public int LAUNCHER_SAME_MARBLE = 2;    // 발사대에서 만들어 지는 구슬의 겹침 상한선 개수

        public int TIME_MAGIC_MARBLE_SCORE = 200;

        public float TIME_BONUS_1M = 0.9f;
        public float TIME_BONUS_2M = 0.6f;
        public float TIME_BONUS_3M = 0.3f;
        public float TIME_BONUS_4M = 0.1f;

        public int START_GOLD = 1000;


        public float DANGER_SLOW_SPD = 0.05f;
        public int DANGER_SLOW_PER = 5;
        public int DANGER_MARBLE_NUM = 10;
        public int DANGER_MARBLE_PER = 10;

        //==========================================
        public void ResetData()
        {
            // Each assignment overwrites the default. A key absent from the file makes GetValue
            // return 0, so the field becomes 0 rather than keeping its initializer.
            LINE_WIDTH = GetValue(eBALANCE_TYPE.LINE_WIDTH);
            MARBLE_SIZE = GetValue(eBALANCE_TYPE.MARBLE_SIZE);
            MARBLE_COLLIDER_SIZE = GetValue(eBALANCE_TYPE.MARBLE_COLLIDER_SIZE);

            MARBLE_MOVE_SPD = GetValue(eBALANCE_TYPE.MARBLE_MOVE_SPD);
            MARBLE_START_MOVE_SPD = GetValue(eBALANCE_TYPE.MARBLE_START_MOVE_SPD);
            // Integer fields take the float truncated toward zero, e.g. 10.9 becomes 10.
            MARBLE_START_MAKE_COUNT = (int)GetValue(eBALANCE_TYPE.MARBLE_START_MAKE_COUNT);

            MARBLE_SHOT_SPD = GetValue(eBALANCE_TYPE.MARBLE_SHOT_SPD);

            MARBLE_MOVE_BACK_SPD_0 = GetValue(eBALANCE_TYPE.MARBLE_MOVE_BACK_SPD_0);
            MARBLE_MOVE_BACK_SPD_1 = GetValue(eBALANCE_TYPE.MARBLE_MOVE_BACK_SPD_1);
            MARBLE_MOVE_BACK_SPD_2 = GetValue(eBALANCE_TYPE.MARBLE_MOVE_BACK_SPD_2);
            MARBLE_MOVE_BACK_SPD_3 = GetValue(eBALANCE_TYPE.MARBLE_MOVE_BACK_SPD_3);
            MARBLE_MOVE_BACK_SPD_COMBO_0 = GetValue(eBALANCE_TYPE.MARBLE_MOVE_BACK_SPD_COMBO_0);
            MARBLE_MOVE_BACK_SPD_COMBO_1 = GetValue(eBALANCE_TYPE.MARBLE_MOVE_BACK_SPD_COMBO_1);
            MARBLE_MOVE_BACK_SPD_COMBO_2 = GetValue(eBALANCE_TYPE.MARBLE_MOVE_BACK_SPD_COMBO_2);
            MARBLE_MOVE_BACK_SPD_COMBO_3 = GetValue(eBALANCE_TYPE.MARBLE_MOVE_BACK_SPD_COMBO_3);

            CONTINUE_REWIND_SEC = GetValue(eBALANCE_TYPE.CONTINUE_REWIND_SEC);
            CONTINUE_REWIND_SPD = GetValue(eBALANCE_TYPE.CONTINUE_REWIND_SPD);

            MARBLE_SCORE = (int)GetValue(eBALANCE_TYPE.MARBLE_SCORE);
            COMBO_BONUS = (int)GetValue(eBALANCE_TYPE.COMBO_BONUS);
            SERIAL_BONUS = (int)GetValue(eBALANCE_TYPE.SERIAL_BONUS);
            SETTLING_BONUS = (int)GetValue(eBALANCE_TYPE.SETTLING_BONUS);

            MARBLE_START_MOVE_ON = (int)GetValue(eBALANCE_TYPE.MARBLE_START_MOVE_ON);
            RANDOM_MARBLE_TIME = GetValue(eBALANCE_TYPE.RANDOM_MARBLE_TIME);

            METEOR_NUM = (int)GetValue(eBALANCE_TYPE.METEOR_NUM);
            METEOR_TERM = GetValue(eBALANCE_TYPE.METEOR_TERM);
            SKILL_GAUGE_NUM = GetValue(eBALANCE_TYPE.SKILL_GAUGE_NUM);

            START_SAME_MARBLE = (int)GetValue(eBALANCE_TYPE.START_SAME_MARBLE);
            LAUNCHER_SAME_MARBLE = (int)GetValue(eBALANCE_TYPE.LAUNCHER_SAME_MARBLE);

            TIME_MAGIC_MARBLE_SCORE = (int)GetValue(eBALANCE_TYPE.TIME_MAGIC_MARBLE_SCORE);

            TIME_BONUS_1M = GetValue(eBALANCE_TYPE.TIME_BONUS_1M);
            TIME_BONUS_2M = GetValue(eBALANCE_TYPE.TIME_BONUS_2M);
            TIME_BONUS_3M = GetValue(eBALANCE_TYPE.TIME_BONUS_3M);
            TIME_BONUS_4M = GetValue(eBALANCE_TYPE.TIME_BONUS_4M);

            START_GOLD = (int)GetValue(eBALANCE_TYPE.START_GOLD);

            DANGER_SLOW_SPD = GetValue(eBALANCE_TYPE.DANGER_SLOW_SPD);
            DANGER_SLOW_PER = (int)GetValue(eBALANCE_TYPE.DANGER_SLOW_PER);
            DANGER_MARBLE_NUM = (int)GetValue(eBALANCE_TYPE.DANGER_MARBLE_NUM);
            DANGER_MARBLE_PER = (int)GetValue(eBALANCE_TYPE.DANGER_MARBLE_PER);
        }

        /// <summary>
        /// 데이터 파일에서 데이터를 읽어들임.
        /// </summary>
        public static void Load()
        {
            // Cleared first so that a reload replaces the entries instead of adding duplicate
            // keys, which Dictionary.Add would reject with an exception.
            mValues.Clear();
            string text = DataMgr.LoadFile(FILE_NAME);
            List<Data> list = CSVReader.MakeList<Data>(text, 1);

            for (int i = 0; i < list.Count; i++)
            {
                // Each BALANCE_ID must be unique in the file, since Dictionary.Add throws on a
                // repeated key.
                mValues.Add(list[i].BALANCE_ID, list[i].BALANCE_VALUE);
            }

            // Loading also pushes the new values into the shared instance, so the fields match the
            // file right after every Load.
            Game.BALANCE_DATA.ResetData();
        }

        /// <summary>
        /// Instance 의 값을 리턴함.
        /// </summary>
        public static float GetValue(eBALANCE_TYPE _etype)
        {
            // Loads lazily on the first lookup while the dictionary is still empty.
            if (mValues.Count <= 0)
            {
                Load();
            }

            // The key is the enum member's name, e.g. eBALANCE_TYPE.MARBLE_SCORE looks up
            // "MARBLE_SCORE".
            string key = _etype.ToString();

            if (mValues.ContainsKey(key))
            {
                return mValues[key];
            }

            // Unknown keys yield 0 rather than throwing.
            return 0;
        }

    }
}//end of namespace SOLVITIX
