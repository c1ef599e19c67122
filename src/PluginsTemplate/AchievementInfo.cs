namespace PluginsTemplate
{
	/// <summary>
	/// One achievement as the games service reports it when the achievements load.
	/// </summary>
	public class AchievementInfo
	{
		public string Id;
		public float Progress;
	}
}
