/*
 * Shows a tutorial popup paged by a scroll page, updating the game name and icon whenever the page
 * changes. Entering opens either one fixed page or the intro sequence, whose page count depends on
 * first launch and the current puzzle mode. The level callback disables every level entry.
 */
using UnityEngine;

public class TutorialPopupHandler : MonoBehaviour, IScrollPage, IScrollLevel, IHandlerBase, IPopupWnd
{
    public tk2dUIScrollPage scrollPage;
    public tk2dUIScrollableArea scroll;

    public tk2dSlicedSprite gameIcon;
    public tk2dTextMesh gameName;

    /// <summary>
    /// Both arrays are indexed by page, so they need at least as many entries as the largest
    /// PageCount, 5; pages 0 and 1 share the same name.
    /// </summary>
    string[] gameNames = new string[] { "Classic", "Classic" , "Jump", "Branch", "Bend" };
    string[] gameIcons = new string[] { "icon_freepacks", "icon_freepacks", "icon_freepacks_bridge", "icon_freepacks_branch", "icon_bend" };

    #region IScrollPage
    public void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
        SetGameNameAndIcon(pageIndex);
    }
    #endregion
    #region IScrollPage
    public void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex)
    {
    }
    #endregion

	#region IScrollLevel
	/// <summary>
	/// Sets enable to false for every level, whatever the page or index.
	/// </summary>
	public void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable)
	{
		enable = false;
	}
	#endregion
    
    #region IHandlerBase
    public void DoDataExchange()
    {
    }
    #endregion

    #region IPopupWnd
	public void OnEnterPopup(object param)
	{
        Messenger<bool>.Broadcast("REQUEST_BLUR", true);

        // An int opens one given page (0 to 4), with the page icons hidden and the collider off so
        // the user cannot swipe away; null opens the intro pages.
        if (param is int)
        {
            scrollPage.PageCount = 5;
            scrollPage.ChangePage(System.Convert.ToInt32(param), false, 0.5f);
            scrollPage.transform.Find("PageIcons").gameObject.SetActive(false);
            scrollPage.collider.enabled = false;
            
            SetGameNameAndIcon(System.Convert.ToInt32(param));
        }
        else
        {
	
			// A first launch clears and saves the flag and shows 2 pages; otherwise classic mode
			// shows 2 and the other modes 5. Every case starts at page 0 with the page icons and
			// collider on.
			if(DataContainer<Data.Root>.Data.options.record.isFirstLaunch)
	        {
                DataContainer<Data.Root>.Data.options.record.isFirstLaunch = false;
				DataContainer<Data.Root>.Data.options.SaveContext();
	
		        scrollPage.PageCount = 2;
	        }
	        else if(PackageHelper.currentMode == PUZZLE_MODE.CLASSIC)
	        {
	            scrollPage.PageCount = 2;
	        }
	        else
	        {
                scrollPage.PageCount = 5;
	        }
        
	        scrollPage.ChangePage(0, false, 0.5f);
	
	        scrollPage.transform.Find("PageIcons").gameObject.SetActive(true);
	        scrollPage.collider.enabled = true; 
	        
            SetGameNameAndIcon(0);
        }
	}

	public void OnLeavePopup()
	{
        Messenger<bool>.Broadcast("REQUEST_BLUR", false);
	}

    void OnEscape()
    {
        Sound.Play("sfx3-btn-next");
        Scene.ClosePopup();
    }

    /// <summary>
    /// A pageIndex outside 0 to 4 throws IndexOutOfRangeException.
    /// </summary>
    private void SetGameNameAndIcon(int pageIndex)
    {
        gameName.text = gameNames[pageIndex];
        gameName.Commit();
        gameIcon.spriteName = gameIcons[pageIndex];
    }
    #endregion

    #region UIEvents
	void OnClickClose(tk2dUIItem item)
	{
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup();
	}
    #endregion
}
