/// <summary>
/// Holds the game's data, loaded once on first use. SetPostfix picks the data set ("NEW" or
/// "OLD"); each set keeps its records apart, and picking one drops what was loaded, so the next
/// read loads it afresh (as on a new start).
/// </summary>
public static class DataContainer<T> where T : class, new()
{
	static T data;

	/// <summary>
	/// The data set in use; T reads it while it loads.
	/// </summary>
	internal static string postfix = "NEW";

	public static T Data
	{
		get
		{
			if (null == data)
			{
				data = new T();
			}
			return data;
		}
	}

	public static void SetPostfix(string postfix)
	{
		DataContainer<T>.postfix = postfix;
		data = null;
	}
}

/// <summary>
/// Short form of DataContainer&lt;Data.Root&gt;.
/// </summary>
public static class DataContainer
{
	public static global::Data.Root Data
	{
		get { return DataContainer<global::Data.Root>.Data; }
	}
}
