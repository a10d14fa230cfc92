// Each series as its own app, started through the host with its app id in the settings: its own
// packages on its own table, its paid sets locked while billing answers unpaid, and the hidden
// mode's packages once its free packages are cleared.
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Data;
using UnityEngine;
using Xunit;

[Collection("Game")]
public class SeriesTests : HostTest
{
	readonly string resources = Application.resourcesPath;

	public override void Dispose()
	{
		Application.resourcesPath = resources;
		base.Dispose();
	}

	/// <summary>Starts the app of the series: the shipped data with appId in its settings.</summary>
	void StartSeries(string appId)
	{
		string copy = Path.Combine(folder, "Resources");
		foreach (string file in Directory.GetFiles(resources, "*", SearchOption.AllDirectories))
		{
			string to = Path.Combine(copy, Path.GetRelativePath(resources, file));
			Directory.CreateDirectory(Path.GetDirectoryName(to));
			File.Copy(file, to);
		}
		string settings = Path.Combine(copy, "settings.json");
		File.WriteAllText(settings, File.ReadAllText(settings).Replace("drawlineclassic", appId));
		Application.resourcesPath = copy;
		FirstStart(Path.Combine(folder, "save"));
	}

	static IEnumerable<string> Lines(string screen, string start) =>
		screen.Split('\n').Where(l => l.StartsWith("  " + start)).Select(l => l.Substring(2 + start.Length));

	[Theory]
	[InlineData("drawlineclassic", 4, "Branch")]
	[InlineData("drawlinebranch", 3, "Classic")]
	[InlineData("drawlinebridge", 2, "Classic")]
	public void ASeriesListsItsOwnPackagesKeepsItsSetsLockedAndOpensTheHiddenMode(string appId, int sets, string hidden)
	{
		Debug.Sink = line => { };
		StartSeries(appId);
		string screen = Host.Do("tap OnClick_turns playAllModes0");
		Assert.Equal(new[] { "Starter", "Regular" }, Lines(screen, "packageName: "));

		screen = Host.Do("tap OnClickPackageStore");
		Assert.Equal(Enumerable.Range(1, sets).Select(i => i.ToString()), Lines(screen, "title: Premium Set "));
		Host.Do("tap OnClickPackage Premium Set 1");
		Host.Do("tap OnClickBuy");
		Assert.False(PackageHelper.GetPackagesByID("premium_packages1_new").Single().IsPurchased());
		Assert.Equal(new[] { "Starter", "Regular" }, Lines(Host.Do("back"), "packageName: "));

		// Every free level cleared but the last, which the player clears.
		List<Package> free = PackageSceneHandler.freePackages;
		Level last = free.Last().levelTables.levels.Last();
		foreach (Level level in free.SelectMany(package => package.levelTables.levels))
		{
			level.record.locked = false;
			level.record.best = level == last ? 0 : level.flows.Length;
			level.SaveContext();
		}
		free.ForEach(package => package.SyncStatistics());
		Host.Do("tap OnClick_Self Regular");
		Host.Do("tap OnClickLevel " + (last.num + 1));
		Host.Do("tap OnClickClose");
		Solve(last);
		Host.Do("tap OnClickNextLevel");
		Assert.Equal("UnlockModePopup", Scene.Popups.Single().name);

		Host.Do("tap OnClickOK");
		screen = Host.Do("tap OnClick_turns playAllModes1");
		Assert.Equal(new[] { hidden }, Lines(screen, "packageName: "));
		Host.Do("tap OnClick_Self " + hidden);
		Host.Do("tap OnClickLevel 1");
		Assert.True(DataContainer.Data.currentPackage.IsHiddenMode());
		Assert.Contains("[ClearPopup]", Solve(DataContainer.Data.currentLevel));
	}
}
