namespace Data
{
	public static class PackageExtentions
	{
		/// <summary>
		/// Counts the package's cleared and perfectly cleared levels into its record and saves it.
		/// The record's isClear and isPerfect stay as they are: AchievementReporter sets them once
		/// it has reported the achievements.
		/// </summary>
		public static void SyncStatistics(this Package package)
		{
			int countClear = 0;
			int countPerfect = 0;
			foreach (Level level in package.levelTables.levels)
			{
				if (level.record.best <= 0)
				{
					continue;
				}

				countClear++;
				if (level.CountStar(level.record.best) == Const.MAX_STAR_COUNT)
				{
					countPerfect++;
				}
			}

			package.record.scoreCurrent = countClear;
			package.record.countClear = countClear;
			package.record.countPerfect = countPerfect;
			package.SaveContext();
		}
	}
}
