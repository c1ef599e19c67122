namespace TaldeNor.UI
{
	/// <summary>
	/// Action a ControlInput carries for its down, up and click events; None when the control only
	/// raises its events.
	/// </summary>
	public enum ButtonActionId
	{
		None = 0
	}
}
