/*
 * Names the game's sound cues: background tracks take low numbers and effects start at 100.
 */
namespace SOLVITIX
{
    /// <summary>
    /// 사운드 타입
    /// </summary>
    public enum eSOUND_TYPE
    {
        NONE = 0,
        BG_STAGE_SELECT,
        /// <summary>
        /// These values skip 2 through 6, so background cues are not contiguous.
        /// </summary>
        BG_MISSION_SUCCESS = 7,
        BG_MISSION_FAILED = 8,
        BG_MISSION_COMPLETE = 9,

        /// <summary>
        /// Effects number from 100 upward, so MAX comes out as 120, one past the last effect.
        /// </summary>
        FX_MARBLE_FIRE = 100,
        FX_MARBLE_HIT,
        FX_MARBLE_MATCH,
        FX_RED_MAGIC,
        FX_YELLOW_MAGIC,
        FX_GREEN_MAGIC,
        FX_PURPLE_MAGIC,
        FX_BLUE_MAGIC,
        FX_ITEM1,
        FX_ITEM2,
        FX_ITEM3,
        FX_SKILL,
        FX_BARRIER_BREAK,
        FX_STONE_BREAK,
        FX_IRON_BREAK,
        FX_SETTLEMENT,
        FX_MARBLE_CHANGE,
        FX_STEAMGEAR,
        FX_GOLDEN_GEAR,
        FX_GOLDEN_GEAR_IN,
        MAX
    }
}
