namespace Data
{
	/// <summary>
	/// A global achievement: reached when count levels of all packages are cleared (clear) or
	/// perfectly cleared (perfect), both social achievement IDs.
	/// </summary>
	public class PackageAchievement
	{
		public string clear;
		public string perfect;
		public int count;

		public Record record;

		public class Record
		{
			/// <summary>
			/// Whether each achievement was reported.
			/// </summary>
			public bool isClear = false;
			public bool isPerfect = false;
		}

		string key;

		public void SaveContext()
		{
			Root.SaveRecord(key, record);
		}

		internal void Load(string key)
		{
			this.key = key;
			record = Root.LoadRecord<Record>(key);
		}
	}
}
