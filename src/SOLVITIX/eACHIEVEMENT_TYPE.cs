namespace SOLVITIX
{
	/// <summary>
	/// 업적 타입
	/// </summary>
	public enum eACHIEVEMENT_TYPE
	{
		/// <summary>
		/// Each name is matched to the Acv_Type column of achievement_data.csv, and the value
		/// indexes the saved counters, so new members go before MAX.
		/// </summary>
		NONE = 0,
		TOTAL_STAR,

		MARBLE_BREAK,
		RED_BREAK,
		YEL_BREAK,
		BLU_BREAK,
		GRN_BREAK,
		PPL_BREAK,
		BLK_BREAK,

		MATCH3,
		MATCH4,
		MATCH5,

		RED_M1_MATCH,
		RED_M2_MATCH,
		RED_M3_MATCH,
		YEL_M1_MATCH,
		YEL_M2_MATCH,
		YEL_M3_MATCH,
		BLU_M1_MATCH,
		BLU_M2_MATCH,
		BLU_M3_MATCH,
		GRN_M1_MATCH,
		GRN_M2_MATCH,
		GRN_M3_MATCH,
		PPL_M1_MATCH,
		PPL_M2_MATCH,
		PPL_M3_MATCH,

		USE_ITEM1,
		USE_ITEM2,
		USE_ITEM3,
		BUY_GOLD,

		MAX
	}
}
