/*
 * Shows a time-attack result popup. OnEnterPopup reads isNewHighRecord and clearCount from a
 * string dictionary, then fills and positions the result texts. When Director.isApplyAd is set, it
 * locks the three buttons and schedules their unlock and a possible ad with Invoke. Update counts
 * the seconds since the buttons became touchable, and that time is logged when play again, go to
 * level or share is pressed. Each open broadcasts REQUEST_BLUR true and each leave broadcasts
 * false.
 */
using UnityEngine;
using System.Collections.Generic;

public class TimeAttackPopupHandler : MonoBehaviour, IHandlerBase, IPopupWnd
{
	/// <summary>
	/// Seconds after the button delay before ShowAd runs.
	/// </summary>
	private const float showAdTime = 0.5f;
	
	public GameObject newHighRecord;
	public ShowButton btnFBShare;
	public ShowButton btnGoLevel;
	public ShowButton btnPlayAgain;
	
	public TextMesh bestRecordPuzzleText;
	public TextMesh bestRecordPuzzleCount;
	
	public TextMesh clearedPuzzleText;
	public TextMesh clearedPuzzleCount;
	
	private int clearCount;
	private bool isNewHighRecord = false;
	
	private bool isPossibleAd = false;
	
	private bool isRunUserTouchTime = false;
	private float userTouchTime = 0f;
	private float buttonDelayTime = 0f;
	
	// Use this for initialization
	void Start()
	{
		// The three ShowButton components are enabled only when Director.isApplyAd is set;
		// otherwise they are disabled.
		if(Director.isApplyAd)
		{
			btnGoLevel.enabled = true;
			btnPlayAgain.enabled = true;
			btnFBShare.enabled = true;
		}
		else
		{
			btnGoLevel.enabled = false;
			btnPlayAgain.enabled = false;
			btnFBShare.enabled = false;
		}
	}
	
	// Update is called once per frame
	void Update()
	{
		if(isRunUserTouchTime == true)
		{
			userTouchTime += Time.deltaTime;
		}
	}
	
	#region IHandlerBase //--------------------------------------------}
	public void DoDataExchange()
	{
	}
	#endregion
	
	#region IPopupWnd //--------------------------------------------}
	public void OnEnterPopup(object param)
	{
		// param must be a Dictionary<string, string> holding both keys; another type fails the
		// cast, and a missing key or unparsable value throws.
		Dictionary<string, string> parser = (Dictionary<string, string>)param;
		
		Messenger<bool>.Broadcast("REQUEST_BLUR", true);
		
		isNewHighRecord = System.Convert.ToBoolean(parser["isNewHighRecord"]);
		clearCount = System.Convert.ToInt32(parser["clearCount"]);
		
		SetPopUIData();
		ArrangeStatePosition();
		// Reset on each open; it can become true only when ads apply and UncleBill.IsRich is
		// false.
		isPossibleAd = false;
		if(Director.isApplyAd)
		{
			if(PriveLio.Store.UncleBill.IsRich == false)
			{
				isPossibleAd = PriveLio.Context.BADManager.IsPossibleToShowAd("YTIME");
			}
			// With btnGoLevel.delay as D, the colliders stay off until D, when touch timing starts
			// and, if no ad is possible, the buttons unlock; at D + 0.5 ShowAd unlocks them, after
			// the ad's callback when one is shown.
			buttonDelayTime = btnGoLevel.delay;
			isRunUserTouchTime = false;
			userTouchTime = 0f;
			btnGoLevel.EnableCollider(false);
			btnPlayAgain.EnableCollider(false);
			btnFBShare.EnableCollider(false);
			Invoke("SetEnableTouchTime", buttonDelayTime);
			
			Invoke("ShowAd", buttonDelayTime + TimeAttackPopupHandler.showAdTime);
		}
	}
	
	public void OnLeavePopup()
	{
		Messenger<bool>.Broadcast("REQUEST_BLUR", false);
	}
	
	void OnEscape()
	{
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup("BackScene");
	}
	
	void OnClick_btnPlayAgain()
	{
		Sound.Play("sfx3-btn-next");
		WriteDwattLog();
		Scene.ClosePopup("Again");
	}
	
	void OnClick_btnGoLevel()
	{
		Sound.Play("sfx3-btn-next");
		WriteDwattLog();
		Scene.ClosePopup("BackScene");
	}
	
