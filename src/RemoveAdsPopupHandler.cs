using UnityEngine;
using PriveLio;

/// <summary>
/// Offers the ad-free item. A buy goes through StoreService; once the player owns it the ad
/// manager is destroyed. Closes with whether it was paid.
/// </summary>
public class RemoveAdsPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public tk2dTextMesh priceText;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", true);
		priceText.text = "Remove Ads " + Context.UncleBill.GetShopItemByID("adfree").GetPrice();
		priceText.Commit();
	}

	public void OnLeavePopup()
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", false);
	}

	void OnClickBuy()
	{
		Sound.Play("sfx3-btn-next");
		Scene.Lock("Loading");
		StoreService.ProcessBuyItem(Context.UncleBill.GetShopItemByID("adfree"), (success) => {
			Scene.Unlock();
			if(success && PriveLio.Store.UncleBill.IsRich)
			{
				Context.BADManager.DestroyAdManager();
			}
			Scene.ClosePopup(success);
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
