/*
 * Shows a popup listing a set of packages and offers to buy them all as one store item. Row
 * objects are pooled: they are created from a template on Awake and whenever a set has more
 * packages than rows. OnEnterPopup fills the first rows, hides the rest and stacks the visible
 * ones in the scroll area. The first package drives the title, the price text and the buy button.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using PriveLio;


public class SubPackagePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
    
    public void DoDataExchange() { }
    
    /// <summary>
    /// Number of rows created up front on Awake, so small sets need no new instances.
    /// </summary>
    public int prepareSubPackageCount = 6;
    public GameObject subPackageMold;
    public GameObject contents;
    public GameObject buy;
    public tk2dTextMesh buyButtonText;
    public GameObject warn;

    public tk2dTextMesh itemName;
    public tk2dTextMesh description;

    public tk2dUIScrollableArea scrollableArea;

    /// <summary>
    /// Pool of row instances; rows only grow, and the unused ones are hidden.
    /// </summary>
    private List<SubPackage> subPackages = new List<SubPackage>();


    private void Awake() {

        if (subPackages.Count < prepareSubPackageCount) {
            CreateSubPackage(prepareSubPackageCount - subPackages.Count);
        }
    }

    private Data.Package[] packages;

    /// <summary>
    /// Expects a non-empty Data.Package[]; packages[0] supplies the title, the price and the
    /// purchase ID for the whole set.
    /// </summary>
    public void OnEnterPopup(object param) {

        packages = param as Data.Package[];

        // Blur requested here is released in OnLeavePopup.
        Messenger<bool>.Broadcast("REQUEST_BLUR", true);

        if (subPackages.Count < packages.Length) {
            CreateSubPackage(packages.Length - subPackages.Count);
        }

        for (int i = 0; i < subPackages.Count; i++) {
            if (i < packages.Length) {
                subPackages[i].Reset(packages[i]);
                subPackages[i].gameObject.SetActive(true);
            }
            else {
                subPackages[i].gameObject.SetActive(false);
            }
        }

        Rearrange();

        // When the first package's name contains "old", the set is shown with a warning in place
        // of the buy button.
        if (packages[0].name.Contains("old"))
        {
            itemName.text = "Original Premium";
            itemName.transform.localPosition = new Vector3(0F, 4.2F, -5F);
            description.text = string.Empty;
            buy.SetActive(false);
            warn.SetActive(true);
        }
        else
        {
            itemName.text = packages[0].packageSetName;
            itemName.transform.localPosition = new Vector3(0F, 4.5F, -5F);

            // The set price comes from the shop item named by the first package's iapNew.
            description.text = "You can buy all these " + packages.Length + " packages at " + Context.UncleBill.GetShopItemByID(packages[0].iapNew).GetPrice() + " only.";
            buy.SetActive(true);
            buyButtonText.text = "Buy all / " + Context.UncleBill.GetShopItemByID(packages[0].iapNew).GetPrice();
            warn.SetActive(false);
        }
        itemName.Commit();
        description.Commit();
    }

    public void OnLeavePopup() {

        Messenger<bool>.Broadcast("REQUEST_BLUR", false);
    }


    /// <summary>
    /// New rows are parented under contents so Rearrange and the scroll area can position them.
    /// </summary>
    private void CreateSubPackage(int count) {

        for (int i = 0; i < count; i++) {
            SubPackage subPackage = (GameObject.Instantiate(subPackageMold) as GameObject).GetComponent<SubPackage>();
            subPackage.transform.parent = contents.transform;
            subPackages.Add(subPackage);
        }
    }

    /// <summary>
    /// Stacks the active rows downward. For example, heights 2 and 3 place the rows at y 0 and -2
    /// and give a content length of 5.
    /// </summary>
    private void Rearrange() {
        float y = 0;

        for (int i = 0; i < subPackages.Count; i++) {
            if (subPackages[i].gameObject.activeSelf == false) continue;

            subPackages[i].transform.localPosition = Vector3.down * y;
            y += subPackages[i].Height;
        }

        scrollableArea.ContentLength = y;
        // Resets contents to z = -1.
        contents.transform.localPosition = Vector3.back;
    }

    private void OnClickBuy(tk2dUIItem btn) {
        Debug.Log("Buy Package Set - " + packages[0].iapNew);
        ShopItem shopItem = Context.UncleBill.GetShopItemByID(packages[0].iapNew);

        // The scene stays locked until the store callback runs.
        Scene.Lock("Loading");
        // Success or failure, the callback unlocks the scene and closes the popup. On success it
        // syncs purchase info, saves it only if the sync succeeded, and removes ads when IsRich is
        // true.
        StoreService.ProcessBuyItem(shopItem, (success) => {
            Scene.Unlock();
            if (success) {
                FacebookSync.SyncPurchasedInfo((sync) => {
                    if (sync) FacebookSync.SavePurchasedInfo();
                });
                if (PriveLio.Store.UncleBill.IsRich) {
                    Context.BADManager.DestroyAdManager();
                }
            }

            Scene.ClosePopup();
        });
    }
    private void OnClickClose() {

        Sound.Play("sfx3-btn-next");
        Scene.ClosePopup();
    }

    private void OnEscape() {

        Sound.Play("sfx3-btn-next");
        Scene.ClosePopup();
    }
}
