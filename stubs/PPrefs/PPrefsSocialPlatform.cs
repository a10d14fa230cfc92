// Stand-in for PPrefsSocialPlatform (UnityEngine.SocialPlatforms.PPrefs), a local social platform
// for the editor: the local user signs in at once when asked; reported achievement progress and
// leaderboard scores are kept in PlayerPrefs under "PPrefsSocialPlatform.achievement.<id>" and
// "PPrefsSocialPlatform.score.<board>" (the best score); the leaderboard UI is a log line.
using System;

namespace UnityEngine.SocialPlatforms.PPrefs
{
    public class PPrefsSocialPlatform : ISocialPlatform
    {
        class LocalUser : ILocalUser
        {
            public bool authenticated { get; private set; }

            public void Authenticate(Action<bool> callback)
            {
                authenticated = true;
                if (callback != null)
                    callback(true);
            }
        }

        readonly LocalUser user = new LocalUser();

        public ILocalUser localUser
        {
            get { return user; }
        }

        public void ReportProgress(string achievementID, double progress, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(achievementID);
            if (ok)
            {
                string key = "PPrefsSocialPlatform.achievement." + achievementID;
                PlayerPrefs.SetFloat(key, Mathf.Max(PlayerPrefs.GetFloat(key, 0f), (float)progress));
                PlayerPrefs.Save();
            }
            Debug.Log("PPrefsSocialPlatform ReportProgress " + achievementID + " " + progress + (ok ? "" : " : not signed in"));
            if (callback != null)
                callback(ok);
        }

        public void ReportScore(long score, string board, Action<bool> callback)
        {
            bool ok = user.authenticated && !string.IsNullOrEmpty(board);
            if (ok)
            {
                string key = "PPrefsSocialPlatform.score." + board;
                PlayerPrefs.SetInt(key, (int)Math.Max(PlayerPrefs.GetInt(key, 0), score));
                PlayerPrefs.Save();
            }
            Debug.Log("PPrefsSocialPlatform ReportScore " + board + " " + score + (ok ? "" : " : not signed in"));
            if (callback != null)
                callback(ok);
        }

        public void ShowLeaderboardUI()
        {
            Debug.Log("PPrefsSocialPlatform ShowLeaderboardUI");
        }
    }
}
