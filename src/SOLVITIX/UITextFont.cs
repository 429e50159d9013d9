/*
 * Wraps a UI Text component. On init it applies CFont.FONT when both that font and the Text exist,
 * then shows the localized string for its ID. Setting ID, enabling again after init, and Resume
 * all re-run Refresh. Refresh leaves the text unchanged when the ID is zero or less, so TEXT can
 * then be set directly without being overwritten.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SOLVITIX
{
    [ExecuteInEditMode]
    public class UITextFont : OBJ
    {
        [SerializeField]
        private int m_LocalizingTextID;

        private Text mText;
        private bool mIsInit;

        #region PROPERTY
        public int ID
        {
            get { return m_LocalizingTextID; }
            set
            {
                m_LocalizingTextID = value;
                Refresh();
            }
        }

        public string TEXT
        {
            // With a positive ID, the next Refresh replaces whatever is written here.
            set { mText.text = value; }
            get { return mText.text; }
        }

        public float WIDTH { get { return mText.preferredWidth; } }
        public float HEIGHT { get { return mText.preferredHeight; } }

        public float ALPHA
        {
            set
            {
                // Changes only alpha and keeps the current RGB.
                Color c = mText.color;
                c.a = value;
                mText.color = c;
            }
        }
        #endregion

        protected override void OnInit()
        {
            mText = GetComponent<Text>();

            if (mText != null && CFont.FONT != null)
            {
                mText.font = CFont.FONT;
            }

            mIsInit = true;
            Refresh();
        }

        protected override void OnFree()
        {
            base.OnFree();

            mText = null;
        }

        void OnEnable()
        {
            if (mIsInit)
            {
                Refresh();
            }
        }

        public override void Resume()
        {
            base.Resume();

            Refresh();
        }

        public void Refresh()
        {
            if (m_LocalizingTextID <= 0)
            {
                return;
            }

            mText.text = TextData.GetText(m_LocalizingTextID);
        }
    }
}
