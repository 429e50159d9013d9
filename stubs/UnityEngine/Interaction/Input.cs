// Stand-in for UnityEngine.Input and KeyCode (Unity engine), fed by UnityEngine.Headless.PlayerInput; also Unity's
// mouse-message dispatch (OnMouseDown / OnMouseDrag / OnMouseUpAsButton / OnMouseUp to the collider under the pointer).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public enum KeyCode
	{
		Return = 13, Escape = 27, Space = 32,
	}

	public static class Input
	{
		internal enum PointerKind { Down, Move, Up }
		internal struct PointerEvent { public PointerKind kind; public float x, y; }

		// Queued by PlayerInput; OnFrameStart applies one pointer event and one key press per frame.
		internal static readonly Queue<PointerEvent> sPointerQueue = new Queue<PointerEvent>();
		internal static readonly Queue<KeyCode> sKeyQueue = new Queue<KeyCode>();
		internal static bool sQueuedHeld;

		static Vector3 sMouse;
		static readonly bool[] sHeld = new bool[3], sDown = new bool[3], sUp = new bool[3];
		static readonly HashSet<KeyCode> sKeyUp = new HashSet<KeyCode>();
		static readonly List<KeyCode> sKeyRelease = new List<KeyCode>();
		static GameObject sMouseTarget;

		public static bool multiTouchEnabled { get; set; } = true;

		/// <summary>The pointer in screen pixels (0..Screen.width, 0..Screen.height), z = 0.</summary>
		public static Vector3 mousePosition { get { return sMouse; } internal set { sMouse = value; } }

		public static bool GetMouseButtonDown(int button) { return button >= 0 && button < 3 && sDown[button]; }
		public static bool GetMouseButtonUp(int button) { return button >= 0 && button < 3 && sUp[button]; }

		public static bool GetKeyUp(KeyCode key) { return sKeyUp.Contains(key); }

		/// <summary>Clears every key, button, queued event, the mouse target and the web requests in flight.</summary>
		internal static void ResetState()
		{
			sPointerQueue.Clear(); sKeyQueue.Clear(); sQueuedHeld = false;
			sMouse = new Vector3(0, 0, 0);
			for (int i = 0; i < 3; i++) sHeld[i] = sDown[i] = sUp[i] = false;
			sKeyUp.Clear(); sKeyRelease.Clear();
			sMouseTarget = null;
			multiTouchEnabled = true;
			Networking.WebShared.Forget();
		}

		/// <summary>Called by the frame loop before Start/Update: completes the web requests sent so far (WebShared.Settle),
		/// applies this frame's input and sends the mouse messages.</summary>
		internal static void OnFrameStart()
		{
			Networking.WebShared.Settle();
			for (int i = 0; i < 3; i++) sDown[i] = sUp[i] = false;
			sKeyUp.Clear();

			// A key pressed last frame is released this frame.
			sKeyUp.UnionWith(sKeyRelease);
			sKeyRelease.Clear();
			if (sKeyQueue.Count > 0) sKeyRelease.Add(sKeyQueue.Dequeue());

			if (sPointerQueue.Count > 0)
			{
				PointerEvent e = sPointerQueue.Dequeue();
				if (e.kind != PointerKind.Up) sMouse = new Vector3(e.x, e.y, 0);
				if (e.kind == PointerKind.Down && !sHeld[0]) { sHeld[0] = true; sDown[0] = true; }
				else if (e.kind == PointerKind.Up && sHeld[0]) { sHeld[0] = false; sUp[0] = true; }
			}

			DispatchMouse();
		}

		static void DispatchMouse()
		{
			if (sDown[0])
			{
				sMouseTarget = PickUnderPointer();
				if (sMouseTarget != null) Send(sMouseTarget, "OnMouseDown");
			}
			else if (sUp[0])
			{
				GameObject target = sMouseTarget;
				sMouseTarget = null;
				if (target != null)
				{
					// UpAsButton comes before Up, as in Unity (the game's Button depends on this order).
					if (PickUnderPointer() == target) Send(target, "OnMouseUpAsButton");
					if (target != null) Send(target, "OnMouseUp");
				}
			}
			else if (sHeld[0] && sMouseTarget != null)
			{
				Send(sMouseTarget, "OnMouseDrag");
			}
		}

		internal static void Send(GameObject go, string message)
		{
			if (go != null) go.SendMessage(message, SendMessageOptions.DontRequireReceiver);
		}

		/// <summary>
		/// The object whose collider is under the pointer: cameras by depth (highest first), colliders on a layer in the
		/// camera's culling mask (never "Ignore Raycast"); among them the one nearest the camera (smallest z), ties to the later.
		/// </summary>
		internal static GameObject PickUnderPointer()
		{
			foreach (Camera cam in Camera.EventCameras())
			{
				Rect pr = cam.pixelRect;
				if (sMouse.x < pr.x || sMouse.y < pr.y || sMouse.x > pr.x + pr.width || sMouse.y > pr.y + pr.height) continue;
				Vector3 w = cam.ScreenToWorldPoint(new Vector3(sMouse.x, sMouse.y, -cam.transform.position.z));
				int mask = cam.cullingMask & ~(1 << 2);
				Collider2D best = null;
				float bestZ = 0;
				foreach (Collider2D c in Physics2D.Query(mask, (col, xf) => col.ContainsPoint(xf, w.x, w.y)))
				{
					float z = c.transform.position.z;
					if (best == null || z <= bestZ) { best = c; bestZ = z; }
				}
				if (best != null) return best.gameObject;
			}
			return null;
		}
	}
}

