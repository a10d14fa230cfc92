/*
 * Runs game startup. Awake settles a data-set tag once and passes it to the data container and the
 * event logger. Start then sets the frame rate, scene and input options, subscribes to inventory
 * changes, opens the intro scene, applies the saved sound option, starts ads when needed and logs
 * the hint count and load time.
 */
using Data;

public class Director : UnityEngine.MonoBehaviour
{
    public static bool isApplyAd = false;
    public static bool isVaildRemoveAds = false;
    public static PriveLio.Promotion.Banner banner = null;

    void Awake()
    {
        if (UnityEngine.Application.isEditor == true)
        {
            UnityEngine.Social.Active = Singleton<UnityEngine.SocialPlatforms.PPrefs.PPrefsSocialPlatform>.Instance;
        }

        // The tag is written only once. A save that already has an options key gets OLD, a fresh
        // install gets NEW, and later launches keep whatever was stored.
        if (!UnityEngine.PlayerPrefs.HasKey("DataSet"))
        {
            if (!UnityEngine.PlayerPrefs.HasKey("options"))
            {
                UnityEngine.PlayerPrefs.SetString("DataSet", "NEW");
            }
            else
            {
                UnityEngine.PlayerPrefs.SetString("DataSet", "OLD");
            }
        }

        PriveLio.Platform.Init();

        DataContainer<Data.Root>.SetPostfix(UnityEngine.PlayerPrefs.GetString("DataSet"));
        // Both the container postfix and this log prefix come from the same stored tag, so OLD
        // gives the prefix ".OLD".
        DWATTHelper.Prefix = ("." + UnityEngine.PlayerPrefs.GetString("DataSet"));

        PackageHelper.Init(PriveLio.Context.BMPlatform.appID);

    }

    void Start()
    {
        UnityEngine.Application.targetFrameRate = 60;
        isVaildRemoveAds = false;
        isApplyAd = IncrementalUpdate.IsActive("applyAd", 10);
        Scene.allowOverLap = false;
        Scene.SceneChangeTime = 0.5f;
        UnityEngine.Input.multiTouchEnabled = false;
        Scene.EnableAndroidEscapeEvent = true;

        PriveLio.Wallet.itemChangedCallback += OnMsgItemChange;

        Scene.ChangeTo("IntroScene");

        // Sound is all or nothing: the saved sfx flag maps to a listener volume of 1 or 0.
        float sfx = DataContainer<Data.Root>.Data.options.record.sfx ? 1 : 0;
        UnityEngine.AudioListener.volume = sfx;

        ShowBanner();

        WriteHintDwattLog();

		UnityEngine.Handheld.StopActivityIndicator ();
		DWATTLight.logEvent("LoadCompleteTime", UnityEngine.Time.realtimeSinceStartup.ToString(), "OUT");
    }

    void ShowBanner()
    {
        // Ads start only when the store does not flag the player as rich. OnMsgItemChange tears
        // them down if a later inventory change sets that flag.
        if (PriveLio.Store.UncleBill.IsRich == false)
        {
            PriveLio.Context.BADManager.StartAdManager();
            PriveLio.Context.BADManager.OnAdOpened += OpenedInterstital;
        }
    }

    void OnMsgItemChange(PriveLio.InventoryItem item, int count)
    {
        if (PriveLio.Store.UncleBill.IsRich == true)
        {
            PriveLio.Context.BADManager.DestroyAdManager();
        }
    }

    void OpenedInterstital()
    {
        // Only the first interstitial impression sets the flag. Start resets it to false on each
        // launch.
        if (PriveLio.Context.BADManager.TotalImpressionCount == 1)
        {
            if (isVaildRemoveAds == false)
            {
                isVaildRemoveAds = true;
            }
        }
    }

    void WriteHintDwattLog()
    {
        int hintCount = PriveLio.Wallet.GetItemCount("Hint");
        DWATTHelper.logEvent("HaveHint", hintCount.ToString(), string.Empty);
    }
}
