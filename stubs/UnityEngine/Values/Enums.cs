// Stand-in for the Unity engine enums used by the game's rendering and text code.
namespace UnityEngine
{
	public enum SpriteAlignment { Center = 0, TopLeft = 1, TopCenter = 2, TopRight = 3, LeftCenter = 4, RightCenter = 5, BottomLeft = 6, BottomCenter = 7, BottomRight = 8 }
	public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
	public enum TextAlignment { Left, Center, Right }
	public enum TextureFormat { Alpha8 = 1, RGBA32 = 4 }
	public enum ParticleSystemStopBehavior { StopEmitting }
}
