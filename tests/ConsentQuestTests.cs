// Consent flow (worldwide terms, Korean terms, targeted-ads opt-out) and quests (tracking, the
// achieved banner queue, rewards into the wallet), through the game's own BMConsent and QuestManager.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using PriveLio;
using PriveLio.Quest;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// Joins the Game collection with the other classes that touch the engine, PlayerPrefs and Wallet
/// statics, so none of them run alongside it.
/// </summary>
[Collection("Game")]
public class ConsentQuestTests : IDisposable
{
    /// <summary>
    /// A new folder name per test instance, so each test starts as a fresh install; Dispose removes
    /// it.
    /// </summary>
    readonly string folder = Path.Combine(Path.GetTempPath(), "drawline-consent-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// How many times a consent callback has run; the callbacks given to Begin and
    /// ShowOptOutAdsSetting each add one.
    /// </summary>
    int called;

    public ConsentQuestTests()
    {
        Engine.Reset();
        // The Contains check keeps the game assembly from being listed twice.
        if (!Engine.GameAssemblies.Contains(typeof(BMConsent).Assembly)) Engine.GameAssemblies.Add(typeof(BMConsent).Assembly);
        // Set before PlayerPrefs.Reload and Platform.Init, so both run after the switch to this
        // test's empty folder.
        Application.persistentDataPath = folder;
        PlayerPrefs.Reload();
        Platform.Init();
    }

    public void Dispose()
    {
        while (Scene.IsLocked) Scene.Unlock();
        // Clears the static quest callback and wallet this test left, so the next test does not
        // see them.
        QuestManager.OnAchievedQuest = null;
        Wallet.current = null;
        if (Directory.Exists(folder)) Directory.Delete(folder, true);
    }

    /// <summary>
    /// Finds a shown component of type T, or null; the tests use null to check that a screen was
    /// not opened.
    /// </summary>
    static T Shown<T>() where T : Component => UnityEngine.Object.FindObjectOfType<T>();

    void Begin(string locale)
    {
        // The locale is set before the flow starts because it picks the first screen: de_DE gets
        // the world terms and then the ad opt-out, en_US the world terms alone, and ko_KR the
        // Korean terms.
        Context.BMPlatform.localeID = locale;
        BMConsent.Begin(() => called++);
    }

    [Fact]
    public void WorldwideTermsThenOptOutInTheEUOnly()
    {
        Assert.True(Resources.Load<BMConsentSetting>(Application.companyName).DidFillEverything());
        Begin("de_DE");
        Assert.True(Scene.IsLocked);
        TOSWorld tos = Shown<TOSWorld>();
        Assert.NotNull(tos);
        tos.OnClickAcceptButton();
        // Reloading before the check means the agreement has to be saved, not only held in memory.
        PlayerPrefs.Reload();
        Assert.True(Platform.IsGDPRAgreed);
        Assert.False(tos.gameObject.activeSelf);

        // In the EU the opt-out page follows, opted in; switching off is saved, OK ends the flow.
        OptOutAds optOut = Shown<OptOutAds>();
        Toggle toggle = optOut.GetComponentInChildren<Toggle>();
        Assert.True(toggle.isOn);
        // The first-run opt-out shows page 0; the settings route in
        // AdTrackingSettingIsSavedAndCallsBack shows page 1 instead.
        Assert.True(optOut.transform.Find("pagesGroup/pages0").gameObject.activeSelf);
        Assert.False(optOut.transform.Find("pagesGroup/pages1").gameObject.activeSelf);
        // The callback waits until the opt-out page is closed as well.
        Assert.Equal(0, called);
        toggle.isOn = false;
        // Setting isOn and then calling the handler with the toggle stands for a tap on it.
        optOut.OnClickTargetingAdsToggle(toggle);
        optOut.OnClickOkButton();
        Assert.False(Platform.IsTargetingAdsAgreed);
        Assert.Equal(1, called);
        Assert.False(Scene.IsLocked);
        Assert.False(optOut.gameObject.activeSelf);

        // Outside the EU (a new install) accepting ends the flow at once; a second Begin goes
        // straight to the callback.
        Engine.Reset();
        // A second folder makes this a new install; the finally below deletes it, since Dispose
        // only deletes the first one.
        Application.persistentDataPath = folder + "-us";
        PlayerPrefs.Reload();
        called = 0;
        try
        {
            Begin("en_US");
            Shown<TOSWorld>().OnClickAcceptButton();
            Assert.Equal(1, called);
            Assert.False(Scene.IsLocked);
            Assert.Null(Shown<OptOutAds>());
            Begin("en_US");
            Assert.Equal(2, called);
            Assert.Null(Shown<TOSWorld>());
            Assert.False(Scene.IsLocked);
        }
        finally { Directory.Delete(folder + "-us", true); }
    }

    [Fact]
    public void KoreanTermsNeedBothToggles()
    {
        Begin("ko_KR");
        TOSKor tos = Shown<TOSKor>();
        Assert.Null(Shown<TOSWorld>());
        // Bare toggles carry the on/off state into the handlers.
        Toggle terms = new GameObject("terms").AddComponent<Toggle>();
        Toggle privacy = new GameObject("privacy").AddComponent<Toggle>();

        terms.isOn = true;
        tos.OnClickTermsOfServiceButton(terms);
        // Terms on, then off again, then privacy on: both must be on at the same moment, so
        // nothing is agreed yet.
        terms.isOn = false;
        tos.OnClickTermsOfServiceButton(terms);
        privacy.isOn = true;
        tos.OnClickProtectionPolicyButton(privacy);
        Assert.False(BMConsent.IsTermsAgreed);
        Assert.Equal(0, called);
        Assert.True(Scene.IsLocked);

        terms.isOn = true;
        // Terms on while privacy is still on completes it: one callback, the lock released and the
        // screen hidden.
        tos.OnClickTermsOfServiceButton(terms);
        Assert.True(BMConsent.IsTermsAgreed);
        Assert.Equal(1, called);
        Assert.False(Scene.IsLocked);
        Assert.False(tos.gameObject.activeSelf);
    }

    [Fact]
    public void AdTrackingSettingIsSavedAndCallsBack()
    {
        Context.BMPlatform.localeID = "en_US";
        // Opened from settings rather than from the first-run flow, so the other page of the
        // screen shows.
        BMConsent.ShowOptOutAdsSetting(() => called++);
        Assert.True(Scene.IsLocked);
        OptOutAds optOut = Shown<OptOutAds>();
        Assert.True(optOut.transform.Find("pagesGroup/pages1").gameObject.activeSelf);
        Assert.False(optOut.transform.Find("pagesGroup/pages0").gameObject.activeSelf);
        Toggle toggle = optOut.GetComponentInChildren<Toggle>();
        Assert.True(toggle.isOn);
        toggle.isOn = false;
        optOut.OnClickTargetingAdsToggle(toggle);
        optOut.OnClickOkButton();
        Assert.Equal(1, called);
        Assert.False(Scene.IsLocked);

        PlayerPrefs.Reload();
        // Opened again after a reload, with no callback: the toggle reads off, so the choice was
        // saved, and closing leaves the count at 1.
        BMConsent.ShowOptOutAdsSetting();
        Assert.False(toggle.isOn);
        optOut.OnClickCloseOptionButton();
        Assert.Equal(1, called);
        Assert.False(Scene.IsLocked);
    }

    /// <summary>
    /// A quest driven by plain fields: tracking records BeginTracking and EndTracking calls,
    /// achieved is what IsAchieved reports, and the reward is two Hint.
    /// </summary>
    class TestQuest : Quest
    {
        public string id;
        public bool tracking, achieved;
        public override int GroupIndex => 0;
        public override int Index => 0;
        public override string Title => id;
        public override string Description => id;
        public override string RewardItemName => "Hint";
        public override int RewardCount => 2;
        public override string ID => id;
        public override void BeginTracking() { tracking = true; }
        public override void EndTracking() { tracking = false; }
        protected override bool IsAchieved => achieved;
    }

    static TestQuest Add(string id, bool achieved = false)
    {
        var g = new GameObject(id);
        // The object stays inactive while the component is added, so id and achieved are set
        // before it is enabled; the asserts after Add show it is then tracked and found by ID.
        g.SetActive(false);
        TestQuest q = g.AddComponent<TestQuest>();
        q.id = id;
        q.achieved = achieved;
        g.SetActive(true);
        return q;
    }

    [Fact]
    public void QuestsTrackQueueBannersAndReward()
    {
        var banners = new List<string>();
        QuestManager.OnAchievedQuest = Banner;
        // Records when each banner starts and ends; the one-second wait shows whether the next
        // banner overlaps it.
        IEnumerator Banner(Quest q)
        {
            banners.Add(q.ID + " shown");
            yield return new WaitForSeconds(1f);
            banners.Add(q.ID + " gone");
        }

        TestQuest a = Add("a"), b = Add("b"), done = Add("done", achieved: true);
        Assert.True(a.tracking && b.tracking);
        Assert.Equal(STATE.ACHIEVED, done.State);
        // A quest already achieved when enabled starts ACHIEVED and is not tracked.
        Assert.False(done.tracking);
        Assert.Same(a, QuestManager.GetQuestWithID("a"));

        a.State = STATE.ACHIEVED;
        b.State = STATE.ACHIEVED;
        Assert.False(a.tracking || b.tracking);
        // Both are achieved at once, but only a's banner has started, so b waits in the queue.
        Assert.Equal(new[] { "a shown" }, banners);
        Engine.Wait(2.5f);
        // 2.5 s covers both one-second banners, which ran one after the other.
        Assert.Equal(new[] { "a shown", "a gone", "b shown", "b gone" }, banners);
        Assert.Equal(3, QuestManager.AchievedCount);

        int hints = Wallet.GetItemCount("Hint");
        a.State = STATE.REWARDED;
        // Moving to REWARDED adds RewardCount, 2, Hint to the wallet.
        Assert.Equal(hints + 2, Wallet.GetItemCount("Hint"));
        Assert.Equal(1, QuestManager.RewardedCount);

        a.State = STATE.ACHIEVED;
        a.State = STATE.INPROGRESS;
        PlayerPrefs.Reload();
        // Setting a rewarded quest back to ACHIEVED or INPROGRESS does not hold after a reload,
        // pays no second reward and shows no new banner.
        Assert.Equal(STATE.REWARDED, a.State);
        Assert.Equal(hints + 2, Wallet.GetItemCount("Hint"));
        Assert.Equal(4, banners.Count);

        // A quest taken out and enabled again is tracked and heard again.
        TestQuest c = Add("c");
        QuestManager.Unregister(c);
        // Unregister ends tracking at once.
        Assert.False(c.tracking);
        c.gameObject.SetActive(false);
        c.gameObject.SetActive(true);
        Assert.True(c.tracking);
        c.State = STATE.ACHIEVED;
        Assert.Equal("c shown", banners[banners.Count - 1]);
    }
}
