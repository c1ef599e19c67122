namespace PluginsTemplate.Ads
{
	/// <summary>
	/// AUTOMATIC lets the ad network fetch ads by itself; NON_AUTOMATIC leaves every fetch to the
	/// game.
	/// </summary>
	public enum Mode
	{
		AUTOMATIC,
		NON_AUTOMATIC
	}
}
