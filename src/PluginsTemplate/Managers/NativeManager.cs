using System;
using System.Collections.Generic;
using PluginsTemplate;
using UnityEngine;
using I2.Loc;

namespace PluginsTemplate.Managers
{
    /// <summary>
    /// Connects the game to the native game-services layer through AlleTro.Bridge for sign-in,
    /// leaderboards and achievements. Init must run first: it restores the saved sign-in flag and
    /// attempt count, creates a default ThirdPartiesData and attaches the private handlers to
    /// bridge events. Public calls return early until IsInitialized() is true, and most act only
    /// when signed in. When signed out, ShowLeaderboard and ShowAchievements set a pending flag and
    /// open a localized dialog, and onGameCenterAuth consumes that flag once sign-in succeeds.
    /// </summary>
    public class NativeManager : Manager<NativeManager>
    {
        /// <summary>
        /// Supplies the leaderboard ID, the local high score and the locally unlocked achievements;
        /// Init creates a ThirdPartiesData and SetNativeData can replace it afterwards.
        /// </summary>
        IThirdPartiesData _nativeData;

        //-------------------------------

        int _maxConnectionAttemps = 3;
        /// <summary>
        /// Pending-request flags set while signed out, so onGameCenterAuth can open the requested
        /// screen after sign-in; they are cleared on every auth reply and when the dialog is
        /// declined.
        /// </summary>
        bool _initializingLeaderboard = false;
        bool _initializingAchievements = false;
        /// <summary>
        /// Persisted under "ConnectionAttemps", so the _maxConnectionAttemps limit holds across app
        /// restarts; this class only increments it.
        /// </summary>
        int _connectionAttemps = 0;
        bool _autenticated;

        //-------------------------------

        public NativeManager() {
        }

        //-------------------------------

        public bool IsAutenticated { get { return _autenticated; } }
        public bool AchievementsLoaded { get; private set; }

        //-------------------------------

        public static event Action OnAchievementsLoaded = delegate { };
        /// <summary>
        /// Unlike OnAchievementsLoaded it has no empty default handler, so each raise checks for
        /// null. It fires after a sign-in with nothing pending, or when the attempt limit blocks a
        /// native init.
        /// </summary>
        public static event Action OnInitGameCenter;

        //-------------------------------

        public override void Init()
        {
            base.Init();

            // Restores the flag saved by onGameCenterAuth, which is stored as 1 or 0.
            _autenticated = PlayerPrefs.GetInt("Autenticated", 0) == 1;
            _nativeData = new ThirdPartiesData();
            _connectionAttemps = PlayerPrefs.GetInt("ConnectionAttemps", 0);

            // Asks the bridge to forward these native events, received by the handlers below.
            AlleTro.Bridge.addEventListener("GAME_CENTER_PLAYER_AUTHENTICATED");
            AlleTro.Bridge.addEventListener("GAME_CENTER_LEADERBOARD_SCORE_LOADED");
            AlleTro.Bridge.addEventListener("GAME_CENTER_ACHIEVEMENTS_LOADED");


            // Bridge replies reach this manager only through these three handlers.
            AlleTro.Bridge.OnGameCenterAuth += onGameCenterAuth;
            AlleTro.Bridge.OnScoreLoaded += onScoreLoaded;
            AlleTro.Bridge.OnAchievementsLoaded += onAchievementsLoaded;
        }

        //-------------------------------

        public void SetNativeData(IThirdPartiesData nativeData)
        {
            _nativeData = nativeData;
        }

        //-------------------------------

        public void InitGameCenter()
        {
            if (!IsInitialized()) return;
			// If the bridge already reports a connected player, sign-in is applied at once through
			// onGameCenterAuth(true), and the native init below can still run.
			if(AlleTro.Bridge.IsPlayerConnected){
				onGameCenterAuth(true);
			}

            // A native init is tried while signed in or while fewer than 3 attempts are recorded;
            // e.g. a signed-out player with 3 stored attempts skips it and OnInitGameCenter fires
            // directly. The count is saved before the call is made.
            if(_autenticated || _connectionAttemps < _maxConnectionAttemps) {
                _connectionAttemps ++;
                PlayerPrefs.SetInt("ConnectionAttemps", _connectionAttemps);
                PlayerPrefs.Save();
                AlleTro.Bridge.initGameCenterManager();
            } else if (OnInitGameCenter != null) {
                OnInitGameCenter();
            }
        }

        //-------------------------------

        void onQuitDialogComplete(bool result) {
            if(result) {
                Application.Quit();
            }
        }

        //-------------------------------

        void onDialogComplete(bool result) {
            // Yes retries the native init, whose auth reply then honours the pending flags; no
            // drops the pending request.
            if(result) {
                AlleTro.Bridge.initGameCenterManager();
            } else {
                _initializingLeaderboard = false;
                _initializingAchievements = false;
            }
        }

        //-------------------------------

        public void InitScore() {
            if (!IsInitialized()) return;

            if(_autenticated) {
                // The reply arrives in onScoreLoaded.
                AlleTro.Bridge.loadCurrentPlayerScore(_nativeData.GetLeaderboardID());
            }
        }

        //-------------------------------

        public void LoadAchievements()
        {
            if (!IsInitialized()) return;

            if (_autenticated)
            {
                AlleTro.Bridge.LoadAchievements();
            }
        }

        //-------------------------------

