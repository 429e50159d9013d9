// Stand-in for UnityEngine.Canvas and RenderMode (Unity UI): keeps its settings; nothing is drawn.
namespace UnityEngine
{
	public enum RenderMode { ScreenSpaceOverlay = 0, ScreenSpaceCamera = 1, WorldSpace = 2 }

	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		[SerializeField] int m_SortingOrder;
		[SerializeField] RenderMode m_RenderMode = RenderMode.ScreenSpaceOverlay;
		[SerializeField] bool m_OverrideSorting;
		[SerializeField] float m_PlaneDistance = 100f;
		[SerializeField] Camera mWorldCamera;

		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
		public RenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }
		public bool overrideSorting { get { return m_OverrideSorting; } set { m_OverrideSorting = value; } }
		public float planeDistance { get { return m_PlaneDistance; } set { m_PlaneDistance = value; } }
		public Camera worldCamera { get { return mWorldCamera; } set { mWorldCamera = value; } }
	}
}
