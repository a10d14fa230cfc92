// The main path through the screens, as the host plays it: start, packages, levels, play, clear,
// undo, hint, the fill alert, tutorials and the back key.
using System.Linq;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>
/// The "Game" collection keeps these tests from running in parallel with the other classes in it.
/// They share static state such as the wallet, player prefs and the current scene.
/// </summary>
[Collection("Game")]
public class SceneTests : HostTest
{
	/// <summary>
	/// Every test begins on a first start in the folder the base class provides. Debug lines are
	/// dropped so they don't flood the output.
	/// </summary>
	public SceneTests()
	{
		Debug.Sink = line => { };
		FirstStart(folder);
	}

	/// <summary>
	/// The property reads the table again on each use, so after the second start it returns the
	/// newly loaded package rather than the one from before the restart.
	/// </summary>
	static Package Starter => DataContainer.Data.packageTables.packages[0];

	[Fact]
	public void StartShowsTheIntroAndASecondStartKeepsTheRecords()
	{
		Assert.Equal("IntroScene", Scene.CurrentSceneName());
		Assert.Contains("mode: Classic", Host.Show());
		Assert.Equal(3, Wallet.GetItemCount("Hint"));
		// SaveContext writes the page out before the restart, so the later check on page 1 tests
		// what the second start reloads from disk.
		Starter.record.page = 1;
		Starter.SaveContext();

		Host.Start(folder);
		Assert.Equal("NEW", PlayerPrefs.GetString("DataSet"));
		Assert.Equal(1, Starter.record.page);
		Assert.Equal("IntroScene", Scene.CurrentSceneName());
	}

	[Fact]
	public void PackagesListTheFreeOnesAndALockedOneNamesTheOneBefore()
	{
		// The first play-all-modes button leads to the package scene. A fresh player has zero
		// stars there.
		string screen = Host.Do("tap OnClick_turns playAllModes0");
		Assert.Equal("PackageScene", Scene.CurrentSceneName());
		Assert.Contains("packageName: Starter", screen);
		Assert.Contains("packageName: Regular", screen);
		Assert.Contains("star: 0", screen);

		// Regular is locked on a fresh start, so tapping it shows a message naming the package
		// before it, and the scene doesn't change.
		screen = Host.Do("tap OnClick_Self Regular");
		Assert.Contains("message: Beat Starter to play this pack.", screen);
		Assert.Equal("PackageScene", Scene.CurrentSceneName());
	}

	[Fact]
	public void LevelsShowThePageTitleStarsAndOnlyTheFirstOpen()
	{
		Host.Do("tap OnClick_turns playAllModes0");
		string screen = Host.Do("tap OnClick_Self Starter");
		Assert.Equal("LevelScene", Scene.CurrentSceneName());
		Assert.Contains("title: 5x5", screen);
		// The 15 is three stars for each of Starter's five levels: 5 × 3 = 15.
		Assert.Contains("star: <color=#fbad25ff>0</color>/15", screen);
		Assert.Contains("number: 1", screen);
		// On a fresh start only level 1 is open, so no other level number is shown.
		Assert.DoesNotContain("number: 2", screen);
	}

	[Fact]
	public void SolvingALevelSavesTheBestUnlocksTheNextAndShowsTheClearPopup()
	{
		string screen = PlayFirstLevel();
		Assert.Contains("level: 1", screen);
		// The 5 is the level's flow count. A perfect solve records a best equal to it, as the
		// later check on best shows.
		Assert.Contains("moveOrFlowCount: 0/5", screen);

		screen = Solve(DataContainer.Data.currentLevel);
		Assert.Contains("[ClearPopup]", screen);
		Assert.Contains("clearTitle: Perfect!", screen);
		Assert.Equal(5, Starter.levelTables.levels[0].record.best);
		Assert.False(Starter.levelTables.levels[1].record.locked);
		// One perfect clear earns three stars, which is the whole total on a fresh start.
		Assert.Equal(3, DataContainer.Data.GetTotalStars());

		// Next closes the clear popup and loads level 2, which the solve unlocked.
		screen = Host.Do("tap OnClickNextLevel");
		Assert.Empty(Scene.Popups);
		Assert.Contains("level: 2", screen);
	}

	[Fact]
	public void UndoHintAndTheLevelButtons()
	{
		PlayFirstLevel();
		// The second drag runs through cell 2,1 of the first line and lowers the count from 28 to
		// 24. Undo then restores 28.
		Assert.Contains("coverOrClearCount: 28", Host.Do("drag 1,4 2,4 2,1 3,1 3,2"));
		Assert.Contains("coverOrClearCount: 24", Host.Do("drag 1,1 2,1"));
		Assert.Contains("coverOrClearCount: 28", Host.Do("tap OnClickUndo"));
		// A tap on the line's hole takes the line away, and undo brings it back.
		Assert.Contains("coverOrClearCount: 0", Host.Do("drag 1,4"));
		Assert.Contains("coverOrClearCount: 28", Host.Do("tap OnClickUndo"));

		// The hint spends one of the three starting hints, leaving 2, and lays 3 of the 5 flows.
		string screen = Host.Do("tap OnBtnUseHint btnHint/Wrap");
		Assert.Equal(2, Wallet.GetItemCount("Hint"));
		Assert.Contains("moveOrFlowCount: 3/5", screen);
		screen = Host.Do("tap OnClickReloadLevel");
		Assert.Contains("moveOrFlowCount: 0/5", screen);

		// Spending the last two hints leaves none, so the hint button opens the store popup
		// instead.
		Wallet.Use("Hint", 2, "test");
		Host.Do("tap OnBtnUseHint btnHint/Wrap");
		Assert.Equal("StorePopup", Scene.Popups.Single().name);
		Scene.ClosePopup();

		// Solving level 1 unlocks level 2, so from level 1 Next reaches 2 and Prev comes back to
		// 1.
		Solve(DataContainer.Data.currentLevel);
		Host.Do("tap OnClickClose");
		Assert.Equal("LevelScene", Scene.CurrentSceneName());
		Host.Do("tap OnClickLevel 1");
		Assert.Contains("level: 2", Host.Do("tap OnClickNextLevel"));
		Assert.Contains("level: 1", Host.Do("tap OnClickPrevLevel"));
	}

