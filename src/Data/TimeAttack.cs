namespace Data
{
	/// <summary>
	/// One time limit of a time attack package.
	/// </summary>
	public class TimeAttack
	{
		/// <summary>
		/// The limit in seconds.
		/// </summary>
		public int time;
		public string title;

		public Record record;

		public class Record
		{
			/// <summary>
			/// The most levels cleared within the limit; -1 while never played.
			/// </summary>
			public int count = -1;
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
