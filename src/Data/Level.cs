namespace Data
{
	/// <summary>
	/// One board. Cells are given by index, x + y * width. Each flow lists the cells where its
	/// line starts, turns and ends (see LevelExtentions); its first and last are its two holes.
	/// A cell holding the ends of several flows is a branch cell. The special cells: a bridge
	/// takes two lines straight across, a cross two lines any way, a bend one line that turns,
	/// and a block none.
	/// </summary>
	public class Level
	{
		/// <summary>
		/// The index in its package.
		/// </summary>
		public int num;
		public int width;
		public int height;
		public byte[][] flows;
		public byte[] bridge;
		public byte[] block;
		public byte[] bend;
		public byte[] cross;
		/// <summary>
		/// What the fill percentage divides by; PuzzleCtrl sets it from GetFillCount.
		/// </summary>
		public float fillRate;

		public Record record;

		public class Record
		{
			/// <summary>
			/// The fewest moves of a clear; 0 while never cleared.
			/// </summary>
			public int best = 0;
			public bool locked = true;
			/// <summary>
			/// Whether the solution was bought for this level.
			/// </summary>
			public bool solution = false;
		}

		string key;

		public void SaveContext()
		{
			Root.SaveRecord(key, record);
		}

		internal void Load(int num, string key)
		{
			this.num = num;
			this.key = key;
			record = Root.LoadRecord<Record>(key);
		}
	}
}
