/*
 * Writes the shadow colour only to the last TextMesh. The inherited COLOR setter still tints every
 * mesh, including that last one.
 */
using UnityEngine;

namespace SOLVITIX
{
    public class TextFontShadow : TextFont
    {
        [SerializeField]
        private Color mColorShadow = Color.black;

        #region PROPERTY
        public Color COLOR_SHADOW
        {
            set
            {
                mColorShadow = value;
                mTextMeshs[mTextMeshs.Length - 1].color = value;
            }

            get { return mColorShadow; }
        }
        #endregion
    }
}
