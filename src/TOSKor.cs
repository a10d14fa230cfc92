/*
 * Korean terms popup that needs two separate toggles, terms of service and personal data
 * protection, both turned on. Once both are on it stores the BM_TermsAgree key that
 * BMConsent.IsTermsAgreed checks and raises OnDidAgreedAllTOSKor.
 */
using UnityEngine;
using UnityEngine.UI;

public class TOSKor : MonoBehaviour
{
    public System.Action OnDidAgreedAllTOSKor;

	[SerializeField]
	private Text termsOfServicesLabel;
	
	private bool isTermsOfService;
	private bool isProtectionPolicy;
	
	public void Initialize( BMConsentSetting setting )
	{
		// The label's prefab text is used as a composite format string: {0} takes the company
		// name, {1} the privacy policy URL, and {2} and {3} both take the CRM email.
		termsOfServicesLabel.text = string.Format( termsOfServicesLabel.text, setting.companyDisplayName,
			                                                                  setting.privacyPolicyURL,
				                                                              setting.emailAddressForCRM,
				                                                              setting.emailAddressForCRM );
	}
	
	public void Show()
	{
		gameObject.SetActive( true );
	}
	
	public void Hide()
	{
		gameObject.SetActive( false );
	}
	
	public void OnClickTermsOfServiceButton( Toggle toggle )
	{
		isTermsOfService = toggle.isOn;

		CheckAgreement();
	}
	
	public void OnClickProtectionPolicyButton( Toggle toggle )
	{
		isProtectionPolicy = toggle.isOn;

		CheckAgreement();
	}

	private void CheckAgreement()
	{
		// Runs after every toggle change; turning one toggle off again only stops the event from
		// firing and does not remove a key that was already saved.
		if( isTermsOfService && isProtectionPolicy )
		{
			PlayerPrefs.SetInt( "BM_TermsAgree", 1 );
			PlayerPrefs.Save();
			
			if(OnDidAgreedAllTOSKor != null)
            {
				OnDidAgreedAllTOSKor();
			}
		}
	}
}
