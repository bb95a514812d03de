/*
 * Shows a locked-page notice on a snapping level scroll view: on a page whose star threshold isn't
 * met it hides the level-select sign, shows the stars still needed and starts a coroutine that
 * pulses that number and drifts the bubble around.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class UnlockLevel : MonoBehaviour {
    public SnapScrollRect snapScrollRect;
    public GameObject content;
    public TextMeshProUGUI neededStarsValue;
    public GameObject selectLevelSign;
    public Animator bubbleAnimator;

    public static UnlockLevel instance;

    Coroutine flashRountine;

    void Awake() {
         instance = this;
    }

	// Use this for initialization
	void Start () {
        snapScrollRect.onPageChanged += OnPageChanged;
	}

    private void OnDisable()
    {
        // Restores the default look on disable; hiding content also makes the flash loop exit at
        // its next check.
        selectLevelSign.SetActive(true);
        content.SetActive(false);
        bubbleAnimator.ResetTrigger("fly");
    }

    void OnPageChanged(int page)
    {
        content.SetActive(!LevelController.PageUnlocked(page));
        selectLevelSign.SetActive(LevelController.PageUnlocked(page));

        if (!LevelController.PageUnlocked(page))
        {
            // Page 1 needs 56, so with 40 stars the label reads 16.
            neededStarsValue.text = (LevelController.StarsNeeded(page) - LevelController.TotalStars.GetDecryptedInt).ToString();

            // Any running flash is stopped first so two loops never fight over the label.
            if (flashRountine != null)
            {
                StopCoroutine(flashRountine);
            }
            flashRountine = StartCoroutine(FlashRoutine());

            bubbleAnimator.SetTrigger("fly");
            bubbleAnimator.speed = 0.6f;
        }
    }

    IEnumerator FlashRoutine()
    {
        float x = 0.0f;
        float startSize = 40f;
        Color startColor = new Color(0.964705882f, 0.674509804f, 0.109803922f);
        Color otherColor = new Color(0.898039216f, 0.317647069f, 0.0f);

        GameObject gameObject = bubbleAnimator.transform.parent.gameObject;
        Vector3 startPos =  gameObject.transform.localPosition;
        Vector3 targetPos = new Vector3(Random.value * 100 - 50, Random.value * 100 - 50, startPos.z);
        float startTime = Time.time;
        float length = 7;


        while (content.gameObject.activeSelf)
        {
            // Font size swings between 37 and 57 and the colour between the two shades, with x
            // advancing about five radians per second.
            neededStarsValue.fontSize = startSize + Mathf.Sin(x) * 10.0f + 7.0f;
            neededStarsValue.color  = Color.Lerp(startColor, otherColor, (Mathf.Sin(x) + 1.0f) / 2.0f);
            x += Time.smoothDeltaTime * 5.0f;

            // Moves toward a random target over 7 seconds; the first target lies within ±50 on
            // each axis, later ones within ±30.
            float percentComplete = (Time.time - startTime) / length;
            if( percentComplete < 1.0f)
            {
                gameObject.transform.localPosition = Vector3.Lerp(startPos, targetPos, percentComplete);    
            }
            else
            {
                startPos = gameObject.transform.localPosition;
                startTime = Time.time;
                targetPos = new Vector3(Random.value * 60 - 30, Random.value * 60 - 30, startPos.z);

                length = 7;
            }
            yield return null;
        }

        // Cleared so a later page change doesn't try to stop a finished coroutine.
        flashRountine = null;
    }
}
