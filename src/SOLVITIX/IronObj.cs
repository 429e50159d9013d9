using UnityEngine;

namespace SOLVITIX
{
	/// <summary>
	/// Iron marble breaking: plays the prefab's particles where the marble broke and stops itself
	/// after mStopDelay, so EffMgr can reuse it.
	/// </summary>
	public class IronObj : AnimParticle
	{
		[SerializeField]
		float	mStopDelay	= 1.0f;

		public override void Play(string _name, Vector3 _pos, FuncCallback _onFinish = null)
		{
			base.Play(_name, _pos, _onFinish);

			if (mStopDelay > 0)
				Stop(mStopDelay);
		}
	}
}
