/*
 * Shows a locked or unlocked notice for a named package, picking icon, title and message from a
 * dictionary passed on entry, and closes with null on escape or OK.
 */
using UnityEngine;
using System.Collections.Generic;
using PriveLio;

public class PackageAlertPopupHandler : MonoBehaviour ,IHandlerBase ,IPopupWnd {

	public enum PACKAGE_ALERT_TYPE {
		LOCK,
		UNLOCK
	}

	[SerializeField]
	private Camera cam = null;
	[SerializeField]
	private GameObject curtain = null;
	[SerializeField]
	private	tk2dSprite icon = null;
	[SerializeField]
	private	TextMesh title = null;
	[SerializeField]
	private	tk2dTextMesh message = null;

	public void DoDataExchange(){
	}

	
	public void OnEnterPopup(object _param){
		Messenger<bool>.Broadcast ("REQUEST_BLUR",true);

		// Needs the keys "package", whose ToString is shown, and "type", an int compared with
		// PACKAGE_ALERT_TYPE.
		Dictionary<string, object> param = (Dictionary<string, object>)_param;
		string package = param["package"].ToString();

		// PACKAGE_ALERT_TYPE.LOCK shows the locked text; any other value shows the unlocked text.
		if((int)param["type"] == (int)PACKAGE_ALERT_TYPE.LOCK) {
			icon.spriteName = "icon_package_lock";
			title.text = "Level locked";
			message.text = "Beat " + package + " to play this pack.";
		} else {
			icon.spriteName = "icon_package_unlock";
			title.text = "Congratulation!";
			message.text = "You've unlocked the " + package + " pack.";
		}
		// The tk2dTextMesh change shows only after Commit rebuilds the mesh; the TextMesh title
		// needs no such call.
		message.Commit();

	}
	
	public void OnLeavePopup(){
		Messenger<bool>.Broadcast ("REQUEST_BLUR",false);
	}
	

	void OnEscape(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(null);
	}

	void OnClickOK(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(null);
	}
}
