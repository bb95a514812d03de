/*
 * Finds or spawns the mini game's GameManager when this UI object wakes, adds a blur component to
 * that game's camera, and ties the game's active state to this object's own. If the properties
 * report a game scene name, an existing GameManager is searched for; otherwise the MiniGame prefab
 * is instantiated under this transform. Blur and UnBlur forward to the camera's blur component.
 * Update switches this object off while a login, registration or agreement panel is current, and
 * that deactivation hides the mini game through OnDisable.
 */
using UnityEngine;

namespace TALNETRO
{
	public class GameParentController : MonoBehaviour
	{
        // Game Manager
        private  MiniGame.GameManager     MiniGame;
        // Blur Camera
        private BlurOptimizedCamera GameBlurOptimizedCamera;

        /// <summary>
        /// Registers this object with the platform panel manager before anything else, so
        /// GameUIScene is set even when no GameManager is found afterwards.
        /// </summary>
        private void Awake()
        {
            // Init the platform scene handle
            PlatformPanelManager.Instance.GameUIScene = this.gameObject;

            // A non-empty game scene name means the game is already loaded elsewhere, so only a
            // search is done; an empty name falls back to the prefab in Resources.
            if (!string.IsNullOrEmpty(MiniGameProperties.Instance.GameScene()))
                MiniGame = UnityEngine.GameObject.FindObjectOfType<TALNETRO.MiniGame.GameManager>();
            else
            {
                GameObject game     = Resources.Load<GameObject>("Prefab/MiniGame");
                GameObject gameObj  = Instantiate(game, this.transform);
                if (gameObj != null)
                {
                    this.MiniGame = gameObj.GetComponent<TALNETRO.MiniGame.GameManager>();
                    // The GameManager may sit on the prefab root or on a child, so the root is
                    // checked first.
                    if (this.MiniGame == null)
                        this.MiniGame = gameObj.GetComponentInChildren<TALNETRO.MiniGame.GameManager>();
                }                               
            }

            // Add blur effect script to mini game camera            
            if (this.MiniGame != null && this.MiniGame._camera != null)
            {
                if (GameBlurOptimizedCamera == null)
                {
                    // Reuses a blur component already on the camera instead of adding a second
                    // one.
                    if (this.MiniGame._camera.GetComponent<BlurOptimizedCamera>() == null)
                    {
                        GameBlurOptimizedCamera     = this.MiniGame._camera.gameObject.AddComponent<BlurOptimizedCamera>();
                    }
                    else
                    {
                        GameBlurOptimizedCamera     = this.MiniGame._camera.GetComponent<BlurOptimizedCamera>();
                    }
                }
                // Applies a blur with a time of 0 as the starting look of the game camera.
                GameBlurOptimizedCamera.Blur(0);
            }    
        }

        /// <summary>
        /// OnEnable and OnDisable mirror this object's active state onto the mini game object,
        /// which may sit outside this hierarchy when it was found by search.
        /// </summary>
        private void OnEnable()
        {
            if (this.MiniGame != null)
                this.MiniGame.gameObject.SetActive(true);
        }

        private void OnDisable()
        {
            if (this.MiniGame != null)
                this.MiniGame.gameObject.SetActive(false);
        }

        // Blur the mini game looks
        public void UnBlur(float time)
        {
            if (GameBlurOptimizedCamera != null)
                GameBlurOptimizedCamera.UnBlur(time);
        }
        public void Blur(float time)
        {
            if (GameBlurOptimizedCamera != null)
                GameBlurOptimizedCamera.Blur(time);
        }

        private void Update()
        {
            if (gameObject.activeInHierarchy)
            {
                // Skipped while a panel is opening, so the check only runs once currentPanel has
                // settled.
                if (!PanelManager.Instance.OpeningNewPanel)
                {
                    Panel currentPanel = PanelManager.Instance.currentPanel;

                    if(currentPanel != null)
                    {
                        switch (currentPanel.type)
                        {
                            case PANEL.LOGIN_CHOICE:
                            case PANEL.REGISTER_EMAIL:
                            case PANEL.LOGIN_EMAIL:
                            case PANEL.FORGOT:
                            case PANEL.TALNETRO_VORTEX:
                            case PANEL.LOGIN_GUEST:
                            case PANEL.REGISTER_CHOICE:
                            case PANEL.GUEST_REGISTER_EMAIL:
                            case PANEL.AGREEMENT:
                                // Deactivating here fires OnDisable, which also hides the mini
                                // game.
                                gameObject.SetActive(false);
                                break;
                            default:
                                break;
                        }
                    }
                }
            }           
        }
    }
}
