/*
 * Drives a level-select button: each enable hides its children, then a coroutine reveals them a
 * frame later and styles the button from LevelController's unlock and star data. OnClick loads the
 * level only when both its page and the level are unlocked.
 */
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class LevelButton : MonoBehaviour
{
	public GameObject starRoot;

	public GameObject[] stars;

	public CButton cButton;

	private int levelIndex;

	private int screenIndex;

	public Sprite platinumStar;

	private Sprite goldStar;

	private void Awake()
	{
		// Caches the first star's starting sprite as the gold look, so Setup can restore it after
		// a platinum swap.
		goldStar = stars[0].GetComponent<Image>().sprite;
	}

	private void Start()
	{
		screenIndex = base.transform.parent.GetSiblingIndex();
		// Level numbers are 1-based with 20 per screen: parent sibling index 2 and own index 4
		// give 2*20+4+1 = 45.
		levelIndex = screenIndex * 20 + base.transform.GetSiblingIndex() + 1;
	}

	private void OnEnable()
	{
		foreach (Transform item in base.transform)
		{
			item.gameObject.SetActive(false);
		}
		StartCoroutine(Setup());
	}

	private IEnumerator Setup()
	{
		// Waiting one frame lets Start set the indices first, since OnEnable runs before Start on
		// the first enable.
		yield return null;
		foreach (Transform item in base.transform)
		{
			item.gameObject.SetActive(true);
		}
		if (LevelController.PageUnlocked(screenIndex) && LevelController.LevelUnlocked(levelIndex))
		{
			cButton.SetActiveSprite(true);
			cButton.buttonText.SetActive(true);
			cButton.GetComponentInChildren<TextMeshProUGUI>().text = levelIndex.ToString();
			int numStar = LevelController.GetNumStar(levelIndex);
			if (levelIndex == LevelController.UnlockLevel && levelIndex < 100)
			{
				starRoot.SetActive(false);
			}
			else
			{
				starRoot.SetActive(true);
				stars[0].gameObject.SetActive(numStar >= 1);
				stars[1].gameObject.SetActive(numStar >= 2);
				stars[2].gameObject.SetActive(numStar >= 3);
				// Four stars means platinum; any other count resets to gold, since the sprites
				// persist between enables.
				if (numStar == 4)
				{
					stars[0].GetComponent<Image>().sprite = platinumStar;
					stars[1].GetComponent<Image>().sprite = platinumStar;
					stars[2].GetComponent<Image>().sprite = platinumStar;
				}
				else
				{
					stars[0].GetComponent<Image>().sprite = goldStar;
					stars[1].GetComponent<Image>().sprite = goldStar;
					stars[2].GetComponent<Image>().sprite = goldStar;
				}
			}
		}
		else
		{
			cButton.SetActiveSprite(false);
			starRoot.SetActive(false);
			cButton.buttonText.SetActive(false);
		}
		cButton.button.interactable = true;
	}

	public void OnClick()
	{
		if (LevelController.PageUnlocked(screenIndex) && LevelController.LevelUnlocked(levelIndex))
		{
			LevelController.CurrentLevel = levelIndex;
			Object.FindObjectOfType<WWGameManager>().LoadLevel(levelIndex);
			AudioManager.Play("GameSounds/Sound/button", SoundType.SFX);
		}
	}
}
