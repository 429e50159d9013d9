/*
 * Terms window holding two texts loaded from resources, each with its own checkbox. OnInit fills
 * the texts and clears the checkboxes. Start resizes each scroll content to its text's preferred
 * height plus 10. Once both boxes are checked, it records acceptance in PlayerPrefs and moves to
 * the logo state after a 0.1 s wait.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class TermsUse : WND
    {
        [SerializeField]
        RectTransform[] mContents;
        [SerializeField]
        Text[] mTexts;

        [SerializeField]
        GameObject[] mCheckers;

        bool IsNext = false;

        protected override void OnInit()
        {
            var asset = (TextAsset)Resources.Load("Data/Terms_Use.txt", typeof(TextAsset));
            mTexts[0].text = asset.text;

            asset = (TextAsset)Resources.Load("Data/Terms_Person.txt", typeof(TextAsset));
            mTexts[1].text = asset.text;

            for(int i = 0; i < mCheckers.Length; i++)
            {
                mCheckers[i].SetActive(false);
            }
        }

        void Start()
        {
            var size = mContents[0].sizeDelta;
            size.y = mTexts[0].preferredHeight + 10f;
            mContents[0].sizeDelta = size;

            size = mContents[1].sizeDelta;
            size.y = mTexts[1].preferredHeight + 10f;
            mContents[1].sizeDelta = size;
        }

        protected override void OnFree()
        {
            base.OnFree();

            Resources.UnloadUnusedAssets();
        }

        public override void ClickBack()
        {
            // Back calls Util.Exit rather than closing this window.
            Util.Exit();
        }

        public void ClickButton(int _idx)
        {
            // IsNext locks the checkboxes once both are ticked, so the state change starts only
            // once.
            if (IsNext)
                return;

            mCheckers[_idx].SetActive(!mCheckers[_idx].activeSelf);

            if (mCheckers[0].activeSelf && mCheckers[1].activeSelf)
            {
                IsNext = true;
                PlayerPrefs.SetInt("terms_use", 1);
                StartCoroutine(WaitForDelayRealtime(0.1f, () =>
                {
                    Singleton<WNDMgr>.Instance.SetState(WNDMgr.eSTATE.LOGO);
                }));
            }
        }
    }
}
