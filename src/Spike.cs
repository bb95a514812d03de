/*
 * Destroys a bubble, together with its candy, or a candy whose tagged collider enters this
 * trigger.
 */
using UnityEngine;

public class Spike : MonoBehaviour
{
	private void OnTriggerEnter2D(Collider2D collider)
	{
		GameObject gameObject = collider.gameObject;
		if (gameObject.tag == "Bubble2")
		{
			Bubble component = gameObject.GetComponentInParent<Bubble>();
			component.Destroy();
			component.DestroyCandy();
		}
		if (gameObject.tag == "Candy2")
		{
			Candy component2 = gameObject.GetComponentInParent<Candy>();
			component2.Destroy();
		}
	}
}
