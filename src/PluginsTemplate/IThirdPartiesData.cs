using System.Collections.Generic;

namespace PluginsTemplate
{
	/// <summary>
	/// The game data NativeManager reads for the games services: the leaderboard, the best score
	/// and the achievements already unlocked.
	/// </summary>
	public interface IThirdPartiesData
	{
		string GetLeaderboardID();
		int GetHighScore();
		void SetHighScore(int highScore);
		List<string> GetUnlockedAchievements();
	}
}
