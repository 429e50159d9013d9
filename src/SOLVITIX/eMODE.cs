namespace SOLVITIX
{
	/// <summary>
	/// 게임 모드
	/// </summary>
	public static class eMODE
	{
		/// <summary>
		/// Constants, not an enum, because Game.MODE is an int: Game.MODE.Equals(eMODE.NORMAL)
		/// compares two ints.
		/// </summary>
		public const int NORMAL = Game.MODE_NORMAL;
		public const int TURN = Game.MODE_TURN;
	}
}
