/*
 * A static switch between the two puzzle types, stored as a private enum, together with shared
 * edge and background colours.
 */
using UnityEngine;

public class PuzzleInfo
{
	enum PuzzleType
	{
		FLOW_LINE  = 0,
		FLOW_LINK,
	}
	
	private static PuzzleType puzzleType = PuzzleType.FLOW_LINE;
	public static bool IsFlowLink
	{
		get
		{
			return puzzleType == PuzzleType.FLOW_LINK;
		}
		set
		{
			puzzleType = value ? PuzzleType.FLOW_LINK : PuzzleType.FLOW_LINE;
		}
	}
	
    public static Color EdgeColor = new Color32(220, 220, 220, 255);
    public static Color CellBgColor = new Color32(249, 249, 249, 255);
}
