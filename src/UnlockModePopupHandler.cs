/*
 * Popup that shows one puzzle mode other than the current one, with its icon and name. Entering
 * blurs the scene and fills in the mode, leaving clears the blur, and Escape or OK closes it with
 * a click sound.
 */
using UnityEngine;
using System.Collections.Generic;

public class UnlockModePopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    #region Best View
    [SerializeField]
    private Camera cam;

    [SerializeField]
    private GameObject curtain;
    #endregion

    public tk2dSprite modeIcon;

    public TextMesh mode;

    public void DoDataExchange() 
    {
    }

    public void OnEnterPopup(object param)
    {
        Messenger<bool>.Broadcast("REQUEST_BLUR", true);

        SetMode();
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

    private void SetMode()
    {
        // These three lists are parallel by index, so any added mode needs an icon and a name at
        // the same position.
        List<PUZZLE_MODE> puzzleModes = new List<PUZZLE_MODE>() { PUZZLE_MODE.CLASSIC, PUZZLE_MODE.BRANCH, PUZZLE_MODE.BRIDGE };
        List<string> icons = new List<string>() { "btn_classic", "btn_branch", "btn_bridge" };
        List<string> modes = new List<string>() { "Classic", "Branch", "Bridge" };

        // PackageHelper.currentMode must be one of the three modes, or IndexOf returns -1 and
        // RemoveAt throws.
        int index = puzzleModes.IndexOf(PackageHelper.currentMode);
        icons.RemoveAt(index);
        modes.RemoveAt(index);

        // After removal two entries remain and the first is shown, so a current mode of BRANCH
        // shows Classic and CLASSIC shows Branch.
        modeIcon.spriteName = icons[0];
        mode.text = modes[0];
    }

    private void OnClickOK()
    {
        Sound.Play("sfx3-btn-next", 1.0f, 1.0f, false);
        Scene.ClosePopup(null);
    }
}
