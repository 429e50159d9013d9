/*
 * Describes one mission as a type, a parameter and a progress count. It also carries helpers that
 * parse a mission type from table text and map the marble-related mission types to their matching
 * eCOLOR_TYPE.
 */
namespace SOLVITIX
{
    public struct MissionData
    {
        public eMISSION_TYPE    type;           // Mission Type
        public int              param;          // Mission Parameter
        public int              progress;       // 진행 정도

        public MissionData(eMISSION_TYPE _type, int _param, int _progress)
        {
            type = _type;
            param = _param;
            progress = _progress;
        }

        /// <summary>
        /// "NONE", "0", null and any unknown name all return NONE. A null name matches neither
        /// string and never equals an enum's ToString.
        /// </summary>
        public static eMISSION_TYPE ConvertType(string _name)
        {
            if (_name == "NONE" || _name == "0")
            {
                return eMISSION_TYPE.NONE;
            }

            // Only enum values 0 through STONE_CLEAR are searched. Any mission type declared after
            // STONE_CLEAR can never be parsed.
            int count = (int)eMISSION_TYPE.STONE_CLEAR + 1;
            for (int i = 0; i < count; ++i)
            {
                eMISSION_TYPE  mission = (eMISSION_TYPE)i;

                if (mission.ToString() == _name)
                {
                    return mission;
                }
            }

            return eMISSION_TYPE.NONE;
        }

        public static eCOLOR_TYPE GetColor(eMISSION_TYPE _type)
        {
            // Sixteen mission types map to the color of the same name. Every other type, such as
            // STONE_CLEAR, returns NONE.
            if (_type == eMISSION_TYPE.RED)         return eCOLOR_TYPE.RED;
            if (_type == eMISSION_TYPE.YELLOW)      return eCOLOR_TYPE.YELLOW;
            if (_type == eMISSION_TYPE.BLUE)        return eCOLOR_TYPE.BLUE;
            if (_type == eMISSION_TYPE.GREEN)       return eCOLOR_TYPE.GREEN;
            if (_type == eMISSION_TYPE.PURPLE)      return eCOLOR_TYPE.PURPLE;
            if (_type == eMISSION_TYPE.RED_MAGIC)   return eCOLOR_TYPE.RED_MAGIC;
            if (_type == eMISSION_TYPE.YELLOW_MAGIC)   return eCOLOR_TYPE.YELLOW_MAGIC;
            if (_type == eMISSION_TYPE.BLUE_MAGIC)   return eCOLOR_TYPE.BLUE_MAGIC;
            if (_type == eMISSION_TYPE.GREEN_MAGIC)   return eCOLOR_TYPE.GREEN_MAGIC;
            if (_type == eMISSION_TYPE.PURPLE_MAGIC)   return eCOLOR_TYPE.PURPLE_MAGIC;
            if (_type == eMISSION_TYPE.BLACK)   return eCOLOR_TYPE.BLACK;
            if (_type == eMISSION_TYPE.FAIRY)   return eCOLOR_TYPE.FAIRY;
            if (_type == eMISSION_TYPE.CHAMELEON)   return eCOLOR_TYPE.CHAMELEON;
            if (_type == eMISSION_TYPE.BARRIER)   return eCOLOR_TYPE.BARRIER;
            if (_type == eMISSION_TYPE.IRON)   return eCOLOR_TYPE.IRON;
            if (_type == eMISSION_TYPE.STONE)   return eCOLOR_TYPE.STONE;


            return eCOLOR_TYPE.NONE;
        }
    }
}//end of namespace SOLVITIX
