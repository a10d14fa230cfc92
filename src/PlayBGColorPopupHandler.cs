using UnityEngine;

/// <summary>
/// Picks the play scene's background colour: the hue picker gives a hue (its white end, white),
/// the brightness picker one value for both saturation and brightness, and the ColorIndicator
/// shows the background and board colours. OK saves them as Color strings in "PlayBGColor" and
/// "PlayBoardBGColor", which ChangePlaySceneBG reads.
/// </summary>
public class PlayBGColorPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public ColorIndicator indicator;

	private HSBColor color;
	private float brightness;

	public void DoDataExchange()
	{
	}

	/// <summary>
	/// Starts from the saved background colour, white when none is saved, and sets the pickers
	/// to it.
	/// </summary>
	public void OnEnterPopup(object param)
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", true);

		Color saved = PlayerPrefs.HasKey("PlayBGColor") ? PlayerPrefs.GetString("PlayBGColor").StringToColor() : Color.white;
		color = new HSBColor(saved);
		brightness = color.b;
		ApplyColor();
		BroadcastMessage("SetColor", new HSBColor(color.h, brightness, brightness, 1f), SendMessageOptions.DontRequireReceiver);
	}

	public void OnLeavePopup()
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", false);
	}

	void ApplyColor()
	{
		indicator.SendMessage("SetHue", color.h);
		indicator.SendMessage("SetSaturationBrightness", new Vector2(color.s, color.b));
	}

	void SetHue(float hue)
	{
		color.h = hue;
		color.s = brightness;
		color.b = brightness;
		ApplyColor();
	}

	void SetBrightness(float value)
	{
		brightness = value;
		color.s = value;
		color.b = value;
		ApplyColor();
	}

	void SetWhite()
	{
		color.s = 0f;
		color.b = 1f;
		ApplyColor();
	}

	void OnEscape()
	{
		OnClickCancel();
	}

	void OnClickCancel()
	{
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup(false);
	}

	void OnClickOK()
	{
		Sound.Play("sfx3-btn-next");
		PlayerPrefs.SetString("PlayBGColor", indicator.playBg.color.ToString());
		PlayerPrefs.SetString("PlayBoardBGColor", indicator.boardBg.color.ToString());
		PlayerPrefs.Save();
		Scene.ClosePopup(true);
	}
}
