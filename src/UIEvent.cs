using UnityEngine;
using System;

/// <summary>
/// Sits on a gadget's touch collider and reports presses to the gadget (Blower, Bubble).
/// </summary>
public class UIEvent : MonoBehaviour
{
	public Action onMouseDown;

	void OnMouseDown()
	{
		if (onMouseDown != null) onMouseDown();
	}
}
