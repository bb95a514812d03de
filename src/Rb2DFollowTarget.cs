using UnityEngine;

/// <summary>
/// Moves this object's body onto the target every physics step, e.g. the freed last link of a
/// cut rope stays on the candy.
/// </summary>
public class Rb2DFollowTarget : MonoBehaviour
{
	public Transform target;
	Rigidbody2D rb;

	void Awake()
	{
		rb = GetComponent<Rigidbody2D>();
	}

	void FixedUpdate()
	{
		if (target == null)
			return;
		rb.MovePosition(target.position);
	}
}
