/*
 * Drives the level-select screen for the package stored as current in the shared data root. On
 * entry it unlocks the first level, or every level when the package does not lock them one by one,
 * renumbers the levels and sizes the paging scroller to pages of 30 slots. It then reopens the
 * page saved in the package record. The scroller calls back into OnUpdateLevel to bind each slot
 * and into OnChangedPage to retitle, save the page and re-centre the title bar. A star tally sits
 * beside the title, packages in the "funny_packages" group get a cross-promotion panel after the
 * last page, and choosing a level stores it as current before switching to the puzzle scene.
 */
using System.Collections.Generic;
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using UnityEngine;

public class LevelSceneHandler : MonoBehaviour, IScrollPage, IScrollLevel, IHandlerBase, IGameScene
{
	/// <summary>
	/// A page is a grid of width × height = 30 level slots; group is that page size, used to work
	/// out the page count.
	/// </summary>
	public const int width = 5;
	public const int height = 6;
	public const int group = width * height;
	public TextMesh copyright;
	public GameObject top;
	public tk2dCamera cam;
	public TextMesh star;
	public tk2dTextMesh title;
	public tk2dSprite starIcon;

    public tk2dUIScrollPage scrollPage;
    public tk2dUIScrollableArea scroll;
	public GameObject crossPromotion;
	public CrossPromotion[] apps;


	public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
	{
		// The page index reads levelTables.pages directly, so the page table needs at least
		// pageCount entries.
		title.text = currentPackage.levelTables.pages[pageIndex].title;
		title.Commit();

		// Saving the page here is what lets OnEnterScene reopen the same page next time.
		currentPackage.record.page = pageIndex;
		currentPackage.SaveContext();

		// The new title has a different width, so the title bar is centred again.
		SetTitleUI();
	}

	public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
	{
	}

	public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
	{
		// Slots at or past the level count are turned off. When the last page is only partly
		// filled, its trailing slots are hidden this way.
		if(levelIndex < currentPackage.levelTables.levels.Length)
		{
			enable = true;
			LevelHandler lh = level.GetComponent<LevelHandler>();
			lh.SetData(gameObject, currentPackage.levelTables.levels[levelIndex]);		
		}
		else
		{
			enable = false;
		}
	}
	
	public void DoDataExchange()
	{
	}

	int pageCount;
	float titleBaseWidth;
	/// <summary>
	/// Set by SetCrossPromotion, so the promotion apps are only configured on the first entry while
	/// this component lives.
	/// </summary>
	bool initialized = false;
	Data.Package currentPackage;

	public void OnEnterScene(object param)
	{
		Messenger<bool>.AddListener("REQUEST_BLUR", OnRequestBlur);

		if(currentPackage != DataContainer<Data.Root>.Data.currentPackage)
			currentPackage = DataContainer<Data.Root>.Data.currentPackage;

		#region DEBUG
		if (currentPackage.levelTables.levels == null)
			Debug.Log("level is null");
		
		if (currentPackage.levelTables.levels[0].record == null)
			Debug.Log("level record is null");
		#endregion

		// The first level is always playable; it is saved only when its lock actually changes.
		if(currentPackage.levelTables.levels[0].record.locked)
		{
			currentPackage.levelTables.levels[0].record.locked = false;
			currentPackage.levelTables.levels[0].SaveContext();
		}

		// When the package does not lock levels one by one, every level record is unlocked and
		// saved on each entry.
		if (currentPackage.isAllLevelLocked == false)
		{
			for (int i = 0; i < currentPackage.levelTables.levels.Length; i++)
			{
				currentPackage.levelTables.levels[i].record.locked = false;
				currentPackage.levelTables.levels[i].SaveContext();
			}
		}

		// 레벨 넘버 재정립
		for (int i = 0; i < currentPackage.levelTables.levels.Length; i++)
		{			
			// Sets num to the array position; SetStarCount relies on num > 0 to tell later levels
			// from the first.
			Level level = currentPackage.levelTables.levels[i];
			level.num = i;
		}

		// This is a ceiling division. For example, 45 levels gives 45 / 30 = 1, and the remainder
		// of 15 adds a page for 2 pages, while 60 levels gives exactly 2.
		pageCount = currentPackage.levelTables.levels.Length / group;

		if(currentPackage.levelTables.levels.Length % group > 0)
			pageCount++;

		scrollPage.PageCount = pageCount;
		// Reopens the page recorded by OnChangedPage.
		scrollPage.ChangePage(currentPackage.record.page, false, 0.5f);
		Scene.ShowOverlay("TopMenuOverlay", currentPackage.display);

		copyright.text = "© 2013 " + "PriveLio";
		title.text = currentPackage.levelTables.pages[scrollPage.PageIndex].title;
		title.Commit();

		if (PackageHelper.GroupID(currentPackage) == "funny_packages")
		{
			// Each page is one visible-area length wide, so this x places the panel at the last
			// page.
			crossPromotion.transform.localPosition = Vector3.right * scroll.VisibleAreaLength * (pageCount - 1);
			crossPromotion.SetActive(true);
			if (initialized == false)
			{
				SetCrossPromotion();				
			}
		}
		else
		{
			crossPromotion.SetActive(false);
		}

		SetStarCount();
		SetTitleUI();
	}

