/*
 * Loads share texts for Facebook and Twitter into Constants and may queue user message popups,
 * optionally for a given user id. The body is first read as a TextInfo object whose share texts go
 * to SetSocialText and whose messages go to CheckPopup. If anything in that path throws, it is
 * read as a bare SocialTextInfo array. OnCallSucceed is raised right after, while popups may still
 * be open. Any non-success outcome raises OnCallFailed without a popup.
 */
using System;
using UnityEngine;
using TALNETRO;

namespace LanlaTix
{
	public class SocialText : NetworkRequest
	{
		private const string FACEBOOK = "facebook";
		private const string TWITTER = "twitter";

		private string _userId;
		
		#region PUBLIC_MEMBER_FUNCTIONS
		public SocialText(REST restType, string url, string userId, bool needToken = true)
			: base(restType, url, needToken)
		{
			_userId = userId;
		}
		#endregion

		#region OVERRIDE_FUNCTIONS

		protected override void Initialize()
		{
			// Without a user id the request carries no fields at all.
			if (!string.IsNullOrEmpty(_userId))
				AddField("userId", _userId);			
		}
		
		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				try
				{
					TextInfo textInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<TextInfo>(_responseData);
					
					SetSocialText(textInfo.dtext);

					// CheckPopup indexes the array directly, so it is only started with at least
					// one message.
					if (textInfo.umessages.Length > 0)
					{
						int loop = 0;
						CheckPopup(textInfo.umessages, loop);
					}
				}
				catch (Exception)
				{
					// Any exception in the object path, including one from parsing or from the
					// message array, lands here, and the body is read again as a plain array of
					// share texts.
					SocialTextInfo[] textInfo = Newtonsoft.Json.JsonConvert.DeserializeObject<SocialTextInfo[]>(_responseData);
					SetSocialText(textInfo);
				}

				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			else
			{
				if (OnCallFailed != null)
					OnCallFailed(_restType, false);
			}
		}

		/// <summary>
		/// Shows the messages one at a time, starting at index count and moving to the next only
		/// from the current popup's close callback; entries whose popup flag is false are skipped.
		/// For example, with [no popup, popup with reward 5, popup with reward 0], index 0 is
		/// skipped, index 1 shows a ticket popup and credits 5 on close, and then index 2 shows a
		/// one-button dialog.
		/// </summary>
		private void CheckPopup(MessageTextInfo[] msgInfos, int count)
		{
			if (msgInfos[count].popup)
			{
				long tickets = msgInfos[count].reward;

				// A positive reward shows the ticket-earned popup and credits the tickets, cast to
				// int, when it is closed; otherwise the message is shown as a plain dialog.
				if (tickets > 0)
				{
					ForegroundManager.Instance.OpenPopupSpecial(TALNETRO.POPUP.TICKET_EARNED, Constants.GetSpecialInfo("watched_video"), new long[]{tickets}, new string[]{Conversion.AddCommas(tickets)}, 
					(type) =>
					{
						ScoreManager.Instance.AddCredit("Rewards", "rewards", (int)tickets, 0);
						count++;
						if (count < msgInfos.Length)
							CheckPopup(msgInfos, count);
					}, null, TextAnchor.UpperCenter, BUTTON_NUM.ONE);
				}
				else
				{
					Debug.Log("msgInfos[count].buttonText = " + msgInfos[count].buttonText);
					ForegroundManager.Instance.OpenPopup1Btn(TALNETRO.POPUP.SIMPLE_DIALOG, msgInfos[count].message, msgInfos[count].subject, msgInfos[count].buttonText, 
					(obj) =>	
					{
						// The button link is opened only when one is given, before moving on to
						// the next message.
						if (!string.IsNullOrEmpty(msgInfos[count].buttonLink))
							Application.OpenURL(msgInfos[count].buttonLink);
						
						count++;
						if (count < msgInfos.Length)
							CheckPopup(msgInfos, count);
					},
					TextAnchor.UpperCenter);
				}
			}
			else if (count + 1 < msgInfos.Length)
				CheckPopup(msgInfos, count + 1);
		}

		/// <summary>
		/// Names are matched case-insensitively against "facebook" and "twitter"; other names are
		/// ignored and a later duplicate overwrites an earlier one.
		/// </summary>
		private void SetSocialText(SocialTextInfo[] sText)
		{
			foreach (SocialTextInfo text in sText)
			{
				if (text.name.ToLower() == FACEBOOK)
				{
					Constants.FACEBOOK_TEXT = text.text;
				}
				else if (text.name.ToLower() == TWITTER)
				{
					Constants.TWITTER_TEXT = text.text;
				}
			}
		}

		protected override void ResponseStatus412 ()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
			
		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
				OnCallFailed(_restType, false);
		}
		#endregion
	}
}
