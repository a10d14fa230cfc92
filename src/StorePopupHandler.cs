using System.Collections.Generic;
using UnityEngine;
using PriveLio;

/// <summary>
/// The hint store: one button for each of the catalogue's shop items that give Hint, showing its
/// count and price. A buy goes through StoreService, which puts what a paid item brings into the
/// wallet and saves it; a paid buy closes the store with true.
/// </summary>
public class StorePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public tk2dUIItem[] buttons;

	private List<ShopItem> shopItems = new List<ShopItem>();

	/// <summary>
	/// The inventory item this store sells.
	/// </summary>
	protected virtual string ItemID
	{
		get { return "Hint"; }
	}

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", true);

		shopItems = Context.UncleBill.shopItems.FindAll(item => item.rewards.Exists(reward => reward.itemId == ItemID));
		// Buttons beyond the items are hidden; items beyond the buttons are not offered.
		for(int i = 0; i < buttons.Length; i++)
		{
			buttons[i].gameObject.SetActive(i < shopItems.Count);
			if(i < shopItems.Count)
			{
				tk2dTextMesh text = buttons[i].GetComponent<tk2dTextMesh>();
				text.text = shopItems[i].rewards[0].count + " " + ItemID + "s " + shopItems[i].GetPrice();
				text.Commit();
			}
		}
	}

	public void OnLeavePopup()
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", false);
	}

	void OnClickBuy(tk2dUIItem button)
	{
		Sound.Play("sfx3-btn-next");
		int index = System.Array.IndexOf(buttons, button);
		if(index < 0 || index >= shopItems.Count)
		{
			return;
		}

		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(shopItems[index], (success) => {
			Scene.Unlock();
			if(success)
			{
				Scene.ClosePopup(true);
			}
		});
	}

	void OnClickClose()
	{
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(false);
	}

	void OnEscape()
	{
		OnClickClose();
	}
}
