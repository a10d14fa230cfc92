/*
 * Runs the top bar during play. Entering with "PuzzlePlayScene" shows all stars and the progress
 * bar and labels the counters Move and Cover. Entering with "TimeAttackPlayScene" hides the bar,
 * shows the time-attack icon and labels the counters Flows and Clear. Refresh routes an int
 * dictionary by the current scene name; in puzzle play the fill percentage is not set directly but
 * stepped toward a target by Update. Text colours follow whether the background is dark, and
 * REQUEST_BLUR slides the form up and back.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;

public class TopPlayOverlayHandler : MonoBehaviour, IHandlerBase, IUIOverlay
{
    public Camera cam;
    public GameObject back;
    public GameObject store;

    //PuzzlePlay
    public GameObject progressbar;

    public GameObject timeAttackIcon;

    public tk2dTextMesh level;
    public tk2dTextMesh levelText; 
    public tk2dTextMesh moveOrFlowText;
    public tk2dTextMesh coverOrClearText;
    public TextMesh moveOrFlowCount;
    public TextMesh coverOrClearCount;

    public StarEffect[] stars;
	public Transform form;
	public ChangePlaySceneBG bg;
    
    #region field of PuzzlePlay Scene
    /// <summary>
    /// showingFillAlert keeps BlinkCoverdText looping; fillTarget is the percentage to reach and
    /// fillCurrent the one shown.
    /// </summary>
    private bool showingFillAlert = false;
    private int fillTarget;
    private int fillCurrent;
    #endregion

    #region IHandlerBase //--------------------------------------------}
    public void DoDataExchange()
    {
    }
    #endregion

    #region IUIOverlay
    public void OnEnterUIOveray(object param)
    {
        Messenger<bool>.AddListener("REQUEST_BLUR", OnRequestBlur);

        // param is compared through ToString, so a null param throws; other scene names change no
        // labels but still recolour.
        if (param.ToString() == "PuzzlePlayScene")
        {
            ChangedProgress(stars.Length);
            progressbar.SetActive(true);
            timeAttackIcon.SetActive(false);
            moveOrFlowText.text = "Move";
            moveOrFlowText.Commit();
            coverOrClearText.text = "Cover";
            coverOrClearText.Commit();
        }
        else if (param.ToString() == "TimeAttackPlayScene")
        {
            progressbar.SetActive(false);
            timeAttackIcon.SetActive(true);
            moveOrFlowText.text = "Flows";
            moveOrFlowText.Commit();
            coverOrClearText.text = "Clear";
            coverOrClearText.Commit();
        }
        
        OnChangeBG();
    }

    public void OnLeaveUIOveray()
    {
		Messenger<bool>.RemoveListener("REQUEST_BLUR", OnRequestBlur);
    }
    #endregion

    /// <summary>
    /// Shows every star and sets both fill values to 0, so the text reads 0% with no stepping.
    /// </summary>
    private void Reset()
    {
        ChangedProgress(stars.Length);

        fillTarget = fillCurrent = 0;
        coverOrClearCount.text = string.Format("{0}<size=25>%</size>", fillCurrent);
    }

    /// <summary>
    /// PuzzlePlay Scene 에서는 {int level, flowLength, moveCount, fillrate}.
    /// TimeAttack  Scene에서는 {int flowlength, clearCount, flowCount}.
    /// </summary>
    /// <param name="dic"></param>
    private void Refresh(Dictionary<string, int> dic)
    {
        if (dic == null)
        {
            return;
        }

        if (Scene.CurrentSceneName() == "PuzzlePlayScene")
        {
            PuzzlePlayRefresh(dic);
        }
        else if (Scene.CurrentSceneName() == "TimeAttackPlayScene")
        {
            TimeAttackPlayRefresh(dic);
        }
    }

    private void PuzzlePlayRefresh(Dictionary<string, int> dic)
    {
        level.text = string.Format("{0}", dic["level"]);
        level.Commit();

        // A move count above flowLength is drawn in red, so 12 moves against 10 shows a red 12
        // before /10.
        if (dic["flowLength"] < dic["moveCount"])
        {
            moveOrFlowCount.text = string.Format("<color=#ff0000ff>{0}</color>/{1}", dic["moveCount"], dic["flowLength"]);
        }
        else
        {
            moveOrFlowCount.text = string.Format("{0}/{1}", dic["moveCount"], dic["flowLength"]);
        }

        ChangeFillRate(dic["fillrate"]);
    }

    void Update()
    {
        // Moves the shown fill one percent per frame toward the target, so going from 40 to 45
        // takes five frames; this happens only while the progress bar is active.
        if (progressbar.activeSelf)
        {
            if (fillTarget != fillCurrent)
            {
                if (fillCurrent > fillTarget)
                {
                    --fillCurrent;
                }
                else
                {
                    ++fillCurrent;
                }

                coverOrClearCount.text = string.Format("{0}<size=25>%</size>", fillCurrent);
            }
        }
    }

    private void SetButtonEnable(bool enable)
    {
        back.collider.enabled = enable;
        store.collider.enabled = enable;
    }

    private void ChangeFillRate(int fillRate)
    {
        fillTarget = fillRate;
    }

    private void TimeAttackPlayRefresh(Dictionary<string, int> dic)
    {
        moveOrFlowCount.text = string.Format("{0}/{1}", dic["flowCount"], dic["flowLength"]);
        coverOrClearCount.text = string.Format("{0}", dic["clearCount"]);
    }

    /// <summary>
    /// Stars with an index below starCount become visible and the rest are hidden, which through
    /// StarEffect plays the fall animation for those that were showing.
    /// </summary>
    private void ChangedProgress(int starCount)
    {
        for (int i = 0; i < stars.Length; i++)
        {
            if (i < starCount)
            {
                stars[i].Visible = true;
            }
            else
            {
                stars[i].Visible = false;
            }
        }
    }

    /// <summary>
    /// The count turns red when shown and otherwise takes level's current colour. Each call starts
    /// a blink coroutine that toggles the count's renderer every 0.3 s until showingFillAlert is
    /// false, then leaves it enabled.
    /// </summary>
    private void ShowNotFilledMark(bool show)
    {
        this.showingFillAlert = show;
        Color normal = level.color;
        coverOrClearCount.color = show ? Color.red : normal;
        StartCoroutine(BlinkCoverdText());
    }

    private IEnumerator BlinkCoverdText()
    {
        while (showingFillAlert)
        {
            coverOrClearCount.renderer.enabled = !coverOrClearCount.renderer.enabled;
            yield return new WaitForSeconds(0.3f);
        }

        coverOrClearCount.renderer.enabled = true;
    }

    #region UIEvents

    private void OnClickStore()
    {
        Sound.Play("sfx3-btn-next");
        Scene.ShowPopup("StorePopup");
    }

    /// <summary>
    /// Sends StopGame to TimeAttackPlaySceneHandler before going back.
    /// </summary>
    void OnClickBack()
    {
        Scene.SendMessage<TimeAttackPlaySceneHandler> ("StopGame", null);

        Sound.Play("sfx3-btn-next");
        Scene.Back();
    }
    #endregion
	
	#region Notification
	void OnRequestBlur(bool enable)
	{
		HOTween.Kill(form);
		if(enable)
		{
			TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0,  4, 0), false).Ease(EaseType.EaseInBack, 1f);
			HOTween.To(form, 0.2f, parms);
		}
		else
		{
			TweenParms parms = new TweenParms().Prop("localPosition", new Vector3(0, 0, 0), false).Ease(EaseType.EaseOutBack, 1f);
			HOTween.To(form, 0.2f, parms);
		}
	}
	#endregion
    #region Funtion
	/// <summary>
	/// bg.Refresh runs before IsDark so the colours match the refreshed background: a dark
	/// background gives white values with light grey labels, and a light one gives dark blue values
	/// with darker grey labels.
	/// </summary>
	void OnChangeBG()
	{
		bg.Refresh();
		if(bg.IsDark())
		{
			level.color = Color.white;
			moveOrFlowCount.color =Color.white;
			coverOrClearCount.color =Color.white;
			levelText.color = new Color(170f/255,176f/255,179f/255);
			moveOrFlowText.color = new Color(170f/255,176f/255,179f/255);
			coverOrClearText.color = new Color(170f/255,176f/255,179f/255);
		}
		else
		{
			level.color = new Color(1f/255, 30f/255, 50f/255, 1);
			moveOrFlowCount.color =new Color(1f/255, 30f/255, 50f/255, 1);
			coverOrClearCount.color =new Color(1f/255, 30f/255, 50f/255, 1);
			levelText.color = new Color(100f/255, 107f/255, 112f/255);
			moveOrFlowText.color = new Color(100f/255, 107f/255, 112f/255);
			coverOrClearText.color = new Color(100f/255, 107f/255, 112f/255);
		}
	}
	#endregion
}
