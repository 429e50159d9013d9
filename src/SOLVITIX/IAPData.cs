/*
 * Loads the in-app purchase table, sorts it by ORDER, and records the quantity of the free
 * (zero-price) row as FREE_BONUS_NUM. Callers read the rows by index through Get. GetPIDs and
 * GetPrices give filtered lists of Google billing codes and positive prices.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
    public class IAPData
    {
        public struct Data
        {
            public  int     IAP_ID;                 // IAP ID
            public  int     ORDER;
            public  string  BILLING_CODE_GOOGLE;    // 빌링코드 구글
            public  string  BILLING_CODE_APPLE;     // 빌링코드 애플
            public  int     IAP_PRICE;              // 금액
            public  float   IAP_PRICE_EN;           // 금액
            public  string  IAP_ITEM_TYPE;          // (글자) 타입
            public  int     IAP_QTY;                // IAP 개수
            public  int     BONUS;                  // 추가지급비율
            public  string  TAG_ICON;               // 아이템 아이콘
        }

        private const string FILE_NAME = "iap_data.csv";

        private static List<Data> mDatas;

        static IAPData()
        {
            mDatas = new List<Data>();
            Load();
        }

        public static bool IsExist
        {
            get { return CFile.IsExistFile(FILE_NAME); }
        }

        public static int MAX_CNT
        {
            get { return mDatas.Count; }
        }

        /// <summary>
        /// 무료보너스 개수
        /// </summary>
        public static int FREE_BONUS_NUM { get; private set; }

        public static void Load()
        {
            string text = DataMgr.LoadFile(FILE_NAME);
            mDatas = CSVReader.MakeList<Data>(text, 1);
            // Sorts by ascending ORDER. The comparer never reports equality, so rows with the same
            // ORDER have no fixed relative order.
            mDatas.Sort(
                delegate (Data _a, Data _b) {
                    if (_a.ORDER < _b.ORDER) { return -1; }
                    return 1;
                }
            );

            // If several rows cost 0 or less, the last one in sorted order wins. With no free row,
            // the value is left as it was.
            for (int i = 0; i < mDatas.Count; ++i)
            {
                if (mDatas[i].IAP_PRICE <= 0)
                {
                    FREE_BONUS_NUM = mDatas[i].IAP_QTY;
                }
            }
        }

        /// <summary>
        /// The index refers to the sorted order and must lie in 0..MAX_CNT-1; List indexing throws
        /// otherwise.
        /// </summary>
        public static Data Get(int _idx)
        {
            return mDatas[_idx];
        }

        public static List<string> GetPIDs()
        {
            List<string> list = new List<string>();
            for (int i = 0; i < mDatas.Count; ++i)
            {
                string pid = mDatas[i].BILLING_CODE_GOOGLE;
                // Rows without a Google code, either empty or "0", are left out, so list positions
                // can differ from Get indexes.
                if (!string.IsNullOrEmpty(pid) && pid != "0")
                {
                    list.Add(pid);
                }
            }
            
            return list;
        }

        public static List<int> GetPrices()
        {
            List<int> list = new List<int>();
            for (int i = 0; i < mDatas.Count; ++i)
            {
                int price = mDatas[i].IAP_PRICE;
                // Free rows are skipped, so the n-th price need not belong to Get(n).
                if (price > 0)
                {
                    list.Add(price);
                }
            }

            return list;
        }

    }
}//end of namespace SOLVITIX
