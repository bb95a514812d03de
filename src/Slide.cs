/*
 * Makes a draggable slider that moves only along its parent's local x axis. The body is kinematic
 * at rest and turns dynamic while the mouse holds it. OnMouseDrag moves it toward the cursor,
 * clamped to ±sliderLength, and limits each step to maxSpeed. LateUpdate stores the settled x as
 * lastX, which the next drag step starts from. GameState.usingSlider is true between press and
 * release.
 */
using UnityEngine;
using TALNETRO;


public class Slide : MonoBehaviour
{
	public Rigidbody2D rb;

	private float lastX;
	public float sliderLength = 1.95f;
	public float maxSpeed = 20;
	
	void Start ()
	{
		rb.isKinematic = true;
	}

	void OnMouseDown()
	{
        // && binds tighter than ||, so dragging starts when the game has priority and allows
        // interaction, or whenever the level is not playing.
        if (TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() && TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed() || MainController.instance.status != MainController.Status.Playing)
        {
            GameState.usingSlider = true;
            rb.isKinematic = false;
        }
    }

    void OnMouseUp()
    {
        GameState.usingSlider = false;
        rb.isKinematic = true;
        // Clearing velocity on release keeps the body from drifting on after the drag ends.
        rb.velocity = Vector3.zero;
    }
    
    void LateUpdate()
    {
        // Runs after the frame's movement, so the next drag computes its step from where the
        // slider actually ended up.
        lastX = transform.localPosition.x;
    }
    
    void OnMouseDrag()
    {
        if (TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() && TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed() || MainController.instance.status != MainController.Status.Playing)
        {
            Vector3 worldPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            Vector3 localPosition = transform.parent.InverseTransformPoint (worldPosition);

            // For example, with sliderLength 1.95 a cursor at local x 3 is clamped to 1.95.
            float x = Mathf.Clamp(localPosition.x, -sliderLength, sliderLength);
            float velocity = (x - lastX) / Time.deltaTime;
            // With maxSpeed 20 and deltaTime 0.02, one step moves at most 0.4. From lastX 0 toward
            // 1.95, the raw velocity of 97.5 is clamped to 20, so the target x is 0.4.
            velocity = Mathf.Clamp(velocity, -maxSpeed, maxSpeed);

            // The local y is forced to 0, which keeps the slider on its track.
            worldPosition = transform.parent.TransformPoint(new Vector2(lastX + velocity * Time.deltaTime, 0));
            rb.MovePosition(worldPosition);
        }
    }
}
