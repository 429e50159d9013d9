using UnityEngine;
using System;

namespace SOLVITIX
{
    public class PopupShop : Popup
    {
        [SerializeField]
        GoldButton mGoldButton;

        [SerializeField]
        RectTransform mPrefab;

        const float LIST_SY = 245f;
        const float LIST_OFFSET_Y = 85f;

        Action mBuyCallback;

        ShopItem mShopItemFree = null;

        public static PopupShop Make()
        {
            return Popup.Make<PopupShop>("PopupShop");
        }

        protected override void OnFree()
        {
            base.OnFree();

            mBuyCallback = null;
            mShopItemFree = null;
        }

        public void Init(System.Action _onBuyCallback)
        {
            Init(false);

            mBuyCallback = _onBuyCallback;

            var obj = mPrefab;
            for (int i = 0; i < IAPData.MAX_CNT; i++)
            {
                if (i > 0)
                {
                    obj = GameObject.Instantiate(mPrefab);
                    obj.SetParent(mPrefab.parent);
                }

                obj.localScale = Vector3.one;
                obj.localPosition = new Vector3(0f, LIST_SY - LIST_OFFSET_Y * i, 0f);

                ShopItem item = obj.GetComponent<ShopItem>();
                var data = IAPData.Get(i);
                
                if (PlayerData.LANGUAGE == eLANGUAGE_TYPE.ko)
                {
                    if (data.IAP_PRICE > 0)
                        item.Set(i, data.TAG_ICON, data.IAP_QTY, data.BONUS, string.Format("{0:#,#0}원", data.IAP_PRICE), ClickBuy);
                    else item.Set(i, data.TAG_ICON, data.IAP_QTY, data.BONUS, string.Empty, ClickBuy);
                }
                else
                {
                    if (data.IAP_PRICE > 0)
                        item.Set(i, data.TAG_ICON, data.IAP_QTY, data.BONUS, string.Format("${0:N2}", data.IAP_PRICE_EN), ClickBuy);
                    else item.Set(i, data.TAG_ICON, data.IAP_QTY, data.BONUS, string.Empty, ClickBuy);
                }
                
                if(data.IAP_PRICE <= 0 || data.IAP_PRICE_EN <= 0f)
                {
                    mShopItemFree = item;
                }
            }

            mGoldButton.Refresh();

            mShopItemFree.IsActive = CheckEnableVideoAds();
        }

        void ClickBuy(int _idx)
        {
            var data = IAPData.Get(_idx);
            if(data.IAP_PRICE <= 0)
            {
                if (CheckEnableVideoAds())
                {
                    PopupIndicator.Instance.Show();

                    Singleton<AdsMgr>.Instance.ShowRewardVideo((_b) =>
                    {
                        if (_b)
                        {
                            PlayerData.AddGold(IAPData.FREE_BONUS_NUM);
                            PlayerData.Save();
                            mGoldButton.Refresh();

                            if (WNDMgr.mState == WNDMgr.eSTATE.MENU)
                                Menu.Instance.RefreshGold();
                        }

                        mShowVideoAdsRealTime = Time.realtimeSinceStartup;

                        PopupIndicator.Instance.Hide();
                    });
                }
            }
            else
            {
#if UNITY_ANDROID
                Singleton<CIAP>.Instance.Purchase(data.BILLING_CODE_GOOGLE, (_result) =>
                {
                    if (_result)
                    {
                        PlayerData.AddGold(data.IAP_QTY);
                        PlayerData.AddAchievement(eACHIEVEMENT_TYPE.BUY_GOLD, data.IAP_QTY);
                        PlayerData.Save();
                        mGoldButton.Refresh();

                        if (WNDMgr.mState == WNDMgr.eSTATE.MENU)
                            Menu.Instance.RefreshGold();

                        if (mBuyCallback != null)
                            mBuyCallback();
                    }
                });
#elif UNITY_IOS
                Singleton<CIAP>.Instance.Purchase(data.BILLING_CODE_APPLE, (_result) =>
                {
                    if (_result)
                    {
                        PlayerData.AddGold(data.IAP_QTY);
                        PlayerData.AddAchievement(eACHIEVEMENT_TYPE.BUY_GOLD, data.IAP_QTY);
                        PlayerData.Save();
                        mGoldButton.Refresh();

                        if (WNDMgr.mState == WNDMgr.eSTATE.MENU)
                            Menu.Instance.RefreshGold();

                        if (mBuyCallback != null)
                            mBuyCallback();
                    }
                });
#endif
            }
        }

        bool CheckEnableVideoAds()
        {
            if (NativeUtil.Instance.IsInternetConnected() && Singleton<AdsMgr>.Instance.IsEnableVideoAds)
                return true;

            return false;
        }

        static float mShowVideoAdsRealTime = 0;
    }
}
