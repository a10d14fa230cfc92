/*
 * Alert popup that closes with "KeepGoing" on escape or the keep-going button and with "Hint" on
 * the hint button, leaving the caller to act on that string.
 */
using UnityEngine;
using PriveLio;

public class FillAlertPopupHandler : MonoBehaviour ,IHandlerBase ,IPopupWnd {
	public void DoDataExchange(){
	}

	
	public void OnEnterPopup(object param){
	}
	
	public void OnLeavePopup(){
	}
	

	void OnEscape(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup("KeepGoing");
	}

	void OnClickKeepGoing(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup("KeepGoing");
	}
	void OnClickHint(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup("Hint");
	}

}
