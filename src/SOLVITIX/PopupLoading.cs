/*
 * A lazily created loading screen with two looks. Type 0 drives a set of rotating animations; any
 * other type shows one of two tutorial groups with a sliding finger and animated dots. Instance
 * loads the Popup/PopupLoading resource only when none is registered. OnInit registers the
 * instance and hides it, and OnFree clears the registration. The static mGroupIndex survives
 * across shows and instances, so successive tutorial shows alternate between group 0 and group 1.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class PopupLoading : OBJ
    {
        [SerializeField]
        GameObject[] mTypeGroups;
        [SerializeField]
        GameObject[] mTutoGroups;

        [SerializeField]
        Transform mFinger;
        [SerializeField]
        Text mTextLoading;

        [SerializeField]
        AnimRotate[] mAnimRotates;

        int mType;
        float mFingerSy;
        float mFingerEy;
        float mFingerTime;
        static int mGroupIndex = 0;

        static PopupLoading mInst = null;
        public static PopupLoading Instance
        {
            get
            {
                if (mInst == null)
                {
                    var obj = (GameObject)GameObject.Instantiate(Resources.Load("Popup/PopupLoading"));
                    mInst = obj.GetComponent<PopupLoading>();
                }

                return mInst;
            }
        }

        public static bool IsShowing { get; private set; }

        protected override void OnInit()
        {
            base.OnInit();

            mInst = this;
            Hide();
        }

        protected override void OnFree()
        {
            base.OnFree();

            mInst = null;
        }

        public void Show(int _type)
        {
            IsShowing = true;
            IsActive = true;

            mType = _type;

            if (_type == 0)
            {
                mTypeGroups[0].SetActive(true);
                mTypeGroups[1].SetActive(false);
            }
            else
            {
                mTypeGroups[0].SetActive(false);
                mTypeGroups[1].SetActive(true);

                for (int i = 0; i < mTutoGroups.Length; i++)
                {
                    mTutoGroups[i].SetActive((i == mGroupIndex) ? true : false);
                }

                // Zero means the start time has not been taken yet. Update records it on the first
                // frame after Show.
                mFingerTime = 0f;
                if (mGroupIndex == 0)
                {
                    // Group 0 slides the finger up from -45 to 155, and group 1 slides it back
                    // down.
                    mFingerSy = -45f;
                    mFingerEy = 155f;
                }
                else
                {
                    mFingerSy = 155f;
                    mFingerEy = -45f;
                }

                mGroupIndex++;
                if (mGroupIndex > 1)
                    mGroupIndex = 0;
            }
        }

        public void Hide()
        {
            StopAllCoroutines();

            IsShowing = false;
            IsActive = false;
        }

        static string[] TEXT_LOADINGS = { "NOW LOADING", "NOW LOADING.", "NOW LOADING..", "NOW LOADING..." };

        void Update()
        {
            if (!IsShowing) return;

            if (mType == 0)
            {
                for (int i = 0; i < mAnimRotates.Length; i++)
                {
                    mAnimRotates[i].UpdateRotate();
                }
            }
            else
            {
                if (mFingerTime <= 0f)
                    mFingerTime = Time.realtimeSinceStartup;

                // The slide lasts half a second of real time, so Time.timeScale does not affect
                // it. After 0.25 s, t is 0.5 and y is midway, which is 55 for group 0.
                float t = (Time.realtimeSinceStartup - mFingerTime) / 0.5f;
                if (t <= 0f) t = 0f;
                else if (t >= 1f) t = 1f;

                var pos = mFinger.localPosition;
                pos.y = Mathf.Lerp(mFingerSy, mFingerEy, t);
                mFinger.localPosition = pos;
                // Frames 0 to 11 map to indexes 0 to 3 in steps of three frames. The dots grow
                // every three frames and the cycle repeats every twelve.
                mTextLoading.text = TEXT_LOADINGS[(Time.frameCount % 12) / 3];
            }
        }
    }
}
