/*
 * Drives the character that swallows the candy. While a "Candy" collider overlaps its own trigger,
 * the character lights up and spins its particle lights. When a "Candy2" collider reaches the
 * mouth trigger, it marks the game complete and animates the candy and ticket into the circle
 * plane. Start wires the mouth trigger and launches two per-frame coroutines: RotateLights turns
 * the light pivot toward the shared rotationSpeed field, and TicketRoutine spins the ticket until
 * status becomes Complete. The trigger handlers and MoveCandyToMouth only set rotationSpeed and
 * never rotate anything themselves.
 */
using UnityEngine;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class Character : MonoBehaviour
{
    public CollisionTrigger ct;
    /// <summary>
    /// Set in Awake, so it refers to the most recently woken Character.
    /// </summary>
    public static Character instance;
    public ParticleSystem swirl;
    public ParticleSystem[] lights;
    public GameObject lightPivot;
    public GameObject circlePlane;
    public GameObject ticketPlane;
    public GameObject ticketModel;
    public GameObject ticketBubble;

    Coroutine rotateRoutine;
    float rotationSpeed;
    /// <summary>
    /// Set once eating starts and never cleared in this class; it keeps OnTriggerExit2D from
    /// shutting the lights down mid-swallow.
    /// </summary>
    bool eating;

    void Awake()
    {
        instance = this;
    }

	// Use this for initialization
	void Start () {	
        // The mouth is a separate CollisionTrigger. Its enter events go to OnTriggerEnter2DMouth,
        // while this object's own OnTriggerEnter2D and OnTriggerExit2D handle the outer area.
        ct.onTriggerEnter += OnTriggerEnter2DMouth;
        InvokeRepeating("IUpdate", 0.00f, 4f);
        if (rotateRoutine == null)
        {
            StartCoroutine(RotateLights());
        }
        StartCoroutine(TicketRoutine());
    }

    IEnumerator TicketRoutine()
    {
        // Waiting one frame defers the rest until every Start of the first frame has run.
        yield return null;

        Vector3 startScale = ticketModel.transform.localScale;

        ticketBubble.GetComponent<Animator>().SetTrigger("fly");

        // Random.value * 1.5 lies in [0, 1.5) and is clamped to [0.6, 1.2], then given a random
        // sign. For example, a value of 0.3 gives 0.45, which clamps to 0.6 degrees of plane spin
        // per frame.
        float rot = Mathf.Clamp(Random.value * 1.5f, 0.6f, 1.2f) * (Random.value < 0.5 ? 1 : -1);
        float sign = Random.value < 0.5 ? 1 : -1;
        float bubbleRot = 0;
        float ticketRot = 0;

        // Both conditions are rechecked every frame, so the loop stops the frame after the ticket
        // is destroyed or status turns Complete.
        while (ticketModel != null && MainController.instance.status != MainController.Status.Complete)
        {
            // The ticket freezes while the minigame lacks priority or interaction, but only while
            // status is Playing.
            while ((!TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed()) && MainController.instance.status == MainController.Status.Playing)
            {
                yield return null;
            }

            ticketPlane.transform.Rotate(new Vector3(0, rot, 0));
            // Assigning world eulerAngles cancels the spin inherited from ticketPlane, so the
            // ticket yaws on its own at 2 degrees per frame. The modulo wraps it, so after 180
            // frames ticketRot is back to 0.
            ticketModel.transform.eulerAngles = new Vector3(0, ticketRot, 0);
            ticketRot += 2f;
            ticketRot %= 360f;

            // The bubble is held upright and kept 0.15 lower on z than the ticket, so it follows
            // the ticket as the plane turns.
            ticketBubble.transform.eulerAngles = new Vector3(0, 0, 0);
            ticketBubble.transform.position = ticketModel.transform.position - new Vector3(0, 0, 0.15f);

            yield return null;
        }
    }

    void IUpdate()
    {
        return;
    }

    /// <summary>
    /// A candy entering the outer area plays the open sound and starts the lights and swirl.
    /// Setting rotationSpeed to 1 lets RotateLights spin the pivot up.
    /// </summary>
    void OnTriggerEnter2D(Collider2D collider)
    {
        GameObject other = collider.gameObject;
        if (other.tag == "Candy")
        {
            AudioManager.Play("GameSounds/Sound/New_Sound/open", SoundType.SFX, 1, null);

            foreach (ParticleSystem ps in lights)
            {
                ps.Play();
            }
            rotationSpeed = 1f;
            swirl.Play();

            Timer.Schedule(this, 0.3f ,delegate () {

            });
        }
    }

    void OnTriggerExit2D(Collider2D collider)
    {
        GameObject other = collider.gameObject;
        // While eating, exits are ignored so the lights keep running and the 3.5 speed set by
        // MoveCandyToMouth is not reset to 0.
        if (other.tag == "Candy" && !eating)
        {
            AudioManager.Play("GameSounds/Sound/New_Sound/close", SoundType.SFX, 1, null);

            foreach (ParticleSystem ps in lights)
            {
                ps.Stop();
            }

            rotationSpeed = 0f;
            swirl.Stop();
        }
    }

    IEnumerator RotateLights()
    {
        // currentSpeed eases toward rotationSpeed, gaining 0.06 or losing 0.02 per frame, and
        // never goes above rotationSpeed. From 0, speed 1 is reached in 17 frames, and falling back
        // to 0 takes 50 frames.
        float currentSpeed = 0f;
        while (true)
        {
            if(currentSpeed < rotationSpeed)
            {
                currentSpeed = Mathf.Min(currentSpeed + 0.06f, rotationSpeed);
            }
            else if(currentSpeed > rotationSpeed)
            {
                currentSpeed = Mathf.Max(currentSpeed - 0.02f, 0f);
            }

            // The rotation is applied in degrees per frame, so the spin rate follows the frame
            // rate.
            lightPivot.transform.Rotate(new Vector3(0, currentSpeed, 0));

            // The lights are re-sorted by world z every frame as the pivot turns. The four with
            // the lowest z get sortingOrder 1 and draw over the rest, which get -1.
            List<ParticleSystem> orderedList = lights.OrderBy(p => p.transform.position.z).ToList();
            for (int i = 0; i < orderedList.Count(); ++i)
            {
                if (i < 4)
                {
                    orderedList[i].GetComponent<ParticleSystemRenderer>().sortingOrder = 1;
                }

                else
                {
                    orderedList[i].GetComponent<ParticleSystemRenderer>().sortingOrder = -1;
                }
            }

            yield return null;
        }
    }

    /// <summary>
    /// Setting Complete before the call ends TicketRoutine's loop on its next check and lets the
    /// ticket branch in MoveCandyToMouth run. GetComponentInParent finds the Candy even when the
    /// collider sits on a child.
    /// </summary>
    void OnTriggerEnter2DMouth(Collider2D collider)
    {
        GameObject other = collider.gameObject;
        if (other.tag == "Candy2") 
        {
            MainController.instance.status = MainController.Status.Complete;

            Candy obj = (Candy)other.GetComponentInParent<Candy>();
            MoveCandyToMouth(obj);
        }
    }

    /// <summary>
    /// Runs until the candy is destroyed. It spins circlePlane around z at a growing rate while
    /// keeping the candy, bubble and ticket upright. sign is +1 when the candy is left of the
    /// plane's center. rot starts at 6 degrees per frame and grows each frame by 0.025 + 0.0125·t,
    /// where t is seconds since start; at t = 2, each frame adds 0.05.
    /// </summary>
    IEnumerator UpdateCandyLook(Candy candy)
    {
        float startTime = Time.time;
        float sign = candy.transform.position.x < circlePlane.transform.position.x ? 1 : -1;
        float rot = 6 * sign;
        while (candy != null)
        {
            if (!TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
            {
                if (MainController.instance.status == MainController.Status.Playing)
                {
                    yield return null;
                }
            }

            // The candy is parented to circlePlane, so zeroing its world rotation undoes the spin
            // it inherits.
            candy.transform.eulerAngles = Vector3.zero;

            if (ticketBubble != null)
            {
                ticketBubble.transform.eulerAngles = Vector3.zero;
            }

            if (ticketModel != null){
                // The ticket keeps only its yaw, which drops the roll inherited from the spinning
                // plane.
                ticketModel.transform.eulerAngles = new Vector3(0, ticketModel.transform.eulerAngles.y, 0);
            }
            circlePlane.transform.Rotate(new Vector3(0, 0, rot));
            rot += (0.025f + 0.025f * ((Time.time - startTime) / 2f)) * sign;
            yield return null;
        }
    }

    /// <summary>
    /// The candy is parented to circlePlane so UpdateCandyLook's spin carries it. Drag 20 slows it
    /// until physics is switched off. Two timed tweens then move it: at 0.05 s a quick 0.25 s move
    /// to local (0, -0.7, -0.5) at 0.85 scale, and at 0.3 s a 2.6 s drift to (0, -0.15, -0.15).
    /// </summary>
    void MoveCandyToMouth(Candy candy)
    {
        MainController.instance.OnGameComplete();

        AudioManager.Play("GameSounds/Sound/New_Sound/complete", SoundType.SFX, 1, null);

        eating = true;
        candy.DisconnectFromChains();
        candy.rb.drag = 20;

        candy.transform.SetParent(circlePlane.transform);
        StartCoroutine(UpdateCandyLook(candy));

        Timer.Schedule(this, 0.05f, delegate () {
            // Turning off simulation stops the rigidbody from fighting the tween.
            candy.rb.simulated = false;
            iTween.MoveTo(candy.gameObject, iTween.Hash("position", new Vector3(0, -0.7f, -0.5f), "islocal", true, "time", 0.25f));
            iTween.ScaleTo(candy.gameObject, iTween.Hash("scale", candy.transform.localScale * 0.85f, "time", 0.25f));
        });

        Timer.Schedule(this, 0.3f, delegate () {
            candy.rb.simulated = false;
            iTween.MoveTo(candy.gameObject, iTween.Hash("position", new Vector3(0, -0.15f, -0.15f), "islocal", true, "time", 2.6f));
            // The scale is read when the timer fires, just as the first tween ends. That makes the
            // final size about 0.85 × 0.1 = 0.085 of the original.
            iTween.ScaleTo(candy.gameObject, iTween.Hash("scale", candy.transform.localScale * 0.1f,  "time", 2.6f));
        });

        if (ticketModel != null && MainController.instance.status == MainController.Status.Complete)
        {
            // The ticket's parent is moved so the whole ticket group spins with the circle. Its
            // collider is disabled so it no longer triggers anything.
            ticketModel.transform.parent.SetParent(circlePlane.transform);
            ticketModel.transform.parent.GetComponent<CircleCollider2D>().enabled = false;

            ticketBubble.transform.localPosition = Vector3.zero;
            foreach (Transform child in ticketBubble.transform)
            {
                child.localPosition = Vector3.zero;
            }

            Timer.Schedule(this, 0.05f, delegate () {
                // ticketModel may be destroyed during the delay, so each delayed step checks it
                // again.
                if (ticketModel != null)
                {
                    iTween.MoveTo(ticketModel.transform.parent.gameObject, iTween.Hash("position", new Vector3(0, 0.9f, -0.5f), "islocal", true, "time", 0.25f));
                    iTween.ScaleTo(ticketModel.transform.parent.gameObject, iTween.Hash("scale", ticketModel.transform.parent.localScale * 0.85f, "time", 0.25f));
                }
            });

            Timer.Schedule(this, 0.3f, delegate () {
                if (ticketModel != null)
                {
                    iTween.MoveTo(ticketModel.transform.parent.gameObject, iTween.Hash("position", new Vector3(0, -0.15f, -0.15f), "islocal", true, "time", 2.6f));
                    // The scale reaches zero at 2.4 s, before the 2.6 s move ends.
                    iTween.ScaleTo(ticketModel.transform.parent.gameObject, iTween.Hash("scale", Vector3.zero, "time", 2.4f));
                }
            });
        }

        // The candy's bubble stops flying and shrinks over 0.25 s. Destroy is scheduled for
        // exactly when the shrink finishes.
        Timer.Schedule(this, 0.05f, delegate () {
            if (candy.bubble != null)
            {
                candy.bubble.StopFlying();
                iTween.ScaleTo(candy.bubble.gameObject, iTween.Hash("scale", Vector3.one * 0.8f, "time", 0.25f));
                Timer.Schedule(this, 0.25f, delegate () {
                    candy.bubble.Destroy();
                });
            }
        });

        swirl.Play();
        // RotateLights climbs from 1 to 3.5 in 42 frames, since 2.5 / 0.06 ≈ 41.7.
        rotationSpeed = 3.5f;
        foreach (ParticleSystem ps in lights)
        {
            // Each light's x angle is tilted to 2.5 times its current value. Its local position is
            // pulled to 80% over 3 s, drawing it toward the pivot.
            iTween.RotateTo(ps.gameObject, iTween.Hash("rotation", new Vector3(ps.transform.localEulerAngles.x * 2.5f, ps.transform.localEulerAngles.y, ps.transform.localEulerAngles.z), "islocal", true, "time", 1.25f));
            iTween.MoveTo(ps.gameObject, iTween.Hash("position", new Vector3(ps.gameObject.transform.localPosition.x * 0.8f, ps.gameObject.transform.localPosition.y * 0.8f, ps.gameObject.transform.localPosition.z * 0.8f), "islocal", true, "time", 3f));
        }
        
        foreach (ParticleSystem ps in lights)
        {
            // This fires at 1.75 s, after the 1.25 s tilt has ended. It sets the x angle to -0.3
            // times whatever the angle is at that moment.
            Timer.Schedule(this, 1.75f, delegate () {
                iTween.RotateTo(ps.gameObject, iTween.Hash("rotation", new Vector3(ps.transform.localEulerAngles.x * -0.3f, ps.transform.localEulerAngles.y, ps.transform.localEulerAngles.z), "islocal", true, "time", 1.25f));
            });
        }
    }
}
