/*
 * Teleports candy between two linked portals. A candy entering the trigger while moving into the
 * portal is pulled: warp effects play, physics stops, and the candy hides after 0.05 s. 1.3 s
 * later, the linked portal's Push respawns it at its "Spawnpoint" with the entry speed.
 * pushingList holds candies just pushed out, so they are not pulled straight back in, and each
 * entry is cleared 0.3 s after its push.
 */
using UnityEngine;
using System.Collections.Generic;

public class Portal : MonoBehaviour
{
    public Portal other;
    public float pushMagnitude;
    public float drag;

    public ParticleSystem WarpIn;
    public ParticleSystem WarpOut;
    public ParticleSystem WarpInBubble;
    public ParticleSystem WarpOutBubble;

    /// <summary>
    /// Push on this portal fills the list and Pull on this portal checks it, so an exit portal only
    /// shields the candies it spawned.
    /// </summary>
    List<GameObject> pushingList = new List<GameObject>();

    void OnTriggerEnter2D(Collider2D collider)
    {
        GameObject other = collider.gameObject;
        if (other.tag == "Candy")
        {
            Candy candy = other.GetComponent<Candy>();
            // The angle lies in [0, 180]; above 135 means the velocity is within 45° of pointing
            // straight against the portal's up.
            float angle = Vector2.Angle(candy.rb.velocity, (Vector2)(transform.rotation * Vector3.up));
            if (angle > 135 && angle <= 180)
            {
                Pull(candy);
            }
        }
    }

    public void Pull(Candy candy)
    {
        if (pushingList.Contains(candy.gameObject))
        {
            return;
        }

        // The warp particles take the current character's material, read at the moment of the
        // pull.
        WarpIn.GetComponent<ParticleSystemRenderer>().material = MainController.instance.WWGameManager.characterMaterials[MainController.instance.WWGameManager.CurrentCharacterIndex];
        other.WarpOut.GetComponent<ParticleSystemRenderer>().material = MainController.instance.WWGameManager.characterMaterials[MainController.instance.WWGameManager.CurrentCharacterIndex];
        WarpIn.Play();
        other.WarpOut.Play();
        if (candy.bubble != null)
        {
            WarpInBubble.Play();
            other.WarpOutBubble.Play();
        }

        candy.isPulling = true;
        candy.RemoveAllDistanceJoint();
        // The speed is read before simulation stops, and it is later handed to the exit portal.
        float magnitude = candy.rb.velocity.magnitude;
        candy.rb.simulated = false;

        // Pitch is 1 + (m − 10) / 10 × 0.2, clamped to [0.8, 1.2]. For example, m = 15 gives 1.1,
        // m = 0 gives 0.8, and m ≥ 20 gives 1.2.
        float pitch = Mathf.Clamp(1 + (-10f + magnitude) / 10f * 0.2f, 0.8f, 1.2f);
        AudioManager.Play("GameSounds/Sound/New_Sound/portal_in", SoundType.SFX, 1, null, false, false, false, 2, 2f, pitch);
        Timer.Schedule(this, 0.05f, delegate () {
            candy.gameObject.SetActive(false);
            AudioManager.Play("GameSounds/Sound/New_Sound/portal_out", SoundType.SFX, 1, null, false, false, false, 2, 2f, pitch);
        });
        if (candy.bubble != null)
        {
            candy.bubble.gameObject.SetActive(false);
        }

        Timer.Schedule(this, 1.3f, delegate () {
            // The entry speed is set on the exit portal just before Push, so the exit speed
            // follows it.
            other.pushMagnitude = magnitude;
            other.Push(candy);
        });
    }

    public void Push(Candy candy)
    {
        candy.rb.simulated = true;
        GetComponent<Animator>().SetTrigger("out");
        pushingList.Add(candy.gameObject);
        candy.transform.position = transform.Find("Spawnpoint").position;
        candy.gameObject.SetActive(true);
        // The direction runs from the portal's center to its Spawnpoint child. For example, a
        // speed of 10 with drag 0.2 gives a velocity of 8 along it.
        candy.rb.velocity = (Vector2)(candy.transform.position - transform.position).normalized * pushMagnitude * (1 - drag);
        candy.seenCamera = false;

        if (candy.bubble != null)
        {
            candy.bubble.gameObject.SetActive(true);
            candy.bubble.transform.SetPosition2D(candy.transform.position);
        }

        GameObject target = candy.gameObject;
        Timer.Schedule(this, 0.3f, delegate () {
            UpdatePushingList(target);
        });
    }

    void ShowEffectIn()
    {
        // Spawns portalEffect 0.85 above the center and slides it to the center over 0.5 s, then
        // destroys it after 1 s.
        GameObject effect = Instantiate(MonoUtils.instance.portalEffect);
        effect.transform.SetParent(transform);
        effect.transform.localPosition = new Vector3(0, 0.85f, 0);
        iTween.MoveTo(effect, iTween.Hash("position", Vector3.zero, "isLocal", true, "time", 0.5f));
        Destroy(effect, 1f);
    }

    void ShowEffectOut()
    {
        // Mirrors ShowEffectIn, moving outward to 0.45, and destroys the effect when its 0.5 s
        // slide ends.
        GameObject effect = Instantiate(MonoUtils.instance.portalEffect);
        effect.transform.SetParent(transform);
        effect.transform.localPosition = Vector3.zero;
        iTween.MoveTo(effect, iTween.Hash("position", new Vector3(0, 0.45f, 0), "isLocal", true, "time", 0.5f));
        Destroy(effect, 0.5f);
    }

    void UpdatePushingList(GameObject obj)
    {
        // Walking backward keeps removals from skipping entries. Destroyed objects are dropped
        // along with the target.
        for (int i = pushingList.Count - 1; i >= 0; --i)
        {
            GameObject item = pushingList[i];
            if (item == null || item == obj)
            {
                pushingList.Remove(item);
            }
        }
    }
}
