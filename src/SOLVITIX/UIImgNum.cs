/*
 * Renders a number string as a row of UI Image children, one per character, with an optional
 * leading plus or multiply sign. The transforms in mObjs and their Image components in mRenderers
 * stay aligned by index. ResetComponent rebuilds both lists from the container's children and
 * measures the digit size from the zero sprite. Set adds prefab copies when the pool is too small,
 * lays characters left to right, hides unused entries and passes the total width to CheckAlign.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace SOLVITIX
{
    public class UIImgNum : ImgNum
    {
        private List<Image> mRenderers = new List<Image>();

        public override Color COLOR
        {
            set
            {
                for (int i = 0; i < mRenderers.Count; i++)
                {
                    mRenderers[i].color = value;
                }
            }
        }

        public override float WIDTH
        {
            get { return mWidth; }
        }

        public override float HEIGHT
        {
            // Scales mFontSize by 0.01, so 50 gives 0.5.
            get { return mFontSize * 0.01f; }
        }

        protected override void OnInit()
        {
            base.OnInit();

            ResetComponent();
        }

        protected override void OnFree()
        {
            // Sprite references are cleared before the list is emptied and dropped, and only then
            // does the base free.
            if (mRenderers != null)
            {
                for (int i = 0; i < mRenderers.Count; i++)
                {
                    mRenderers[i].sprite = null;
                }

                mRenderers.Clear();
            }

            mRenderers = null;

            base.OnFree();
        }

        public override void Set(eDISP_TYPE _dispType, string _str, float _xoffset)
        {
            if (string.IsNullOrEmpty(_str))
            {
                SetZero();
                return;
            }

            int len = _str.Length;
            float xoff = 0f;
            Vector3 v3New = Vector3.zero;
            int nAddIndex = 0;
            // The step per digit is the digit width plus extra spacing. A width of 40 with offset
            // 2 gives 42 per digit and 21 for a comma.
            float fsize = mSize.x + _xoffset;

            // A sign takes slot 0, so len counts it and nAddIndex shifts slot i back to character
            // i minus one.
            if (_dispType == eDISP_TYPE.PLUS)
            {
                nAddIndex = 1;
                xoff += fsize;
                len++;

                mRenderers[0].sprite = mSpritePlus;
                mRenderers[0].SetNativeSize();
                mRenderers[0].GetComponent<RectTransform>().pivot = new Vector2(0f, 0f);
            }
            else if (_dispType == eDISP_TYPE.MULTIPLY)
            {
                nAddIndex = 1;
                xoff += fsize;
                len++;

                mRenderers[0].sprite = mSpriteMultiply;
                mRenderers[0].SetNativeSize();
                mRenderers[0].GetComponent<RectTransform>().pivot = new Vector2(0f, 0f);
            }

            Transform tr = mPrefab;

            // The pool only grows. New copies keep the prefab's scale and position, and an Image
            // is recorded for each one.
            if (mObjs.Count < len)
            {
                int nCount = len - mObjs.Count;

                for (int i = 0; i < nCount; i++)
                {
                    tr = Instantiate(mPrefab, mContainer);
                    tr.localScale = mPrefab.localScale;
                    tr.localPosition = mPrefab.localPosition;
                    mObjs.Add(tr);
                    mRenderers.Add(tr.GetComponent<Image>());
                }
            }

            for (int i = nAddIndex; i < len; i++)
            {
                // Subtracting 48 turns '0' to '9' into sprite indices 0 to 9. Characters other than
                // digits or commas would index outside that range.
                int nIndex = _str[i - nAddIndex] - 48;
                tr = mObjs[i];
                tr.gameObject.SetActive(true);
                v3New = tr.localPosition;
                v3New.x = xoff;
                tr.localPosition = v3New;

                // A comma uses half a step and a vertically centred pivot.
                if (_str[i - nAddIndex] == ',')
                {
                    mRenderers[i].sprite = mSpriteComma;
                    mRenderers[i].SetNativeSize();
                    mRenderers[i].GetComponent<RectTransform>().pivot = new Vector2(0f, 0.5f);
                    xoff += fsize * 0.5f;
                }
                else
                {
                    mRenderers[i].sprite = mSpriteNums[nIndex];
                    mRenderers[i].SetNativeSize();
                    mRenderers[i].GetComponent<RectTransform>().pivot = new Vector2(0f, 0f);
                    xoff += fsize;
                }
            }

            // Slots beyond this string are hidden, not removed, so they can be reused later.
            for (int i = len; i < mObjs.Count; i++)
            {
                mObjs[i].gameObject.SetActive(false);
            }

            // Total advance of the row. For example, "1,000" at 40 per digit is 4 times 40 plus
            // 20, which gives 180, and a sign adds 40 more.
            mWidth = xoff;
            CheckAlign(mWidth, mSize.y);
        }

        /// <summary>
        /// Shows only the first slot, with the zero sprite, and the width of one digit.
        /// </summary>
        protected override void SetZero()
        {
            mObjs[0].gameObject.SetActive(true);
            mRenderers[0].sprite = mSpriteNums[0];
            mRenderers[0].SetNativeSize();

            for (int i = 1; i < mObjs.Count; i++)
            {
                mObjs[i].gameObject.SetActive(false);
            }

            mWidth = mSize.x;
            CheckAlign(mWidth, mSize.y);
        }

        protected override void ResetComponent()
        {
            mObjs.Clear();
            mRenderers.Clear();

            for (int i = 0; i < mContainer.childCount; i++)
            {
                Transform tr = mContainer.GetChild(i);
                mObjs.Add(tr);
                mRenderers.Add(tr.GetComponent<Image>());
            }

            // Scales the zero sprite's bounds by 100, so 0.4 by 0.6 becomes 40 by 60.
            mSize = mSpriteNums[0].bounds.size * 100f;
        }
    }
}
