/*
 * Loads the sound table from a CSV file on first use into a map from sound id to path, which
 * GetPath looks up by sound type.
 */
using System;
using System.Collections.Generic;

namespace SOLVITIX
{
    /** 사운드 정보.
     */
    public class SoundData
    {
        public struct Data
        {
            public Int32 SOUND_ID;
            public string PATH;
        }

        private const string FILE_NAME = "sound_data.csv";
        private static Dictionary<int, string> mDatas;

        static SoundData()
        {
            mDatas = new Dictionary<int, string>();
            Load();
        }

        public static bool IsExist { get { return CFile.IsExistFile(FILE_NAME); } }

        public static void Load()
        {
            // Clearing first lets Load run again and replace the table; a repeated id in the file
            // makes Dictionary.Add throw.
            mDatas.Clear();
            string src = DataMgr.LoadFile(FILE_NAME);
            List<Data> parse = CSVReader.MakeList<Data>(src, 1);
            for (int i = 0; i < parse.Count; ++i)
                mDatas.Add(parse[i].SOUND_ID, parse[i].PATH);
            parse.Clear();
            parse = null;
        }

        /// <summary>
        /// Ids are matched against eSOUND_TYPE values, and unknown ids give an empty string.
        /// </summary>
        public static string GetPath(eSOUND_TYPE _type)
        {
            var id = (int)_type;
            if (mDatas.ContainsKey(id) == true)
                return mDatas[id];
            return string.Empty;
        }
    }
}
