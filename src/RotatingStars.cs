/*
 * Spins the object every frame around all three axes, with each axis direction picked at random
 * once in Start. It also sets the sorting order of the listed particle systems by comparing their
 * z position with the parent's z position.
 */
using UnityEngine;
using System.Collections.Generic;

public class RotatingStars : MonoBehaviour
{

    [SerializeField]
    private List<ParticleSystem> particles;

    /// <summary>
    /// Each sign is -1 or 1, chosen with even odds in Start. It flips one rotation axis for this
    /// instance.
    /// </summary>
    float sign1;
    float sign2;
    float sign3;

    // Use this for initialization
    void Start()
    {
        sign1 = (Random.value < 0.5) ? -1 : 1;
        sign2 = (Random.value < 0.5) ? -1 : 1;
        sign3 = (Random.value < 0.5) ? -1 : 1;
    }

    // Update is called once per frame
    void Update()
    {
        // The rotation per frame is 0.5, 2 and 0.25 degrees on x, y and z. For example, signs (1,
        // -1, 1) give (0.5, -2, 0.25).
        transform.Rotate(new Vector3(0.5f * sign1 , 2f * sign2, 0.25f * sign3));

        foreach(ParticleSystem part in particles)
        {
            // Particles whose z is beyond the parent's z get sorting order 3. All others get 5, so
            // they draw above those at 3.
            if(part.transform.position.z > transform.parent.position.z)
            {
                part.GetComponent<ParticleSystemRenderer>().sortingOrder = 3;
            }
            else
            {
                part.GetComponent<ParticleSystemRenderer>().sortingOrder = 5;
            }
        }
    }
}
