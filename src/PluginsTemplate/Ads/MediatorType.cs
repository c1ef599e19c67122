namespace PluginsTemplate.Ads
{
	/// <summary>
	/// The ad networks AdsManager can mediate through, chosen in its inspector.
	/// </summary>
	public enum MediatorType
	{
		HEYZAP,
		ADMOBPREMIUM_HEYZAP
	}
}
