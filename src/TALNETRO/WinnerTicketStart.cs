/*
 * Finds the scene's BigTalnetroVortex and StripPanel on wake and forwards three calls to them:
 * hide the strip's draw message, switch the ticket to the charity winner, and release the
 * next-prize animation.
 */
using UnityEngine;

namespace TALNETRO
{
    public class WinnerTicketStart : MonoBehaviour
    {
        private BigTalnetroVortex _bigTalnetroVortex;
        private StripPanel _stripPanel;

        void Awake()
        {
            _bigTalnetroVortex = FindObjectOfType<BigTalnetroVortex> ();
            _stripPanel = FindObjectOfType<StripPanel>();
        }

        public void HideMessage()
        {
            if (_stripPanel != null)
            {
                _stripPanel.HideDrawMessage();
            }
        }

        public void UpdateImage()
        {
            _bigTalnetroVortex.UpdateWinner();
        }
        public void Ready()
        {
            _bigTalnetroVortex.ReadyForPrize();
        }
    }
}
