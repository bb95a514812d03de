/*
 * Represents the candy that hangs from ropes. Each rope reaches the candy through a HingeJoint2D
 * on the last link of a chain holder, and DistanceJoint2D components also tie the candy to rope
 * anchors. When a rope is cut, the cut chain detaches from the candy, its loose end keeps
 * following the candy, and stale distance joints are pruned. A 0.3 s poll freezes the body while
 * the host lacks priority and reports game over once a candy that was on screen leaves the camera
 * band.
 */
using UnityEngine;
using System.Collections.Generic;

public class Candy : MonoBehaviour
{
	public Rigidbody2D rb;
	
	[HideInInspector] public bool isPulling;
	[HideInInspector] public bool isDestroyed;
	[HideInInspector] public Bubble bubble;
	[HideInInspector] public bool seenCamera;

	bool paused;
	Vector3 pauseVelocity = Vector3.zero;
	
    void Start()
    {
		GetComponentInChildren<SpriteRenderer>().sprite = MainController.instance.WWGameManager.characterSprites[MainController.instance.WWGameManager.CurrentCharacterIndex];
        rb = GetComponent<Rigidbody2D>();
        RopeCutter.instance.onCutRope += OnCutRope;
		
		InvokeRepeating("IUpdate", 0, 0.3f);
    }

	void IUpdate()
	{
		if (Camera.main == null)
          return;
        if (!TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
		{
			// Freezing happens only during Playing; in any other status the code falls through and
			// resumes normal checks.
			if (MainController.instance.status == MainController.Status.Playing)
			{
				if (!paused)
				{
					paused = true;
					// The velocity is saved so that unpausing restores the motion instead of
					// starting from rest.
					pauseVelocity = rb.velocity;
					rb.velocity = Vector3.zero;
					rb.isKinematic = true;
				}
				return;
			}
		}

		if (paused)
        {
            paused = false;
            rb.isKinematic = false;
            rb.velocity = pauseVelocity;
        }
        // The visible band is the camera half-height plus 1.5 units. With orthographicSize 5, the
        // candy counts as on screen within 6.5 units vertically.
        if (Mathf.Abs(transform.position.y - Camera.main.transform.position.y) < Camera.main.orthographicSize + 1.5f)
        {
            if (!seenCamera)
            {
                seenCamera = true;
            }
        }
        else if (seenCamera)
        {
              // Game over is reported only after the candy has once been on screen, so a candy
              // that starts off screen does not end the level at once.
              MainController.instance.CheckGameOver(true);
        }
	}
    
	#region Control
	public List<Transform> GetConnectedChainHolders()
	{
		var result = new List<Transform>();
		foreach(var chainHolder in MainController.instance.chainHolders)
		{
			// The chain holder's last child is the link that hinges to the candy, so the match is
			// made on that joint's connected body.
			Transform lastObject = chainHolder.transform.GetChild(chainHolder.transform.childCount - 1);
			HingeJoint2D hingeJoint = lastObject.GetComponent<HingeJoint2D>();
            if (hingeJoint != null && hingeJoint.connectedBody == rb)
            {
                result.Add(chainHolder);
            }
		}
		
		return result;
	}
	
	void OnCutRope(Transform chainHolder)
	{
		Transform lastObject = chainHolder.transform.GetChild(chainHolder.transform.childCount - 1);
		HingeJoint2D hingeJoint = lastObject.GetComponent<HingeJoint2D>();
		if (hingeJoint != null && hingeJoint.connectedBody == rb)
		{
			Destroy(hingeJoint);
			// The cut chain's end link now tracks the candy through Rb2DFollowTarget instead of a
			// joint.
			Rb2DFollowTarget follow = lastObject.gameObject.AddComponent<Rb2DFollowTarget>();
			follow.target = transform;
		}
		RemoveDisconnectedDistanceJoint();
	}
	
	void RemoveDisconnectedDistanceJoint()
	{
		var distanceJoints = GetComponents<DistanceJoint2D>();
		for(int i = distanceJoints.Length - 1; i >= 0; i--)
		{
			var distanceJoint = distanceJoints[i];
			bool isConnected = false;
			foreach(var chainHolder in MainController.instance.chainHolders)
			{
				Transform link_0 = chainHolder.transform.GetChild(0);
				HingeJoint2D[] hingeJoints = link_0.GetComponents<HingeJoint2D>();
				// A holder's first link has at least two hinge joints. A distance joint belongs to
				// that holder when its connected body matches either of them.
				if (distanceJoint.connectedBody == hingeJoints[0].connectedBody || distanceJoint.connectedBody == hingeJoints[1].connectedBody)
				{
					Transform link_last = chainHolder.transform.GetChild(chainHolder.transform.childCount - 1);
					HingeJoint2D hingeJoint = link_last.GetComponent<HingeJoint2D>();
					// The joint is kept only while the matching holder still hinges to this candy;
					// if no holder matches at all, it is removed below.
					if (hingeJoint == null || hingeJoint.connectedBody != rb)//this joint is not the one we want
					{
						Destroy(distanceJoint);
					}
					else
					{
						isConnected = true;
					}
				}
			}
			if (isConnected == false)
				Destroy(distanceJoint);
		}
	}
	
	public void RemoveAllDistanceJoint()
	{
		var distanceJoints = GetComponents<DistanceJoint2D>();
		foreach(var distanceJoint in distanceJoints)
		{
			// The holder is found by mapping the joint's anchor body through MainController's
			// suspensions list.
			var chainHolder = MainController.instance.GetChainHolder(distanceJoint);
			// This goes through MainController so the holder leaves chainHolders, the suspensions
			// are rebuilt and onRopeCut listeners run.
			MainController.instance.OnRopeCut(chainHolder);//take the hit account of checking all suspensions and update
			chainHolder.GetComponent<UseLineRenderer>().Disappear();
			Destroy(distanceJoint);
		}
	}
	
	public void DisconnectFromChains()
	{
		var connectedChainHolders = GetConnectedChainHolders();
		foreach(var chain in connectedChainHolders)
		{
			Transform lastObject = chain.transform.GetChild(chain.transform.childCount - 1);
			HingeJoint2D hingeJoint = lastObject.GetComponent<HingeJoint2D>();
			Destroy(hingeJoint);
		}
		RemoveAllDistanceJoint();
	}
	
	public void Fall()
	{
		DisconnectFromChains();
		// Turning off both colliders lets the candy fall through everything once it is off the
		// ropes.
		GetComponent<CircleCollider2D>().enabled = false;
		transform.GetChild(0).GetComponent<CircleCollider2D>().enabled = false;
	}
	
	public void Destroy()
	{
		if (isDestroyed)
			return;
		isDestroyed = true;
		// Game over is reported without the fall sound; CheckGameOver ignores the call if the
		// level is already complete or over.
		MainController.instance.CheckGameOver(false);
		if (bubble != null && bubble.isDestroyed == false)
		{
			bubble.Destroy();
		}
		Destroy(gameObject);
		if (MainController.instance.status != MainController.Status.Complete)//don't show effect when won the game
		{
			// The explosion prefab is picked by the current character index, the same index used
			// for the sprite in Start.
			GameObject particle = Instantiate(MonoUtils.instance.explodeEffects[MainController.instance.WWGameManager.CurrentCharacterIndex], 
				transform.position, transform.rotation);
		}
		AudioManager.Play("GameSounds/Sound/candy_break", SoundType.SFX);
	}
	#endregion

	void OnDestroy()
	{
		RopeCutter.instance.onCutRope -= OnCutRope;
	}
}