        public void ShowLeaderboard(string id) {
            if (!IsInitialized()) return;
            
            if (_autenticated) {
                AlleTro.Bridge.showLeaderboard(id);
            } else {
                // Remembers the request so onGameCenterAuth opens the leaderboard after sign-in,
                // using the ID from _nativeData rather than this id argument.
                _initializingLeaderboard = true;

                var dialog = AlleTro.Dialog.Create(
                    LocalizationManager.GetTermTranslation("Popups/LEADERBOARD_NOT_AVAILABLE_TITLE"),
                    LocalizationManager.GetTermTranslation("Popups/LEADERBOARD_NOT_AVAILABLE_ANDROID"),
                    LocalizationManager.GetTermTranslation("Popups/ANSWER_YES"),
                    LocalizationManager.GetTermTranslation("Popups/ANSWER_NO"));
                dialog.OnComplete += onDialogComplete;
            }
        }

        //-------------------------------

        void onGameCenterAuth(bool resultIsSucceeded){
            // On success the flag is saved, any pending screen is opened, and OnInitGameCenter
            // fires only when nothing was pending. Either way both flags are cleared, so a failed
            // sign-in drops the request.
            if (resultIsSucceeded)
            {
                _autenticated = true;
                PlayerPrefs.SetInt("Autenticated", _autenticated ? 1 : 0);

                if (_initializingLeaderboard) {
                    AlleTro.Bridge.showLeaderboard(_nativeData.GetLeaderboardID());
                }
                if (_initializingAchievements) {
                    AlleTro.Bridge.ShowAchievements();
                }


                if(!_initializingAchievements && !_initializingLeaderboard && OnInitGameCenter != null) {
                    OnInitGameCenter();
                }
            }
            _initializingLeaderboard = false;
            _initializingAchievements = false;
        }

        //-------------------------------

        public void ReportScore(int score) {
            if (!IsInitialized()) return;

            if (_autenticated && _nativeData != null)
            {
                AlleTro.Bridge.reportScore(score, _nativeData.GetLeaderboardID());
            }
        }

        //-------------------------------

        void onScoreLoaded(bool resultIsSucceeded, int loadedScore) {
            // Syncs both ways: a higher loaded score replaces the local one, and a positive local
            // score above the loaded one is reported. E.g. local 500 with loaded 300 reports 500;
            // loaded 700 sets local to 700 and reports nothing.
            if (resultIsSucceeded)
            {
                if (loadedScore > _nativeData.GetHighScore())
                {
                    _nativeData.SetHighScore(loadedScore);
                }

                if (_nativeData.GetHighScore() > 0 && _nativeData.GetHighScore() > loadedScore)
                {
                    AlleTro.Bridge.reportScore(_nativeData.GetHighScore(), _nativeData.GetLeaderboardID());
                }

                List<string> unlockedAchievements = _nativeData.GetUnlockedAchievements();

                // A null list skips the loop; each stored ID is sent to the bridge again.
                for (int i = 0; unlockedAchievements != null && i < unlockedAchievements.Count; i++)
                {
                    AlleTro.Bridge.UnlockAchievement(unlockedAchievements[i]);
                }
            }
        }

        //-------------------------------

        public void ShowAchievements() {
            if (!IsInitialized()) return;
            
            if (_autenticated) {

                AlleTro.Bridge.ShowAchievements();
            } else {
                _initializingAchievements = true;

                var dialog = AlleTro.Dialog.Create(
                    LocalizationManager.GetTermTranslation("Popups/ACHIEVEMENTS_NOT_AVAILABLE_TITLE"),
                    LocalizationManager.GetTermTranslation("Popups/ACHIEVEMENTS_NOT_AVAILABLE_ANDROID"),
                    LocalizationManager.GetTermTranslation("Popups/ANSWER_YES"),
                    LocalizationManager.GetTermTranslation("Popups/ANSWER_NO"));
                dialog.OnComplete += onDialogComplete;
            }
        }

        //-------------------------------

        void onAchievementsLoaded(List<AchievementInfo> achievementsList)
        {
            // The list itself is not kept; only the loaded flag is set before the event is raised.
            AchievementsLoaded = true;

            OnAchievementsLoaded();
        }

        //-------------------------------

        /// <summary>
        /// Unlocks the achievement.
        /// </summary>
        /// <param name="id">Achievement identifier</param>
        public void UnlockAchievements(string id)
        {
            if (IsInitialized() && _autenticated)
            {
                AlleTro.Bridge.UnlockAchievement(id);
            }
        }

        //-------------------------------

        /// <summary>
        /// Gets the achievement progress.
        /// </summary>
        /// <returns>The achievement progress.</returns>
        /// <param name="id">Achievement identifier.</param>
        public float GetAchievementProgress(string id) {
            // Returns 0 when not initialized or not signed in, which looks the same as real zero
            // progress.
            if (IsInitialized() && _autenticated)
            {
                return BridgeGetAchievementProgress(id);
            }
            return 0;
        }

        /// <summary>
        /// Static, so it skips the initialization and sign-in checks and queries the bridge
        /// directly.
        /// </summary>
        public static float BridgeGetAchievementProgress(string id) {
            return AlleTro.Bridge.GetAchievementProgress(id);
        }

        //-------------------------------

        /// <summary>
        /// Resets all achievements.
        /// </summary>
        public void ResetAllAchievements()
        {
            if (!IsInitialized()) return;

            if (_autenticated)
            {
                AlleTro.Bridge.ResetAchievements();
            }
        }

        //-------------------------------
    }
}
