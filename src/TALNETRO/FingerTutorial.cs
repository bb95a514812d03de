/*
 * Shows a tutorial overlay that fades in a step's text and animated finger hints, then fades out
 * when told the step is done. Awake loads the step array from JSON held by one of two managers,
 * chosen by ExclusiveConstants.SINGLE_GAME_PLATFORM. FadeIn picks a step, and Initialize sets its
 * text and activates enough pooled finger containers. Update then steps the CanvasGroup alpha each
 * frame, with _isUpdating and _isShow acting as a small state machine: a finished fade-in plays
 * the fingers, and a finished fade-out stops them and may report back to the manager. Static
 * manager events drive DoneStep, which fades out, and Done, which destroys the overlay.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

namespace TALNETRO
{
    [RequireComponent(typeof(CanvasGroup))]
    public class FingerTutorial : MonoBehaviour
    {
        /// <summary>
        /// Alpha change per frame, with no deltaTime, so a full fade takes about ten frames
        /// whatever the frame rate.
        /// </summary>
        private const float kAlphaFade = 0.1f;

        public GameObject FingerPrefab;

        /// <summary>
        /// Null until Awake deserializes it; MaxStep reports 0 while it is null.
        /// </summary>
        private GameHelpData[] _helpSteps;
        /// <summary>
        /// Pool of finger containers that only grows, to the largest finger count of any step
        /// shown; surplus entries are deactivated rather than destroyed.
        /// </summary>
        private List<FingerContainer> _fingerContainers;

        private CanvasGroup _canvasGroup;
        private LocalizedTextUI _localizedtext;
        private Text _text;

        /// <summary>
        /// _isUpdating means a fade is running; _isShow gives its direction, true for fade-in and
        /// false for fade-out.
        /// </summary>
        private bool _isUpdating;
        private bool _isShow;
        /// <summary>
        /// True only between the end of a fade-in, once the fingers play, and the start of the next
        /// fade-out.
        /// </summary>
        private bool _isReady;
        private int _count;

        /// <summary>
        /// Set by DoneStep and Done and handed back to the manager when a fade-out finishes on the
        /// last step.
        /// </summary>
        private bool _isShowChallenge = true;

        /// <summary>
        /// Hold time passed to every FingerContainer.Initialize, limited to 0 to 10 in the
        /// inspector.
        /// </summary>
        [Range(0, 10f)]
        public float StopFor = 0.5f;

        public int MaxStep
        {
            get
            {
                if (_helpSteps == null)
                {
                    return 0;
                }
                else
                {
                    return _helpSteps.Length;
                }
            }
        }

        public bool IsReady
        {
            get
            {
                return _isReady;
            }
        }

        /// <summary>
        /// Starts invisible and idle. The step data is loaded only when _helpSteps is still null,
        /// so it is read once per instance.
        /// </summary>
        void Awake()
        {
            _canvasGroup = GetComponent<CanvasGroup>();
            _text = GetComponentInChildren<Text>();
            _localizedtext = GetComponentInChildren<LocalizedTextUI>();

            _count = 0;
            _canvasGroup.alpha = 0f;
            
            _isShow = false;
            _isUpdating = false;
            _isReady = false;

            if (_helpSteps == null)
            {
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    _helpSteps = JsonConvert.DeserializeObject<GameHelpData[]>(PlatformPanelManager.Instance.gameHelpData);
                }
                else
                {
                    _helpSteps = JsonConvert.DeserializeObject<GameHelpData[]>(SceneManager.Instance.gameHelpData);
                }
            }
        }

        /// <summary>
        /// The events are static, so OnDisable must remove exactly the same pair; otherwise a
        /// disabled or destroyed overlay would still receive step and finish callbacks.
        /// </summary>
        void OnEnable()
        {
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.onFinishedStepTutorial += DoneStep;
                PlatformPanelManager.onFinishedTutorial += Done;
            }
            else
            {
                SceneManager.onFinishedStepTutorial += DoneStep;
                SceneManager.onFinishedTutorial += Done;
            }
        }

        void OnDisable()
        {
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                PlatformPanelManager.onFinishedStepTutorial -= DoneStep;
                PlatformPanelManager.onFinishedTutorial -= Done;
            }
            else
            {
                SceneManager.onFinishedStepTutorial -= DoneStep;
                SceneManager.onFinishedTutorial -= Done;
            }
        }

        /// <summary>
        /// The flag is only stored here and is read later, when Update completes the fade-out.
        /// </summary>
        void DoneStep(bool showChallenge)
        {
            _isShowChallenge = showChallenge;
            FadeOut();
        }

        /// <summary>
        /// Unlike DoneStep there is no fade: the challenge is shown if requested, and then the
        /// whole overlay object is destroyed at once.
        /// </summary>
        void Done(bool showChallenge)
        {
            _isShowChallenge = showChallenge;

            if (_isShowChallenge)
            {
                if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                {
                    PlatformPanelManager.Instance.ShowInGameChallenge();
                }
                else
                {
                    SceneManager.Instance.ShowInGameChallenge();
                }
            }

            Destroy(gameObject);
        }

        void Update()
        {
            if (_isUpdating)
            {
                // Fade-in: alpha rises until it reaches 1, is clamped, the fade stops, and the
                // fingers start.
                if (_isShow)
                {
                    if (_canvasGroup.alpha < 1f)
                    {
                        _canvasGroup.alpha += kAlphaFade;
                    }
                    else
                    {
                        _canvasGroup.alpha = 1f;
                        _isShow = false;
                        _isUpdating = false;
                        Play();
                    }
                }
                else
                {
                    // Fade-out: alpha falls until it reaches 0. It is then clamped, _isShow is
                    // reset for the next FadeIn, and the fingers stop.
                    if (_canvasGroup.alpha > 0f)
                    {
                        _canvasGroup.alpha -= kAlphaFade;
                    }
                    else
                    {
                        _canvasGroup.alpha = 0f;
                        _isShow = true;
                        _isUpdating = false;
                        Stop();

                        if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
                        {
                            // Only when the manager's current step equals its max step is the
                            // finished step reported, carrying the stored challenge flag.
                            if (PlatformPanelManager.Instance.tutorialStep == PlatformPanelManager.Instance.maxTutorialStep)
                            {
                                PlatformPanelManager.Instance.FinishedStepTutorial(_isShowChallenge);
                            }
                        }
                        else
                        {
                            if (SceneManager.Instance.tutorialStep == SceneManager.Instance.maxTutorialStep)
                            {
                                SceneManager.Instance.FinishedStepTutorial(_isShowChallenge);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Replaces the first finger's positions in the stored step data with this single viewport
        /// point, so the change persists for later FadeIn calls on that step. The step needs at
        /// least one finger.
        /// </summary>
        public void FadeInWithLocation(Vector3 viewPort, int step = 0)
        {
            _helpSteps[step].fingers[0].Positions = new Vector3[] { viewPort };

            FadeIn(step);
        }

        /// <summary>
        /// The step is not range-checked and must be below MaxStep. Initialize runs before the fade
        /// so that the text and fingers are ready while the alpha rises from 0.
        /// </summary>
        public void FadeIn(int step = 0)
        {
            _count = step;

            Initialize();

            _canvasGroup.alpha = 0f;
            _isShow = true;
            _isUpdating = true;
        }

        /// <summary>
        /// Always fades from full opacity, and IsReady turns false at once, even if a fade-in was
        /// still in progress.
        /// </summary>
        public void FadeOut()
        {
            _isReady = false;
            _canvasGroup.alpha = 1f;
            _isShow = false;
            _isUpdating = true;
        }

        void Initialize()
        {
            // English is applied first when it is non-empty, then replaced by the current
            // language's string if that one is non-empty. For example, code "de" with an empty de
            // entry keeps the English text. If nothing matches, the previous step's text remains.
            if (ExclusiveConstants.SINGLE_GAME_PLATFORM)
            {
                if (_helpSteps[_count].text.en != null && _helpSteps[_count].text.en != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.en;
                }

                if (LocalizationManager.Instance.LanguageCode == "zh-CHS" && _helpSteps[_count].text.zhCHS != null && _helpSteps[_count].text.zhCHS != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.zhCHS;
                }
                else if (LocalizationManager.Instance.LanguageCode == "de" && _helpSteps[_count].text.de != null && _helpSteps[_count].text.de != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.de;
                }
                else if (LocalizationManager.Instance.LanguageCode == "es" && _helpSteps[_count].text.es != null && _helpSteps[_count].text.es != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.es;
                }
                else if (LocalizationManager.Instance.LanguageCode == "fr" && _helpSteps[_count].text.fr != null && _helpSteps[_count].text.fr != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.fr;
                }
                else if (LocalizationManager.Instance.LanguageCode == "it" && _helpSteps[_count].text.it != null && _helpSteps[_count].text.it != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.it;
                }
                else if (LocalizationManager.Instance.LanguageCode == "ja" && _helpSteps[_count].text.ja != null && _helpSteps[_count].text.ja != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.ja;
                }
                else if (LocalizationManager.Instance.LanguageCode == "ko" && _helpSteps[_count].text.ko != null && _helpSteps[_count].text.ko != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.ko;
                }
                else if (LocalizationManager.Instance.LanguageCode == "pt" && _helpSteps[_count].text.pt != null && _helpSteps[_count].text.pt != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.pt;
                }
                else if (LocalizationManager.Instance.LanguageCode == "ru" && _helpSteps[_count].text.ru != null && _helpSteps[_count].text.ru != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.ru;
                }
                else if (LocalizationManager.Instance.LanguageCode == "zh-CHT" && _helpSteps[_count].text.zhCHT != null && _helpSteps[_count].text.zhCHT != string.Empty)
                {
                    _text.text = _helpSteps[_count].text.zhCHT;
                }
            }
            else
            {
                // The localization key is built from the game id and the step index. For example,
                // id 7 and step 2 give "TALNETRO.Game.7.Step2".
                var key = "TALNETRO.Game." + SceneManager.Instance.gameInfo.Id.ToString() + ".Step" + _count.ToString();
                _localizedtext.UpdateKey(key);
            }
            
            if (_fingerContainers == null)
            {
                _fingerContainers = new List<FingerContainer>();
            }

            // The pool grows by the shortfall: 1 existing container and a 3-finger step give 2 new
            // clones.
            if (_fingerContainers.Count < _helpSteps[_count].fingers.Length)
            {
                var sub = _helpSteps[_count].fingers.Length - _fingerContainers.Count;
                if (sub > 0)
                {
                    for (var i = 0; i < sub; i++)
                    {
                        var clone = GameObject.Instantiate(FingerPrefab) as GameObject;
                        // After parenting, local position and scale are reset so that each clone
                        // starts at the overlay's origin at unit scale.
                        clone.transform.SetParent(transform);
                        clone.transform.localPosition = Vector3.zero;
                        clone.transform.localScale = Vector3.one;
                        var finger = clone.GetComponent<FingerContainer>();
                        _fingerContainers.Add(finger);
                    }
                }
            }

            // The first N containers receive this step's finger data and the rest are hidden and
            // stopped. For example, 3 pooled containers and a 1-finger step leave 1 active and 2
            // inactive.
            for (var i = 0; i < _fingerContainers.Count; i++)
            {
                if (i < _helpSteps[_count].fingers.Length)
                {
                    _fingerContainers[i].gameObject.SetActive(true);
                    _fingerContainers[i].Initialize(_helpSteps[_count].fingers[i], StopFor);
                }
                else
                {
                    _fingerContainers[i].gameObject.SetActive(false);
                    _fingerContainers[i].StopUpdate();
                }
            }
        }

        /// <summary>
        /// Only active containers play; IsReady becomes true here, after the fade-in has completed.
        /// </summary>
        void Play()
        {
            for (var i = 0; i < _fingerContainers.Count; i++)
            {
                if (_fingerContainers[i].gameObject.activeSelf)
                {
                    _fingerContainers[i].Play();
                }
            }

            _isReady = true;
        }

        /// <summary>
        /// Stops only active containers, because inactive ones were already stopped in Initialize.
        /// </summary>
        void Stop()
        {
            for (var i = 0; i < _fingerContainers.Count; i++)
            {
                if (_fingerContainers[i].gameObject.activeSelf)
                {
                    _fingerContainers[i].StopUpdate();
                }
            }
        }
    }
}
