// Stand-in for the Unity engine: 2D physics components (Rigidbody2D, colliders, joints, effectors, Collision2D).
// No simulation: every component only keeps the values that code sets. Rigidbody2D.position/rotation mirror the
// transform; AddForce only adds to totalForce (velocity is not changed).
namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum ForceMode2D { Force, Impulse }
	public enum RigidbodyConstraints2D { None = 0, FreezePositionX = 1, FreezePositionY = 2, FreezePosition = 3, FreezeRotation = 4, FreezeAll = 7 }

	public class Rigidbody2D : Component
	{
		bool sleeping;
		public Vector2 velocity { get; set; }
		public float angularVelocity { get; set; }
		public float mass { get; set; } = 1;
		public float drag { get; set; }
		public float angularDrag { get; set; } = 0.05f;
		public float gravityScale { get; set; } = 1;
		public RigidbodyType2D bodyType { get; set; }
		public bool isKinematic { get { return bodyType == RigidbodyType2D.Kinematic; } set { bodyType = value ? RigidbodyType2D.Kinematic : RigidbodyType2D.Dynamic; } }
		public bool simulated { get; set; } = true;
		public RigidbodyConstraints2D constraints { get; set; }
		/// <summary>Sum of the forces given to AddForce (kept, not applied).</summary>
		public Vector2 totalForce { get; set; }
		public Vector2 position
		{
			get { return transform.position; }
			set { transform.position = new Vector3(value.x, value.y, transform.position.z); }
		}
		public float rotation
		{
			get { return transform.eulerAngles.z; }
			set { Vector3 e = transform.eulerAngles; transform.eulerAngles = new Vector3(e.x, e.y, value); }
		}
		public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force) { totalForce = totalForce + force; }
		public void MovePosition(Vector2 position) { this.position = position; }
		public void MoveRotation(float angle) { rotation = angle; }
		public void Sleep() { sleeping = true; }
		public void WakeUp() { sleeping = false; }
		public bool IsSleeping() { return sleeping; }
		public bool IsAwake() { return !sleeping; }
	}

	public class Collider2D : Behaviour
	{
		public bool isTrigger { get; set; }
		public bool usedByEffector { get; set; }
		public Vector2 offset { get; set; }
		public Rigidbody2D attachedRigidbody { get { return GetComponentInParent<Rigidbody2D>(); } }
	}

	public class CircleCollider2D : Collider2D { public float radius { get; set; } = 0.5f; }
	public class BoxCollider2D : Collider2D { public Vector2 size { get; set; } = new Vector2(1, 1); }
	public class PolygonCollider2D : Collider2D { public Vector2[] points { get; set; } = new Vector2[0]; }
	public class EdgeCollider2D : Collider2D { public Vector2[] points { get; set; } = new Vector2[0]; }

	/// <summary>Contact data; hosts build one with the public constructor to send OnCollisionEnter2D.</summary>
	public class Collision2D
	{
		public Collision2D() { }
		public Collision2D(Collider2D collider, Collider2D otherCollider = null)
		{
			this.collider = collider;
			this.otherCollider = otherCollider;
		}
		public Collider2D collider { get; }
		public Collider2D otherCollider { get; }
		public Vector2 relativeVelocity { get; set; }
		public Rigidbody2D rigidbody { get { return collider == null ? null : collider.attachedRigidbody; } }
		public GameObject gameObject { get { return collider == null ? null : collider.gameObject; } }
		public Transform transform { get { return collider == null ? null : collider.transform; } }
	}

	public struct JointAngleLimits2D { public float min { get; set; } public float max { get; set; } }
	public struct JointMotor2D { public float motorSpeed { get; set; } public float maxMotorTorque { get; set; } }

	public class Joint2D : Behaviour
	{
		public Rigidbody2D connectedBody { get; set; }
		public bool enableCollision { get; set; }
		public float breakForce { get; set; } = float.PositiveInfinity;
		public float breakTorque { get; set; } = float.PositiveInfinity;
		public Rigidbody2D attachedRigidbody { get { return GetComponent<Rigidbody2D>(); } }
	}

	public class AnchoredJoint2D : Joint2D
	{
		public Vector2 anchor { get; set; }
		public Vector2 connectedAnchor { get; set; }
		public bool autoConfigureConnectedAnchor { get; set; } = true;
	}

	public class HingeJoint2D : AnchoredJoint2D
	{
		public bool useLimits { get; set; }
		public JointAngleLimits2D limits { get; set; }
		public bool useMotor { get; set; }
		public JointMotor2D motor { get; set; }
	}

	public class DistanceJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1;
		public bool maxDistanceOnly { get; set; }
		public bool autoConfigureDistance { get; set; } = true;
	}

	public class FixedJoint2D : AnchoredJoint2D
	{
		public float dampingRatio { get; set; }
		public float frequency { get; set; }
	}

	public class SpringJoint2D : AnchoredJoint2D
	{
		public float distance { get; set; } = 1;
		public bool autoConfigureDistance { get; set; } = true;
		public float dampingRatio { get; set; }
		public float frequency { get; set; } = 1;
	}

	public class Effector2D : Behaviour
	{
		public bool useColliderMask { get; set; }
		public int colliderMask { get; set; } = -1;
	}

	public class AreaEffector2D : Effector2D
	{
		public float forceMagnitude { get; set; }
		public float forceAngle { get; set; }
		public float forceVariation { get; set; }
		public bool useGlobalAngle { get; set; }
	}

	public class PointEffector2D : Effector2D { public float forceMagnitude { get; set; } }
}
