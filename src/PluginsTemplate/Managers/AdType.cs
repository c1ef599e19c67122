namespace PluginsTemplate.Managers
{
	/// <summary>
	/// The three kinds of ad a mediator serves, each with its own placement and callbacks.
	/// </summary>
	public enum AdType
	{
		Static,
		Video,
		Rewarded
	}
}
