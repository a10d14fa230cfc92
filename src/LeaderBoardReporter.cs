/*
 * Submits the total star count to the first configured leaderboard, only once the local user is
 * authenticated, adapting the configured id to the running app's bundle identifier and store.
 */
using PriveLio;
using Data;
using UnityEngine;

public class LeaderBoardReporter
{
    #region Method

    public static void Report(int totalStars)
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        string leaderboardkey = Context.SocialPlatformBase.leaderboards[0].id;
        // The hard-coded package prefix inside the configured id is swapped for the running bundle
        // identifier.
        leaderboardkey = leaderboardkey.Replace("com.privelio.flowline",
            NativeInterface.GetBundleIdentifier());
        if (Context.UncleBill.storeType == PlatformContext.StoreType.AmazonStore)
        {
            // Amazon store builds drop ".am" from the key.
            leaderboardkey = leaderboardkey.Replace(".am", string.Empty);
        }
        Debug.Log("leaderboard key : " + leaderboardkey);
        if (!string.IsNullOrEmpty(leaderboardkey))
            Social.ReportScore(totalStars, leaderboardkey, (success) =>
            {
                if (success)
                {
                    Debug.Log("LeaderBoard ReportScore Success.");
                }
            });
    }

    public static void SyncLeaderBoard()
    {
        Report(DataContainer<Root>.Data.GetTotalStars());
    }
    #endregion
}
