namespace SOLVITIX
{
	/// <summary>
	/// 모드 타입
	/// </summary>
	public enum eMODE_TYPE
	{
		/// <summary>
		/// The save and the stage tables use the values of Game.MODE.
		/// </summary>
		NORMAL = Game.MODE_NORMAL,
		TURN = Game.MODE_TURN,
	}
}
