/*
 * Runs a time-attack round, which is a countdown over random levels of the current time-attack
 * package. OnEnterScene starts the round and loads the first level, and each clear adds one to the
 * count and loads another level. Update ticks the timer down, pausing while a popup has asked for
 * blur. When time runs out, GameOver stores a better clear count, locks the puzzle and shows the
 * result popup, whose answer leaves the scene or starts again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeAttackPlaySceneHandler : MonoBehaviour, IHandlerBase, IGameScene
{
    public tk2dCamera cam;
    public TextMesh timeText;
    public PuzzleCtrl puzzleCtrl;
    public ChangePlaySceneBG bg;
    
    private bool gameOver;
    private bool isOpenedPopup;
    private int secondsLeft;
    [System.NonSerialized]
    public float timeOverTick;
    [System.NonSerialized]
    public int clearCount;
    private bool isStartDwatt = false;
    /// <summary>
    /// Timer colour for the last ten seconds; timeTextColor keeps the original so GameStart can
    /// restore it.
    /// </summary>
    private Color poorTimeColor = new Color(1f, 0.5f, 0, 1);
    private Color timeTextColor;

    public void DoDataExchange()
    {

    }
    
    public void OnEnterScene(object param)
    {
        Messenger<bool>.AddListener("REQUEST_BLUR", OnRequestBlur);
        Scene.ShowOverlay("TopPlayOverlay", "TimeAttackPlayScene");

        timeTextColor = timeText.color;
        bg.Refresh();
        puzzleCtrl.RefreshBackground();
        
        GameStart();
        // Picks and loads the first random level once the round state is set.
        OnBtnNextLevel(this.gameObject);
        
        // A 640×1136 target gives about 0.56, below 0.6, so the timer goes higher at y 7.
        float resolutionRatioW = cam.TargetResolution.x / cam.TargetResolution.y;
        
        // 3.5 인치 인지, 4인치 인지 화면에 맞게 UI 를 다시 배치한다.
        if(resolutionRatioW < 0.6f)
        {
            this.timeText.transform.localPosition = new Vector3(0f, 7f, -2f);
            this.puzzleCtrl.transform.localPosition = Vector3.up * -1f;
        }
        else
        {
            this.timeText.transform.localPosition = new Vector3(0f, 6.1f, -2f);
            this.puzzleCtrl.transform.localPosition = Vector3.up * -1f;
        }
    }
    
    public void OnLeaveScene()
    {
        Messenger<bool>.RemoveListener("REQUEST_BLUR", OnRequestBlur);
        Scene.CloseOverlay("TopPlayOverlay");
        gameOver = true;
    }
    
    void OnDisable()
    {
        // Closes the stage event if the object is disabled before GameOver has done so.
        if(isStartDwatt)
        {
            isStartDwatt = false;
            DWATTHelper.endStageEvent(true, -1);
        }
    }
    
    private void OnEscape()
    {
        Sound.Play("sfx3-btn-next", 1f);
        StopGame();
        Scene.Back();
    }
    void OnRequestBlur(bool enable)
    {
        // While true, Update stops the countdown.
        isOpenedPopup = enable;
        Scene.SetBlur(Scene.SceneCamera, enable, new Color(0f, 0f, 0f, 0.75f));
    }
    void Awake()
    {
        // Wired in Awake, so clears and edits reach this handler from the first level on.
        puzzleCtrl.onChangedData += OnPuzzleChangedData;
        puzzleCtrl.onPuzzleClear += OnPuzzleClear;
    }
    void Update()
    {
        if (gameOver)
        {
            return;
        }

        if (isOpenedPopup)
        {
            return;
        }
        
        // 시간 진행
        timeOverTick -= Time.deltaTime;
        // Truncated seconds: 75.4 becomes 75 and shows "00:01:15". The warning colour stays until
        // GameStart resets it.
        int sec = (int)timeOverTick;
        timeText.text = string.Format("{0:D2}:{1:D2}:{2:D2}", sec / 3600, (sec / 60) % 60, sec % 60);

        if (sec < 10)
        {
            timeText.color = poorTimeColor;
        }

        // 시간초과
        if (timeOverTick <= 0)
        {
            GameOver();
        }
    }

    public void StopGame()
    {
        gameOver = true;
    }
    
    // 게임 시작
    void GameStart()
    {
        Data.Package package = DataContainer<Data.Root>.Data.currentTimeAttackPacakge;
        Data.TimeAttack timeAttack = package.currentTimeAttack;
        timeText.color = timeTextColor;
        
        Scene.SendMessage<TopPlayOverlayHandler>("SetButtonEnable", true);
        
        isStartDwatt = true;
        // With a 60 s time, the stage becomes "<package name>-60".
        string stageName = package.name + "-"  + timeAttack.time;
        DWATTHelper.startStageEvent(string.Format("{0}_{1}", "TimeAttack", stageName));
        
        gameOver = false;
        // Adds the scene transition time so the change does not eat into the player's time.
        timeOverTick = timeAttack.time + Scene.SceneChangeTime;
        clearCount = 0;
        
        // A count of -1 marks an entry never played; it becomes 0 so a finished round is recorded.
        if(timeAttack.record.count == -1)
        {
            timeAttack.record.count = 0;
            timeAttack.SaveContext();
        }
    }

    void GameOver()
    {
        Scene.SendMessage<TopPlayOverlayHandler>("SetButtonEnable", false);
        if(isStartDwatt)
        {
            isStartDwatt = false;
            DWATTHelper.endStageEvent(true, -1);
        }
        
        Data.Package package = DataContainer<Data.Root>.Data.currentTimeAttackPacakge;
        Data.TimeAttack timeAttack = package.currentTimeAttack;

        gameOver = true;
        timeOverTick = 0f;

        bool isNewHighRecord = false;
        // Only a strictly higher count is saved and synced, and only when the stored count is not
        // negative.
        if(timeAttack.record.count >= 0 && this.clearCount > timeAttack.record.count)
        {
            timeAttack.record.count = this.clearCount;
            timeAttack.SaveContext();
            isNewHighRecord = true;
            FacebookSync.SyncAllTrialPackageClearInfo((bool sync) =>
            {
                if(sync == true)
                {
                    FacebookSync.SaveAllTrialPackageClearInfo();
                }
            });
        }
        LockPuzzleCtrlCurtain(true);
        
        Dictionary<string, string> param = new Dictionary<string, string>();
        param["clearCount"] = this.clearCount.ToString();
        param["isNewHighRecord"] = isNewHighRecord.ToString();
        // The popup receives the clear count and record flag as strings.
        Scene.ShowPopup("TimeAttackPopup", param, OnCloseClearPopup);
    }

    void OnBtnPrev(GameObject obj)
    {
        Scene.Back();
    }

    public void OnBtnNextLevel(GameObject obj)
    {
        Data.Package package = DataContainer<Data.Root>.Data.currentTimeAttackPacakge;
        Data.Level oldLevel = DataContainer<Data.Root>.Data.currentTimeAttackLevel;
        
        int levelCount = package.levelTables.levels.Length;
        if(levelCount == 0)
        {
            return;
        }

        Data.Level newLevel = null;
    
        while (true)
        {
            int rnd = Random.Range(0, levelCount);
            newLevel = package.levelTables.levels[rnd];
            
            // Draws again while it repeats the previous level; the levelCount > 1 test keeps a
            // single-level package from looping forever.
            if(oldLevel != null && newLevel == oldLevel && levelCount > 1)
            {
                continue;
            }
            
            break;
        }
        
        DataContainer<Data.Root>.Data.currentTimeAttackLevel = newLevel;
        LoadLevel(newLevel);
    }

    void OnMsgLoadLevel()
    {
        Data.Level level = DataContainer<Data.Root>.Data.currentTimeAttackLevel;
        if(level == null)
        {
            return;
        }
        
        LoadLevel(level);
    }

    public void LoadLevel(Data.Level table, float time = 0)
    {
        // The level loaded is read from currentTimeAttackLevel when the invoke fires.
        Invoke("LoadLevel", time);
    }

    void LoadLevel()
    {
        Data.Level level = DataContainer<Data.Root>.Data.currentTimeAttackLevel;
        puzzleCtrl.LoadLevel(level);
        Refresh();
    }

    void Refresh()
    {
        Data.Level level = DataContainer<Data.Root>.Data.currentTimeAttackLevel;
        
        if(level == null)
        {
            return;
        }

        // The overlay receives the connected flow count, the level's flow total and the clears so
        // far.
        Dictionary<string, int> dict = new Dictionary<string, int>();
        dict.Add("flowCount", puzzleCtrl.CalcFlowCount());
        dict.Add("flowLength", level.flows.Length);
        dict.Add("clearCount", clearCount);
        
        Scene.SendMessage<TopPlayOverlayHandler>("Refresh", dict);
    }

    void OnPuzzleChangedData()
    {
        Refresh();
    }

    void OnPuzzleClear(Cell lastCell)
    {
        // Counts the clear and moves on right away while the timer keeps running.
        clearCount++;
        OnBtnNextLevel(this.gameObject);
    }

    void OnCloseClearPopup(object param)
    {
        string selectStr = param.ToString();
        if (selectStr == "BackScene")
        {
            Scene.Back();
        }
        else if (selectStr == "Again")
        {
            // "Again" resets the timer and clear count before loading a fresh level; any other
            // answer only unlocks the puzzle.
            GameStart();
            OnBtnNextLevel(this.gameObject);
        }
        
        LockPuzzleCtrlCurtain(false);
    }
    
    void OnCloseStorePopup(object param)
    {
        LockPuzzleCtrlCurtain(false);
    }

    void LockPuzzleCtrlCurtain(bool isLock)
    {
        puzzleCtrl.Lock = isLock;
    }
}
