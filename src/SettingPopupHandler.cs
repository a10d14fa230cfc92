using UnityEngine;
using Data;

/// <summary>
/// Settings: sound, hole labels and blink switches, each saved at once; the play background
/// colour, Facebook connect or log out, and the ad-tracking choice open their own screens. The
/// scene gets OnChangeSetting when the settings close.
/// </summary>
public class SettingPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public tk2dTextMesh soundText;
	public tk2dTextMesh labelText;
	public tk2dTextMesh blinkText;
	public tk2dTextMesh facebookText;

	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", true);
		Refresh();
	}

	public void OnLeavePopup()
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", false);
	}

	void Refresh()
	{
		Options.Record record = DataContainer.Data.options.record;
		SetText(soundText, "Sound " + (record.sfx ? "On" : "Off"));
		SetText(labelText, "Labels " + (record.label ? "On" : "Off"));
		SetText(blinkText, "Blink " + (record.blink ? "On" : "Off"));
		SetText(facebookText, FacebookSync.IsLogin() ? "Facebook Log out" : "Facebook Connect");
	}

	static void SetText(tk2dTextMesh textMesh, string text)
	{
		textMesh.text = text;
		textMesh.Commit();
	}

	void OnEscape()
	{
		OnClickClose();
	}

	void OnClickClose()
	{
		Sound.Play("sfx3-btn-next");
		Scene.CurrentScene().SendMessage("OnChangeSetting", SendMessageOptions.DontRequireReceiver);
		Scene.ClosePopup();
	}

	void OnClickSound()
	{
		Options options = DataContainer.Data.options;
		options.record.sfx = !options.record.sfx;
		// The sfx option is a switch, so the listener volume is only ever 0 or 1.
		AudioListener.volume = options.record.sfx ? 1 : 0;
		options.SaveContext();
		Sound.Play("sfx3-btn-next");
		Refresh();
	}

	void OnClickLabel()
	{
		Sound.Play("sfx3-btn-next");
		Options options = DataContainer.Data.options;
		options.record.label = !options.record.label;
		options.SaveContext();
		Scene.CurrentScene().SendMessage("OnChangeLabel", SendMessageOptions.DontRequireReceiver);
		Refresh();
	}

	void OnClickBlink()
	{
		Sound.Play("sfx3-btn-next");
		Options options = DataContainer.Data.options;
		options.record.blink = !options.record.blink;
		options.SaveContext();
		Refresh();
	}

	void OnClickPlayBG()
	{
		Sound.Play("sfx3-btn-next");
		Scene.ShowPopup("PlayBGColorPopup", null, delegate(object close)
		{
			Scene.CurrentScene().SendMessage("OnChangePlayBG", SendMessageOptions.DontRequireReceiver);
		});
	}

	/// <summary>
	/// Signed in, the log-out steps; otherwise the connect steps. The second step shows only when
	/// the first closes with true.
	/// </summary>
	void OnClickFacebook()
	{
		Sound.Play("sfx3-btn-next");
		bool isLogin = FacebookSync.IsLogin();
		FacebookConnectState step1 = isLogin ? FacebookConnectState.LOGOUT_STEP1 : FacebookConnectState.LOGIN_STEP1;
		FacebookConnectState step2 = isLogin ? FacebookConnectState.LOGOUT_STEP2 : FacebookConnectState.LOGIN_STEP2;
		Scene.ShowPopup("FacebookConnectPopup", step1, delegate(object close)
		{
			if(close is bool && (bool)close)
			{
				// A connect ends its sync with the loading lock still on; the second step lifts it.
				if(Scene.IsLocked)
				{
					Scene.Unlock();
				}
				Scene.ShowPopup("FacebookConnectPopup", step2, delegate(object closeStep2)
				{
					Refresh();
				});
			}
			else
			{
				Refresh();
			}
		});
	}

	void OnClickAdTracking()
	{
		Sound.Play("sfx3-btn-next");
		BMConsent.ShowOptOutAdsSetting();
	}
}
