/*
 * Plays the big winner draw screen. It fills a ticket with the winner's name, prize and photo from
 * PlayerPrefs, or with fixed sample values in dragon mode, drains the strip panel's tickets during
 * the first seconds of a draw, and waits for clicks on the finished ticket animation. A click
 * either ends the draw or, when a charity winner is enabled, fades the bar and plays the charity
 * clip. UpdateWinner then swaps in the charity name and the image that WaitForLoadingCharity
 * prepared. ReadyForPrize and ShowNextPrize together open the next-prize animation, and EndDraw
 * marks the draw viewed and refreshes the pot and shared user data.
 */
using UnityEngine;
using System.Collections;

namespace TALNETRO
{
    public class BigTalnetroVortex : MonoBehaviour
    {
		/// <summary>
		/// Seconds of fade, used both to start the background loop early and as that loop's fade
		/// time.
		/// </summary>
		private const float FADE_TIME = 2.75f;
        public MeshRenderer facebookImage;
        public Texture2D defaultImage;
        public Texture2D dragonImage;
        public Texture2D dragonCharityImage;

		private TalnetroBarFade _talnetroBarFade;
		private Animator _talnetroWithStar;
        private Animator _prizeAnimation;
        private TextMesh _prizeText;

        private Animator ticketAnimation;

        private TextMesh ticketNameText;
        private TextMesh ticketInfoText;

        /// <summary>
        /// timeIn counts seconds of drawing while drainTickets is set; drainTickets turns false
        /// once the drain reaches zero.
        /// </summary>
        private float timeIn;
        private bool drainTickets = true;

        private StripPanel _stripPanel;

		private float _soundTime;
        private float _volumn;

		private string _url;
        private string _urlCharity;

        private bool _showCharity;

        /// <summary>
        /// _isDrawEnd switches Update from waiting for the ticket click to managing the prize
        /// animation, and _readyForPrize gates WaitForPrize.
        /// </summary>
        private bool _isDrawEnd;
        private bool _readyForPrize;
        private Texture2D charityImage;
        /// <summary>
        /// The crop for charityImage is held apart from the material until UpdateWinner applies it.
        /// The identity defaults leave a fallback image uncropped.
        /// </summary>
        private Vector2 charityScale = Vector2.one;
        private Vector2 charityOffset = Vector2.zero;

        void Awake() {
			_talnetroWithStar = transform.Find("Winrs_With_Stars").GetComponent<Animator>();
            _prizeAnimation = transform.Find("NextPrize").GetComponent<Animator>();
            _prizeText = _prizeAnimation.transform.Find("Prize").GetComponent<TextMesh>();
            ticketAnimation = transform.Find("Big_Talnetro_Ticket").GetComponent<Animator>();
            ticketNameText = ticketAnimation.transform.Find("BigWinnerName").GetComponent<TextMesh>();
            ticketInfoText = ticketAnimation.transform.Find("BigWinnerQuote").GetComponent<TextMesh>();
            // Changes to sharedMaterial reach every renderer that uses the material and outlive
            // this object, so the crop from an earlier winner photo is reset to identity here.
            facebookImage.sharedMaterial.SetTextureScale ("_MainTex", Vector2.one);
			facebookImage.sharedMaterial.SetTextureOffset ("_MainTex", Vector2.zero);
            _stripPanel              = FindObjectOfType<StripPanel>();            
			_talnetroBarFade = FindObjectOfType<TalnetroBarFade>();			
            _isDrawEnd = false;
            _readyForPrize = false;
        }

