/*
 * Lists the free original packages, reusing a pool of PackageRow objects the same way the
 * achievement screen does. Rows are stacked downward by height, and the total sets the scroll
 * length. On the first visit a tutorial popup is shown with the top menu blurred; the flag is then
 * cleared and saved. A row click reaches OnClick_package, which stores the package as current and
 * opens the level scene.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

public class OriginalPackageSceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
	public GameObject packageMold;
	public GameObject contentParent;
	public tk2dUIScrollableArea scrollableArea;

	/// <summary>
	/// Pool size built in Awake before any data is known.
	/// </summary>
	public int preparePackageCount = 14;
	private List<PackageRow> originalPackages = new List<PackageRow>();

	void Awake()
	{
		if (originalPackages.Count < preparePackageCount)
			CreatePackage(preparePackageCount - originalPackages.Count);
	}

	public void DoDataExchange()
	{
		Data.Package[] packages = DataContainer<Data.Root>.Data.packageTables.packages;
		List<Data.Package> originalFreePackages = new List<Data.Package>();
		for (int i = 0; i < packages.Length; ++i)
		{
			// Header rows only open a group and have no levels, so they are never listed.
			if(PackageHelper.IsHeader(packages[i]))
				continue;

			if(PackageHelper.IsFree(packages[i]) && PackageHelper.IsOriginal(packages[i]))
			{
				originalFreePackages.Add(packages[i]);	
			}
		}

		if(originalPackages.Count < originalFreePackages.Count)
			CreatePackage(originalFreePackages.Count - originalPackages.Count);

		for (int i = 0; i < originalPackages.Count; ++i)
		{
			originalPackages[i].gameObject.SetActive(i < originalFreePackages.Count);
		}

		float height = 0;
		for (int i = 0; i < originalPackages.Count; ++i)
		{
			if (!originalPackages[i].gameObject.activeSelf)
				continue;

			originalPackages[i].transform.localPosition = Vector3.down * height;
			height += originalPackages[i].Height;

			originalPackages[i].SetData(originalFreePackages[i], false);
		}
		scrollableArea.ContentLength = height;
	}

	public void OnEnterScene(object param)
	{
		Messenger<bool>.AddListener("REQUEST_BLUR", OnRequestBlur);

		Scene.ShowOverlay("TopMenuOverlay", "Original Free");
		if (DataContainer<Data.Root>.Data.options.record.isFirstPackage)
		{
			// Blurs the top menu while the tutorial popup is open.
			Scene.SendMessage<TopMenuOverlayHandler>("SetBlur", true);
			Scene.ShowPopup("TutorialPackagePopup", null, (result) =>
			{
				// Runs when the popup closes and removes the blur.
				Scene.SendMessage<TopMenuOverlayHandler>("SetBlur", false);
			});
			// Cleared and saved right after the popup is shown, so the tutorial appears on the
			// first visit only.
			DataContainer<Data.Root>.Data.options.record.isFirstPackage = false;
			DataContainer<Data.Root>.Data.options.SaveContext();
		}

		tk2dCamera cam = Camera.main.GetComponent<tk2dCamera>();
		float cameraHeight = cam.GetOverrideExtents().y;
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

	/// <summary>
	/// PackageRow calls this by message on the scene root after its lock check passes.
	/// </summary>
	public void OnClick_package(PackageRow package)
	{
		Sound.Play("sfx3-btn-next", 1f, 1f, false);
		DataContainer<Data.Root>.Data.currentPackage = package.data;
		Scene.ChangeTo("LevelScene", null);
	}

	void CreatePackage(int count)
	{
		for (int i = 0; i < count; i++)
		{
			PackageRow p = (Instantiate(packageMold) as GameObject).GetComponent<PackageRow>();
			// Parented under the content object so the downward offsets set in DoDataExchange are
			// relative to the scrolled content.
			p.transform.parent = contentParent.transform;
			originalPackages.Add(p);
		}
	}

}
