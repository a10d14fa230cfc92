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

[Collection("Game")]
public class MissingScreenTests : HostTest
{
	readonly List<string> log = new List<string>();

	public MissingScreenTests()
	{
		Debug.Sink = line => log.Add(line);
		Host.Start(folder);
	}

	static Options.Record Options => DataContainer.Data.options.record;

	/// <summary>Solves the level on show in its fewest moves (three stars); asNum stands the level
	/// in for that one (the shipped packages are shorter than where the review prompt starts).
	/// Then closes the clear popup, back to the levels.</summary>
	static string SolveAndClose(int asNum = -1)
	{
		Level level = DataContainer.Data.currentLevel;
		Solve(level);
		int num = level.num;
		level.num = asNum < 0 ? num : asNum;
		string screen = Host.Do("tap OnClickClose");
		level.num = num;
		return screen;
	}

	static Cell[] Cells => Scene.CurrentScene().GetComponentsInChildren<Cell>();

	[Fact]
	public void SettingsSwitchSoundLabelsAndBlinkAndKeepThem()
	{
		PlayFirstLevel();
		Assert.Contains("labelText: Labels Off", Host.Do("tap OnClickSetting"));
		Assert.Contains("label: A", Host.Do("tap OnClickLabel"));
		Assert.DoesNotContain("label: A", Host.Do("tap OnClickLabel"));
		Host.Do("tap OnClickSound");
		Assert.Equal(0f, AudioListener.volume);
		Assert.Contains("blinkText: Blink Off", Host.Do("tap OnClickBlink"));
		Host.Do("tap OnClickClose");
		Assert.Empty(Scene.Popups);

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

		Assert.Equal("RGBA(0.332, 0.207, 0.708, 1.000)", PlayerPrefs.GetString("PlayBGColor"));
		Assert.Equal("RGBA(0.277, 0.152, 0.653, 1.000)", PlayerPrefs.GetString("PlayBoardBGColor"));
		ChangePlaySceneBG[] bgs = Scene.CurrentScene().GetComponentsInChildren<ChangePlaySceneBG>();
		Assert.Equal(PlayerPrefs.GetString("PlayBGColor"), bgs.First(b => b.zone == ChangePlaySceneBG.ZONE.BG).GetColor().ToString());
		Assert.All(bgs.Where(b => b.zone == ChangePlaySceneBG.ZONE.CELL), b => Assert.Equal(PlayerPrefs.GetString("PlayBoardBGColor"), b.GetColor().ToString()));
	}

	[Fact]
	public void HintStoreAddsHintsOnlyWhenPaid()
	{
		PlayFirstLevel();
		Host.Do("tap OnClickStore");
		Host.Do("tap OnClickBuy 5 Hints $0.99");
		Assert.Equal(3, Wallet.GetItemCount("Hint"));
		Assert.Equal("StorePopup", Scene.Popups.Single().name);

		StoreService.PayNextPurchase();
		Assert.Contains("textHints: 8", Host.Do("tap OnClickBuy 5 Hints $0.99"));
		Assert.Empty(Scene.Popups);
		Host.Start(folder);
		Assert.Equal(8, Wallet.GetItemCount("Hint"));
	}

	[Fact]
	public void SolutionIsPaidOnceALevelAndOpensItsStoreWhenNoneIsLeft()
	{
		PlayFirstLevel();
		Assert.All(Cells, c => Assert.Equal(Color.black, c.color));
		Assert.Contains("textSolutions: +", Host.Do("tap OnBtnUseSolution btnSolution"));
		Assert.True(DataContainer.Data.currentLevel.record.solution);
		Assert.All(Cells, c => Assert.Equal(0.25f, c.color.a));
		Host.Do("tap OnBtnUseSolution btnSolution");
		Assert.Empty(Scene.Popups);

		Host.Do("tap OnClickNextLevel");
		Assert.Contains("buttons0: 3 Solutions $0.99", Host.Do("tap OnBtnUseSolution btnSolution"));
		Assert.Equal("StorePopupSolution", Scene.Popups.Single().name);
		Host.Do("back");

		Host.Do("tap OnClickPrevLevel");
		Assert.All(Cells, c => Assert.Equal(Color.black, c.color));
		Host.Do("tap OnBtnUseSolution btnSolution");
		Assert.Empty(Scene.Popups);
		Assert.All(Cells, c => Assert.Equal(0.25f, c.color.a));
		Assert.Equal(0, Wallet.GetItemCount("Solution"));
	}

	[Fact]
	public void RemoveAdsOnlyWhenPaidAndThenTheAdManagerGoes()
	{
		PlayFirstLevel();
		Options.isOpenHiddenMode = true;
		Director.isApplyAd = Director.isVaildRemoveAds = true;
		Assert.Contains("Remove Ads $1.99", SolveAndClose());
		Host.Do("tap OnClickBuy");
		Assert.False(PriveLio.Store.UncleBill.IsRich);
		Assert.DoesNotContain(log, l => l.Contains("AdManager destroy"));

		Host.Do("tap OnClickLevel 1");
		Director.isVaildRemoveAds = true;
		SolveAndClose();
		StoreService.PayNextPurchase();
		Host.Do("tap OnClickBuy");
		Assert.True(PriveLio.Store.UncleBill.IsRich);
		Assert.Contains(log, l => l.Contains("AdManager destroy"));
	}

	[Fact]
	public void ReviewLaterWaitsADayAndRateOpensTheStorePage()
	{
		Host.Do("tap OnClickRate");
		Host.Do("tap OnClickLater");
		Assert.True(DateTime.TryParse(Options.showReviewPopupDate, out DateTime later));
		Assert.True((DateTime.Now - later).TotalMinutes < 5);

		PlayFirstLevel();
		Options.isOpenHiddenMode = true;
		Assert.DoesNotContain("[ReviewPopup]", SolveAndClose(59));
		Host.Do("tap OnClickLevel 1");
		Options.showReviewPopupDate = DateTime.Now.AddDays(-1).ToString();
		Assert.Contains("[ReviewPopup]", SolveAndClose(59));

		Host.Do("tap OnClickRate");
		Assert.True(Options.isWriteReview);
		Assert.Contains(PriveLio.Context.BMPlatform.storeURL, Application.OpenedURLs);
		Host.Start(folder);
		Assert.True(Options.isWriteReview);
	}
}
