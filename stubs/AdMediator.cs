// Stand-in for the platform's AdMediator (banner, interstitial and video ads): shows no ad and grants no reward.
// Nothing in the game waits on onInGameInterstitialFinished, so it is never raised. Own code.
using System;

namespace TALNETRO
{
	public class AdMediator
	{
		static readonly AdMediator instance = new AdMediator();

		public static AdMediator Instance { get { return instance; } }

		public static Action onInGameInterstitialFinished;

		/// <summary>No banner is shown.</summary>
		public bool ShowInGameBanner() { return false; }

		public void DestroyBanner() { }

		public void ShowSpecialGameCurrencyVideo() { }

		public void ShowInGameInterstitial() { }
	}
}
