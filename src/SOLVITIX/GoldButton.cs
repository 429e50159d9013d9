/*
 * Displays PlayerData.GOLD through its image-number widget, refreshed at start and on every
 * resume.
 */
using UnityEngine;

namespace SOLVITIX
{
	public class GoldButton : OBJ
	{
		[SerializeField]
		private UIImgNum	mImgNumGold;


		void Start()
		{
			Refresh();
		}
		
		public override void Resume ()
		{
			base.Resume ();
			Refresh();
		}
		
		public void Refresh()
		{
			mImgNumGold.Set(PlayerData.GOLD);
		}
	}
}
