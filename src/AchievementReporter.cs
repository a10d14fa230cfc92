/*
 * Reports achievement progress to Unity's Social API and records locally which reports succeeded.
 * Per-package achievements fire when a package's level tables are cleared or perfected. Global
 * achievements fire when the clear and perfect counts, summed over all packages, reach each
 * achievement's threshold. A record flag is set and saved only inside a successful callback, so
 * failed or pending reports are tried again on the next sync, and isForced resends ones already
 * recorded. SyncSocial starts a coroutine that waits for the local user to authenticate, then
 * syncs achievements and then the leaderboard.
 */
using PriveLio;
using Data;
using System.Collections;
using UnityEngine;

public class AchievementReporter
{
    #region Method

    /// <summary>
    /// The clear and perfect parts are independent: each needs a non-empty id and a total that
    /// reaches achievement.count, e.g. count 50 with countClear 52 and countPerfect 40 reports only
    /// the clear achievement.
    /// </summary>
    public static void ReportProgressGlobal(PackageAchievement achievement, int countClear, int countPerfect, bool isForced = false)
    {
        if (achievement.clear != null && achievement.clear != string.Empty && achievement.count <= countClear)
            if (isForced || !achievement.record.isClear)
            {
                string id = achievement.clear;
                // Progress 100 marks the achievement fully complete; the callback runs
                // asynchronously, after this method has returned.
                Social.ReportProgress(id, 100,
                    (bool success) =>
                    {
                        Debug.Log("ReportProgressGlobal clear : " + id + "  Result : " + success);
                        if (success)
                        {
                            // Marked and saved only on success, so a failed report leaves isClear
                            // false and is tried again on a later sync.
                            achievement.record.isClear = true;
                            achievement.SaveContext();
                        }
                    });
            }

        if (achievement.perfect != null && achievement.perfect != string.Empty && achievement.count <= countPerfect)
            if (isForced || !achievement.record.isPerfect)
            {
                string id = achievement.perfect;
                Social.ReportProgress(id, 100,
                    (bool success) =>
                    {
                        Debug.Log("ReportProgressGlobal perfect : " + id + "  Result : " + success);
                        if (success)
                        {
                            achievement.record.isPerfect = true;
                            achievement.SaveContext();
                        }
                    });
            }
    }

    public static void ReportProgressPackage(Data.Package package, bool isForced = false)
    {
        // Package achievements depend on the level tables' own clear and perfect state, not on the
        // summed counts used for global achievements.
        if (package.clear != null && package.clear != string.Empty && package.levelTables.IsClear())
            if (isForced || !package.record.isClear)
            {
                string id = package.clear;
                Social.ReportProgress(id, 100,
                    (bool success) =>
                    {
                        Debug.Log("ReportProgressPackage clear : " + id + "  Result : " + success);
                        if (success)
                        {
                            package.record.isClear = true;
                            package.SaveContext();
                        }
                    });
            }

        if (package.perfect != null && package.perfect != string.Empty && package.levelTables.IsPerfect())
            if (isForced || !package.record.isPerfect)
            {
                string id = package.perfect;
                Social.ReportProgress(id, 100,
                    (bool success) =>
                    {
                        Debug.Log("ReportProgressPackage perfect : " + id + "  Result : " + success);
                        if (success)
                        {
                            package.record.isPerfect = true;
                            package.SaveContext();
                        }
                    });
            }
    }

    public static void SyncAchievement(bool isForced)
    {
        int countClear = 0;
        int countPerfect = 0;
        // Both totals are summed across every package before any global achievement is checked,
        // while each package's own achievements are reported along the way.
        foreach (var package in DataContainer<Root>.Data.packageTables.packages)
        {
            countClear += package.record.countClear;
            countPerfect += package.record.countPerfect;
            ReportProgressPackage(package, isForced);
        }

        if (DataContainer<Root>.Data.packageTables.achievements != null &&
            DataContainer<Root>.Data.packageTables.achievements.Length > 0)
        {
            foreach (var achievement in DataContainer<Root>.Data.packageTables.achievements)
                ReportProgressGlobal(achievement, countClear, countPerfect, isForced);
        }
    }

    public static void SyncSocial(bool isForced, System.Action funcEnd)
    {
        // funcEnd is called right after the coroutine starts, without waiting for authentication
        // or any report result.
        TaskManager.StartCoroutine(coSyncSocial(isForced));
        PriveLio.Platform.SafeCallback(funcEnd);
    }

    private static IEnumerator coSyncSocial(bool isForced)
    {
        // Yields one frame per check and keeps waiting for as long as the user stays
        // unauthenticated.
        while (!Social.localUser.authenticated)
            yield return 0;

        SyncAchievement(isForced);
        LeaderBoardReporter.SyncLeaderBoard();
    }
    #endregion
}
