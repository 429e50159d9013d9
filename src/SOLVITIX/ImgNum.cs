/*
 * Draws a number as a row of sprite children, one per character, using digit, comma, plus and
 * multiply sprites from an atlas. OnInit loads the sprites and adopts mContainer's existing
 * children as the glyph pool through ResetComponent, which also measures the digit size. It then
 * scales the row to the font size. Every Set overload ends in the string version, which grows the
 * pool from mPrefab, lays characters out left to right, hides unused glyphs, records the width and
 * shifts the container for alignment.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SOLVITIX {
	[ExecuteInEditMode]
	public class ImgNum : OBJ
	{
		public enum eDISP_TYPE
		{
			NORMAL, PLUS, MULTIPLY
		}

		#region SERIALIZABLE
		/// <summary>
		/// PLUS and MULTIPLY put a sign sprite in slot 0 ahead of the number; NORMAL draws the
		/// string alone.
		/// </summary>
		[SerializeField] protected eDISP_TYPE mDISP_TYPE;
		[SerializeField] protected Transform mContainer;
		[SerializeField] protected Transform mPrefab;
		/// <summary>
		/// When empty, OnInit uses its default atlas path.
		/// </summary>
		[SerializeField] protected string mAtlasPath = string.Empty;
		[SerializeField] protected SpriteAlignment mAlign;
		[SerializeField] protected float mXOffset;

		[SerializeField] protected int mNum;
		[SerializeField] protected bool mCurrency;

		[SerializeField] protected float mFontSize = 32.0f;
		[SerializeField] protected Color mColor = Color.white;
		#endregion SERIALIZABLE

		/// <summary>
		/// Tints only the glyphs pooled at this moment; glyphs that Set clones later keep the
		/// prefab color.
		/// </summary>
		public virtual Color COLOR
		{
			set
			{
				for(int i = 0 ; i < mSpriteRenderers.Count ; i++ )
				{
					mSpriteRenderers[i].color = value;
				}
			}
		}

		/// <summary>
		/// Bounds of the digit-0 sprite times 100, set in ResetComponent; layout multiplies by 0.01
		/// to get back to local units.
		/// </summary>
		protected Vector2 mSize = Vector2.one;
		protected float mWidth = 0;

		public virtual float WIDTH
		{
			get { return mWidth; }
		}

		public virtual float HEIGHT
		{
			get { return mFontSize * 0.01f; }
		}

		protected List<Transform> mObjs = new List<Transform>();
		/// <summary>
		/// Kept parallel to mObjs, so index i is the renderer of mObjs[i].
		/// </summary>
		private List<SpriteRenderer> mSpriteRenderers = new List<SpriteRenderer>();

		protected Sprite[] mSpriteNums;
		protected Sprite mSpriteComma;
		protected Sprite mSpritePlus;
		protected Sprite mSpriteMultiply;

		protected override void OnInit()
		{
			base.OnInit();

			if (string.IsNullOrEmpty(mAtlasPath))
			{
				mAtlasPath = "Image/number_atlas";
			}

			// Names use a two-digit index, so digit 7 loads "string07".
			mSpriteNums = new Sprite[10];

			for (int i = 0; i < mSpriteNums.Length; i++)
			{
				mSpriteNums[i] = ResMgr.LoadSprite(mAtlasPath, string.Format("string{0:D2}", i));
			}

			mSpriteComma = ResMgr.LoadSprite(mAtlasPath, "string12");
			mSpritePlus = ResMgr.LoadSprite(mAtlasPath, "string10");
			mSpriteMultiply = ResMgr.LoadSprite(mAtlasPath, "string11");

			// ResetComponent needs mSpriteNums[0] to measure mSize, and SetFontSize needs mSize,
			// so this order is required.
			ResetComponent();
			SetFontSize(mFontSize);
		}

		protected override void OnFree()
		{
			base.OnFree();

			if(mSpriteRenderers != null)
			{
				for(int i = 0 ; i < mSpriteRenderers.Count ; i++ )
				{
					mSpriteRenderers[i].sprite = null;
				}

				mSpriteRenderers.Clear();
			}

			// Both lists end up null, so Set must not be called after OnFree.
			mSpriteRenderers = null;
			

			if(mObjs != null)
			{
				for(int i = 0 ; i < mObjs.Count ; i++ )
				{
					if( mObjs[i] != null)
					{
						Destroy( mObjs[i].gameObject );
					}

					mObjs[i] = null;
				}

				mObjs.Clear();
			}

			mObjs = null;

			if(mSpriteNums != null )
			{
				for(int i = 0 ; i <mSpriteNums.Length ; i++ )
				{
					mSpriteNums[i] = null;
				}
			}

			mSpriteNums = null;

			mSpriteComma    = null;
			mSpritePlus     = null;
			mSpriteMultiply = null;
		}

		public void Set(string _str)
		{
			Set(mDISP_TYPE, _str, mXOffset);
		}

		public void Set(long _n)
		{
			Set(mDISP_TYPE, _n, mCurrency, mXOffset);
		}

		public void Set(long _n, float _xoffset)
		{
			Set(mDISP_TYPE, _n, mCurrency, _xoffset);
		}

		public void Set(long _n, bool _currency)
		{
			Set(mDISP_TYPE, _n, _currency, mXOffset);
		}

		public void Set(long _n, bool _currency, float _xoffset)
		{
			Set(mDISP_TYPE, _n, _currency, _xoffset);
		}

		public void Set(eDISP_TYPE _dispType, long _n, bool _currency, float _xoffset)
		{
			// Zero and negative values display a single 0.
			if (_n <= 0)
			{
				SetZero();
				return;
			}

			string str = string.Empty;

			if (_currency)
			{
				// "#,#0" groups thousands: 1234567 becomes "1,234,567".
				str = _n.ToString("#,#0");
			}
			else
			{
				str = _n.ToString();
			}

			Set(_dispType, str, _xoffset);
		}

		public virtual void Set(eDISP_TYPE _dispType, string _str, float _xoffset)
		{
			if (string.IsNullOrEmpty(_str))
			{
				SetZero();
				return;
			}

			int length = _str.Length;
			float xx = 0;
			Vector3 pos = Vector3.zero;

			int tmpLengthOffset = 0;
			// Each digit advances by this step and a comma by half of it. With mSize.x 40 and
			// offset 0 the step is 0.4, so "1,234" puts glyphs at 0, 0.4, 0.6, 1.0 and 1.4, giving
			// a width of 1.8.
			float offsetMagnitude = (mSize.x + _xoffset) * 0.01f;

			// The sign takes slot 0 at x 0, and every character moves one slot along. Slot 0 must
			// already exist, so mContainer needs at least one child.
			if (_dispType == eDISP_TYPE.PLUS)
			{
				tmpLengthOffset = 1;
				xx += offsetMagnitude;
				length += 1;
				mSpriteRenderers[0].sprite = mSpritePlus;
			}
			else if (_dispType == eDISP_TYPE.MULTIPLY)
			{
				tmpLengthOffset = 1;
				xx += offsetMagnitude;
				length += 1;
				mSpriteRenderers[0].sprite = mSpriteMultiply;
			}

			Transform tmpTransform = mPrefab;

			// The pool only grows; surplus glyphs are later hidden, never destroyed.
			if (mObjs.Count < length)
			{
				int count = length - mObjs.Count;

				for (int i = 0; i < count; i++)
				{
					tmpTransform = GameObject.Instantiate(mPrefab, mContainer);

					tmpTransform.localScale = mPrefab.localScale;
					tmpTransform.localPosition = mPrefab.localPosition;

					mObjs.Add(tmpTransform);
					mSpriteRenderers.Add(tmpTransform.GetComponent<SpriteRenderer>());
				}
			}

			for (int i = tmpLengthOffset; i < length; i++)
			{
				// Subtracting 48 ('0') turns a digit character into its sprite index, so _str may
				// contain only digits and commas.
				int num = _str[i - tmpLengthOffset] - 48;
				tmpTransform = mObjs[i];
				tmpTransform.gameObject.SetActive(true);

				pos = tmpTransform.localPosition;
				pos.x = xx;
				tmpTransform.localPosition = pos;

				if (_str[i - tmpLengthOffset] == ',')
				{
					mSpriteRenderers[i].sprite = mSpriteComma;
					xx += offsetMagnitude * 0.5f;
				}
				else
				{
					mSpriteRenderers[i].sprite = mSpriteNums[num];
					xx += offsetMagnitude;
				}
			}

			for (int i = length; i < mObjs.Count; i++)
			{
				mObjs[i].gameObject.SetActive(false);
			}

			mWidth = xx;

			CheckAlign(mWidth, mSize.y * 0.01f);
		}

		/// <summary>
		/// The row is drawn from x 0 to _w. Left alignment gives x 0, center gives -w/2 and right
		/// gives -w; top gives y -h, middle -h/2 and bottom 0. Any other value, including Center,
		/// centers both axes.
		/// </summary>
		protected void CheckAlign(float _w, float _h)
		{
			Vector3 pos = mContainer.localPosition;

			if (mAlign == SpriteAlignment.TopLeft)
			{
				pos.x = 0;
				pos.y = -_h;
			}
			else if (mAlign == SpriteAlignment.TopCenter)
			{
				pos.x = -_w * 0.5f;
				pos.y = -_h;
			}
			else if (mAlign == SpriteAlignment.TopRight)
			{
				pos.x = -_w;
				pos.y = -_h;
			}

			else if (mAlign == SpriteAlignment.LeftCenter)
			{
				pos.x = 0;
				pos.y = -_h * 0.5f;
			}
			else if (mAlign == SpriteAlignment.RightCenter)
			{
				pos.x = -_w;
				pos.y = -_h * 0.5f;
			}

			else if (mAlign == SpriteAlignment.BottomLeft)
			{
				pos.x = 0;
				pos.y = 0;
			}
			else if (mAlign == SpriteAlignment.BottomCenter)
			{
				pos.x = -_w * 0.5f;
				pos.y = 0;
			}
			else if (mAlign == SpriteAlignment.BottomRight)
			{
				pos.x = -_w;
				pos.y = 0;
			}

			else
			{
				// 중앙(SpriteAlignment.Center)
				pos.x = -_w * 0.5f;
				pos.y = -_h * 0.5f;
			}

			mContainer.localPosition = pos;
		}

		/// <summary>
		/// Scales so the digit height maps to _size: a 32-high digit with _size 64 gives a scale of
		/// 2.
		/// </summary>
		public void SetFontSize(float _size)
		{
			mFontSize = _size;

			float delta = _size / mSize.y;

			this.SCALE = new Vector2(delta, delta);
		}

		/// <summary>
		/// Shows digit 0 in slot 0 and hides the rest, so the width is one digit. This needs at
		/// least one pooled glyph.
		/// </summary>
		protected virtual void SetZero()
		{
			mObjs[0].gameObject.SetActive(true);
			mSpriteRenderers[0].sprite = mSpriteNums[0];

			for (int i = 1; i < mObjs.Count; i++)
			{
				mObjs[i].gameObject.SetActive(false);
			}

			mWidth = mSize.x * 0.01f;

			CheckAlign(mWidth, mSize.y * 0.01f);
		}

		/// <summary>
		/// Rebuilds the pool from the container's current children, in child order.
		/// </summary>
		protected virtual void ResetComponent()
		{
			mObjs.Clear();
			mSpriteRenderers.Clear();

			for (int i = 0; i < mContainer.childCount; i++)
			{
				Transform tr = mContainer.GetChild(i);
				mObjs.Add(tr);
				mSpriteRenderers.Add(tr.GetComponent<SpriteRenderer>());
			}

			mSize = mSpriteNums[0].bounds.size * 100f;
		}
	}

}
