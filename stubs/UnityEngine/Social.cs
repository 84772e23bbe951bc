// Stands in for the engine's Social API (Social, UnityEngine.SocialPlatforms): a local user that signs in; scores and
// achievement progress are kept in memory; the platform's screens are only logged. Callbacks run on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SocialPlatforms;

namespace UnityEngine.SocialPlatforms
{
    public interface IAchievement
    {
        string id { get; }
        bool completed { get; }
    }

    public class LocalUser
    {
        public bool authenticated { get; private set; }
        /// <summary>
        /// The name is fixed once signed in, whereas the real user's name is the player's name on
        /// the platform.
        /// </summary>
        public string userName => authenticated ? "Local user" : "";
        public Texture2D image => null;
        public void Authenticate(Action<bool> callback) => PlayerLoop.Post(() => { authenticated = true; callback(true); });
    }
}

namespace UnityEngine
{
    public static class Social
    {
        class Achievement : IAchievement
        {
            public string id { get; set; }
            public double percentCompleted;
            public bool completed => percentCompleted >= 100;
        }

        static readonly Dictionary<string, Achievement> achievements = new Dictionary<string, Achievement>();
        static readonly Dictionary<string, long> scores = new Dictionary<string, long>();
        public static readonly LocalUser localUser = new LocalUser();

        public static void LoadAchievements(Action<IAchievement[]> callback) => PlayerLoop.Post(() => callback(achievements.Values.ToArray<IAchievement>()));

        // A board keeps the best score reported to it.
        public static void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok) scores[board] = scores.TryGetValue(board, out long best) ? Math.Max(best, score) : score;
            PlayerLoop.Post(() => callback(ok));
        }

        public static void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = localUser.authenticated;
            if (ok)
            {
                if (!achievements.TryGetValue(achievementID, out Achievement achievement))
                    achievements[achievementID] = achievement = new Achievement { id = achievementID };
                achievement.percentCompleted = Math.Max(achievement.percentCompleted, progress);
            }
            PlayerLoop.Post(() => callback(ok));
        }

        public static void ShowLeaderboardUI() => Debug.Log("[Social] leaderboards: " + string.Join(", ", scores.Select(p => p.Key + "=" + p.Value)));
        public static void ShowAchievementsUI() => Debug.Log("[Social] achievements: " + string.Join(", ", achievements.Values.Select(a => a.id + "=" + a.percentCompleted + "%")));
    }
}
