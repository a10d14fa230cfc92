// Services: Facebook sync through the leaderboard server (FacebookSync, AutoSync,
// PlaytomicLeaderboard), social achievements and leaderboard (AchievementReporter,
// LeaderBoardReporter, Context.SocialPlatformBase) and the gift plan.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using PriveLio;
using UnityEngine;
using UnityEngine.SocialPlatforms.PPrefs;
using Xunit;

/// <summary>
/// The "Game" collection keeps these tests from running in parallel with the other classes in it.
/// </summary>
[Collection("Game")]
public class ServiceTests : IDisposable
{
    /// <summary>
    /// These are the temporary data folders each Start creates; Dispose deletes them.
    /// </summary>
    readonly List<string> folders = new List<string>();
    /// <summary>
    /// Debug lines captured after the constructor's start, which Reports counts.
    /// </summary>
    readonly List<string> log = new List<string>();
    /// <summary>
    /// The sink in place before the test, put back by Dispose.
    /// </summary>
    readonly Action<string> sink = Debug.Sink;

    /// <summary>
    /// The sink is swapped last, so lines from the startup don't count as reports.
    /// PPrefsSocialPlatform makes social reports land in PlayerPrefs.
    /// </summary>
    public ServiceTests()
    {
        Engine.Reset();
        Start();
        FB.Logout();
        Social.Active = new PPrefsSocialPlatform();
        Debug.Sink = line => log.Add(line);
    }

