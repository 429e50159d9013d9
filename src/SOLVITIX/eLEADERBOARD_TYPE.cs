namespace SOLVITIX
{
    /// <summary>
    /// 리더보드 종류
    /// </summary>
    public enum eLEADERBOARD_TYPE : byte
    {
        /// <summary>
        /// MAX counts the members and must stay after the last real board.
        /// </summary>
        NONE = 0,
        BEST_SCORE,
        MAX
    }
}
