using UnityEngine;

/// <summary>
/// Moves its object through the waypoints at `speed` units a second, one iTween move per leg, so
/// the game's iTween.Pause("Move")/Resume("Move") hold it and clearing iTween.tweens stops it.
/// At the last waypoint it stops (none) or turns back (pingPong, also at the first one).
/// </summary>
public class MoveOnPath : MonoBehaviour
{
	public iTween.LoopType loopType = iTween.LoopType.none;
	public iTween.EaseType easeType = iTween.EaseType.linear;
	public float speed = 1;

	Vector3[] waypoints;
	int index;
	int direction = 1;

	/// <summary>
	/// Puts the object on the first waypoint and starts moving toward the next.
	/// </summary>
	public void SetWaypoints(Vector3[] waypoints)
	{
		this.waypoints = waypoints;
		index = 0;
		direction = 1;
		transform.position = waypoints[0];
		MoveToNext();
	}

	void MoveToNext()
	{
		int next = index + direction;
		if (next < 0 || next >= waypoints.Length)
		{
			if (loopType == iTween.LoopType.none)
				return;
			direction = -direction;
			next = index + direction;
		}

		float time = Vector3.Distance(waypoints[index], waypoints[next]) / speed;
		index = next;
		iTween.MoveTo(gameObject, iTween.Hash("position", waypoints[next], "time", time, "easetype", easeType, "oncomplete", "OnLegComplete"));
	}

	void OnLegComplete()
	{
		MoveToNext();
	}
}
