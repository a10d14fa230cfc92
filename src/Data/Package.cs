namespace Data
{
	/// <summary>
	/// One row of the package table: a package of levels, or a header row opening a group (its
	/// name is the group ID, and it has no levels). Time attack packages also carry time limits.
	/// </summary>
	public class Package
	{
		public string name;
		public string display;
		public string description;
		/// <summary>
		/// The number of levels.
		/// </summary>
		public int count;
		/// <summary>
		/// The index in its table (packages or trialPackages).
		/// </summary>
		public int num;
		/// <summary>
		/// The shop item that sells this package's set; null for a free package.
		/// </summary>
		public string iapNew;
		public string packageSetId;
		public string packageSetName;
		/// <summary>
		/// Whether the package starts locked (until the one before it is cleared).
		/// </summary>
		public bool isLocked;
		/// <summary>
		/// Whether each level stays locked until the one before it is cleared.
		/// </summary>
		public bool isAllLevelLocked;
		/// <summary>
		/// Social achievement IDs for clearing and for perfectly clearing every level.
		/// </summary>
		public string clear;
		public string perfect;
		public LevelTables levelTables;
		public TimeAttack[] timeAttack;
		/// <summary>
		/// The time limit being played.
		/// </summary>
		public TimeAttack currentTimeAttack;

		public Record record;

		public class Record
		{
			public bool locked = true;
			/// <summary>
			/// Cleared levels, as shown on the package row.
			/// </summary>
			public int scoreCurrent = 0;
			public int countClear = 0;
			public int countPerfect = 0;
			/// <summary>
			/// The level page shown last.
			/// </summary>
			public int page = 0;
			public bool isShowObjective = false;
			/// <summary>
			/// Whether the clear and perfect achievements were reported.
			/// </summary>
			public bool isClear = false;
			public bool isPerfect = false;
		}

		string key;

		public void SaveContext()
		{
			Root.SaveRecord(key, record);
		}

		internal void Load(int num, string postfix)
		{
			this.num = num;
			key = "package." + name + "." + postfix;
			record = Root.LoadRecord<Record>(key);

			if (null == levelTables)
			{
				levelTables = new LevelTables();
			}
			count = levelTables.levels.Length;
			for (int i = 0; i < count; i++)
			{
				levelTables.levels[i].Load(i, "level." + name + "." + i + "." + postfix);
			}

			if (null != timeAttack)
			{
				foreach (TimeAttack item in timeAttack)
				{
					item.Load("timeAttack." + name + "." + item.time + "." + postfix);
				}
			}
		}
	}
}
