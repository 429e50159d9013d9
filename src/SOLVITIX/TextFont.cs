/*
 * Drives one or more paired TextMesh and MeshRenderer components as a single label, pushing size,
 * anchor, colour and text to every mesh. OnInit gives each mesh the CFont.FONT font and a material
 * that is loaded once and then shared by every instance. It then calls Refresh, which shows either
 * the stored text or a localized string looked up by ID. When a line width is set, Set wraps the
 * text by measuring the first renderer one character at a time, with rich-text tags taken out
 * during measurement and put back afterwards. StartTyping is a coroutine that reveals the text one
 * step per frame and shows each tagged span whole.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using System.Text;

namespace SOLVITIX
{
    [ExecuteInEditMode]
    public class TextFont : OBJ
    {
        [SerializeField]
        protected int mSize = 32;

        [SerializeField]
        protected TextAnchor mAnchor = TextAnchor.MiddleCenter;

        [TextArea]
        [SerializeField]
        private string mText = string.Empty;

        [SerializeField]
        protected Color mColor = Color.white;

        [SerializeField]
        protected MeshRenderer[] mMeshRenderers;

        [SerializeField]
        protected TextMesh[] mTextMeshs;

        /// <summary>
        /// Zero or less turns wrapping off in Set. Above zero, it is the largest width the first
        /// renderer's bounds may reach before a line break is inserted.
        /// </summary>
        [SerializeField]
        protected float mLineWidth;

        /// <summary>
        /// When above zero, Refresh shows the localized text for this ID instead of mText.
        /// </summary>
        [SerializeField]
        private int m_LocalizingTextID;

        /// <summary>
        /// Set at the end of OnInit, so that OnEnable only rebuilds text once the meshes have their
        /// font and material.
        /// </summary>
        private bool mIsInit;

        /// <summary>
        /// Shared by every instance. Set clears it before each use, so it holds no state between
        /// calls.
        /// </summary>
        static StringBuilder mStringBuilder = new StringBuilder(128);
        /// <summary>
        /// Loaded by the first OnInit and reused after that. It is assigned as sharedMaterial, so
        /// every TextFont renderer points at this one material.
        /// </summary>
        static Material mFontMaterial = null;

        #region PROPERTY
        public int SIZE
        {
            // Only updates the font size. Set is not re-run, so a wrapped layout keeps the line
            // breaks it got at the old size.
            set
            {
                mSize = value;
                for (int i = 0; i < mTextMeshs.Length; i++)
                {
                    mTextMeshs[i].fontSize = value;
                }
            }
            get { return mSize; }
        }

        /// <summary>
        /// Maps the anchor's column to the matching TextAlignment, e.g. UpperLeft gives Left. The
        /// row only goes to anchor.
        /// </summary>
        public TextAnchor ANCHOR
        {
            set
            {
                mAnchor = value;
                TextAlignment talign = TextAlignment.Center;

                switch (value)
                {
                    case TextAnchor.LowerLeft:
                    case TextAnchor.MiddleLeft:
                    case TextAnchor.UpperLeft:
                        talign = TextAlignment.Left;
                        break;

                    case TextAnchor.LowerCenter:
                    case TextAnchor.MiddleCenter:
                    case TextAnchor.UpperCenter:
                        break;

                    case TextAnchor.LowerRight:
                    case TextAnchor.MiddleRight:
                    case TextAnchor.UpperRight:
                        talign = TextAlignment.Right;
                        break;
                }

                for (int i = 0; i < mTextMeshs.Length; i++)
                {
                    mTextMeshs[i].alignment = talign;
                    mTextMeshs[i].anchor = value;
                }
            }

            get { return mAnchor; }
        }

        public float LINE_WIDTH
        {
            // Only stores the width. Wrapping changes on the next Set or Refresh.
            set { mLineWidth = value; }
            get { return mLineWidth; }
        }

        public string TEXT
        {
            set { Set(value); }
            get { return mText; }
        }

        public virtual Color COLOR
        {
            set
            {
                mColor = value;

                for (int i = 0; i < mTextMeshs.Length; i++)
                {
                    mTextMeshs[i].color = value;
                }
            }

            get { return mColor; }
        }

        public float ALPHA
        {
            set
            {
                // Values below zero are clamped to zero, and there is no upper clamp. Each mesh
                // keeps its own RGB, and mColor is left unchanged.
                if (value <= 0f)
                {
                    value = 0f;
                }

                for (int i = 0; i < mTextMeshs.Length; i++)
                {
                    Color c = mTextMeshs[i].color;
                    c.a = value;
                    mTextMeshs[i].color = c;
                }
            }

            get
            {
                // Reads only the first mesh, so the outline or shadow copies in subclasses may
                // differ.
                return mTextMeshs[0].color.a;
            }
        }

        /// <summary>
        /// Both sizes come from the first renderer's bounds box, so they reflect whatever Set last
        /// wrote to it.
        /// </summary>
        public float WIDTH { get { return mMeshRenderers[0].bounds.size.x; } }
        public float HEIGHT { get { return mMeshRenderers[0].bounds.size.y; } }
        #endregion

        protected override void OnInit()
        {
            Font f = CFont.FONT;

            // The material is only loaded when the static field is still null, and at that point
            // it takes the font's texture.
            if (mFontMaterial == null)
            {
                mFontMaterial = Resources.Load("Material/TextFontMaterial", typeof(Material)) as Material;
                mFontMaterial.mainTexture = f.material.mainTexture;
            }

            // Pairs mTextMeshs[i] with mMeshRenderers[i], so both arrays have to line up by index.
            for (int i = 0; i < mTextMeshs.Length; i++)
            {
                mTextMeshs[i].font = f;
                mMeshRenderers[i].sharedMaterial = mFontMaterial;
            }

            mIsInit = true;
            Refresh();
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

        public virtual void Set(string _text)
        {
            // Null becomes an empty string, so mText is never null after a Set.
            if (string.IsNullOrEmpty(_text))
            {
                _text = string.Empty;
            }

            mText = _text;

            // No line width means the text goes unchanged to every mesh.
            if (mLineWidth <= 0f)
            {
                for (int i = 0; i < mTextMeshs.Length; i++)
                {
                    mTextMeshs[i].text = _text;
                }
            }
            else
            {
                // The wrap pass builds plain text line by line in mStringBuilder and completed
                // lines in texts. It also records each tag and the offset where it belongs in the
                // final string.
                mStringBuilder.Remove(0, mStringBuilder.Length);

                string strWholeText = _text;
                int nWholeLen = strWholeText.Length;

                List<string> texts = new List<string>();
                List<int> tagsIndex = new List<int>();
                List<string> tags = new List<string>();

                // nTotalLength is the position in the final output, counting recorded tags and
                // inserted newlines as well as plain characters.
                int nTotalLength = 0;
                int nSubLength = 0;

                for (int i = 0; i < nWholeLen; i++)
                {
                    if (strWholeText[i] == '<')
                    {
                        int nEndIndex = strWholeText.IndexOf(">", i);

                        if (nEndIndex >= 0)
                        {
                            // Only tags that start with <color=, <size=, <b> or </ are pulled out,
                            // and only when a closing '>' exists. Any other '<' is measured as an
                            // ordinary character.
                            nSubLength = nEndIndex - i + 1;

                            // COLOR TAG
                            if (i + 7 < nWholeLen && strWholeText.Substring(i, 7) == "<color=")
                            {
                                tags.Add(strWholeText.Substring(i, nSubLength));
                                tagsIndex.Add(nTotalLength);
                                nTotalLength += nSubLength;
                                i += nSubLength - 1;
                                continue;
                            }
                            //SIZE TAG
                            else if (i + 6 < nWholeLen && strWholeText.Substring(i, 6) == "<size=")
                            {
                                tags.Add(strWholeText.Substring(i, nSubLength));
                                tagsIndex.Add(nTotalLength);
                                nTotalLength += nSubLength;
                                i += nSubLength - 1;
                                continue;
                            }
                            //BOLD TAG
                            else if (i + 3 < nWholeLen && strWholeText.Substring(i, 3) == "<b>")
                            {
                                tags.Add(strWholeText.Substring(i, nSubLength));
                                tagsIndex.Add(nTotalLength);
                                nTotalLength += nSubLength;
                                i += nSubLength - 1;
                                continue;
                            }
                            //END TAG
                            else if (i + 2 < nWholeLen && strWholeText.Substring(i, 2) == "</")
                            {
                                tags.Add(strWholeText.Substring(i, nSubLength));
                                tagsIndex.Add(nTotalLength);
                                nTotalLength += nSubLength;
                                i += nSubLength - 1;
                                continue;
                            }
                        }
                    }

                    if (i < nWholeLen)
                    {
                        mStringBuilder.Append(strWholeText[i]);
                    }

                    // The first mesh temporarily shows the plain text built so far, so that its
                    // renderer bounds give the current line's width.
                    mTextMeshs[0].text = mStringBuilder.ToString();

                    // When the newest character overflows, the line without it plus "\n" is saved.
                    // The builder keeps only that character, which starts the next line.
                    if (mMeshRenderers[0].bounds.size.x > mLineWidth)
                    {
                        string strAddLine = "\n";
                        texts.Add(mTextMeshs[0].text.Substring(0, mStringBuilder.Length - 1) + strAddLine);
                        mStringBuilder.Remove(0, mStringBuilder.Length - 1);
                        // Counts the inserted newline, so later tag offsets stay correct.
                        nTotalLength += strAddLine.Length;
                    }

                    // Counts the plain character just appended.
                    nTotalLength++;
                }

                // Whatever is still in the builder is the last, unfinished line.
                strWholeText = mStringBuilder.ToString();

                if (!string.IsNullOrEmpty(strWholeText))
                {
                    texts.Add(strWholeText);
                }

                mStringBuilder.Remove(0, mStringBuilder.Length);

                for (int i = 0; i < texts.Count; i++)
                {
                    mStringBuilder.Append(texts[i]);
                }

                // Tags are inserted in the order they were found, so each offset already includes
                // earlier tags. For "ab<b>c</b>", "<b>" goes in at 2 and "</b>" at 6, which
                // rebuilds "ab<b>c</b>".
                for (int i = 0; i < tagsIndex.Count; i++)
                {
                    mStringBuilder.Insert(tagsIndex[i], tags[i]);
                }

                string strFinalText = mStringBuilder.ToString();

                for (int i = 0; i < mTextMeshs.Length; i++)
                {
                    mTextMeshs[i].text = strFinalText;
                }
            }
        }

        /// <summary>
        /// A tagged span in the typed string: idx is where its opening tag starts, and len runs
        /// through its closing tag.
        /// </summary>
        public struct TextTyping
        {
            public int idx;
            public int len;
        }

        /// <summary>
        /// Each frame shows one more character of _text through Set. The spans found below make
        /// sure a color, size or bold section appears all at once and is never cut inside a tag.
        /// </summary>
        public IEnumerator StartTyping(string _text)
        {
            string strTemp = string.Empty;
            List<TextTyping> listTexts = new List<TextTyping>();
            int sidx = 0;

            while (true)
            {
                // Each loop finds a tag's spans from the opening tag through its matching closing
                // tag. The added 8, 7 and 4 are the lengths of "</color>", "</size>" and "</b>".
                int nStartIdx = _text.IndexOf("<color=", sidx);
                if (nStartIdx != -1)
                {
                    int nEndIdx = _text.IndexOf("</color>", nStartIdx);
                    strTemp = _text.Substring(nStartIdx, nEndIdx - nStartIdx + 8);
                    TextTyping t;
                    t = new TextTyping();
                    t.idx = nStartIdx;
                    t.len = strTemp.Length;
                    listTexts.Add(t);
                    sidx = nStartIdx + t.len;
                }
                else
                {
                    break;
                }
            }

            sidx = 0;

            while (true)
            {
                int nStartIdx = _text.IndexOf("<size=", sidx);
                if (nStartIdx != -1)
                {
                    int nEndIdx = _text.IndexOf("</size>", nStartIdx);
                    strTemp = _text.Substring(nStartIdx, nEndIdx - nStartIdx + 7);
                    TextTyping t;
                    t = new TextTyping();
                    t.idx = nStartIdx;
                    t.len = strTemp.Length;
                    listTexts.Add(t);
                    sidx = nStartIdx + t.len;
                }
                else
                {
                    break;
                }
            }

            sidx = 0;

            while (true)
            {
                int nStartIdx = _text.IndexOf("<b>", sidx);
                if (nStartIdx != -1)
                {
                    int nEndIdx = _text.IndexOf("</b>", nStartIdx);
                    strTemp = _text.Substring(nStartIdx, nEndIdx - nStartIdx + 4);
                    TextTyping t;
                    t = new TextTyping();
                    t.idx = nStartIdx;
                    t.len = strTemp.Length;
                    listTexts.Add(t);
                    sidx = nStartIdx + t.len;
                }
                else
                {
                    break;
                }
            }

            // Spans from the three tag kinds are merged into start order, so the reveal loop
            // checks them left to right.
            listTexts.Sort(Sorting);

            // Starts from an empty label.
            Set(string.Empty);

            int nShowLen = 0;

            while (true)
            {
                // Each step waits on EndOfFrame, so the reveal advances at most once per frame.
                yield return EndOfFrame;

                nShowLen++;

                // Ends one step after the full text has been shown.
                if (nShowLen > _text.Length)
                {
                    break;
                }

                if (listTexts.Count > 0)
                {
                    for (int i = 0; i < listTexts.Count; i++)
                    {
                        // If the reveal reaches into a span, it jumps past the span's length. For
                        // "a<b>c</b>" (span 1, length 8), the second step goes from 2 to 10, is
                        // clamped to 9, and the whole bold part appears together.
                        if (nShowLen - 1 >= listTexts[i].idx)
                        {
                            if (nShowLen < listTexts[i].idx + listTexts[i].len)
                            {
                                nShowLen += listTexts[i].len;
                                break;
                            }
                        }
                    }
                }

                if (nShowLen >= _text.Length)
                {
                    nShowLen = _text.Length;
                }

                Set(_text.Substring(0, nShowLen));
            }

            yield return null;
        }

        public void StopTyping()
        {
            // Stops every coroutine on this component, not only the typing one.
            StopAllCoroutines();
        }

        static int Sorting(TextTyping _h1, TextTyping _h2)
        {
            if (_h1.idx < _h2.idx)
            {
                return -1;
            }

            return 1;
        }

        public void Refresh()
        {
            // An ID of zero or less re-applies the stored text. Otherwise the localized string
            // replaces what is shown, while mText becomes that string through Set.
            if (m_LocalizingTextID <= 0)
            {
                Set(mText);
            }
            else
            {
                Set(TextData.GetText(m_LocalizingTextID));
            }
        }
    }
}
