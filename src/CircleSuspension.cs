/*
 * Ties a candy to this anchor with a rope, but only the first time a "Candy" collider touches the
 * child named "Circle". Create builds the rope under a new holder through Rope2D and parents it
 * under the level root. It then plays the disappear animation and hands the holder to any
 * onRopeCreated listener.
 */
using UnityEngine;

public class CircleSuspension : MonoBehaviour {
    
    public GameObject chainObject;
    public Material ropeMaterial;
    public float ropeLength;
    Transform circle;
    public System.Action<Transform> onRopeCreated;
    Rope2D rope2D = new Rope2D();

    // Use this for initialization
    void Start () {
        circle = transform.Find("Circle");
        CollisionTrigger ct = circle.GetComponent<CollisionTrigger>();
        ct.onTriggerEnter += OnTriggerEnter2D;
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        // The circle collider's enabled flag is the one-shot guard; once it is off, later touches
        // return here.
        if (!circle.GetComponent<CircleCollider2D>().enabled)
        {
            return;
        }
        GameObject other = collider.gameObject;
        if (other.tag == "Candy")
        {
            circle.GetComponent<CircleCollider2D>().enabled = false;
            Create(other);
        }
    }

    void Create(GameObject candy)
    {
        GameObject holder = new GameObject("CHolder");
        
        rope2D.CreateRope(holder, chainObject, transform, candy.transform, false, false, true, true, true, true, ropeMaterial, 0.06f, ropeLength);

        // Parenting under activeLevelRoot groups the rope with the level's other objects.
        holder.transform.SetParent(MainController.instance.activeLevelRoot);
        
        Disappear();

        if (onRopeCreated != null)
        {
            onRopeCreated(holder.transform);
        }
    }

    void Disappear()
    {
        GetComponent<Animator>().SetTrigger("disappear");
    }
}
