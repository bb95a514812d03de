/*
 * Holds effect prefabs on a static instance set in Awake, so other scripts can reach them.
 */
using UnityEngine;

public class MonoUtils : MonoBehaviour
{
    public GameObject starEffect, portalEffect, bubbleEffect, ticketBubbleEffect, blowerEffect;
    public GameObject[] explodeEffects;

    public static MonoUtils instance;

    void Awake()
    {
        instance = this;
    }
}
