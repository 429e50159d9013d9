namespace SOLVITIX
{
	/// <summary>
	/// 구슬 이동 방향
	/// </summary>
	public enum eBUBBLE_DIR
	{
		/// <summary>
		/// Matches Bubble.DIR: forward along the track is +1, stopped 0.
		/// </summary>
		NONE = 0,
		RIGHT = 1,
	}
}
