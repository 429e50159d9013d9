/*
 * Lays out one help entry as a title, a message and a row of icon images, with the icons chosen by
 * the entry index. Set writes both texts and hides every icon after the first. It then fills the
 * icons for that index from the passed sprite array, a loaded sprite, the golden gear sprite or a
 * spawned trap icon prefab. Finally it stacks the title and the message under the icons. Height
 * adds up these parts so the parent list can place the next entry below this one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
  /// <summary>
  /// 도움말 아이템
  /// </summary>
  public class HelpItem : OBJ
  {
    [SerializeField]
    private UITextFont mTextTitle = null;
    [SerializeField]
    private Image[] mIcons = null;
    [SerializeField]
    private UITextFont mTextMsg = null;

    public float Height
    {
      get
      {
        // Adds a fixed 20 units of spacing to the title height, the message height and the first
        // icon's preferred height.
        return mTextTitle.HEIGHT + mTextMsg.HEIGHT + mIcons[0].preferredHeight + 20.0f;
      }
    }

    /// <summary>
    /// 설정
    /// </summary>
    /// <param name="_title"></param>
    /// <param name="_msg"></param>
    public void Set(int _idx, string _title, string _msg , Sprite _goldenGear , Sprite[] _target_icon)
    {
      mTextTitle.TEXT = _title;
      mTextMsg.TEXT = _msg;

      // The loop starts at 1, so icon 0 keeps its earlier active state and sprite unless the
      // chosen branch changes it. Index 0 and indexes with no branch leave it untouched.
      for( int i = 1; i < mIcons.Length; ++i)
        mIcons[i].gameObject.SetActive(false);

      if (_idx == 1)
      {
        // Shows three copies of the first target sprite at x = -64, 0 and 64, a row centred on the
        // item.
        for( int i = 0; i < 3; ++i)
        {
          mIcons[i].gameObject.SetActive(true);
          mIcons[i].sprite = _target_icon[0];
          mIcons[i].SetNativeSize();
          mIcons[i].transform.localPosition = new Vector3(-64.0f + i * 64, 0, 0);
        }
      }
      else if (_idx == 2)
      {
        mIcons[0].sprite = ResMgr.LoadSprite("Image/star00");
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 3)
      {
        mIcons[0].gameObject.SetActive(false);

        // Each call with index 3 creates a new trap icon under the same parent as icon 0. Icon 0
        // was hidden just above, so this icon takes its place.
        GameObject go = Instantiate(Resources.Load("Prefab/UITrapIcon")) as GameObject;
        go.transform.SetParent( mIcons[0].transform.parent );
        // SetParent keeps the world transform by default, so the local scale and position are
        // reset to sit the icon at the parent's origin.
        go.transform.localScale = Vector3.one;
        go.transform.localPosition = Vector3.zero;
      }
      else if (_idx == 4)
      {
        mIcons[0].sprite = ResMgr.LoadSprite("Image/coin00");
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 5)
      {
        // Five icons at x = -128 + i*64 give -128, -64, 0, 64 and 128, centred on the item. This
        // needs at least five icon images and target sprites up to index 9.
        for (int i = 0; i < 5; ++i)
        {
          mIcons[i].gameObject.SetActive(true);
          mIcons[i].sprite = _target_icon[5+i];
          mIcons[i].SetNativeSize();
          mIcons[i].transform.localPosition = new Vector3(-128.0f + i * 64, 0, 0);
        }
      }
      else if (_idx == 6)
      {
        mIcons[0].sprite = _target_icon[5];
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 7)
      {
        mIcons[0].sprite = _target_icon[6];
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 8)
      {
        mIcons[0].sprite = _target_icon[8];
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 9)
      {
        mIcons[0].sprite = _target_icon[9];
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 10)
      {
        mIcons[0].sprite = _target_icon[7];
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 11)
      {
        for (int i = 0; i < 5; ++i)
        {
          mIcons[i].gameObject.SetActive(true);
          mIcons[i].sprite = _target_icon[23 + i];
          mIcons[i].SetNativeSize();
          mIcons[i].transform.localPosition = new Vector3(-128.0f + i * 64, 0, 0);
        }
      }
      else if (_idx == 12)
      {
        mIcons[0].sprite = _goldenGear;
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = new Vector3(0, 0, 0);
      }
      else if (_idx == 13)
      {
        mIcons[0].sprite = _target_icon[17];
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 14)
      {
        mIcons[0].sprite = _target_icon[10];
        mIcons[0].SetNativeSize();
        mIcons[0].transform.localPosition = Vector3.zero;
      }
      else if (_idx == 15)
      {
        for (int i = 0; i < 5; ++i)
        {
          mIcons[i].gameObject.SetActive(true);
          mIcons[i].sprite = _target_icon[18 + i];
          mIcons[i].SetNativeSize();
          mIcons[i].transform.localPosition = new Vector3(-128.0f + i * 64, 0, 0);
        }
      }
      else if (_idx == 16)
      {
        for (int i = 0; i < 5; ++i)
        {
          mIcons[i].gameObject.SetActive(true);
          mIcons[i].sprite = _target_icon[12 + i];
          mIcons[i].SetNativeSize();
          mIcons[i].transform.localPosition = new Vector3(-128.0f + i * 64, 0, 0);
        }
      }

      // Index 0 keeps the title and message positions from the prefab. Every other index stacks
      // them below the icon row.
      if (_idx > 0)
      {
        float y = 0;
        if (_idx != 3)
        {
          // Puts the title 5 units below the first icon. For example, an icon height of 64 gives y
          // = -69, and a title height of 40 then puts the message at -69 - 50 = -119.
          y = -mIcons[0].preferredHeight - 5.0f;
        }
        else
        {
          // Index 3 uses a fixed offset, because there the spawned trap icon replaces the hidden
          // first image.
          y = -101.0f;
        }
        mTextTitle.POS = new Vector3(0, y, 0);
      
        y -= mTextTitle.HEIGHT + 10;
        mTextMsg.POS = new Vector3(0, y, 0);
      }
    }
  }
}
