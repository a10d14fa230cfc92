/*
 * Runs the top menu bar overlay. Entering subscribes to REQUEST_BLUR and sets the title and store
 * button from a string param; leaving unsubscribes. A blur request slides the bar's form up by 4
 * units, and clearing it slides the form back to the origin.
 */
using UnityEngine;
using Holoville.HOTween;

public class TopMenuOverlayHandler : MonoBehaviour, IHandlerBase, IUIOverlay
{
    public Camera cam;
    public GameObject store;
    public TextMesh title;
	public Transform form;

    #region IHandlerBase
    public void DoDataExchange()
    {
    }
    #endregion

    #region IUIOverlay
    public void OnEnterUIOveray(object param)
    {
		Messenger<bool>.AddListener("REQUEST_BLUR",OnRequestBlur);

        SetUI(param as string);
    }

    public void OnLeaveUIOveray()
    {
		Messenger<bool>.RemoveListener("REQUEST_BLUR",OnRequestBlur);
    }
    #endregion

    void OnClick_Form_TopMenu_store()
    {
        Sound.Play("sfx3-btn-next");
        Scene.ShowPopup("StorePopup");
    }

    void OnClick_Form_TopMenu_back()
    {
        Sound.Play("sfx3-btn-next");
        Scene.Back();
    }
    
    /// <summary>
    /// About and Achievement hide the store. A title containing "Packages" leaves the store as it
    /// was, and the others, null included, show it. A title such as "Jump\nPackages" is rewritten
    /// so its first line is coloured by GetColorByMode.
    /// </summary>
    void SetUI(string newTitle)
    {
        if (newTitle != null)
        {
            title.text = newTitle;
        }

        if (newTitle == "About" || newTitle == "Achievement")
        {
            store.SetActive(false);
        }
        else if (newTitle != null && newTitle.Contains("Packages"))
        {
			string[] lines = newTitle.Split('\n');
			
			string modeName = lines[0];
			
			if(newTitle != "Packages")
			{
				title.text = string.Format("<color={0}>{1}</color>\nPackages",GetColorByMode(modeName), modeName);
			}
			
		}
        else
        {
            store.SetActive(true);
        }
	}
	
	void OnRequestBlur(bool enable)
	{
		// Killing the tweens on form first lets a new request replace one that is still running.
		HOTween.Kill(form);
		if(enable)
		{
			TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0,  4, 0), false).Ease(EaseType.EaseInBack, 1f);
			HOTween.To(form, 0.2f, parms);
		}
		else
		{
			TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0, 0, 0), false).Ease(EaseType.EaseOutBack, 1f);
			HOTween.To(form, 0.2f, parms);
		}
	}
	
	/// <summary>
	/// Unknown modes fall back to the Classic colour.
	/// </summary>
	string GetColorByMode(string mode)
	{
			string color = "#ed4d60ff";
			if(mode == "Classic")
			{
				color = "#ed4d60ff";
			}
			else if(mode == "Branch")
			{
				color = "#3559aeff";
			}
			else if(mode == "Jump")
			{
				color = "#c661dcff";
			}
		
		return color;
	}
	
}
