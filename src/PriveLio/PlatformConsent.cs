using UnityEngine;

namespace PriveLio {
	//
	// The player's consent: the worldwide terms (GDPR) and targeted ads, kept in PlayerPrefs, and
	// whether the device's region is in the EU, where the targeted-ads page follows the terms.
	//
	public static partial class Platform {
		const string GDPRAgreedKey		= "BM_GDPRAgree";
		const string TargetingAdsKey	= "BM_TargetingAdsAgree";

		// The regions the GDPR covers: the EU states and the rest of the EEA, and the UK.
		static readonly string[] EURegions = {
			"AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE",
			"IT", "LV", "LT", "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE",
			"IS", "LI", "NO", "GB",
		};

		// Set once the player accepts the worldwide terms.
		public static bool IsGDPRAgreed {
			get { return PlayerPrefs.GetInt(GDPRAgreedKey, 0) == 1; }
			set {
				PlayerPrefs.SetInt(GDPRAgreedKey, value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}

		// Targeted ads are an opt-out: on until the player switches them off.
		public static bool IsTargetingAdsAgreed {
			get { return PlayerPrefs.GetInt(TargetingAdsKey, 1) == 1; }
			set {
				PlayerPrefs.SetInt(TargetingAdsKey, value ? 1 : 0);
				PlayerPrefs.Save();
			}
		}

		// The region is the last part of the locale ID ("de_DE", "fr-FR"); a locale without one
		// ("en") is taken as outside the EU.
		public static bool IsEU() {
			string locale = NativeInterface.GetCurrentLocaleID() ?? string.Empty;
			int at = locale.LastIndexOfAny(new[] { '_', '-' });
			if(at < 0) {
				return false;
			}
			string region = locale.Substring(at + 1).ToUpperInvariant();
			return System.Array.IndexOf(EURegions, region) >= 0;
		}
	}
}
