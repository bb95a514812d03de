// Stand-in for the BlurOptimizedCamera image effect: renders nothing; keeps its blur amount, which moves to 1
// (Blur) or 0 (UnBlur) over the given time. Own code.
using System;
using UnityEngine;

public class BlurOptimizedCamera : MonoBehaviour
{
	/// <summary>0 = sharp, 1 = fully blurred.</summary>
	public float blurAmount;
	float fadeTime;

	/// <summary>True once Blur was asked for, until UnBlur.</summary>
	public bool IsBlurred { get; private set; }

	public void Blur(float time) { Fade(true, time); }

	public void UnBlur(float time) { Fade(false, time); }

	void Fade(bool blurred, float time)
	{
		IsBlurred = blurred;
		fadeTime = time;
		if (time <= 0f) blurAmount = blurred ? 1f : 0f;
	}

	void Update()
	{
		float target = IsBlurred ? 1f : 0f;
		if (blurAmount == target) return;
		float step = fadeTime > 0f ? Time.deltaTime / fadeTime : 1f;
		blurAmount = target > blurAmount ? Math.Min(target, blurAmount + step) : Math.Max(target, blurAmount - step);
	}
}
