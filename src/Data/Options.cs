namespace Data
{
	/// <summary>
	/// The player's settings and first-time flags, kept under the PlayerPrefs key "options" for
	/// both data sets (Director takes that key as the sign of an earlier install).
	/// </summary>
	public class Options
	{
		const string key = "options";

		public Record record;

		public class Record
		{
			public bool sfx = true;
			public bool label = false;
			public bool blink = true;
			public bool isOpenHiddenMode = false;
			public bool isFirstHiddenMode = true;
			/// <summary>
			/// The PUZZLE_MODE name of the mode last played; empty at first.
			/// </summary>
			public string lastMode = string.Empty;
			public bool isFirstNewAchievement = true;
			public bool isTurnMode = false;
			public bool isFirstLaunch = true;
			public bool isFirstBridge = true;
			public bool isFirstBranch = true;
			public bool isFirstBend = true;
			public bool isFirstTimeAttack = true;
			public bool isFirstPackage = true;
			/// <summary>
			/// Whether the update popup (what this update added) is still to be shown.
			/// </summary>
			public bool isFirstUpdate = true;
			public bool isWriteReview = false;
			/// <summary>
			/// When the review prompt was last put off, or "none" before it was ever shown.
			/// </summary>
			public string showReviewPopupDate = "none";
		}

		public Options()
		{
			record = Root.LoadRecord<Record>(key);
		}

		public void SaveContext()
		{
			Root.SaveRecord(key, record);
		}
	}
}
