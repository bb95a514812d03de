/*
 * Runs the level being played. SetupLevel resets score, music, gravity and cameras, collects the
 * tagged chain holders and builds a parallel suspensions list, then enables the knife. Cutting or
 * creating a rope removes or adds a holder and rebuilds suspensions, so index i in both lists
 * refers to the same rope. OnGameComplete and CheckGameOver record stars, unlocks and score, then
 * wait for the host mini-game manager before handing control to WWGameManager.GameOver.
 */
using UnityEngine;
using System.Collections;
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine.UI;

public class MainController : BaseController
{
	public GameObject mainCamera;
	public GameObject background;
	public Transform activeLevelRoot;
	public Transform levelsRoot;
	public WWGameManager WWGameManager;
	public Text levelText;
	public RopeCutter knife;

	[HideInInspector] public List<Transform> chainHolders;
	public List<Transform> suspensions;

	public static MainController instance;
	public Status status;
	public enum Status
	{
		Playing,
		Complete,
		GameOver
	}

	public Action<Transform> onRopeCut;
	private GameObject levelBackground;
	private GameObject secondaryCamera;
	public Camera StarCamera;
	
    protected override void Awake()
    {
        base.Awake();
        // Other components read this static instance, so it is set in Awake, before any Start
        // runs.
        instance = this;
    }

    protected override void Start()
    {
        base.Start();
        RopeCutter.instance.onCutRope += OnRopeCut;
    }

	public void SetupLevel()
	{
		LevelController.Score.EncryptedVariable = "0";
		string randomMusicClip = "main_music";
		// A coin flip chooses between "main_music" and "main_music_2".
		if (UnityEngine.Random.value > 0.5f)
			randomMusicClip += "_2";
		AudioManager.StopSoundOfType(SoundType.MUSIC);
        AudioManager.PlayLoop("GameSounds/" + randomMusicClip, SoundType.MUSIC, 0.7f);
		
		status = Status.Playing;
		levelText.text = "Level: " + LevelController.CurrentLevel;
		// Gravity is restored to downward in case a level inverted it; Bubble reads its sign to
		// pick its flight direction.
		if (Physics2D.gravity.y > 0)
			Physics2D.gravity = new Vector2(Physics2D.gravity.x, -Physics2D.gravity.y);
		
		mainCamera.SetActive(true);
		var allCameras = GameObject.FindGameObjectsWithTag("MainCamera");
        // The main camera stays active only if no other object tagged MainCamera exists; otherwise
        // the level's own camera takes over.
        mainCamera.SetActive(allCameras.Length == 1);
        secondaryCamera = allCameras.FirstOrDefault(cw => cw != mainCamera);

        if (secondaryCamera != null)
        {
            secondaryCamera.transform.SetParent(levelsRoot);
			// The star camera moves under the level camera, 10 units behind it with no local
			// rotation.
			StarCamera.transform.SetParent(secondaryCamera.transform);
			StarCamera.transform.localPosition = new Vector3(0f, 0f, -10);
			StarCamera.transform.localEulerAngles = Vector3.zero;
            secondaryCamera.GetComponent<Camera>().backgroundColor = Color.black;
        }
		
		levelBackground = GameObject.FindWithTag("Background");
		// The default background shows only when the level has no object tagged Background.
		background.SetActive(levelBackground == null);
		
		var chainHoldersObj = GameObject.FindGameObjectsWithTag("ChainHolder");
        chainHolders = chainHoldersObj.Select(x => x.transform).ToList();
		
		var suspensions = GameObject.FindGameObjectsWithTag("CircleSuspension");
		foreach(var obj in suspensions)
		{
			if (obj.GetComponent<CircleSuspension>() != null)
                obj.GetComponent<CircleSuspension>().onRopeCreated += OnRopeCreated;
		}
		UpdateSuspension();
		knife.Enable();
	}
	
	public void CleanUp()
	{
		if (levelBackground != null)
			Destroy(levelBackground.gameObject);
		if (secondaryCamera != null)
			Destroy(secondaryCamera.gameObject);
	}

    public void OnButtonClick(int index)
    {
        switch (index)
        {
            case 0:
                break;
        }
    }
 
