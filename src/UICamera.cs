using UnityEngine;
using System;

/// <summary>
/// The UI camera. It exposes the virtual layout size the UI is designed for (200 layout units per
/// world unit), the view size in world units, and a notice when the screen size changes.
/// </summary>
public class UICamera : MonoBehaviour
{
	public static UICamera instance;

	public float virtualWidth = 1080;
	public float virtualHeight = 1920;

	public Action onScreenSizeChanged;

	Camera cam;
	int screenWidth, screenHeight;

	public bool landscape
	{
		get { return Screen.width > Screen.height; }
	}

	void Awake()
	{
		instance = this;
		cam = GetComponent<Camera>();
		screenWidth = Screen.width;
		screenHeight = Screen.height;
	}

	void Update()
	{
		if (Screen.width != screenWidth || Screen.height != screenHeight)
		{
			screenWidth = Screen.width;
			screenHeight = Screen.height;
			if (onScreenSizeChanged != null) onScreenSizeChanged();
		}
	}

	/// <summary>
	/// Width of the view in world units, e.g. size 4.8 on a 9:16 screen gives 5.4.
	/// </summary>
	public float GetWidth()
	{
		return cam.orthographicSize * 2 * cam.aspect;
	}

	public float GetHeight()
	{
		return cam.orthographicSize * 2;
	}
}
