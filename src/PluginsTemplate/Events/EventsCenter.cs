namespace PluginsTemplate.Events
{
	/// <summary>
	/// A channel of game messages. EventsManager keeps at most one centre of each type, made with
	/// new() when it is added.
	/// </summary>
	public abstract class EventsCenter
	{
	}
}
