// Stand-in for UnityEngine.Camera (Unity engine): keeps its settings, draws nothing, and maps between screen,
// viewport and world points (orthographic by default here, as all of this game's cameras are; perspective also handled).
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		[SerializeField] bool m_Orthographic = true;
		[SerializeField] float m_OrthographicSize = 6.4f;
		[SerializeField] float m_FieldOfView = 60f;
		[SerializeField] float m_Depth;
		[SerializeField] int m_CullingMask = -1;
		[SerializeField] Rect m_Rect = new Rect(0, 0, 1, 1);
		RenderTexture mTargetTexture;
		float mAspect = -1f;

		public bool orthographic { get { return m_Orthographic; } set { m_Orthographic = value; } }
		public float orthographicSize { get { return m_OrthographicSize; } set { m_OrthographicSize = value; } }
		public float depth { get { return m_Depth; } set { m_Depth = value; } }
		public int cullingMask { get { return m_CullingMask; } set { m_CullingMask = value; } }
		public RenderTexture targetTexture { get { return mTargetTexture; } set { mTargetTexture = value; } }

		/// <summary>Width / height of the view (follows the target unless set).</summary>
		public float aspect
		{
			get { return mAspect > 0 ? mAspect : (pixelHeight > 0 ? (float)pixelWidth / pixelHeight : 1f); }
			set { mAspect = value; }
		}

		float TargetWidth { get { return mTargetTexture != null ? mTargetTexture.width : Screen.width; } }
		float TargetHeight { get { return mTargetTexture != null ? mTargetTexture.height : Screen.height; } }

		public Rect pixelRect
		{
			get { return new Rect(m_Rect.x * TargetWidth, m_Rect.y * TargetHeight, m_Rect.width * TargetWidth, m_Rect.height * TargetHeight); }
		}
		public int pixelWidth { get { return (int)Math.Round(pixelRect.width); } }
		public int pixelHeight { get { return (int)Math.Round(pixelRect.height); } }

		/// <summary>No drawing happens here.</summary>
		public void Render() { }

		/// <summary>The first enabled camera on an active object tagged "MainCamera", or null.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in Object.FindObjectsOfType<Camera>())
					if (c != null && c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera") return c;
				return null;
			}
		}

		/// <summary>The enabled cameras on active objects.</summary>
		public static Camera[] allCameras
		{
			get { return Object.FindObjectsOfType<Camera>().Where(c => c != null && c.enabled && c.gameObject.activeInHierarchy).ToArray(); }
		}

		// Camera space: the camera looks along its local +z; x right, y up.
		WorldXform Pose()
		{
			WorldXform w = WorldXform.Of(transform);
			w.ax = Unit(w.ax); w.ay = Unit(w.ay); w.az = Unit(w.az);
			return w;
		}

		static Vector3 Unit(Vector3 v)
		{
			float l = (float)Math.Sqrt(v.x * v.x + v.y * v.y + v.z * v.z);
			return l > 1e-9f ? new Vector3(v.x / l, v.y / l, v.z / l) : v;
		}

		/// <summary>Screen pixels (z = distance in front of the camera) to a world point.</summary>
		public Vector3 ScreenToWorldPoint(Vector3 position)
		{
			Rect pr = pixelRect;
			float vx = pr.width != 0 ? (position.x - pr.x) / pr.width : 0, vy = pr.height != 0 ? (position.y - pr.y) / pr.height : 0;
			return ViewportToWorldPoint(new Vector3(vx, vy, position.z));
		}

		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			float halfH = m_Orthographic ? m_OrthographicSize : position.z * (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);
			float halfW = halfH * aspect;
			return Pose().Point(new Vector3((position.x * 2 - 1) * halfW, (position.y * 2 - 1) * halfH, position.z));
		}

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			WorldXform p = Pose();
			Vector3 d = new Vector3(position.x - p.t.x, position.y - p.t.y, position.z - p.t.z);
			// The pose's axes are orthonormal, so the inverse is the transpose.
			float lx = d.x * p.ax.x + d.y * p.ax.y + d.z * p.ax.z, ly = d.x * p.ay.x + d.y * p.ay.y + d.z * p.ay.z, lz = d.x * p.az.x + d.y * p.az.y + d.z * p.az.z;
			float halfH = m_Orthographic ? m_OrthographicSize : Math.Abs(lz) * (float)Math.Tan(m_FieldOfView * Math.PI / 360.0);
			float halfW = halfH * aspect;
			return new Vector3(halfW != 0 ? (lx / halfW + 1) * 0.5f : 0, halfH != 0 ? (ly / halfH + 1) * 0.5f : 0, lz);
		}

		public Vector3 WorldToScreenPoint(Vector3 position)
		{
			Vector3 v = WorldToViewportPoint(position);
			Rect pr = pixelRect;
			return new Vector3(pr.x + v.x * pr.width, pr.y + v.y * pr.height, v.z);
		}

		/// <summary>Cameras that take pointer events, highest depth first (the mouse messages' order).</summary>
		internal static List<Camera> EventCameras()
		{
			return allCameras.Where(c => c.targetTexture == null).OrderByDescending(c => c.depth).ToList();
		}
	}
}
