/*
 * Worldwide terms popup with links to the terms of service and privacy policy. Accepting sets
 * PriveLio.Platform.IsGDPRAgreed and raises OnDidAcceptTOSWorld for BMConsent. The close button
 * does not dismiss the popup; it only opens a mini popup. Initialize copies the URLs from the
 * settings asset and shrinks the layout for any company other than "privelio".
 */
using UnityEngine;

public class TOSWorld : MonoBehaviour
{
	public System.Action OnDidAcceptTOSWorld;
    
	[SerializeField]
	private GameObject miniPopup;

	[SerializeField]
	private GameObject characters;

	[SerializeField]
	private RectTransform outline;

	[SerializeField]
	private RectTransform board;

	[SerializeField]
	private Transform closeButton;
	
	private string termsOfServiceURL;
	private string privacyPolicyURL;
	
	/// <summary>
	/// Every time the popup becomes active, the mini popup starts hidden.
	/// </summary>
	void OnEnable()
	{
		miniPopup.SetActive( false );
	}

	public void Initialize( BMConsentSetting setting )
	{
		termsOfServiceURL = setting.termsOfServiceURL;
		privacyPolicyURL = setting.privacyPolicyURL;
		
		UpdateUI();
	}
	
	public void Show()
	{
		gameObject.SetActive( true );
	}
	
	public void Hide()
	{
		gameObject.SetActive( false );
	}
	
	public void OnClickTermsOfSercvicesLink()
	{
		Application.OpenURL( termsOfServiceURL );
	}
	
	public void OnClickPrivacyPolicyLink()
	{
		Application.OpenURL( privacyPolicyURL );
	}
	
	public void OnClickAcceptButton()
    {
		// The agreement is stored before the event is raised, so BMConsent.Begin skips this popup
		// on later runs.
		PriveLio.Platform.IsGDPRAgreed = true;
		
		if(OnDidAcceptTOSWorld != null)
        {
			OnDidAcceptTOSWorld();
		}
	}
	
	/// <summary>
	/// Shows the mini popup rather than raising any event; only accept completes this step.
	/// </summary>
	public void OnClickCloseButton()
    {
		miniPopup.SetActive( true );
	}
	
	public void OnClickMiniPopupCloseButton()
    {
		miniPopup.SetActive( false );
	}
	
	private void UpdateUI ()
	{
		// Any company other than "privelio" gets the compact layout.
		if( !Application.companyName.Equals( "privelio" ) )
		{
			characters.SetActive( false );
			
			outline.sizeDelta = new Vector2( 580.0f, 530.0f );
			board.sizeDelta = new Vector2( 560.0f, 500.0f );
			
			closeButton.localPosition = new Vector3( 270.0f, 250.0f );
		}
	}
}
