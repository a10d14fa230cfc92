namespace Data
{
	/// <summary>
	/// A package's levels and the titles of its level pages (30 levels a page).
	/// </summary>
	public class LevelTables
	{
		public Page[] pages = new Page[0];
		public Level[] levels = new Level[0];

		public class Page
		{
			public string title;
		}

		/// <summary>
		/// Whether every level is cleared; false when there are none.
		/// </summary>
		public bool IsClear()
		{
			foreach (Level level in levels)
			{
				if (level.record.best <= 0)
				{
					return false;
				}
			}
			return levels.Length > 0;
		}

		/// <summary>
		/// Whether every level is cleared with full stars; false when there are none.
		/// </summary>
		public bool IsPerfect()
		{
			foreach (Level level in levels)
			{
				if (level.record.best <= 0 || level.CountStar(level.record.best) < Const.MAX_STAR_COUNT)
				{
					return false;
				}
			}
			return levels.Length > 0;
		}
	}
}
