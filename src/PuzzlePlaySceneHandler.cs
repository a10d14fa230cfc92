/*
 * Drives the puzzle play screen: it loads the current level into PuzzleCtrl, relays PuzzleCtrl's
 * events to the TopPlayOverlay and bottom buttons, and handles what happens after a clear. A level
 * is loaded by deferring the parameterless LoadLevel with Invoke, which always reads
 * DataContainer.Data.currentLevel, so navigation code sets that global state around the call.
 * isStartDwatt pairs each DWATTHelper.startStageEvent with at most one endStageEvent, whether the
 * level is cleared, reloaded, navigated away from or disabled. After the clear popup closes, a
 * chain of optional popups runs and ends in CloseCallback, which decides between reloading, going
 * to the next level or going back.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Data;

public class PuzzlePlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene 
{
	public Camera camera;
	public PuzzleCtrl _puzzleCtrl;
	public GameObject btnUndo;
	public GameObject btnSetting;
	public GameObject btnPrevLevel;
	public GameObject btnReloadLevel;
	public GameObject btnNextLevel;
	public GameObject btnHint;
	public GameObject btnFBLike;
	public tk2dSlicedSprite btnPrevLevelIcon;
	public tk2dSlicedSprite btnNextLevelIcon;
	public TextMesh copyright;
	public ChangePlaySceneBG bg;
	
	Level level;
	Package package;
	Tweener puzzleTransition;
	Vector3 initBottomMenuPos;
	bool isStartDwatt;
	int starCount;
	bool isOpenedPopup;
	BoxCollider btnNextLevelCollider;
	BoxCollider btnPrevLevelCollider;
	HintCtrl hintCtrl;
	
	/// <summary>
	/// Fan page link per app ID, read by OnClickFBLike on the first free-hint grant.
	/// </summary>
	Dictionary<string, string> fbApplink = new Dictionary<string, string>() {
		{"drawlineclassic", "https://fanpage.example/drawlineclassic"},
		{"drawlinebranch",  "https://fanpage.example/drawlinebranch"},
		{"drawlinebridge",  "https://fanpage.example/drawlinebridge"},
		{"drawlinebend",    "https://fanpage.example/drawlinebend"}
	};

	void Awake()
    {
		// Subscribed once in Awake and never removed, so these handlers live as long as this
		// component.
		_puzzleCtrl.onChangedData += OnPuzzleChangedData;
		_puzzleCtrl.onPuzzleClear += OnPuzzleClear;
		_puzzleCtrl.onChangedProgress += OnChangedProgress;
		_puzzleCtrl.onBrokenLink += OnBrokenLink;
		_puzzleCtrl.onChangeFillRate += OnChangeFillRate;
		
		// Prev and next are enabled or disabled through the collider on their "Wrap" child, not by
		// deactivating the button object.
		btnNextLevelCollider = btnNextLevel.transform.Find("Wrap").GetComponent<BoxCollider>();
		btnPrevLevelCollider = btnPrevLevel.transform.Find("Wrap").GetComponent<BoxCollider>();
		hintCtrl = btnHint.transform.Find("Wrap").GetComponent<HintCtrl>();
    }
    
    void Update()
    {
        if(!camera.enabled)
		{
			return;
		}
    }
    
    public void DoDataExchange()
	{
	}
	
	public void OnEnterScene(object param) 
    {
		// Paired with the RemoveListener in OnLeaveScene, so each entry adds exactly one blur
		// listener.
		Messenger<bool>.AddListener("REQUEST_BLUR", OnRequestBlur);
		Scene.ShowOverlay("TopPlayOverlay", "PuzzlePlayScene");
		LoadLevel();
		Refresh();
		SetPlayBG();
		
		// The free-hint layout is offered only when the wallet holds no hints and fewer than two
		// fan-page grants have been given; the counter starts at 1 by default.
		if(PriveLio.Wallet.Get("Hint").count == 0 && PlayerPrefs.GetInt("PuzzlePlaySceneHandler.ZeroHintCount", 1) < 3)
		{
			BottomMenuSetPosition(true);
		}
		else
		{
			BottomMenuSetPosition(false);
		}

		copyright.text = "©" + " 2013 PriveLio";
	}

	public void OnLeaveScene()
	{
		Messenger<bool>.RemoveListener("REQUEST_BLUR", OnRequestBlur);
		Scene.CloseOverlay("TopPlayOverlay");
		// Drops a notification that OnClickFBLike may still have pending, so it cannot pop up
		// after the scene is left.
		CancelInvoke("ShowNotification");
	}
	
	void OnDisable()
	{
		// Closes a still-running stage event as not cleared, so a disabled scene does not leave
		// one open.
		if(!isStartDwatt)
			return;
			
		isStartDwatt = false;
		DWATTHelper.endStageEvent(false);
	}
	
	void OnEscape()
	{
		Sound.Play("sfx3-btn-next");
		CancelInvoke("ShowNotification");
		Scene.Back();
	}
	
	void OnRequestBlur(bool enable)
	{
		Scene.SetBlur(Scene.SceneCamera, enable, new Color(0.0f, 0.0f, 0.0f, 0.75f));
	}
	
	void OnClickReloadLevel()
	{
		Sound.Play("sfx3-btn-next");

		// Ends the current stage event as not cleared; the deferred LoadLevel then starts a fresh
		// one for the same level.
		if(isStartDwatt)
		{
			isStartDwatt = false;
			DWATTHelper.endStageEvent(false);
		}
			
		int levelNum = level.num;
		if(levelNum < 0 || levelNum >= package.levelTables.levels.Length)
			return;
			
		LoadLevel(level, 0.0f);
	}
	
	void OnClickPrevLevel()
	{
		Sound.Play("sfx3-btn-next");
			
		if(isStartDwatt)
		{
			isStartDwatt = false;
			DWATTHelper.endStageEvent(false);
		}
			
		// Level numbers are zero-based, so on the first level this index is -1 and the click does
		// nothing.
		int levelNum = level.num - 1;
		if(levelNum < 0 || levelNum >= package.levelTables.levels.Length)
			return;
		
		level = DataContainer.Data.currentPackage.levelTables.levels[levelNum];
		// Setting currentLevel after the call still takes effect, because LoadLevel only schedules
		// the load and the loader reads currentLevel later.
		LoadLevel(level, 0.0f);
		DataContainer.Data.currentLevel = level;
	}
	
	void OnClickNextLevel()
	{
		Sound.Play("sfx3-btn-next");
			
		if(isStartDwatt)
		{
			isStartDwatt = false;
			DWATTHelper.endStageEvent(false);
		}
			
		int levelNum = level.num + 1;
		if(levelNum < 0 || levelNum >= package.levelTables.levels.Length)
			return;
		
		level = DataContainer.Data.currentPackage.levelTables.levels[levelNum];
		DataContainer.Data.currentLevel = level;
		LoadLevel(level, 0.0f);
	}
	
	void OnClickHint()
	{
		Sound.Play("sfx3-btn-next");
		
		hintCtrl.OnBtnUseHint();

		string packageDisplayReplaceSpace = DataContainer.Data.currentPackage.display.Replace(" ", string.Empty);
		// The event logs the package name without spaces and the one-based level number.
		DWATTHelper.logEvent("UseHint", packageDisplayReplaceSpace, (DataContainer.Data.currentLevel.num + 1).ToString());
	}
	
	void OnMsgLoadLevel()
	{
		var currentLevel = DataContainer.Data.currentLevel;
		if(currentLevel == null)
		{
			return;
		}
			
		LoadLevel(currentLevel, 0.0f);
	}
	
	/// <summary>
	/// The level argument is not read; this overload only schedules the parameterless LoadLevel
	/// after time seconds, and that loads whatever DataContainer.Data.currentLevel is by then.
	/// </summary>
	public void LoadLevel(Level level, float time = 0.0f)
	{
		Invoke("LoadLevel", time);
	}
	
	void LoadLevel()
	{
		Scene.SendMessage<TopPlayOverlayHandler>("SetButtonEnable", true);

		isStartDwatt = true;
		
		var packageDisplayReplaceSpace = DataContainer.Data.currentPackage.display.Replace(" ", string.Empty);
		// Stage ID is the package display name without spaces plus the one-based level, e.g. "My
		// Pack" level index 4 gives "MyPack_5".
		DWATTHelper.startStageEvent(string.Format("{0}_{1}", packageDisplayReplaceSpace, DataContainer.Data.currentLevel.num + 1));
		
		level = DataContainer.Data.currentLevel;
		package = DataContainer.Data.currentPackage;
		
		string packageType = package.iapNew == null ? "FreePack" : "PaidPack";
		var fileName = string.Format("BMLog.{0}.{1}.{2}", packageType, package.name, level.num);
		// The first level of a package (num 0) is not logged.
		if(level.num > 0)
            FlurryLogSender.LogRecord(fileName, false);

		_puzzleCtrl.LoadLevel(level);
		SetUIPrevAndNextButton();

		// Integer division keeps the level list's page in step with the played level, e.g. with a
		// group of 20, level index 45 falls on page 2.
		int page = level.num/LevelSceneHandler.group;
		if(package.record.page != page)
		{
			package.record.page= page;
		}
	
		Refresh();
		btnUndo.SetActive(false);
		btnSetting.SetActive(true);

		Scene.SendMessage<TopPlayOverlayHandler>("Reset");
		
		// Runs last, after the board and overlay are reset, so a tutorial opens over the freshly
		// loaded level.
		CheckTutorial();
	}
	
	void CheckTutorial()
	{
		int tutorialNum = -1;
		
		// The intro tutorial (0) wins on first launch; otherwise classic mode shows none, and
		// bridge (2), branch (3) and bend (4) are tried in that order, so one level shows at most
		// one feature tutorial.
		if(DataContainer.Data.options.record.isFirstLaunch)
		{
			tutorialNum = 0;
		}
		else
		{
			if(PackageHelper.currentMode == PUZZLE_MODE.CLASSIC)
			{
				return;
			}
			
			if(DataContainer.Data.options.record.isFirstBridge && level.bridge != null && level.bridge.Length > 0)
			{
				tutorialNum = 2;
			}
			else if(DataContainer.Data.options.record.isFirstBranch && _puzzleCtrl.GetBranchCount() > 0)
			{
				tutorialNum = 3;
			}
			else if(DataContainer.Data.options.record.isFirstBend && level.bend != null && level.bend.Length > 0)
			{
				tutorialNum = 4;
			}
		}
		
		if(tutorialNum != -1)
		{
			StartCoroutine("ShowTutorial", tutorialNum);
		}
	}
	
	IEnumerator ShowTutorial(int tutorialNum)
	{
		// isOpenedPopup stops a second tutorial, and later the review popup, from opening while
		// one is up; it is cleared only in the close callbacks.
		if(isOpenedPopup)
		{
			yield break;
		}
		
		isOpenedPopup = true;
		
		// Half-second delay before the popup opens, after the level has loaded.
		yield return new WaitForSeconds(0.5f);
		
		if(tutorialNum == 0)
		{
			// The intro tutorial clears the first-launch flag itself when it opens.
			Scene.ShowPopup("TutorialPopup", null, delegate(object close){
				isOpenedPopup = false;
			});
		}
		else
		{
			Scene.ShowPopup("TutorialPopup", tutorialNum, delegate(object close){
				
				isOpenedPopup = false;
					
				// Only the tutorial that was shown has its first-time flag cleared and saved, so
				// the others can still appear on later levels.
				if(tutorialNum == 2)
				{
					DataContainer.Data.options.record.isFirstBridge = false;
				}
				else if(tutorialNum == 3)
				{
					DataContainer.Data.options.record.isFirstBranch = false;
				}
				else if(tutorialNum == 4)
				{
					DataContainer.Data.options.record.isFirstBend = false;
				}

				DataContainer.Data.options.SaveContext();
			});
		}
	}
	
	void SetUIPrevAndNextButton()
	{
		// The unlocked check runs only when this is not the last level, which keeps level.num + 1
		// inside the array.
		bool isValidNext = (level.num != package.levelTables.levels.Length - 1)
							&& !package.levelTables.levels[level.num + 1].record.locked;
		bool isValidPrev = (level.num != 0);
		
		Color color = btnNextLevelIcon.color;
		
		if(!isValidNext)
		{
			// Finishes any running HOTween tween on the button before it is dimmed and its
			// collider turned off.
			HOTween.Complete(btnNextLevel);
		}
		// Unavailable buttons are drawn at 30% opacity instead of being hidden.
		color.a = isValidNext ? 1.0f : 0.3f;
		btnNextLevelIcon.color = color;
		btnNextLevelCollider.enabled = isValidNext;
		
		if(!isValidPrev)
		{
			HOTween.Complete(btnPrevLevel);
		}
		color = btnPrevLevelIcon.color;
		color.a = isValidPrev ? 1.0f : 0.3f;
		btnPrevLevelIcon.color = color;
		btnPrevLevelCollider.enabled = isValidPrev;
	}
	
	void Refresh()
	{
		Dictionary<string, int> val = new Dictionary<string, int>();
		// The overlay gets a one-based level number and the fill rate truncated to an int.
		val.Add("level", level.num + 1);
		val.Add("moveCount", _puzzleCtrl.moveCount);
		val.Add("flowLength", level.flows.Length);
		val.Add("fillrate", (int)_puzzleCtrl.CalcPipeRate());
		Scene.SendMessage<TopPlayOverlayHandler>("Refresh", val);
	}

	void SetPlayBG()
	{
		OnChangePlayBG();
	}
	
	void OnPuzzleChangedData()
	{
		Refresh();
	}
	
	void OnChangedProgress()
	{
		// Sends the star count that level.CountStar gives for one move more than the current
		// moveCount.
		Scene.SendMessage<TopPlayOverlayHandler>("ChangedProgress", level.CountStar(_puzzleCtrl.moveCount + 1));
	}

	void OnBrokenLink(bool enableUndoBtn)
	{
		if(enableUndoBtn)
		{
			// When the undo button appears, it pops in from zero scale to full size over 0.3 s;
			// undo and settings share a slot, so one is always hidden.
			HOTween.Complete(btnUndo);
			btnUndo.transform.localScale = Vector3.zero;
			HOTween.To(btnUndo.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one).Ease(EaseType.EaseOutBack));
		}
		
		btnUndo.SetActive(enableUndoBtn);
		btnSetting.SetActive(!enableUndoBtn);
	}
	
	void OnChangeFillRate(int fillRate)
	{
		Scene.SendMessage<TopPlayOverlayHandler>("ChangeFillRate", fillRate);
	}
	
	void OnCloseClearPopup(object param)
	{
		var closeMessage = param.ToString();
		// First branch: while the "DataSet" preference is "NEW" and hidden mode is still closed, a
		// fully cleared free non-original package or a purchased package may unlock hidden mode.
		if(PlayerPrefs.GetString("DataSet", "NEW") == "NEW" &&
			(!DataContainer.Data.options.record.isOpenHiddenMode))
		{
			if((PackageHelper.IsFree(package) &&
				!(PackageHelper.IsOriginal(package)) &&
				PackageHelper.ClearPercent(package) == 1.0f) || 
				PackageHelper.IsPurchased(package))
			{
				var pakcageCount = 0;
				// Counts the leading run of fully cleared free packages and stops at the first
				// unfinished one, so the count equals the total only when every free package is
				// cleared.
				for(var i = 0; i < PackageSceneHandler.freePackages.Count; i++)
				{
					if(PackageHelper.ClearPercent(PackageSceneHandler.freePackages[i]) < 1.0f)
					{
						break;	
					}
					else
					{
						pakcageCount++;
					}
					
				}
					
				if(PackageSceneHandler.freePackages.Count == pakcageCount)
				{
					Scene.ShowPopup("UnlockModePopup", null, delegate(object close){
						// Opening hidden mode is saved and the game returns to IntroScene, so
						// CloseCallback is skipped on this path.
						DataContainer.Data.options.record.isOpenHiddenMode = true;
						DataContainer.Data.options.SaveContext();
						Scene.ChangeTo("IntroScene");
						return;
					});
				}
				else
				{
					CloseCallback(closeMessage);					
				}
				
			}
			else
			{
				CloseCallback(closeMessage);
			}
		}
		else if(level.num == package.levelTables.levels.Length - 1 && 
				(package.num + 1) < DataContainer.Data.packageTables.packages.Length)
		{	
			var nextpacakge = DataContainer.Data.packageTables.packages[package.num + 1];
			if(nextpacakge.isLocked)
			{
				if(nextpacakge.record.locked)
				{
					Dictionary<string, object> alertParam = new Dictionary<string, object>();
					alertParam["type"] = PackageAlertPopupHandler.PACKAGE_ALERT_TYPE.UNLOCK;
					alertParam["package"] = nextpacakge.display;
					Scene.ShowPopup("PackageAlertPopup", alertParam, delegate(object close){
						CloseCallback(closeMessage);
					});
					return;
				}
			}
			CloseCallback(closeMessage);
		}
		else if(Director.isApplyAd && Director.isVaildRemoveAds && !PriveLio.Store.UncleBill.IsRich)
		{
			// The flag is cleared before showing, so the remove-ads popup appears once until
			// something else sets isVaildRemoveAds again.
			Director.isVaildRemoveAds = false;
            Scene.ShowPopup("RemoveAdsPopup", null, delegate(object close) {
                CloseCallback(closeMessage);
			});

		}
		else
		{
			ShowReviewPopup(closeMessage);
		}
			
	}

	void CloseCallback(string closeMessage)
	{
		if(closeMessage == "Again")
		{
			OnClickReloadLevel();
		}
		else if(closeMessage == "BackScene" || closeMessage != "MoreSeries" && level.num == package.levelTables.levels.Length - 1)
		{
			Scene.Back();
			
			// Outside the "funny_packages" group, finishing the last level goes back two scenes
			// instead of one.
			if(PackageHelper.GroupID(package) != "funny_packages" && level.num == package.levelTables.levels.Length - 1)
			{
				Scene.Back();				
			}
		}
		else if(closeMessage == "Next")
		{
			Refresh();
			OnClickNextLevel();
		}
		else if(closeMessage == "Refresh")
		{
			OnClickReloadLevel();
		}
		else if(closeMessage == "MoreSeries")
		{
			// Three scenes are popped before GoToMoreSeries switches to the level scene of the
			// matching package.
			Scene.Back();
			Scene.Back();
			Scene.Back();
			GoToMoreSeries();
		}
	}

	void OnCloseFillAlertPopup(object param)
	{
		ShowNotFilledMark(false);
		// The fill alert's close result "Hint" spends a hint right away; any other result only
		// hides the not-filled marks.
		if(param.ToString() == "Hint")
		{
			hintCtrl.OnBtnUseHint();
		}
		return;
	}
		
	void OnPuzzleClear(Cell lastCell)
	{
		// A null last cell means the lines connect but the board is not fully filled, so no clear
		// is recorded.
		if(null == lastCell)
		{
			ShowNotFilledMark(true);
			Scene.ShowPopup("FillAlertPopup", null, OnCloseFillAlertPopup);
			return;
		}

		starCount = level.CountStar(_puzzleCtrl.moveCount);
		
		bool isNewRecord = false;
		var levelNum = level.num;
		if(levelNum >= 0 && levelNum < package.levelTables.levels.Length)
		{
			level = DataContainer.Data.currentPackage.levelTables.levels[levelNum];
		
			// best == 0 means no earlier clear; a lower move count is a new record.
			if(level.record.best == 0 || level.record.best > _puzzleCtrl.moveCount)
			{
				// Only the star gain is added to the total, e.g. a previous best worth 2 stars
				// beaten by a 3-star run adds 1.
				int prevStarCount = level.record.best == 0 ? 0 : level.CountStar(level.record.best);
				
				UpdateTotalStar(starCount - prevStarCount);
				level.record.best = _puzzleCtrl.moveCount;
				level.SaveContext();
				
				isNewRecord = true;
			}
		}
		
		var nextLevelNum = level.num + 1;
		// Unlocks and saves the next level unless this was the last one; levelNum + 1 equals
		// level.num + 1 here.
		if(nextLevelNum >= 0 && nextLevelNum < package.levelTables.levels.Length)
		{
			DataContainer.Data.currentLevel = level;
			DataContainer.Data.currentPackage.levelTables.levels[levelNum + 1].record.locked = false;
			DataContainer.Data.currentPackage.levelTables.levels[levelNum + 1].SaveContext();
		}
			
		
		PackageExtentions.SyncStatistics(DataContainer.Data.currentPackage);
		FacebookSync.SyncPackageLevelClearInfo(DataContainer.Data.currentPackage, delegate(SYNC_MESSAGE sync, Package _package)
		{
			if(sync == SYNC_MESSAGE.SUCCESS_CHANGED)
			{
				// When the sync reports changed data, the stored total star count is set to 0
				// before the clear info is saved.
				DataContainer.Data.SetTotalStars(0);
				FacebookSync.SavePackageLevelClearInfo(DataContainer.Data.currentPackage);
			}
			else if(sync == SYNC_MESSAGE.SUCCESS_NOTCHANGED)
			{
				FacebookSync.SavePackageLevelClearInfo(DataContainer.Data.currentPackage);
			}
		});
		
		AchievementProcess();

		Scene.SendMessage<TopPlayOverlayHandler>("SetButtonEnable", false);

		// This stage event ends as cleared, so the later OnDisable or navigation does not end it
		// again.
		if(isStartDwatt)
		{
			isStartDwatt = false;
			DWATTHelper.endStageEvent(true);
		}
			
		// The clear popup receives stars, move count and a 1/0 new-record flag, in that order.
		Scene.ShowPopup("ClearPopup", new int[3] { starCount, _puzzleCtrl.moveCount, isNewRecord ? 1 : 0}, OnCloseClearPopup);
	}
	
	void AchievementProcess()
	{
		if(PriveLio.Context.BMPlatform.storeType == PlatformContext.StoreType.GooglePlay || PriveLio.Context.BMPlatform.storeType == PlatformContext.StoreType.AmazonStore)
		{
			// Achievements are reported only on Google Play, and on Amazon only for the
			// "drawlinebend" and "drawlinebridge" app IDs, each time with a signed-in local user.
			if(PriveLio.Context.BMPlatform.storeType == PlatformContext.StoreType.AmazonStore &&
				(PriveLio.Context.BMPlatform.appID != "drawlinebend" && PriveLio.Context.BMPlatform.appID != "drawlinebridge"))
			{
				return;	
			}
			
			if(false == Social.localUser.authenticated)
			{
				return;	
			}
			
			int countClear = 0;
			int countPerfect = 0;
			// Totals clears and perfect clears over every package for the global achievements.
			foreach(Package pack in DataContainer.Data.packageTables.packages)
			{
				countClear += pack.record.countClear;
				countPerfect += pack.record.countPerfect;
			}
	
			// Package progress is reported even when the table has no global achievements.
			AchievementReporter.ReportProgressPackage(DataContainer.Data.currentPackage);
	
			if(null == DataContainer.Data.packageTables.achievements || DataContainer.Data.packageTables.achievements.Length <= 0)
			{
				return;	
			}
				
			foreach(PackageAchievement ach in DataContainer.Data.packageTables.achievements)
			{
				AchievementReporter.ReportProgressGlobal(ach, countClear, countPerfect);
			}
		}
	}
	
	void OnChangeLabel()
	{
		_puzzleCtrl.RefreshLabel();
	}
	
	void OnChangeSetting()
	{
		SetUIPrevAndNextButton();
	}
	
	void OnChangePlayBG()
	{
		bg.Refresh();
		_puzzleCtrl.RefreshBackground();
		Scene.SendMessage<TopPlayOverlayHandler>("OnChangeBG", null, SendMessageOptions.DontRequireReceiver);
	}
	
	void ShowNotFilledMark(bool show)
	{
		var cells = _puzzleCtrl.GetNotFilledCells();
		// Toggles the not-filled animation on each unfilled cell and mirrors the state in the
		// overlay.
		foreach(var cell in cells)
		{
			cell.ShowNotFilledAnimation(show);
		}
		
		Scene.SendMessage<TopPlayOverlayHandler>("ShowNotFilledMark", show);
	}
	
	void ShowLikeFanPage()
	{
		// Does nothing once both fan-page grants have been given, i.e. the counter has reached 3.
		if(PlayerPrefs.GetInt("PuzzlePlaySceneHandler.ZeroHintCount", 1) >= 3)
			return;
		BottomMenuSetPosition(true);
	}
	
	void ShowReviewPopup(string closeMessage)
	{
		bool isWriteReview = DataContainer.Data.options.record.isWriteReview;
		var showReviewPopupDate = DataContainer.Data.options.record.showReviewPopupDate;
		
		// The review popup is skipped after a review was written, on a clear below the star
		// maximum, before level index 59 (the 60th level), or while another popup is open.
		if(isWriteReview || starCount < Const.MAX_STAR_COUNT || level.num < 59 || isOpenedPopup)
		{
			CloseCallback(closeMessage);
			return;
		}
		
		if(showReviewPopupDate == "none")
		{
			Scene.ShowPopup("ReviewPopup", null, delegate(object close)
			{
				CloseCallback(closeMessage);
			});
		}
		else
		{
			DateTime initDate = new DateTime();		
			DateTime curDate = System.DateTime.Now;
								
			TimeSpan td;
			// An unparseable date yields exactly one day, so the popup is shown; with a valid date
			// at least 24 hours must have passed.
			if(System.DateTime.TryParse(showReviewPopupDate, out initDate))
			{
				td = curDate - initDate;
			}
			else
			{
				td = curDate - curDate.AddDays(-1f);
			}
			
			if(td.Days >= 1)
			{
				Scene.ShowPopup("ReviewPopup", null, delegate(object close)
				{
					CloseCallback(closeMessage);
				});
			}
			else
			{
				CloseCallback(closeMessage);
			}
		}
	}

	void UpdateTotalStar(int _starCount)
	{
		// _starCount is a difference and may be 0; the new total is saved and reported to the
		// leaderboard.
		int totalStars = DataContainer.Data.GetTotalStars() + _starCount;
		DataContainer.Data.SetTotalStars(totalStars);
		LeaderBoardReporter.Report(totalStars);
	}
	
	void OnCurtainActive(bool active)
	{
		LockPuzzleCtrlCurtain(active);
	}
	
	void LockPuzzleCtrlCurtain(bool isLock)
	{
		_puzzleCtrl.Lock = isLock;
	}
	void OnClickFBLike()
	{
		Sound.Play("sfx3-btn-next");

        int freeHintCount = PlayerPrefs.GetInt("PuzzlePlaySceneHandler.ZeroHintCount", 1);
		
		// The counter goes 1, 2, 3: 1 opens the app's own fan page, 2 the brand page, and 3 or
		// more does nothing.
		if(freeHintCount > 2)
		{
			return;
		}
		
		string applink = string.Empty;
		
		if(freeHintCount == 1)
		{
			// The indexer throws KeyNotFoundException when the app ID is not one of the four keys
			// in fbApplink.
			applink = fbApplink[PriveLio.Context.BMPlatform.appID];
			DWATTHelper.logEvent("FacebookLike", PriveLio.Context.BMPlatform.appID);
		}
		else if(freeHintCount == 2)
		{
			applink = "https://fanpage.example/brand";
			DWATTHelper.logEvent("FacebookLike", "priveliogames");
		}
		// The recovery point is set before the browser opens.
		PriveLio.Platform.SetRecoverPoint("fblike");
		Application.OpenURL(applink);

		// Restarting the one-second timer means repeated taps schedule only one notification.
		CancelInvoke("ShowNotification");
		Invoke("ShowNotification", 1.00f);
	}
	
	void ShowNotification()
	{
		int freeHintCount = PlayerPrefs.GetInt("PuzzlePlaySceneHandler.ZeroHintCount", 1);
		Scene.ShowPopup("NotificationPopup", new string[2]{"FACEBOOK", "Thank you. You get 3 hints."}, delegate(object result){
			PriveLio.Wallet.Gain("Hint", 3, "FB.Like");
			BottomMenuSetPosition(false);
			// The grant and counter increment happen only when the notification closes; the value
			// used is the one read when the popup was opened.
			PlayerPrefs.SetInt("PuzzlePlaySceneHandler.ZeroHintCount", ++freeHintCount);
			PlayerPrefs.Save();
			return;
		});
	}
	
	void OnClickFBShare()
	{
		Sound.Play("sfx3-btn-next");
		SocialInfo.ShowShare(new string[1]{DataContainer.Data.currentPackage.display + " Package level " + (DataContainer.Data.currentLevel.num + 1)}, "PerfectClear", "result");
	}
	
	void OnClickUndo(tk2dUIItem item)
	{
		Sound.Play("sfx3-btn-next");
		
		_puzzleCtrl.ProcessUndo();
	
		btnUndo.SetActive(false);
		btnSetting.SetActive(true);
	}
	
	void OnClickSetting(tk2dUIItem item)
	{
		Sound.Play("sfx3-btn-next");

		// The settings popup opens inside the fade animation, and on close the top overlay is
		// shown again.
		StartCoroutine(FadeSceneAnimation.CoSceneFadeAnimation(
		delegate ()	
		{
			Scene.ShowPopup("SettingPopup", null, delegate(object close){
				Scene.ShowOverlay("TopPlayOverlay", "PuzzlePlayScene");
			});
		}
		));
	}

	void BottomMenuSetPosition(bool enableFreeHint = false)
	{
		// Without network access, the free-hint layout is never used.
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			enableFreeHint = false;
		}
		
		var pos = btnPrevLevel.transform.localPosition;
		
		if(enableFreeHint)
		{
			// Free-hint layout spaces four buttons 1.9 apart at x = -3.1, -1.2, 0.7 and 2.6 to
			// make room for the like button; the normal layout uses -2, 0 and 2, with the hint at
			// 5.
			pos.x = -3.1f;
			btnPrevLevel.transform.localPosition = pos;
			
			pos.x += 1.9f;
			btnReloadLevel.transform.localPosition = pos;
			
			pos.x += 1.9f;
			btnNextLevel.transform.localPosition = pos;

			pos.x += 1.9f;
			btnHint.transform.localPosition = pos;
		}
		else
		{
			pos.x = -2f;
			btnPrevLevel.transform.localPosition = pos;
			
			pos.x += 2f;
			btnReloadLevel.transform.localPosition = pos;
			
			pos.x += 2f;
			btnNextLevel.transform.localPosition = pos;
			
			pos.x = 5f;
			btnHint.transform.localPosition = pos;
		}
		
		btnFBLike.SetActive(enableFreeHint);
	}

	void GoToMoreSeries()
	{
		// The page index is (level.num + 1) / group - 1, e.g. last level index 59 with a group of
		// 20 gives page 2; its lowercase title is matched against package names.
		string sideTitle = package.levelTables.pages[(level.num + 1)/LevelSceneHandler.group - 1].title;
		string title = sideTitle.ToLower();

		List<Package> packages = PackageHelper.GetPackagesByGroupID("funny_packages");
		// The first "funny_packages" package whose lowercase display name contains the title
		// becomes current; if none matches, nothing happens.
		for(var i = 0;i < packages.Count; i++)
		{
			if(packages[i].display.ToLower().Contains(title) == false)
			{
				continue;
			}

			DataContainer.Data.currentPackage = packages[i];
			Scene.ChangeTo("LevelScene");
			break;
		}
	}
}