	void OnClickClose()
	{
		Sound.Play("sfx3-btn-next");
		Scene.ClosePopup("BackScene");
	}
	
	#endregion
	
	void OnClickFBShare()
	{
		Sound.Play("sfx3-btn-next");
		WriteDwattLog();
		int recordTime = DataContainer<Data.Root>.Data.currentTimeAttackPacakge.currentTimeAttack.time;
		string strRecordTime = string.Empty;
		// Times of 60 or more are shown in whole minutes by integer division, so 150 becomes
		// "2min"; shorter times are shown in seconds, so 45 becomes "45sec".
		if(recordTime >= 60)
		{
			strRecordTime = (recordTime / 60) + "min";
		}
		else
		{
			strRecordTime = recordTime + "sec";
		}
		
		string[] messages = new string[]{this.bestRecordPuzzleCount.text+" "+"levels", 
										 DataContainer<Data.Root>.Data.currentTimeAttackPacakge.name + "-" + strRecordTime};
		SocialInfo.ShowShare(messages, "TimeAttack", "result");
	}
	
	/// <summary>
	/// Shows the new-record badge and, while it is shown, moves both texts 0.6 lower: cleared goes
	/// to -1.1 and best to -1.7 instead of -0.5 and -1.1.
	/// </summary>
	private void ArrangeStatePosition()
	{
		newHighRecord.SetActive(isNewHighRecord);
		
		float puzzleTextYPostion = 0f;
		float clearTextYPostion = 0f;
		Vector3 pos = new Vector3();
		if(isNewHighRecord == true)
		{
			puzzleTextYPostion = -1.7f;
			clearTextYPostion = -1.1f;
		}
		else
		{
			puzzleTextYPostion = -1.1f;
			clearTextYPostion = -0.5f;
		}
		
		pos = this.clearedPuzzleText.transform.localPosition;
		pos.y = clearTextYPostion;
		this.clearedPuzzleText.transform.localPosition = pos;
		
		pos = this.bestRecordPuzzleText.transform.localPosition;
		pos.y = puzzleTextYPostion;
		this.bestRecordPuzzleText.transform.localPosition = pos;
	}
	
	private void SetPopUIData()
	{
		Data.Package package = DataContainer<Data.Root>.Data.currentTimeAttackPacakge;
		Data.TimeAttack timeAttack = package.currentTimeAttack;
		
		// Leaves spaces in the sentence where the separate count text sits: two per digit plus
		// four, so a count of 12 gives 8 spaces; the best record line uses two per digit plus two.
		int xInterval = clearCount.ToString().Length * 2 + 4;
		clearedPuzzleText.text = string.Format("You Cleared {0} puzzles", new string(' ', xInterval));
		clearedPuzzleCount.text = clearCount.ToString();
		
		xInterval = timeAttack.record.count.ToString().Length * 2 + 2;
		bestRecordPuzzleText.text = string.Format("Best Record: {0} puzzles", new string(' ', xInterval));
		bestRecordPuzzleCount.text = timeAttack.record.count.ToString();
	}
	
	private void SetEnableTouchTime()
	{
		if(isPossibleAd == false)
		{
			btnGoLevel.EnableCollider(true);
			btnPlayAgain.EnableCollider(true);
			btnFBShare.EnableCollider(true);
		}
		
		isRunUserTouchTime = true;
		userTouchTime = 0f;
	}
	
	private void ShowAd()
	{
		if(isPossibleAd == true)
		{
			PriveLio.Context.BADManager.ShowAd("YTIME", true, 
				(success)=>
			{
				btnGoLevel.EnableCollider(true);
				btnPlayAgain.EnableCollider(true);
				btnFBShare.EnableCollider(true);
			});
		}
		else
		{
			btnGoLevel.EnableCollider(true);
			btnPlayAgain.EnableCollider(true);
			btnFBShare.EnableCollider(true);
		}
	}
	
	/// <summary>
	/// Logs only when ads apply, sending userTouchTime as text.
	/// </summary>
	private void WriteDwattLog()
	{
		if(Director.isApplyAd == false)
		{
			return;
		}
		
		DWATTHelper.logEvent("CustomTime", "TimeAttackButtonClickTime", userTouchTime.ToString());
	}
}
