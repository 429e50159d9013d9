namespace SOLVITIX
{
    /// <summary>
    /// 선물 타입
    /// </summary>
    public enum eGIFT_TYPE
    {
        /// <summary>
        /// NONE is zero and MAX must stay last, because it serves as the member count.
        /// </summary>
        NONE,
        GOLD,
        LOCKON,
        BOMB,
        METEO,
        MAX
    }
}
