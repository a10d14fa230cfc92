// What the tests that play through the host share: a fresh data folder each, quiet logs put
// back afterwards, and the way to the first level and through a level.
using System;
using System.IO;
using System.Linq;
using Data;
using UnityEngine;
using Xunit;

public abstract class HostTest : IDisposable
{
	protected readonly string folder = Path.Combine(Path.GetTempPath(), "drawline-host-" + Guid.NewGuid().ToString("N"));
	readonly Action<string> sink = Debug.Sink;

	public virtual void Dispose()
	{
		Debug.Sink = sink;
		if (Directory.Exists(folder))
		{
			Directory.Delete(folder, true);
		}
	}

	/// <summary>The first start of an install on the data folder, past the update popup that its
	/// first intro shows.</summary>
	protected static string FirstStart(string dataPath)
	{
		Host.Start(dataPath);
		Assert.Equal("UpdatePopup", Scene.Popups.Single().name);
		return Host.Do("tap OnClickOK");
	}

	/// <summary>From the intro to Starter's first level, with the first-launch tutorial closed.</summary>
	protected static string PlayFirstLevel()
	{
		Host.Do("tap OnClick_turns playAllModes0");
		Host.Do("tap OnClick_Self Starter");
		Host.Do("tap OnClickLevel 1");
		Assert.Equal("TutorialPopup", Scene.Popups.Single().name);
		return Host.Do("tap OnClickClose");
	}

	/// <summary>Draws each flow of the level, the answer in its fewest moves.</summary>
	protected static string Solve(Level level)
	{
		string screen = null;
		foreach (byte[] flow in level.flows)
		{
			screen = Host.Do("drag " + string.Join(" ", level.DeCompress(flow).Select(p => p.x + "," + p.y)));
		}
		return screen;
	}
}
