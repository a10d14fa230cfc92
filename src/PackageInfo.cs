/*
 * Wraps a Package with display data for a pack list entry. The constructor copies the title,
 * description and level count once, while perfect and clear counts, percentages, purchase state
 * and perfection are read live on each access.
 */
using UnityEngine;
using Data;

public class PackageInfo
{
    public PackageInfo(Package _package,string _groupID,string _groupName,bool isHeader, bool isFree, bool isHiddenMode, PUZZLE_MODE _packMode)
    {
        this.package = _package;
        this.GroupID = _groupID;
        this.GroupName = _groupName;

        this.Title        = this.package.display;
        this.Description  = this.package.description;
        this.LevelCount   = this.package.count;
        this.IsFree       = isFree;
        // Case-sensitive substring match, so any package name containing "_old" anywhere counts as
        // original.
        this.IsOriginal   = this.package.name.Contains("_old");
        this.IsHeader     = isHeader;
        this.IsHiddenMode = isHiddenMode;
        this.PackMode     = _packMode;
    }

    Package package;

    #region API
    public string GroupID        { get; private set; }
    public string GroupName      { get; private set; }
    public string Title          { get; private set; }
    public string Description    { get; private set; }
    public int    LevelCount     { get; private set; }
    public bool   IsFree         { get; private set; }
    public bool   IsOriginal     { get; private set; }
    public bool   IsHeader       { get; private set; }
    public bool   IsHiddenMode   { get; private set; }
    public PUZZLE_MODE PackMode  { get; private set; }
    
    public int   PerfectCount      { get { return this.package.record.countPerfect; } }
    public int   ClearCount        { get { return this.package.record.scoreCurrent; } }
    /// <summary>
    /// Returns a 0 to 1 fraction, e.g. 15 of 60 levels gives 0.25; with LevelCount 0 the float
    /// division yields NaN or infinity rather than throwing.
    /// </summary>
    public float ClearPercent      { get { return this.ClearCount   / (this.LevelCount * 1.0f); } }
    public float PerfectClearPercent { get { return this.PerfectCount / (this.LevelCount * 1.0f); } }

    public bool IsPurchased
    {
        // Purchase is looked up by GroupID, not by package name, so packages sharing a group share
        // this result.
        get { return PackageHelper.PurchasedPackageNames.Contains(this.GroupID); }
    }

    public bool IsPerfect
    {
        get { return this.package.levelTables.IsPerfect(); }
    }

    #endregion
}
