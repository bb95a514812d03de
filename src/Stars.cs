/*
 * Keeps the collected star count as a static singleton, stored as a string in an
 * EncryptedGameVariable. AddStar raises the count to at most 3, shows the matching star object and
 * plays a sound for that star. Reset sets the count back to zero and hides the stars.
 */
using UnityEngine;
using TALNETRO;

public class Stars : MonoBehaviour
{
	public EncryptedGameVariable numStars;

	public GameObject[] starObjects;

	public static Stars instance;

	void Awake()
	{
		instance = this;
		numStars = new EncryptedGameVariable(ENCRYPTTYPE.INT);
		numStars.EncryptedVariable = "0";
	}

	public void Reset()
	{
		numStars.EncryptedVariable = "0";
		for(int i = 0; i < starObjects.Length; i++)
		{
			if(starObjects[i].activeSelf)
			{
				// Clearing any pending trigger stops "show" from firing again when the star is
				// next activated.
				starObjects[i].GetComponent<Animator>().ResetTrigger("show");
				starObjects[i].SetActive(false);
			}
		}
	}
	
	public void AddStar()
	{
        // For example, a count of 2 becomes 3. At 3 it stays 3, so the third star is triggered
        // again.
        numStars.EncryptedVariable = Mathf.Min(numStars.GetDecryptedInt+1, 3).ToString();
        // The count n selects index n-1, so starObjects needs at least three entries.
        starObjects[numStars.GetDecryptedInt-1].SetActive(true);
        starObjects[numStars.GetDecryptedInt - 1].GetComponent<Animator>().SetTrigger("show");
        //play pitched sound based on this star appearing (1,2 or 3)
        string pitch = numStars.GetDecryptedInt == 1 ? "star_1" : numStars.GetDecryptedInt == 2 ? "star_2" : "star_3";
        AudioManager.Play("GameSounds/Sound/" + pitch, SoundType.SFX, 1, null, false, false, false, 2, 2, 1);
    }
}
