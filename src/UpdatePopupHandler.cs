/*
 * Shows an update notice. The first message thanks players using the app's English name, and the
 * second names two other modes' packages, chosen from the current puzzle mode, in one highlight
 * colour. Close, escape and OK each simply close the popup, and blur follows enter and leave.
 */
using UnityEngine;

public class UpdatePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd {
	public TextMesh message1;
	public TextMesh message2;
	#region IHandlerBase
	public void DoDataExchange()
	{
	}
	#endregion

	#region IPopupWnd
	public void OnEnterPopup (object param)
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR",true);

		string arg1 = string.Empty;
		string arg2 = string.Empty;
		string color = "#ed4d60ff";
		// Modes outside these three cases leave both names empty.
		switch (PackageHelper.currentMode) {
			case PUZZLE_MODE.CLASSIC:
				arg1 = "Branch";
				arg2 = "Jump";
				break;
			case PUZZLE_MODE.BRANCH:
				arg1 = "Classic";
				arg2 = "Jump";
				break;
			case PUZZLE_MODE.BRIDGE:
				arg1 = "Classic";
				arg2 = "Branch";
				break;
		}
		message1.text = "Thank you to everyone who has been\n" +
						"enjoying " + PriveLio.Context.BMPlatform.appName.EN +".";

		// arg1 and arg2 are concatenated in before formatting, and both {0} slots receive the same
		// colour.
		message2.text = string.Format("Within this update,\n" +
					"Free <color={0}>Funny "+arg1+"</color> and\n" +
					"<color={0}>Funny "+arg2+" packages</color>\n" +
					"have been added so that you can\n" +
					"enjoy them in "+PriveLio.Context.BMPlatform.appName.EN+".", color);
	}

	public void OnLeavePopup ()
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR",false);
	}

	void OnEscape()
	{
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(); 
	}

	void OnClickClose(tk2dUIItem item) 
	{
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(); 
	}

	void OnClickOK(tk2dUIItem item) 
	{
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup();
	}
	#endregion
}
