using System.Collections;
using UnityEngine;

namespace SOLVITIX
{
  /// <summary>
  /// 계속 하기 팝업창
  /// </summary>
  public class PopupContinue : OBJ
  {
    [SerializeField]
    private RectTransform mCanvas = null;

    [SerializeField]
    private RectTransform mPanel = null;

    [SerializeField]
    private GameObject mLockObj = null;

    [SerializeField]
    private UnityEngine.UI.Text mTextNeedGold = null;

    [SerializeField]
    private AnimUnity mAnimUnity = null;

    /// <summary>
    /// 계속 하기 중
    /// </summary>
    private bool IsContinue = false;
    /// <summary>
    /// 계속 하기 시 호출됨
    /// </summary>
    private System.Action mOnContinue = null;
    /// <summary>
    /// 닫기 시 호출됨
    /// </summary>
    private System.Action mOnClose = null;

    /// <summary>
    /// 시작 위치
    /// </summary>
    private readonly Vector3 SPOS = new Vector3(0.0f, 1000.0f, 0.0f);
    /// <summary>
    /// 끝 위치
    /// </summary>
    private readonly Vector3 EPOS = new Vector3(0.0f, -50.0f, 0.0f);

    /// <summary>
    /// 표시 중?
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
      mOnContinue = null;
      mOnClose = null;
    }

    /// <summary>
    /// 캔버스 초기화
    /// </summary>
    public void ResetCanvas()
    {
      // Twice the screen size so the backdrop covers the whole screen under any scaling.
      mCanvas.sizeDelta = new Vector2(Screen.width * 2, Screen.height * 2);
    }

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="_onContinue"></param>
    public void Init(System.Action _onContinue, System.Action _onClose)
    {
      IsShow = true;
      enabled = true;
      IsActive = true;
      // The lock object blocks input until the panel has slid into place.
      mLockObj.SetActive(true);

      IsContinue = false;

      mOnContinue = _onContinue;
      mOnClose = _onClose;

      int gold = Game.Instance.GetContinueNeedGold();
      mTextNeedGold.text = gold.ToString("#,#0");

      mPanel.gameObject.SetActive(true);
      mPanel.localPosition = SPOS;

      mAnimUnity.Speed = 0.6f;
      mAnimUnity.SetInteger("State", 0);
      mAnimUnity.Play("ui_gameover00", Vector3.zero);

      // The panel waits 0.8 seconds, then slides from y 1000 down to y -50 over 0.3 seconds.
      StartCoroutine(UpdatePanel(0.8f , SPOS, EPOS));
    }

    /// <summary>
    /// 패널 갱신 중
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdatePanel(float _delay , Vector3 _spos , Vector3 _epos )
    {
      yield return new WaitForSecondsRealtime(_delay);

      float t = 0.0f;
      float max_t = 0.3f;

      while (t < max_t)
      {
        yield return EndOfFrame;

        t += FRAME_DELTA_TIME;
        // A straight slide: the two points lie on opposite sides of the origin, where Slerp would
        // swing the panel round an arbitrary axis.
        mPanel.localPosition = Vector3.Lerp(_spos, _epos, t / max_t);
      }

      mPanel.localPosition = _epos;
      mLockObj.SetActive(false);

      yield return null;
    }

    /// <summary>
    /// 돌아가기 클릭 시 호출 됨
    /// </summary>
    public void ClickBack()
    {
      // After paying to continue, back and next are ignored so gold cannot be charged twice.
      if (IsContinue)
        return;

      mLockObj.SetActive(true);

      if (mOnClose != null)
      {
        mOnClose();
      }

      // Clearing the callback makes a second close run nothing.
      mOnClose = null;

      IsShow = false;
      IsActive = false;
    }

    /// <summary>
    /// 다시 하기 클릭 시 호출 됨
    /// </summary>
    public void ClickNext()
    {
      if (IsContinue)
        return;

      SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

      int gold = Game.Instance.GetContinueNeedGold();

      if (PlayerData.GOLD < gold)
      {
        // 골드가 부족합니다.
        PopupYesNo.Make().Init(
          TextData.GetText(49),
          string.Format("{0}\n{1}",TextData.GetText(50), TextData.GetText(51)), 
          () => { PopupShop.Make().Init(null); }, 
          null);
      }
      else
      {
        // Gold is taken and saved before the animation, so the charge stays even if the game stops
        // midway.
        PlayerData.AddGold(-gold);
        PlayerData.Save();

        IsContinue = true;
        mLockObj.SetActive(true);
        StartCoroutine(UpdateContinue());
      }
    }

    /// <summary>
    /// 게임 계속하기
    /// </summary>
    /// <returns></returns>
    private IEnumerator UpdateContinue()
    {
      // The panel slides back up the way it came before the continue animation plays.
      yield return StartCoroutine( UpdatePanel(0.1f, EPOS, SPOS) );

      yield return new WaitForSecondsRealtime(0.1f);

      mAnimUnity.SetInteger("State", 1);
      mAnimUnity.Play("ui_gameover01", Vector3.zero);

      yield return new WaitForSecondsRealtime(0.3f);

      if (mOnContinue != null)
      {
        mOnContinue();
      }

      mOnContinue = null;

      IsShow = false;
      IsActive = false;
    }
  }
}
