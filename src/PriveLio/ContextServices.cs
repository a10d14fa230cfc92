namespace PriveLio {
	//
	// The running app's service contexts, made on first use.
	//
	public static partial class Context {
		static FacebookContext			facebook;
		static SocialPlatformContext	socialPlatform;

		public static FacebookContext Facebook {
			get {
				if(facebook == null) {
					facebook = new FacebookContext();
				}
				return facebook;
			}
		}

		public static SocialPlatformContext SocialPlatformBase {
			get {
				if(socialPlatform == null) {
					socialPlatform = SocialPlatformContext.Load(Platform.SettingsFile);
				}
				return socialPlatform;
			}
		}

		// The ad manager: one object kept across scene loads.
		public static Promotion.AdManager BADManager {
			get { return SingletonMonoBehaviour<Promotion.AdManager>.Instance; }
		}
	}
}
