/*
 * Loads a list of recent winners without a token field, paging and scoping the query from the
 * constructor arguments. Only code 0 succeeds. Other codes and 412 replies retry, and both failure
 * paths pass true.
 */
namespace LanlaTix
{
	public class GetWinners : NetworkRequest
	{
		private int _winnerNum;

		private int _talnetroPage;

		private string _userId;

		public GetWinners(TALNETRO.REST restType, string url, int winnerNum, int talnetroPage, string userId, bool needToken = true)
			: base(restType, url, needToken)
		{
			_winnerNum = winnerNum;
			_talnetroPage = talnetroPage;
			_userId = userId;
		}

		protected override void Initialize()
		{
			// A count of exactly 1 also sends lastNAll and, when it is known, the user id. For
			// example, winnerNum 5 with page -1 sends only lastN=5.
			if (_winnerNum == 1)
			{
				if (_userId != null && _userId != string.Empty)
				{
					AddField("userId", _userId);
				}
				AddField("lastNAll", "1");
			}
			AddField("lastN", _winnerNum.ToString());
			// A page of -1 means no page; any other value is sent as pageN.
			if (_talnetroPage != -1)
			{
				AddField("pageN", _talnetroPage.ToString());
			}
		}

		protected override void ResponseStatus200()
		{
			if (_responseCode == 0)
			{
				if (OnCallSucceed != null)
				{
					OnCallSucceed(_restType, _responseData);
				}
			}
			else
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
				OnCallFailed(_restType, true);
			}
		}

		protected override void ResponseStatusNoInternet()
		{
			if (OnCallFailed != null)
			{
				OnCallFailed(_restType, true);
			}
		}
	}
}
