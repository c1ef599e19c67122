using System;
using System.Collections.Generic;
using ClashOfClickers.Managers;
using TaldeNor.DesignPatterns;

namespace PluginsTemplate
{
    /// <summary>
    /// Game-side data read by NativeManager.
    /// </summary>
    public class ThirdPartiesData : IThirdPartiesData
    {
        int _highScore = 0;

        public ThirdPartiesData() {

        }
        /// <summary>
        /// Devuelve id cuenta.
        /// </summary>
        /// <returns></returns>
        public int GetAccount()
        {
            return 0;
        }
        /// <summary>
        /// Devuelve id leaderboard.
        /// </summary>
        /// <returns>Devuelve id leaderboard.</returns>
        public string GetLeaderboardID()
        {
            // Delegates to another manager's singleton, which must exist when this is called.
            return LeaderboardAchievementsManager.Instance.GetLeaderBoardId();
        }
        /// <summary>
        /// Devuelve maxima sopuntuación.
        /// </summary>
        /// <returns>Puntuación.</returns>
        public int GetHighScore()
        {
            // Held only in memory and starts at 0. The value is not kept across launches here.
            return _highScore;
        }
        /// <summary>
        /// Establece el record.
        /// </summary>
        /// <param name="highScore">Highscore.</param>
        public void SetHighScore(int highScore)
        {
            // No max check. NativeManager.onScoreLoaded compares before calling.
            _highScore = highScore;
        }
        /// <summary>
        /// Obtiene un listado de ids de acheivements desbloqueados
        /// </summary>
        public List<string> GetUnlockedAchievements ()
        {
            // Always null here. NativeManager.onScoreLoaded checks for null before looping.
            return null;
        }
        /// <summary>
        /// Metodo setter para las analiticas de GA.
        /// </summary>
        /// <returns>Array con el formato de las analiticas de GA.</returns>
        public List<string> FormatAnalytic(string id, params string[] data)
        {
            return null;
        }
        /// <summary>
        /// Devuelve TRUE si las relacion precio / beneficio de la primera mejora de clickmaker es favorable.
        /// </summary>
        public Boolean FtueConditions()
        {
            return false;
        }
    }

}
