using UnityEngine;

public enum PLAY_MODE
{
	CLASSIC,
	BRIDGE,
	BRANCH,
	FUNNY_CLASSIC,
	FUNNY_BRIDGE,
	FUNNY_BRANCH,
	TIMEATTACK,
}

/// <summary>
/// One page of the intro's mode pager: the mode it starts, the series behind it and its title.
/// Reset reads both from mode; only the current page is shown full size.
/// </summary>
public class PlayMode : MonoBehaviour
{
	public PLAY_MODE mode;

	public PUZZLE_MODE puzzleMode { get; private set; }
	public string title { get; private set; }

	public void Reset()
	{
		switch (mode)
		{
		case PLAY_MODE.CLASSIC:
		case PLAY_MODE.FUNNY_CLASSIC:
			puzzleMode = PUZZLE_MODE.CLASSIC;
			break;
		case PLAY_MODE.BRIDGE:
		case PLAY_MODE.FUNNY_BRIDGE:
			puzzleMode = PUZZLE_MODE.BRIDGE;
			break;
		case PLAY_MODE.BRANCH:
		case PLAY_MODE.FUNNY_BRANCH:
			puzzleMode = PUZZLE_MODE.BRANCH;
			break;
		default:
			puzzleMode = PackageHelper.currentMode;
			break;
		}

		string name = puzzleMode == PUZZLE_MODE.BRIDGE ? "Jump" : puzzleMode == PUZZLE_MODE.BRANCH ? "Branch" : "Classic";
		if (mode == PLAY_MODE.TIMEATTACK)
		{
			title = "Time Attack";
		}
		else if (mode >= PLAY_MODE.FUNNY_CLASSIC)
		{
			title = "Funny " + name;
		}
		else
		{
			title = name;
		}
	}

	public void SetActive(bool active)
	{
		transform.localScale = Vector3.one * (active ? 1f : 0.6f);
	}
}
