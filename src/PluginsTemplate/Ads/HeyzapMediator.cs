using Heyzap;
using PluginsTemplate.Managers;
using UnityEngine;

namespace PluginsTemplate.Ads
{
	/// <summary>
	/// Serves the three ad types through Heyzap's mediation: interstitials as static ads,
	/// video ads and incentivized ads as rewarded ones. In NON_AUTOMATIC mode Heyzap's own
	/// fetching is turned off and every fetch comes from the game.
	/// </summary>
	public class HeyzapMediator : Mediator
	{
		private const string PublisherId = "YOUR_HEYZAP_PUBLISHER_ID";

		public override void Init()
		{
			HZInterstitialAd.SetDisplayListener((state, tag) => onDisplay(AdType.Static, state, tag));
			HZVideoAd.SetDisplayListener((state, tag) => onDisplay(AdType.Video, state, tag));
			HZIncentivizedAd.SetDisplayListener((state, tag) => onDisplay(AdType.Rewarded, state, tag));

			HeyzapAds.Start(PublisherId, _mode == Mode.NON_AUTOMATIC ? HeyzapAds.FLAG_DISABLE_AUTOMATIC_FETCHING : HeyzapAds.FLAG_NO_OPTIONS);
		}

		public override void ShowSuite()
		{
			HeyzapAds.ShowMediationTestSuite();
		}

		public override void Fetch(string tag, AdType adType)
		{
			switch (adType)
			{
				case AdType.Static:
					HZInterstitialAd.Fetch(tag);
					break;
				case AdType.Video:
					HZVideoAd.Fetch(tag);
					break;
				case AdType.Rewarded:
					HZIncentivizedAd.Fetch(tag);
					break;
			}
		}

		public override void Show(string tag, AdType adType)
		{
			HZShowOptions options = new HZShowOptions();
			options.Tag = tag;

			switch (adType)
			{
				case AdType.Static:
					HZInterstitialAd.ShowWithOptions(options);
					break;
				case AdType.Video:
					HZVideoAd.ShowWithOptions(options);
					break;
				case AdType.Rewarded:
					HZIncentivizedAd.ShowWithOptions(options);
					break;
			}
		}

		/// <summary>
		/// Heyzap's display states: "available" and "fetch_failed" end a fetch, "show" and "hide"
		/// frame the ad on screen, "failed" is a show that could not happen. Other states
		/// (clicks, audio, incentive results) change nothing here.
		/// </summary>
		private void onDisplay(AdType adType, string state, string tag)
		{
			switch (state)
			{
				case "available":
					ChangeState(adType, tag, State.LOAD_COMPLETE);
					break;
				case "fetch_failed":
					ChangeState(adType, tag, State.LOAD_INCOMPLETE);
					break;
				case "show":
					ChangeState(adType, tag, State.SHOW);
					break;
				case "hide":
					ChangeState(adType, tag, State.CLOSE);
					break;
				case "failed":
					ChangeState(adType, tag, State.FAILED);
					break;
				default:
					Debug.Log("[ADS] " + adType + " " + tag + ": " + state);
					break;
			}
		}
	}
}
