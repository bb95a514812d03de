/*
 * Sends a like for a winner, with the token plus an optional page number and winner user id. A
 * code 0 reply ends the request without invoking either callback. Nonzero codes and 412 replies
 * retry, and network failures report false.
 */
namespace LanlaTix
{
	public class LikeWinner : NetworkRequest
	{
		private string _accessToken;

		private string _pageNum;

		private string _winnerUserId;

		public LikeWinner(TALNETRO.REST restType, string url, string accessToken, string winnerUserId, string pageNum, bool needToken = true)
			: base(restType, url, needToken)
		{
			_accessToken = accessToken;
			_pageNum = pageNum;
			_winnerUserId = winnerUserId;
		}

		protected override void Initialize()
		{
			AddField("token", _accessToken);
			// Null and empty page numbers and user ids are both left out of the form.
			if (!string.IsNullOrEmpty(_pageNum))
			{
				AddField("pageNumber", _pageNum);
			}
			if (!string.IsNullOrEmpty(_winnerUserId))
			{
				AddField("userId", _winnerUserId);
			}
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode != 0)
			{
				RetryCall();
			}
		}

		protected override void ResponseStatus412()
		{
			RetryCall();
		}

		protected override void ResponseStatusFailed()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, false);
			}
		}
	}
}
