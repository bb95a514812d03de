// Stand-in for the BlurOptimizedCamera image effect: renders nothing; keeps whether it was asked to blur (Blur) or
// to sharpen again (UnBlur). Own code.
using UnityEngine;

public class BlurOptimizedCamera : MonoBehaviour
{
	/// <summary>True once Blur was asked for, until UnBlur.</summary>
	public bool IsBlurred { get; private set; }

	public void Blur(float time) { IsBlurred = true; }

	public void UnBlur(float time) { IsBlurred = false; }
}
