namespace SOLVITIX
{
    /// <summary>
    /// 마블 색상
    /// </summary>
    public enum eCOLOR_TYPE
    {
        /// <summary>
        /// Plain colours run 1 to 5 and magic colours 11 to 15, so each magic colour is its plain
        /// colour plus 10.
        /// </summary>
        NONE = 0,
        RED = 1,
        YELLOW,
        BLUE,
        GREEN,
        PURPLE,

        RED_MAGIC = 11,
        YELLOW_MAGIC,
        BLUE_MAGIC,
        GREEN_MAGIC,
        PURPLE_MAGIC,

        /// <summary>
        /// End of the magic colours: only colours below it carry a magic icon.
        /// </summary>
        MAGIC_TRIANGLE,

        /// <summary>
        /// Neutral (special) marbles begin here and sit at 1010 and above, well away from the
        /// colour ranges.
        /// </summary>
        NEUTRAL_BEGIN = 1000,
        BLACK = 1010,
        FAIRY = 1020,
        CHAMELEON = 1030,
        BARRIER = 1040,
        IRON = 1050,
        STONE = 1060,
        RAINBOW = 1061,

        /// <summary>
        /// Last value that DataMgr.StringToColor searches, so every name above parses.
        /// </summary>
        STONE_MAGIC

    }
}
