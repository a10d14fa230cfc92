// Packages, series and the wallet, through PackageHelper, the series classes and PriveLio.Wallet
// over the shipped tables and item catalogue.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using PriveLio;
using UnityEngine;
using Xunit;

/// <summary>
/// In the Game collection, since it shares the wallet, PlayerPrefs and data statics.
/// </summary>
[Collection("Game")]
public class PackageTests : IDisposable
{
    readonly string dataPath = Path.Combine(Path.GetTempPath(), "drawline-packages-" + Guid.NewGuid().ToString("N"));

    public PackageTests()
    {
        // The current wallet is cleared before the new data path is set, and again in Dispose, so
        // no test reuses the last test's wallet.
        Wallet.current = null;
        Application.persistentDataPath = dataPath;
        PlayerPrefs.Reload();
        DataContainer<Root>.SetPostfix("NEW");
        Platform.Init();
    }

    public void Dispose()
    {
        Wallet.current = null;
        if (Directory.Exists(dataPath)) Directory.Delete(dataPath, true);
    }

    /// <summary>
    /// A row of the loaded package table by name, or null if the table has no such row.
    /// </summary>
    static Data.Package Row(string name) => PackageHelper.GetPackageByName(name);

    static List<string> Names(IEnumerable<Data.Package> packages) => packages.Select(p => p.name).ToList();

    /// <summary>The series of appId, on its own package table.</summary>
    static void Series(string appId)
    {
        // The appId is set first, then the NEW data set, and then ChangeBinary loads that series'
        // table.
        Context.BMPlatform.appID = appId;
        DataContainer<Root>.SetPostfix("NEW");
        PackageHelper.ChangeBinary(appId);
    }

    [Theory]
    [InlineData("drawlineclassic")]
    [InlineData("drawlinebranch")]
    [InlineData("drawlinebridge")]
    public void Series_PurchasedNames_FollowWalletItems(string appId)
    {
        Series(appId);
        // A fresh wallet holds no packages.
        Assert.Empty(PackageHelper.PurchasedPackageNames);

        // An old premium id gives its "_new" set, once, and that package's set id.
        Wallet.Gain("premium_packages1", 1);
        Assert.Single(PackageHelper.PurchasedPackageNames, "premium_packages1_new");
        Assert.Contains(Row("premium_packages1_new").packageSetId, PackageHelper.PurchasedPackageNames);

        Wallet.Gain("all_packages", 1);
        // all_packages yields every premium name, in the same order.
        Assert.Equal(PackageHelper.PremiumPackageNames, PackageHelper.PurchasedPackageNames);
    }

    [Fact]
    public void Classic_OldPacks_GiveOriginalPremiumOnce()
    {
        PackageHelper.ChangeBinary("drawlineclassic");
        Wallet.Gain("7x7mode1_pack", 1);
        Wallet.Gain("10x10mode2_pack", 1);
        // Two different old classic packs both yield original_premium, and it is listed once.
        Assert.Single(PackageHelper.PurchasedPackageNames, "original_premium");
    }

