/*
 * Supplies the package and purchase name lists for the classic series, and works out from wallet
 * item counts which package groups the player owns. PackageHelper reads these lists through the
 * ISeries properties while it builds its table of package info, and then calls
 * GetPurchasedPackageNames. That method maps legacy purchase ids onto current group names through
 * PackageHelper.GetPackageByName, which only finds packages after PackageHelper has filled its
 * table. Which premium list applies depends on the DataSet player preference that LoadingHandler
 * stores at startup.
 */
using System.Collections.Generic;
using PriveLio;
using Data;

public class Classic : ISeries
{
    private PUZZLE_MODE _mode;
    public  PUZZLE_MODE mode { get { return _mode; } }
    public  List<string> invalidatePackageNames { get { return _invalidatePackageNames; } }
    /// <summary>
    /// Exposes the legacy premium purchase ids, the names without the _new suffix. PackageHelper
    /// appends "_new" to any package named here to get its group id.
    /// </summary>
    public  List<string> oldPremiumPackageNames { get { return _oldIAPPremiumPackageNames; } }
    public  List<string> invalidateIAPNames     { get { return _invalidateIAPNames; } }

    /// <summary>
    /// Package names that PackageHelper treats as group headers. A package named here gets
    /// isInvalidate set and starts a new group, whose id and display name the following packages
    /// inherit.
    /// </summary>
    private List<string> _invalidatePackageNames = new List<string>()
    {
        "original_free",
        "all_packages",
		"original_premium",
        "premium_packages1_new",
        "premium_packages2_new",
        "premium_packages3_new",
        "premium_packages4_new",
        "funny_packages",
        "branch_packages",
        "branch_premium_packages1",
        "branch_premium_packages2",
        "branch_premium_packages3",
        "jump_packages",
        "jump_premium_packages1",
        "jump_premium_packages2",
    };

    /// <summary>
    /// Exposed as invalidateIAPNames for callers of ISeries; nothing in this class reads it.
    /// </summary>
    private List<string> _invalidateIAPNames = new List<string>()
    {
        "adfree",
        "all_packages",
        "premium_packages1_new",
        "premium_packages2_new",
        "premium_packages3_new",
        "premium_packages4_new",
        "branch_premium_packages1",
        "branch_premium_packages2",
        "branch_premium_packages3",
        "jump_premium_packages1",
        "jump_premium_packages2",
    };

    /// <summary>
    /// Differs from the new list only by "original_premium". On the OLD data set the original pack
    /// therefore counts as premium and comes with all_packages.
    /// </summary>
    private List<string> _premiumPackageNamesOld = new List<string>()
    {
        "premium_packages1_new",
        "premium_packages2_new",
        "premium_packages3_new",
        "premium_packages4_new",
        "original_premium",
        "branch_premium_packages1",
        "branch_premium_packages2",
        "branch_premium_packages3",
        "jump_premium_packages1",
        "jump_premium_packages2",
    };

    private List<string> _premiumPackageNamesNew = new List<string>()
    {
        "premium_packages1_new",
        "premium_packages2_new",
        "premium_packages3_new",
        "premium_packages4_new",
        "branch_premium_packages1",
        "branch_premium_packages2",
        "branch_premium_packages3",
        "jump_premium_packages1",
        "jump_premium_packages2",
    };

    /// <summary>
    /// Legacy per-board-size pack ids. Owning any one of them grants "original_premium" plus the
    /// package set that PackageHelper maps that id to.
    /// </summary>
    private readonly List<string> _oldIAPPackageNames = new List<string>()
    {
        "7x7mode1_pack",
        "7x7mode2_pack",
        "7x7_mode3_pack",
        "8x8_mode3_pack",
        "9x9_mode3_pack",
        "10x10mode1_pack",
        "10x10mode2_pack",
        "10x10mode3_pack",
        "11x11mode1_pack",
        "11x11mode2_pack",
        "11x11mode3_pack",
        "12x12mode1_pack",
        "12x12mode2_pack",
        "12x12mode3_pack",
        "13x13mode1_pack",
        "13x13mode2_pack",
        "14x14mode1_pack",
        "tabletmode3_pack",
        "tabletmode4_pack",
    };

    /// <summary>
    /// Each id maps to its "_new" counterpart in GetPurchasedPackageNames; for example,
    /// "premium_packages2" becomes "premium_packages2_new".
    /// </summary>
    private readonly List<string> _oldIAPPremiumPackageNames = new List<string>()
    {
        "premium_packages1",
        "premium_packages2",
        "premium_packages3",
        "premium_packages4",
    };

    public List<string> premiumPackageNames
    {
        // A missing DataSet key reads as "NEW", so only a stored value other than "NEW" selects
        // the old list.
        get { return  UnityEngine.PlayerPrefs.GetString("DataSet", "NEW") == "NEW" ? _premiumPackageNamesNew : _premiumPackageNamesOld; }
    }

    public List<string> GetPurchasedPackageNames()
    {
        List<string> purchasedPackageNames = new List<string>();
        // An all_packages owner gets every premium name of the current data set, and the legacy
        // ids are not examined in this branch.
        if (Wallet.GetItemCount("all_packages") > 0)
            purchasedPackageNames.AddRange(premiumPackageNames);
        else
        {
            foreach (string key in premiumPackageNames)
                if (Wallet.GetItemCount(key) > 0)
                    purchasedPackageNames.Add(key);

            foreach (string key in _oldIAPPackageNames)
            {
                if (Wallet.GetItemCount(key) > 0)
                {
                    // The Contains checks keep each name once. Owning both 7x7mode1_pack and
                    // 10x10mode1_pack still adds "original_premium" a single time.
                    if (!purchasedPackageNames.Contains("original_premium"))
                        purchasedPackageNames.Add("original_premium");

                    // Null when no package has this name in PackageHelper's table; then only
                    // "original_premium" is granted for the pack.
                    Package package = PackageHelper.GetPackageByName(key);
                    if (null != package && !purchasedPackageNames.Contains(package.packageSetId))
                        purchasedPackageNames.Add(package.packageSetId);
                }
            }

            foreach (var key in _oldIAPPremiumPackageNames)
            {
                if (Wallet.GetItemCount(key) > 0)
                {
                    if (!purchasedPackageNames.Contains(key + "_new"))
                        purchasedPackageNames.Add(key + "_new");


                    Package package = PackageHelper.GetPackageByName(key + "_new");
                    if (null != package && !purchasedPackageNames.Contains(package.packageSetId))
                        purchasedPackageNames.Add(package.packageSetId);
                }
            }
        }
        return purchasedPackageNames;
    }
}
