/*
 * Implements ISeries for the bridge puzzle mode by holding fixed lists of package and purchase ids
 * and working out which premium set ids the player owns. The properties return the list fields
 * themselves, so a caller that edits a returned list changes what this object answers later.
 * GetPurchasedPackageNames reads item counts from Wallet and looks up packages through
 * PackageHelper to build its result.
 */
using System.Collections.Generic;
using PriveLio;

// The settings of the bridge series (drawlinebridge). Its own packages and sets carry no prefix;
// the other series' hidden-mode packages and sets carry "classic_" and "branch_".
public class Bridge : ISeries {

    /// <summary>
    /// Has no setter, so this series always reports BRIDGE.
    /// </summary>
    private PUZZLE_MODE _mode = PUZZLE_MODE.BRIDGE;			// puzzle mode
    private List<string> _invalidatePackageNames = new List<string>() { 	// header rows, not playable packages
                                                                "all_packages",
														        "premium_packages1_new",
																"premium_packages2_new",
														        "funny_packages",
																"classic_packages",
																"classic_premium_packages1",
																"classic_premium_packages2",
																"classic_premium_packages3",
																"classic_premium_packages4",
														        "branch_packages",
														        "branch_premium_packages1",
														        "branch_premium_packages2",
														        "branch_premium_packages3"};
    private List<string> _invalidateIAPNames = new List<string>() { 		// retired IAP ids
                                                                "all_packages",
														        "premium_packages1_new",
																"premium_packages2_new",
																"classic_premium_packages1",
																"classic_premium_packages2",
																"classic_premium_packages3",
																"classic_premium_packages4",
														        "branch_premium_packages1",
														        "branch_premium_packages2",
														        "branch_premium_packages3"};
    /// <summary>
    /// Holds the same ids as the retired IAP list, less "all_packages". Owning "all_packages"
    /// yields every one of them.
    /// </summary>
    private List<string> _premiumPackageNames = new List<string>() {		// premium set ids
														        "premium_packages1_new",
																"premium_packages2_new",
																"classic_premium_packages1",
																"classic_premium_packages2",
																"classic_premium_packages3",
																"classic_premium_packages4",
														        "branch_premium_packages1",
														        "branch_premium_packages2",
														        "branch_premium_packages3"};
    // The bridge series sold no single packs before its sets.
    private readonly List<string> _oldIAPPackageNames = new List<string>();

    /// <summary>
    /// GetPurchasedPackageNames maps each of these to a set id by appending "_new", so
    /// "premium_packages1" becomes "premium_packages1_new".
    /// </summary>
    private readonly List<string> _oldIAPPremiumPackageNames = new List<string>() {
															"premium_packages1",
															"premium_packages2"
    };

    public PUZZLE_MODE mode {
        get { return this._mode; }
    }
    public List<string> invalidatePackageNames {
        get { return this._invalidatePackageNames; }
    }
    public List<string> oldPremiumPackageNames {
        get { return this._oldIAPPremiumPackageNames; }
    }
    public List<string> invalidateIAPNames {
        get { return this._invalidateIAPNames; }
    }
    public List<string> premiumPackageNames
    {
        get { return this._premiumPackageNames; }
    }

    /// <summary>
    /// The set ids the player owns: every premium set with all_packages, else the sets bought,
    /// the sets of old packs and the "_new" sets of old premium ids.
    /// </summary>
    public List<string> GetPurchasedPackageNames()
    {
        var results = new List<string>();

        // Owning "all_packages" settles the answer: the result is all nine premium set ids, and no
        // other purchase is checked.
        if (Wallet.GetItemCount("all_packages") > 0) {
            results.AddRange(this._premiumPackageNames);
        } else {
            foreach (var packageName in this._premiumPackageNames) {
                if (Wallet.GetItemCount(packageName) > 0) {
                    results.Add(packageName);
                }
            }
            // The list is empty, so this loop adds nothing.
            foreach(var oldPackageName in this._oldIAPPackageNames) {
                if (Wallet.GetItemCount(oldPackageName) > 0) {
                    var package = PackageHelper.GetPackageByName(oldPackageName);
                    // A null lookup is skipped, and the Contains check keeps each set id once when
                    // several owned packs share a set.
                    if (package != null && !results.Contains(package.packageSetId)) {
                        results.Add(package.packageSetId);
                    }
                }
            }
			foreach (var premiumPackageName in this._oldIAPPremiumPackageNames) {
				if (Wallet.GetItemCount (premiumPackageName) > 0) {
					// The "_new" id is added whether or not PackageHelper knows it. If that
					// package is found, its packageSetId is added as well when it is not already
					// present.
					if (!results.Contains (premiumPackageName + "_new")) {
						results.Add (premiumPackageName + "_new");
					}

					var pp = PackageHelper.GetPackageByName (premiumPackageName + "_new");
					if (pp != null && !results.Contains (pp.packageSetId)) {
						results.Add (pp.packageSetId);
					}
				}
			}
        }

        // The result is an empty list, never null, when the player owns none of these ids.
        return results;
    }
}
