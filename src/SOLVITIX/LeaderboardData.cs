/*
 * Returns the same leaderboard ID, IDS[1], for every leaderboard type.
 */
namespace SOLVITIX
{
    public class LeaderboardData
    {
        public static string[] IDS = { "", "YOUR_LEADERBOARD_ID" };

        public static string GetID(eLEADERBOARD_TYPE _type)
        {
            return IDS[1];
        }
    }
}//end of namespace SOLVITIX
