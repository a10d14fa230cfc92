/*
 * One row of the achievement list, showing a package's perfect-clear progress. SetData shows a
 * completed icon when every level is perfect; otherwise it shows one of two gauges. Free packages
 * get a mode-coloured count and sprite, paid ones a fixed colour, and zero progress turns the
 * count grey. The mode comes from three fixed package names, then from the first
 * underscore-separated part of the group ID, and finally from the current mode. Height lets the
 * list stack rows under one another.
 */
using UnityEngine;
using Data;
using PriveLio.Diagnostics;
using System;

public class Objective : MonoBehaviour
{
	[SerializeField]
	tk2dTextMesh packageName;
	[SerializeField]
	TextMesh description;
	[SerializeField]
	GameObject completeIcon;
	[SerializeField]
	GameObject newIcon;
	[SerializeField]
	BMGauge freePackGauge;
	[SerializeField]
	BMGauge purchasedPackGauge;
	[SerializeField]
	GameObject background;

	[SerializeField]
	PackageProgress freePackSprite;
	[SerializeField]
	PackageProgress purchasedPackSprite;

	/// <summary>
	/// Whichever of the two gauges SetData picked most recently.
	/// </summary>
	BMGauge bmGauge;
	public Data.Package package;

	public float Height
	{
		get { return background.renderer.bounds.size.y; }
	}

	public void DoDataExchange()
	{
	}

	public void SetData(Data.Package _package, bool isNew)
	{
		package = _package;
		packageName.text = PackageHelper.Title(package) + " Perfect Clear";
		packageName.Commit();		

		string colorS = string.Empty;
		float percent = PackageHelper.PerfectClearPercent(package);

		// A percent of 1 or more means every level is perfect, so both gauges are hidden and the
		// complete icon is shown.
		if (percent >= 1.0f)
		{
			colorS = "#faad25ff";
			completeIcon.SetActive(true);
			freePackGauge.gameObject.SetActive(false);
			purchasedPackGauge.gameObject.SetActive(false);
		}
		else
		{
			
			if (PackageHelper.IsFree(package))
			{
				PUZZLE_MODE mode = GetModeByPackage();

				colorS = GetPerfectColorByMode(mode);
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

			// Checked after the mode colour is chosen, so grey overrides it when nothing is
			// perfect yet.
			if(percent == 0f)
			{
				colorS = "#656b70ff";
			}
			bmGauge.Percent = percent;
			completeIcon.SetActive(false);
			bmGauge.gameObject.SetActive(true);			
		}

		// The count shown is perfect levels out of all levels, not cleared levels.
		description.text = string.Format("You completed  <b><color={0}>{1}</color>/{2}</b>  levels.", colorS, PackageHelper.PerfectCount(package), PackageHelper.LevelCount(package));
		newIcon.SetActive(isNew);
	}

	PUZZLE_MODE GetModeByPackage()
	{
		PUZZLE_MODE mode;
		// For a group ID such as "jump_1", Split('_')[0] gives "jump", which maps to BRIDGE.
		if (package.name == "funny_branch")
			mode = PUZZLE_MODE.BRANCH;
		else if (package.name == "funny_bridge")
			mode = PUZZLE_MODE.BRIDGE;
		else if (package.name == "funny_classic")
			mode = PUZZLE_MODE.CLASSIC;
		else if (PackageHelper.GroupID(package).Split('_')[0] == "jump")
			mode = PUZZLE_MODE.BRIDGE;
		else if (PackageHelper.GroupID(package).Split('_')[0] == "branch")
			mode = PUZZLE_MODE.BRANCH;
		else if (PackageHelper.GroupID(package).Split('_')[0] == "classic")
            mode = PUZZLE_MODE.CLASSIC;
        else
            mode = PackageHelper.currentMode;
		return mode;
	}

	string GetPerfectColorByMode(PUZZLE_MODE mode)
	{
		// Modes outside the three cases keep this starting colour.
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

	/// <summary>
	/// Returns the leading digits of names, or the first character when it does not start with a
	/// digit. For example, "12ab" gives "12", "ab" gives "a" and "" gives "".
	/// </summary>
	string GetTitle(string names)
	{
		Debugger.Assert(names != null);

		string _ret = string.Empty;
		string _text = string.Empty;

		foreach (char ch in names)
		{
			if (Char.IsDigit(ch))
			{
				_ret += ch;
			}
			else
			{
				_text = string.Empty + ch;
				break;
			}
		}
		return _ret != string.Empty? _ret: _text;
	}


}
