/*
 * Runs a consent flow before the game continues and reports completion through a single static
 * callback. Begin chooses the Korean terms popup or the worldwide terms popup from the device
 * locale, or skips straight to FinishConsent when the matching agreement is already stored. Each
 * popup is instantiated from Resources on first use as a child of the BMConsent singleton and
 * initialized with the shared settings asset. A popup's completion event hides it and leads to
 * FinishConsent, which calls Scene.Unlock to match the Scene.Lock done on entry and then invokes
 * the callback. Worldwide acceptance inside the EU inserts the targeted-ads page before finishing.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using PriveLio;
using PriveLio.Diagnostics;

public class BMConsent : MonoBehaviour
{
	/// <summary>
	/// Static and replaced by every Begin or ShowOptOutAdsSetting call, so only the most recent
	/// caller is notified; FinishConsent skips it when null.
	/// </summary>
	private static System.Action _callback;

	/// <summary>
	/// Popup components stay null until their Show method first runs, and are reused on later
	/// calls.
	/// </summary>
	private TOSWorld tosWorld;
	private TOSKor	 tosKor;
	private OptOutAds optOutAds;

	/// <summary>
	/// Serializes the lazy lookup and creation in Instance.
	/// </summary>
	private static object _lock = new object();

    private static BMConsent _instance;
	private static BMConsentSetting _settingInstance;

    public static BMConsent Instance
    {
        get
        {
            // Resolution order is an existing scene object first, then the "BMConsent" prefab.
            // When more than one BMConsent is found, the first one is returned before the settings
            // asset is loaded.
            lock(_lock)
            {
                if (_instance == null)
                {
                    _instance = (BMConsent)FindObjectOfType(typeof(BMConsent));
                    if (FindObjectsOfType(typeof(BMConsent)).Length > 1)
                    {
                        return _instance;
                    }
                    
                    if (_instance == null)
                    {
                        _instance = Instantiate(Resources.Load<BMConsent>("BMConsent"));
                    }

					if( _settingInstance == null )
					{
						// The settings asset is looked up in Resources by Application.companyName,
						// so each build needs a BMConsentSetting asset with that exact name. It is
						// asserted to have every field filled.
						_settingInstance = Instantiate( Resources.Load<BMConsentSetting>(Application.companyName) );
						
						Debugger.Assert( _settingInstance.DidFillEverything(), "BMConsent : Fill everything!" );
					}
                }
                return _instance;
            }
        }
    }

    public string PubID
    {
        get { return Application.companyName; }
    }

	public static bool IsTermsAgreed
	{
		get {
			// Only the presence of the key counts, not its value; TOSKor.CheckAgreement writes it
			// once both toggles are on.
			return PlayerPrefs.HasKey( "BM_TermsAgree" );
		}
	}

	public static void Begin(System.Action callback)
	{
		// Matched by Scene.Unlock in FinishConsent, whichever path is taken below.
		Scene.Lock();

		// init callback action
		_callback = callback;

		// create new eventsystems
		if( EventSystem.current == null)
		{
			Instantiate(Resources.Load<EventSystem>("EventSystem"));
		}

		// This is a substring test, so any locale ID that contains "KR" anywhere takes the Korean
		// path.
		var isKorean	= PriveLio.NativeInterface.GetCurrentLocaleID ().Contains ("KR") ;

		if (isKorean)
		{
			if (IsTermsAgreed == false)
			{
				Instance.ShowTOSKOR();
			}
			else
			{
				Instance.FinishConsent();
			}
		}
		else
		{
			if( PriveLio.Platform.IsGDPRAgreed == false ) 
			{
				Instance.ShowTOSWorldwide();
			}
			else
			{
				Instance.FinishConsent();
			}
		}	
	}

	/// <summary>
	/// Reopens the opt-out page from in-game settings. The callback may be null, and Instance must
	/// already exist or be created here so that _settingInstance is loaded.
	/// </summary>
	public static void ShowOptOutAdsSetting( System.Action callback = null )
	{
		Scene.Lock();

		_callback = callback;

		Instance.ShowOptOutAds( OptOutAds.PAGE.IN_GAME_SETTING );
	}

	#region TOSKR
	private void ShowTOSKOR()
	{
		if(tosKor == null)
		{
			// Parented to the singleton with worldPositionStays false, so the prefab keeps its
			// local layout.
			tosKor = Instantiate<TOSKor>( Resources.Load<TOSKor>("TOSKor"), transform , false );
			tosKor.Initialize( _settingInstance );
		}

		// OnDidAgreedAllTOSKor removes this handler again once it fires.
		tosKor.OnDidAgreedAllTOSKor += OnDidAgreedAllTOSKor;

		tosKor.Show();
	}
	#endregion

	#region TOSWORLD
	private void ShowTOSWorldwide()
	{
		if( tosWorld == null )
		{
			tosWorld = Instantiate<TOSWorld>( Resources.Load<TOSWorld>("TOSWorld"), transform , false );
			tosWorld.Initialize( _settingInstance );
		}

		tosWorld.OnDidAcceptTOSWorld += OnDidAcceptTOSWorld;

		tosWorld.Show();
	}
	#endregion

	#region OPTOUTADS
	private void ShowOptOutAds( OptOutAds.PAGE page )
	{
		if( optOutAds == null )
		{
			optOutAds = Instantiate<OptOutAds>( Resources.Load<OptOutAds>("OptOutAds"), transform , false );
			optOutAds.Initialize( _settingInstance );
		}
		
		optOutAds.Show( page );
        // Removed again in OnDidAgreeTargetingAds after OK or close is pressed.
        optOutAds.OnDidAgreeTargetingAds += OnDidAgreeTargetingAds;
	}
    #endregion

    #region PRIVATE
    private void OnDidAcceptTOSWorld()
	{
        tosWorld.OnDidAcceptTOSWorld -= OnDidAcceptTOSWorld;

		tosWorld.Hide();
		
		// EU users are first set to agree to targeted ads, so the opt-out page's toggle, which
		// Show reads from this flag, starts on and the user can turn it off.
		if( PriveLio.Platform.IsEU() )
		{
			PriveLio.Platform.IsTargetingAdsAgreed = true;

			ShowOptOutAds( OptOutAds.PAGE.FIRST_LAUNCH );
		}
		else
		{
			FinishConsent();
		}
	}
	
	private void OnDidAgreedAllTOSKor()
	{
        tosKor.OnDidAgreedAllTOSKor -= OnDidAgreedAllTOSKor;

        tosKor.Hide();
		
		FinishConsent();
	}

	private void OnDidAgreeTargetingAds()
	{
        optOutAds.OnDidAgreeTargetingAds -= OnDidAgreeTargetingAds;

        optOutAds.Hide();

		FinishConsent();
	}
	#endregion

	/// <summary>
	/// Every route through the flow ends here, including the early exits in Begin when consent is
	/// already stored.
	/// </summary>
	private void FinishConsent()
	{
		Scene.Unlock();
		
		if(_callback != null )
		{
			_callback();
		}
	}
}
