// Stand-in for the Unity engine's Camera, Canvas, CanvasGroup and RectTransformUtility (UnityEngine): real projections and screen/viewport/world conversions from the camera's transform and the screen size; nothing is rendered.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum RenderingPath { UsePlayerSettings = -1, VertexLit = 0, Forward = 1, DeferredLighting = 2, DeferredShading = 3 }
	[System.Flags] public enum DepthTextureMode { None = 0, Depth = 1, DepthNormals = 2, MotionVectors = 4 }

	public sealed class Camera : Behaviour
	{
		static readonly List<Camera> s_Cameras = new List<Camera>();

		float m_Aspect = -1f;
		Matrix4x4? m_Projection, m_WorldToCamera;

		public Camera() { s_Cameras.Add(this); }

		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		public RenderTexture targetTexture;
		public DepthTextureMode depthTextureMode;

		public static Camera main
		{
			get
			{
				s_Cameras.RemoveAll(c => c == null);
				foreach (Camera c in s_Cameras)
					if (c.isActiveAndEnabled && c.CompareTag("MainCamera")) return c;
				return null;
			}
		}

		/// <summary>
		/// This is always Forward, whatever the camera and project settings are, unlike Unity,
		/// where the rendering path in use depends on them.
		/// </summary>
		public RenderingPath actualRenderingPath { get { return RenderingPath.Forward; } }

		public Rect pixelRect
		{
			get
			{
				float w = targetTexture != null ? targetTexture.width : Screen.width, h = targetTexture != null ? targetTexture.height : Screen.height;
				float xMin = Mathf.Clamp01(rect.xMin), yMin = Mathf.Clamp01(rect.yMin), xMax = Mathf.Clamp01(rect.xMax), yMax = Mathf.Clamp01(rect.yMax);
				return new Rect(xMin * w, yMin * h, (xMax - xMin) * w, (yMax - yMin) * h);
			}
		}

		public int pixelWidth { get { return Mathf.RoundToInt(pixelRect.width); } }
		public int pixelHeight { get { return Mathf.RoundToInt(pixelRect.height); } }

		public float aspect
		{
			get
			{
				if (m_Aspect > 0f) return m_Aspect;
				Rect r = pixelRect;
				return r.height > 0f ? r.width / r.height : 1f;
			}
			set { m_Aspect = value; }
		}

		public Matrix4x4 projectionMatrix
		{
			get
			{
				if (m_Projection.HasValue) return m_Projection.Value;
				if (!orthographic) return Matrix4x4.Perspective(fieldOfView, aspect, nearClipPlane, farClipPlane);
				float halfWidth = orthographicSize * aspect;
				return Matrix4x4.Ortho(-halfWidth, halfWidth, -orthographicSize, orthographicSize, nearClipPlane, farClipPlane);
			}
			set { m_Projection = value; }
		}

		public void ResetProjectionMatrix() { m_Projection = null; }

		public Matrix4x4 worldToCameraMatrix
		{
			get { return m_WorldToCamera ?? Matrix4x4.TRS(transform.position, transform.rotation, new Vector3(1f, 1f, -1f)).inverse; }
			set { m_WorldToCamera = value; }
		}

		public void ResetWorldToCameraMatrix() { m_WorldToCamera = null; }

		public Matrix4x4 cameraToWorldMatrix { get { return worldToCameraMatrix.inverse; } }

		public Vector3 WorldToViewportPoint(Vector3 position)
		{
			Vector3 cam = worldToCameraMatrix.MultiplyPoint(position);
			Vector4 clip = projectionMatrix * new Vector4(cam.x, cam.y, cam.z, 1f);
			float w = clip.w != 0f ? clip.w : 1f;
			return new Vector3((clip.x / w + 1f) * 0.5f, (clip.y / w + 1f) * 0.5f, -cam.z);
		}

		// The point at distance position.z in front of the camera on the line that projects to the viewport point.
		public Vector3 ViewportToWorldPoint(Vector3 position)
		{
			Matrix4x4 unproject = projectionMatrix.inverse;
			float x = position.x * 2f - 1f, y = position.y * 2f - 1f;
			Vector3 near = unproject.MultiplyPoint(new Vector3(x, y, -1f)), far = unproject.MultiplyPoint(new Vector3(x, y, 1f));
			float t = far.z != near.z ? (-position.z - near.z) / (far.z - near.z) : 0f;
			return cameraToWorldMatrix.MultiplyPoint(near + (far - near) * t);
		}

		public Vector3 ScreenToViewportPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3((position.x - r.x) / r.width, (position.y - r.y) / r.height, position.z);
		}

		public Vector3 ViewportToScreenPoint(Vector3 position)
		{
			Rect r = pixelRect;
			return new Vector3(position.x * r.width + r.x, position.y * r.height + r.y, position.z);
		}

		public Vector3 WorldToScreenPoint(Vector3 position) { return ViewportToScreenPoint(WorldToViewportPoint(position)); }
		public Vector3 ScreenToWorldPoint(Vector3 position) { return ViewportToWorldPoint(ScreenToViewportPoint(position)); }

		public Ray ViewportPointToRay(Vector3 position)
		{
			Vector3 origin = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
			Vector3 further = ViewportToWorldPoint(new Vector3(position.x, position.y, nearClipPlane + 1f));
			return new Ray(origin, further - origin);
		}

		public Ray ScreenPointToRay(Vector3 position) { return ViewportPointToRay(ScreenToViewportPoint(position)); }
	}

	public sealed class Canvas : Behaviour
	{
		public float scaleFactor = 1f;
		public float referencePixelsPerUnit = 100f;
	}

	public sealed class CanvasGroup : Behaviour
	{
		public float alpha = 1f;
		public bool blocksRaycasts = true;
	}

	public sealed class RectTransformUtility
	{
		public static Vector2 WorldToScreenPoint(Camera cam, Vector3 worldPoint)
		{
			if (cam == null) return new Vector2(worldPoint.x, worldPoint.y);
			return cam.WorldToScreenPoint(worldPoint);
		}

		// Without a camera the rectangle lies in screen space (an overlay canvas): screen pixels are world units.
		public static bool ScreenPointToLocalPointInRectangle(RectTransform rect, Vector2 screenPoint, Camera cam, out Vector2 localPoint)
		{
			localPoint = Vector2.zero;
			Ray ray = cam == null ? new Ray(new Vector3(screenPoint.x, screenPoint.y, -100f), Vector3.forward) : cam.ScreenPointToRay(screenPoint);
			Plane plane = new Plane(rect.rotation * Vector3.back, rect.position);
			float enter;
			if (!plane.Raycast(ray, out enter)) return false;
			localPoint = rect.InverseTransformPoint(ray.GetPoint(enter));
			return true;
		}

		public static bool RectangleContainsScreenPoint(RectTransform rect, Vector2 screenPoint, Camera cam)
		{
			Vector2 local;
			if (!ScreenPointToLocalPointInRectangle(rect, screenPoint, cam, out local)) return false;
			Rect r = rect.rect;
			return local.x >= r.xMin && local.x < r.xMax && local.y >= r.yMin && local.y < r.yMax;
		}
	}
}