    [Fact]
    public void Init_GroupsTheShippedTable()
    {
        PackageHelper.ChangeBinary("drawlineclassic");
        Assert.Equal(PUZZLE_MODE.CLASSIC, PackageHelper.currentMode);

        Data.Package header = Row("premium_packages1_new");
        // Header rows name a group; bonus_1 belongs to the premium_packages1_new group and is
        // paid.
        Assert.True(header.IsHeader());
        Assert.Equal("Premium Set 1", header.GroupName());
        Data.Package bonus = Row("bonus_1");
        Assert.False(bonus.IsHeader());
        Assert.Equal("premium_packages1_new", bonus.GroupID());
        Assert.False(bonus.IsFree());

        Data.Package free = Row("free_1");
        Assert.Equal(string.Empty, free.GroupID());
        // free_1 has no group, is free and is classic.
        Assert.True(free.IsFree());
        Assert.False(free.IsHiddenMode());
        Assert.Equal(PUZZLE_MODE.CLASSIC, free.PackMode());
        Assert.False(free.IsOriginal());

        Data.Package branch = Row("branch_1");
        Assert.Equal("branch_packages", branch.GroupID());
        // branch_1 is hidden mode, BRANCH and free; jump_premium_1 is BRIDGE and paid.
        Assert.True(branch.IsHiddenMode());
        Assert.Equal(PUZZLE_MODE.BRANCH, branch.PackMode());
        Assert.True(branch.IsFree());
        Data.Package jumpPremium = Row("jump_premium_1");
        Assert.Equal(PUZZLE_MODE.BRIDGE, jumpPremium.PackMode());
        Assert.False(jumpPremium.IsFree());

        // Header rows are left out of both lookups.
        Assert.Equal(new[] { "premium_2" }, Names(PackageHelper.GetPackagesByID("premium_packages2_new")));
        Assert.Equal(new[] { "funny_branch", "funny_bridge" }, Names(PackageHelper.GetPackagesByGroupID("funny_packages")));
        // classic_old_1 is absent from the NEW table; Init_OldDataSet_MarksOriginalPackages finds
        // it in OLD.
        Assert.Null(Row("classic_old_1"));
    }

    [Theory]
    [InlineData("drawlineclassic", PUZZLE_MODE.CLASSIC)]
    [InlineData("drawlinebranch", PUZZLE_MODE.BRANCH)]
    [InlineData("drawlinebridge", PUZZLE_MODE.BRIDGE)]
    public void EachSeriesTable_HeadersAreItsGroupsAndPaidSetsItsPremiumIds(string appId, PUZZLE_MODE mode)
    {
        Series(appId);
        Assert.Equal(mode, PackageHelper.currentMode);
        Data.Package[] packages = DataContainer.Data.packageTables.packages;
        // The header rows are exactly invalidatePackageNames, order aside.
        Assert.Equal(PackageHelper.invalidatePackageNames.OrderBy(n => n), Names(packages.Where(p => p.IsHeader())).OrderBy(n => n));
        foreach (Data.Package package in packages.Where(p => !p.IsHeader()))
        {
            // A row is free exactly when it has no iapNew, and hidden mode exactly when its group
            // id starts with classic, branch or jump.
            Assert.Equal(string.IsNullOrEmpty(package.iapNew), package.IsFree());
            Assert.Equal(package.GroupID().StartsWith("classic") || package.GroupID().StartsWith("branch") || package.GroupID().StartsWith("jump"), package.IsHiddenMode());
        }
        // Each premium name has at least one package under its id.
        Assert.All(PackageHelper.PremiumPackageNames, id => Assert.NotEmpty(PackageHelper.GetPackagesByID(id)));

        // Its own free packages hold its own mechanic.
        Func<Level, bool> mechanic = mode == PUZZLE_MODE.BRANCH ? level => level.flows.SelectMany(f => new[] { f[0], f[f.Length - 1] }).GroupBy(c => c).Any(g => g.Count() > 1)
            : mode == PUZZLE_MODE.BRIDGE ? level => level.bridge != null || level.block != null || level.bend != null || level.cross != null
            : level => level.bridge == null && level.block == null && level.bend == null && level.cross == null;
        // Checked on every level of the ungrouped packages.
        Assert.All(packages.Where(p => p.GroupID() == string.Empty).SelectMany(p => p.levelTables.levels), level => Assert.True(mechanic(level)));
    }

    [Fact]
    public void Init_OldDataSet_MarksOriginalPackages()
    {
        DataContainer<Root>.SetPostfix("OLD");
        PackageHelper.ChangeBinary("drawlineclassic");
        Data.Package original = Row("classic_old_1");
        // In the OLD set, classic_old_1 is original and grouped as original_free, while free_1 is
        // not original.
        Assert.True(original.IsOriginal());
        Assert.Equal("original_free", original.GroupID());
        Assert.False(Row("free_1").IsOriginal());
    }

