using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
    public class AchievementData
    {
        private const string FILE_NAME = "achievement_data.csv";

        public struct Data
        {
            public int      Acv_ID;       // 업적 ID
            public string   Acv_Type;   // 업적 Type (컬러 이름 = 색깔별 구슬 몇개 제거, SCORE_NORMAL 일반모드 점수, SCORE_TIMEMAGIC 타임매직모드 점수, BEAD_TOTAL = 전체 구슬 몇개 제거)
            public int      Acv_Num;        //업적 Num (몇점, 몇개, 목표 값)
            public string   Acv_GPGS;            //GPGS ID
        }


        static List<Data> mDatas;

        /// <summary>
        /// The table loads on first use of the class, so the data file has to be readable by that
        /// point.
        /// </summary>
        static AchievementData()
        {
            mDatas = new List<Data>();
            Load();
        }

        public static void Load()
        {
            string text = DataMgr.LoadFile(FILE_NAME);
            mDatas = CSVReader.MakeList<Data>(text, 1);
        }

        /// <summary>
        /// _type으로 리스트를 받아온다.
        /// </summary>
        public static List<Data> Get(eACHIEVEMENT_TYPE _type)
        {
            // Does a linear scan that matches on the enum name. The Acv_Type text in the CSV must
            // equal the eACHIEVEMENT_TYPE name exactly. No match gives an empty list, never null.
            int count = mDatas.Count;
            string type_str = _type.ToString();

            List < Data > datas = new List<Data>();
            for (int i = 0; i < count; ++i)
            {
                if (mDatas[i].Acv_Type == type_str)
                {
                    datas.Add(mDatas[i]);
                }

            }
            return datas;
        }

    }
}//end of namespace SOLVITIX
