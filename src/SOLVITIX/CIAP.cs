/*
 * Bridges Unity to an Android in-app purchase plugin through static JNI calls. On Android, Init
 * runs once per process and hands the plugin the current activity, this object's name, the product
 * ids and their prices. Init and purchase outcomes arrive as strings in OnInitInappResult and
 * OnPurchaseResult. Purchase reaches the plugin only after a TRUE init result, and it keeps one
 * pending callback that the purchase result fires and then clears.
 */
using System;
using UnityEngine;
using Magic;
using LitJson;

namespace SOLVITIX
{
    public class CIAP : Singleton<CIAP>
    {
        #region Interface
        public void Init(bool _isDebug, string _obsadexGameID, string[] _pids, int[] _prices)
        {
            // mPlugin is static, so once it has been set a later Init call does nothing.
            if (mPlugin == null && Application.platform == RuntimePlatform.Android)
            {
                using (AndroidJavaClass tmp_class = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    mActivity = tmp_class.GetStatic<AndroidJavaObject>("currentActivity");
                    mPlugin = new AndroidJavaClass("com.obsadex.jquest.iabutil.Plugin");
                    mPlugin.CallStatic("Init", mActivity, name);
                    mPlugin.CallStatic("EnableDebug", false);
                    mPlugin.CallStatic("InitInapp", _obsadexGameID, _pids, _prices);
                }
            }
        }

        public void OnInitInappResult(string _result)
        {
            // The comparison ignores case, so "true" sets IsInit and any other string clears it.
            if(_result.ToUpper() == "TRUE"){
                IsInit = true;	
            }else{
            
                IsInit = false;
            }
        }
        
        public void Purchase(string _pid, Action<bool> _callback)
        {
            if (!IsInit)
            {
                if (_callback != null)
                    _callback.Invoke(false);
                return;
            }


            // A second Purchase before a result arrives replaces this callback, so only the latest
            // caller hears back.
            mOnPurchaseResult = _callback;
            mPlugin.CallStatic("Purchase", _pid);
        }

        
        public void OnPurchaseResult(string _result)
        {
            bool isSuccess = false;
            if(_result.ToUpper() == "TRUE"){
                isSuccess = true;
            }
        
            if(mOnPurchaseResult!=null)
            {
                mOnPurchaseResult(isSuccess);
            }
            
            mOnPurchaseResult = null;
        }
        #endregion

        #region Value
        private static AndroidJavaObject mActivity = null;
        private static bool IsInit { get; set; }
        private static AndroidJavaObject mPlugin;

        private Action<bool> mOnPurchaseResult;
        #endregion
    }
}