    /// <summary>
    /// Dispose restores the sink and clears the social platform and wallet, then deletes every
    /// folder this test created.
    /// </summary>
    public void Dispose()
    {
        Debug.Sink = sink;
        FB.Logout();
        Social.Active = null;
        Wallet.current = null;
        foreach (string folder in folders)
            if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>A start of the game on a fresh data folder (another device).</summary>
    void Start()
    {
        // Each call uses a new temporary folder, so it acts as another device. The wallet is
        // cleared and the path set before PlayerPrefs.Reload, so the new folder's data is what
        // loads.
        Wallet.current = null;
        string folder = Path.Combine(Path.GetTempPath(), "drawline-services-" + Guid.NewGuid().ToString("N"));
        folders.Add(folder);
        Application.persistentDataPath = folder;
        PlayerPrefs.Reload();
        DataContainer<Root>.SetPostfix("NEW");
        Platform.Init();
        PackageHelper.ChangeBinary("drawlineclassic");
    }

    /// <summary>
    /// The package is looked up by name on each use, so after a second Start it is the new device's
    /// package.
    /// </summary>
    static Data.Package Free1 => PackageHelper.GetPackageByName("free_1");

    /// <summary>
    /// This sets the bests of the first bests.Length levels in order, saves each one, then
    /// refreshes the package's totals. For example, Clear(Free1, 5, 9) sets levels 0 and 1.
    /// </summary>
    static void Clear(Data.Package package, params int[] bests)
    {
        for (int i = 0; i < bests.Length; i++)
        {
            package.levelTables.levels[i].record.best = bests[i];
            package.levelTables.levels[i].SaveContext();
        }
        package.SyncStatistics();
    }

    /// <summary>
    /// These are the time attack entries of the first trial package.
    /// </summary>
    static TimeAttack[] TimeAttacks => DataContainer<Root>.Data.packageTables.trialPackages[0].timeAttack;

    [Fact]
    public void FacebookSync_CarriesProgressToAnotherDevice()
    {
        FB.SignInForTest("user-" + Guid.NewGuid().ToString("N"));
        // The first device's records: Free1 bests of 5 and 9, a count of 5 on time attack 0, and
        // adfree.
        Clear(Free1, 5, 9);
        TimeAttacks[0].record.count = 5;
        TimeAttacks[0].SaveContext();
        Wallet.Gain("adfree", 1);
        // First device: AutoSync finds nothing on the server and sends the local records.
        new GameObject("Intro").AddComponent<AutoSync>().Restart();

        // The second device clears level 0 in 8 moves and counts 7 on time attack 1.
        Start();
        Clear(Free1, 8);
        TimeAttacks[1].record.count = 7;
        var messages = new List<SYNC_MESSAGE>();
        FacebookSync.SyncPackageLevelClearInfo(Free1, (message, package) => messages.Add(message));
        bool trials = false, purchases = false;
        FacebookSync.SyncAllTrialPackageClearInfo(ok => trials = ok);
        FacebookSync.SyncPurchasedInfo(ok => purchases = ok);

        // The lower best wins: the server's 5 beats the local 8. Level 2 is then unlocked and 2
        // levels count as cleared.
        Assert.Equal(new[] { SYNC_MESSAGE.SUCCESS_CHANGED }, messages);
        Level[] levels = Free1.levelTables.levels;
        Assert.Equal(new[] { 5, 9, 0 }, levels.Take(3).Select(l => l.record.best));
        Assert.False(levels[2].record.locked);
        Assert.Equal(2, Free1.record.countClear);
        Assert.True(trials && purchases);
        // Time attack counts merge per entry: the server's 5 and the local 7. The third entry was
        // never played and stays -1.
        Assert.Equal(new[] { 5, 7, -1 }, TimeAttacks.Select(t => t.record.count));
        Assert.Equal(1, Wallet.GetItemCount("adfree"));

        // A second sync has nothing new to take.
        messages.Clear();
        FacebookSync.SyncPackageLevelClearInfo(Free1, (message, package) => messages.Add(message));
        Assert.Equal(new[] { SYNC_MESSAGE.SUCCESS_NOTCHANGED }, messages);

        // Records saved before the package had its later levels, and without the other time limits.
        Playtomic.Leaderboards.Save(new Playtomic.PlayerScore { playerid = FB.UserId, table = "drawlineclassic_free_1", fields = { { "moveCount", "4," } } }, null);
        string trial = DataContainer<Root>.Data.packageTables.trialPackages[0].name + ":" + TimeAttacks[0].time + "=9,/";
        Playtomic.Leaderboards.Save(new Playtomic.PlayerScore { playerid = FB.UserId, table = "drawlineclassic_timeattack", fields = { { "clearCount", trial } } }, null);
        messages.Clear();
        FacebookSync.SyncPackageLevelClearInfo(Free1, (message, package) => messages.Add(message));
        FacebookSync.SyncAllTrialPackageClearInfo(ok => trials = ok);
        Assert.Equal(new[] { SYNC_MESSAGE.SUCCESS_CHANGED }, messages);
        Assert.Equal(new[] { 4, 9 }, levels.Take(2).Select(l => l.record.best));
        Assert.Equal(new[] { 9, 7, -1 }, TimeAttacks.Select(t => t.record.count));
    }

    [Fact]
    public void FacebookSync_SignedOut_SendsAndTakesNothing()
    {
        // Signed out, neither the save nor the syncs call their callbacks.
        Assert.False(FacebookSync.IsLogin());
        Clear(Free1, 5);
        FacebookSync.SavePackageLevelClearInfo(Free1);
        bool called = false;
        FacebookSync.SyncPackageLevelClearInfo(Free1, (message, package) => called = true);
        FacebookSync.SyncPurchasedInfo(ok => called = true);
        Assert.False(called);

        // The count starts at -1, so a result of 0 also shows that the list callback ran. No score
        // without a player id was sent.
        int sent = -1;
        Playtomic.Leaderboards.List(new Playtomic.PLeaderboardOptions { table = "drawlineclassic_free_1" },
            (scores, count, response) => sent = scores.Count(s => string.IsNullOrEmpty(s.playerid)));
        Assert.Equal(0, sent);

        // The SDK's login never signs in here, so the connect flow ends signed out.
        bool? loggedIn = null;
        FB.Login("user_friends", result => FacebookSync.LogIn(ok => loggedIn = ok));
        Assert.False(loggedIn);
    }

    /// <summary>
    /// This counts log lines that record a successful report for the given id.
    /// </summary>
    int Reports(string id) => log.Count(line => line.Contains(" : " + id + "  Result : True"));

    [Fact]
    public void Achievements_PackageReportedOnceUnlessForced()
    {
        Data.Package package = Free1;
        // Every Free1 level gets a best equal to its flow count, which makes the package both
        // cleared and perfect.
        Clear(package, package.levelTables.levels.Select(l => l.flows.Length).ToArray());

        // Signed out: the report fails and the flag stays unset, to be tried again.
        AchievementReporter.ReportProgressPackage(package);
        Assert.False(package.record.isClear);

        // After authenticating, a repeated report is skipped. Passing true forces a second clear
        // report.
        Context.SocialPlatformBase.Authenticate(null);
        AchievementReporter.ReportProgressPackage(package);
        AchievementReporter.ReportProgressPackage(package);
        Assert.Equal(1, Reports("achievement.free_1.clear"));
        Assert.Equal(1, Reports("achievement.free_1.perfect"));

        AchievementReporter.ReportProgressPackage(package, true);
        Assert.Equal(2, Reports("achievement.free_1.clear"));

        // Reloading the prefs shows that both flags were saved, not just set in memory.
        PlayerPrefs.Reload();
        DataContainer<Root>.SetPostfix("NEW");
        Data.Package reloaded = DataContainer<Root>.Data.packageTables.packages.First(p => p.name == "free_1");
        Assert.True(reloaded.record.isClear && reloaded.record.isPerfect);
    }

    [Fact]
    public void Achievements_GlobalReportedFromTheirCount()
    {
        Context.SocialPlatformBase.Authenticate(null);
        // Nothing is reported below the count. At the count with perfects one short, only clear is
        // reported. A full perfect count reports perfect without repeating clear.
        PackageAchievement achievement = DataContainer<Root>.Data.packageTables.achievements[0];
        int count = achievement.count;

        AchievementReporter.ReportProgressGlobal(achievement, count - 1, 0);
        Assert.Equal(0, Reports(achievement.clear));

        AchievementReporter.ReportProgressGlobal(achievement, count, count - 1);
        Assert.Equal(1, Reports(achievement.clear));
        Assert.Equal(0, Reports(achievement.perfect));

        AchievementReporter.ReportProgressGlobal(achievement, count, count);
        Assert.Equal(1, Reports(achievement.clear));
        Assert.Equal(1, Reports(achievement.perfect));
        Assert.True(achievement.record.isClear && achievement.record.isPerfect);
    }

    [Fact]
    public void Leaderboard_ReportsTotalStarsUnderTheAppsBoard()
    {
        // The first two levels get bests of 1 and 100. They earn 3 stars and 1 star, so the total
        // is 4.
        string key = "PPrefsSocialPlatform.score.com.privelio.drawlineclassic.totalstars";
        Clear(Free1, 1, 100);

        // Signed out, the report writes nothing.
        LeaderBoardReporter.Report(50);
        Assert.False(PlayerPrefs.HasKey(key));

        Context.SocialPlatformBase.Authenticate(null);
        bool ended = false;
        // The sync sends the total stars, 4, rather than the 50 reported earlier, and calls its
        // end callback.
        AchievementReporter.SyncSocial(true, () => ended = true);
        Assert.True(ended);
        Assert.Equal(3 + 1, PlayerPrefs.GetInt(key));
    }
}
