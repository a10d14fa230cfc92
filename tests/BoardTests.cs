/*
 * Drives the puzzle board end to end: each test builds it with Board.Create, loads a hand-made
 * level or one from the shipped data, draws lines with Board.Drag through cell points and checks
 * clears, fill, moves, cuts, undo, hints, special cells, branches and links. xUnit makes a new
 * instance per test, so the constructor resets the static engine, PlayerPrefs folder and error
 * list, and Dispose resets again and removes the folder. Clear and broken-link events land in two
 * lists that the checks read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The board: flows drawn by dragging on PuzzleCtrl's input area at the screen positions of cells
/// seen through its camera, on the host's board.
/// </summary>
[Collection("Game")]
public class BoardTests : IDisposable
{
	/// <summary>
	/// A GUID per instance keeps each test's saved prefs apart.
	/// </summary>
	readonly string folder = Path.Combine(Path.GetTempPath(), "drawline-test-" + Guid.NewGuid().ToString("N"));
	readonly PuzzleCtrl ctrl;
	readonly List<Cell> cleared = new List<Cell>();
	readonly List<bool> broken = new List<bool>();

	public BoardTests()
	{
		Engine.Reset();
		// Contains keeps a later test's constructor from listing the assembly twice.
		if (!Engine.GameAssemblies.Contains(typeof(PuzzleCtrl).Assembly))
		{
			Engine.GameAssemblies.Add(typeof(PuzzleCtrl).Assembly);
		}
		Application.persistentDataPath = folder;
		PlayerPrefs.Reload();
		PriveLio.Platform.Init();
		DataContainer<Root>.SetPostfix("NEW");
		// So Solve's empty-errors check sees only this test's errors.
		Debug.Errors.Clear();
		ctrl = Board.Create();
		ctrl.onPuzzleClear += cell => cleared.Add(cell);
		ctrl.onBrokenLink += isBroken => broken.Add(isBroken);
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}
	}

	static Level Shipped(string package, Func<Level, bool> which)
	{
		// First throws if the package or a matching level is missing, failing the test at once.
		return DataContainer<Root>.Data.packageTables.packages.First(p => p.name == package).levelTables.levels.First(which);
	}

	Cell At(int index)
	{
		// Row-major: on width 3, index 5 is x 2, y 1.
		return ctrl.map[index % ctrl.width, index / ctrl.width];
	}

	void Drag(Level level, params int[] cells)
	{
		Board.Drag(ctrl, cells.Select(i => new Point(i % level.width, i / level.width)).ToArray());
	}

	void DrawFlow(Level level, byte[] flow)
	{
		Board.Drag(ctrl, level.DeCompress(flow).ToArray());
	}

	/// <summary>Draws every flow of the level's answer, then checks the board is cleared full.</summary>
	void Solve(Level level)
	{
		foreach (byte[] flow in level.flows)
		{
			DrawFlow(level, flow);
		}
		// Steps the game clock a second so anything timed after the last stroke has run before the
		// checks.
		Engine.Wait(1f);
		Point last = level.DeCompress(level.flows[level.flows.Length - 1]).Last();
		Assert.Equal(new[] { ctrl.map[last.x, last.y] }, cleared);
		Assert.Equal(100f, ctrl.CalcPipeRatePercent());
		Assert.True(ctrl.IsComplete());
		Assert.Empty(ctrl.GetNotFilledCells());
		Assert.Empty(Debug.Errors);
	}

	/// <summary>A 3 x 3 board: A joins 0 and 2 along the top row, B runs 3, 4, 5, 8, 7, 6.</summary>
	static Level TwoFlows()
	{
		// Flows keep their ends and turns as row-major indices; {3,5,8,6} turns at 5 and 8 and is
		// drawn as all six cells.
		return new Level { width = 3, height = 3, flows = new[] { new byte[] { 0, 2 }, new byte[] { 3, 5, 8, 6 } } };
	}

	[Fact]
	public void ClassicLevelClearsWhenEveryPairIsDrawn()
	{
		Level level = Shipped("free_1", l => true);
		ctrl.LoadLevel(level);
		Solve(level);
		Assert.Equal(level.flows.Length, ctrl.moveCount);
	}

	[Fact]
	public void JoiningEveryPairWithCellsLeftEmptyIsNotAClear()
	{
		Level level = TwoFlows();
		ctrl.LoadLevel(level);
		Drag(level, 0, 1, 2);
		// B takes the short way, 3 straight down to 6, so both pairs join with 4, 5, 7 and 8
		// empty: the board is complete, but the clear event carries null, not a cell.
		Drag(level, 3, 6);
		Assert.Equal(new Cell[] { null }, cleared);
		Assert.True(ctrl.IsComplete());
		Assert.Equal(new[] { 4, 5, 7, 8 }.Select(At).OrderBy(c => c.name), ctrl.GetNotFilledCells().OrderBy(c => c.name));
		Assert.Equal(2, ctrl.moveCount);
	}

	[Fact]
	public void DraggingThroughAJoinedFlowCutsItAndUndoBringsItBack()
	{
		Level level = TwoFlows();
		ctrl.LoadLevel(level);
		DrawFlow(level, level.flows[1]);
		Assert.Equal(1, ctrl.CalcFlowConnectedCount());

		// A goes 0, 1 and down into 4, a cell of B, cutting B there.
		Drag(level, 0, 1, 4);
		Assert.True(broken.Last());
		Assert.Equal(0, ctrl.CalcFlowConnectedCount());
		Assert.False(At(5).IsFilled);
		Assert.True(At(4).IsFilled);

		ctrl.ProcessUndo();
		Assert.Equal(1, ctrl.CalcFlowConnectedCount());
		Assert.True(new[] { 3, 4, 5, 6, 7, 8 }.All(i => At(i).IsFilled));
		Assert.False(At(1).IsFilled);
	}

	[Fact]
	public void HintLaysTheLongestUnsolvedFlowThenUnlocksInput()
	{
		Level level = TwoFlows();
		ctrl.LoadLevel(level);
		// The first hint lays B, the longer flow (six cells to three), and input stays locked
		// until a second passes.
		Assert.True(ctrl.ProcessHint());
		Assert.True(ctrl.Lock);
		Engine.Wait(1f);
		Assert.False(ctrl.Lock);
		Assert.True(new[] { 3, 4, 5, 6, 7, 8 }.All(i => At(i).IsFilled));
		Assert.False(At(1).IsFilled);

		Assert.True(ctrl.ProcessHint());
		Engine.Wait(1f);
		Assert.Equal(new[] { At(2) }, cleared);
		Assert.False(ctrl.ProcessHint());
	}

	/// <summary>A 5 x 5 board whose centre cell is special; a line enters it from the left and
	/// tries to go on straight, then (after starting again) to turn up. A block is never entered.</summary>
	[Theory]
	[InlineData(Cell.eType.BRIDGE, true, false)]
	[InlineData(Cell.eType.BEND, false, true)]
	[InlineData(Cell.eType.CROSS, true, true)]
	[InlineData(Cell.eType.BLOCK, false, false)]
	public void SpecialCellsSteerTheLine(Cell.eType type, bool straight, bool turn)
	{
		// 10 and 14 end the middle row, 2 and 22 the middle column, crossing at the centre 12;
		// from 12, cell 13 goes straight on and 7 turns into the column.
		var level = new Level { width = 5, height = 5, flows = new[] { new byte[] { 10, 14 }, new byte[] { 2, 22 } } };
		byte[] centre = { 12 };
		level.bridge = type == Cell.eType.BRIDGE ? centre : null;
		level.bend = type == Cell.eType.BEND ? centre : null;
		level.cross = type == Cell.eType.CROSS ? centre : null;
		level.block = type == Cell.eType.BLOCK ? centre : null;
		ctrl.LoadLevel(level);
		Assert.Equal(type, At(12).type);

		Drag(level, 10, 11, 12, 13);
		Assert.Equal(type != Cell.eType.BLOCK, At(12).IsFilled);
		Assert.Equal(straight, At(13).IsFilled);
		if (type != Cell.eType.BLOCK)
		{
			Drag(level, 10, 11, 12, 7);
			Assert.Equal(turn, At(7).IsFilled);
		}
	}

	[Fact]
	public void LevelsWithSpecialCellsClear()
	{
		Level level = Shipped("jump_1", l => l.bridge != null && l.block != null && l.bend != null && l.cross != null);
		ctrl.LoadLevel(level);
		Solve(level);
	}

	[Fact]
	public void BranchLevelMarksSharedHolesAndClears()
	{
		DataContainer<Root>.Data.options.record.label = true;
		Level level = Shipped("branch_1", l => true);
		ctrl.LoadLevel(level);

		List<byte> ends = level.flows.SelectMany(f => new[] { f[0], f[f.Length - 1] }).ToList();
		// Ends shared by more than one flow: ends 0, 5, 5, 9 give just 5.
		List<int> shared = ends.Distinct().Where(c => ends.Count(e => e == c) > 1).Select(c => (int)c).ToList();
		Assert.Equal(shared.Count, ctrl.GetBranchCount());
		foreach (int index in shared)
		{
			FlowHole dummy = At(index).flowHole;
			Assert.True(dummy.isDummy);
			// the newest hole comes first in the cell, so the labels run from the last flow back
			string labels = string.Concat(Enumerable.Range(0, level.flows.Length).Reverse()
				.Where(f => level.flows[f][0] == index || level.flows[f][level.flows[f].Length - 1] == index)
				.Select(f => (char)('A' + f)));
			// Flows 0 and 2 ending here would give 2 then 0, so CA.
			Assert.Equal(labels, dummy.textLabel.text);
		}
		WindMill mill = ctrl.GetComponentsInChildren<WindMill>().First();
		Assert.Equal(2, mill.listSprite.Count(s => s.renderer.enabled));
		Assert.Equal("128circle_2piece", mill.listSprite[0].spriteName);

		Solve(level);

		// Two branch cells bring two dummy holes, and the board is complete all the same.
		Level two = Shipped("branch_1", l => l.flows.SelectMany(f => new[] { f[0], f[f.Length - 1] }).GroupBy(c => c).Count(g => g.Count() > 1) == 2);
		// Emptying cleared first lets Solve find this level's one clear alone.
		cleared.Clear();
		ctrl.LoadLevel(two);
		Solve(two);
	}

	[Fact]
	public void LinkLevelRunsFromHoleToHoleInOneDrag()
	{
		Level level = Shipped("free_2", l => l.IsFlowLink());
		ctrl.LoadLevel(level);
		// Chains flows from up to to-1, dropping the first point of each flow after the first:
		// Line(0, 3) is flow 0 plus flows 1 and 2 less their first points.
		List<Point> Line(int from, int to) =>
			Enumerable.Range(from, to - from).SelectMany((f, i) => level.DeCompress(level.flows[f]).Skip(i == 0 ? 0 : 1)).ToList();

		// Only the first number starts a line.
		Board.Drag(ctrl, level.DeCompress(level.flows[2]).Take(2).ToArray());
		Assert.Equal(0, ctrl.moveCount);

		Board.Drag(ctrl, Line(0, 3).ToArray());
		Assert.Equal(3, ctrl.moveCount);
		Assert.Empty(cleared);

		Board.Drag(ctrl, Line(3, level.flows.Length).ToArray());
		Engine.Wait(1f);
		Assert.Equal(level.flows.Length, ctrl.moveCount);
		Assert.Single(cleared);
		Assert.Equal(100f, ctrl.CalcPipeRatePercent());
		Assert.Empty(Debug.Errors);
	}
}
