/*
 * Drives the package list screen for one puzzle mode. OnEnterScene records the mode and sets the
 * title overlay. Invalidate then sorts packages into free and purchased lists, unlocks free
 * packages whose predecessor's last level has a score, and fills pooled PackageRow objects. It
 * stacks those rows downward together with a purchased label, a package-store button and an
 * optional originals button, setting the scroll content length from the running height. The star
 * total runs after Invalidate because it reads the lists Invalidate builds. The row pool only
 * grows, and surplus rows are deactivated.
 */
using PriveLio;
using PriveLio.Diagnostics;
using Data;
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// scene: PackageScene's handler
/// </summary>
public class PackageSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    /// <summary>
    /// Static, so the free list built by the last Invalidate outlives this handler.
    /// </summary>
    public static List<Data.Package> freePackages;
    /// <summary>
    /// Pool of instantiated rows; the first entries hold free packages and purchased ones follow
    /// them.
    /// </summary>
    private List<PackageRow> unlockedPackages = new List<PackageRow>();
    /// <summary>
    /// Rows created in Awake so that a typical screen needs no instantiation on entry.
    /// </summary>
    public int prepareUnlockedPackageCount = 7;

    public TextMesh star;
    public tk2dCamera cam;

    public GameObject top;
    public GameObject packageMold;
    public GameObject contentParent;

    public GameObject packageStoreBG;
    public GameObject originalFreeBG;
    public GameObject purchasedLabelBG;

    public tk2dUIItem packageStore;
    public tk2dUIItem originalFree;

    public tk2dSprite starIcon;
    public tk2dSprite packageStoreIcon;

    public tk2dUIScrollableArea scrollableArea;

    /// <summary>
    /// Static, so the mode survives leaving and re-entering the scene; it changes only when a
    /// PUZZLE_MODE is passed in.
    /// </summary>
    private static PUZZLE_MODE mode;
    /// <summary>
    /// Half of the width left beside the star icon, used by SetTitleUI to center the title block.
    /// </summary>
    private float titleBaseWidth = 0.0f;

    private List<Data.Package> purchasedPackages;

    #region MonoBehaviour
    private void Awake()
    {
        if (this.unlockedPackages.Count < this.prepareUnlockedPackageCount)
            this.CreateUnlockedPackge(this.prepareUnlockedPackageCount - this.unlockedPackages.Count);

        // Example: screen width 6.4 and star icon width 0.6 give ((6.4 - 0.6) - 0.104) * 0.5 =
        // 2.848.
        this.titleBaseWidth = ((this.cam.ScreenExtents.width - this.starIcon.renderer.bounds.size.x) - 0.104f) * 0.5f;
    }
    #endregion

    #region IGameScene

    public void DoDataExchange()
    {

    }

    public void OnEnterScene(object param)
    {
        Messenger<bool>.AddListener("REQUEST_BLUR", new Callback<bool>(this.OnRequestBlur));

        // param must be non-null; a value of any other type keeps the previous mode.
        if (param.GetType() == typeof(PUZZLE_MODE))
            mode = (PUZZLE_MODE)param;

        string title = "Packages";
        // Example: mode BRIDGE becomes "Jump\nPackages" and BRANCH becomes "Branch\nPackages";
        // otherwise the title stays "Packages".
        if (PlayerPrefs.GetString("DataSet", "NEW") == "NEW" && DataContainer<Root>.Data.options.record.isOpenHiddenMode)
        {
            title = mode == PUZZLE_MODE.BRIDGE ? "jump" : mode.ToString().ToLower();
            title = char.ToUpper(title[0]) + title.Substring(1) + "\nPackages";
        }
        Scene.ShowOverlay("TopMenuOverlay", title);
        // Must come before GetTotalStars, which reads the lists this fills.
        Invalidate();

        star.text = this.GetTotalStars().ToString();

        SetTitleUI();

        SetPackageStoreIcon();

        // The first-hidden-mode flag is cleared and saved once the player opens a mode other than
        // the current one while hidden mode is open.
        if (DataContainer<Root>.Data.options.record.isOpenHiddenMode && DataContainer<Root>.Data.options.record.isFirstHiddenMode && (mode != PackageHelper.currentMode))
        {
            DataContainer<Root>.Data.options.record.isFirstHiddenMode = false;
            DataContainer<Root>.Data.options.SaveContext();
        }
    }

    public void OnLeaveScene()
    {
        Messenger<bool>.RemoveListener("REQUEST_BLUR", new Callback<bool>(this.OnRequestBlur));
        Scene.CloseOverlay("TopMenuOverlay");
    }

    void OnEscape()
    {
        Sound.Play("sfx3-btn-next");
        Scene.Back();
    }

    void OnRequestBlur(bool enable)
    {
        Scene.SetBlur(Scene.SceneCamera, enable, new Color(0.0f, 0.0f, 0.0f, 0.75f));
    }

    void OnClick_package(PackageRow package)
    {
        Sound.Play("sfx3-btn-next");
        DataContainer<Root>.Data.currentPackage = package.data as Data.Package;
        Scene.ChangeTo("LevelScene");
    }

    void OnClickPackageStore(tk2dUIItem item)
    {
        Sound.Play("sfx3-btn-next");
        // The mode is passed on so the store filters to the same mode.
        Scene.ChangeTo("PackageStoreScene", mode);
    }

    void OnClickOriginalFree(tk2dUIItem item)
    {
        Sound.Play("sfx3-btn-next");
        Scene.ChangeTo("OriginalPackageScene");
    }

    void Invalidate()
    {
        Data.Package[] packages = DataContainer<Root>.Data.packageTables.packages;

        freePackages = new List<Data.Package>();
        this.purchasedPackages = new List<Data.Package>();

        for (int i = 0; i < packages.Length; i++)
        {
            // Headers, the "funny_packages" group and packages of other modes are skipped; free
            // original packages are left out, and non-free packages appear only once purchased.
            if (PackageHelper.IsHeader(packages[i]))
                continue;

            if (PackageHelper.GroupID(packages[i]) == "funny_packages")
                continue;

            if (PackageHelper.PackMode(packages[i]) == mode)
            {
                if (PackageHelper.IsFree(packages[i]))
                {
                    if (!PackageHelper.IsOriginal(packages[i]))
                        freePackages.Add(packages[i]);
                }
                else if (PackageHelper.IsPurchased(packages[i]))
                    purchasedPackages.Add(packages[i]);
            }
        }
        
        int allPackagesCount = freePackages.Count + purchasedPackages.Count;
        #region  unlockPackage arrange
        // package 개수 만큼 unlockPackage 생성
        if (this.unlockedPackages.Count < allPackagesCount)
            this.CreateUnlockedPackge(allPackagesCount - this.unlockedPackages.Count);

        // package 갯수보다 많은 Packages 비활성
        for (int i = 0; i < this.unlockedPackages.Count; i++)
            this.unlockedPackages[i].gameObject.SetActive(i < allPackagesCount);

        for (int i = 0; i < freePackages.Count; ++i)
        {
            // A free package locked by both flags is opened when the last level of the previous
            // free package has a best score above zero; the unlock is saved and the row receives
            // true as its second argument.
            if (i > 0 && freePackages[i].isLocked && freePackages[i].record.locked)
            {
                // Relies on the previous package having at least one level.
                Level[] levels = freePackages[i - 1].levelTables.levels;
                if (levels[levels.Length - 1].record.best > 0)
                {
                    freePackages[i].record.locked = false;
                    freePackages[i].SaveContext();

                    this.unlockedPackages[i].SetData(freePackages[i], true);
                }
                else
                {
                    this.unlockedPackages[i].SetData(freePackages[i]);
                }
            }
            else
            {
                this.unlockedPackages[i].SetData(freePackages[i]);
            }
        }

        for (int i = 0; i < this.purchasedPackages.Count; ++i)
        {
            this.unlockedPackages[i + freePackages.Count].SetData(this.purchasedPackages[i]);
        }
        #endregion

        #region Rearrange
        // Running offset down the content: each row is placed at the current offset and then adds
        // its Height.
        float reaminLength = 0.0f;

        // 위치 재조정
        for (int i = 0; i < freePackages.Count; i++)
        {
            if (!this.unlockedPackages[i].gameObject.activeSelf)
                continue;

            this.unlockedPackages[i].transform.localPosition = Vector3.down * reaminLength;

            reaminLength += this.unlockedPackages[i].Height;
        }

        if (this.purchasedPackages.Count > 0)
        {
            // The label sits between the free and purchased rows and is hidden when there are no
            // purchased packages.
            this.purchasedLabelBG.transform.parent.gameObject.SetActive(true);
            this.purchasedLabelBG.transform.parent.localPosition = Vector3.down * reaminLength;
            reaminLength += this.purchasedLabelBG.renderer.bounds.size.y;
        }
        else
            this.purchasedLabelBG.transform.parent.gameObject.SetActive(false);

        for (int i = 0; i < this.purchasedPackages.Count; i++)
        {
            PackageRow package = this.unlockedPackages[i + freePackages.Count];
            if (!package.gameObject.activeSelf)
                continue;

            package.transform.localPosition = Vector3.down * reaminLength;

            reaminLength += package.Height;
        }

        // BRIDGE packages are identified by the "jump" prefix.
        string modeName = (PackageSceneHandler.mode == PUZZLE_MODE.BRIDGE) ? "jump" : PackageSceneHandler.mode.ToString().ToLower();
        List<string> availableModes = new List<string>() { "jump", "classic", "branch" };
        availableModes.Remove(modeName);
        // availableModes lists the prefixes to exclude: the other two modes, plus "premium" when
        // viewing a mode other than the current one. E.g. viewing BRANCH while current is CLASSIC
        // excludes jump, classic and premium, so only unpurchased "branch_" ids are counted.
        if (PackageSceneHandler.mode != PackageHelper.currentMode)
            availableModes.Add("premium");

        // Counts what the package store would list; this filter matches PackageStoreSceneHandler,
        // so the button appears only when that store has entries.
        int count = 0;
        foreach (string packageName in PackageHelper.PremiumPackageNames)
        {
            if (PackageHelper.PurchasedPackageNames.Contains(packageName))
                continue;

            if (availableModes.Contains(packageName.Split(new char[] { '_' })[0]))
                continue;

            ++count;
        }

        if (count > 0)
        {
            this.packageStore.gameObject.SetActive(true);
            this.packageStoreBG.transform.parent.localPosition = Vector3.down * reaminLength;
            reaminLength += this.packageStoreBG.renderer.bounds.size.y;
        }
        else
            this.packageStore.gameObject.SetActive(false);

        // The originals button exists only for classic mode on the "OLD" data set, and only then
        // is its height added to the content length.
        if (PackageHelper.currentMode == PUZZLE_MODE.CLASSIC && PlayerPrefs.GetString("DataSet", "NEW") == "OLD")
        {
            this.originalFree.gameObject.SetActive(true);
            this.originalFreeBG.transform.parent.localPosition = Vector3.down * reaminLength;
            this.scrollableArea.ContentLength = reaminLength + this.originalFreeBG.renderer.bounds.size.y;
        }
        else
        {
            this.originalFree.gameObject.SetActive(false);
            this.scrollableArea.ContentLength = reaminLength;
        }
        #endregion

        this.UpdateVisibleLength();
    }

    private void SetTitleUI()
    {
        var topPos = this.top.transform.localPosition;
        // Example: titleBaseWidth 2.848 with a star text width of 0.4 puts the top block at x =
        // 2.648, shifting it left as the digit count grows.
        topPos.x = this.titleBaseWidth - (this.star.renderer.bounds.size.x * 0.5f);

        this.top.transform.localPosition = topPos;
    }

    private void CreateUnlockedPackge(int count)
    {
        for (int i = 0; i < count; i++)
        {
            // Instances are parented under the content object and kept for reuse.
            PackageRow package = (UnityEngine.Object.Instantiate(this.packageMold) as GameObject).GetComponent<PackageRow>();
            package.transform.parent = this.contentParent.transform;

            this.unlockedPackages.Add(package);
        }
    }

    private void UpdateVisibleLength()
    {
        tk2dCamera main_cam = Camera.main.GetComponent<tk2dCamera>();
        var visibleLength = main_cam.GetOverrideExtents().y;
        // 단말 해상도에 따른 TitleBar 높이 오차 보정.
        visibleLength += this.scrollableArea.transform.localPosition.y - BannerHeight.InWorld;

        this.scrollableArea.VisibleAreaLength = visibleLength;
    }

    private void SetPackageStoreIcon()
    {
        // Modes without a case keep the classic icon.
        var iconName = "icon_prepacks";
        switch (PackageSceneHandler.mode)
        {
            case PUZZLE_MODE.CLASSIC: iconName = "icon_prepacks"; break;
            case PUZZLE_MODE.BRANCH: iconName = "icon_prepacks_branch"; break;
            case PUZZLE_MODE.BRIDGE: iconName = "icon_prepacks_bridge"; break;
        }

        this.packageStoreIcon.SetSprite(iconName);
    }
    #endregion

    #region Util

    int GetTotalStars()
    {
        int total = 0;

        Data.Level currLevel;

        for (int i = 0, n = freePackages.Count; i < n; i++)
        {
            for (int j = 0, m = freePackages[i].levelTables.levels.Length; j < m; j++)
            {
                currLevel = freePackages[i].levelTables.levels[j];
                //이전렙이 잠겨있으면 합산 중단.
                if (currLevel.record.locked && currLevel.num > 0)
                    break;

                // Only levels with a best score contribute, each adding CountStar of that score.
                if (currLevel.record.best > 0)
                    total += currLevel.CountStar(currLevel.record.best);
            }
        }

        for (int i = 0, n = purchasedPackages.Count; i < n; i++)
        {
            for (int j = 0, m = purchasedPackages[i].levelTables.levels.Length; j < m; j++)
            {
                currLevel = purchasedPackages[i].levelTables.levels[j];
                //이전렙이 잠겨있으면 합산 중단.
                if (currLevel.record.locked && currLevel.num > 0)
                    break;

                if (currLevel.record.best > 0)
                    total += currLevel.CountStar(currLevel.record.best);
            }
        }

        return total;
    }
    #endregion


}