	void SetStarCount()
	{
		int currentCount = 0;
		// The maximum is count × MAX_STAR_COUNT; count was set from the level array length in
		// Package.Load.
		int totalCount = currentPackage.count * Data.Const.MAX_STAR_COUNT;
		foreach (Level level in currentPackage.levelTables.levels)
		{
			// Counting stops at the first locked level after the first one, so later levels add
			// nothing even if they have a best. Levels whose best is 0 also add nothing.
			if(level.record.locked && level.num > 0)
				break;

			if (level.record.best > 0)
				currentCount += level.CountStar(level.record.best);
		}

		string colorS = "#fbad25ff";
		star.text = string.Format("<color={0}>{1}</color>/{2}", colorS, currentCount, totalCount);
	}

	void Awake()
	{
		// Computed once. It is half of the screen width left after the star icon and a fixed 0.521
		// margin, and SetTitleUI offsets from it.
		titleBaseWidth = (cam.ScreenExtents.width - starIcon.renderer.bounds.size.x - 0.521f) * 0.5f;
	}

	void SetTitleUI()
	{
		var pos = top.transform.localPosition;
		// Shifts the bar left by half the star text's width and right by half the title's width,
		// so it recentres whenever either text changes.
		pos.x = titleBaseWidth - star.renderer.bounds.size.x * 0.5f + title.renderer.bounds.size.x * 0.5f;
		top.transform.localPosition = pos;
	}

	void SetCrossPromotion()
	{
		// The current mode is removed so the remaining two modes fill both promotion slots. If the
		// current mode is not in the list, the slots get CLASSIC and BRANCH.
		List<PUZZLE_MODE> modes = new List<PUZZLE_MODE>(){ PUZZLE_MODE.CLASSIC, PUZZLE_MODE.BRANCH, PUZZLE_MODE.BRIDGE };
		modes.Remove(PackageHelper.currentMode);
		
		apps[0].mode = modes[0];
		apps[0].Reset();

		apps[1].mode = modes[1];
		apps[1].Reset();
		initialized = true;
	}

    public void OnLeaveScene()
    {
		// Removes the listener added in OnEnterScene so repeated visits do not register it twice.
		Messenger<bool>.RemoveListener("REQUEST_BLUR", OnRequestBlur);
        Scene.CloseOverlay("TopMenuOverlay");
    }

    void OnEscape()
    {
        Sound.Play("sfx3-btn-next", 1f, 1f, false);
        Scene.Back(null);
    }

	void OnRequestBlur(bool enable)
	{ 
		Scene.SetBlur(Scene.SceneCamera, enable, new Color(0f, 0f, 0f, 0.75f));
	}

    void OnClickLevel(Data.Level levelData)
    {
        Sound.Play("sfx3-btn-next", 1f, 1f, false);
        // Stores the chosen level in the shared data root before the scene changes.
        DataContainer<Data.Root>.Data.currentLevel = levelData;
        Scene.ChangeTo("PuzzlePlayScene", null);
    }

    void OnClick_Cheat(tk2dUIItem item)
    {
    }
}
