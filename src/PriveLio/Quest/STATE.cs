namespace PriveLio.Quest
{
	/// <summary>
	/// A quest's progress, saved as its number: a quest with nothing saved reads as 0 (in
	/// progress), and Quest.State only takes a greater value, so the order is the way forward.
	/// </summary>
	public enum STATE
	{
		INPROGRESS	= 0,
		ACHIEVED	= 1,
		REWARDED	= 2,
	}
}
