using System;
using Newtonsoft.Json;
using UnityEngine;

namespace Data
{
	/// <summary>
	/// The shipped table (Resources/packageTables.json): the package list in display order, where
	/// header rows open the groups PackageHelper makes, the time attack packages and the global
	/// achievements.
	/// </summary>
	public class PackageTables
	{
		public Package[] packages = new Package[0];
		public Package[] trialPackages = new Package[0];
		public PackageAchievement[] achievements = new PackageAchievement[0];

		public Record record;

		public class Record
		{
			/// <summary>
			/// Index of the time attack package (board size) chosen last.
			/// </summary>
			public int trialPackage = 0;
		}

		string key;

		public Package GetTrialPackageByName(string name)
		{
			return Array.Find(trialPackages, package => package.name == name);
		}

		public void SaveContext()
		{
			Root.SaveRecord(key, record);
		}

		/// <summary>
		/// Reads the running series' table (Resources/APPID/packageTables) and the records of the
		/// data set postfix over it. Packages named "_old" (the original packages) belong to the OLD
		/// set only.
		/// </summary>
		internal static PackageTables Load(string postfix)
		{
			string path = PriveLio.Context.BMPlatform.appID + "/packageTables";
			TextAsset asset = Resources.Load<TextAsset>(path);
			if (null == asset)
			{
				Debug.LogError("Resources/" + path + " is missing");
			}

			PackageTables tables = JsonConvert.DeserializeObject<PackageTables>(null == asset ? "{}" : asset.text);
			if (postfix != "OLD")
			{
				tables.packages = Array.FindAll(tables.packages, package => !package.name.Contains("_old"));
			}

			tables.key = "packageTables." + postfix;
			tables.record = Root.LoadRecord<Record>(tables.key);

			for (int i = 0; i < tables.packages.Length; i++)
			{
				tables.packages[i].Load(i, postfix);
			}
			for (int i = 0; i < tables.trialPackages.Length; i++)
			{
				tables.trialPackages[i].Load(i, postfix);
			}
			for (int i = 0; i < tables.achievements.Length; i++)
			{
				tables.achievements[i].Load("achievement." + i + "." + postfix);
			}
			return tables;
		}
	}
}
