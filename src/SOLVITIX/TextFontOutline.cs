/*
 * Treats the first TextMesh as the face and the later ones as outline copies. COLOR tints only
 * index 0, and COLOR_OUTLINE tints index 1 onward.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class TextFontOutline : TextFont
    {
        [SerializeField]
        private Color mColorOutline = Color.black;

        #region PROPERTY
        public override Color COLOR
        {
            set
            {
                mColor = value;
                mTextMeshs[0].color = value;
            }

            get { return mColor; }
        }

        public Color COLOR_OUTLINE
        {
            set 
            { 
                mColorOutline = value;

                for (int i = 1; i < mTextMeshs.Length; i++)
                {
                    mTextMeshs[i].color = value;
                }
            }

            get { return mColorOutline; }
        }
        #endregion
    }
}
