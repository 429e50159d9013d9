using UnityEngine;

namespace SOLVITIX
{
  public class LanguageButton : OBJ
  {
    /// <summary>
    /// Localized language names start at text id 22, so button id 0 shows text 22.
    /// </summary>
    private const int LOCALIZING_START_IDX = 22;

    [SerializeField]
    private UITextFont mUITextFont = null;
    [SerializeField]
    private GameObject mCheckObj = null;

    private System.Action<int> mOnClick = null;

    /// <summary>
    /// 체크 상태
    /// </summary>
    public bool IsCheck
    {
      get
      {
        return mCheckObj.activeSelf;
      }
      set
      {
        mCheckObj.SetActive(value);
      }
    }

    /// <summary>
    /// ID
    /// </summary>
    public int ID
    {
      get;
      private set;
    }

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
    /// <param name="_id"></param>
    /// <param name="_check"></param>
    /// <param name="_onClick"></param>
    public void Set(int _id, bool _check, System.Action<int> _onClick)
    {
      ID = _id;
      mOnClick = _onClick;
      mUITextFont.ID = LOCALIZING_START_IDX + _id;
      mCheckObj.SetActive(_check);
    }

    public void Refresh()
    {
      mUITextFont.Refresh();
    }

    /// <summary>
    /// 클릭 시 호출 됨
    /// </summary>
    public void OnClick()
    {
      SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

      if (mOnClick != null)
        mOnClick(ID);

    }
  }
}
