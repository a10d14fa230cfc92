/*
 * Shows the level-clear result with its title, stars, move counts and next, again and share
 * buttons. DoDataExchange decides whether this is a bonus popup before OnEnterPopup reads the star
 * count, move count and new-record flag from an int array, lays out and fills the UI, and may
 * slide in the objective panel once. When ads apply, the button colliders stay off until the
 * button delay passes, and also until any ad finishes. Update meanwhile counts how long the player
 * takes, and the button handlers log that time. Stars grow in one by one from 0.35 s, and
 * OnLeavePopup cancels pending invokes and resets the stars.
 */
using System;
using static PriveLio.Context;
using PriveLio.Store;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using UnityEngine;
 
public class ClearPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
    /// <summary>
    /// Extra seconds after the button delay before ShowAd runs.
    /// </summary>
    private const float showAdTime = 0.5f;
    
    public GameObject ui;
    public GameObject newHighRecord;
    public GameObject moveStore;
    public ShowButton btnNextLevel;
    public ShowButton btnPlayAgain;
    public ShowButton btnFBShare;
    public GameObject btn;
    public tk2dSlicedSprite btnPlayAgainBG;
    public tk2dSlicedSprite btnPlayAgainFG;
    public tk2dSlicedSprite btnNextLevelBG;
    public tk2dSlicedSprite btnNextLevelFG;

    public TextMesh moveStoreText;
    public TextMesh bestRecordMoveText;
    public TextMesh bestRecordMoveCount;
    public TextMesh clearedMoveText;
    public TextMesh clearedMoveCount;
    public TextMesh clearTitle;

    public Objective objective;

    public GameObject[] stars;

    /// <summary>
    /// Set in DoDataExchange, so that call has to come before OnEnterPopup; it raises the panel and
    /// shows the store link.
    /// </summary>
    private bool isBonusPopup;
    private int starCount;
    private int moveCount;
    private bool isNewHighRecord;
    private bool isPossibleAd;
    private bool isRunUserTouchTime;
    /// <summary>
    /// Seconds counted from SetEnableTouchTime until a button handler logs them through
    /// WriteDwattLog.
    /// </summary>
    private float userTouchTime;
    private float buttonDelayTime;
    /// <summary>
    /// Star scale-in sequence, kept so a rerun or leaving the popup can complete it first.
    /// </summary>
    private Sequence seq;

    void Update()
    {
        if (isRunUserTouchTime)
        {
            userTouchTime += Time.deltaTime;
        }

        // Timing is counted before this check, so it keeps running while the popup's camera is
        // off; only the editor shortcut is skipped then.
        Camera currentCamera = Scene.FindCameraForObject(gameObject);
        if (!currentCamera.enabled)
        {
            return;
        }

        if(Application.isEditor)
        {
            // Editor-only shortcut: H, G or any scroll-wheel movement closes with "Next", like the
            // next-level button but without logging or saving.
            if (Input.GetKeyUp(KeyCode.H) || Input.GetKeyUp(KeyCode.G) || Input.GetAxis("Mouse ScrollWheel") != 0)
            {
                Scene.ClosePopup("Next");
            }
        }
    }

    void Start()
    {
        if (Director.isApplyAd)
        {
            btnNextLevel.enabled = true;
            btnPlayAgain.enabled = true;
            btnFBShare.enabled = true;
        }
        else
        {
            btnNextLevel.enabled = false;
            btnPlayAgain.enabled = false;
            btnFBShare.enabled = false;
        }
    }

    #region IHandlerBase member
    public void DoDataExchange()
    {
        isBonusPopup = CheckBonusPopup();
    }

    private bool CheckBonusPopup()
    {
        Data.Level curLevel = DataContainer<Data.Root>.Data.currentLevel;
        Data.Package curPackage = DataContainer<Data.Root>.Data.currentPackage;

        // The level must end a group: if group were 4, level num 7 passes because (7+1)%4 is 0,
        // and the page index is 8/4-1 = 1.
        if (curPackage.name.Contains("bonus") && (curLevel.num + 1) % LevelSceneHandler.group == 0)
        {
            string pageTitle = curPackage.levelTables.pages[(curLevel.num + 1) / LevelSceneHandler.group - 1].title;
            // Only pages titled with Classic, Branch or Jump count; any other title gives the
            // normal popup.
            return pageTitle.Contains("Classic") || pageTitle.Contains("Branch") || pageTitle.Contains("Jump");
        }
        return false;
    }
    #endregion IHandlerBase member
    
    #region IPopup member
    public void OnEnterPopup(object param)
    {
        Messenger<bool>.Broadcast("REQUEST_BLUR", true);
        // Expects star count, move count and a 1/0 new-record flag; with a null param the values
        // from the previous showing are kept.
        int[] param_list = param as int[];

        if (param != null)
        {
            starCount = param_list[0];
            moveCount = param_list[1];
            isNewHighRecord = (param_list[2] == 1) ? true : false;
        }

        SetPopupUI();
        SetPopUIData();
       if (isBonusPopup)
        { 
            // The bonus layout sits one unit higher than the normal one, leaving room for the
            // store link that SetPopupUI shows.
            ui.transform.localPosition = new Vector3(0, 2, -1f);
        }
        else
        { 
            ui.transform.localPosition = new Vector3(0, 1, -1f);
        }
        // 목표하던 일을 한 경우, 2초간 표시
        if (PackageHelper.IsPerfect(DataContainer<Data.Root>.Data.currentPackage) && !DataContainer<Data.Root>.Data.currentPackage.record.isShowObjective)
        {
            // The flag is saved before the panel is shown, so the objective appears only the first
            // time the package is perfect.
            DataContainer<Data.Root>.Data.currentPackage.record.isShowObjective = true;
            DataContainer<Data.Root>.Data.currentPackage.SaveContext();
            ShowObjective(DataContainer<Data.Root>.Data.currentPackage);
        }
        
        // 하루 광고 몇번 봤는지 확인해서 광고 보여줄 수 있는지 검토
        isPossibleAd = false;
        if (Director.isApplyAd)
        {
            // When UncleBill.IsRich holds, no ad is offered; isPossibleAd stays false and ShowAd
            // just turns the buttons back on.
            if (!PriveLio.Store.UncleBill.IsRich)
            {
                isPossibleAd = BADManager.IsPossibleToShowAd("YTIME");
            }
            buttonDelayTime = btnNextLevel.delay;
            isRunUserTouchTime = false;
            userTouchTime = 0;
            // Colliders go off so taps are ignored until SetEnableTouchTime or ShowAd turns them
            // back on.
            btnNextLevel.EnableCollider(false);
            btnPlayAgain.EnableCollider(false);
            btnFBShare.EnableCollider(false);
            // With a 1 s delay, SetEnableTouchTime runs at 1 s and starts timing, enabling the
            // buttons if no ad is due; ShowAd runs at 1.5 s.
            Invoke("SetEnableTouchTime", buttonDelayTime);
            Invoke("ShowAd", buttonDelayTime + showAdTime);
        }
        // Scheduled whether or not ads apply.
        Invoke ("AnimateStar", 0.35f);
    }

    
    public void OnLeavePopup()
    {
        Messenger<bool>.Broadcast("REQUEST_BLUR", false);
        // The button delay, the ad and the stars wait no longer once the popup is gone.
        CancelInvoke();

        // Completing the sequence puts the stars in their final state before they are reset below.
        if (seq != null)
        {
            HOTween.Complete(seq);
        }

        // Restores each star's particles, scale and colour so the next showing starts from the
        // same state.
        foreach (GameObject star in stars)
        {
            star.transform.Find("particle").GetComponent<ParticleSystem>().Clear();
            star.transform.Find("particle").GetComponent<ParticleSystem>().Stop();
            star.transform.localScale = Vector3.one;
            star.GetComponent<tk2dSprite>().color = Color.white;
        }
    }
    #endregion IPopup member
    
    #region UI Event region
    void OnEscape()
    {
        Sound.Play("sfx3-btn-next", 1f);
        Scene.ClosePopup("BackScene");
    }
    
    void OnClickNextLevel()
    {
        WriteDwattLog();
        PlayerPrefs.Save();
        Scene.ClosePopup("Next");
    }

    void OnClickPlayAgain()
    {
        WriteDwattLog();
        Scene.ClosePopup("Again");
    }

    void OnClickMoreSeries()
    {
        Sound.Play("sfx3-btn-next", 1f);
        Scene.ClosePopup("MoreSeries");
    }

    void OnClickClose()
    {
        Sound.Play("sfx3-btn-next", 1f);
        Scene.ClosePopup("BackScene");
    }

    void OnClickFBShare()
    {
        if (null == Scene.CurrentScene())
        {
            return;
        }

        WriteDwattLog();
        // The current scene receives OnClickFBShare by SendMessage and handles the share itself.
        Scene.CurrentScene().SendMessage("OnClickFBShare");
    }
    #endregion UI Event handler

    #region Private Function
    private void SetPopupUI()
    {
        Data.Level curLevel = DataContainer<Data.Root>.Data.currentLevel;
        Data.Package curPackage = DataContainer<Data.Root>.Data.currentPackage;

        if (isBonusPopup)
        {
            // Same page as in CheckBonusPopup, so a page titled Classic gives the label "More
            // Classics".
            string pageTitle = curPackage.levelTables.pages[(curLevel.num + 1) / LevelSceneHandler.group - 1].title;
            moveStore.SetActive(true);
            moveStoreText.text = "More " + pageTitle + "s";
            btn.transform.localPosition = new Vector3(0f, -5.8f, -1f);
            
            if(isNewHighRecord == true)
            {
                // The new-record badge takes space, so the store link sits 0.4 units lower.
                moveStore.transform.localPosition = new Vector3(0f, -3.4f, -1f);
            }
            else
            {
                moveStore.transform.localPosition = new Vector3(0f, -3f, -1f);
            }
        }
        else
        {
            moveStore.SetActive(false);
            btn.transform.localPosition = new Vector3(0f, -4.0625f, -1f);
        }

        // Full stars give three buttons, with share on the left, play-again in the centre using
        // the centre sprite and next on the right; otherwise there are two wider corner buttons
        // and share is hidden.
        if (starCount == Data.Const.MAX_STAR_COUNT)
        {
            btnFBShare.transform.localPosition = new Vector3(-3.44f, 0f, -1f);
            btnPlayAgain.transform.localPosition = new Vector3(0, 0, -1f);
            btnNextLevel.transform.localPosition = new Vector3(3.44f, 0, -1f);
            btnPlayAgainBG.spriteId = btnPlayAgainBG.GetSpriteIdByName("popup_btn_center");
            btnPlayAgainFG.spriteId = btnPlayAgainFG.GetSpriteIdByName("popup_btn_center");
            btnPlayAgainBG.dimensions = new Vector2(160f, 110f);
            btnNextLevelBG.dimensions = new Vector2(170f, 110f);
            btnFBShare.gameObject.SetActive(true);
        }
        else
        {
            btnPlayAgain.transform.localPosition = new Vector3(-2.6f, 0, -1f);
            btnNextLevel.transform.localPosition = new Vector3(2.6f, 0, -1f);
            btnPlayAgainBG.spriteId = btnPlayAgainBG.GetSpriteIdByName("popup_btn_corner");
            btnPlayAgainFG.spriteId = btnPlayAgainFG.GetSpriteIdByName("popup_btn_corner");
            btnPlayAgainBG.dimensions = new Vector2(250f, 110f);
            btnNextLevelBG.dimensions = new Vector2(250f, 110f);
            btnFBShare.gameObject.SetActive(false);
        }

        // FG copies BG, and the colliders are then sized from BG renderer bounds so the tap area
        // follows the new dimensions.
        btnPlayAgainFG.dimensions = btnPlayAgainBG.dimensions;
        btnNextLevelFG.dimensions = btnNextLevelBG.dimensions;

        Vector2 size = btnPlayAgainBG.renderer.bounds.size;
        btnPlayAgain.GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1);

        size = btnNextLevelBG.renderer.bounds.size;
        btnNextLevel.GetComponent<BoxCollider>().size = new Vector3(size.x, size.y, 1);

        btnPlayAgain.GetComponent<tk2dUIItem>().UpdateDefaultColliderSize();
        btnNextLevel.GetComponent<tk2dUIItem>().UpdateDefaultColliderSize();

        ArrangeStatePosition();

        // Stars stay hidden until PlayStarParticle turns each renderer on as its tween starts.
        foreach (GameObject star in stars)
        {
            star.renderer.enabled = false;
        }
    }

    private void ArrangeStatePosition()
    {
        // With the badge shown, both text lines move down 0.6 units.
        newHighRecord.SetActive(isNewHighRecord);

        float movePositionY = 0f;
        float clearedPositionY = 0f;

        Vector3 vec = new Vector3();
        if (isNewHighRecord)
        {
            movePositionY = -1.7f;
            clearedPositionY = -1.1f;
        }
        else
        {
            movePositionY = -1.1f;
            clearedPositionY = -0.5f;
        }

        vec = clearedMoveText.transform.localPosition;
        vec.y = clearedPositionY;
        clearedMoveText.transform.localPosition = vec;

        vec = bestRecordMoveText.transform.localPosition;
        vec.y = movePositionY;
        bestRecordMoveText.transform.localPosition = vec;
    }
    
    private void SetPopUIData()
    {
        // 별의 갯수에 따라 다르게 표시한다.
        if (starCount == Data.Const.MAX_STAR_COUNT)
        {
            clearTitle.text = "Perfect!";
        }
        else
        {
            clearTitle.text = "Clear!";
        }

        Vector3 vec = Vector3.back;
        // Centres the stars 2.5 apart around x 0: three stars start at -2.5 and land at -2.5, 0
        // and 2.5.
        vec.x = (-1.25f) * (starCount - 1);

        for (int i = 0; i < starCount; ++i)
        {
            stars[i].transform.localPosition = vec;
            vec.x += 2.5f;
        }

        // The number is drawn by a separate TextMesh, so the sentence leaves two spaces per digit
        // plus two; 15 moves leaves 6 spaces.
        int spaceCount = moveCount.ToString().Length * 2 + 2;
        clearedMoveText.text = String.Format("You Cleared with {0} moves", new string(' ', spaceCount));
        clearedMoveCount.text = moveCount.ToString();

        // Same gap rule for the stored best record.
        spaceCount = (DataContainer<Data.Root>.Data.currentLevel.record.best).ToString().Length * 2 + 2;
        bestRecordMoveText.text = String.Format("Best Record: {0} moves", new string(' ', spaceCount));
        bestRecordMoveCount.text = (DataContainer<Data.Root>.Data.currentLevel.record.best).ToString();
    }
    
    private void AnimateStar()
    {
        if (seq != null)
        {
            HOTween.Complete(seq);
        }
        
        seq = new Sequence();
        
        for (int i = 0; i < starCount; ++i)
        {
            // Each star waits an extra i × 0.3 s (0, 0.3, 0.6) on top of being appended after the
            // previous tween.
            float delayTime = i * 0.3f;
            // A From tween grows the star from zero scale to its set scale, and OnStart passes the
            // star to PlayStarParticle.
            seq.Append(HOTween.From(stars[i].transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(0, 0, 0)).Ease(EaseType.EaseOutBack, 5, 0.1f).Delay(delayTime).OnStart(PlayStarParticle, stars[i])));
        }
        seq.Play();
    }
    
    private void PlayStarParticle(TweenEvent data)
    {
        // parms[0] is the star handed to OnStart above.
        GameObject star = data.parms[0] as GameObject;
        star.renderer.enabled = true;
        star.transform.Find("particle").GetComponent<ParticleSystem>().Play();
    }
    
    private void ShowObjective(Data.Package data)
    {
        objective.SetData(data, false);
        // Completing any running tween on the panel first stops an earlier slide from fighting
        // this one.
        HOTween.Complete(objective.gameObject.transform);
        // Starts Height+0.1 above, slides to (0,0,-1) in 0.5 s, then HideObjective slides it back
        // after 2 s.
        objective.gameObject.transform.localPosition = new Vector3(0, objective.Height + 0.1f, -1);
        Vector3 targetPos = Vector3.back;
        HOTween.To(objective.gameObject.transform, 0.5f, new TweenParms().Prop("localPosition", targetPos).OnComplete(HideObjective));
    }
    
    private void HideObjective()
    {
        Vector3 targetPos = new Vector3(0, objective.Height + 0.1f, -1);
        HOTween.To(objective.gameObject.transform, 0.5f, new TweenParms().Prop("localPosition", targetPos).Delay(2f));
    }
    
    private void SetEnableTouchTime()
    {
        // Without an ad the buttons come on here; with one, ShowAd's callback enables them. Timing
        // starts either way.
        if (!isPossibleAd)
        {
            btnNextLevel.EnableCollider(true);
            btnPlayAgain.EnableCollider(true);
            btnFBShare.EnableCollider(true);
        }
        isRunUserTouchTime = true;
        userTouchTime = 0;
    }
    
    private void ShowAd()
    {
        if (isPossibleAd)
        {
            // The callback enables the buttons whatever success reports.
            BADManager.ShowAd("YTIME", true, delegate (bool success)
            { 
                btnNextLevel.EnableCollider(true);
                btnPlayAgain.EnableCollider(true);
                btnFBShare.EnableCollider(true);
            });
        }
        else
        {
            btnNextLevel.EnableCollider(true);
            btnPlayAgain.EnableCollider(true);
            btnFBShare.EnableCollider(true);
        }
    }

    private void WriteDwattLog()
    {
        // Touch time is logged only when ads apply.
        if(Director.isApplyAd == false)
        {
            return;
        }

        DWATTHelper.logEvent("CustomTime", "ClearPopupButtonClickTime", userTouchTime.ToString());
    }
    #endregion Private Function
}
