/*
 * Popup handler that blurs the scene while shown: entering requests blur, leaving clears it, and
 * both Escape and the close button play a click sound before closing the popup.
 */
using UnityEngine;

public class TutorialTimePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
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

    private void OnEscape()
    {
        Sound.Play("sfx3-btn-next", 1.0f, 1.0f, false);
        Scene.ClosePopup(null);
    }

    private void OnClickClose()
    {
        Sound.Play("sfx3-btn-next", 1.0f, 1.0f, false);
        Scene.ClosePopup(null);
    }
}
