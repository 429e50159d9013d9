// Stand-in for UnityEngine.UI.Selectable and Button (Unity UI). A press reaches a Button through
// UnityEngine.Headless.PlayerInput.Click (onClick.Invoke when interactable); there is no UI raycasting here.
using System;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform))]
	public class Selectable : UIBehaviour
	{
		[SerializeField] bool m_Interactable = true;

		public virtual bool IsInteractable() { return m_Interactable && isActiveAndEnabled; }
	}

	public class Button : Selectable
	{
		[Serializable]
		public class ButtonClickedEvent : UnityEvent { }

		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();

		public ButtonClickedEvent onClick { get { return m_OnClick; } set { m_OnClick = value; } }
	}
}
