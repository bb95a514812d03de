using UnityEngine;

/// <summary>
/// Builds a rope of chain links between two bodies. The links are the holder's children, from
/// pointA's end to pointB's end. Each link's first HingeJoint2D holds the next body down the rope
/// (the next link; for the last link pointB's body when jointPointB), and with jointPointA the
/// first link has a second HingeJoint2D holding pointA's body. With both ends jointed, pointB also
/// gets a DistanceJoint2D to pointA's body so it never hangs farther than the rope length.
/// </summary>
public class Rope2D
{
	public void CreateRope(GameObject holder, GameObject chainObject, Transform pointA, Transform pointB, bool lockFirstChain, bool lockLastChain, bool jointPointA, bool jointPointB, bool hideEndChains, bool useLineRenderer, Material ropeMaterial, float ropeWidth, float ropeLength)
	{
		Vector3 start = pointA.position;
		Vector3 end = pointB.position;
		Rigidbody2D bodyA = pointA.GetComponent<Rigidbody2D>();
		Rigidbody2D bodyB = pointB.GetComponent<Rigidbody2D>();

		// Neighbouring links lie at most one link size apart, so the links touch all along, e.g.
		// 2 units of 0.1 links give 21 links from end to end. Each end has its own link.
		float distance = Vector3.Distance(start, end);
		int count = Mathf.Max(2, Mathf.CeilToInt(distance / LinkSize(chainObject)) + 1);
		Vector3 direction = end - start;
		Quaternion rotation = Quaternion.Euler(0, 0, Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg - 90);

		Rigidbody2D[] bodies = new Rigidbody2D[count];
		for (int i = 0; i < count; i++)
		{
			GameObject link = Object.Instantiate(chainObject, Vector3.Lerp(start, end, (float)i / (count - 1)), rotation);
			link.name = "Chain_" + i;
			link.transform.SetParent(holder.transform);
			bodies[i] = link.GetComponent<Rigidbody2D>();

			// Sprites of the end links, which sit on the two bodies, or of all links when the line
			// draws the rope instead.
			if (useLineRenderer || (hideEndChains && (i == 0 || i == count - 1)))
			{
				foreach (SpriteRenderer sprite in link.GetComponentsInChildren<SpriteRenderer>())
					sprite.enabled = false;
			}
		}
		bodies[0].isKinematic = lockFirstChain;
		bodies[count - 1].isKinematic = lockLastChain;

		for (int i = 0; i < count - 1; i++)
		{
			Connect(bodies[i].gameObject.AddComponent<HingeJoint2D>(), bodies[i + 1]);
		}
		if (jointPointB)
			Connect(bodies[count - 1].gameObject.AddComponent<HingeJoint2D>(), bodyB);
		if (jointPointA)
			Connect(bodies[0].gameObject.AddComponent<HingeJoint2D>(), bodyA);

		if (jointPointA && jointPointB)
		{
			DistanceJoint2D distanceJoint = pointB.gameObject.AddComponent<DistanceJoint2D>();
			distanceJoint.connectedBody = bodyA;
			distanceJoint.autoConfigureDistance = false;
			distanceJoint.distance = ropeLength;
			distanceJoint.maxDistanceOnly = true;
		}

		if (useLineRenderer)
		{
			LineRenderer line = holder.AddComponent<LineRenderer>();
			line.material = ropeMaterial;
			line.startWidth = ropeWidth;
			line.endWidth = ropeWidth;
			holder.AddComponent<UseLineRenderer>();
		}
	}

	/// <summary>
	/// The joint's pivot is the centre of its own link.
	/// </summary>
	static void Connect(HingeJoint2D joint, Rigidbody2D body)
	{
		joint.connectedBody = body;
		joint.autoConfigureConnectedAnchor = false;
		joint.anchor = Vector2.zero;
		joint.connectedAnchor = body.transform.InverseTransformPoint(joint.transform.position);
	}

	/// <summary>
	/// Length of one link along the rope: the diameter of the chain prefab's circle collider.
	/// </summary>
	static float LinkSize(GameObject chainObject)
	{
		return chainObject.GetComponent<CircleCollider2D>().radius * 2 * Mathf.Abs(chainObject.transform.localScale.y);
	}
}