        void Start()
        {
            AudioManager.StopSoundOfType(SoundType.MUSIC);
            // The loop starts FADE_TIME seconds before the point given by the value Play returns,
            // and WaitForSound waits that long before starting it.
            _soundTime = AudioManager.Play("Vortex sequence", SoundType.SFX, 1.0f, null, false, false, false, 2f, 2f, 1f) - FADE_TIME;

            // Dragon mode shows fixed sample values and the bundled images, and _showCharity is
            // false, so no charity step follows the winner ticket.
            if (Constants.IS_DRAGON && Constants.IS_CLICK_DRAGON)
            {
                _showCharity = false;
                SetName("Alex","Sample",1000000);
                facebookImage.sharedMaterial.mainTexture = dragonImage;
                charityImage = dragonCharityImage;
            }
            else
            {
                _url = PlayerPrefs.GetString("BigTimeWinnerImageUrl", string.Empty);
                string first = PlayerPrefs.GetString("BigTimeWinnerFirstName", "no name");
                string last = PlayerPrefs.GetString("BigTimeWinnerLastName", "no name");
                
                long prize = 0;
                // A missing or non-numeric prize becomes 0, which SetName shows by hiding the
                // prize text.
                if (!long.TryParse(PlayerPrefs.GetString("BigTimeWinnerPrize", string.Empty), out prize))
                    prize = 0;
				_showCharity = PlayerPrefs.GetInt("BigTimeWinnerCharityEnable", 0) == 1 ? true : false;
                _urlCharity = PlayerPrefs.GetString("BigTimeWinnerCharityImageUrl", string.Empty);
                Debug.Log("_showCharity = " + _showCharity);
                Debug.Log("_url = " + _url);
                SetName(first, last, prize);
                // Both images load in parallel, and until the winner photo arrives the material
                // keeps the texture it already had.
                if (!string.IsNullOrEmpty(_url))
                {
                    StartCoroutine(WaitForLoading(_url));
                }
                if (!string.IsNullOrEmpty(_urlCharity))
                {
                    StartCoroutine(WaitForLoadingCharity(_urlCharity));
                }
            }
            StartCoroutine(WaitForSound());
        }

		IEnumerator WaitForSound()
		{
			yield return new WaitForSeconds (_soundTime);
			AudioManager.PlayLoop("Winner Page BGM Loop NORM", SoundType.MUSIC, fadeTime : FADE_TIME);
		}

        IEnumerator WaitForLoading(string url)
        {
            Debug.Log ("url = " + url);
			WWW www = new WWW (url);
            yield return www;
            // A failed request or a missing texture falls back to defaultImage.
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning ("Can't load the image = " + www.error);
                facebookImage.sharedMaterial.mainTexture = defaultImage;
            }
            else if (www.texture != null)
            {
                Texture2D fbtexture = www.texture;
                // Crops the longer side to a centered square. A 200x100 image gives ratio 2, scale
                // (0.5, 1) and offset (0.25, 0), showing the middle half of its width; tall images
                // get the same on the vertical axis.
                if (fbtexture.width > fbtexture.height) {
                    float ratio = (float)fbtexture.width / (float)fbtexture.height;
                    facebookImage.sharedMaterial.SetTextureScale ("_MainTex", new Vector2 ( 1f / ratio, 1 ));
                    float offset = (1f - 1f / ratio) / 2f;
					facebookImage.sharedMaterial.SetTextureOffset ("_MainTex", new Vector2 ( offset, 0 ));
                } else {
					float ratio = (float)fbtexture.height / (float)fbtexture.width;
					facebookImage.sharedMaterial.SetTextureScale ("_MainTex", new Vector2 ( 1, 1f / ratio ));
					float offset = (1f - 1f / ratio) / 2f;
					facebookImage.sharedMaterial.SetTextureOffset ("_MainTex", new Vector2 ( 0, offset ));
				}
                facebookImage.sharedMaterial.mainTexture = fbtexture; 
            }
            else
            {
                facebookImage.sharedMaterial.mainTexture = defaultImage;
            }
			www.Dispose ();
        }
        IEnumerator WaitForLoadingCharity(string url)
        {
            Debug.Log("url = " + url);
            WWW www = new WWW(url);
            yield return www;
            if (!string.IsNullOrEmpty(www.error))
            {
                Debug.LogWarning("Can't load the image = " + www.error);
                charityImage = defaultImage;
            }
            else if (www.texture != null)
            {
                Texture2D fbtexture = www.texture;
                Debug.Log("texture.width = " + fbtexture.width);
                Debug.Log("texture.height = " + fbtexture.height);
                if (fbtexture.width > fbtexture.height)
                {
                    float ratio = (float)fbtexture.width / (float)fbtexture.height;
                    // The crop is kept for the charity image and set on the shared material only
                    // when UpdateWinner shows it, so the winner photo keeps its own crop.
                    charityScale = new Vector2(1f / ratio, 1);
                    float offset = (1f - 1f / ratio) / 2f;
                    charityOffset = new Vector2(offset, 0);
                }
                else
                {
                    float ratio = (float)fbtexture.height / (float)fbtexture.width;
                    charityScale = new Vector2(1, 1f / ratio);
                    float offset = (1f - 1f / ratio) / 2f;
                    charityOffset = new Vector2(0, offset);
                }
                charityImage = fbtexture;
            }
            else
            {
                charityImage = defaultImage;
            }
            www.Dispose();
        }

