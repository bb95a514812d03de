/*
 * Blows objects for a short burst each time the blower is clicked, but only while the host
 * mini-game manager gives the game priority and allows interaction. A click sets the effector
 * force and plays the animation, sound and a particle effect. It then schedules the force back to
 * zero after 0.2 s.
 */
using UnityEngine;

public class Blower : MonoBehaviour
{
	public AreaEffector2D effector;
	public float forceMagnitude = 10;
	double currentID;
	double lastTouch;
	int numPush = 0;
	
	void Start()
	{
		GetComponentInChildren<UIEvent>().onMouseDown += OnMouseDown;
		lastTouch = CUtils.GetCurrentTime();
	}

	void OnMouseDown()
	{
		if (!TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
		{
			return;
		}
		if (CUtils.GetCurrentTime() - lastTouch > 0.7f)
		{
			numPush = 1;
		}
		else
		{
			numPush++;
		}
		lastTouch = CUtils.GetCurrentTime();
		
		GetComponent<Animator>().SetTrigger("Blow");
		effector.forceMagnitude = forceMagnitude + (numPush - 1) * 0;
		// Each click stamps a new id, so only the newest click's timer clears the force. For
		// example, clicks at t=1.0 and t=1.1 give a first timer that fires at 1.2 and finds a
		// newer id, so the burst lasts until 1.3.
		currentID = CUtils.GetCurrentTime();
		ResetEffector(currentID);
		AudioManager.Play("GameSounds/Sound/pump_3", SoundType.SFX);

		Vector3 right = transform.rotation * Vector3.right;
        // The effect appears 0.65 units along the blower's rotated right axis, which is where the
        // air leaves.
        GameObject blowerEffect = Instantiate(MonoUtils.instance.blowerEffect, transform.position + right.normalized * 0.65f, transform.rotation);
		blowerEffect.transform.SetParent(MainController.instance.activeLevelRoot);
		Destroy(blowerEffect, 0.3f);
	}
	
	void ResetEffector(double id)
	{
		Timer.Schedule(this, 0.2f, () => {
			if (currentID == id)
				effector.forceMagnitude = 0;
		});
	}
}
