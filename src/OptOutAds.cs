/*
 * Shows the targeted-ads opt-out panel, either at first launch or from in-game settings. Show sets
 * the toggle from PriveLio.Platform.IsTargetingAdsAgreed and activates only the page that matches
 * the requested PAGE. Changing the toggle writes the platform flag immediately, and both the OK
 * and close buttons raise the same OnDidAgreeTargetingAds event for BMConsent to handle.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class OptOutAds : MonoBehaviour
{
	public enum PAGE
	{
		/// <summary>
		/// Enum values double as indexes into pages: FIRST_LAUNCH selects pages[0] and
		/// IN_GAME_SETTING selects pages[1].
		/// </summary>
		FIRST_LAUNCH,
		IN_GAME_SETTING
	}

    public System.Action OnDidAgreeTargetingAds;

	[SerializeField]
	private Toggle _toggle;
	
	[SerializeField]
	private GameObject[] pages;

	[SerializeField]
	private GameObject characters;

	[SerializeField]
	private RectTransform outline;

	[SerializeField]
	private RectTransform board;
	
	[SerializeField]
	private Transform closeButton;

	private string advertisingPartnersURL;
	private string privacyPolicyURL;
	
	public void Initialize( BMConsentSetting setting )
	{
		advertisingPartnersURL = setting.advertisingPartnersURL;
		privacyPolicyURL = setting.privacyPolicyURL;

		UpdateUI();
	}
	
	public void Show( PAGE page )
    {
		if( EventSystem.current == null)
		{
			Instantiate(Resources.Load<EventSystem>("EventSystem"));
		}

		_toggle.isOn = PriveLio.Platform.IsTargetingAdsAgreed;
        
        gameObject.SetActive(true);

		// Every page is deactivated except the one whose index equals the enum value; a pages
		// array shorter than the enum leaves nothing shown for the missing page.
		for( int i=0; i<pages.Length; ++i )
		{
			pages[i].SetActive( i == ((int)page) );
		}
    }

	public void Hide ()
	{
		gameObject.SetActive( false );
	}

	public void OnClickAdvertisingNetworksAndTheirPartnersLink()
	{
		Application.OpenURL( advertisingPartnersURL );
	}
	
	public void OnClickHereLink()
	{
		Application.OpenURL( privacyPolicyURL );
	}
	
	/// <summary>
	/// The choice is stored as soon as the toggle changes, so pressing close keeps it just as
	/// pressing OK does.
	/// </summary>
	public void OnClickTargetingAdsToggle( Toggle toggle )
	{
		PriveLio.Platform.IsTargetingAdsAgreed = toggle.isOn;
	}

	public void OnClickOkButton()
	{
		if(OnDidAgreeTargetingAds != null)
        {
			OnDidAgreeTargetingAds();
		}
	}
	
	/// <summary>
	/// Raises the same event as OK, so BMConsent treats closing and confirming the same way.
	/// </summary>
	public void OnClickCloseOptionButton()
	{
		if(OnDidAgreeTargetingAds != null)
        {
			OnDidAgreeTargetingAds();
		}
	}
	
	private void UpdateUI ()
	{
		// Any company other than "privelio" gets the smaller layout without characters.
		if( !Application.companyName.Equals( "privelio" ) )
		{
			closeButton.GetComponent<RectTransform>().anchoredPosition = new Vector3( 220.0f, 180.0f );
			
			characters.SetActive( false );
			
			outline.sizeDelta = new Vector2( 580.0f, 650.0f );
			board.sizeDelta = new Vector2( 560.0f, 630.0f );
		}
	}
}
