// Stand-in for 2D Toolkit (tk2d): cameras, anchors, UI manager, UI audio, mask, layout. Plain components, no rendering.
using System;
using UnityEngine;

// A 2D camera laid out for its native resolution (960 x 640 unless set), at one pixel a unit.
public class tk2dCamera : MonoBehaviour
{
	public int nativeResolutionWidth = 960;
	public int nativeResolutionHeight = 640;
	float zoomFactor = 1;

	public Camera ScreenCamera { get { return GetComponent<Camera>(); } }
	public Vector2 NativeResolution { get { return new Vector2(nativeResolutionWidth, nativeResolutionHeight); } }
	public Vector2 TargetResolution { get { return new Vector2(Screen.width, Screen.height); } }
	public float ZoomFactor { get { return zoomFactor; } set { zoomFactor = value; } }

	void OnEnable() { UpdateCameraMatrix(); }

	// Sets the camera to show the native resolution at one pixel a unit, divided by the zoom.
	public void UpdateCameraMatrix()
	{
		Camera cam = ScreenCamera;
		if (cam == null) return;
		cam.orthographic = true;
		cam.orthographicSize = nativeResolutionHeight / 2f / zoomFactor;
	}

	// The visible area in world units, centred on the camera.
	public Rect ScreenExtents
	{
		get
		{
			float w = nativeResolutionWidth / zoomFactor, h = nativeResolutionHeight / zoomFactor;
			return new Rect(-w / 2, -h / 2, w, h);
		}
	}
}

public class tk2dCameraAnchor : MonoBehaviour
{
	Camera anchorCamera;

	public Camera AnchorCamera { get { return anchorCamera; } set { anchorCamera = value; } }
}

public class tk2dUICamera : MonoBehaviour
{
	public int raycastLayerMask = -1;

	public Camera HostCamera { get { return GetComponent<Camera>(); } }
	public int FilteredMask { get { return raycastLayerMask; } }
}

// The scene's UI manager: PressedUIItem and OnAnyPress during a press (tk2dUIItem.SimulateClick), OnInputUpdate each frame.
public class tk2dUIManager : MonoBehaviour
{
	tk2dUIItem pressedUIItem;

	public event Action OnAnyPress;
	public event Action OnInputUpdate;

	// The one in the scene, or null.
	public static tk2dUIManager Instance { get { return FindObjectOfType<tk2dUIManager>(); } }
	public static tk2dUIManager Instance__NoCreate { get { return Instance; } }

	public tk2dUIItem PressedUIItem { get { return pressedUIItem; } }

	internal void Press(tk2dUIItem item)
	{
		pressedUIItem = item;
		if (OnAnyPress != null) OnAnyPress();
	}

	internal void Release(tk2dUIItem item)
	{
		if (pressedUIItem == item) pressedUIItem = null;
	}

	void Update()
	{
		if (OnInputUpdate != null) OnInputUpdate();
	}
}

// Plays the UI click sounds through its AudioSource; made on first use when the scene has none.
public class tk2dUIAudioManager : MonoBehaviour
{
	public static tk2dUIAudioManager Instance
	{
		get
		{
			tk2dUIAudioManager found = FindObjectOfType<tk2dUIAudioManager>();
			if (found == null) found = new GameObject("tk2dUIAudioManager").AddComponent<tk2dUIAudioManager>();
			return found;
		}
	}

	void Awake()
	{
		if (GetComponent<AudioSource>() == null) gameObject.AddComponent<AudioSource>();
	}
}

public class tk2dUIMask : MonoBehaviour
{
	Vector2 _size = new Vector2(1, 1);

	public Vector2 size { get { return _size; } set { _size = value; } }
}

public class tk2dUILayout : MonoBehaviour
{
	// (change of the lower-left corner, change of the upper-right corner)
	public event Action<Vector3, Vector3> OnReshape;
}

namespace tk2dRuntime.TileMap
{
	// src imports this namespace and uses nothing from it; an empty namespace is not seen from another assembly.
	internal static class NamespaceMarker { }
}
