using UnityEngine;
using Data;

/// <summary>
/// Asks for a review. Rate opens the store page from the settings file and marks the review
/// written; later (and the back key) keeps today's date, so the prompt waits a day.
/// </summary>
public class ReviewPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	public void DoDataExchange()
	{
	}

	public void OnEnterPopup(object param)
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", true);
	}

	public void OnLeavePopup()
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", false);
	}

	void OnClickRate()
	{
		Sound.Play("sfx3-btn-next");
		Application.OpenURL(PriveLio.Context.BMPlatform.storeURL);
		Options options = DataContainer.Data.options;
		options.record.isWriteReview = true;
		options.SaveContext();
		Scene.ClosePopup("Rate");
	}

	/// <summary>
	/// The date is kept in the form System.DateTime.TryParse reads back.
	/// </summary>
	void OnClickLater()
	{
		Sound.Play("sfx3-btn-next");
		Options options = DataContainer.Data.options;
		options.record.showReviewPopupDate = System.DateTime.Now.ToString();
		options.SaveContext();
		Scene.ClosePopup("Later");
	}

	void OnEscape()
	{
		OnClickLater();
	}
}
