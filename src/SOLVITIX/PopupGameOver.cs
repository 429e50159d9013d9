using System.Collections;
using UnityEngine;

namespace SOLVITIX
{
  /// <summary>
  /// 게임 오버 팝업창
  /// </summary>
  public class PopupGameOver : OBJ
  {
    [SerializeField]
    private RectTransform mCanvas = null;
    [SerializeField]
    private GameObject mLockObj = null;
    [SerializeField]
    private GameObject mResultGroup = null;
    [SerializeField]
    private GameObject mButtonGroup = null;
    [SerializeField]
    private UnityEngine.UI.Text mTextScore = null;

    /// <summary>
    /// 메뉴시 호출됨
    /// </summary>
    private System.Action mOnMenu = null;
    /// <summary>
    /// 재시작시 호출됨
    /// </summary>
    private System.Action mOnRetry = null;

    /// <summary>
    /// 표시중?
    /// </summary>
    public bool IsShow
    {
      get;
      private set;
    }

    /// <summary>
    /// 해제 시 호출됨
    /// </summary>
    protected override void OnFree()
    {
      mOnMenu = null;
      mOnRetry = null;
    }

    /// <summary>
    /// 캔버스 초기화
    /// </summary>
    public void ResetCanvas()
    {
      mCanvas.sizeDelta = new Vector2(Screen.width * 2, Screen.height * 2);
    }

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="_onMenu">메뉴시 호출됨</param>
    /// <param name="_onRetry">재시작시 호출됨</param>
    public void Init(int _star, long _score, System.Action _onMenu, System.Action _onRetry)
    {
      IsShow = true;
      enabled = true;
      IsActive = true;
      mLockObj.SetActive(true);

      mOnMenu = _onMenu;
      mOnRetry = _onRetry;

      mTextScore.text = _score.ToString("#,#0");

      SndMgr.PlayEff(eSOUND_TYPE.FX_BARRIER_BREAK);
      StartCoroutine(UpdateShow());
    }

    /// <summary>
    /// 표시 갱신
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateShow()
    {
      // Result and buttons appear 0.3 seconds apart, with input locked until the buttons show.
      mResultGroup.SetActive(false);
      mButtonGroup.SetActive(false);

      yield return new WaitForSecondsRealtime(0.3f);

      mResultGroup.SetActive(true);

      yield return new WaitForSecondsRealtime(0.3f);

      mButtonGroup.SetActive(true);
      mLockObj.SetActive(false);
    }

    /// <summary>
    /// 돌아가기 클릭 시 호출 됨
    /// </summary>
    public void ClickBack()
    {
      // The back action is ignored until the buttons are visible and unlocked, so the menu cannot
      // open during the intro.
      if (!mButtonGroup.activeSelf || mLockObj.activeSelf)
      {
        return;
      }

      ClickMenu();
    }

    /// <summary>
    /// 메뉴 클릭 시 호출 됨
    /// </summary>
    public void ClickMenu()
    {
      SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

      if (mOnMenu != null)
      {
        mOnMenu();
      }
    }

    /// <summary>
    /// 재시작 클릭 시 호출 됨
    /// </summary>
    public void ClickRetry()
    {
      SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

      if (mOnRetry != null)
      {
        mOnRetry();
      }
    }

    /// <summary>
    /// 숨기기
    /// </summary>
    public void Hide()
    {
      IsShow = false;
      IsActive = false;
    }
  }
}
