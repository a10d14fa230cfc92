using UnityEngine;

/// <summary>
/// A staged roll-out: a feature is on for a stable share of installs. Each install draws its
/// number from 0 to 99 once and keeps it.
/// </summary>
public static class IncrementalUpdate
{
	public static bool IsActive(string key, int percent)
	{
		if (!PlayerPrefs.HasKey("IncrementalUpdate"))
		{
			PlayerPrefs.SetInt("IncrementalUpdate", Random.Range(0, 100));
			PlayerPrefs.Save();
		}
		int install = PlayerPrefs.GetInt("IncrementalUpdate");
		return (install + key.Length * 37) % 100 < percent;
	}
}
