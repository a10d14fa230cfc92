using UnityEngine;

/// <summary>
/// Syncs progress, time-attack records and purchases with the leaderboard server while signed in
/// to Facebook, as the connect popup does: what the server holds is taken first, then the local
/// records are sent back. Restart runs it again.
/// </summary>
public class AutoSync : MonoBehaviour
{
    public void Restart()
    {
        if (!FacebookSync.IsLogin())
            return;

        FacebookSync.SyncAllPackageLevelClearInfo(delegate(SYNC_MESSAGE sync, Data.Package package, bool isFinish)
        {
            if (sync == SYNC_MESSAGE.SUCCESS_CHANGED)
            {
                // The cached star total is recounted once a package took the server's records.
                DataContainer<Data.Root>.Data.SetTotalStars(0);
                FacebookSync.SavePackageLevelClearInfo(package);
            }
            else if (sync == SYNC_MESSAGE.SUCCESS_NOTCHANGED)
            {
                FacebookSync.SavePackageLevelClearInfo(package);
            }
        });

        FacebookSync.SyncAllTrialPackageClearInfo(delegate(bool success)
        {
            if (success)
                FacebookSync.SaveAllTrialPackageClearInfo();
        });

        FacebookSync.SyncPurchasedInfo(delegate(bool success)
        {
            if (success)
                FacebookSync.SavePurchasedInfo();
        });
    }
}
