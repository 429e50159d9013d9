/*
 * Builds the scrolling help list. Text TEXT_SIDX fills the fixed story item, the help text goes
 * below it, and then MAX_CNT - 1 items follow. Each item is placed OFFSET_Y below the previous
 * one. Every entry's text is split at its first "]" into a title and a message. The content height
 * is then set to the total height so the whole list can scroll.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
  public class PopupHelp : Popup
  {
    const int TEXT_SIDX   = 65;
    const int MAX_CNT     = 17;
    const float OFFSET_Y  = 50.0f;

    /// <summary>
    /// 스크롤 컨텐츠
    /// </summary>
    [SerializeField]
    private RectTransform mContent = null;
    /// <summary>
    /// 도움말 0번
    /// </summary>
    [SerializeField]
    private HelpItem mHelpItemStory = null;
    [SerializeField]
    private UITextFont mTextHelp = null;
    /// <summary>
    /// 복제할 프리팹
    /// </summary>
    [SerializeField]
    private RectTransform mPrefabItem = null;
    [SerializeField]
    private Sprite mGoldengeer = null;
    [SerializeField]
    private Sprite[] mTargetImgs = null;

    public void Init()
    {
      Init(false, null);

      float y = 0;
      string title = string.Empty;
      string msg = string.Empty;

      // 0번은 최초 아이템을 
      SplitText(TEXT_SIDX , ref title, ref msg);

      mHelpItemStory.Set( 0 ,title, msg , mGoldengeer , mTargetImgs);

      // y runs downward from 0, so it stays negative and its size is the total height used so far.
      y -= mHelpItemStory.Height + OFFSET_Y;

      Vector3 pos = mTextHelp.POS;
      pos.y = y;
      mTextHelp.POS = pos;

      y -= mTextHelp.HEIGHT + OFFSET_Y;

      RectTransform obj = mPrefabItem;
      // For i = 0 to 15 this fills items 1 to 16 from text ids 66 to 81. The first pass reuses the
      // prefab object itself, and later passes clone it under the same parent.
      for (int i = 0; i < MAX_CNT - 1; ++i)
      {
        if (i > 0)
        {
          obj = Instantiate(mPrefabItem);
          obj.SetParent(mPrefabItem.parent);
        }
        obj.localScale = Vector3.one;
        // Starts from the prefab's local position so every item keeps the same x, and only y
        // changes.
        obj.localPosition = mPrefabItem.localPosition;
       
        pos = obj.localPosition;
        pos.y = y;
        obj.localPosition = pos;

        SplitText(TEXT_SIDX + i+1, ref title, ref msg);
        var item =  obj.GetComponent<HelpItem>();
        item.Set( i+1, title, msg , mGoldengeer, mTargetImgs);

        y -= item.Height + OFFSET_Y;
      }

      // 컨텐츠 크기 설정
      mContent.sizeDelta = new Vector2(mContent.sizeDelta.x, Math.Abs(y));
    }

    private void SplitText(int _idx , ref string _title , ref string _msg)
    {
      string text = TextData.GetText(_idx);
      int index = text.IndexOf("]");
      if (index >= 0)
      {
        // Remove(index + 1) keeps the text up to and including the bracket. For example, "[Tip]Go"
        // gives the title "[Tip]" and the message "Go". Text with no bracket becomes a message
        // with an empty title.
        _title = text.Remove(index + 1);
        _msg = text.Substring(index + 1);
      }
      else
      {
        _title = string.Empty;
        _msg = text;
      }
    }
  }
}
