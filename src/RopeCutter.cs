using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// The knife. While the mouse button is held, the way the pointer moved since the last frame is a
/// cut: a rope of MainController.instance.chainHolders with a link within reach of that segment is
/// cut at that link. Cutting is off until Enable, for the seconds given to Disable, and while the
/// game lacks priority or interaction, and while a slider is dragged.
/// </summary>
public class RopeCutter : MonoBehaviour
{
	public static RopeCutter instance;

	public Action<Transform> onCutRope;

	bool isEnabled;
	float disabledUntil;
	bool dragging;
	Vector2 lastPoint;

	void Awake()
	{
		instance = this;
	}

	public void Enable()
	{
		isEnabled = true;
		disabledUntil = 0;
	}

	/// <summary>
	/// Stops cutting for the given seconds, e.g. so the tap that pops a bubble cuts nothing.
	/// </summary>
	public void Disable(float seconds)
	{
		disabledUntil = Time.time + seconds;
	}

	void Update()
	{
		if (!Input.GetMouseButton(0))
		{
			dragging = false;
			return;
		}

		Vector2 point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		if (dragging && CanCut())
		{
			Cut(lastPoint, point);
		}
		lastPoint = point;
		dragging = true;
	}

	bool CanCut()
	{
		if (!isEnabled || Time.time < disabledUntil || GameState.usingSlider)
			return false;
		return TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() && TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed();
	}

	/// <summary>
	/// Cuts each rope at its first link the segment passes. The list is copied because the cut's
	/// listeners remove the rope from it.
	/// </summary>
	void Cut(Vector2 from, Vector2 to)
	{
		foreach (Transform chainHolder in new List<Transform>(MainController.instance.chainHolders))
		{
			foreach (Transform link in chainHolder)
			{
				if (DistanceToSegment(link.position, from, to) <= LinkRadius(link))
				{
					CutRope(chainHolder, link);
					break;
				}
			}
		}
	}

	/// <summary>
	/// The link's joint goes and the cut is raised once. The links stay, so the cut's listeners can
	/// let the freed part follow the candy.
	/// </summary>
	void CutRope(Transform chainHolder, Transform link)
	{
		HingeJoint2D joint = link.GetComponent<HingeJoint2D>();
		if (joint != null)
			Destroy(joint);
		if (onCutRope != null) onCutRope(chainHolder);
	}

	static float LinkRadius(Transform link)
	{
		Vector3 scale = link.lossyScale;
		return link.GetComponent<CircleCollider2D>().radius * Mathf.Max(Mathf.Abs(scale.x), Mathf.Abs(scale.y));
	}

	static float DistanceToSegment(Vector2 point, Vector2 a, Vector2 b)
	{
		Vector2 ab = b - a;
		float lengthSquared = ab.sqrMagnitude;
		float t = lengthSquared > 0 ? Mathf.Clamp01(Vector2.Dot(point - a, ab) / lengthSquared) : 0;
		return Vector2.Distance(point, a + ab * t);
	}
}
