/*
 * Moves a spider link by link down a rope's chain toward the candy hung at its end, then takes the
 * candy and makes it fall. It finds the candy through the last link's HingeJoint2D. Start and
 * OnDestroy subscribe to and unsubscribe from rope creation on the suspension and rope cuts on
 * MainController. If its own rope is cut before it reaches the candy, it detaches and is thrown
 * upward by physics.
 */
using UnityEngine;
using TALNETRO;

public class Spider : MonoBehaviour
{
	public Transform chainHolder;
	public CircleSuspension suspension;

	private Candy candy;
	private bool moving;
	private bool stealing;
	private Animator anim;

	public float speed = 0.4f;
	private int chainIndex;
	private Transform lookTarget;
	private Transform destination;

	// Use this for initialization
	void Start ()
	{
		if(suspension != null)
		{
			suspension.onRopeCreated += OnRopeCreated;
		}
		MainController.instance.onRopeCut += OnRopeCut;

		// Takes the Animator from the first child, not from this object.
		anim = transform.GetChild(0).GetComponent<Animator>();

		GotoCandy();
	}

	void GotoCandy()
	{
		GetCandy();
		if(candy != null)
		{
			moving = true;
			anim.SetTrigger("move");
			MoveOnRope();
		}
	}

	void MoveOnRope()
	{
		if(!moving)
			return;

		// Once every link has been passed, the spider stops walking and takes the candy.
		if(chainIndex >= chainHolder.childCount)
		{
			moving = false;
			StealCandy();
			return;
		}

		// Parenting to the current link makes the spider move along with the swinging rope.
		transform.SetParent(chainHolder.GetChild(chainIndex));
		destination = chainHolder.GetChild(chainIndex);
		// With 3 links, at index 2 the spider looks at the candy. At earlier indexes it looks at
		// the next link.
		lookTarget = chainIndex+1 >= chainHolder.childCount ? candy.transform : chainHolder.GetChild(chainIndex+1);
		chainIndex++;
	}

	void StealCandy()
	{
		stealing = true;
		transform.SetParent(candy.transform);
		candy.Fall();
	}
	
	// Update is called once per frame
	void Update ()
	{
        if (TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() && TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed() || MainController.instance.status != MainController.Status.Playing)
        {
            if (moving)
            {
                transform.LookAt2D(lookTarget, 180);

                // Coming within 0.05 units of the current link moves the destination on to the
                // next link.
                if (Vector3.Distance(transform.position, destination.position) < 0.05f)
                {
                    MoveOnRope();
                }

                // With speed 0.4 at deltaTime 0.02, the spider moves 0.008 units per frame.
                transform.position += (destination.position - transform.position).normalized * Time.deltaTime * speed;
            }
        }
	}

	void GetCandy()
	{
		if(chainHolder == null)
			return;

		if(chainHolder.childCount == 0)
			return;

		// The last link holds the joint whose connected body is the candy.
		Transform lastChild = chainHolder.GetChild(chainHolder.childCount-1);
		HingeJoint2D joint = lastChild.GetComponent<HingeJoint2D>();
		if(joint != null && joint.connectedBody.gameObject.tag == "Candy")
		{
			candy = joint.connectedBody.GetComponent<Candy>();
		}
	}

	void OnRopeCreated(Transform chainHolder)
	{
		this.chainHolder = chainHolder;
		// GotoCandy runs 0.01 seconds later, not inside the creation event.
		Timer.Schedule(this, 0.01f, GotoCandy);
	}

	void OnRopeCut(Transform chainHolder)
	{
		// Reacts only when the cut rope is the one this spider is on.
		if(this.chainHolder == chainHolder)
		{
			moving = false;
			iTween.Stop(gameObject);
			// A spider that is already stealing stays parented to the falling candy.
			if(!stealing)
			{
				transform.SetParent(MainController.instance.activeLevelRoot);
				GetComponent<Rigidbody2D>().isKinematic = false;
				GetComponent<Rigidbody2D>().AddForce(Vector2.up*130f);
			}
		}
	}

	void OnDestroy()
	{
		if(suspension != null)
		{
			suspension.onRopeCreated -= OnRopeCreated;
		}
		MainController.instance.onRopeCut -= OnRopeCut;
	}
}
