// Stand-in for the Unity engine (UnityEngine.dll): Camera with real screen/viewport/world arithmetic at its transform (orthographic or perspective).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public bool orthographic;
		public float orthographicSize = 5f;
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public float depth;
		/// <summary>
		/// Only stored here: nothing culls by it, whereas Unity skips drawing objects on a layer
		/// beyond that layer's distance.
		/// </summary>
		public float[] layerCullDistances = new float[32];

		// The camera fills the screen.
		public float aspect { get { return Screen.height > 0 ? (float)Screen.width / Screen.height : 1f; } }

		// Enabled cameras on active objects, lowest depth first.
		public static Camera[] allCameras
		{
			get
			{
				var list = new List<Camera>();
				foreach (Object o in FindObjectsOfType(typeof(Camera)))
				{
					Camera c = (Camera)o;
					if (c.enabled && c.gameObject != null && c.gameObject.activeInHierarchy) list.Add(c);
				}
				list.Sort((a, b) => a.depth.CompareTo(b.depth));
				return list.ToArray();
			}
		}
		// The first enabled camera tagged "MainCamera", else the first enabled camera.
		public static Camera main
		{
			// Unity returns null when no enabled camera is tagged MainCamera; this stub falls back
			// to the first enabled camera.
			get
			{
				Camera[] all = allCameras;
				foreach (Camera c in all) if (c.gameObject.CompareTag("MainCamera")) return c;
				return all.Length > 0 ? all[0] : null;
			}
		}

		// Half extents of the view at distance z in front of the camera.
		Vector2 HalfExtents(float z)
		{
			float hh = orthographic ? orthographicSize : (float)Math.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad) * z;
			return new Vector2(hh * aspect, hh);
		}
		Vector3 Pos { get { return transform != null ? transform.position : Vector3.zero; } }
		Quaternion Rot { get { return transform != null ? transform.rotation : Quaternion.identity; } }

		public Vector3 ViewportToWorldPoint(Vector3 v)
		{
			Vector2 e = HalfExtents(v.z);
			Vector3 local = new Vector3((v.x * 2f - 1f) * e.x, (v.y * 2f - 1f) * e.y, v.z);
			return Pos + Rot * local;
		}
		public Vector3 WorldToViewportPoint(Vector3 w)
		{
			Vector3 local = Quaternion.Inverse(Rot) * (w - Pos);
			Vector2 e = HalfExtents(local.z);
			if (e.x == 0 || e.y == 0) return new Vector3(0.5f, 0.5f, local.z);
			return new Vector3(local.x / e.x * 0.5f + 0.5f, local.y / e.y * 0.5f + 0.5f, local.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 s) { return new Vector3(s.x / Screen.width, s.y / Screen.height, s.z); }
		public Vector3 ViewportToScreenPoint(Vector3 v) { return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z); }
		public Vector3 ScreenToWorldPoint(Vector3 s) { return ViewportToWorldPoint(ScreenToViewportPoint(s)); }
		public Vector3 WorldToScreenPoint(Vector3 w) { return ViewportToScreenPoint(WorldToViewportPoint(w)); }
		public Ray ViewportPointToRay(Vector3 v)
		{
			if (orthographic)
				return new Ray(ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane)), Rot * Vector3.forward);
			Vector3 near = ViewportToWorldPoint(new Vector3(v.x, v.y, nearClipPlane));
			return new Ray(near, near - Pos);
		}
		public Ray ScreenPointToRay(Vector3 s) { return ViewportPointToRay(ScreenToViewportPoint(s)); }
	}
}
