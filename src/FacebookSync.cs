using System;
using UnityEngine;

/// <summary>
/// Facebook sign-in as the game sees it, and the sync of progress through the leaderboard server
/// (PlaytomicLeaderboard), keyed by the signed-in user: Sync* takes the server's records into the
/// local ones, Save* sends the local ones. While signed out nothing is sent.
/// </summary>
public static class FacebookSync
{
    /// <summary>
    /// Called after the SDK's login, whatever its result: keeps the signed-in user's name for the
    /// leaderboard records; callback gets whether a user is now signed in.
    /// </summary>
    public static void LogIn(Action<bool> callback)
    {
        bool success = IsLogin();
        Debug.Log("FacebookSync LogIn : " + success);
        if (success)
        {
            PlayerPrefs.SetString("MyFacebookName", FB.UserName);
            PlayerPrefs.Save();
        }
        if (callback != null)
            callback(success);
    }

    public static bool IsLogin()
    {
        return FB.IsLoggedIn;
    }

    /// <summary>Forgets the user's name kept for the leaderboard.</summary>
    public static void Logout()
    {
        PlayerPrefs.DeleteKey("MyFacebookName");
        PlayerPrefs.Save();
    }

    public static void SyncAllPackageLevelClearInfo(Action<SYNC_MESSAGE, Data.Package, bool> callback = null)
    {
        PlaytomicLeaderboard.Instance.SyncAllPackageLevelClearInfo(callback);
    }

    public static void SyncPackageLevelClearInfo(Data.Package package, Action<SYNC_MESSAGE, Data.Package> callback = null)
    {
        PlaytomicLeaderboard.Instance.SyncPackageLevelClearInfo(package, callback);
    }

    public static void SyncAllTrialPackageClearInfo(Action<bool> callback = null)
    {
        PlaytomicLeaderboard.Instance.SyncAllTrialPackageClearInfo(callback);
    }

    public static void SyncPurchasedInfo(Action<bool> callback = null)
    {
        PlaytomicLeaderboard.Instance.SyncPurchasedInfo(callback);
    }

    public static void SavePackageLevelClearInfo(Data.Package package)
    {
        PlaytomicLeaderboard.Instance.SavePackageLevelClearInfo(package);
    }

    public static void SaveAllTrialPackageClearInfo()
    {
        PlaytomicLeaderboard.Instance.SaveAllTrialPackageClearInfo();
    }

    public static void SavePurchasedInfo()
    {
        PlaytomicLeaderboard.Instance.SavePurchasedInfo();
    }
}
