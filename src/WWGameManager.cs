/*
 * Switches among three scene roots, home, level select and play, each with its own camera, and
 * drives level flow in play. SetScene tears down the old scene, activates the new root and, for
 * play, loads and sets up the level for currentLevelIndex before starting the game. Update pauses
 * and resumes tweens when the mini-game host withdraws priority or interaction during play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TALNETRO;
using TALNETRO.MiniGame;

public class WWGameManager : MonoBehaviour {

    /// <summary>
    /// Highest level number; finishing it with at least one star returns to the selector.
    /// </summary>
    public const int MAX_LEVELS = 100;

    #region Editor Variables
    [SerializeField]
    GameObject sceneHome;
    [SerializeField]
    GameObject sceneLevelSelect;
    [SerializeField]
    GameObject sceneMain;

    [SerializeField]
    private Camera cameraHome;
    [SerializeField]
    private Camera cameraLevelSelect;
    [SerializeField]
    private Camera cameraMain;

    [SerializeField]
    MainController mainController;

    public GameManager gameManager;

    public Sprite[] characterSprites;
    public Material[] characterMaterials;
    #endregion

    #region Variables
    /// <summary>
    /// Indexed by scene number: 0 home, 1 level select, 2 play, as Awake fills both lists.
    /// </summary>
    List<GameObject> sceneList;
    List<Camera> cameraList;

    public int currentSceneIndex;
    /// <summary>
    /// -1 until a level is chosen; the value picks the Level_ resource to load.
    /// </summary>
    int currentLevelIndex;
    GameObject activeLevel;
    private bool paused = false;
    public bool TutorialStepComplete;
    #endregion


    public bool Paused
    {
        get { return paused; }
        set { paused = value; }
    }


    private void Update()
    {
        // Pausing applies only in the play scene, and only while MainController is Playing. Any other
        // status falls through to the resume branch.
        if (currentSceneIndex == 2)
        {
            // Both host checks must pass for play to go on; failing either one pauses.
            if (!TalnetroGameConnector.Instance.MiniGameManager.GameHasPriority() || !TalnetroGameConnector.Instance.MiniGameManager.InteractionAllowed())
            {
                if (MainController.instance.status == MainController.Status.Playing)
                {
                    // The paused flag makes the tween pause happen once per blocked stretch, not
                    // every frame.
                    if (!paused)
                    {
                        Paused = true;
                        // Pause iTween animations
                        iTween.Pause("Move");
                        iTween.Pause("Rotate");
                        iTween.Pause("Scale");
                    }
                    return;
                }
            }
            // Resume iTween animations
            if (paused)
            {
                Paused = false;
                iTween.Resume("Move");
                iTween.Resume("Rotate");
                iTween.Resume("Scale");
            }
        }
    }

    int currentCharacterIndex = 0;
    public int CurrentCharacterIndex
    {
        get
        {
            return currentCharacterIndex;
        }
        set
        {
            currentCharacterIndex = value;

            if (currentSceneIndex == 2)
            {
                // Takes the first Candy found and sets its child sprite from characterSprites at
                // the new index.
                var candy = FindObjectOfType<Candy>();

                var spriteR = candy.GetComponentInChildren<SpriteRenderer>();
                if (spriteR != null)
                {
                    spriteR.sprite = characterSprites[CurrentCharacterIndex];
                }
            }
        }
    }

    void Awake()
    {
        // -1 marks no scene yet, so the first SetScene skips teardown.
        currentSceneIndex = -1;
        currentLevelIndex = -1;

        sceneList = new List<GameObject>();
        sceneList.Add(sceneHome);
        sceneList.Add(sceneLevelSelect);
        sceneList.Add(sceneMain);

        cameraList = new List<Camera>();
        cameraList.Add(cameraHome);
        cameraList.Add(cameraLevelSelect);
        cameraList.Add(cameraMain);
    }

    void Start()
    {
        SetScene(0);
    }

    public void StartGame()
    {
        ShowLevelMenu();
    }

    public void ForceGameSelectionScene()
    {
        SetScene(0);
    }

    public void ShowLevelMenu()
    {
        SetScene(1);
    }

    public void GameOver(bool firstCompletion = false) {
        // A completed level waits 3 seconds before game over, any other status 1 second.
        if( MainController.instance.status == MainController.Status.Complete )
        {
            gameManager.GameOverDelay = 3.0f;
        }
        else
        {
            gameManager.GameOverDelay = 1.0f;
        }

        // Attempts are reported only on the first completion of the current level.
        if ( firstCompletion )
        {
            gameManager.SendLevelAttemptsForCompletedLevel(currentLevelIndex);
        }

        gameManager.GameOver();
    }

    public void QuitGame()
    {
        SetScene(0);
    }

    public void NextLevel()
    {
        if( currentLevelIndex == MAX_LEVELS && LevelController.GetNumStar(MAX_LEVELS) > 0 )
        {
            SetScene(1);
        }
        else if ( LevelController.LevelUnlocked(currentLevelIndex + 1) )
        {
            // Integer division gives the next level's page when pages hold 20 levels from 1:
            // finishing 40 checks page 2, finishing 39 checks page 1.
            if ( LevelController.PageUnlocked( currentLevelIndex / 20 ) )
            {
                currentLevelIndex += 1;
                LevelController.CurrentLevel = currentLevelIndex;
                SetScene(2);
            }
            else
            {
                // Skipping the level selector because it jumps to next page backwards
                if ( currentLevelIndex % 20 == 0 )
                {
                    // Set only when the next level begins a page, as after level 40; other cases
                    // just open the selector.
                    LevelController.forceLockedPage = true;
                }
                SetScene(1);
            }
        }
        else
        {
            // When the next level is still locked, the current level is replayed.
            ResetLevel();
        }
    }

    public void LoadLevel(int level)
    {
        currentLevelIndex = level;
        SetScene(2);
    }

    public void ResetLevel()
    {
        SetScene(2);
    }

    public void SetScene(int targetIndex)
    {
        // StartCoroutine runs up to the first yield at once, so the switch and activation happen
        // in this call and a play level loads over the next frames.
        StartCoroutine(SetSceneRoutine(targetIndex));
    }

    IEnumerator SetSceneRoutine(int targetIndex)
    {
        if (currentSceneIndex >= 0)
        {
            switch (currentSceneIndex)
            {
                case 0:
                    break;
                case 1:
                    break;
                case 2:
                    // ensure previously loaded level is removed
                    if (activeLevel != null)
                    {
                        // Get available camera control
                        MainController.instance.StarCamera.transform.SetParent(MainController.instance.transform.parent);
                        // The star camera is reparented and reset to (0, 0, -10) before the level
                        // is destroyed, so it outlives the level.
                        MainController.instance.StarCamera.transform.localPosition = new Vector3(0,0,-10);
                        MainController.instance.StarCamera.transform.localEulerAngles = Vector3.zero;

                        Destroy(activeLevel.gameObject);
                        Stars.instance.Reset();
                        foreach( GameObject obj in GameObject.FindGameObjectsWithTag("Rope2D").ToList() )
                        {
                            Destroy(obj);
                        }
                        mainController.CleanUp();
                        paused = false;
                    }
                    break;
            }
            sceneList[currentSceneIndex].SetActive(false);
        }

        // All tween records are dropped on every switch, so none carry over into the new scene.
        iTween.tweens.Clear();

        currentSceneIndex = targetIndex;
        sceneList[currentSceneIndex].SetActive(true);
        gameManager._camera = cameraList[currentSceneIndex];

        switch (currentSceneIndex)
        {
            case 0:
                // nothing to do in main menu
                yield break;
            case 1:
                // nothing to do in level select
                yield break;
            case 2:
                break;
            default:
                yield break;
        }
        // Waits a frame after activating the play root before instantiating the level, and another
        // before SetupLevel.
        yield return null;

        // Store the level we are loading
        activeLevel = Instantiate(Resources.Load("Level_" + currentLevelIndex.ToString()) as GameObject);
        activeLevel.transform.SetParent(mainController.levelsRoot);
        MainController.instance.activeLevelRoot = activeLevel.transform;
        yield return null;
        
        mainController.SetupLevel();

        // Every load, a replay included, counts as an attempt.
        gameManager.PlayGame();
        gameManager.AddLevelAttempt(currentLevelIndex);
    }

    public void StartTutorial() {
        TutorialStepComplete = false;
        
        // The tutorial always plays level 1.
        currentLevelIndex = 1;
        LevelController.CurrentLevel = currentLevelIndex;
        
        SetScene(2);
        
        StartCoroutine(TutorialRoutine());
    }

    IEnumerator TutorialRoutine() {
        yield return null;

        Candy c = null;
        // Polls each frame until the loaded level's Candy exists, then until it has no connected
        // chain holders, which completes the step.
        while( c == null )
        {
            yield return null;
            c = FindObjectOfType<Candy>();
        }

        while (c.GetConnectedChainHolders().Count() > 0)
        {
            yield return null;
        }

        TutorialStepComplete = true;
    }
}
