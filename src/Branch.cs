using System.Collections.Generic;
using PriveLio;

// 컨텐츠 브랜치별 설정값을 관리한다.
public class Branch : ISeries {

    /// <summary>
    /// The mode is fixed; this branch always reports PUZZLE_MODE.BRANCH.
    /// </summary>
    private PUZZLE_MODE _mode = PUZZLE_MODE.BRANCH;			// 퍼즐 모드
    private List<string> _invalidatePackageNames = new List<string>() { 	// UI/UX 개편에 따라 삭제되는 패키지
                                                                "all_packages", 
														        "premium_packages1_new", 
																"premium_packages2_new", 
																"premium_packages3_new",
														        "funny_packages", 
														        "jump_packages",
														        "jump_premium_packages1",
														        "jump_premium_packages2",
																"classic_packages",
																"classic_premium_packages1",
																"classic_premium_packages2",
																"classic_premium_packages3",
																"classic_premium_packages4"};
    /// <summary>
    /// The IAP list leaves out funny_packages, jump_packages and classic_packages, which are
    /// retired only as packages.
    /// </summary>
    private List<string> _invalidateIAPNames = new List<string>() { 		// UI/UX 개편에 따라 삭제되는 IAP
                                                                "all_packages", 
														        "premium_packages1_new", 
																"premium_packages2_new", 
																"premium_packages3_new",
														        "jump_premium_packages1",
														        "jump_premium_packages2",
																"classic_premium_packages1",
																"classic_premium_packages2",
																"classic_premium_packages3",
																"classic_premium_packages4"};
    /// <summary>
    /// Each "_new" id here is matched in GetPurchasedPackageNames by adding "_new" to an old
    /// premium id.
    /// </summary>
    private List<string> _premiumPackageNames = new List<string>() {		// 프리미엄 패키지 set id
														        "premium_packages1_new", 
																"premium_packages2_new", 
																"premium_packages3_new",
														        "jump_premium_packages1",
														        "jump_premium_packages2",
																"classic_premium_packages1",
																"classic_premium_packages2",
																"classic_premium_packages3",
																"classic_premium_packages4"};
    /// <summary>
    /// Each old pack is resolved through PackageHelper to its current set id.
    /// </summary>
    private readonly List<string> _oldIAPPackageNames = new List<string>() {
															"lime_pack",
															"jamong_pack",
															"lemon_pack",
															"lychee_pack",
															"grape_pack",
															"watermelon_pack",
															"goldenkiwi_pack",
															"cherry_pack",
															"plum_pack",
															"honeydew_pack",
															"cauliflower_pack",
															"greenbean_pack",
															"banana_pack",
															"sweetpotato_pack",
															"papaya_pack",
															"broccoli_pack",
															"potato_pack",
															"eggplant_pack",
															"cornflower_pack",
															"blueplumbago_pack",
															"mint_pack"};						// 이전 버전에서 사용했던 iap 패키지

    private readonly List<string> _oldIAPPremiumPackageNames = new List<string>() { 
															"premium_packages1", 
															"premium_packages2", 
															"premium_packages3"
    };
    /// <summary>
    /// 퍼즐 모드
    /// </summary>
    public PUZZLE_MODE mode {
        get { return this._mode; }
    }
    /// <summary>
    /// 무효화되는 패키지 이름들
    /// </summary>
    public List<string> invalidatePackageNames {
        get { return this._invalidatePackageNames; }
    }
    /// <summary>
    /// 이전 버전의 프리미엄 패키지 set id들
    /// </summary>
    public List<string> oldPremiumPackageNames {
        get { return this._oldIAPPremiumPackageNames; }
    }
    /// <summary>
    /// 무효화되는 IAP 이름들
    /// </summary>
    public List<string> invalidateIAPNames {
        get { return this._invalidateIAPNames; }
    }
    /// <summary>
    /// 프리미엄 패키지 set id들
    /// </summary>
    public List<string> premiumPackageNames
    {
        get { return this._premiumPackageNames; }
    }

    /// <summary>
    /// 유저가 구매한 패키지 이름들을 반환한다.
    /// </summary>
    public List<string> GetPurchasedPackageNames()
    {
        var results = new List<string>();

        // Owning all_packages grants every premium set id, so none of the per-item checks below
        // run.
        if (Wallet.GetItemCount("all_packages") > 0) {				// all_packages 구매했으면
            results.AddRange(this._premiumPackageNames);				// 반영 프리미엄 패키지 추가
        } else {
            foreach (var packageName in this._premiumPackageNames) {	// 기존 프리미엄 패키지 순회하면서
                if (Wallet.GetItemCount(packageName) > 0) {				// 구매한 패키지가 있나?
                    // No Contains check is needed here because the premium list has no duplicates
                    // and results is still empty before this loop.
                    results.Add(packageName);							// 반영 프리미엄 패키지 추가
                }
            }
            foreach(var oldPackageName in this._oldIAPPackageNames) {	// 이전 일반 패키지 순회하기
                if (Wallet.GetItemCount(oldPackageName) > 0) {			// 구매한 패키지가 있나?
                    // Old packs with no package info are skipped. The Contains check keeps a set
                    // id once when several old packs share a set.
                    var package = PackageHelper.GetPackageByName(oldPackageName);	// 이전 패키지 정보 가져온 다음
                    if (package != null && !results.Contains(package.packageSetId)) { 	// 이전 패키지의 set id가 results에 포함되어 있지 않다면
                        results.Add(package.packageSetId); 								// 추가한다.
                    }                            
                }
            }
			// 이전 버전 프리미엄 셋팩은 반영버전으로 바뀌면서 셋의 개념이 사라짐.
			// 이전 버전 셋팩과 결합된 경우만 값을 넣어준다.
			foreach (var premiumPackageName in this._oldIAPPremiumPackageNames) {
				// An old premium id maps to its "_new" name, e.g. "premium_packages1" becomes
				// "premium_packages1_new". The check avoids a second entry when the new one was
				// also bought.
				if (Wallet.GetItemCount (premiumPackageName) > 0) {
					if (!results.Contains (premiumPackageName + "_new")) {
						results.Add (premiumPackageName + "_new");
					}

					// The new package's set id is added too, once only.
					var pp = PackageHelper.GetPackageByName (premiumPackageName + "_new");
					if (pp != null && !results.Contains (pp.packageSetId)) {
						results.Add (pp.packageSetId);
					}
				}
			}
        }

        return results;
    }
}
