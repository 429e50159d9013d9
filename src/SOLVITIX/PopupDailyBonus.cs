/*
 * Shows the daily gift's icon and name, looked up in DailyGiftData by gift type, together with the
 * count. A count of 3 is shown as "x3".
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
  public class PopupDailyBonus : Popup
  {
    [SerializeField]
    private Image mImgItemIcon = null;

    [SerializeField]
    private UITextFont mTextItemName = null;

    [SerializeField]
    private UITextFont mTextItemNum = null;

    /// <summary>
    /// 초기화
    /// </summary>
    /// <param name="_onClose"></param>
    public void Init(eGIFT_TYPE _giftType, int _cnt , System.Action _onClose)
    {
      Init(false, _onClose);

      mImgItemIcon.sprite = DailyGiftData.GetIcon(_giftType);
      mTextItemName.TEXT = DailyGiftData.GetName(_giftType);
      mTextItemNum.TEXT = string.Format("x{0}", _cnt);
    }
  }
}
