using System;
using UnityEngine;
using Newtonsoft.Json;

namespace PriveLio {
	//
	// The social platform (Social.Active) as the game uses it: sign-in, the leaderboard screen, and
	// the leaderboard ids read from the settings file.
	//
	[Serializable]
	public class SocialPlatformContext {
		[Serializable]
		public class Leaderboard {
			public string	id;
		}

		public Leaderboard[]	leaderboards	= new Leaderboard[0];

		// Signs the local user in; callback (may be null) gets whether that worked.
		public void Authenticate(Action<bool> callback) {
			Social.localUser.Authenticate(delegate(bool success) {
				if(callback != null) {
					callback(success);
				}
			});
		}

		public void ShowLeaderboardUI() {
			Social.ShowLeaderboardUI();
		}

		public static SocialPlatformContext Load(string path) {
			TextAsset asset = Resources.Load<TextAsset>(path);
			if(asset == null) {
				Debug.LogError("SocialPlatformContext : settings not found " + path);
				return new SocialPlatformContext();
			}
			return JsonConvert.DeserializeObject<SocialPlatformContext>(asset.text);
		}
	}
}
