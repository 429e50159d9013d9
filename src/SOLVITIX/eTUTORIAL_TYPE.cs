/*
 * Lists tutorial kinds numbered from 1 after NONE, so MAX equals 13, one past the last.
 */
namespace SOLVITIX
{
    /// <summary>
    /// 튜토리얼 타입
    /// </summary>
    public enum eTUTORIAL_TYPE
    {
        NONE = 0,
        MATCH3,
        MARBLE_MAGIC,
        ITEM,
        SERIALITY,
        BARRIER,
        IRON,
        FAIRY,
        BLACK,
        STONE,
        CHAMELEON,
        SWAP_BULLET,
        SKILL_GAUGE,
        MAX
    }
}
