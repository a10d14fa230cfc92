/*
 * One row of the package store: it shows a package set's title and mode icon and reports its
 * height for layout. A tap opens a popup of the set's packages and asks the store scene to rebuild
 * once the popup closes.
 */
using Data;
using PriveLio;
using UnityEngine;

public class StorePackage : MonoBehaviour
{
    public tk2dSprite icon;
    public tk2dTextMesh title;
    public GameObject background;

    private Data.Package[] packages;


    #region Field
    public float Height
    {
        get { return this.GetBackgroundHeight(); }
    }
    #endregion

    #region Method
    public void Reset(string _title, Data.Package[] _packages, bool buyable = true)
    {
        // A null array leaves the previous packages and text in place; an empty array would throw
        // when the icon is chosen.
        if (_packages == null)
        {
            Debug.LogWarning("Package array is null.");
            return;
        }

        this.packages = _packages;

        this.title.text = _title;
        this.title.Commit();

        this.SetIcon(PackageHelper.GroupID(this.packages[0]));
    }

    private void OnClickPackage(tk2dUIItem item)
    {
        Sound.Play("sfx3-btn-next");
        Scene.ShowPopup("SubPackagePopup", this.packages, close => // packages는 같은 PackageSet
        {
            Scene.SendMessage<PackageStoreSceneHandler>("Invalidate");
        });
    }

    /// <summary>
    /// The icon follows the group id's prefix before the first '_', e.g. "branch_x" gives the
    /// branch icon; only unrecognized prefixes fall back to the current mode.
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

    private float GetBackgroundHeight()
    {
        // A missing background or renderer yields height 0, which collapses the row in layout.
        if (this.background == null)
            return 0.0f;

        if (this.background.renderer == null)
            return 0.0f;

        return this.background.renderer.bounds.size.y;
    }
    #endregion
}
