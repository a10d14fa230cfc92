/*
 * Builds the achievement screen from the package table. It skips header rows, the premium group
 * unless that set was purchased, and hidden-mode packages until hidden mode is open, then counts
 * how many of the rest are perfect. A pool of Objective rows, pre-built in Awake and grown on
 * demand, is reused: rows beyond the package count are hidden. Visible rows are stacked downward
 * by their heights, and the total becomes the scroll length. Hidden-mode packages are marked new
 * only on the first visit after hidden mode opens, after which the flag is cleared and saved.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

public class ObjectiveSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	public GameObject label;
	public GameObject contentParent;
	public GameObject objectiveMold;
	public TextMesh objectiveText;

	public tk2dUIScrollableArea scrollableArea;

	float scrollHeight;

	/// <summary>
	/// Pool size built in Awake so the first DoDataExchange usually needs no new rows.
	/// </summary>
	public int prepareUnlockedPackageCount = 71;
	private List<Objective> objectivePackages = new List<Objective>();

	void Awake()
	{
		if (objectivePackages.Count < prepareUnlockedPackageCount)
			CreateObjectivePackage(prepareUnlockedPackageCount - objectivePackages.Count);
	}

	public void DoDataExchange()
	{
		Data.Package[] packages = DataContainer<Data.Root>.Data.packageTables.packages;
		int totalCount = 0;
		int perfectCount = 0;
		List<Data.Package> valuablePackages = new List<Data.Package>();
		bool isPurchasedPremium = PackageHelper.PurchasedPackageNames.Contains("original_premium");
		bool isHiddenMode = DataContainer<Data.Root>.Data.options.record.isOpenHiddenMode;
		bool isFirstNewAchievement = DataContainer<Data.Root>.Data.options.record.isFirstNewAchievement;

		for (int i = 0; i < packages.Length; ++i)
		{
			if (PackageHelper.IsHeader(packages[i]) == true)
				continue;

			if (isPurchasedPremium == false && PackageHelper.GroupID(packages[i]) == "original_premium")
				continue;

			if (isHiddenMode == false && PackageHelper.IsHiddenMode(packages[i]) == true)
				continue;

			valuablePackages.Add(packages[i]);
			totalCount++;

			if (PackageHelper.IsPerfect(packages[i]))
				perfectCount++;
		}

		// The pool only grows; surplus rows are deactivated below instead of destroyed.
		if(objectivePackages.Count<valuablePackages.Count)
			CreateObjectivePackage(valuablePackages.Count - objectivePackages.Count);

		for (int i = 0; i < objectivePackages.Count; ++i)
		{
			// Row i is active only when there is a package i, so the layout loop can pair row i
			// with valuablePackages[i] without going out of range.
			objectivePackages[i].gameObject.SetActive(i< valuablePackages.Count);
		}

		objectiveText.text = string.Format("<color=#ec4d5fff>{0}</color> / {1}", perfectCount, totalCount);

		float height = 0;
		for (int i = 0; i < objectivePackages.Count; ++i)
		{
			if (!objectivePackages[i].gameObject.activeSelf)
				continue;

			// Each row sits below the summed heights of the rows above it.
			objectivePackages[i].transform.localPosition = Vector3.down * height;
			height += objectivePackages[i].Height;

			// The new marker goes only on hidden-mode packages, and only while the first-time flag
			// is still set.
			if(isHiddenMode && isFirstNewAchievement && PackageHelper.IsHiddenMode(valuablePackages[i]))
			{
				objectivePackages[i].SetData(valuablePackages[i], true);
			}
			else
			{
				objectivePackages[i].SetData(valuablePackages[i], false);
			}
			
		}
		scrollableArea.ContentLength = height;

		// Cleared after the rows are filled, so this visit shows the markers and later visits do
		// not.
		if(isHiddenMode && isFirstNewAchievement)
		{
			DataContainer<Data.Root>.Data.options.record.isFirstNewAchievement = false;
			DataContainer<Data.Root>.Data.options.SaveContext();
		}
	}

	void CreateObjectivePackage(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Objective o = (Instantiate(objectiveMold) as GameObject).GetComponent<Objective>();
			o.transform.parent = contentParent.transform;
			objectivePackages.Add(o);
		}
	}

	public void OnEnterScene(object param)
	{
		Messenger<bool>.AddListener("REQUEST_BLUR", OnRequestBlur);

		Scene.ShowOverlay("TopMenuOverlay", "Achievement");
		tk2dCamera cam = Camera.main.GetComponent<tk2dCamera>();
		float cameraHeight = cam.GetOverrideExtents().y;
		// The visible length is the camera extents' y plus the area's local y, minus the banner
		// height in world units.
		cameraHeight += scrollableArea.transform.localPosition.y - BannerHeight.InWorld;
		scrollableArea.VisibleAreaLength = cameraHeight;
	}

	public void OnLeaveScene()
	{
		Messenger<bool>.RemoveListener("REQUEST_BLUR", OnRequestBlur);
		Scene.CloseOverlay("TopMenuOverlay");		
	}

	void OnEscape()
	{
		Sound.Play("sfx3-btn-next", 1f, 1f, false);
		Scene.Back(null);
	}

	void OnRequestBlur(bool enable)
	{
		Scene.SetBlur(Scene.SceneCamera, enable, new Color(0f, 0f, 0f, 0.75f));
	}

}
