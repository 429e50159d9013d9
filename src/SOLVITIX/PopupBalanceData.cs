using System.Collections;
using UnityEngine;

namespace SOLVITIX
{
  /// <summary>
  /// 밸런스 데이터 팝업창
  /// </summary>
  public class PopupBalanceData : Popup
  {
    [SerializeField]
    private UnityEngine.UI.Text mText = null;

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="_onClose"></param>
    public void Init(System.Action _onClose)
    {
      Init(false, _onClose);

      mText.text = "밸런스 데이터 로딩 중";
    }

    /// <summary>
    /// 완료됨
    /// </summary>
    private void OnFinish()
    {
      mText.text = "밸런스 데이터 로딩 완료";

      StartCoroutine( WaitForHide() );
    }

    /// <summary>
    /// 숨김 대기
    /// </summary>
    /// <returns></returns>
    private IEnumerator WaitForHide()
    {
      // Keeps the finished message visible for one second before the popup hides.
      yield return StartCoroutine(WaitForSeconds(1.0f));

      Hide(false);
    }
    /// <summary>
    /// 에러 발생 됨
    /// </summary>
    /// <param name="_error"></param>
    private void OnError(string _error)
    {
      mText.text = _error;
    }
  }
}
