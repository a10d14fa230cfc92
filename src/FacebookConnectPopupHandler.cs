/*
 * Drives a Facebook connect popup with four states that pick its texts and set which buttons show.
 * The enter parameter is stored as the state that OnClickOK acts on later. Step 1 of login runs
 * FB.Login and FacebookSync.LogIn, then RunSync, which starts three sync jobs and closes the popup
 * with true once the purchase job answers. Step 1 of logout closes with true after signing out,
 * cancel or no network close with false, and the step-2 screens close with null.
 */
using UnityEngine;
using PriveLio;
using static PriveLio.Context;

public class FacebookConnectPopupHandler : MonoBehaviour ,IHandlerBase ,IPopupWnd {
	public TextMesh message;
	public TextMesh title;
	public TextMesh buttonText;

	public GameObject closeBtn;
	public GameObject button;

	private FacebookConnectState facebookState;

	public void DoDataExchange(){
	}

	
	public void OnEnterPopup(object param){
		Messenger<bool>.Broadcast ("REQUEST_BLUR",true);

		// Stored because the click handler has no other way to know which step the popup shows.
		facebookState = (FacebookConnectState)param;
		// OnClickOK disables this collider, so it has to be turned back on each time the popup
		// opens, or the button would stay dead.
		button.GetComponent<BoxCollider>().enabled = true;

		switch((FacebookConnectState)param){
		case FacebookConnectState.LOGIN_STEP1:
			message.text = "Would you like to play the same\n" + BMPlatform.appName.EN + " game on all\ndevices?";
			title.text = "Facebook Connect";
			buttonText.text = "Connect!";
			closeBtn.SetActive(true);
			break;
		case FacebookConnectState.LOGIN_STEP2:
			message.text = "Successfully connected to Facebook!\nAll game progress is now\nsynchronized with your account.";
			title.text = "Success!";
			buttonText.text = "OK";
			closeBtn.SetActive(false);
			break;
		case FacebookConnectState.LOGOUT_STEP1:
			message.text = "If you Facebook log out will \nno longer be synchronized.\nDo you want to log out?";
			title.text = "Facebook Log out";
			buttonText.text = "Log out";
			closeBtn.SetActive(true);
			break;
		case FacebookConnectState.LOGOUT_STEP2:
			message.text = "Your " + BMPlatform.appName.EN + " game\nprogress will still be synced if you\nconnect to Facebook again.";
			title.text = "Log out!";
			buttonText.text = "OK";
			closeBtn.SetActive(false);
			break;
		}
	}
	
	public void OnLeavePopup(){
		Messenger<bool>.Broadcast ("REQUEST_BLUR",false);
	}
	

	void OnEscape(){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(false);
	}
	
	void OnClickClose(tk2dUIItem item){
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(false);
	}

	void OnClickOK(tk2dUIItem item){
		Sound.Play("sfx3-btn-next");
		// Disabled before any branch runs so a second tap cannot start another login or logout
		// while one is still in progress.
		button.GetComponent<BoxCollider>().enabled = false;
		switch(facebookState){
		case FacebookConnectState.LOGIN_STEP1:
			LogIn();
			break;
		case FacebookConnectState.LOGIN_STEP2:
			Scene.ClosePopup(null);
			break;
		case FacebookConnectState.LOGOUT_STEP1:
			LogOut();
			break;
		case FacebookConnectState.LOGOUT_STEP2:
			Scene.ClosePopup(null);
			break;
		}
	}

	private void LogIn(){
		if(Application.internetReachability == NetworkReachability.NotReachable){
			NativeInterface.ShowAlert("error", "check_network", "ok", delegate(bool close) {
				
			});
			Scene.ClosePopup (false);
			return;
		}
		
		if(!FB.IsLoggedIn){
			// Lock only if not already locked; the callback below unlocks before
			// FacebookSync.LogIn runs.
			if(!Scene.IsLocked){
				Scene.Lock("Loading");
			}
			FB.Login("user_friends", delegate(FBResult result) {
				if(Scene.IsLocked){
					Scene.Unlock();
				}			
				
				// RunSync runs whatever success reports; it uses FacebookSync.IsLogin to decide
				// between syncing and closing with false.
				FacebookSync.LogIn (delegate(bool success) {
					RunSync();
				});
			});
		} else {
			Scene.ClosePopup (false);
		}
	}

	private void RunSync() {

		if(FacebookSync.IsLogin()){
			
			// The FB.Login callback released the lock, so RunSync takes it again for the sync
			// phase.
			if(!Scene.IsLocked){
				Scene.Lock("Loading");
			}
			
			FacebookSync.SyncAllPackageLevelClearInfo(delegate(SYNC_MESSAGE sync, Data.Package package, bool isFinish) {
				if(sync == SYNC_MESSAGE.SUCCESS_CHANGED) {
					
					// When a package changed remotely the total star count is reset to 0 before
					// that package's clear info is saved.
					DataContainer<Data.Root>.Data.SetTotalStars(0);
					FacebookSync.SavePackageLevelClearInfo(package);
					
				} else if(sync == SYNC_MESSAGE.SUCCESS_NOTCHANGED) {
					FacebookSync.SavePackageLevelClearInfo(package);
				}
			});
			
			FacebookSync.SyncAllTrialPackageClearInfo(delegate(bool sync) {
				
				if(sync) {
					FacebookSync.SaveAllTrialPackageClearInfo();
				}
			});
			
			// The popup closes only from this callback; the package and trial-package syncs
			// started above are not waited on.
			FacebookSync.SyncPurchasedInfo(delegate(bool sync) {
				if(sync) {
					FacebookSync.SavePurchasedInfo();
				}
				Scene.ClosePopup (true);
			});
			
		} else {
			Scene.ClosePopup(false);
		}
	}
	
	private void LogOut(){
		
		// Same network check as LogIn: an alert with an empty callback, then close with false.
		if(Application.internetReachability == NetworkReachability.NotReachable){
			NativeInterface.ShowAlert("error", "check_network", "ok", delegate(bool close) {
				
			});
			Scene.ClosePopup (false);
			return;
		}
		
		FB.Logout ();
		FacebookSync.Logout();
		
		Scene.ClosePopup(true);
	}
}
