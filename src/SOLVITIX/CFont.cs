/*
 * Provides one shared 16-point OS font, built lazily: FONT calls Init when none exists, and Init
 * destroys any earlier font, then takes the first installed name holding one of three sans
 * markers, else Arial.
 */
using UnityEngine;
using System;

namespace SOLVITIX {
	public class CFont : MonoBehaviour {
		// Android 4.0 ICS 최적의 폰트
		static Font mFont = null;

		public static Font FONT
		{
			get
			{
				if (mFont == null)
					Init();
				return mFont;
			}
		}

		public static void Init()
		{
			if (mFont != null)
				Destroy(mFont);
			mFont = null;

			var fonts = Font.GetOSInstalledFontNames();
			for (int i = 0; i < fonts.Length; ++i)
			{
				var fontName = fonts[i].ToLower();
				if (fontName.IndexOf("droid sans") >= 0 || fontName.IndexOf("sans-serif") >= 0 || fontName.IndexOf("noto") >= 0)
				{
					mFont = Font.CreateDynamicFontFromOSFont(fonts[i], 16);
					return;
				}
			}

			mFont = Font.CreateDynamicFontFromOSFont("Arial", 16);
		}
	}
}
