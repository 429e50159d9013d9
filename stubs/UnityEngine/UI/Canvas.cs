// Stand-in for UnityEngine.Canvas (Unity UI): keeps its sorting order; nothing is drawn.
namespace UnityEngine
{
	[RequireComponent(typeof(RectTransform))]
	public class Canvas : Behaviour
	{
		[SerializeField] int m_SortingOrder;

		public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
	}
}
