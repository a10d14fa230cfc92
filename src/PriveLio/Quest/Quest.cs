/*
 * Base for a quest whose progress is saved in PlayerPrefs under "BM_QUEST_" plus its ID. The state
 * can only move forward, and each forward change is saved and raised through OnChangeState. On
 * enable a quest registers itself with QuestManager, which starts or stops tracking and reacts to
 * state changes.
 */
namespace PriveLio.Quest
{
	using System;
	using UnityEngine;

	public abstract class Quest : MonoBehaviour
	{
		public const string SAVE_KEY_PREFIX = "BM_QUEST_";

		#region PROPERTY
		public string Key 
		{ 
			get 
			{
				return SAVE_KEY_PREFIX + ID;
			}
		}
		
		public STATE State
		{
			set
			{
				// Only forward moves pass: a value less than or equal to the stored state returns
				// without saving or raising the event.
				if(value <= State)
				{
					return;
				}

				PlayerPrefs.SetInt( Key, (int)value );
				PlayerPrefs.Save();
				
				if(OnChangeState != null)
				{
					OnChangeState( this, value );
				}
			}
			get
			{
				// An unsaved quest reads as 0 cast to STATE.
				return (STATE)PlayerPrefs.GetInt( Key, 0 );
			}
		}
		
		public abstract int GroupIndex { get; }
		public abstract int Index { get; }
		
		public abstract string Title { get; }
		public abstract string Description { get; }
		
		public abstract string RewardItemName { get; }
		public abstract int RewardCount { get; }
		
		public abstract string ID { get; }
		#endregion
		
		public event Action<Quest, STATE> OnChangeState;
		
		public abstract void BeginTracking();
		public abstract void EndTracking();

		protected virtual bool IsAchieved { get { return false; } }
		
		private void OnEnable()
		{
			// This writes PlayerPrefs directly rather than using the setter, so no OnChangeState
			// fires, and the registration that follows then sees a state other than INPROGRESS and
			// does not begin tracking.
			if(State == STATE.INPROGRESS && IsAchieved)
			{
				PlayerPrefs.SetInt( Key, (int)STATE.ACHIEVED );
				PlayerPrefs.Save();
			}
			
			QuestManager.Register( this );
		}
	}
}
