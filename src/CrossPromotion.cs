using UnityEngine;

/// <summary>
/// A slot on the last level page of funny packages that shows another series.
/// </summary>
public class CrossPromotion : MonoBehaviour
{
	public PUZZLE_MODE mode;
	public tk2dSprite icon;

	public void Reset()
	{
		switch (mode)
		{
		case PUZZLE_MODE.BRIDGE:
			icon.SetSprite("icon_freepacks_bridge");
			break;
		case PUZZLE_MODE.BRANCH:
			icon.SetSprite("icon_freepacks_branch");
			break;
		default:
			icon.SetSprite("icon_freepacks");
			break;
		}
	}
}
