/*
 * Runs the title menu scene, where the player picks a play mode from a swipeable row of pages.
 * OnEnterScene builds the pages from playAllModes and gives them modes, with SetScrollPage before
 * SetMode because SetMode writes into the playModes array that SetScrollPage sizes. It then picks
 * a starting page from the "DataSet" preference and the saved record, and tweens the title and
 * menus in. The page callbacks keep the mode label and each page's active state in step with the
 * scroll position. Button handlers tween the menus out and change scene or show a popup.
 * OnLeaveScene drops the listeners that OnEnterScene added.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using PriveLio;
using static PriveLio.Context;
using PriveLio.Diagnostics;

using PriveLio.Store;

public class IntroSceneHandler : MonoBehaviour, IScrollPage, IHandlerBase, IGameScene
{
	#region implemented abstract members of IScrollPage
	/// <summary>
	/// Does nothing until the first OnEnterScene has run. playModes shares its indices with
	/// scrollPage.customPages, so pageIndex picks the matching PlayMode. The swipe sound is muted
	/// while OnEnterScene moves to the starting page.
	/// </summary>
	public void OnChangedPage (tk2dUIScrollPage _scrollPage, GameObject page, int pageIndex)
	{
		if(initialized == false)
		{
			return;
		}
		
		PlayMode pageModeController = playModes[pageIndex];
		if(isChangedPageSoundOn == true)
		{
			Sound.Play("sfx7-swape");
		}
		
		mode.text = pageModeController.title;
		mode.Commit();
	}

	/// <summary>
	/// Only the PlayMode on the page now shown is active; every other page's PlayMode is switched
	/// off.
	/// </summary>
	public void OnUpdatePage (tk2dUIScrollPage _scrollPage, GameObject page, int pageIndex)
	{
		if(initialized == false)
		{
			return;
		}

		if(_scrollPage.PageIndex == pageIndex)
		{
			PlayMode playMode = page.GetComponent<PlayMode>();
			playMode.SetActive(true);
		}
		else
		{
			PlayMode playMode = page.GetComponent<PlayMode>();
			playMode.SetActive(false);
		}
	}
	#endregion


	#region public variables

	public GameObject title;		
	public GameObject menuMain;
	public GameObject[] effectStar;
	public GameObject menuPlay;
	
	public GameObject menuMainOld;
	public GameObject menuMainNew;
	
	public GameObject achievementNewIcon;

	public TextMesh copyright;
	public tk2dTextMesh mode;
	
	public tk2dSprite subTitle;
	
	public PlayMode[] playAllModes;
	public tk2dUIScrollPage scrollPage;

	#endregion

	#region private variables
	
	/// <summary>
	/// Holds the same objects as scrollPage.customPages at the same indices, so a page index picks
	/// its PlayMode.
	/// </summary>
	private PlayMode[] playModes;

	//최초 위치를 저장.
	private Vector3 titleStartPos;
	/// <summary>
	/// The resting position of whichever main menu is active, read one frame after each enter.
	/// Every menu tween starts or ends here.
	/// </summary>
	private Vector3 menuMainStartPos;
	private Vector3 menuMainNotRichStartPos;
	private Vector3 menuMainRichStartPos;
	private Vector3 menuPlayStartPos;
	
	/// <summary>
	/// Set by the first OnEnterScene. Until then the page callbacks return early, and SetTitle runs
	/// only on that first entry.
	/// </summary>
	private bool initialized = false;
	
	/// <summary>
	/// Off while OnEnterScene picks the starting page, so that jump makes no sound.
	/// </summary>
	private bool isChangedPageSoundOn = false;
	#endregion
	
	public void DoDataExchange ()
	{
	}

	// Use this for initialization
	void Awake ()
	{		
		// 초기 위치를 갖고 있는다.
		titleStartPos = title.transform.localPosition;
		// The resting positions that AnimateChangeScene offsets from and returns to.
		menuPlayStartPos = menuPlay.transform.localPosition;
		
		menuMainRichStartPos = menuMain.transform.localPosition;
		
		copyright.text = "© 2013 PriveLio";
	}
	
	public void OnEnterScene (object param)
	{      				
		// Removed again in OnLeaveScene, so each entry adds exactly one listener.
		Messenger<bool>.AddListener("REQUEST_BLUR", OnRequestBlur);

		Scene.ClearHistory();

		// ShowUpdatePopup runs only after the gift popup closes, or at once if there is no gift or
		// the schedules fail to load.
		GetGift(ShowUpdatePopup);

		SetScrollPage ();
		SetMode ();

		if(initialized == false)
		{
			initialized = true;
			SetTitle ();
		}		
		else
		{
			// The menu that left was tweened down: it goes back to where it rests before the
			// menus are switched and its resting position is read again.
			HOTween.Complete (menuMain.transform);
			menuMain.transform.localPosition = this.menuMainStartPos;
		}

		isChangedPageSoundOn = false;

		// The "OLD" set has three pages with the current mode in the middle (see SetMode), so it
		// starts on page 1. The "NEW" set starts on page 1 for a newly opened hidden mode. It also
		// starts on page 1 when the last mode played differs from the current one, and otherwise
		// on page 0.
		if(PlayerPrefs.GetString("DataSet", "NEW") == "OLD")
		{
			scrollPage.ChangePage(1, false, 0.5f);

			menuMainOld.SetActive(true);
			menuMainNew.SetActive(false);
			// menuMain is repointed at the visible menu, so position reads and tweens act on it.
			menuMain = menuMainOld;
		}
		else
		{	
			if(DataContainer<Data.Root>.Data.options.record.isOpenHiddenMode && DataContainer<Data.Root>.Data.options.record.isFirstHiddenMode)
			{
				scrollPage.ChangePage(1, false, 0.5f);
			}
			else if(DataContainer<Data.Root>.Data.options.record.lastMode == string.Empty || DataContainer<Data.Root>.Data.options.record.lastMode == PackageHelper.currentMode.ToString())
			{
				scrollPage.ChangePage(0, false, 0.5f);
			}
			else
			{
				scrollPage.ChangePage(1, false, 0.5f);
			}

			menuMainOld.SetActive(false);
			menuMainNew.SetActive(true);
			menuMain = menuMainNew;			
		}

		isChangedPageSoundOn = true;
		
		// Unsubscribed in OnLeaveScene.
		PriveLio.Context.Facebook.onCompleteFacebookInit += OnCompleteFacebookInit;
		
		title.transform.localPosition = this.titleStartPos;
		this.menuPlay.transform.localPosition = this.menuPlayStartPos;
		
		// The new-achievement icon shows only under the "NEW" data set, with hidden mode open and
		// the first-achievement flag set.
		if(PlayerPrefs.GetString("DataSet", "NEW") == "NEW" && DataContainer<Data.Root>.Data.options.record.isOpenHiddenMode && DataContainer<Data.Root>.Data.options.record.isFirstNewAchievement)
		{
			achievementNewIcon.SetActive(true);
		}		
		else
		{
			achievementNewIcon.SetActive(false);
		}
		
		StartCoroutine(CoAnimateChangeScene(true));
	}

	/// <summary>
	/// Waits one frame before reading the active menu's position as its resting place, then tweens
	/// everything in.
	/// </summary>
	private IEnumerator CoAnimateChangeScene(bool isEnter)
	{
		yield return null;
		
		this.menuMainStartPos = menuMain.transform.localPosition;
		this.AnimateChangeScene(isEnter);
	}
	
	public void OnLeaveScene ()
	{
		Messenger<bool>.RemoveListener("REQUEST_BLUR", OnRequestBlur);

		PriveLio.Context.Facebook.onCompleteFacebookInit -= OnCompleteFacebookInit;
	} 

	void OnEscape ()
	{
		Scene.ShowPopup("ExitPopup");
	}

	/// <summary>
	/// Restarts the AutoSync component on this object once the Facebook setup reports completion.
	/// </summary>
	void OnCompleteFacebookInit ()
	{
		GetComponent<AutoSync> ().Restart ();
	}

	void OnRequestBlur (bool enable)
	{
		Scene.SetBlur (Scene.SceneCamera, enable, new Color (0, 0, 0, 0.75f));
	}

	/// <summary>
	/// Searches customPages linearly and falls back to 0 when the item is not among them.
	/// </summary>
	int GetPageIndex (GameObject item)
	{
		for (int i = 0; i < scrollPage.customPages.Length; i++) {
			if (scrollPage.customPages [i] == item)
				return i;
		}

		Debugger.Assert (true, "GetPageIndex : item is not found");
		return 0;
	}

	void OnClick_Logo(tk2dUIItem item)
	{
	}

	/// <summary>
	/// A tap on a page that is not in view only scrolls to it; a tap on the page in view starts
	/// that mode. Classic, bridge and branch save the mode as lastMode and open PackageScene. The
	/// other modes look for the first "funny_packages" package whose name contains the lowercased
	/// mode name. For example, BRIDGE matches a package whose name contains "bridge".
	/// </summary>
	void OnClick_turns (tk2dUIItem item)
	{
		int pageIndex = GetPageIndex (item.gameObject);
		if (this.scrollPage.PageIndex != pageIndex)
		{
			this.scrollPage.ChangePage (pageIndex, true, 0.25f);
			return;
		}
		
		Sound.Play ("sfx3-btn-next");
		
		DataContainer<Data.Root>.Data.options.record.isTurnMode = true;
		DataContainer<Data.Root>.Data.options.SaveContext();
		
		PlayMode pageModeController = item.GetComponent<PlayMode>();
		
		AnimateChangeScene (false);

		if(pageModeController.mode == PLAY_MODE.CLASSIC
		   || pageModeController.mode == PLAY_MODE.BRIDGE
		   || pageModeController.mode == PLAY_MODE.BRANCH)
		{
			DataContainer<Data.Root>.Data.options.record.lastMode = pageModeController.puzzleMode.ToString();
			DataContainer<Data.Root>.Data.options.SaveContext();

			Scene.ChangeTo("PackageScene", pageModeController.puzzleMode);
		}
		else
		{
			string modeName = string.Empty;
			modeName = pageModeController.puzzleMode.ToString().ToLower();

			List<Data.Package> packages = PackageHelper.GetPackagesByGroupID("funny_packages");
			for(int i = 0; i < packages.Count; i++)
			{
				if(packages[i].name.Contains(modeName))
				{
					DataContainer<Data.Root>.Data.currentPackage = packages[i];
					Scene.ChangeTo("LevelScene");
					return;
				}
			}

			Debugger.Assert(true, "Does not belong to funny packages");
		}
	}
	
	/// <summary>
	/// This page only scrolls into view; tapping it when it is already in view does nothing.
	/// </summary>
	void OnClick_Update(tk2dUIItem item)
	{
		int pageIndex = GetPageIndex(item.gameObject);
		if(this.scrollPage.PageIndex != pageIndex)
		{
			this.scrollPage.ChangePage(pageIndex, true, 0.25f);
		}
	}
	
	/// <summary>
	/// Works with the same two taps as OnClick_turns, but clears isTurnMode and opens
	/// TimeAttackScene.
	/// </summary>
	void OnClick_timeAttack (tk2dUIItem item)
	{
		int pageIndex = GetPageIndex(item.gameObject);
		if(this.scrollPage.PageIndex != pageIndex)
		{
			this.scrollPage.ChangePage(pageIndex, true, 0.25f);
			return;
		}
		
		Sound.Play ("sfx3-btn-next");
		
		DataContainer<Data.Root>.Data.options.record.isTurnMode = false;
		DataContainer<Data.Root>.Data.options.SaveContext();

		AnimateChangeScene (false);
		Scene.ChangeTo ("TimeAttackScene");
	}

	/// <summary>
	/// Finishes any running tweens first, so each object starts from a settled position. The title
	/// is offset 5 units up and both menus 10 down. On enter they jump to the offset and spring
	/// back to rest; on leave they move from rest to the offset. For example, a title resting at y
	/// = 2 enters from y = 7 and settles at 2 after 0.7 s.
	/// </summary>
	void AnimateChangeScene (bool isEnter)
	{
		HOTween.Complete (title.transform);
		HOTween.Complete (menuMain.transform);
		HOTween.Complete (menuPlay.transform);
		
		Vector3 titlePosTemp = titleStartPos;
		Vector3 menuMainPosTemp = menuMainStartPos;
		Vector3 menuPlayPosTemp = menuPlayStartPos;
		
		titlePosTemp.y += 5.0f;
		menuMainPosTemp.y -= 10.0f;
		menuPlayPosTemp.y -= 10.0f;
		
		title.transform.localPosition = isEnter ? titlePosTemp : titleStartPos;
		HOTween.To (title.transform, 
			0.7f,
			new TweenParms ()
			.Prop ("localPosition", isEnter ? titleStartPos : titlePosTemp)
			.Ease (EaseType.EaseOutElastic, 0.1f, 0.5f));
		
		menuMain.transform.localPosition = isEnter ? menuMainPosTemp: menuMainStartPos;
		HOTween.To (menuMain.transform, 
			0.7f,
			new TweenParms ()
			.Prop ("localPosition", isEnter ? menuMainStartPos : menuMainPosTemp)
			.Ease (EaseType.EaseOutElastic, 0.1f, 0.5f));
		
		menuPlay.transform.localPosition = isEnter ? menuPlayPosTemp : menuPlayStartPos;
		HOTween.To (menuPlay.transform, 
			0.7f,
			new TweenParms ()
			.Prop ("localPosition", isEnter? menuPlayStartPos : menuPlayPosTemp)
			.Ease (EaseType.EaseOutElastic, 0.1f, 0.5f));
		
	}

	/// <summary>
	/// Shows the pressed menu button's tooltip while it is held; OnUpMenu hides it.
	/// </summary>
	void OnDownMenu(tk2dUIItem item)
	{
		item.GetComponent<MenuTooltip>().OnDown();
	}
	
	void OnUpMenu(tk2dUIItem item)
	{
		item.GetComponent<MenuTooltip>().OnUp();
	}
	
	/// <summary>
	/// Tweens the menus out and runs the fade. The settings popup opens when the fade finishes, and
	/// the menus tween back in when the popup closes.
	/// </summary>
	void OnClickSetting ()
	{
		Sound.Play ("sfx3-btn-next");
		
		AnimateChangeScene (false);

		StartCoroutine(FadeSceneAnimation.CoSceneFadeAnimation
		(delegate ()
		{
			Scene.ShowPopup ("SettingPopup", null, delegate (object close)
			{
				AnimateChangeScene (true);	
			});
		}
		));
	}

	void OnClickAchievement ()
	{
		Sound.Play ("sfx3-btn-next");

		AnimateChangeScene (false);
		
		Scene.ChangeTo ("ObjectiveScene");
	}
	
	void OnClickRate ()
	{
		Sound.Play ("sfx3-btn-next");
		Scene.ShowPopup("ReviewPopup");
	}
	
	void OnClickSendFeedback()
	{
		Sound.Play ("sfx3-btn-next");
		NativeInterface.SendFeedback("contact@puzzle-studio.example");
	}
	
	void OnClickLeaderBoard ()
	{
		ShowLeaderBoardUI ();
	}	
	
	/// <summary>
	/// Already signed in: syncs achievements, then shows the leaderboard. Otherwise it locks the
	/// screen with "Loading" until authentication answers, and unlocks before checking the result.
	/// If authentication fails, nothing is shown.
	/// </summary>
	private void ShowLeaderBoardUI ()
	{
		if (Social.localUser.authenticated) {
            
            AchievementReporter.SyncSocial(true, delegate() {
                SocialPlatformBase.ShowLeaderboardUI();
            });
		} else 
		{	            
	        Scene.Lock("Loading");
            SocialPlatformBase.Authenticate(delegate(bool success){
                
                Scene.Unlock();
                
                if(success) 
                {                 
                    AchievementReporter.SyncSocial(true, delegate() {
                        SocialPlatformBase.ShowLeaderboardUI();
						SocialPlatformBase.Authenticate(null);
                    });
                    
                }
                else 
                {
                }
            }); 
		}
	}

	/// <summary>
	/// Each branch calls action: after the gift popup closes, when there is no current gift, or
	/// when the schedules fail to load.
	/// </summary>
	private void GetGift(Action action = null)
	{
		PromotionPlanner.LoadSchedules((success) => 
	    {
	        if(success)
	        {
	            var gift = PromotionPlanner.CurrentGift;
	            if(gift != null) Scene.ShowPopup("GiftPopup", gift, (close)=>
                {
                    if(action!=null)
                        action();
                });
                else if(action != null) action();
	        }
	        else if(action != null) action();
	    });
	}

	/// <summary>
	/// A one-time popup; the flag is cleared and saved before the popup is shown.
	/// </summary>
	private void ShowUpdatePopup()
	{
		if(DataContainer<Data.Root>.Data.options.record.isFirstUpdate)
		{
			DataContainer<Data.Root>.Data.options.record.isFirstUpdate = false;
			DataContainer<Data.Root>.Data.options.SaveContext();
			Scene.ShowPopup("UpdatePopup");
		}
	}
	/// <summary>
	/// Modes other than these three leave the subtitle sprite as it is.
	/// </summary>
	private void SetTitle()
	{
		switch(PackageHelper.currentMode)
		{
		case PUZZLE_MODE.CLASSIC:
			subTitle.SetSprite("subtitle_classic2");
			break;
		case PUZZLE_MODE.BRIDGE:
			subTitle.SetSprite("subtitle_bridge");
			break;
		case PUZZLE_MODE.BRANCH:
			subTitle.SetSprite("subtitle_branch");
			break;
		}
	}
	/// <summary>
	/// "NEW" shows one page, or two when hidden mode is open, and hides the remaining PlayMode
	/// objects. Hover stays on only when there is a single page. For example, with three PlayModes
	/// and hidden mode open, pages 0 and 1 are used and the third is hidden. The "OLD" set shows
	/// every PlayMode, with hover off.
	/// </summary>
	private void SetScrollPage()
	{
		if(PlayerPrefs.GetString("DataSet", "NEW") == "NEW")
		{		
			int pageCount = 1;
			if(DataContainer<Data.Root>.Data.options.record.isOpenHiddenMode == true)
			{
				pageCount = 2;
			}
			
			scrollPage.customPages = new GameObject[pageCount];
			playModes = new PlayMode[pageCount];
			
			for(int i = 0, iMax = playAllModes.Length; i < iMax; ++i)
			{
				if(i >= pageCount)
				{
					playAllModes[i].gameObject.SetActive(false);
					continue;
				}
	
				scrollPage.customPages[i] = playAllModes[i].gameObject;
				playModes[i] = playAllModes[i];
				playAllModes[i].gameObject.SetActive(true);

				if(pageCount != 1)
				{
					playAllModes[i].gameObject.GetComponent<tk2dUIItem>().isHoverEnabled = false;
				}
			}
			
			if(pageCount == 1)
			{
				playAllModes[0].gameObject.GetComponent<tk2dUIItem>().isHoverEnabled = true;
			}
	
			scrollPage.PageCount = pageCount;
		}
		else
		{
			scrollPage.customPages = new GameObject[playAllModes.Length];
			playModes = new PlayMode[playAllModes.Length];
			
			for(int i = 0, iMax = playAllModes.Length; i < iMax; ++i)
			{			
				scrollPage.customPages[i] = playAllModes[i].gameObject;
				playModes[i] = playAllModes[i];
				playAllModes[i].gameObject.SetActive(true);

				playAllModes[i].gameObject.GetComponent<tk2dUIItem>().isHoverEnabled = false;
			}
			
			scrollPage.PageCount = playAllModes.Length;
		}
	}
	
	private void SetMode()
	{
		// After the current mode is removed, this list holds the other two modes in the order
		// CLASSIC, BRANCH, BRIDGE. For example, current BRANCH leaves [CLASSIC, BRIDGE].
		List<PUZZLE_MODE> puzzleModeList = new List<PUZZLE_MODE>{PUZZLE_MODE.CLASSIC, PUZZLE_MODE.BRANCH, PUZZLE_MODE.BRIDGE};
		puzzleModeList.Remove(PackageHelper.currentMode);
		
		// "OLD" needs at least three pages: the current mode goes in the middle and the funny
		// forms of the other two go on each side. "NEW" puts the current mode on page 0 and the
		// other modes in list order after it, so with the current mode CLASSIC, page 1 gets
		// BRANCH.
		if(PlayerPrefs.GetString("DataSet", "NEW") == "OLD")
		{
			playModes[1].mode = ConvertToPlayMode(PackageHelper.currentMode, false);
			playModes[0].mode = ConvertToPlayMode(puzzleModeList[0], true);
			playModes[2].mode = ConvertToPlayMode(puzzleModeList[1], true);
		}
		else	
		{
			playModes[0].mode = ConvertToPlayMode(PackageHelper.currentMode, false);
			
			for(int i = 1, iMax = scrollPage.customPages.Length; i < iMax; ++i)
			{
				playModes[i].mode = ConvertToPlayMode(puzzleModeList[i-1], false);
			}
		}
		
		foreach(PlayMode item in playModes)
		{
			item.Reset();
		}
		
		// Shows the title of the page currently in view; this must follow the Reset calls above.
		mode.text = playModes[scrollPage.PageIndex].title;
		mode.Commit();
	}
	
	/// <summary>
	/// Chooses the funny or the plain form of each of the three puzzle modes; any other mode gives
	/// TIMEATTACK.
	/// </summary>
	private PLAY_MODE ConvertToPlayMode(PUZZLE_MODE puzzleMode, bool isFunnyPack)
	{
		PLAY_MODE modeType = PLAY_MODE.TIMEATTACK;
		
		switch(puzzleMode)
		{
		case PUZZLE_MODE.CLASSIC:
			
			if(isFunnyPack)
			{
				modeType = PLAY_MODE.FUNNY_CLASSIC;
			}
			else
			{
				modeType = PLAY_MODE.CLASSIC;
			}
			
			break;
		case PUZZLE_MODE.BRIDGE:
			
			if(isFunnyPack)
			{
				modeType = PLAY_MODE.FUNNY_BRIDGE;
			}
			else
			{
				modeType = PLAY_MODE.BRIDGE;
			}
			
			break;
			
		case PUZZLE_MODE.BRANCH:
			
			if(isFunnyPack)
			{
				modeType = PLAY_MODE.FUNNY_BRANCH;
			}
			else
			{
				modeType = PLAY_MODE.BRANCH;
			}
			break;
		}
		
		return modeType;
	}
}
