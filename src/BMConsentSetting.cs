/*
 * Holds the per-company texts and links that the consent popups show. BMConsent loads it by
 * company name and asserts that DidFillEverything returns true.
 */
using UnityEngine;

public class BMConsentSetting : ScriptableObject
{
	public string companyDisplayName;
	
	public string termsOfServiceURL;
	public string privacyPolicyURL;
	public string advertisingPartnersURL;

	public string emailAddressForCRM;

    /// <summary>
    /// Returns false as soon as any of the five strings is null or empty, and true only when all of
    /// them have text.
    /// </summary>
    public bool DidFillEverything()
    {
        if (string.IsNullOrEmpty(companyDisplayName))
            return false;

        if (string.IsNullOrEmpty(termsOfServiceURL))
            return false;

        if (string.IsNullOrEmpty(privacyPolicyURL))
            return false;

        if (string.IsNullOrEmpty(advertisingPartnersURL))
            return false;

        if (string.IsNullOrEmpty(emailAddressForCRM))
            return false;

        return true;
    }
}
