/*
 * Static registry of package metadata for the active series. Init picks the ISeries from the app
 * id and walks the data packages in order, building a PackageInfo for each one. The group id and
 * name come from the last header package before it, along with the purchase flags, the hidden-mode
 * flag and the puzzle mode. It then caches the purchased names and subscribes to wallet changes,
 * so that the cache is recomputed on each item change. The Package extension methods read this
 * table, so Init must run first; ChangeBinary clears the flag to force a rebuild.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PriveLio;
using Data;

public static class PackageHelper
{
    private static ISeries              currentSeries   ;
    private static bool                 initialized     ;
    /// <summary>
    /// Keyed by the Package instances from the data table. The GetPackageInfo indexer throws
    /// KeyNotFoundException for any package that is not in it.
    /// </summary>
    private static Dictionary<Package, PackageInfo> packageInfos = new Dictionary<Package, PackageInfo>();
    private static List<string>       purchasedPackageNames;

    public  static PUZZLE_MODE currentMode              { get { return currentSeries.mode; } }
    public  static List<string> invalidatePackageNames  { get { return currentSeries.invalidatePackageNames; } }
    public  static List<string> oldPremiumPackageNames  { get { return currentSeries.oldPremiumPackageNames; } }
    public  static List<string> invalidateIAPNames      { get { return currentSeries.invalidateIAPNames; } }


	public static void ChangeBinary(string appId){
		
		// Re-Initialize
		initialized = false;
		Init(appId);
	}

	public static List<string> PurchasedPackageNames
	{
		get
		{
			// Before Init this returns null with a warning, so callers must handle null.
			if( !initialized )
			{
                Debug.LogWarning("PackageHelper not initialized.");
                return null;
			}
			return purchasedPackageNames;
		}
	}

	public static List<string> PremiumPackageNames
	{
	    get { return currentSeries.premiumPackageNames; }
	}
	
	public static void Init( string appId )
	{
		if( initialized )
			return;

        Debug.Log("appId : " + appId);
        // An app id that matches none of the three leaves currentSeries as it was.
        if (appId == "drawlineclassic")
            currentSeries = new Classic();
        else if (appId == "drawlinebranch")
            currentSeries = new Branch();
        else if (appId == "drawlinebridge")
            currentSeries = new Bridge();

        Data.Package[] packages = DataContainer<Data.Root>.Data.packageTables.packages;
        packageInfos.Clear();
        // These four values carry across loop iterations. Each non-header package inherits the
        // values set by the nearest header before it; packages before the first header get empty
        // strings and the current mode.
        string groupID = string.Empty;
        string groupName = string.Empty;
        PUZZLE_MODE currentPuzzleMode = currentMode;
        bool isHiddenMode = false;

        // BRIDGE packages use the "jump" prefix. For example, CLASSIC gives "classic", which
        // leaves {"jump", "branch"}; headers with those prefixes mark hidden-mode groups from
        // other series.
        string currentCategory  = currentMode == PUZZLE_MODE.BRIDGE ? "jump" : currentMode.ToString().ToLower();
        List<string> categories = new List<string>{"classic", "jump", "branch"};
        categories.Remove(currentCategory);

        foreach (var package in packages)
        {
            bool isInvalidate       = currentSeries.invalidatePackageNames.Contains(package.name);
            if (!isInvalidate)
                isInvalidate        = currentSeries.oldPremiumPackageNames.Contains(package.name);

            // Set when the package has no iapNew, or when that id is not in the current premium
            // list.
            bool isInvalidateIAP    = string.IsNullOrEmpty(package.iapNew) || !currentSeries.premiumPackageNames.Contains(package.iapNew);

            if (isInvalidate)
            {
                groupID     = package.name;
                // A legacy premium header such as premium_packages1 gets the group id
                // premium_packages1_new, which matches the name Classic reports as purchased.
                if (currentSeries.oldPremiumPackageNames.Contains(package.name))
                    groupID += "_new";
                groupName   = package.display.Replace("Unlock ", string.Empty);

                // The text before the first underscore decides the mode. Traced:
                // jump_premium_packages1 in classic finds "jump", so the group is hidden with
                // BRIDGE. premium_packages1_new finds "premium", gets -1, and stays visible in the
                // current mode.
                int categoryIndex = categories.IndexOf(groupID.Split('_')[0]);
                if (categoryIndex != -1)
                {
                    isHiddenMode        = true;
                    currentPuzzleMode   = ConvertToPuzzleMode(categories[categoryIndex]);
                }
                else
                {
                    isHiddenMode        = false;
                    currentPuzzleMode   = currentMode;
                }
            }
            // The table is cleared above, so a rebuild through ChangeBinary does not hit Add's
            // duplicate-key exception.
            packageInfos.Add(package, new PackageInfo(package, groupID, groupName, isInvalidate, isInvalidateIAP, isHiddenMode, currentPuzzleMode));
        }
        // Must follow the loop, because the series resolves legacy ids through GetPackageByName
        // over this table.
        purchasedPackageNames = GetPurchasedPackageNames();
        // Removing first keeps a single subscription when Init runs again.
        Wallet.itemChangedCallback -= OnItemChanged;
        Wallet.itemChangedCallback += OnItemChanged;

        initialized = true;
	}

    private static PUZZLE_MODE ConvertToPuzzleMode(string mode)
    {
        // An unrecognised category falls back to the current mode.
        PUZZLE_MODE returnValue = currentMode;
        switch (mode)
        {
            case "classic":
                returnValue = PUZZLE_MODE.CLASSIC;
                break;
            case "jump":
                returnValue = PUZZLE_MODE.BRIDGE;
                break;
            case "branch":
                returnValue = PUZZLE_MODE.BRANCH;
                break;
        }
        return returnValue;
    }

    public static void Invalidate()
    {
        // Called from OnItemChanged after each wallet change.
        purchasedPackageNames = GetPurchasedPackageNames();
    }

    public static List<Package> GetPackagesByID(string id)
    {
        List<Package> packages = new List<Package>();

        foreach (Package package in packageInfos.Keys)
        {
            // Maps legacy premium names to their _new group id before the header check, so headers
            // are skipped under either name; the remaining packages must match iapNew exactly.
            string packageGroupID = oldPremiumPackageNames.Contains(package.name) ? package.name + "_new" : package.name;

            if (invalidatePackageNames.Contains(packageGroupID))
                continue;

            if (package.iapNew == id)
            {
                packages.Add(package);
            }
        }

        return packages;
    }

	private static void OnItemChanged( InventoryItem item, int count  )
	{
		// 구입과 관련된 푸에즐 팩을 재 설정한다.
        Invalidate();
	}

	private static PackageInfo GetPackageInfo(Package package)
	{
		return packageInfos[package];
	}
	
    #region PurchasedPackage
    private static List<string> GetPurchasedPackageNames()
    {
        return currentSeries.GetPurchasedPackageNames();
    }
    #endregion

    public static Package GetPackageByName(string packageName)
    {
        // Linear search returning the first match, or null when there is none; Classic relies on
        // that null.
        foreach (var info in packageInfos)
            if (info.Key.name == packageName)
                return info.Key;

        return null;
    }

    public static List<Package> GetPackagesByGroupID(string groupID) 
    {
        List<Package> packages = new List<Package>();

        foreach (Package key in packageInfos.Keys)
        {
            // Checks the raw package name, without the _new mapping that GetPackagesByID applies.
            if (invalidatePackageNames.Contains(key.name))
                continue;

            if (key.GroupID() == groupID)
            {
                packages.Add(key);
            }
        }

        return packages;
    }

    /// <summary>
    /// Each accessor goes through GetPackageInfo, so all of them need Init and a package taken from
    /// the data table.
    /// </summary>
    public static string GroupID            (this Package package) { return GetPackageInfo(package).GroupID; }
    public static string GroupName          (this Package package) { return GetPackageInfo(package).GroupName; }
    public static string Title              (this Package package) { return GetPackageInfo(package).Title; }
    public static string Description        (this Package package) { return GetPackageInfo(package).Description; }
    public static int    LevelCount         (this Package package) { return GetPackageInfo(package).LevelCount; }
    public static int    ClearCount         (this Package package) { return GetPackageInfo(package).ClearCount; }
    public static float  ClearPercent       (this Package package) { return GetPackageInfo(package).ClearPercent; }
    public static int    PerfectCount       (this Package package) { return GetPackageInfo(package).PerfectCount; }
    public static float  PerfectClearPercent(this Package package) { return GetPackageInfo(package).PerfectClearPercent; }
    public static bool   IsFree             (this Package package) { return GetPackageInfo(package).IsFree; }
    public static bool   IsPurchased        (this Package package) { return GetPackageInfo(package).IsPurchased; }
    public static bool   IsOriginal         (this Package package) { return GetPackageInfo(package).IsOriginal; }
    public static bool   IsHeader           (this Package package) { return GetPackageInfo(package).IsHeader; }
    public static bool   IsHiddenMode       (this Package package) { return GetPackageInfo(package).IsHiddenMode; }
    public static bool   IsPerfect          (this Package package) { return GetPackageInfo(package).IsPerfect; }
    public static PUZZLE_MODE PackMode    (this Package package) { return GetPackageInfo(package).PackMode; }
}
