namespace SOLVITIX
{
	/// <summary>
	/// 게임 모드
	/// </summary>
	public enum eGAME_MODE
	{
		/// <summary>
		/// Game.MODE holds these as an int, the same values as Game.MODE_NORMAL and MODE_TURN.
		/// </summary>
		NORMAL = 0,
		TURN = 1,
	}
}
