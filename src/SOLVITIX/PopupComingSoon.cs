using UnityEngine;

namespace SOLVITIX
{
  /// <summary>
  /// Coming Soon 팝업창
  /// </summary>
  public class PopupComingSoon : Popup
  {
    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="_onClose"></param>
    public void Init(System.Action _onClose)
    {
      Init(true, _onClose);
    }

    /// <summary>
    /// 되돌아가기 클릭 시 호출됨
    /// </summary>
    public override void ClickBack()
    {

    }

    public override void ClickNext()
    {
      // Turning off the close animation before calling the base back action makes the popup close
      // at once.
      IsEnableAnimating = false;
      base.ClickBack();
    }
  }
}
