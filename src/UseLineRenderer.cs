using UnityEngine;

/// <summary>
/// Sits on a rope's chain holder and draws the rope as one line through its links (the holder's
/// children, in order), using the holder's LineRenderer.
/// </summary>
public class UseLineRenderer : MonoBehaviour
{
	LineRenderer line;

	void Awake()
	{
		line = GetComponent<LineRenderer>();
		UpdateLine();
	}

	void LateUpdate()
	{
		UpdateLine();
	}

	void UpdateLine()
	{
		if (line == null)
			return;
		line.positionCount = transform.childCount;
		for (int i = 0; i < transform.childCount; i++)
		{
			line.SetPosition(i, transform.GetChild(i).position);
		}
	}

	/// <summary>
	/// Removes the line and the rope's links; like every Destroy, the links go at the end of the
	/// frame. A cut alone leaves them; only a candy letting go of all its ropes calls this.
	/// </summary>
	public void Disappear()
	{
		if (line != null)
		{
			Destroy(line);
			line = null;
		}
		foreach (Transform link in transform)
		{
			Destroy(link.gameObject);
		}
	}
}