        public void SetName(string first, string last, long prize)
        {            
            // If both name parts are empty, or either equals no one ignoring case, the ticket
            // reads No winner. A single non-empty part of 25 or more characters is cut to its
            // first 21 plus three dots. Two parts whose joined length with the space reaches 25,
            // such as 8 + 17 + 1 = 26, keep the first name and shorten the last to its initial and
            // a dot.
            if(!string.IsNullOrEmpty(first) || !string.IsNullOrEmpty(last)) 
            {
                if(first.ToLower() != "no one" && last.ToLower() != "no one")
                {
                    if(string.IsNullOrEmpty(first) || string.IsNullOrEmpty(last))
                    {
                        string temp;
                        int length;
                        if (string.IsNullOrEmpty(first))
                        {
                            length = last.Length;
                            temp = last;
                        }
                        else
                        {
                            length = first.Length;
                            temp = first;
                        }
                        if (length >= 25)
                            ticketNameText.text = Conversion.FirstCapLetter(temp.Substring(0, 21) + "...");
                        else
                            ticketNameText.text = Conversion.FirstCapLetter(temp);
                    }
                    else
                    {
                        int length = first.Length + last.Length + 1;
                        if (length >= 25)
                            ticketNameText.text = Conversion.FirstCapLetter(first) + " " + Conversion.FirstCapLetter(last.Substring(0, 1) + ".");
                        else
                            ticketNameText.text = Conversion.FirstCapLetter(first) + " " + Conversion.FirstCapLetter(last);
                    }

                }
                else
                {
                    ticketNameText.text = "No winner";
                }
            }
            else
            {
                ticketNameText.text = "No winner";
            }
			
            // A prize of 0 hides the prize line entirely; any other value is shown in dollars with
            // AddCommas.
            if(prize == 0)
            {
                ticketInfoText.gameObject.SetActive(false);
            }
            else
            {                
                ticketInfoText.gameObject.SetActive(true);
                ticketInfoText.text = "$" + Conversion.AddCommas(prize);  
            }

        }
        /// <summary>
        /// Switches the ticket to the charity winner, with the name from the charity keys and no
        /// last name. It applies whatever charityImage and charity crop hold at call time, then
        /// sets the bar's charity text.
        /// </summary>
        public void UpdateWinner()
        {
            if (Constants.IS_DRAGON && Constants.IS_CLICK_DRAGON)
            {
                SetName("UNICEF", string.Empty, 1000000);
            }
            else
            {
                string first = PlayerPrefs.GetString("BigTimeWinnerCharityFirstName", string.Empty);
                string last = string.Empty;
                long prize = System.Convert.ToInt64(PlayerPrefs.GetString("BigTimeWinnerCharityPrize", string.Empty));
                SetName(first, last, prize);
            }
            facebookImage.sharedMaterial.SetTextureScale("_MainTex", charityScale);
            facebookImage.sharedMaterial.SetTextureOffset("_MainTex", charityOffset);
            facebookImage.sharedMaterial.mainTexture = charityImage; 
			_talnetroBarFade.UpdateCharityText ();
        }
        void Update()
        {
            if (Constants.IS_DRAWING)
            {				
				if(drainTickets) 
                {							
                    // Nothing drains for the first second, then the value falls linearly over six
                    // seconds. At timeIn 4, value is 0.5 and ReduceTicket gets 0.5. After 7
                    // seconds it is pinned at 0 and the drain stops.
                    timeIn += Time.deltaTime;
                    if (timeIn > 1 && timeIn < 7)
                    {
                        float value = (timeIn - 1) / 6;
                        _stripPanel.ReduceTicket(1 - value);
                    }
                    else if(timeIn > 7)
                    {
                        _stripPanel.ReduceTicket(0);
                        drainTickets = false;
                    }
                }
                if (!_isDrawEnd)
                {
                    // Clicks count only once layer 0 of the ticket animator is in a finished
                    // state. FinishedWinner leads to the charity clip when _showCharity is set,
                    // and Finished always ends the draw.
                    if (ticketAnimation.GetCurrentAnimatorStateInfo(0).IsName("FinishedWinner") && Input.GetMouseButtonDown(0))
                    {
                        if (!_showCharity)
                        {
                            EndDraw();
                        }
                        else
                        {
                            _talnetroBarFade.FadeOut();
                            ticketAnimation.Play("Big_Talnetro_Ticket_Charity");
                        }
                    }
                    else if (ticketAnimation.GetCurrentAnimatorStateInfo(0).IsName("Finished") && Input.GetMouseButtonDown(0))
                    {
                        EndDraw();
                    }

                }
                else
                {
                    // After the draw ends, an open prize animation is closed again once it reaches
                    // PrizeStay, so each ShowNextPrize opens it for one pass.
                    if(_prizeAnimation.GetBool("Open"))
                    {
                        if (_prizeAnimation.GetCurrentAnimatorStateInfo(0).IsName("PrizeStay"))
                        {
                            _prizeAnimation.SetBool("Open", false);
                        }
                    }
                }
            }
        }

