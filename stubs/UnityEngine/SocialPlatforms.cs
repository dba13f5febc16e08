// Stand-in for Unity's Social API (UnityEngine.SocialPlatforms, .GameCenter), here in place of the
// platform's sign-in and leaderboard services. The local user signs in; ReportScore keeps the best
// score for each leaderboard id; a leaderboard's LoadScores gives the local user's score and rank
// (1 on a board of one player, -1 without a score); the show-UI calls log.
using System;
using System.Collections.Generic;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public enum TimeScope { Today, Week, AllTime }

    public interface ILocalUser
    {
        bool authenticated { get; }
        string id { get; }
        void Authenticate(Action<bool> callback);
    }

    public interface IScore
    {
        long value { get; }
        int rank { get; }
    }

    public interface ILeaderboard
    {
        string id { get; set; }
        IScore localUserScore { get; }
        void LoadScores(Action<bool> callback);
    }

    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
        bool hidden { get; }
    }

    public interface IAchievementDescription
    {
        string id { get; }
        bool hidden { get; }
    }

    class LocalUser : ILocalUser
    {
        public bool authenticated { get; private set; }
        public string id => "local";
        public void Authenticate(Action<bool> callback) { authenticated = true; callback(true); }
    }

    class Score : IScore
    {
        public long value { get; set; }
        public int rank { get; set; } = -1;
    }

    class Leaderboard : ILeaderboard
    {
        public string id { get; set; }
        public IScore localUserScore { get; private set; } = new Score();
        public void LoadScores(Action<bool> callback)
        {
            bool has = Social.s_best.TryGetValue(id ?? "", out long best);
            localUserScore = new Score { value = has ? best : 0, rank = has ? 1 : -1 };
            callback(true);
        }
    }
}

namespace UnityEngine
{
    public static class Social
    {
        internal static readonly Dictionary<string, long> s_best = new Dictionary<string, long>();
        static LocalUser s_user = new LocalUser();
        static Social() => Engine.ResetHooks += () => { s_best.Clear(); s_user = new LocalUser(); };

        public static ILocalUser localUser => s_user;
        public static ILeaderboard CreateLeaderboard() => new Leaderboard();

        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            if (!s_user.authenticated) { callback(false); return; }
            s_best[board] = s_best.TryGetValue(board, out long best) ? Math.Max(best, score) : score;
            Debug.Log("Social: score " + score + " reported to " + board);
            callback(true);
        }

        public static void ReportProgress(string achievementId, double progress, Action<bool> callback)
        {
            Debug.Log("Social: achievement " + achievementId + " at " + progress);
            callback(s_user.authenticated);
        }

        /// <summary>
        /// Always hands back an empty array, where Unity loads the descriptions from the platform.
        /// </summary>
        public static void LoadAchievementDescriptions(Action<IAchievementDescription[]> callback) => callback(new IAchievementDescription[0]);
        public static void LoadAchievements(Action<IAchievement[]> callback) => callback(new IAchievement[0]);
        /// <summary>
        /// Only writes to the log here, where Unity opens the platform's achievements view.
        /// </summary>
        public static void ShowAchievementsUI() => Debug.Log("Social: achievements shown");
        public static void ShowLeaderboardUI() => Debug.Log("Social: leaderboards shown");
    }
}

namespace UnityEngine.SocialPlatforms.GameCenter
{
    public static class GameCenterPlatform
    {
        public static void ShowLeaderboardUI(string leaderboardId, TimeScope timeScope) => Debug.Log("Social: leaderboard " + leaderboardId + " shown");
    }
}
