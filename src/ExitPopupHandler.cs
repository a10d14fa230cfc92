/*
 * Asks for confirmation before quitting the app, requesting the scene blur while open and clearing
 * it on leave. OK closes the popup, sends OnApplicationQuit to every root object and its children,
 * disposes the process's thread objects and kills the current process. Cancel or escape only close
 * the popup.
 */
using UnityEngine;

public class ExitPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    #region IHandlerBase member
    public void DoDataExchange()
    {
        
    }
    #endregion IHandlerBase member

    #region IPopup member
    public void OnEnterPopup(object param)
    {
        Messenger<bool>.Broadcast("REQUEST_BLUR", true);
    }
    
    public void OnLeavePopup()
    {
        Messenger<bool>.Broadcast("REQUEST_BLUR", false);
    }
    #endregion IPopup member
    
    #region UI Event
    private void OnEscape()
    {
        Sound.Play("sfx3-btn-next", 1f);
        Scene.ClosePopup();
    }

    void OnClickOK()
    {
        Sound.Play("sfx3-btn-next", 1f);
        Scene.ClosePopup();
        
        foreach (Transform tr in FindObjectsOfType<Transform>())
        {
            // Only roots are messaged because BroadcastMessage already reaches each child;
            // DontRequireReceiver lets objects without the handler pass.
            if (tr.parent == null)
            {
                tr.BroadcastMessage("OnApplicationQuit", SendMessageOptions.DontRequireReceiver);
            }
        }
        
        System.Diagnostics.ProcessThreadCollection theThreads = System.Diagnostics.Process.GetCurrentProcess().Threads; 
        foreach (System.Diagnostics.ProcessThread thisThread in theThreads)
        {
            thisThread.Dispose();
        }
        System.Diagnostics.Process.GetCurrentProcess().Kill();
    }

    void OnClickCancel()
    {
        Sound.Play("sfx3-btn-next", 1f);
        Scene.ClosePopup();
    }
    #endregion UI Event
}
