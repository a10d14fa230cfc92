using Newtonsoft.Json;
using UnityEngine;

namespace Data
{
	/// <summary>
	/// All the game's data: options, the package tables with their records, and what is being
	/// played now. Made by DataContainer, for the data set it has picked.
	/// </summary>
	public class Root
	{
		public Options options;
		public PackageTables packageTables;
		public Package currentPackage;
		public Level currentLevel;
		public Package currentTimeAttackPacakge;
		public Level currentTimeAttackLevel;

		readonly string totalStarsKey;

		/// <summary>
		/// Loads the shipped tables, the records over them and the time attack board size chosen
		/// last.
		/// </summary>
		public Root()
		{
			string postfix = DataContainer<Root>.postfix;
			totalStarsKey = "totalStars." + postfix;

			options = new Options();
			packageTables = PackageTables.Load(postfix);

			Package[] trials = packageTables.trialPackages;
			int index = packageTables.record.trialPackage;
			if (trials.Length > 0)
			{
				currentTimeAttackPacakge = trials[(index >= 0 && index < trials.Length) ? index : 0];
			}
		}

		/// <summary>
		/// The star total kept for the leaderboard. When none is kept (0, as after SetTotalStars(0))
		/// it is counted from the best records of every package's levels.
		/// </summary>
		public int GetTotalStars()
		{
			int total = PlayerPrefs.GetInt(totalStarsKey, 0);
			if (total > 0)
			{
				return total;
			}

			foreach (Package package in packageTables.packages)
			{
				foreach (Level level in package.levelTables.levels)
				{
					if (level.record.best > 0)
					{
						total += level.CountStar(level.record.best);
					}
				}
			}
			return total;
		}

		public void SetTotalStars(int totalStars)
		{
			PlayerPrefs.SetInt(totalStarsKey, totalStars);
			PlayerPrefs.Save();
		}

		/// <summary>
		/// A new record of type T with what PlayerPrefs keeps under key written over it.
		/// </summary>
		internal static T LoadRecord<T>(string key) where T : new()
		{
			T record = new T();
			if (PlayerPrefs.HasKey(key))
			{
				JsonConvert.PopulateObject(PlayerPrefs.GetString(key), record);
			}
			return record;
		}

		/// <summary>
		/// Keeps record under key as JSON and writes PlayerPrefs out.
		/// </summary>
		internal static void SaveRecord(string key, object record)
		{
			PlayerPrefs.SetString(key, JsonConvert.SerializeObject(record));
			PlayerPrefs.Save();
		}
	}
}
