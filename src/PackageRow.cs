/*
 * One package row in a package list. SetData stores the package, drops a saved lock once any level
 * is cleared, sets the new marker and refreshes the display. DoDataExchange shows a lock icon
 * first, then a complete icon when all levels are perfect, and otherwise a clear-progress gauge
 * coloured by free/paid status and mode. A click checks the lock against the previous entry in the
 * package table: it unlocks when that entry is fully cleared, or otherwise shows an alert naming
 * it. A click that passes the check is forwarded to the scene root as OnClick_package.
 */
using UnityEngine;
using PriveLio;
using PriveLio.Diagnostics;
using Data;

public class PackageRow : MonoBehaviour
{
	private GameObject parent;

	public Data.Package data;

	[SerializeField]
	tk2dTextMesh description;
	[SerializeField]
	tk2dTextMesh packageName;
	[SerializeField]
	TextMesh score;
	[SerializeField]
	GameObject completeIcon;
	[SerializeField]
	GameObject lockIcon;
	[SerializeField]
	GameObject newIcon;

	[SerializeField]
	BMGauge freePackGauge;
	[SerializeField]
	BMGauge purchasedPackGauge;

	[SerializeField]
	PackageProgress freePackSprite;
	[SerializeField]
	PackageProgress purchasedPackSprite;

	BMGauge bmGauge;

	public GameObject background;

	public float Height
	{
		get { return background.renderer.bounds.size.y; }
	}

	void Awake()
	{
	}

	public void SetData(Data.Package _data, bool isNew = false)
	{
		Debugger.Assert(_data != null);
		data = _data;

		// A package with any cleared level is treated as unlocked; the record is saved only when
		// it changes.
		if(data.isLocked && data.record.locked && data.record.scoreCurrent > 0)
		{
			data.record.locked = false;
			data.SaveContext();
		}

		newIcon.SetActive(isNew);
		DoDataExchange();
	}

	public void DoDataExchange()
	{
		packageName.text = data.display;
		packageName.Commit();
		description.text = data.description;
		description.Commit();

		string colorS = string.Empty;
		float percent = PackageHelper.ClearPercent(data);
		float perfectpercent = PackageHelper.PerfectClearPercent(data);

		// Both the static flag and the saved record must be locked, so packages with isLocked
		// false never show the lock icon.
		if (data.isLocked && data.record.locked)
		{
			lockIcon.SetActive(true);
			completeIcon.SetActive(false);
			freePackGauge.gameObject.SetActive(false);
			purchasedPackGauge.gameObject.SetActive(false);

			colorS = "#656b70ff";
		}
		else if (perfectpercent >= 1.0f)
		{
			colorS = "#faad25ff";
			lockIcon.SetActive(false);
			completeIcon.SetActive(true);
			freePackGauge.gameObject.SetActive(false);
			purchasedPackGauge.gameObject.SetActive(false);
		}
		else
		{

			if (PackageHelper.IsFree(data))
			{
                PUZZLE_MODE mode = GetModeByPackage();

				colorS = GetClearColorByMode(mode);
				freePackSprite.Reset(mode, true);
				bmGauge = freePackGauge;
				purchasedPackGauge.gameObject.SetActive(false);
			}
			else
			{
				PUZZLE_MODE mode = GetModeByPackage();

				colorS = "#32c6ae";
				purchasedPackSprite.Reset(mode, false);
				bmGauge = purchasedPackGauge;
				freePackGauge.gameObject.SetActive(false);
			}

			// Grey overrides the mode or paid colour when no level is cleared yet.
			if (percent == 0f)
			{
				colorS = "#656b70ff";
			}
			bmGauge.Percent = percent;
			lockIcon.SetActive(false);
			completeIcon.SetActive(false);
			bmGauge.gameObject.SetActive(true);
		}

		// Shows cleared levels out of the total, in the colour chosen above.
		score.text = string.Format("<color={0}>{1}</color>/{2}", colorS, data.record.scoreCurrent, data.levelTables.levels.Length);
	}

	PUZZLE_MODE GetModeByPackage()
	{
		PUZZLE_MODE mode;
		if (data.name == "funny_branch")
			mode = PUZZLE_MODE.BRANCH;
		else if (data.name == "funny_bridge")
			mode = PUZZLE_MODE.BRIDGE;
		else if (data.name == "funny_classic")
			mode = PUZZLE_MODE.CLASSIC;
		else if (PackageHelper.GroupID(data).Split('_')[0] == "jump")
			mode = PUZZLE_MODE.BRIDGE;
		else if (PackageHelper.GroupID(data).Split('_')[0] == "branch")
			mode = PUZZLE_MODE.BRANCH;
        else if (PackageHelper.GroupID(data).Split('_')[0] == "classic")
            mode = PUZZLE_MODE.CLASSIC;
        else
            mode = PackageHelper.currentMode;
		return mode;
	}

	string GetClearColorByMode(PUZZLE_MODE mode)
	{
		string result = "#ed4d60ff";

		switch (mode)
		{
			case PUZZLE_MODE.CLASSIC:
				result = "#ed4d60ff";
				break;
			case PUZZLE_MODE.BRANCH:
				result = "#3559aeff";
				break;
			case PUZZLE_MODE.BRIDGE:
				result = "#c661dcff";
				break;
		}
		return result;
	}

	void OnClick_Self(tk2dUIItem obj)
	{
		// With cheats on, the record is unlocked first, so the lock check below is skipped.
		if(Profile.IsEnableCheat)
		{
			data.record.locked = false;
			data.SaveContext();
		}

		// num > 0 is required because the check reads the entry at num - 1; the first package has
		// none before it.
		if (data.isLocked && data.record.locked && data.num > 0)
		{
			var prevData = DataContainer<Data.Root>.Data.packageTables.packages[data.num - 1];
			// The previous package must be fully cleared; for example, 30 of 30 unlocks this one,
			// while 29 of 30 shows the alert.
			if (prevData.record.scoreCurrent == prevData.levelTables.levels.Length)
			{
				data.record.locked = false;
				data.SaveContext();
			}
			else
			{
				Sound.Play("sfx3-btn-next", 1f, 1f, false);

				string display = DataContainer<Data.Root>.Data.packageTables.packages[data.num - 1].display;
				var param = new System.Collections.Generic.Dictionary<string, object>();
				param["type"] = PackageAlertPopupHandler.PACKAGE_ALERT_TYPE.LOCK;
				param["package"] = display;
				Scene.ShowPopup("PackageAlertPopup", param, (close) =>
				{
				});
				// Returning here keeps a locked package from being opened.
				return;
			}
		}

		// The click is passed up to the scene root, which handles it in OnClick_package with this
		// row.
		parent = Scene.FindSceneRoot(obj.transform.parent.gameObject);				
		parent.SendMessage("OnClick_package", this);
	}

	/// <summary>
	/// Same result as Objective.GetTitle: the leading digits, or else the first character; "7x"
	/// gives "7" and "x1" gives "x".
	/// </summary>
	string GetTitle(string names)
	{
		string _ret = string.Empty;
		string _text = string.Empty;

		foreach (char ch in names)
		{
			if (char.IsDigit(ch))
			{
				_ret += ch;
			}
			else
			{
				_text = string.Empty + ch;
				break;
			}
		}
		return _ret != string.Empty ? _ret : _text;
	}
}