    public void OnRopeCut(Transform chainHolder)
    {
		chainHolders.Remove(chainHolder);
		UpdateSuspension();
		// Listeners run after suspensions are rebuilt, so they see lists that no longer contain
		// the cut holder.
		if (onRopeCut != null) onRopeCut(chainHolder);
    }

    private void OnRopeCreated(Transform chainHolder)
    {
        chainHolders.Add(chainHolder);
		UpdateSuspension();
    }

	private void UpdateSuspension()
	{
		suspensions = new List<Transform>();
		foreach(var chainHolder in chainHolders)
		{
			// The second HingeJoint2D on a holder's first link connects to its anchor. This throws
			// if a first link has fewer than two hinges.
			suspensions.Add(chainHolder.GetChild(0).GetComponents<HingeJoint2D>()[1].connectedBody.transform);
		}
	}

	public Transform GetChainHolder(Transform suspension)
	{
		// An unknown suspension gives index -1, and indexing with -1 throws
		// ArgumentOutOfRangeException.
		int index = suspensions.IndexOf(suspension);
		return chainHolders[index];
	}
	
	public Transform GetChainHolder(DistanceJoint2D candyJoint)
	{
		return GetChainHolder(candyJoint.connectedBody.transform);
	}

    public void PauseGame()
    {
    }
	
	public void ReplayGame()
	{
		Timer.Schedule(this, 0.6f, () => {});
	}

    public void OnGameComplete()
    {
		bool firstCompletion = false;
		int level = LevelController.CurrentLevel;
        int currentStar = LevelController.GetNumStar(level);
		
		// Three stars with no ticket model count as perfect and are stored as 4, but the total
		// only grows by the 3 real stars. For example, 2 stored stars then 3 earned: stored
		// becomes 4, TotalStars rises by 1 and PlatinumStars by 1.
		if (currentStar < 4 && Stars.instance.numStars.GetDecryptedInt == 3 && Character.instance.ticketModel == null)
		{
			LevelController.SetNumStar(level, 4);//perfect star
			LevelController.TotalStars.EncryptedVariable = (LevelController.TotalStars.GetDecryptedInt + Stars.instance.numStars.GetDecryptedInt - currentStar).ToString();
			LevelController.PlatinumStars.EncryptedVariable = (LevelController.PlatinumStars.GetDecryptedInt + 1).ToString();
		}
		else if (Stars.instance.numStars.GetDecryptedInt > currentStar)
		{
			LevelController.SetNumStar(level, Stars.instance.numStars.GetDecryptedInt);//update to more stars
			LevelController.TotalStars.EncryptedVariable = (LevelController.TotalStars.GetDecryptedInt + Stars.instance.numStars.GetDecryptedInt - currentStar).ToString();
		}

		// The next level unlocks up to a cap of 100. Finishing level 100 never sets
		// firstCompletion.
		if (level + 1 > LevelController.UnlockLevel)
		{
			LevelController.UnlockLevel = Mathf.Min(level + 1, 100);
			if (level < 100)
			{
				firstCompletion = true;
			}
		}

        // The score is 6 plus 8 per star, so 3 stars give 30.
        LevelController.Score.EncryptedVariable = (6 + Stars.instance.numStars.GetDecryptedInt * 8).ToString();
		AudioManager.Play("GameSounds/Sound/win", SoundType.SFX);
		StartCoroutine(GameOverPauseSafety(firstCompletion));
    }

    public void CheckGameOver(bool offscreen)
    {
		// Only the first end of the level counts; later calls leave the score and status alone.
		if (status != Status.Complete && status != Status.GameOver)
        {
            if (offscreen)
				AudioManager.Play("GameSounds/Sound/New_Sound/fall", SoundType.SFX);
					
			status = Status.GameOver;
			LevelController.Score.EncryptedVariable = (LevelController.Score.GetDecryptedInt + 6).ToString();
            StartCoroutine(GameOverPauseSafety());
        }
    }

    private IEnumerator GameOverPauseSafety(bool firstCompletion = false)
    {
		// The wait polls once per frame and stops as soon as the host allows interaction or the
		// status is no longer Playing.
		while(!TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TALNETRO.TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
		{
			if (instance.status != Status.Playing)
				break;
			
			yield return null;
		}
		
		WWGameManager.GameOver(firstCompletion);
    }
}
