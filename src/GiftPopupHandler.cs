/*
 * Shows a promotion gift taken from the PromotionPlanner.Plan passed on entry, filling price and
 * count from its first shop item, and delivers the gift when OK is tapped.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Store;

public class GiftPopupHandler : MonoBehaviour ,IHandlerBase ,IPopupWnd {
	public TextMesh count;
	public TextMesh price;
	public TextMesh message;
	PromotionPlanner.Plan plan = null;
	public GiftPopupHandler(){
	}

	void Awake(){
	}

	void OnDestroy(){
	}
	public void DoDataExchange(){
	}

	public void OpenStorePopup() {
	}

	public void OnEnterPopup(object param){
		Messenger<bool>.Broadcast ("REQUEST_BLUR",true);

		if (param == gameObject) {
			Debug.LogError("GiftPopup Param error");
			return;
		}

		plan = (PromotionPlanner.Plan)param;

		// A plan with no items closes the popup with null right away, and the labels are never
		// filled.
		if (plan.items.Length <= 0) {
				Scene.ClosePopup (null);
				return;
		}

		// Only the first plan item is looked up, and only its first reward's count is shown.
		ShopItem itemInfo = Context.UncleBill.GetShopItemByID (plan.items [0].item);

		price.text = string.Format ("{0}", itemInfo.price);
		count.text = string.Format ("{0}", itemInfo.rewards [0].count);
		message.text = string.Format("{0}", plan.text);

	}
	
	public void OnLeavePopup(){
		Messenger<bool>.Broadcast ("REQUEST_BLUR",false);
	}
	
	void OnEscape(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup (null);
	}

	void OnClickOK(tk2dUIItem item){
		Sound.Play("sfx3-btn-next");
		// plan stays null if entry returned early, so OK then just closes the popup.
		if(plan != null)
			plan.DeliverGift ();
		
		Scene.ClosePopup (null);
	}
}
