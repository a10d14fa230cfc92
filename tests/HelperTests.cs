// The helpers the screens rest on: version comparison, board coordinates and colours kept as strings.
using UnityEngine;
using Xunit;

public class HelperTests
{
	[Fact]
	public void VersionsCompareByNumberWithMissingPiecesAsZero()
	{
		// Missing pieces count as 0 and pieces compare as numbers, so 1.10 is above 1.9.
		Assert.Equal(0, Version.Compare("1.2", "1.2.0"));
		Assert.Equal(1, Version.Compare("1.10", "1.9"));
		Assert.Equal(-1, Version.Compare("1.9", "1.10"));
	}

	[Fact]
	public void BoardCoordinatesRoundTripAndStayInsideTheBoard()
	{
		Coordinate.width = 5;
		Coordinate.height = 6;
		Point point = Coordinate.IndexToPuzzle(7);
		// On a 5-wide board, index 7 is column 7 % 5 = 2 and row 7 / 5 = 1.
		Assert.Equal(new Point(2, 1), point);
		Assert.Equal(7, Coordinate.PuzzleToIndex(point));
		Assert.Equal(point, Coordinate.WorldToPuzzle(Coordinate.PuzzleToWorld(point)));
		// Columns run 0 to 4 and rows 0 to 5 on the 5 by 6 board.
		Assert.True(Coordinate.Contains(new Point(4, 5)));
		Assert.False(Coordinate.Contains(new Point(5, 0)));
		Assert.False(Coordinate.Contains(new Point(0, -1)));
	}

	[Fact]
	public void AColourWrittenAsAStringReadsBack()
	{
		Color color = new Color(0.667f, 0.481f, 0.341f, 1f);
		Assert.Equal("RGBA(0.667, 0.481, 0.341, 1.000)", color.ToString());
		// ToString writes three decimals, and StringToColor reads that string back to the same
		// colour.
		Assert.Equal(color, color.ToString().StringToColor());
	}
}
