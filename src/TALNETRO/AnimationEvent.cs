/*
 * Runs a reward offer through the Kiip events. SwitchScene shows a loader and saves a moment named
 * for the last draw credit, and a successful save shows a poptart. A content event stores its
 * quantity in encrypted form, and dismissing the poptart either opens a ticket popup that credits
 * the player or ends at once. Failures and the popup's callback call EndOffer, which clears the
 * draw state and winner keys, returns to game selection and destroys the parent object. Handlers
 * are attached in OnEnable and detached in OnDisable.
 */
using UnityEngine;

namespace TALNETRO
{
    public class AnimationEvent : MonoBehaviour
    {
        const string kKey1 = "KIIP_KEY_PLACEHOLDER";
        const string kKey2 = "KIIP_VALUE_KEY_PLACEHOLDER";

        /// <summary>
        /// Holds the encrypted reward quantity from the last content event. SwitchScene empties it,
        /// so if it is empty when the poptart is dismissed, no content arrived for this offer.
        /// </summary>
        private string _ticket = string.Empty;

        public Animator glowExplosion;

        void OnEnable()
        {
            Kiip.sessionFailedToStartEvent        += sessionFailedToStartEvent;
            Kiip.sessionStartedEvent              += sessionStartedEvent;
            Kiip.onSaveMomentFailedEvent          += onSaveMomentFailedEvent;
            Kiip.onSaveMomentFinishedEvent        += onSaveMomentFinishedEvent;
            Kiip.onContentEvent                   += onContentEvent;
            Kiip.onShowNotificationEvent          += onShowNotificationEvent;
            Kiip.onClickNotificationEvent         += onClickNotificationEvent;
            Kiip.onDismissNotificationEvent       += onDismissNotificationEvent;
            Kiip.onShowModalEvent                 += onShowModalEvent;
            Kiip.onDismissModalEvent              += onDismissModalEvent;
            Kiip.onShowPoptartEvent               += onShowPoptartEvent;
            Kiip.onDismissPoptartEvent            += onDismissPoptartEvent;
            Kiip.onVideoShowEvent                 += onVideoShowEvent;
            Kiip.onVideoDismissEvent              += onVideoDismissEvent;
        }

        /// <summary>
        /// Detaching matters because EndOffer destroys the parent object. Unity calls OnDisable on
        /// destroy, so the static Kiip events stop holding handlers of a destroyed component.
        /// </summary>
        void OnDisable()
        {
            Kiip.sessionFailedToStartEvent        -= sessionFailedToStartEvent;
            Kiip.sessionStartedEvent              -= sessionStartedEvent;
            Kiip.onSaveMomentFailedEvent          -= onSaveMomentFailedEvent;
            Kiip.onSaveMomentFinishedEvent        -= onSaveMomentFinishedEvent;
            Kiip.onContentEvent                   -= onContentEvent;
            Kiip.onShowNotificationEvent          -= onShowNotificationEvent;
            Kiip.onClickNotificationEvent         -= onClickNotificationEvent;
            Kiip.onDismissNotificationEvent       -= onDismissNotificationEvent;
            Kiip.onShowModalEvent                 -= onShowModalEvent;
            Kiip.onDismissModalEvent              -= onDismissModalEvent;
            Kiip.onShowPoptartEvent               -= onShowPoptartEvent;
            Kiip.onDismissPoptartEvent            -= onDismissPoptartEvent;
            Kiip.onVideoShowEvent                 -= onVideoShowEvent;
            Kiip.onVideoDismissEvent              -= onVideoDismissEvent;
        }
        void sessionFailedToStartEvent(string param)
        {
            Debug.Log("sessionFailedToStartEvent: " + param);
            EndOffer();
        }
        void sessionStartedEvent()
        {
        }
        void onSaveMomentFailedEvent(string param)
        {
            Debug.Log("onSaveMomentFailedEvent: " + param);
            EndOffer();
        }
        /// <summary>
        /// A true flag shows the poptart, which later leads to onDismissPoptartEvent; false ends
        /// the offer with no reward.
        /// </summary>
        void onSaveMomentFinishedEvent(bool flag)
        {
            Debug.Log("onSaveMomentFinishedEvent ---- " + flag);
            if (flag)
            {
                Kiip.showPoptart();
            }
            else
            {
                EndOffer();
            }
        }
        void onContentEvent(Kiip.Content content)
        {
            Debug.Log("onContentEvent = " + content);
            // The quantity is kept only as the string Encryption.Encrypt returns and is read back
            // with DecryptInt under the same two constants, so both calls must keep matching keys.
            _ticket = Encryption.Encrypt(kKey1, kKey2, content.quantity);
        }
        void onShowNotificationEvent()
        {
        }
        void onClickNotificationEvent()
        {
        }
        void onDismissNotificationEvent()
        {
        }
        void onShowModalEvent()
        {            
        }
        void onDismissModalEvent()
        {
        }
        void onShowPoptartEvent()
        {
            
        }
        void onDismissPoptartEvent()
        {
            Debug.Log("onDismissPoptartEvent");
            if (!string.IsNullOrEmpty(_ticket))
            {
                int tickets = Encryption.DecryptInt(kKey1, kKey2, _ticket);
                // The credit and EndOffer run inside the callback passed to OpenPopupSpecial, so
                // the parent object stays alive until that callback is invoked.
                ForegroundManager.Instance.OpenPopupSpecial(
                    POPUP.TICKET_EARNED,
                    Constants.GetSpecialInfo ("watched_video"),
                    new long[1] { tickets }, 
                    new string[1] { Conversion.AddCommas (tickets) },
                    (type) =>
                    {
                        ScoreManager.Instance.AddCredit("Rewards", "rewards", tickets);
                        EndOffer();
                    }
                );
            }
            else
            {
                EndOffer();
            }
        }
        void onVideoShowEvent()
        {
        }
        void onVideoDismissEvent()
        {       
        }