        public void ReadyForPrize()
        {
            _readyForPrize = true;
        }

        /// <summary>
        /// Shortens the prize. Values below 10000 are shown in full with commas, so 9500 gives
        /// $9,500. Up to 999999 the last three digits are dropped, so 25000 gives $25K and 12500
        /// gives $12K. From a million the last six are dropped, so 2500000 gives $2M.
        /// </summary>
        public void ShowNextPrize(int prize)
        {
            if (prize < 10000)
            {
                _prizeText.text = "$" + Conversion.AddCommas(prize);
            }
            else if (prize >= 10000 && prize < 1000000)
            {
                string text = prize.ToString();
                _prizeText.text = "$" + text.Substring(0, text.Length - 3) + "K";
            }
            else
            {
                string text = prize.ToString();
                _prizeText.text = "$" + text.Substring(0, text.Length - 6) + "M";
            }
            StartCoroutine(WaitForPrize());
        }
        /// <summary>
        /// Polls once per frame until ReadyForPrize sets the flag, so ShowNextPrize may be called
        /// early and the opening simply waits.
        /// </summary>
        IEnumerator WaitForPrize()
        {
            while (!_readyForPrize)
            {
                yield return new WaitForEndOfFrame();
            }
            _prizeAnimation.SetBool("Open", true);
        }

		/// <summary>
		/// Setting _isDrawEnd first stops the click handling in Update, so a second click cannot
		/// run EndDraw again.
		/// </summary>
		private void EndDraw()
        {
			_isDrawEnd = true;
            ticketAnimation.Play("Big_Talnetro_Ticket_End");
            _talnetroWithStar.Play("WinrsDrawUp");
            _talnetroBarFade.FadeOut ();
            PlayerProfile.IsDrawViewed = true;

			NetworkCommunication.Instance.GetUserPot ();
            Constants.IS_CLICK_DRAGON = false;
            // When a shared key is in use, the stored user id picks the shared record to refresh
            // after the draw; if no record matches, the refresh is skipped.
            if (PlatformSharedDataManager.Instance.UsingSharedKey)
            {
                SharedAppData user = PlatformSharedDataManager.Instance.GetUserWithUserID(PlayerPrefs.GetString("BigTimeUserID", string.Empty));
                if (user != null)
                {
                    user.RefreshCurrentUserWithServerDataForDraw();
                }
            }
		}
    }
}
