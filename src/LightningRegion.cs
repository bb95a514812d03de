/*
 * Switches its first child, the active region, on and off every activeTime seconds of unpaused
 * time. SwitchRoutine counts down each frame and stops counting while the game manager reports
 * Paused. The paused field remembers the previous state, so the child's audio is paused or resumed
 * only once per transition.
 */
using UnityEngine;
using System.Collections;

public class LightningRegion : MonoBehaviour {

    bool paused;
    public bool isOn = true;
    public float activeTime = 3.5f;

    // Use this for initialization
    void Start () {
        UpdateUI();
        StartCoroutine(SwitchRoutine());
	}

    IEnumerator SwitchRoutine()
    {
        yield return null;
        float wait = activeTime;
        while (gameObject.activeSelf)
        {
            if (MainController.instance.WWGameManager.Paused)
            {
                if (!paused)
                {
                    paused = true;
                    if (isOn)
                    {
                        // Audio is touched only when isOn, because the child holding the
                        // AudioSource is inactive otherwise.
                        transform.GetChild(0).GetComponent<AudioSource>().Pause();
                    }
                }
            }
            else
            {
                if (paused)
                {
                    paused = false;
                    if (isOn)
                    {
                        transform.GetChild(0).GetComponent<AudioSource>().UnPause();
                    }
                }
            }


            if (paused)
            {
            }
            else
            {
                // With the default of 3.5, a switch happens after 3.5 s of unpaused time. Any
                // overshoot below zero is discarded when wait resets.
                wait -= Time.deltaTime;
            }

            if (wait <= 0)
            {
                Switch();
                wait = activeTime;
            }
            yield return null;
        }
    }

    void Switch()
    {
        // Once status leaves Playing, each later switch forces the region off.
        if (MainController.instance.status == MainController.Status.Playing)
        {
            isOn = !isOn;
        }
        else
        {
            isOn = false;
        }
        UpdateUI();
    }

    void UpdateUI()
    {
        // The child's active state is the region's only visible output, and deactivating it also
        // silences its audio.
        transform.GetChild(0).gameObject.SetActive(isOn);
    }
}
