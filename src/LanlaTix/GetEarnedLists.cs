/*
 * Posts the access token to fetch a list and hands the raw response text to OnCallSucceed when the
 * server code is 0. Nonzero codes, 412 and other failures all go through FailedRequest, which
 * shows the err_request dialog and then calls OnCallFailed with false. A lost connection is left
 * to the base class.
 */
using UnityEngine;

using TALNETRO;

namespace LanlaTix
{
	public class GetEarnedLists : NetworkRequest
	{
		private string _accessToken;
		
		public GetEarnedLists(REST restType, string url, string accessToken, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
		}
		
		protected override void Initialize ()
		{
			AddField("token", _accessToken);
		}
		
		protected override void ResponseStatus200()
		{
			// A 200 with a nonzero code counts as a failure, the same as a 412.
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
					OnCallSucceed(_restType, _responseData);
			}
			
			else
			{
				FailedRequest();
			}
		}
		
		protected override void ResponseStatus412()
		{
			FailedRequest();
		}
		
		protected override void ResponseStatusFailed()
		{
			FailedRequest();
		}
		
		protected override void ResponseStatusNoInternet()
		{
			/* 
			 * Error Code
			 * 23 = connection error
			 */
			
			base.ResponseStatusNoInternet();
		}
		
		/// <summary>
		/// OnCallFailed fires only from the dialog's close callback, never before the popup is
		/// shown.
		/// </summary>
		private void FailedRequest()
		{
			/* 
			 * Error Code
			 * 0 = err_request
			 */
			
			ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("err_request"), null, null,
				(string data) => {
					if (OnCallFailed != null)
						OnCallFailed (_restType, false);					
				});
		}
	}
}
