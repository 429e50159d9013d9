namespace SOLVITIX
{
    /// <summary>
    /// 모드 타입
    /// </summary>
    public enum eMISSION_TYPE : byte
    {
        /// <summary>
        /// Colour members repeat the eCOLOR_TYPE values 1 to 5 and 11 to 15 so a colour can map
        /// straight across.
        /// </summary>
        NONE = 0,
        RED,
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
        /// From here values are implicit and continue from 16, so members added above shift all of
        /// them.
        /// </summary>
        SCORE,
        MARBLE,
        MARBLE_MAGIC,

        /// <summary>
        /// Special-block missions run from RAINBOW up: Game treats `RAINBOW <= type` as a single
        /// block goal, whose spacing comes from a second TERM mission.
        /// </summary>
        RAINBOW,
        BLACK,
        FAIRY,
        CHAMELEON,
        BARRIER,
        IRON,
        STONE,

        TERM,

        /// <summary>
        /// Last name MissionData.ConvertType parses.
        /// </summary>
        STONE_CLEAR,

        MAX
    }
}
