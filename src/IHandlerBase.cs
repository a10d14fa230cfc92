using UnityEngine;

/// <summary>
/// Every screen handler: the data is read into the screen before it is entered.
/// </summary>
public interface IHandlerBase
{
	void DoDataExchange();
}

public interface IGameScene
{
	void OnEnterScene(object param);
	void OnLeaveScene();
}

public interface IPopupWnd
{
	void OnEnterPopup(object param);
	void OnLeavePopup();
}

public interface IUIOverlay
{
	void OnEnterUIOveray(object param);
	void OnLeaveUIOveray();
}

/// <summary>
/// Told by a tk2dUIScrollPage when its page changes and when each page is laid out.
/// </summary>
public interface IScrollPage
{
	void OnChangedPage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
	void OnUpdatePage(tk2dUIScrollPage scrollPage, GameObject page, int pageIndex);
}

/// <summary>
/// Told by a tk2dUIScrollPage for each level slot of a page; enable false hides the slot.
/// </summary>
public interface IScrollLevel
{
	void OnUpdateLevel(tk2dUIScrollPage scrollPage, GameObject level, int pageIndex, int levelIndex, out bool enable);
}
