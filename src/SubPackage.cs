/*
 * One entry of a package set's detail list: it shows a single package's name, description, level
 * count and mode icon, and reports its background height for stacking, 0 when the background or
 * renderer is missing.
 */
using UnityEngine;

public class SubPackage : MonoBehaviour
{
    public tk2dSprite icon;
    public tk2dTextMesh title;
    public GameObject background;
    public tk2dTextMesh levelCount;
    public tk2dTextMesh description;

    #region Field
    public float Height
    {
        get
        {
            if (this.background == null)
                return 0.0f;

            if (this.background.renderer == null)
                return 0.0f;

            return this.background.renderer.bounds.size.y;
        }
    }
    #endregion

    #region Method
    public void Reset(Data.Package package)
    {
        // A null package leaves the previous texts and icon unchanged.
        if (package == null)
        {
            Debug.LogWarning("Package is null.");
            return;
        }
                
        this.title.text = package.display;
        this.title.Commit();

        this.description.text = package.description;
        this.description.Commit();

        // E.g. a count of 30 shows "30 Levels".
        this.levelCount.text = package.count + " Levels";
        this.levelCount.Commit();

        this.SetIcon(PackageHelper.GroupID(package));
    }

    /// <summary>
    /// Same rule as StorePackage: the group id's prefix before the first '_' picks the jump, branch
    /// or classic icon, otherwise the current mode decides, and any other mode keeps the classic
    /// icon.
    /// </summary>
    private void SetIcon(string groupId)
    {
        var iconName = "icon_prepacks";

        //  packageID로 현재 zone 확인, scene GroupID가 있으면 우선. pid > scene
        if (groupId.Split(new char[] { '_' })[0] == "jump")
            iconName = "icon_prepacks_bridge";
        else if (groupId.Split(new char[] { '_' })[0] == "branch")
            iconName = "icon_prepacks_branch";
        else if (groupId.Split(new char[] { '_' })[0] == "classic")
            iconName = "icon_prepacks";
        //  packageID가 없으면 scene 기준
        else if (PackageHelper.currentMode == PUZZLE_MODE.BRIDGE)
            iconName = "icon_prepacks_bridge";
        else if (PackageHelper.currentMode == PUZZLE_MODE.BRANCH)
            iconName = "icon_prepacks_branch";
        else if (PackageHelper.currentMode == PUZZLE_MODE.CLASSIC)
            iconName = "icon_prepacks";

        this.icon.SetSprite(iconName);
    }
    #endregion
}