        /// <summary>
        /// Clearing _ticket first keeps a quantity from an earlier offer from being paid out when
        /// this offer's poptart is dismissed.
        /// </summary>
        public void SwitchScene()
        {
            ForegroundManager.Instance.ShowLoader(true);
            _ticket = string.Empty;
            long lastdraw = Encryption.DecryptLong(
                                "CONFIG_KEY_PLACEHOLDER", 
                                "CONFIG_VALUE_KEY_PLACEHOLDER", 
								PlayerProfile.LastDrawCredit);
            // Buckets the decrypted last draw credit into a moment name. Because branches are
            // tested in order, each lower-bound test only repeats what the previous branch already
            // ruled out. For 7500, the tests < 1, < 1000 and < 5000 fail and < 10000 matches,
            // giving ticket_5K; 100000 or more gives ticket_100K.
            if (lastdraw < 1)
            {
                Kiip.saveMoment("ticket_0");                
            }
            else if (lastdraw >= 1 && lastdraw < 1000)
            {
                Kiip.saveMoment("ticket_1");                
            }
            else if (lastdraw >= 1000 && lastdraw < 5000)
            {
                Kiip.saveMoment("ticket_1K");                
            }
            else if (lastdraw >= 5000 && lastdraw < 10000)
            {
                Kiip.saveMoment("ticket_5K");                
            }
            else if (lastdraw >= 10000 && lastdraw < 20000)
            {
                Kiip.saveMoment("ticket_10K");                
            }
            else if (lastdraw >= 20000 && lastdraw < 50000)
            {
                Kiip.saveMoment("ticket_20K");                
            }
            else if (lastdraw >= 50000 && lastdraw < 100000)
            {
                Kiip.saveMoment("ticket_50K");                
            }               
            else
            {
                Kiip.saveMoment("ticket_100K");                
            }
        }

        /// <summary>
        /// The flag, message, winner keys and panel are handled before Destroy, which removes the
        /// parent, and this component with it, at the end of the frame.
        /// </summary>
        void EndOffer()
        {
            Constants.IS_DRAWING = false;
            ForegroundManager.Instance.stripPanel.ShowDrawMessage();
            // BigTalnetroVortex reads most of these keys for the winner and charity display, so
            // deleting them makes the next draw fall back to its defaults unless they are written
            // again.
            PlayerPrefs.DeleteKey("BigTimeWinnerFirstName");
            PlayerPrefs.DeleteKey("BigTimeWinnerLastName");
            PlayerPrefs.DeleteKey("BigTimeWinnerPrize");
            PlayerPrefs.DeleteKey("BigTimeWinnerCharityFirstName");
            PlayerPrefs.DeleteKey("BigTimeWinnerCharityLastName");
            PlayerPrefs.DeleteKey("BigTimeWinnerCharityPrize");
            PlayerPrefs.DeleteKey("BigTimeWinnerCharityEnable");
            PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
            Destroy(transform.parent.gameObject);

        }

        public void ShowGlow()
        {
			glowExplosion.Play ("Glow_ExplosionShort");
        }
    }
}
