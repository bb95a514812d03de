// Stand-in for the Unity engine: 2D physics components (Rigidbody2D, colliders, joints, effectors, Collision2D).
// No simulation: every component only keeps the values that code sets. Rigidbody2D.position/rotation mirror the
// transform; AddForce only adds to totalForce (velocity is not changed).
namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity { get; set; }
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public bool simulated { get; set; } = true;
		/// <summary>Sum of the forces given to AddForce (kept, not applied).</summary>
		public Vector2 totalForce { get; set; }
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { totalForce = totalForce + force; }
		public void MovePosition(Vector2 position) { this.position = position; }
	}

	public class Collider2D : Behaviour
	{
	}

	public class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }

	/// <summary>Contact data; hosts build one with the public constructor to send OnCollisionEnter2D.</summary>
	public class Collision2D
	{
		public Collision2D() { }
	}

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor { get; set; }
		public Vector2 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
	}

	public class HingeJoint2D : AnchoredJoint2D
	{
	}

	public class DistanceJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1;
		public bool maxDistanceOnly { get; set; }
		public bool autoConfigureDistance { get; set; } = true;
	}

	public class FixedJoint2D : AnchoredJoint2D
	{
	}

	public class Effector2D : Behaviour
	{
	}

	public class AreaEffector2D : Effector2D
	{
		public float forceMagnitude { get; set; }
	}

}