    [Fact]
    public void PackageInfo_PercentsAndPurchase()
    {
        PackageHelper.ChangeBinary("drawlineclassic");
        Data.Package package = Row("premium_2");
        package.record.scoreCurrent = 2;
        package.record.countPerfect = 1;
        // 2 cleared and 1 perfect give 2/3 and 1/3, so both are divided by 3 for this package; the
        // 4 is the number of decimal places compared.
        Assert.Equal(2f / 3f, package.ClearPercent(), 4);
        Assert.Equal(1f / 3f, package.PerfectClearPercent(), 4);

        Assert.False(package.IsPurchased());
        Wallet.Gain("premium_packages2_new", 1);
        // Gaining a set id buys its member and its header row, but not another set's package.
        Assert.True(package.IsPurchased());
        Assert.True(Row("premium_packages2_new").IsPurchased());
        Assert.False(Row("premium_3").IsPurchased());

        // A paid purchase through the store brings the set too.
        StoreService.PayNextPurchase();
        bool paid = false;
        StoreService.ProcessBuyItem(Context.UncleBill.GetShopItemByID("premium_packages3_new"), ok => paid = ok);
        // The callback gets true.
        Assert.True(paid);
        Assert.True(Row("premium_3").IsPurchased());
        Assert.True(PriveLio.Store.UncleBill.IsRich);
    }

    [Fact]
    public void Wallet_GainUseAndRefund()
    {
        // A fresh wallet starts with 3 Hint, and hint_5 adds 5, making 8.
        Assert.Equal(3, Wallet.GetItemCount("Hint"));
        ShopItem hints = Context.UncleBill.GetShopItemByID("hint_5");
        Wallet.Gain(hints);
        Assert.Equal(8, Wallet.GetItemCount("Hint"));

        // Use clamps at 0 and fails when nothing is left.
        Assert.True(Wallet.Use("Hint", 10));
        Assert.Equal(0, Wallet.GetItemCount("Hint"));
        Assert.False(Wallet.Use("Hint"));

        // A refund takes back what was gained, never below 0.
        Wallet.Gain("Hint", 2);
        // The count goes 0 + 2 = 2, and the refund of hint_5 takes 5, stopping at 0.
        Wallet.Refund(hints);
        Assert.Equal(0, Wallet.GetItemCount("Hint"));

        // An infinite reward is untouched by use; its refund restores the catalogue count.
        var unlimited = new ShopItem { id = "unlimited", rewards = { new ShopItem.Package { itemId = "Solution", count = -1 } } };
        Wallet.Gain(unlimited);
        Assert.True(Wallet.Use("Solution", 5));
        Assert.True(Wallet.Get("Solution").IsInfinite);
        Wallet.Refund(unlimited);
        Assert.Equal(1, Wallet.GetItemCount("Solution"));
        Assert.False(PriveLio.Store.UncleBill.IsRich);
    }

    [Fact]
    public void Wallet_SavedAndReadBack()
    {
        Wallet.Gain("Hint", 4);
        Wallet.Gain("adfree", 1);
        Wallet.GainGameMoney(25);
        Assert.True(Wallet.Save());

        PlayerPrefs.Reload();
        var again = new WalletInstance(Context.UncleBill);
        again.Load();
        // 3 + 4 = 7 Hint, one adfree and 25 money are read back from PlayerPrefs by a new wallet
        // after a reload.
        Assert.Equal(7, again.GetItemCount("Hint"));
        Assert.Equal(1, again.GetItemCount("adfree"));
        Assert.Equal(25, again.balance);
        Assert.True(again.hasNonConsumable);

        // A wallet read from the cloud alone is loaded, and saves.
        again.SaveToPlaytomic();
        var cloud = new WalletInstance(Context.UncleBill);
        cloud.LoadFromPlaytomic();
        Assert.True(cloud.loaded);
        // The cloud copy holds the same 7 Hint.
        Assert.Equal(7, cloud.GetItemCount("Hint"));
        Assert.True(cloud.Save());
    }
}
