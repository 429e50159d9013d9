// Stand-in for UnityEngine.EventSystems.UIBehaviour and EventSystem (Unity UI): EventSystem.current is the most
// recently enabled event system that is still active and enabled. No pointer raycasting into the UI happens here.
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public abstract class UIBehaviour : MonoBehaviour
	{
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> sEnabled = new List<EventSystem>();

		[SerializeField] int m_DragThreshold = 10;

		/// <summary>Pixels the pointer may move before a press counts as a drag.</summary>
		public int pixelDragThreshold { get { return m_DragThreshold; } set { m_DragThreshold = value; } }

		public static EventSystem current
		{
			get
			{
				sEnabled.RemoveAll(e => e == null);
				for (int i = sEnabled.Count - 1; i >= 0; i--)
					if (sEnabled[i].isActiveAndEnabled) return sEnabled[i];
				// Not yet told of an OnEnable: the last live one in the scene.
				EventSystem found = null;
				foreach (EventSystem e in FindObjectsOfType<EventSystem>())
					if (e != null && e.isActiveAndEnabled) found = e;
				return found;
			}
			set
			{
				if (value == null) return;
				sEnabled.Remove(value);
				sEnabled.Add(value);
			}
		}

		protected virtual void OnEnable() { current = this; }
		protected virtual void OnDisable() { sEnabled.Remove(this); }
	}
}
