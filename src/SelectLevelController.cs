using UnityEngine;
using System.Collections;
using TMPro;

public class SelectLevelController : BaseController
{
	public SnapScrollRect scrollRect;
	public TextMeshProUGUI numStarText;
	public GameObject prev, next;

	protected override void Start()
	{
		base.Start();
		scrollRect.onPageChanged += UpdateButtons;
	}

	void OnEnable()
	{
		StartCoroutine(Setup());
	}

	IEnumerator Setup()
	{
		yield return null;//wait for everything active
		AudioManager.StopSoundOfType(SoundType.MUSIC);
		AudioManager.PlayLoop("GameSounds/menu_music", SoundType.MUSIC, 0.6f);
		// Twenty levels per page, so unlock level 21 gives page 1 and level 20 gives page 0.
		int world = (LevelController.UnlockLevel - 1) / 20;//world to scroll to
		if (!LevelController.PageUnlocked(world))//will this scroll be to an locked frame? May happened when we reset the game and show level select controller
		{
			if (LevelController.forceLockedPage)
			{
				LevelController.forceLockedPage = false;
			}
			else//don't scroll to that locked index, scroll one more back and show it is locked
			{
				world--;
			}
		}
		scrollRect.SetPage(world);
		numStarText.text = LevelController.TotalStars.GetDecryptedInt.ToString();
	}

	public void UpdateButtons(int index)
	{
		prev.SetActive(index > 0);
		// Pages run 0 to 4, so next is hidden on the last one.
		next.SetActive(index < 4);
	}
}
