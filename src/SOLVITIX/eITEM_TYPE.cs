namespace SOLVITIX
{
    /// <summary>
    /// 아이템 타입
    /// </summary>
    public enum eITEM_TYPE : byte
    {
        /// <summary>
        /// NONE is zero so unset slots hold no item; MAX stays last as the count.
        /// </summary>
        NONE,
        LOCKON,
        BOMB,
        METEO,
        MAX
    }
}
