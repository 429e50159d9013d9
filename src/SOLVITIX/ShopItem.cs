/*
 * One row of the gold shop. Set fills the tag icon and the gain and bonus texts, chooses between
 * the buy and free buttons, and stores an index and a click callback. OnClick plays a sound and
 * passes that index back to the callback.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

namespace SOLVITIX
{
    public class ShopItem : OBJ
    {
        [SerializeField]
        Image mImgTag;
        [SerializeField]
        Text mTextGain;
        [SerializeField]
        Text mTextBonus;
        [SerializeField]
        GameObject mBuyButton, mFreeButton;

        Action<int> mOnClick;

        int IDX { get; set; }

        protected override void OnFree()
        {
            base.OnFree();

            mImgTag.sprite = null;
            mOnClick = null;
        }

        public void Set(int _idx, string _tag, int _gain, int _bonus, string _cost, System.Action<int> _onClick)
        {
            IDX = _idx;
            mOnClick = _onClick;

            mImgTag.gameObject.SetActive(false);
            // A null, empty or "0" tag leaves the tag image hidden. Otherwise the sprite is loaded
            // from Image/ plus the tag.
            if (!string.IsNullOrEmpty(_tag) && !_tag.Equals("0"))
            {
                mImgTag.gameObject.SetActive(true);
                mImgTag.sprite = ResMgr.LoadSprite("Image/" + _tag);
            }

            mTextGain.text = string.Format("x{0}", _gain);
            var pos = mTextGain.transform.localPosition;
            // Without a bonus, the bonus text is hidden and the gain text moves to y -10. With a
            // bonus, the gain text keeps its current height.
            if (_bonus <= 0)
            {
                mTextBonus.gameObject.SetActive(false);
                pos.y = -10f;
            }
            else
            {
                mTextBonus.gameObject.SetActive(true);
                mTextBonus.text = string.Format("{0} BONUS", _bonus);
            }
            mTextGain.transform.localPosition = pos;

            mBuyButton.SetActive(false);
            mFreeButton.SetActive(false);
            // A null, empty or "0" cost shows the free button instead of the buy button.
            if (!string.IsNullOrEmpty(_cost) && !_cost.Equals("0"))
            {
                mBuyButton.SetActive(true);
            }
            else
            {
                mFreeButton.SetActive(true);
            }
        }

        public void OnClick()
        {
            SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

            if (mOnClick != null)
                mOnClick(IDX);
        }
    }
}
