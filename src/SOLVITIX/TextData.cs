/*
 * Loads the text table for one language from a CSV file, keeping that language's value from each
 * data row in a list indexed by text id. On the first load it also reads the display name of each
 * language. The static constructor loads the player's language, and PlayerData.SetBytes calls Load
 * again when the language changes.
 */
using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;

namespace SOLVITIX
{
    /** 텍스트 정보.
     */
    public class TextData
    {
        private const string FILE_NAME = "text_data.csv";

        /// <summary>
        /// Entry 0 is an empty placeholder, so text id n is at index n.
        /// </summary>
        public static List<string> mTexts;
        public static Dictionary<eLANGUAGE_TYPE, string> mTextLanguages;

        static TextData()
        {
            mTexts = new List<string>();
            mTextLanguages = new Dictionary<eLANGUAGE_TYPE, string>();
            // Reading PlayerData.LANGUAGE makes PlayerData finish its own loading first.
            Load(PlayerData.LANGUAGE);
        }

        public static bool IsExist { get { return CFile.IsExistFile(FILE_NAME); } }

        public static string GetLanguageText(eLANGUAGE_TYPE _type)
        {
            if (mTextLanguages.ContainsKey(_type) == true)
                return mTextLanguages[_type];
            return "LANGUAGE";
        }

        /// <summary>
        /// Reloads when the list is empty. An id of 0 or less, or past the end, gives an empty
        /// string.
        /// </summary>
        public static string GetText(int _id)
        {
            if (mTexts.Count <= 0)
                Load(SOLVITIX.PlayerData.LANGUAGE);
            if (mTexts.Count > 0 && _id > 0 && _id < mTexts.Count)
                return mTexts[_id].Replace(@"\n", "\n");
            return string.Empty;
        }

        public static void Load(eLANGUAGE_TYPE _elang)
        {
            string src = DataMgr.LoadFile(FILE_NAME);
            // none falls back to Korean.
            if (_elang == eLANGUAGE_TYPE.none)
                _elang = eLANGUAGE_TYPE.ko;
            Load(src, _elang);
        }

        private static void Load(string _src, eLANGUAGE_TYPE _elang)
        {
            // The column read is the language's enum value, since this works out to (int)_elang.
            int index = 1 + (int)(_elang - 1);

            mTexts.Clear();
            mTexts.Add(string.Empty);

            var lines = Regex.Split(_src, CSVReader.LINE_SPLIT_RE);
            // Text rows start at the third line, so the first data row becomes id 1.
            for (int j = 2; j < lines.Length; j++)
            {
                var values = Regex.Split(lines[j], CSVReader.SPLIT_RE);
                string value = values[index];
                value = value.TrimStart(CSVReader.TRIM_CHARS).TrimEnd(CSVReader.TRIM_CHARS).Replace(@"\n", "\n").Replace("\\", string.Empty).Replace(@"""""", @"""");
                mTexts.Add(value);
            }

            // Language names are read only on the first load and kept afterwards; column i becomes
            // the key (eLANGUAGE_TYPE)i.
            if (mTextLanguages.Count <= 0)
            {
                var values = Regex.Split(lines[17], CSVReader.SPLIT_RE);
                for (int i = 1; i < values.Length; i++)
                {
                    string value = values[i];
                    value = value.TrimStart(CSVReader.TRIM_CHARS).TrimEnd(CSVReader.TRIM_CHARS).Replace(@"\n", "\n").Replace("\\", string.Empty).Replace(@"""""", @"""");
                    mTextLanguages.Add((eLANGUAGE_TYPE)i, value);
                }
            }
        }
    }
}
