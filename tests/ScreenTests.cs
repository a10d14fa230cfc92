// The screens reached from the intro and the overlays, through the host: time attack,
// achievements, original packages, package store, and the gift, update and Facebook popups.
using System;
using System.IO;
using System.Linq;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>
/// The "Game" collection keeps these tests from running in parallel with the other classes in it.
/// </summary>
[Collection("Game")]
public class ScreenTests : HostTest
{
    /// <summary>
    /// This is the prefs file of an old install: an options entry and no DataSet key. The
    /// achievement and original package tests start from it.
    /// </summary>
    const string OldInstall = "{\"options\":\"{}\"}";

    /// <summary>The first start on the test's data folder; an old install has options but no data
    /// set.</summary>
    string Start(string prefs = null)
    {
        // The prefs file is written only when given. The folder is created first so the file can
        // be written there before the first start reads it.
        if (prefs != null)
        {
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "PlayerPrefs.json"), prefs);
        }
        return FirstStart(folder);
    }

    /// <summary>
    /// Dispose puts back the shared static state these tests change: FB is logged out, the network
    /// is reachable again, the engine is reset and the wallet is cleared, so the next test loads
    /// its own.
    /// </summary>
    public override void Dispose()
    {
        base.Dispose();
        FB.Logout();
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Engine.Reset();
        Wallet.current = null;
    }

    /// <summary>
    /// This counts lines whose trimmed text equals the given line exactly. For example, three time
    /// attack rows that each read "textClear: -" give 3.
    /// </summary>
    static int Count(string screen, string line) => screen.Split('\n').Count(l => l.Trim() == line);

    /// <summary>
    /// An achievement row is a line indented by two spaces that starts with packageName and ends
    /// with " Perfect Clear".
    /// </summary>
    static int Rows(string screen) => screen.Split('\n').Count(l => l.StartsWith("  packageName: ") && l.EndsWith(" Perfect Clear"));

    /// <summary>
    /// The data is read from the container on each use, so it follows the latest start.
    /// </summary>
    static Root Data => DataContainer<Root>.Data;

    [Fact]
    public void TimeAttack_BoardSizeClockClearsTimeOutAndAgain()
    {
        Start();
        string s = Host.Do("tap OnClick_timeAttack playAllModes0");
        Assert.Contains("[TutorialTimePopup]", s);
        Assert.Contains("ui_btnBoardSize_textSize: 5x5", s);
        // Three rows, one per time attack entry, none of them cleared yet.
        Assert.Equal(3, Count(s, "textClear: -"));
        Host.Do("tap OnClickClose");
        Assert.Contains("[BoardSizePopup]", Host.Do("tap OnClick_ui_btnBoardSize"));
        // Choosing the second board item changes the size from 5x5 to 6x6.
        Assert.Contains("ui_btnBoardSize_textSize: 6x6", Host.Do("tap OnClickBtnSizeItem btnBoards1"));

        Host.Do("tap OnBtnTimeAttackPlay timeAttackRecordCtrls0/btnGroup/btn");
        var play = Scene.CurrentScene().GetComponent<TimeAttackPlaySceneHandler>();
        float left = play.timeOverTick;
        Host.Do("wait 2");
        // The precision of 1 compares the clock to one decimal place.
        Assert.Equal(left - 3f, play.timeOverTick, 1);
        // A popup's blur stops the clock.
        Scene.ShowPopup("TutorialTimePopup");
        left = play.timeOverTick;
        Host.Do("wait 2");
        // With the popup open the comparison is exact: the clock hasn't moved at all.
        Assert.Equal(left, play.timeOverTick);
        Host.Do("tap OnClickClose");

        // The level's width of 6 matches the size chosen above. Solving it counts a clear and
        // deals a new level object.
        Level level = Data.currentTimeAttackLevel;
        Assert.Equal(6, level.width);
        Solve(level);
        Assert.Equal(1, play.clearCount);
        Assert.NotSame(level, Data.currentTimeAttackLevel);

        // A 60-second wait runs the clock out. The popup shows 1 puzzle cleared, which is also the
        // best.
        s = Host.Do("wait 60");
        Assert.Contains("[TimeAttackPopup]", s);
        Assert.Contains("clearedPuzzleCount: 1", s);
        Assert.Contains("bestRecordPuzzleCount: 1", s);
        // Play again closes the popup, resets the clear count and restarts the clock above 55
        // seconds.
        Host.Do("tap OnClick_btnPlayAgain");
        Assert.Empty(Scene.Popups);
        Assert.Equal(0, play.clearCount);
        Assert.True(play.timeOverTick > 55f);

        // Size and best are kept for the next start.
        Host.Start(folder);
        s = Host.Do("tap OnClick_timeAttack playAllModes0");
        Assert.Contains("ui_btnBoardSize_textSize: 6x6", s);
        Assert.Equal(1, Count(s, "textRecord: 1"));
        Assert.Equal(2, Count(s, "textClear: -"));
        Assert.DoesNotContain("[TutorialTimePopup]", s);
    }

    [Fact]
    public void Achievements_RowsFollowPurchaseHiddenModeAndPerfects()
    {
        // An old install lists 9 achievement rows, 0 of them done. They include Original's row but
        // not the premium or branch rows.
        Start(OldInstall);
        string s = Host.Do("tap OnClickAchievement");
        Assert.Equal(9, Rows(s));
        Assert.Contains("objectiveText: <color=#ec4d5fff>0</color> / 9", s);
        Assert.Contains("packageName: Original Perfect Clear", s);
        Assert.DoesNotContain("Original Premium", s);
        Assert.DoesNotContain("packageName: Branch Perfect Clear", s);

        // A best equal to the flow count is a perfect clear. SyncStatistics refreshes the
        // package's totals after the saves.
        Data.Package original = PackageHelper.GetPackageByName("classic_old_1");
        foreach (Level level in original.levelTables.levels)
        {
            level.record.best = level.flows.Length;
            level.SaveContext();
        }
        original.SyncStatistics();
        Wallet.Gain("original_premium", 1);
        Data.options.record.isOpenHiddenMode = true;
        // Going back and reopening rebuilds the list. Buying the premium item and opening hidden
        // mode raise it from 9 rows to 17, with 1 done.
        Host.Do("back");
        s = Host.Do("tap OnClickAchievement");
        Assert.Equal(17, Rows(s));
        Assert.Contains("packageName: Original Premium Perfect Clear", s);
        Assert.Contains("packageName: Branch Perfect Clear", s);
        Assert.Contains("description: You completed  <b><color=#faad25ff>5</color>/5</b>  levels.", s);
        Assert.Contains("objectiveText: <color=#ec4d5fff>1</color> / 17", s);
    }

    [Fact]
    public void OriginalPackages_OldDataSet_TutorialOnceThenLevels()
    {
        Start(OldInstall);
        // The second play-all-modes button leads to the original packages. On an old install that
        // shows the tutorial once and a single Original package.
        Host.Do("tap OnClick_turns playAllModes1");
        string s = Host.Do("tap OnClickOriginalFree");
        Assert.Contains("[TutorialPackagePopup]", s);
        Assert.Equal(1, Count(s, "packageName: Original"));
        Assert.Contains("title: Original Free", s);
        Host.Do("tap OnClickClose");

        Assert.Contains("[LevelScene]", Host.Do("tap OnClick_Self Original"));
        Assert.Equal("classic_old_1", Data.currentPackage.name);
        // Coming back from the levels shows the original package scene without the tutorial a
        // second time.
        s = Host.Do("back");
        Assert.Contains("[OriginalPackageScene]", s);
        Assert.DoesNotContain("[TutorialPackagePopup]", s);
    }

    [Fact]
    public void PackageStore_UnboughtSets_BuyingUnpaidGainsNothing()
    {
        Start();
        // Owning set 2 drops it from the store list, leaving sets 1, 3 and 4. Substring(9) strips
        // the two spaces and "title: " (2 + 7 = 9 characters).
        Wallet.Gain("premium_packages2_new", 1);
        Host.Do("tap OnClick_turns playAllModes0");
        string s = Host.Do("tap OnClickPackageStore");
        Assert.Equal(new[] { "Premium Set 1", "Premium Set 3", "Premium Set 4" },
            s.Split('\n').Where(l => l.StartsWith("  title: Premium")).Select(l => l.Substring(9)));

        // Set 1 holds one package, Bonus, with 30 levels at $1.99.
        s = Host.Do("tap OnClickPackage Premium Set 1");
        Assert.Contains("[SubPackagePopup]", s);
        Assert.Contains("title: Bonus", s);
        Assert.Contains("levelCount: 30 Levels", s);
        Assert.Contains("buyButtonText: Buy all / $1.99", s);
        Assert.Contains("description: You can buy all these 1 packages at $1.99 only.", s);

        // A buy that doesn't go through closes the popup and unlocks the scene. It gains nothing,
        // and the store still lists set 1.
        s = Host.Do("tap OnClickBuy");
        Assert.Empty(Scene.Popups);
        Assert.False(Scene.IsLocked);
        Assert.Equal(0, Wallet.GetItemCount("premium_packages1_new"));
        Assert.Contains("title: Premium Set 1", s);
    }

    [Fact]
    public void GiftPopup_ShowsThePlanAndDeliversIt()
    {
        // The gift plan is written to the folder before the start, so the start shows it: one item
        // with a count of 5, a price of 0.99 and the plan's text.
        Directory.CreateDirectory(folder);
        File.WriteAllText(Path.Combine(folder, "gift.json"), "{\"items\":[{\"item\":\"hint_5\"}],\"text\":\"A gift\"}");
        Host.Start(folder);
        string s = Host.Show();
        Assert.Contains("[GiftPopup]", s);
        Assert.Contains("count: 5", s);
        Assert.Contains("price: 0.99", s);
        Assert.Contains("message: A gift", s);
        int hints = Wallet.GetItemCount("Hint");
        // OK delivers the 5 hints and is followed by the update popup.
        Host.Do("tap OnClickOK");
        Assert.Equal("UpdatePopup", Scene.Popups.Single().name);
        Assert.Equal(hints + 5, Wallet.GetItemCount("Hint"));
    }

    [Fact]
    public void UpdatePopup_ShowsOnceAtTheFirstIntroNamingTheOtherModesAndTheApp()
    {
        // This starts without FirstStart, so the update popup shows on the intro.
        Host.Start(folder);
        string s = Host.Show();
        Assert.Contains("[UpdatePopup]", s);
        Assert.Contains("enjoying Draw Line Classic.", s);
        Assert.Contains("Funny Branch</color> and / <color=#ed4d60ff>Funny Jump packages", s);
        Host.Do("tap OnClickOK");
        Assert.Empty(Scene.Popups);
        // A trip to the packages and back doesn't bring the popup back.
        Host.Do("tap OnClick_turns playAllModes0");
        Host.Do("back");
        Assert.Empty(Scene.Popups);

        // A restart on the same folder doesn't show it again either.
        Host.Start(folder);
        Assert.Empty(Scene.Popups);
    }

    [Fact]
    public void Leaderboard_SignInReportsTheAchievementsEarnedSignedOut()
    {
        // Every Starter level is made perfect while signed out. No achievement key exists until
        // the leaderboard tap reports both at 100.
        Start();
        Data.Package starter = Data.packageTables.packages[0];
        foreach (Level level in starter.levelTables.levels)
        {
            level.record.best = level.flows.Length;
            level.SaveContext();
        }
        starter.SyncStatistics();
        Assert.False(PlayerPrefs.HasKey("PPrefsSocialPlatform.achievement.achievement.free_1.clear"));

        Host.Do("tap OnClickLeaderBoard");
        Assert.Equal(100f, PlayerPrefs.GetFloat("PPrefsSocialPlatform.achievement.achievement.free_1.clear"));
        Assert.Equal(100f, PlayerPrefs.GetFloat("PPrefsSocialPlatform.achievement.achievement.free_1.perfect"));
    }

    [Theory]
    [InlineData("FacebookConnectPopup")]
    [InlineData("FacebookConnectPopup2")]
    public void FacebookConnect_StepsAndResults(string popup)
    {
        Start();
        // Step resets result to "open" before each popup. A step whose popup never calls back is
        // then told apart from one that calls back with null.
        object result = "open";
        string Step(FacebookConnectState state, string tap = "tap OnClickOK")
        {
            result = "open";
            Scene.ShowPopup(popup, state, r => result = r);
            string shown = Host.Show();
            Host.Do(tap);
            return shown;
        }

        // With no network, Connect ends with false.
        Application.internetReachability = NetworkReachability.NotReachable;
        string s = Step(FacebookConnectState.LOGIN_STEP1);
        Assert.Contains("title: Facebook Connect", s);
        Assert.Contains("message: Would you like to play the same / Draw Line Classic game on all / devices?", s);
        Assert.Contains("buttonText: Connect!", s);
        Assert.Equal(false, result); // no network
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        // With the network back but no login set up, Connect still ends with false.
        Step(FacebookConnectState.LOGIN_STEP1);
        Assert.Equal(false, result); // the SDK refuses
        // The user accepts the SDK's login.
        string user = "user-" + Guid.NewGuid().ToString("N");
        FB.SignInAtNextLoginForTest(user, "Ann Example");
        // With the login set up, Connect ends with true and the sync counts as logged in.
        Step(FacebookConnectState.LOGIN_STEP1);
        Assert.Equal(true, result);
        Assert.True(FacebookSync.IsLogin());
        // The records the sync sends carry the user's name.
        string name = null;
        // The leaderboard list is queried for the time attack table. Single requires exactly one
        // score for this user, and its player name must be the one given at sign-in.
        Playtomic.Leaderboards.List(new Playtomic.PLeaderboardOptions { table = "drawlineclassic_timeattack" },
            (scores, count, response) => name = scores.Single(score => score.playerid == user).playername);
        Assert.Equal("Ann Example", name);
        Scene.Unlock(); // the sync's loading lock is the opener's to lift
        // Step two shows the success title and calls back with null.
        Assert.Contains("title: Success!", Step(FacebookConnectState.LOGIN_STEP2));
        Assert.Null(result);

        // Closing the first logout step gives false. Confirming it gives true and ends the login.
        Assert.Contains("buttonText: Log out", Step(FacebookConnectState.LOGOUT_STEP1, "tap OnClickClose"));
        Assert.Equal(false, result);
        Step(FacebookConnectState.LOGOUT_STEP1);
        Assert.Equal(true, result);
        Assert.False(FB.IsLoggedIn);
        // Step two of the logout shows its message and calls back with null.
        s = Step(FacebookConnectState.LOGOUT_STEP2);
        Assert.Contains("title: Log out!", s);
        Assert.Contains("message: Your Draw Line Classic game / progress will still be synced if you / connect to Facebook again.", s);
        Assert.Null(result);
    }
}
