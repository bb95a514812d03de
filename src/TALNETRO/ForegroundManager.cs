using System;
using UnityEngine;
using UnityEngine.UI;

namespace TALNETRO
{
    /// <summary>
    /// The platform's foreground: the popup dialog (one open at a time), the loader, the in-game
    /// UI and the ticket strip.
    /// </summary>
    public class ForegroundManager : MonoBehaviour
    {
        // Touch sound of a forward (confirming) tap.
        private const string kTouchForwardSound = "PlatformSounds/touch_forward";

        // Wired like the editor does.
        public InGameUI ingameUI;
        public StripPanel stripPanel;
        public GameObject loader;
        // The popup dialog's object, shown while a popup is open (optional).
        public GameObject popup;

        // The open popup.
        public POPUP popupType;
        public Info popupInfo;
        public long[] popupValues;
        public string[] popupTexts;

        private bool _isPopupShow;
        private BUTTON_NUM _popupButtons;
        private Action<string> _onButton1;
        private Action<string> _onButton2;

        private static ForegroundManager _instance;

        public static ForegroundManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType(typeof(ForegroundManager)) as ForegroundManager;
                    if (_instance == null)
                    {
                        _instance = new GameObject("ForegroundManager").AddComponent<ForegroundManager>();
                    }
                }
                return _instance;
            }
        }

        // While a popup is open, the game does not have priority.
        public bool isPopupShow
        {
            get { return _isPopupShow; }
        }

        void Awake()
        {
            if (_instance == null)
                _instance = this;
        }

        #region Popups
        /// <summary>
        /// Opens a text popup; its title, message and button texts come from info (Constants).
        /// </summary>
        public void OpenPopupSimple(POPUP type, Info info, long[] values, string[] texts, Action<string> onButton1, Action<string> onButton2 = null, TextAnchor anchor = TextAnchor.UpperCenter, BUTTON_NUM buttons = BUTTON_NUM.NONE)
        {
            OpenPopup(type, info, values, texts, onButton1, onButton2, buttons);
        }

        /// <summary>
        /// Opens a popup of a special kind (tickets earned, version, charity, ...); values and texts
        /// are the numbers and words it shows, e.g. the tickets earned.
        /// </summary>
        public void OpenPopupSpecial(POPUP type, Info info, long[] values, string[] texts, Action<string> onButton1, Action<string> onButton2 = null, TextAnchor anchor = TextAnchor.UpperCenter, BUTTON_NUM buttons = BUTTON_NUM.NONE)
        {
            OpenPopup(type, info, values, texts, onButton1, onButton2, buttons);
        }

        public void OpenPopup1Btn(POPUP type, string message, string title, string buttonText, Action<string> onButton, TextAnchor anchor)
        {
            Info info = new Info();
            info.title = title;
            info.message = message;
            info.button1 = buttonText;
            OpenPopup(type, info, null, null, onButton, null, BUTTON_NUM.ONE);
        }

        public void OpenPopup2Btn(POPUP type, string message, string title, string button1, string button2, Action<string> onButton1, Action<string> onButton2, TextAnchor anchor)
        {
            Info info = new Info();
            info.title = title;
            info.message = message;
            info.button1 = button1;
            info.button2 = button2;
            OpenPopup(type, info, null, null, onButton1, onButton2, BUTTON_NUM.NONE);
        }

        /// <summary>
        /// Presses button 1 or 2 of the open popup: the popup closes, then that button's callback
        /// runs with the button's text (or the popup type's name when it has none). Closing first
        /// lets the callback open the next popup.
        /// </summary>
        public void PressButton(int n)
        {
            if (!_isPopupShow)
                return;
            // A one-button popup has no second button to press.
            if (n == 2 && _popupButtons == BUTTON_NUM.ONE)
                return;

            Action<string> callback = n == 1 ? _onButton1 : _onButton2;
            string text = n == 1 ? popupInfo.button1 : popupInfo.button2;
            if (string.IsNullOrEmpty(text))
                text = popupType.ToString();

            ClosePopup();

            if (callback != null)
                callback(text);
        }

        private void OpenPopup(POPUP type, Info info, long[] values, string[] texts, Action<string> onButton1, Action<string> onButton2, BUTTON_NUM buttons)
        {
            popupType = type;
            popupInfo = info;
            popupValues = values;
            popupTexts = texts;
            _onButton1 = onButton1;
            _onButton2 = onButton2;
            _popupButtons = buttons;
            _isPopupShow = true;

            if (popup != null)
                popup.SetActive(true);
        }

        private void ClosePopup()
        {
            _isPopupShow = false;
            popupInfo = null;
            popupValues = null;
            popupTexts = null;
            _onButton1 = null;
            _onButton2 = null;

            if (popup != null)
                popup.SetActive(false);
        }
        #endregion

        public void ShowLoader(bool show)
        {
            if (loader != null)
                loader.SetActive(show);
        }

        public void PlayTouchEffectForwardSound()
        {
            AudioManager.Play(kTouchForwardSound, SoundType.SFX);
        }
    }

    /// <summary>
    /// The in-game UI over the mini game: pause, resume and restart buttons, and the booster
    /// particle.
    /// </summary>
    public class InGameUI : MonoBehaviour
    {
        // The booster effect's object (optional).
        public GameObject boosterParticle;

        public void Pause()
        {
            Scene.Pause(true);
        }

        public void Resume()
        {
            Scene.Pause(false);
        }

        public void Restart()
        {
            Scene.Restart();
        }

        public void ToggleBoosterParticle(bool on)
        {
            if (boosterParticle != null)
                boosterParticle.SetActive(on);
        }

        public void RemoveBooseterParticle()
        {
            if (boosterParticle != null)
            {
                Destroy(boosterParticle);
                boosterParticle = null;
            }
        }
    }

    /// <summary>
    /// The ticket strip: the player's ticket count (reduced while a draw drains it), the level bar
    /// and the draw message.
    /// </summary>
    public class StripPanel : MonoBehaviour
    {
        private const string kPassword = "<ENCRYPTION_PASSWORD>";
        private const string kSalt = "<ENCRYPTION_SALT>";

        // Wired like the editor does (all optional).
        public Text ticketText;
        public Image levelBar;
        public GameObject drawMessage;

        private long _tickets;

        void Awake()
        {
            _tickets = ReadTickets();
            SetShownTickets(_tickets);
        }

        /// <summary>
        /// Reads the ticket count from the profile again and shows it; show also makes the strip
        /// visible.
        /// </summary>
        public void UpdateTicketOnly(bool show)
        {
            _tickets = ReadTickets();
            SetShownTickets(_tickets);
            if (show)
                gameObject.SetActive(true);
        }

        /// <summary>
        /// Fills the level bar with the player's tickets against the pot's average.
        /// </summary>
        public void UpdateLevelBar()
        {
            if (levelBar == null)
                return;
            long average = Pots.Instance.AvgTicket;
            levelBar.fillAmount = average > 0 ? Mathf.Clamp01((float)_tickets / average) : 0f;
        }

        /// <summary>
        /// Shows that fraction of the tickets: the draw drains them from 1 to 0.
        /// </summary>
        public void ReduceTicket(float fraction)
        {
            SetShownTickets((long)Mathf.Round(_tickets * Mathf.Clamp01(fraction)));
        }

        public void ShowDrawMessage()
        {
            if (drawMessage != null)
                drawMessage.SetActive(true);
        }

        public void HideDrawMessage()
        {
            if (drawMessage != null)
                drawMessage.SetActive(false);
        }

        private void SetShownTickets(long tickets)
        {
            if (ticketText != null)
                ticketText.text = Conversion.AddCommas(tickets);
        }

        private static long ReadTickets()
        {
            return Encryption.DecryptLong(kPassword, kSalt, PlayerProfile.DrawPoints);
        }
    }
}
