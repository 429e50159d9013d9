/*
 * Holds store, ad and analytics identifiers as constants, plus shared helpers for the data tables.
 * LoadFile resolves every table file under the "Data/" resource folder. The StringToColor
 * overloads turn a table cell's text into an eCOLOR_TYPE by comparing enum names.
 */
using System;
using UnityEngine;

namespace SOLVITIX
{
    /// <summary>
    /// 출시 전에 관련 정보가 맞는지 한번 더 확인 바랍니다.
    /// </summary>
    public class DataMgr
    {
        //--------------------------------------------------------
        // MARKET URL
        //--------------------------------------------------------
        public const string MARKET_URL_FULL = "\u200Bhttps://play.google.com/store/apps/details?id=com.example.game";
        public const string MARKET_URL = "\u200Bmarket://details?id=com.example.game";
        public const string MORE_GAME_URL = "\u200Bhttps://play.google.com/store/apps/dev?id=0000000000000000000";

        //--------------------------------------------------------
        // Admob
        //--------------------------------------------------------
        public const string ADMOB_APPID = "YOUR_ADMOB_APP_ID";
        public const string ADMOB_BANNER = "YOUR_ADMOB_BANNER_ID";
        public const string ADMOB_INTERSTITIAL = "YOUR_ADMOB_INTERSTITIAL_ID";
        public const string ADMOB_MIDDLE = "YOUR_ADMOB_MIDDLE_ID";

        public const string FB_AUDIENCE = "YOUR_FB_AUDIENCE_PLACEMENT_ID";

        //--------------------------------------------------------
        // Adcolony
        //--------------------------------------------------------
        public const string ADCOLONY_APP_ID = "YOUR_ADCOLONY_APP_ID";
        public const string ADCOLONY_ZONE_ID = "YOUR_ADCOLONY_ZONE_ID";

        //--------------------------------------------------------
        // Vungle
        //--------------------------------------------------------
        public const string VUNGLE_ID = "YOUR_VUNGLE_APP_ID";
        public const string VUNGLE_INTERSTITIAL = "YOUR_VUNGLE_INTERSTITIAL_ID";
        public const string VUNGLE_REWARD_VIDEO = "YOUR_VUNGLE_REWARD_VIDEO_ID";

        //--------------------------------------------------------
        // Flurry
        //--------------------------------------------------------
        public const string FLURRY_API_KEY = "YOUR_FLURRY_API_KEY";

        //--------------------------------------------------------
        // Applovin
        //--------------------------------------------------------
        public const string APPLOVIN_SDK_KEY = "YOUR_APPLOVIN_SDK_KEY";

        public DataMgr()
        {
        }

        /// <summary>
        /// Init Data
        /// </summary>
        public static void Init()
        {
            // Only the balance table is loaded here. The other tables load themselves in their
            // static constructors on first access.
            BalanceData.Load();
        }

        public static string LoadFile(string _filename)
        {
            // Prefixes the folder, e.g. "item_data.csv" becomes "Data/item_data.csv".
            return Util.LoadTextAsset("Data/" + _filename);
        }

        //============================================================================
        //============================================================================
        //============================================================================
        public static eCOLOR_TYPE StringToColor(string _str)
        {
            // Empty, null, "NONE" and "0" cells all mean no color.
            if (string.IsNullOrEmpty(_str) || _str == "NONE" || _str == "0" )
            {
                return eCOLOR_TYPE.NONE;
            }

            // Walks the enum values from RED through STONE_MAGIC and matches names exactly and
            // case-sensitively. Text outside that range, or in different casing, returns NONE.
            for (eCOLOR_TYPE i = eCOLOR_TYPE.RED; i <= eCOLOR_TYPE.STONE_MAGIC; ++i)
            {
                if (i.ToString() == _str)
                {
                    return i;
                }
            }

            return eCOLOR_TYPE.NONE;
        }

        /// <summary>
        /// Picks one part of an underscore-separated cell, e.g. ("RED_BLUE", 1) gives "BLUE".
        /// Because the split cuts at every '_', a color name that itself contains an underscore can
        /// never be matched by this overload.
        /// </summary>
        public static eCOLOR_TYPE StringToColor(string _str, int _idx)
        {
            if (string.IsNullOrEmpty(_str) || _str == "NONE" || _str == "0")
            {
                return eCOLOR_TYPE.NONE;
            }

            string[] list = _str.Split('_');
            if (list == null)
            {
                return eCOLOR_TYPE.NONE;
            }

            // An index past the last part returns NONE instead of throwing.
            if (_idx >= list.Length)
            {
                return eCOLOR_TYPE.NONE;
            }

            // Trimming lets cells with spaces around the separators, such as "RED _ BLUE", still
            // match.
            string str = list[_idx].Trim();

            for (eCOLOR_TYPE i = eCOLOR_TYPE.RED; i <= eCOLOR_TYPE.STONE_MAGIC; ++i)
            {
                if (i.ToString() == str)
                {
                    return i;
                }
            }

            return eCOLOR_TYPE.NONE;
        }

    }

}//end of namespace SOLVITIX
