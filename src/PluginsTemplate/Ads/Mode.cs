namespace PluginsTemplate.Ads
{
	/// <summary>
	/// AUTOMATIC fetches the next ad of a tag as soon as the shown one closes; NON_AUTOMATIC
	/// leaves every fetch to the game.
	/// </summary>
	public enum Mode
	{
		AUTOMATIC,
		NON_AUTOMATIC
	}
}
