/*
 * Makes a collectible star. When moveUpDown is set, it bobs up and down on a ping-pong path that
 * starts after a random delay of 0 to 1 second, so stars bob out of step. When the candy touches
 * it, it adds one to the star count, shows an effect and removes itself.
 */
using UnityEngine;
using TALNETRO;

public class Star : MonoBehaviour
{
    public bool moveUpDown = true;
	// Use this for initialization
	void Start ()
	{
		if(moveUpDown)
		{
			Timer.Schedule(this, Random.Range(0f, 1f), MoveOnPath);
		}
	}
	
	void OnTriggerEnter2D (Collider2D collider)
	{
		GameObject other = collider.gameObject;
		if(other.tag == "Candy")
		{
			// Disabling the collider stops repeat triggers during the 0.1 second before the star
			// is destroyed.
			GetComponent<CircleCollider2D>().enabled = false;
			Destroy(gameObject, 0.1f);

			Stars.instance.AddStar();

			GameObject effect = Instantiate(MonoUtils.instance.starEffect, transform.position, Quaternion.identity);
			// The effect is parented to the active level root and destroyed after 0.5 seconds.
			effect.transform.SetParent(MainController.instance.activeLevelRoot);
			Destroy(effect.gameObject, 0.5f);
		}
	}

	void MoveOnPath()
	{
		MoveOnPath move = gameObject.AddComponent<MoveOnPath>();
		move.loopType = iTween.LoopType.pingPong;
		move.easeType = iTween.EaseType.easeInOutSine;
		move.speed = 0.1f;
		// The path runs between 0.07 units below and 0.07 units above the star's starting
		// position.
		Vector3[] wayPoints = new Vector3[] { transform.position - Vector3.up*0.07f, transform.position + Vector3.up*0.07f };
		move.SetWaypoints(wayPoints);
	}
}
