namespace SOLVITIX
{
	/// <summary>
	/// Iron marble breaking: plays the prefab's particles where the marble broke; the prefab's
	/// life time stops it, so EffMgr can reuse it.
	/// </summary>
	public class IronObj : AnimParticle
	{
	}
}
