namespace PriveLio {
	/// <summary>
	/// The running app's contexts, set by Platform.Init.
	/// </summary>
	public static partial class Context {
		public static PlatformContext	BMPlatform;		// app id, names, store
		public static UncleBillContext	UncleBill;		// item catalogue
	}
}
