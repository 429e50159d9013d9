/*
 * Exit confirmation popup that asks for a middle banner ad when it opens and hides that banner on
 * back. Next quits through Util.Exit, and another button passes a fixed string to
 * Magic.Wand.OpenGmg.
 */
using UnityEngine;

namespace SOLVITIX
{
  public class PopupExit : Popup
  {
    public void Init()
    {
      Init(false, null);

      Singleton<AdsMgr>.Instance.RequestBanner(AdsMgr.eBANNER_TYPE.middle, true);
    }

    public override void ClickBack()
    {
      base.ClickBack();

      Singleton<AdsMgr>.Instance.HideBanner(AdsMgr.eBANNER_TYPE.middle);
    }

    public override void ClickNext()
    {
      Util.Exit();
    }

    public void ClickMoreGame()
    {
      SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

      Magic.Wand.OpenGmg("\u200Bhttps://play.google.com/store/apps/dev?id=DEVELOPER_ID".Trim());
    }
  }
}
