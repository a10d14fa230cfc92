// The screens the game opens whose handlers are written here, opened where the game opens them:
// settings, the background colour pickers, the hint and solution stores, remove ads and review.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>
/// In the Game collection with the other classes that share the engine statics.
/// </summary>
[Collection("Game")]
public class MissingScreenTests : HostTest
{
	readonly List<string> log = new List<string>();

	public MissingScreenTests()
	{
		// Debug lines go into log for the remove-ads test; HostTest.Dispose puts the old sink
		// back.
		Debug.Sink = line => log.Add(line);
		FirstStart(folder);
	}

	/// <summary>
	/// Read from DataContainer.Data again on each use rather than kept.
	/// </summary>
	static Options.Record Options => DataContainer.Data.options.record;

	/// <summary>Solves the level on show in its fewest moves (three stars), then closes the clear
	/// popup, back to the levels.</summary>
	static string SolveAndClose()
	{
		Solve(DataContainer.Data.currentLevel);
		return Host.Do("tap OnClickClose");
	}

	static Cell[] Cells => Scene.CurrentScene().GetComponentsInChildren<Cell>();

	[Fact]
	public void SettingsSwitchSoundLabelsAndBlinkAndKeepThem()
	{
		PlayFirstLevel();
		// Host.Do returns the screen's text after the step, and the asserts search that text.
		Assert.Contains("labelText: Labels Off", Host.Do("tap OnClickSetting"));
		Assert.Contains("label: A", Host.Do("tap OnClickLabel"));
		Assert.DoesNotContain("label: A", Host.Do("tap OnClickLabel"));
		Host.Do("tap OnClickSound");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Contains("blinkText: Blink Off", Host.Do("tap OnClickBlink"));
		Host.Do("tap OnClickClose");
		Assert.Empty(Scene.Popups);

		// The volume is set back to 1, so after the restart the mute has to come from what was
		// saved.
		AudioListener.volume = 1f;
		Host.Start(folder);
		Assert.Equal(0f, AudioListener.volume);
		Assert.False(Options.sfx);
		Assert.False(Options.blink);
	}

	[Fact]
	public void PickedBackgroundColourIsSavedAndTakenByTheBoard()
	{
		PlayFirstLevel();
		Host.Do("tap OnClickSetting");
		Host.Do("tap OnClickPlayBG");
		// The hue bar and the brightness bar, each at a third from the left: 0.708 each.
		Host.Do("mouse 100,576 200,576");
		Host.Do("mouse 200,384");
		Host.Do("tap OnClickOK");
		Host.Do("tap OnClickClose");

		// The board colour is the background colour less 0.055 in each channel, e.g. 0.708 - 0.055
		// = 0.653.
		Assert.Equal("RGBA(0.332, 0.207, 0.708, 1.000)", PlayerPrefs.GetString("PlayBGColor"));
		Assert.Equal("RGBA(0.277, 0.152, 0.653, 1.000)", PlayerPrefs.GetString("PlayBoardBGColor"));
		ChangePlaySceneBG[] bgs = Scene.CurrentScene().GetComponentsInChildren<ChangePlaySceneBG>();
		// The BG zone takes the saved background colour and every CELL zone takes the board
		// colour.
		Assert.Equal(PlayerPrefs.GetString("PlayBGColor"), bgs.First(b => b.zone == ChangePlaySceneBG.ZONE.BG).GetColor().ToString());
		Assert.All(bgs.Where(b => b.zone == ChangePlaySceneBG.ZONE.CELL), b => Assert.Equal(PlayerPrefs.GetString("PlayBoardBGColor"), b.GetColor().ToString()));
	}

	[Fact]
	public void HintStoreAddsHintsOnlyWhenPaid()
	{
		PlayFirstLevel();
		Host.Do("tap OnClickStore");
		Host.Do("tap OnClickBuy 5 Hints $0.99");
		// Unpaid, the count stays at the starting 3 and the store stays open.
		Assert.Equal(3, Wallet.GetItemCount("Hint"));
		Assert.Equal("StorePopup", Scene.Popups.Single().name);

		StoreService.PayNextPurchase();
		// Paid, the count becomes 3 + 5 = 8, the store closes, and the count survives a restart.
		Assert.Contains("textHints: 8", Host.Do("tap OnClickBuy 5 Hints $0.99"));
		Assert.Empty(Scene.Popups);
		Host.Start(folder);
		Assert.Equal(8, Wallet.GetItemCount("Hint"));
	}

