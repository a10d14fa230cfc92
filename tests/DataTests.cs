/*
 * Checks the level model and its saved records. It covers how a flow's stored points expand into
 * cells and back, fill counts, flow links and stars, and that every shipped level's flows cover
 * its board. It also checks that records written with SaveContext come back after a restart. The
 * constructor gives each test an empty folder and the NEW data set. Restart reloads PlayerPrefs
 * and picks a data set before Data is read, and that order keeps NEW and OLD records apart.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using UnityEngine;
using Xunit;

/// <summary>
/// The data model: level format, shipped levels, records in PlayerPrefs and package statistics.
/// </summary>
[Collection("Game")]
public class DataTests : IDisposable
{
	readonly string folder = Path.Combine(Path.GetTempPath(), "drawline-test-" + Guid.NewGuid().ToString("N"));

	public DataTests()
	{
		Application.persistentDataPath = folder;
		PlayerPrefs.Reload();
		PriveLio.Platform.Init();
		DataContainer<Root>.SetPostfix("NEW");
	}

	public void Dispose()
	{
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}
	}

	/// <summary>
	/// Cells in flows are indices x + y * width, so on a 3-wide board cell 5 is (2,1).
	/// </summary>
	static Level Board(int width, int height, params byte[][] flows)
	{
		return new Level { width = width, height = height, flows = flows };
	}

	/// <summary>A new start: the data is read again from the files.</summary>
	static Root Restart(string dataSet = "NEW")
	{
		PlayerPrefs.Reload();
		DataContainer<Root>.SetPostfix(dataSet);
		return DataContainer<Root>.Data;
	}

	// Level format

	[Fact]
	public void DecompressThenCompressGivesStoredPoints()
	{
		Level level = Board(3, 3, new byte[] { 0, 2, 8, 6 });
		List<Point> cells = level.DeCompress(level.flows[0]);
		// The stored corners 0, 2, 8, 6 expand along straight runs: 0-1-2, then down 2-5-8, then
		// 8-7-6.
		Assert.Equal(new[] { 0, 1, 2, 5, 8, 7, 6 }, cells.Select(p => p.x + p.y * 3));
		Assert.Equal(level.ToListPoint(level.flows[0]), level.Compress(cells));
	}

	[Fact]
	public void GetFlowFindsEitherEndAndNullAcrossFlows()
	{
		Level level = Board(3, 2, new byte[] { 0, 2 }, new byte[] { 3, 5 });
		// Endpoints match in either order; endpoints of two different flows give null.
		Assert.Same(level.flows[0], level.GetFlow(new Point(0, 0), new Point(2, 0)));
		Assert.Same(level.flows[0], level.GetFlow(new Point(2, 0), new Point(0, 0)));
		Assert.Null(level.GetFlow(new Point(0, 0), new Point(2, 1)));
	}

	[Fact]
	public void GetFillCountCountsBridgeCellTwice()
	{
		Level level = Board(3, 3, new byte[] { 3, 5 }, new byte[] { 1, 7 });
		level.bridge = new byte[] { 4 };
		level.block = new byte[] { 0, 2, 6, 8 };
		// Blocks fill the corners, leaving cells 1, 3, 4, 5 and 7; both flows cross the bridge at
		// 4, so 5 cells count as 6.
		Assert.Equal(6, level.GetFillCount());
	}

	[Fact]
	public void IsFlowLinkOnlyForChainedFlows()
	{
		// Linked when the second flow starts where the first ends; ending on the same cell, or
		// sharing none, is not linked.
		Assert.True(Board(3, 1, new byte[] { 0, 1 }, new byte[] { 1, 2 }).IsFlowLink());
		Assert.False(Board(3, 1, new byte[] { 0, 1 }, new byte[] { 2, 1 }).IsFlowLink());
		Assert.False(Board(3, 2, new byte[] { 0, 2 }, new byte[] { 3, 5 }).IsFlowLink());
	}

	[Fact]
	public void CountStarIsThreeUpToOneMovePerFlow()
	{
		Level level = Board(3, 2, new byte[] { 0, 2 }, new byte[] { 3, 5 });
		// Two flows: 2 moves is one per flow and gives 3 stars; one more move drops below 3, and
		// even 100 keeps at least 1.
		Assert.Equal(3, level.CountStar(2));
		Assert.True(level.CountStar(3) < 3);
		Assert.True(level.CountStar(100) >= 1);
	}

	// Shipped data

	[Theory]
	[InlineData("drawlineclassic")]
	[InlineData("drawlinebranch")]
	[InlineData("drawlinebridge")]
	public void ShippedLevelsAreSolvedByTheirFlows(string appId)
	{
		PriveLio.Context.BMPlatform.appID = appId;
		PackageTables tables = Restart("OLD").packageTables;
		Assert.Equal(2, tables.achievements.Length);
		Assert.Equal(3, tables.trialPackages.Length);
		Assert.All(tables.trialPackages, package => Assert.Equal(3, package.timeAttack.Length));
		var levels = tables.packages.Concat(tables.trialPackages).SelectMany(package => package.levelTables.levels).ToList();
		Assert.Contains(levels, level => level.IsFlowLink());
		foreach (Level level in levels)
		{
			// cover counts the flows passing through each cell, holes the flow ends sitting in it.
			int[] cover = new int[level.width * level.height];
			int[] holes = new int[cover.Length];
			foreach (byte[] flow in level.flows)
			{
				List<Point> cells = level.DeCompress(flow);
				Assert.Equal(level.ToListPoint(flow), level.Compress(cells));
				for (int i = 0; i < cells.Count; i++)
				{
					cover[cells[i].x + cells[i].y * level.width]++;
					// Each step of the expanded path moves to an adjacent cell.
					Assert.True(i == 0 || Math.Abs(cells[i].x - cells[i - 1].x) + Math.Abs(cells[i].y - cells[i - 1].y) == 1);
				}
				holes[flow[0]]++;
				holes[flow[flow.Length - 1]]++;
			}

			// A cell holding the holes of several flows is in each of them.
			int expected = 0;
			for (int cell = 0; cell < cover.Length; cell++)
			{
				// Block cells expect 0, bridge and cross cells 2, and any other cell 1 or one per
				// flow end in it, e.g. 3 for a cell holding three ends.
				int times = Has(level.block, cell) ? 0 : Has(level.bridge, cell) || Has(level.cross, cell) ? 2 : Math.Max(1, holes[cell]);
				Assert.Equal(times, cover[cell]);
				expected += times;
			}
			Assert.Equal(expected, level.GetFillCount());
		}
	}

	static bool Has(byte[] cells, int cell)
	{
		// A null array holds no cells.
		return null != cells && Array.IndexOf(cells, (byte)cell) >= 0;
	}

	// Records

	[Fact]
	public void SavedRecordIsThereAfterLoadingAgain()
	{
		Root data = DataContainer<Root>.Data;
		// A fresh install starts the first time-attack record's count at -1.
		Assert.Equal(-1, data.currentTimeAttackPacakge.timeAttack[0].record.count);
		data.packageTables.packages[0].levelTables.levels[1].record.best = 7;
		data.packageTables.packages[0].levelTables.levels[1].SaveContext();
		data.options.record.label = true;
		data.options.SaveContext();
		data.packageTables.record.trialPackage = 2;
		// Each record is written by the SaveContext of the object that holds it.
		data.packageTables.SaveContext();

		data = Restart();
		Assert.Equal(7, data.packageTables.packages[0].levelTables.levels[1].record.best);
		Assert.True(data.options.record.label);
		Assert.True(PlayerPrefs.HasKey("options"));
		// A saved trialPackage of 2 brings back the trial package named 7x7 as the current one.
		Assert.Same(data.packageTables.GetTrialPackageByName("7x7"), data.currentTimeAttackPacakge);
	}

	[Fact]
	public void NewAndOldDataSetsKeepRecordsApart()
	{
		Package package = DataContainer<Root>.Data.packageTables.packages[0];
		package.record.page = 1;
		package.SaveContext();
		Assert.DoesNotContain(DataContainer<Root>.Data.packageTables.packages, p => p.name.Contains("_old"));

		Root old = Restart("OLD");
		Assert.Contains(old.packageTables.packages, p => p.name.Contains("_old"));
		// OLD keeps its own records: NEW's page 1 is not seen here, and OLD's page 2 does not
		// change NEW.
		Assert.Equal(0, old.packageTables.packages[0].record.page);
		old.packageTables.packages[0].record.page = 2;
		old.packageTables.packages[0].SaveContext();

		Assert.Equal(1, Restart("NEW").packageTables.packages[0].record.page);
	}

	[Fact]
	public void SyncStatisticsCountsClearedAndPerfectLevels()
	{
		Package package = DataContainer<Root>.Data.packageTables.packages[0];
		Level[] levels = package.levelTables.levels;
		levels[0].record.best = levels[0].flows.Length;
		// Level 0 is solved in one move per flow and level 1 in three per flow, for 4 stars in
		// all; after a restart that reads as 2 cleared, a score of 2 and 1 perfect.
		levels[1].record.best = levels[1].flows.Length * 3;
		package.SyncStatistics();
		Assert.Equal(4, DataContainer.Data.GetTotalStars());

		package = Restart().packageTables.packages[0];
		Assert.Equal(2, package.record.countClear);
		Assert.Equal(2, package.record.scoreCurrent);
		Assert.Equal(1, package.record.countPerfect);
	}
}
