/*
 * Carries a candy against gravity once the two touch. The bubble first tweens onto the candy for
 * 0.08 s, then joins it with a FixedJoint2D, and after that sets its vertical velocity on every
 * physics step. Flight speed grows with the mass of chain links still hanging from the candy and
 * is recomputed whenever a rope is cut. Clicking the bubble pops it and frees the candy.
 */
using UnityEngine;

public class Bubble : MonoBehaviour
{
	Rigidbody2D rb;
	FixedJoint2D fj;
	
	[HideInInspector] public Candy candy;
	[HideInInspector] public bool isDestroyed;
	[HideInInspector] public bool isFlying;

	public float flySpeed = 2;
	public float horizontalDrag = 0.8f;
	
	public float realSpeed;

	Vector2 lastVelocity;
	float? changeDirectTime = null;
	bool followCandy;
	float followTime;
	
	#region Unity functions
	void Start()
	{
		rb = GetComponent<Rigidbody2D>();
		fj = GetComponent<FixedJoint2D>();
		RopeCutter.instance.onCutRope += OnCutRope;
		
		InvokeRepeating("IUpdate", 0, 0.05f);
		GetComponentInChildren<UIEvent>().onMouseDown += OnMouseDown;
	}
	
	void OnEnable()
	{
		if (isFlying)
			GetComponent<Animator>().SetTrigger("fly");
	}

	void FixedUpdate()
	{
		if (isFlying)
		{
			// Up means against gravity, so the flight direction flips when gravity is inverted.
			int dir = Physics2D.gravity.y < 0 ? 1 : -1;
			// For 1.4 s after IUpdate sees the velocity turn from downward to upward, speed ramps
			// up from 70%. At 0.7 s the raw ratio 0.5 is clamped to 0.7, and at 1.2 s the factor
			// is about 0.86.
			if (changeDirectTime != null && (Time.time - changeDirectTime.Value) < 1.4f)
			{
				float factor = Mathf.Clamp((Time.time - changeDirectTime.Value) / 1.4f, 0.7f, 1f);
				// Each step keeps only (1 - horizontalDrag) of the sideways speed, so the default
				// 0.8 leaves 20%.
				rb.velocity = new Vector2(rb.velocity.x * (1 - horizontalDrag), realSpeed * factor * dir);
			}
			else
				rb.velocity = new Vector2(rb.velocity.x * (1 - horizontalDrag), realSpeed * dir);
		}
	}
	
    void IUpdate()
	{
		// This is polled every 0.05 s, so the reversal time is only accurate to that interval.
		if (rb.velocity.y > 0 && lastVelocity.y < 0)
		{
			changeDirectTime = Time.time;
		}
		lastVelocity = rb.velocity;
	}
	
	void Update()
	{
		if (followCandy)
		{
			iTween.MoveUpdate(gameObject, iTween.Hash("position", candy.transform.position, "time", 0.08f));
		}
	}
	#endregion
	
	#region Touch
	public void StopFlying()
	{
		isFlying = false;
		rb.velocity = Vector2.zero;
	}
	
	void OnFollowComplete()
	{
		followCandy = false;
		isFlying = true;
		
		GetComponent<Animator>().SetTrigger("fly");
		rb.isKinematic = false;
		fj.enabled = true;
		fj.connectedBody = candy.GetComponent<Rigidbody2D>();
		CalculateRealSpeed();
	}
	
	void OnTriggerEnter2D(Collider2D collider)
	{
		var candyObject = collider.gameObject;
		if (candyObject.tag == "Candy")
		{
			var c = candyObject.GetComponent<Candy>();
			// A candy takes only the first bubble that reaches it; any later bubble ignores it
			// here.
			if (c.bubble == null)
			{
				candy = c;
				candy.bubble = this;
				transform.Find("Background").SetParent(MainController.instance.activeLevelRoot);
				followCandy = true;
				// The 0.08 s delay matches the tween time in Update, so the joint attaches after
				// the bubble has reached the candy.
				Timer.Schedule(this, 0.08f, new Timer.Task(OnFollowComplete));
			}
		}
		
		if (candyObject.tag == "Bubble")
		{
			var b = candyObject.GetComponent<Bubble>();
			// A bubble that already carries a candy pops any other bubble it touches.
			if (candy != null)
				b.Destroy();
		}
	}
	
	public void OnMouseDown()
	{
		if (!TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
		{
			return;
		}
		RopeCutter.instance.Disable(0.2f);
		if (candy != null)
			candy.bubble = null;
		Destroy();
	}
	#endregion
	
	void OnCutRope(Transform chainHolder)
	{
		CalculateRealSpeed();
	}
	
	void CalculateRealSpeed()
	{
		if (candy == null)
			return;
		// The short delay lets the candy's own rope-cut handling remove the cut hinge first,
		// because Destroy only takes effect at frame end.
		Timer.Schedule(this, 0.01f, () => {
			var connectedHolder = candy.GetConnectedChainHolders();
			float candyMass = candy.GetComponent<Rigidbody2D>().mass;
			float totalMass = candyMass;
			foreach(var chain in connectedHolder)
			{
				totalMass += chain.transform.childCount * chain.GetChild(0).GetComponent<Rigidbody2D>().mass;
			}
			// Example: candy mass 1 and one chain of 10 links at 0.1 each give a total of 2, so
			// the speed is 2 × 2^0.2 ≈ 2.30.
			realSpeed = flySpeed * Mathf.Pow(totalMass / candyMass, 0.2f);
		});
	}

	public void Destroy()
	{
		// The guard makes the sound and the effect play once, even if the candy and a click both
		// pop the bubble.
		if (isDestroyed)
			return;
		isDestroyed = true;
		Destroy(gameObject);
		AudioManager.Play("GameSounds/Sound/bubble_break", SoundType.SFX);
		Instantiate(MonoUtils.instance.bubbleEffect, transform.position, transform.rotation);
	}
	
	public void DestroyCandy()
	{
		if (candy != null && candy.isDestroyed == false)
			candy.Destroy();
	}

	void OnDestroy()
	{
		RopeCutter.instance.onCutRope -= OnCutRope;
	}
}
