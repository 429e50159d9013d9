/*
 * Builds a two-column grid of language buttons and stores the chosen language in PlayerData. Init
 * reuses the prefab for the first button and clones it for the rest. ClickButton moves the check
 * mark and previews the title in the new language. ClickBack loads the chosen language's text,
 * refreshes the title and saves before closing.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVITIX
{
    public class PopupLanguage : Popup
    {
        [SerializeField]
        private UITextFont mTextTitle; //== for changing language
        [SerializeField]
        private RectTransform mButtonPrefab;

        List<LanguageButton> mButtons;

        const float BUTTON_POS_X = 135f;
        const float BUTTON_START_Y = 250f;
        const float BUTTON_OFFSET_Y = 85f;

        protected override void OnFree()
        {
            base.OnFree();

            if (mButtons != null)
                mButtons.Clear();
            mButtons = null;
        }

        public void Init()
        {
            Init(false, null);

            // The button count is fixed at 14, which gives seven rows.
            int language_cnt = 14;

            if (mButtons != null)
                mButtons.Clear();
            else mButtons = new List<LanguageButton>();

            var btn_obj = mButtonPrefab;

            for (int i = 0; i < language_cnt; i++)
            {
                if (i > 0)
                {
                    btn_obj = GameObject.Instantiate(mButtonPrefab);
                    btn_obj.SetParent(mButtonPrefab.parent);
                }

                float x = (i % 2 == 0) ? -BUTTON_POS_X : BUTTON_POS_X;
                // Even indexes go left and odd ones right, and each pair drops one row. Index 5
                // sits at x 135 and y 250 - 85*2 = 80.
                float y = BUTTON_START_Y - BUTTON_OFFSET_Y * (i / 2);
                btn_obj.localPosition = new Vector3(x, y, 0f);
                btn_obj.localScale = Vector3.one;

                LanguageButton button = btn_obj.GetComponent<LanguageButton>();

                button.Set(i, false, ClickButton);

                mButtons.Add(button);
            }

            // Button ids start at zero and the language enum starts at 1. The stored value is
            // shifted down by one here and up by one in ClickButton.
            mButtons[(int)(PlayerData.LANGUAGE - 1)].IsCheck = true;
        }

        void ClickButton(int _id)
        {
            PlayerData.LANGUAGE = (eLANGUAGE_TYPE)(_id + 1);

            for (int i = 0; i < mButtons.Count; i++)
            {
                if (i == _id)
                    mButtons[i].IsCheck = true;
                else mButtons[i].IsCheck = false;
            }

            mTextTitle.TEXT = TextData.GetLanguageText(PlayerData.LANGUAGE);
        }

        public override void ClickBack()
        {
            TextData.Load(PlayerData.LANGUAGE);
            mTextTitle.Refresh();

            PlayerData.Save();

            base.ClickBack();
        }
    }
}
