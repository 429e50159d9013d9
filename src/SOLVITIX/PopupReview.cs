using UnityEngine;

namespace SOLVITIX
{
    public class PopupReview : Popup
    {
        public override void ClickNext()
        {
            ClickBack();
#if UNITY_ANDROID
            Magic.Wand.OpenRate("\u200Bmarket://details?id=com.example.marble".Trim());
#elif UNITY_IOS
            Magic.Wand.OpenRate("itms-apps://itunes.apple.com/app/id0000000000".Trim());
#endif
        }
    }
}
