/*
 * Holds drop-rate values for the magic marbles in six fixed slots. Load starts from the built-in
 * DATAS defaults and overwrites them from magic_data.csv. Get and Set map a color and a mode to a
 * slot, and GetValue picks one of the three rates by step.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SOLVITIX
{
    public class MagicData
    {
        private const string FILE_NAME = "magic_data.csv";
        
        // 기본 Magic Data
        private static Data[] DATAS =
        {
            new Data("RED", 4, 6, 8),
            new Data("YELLOW", 1, 2, 6),
            new Data("BLUE", 3, 5, 7),
            new Data("GREEN", 10, 20, 30),
            new Data("PURPLE", 1, 2, 3),
            new Data("BLUE", 5, 10, 15),
        };

        private static Data[] mDatas;

        [System.Serializable]
        public struct Data
        {
            public string MAGIC_COLOR;  // Data이름 (RED_NORMAL_MAGIC)
            /// <summary>
            /// The three byte rates each hold 0 to 255.
            /// </summary>
            public byte MAGIC1;         // magic_droprate0   일반모드 드랍률
            public byte MAGIC2;         // magic_droprate0
            public byte MAGIC3;         // magic_droprate1

            public Data(string _color, byte _v1, byte _v2, byte _v3)
            {
                MAGIC_COLOR = _color;
                MAGIC1 = _v1;
                MAGIC2 = _v2;
                MAGIC3 = _v3;
            }
        }

        static MagicData()
        {
            mDatas = new Data[DATAS.Length];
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
            string text = DataMgr.LoadFile(FILE_NAME);
            List<Data> list = CSVReader.MakeList<Data>(text, 1);
            // The defaults are copied first, and the file rows then overwrite the slots from 0
            // upward. A file with fewer than six rows leaves the later slots at their defaults. A
            // file with more than six makes CopyTo throw.
            DATAS.CopyTo(mDatas, 0);
            list.ToArray().CopyTo(mDatas, 0);
        }

        public static Data Get(int _mode, eCOLOR_TYPE _ecolor)
        {
            // Only the last decimal digit of the color value is used, e.g. 13 is looked up as 3.
            // Magic variants therefore share a slot with their base color when their values differ
            // by a multiple of ten.
            int ctype = (int)_ecolor;
            ctype %= 10;
            string str = ((eCOLOR_TYPE)ctype).ToString();

            Data[] datas = null;
            if (mDatas != null)
            {
                datas = mDatas;
            }
            else
            {
                datas = DATAS;
            }

            if (str.Equals("RED"))
            {
                return datas[0];
            }
            else if (str.Equals("YELLOW"))
            {
                return datas[1];
            }
            else if (str.Equals("GREEN"))
            {
                return datas[3];
            }
            else if (str.Equals("PURPLE"))
            {
                return datas[4];
            }
           
            // Any name other than the four above, BLUE included, falls through to slot 2 when
            // _mode is 0 or less, and to slot 5 otherwise.
            if (_mode <= 0)
            {
                return datas[2];
            }

            return datas[5];
        }

        /// <summary>
        /// Mirrors Get's slot choice exactly, so a value written here for a color and mode is the
        /// one Get returns for them.
        /// </summary>
        public static void Set(int _mode, eCOLOR_TYPE _ecolor, Data _src)
        {
            int ctype = (int)_ecolor;
            ctype %= 10;
            string str = ((eCOLOR_TYPE)ctype).ToString();

            if (mDatas == null)
            {
                mDatas = new Data[DATAS.Length];
            }

            if (str.Equals("RED"))
            {
                mDatas[0] = _src;
            }
            else if (str.Equals("YELLOW"))
            {
                mDatas[1] = _src;
            }
            else if (str.Equals("GREEN"))
            {
                mDatas[3] = _src;
            }
            else if (str.Equals("PURPLE"))
            {
                mDatas[4] = _src;
            }
            else if (_mode <= 0)
            {
                mDatas[2] = _src;
            }
            else
            {
                mDatas[5] = _src;
            }
        }

        public static float GetValue(int _mode, eCOLOR_TYPE _ecolor, int _step)
        {
            Data data = Get(_mode, _ecolor);
            // A step of 1 or below uses MAGIC1, a step of 2 uses MAGIC2, and 3 or higher uses
            // MAGIC3; e.g. step 0 gives MAGIC1 and step 5 gives MAGIC3.
            if (_step <= 1) return data.MAGIC1;
            if (_step <= 2) return data.MAGIC2;
            return data.MAGIC3;
        }
    }
}//end of namespace SOLVITIX
