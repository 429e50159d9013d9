/*
 * Shows a chain combo effect: Play picks a sprite by combo count, sets the score digits and starts
 * an animation whose finish callback calls Stop, which deactivates the object.
 */
using UnityEngine;

namespace SOLVITIX
{
	public class ChainCombo : OBJ
	{
		[SerializeField] private Sprite[] mSprites;
		[SerializeField] private AnimUnity mAnimUnity;
		[SerializeField] private SpriteRenderer mSpriteRenderer;
		[SerializeField] private ImgNum mImgNum;

		/// <summary>
		/// 재생 여부.
		/// </summary>
		public bool IsPlaying { get { return mAnimUnity.IsPlaying; } }
		/// <summary>
		/// 해제 시.
		/// </summary>
		/// <returns>The free.</returns>
		protected override void OnFree ()
		{
			base.OnFree ();

			mSpriteRenderer.sprite = null;
		}
		/// <summary>
		/// 재생.
		/// </summary>
		/// <param name="_combo">Combo.</param>
		public void Play(int _combo, int _score, Vector3 _pos)
		{
			if (_combo <= 0) return;
			// Combos above 10 reuse the last sprite; a combo of 3 uses mSprites[2], so the array
			// needs at least 10 entries.
			if (_combo >= 10) _combo = 10;

			IsActive = true;
			SELF.position = _pos;
			mSpriteRenderer.sprite = mSprites[_combo - 1];
			mAnimUnity.Play("ef_text_chaincombo00", Vector3.zero, Stop);
			mImgNum.Set(_score);
		}
		/// <summary>
		/// 정지.
		/// </summary>
		public void Stop()
		{
			mAnimUnity.mOnFinish = null;
			mAnimUnity.Stop();
			IsActive = false;
		}
	}
}
