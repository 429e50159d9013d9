/*
 * One stage button in the stage scroll. Set picks the background sprite by mode, shows the stage
 * number and stars, and shows the icon of the stage's first mission. A semi-transparent gamma
 * layer covers stages that are not yet open. PlayAnim pulses that layer's alpha until Set stops
 * it. On and Off switch a highlight overlay and a 1.1 scale.
 */
using UnityEngine;

namespace SOLVITIX
{
  /// <summary>
  /// 스테이지 스크롤 아이템
  /// </summary>
  public class StageScrollItem : OBJ
  {
    [SerializeField]
    private Sprite[] mSpriteBgs = null;
    [SerializeField]
    private SpriteRenderer mBackground = null;

    [SerializeField]
    private tk2dSlicedSprite mImgMission = null;
    [SerializeField]
    private ImgNum mImgNumStage = null;
    [SerializeField]
    private tk2dSlicedSprite[] mStars = null;
    [SerializeField]
    private SpriteRenderer mGamma = null;
    [SerializeField]
    private SpriteRenderer mOverlap = null;

    public int Stage = 0;
    private System.Action<int> mOnClick = null;

    /// <summary>
    /// 해제 시 호출됨
    /// </summary>
    protected override void OnFree()
    {
      base.OnFree();

      mOnClick = null;
    }

    /// <summary>
    /// 설정
    /// </summary>
    /// <param name="_stage"></param>
    public void Set(int _mode, int _stage, int _star, System.Action<int> _onClick)
    {
      // The mode indexes mSpriteBgs, so it must be below the array length. The same sprite is used
      // for the background, gamma and overlap layers.
      mBackground.sprite = mSpriteBgs[_mode];
      mGamma.sprite = mSpriteBgs[_mode];
      mOverlap.sprite = mSpriteBgs[_mode];

      Stage = _stage;

      mImgNumStage.Set(_stage);
      mOnClick = _onClick;

      // The gamma layer starts visible at alpha 0.6 and is hidden below in two cases: the stage
      // has stars, or the previous stage has a positive score.
      mGamma.gameObject.SetActive(true);
      Color c = mGamma.color;
      c.a = 0.6f;
      mGamma.color = c;

			if (_star <= 0)
			{
        // A stage with no stars opens only when stage - 1 is at least 1 and has a score. Stage 1
        // with no stars therefore keeps its gamma layer.
        if (_stage - 1 >= 1 && PlayerData.GetStageScore(_mode, _stage - 1) > 0)
        {
          mGamma.gameObject.SetActive(false);
        }

				for (int i = 0; i < mStars.Length; ++i)
				{
					mStars[i].gameObject.SetActive(false);
				}
			}
			else
			{
        mGamma.gameObject.SetActive(false);

				// Every star is shown, and the first _star of them are white while the rest are
				// gray. With three stars and _star = 2 this gives white, white, gray.
				for (int i = 0; i < mStars.Length; ++i)
				{
					mStars[i].gameObject.SetActive(true);
					if (i < _star)
					{
						mStars[i].color = Color.white;
					}
					else
					{
						mStars[i].color = Color.gray;
					}
				}
			}

      string spriteName = string.Empty;
      var _datas = StageData.GetMissionDatas(_mode, _stage);
      // Only the first mission picks the icon, so the stage needs at least one mission. All colour
      // missions share one sprite, and all magic missions share another. Any type not listed
      // leaves the name empty, which hides the icon.
      switch (_datas[0].type)
      {
        case eMISSION_TYPE.RED:
        case eMISSION_TYPE.YELLOW:
        case eMISSION_TYPE.BLUE:
        case eMISSION_TYPE.GREEN:
        case eMISSION_TYPE.PURPLE:
        case eMISSION_TYPE.MARBLE:
          spriteName = "target_icon03";
          break;
        case eMISSION_TYPE.RED_MAGIC:
        case eMISSION_TYPE.YELLOW_MAGIC:
        case eMISSION_TYPE.BLUE_MAGIC:
        case eMISSION_TYPE.GREEN_MAGIC:
        case eMISSION_TYPE.PURPLE_MAGIC:
        case eMISSION_TYPE.MARBLE_MAGIC:
          spriteName = "target_icon06";
            break;
        case eMISSION_TYPE.SCORE:
          spriteName = "star00";
          break;
        case eMISSION_TYPE.BLACK:
          spriteName = "target_icon10";
          break;
        case eMISSION_TYPE.FAIRY:
          spriteName = "target_goldengear00";
          break;
        case eMISSION_TYPE.CHAMELEON:
          spriteName = "target_icon19";
          break;
        case eMISSION_TYPE.BARRIER:
          spriteName = "target_icon14";
          break;
        case eMISSION_TYPE.IRON:
          spriteName = "target_icon23";
          break;
        case eMISSION_TYPE.STONE:
          spriteName = "target_icon17";
          break;
      }

      if (string.IsNullOrEmpty(spriteName))
      {
        mImgMission.gameObject.SetActive(false);
      }
      else
      {
        mImgMission.gameObject.SetActive(true);
        mImgMission.SetSprite(spriteName);
      }

      // Clears any highlight and stops a pulse left running from PlayAnim, so a reused item starts
      // from a plain state.
      Off();
      StopAllCoroutines();
    }

    /// <summary>
    /// 클릭 시 호출 됨
    /// </summary>
    public void OnClick()
    {
      // Removes the highlight before the stage callback runs.
      Off();
      SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

      if (mOnClick != null)
        mOnClick(Stage);
    }

    public void PlayAnim()
    {
      StartCoroutine(UpdateAnim());
    }

    /// <summary>
    /// Raises alpha by 0.025 each frame up to 0.5, then lowers it back to 0, about 20 frames each
    /// way. It loops forever until Set or another call stops the coroutines.
    /// </summary>
    private System.Collections.IEnumerator UpdateAnim()
    {
      int state = 0;
      float alpha = 0.0f;

      mGamma.gameObject.SetActive(true);

      while (true)
      {
        yield return EndOfFrame;

        if (state == 0)
        {
          alpha += 0.025f;
          if(alpha > 0.5f)
          {
            alpha = 0.5f;
            state = 1;
          }
        }
        else
        {
          alpha -= 0.025f;
          if (alpha < 0.0f)
          {
            alpha = 0.0f;
            state = 0;
          }
        }

        Color c = mGamma.color;
        c.a = alpha;
        mGamma.color = c;
      }
    }

    /// <summary>
    /// 켜기
    /// </summary>
    public void On()
    {
      mOverlap.gameObject.SetActive(true);
      // Enlarges the item by 10 percent while the overlap layer is shown. Off sets it back to
      // scale one.
      SELF.localScale = Vector3.one * 1.1f;
    }

    /// <summary>
    /// 끄기
    /// </summary>
    public void Off()
    {
      mOverlap.gameObject.SetActive(false);
      SELF.localScale = Vector3.one;
    }
  }
}
