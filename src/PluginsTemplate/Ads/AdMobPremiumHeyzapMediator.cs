namespace PluginsTemplate.Ads
{
	/// <summary>
	/// Heyzap mediation with AdMob started first as the premium network, with the editor
	/// testing settings of the Android Native settings.
	/// </summary>
	public class AdMobPremiumHeyzapMediator : HeyzapMediator
	{
		public override void Init()
		{
			GoogleMobileAdInterface admob = AndroidAdMob.Client;

			base.Init();
		}
	}
}
