using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Pages side by side, PageGap apart, one of them current. The pages are customPages where given,
/// else made under this object. The screen's handler above it hears of page changes (IScrollPage)
/// and, when it is an IScrollLevel, fills levelsPerPage copies of levelMold on each page. A finger
/// drawn sideways across it (its tk2dUIItem) turns one page that way.
/// </summary>
[RequireComponent(typeof(tk2dUIItem))]
public class tk2dUIScrollPage : MonoBehaviour
{
	// A finger moved farther sideways than this share of the screen's width is a swipe.
	const float SwipeShare = 0.1f;

	public GameObject[] customPages;
	public GameObject levelMold;
	public int levelsPerPage = 30;
	public float PageGap = 10f;

	private int pageIndex = 0;
	private int pageCount = 0;
	private readonly List<GameObject> pages = new List<GameObject>();
	private readonly Dictionary<GameObject, List<GameObject>> levels = new Dictionary<GameObject, List<GameObject>>();
	private tk2dUIItem finger;
	private Vector2 downAt;

	void Awake()
	{
		if (levelMold != null)
		{
			levelMold.SetActive(false);
		}
		finger = GetComponent<tk2dUIItem>();
		finger.OnDown += () => downAt = finger.Touch.position;
		finger.OnRelease += OnSwipe;
	}

	void OnSwipe()
	{
		float moved = finger.Touch.position.x - downAt.x;
		if (Mathf.Abs(moved) > Screen.width * SwipeShare)
		{
			ChangePage(pageIndex + (moved < 0 ? 1 : -1), true, 0.25f);
		}
	}

	public int PageIndex
	{
		get { return pageIndex; }
	}

	public int PageCount
	{
		get { return pageCount; }
		set
		{
			pageCount = value;
			pageIndex = Mathf.Clamp(pageIndex, 0, Mathf.Max(0, pageCount - 1));
		}
	}

	T FindHandler<T>() where T : class
	{
		for (Transform t = transform; t != null; t = t.parent)
		{
			foreach (MonoBehaviour mb in t.GetComponents<MonoBehaviour>())
			{
				if (mb is T)
				{
					return mb as T;
				}
			}
		}
		return null;
	}

	GameObject Page(int index)
	{
		if (customPages != null && index < customPages.Length && customPages[index] != null)
		{
			return customPages[index];
		}
		while (pages.Count <= index)
		{
			GameObject page = new GameObject("Page" + pages.Count);
			page.transform.parent = transform;
			pages.Add(page);
		}
		return pages[index];
	}

	/// <summary>
	/// Makes page index current (clamped to the pages there are), shows only the first PageCount
	/// pages, lays them out and tells the handler; animate and time are how long a swipe would take
	/// on screen.
	/// </summary>
	public void ChangePage(int index, bool animate, float time)
	{
		pageIndex = Mathf.Clamp(index, 0, Mathf.Max(0, pageCount - 1));
		IScrollPage pageHandler = FindHandler<IScrollPage>();
		IScrollLevel levelHandler = FindHandler<IScrollLevel>();
		int made = Mathf.Max(pages.Count, customPages != null ? customPages.Length : 0);
		for (int i = 0; i < made; i++)
		{
			Page(i).SetActive(i < pageCount);
		}
		for (int i = 0; i < pageCount; i++)
		{
			GameObject page = Page(i);
			page.transform.localPosition = new Vector3((i - pageIndex) * PageGap, 0, 0);
			if (levelHandler != null && levelMold != null)
			{
				UpdateLevels(levelHandler, page, i);
			}
			if (pageHandler != null)
			{
				pageHandler.OnUpdatePage(this, page, i);
			}
		}
		if (pageHandler != null && pageCount > 0)
		{
			pageHandler.OnChangedPage(this, Page(pageIndex), pageIndex);
		}
	}

	void UpdateLevels(IScrollLevel handler, GameObject page, int index)
	{
		List<GameObject> slots;
		if (!levels.TryGetValue(page, out slots))
		{
			slots = new List<GameObject>();
			for (int i = 0; i < levelsPerPage; i++)
			{
				GameObject slot = Instantiate(levelMold);
				slot.name = "Level" + (index * levelsPerPage + i + 1);
				slot.transform.parent = page.transform;
				slots.Add(slot);
			}
			levels[page] = slots;
		}
		for (int i = 0; i < slots.Count; i++)
		{
			bool enable;
			slots[i].SetActive(true);
			handler.OnUpdateLevel(this, slots[i], index, index * levelsPerPage + i, out enable);
			slots[i].SetActive(enable);
		}
	}
}
