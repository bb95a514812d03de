/*
 * Asks the server for the active pot with an empty form and reports the result. Code 0 goes to
 * OnCallSucceed and code 3 shows a no-pot dialog; other codes reach neither callback. Every
 * non-200 outcome calls OnCallFailed with true.
 */
using UnityEngine;

using TALNETRO;

namespace LanlaTix
{
    public class GetActivePot : NetworkRequest
	{
		public GetActivePot(REST restType, string url, bool needToken = true)
			: base(restType, url, needToken) {}
		
		/// <summary>
		/// No fields are added; the request relies on what the base class sends.
		/// </summary>
		protected override void Initialize ()
		{

		}
		
		protected override void ResponseStatus200()
		{
            
                if (_responseCode == 0)
                {
                    if (OnCallSucceed != null)
                        OnCallSucceed(_restType, _responseData);
                }

                else if (_responseCode == 3)
                {
                    // IS_POT_LOADED is set only after the user closes this dialog, not when it
                    // opens.
                    ForegroundManager.Instance.OpenPopupSimple(TALNETRO.POPUP.SIMPLE_DIALOG, TALNETRO.Constants.GetSimpleInfo("err_no_pot"), null, null,
                        (string type) =>
                        {
                            TALNETRO.Constants.IS_POT_LOADED = true;
                        });
                }

                else
                {
                    // Any other code sets the flag at once and fires no callback.
                    TALNETRO.Constants.IS_POT_LOADED = true;
                }
            
		}
		
		protected override void ResponseStatus412()
		{
            // All three failure paths pass true as the second argument.
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
		}
		
		protected override void ResponseStatusFailed()
		{
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
		}

		protected override void ResponseStatusNoInternet()
		{
			/* 
			 * Error Code
			 * 23 = connection error
			 */
			
            if (OnCallFailed != null)
            {
                OnCallFailed(_restType, true);
            }
		}
		
	}
}
