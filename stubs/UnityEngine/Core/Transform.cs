// Stand-in for UnityEngine.Transform and RectTransform (Unity engine): the hierarchy (parent, children, sibling
// order, Find) and local/world position, rotation and scale through the parent chain.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum Space { World = 0, Self = 1 }

	public class Transform : Component, IEnumerable
	{
		internal Transform mParent;
		internal readonly List<Transform> mChildren = new List<Transform>();
		internal Vector3 mLocalPosition = new Vector3(0f, 0f, 0f);
		internal Quaternion mLocalRotation = Quaternion.identity;
		internal Vector3 mLocalScale = new Vector3(1f, 1f, 1f);

		internal Transform() { }

		// ---- hierarchy --------------------------------------------------------------------------
		public Transform parent { get { return mParent; } set { SetParent(value, true); } }
		public Transform root { get { Transform t = this; while (t.mParent != null) t = t.mParent; return t; } }
		public int childCount { get { return mChildren.Count; } }
		public Transform GetChild(int index)
		{
			if (index < 0 || index >= mChildren.Count) throw new UnityException("Transform child out of bounds");
			return mChildren[index];
		}
		/// <summary>
		/// Enumerates a copy of the child list taken when the loop starts, so children that are
		/// reparented, added or removed during a foreach still come out as they were; Unity's
		/// enumerator reads the live children by index, so detaching one there skips the next.
		/// </summary>
		public IEnumerator GetEnumerator() { return mChildren.ToArray().GetEnumerator(); }

		public void SetParent(Transform p) { SetParent(p, true); }
		public void SetParent(Transform p, bool worldPositionStays)
		{
			if (!IsAlive(p)) p = null;
			if (ReferenceEquals(p, mParent)) return;
			for (Transform t = p; t != null; t = t.mParent)
				if (ReferenceEquals(t, this)) { Debug.LogError("SetParent: a transform cannot be parented to its own child"); return; }
			Vector3 wp = position, ws = lossyScale;
			Quaternion wr = rotation;
			if (mParent != null) mParent.mChildren.Remove(this); else Engine.RemoveRoot(gameObject);
			mParent = p;
			if (p != null)
			{
				p.mChildren.Add(this);
				bool template = p.gameObject.mTemplate;
				foreach (GameObject g in GameObject.Walk(gameObject, true)) g.mTemplate = template;
			}
			else Engine.AddRoot(gameObject);
			if (worldPositionStays)
			{
				position = wp;
				rotation = wr;
				Vector3 ps = p == null ? Vector3.one : p.lossyScale;
				mLocalScale = new Vector3(Div(ws.x, ps.x), Div(ws.y, ps.y), Div(ws.z, ps.z));
			}
			Engine.Sync(gameObject);
		}

		public Transform Find(string n)
		{
			Transform t = this;
			foreach (string part in n.Split('/'))
			{
				Transform next = null;
				foreach (Transform c in t.mChildren) if (c.gameObject.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}

		List<Transform> Siblings { get { return mParent != null ? mParent.mChildren : null; } }
		public void SetSiblingIndex(int index)
		{
			List<Transform> s = Siblings;
			if (s == null) { Engine.SetRootIndex(gameObject, index); return; }
			s.Remove(this);
			s.Insert(index < 0 ? 0 : index > s.Count ? s.Count : index, this);
		}
		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }

		// ---- position, rotation, scale ----------------------------------------------------------
		public Vector3 localPosition { get { return mLocalPosition; } set { mLocalPosition = value; } }
		public Quaternion localRotation { get { return mLocalRotation; } set { mLocalRotation = value; } }
		public Vector3 localScale { get { return mLocalScale; } set { mLocalScale = value; } }
		public Vector3 localEulerAngles { get { return mLocalRotation.eulerAngles; } set { mLocalRotation = Quaternion.Euler(value); } }

		public Vector3 position
		{
			get { return mParent == null ? mLocalPosition : mParent.TransformPoint(mLocalPosition); }
			set { mLocalPosition = mParent == null ? value : mParent.InverseTransformPoint(value); }
		}
		public Quaternion rotation
		{
			get { return mParent == null ? mLocalRotation : mParent.rotation * mLocalRotation; }
			set { mLocalRotation = mParent == null ? value : Quaternion.Inverse(mParent.rotation) * value; }
		}
		/// <summary>World scale as the product of the local scales (rotation skew left out).</summary>
		public Vector3 lossyScale { get { return mParent == null ? mLocalScale : Vector3.Scale(mParent.lossyScale, mLocalScale); } }

		public Vector3 TransformPoint(Vector3 p)
		{
			Vector3 v = mLocalPosition + mLocalRotation * Vector3.Scale(mLocalScale, p);
			return mParent == null ? v : mParent.TransformPoint(v);
		}
		public Vector3 InverseTransformPoint(Vector3 p)
		{
			Vector3 v = Quaternion.Inverse(mLocalRotation) * ((mParent == null ? p : mParent.InverseTransformPoint(p)) - mLocalPosition);
			return new Vector3(Div(v.x, mLocalScale.x), Div(v.y, mLocalScale.y), Div(v.z, mLocalScale.z));
		}
		static float Div(float a, float b) { return b == 0f ? 0f : a / b; }

		public void Rotate(Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate(Vector3 axis, float angle, Space relativeTo) { Turn(Quaternion.AngleAxis(angle, axis), relativeTo); }
		void Turn(Quaternion q, Space relativeTo)
		{
			if (relativeTo == Space.Self) mLocalRotation = (mLocalRotation * q).normalized;
			else rotation = (q * rotation).normalized;
		}
	}

	/// <summary>UI transform: size and pivot on top of Transform; the anchored position is the local x/y.</summary>
	public sealed class RectTransform : Transform
	{
		internal RectTransform() { }

		public Vector2 sizeDelta { get; set; } = new Vector2(100f, 100f);
		public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
		public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
		/// <summary>Size from sizeDelta plus the stretched share of a RectTransform parent, placed around the pivot.</summary>
		public Rect rect
		{
			get
			{
				float w = sizeDelta.x, h = sizeDelta.y;
				if (mParent is RectTransform p && anchorMin != anchorMax)
				{
					Rect pr = p.rect;
					w += pr.width * (anchorMax.x - anchorMin.x);
					h += pr.height * (anchorMax.y - anchorMin.y);
				}
				return new Rect(-pivot.x * w, -pivot.y * h, w, h);
			}
		}
	}

	public class UnityException : System.Exception
	{
		public UnityException(string message) : base(message) { }
	}
}