namespace UnityEngine.Headless
{
	/// <summary>
	/// Player input as the host and tests issue it. Pointer events queue and take effect one per frame, in order, at the
	/// start of the frame (Touch = move there and press button 0; Move; Release); a Key press is down for one frame and
	/// up the next. Click acts at once on the named object.
	/// </summary>
	public static class PlayerInput
	{
		/// <summary>Queues: the pointer moves to (x, y) screen pixels and button 0 goes down (after a release if it was held).</summary>
		public static void Touch(float x, float y)
		{
			if (Input.sQueuedHeld) Enqueue(Input.PointerKind.Up, 0, 0);
			Enqueue(Input.PointerKind.Down, x, y);
			Input.sQueuedHeld = true;
		}

		/// <summary>Queues a pointer move to (x, y) screen pixels (a drag while the button is held).</summary>
		public static void Move(float x, float y) { Enqueue(Input.PointerKind.Move, x, y); }

		/// <summary>Queues the release of button 0 (nothing if it is not held).</summary>
		public static void Release()
		{
			if (!Input.sQueuedHeld) return;
			Enqueue(Input.PointerKind.Up, 0, 0);
			Input.sQueuedHeld = false;
		}

		/// <summary>Queues Touch at (x1, y1) then `steps` moves evenly to (x2, y2); the button stays held (call Release).</summary>
		public static void Drag(float x1, float y1, float x2, float y2, int steps = 5)
		{
			Touch(x1, y1);
			if (steps < 1) steps = 1;
			for (int i = 1; i <= steps; i++) Move(x1 + (x2 - x1) * i / steps, y1 + (y2 - y1) * i / steps);
		}

		/// <summary>Queues a key press: down on one frame, GetKeyUp true on the next.</summary>
		public static void Key(KeyCode key) { Input.sKeyQueue.Enqueue(key); }

		/// <summary>
		/// Presses and releases the object at once: an interactable UI Button's onClick, else OnMouseDown,
		/// OnMouseUpAsButton and OnMouseUp sent to it (the pointer is put over the object first, via Camera.main).
		/// Returns false when the object is missing or inactive, or nothing on it takes a click.
		/// </summary>
		public static bool Click(GameObject go)
		{
			if (go == null || !go.activeInHierarchy) return false;
			UI.Button button = go.GetComponent<UI.Button>();
			if (button != null && button.IsInteractable())
			{
				try { button.onClick.Invoke(); }
				catch (Exception e) { Debug.LogException(e is TargetInvocationException && e.InnerException != null ? e.InnerException : e); }
				return true;
			}

			Camera cam = Camera.main;
			if (cam != null)
			{
				Collider2D col = go.GetComponent<Collider2D>();
				Vector3 p = col != null ? col.bounds.center : go.transform.position;
				Vector3 s = cam.WorldToScreenPoint(p);
				Input.mousePosition = new Vector3(s.x, s.y, 0);
			}
			bool handled = false;
			foreach (MonoBehaviour mb in go.GetComponents<MonoBehaviour>())
				foreach (string m in new[] { "OnMouseDown", "OnMouseUpAsButton", "OnMouseUp" })
					handled |= Engine.FindMethod(mb.GetType(), m, -1) != null;
			Input.Send(go, "OnMouseDown");
			Input.Send(go, "OnMouseUpAsButton");
			Input.Send(go, "OnMouseUp");
			return handled;
		}

		static void Enqueue(Input.PointerKind kind, float x, float y)
		{
			Input.sPointerQueue.Enqueue(new Input.PointerEvent { kind = kind, x = x, y = y });
		}
	}
}
