/*
 * Lists the premium package sets the player has not bought for one puzzle mode. Invalidate groups
 * unpurchased premium ids into a dictionary, grows the StorePackage pool to fit and activates one
 * row per id. It fills each row, then stacks the active rows downward and sets the scroll lengths.
 * Invalidate can run again, as StorePackage requests after its popup closes: the pool only grows
 * and surplus rows are deactivated.
 */
using PriveLio;
using PriveLio.Diagnostics;
using UnityEngine;

public class PackageStoreSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    public GameObject contentParent;
    public GameObject storePackageMold;
    public tk2dUIScrollableArea scrollableArea;

    public int prepareStorePackageCount = 5;

    /// <summary>
    /// Instance field, unlike the package list's static mode; it is set on each entry.
    /// </summary>
    private PUZZLE_MODE mode;
    private System.Collections.Generic.List<StorePackage> storePackages = new System.Collections.Generic.List<StorePackage>();


    #region MonoBehaviour
    private void Awake()
    {
        if (this.storePackages.Count < this.prepareStorePackageCount)
            this.CreateStorePackge(this.prepareStorePackageCount - this.storePackages.Count);
    }
    #endregion

    #region IGameScene

    public void DoDataExchange()
    {

    }

    public void OnEnterScene(object param)
    {
        Messenger<bool>.AddListener("REQUEST_BLUR", new Callback<bool>(this.OnRequestBlur));

        Scene.ShowOverlay("TopMenuOverlay", "Package Store");

        // param must be non-null; the mode is set before Invalidate filters on it.
        if (param.GetType() == typeof(PUZZLE_MODE))
            mode = (PUZZLE_MODE)param;
        else
            Debugger.Assert(true, "PackageStore : mode is null");

        this.Invalidate();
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
    #endregion

    #region 
    private void CreateStorePackge(int count)
    {
        for (int i = 0; i < count; i++)
        {
            StorePackage package = (Instantiate(storePackageMold) as GameObject).GetComponent<StorePackage>();
            package.name += i;
            package.transform.parent = this.contentParent.transform;

            this.storePackages.Add(package);
        }
    }

    private void Rearrange()
    {
        float reaminLength = 0.0f;

        for (int i = 0; i < this.storePackages.Count; i++)
        {
            if (!this.storePackages[i].gameObject.activeSelf)
                continue;

            this.storePackages[i].transform.localPosition = Vector3.down * reaminLength;
            reaminLength += this.storePackages[i].Height;
        }

        this.UpdateContentLength();
    }

    private void UpdateContentLength()
    {
        float reaminLength = 0.0f;

        foreach (var storePackage in this.storePackages)
        {
            if (!storePackage.gameObject.activeSelf)
                continue;

            reaminLength += storePackage.Height;
        }

        // Content length is recomputed from the active heights and matches the final offset
        // reached by Rearrange.
        this.scrollableArea.ContentLength = reaminLength;


        tk2dCamera main_cam = Camera.main.GetComponent<tk2dCamera>();
        var visibleLength = main_cam.GetOverrideExtents().y;
        // 단말 해상도에 따른 TitleBar 높이 오차 보정.
        visibleLength += this.scrollableArea.transform.localPosition.y - BannerHeight.InWorld;

        this.scrollableArea.VisibleAreaLength = visibleLength;
    }

    void Invalidate()
    {
        System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Data.Package>> packages = 
            new System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Data.Package>>();

        this.AddNotPurchasedPackages(ref packages);

        if (this.storePackages.Count < packages.Keys.Count)
            this.CreateStorePackge(packages.Keys.Count - this.storePackages.Count);

        for (int i = 0; i < this.storePackages.Count; i++)
            this.storePackages[i].gameObject.SetActive(i < packages.Keys.Count);

        int index = 0;
        foreach (string packageID in packages.Keys)
        {
            // The set's title comes from its first package, so every id must map to a non-empty
            // list; "original_premium" falls back to "Original Premium" and is passed as not
            // buyable.
            string packageName = packages[packageID][0].packageSetName;
            if (packageName == null && packageID == "original_premium")
                packageName = "Original Premium";

            this.storePackages[index++].Reset(packageName, packages[packageID].ToArray(), (packageID != "original_premium"));
        }

        this.Rearrange();
    }

    void AddNotPurchasedPackages(ref System.Collections.Generic.Dictionary<string, System.Collections.Generic.List<Data.Package>> dict)
    {
        // Same exclusion rule as the package list's store-button count: the other two modes'
        // prefixes, plus "premium" when this mode differs from the current one. E.g. viewing
        // CLASSIC while current is CLASSIC keeps "classic_" and "premium_" ids and drops "jump_"
        // and "branch_" ones.
        string mode = (this.mode == PUZZLE_MODE.BRIDGE) ? "jump" : this.mode.ToString().ToLower();

        System.Collections.Generic.List<string> availableModes = new System.Collections.Generic.List<string>() { "jump", "classic", "branch" };
        availableModes.Remove(mode);
        if (this.mode != PackageHelper.currentMode)
            availableModes.Add("premium");

        foreach (string packageID in PackageHelper.PremiumPackageNames)
        {
            if (PackageHelper.PurchasedPackageNames.Contains(packageID))
                continue;

            if (availableModes.Contains(packageID.Split(new char[] { '_' })[0]))
                continue;

            // Add throws if PremiumPackageNames holds the same id twice.
            dict.Add(packageID, PackageHelper.GetPackagesByID(packageID));
        }
    }
    #endregion
}
