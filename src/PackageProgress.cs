using UnityEngine;

/// <summary>
/// The icon beside a package's gauge: the series' free pack icon, or the premium one.
/// </summary>
public class PackageProgress : MonoBehaviour
{
	public tk2dSprite icon;

	public void Reset(PUZZLE_MODE mode, bool isFree)
	{
		if (!isFree)
		{
			icon.SetSprite("icon_premium");
		}
		else if (mode == PUZZLE_MODE.BRIDGE)
		{
			icon.SetSprite("icon_freepacks_bridge");
		}
		else if (mode == PUZZLE_MODE.BRANCH)
		{
			icon.SetSprite("icon_freepacks_branch");
		}
		else
		{
			icon.SetSprite("icon_freepacks");
		}
	}
}
