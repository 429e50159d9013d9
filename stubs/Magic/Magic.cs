// Stand-in for the Magic plugin (namespace Magic): store links and the resource keys src names.
using UnityEngine;

namespace Magic
{
	public static class Wand
	{
		// The store's rating page.
		public static void OpenRate(string _url)
		{
			Application.OpenURL(_url);
		}

		// The developer's other games, or a promoted game.
		public static void OpenGmg(string _url)
		{
			Application.OpenURL(_url);
		}
	}

	public enum eResKey
	{
		ef_lockon00,
	}
}
