using UnityEngine;

namespace SOLVITIX
{
	/// <summary>
	/// One of the launcher's item buttons: shows the item's icon and stock, and a tap on its
	/// collider hands the item type to the click callback.
	/// </summary>
	public class ItemButton : OBJ
	{
		[SerializeField]
		SpriteRenderer		mImgIcon;
		[SerializeField]
		ImgNum				mImgNumCnt;

		eITEM_TYPE						mType;
		System.Action<eITEM_TYPE>		mOnClick;

		protected override void OnFree()
		{
			base.OnFree();

			mOnClick = null;
		}

		public void Set(eITEM_TYPE _type, int _cnt, System.Action<eITEM_TYPE> _onClick)
		{
			mType = _type;
			mOnClick = _onClick;

			mImgIcon.sprite = ItemData.GetIcon(_type);

			SetCnt(_cnt);
		}

		public void SetCnt(int _cnt)
		{
			mImgNumCnt.Set(_cnt);
		}

		/// <summary>
		/// Sent when a press on this button's collider is released over it.
		/// </summary>
		void OnMouseUpAsButton()
		{
			if (mOnClick != null)
				mOnClick(mType);
		}
	}
}
