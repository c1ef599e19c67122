// Stands in for Android Native's Google Play games services (GooglePlayConnection,
// GooglePlayManager and their result types), as AlleTro.Bridge calls them. No games service is
// reached: connecting signs the player in on the next frame, a submitted score is kept as the
// player's all-time score on that leaderboard (a better one replaces it), and loading the
// leaderboards answers those scores on the next frame while signed in. An unlocked achievement is
// kept for the player (one id a line in GooglePlayAchievements.txt under persistentDataPath, as the
// service keeps it across launches); loading the achievements answers the kept ones on the next
// frame while signed in. ResetAllAchievements forgets them. The UI calls, score submits
// and achievement calls are logged.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum GPConnectionState
{
    STATE_UNCONFIGURED,
    STATE_DISCONNECTED,
    STATE_CONNECTING,
    STATE_CONNECTED
}

public enum GPBoardTimeSpan { TODAY, WEEK, ALL_TIME }

public enum GPCollectionType { GLOBAL, FRIENDS }

public class GooglePlayResult
{
    public bool IsSucceeded { get; private set; }
    public string Message { get; private set; }

    public GooglePlayResult(bool succeeded, string message)
    {
        IsSucceeded = succeeded;
        Message = message;
    }
}

public class GooglePlayConnectionResult : GooglePlayResult
{
    public GooglePlayConnectionResult(bool succeeded, string message) : base(succeeded, message) { }
}

public class GPScore
{
    public long LongScore;
}

public class GPLeaderBoard
{
    public string Id;
    public Dictionary<GPBoardTimeSpan, GPScore> CurrentPlayerScores = new Dictionary<GPBoardTimeSpan, GPScore>();

    public GPScore GetCurrentPlayerScore(GPBoardTimeSpan timeSpan, GPCollectionType collection)
    {
        CurrentPlayerScores.TryGetValue(timeSpan, out GPScore score);
        return score;
    }
}

public enum GPAchievementState { STATE_UNLOCKED, STATE_REVEALED, STATE_HIDDEN }

public class GPAchievement
{
    public string Id;
    public GPAchievementState State;
}

public class GooglePlayConnection : SA.Common.Pattern.Singleton<GooglePlayConnection>
{
    public static event Action<GooglePlayConnectionResult> ActionConnectionResultReceived = delegate { };

    public static GPConnectionState State { get; private set; } = GPConnectionState.STATE_DISCONNECTED;

    private readonly Queue<Action> _pending = new Queue<Action>();

    public void Connect()
    {
        Debug.Log("[Google Play] Connect");
        State = GPConnectionState.STATE_CONNECTING;
        _pending.Enqueue(() =>
        {
            State = GPConnectionState.STATE_CONNECTED;
            ActionConnectionResultReceived(new GooglePlayConnectionResult(true, "SUCCESS"));
        });
    }

    private void Update()
    {
        for (int n = _pending.Count; n > 0; n--) _pending.Dequeue()();
    }
}

public class GooglePlayManager : SA.Common.Pattern.Singleton<GooglePlayManager>
{
    public static event Action<GooglePlayResult> ActionLeaderboardsLoaded = delegate { };
    public static event Action<GooglePlayResult> ActionAchievementsLoaded = delegate { };

    private readonly Queue<Action> _pending = new Queue<Action>();
    private readonly List<GPLeaderBoard> _leaderBoards = new List<GPLeaderBoard>();

    public GPLeaderBoard GetLeaderBoard(string leaderboardId)
    {
        return _leaderBoards.Find(l => l.Id == leaderboardId);
    }

    public void LoadLeaderBoards()
    {
        Debug.Log("[Google Play] LoadLeaderBoards");
        _pending.Enqueue(() => ActionLeaderboardsLoaded(new GooglePlayResult(
            GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED, "LoadLeaderBoards")));
    }

    public void ShowLeaderBoardById(string leaderboardId) { Debug.Log("[Google Play] ShowLeaderBoard " + leaderboardId); }
    public void SubmitScoreById(string leaderboardId, long score)
    {
        Debug.Log("[Google Play] SubmitScore " + leaderboardId + " " + score);
        GPLeaderBoard board = GetLeaderBoard(leaderboardId);
        if (board == null) _leaderBoards.Add(board = new GPLeaderBoard { Id = leaderboardId });
        GPScore best = board.GetCurrentPlayerScore(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
        if (best == null || score > best.LongScore) board.CurrentPlayerScores[GPBoardTimeSpan.ALL_TIME] = new GPScore { LongScore = score };
    }

    /// <summary>The achievements loaded last.</summary>
    public List<GPAchievement> Achievements { get; } = new List<GPAchievement>();

    public GPAchievement GetAchievement(string achievementId)
    {
        return Achievements.Find(a => a.Id == achievementId);
    }

    private static string UnlockedFile => Path.Combine(Application.persistentDataPath, "GooglePlayAchievements.txt");

    public void LoadAchievements()
    {
        Debug.Log("[Google Play] LoadAchievements");
        _pending.Enqueue(() =>
        {
            bool connected = GooglePlayConnection.State == GPConnectionState.STATE_CONNECTED;
            if (connected)
            {
                Achievements.Clear();
                if (File.Exists(UnlockedFile))
                    foreach (string id in File.ReadAllLines(UnlockedFile)) Achievements.Add(new GPAchievement { Id = id, State = GPAchievementState.STATE_UNLOCKED });
            }
            ActionAchievementsLoaded(new GooglePlayResult(connected, "LoadAchievements"));
        });
    }
    public void ShowAchievementsUI() { Debug.Log("[Google Play] ShowAchievementsUI"); }
    public void UnlockAchievementById(string achievementId)
    {
        Debug.Log("[Google Play] UnlockAchievement " + achievementId);
        if (GetAchievement(achievementId) == null) Achievements.Add(new GPAchievement { Id = achievementId, State = GPAchievementState.STATE_UNLOCKED });
        if (File.Exists(UnlockedFile) && Array.IndexOf(File.ReadAllLines(UnlockedFile), achievementId) >= 0) return;
        Directory.CreateDirectory(Application.persistentDataPath);
        File.AppendAllLines(UnlockedFile, new[] { achievementId });
    }
    public void ResetAllAchievements()
    {
        Debug.Log("[Google Play] ResetAllAchievements");
        File.Delete(UnlockedFile);
        Achievements.Clear();
    }

    private void Update()
    {
        for (int n = _pending.Count; n > 0; n--) _pending.Dequeue()();
    }
}
