namespace SOLVITIX
{
	/// <summary>
	/// 게임 모드
	/// </summary>
	public enum eGAME_MODE
	{
		/// <summary>
		/// Game.MODE holds it as an int, the same value as Game.MODE_NORMAL.
		/// </summary>
		NORMAL = Game.MODE_NORMAL,
	}
}