	[Fact]
	public void PairsJoinedWithCellsEmptyShowTheFillAlertWhoseHintSpendsAHint()
	{
		PlayFirstLevel();
		// These five drags join every pair but leave cells empty. That brings up the fill alert
		// rather than a clear, so best stays 0.
		foreach (string drag in new[] { "1,4 2,4 2,2 3,2", "4,0 4,3 3,3", "1,1 1,2", "3,0 0,0", "0,4 0,3 1,3" })
		{
			Host.Do("drag " + drag);
		}
		Assert.Equal("FillAlertPopup", Scene.Popups.Single().name);
		Assert.Equal(0, Starter.levelTables.levels[0].record.best);

		// The alert's hint spends one hint: 3 becomes 2.
		Host.Do("tap OnClickHint");
		Assert.Equal(2, Wallet.GetItemCount("Hint"));
	}

	[Fact]
	public void AShorterPackagesLevelsShowNoPageOfTheLongerOneBefore()
	{
		// Regular and its level at index 30 are unlocked in memory only, without SaveContext. This
		// makes Regular's list reach level 31, which Starter's list must not show afterwards.
		Package regular = DataContainer.Data.packageTables.packages[1];
		regular.record.locked = false;
		regular.levelTables.levels[30].record.locked = false;
		Host.Do("tap OnClick_turns playAllModes0");
		Assert.Contains("number: 31", Host.Do("tap OnClick_Self Regular"));
		Host.Do("back");
		Assert.DoesNotContain("number: 31", Host.Do("tap OnClick_Self Starter"));
		Host.Do("tap OnClickLevel 31");
		Assert.Equal("LevelScene", Scene.CurrentSceneName());
	}

	[Fact]
	public void NextAfterAPackagesLastLevelWithTheNextPackageOpenGoesBackToThePackages()
	{
		// With every Starter level open, level 5 is the package's last. Regular being open sends
		// Next back to the package scene.
		foreach (Level level in Starter.levelTables.levels)
		{
			level.record.locked = false;
			level.SaveContext();
		}
		DataContainer.Data.packageTables.packages[1].record.locked = false;
		DataContainer.Data.options.record.isOpenHiddenMode = true;
		PlayFirstLevel();
		Host.Do("back");
		Host.Do("tap OnClickLevel 5");
		Solve(DataContainer.Data.currentLevel);
		Host.Do("tap OnClickNextLevel");
		Assert.Empty(Scene.Popups);
		Assert.Equal("PackageScene", Scene.CurrentSceneName());
	}

	[Fact]
	public void MoreSeriesAfterTheBonusPackagesLastLevelOpensThatSeriesFunnyPackage()
	{
		// Owning the item for Premium Set 1 and opening hidden mode makes bonus_1 playable. Its
		// last level is then unlocked and saved.
		Wallet.Gain("premium_packages1_new", 1);
		DataContainer.Data.options.record.isOpenHiddenMode = true;
		Level last = PackageHelper.GetPackageByName("bonus_1").levelTables.levels.Last();
		last.record.locked = false;
		last.SaveContext();
		Host.Do("tap OnClick_turns playAllModes0");
		Host.Do("tap OnClick_Self Bonus");
		Host.Do("tap OnClickLevel 30");
		Host.Do("tap OnClickClose");
		// On the bonus package's last level, the clear popup offers the series button in place of
		// the next level.
		Assert.Contains("moveStoreText: More Branchs", Solve(last));

		// The series button opens funny_branch's levels rather than the package list.
		Host.Do("tap OnClickMoreSeries");
		Assert.Equal("LevelScene", Scene.CurrentSceneName());
		Assert.Equal("funny_branch", DataContainer.Data.currentPackage.name);
	}

	[Fact]
	public void TheBackKeyOpensTheExitPopupOnTheIntroAndGoesBackElsewhere()
	{
		// This reads the intro's main menu position afresh each time it is called.
		Vector3 Menu() => Scene.CurrentScene().GetComponent<IntroSceneHandler>().menuMain.transform.localPosition;
		// The one-second wait comes before rest is read, so the later comparison measures the menu
		// after the same wait.
		Host.Do("wait 1");
		Vector3 rest = Menu();
		Host.Do("back");
		Assert.Equal("ExitPopup", Scene.Popups.Single().name);
		// Cancel closes the exit popup and leaves the app on the intro.
		Host.Do("tap OnClickCancel");
		Assert.Empty(Scene.Popups);

		Host.Do("tap OnClick_turns playAllModes0");
		Host.Do("tap OnClick_Self Starter");
		Host.Do("back");
		Assert.Equal("PackageScene", Scene.CurrentSceneName());
		Host.Do("back");
		Assert.Equal("IntroScene", Scene.CurrentSceneName());
		// The main menu comes back to where it rests.
		Host.Do("wait 1");
		Assert.Equal(rest, Menu());
	}
}
