/*
 * Saves the user's chosen charity on the server, then shows a charity-support popup with two
 * callbacks. Both callbacks store the charity id in PlayerProfile, save the lowercased charity
 * name in PlayerPrefs and open the game selection panel; the second also posts a Facebook share
 * naming the charity. Success is handled entirely through that popup, and OnCallSucceed is not
 * raised. A non-zero code or a 412 raises OnCallFailed directly, other failures show a problem
 * popup first, and no internet uses the base handling.
 */
using TALNETRO;
using System;
using UnityEngine;

namespace LanlaTix
{
	public class UpdateUserCharity : NetworkRequest
	{
		#region ATTRIBUTES
		private string _charityName;
		private string _accessToken;
		private string _charityID;
		#endregion

		#region PUBLIC_MEMBER_FUNCTIONS
		public UpdateUserCharity(REST restType, string url, string charityName, string accessToken, string charityID, bool needToken = true)
			: base(restType, url, needToken) 
		{
			_charityName = charityName;
			_accessToken = accessToken;
			_charityID = charityID;
		}
		#endregion
		
		#region OVERRIDE_FUNCTIONS
		protected override void Initialize()
		{
			// Only the name and token are sent; the charity id is kept locally and stored after
			// success.
			AddField("charityName", _charityName);
			AddField("token", _accessToken);
		}
			
		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				string newName;
				// A name such as "Alpha | A" is shown as "Alpha" by taking the trimmed part before
				// the first bar; a name with no bar is used whole.
				string[] charitySplit = _charityName.Split(new char[] { '|' });
				if (charitySplit.Length > 1)
					newName = charitySplit[0].Trim();
				else
					newName = _charityName;

				ForegroundManager.Instance.OpenPopupSpecial(POPUP.CHARITY, Constants.GetSpecialInfo("charity_support"), null, new string[] { newName }, new Action<string>((type) =>
				{
					PlayerProfile.CharityID = _charityID;
					// The full lowercased name, including any text after the bar, is what gets
					// stored.
					PlayerPrefs.SetString("BigTimeCharitySupport", _charityName.ToLower());
					
					PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
				}),
				new Action<string>((type) =>
				{
                    // The charity is stored before sharing, so it is saved even if the share does
                    // not finish.
                    PlayerProfile.CharityID = _charityID;
                    PlayerPrefs.SetString("BigTimeCharitySupport", _charityName.ToLower());

                    // The message uses the shortened display name, not the full stored charity
                    // name.
                    string message = "I just helped support " + newName + " by playing free games! Help make a difference and win some money by downloading Big Time!";
					FacebookManager.Instance.ShareUsOnFacebook("https://www.games-portal.example/s/img/game_BT.jpg", message, "Big Time - Play. Earn. Win!", "https://www.games-portal.example/wgw/rO");

					PanelManager.Instance.OpenPanel(PANEL.GAME_SELECTION);
				}), TextAnchor.UpperCenter, BUTTON_NUM.NONE);
			}
			else
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}
		}

		protected override void ResponseStatus412 ()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
			
		protected override void ResponseStatusFailed()
		{
			ForegroundManager.Instance.OpenPopupSimple(POPUP.SIMPLE_DIALOG, Constants.GetSimpleInfo("err_problem"), null, null, (arg) =>
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}, null, TextAnchor.UpperCenter, BUTTON_NUM.NONE);
		}
		protected override void ResponseStatusNoInternet()
		{
			base.ResponseStatusNoInternet ();
		}
		#endregion
	}
}
