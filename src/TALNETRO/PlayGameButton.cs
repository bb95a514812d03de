/*
 * Acts as a game launch button that tracks press state and, when clicked in the main scene, asks
 * the platform panel manager to switch to the game scene for its GameName. OnEnable marks it
 * loaded and hides the Slot001 button while the first tutorial panel is showing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO {
	public class PlayGameButton : MonoBehaviour {

		public GameId GameName;

		private bool _isDown;
		private bool _isReady;
		private bool _isLoaded;
		private bool _isLoading;
		private float _angle;

		public bool IsReady
		{
			get { return _isReady; }
		}

		public bool IsLoaded
		{
			get { return _isLoaded; }
		}
		
		public float Angle
		{
			get { return _angle; }
			set { _angle = value; }
		}


        void OnEnable()
        {
            _isLoaded = true;

            // Deactivating here fires OnDisable, which stops coroutines and leaves _isLoaded true.
            if (this.GameName == GameId.Slot001 && PanelManager.Instance.type == PANEL.FIRST_TUTORIAL)
            {
                gameObject.SetActive(false);
            }
            else
            {
                gameObject.SetActive(true);
            }
        }

		void OnDisable() {
			_isLoaded = true;	
			StopAllCoroutines();
		}

		void Awake () {
			_isLoaded = false;
		}

		/// <summary>
		/// Waits frame by frame until the platform reports its challenge set before marking ready;
		/// during the first-time tutorial readiness is immediate.
		/// </summary>
		IEnumerator WaitForReady(){
			if (!Constants.IS_FIRST_TIME_TUTORIAL) {
				while (!PlatformPanelManager.Instance.isSetChallenge) {
					yield return new WaitForEndOfFrame ();
				}
				_isReady = true;
			} else {
				_isReady = true;
			}
		}

		public void UpdateChallenge() {
		}

		public void PressButton() {
			if (!_isLoading && !_isDown) {
				_isDown = true;
			}
		}

		public void ReleaseButton() {
			if (!_isLoading && _isDown) {
				_isDown = false;
			}
		}

		public void ClickButton() {
			// Clicks are ignored outside the main scene, so repeat clicks after the switch do
			// nothing.
			if (_isLoaded && !_isLoading && PlatformPanelManager.Instance.currentScene == SCENE.MAIN) {
				ForegroundManager.Instance.PlayTouchEffectForwardSound ();
				StopAllCoroutines ();

				PlatformPanelManager.Instance.SwitchScene (SCENE.GAME, this.GameName);
			}
		}

		public void StopAndCleanup() {
			StopAllCoroutines ();
		}

		void Update () {
		}
	}
}
