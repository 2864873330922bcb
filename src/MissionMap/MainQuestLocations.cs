/*
 * Moves one shared map marker to the scene point set for the current main quest, or hides it when
 * there is no quest or no point for it. It runs once in Awake and again on each HubEvents main
 * quest update while the object is enabled.
 */
using UnityEngine;
using System;

namespace MissionMap
{
	public class MainQuestLocations : MonoBehaviour
	{
		[Serializable]
		public class MainQuest
		{
			public MainQuestID QuestID;
			public Transform QuestLocation;
		}

		public MapLocation MainQuestMapLocation;
		public MainQuest[] MainQuests;


		void OnEnable()
		{
			// Subscribe to game events
			HubEvents.OnMainQuestUpdated += PlaceMainQuest;
		}

		void OnDisable ()
		{
			// Unsubscribe from game events
			HubEvents.OnMainQuestUpdated -= PlaceMainQuest;
		}

		void Awake()
		{
			PlaceMainQuest();
		}

		void PlaceMainQuest()
		{
			if( QuestManager.MainQuest == null )
			{
				MainQuestMapLocation.gameObject.SetActive( false );
				return;
			}
			MainQuestID mainQuestID 	= QuestManager.MainQuest.MainQuestID;
			// FindIndex returns the first match, so with duplicate QuestID entries only the first
			// location is used.
			int index 					= Array.FindIndex( MainQuests, x => x.QuestID == mainQuestID );

			if( index == -1 )
			{
				MainQuestMapLocation.gameObject.SetActive( false );
				return;
			}
			MainQuestMapLocation.transform.position = MainQuests[ index ].QuestLocation.position;
			MainQuestMapLocation.gameObject.SetActive( true );
		}
	}
}
