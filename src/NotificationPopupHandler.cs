/*
 * Popup that shows a title and description taken from a string array passed on entry, and closes
 * with null on escape or close.
 */
using UnityEngine;
using PriveLio;

public class NotificationPopupHandler : MonoBehaviour ,IHandlerBase ,IPopupWnd {
	
	public TextMesh title;
	public TextMesh description;

	public void DoDataExchange(){
	}

	
	public void OnEnterPopup(object param){
		Messenger<bool>.Broadcast ("REQUEST_BLUR",true);

		// Index 0 is the title and index 1 the description.
		string[] paramList = param as string[];

		if(param != null) {
			title.text = paramList[0].ToString();
			description.text = paramList[1].ToString();
		}
	}
	
	public void OnLeavePopup(){
		Messenger<bool>.Broadcast ("REQUEST_BLUR",false);
	}
	

	void OnEscape(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(null);
	}

	void OnClickClose(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(null);
	}
}
