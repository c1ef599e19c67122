namespace PluginsTemplate.Events
{
	/// <summary>
	/// The centre EventsManager always has, for messages that need no centre of their own.
	/// </summary>
	public class DefaultEventsCenter : EventsCenter
	{
	}
}
