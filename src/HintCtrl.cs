/*
 * Displays the player's hint count and spends hints through the puzzle controller, refreshing the
 * label whenever the wallet reports a change to the "Hint" item.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;

public class HintCtrl : MonoBehaviour
{
    public tk2dTextMesh textHints;
    public PuzzleCtrl puzzleCtrl;

    void Awake()
    {
        Wallet.itemChangedCallback += OnChangeInventoryCount;
    }

    void OnDestroy()
    {
        Wallet.itemChangedCallback -= OnChangeInventoryCount;
    }

    void Start()
    {
        OnChangeInventoryCount(Wallet.Get("Hint"));
    }

    void OnChangeInventoryCount(InventoryItem item, int offset = 0)
    {
        // Inventory events for other items are ignored.
        if (item == null ||
            (item.id != "Hint"))
        {
            return;
        }

        int count = item.count;

        textHints.text = string.Format("{0}", (count != 0) ? count + string.Empty : "0");
        textHints.Commit();

        // Running out of hints sends "ShowLikeFanPage" to the current scene.
        if (count == 0)
        {
            Scene.CurrentScene().SendMessage("ShowLikeFanPage");
        }
    }

    public void OnBtnUseHint()
    {
        int count = Wallet.GetItemCount("Hint");
        if (count <= 0 && !puzzleCtrl.Lock)
        {
            Scene.ShowPopup("StorePopup");
        }
        else if (puzzleCtrl.ProcessHint(false))
        {
            // Deducted and saved only when ProcessHint returned true.
            Wallet.Use("Hint", 1);
            Wallet.Save();
        }
    }
}
