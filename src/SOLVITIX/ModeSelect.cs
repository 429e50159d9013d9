/*
 * Stores the chosen mode in both Game and PlayerData. A player with no stage stars fades straight
 * into stage 1, and anyone else goes back to the menu. Each path schedules a notification with a
 * different flag.
 */
using UnityEngine;


namespace SOLVITIX
{
  public class ModeSelect : WND
  {
    public void ClickMode(int _mode)
    {
      Game.MODE = _mode;
      PlayerData.GameMode = _mode;
      PlayerData.IsGameModeSelect = true;

      if( PlayerData.GetTotalStageStar() <= 0)
      {
        Menu.ScheduleLocalNotification(false);
        FadeObj.Instance.StartFadeIn(1, () => { Menu.GoGame(1); } );
      }
      else
      {
        Menu.ScheduleLocalNotification(true);
        Singleton<WNDMgr>.Instance.SetState(WNDMgr.eSTATE.MENU);
      }

    }
  }
}
