/*
 * Runs a popup in steps, each step being one panel in mInfos. ClickNext on step 0 plays a sound
 * and starts the GetCS coroutine behind a loading indicator. When it finishes, the popup shows
 * step 2 with the gold reward, or step 1 if there was an error or no gold. On any later step,
 * ClickNext closes the popup through ClickBack.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
  public class PopupCSCenter : Popup
  {
    // 0:입력 , 1:실패
    [SerializeField]
    private GameObject[] mInfos = null;

    [SerializeField]
    private Text mTextGoldNum = null;

    private int mStep = 0;

    public void Init()
    {
      Init(false, null);

      SetStep(0);
    }

    /// <summary>
    /// 단계 설정
    /// </summary>
    /// <param name="_step"></param>
    void SetStep(int _step)
    {
      mStep = _step;

      // Activates the chosen panel first and then hides all the others. The step must be a valid
      // index into mInfos.
      mInfos[_step].SetActive(true);

      for (int i = 0; i < mInfos.Length; ++i)
      {
        if (i != _step)
        {
          mInfos[i].SetActive(false);
        }
      }
    }

    /// <summary>
    /// 다음 클릭 시 호출됨
    /// </summary>
    public override void ClickNext()
    {
      if (mStep == 0)
      {
        SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);
        StartCoroutine(WaitForResult());
      }
      else
      {
        ClickBack();
      }
    }

    private IEnumerator WaitForResult()
    {
      PopupIndicator.Instance.Show(true);

      yield return StartCoroutine( Singleton<GameBoost>.Instance.GetCS() );

      int addgold = GameBoost.REWARD_GOLD;

      if (!GameBoost.IsError && addgold > 0)
      {
        // The "#,#0" format adds group separators, so 12345 is shown as "12,345".
        mTextGoldNum.text = addgold.ToString("#,#0");
        SetStep(2);
      }
      else
      {
        SetStep(1);
      }

      

      PopupIndicator.Instance.Hide();
    }

  }
}
