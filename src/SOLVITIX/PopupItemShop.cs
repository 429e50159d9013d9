/*
 * Shows one item's name, icon, gain count, description and price, and buys it with gold. Init
 * fills the fields from ItemData and remembers the item type. ClickBuy reads that type back to
 * charge the price and grant the gain count.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class PopupItemShop : Popup
    {
        [SerializeField]
        private Text mTextItemName;
        [SerializeField]
        private Image mImg;
        [SerializeField]
        private UIImgNum mImgNumGainCnt;
        [SerializeField]
        private RectTransform mContent;
        [SerializeField]
        private Text mTextItemDesc;
        [SerializeField]
        private UIImgNum mImgNumCost;

        eITEM_TYPE mItemType;

        public void Init(eITEM_TYPE _type, System.Action _onClose)
        {
            base.Init(false, _onClose);

            mItemType = _type;

            var data = ItemData.Get(_type);

            mTextItemName.text = ItemData.GetName(_type);
            mImg.sprite = ItemData.GetIcon(_type);
            mImgNumGainCnt.Set(data.GAIN_CNT);
            mTextItemDesc.text = ItemData.GetDescription(_type);
            // Sizes the scroll content to the description's preferred height plus a 10-unit
            // margin, so a height of 240 becomes 250.
            mContent.sizeDelta = new Vector2(mContent.sizeDelta.x, mTextItemDesc.preferredHeight + 10f);
            mImgNumCost.Set(data.ITEM_PRICE);
        }

        public void ClickBuy()
        {
            var data = ItemData.Get(mItemType);
            int cost = data.ITEM_PRICE;
            // With too little gold nothing is charged. A sound plays and the gold shop opens
            // instead, leaving this popup open underneath.
            if (PlayerData.GOLD < cost)
            {
                SndMgr.PlayEff(eSOUND_TYPE.FX_MARBLE_CHANGE);

                PopupShop.Make().Init(null);
                return;
            }

            PlayerData.AddGold(-cost);
            PlayerData.AddItemCnt(mItemType, data.GAIN_CNT);
            PlayerData.Save();

            ClickBack();
        }
    }
}