	[Fact]
	public void SolutionIsPaidOnceALevelAndOpensItsStoreWhenNoneIsLeft()
	{
		PlayFirstLevel();
		Assert.All(Cells, c => Assert.NotEqual(0.25f, c.bg.color.a));
		// Using a solution marks the level and paints each cell background in its flow colour at
		// alpha 0.25.
		Assert.Contains("textSolutions: +", Host.Do("tap OnBtnUseSolution btnSolution"));
		Assert.True(DataContainer.Data.currentLevel.record.solution);
		Assert.All(Cells, c => Assert.Equal(c.color, c.bg.color));
		Assert.All(Cells, c => Assert.Equal(0.25f, c.bg.color.a));
		// Used again on the same level, it opens nothing: a level is paid for once.
		Host.Do("tap OnBtnUseSolution btnSolution");
		Assert.Empty(Scene.Popups);

		Host.Do("tap OnClickNextLevel");
		// On the next level, with none left, a prompt comes first; no closes it, and yes opens the
		// solution store.
		Assert.Contains("message: IDM_SOLUTION_NO", Host.Do("tap OnBtnUseSolution btnSolution"));
		Host.Do("no");
		Assert.Empty(Scene.Popups);
		Host.Do("tap OnBtnUseSolution btnSolution");
		Assert.Contains("buttons0: 3 Solutions $0.99", Host.Do("yes"));
		Assert.Equal("StorePopupSolution", Scene.Popups.Single().name);
		Host.Do("back");

		// Back on the paid level the solution shows again without a popup, and the wallet still
		// holds 0.
		Host.Do("tap OnClickPrevLevel");
		Assert.All(Cells, c => Assert.NotEqual(0.25f, c.bg.color.a));
		Host.Do("tap OnBtnUseSolution btnSolution");
		Assert.Empty(Scene.Popups);
		Assert.All(Cells, c => Assert.Equal(0.25f, c.bg.color.a));
		Assert.Equal(0, Wallet.GetItemCount("Solution"));
	}

	[Fact]
	public void RemoveAdsOnlyWhenPaidAndThenTheAdManagerGoes()
	{
		// An install the staged roll-out of ads takes in.
		PlayerPrefs.SetInt("IncrementalUpdate", 45);
		// Saved and then started again, so the start reads the value.
		PlayerPrefs.Save();
		Host.Start(folder);
		PlayFirstLevel();
		Options.isOpenHiddenMode = true;
		Solve(DataContainer.Data.currentLevel);
		Host.Do("wait 1");
		// Solving the level leads to one ad impression after a second.
		Assert.Equal(1, Context.BADManager.TotalImpressionCount);
		Assert.Contains("Remove Ads $1.99", Host.Do("tap OnClickClose"));
		Host.Do("tap OnClickBuy");
		Assert.False(PriveLio.Store.UncleBill.IsRich);
		// Unpaid, IsRich stays false and no AdManager destroy line is logged.
		Assert.DoesNotContain(log, l => l.Contains("AdManager destroy"));

		Host.Do("tap OnClickLevel 1");
		Director.isVaildRemoveAds = true;
		SolveAndClose();
		StoreService.PayNextPurchase();
		Host.Do("tap OnClickBuy");
		Assert.True(PriveLio.Store.UncleBill.IsRich);
		// Paid, IsRich turns true and the AdManager destroy line is logged.
		Assert.Contains(log, l => l.Contains("AdManager destroy"));
	}

	[Fact]
	public void ReviewLaterWaitsADayAndRateOpensTheStorePage()
	{
		Host.Do("tap OnClickRate");
		Host.Do("tap OnClickLater");
		// Later saves the current time as the review date.
		Assert.True(DateTime.TryParse(Options.showReviewPopupDate, out DateTime later));
		Assert.True((DateTime.Now - later).TotalMinutes < 5);

		// Saved progress: Regular open and cleared up to level 59, in an install that ads (whose
		// remove-ads prompt would come first) do not reach.
		PlayerPrefs.SetInt("IncrementalUpdate", 0);
		Package regular = DataContainer.Data.packageTables.packages[1];
		regular.record.locked = false;
		regular.SaveContext();
		foreach (Level level in regular.levelTables.levels.Take(60))
		{
			level.record.locked = false;
			// Levels numbered below 59 get a best of one move per flow; the rest of the first 60
			// get 0.
			level.record.best = level.num < 59 ? level.flows.Length : 0;
			level.SaveContext();
		}
		Host.Start(folder);
		Host.Do("tap OnClick_turns playAllModes0");
		Host.Do("tap OnClick_Self Regular");
		Host.Do("swipe left");
		// Swiping left moves to page 1, where level 60 is then tapped.
		Assert.Equal(1, DataContainer.Data.currentPackage.record.page);
		Host.Do("tap OnClickLevel 60");
		Host.Do("tap OnClickClose");
		Options.isOpenHiddenMode = true;
		// The review date Later just saved holds the popup back; a date a day earlier lets it
		// show.
		Assert.DoesNotContain("[ReviewPopup]", SolveAndClose());
		Host.Do("tap OnClickLevel 60");
		Options.showReviewPopupDate = DateTime.Now.AddDays(-1).ToString();
		Assert.Contains("[ReviewPopup]", SolveAndClose());

		Host.Do("tap OnClickRate");
		// Rate saves isWriteReview, which a restart keeps, and opens the store URL.
		Assert.True(Options.isWriteReview);
		Assert.Contains(PriveLio.Context.BMPlatform.storeURL, Application.OpenedURLs);
		Host.Start(folder);
		Assert.True(Options.isWriteReview);
	}
}
