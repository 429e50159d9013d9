/*
 * Loads the daily gift table and maps today's row to a gift type and quantity. GetIcon and GetName
 * then turn that gift type into a sprite and display text, borrowing item icons and names from
 * ItemData.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
    public class DailyGiftData
    {
        public struct Data
        {
            public int DAY;          //   DAY
            public string GIFT_TYPE; // 일일선물 타입
            public int GIFT_QTY;     //     지급량
        }

        private const string FILE_NAME = "dailygift_data.csv";

        private static List<Data> mDatas;

        static DailyGiftData()
        {
            mDatas = new List<Data>();
            Load();
        }

        public static bool IsExist
        {
            get { return CFile.IsExistFile(FILE_NAME); }
        }

        public static void Load()
        {
            string text = DataMgr.LoadFile(FILE_NAME);
            mDatas = CSVReader.MakeList<Data>(text, 1);
        }
        
        public static eGIFT_TYPE GetToday(ref int _cnt)
        {
            // DayOfWeek runs from Sunday = 0 to Saturday = 6, so the table needs at least seven
            // rows, with row 0 for Sunday.
            int day = (int)DateTime.Today.DayOfWeek; // 월요일이 1이다..
            Data data = mDatas[day];
            _cnt = data.GIFT_QTY;

            // The file's names map as follows: ITEM1 to LOCKON, ITEM2 to BOMB and ITEM3 to METEO.
            // Any other text, including "GOLD", yields GOLD.
            if (data.GIFT_TYPE == "GOLD")
            {
                return eGIFT_TYPE.GOLD;
            }
            else if (data.GIFT_TYPE == "ITEM1")
            {
                return eGIFT_TYPE.LOCKON;
            }
            else if (data.GIFT_TYPE == "ITEM2")
            {
                return eGIFT_TYPE.BOMB;
            }
            else if (data.GIFT_TYPE == "ITEM3")
            {
                return eGIFT_TYPE.METEO;
            }

            return eGIFT_TYPE.GOLD;
        }

        /// <summary>
        /// The three item gifts reuse ItemData icons. Everything else, meaning gold, gets the coin
        /// sprite.
        /// </summary>
        public static Sprite GetIcon(eGIFT_TYPE _type)
        {
            if (_type == eGIFT_TYPE.LOCKON)
            {
                return ItemData.GetIcon(eITEM_TYPE.LOCKON);
            }
            else if (_type == eGIFT_TYPE.BOMB)
            {
                return ItemData.GetIcon(eITEM_TYPE.BOMB);
            }
            else if (_type == eGIFT_TYPE.METEO)
            {
                return ItemData.GetIcon(eITEM_TYPE.METEO);
            }

            return ResMgr.LoadSprite("Image/coin00");
        }

        public static string GetName(eGIFT_TYPE _type)
        {
            if (_type == eGIFT_TYPE.LOCKON)
            {
                return ItemData.GetName(eITEM_TYPE.LOCKON);
            }
            else if (_type == eGIFT_TYPE.BOMB)
            {
                return ItemData.GetName(eITEM_TYPE.BOMB);
            }
            else if (_type == eGIFT_TYPE.METEO)
            {
                return ItemData.GetName(eITEM_TYPE.METEO);
            }

            // Non-item gifts use the shared text entry 82 as their name.
            return TextData.GetText(82);
        }
    }
}//end of namespace SOLVITIX
