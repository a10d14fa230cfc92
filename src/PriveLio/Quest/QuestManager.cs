/*
 * Keeps the registry of enabled quests, starting tracking for each one that is in progress when it
 * registers. It subscribes to each quest's state changes: on ACHIEVED it stops tracking and queues
 * a notification, and on REWARDED it credits the reward through Wallet.Gain. Notifications are
 * played one at a time by a single coroutine that drains a queue through the OnAchievedQuest hook.
 */
namespace PriveLio.Quest
{
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using UnityEngine;
	using PriveLio;
	
	public class QuestManager : SingletonMonoBehaviour<QuestManager>
	{
		/// <summary>
		/// Supplies the coroutine that shows one achieved quest; when it is null, queued quests are
		/// dequeued with nothing shown.
		/// </summary>
		public static System.Func<Quest, IEnumerator> OnAchievedQuest;

		[HideInInspector]
		public GameObject questObj;

		private bool isDisplayingBanner;
		private List<Quest> quests = new List<Quest>();
		private Queue displayQueue = new Queue();
		
		#region PROPERTY
		public static int AchievedCount
		{
			get
			{
				// Counts only ACHIEVED; quests that have moved on to REWARDED are counted by
				// RewardedCount instead.
				int count = 0;
				for(int i = 0, cnt = Quests.Count; i < cnt; ++i)
				{
					if(Quests[i].State == STATE.ACHIEVED)
					{
						count++;
					}
				}
				
				return count;
			}
		}
		
		public static int RewardedCount
		{
			get
			{
				int count = 0;
				for(int i = 0, cnt = Quests.Count; i < cnt; ++i)
				{
					if(Quests[i].State == STATE.REWARDED)
					{
						count++;
					}
				}
				
				return count;
			}
		}
		
		public static List<Quest> Quests { get { return Instance.quests; } }
		#endregion
		
		#region STATIC
		public static void Register( Quest quest ) 
		{ 
			Instance._Register( quest ); 
		}
		
		public static void Unregister( Quest quest )
		{ 
			Instance._Unregister( quest ); 
		}

		public static Quest GetQuestWithID( string id )
		{
			return Instance._GetQuestWithID( id );
		}
		#endregion
		
		#region PUBLIC
		public void _Register( Quest quest )
		{
			// A quest that is already registered is ignored, so it is not subscribed or tracked
			// twice.
			if( quests.Contains( quest ) )
			{
				return;
			}
			
			quest.OnChangeState += OnChangeState;
			
			if( quest.State == STATE.INPROGRESS )
			{
				quest.BeginTracking();
			}
			
			quests.Add( quest );
		}
		
		public void _Unregister( Quest quest )
		{
			if( !quests.Contains( quest ) )
			{
				return;
			}
			
			quest.OnChangeState -= OnChangeState;
			
			// Unregister detaches, stops tracking and takes the quest out of the list, so a later
			// Register attaches it again.
			if( quest.State == STATE.INPROGRESS )
			{
				quest.EndTracking();
			}

			quests.Remove( quest );
		}

		public void ResetQuest()
        {
            // Destroys any previous holder object immediately and creates an empty "Quest" child
            // of this manager.
            if (questObj != null) DestroyImmediate(questObj);

			questObj = new GameObject( "Quest" );
			questObj.transform.parent = transform;
        }

		#endregion
		#region PRIVATE
		private void OnChangeState( Quest quest, STATE state )
		{
			if( state == STATE.ACHIEVED )
			{
				// Tracking stops as soon as the quest reaches ACHIEVED, because the setter never
				// lets it return to INPROGRESS.
				quest.EndTracking();
				
				ShowNotifiactionBanner( quest );
			}
			if( state == STATE.REWARDED )
			{
				GainRewardItem( quest );
			}
		}
		
		private Quest _GetQuestWithID( string id )
		{
			// Returns null when no registered quest has the given ID.
			return quests.Find( a => a.ID.Equals(id) );
		}
		
		private void ShowNotifiactionBanner ( Quest quest )
		{
			displayQueue.Enqueue( quest );
			
			// The flag keeps a second coroutine from starting; quests queued while one is running
			// are picked up by its while loop.
			if( isDisplayingBanner == false )
			{
				StartCoroutine( coShowNotifiactionBanner() );
			}
		}
		
		private IEnumerator coShowNotifiactionBanner()
		{
			isDisplayingBanner = true;
			
			while( displayQueue.Count > 0 )
			{
				Quest quest = displayQueue.Dequeue() as Quest;
				
				if( OnAchievedQuest != null )
				{
					// Waits for each notification to finish before dequeuing the next, so with
					// three achievements in a row they show one after another.
					yield return StartCoroutine( OnAchievedQuest( quest ) );
				}
			}
			
			isDisplayingBanner = false;
		}
		
		private void GainRewardItem ( Quest quest )
		{
			Wallet.Gain( quest.RewardItemName, quest.RewardCount );
		}
		#endregion
	}
}
