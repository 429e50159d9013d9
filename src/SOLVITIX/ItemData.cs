/*
 * Loads item_data.csv into a dictionary keyed by item type. Lookups of names and descriptions go
 * through the row's text IDs into TextData, while icons come from fixed resource paths.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
    public class ItemData
    {
        public struct Data
        {
            public int    ITEM_ID;        // 아이템 ID
            public int    NAME_TXT_ID;    // 이름 : TEXT ID
            public int    GAIN_CNT;       // 획득 개수
            public int    ITEM_PRICE;     // 아이템 가격
            public int    DESC_TXT_ID;    // 설명
        }

        private const string FILE_NAME = "item_data.csv";

        private static Dictionary<eITEM_TYPE, Data> mDatas;
        
        static ItemData()
        {
            mDatas = new Dictionary<eITEM_TYPE, Data>();
            Load();
		}

        /// <summary>
        /// 파일이 있는지 확인.
        /// </summary>
        public static bool IsExist
        {
            get { return CFile.IsExistFile(FILE_NAME); }
        }

        public static void Load()
        {
            mDatas.Clear();
            string text = DataMgr.LoadFile(FILE_NAME);
            List<Data> datas = CSVReader.MakeList<Data>(text, 1);

            for (int i = 0; i < datas.Count; ++i)
            {
                // The numeric ITEM_ID is cast straight to eITEM_TYPE. A repeated ID makes
                // Dictionary.Add throw.
                mDatas.Add((eITEM_TYPE)datas[i].ITEM_ID, datas[i]);
            }
        }

        public static Data Get(eITEM_TYPE _type)
        {
            // An item type with no row in the file throws KeyNotFoundException.
            return mDatas[_type];
        }

        public static string GetName(eITEM_TYPE _type)
        {
            return TextData.GetText(ItemData.Get(_type).NAME_TXT_ID);
        }

        public static string GetDescription(eITEM_TYPE _type)
        {
            return TextData.GetText(ItemData.Get(_type).DESC_TXT_ID);
        }

        /// <summary>
        /// Only LOCKON, BOMB and METEO have icons; any other type returns null.
        /// </summary>
        public static Sprite GetIcon(eITEM_TYPE _type)
        {
            if (_type == eITEM_TYPE.LOCKON)
            {
                return ResMgr.Load("Image/item_lockon00", typeof(Sprite)) as Sprite;
            }
            else if (_type == eITEM_TYPE.BOMB)
            {
                return ResMgr.Load("Image/item_plazmaball01", typeof(Sprite)) as Sprite;
            }
            else if (_type == eITEM_TYPE.METEO)
            {
                return ResMgr.Load("Image/item_meteo00", typeof(Sprite)) as Sprite;
            }

            return null;
        }
    }
}//end of namespace SOLVITIX
