/*
 * A selectable place on the mission map. In Start it reads its database entry by LocationType,
 * adds a trigger sphere sized from that entry, and registers a new Location built from it,
 * carrying this object's LocationID, as a map icon. When a targeted location is entered, it saves
 * the player's map position and rotation and raises the event for its LocationType.
 */
using UnityEngine;

namespace MissionMap
{
	public class MapLocation : MapIcon
	{
		public LocationID LocationID;

		public LocationType LocationType;
		public WelbeVel.Hub.ShopData ShopData;

		TriggerObject trigger;
		const float TRIGGER_RADIUS = 0.5f;
		const string TRIGGER_LAYER = "MapLocation";
		[HideInInspector] public bool isTargeted;
		[HideInInspector] public bool isColliding;

		public bool useIconOffest;
		bool initialised;

		public virtual bool Selectable
		{
			get
			{
				return true;
			}
		}

		Database.Location newLoc;

		Vector2 noOffset = new Vector2(0f, 0f);
		Vector2 iconOffset = new Vector2(0f, 80f);

		protected override void Start()
		{
			Initialise( WelbeVel.Singleton<Database>.Instance.GetLocation( LocationType ) );
		}

		public void Initialise( Database.Location location )
		{
			trigger = gameObject.AddComponent<TriggerObject>();
			// The radius scales with the icon size; for example, IconSize 2 gives a radius of 1.
			trigger.SetRadius( TRIGGER_RADIUS * location.IconSize );
			trigger.SetLayer( LayerMask.NameToLayer( TRIGGER_LAYER ) );
			trigger.OnTriggerEnterEvent += TriggerEnter;
			trigger.OnTriggerEmptyEvent += TriggerEmpty;


			newLoc = new Database.Location(location);

			// LocationID is set on the newly built Location, not on the entry passed in.
			newLoc.LocationID = LocationID;

			MissionMapEvents.RegisterMapIcon( transform, newLoc, useIconOffest ? iconOffset : noOffset );
			initialised = true;
		}

		void OnEnable()
		{
			// Unity calls OnEnable before Start, so Initialise does the first registration; this
			// only registers again after a disable.
			if( initialised )
			{
				MissionMapEvents.RegisterMapIcon( transform, newLoc, useIconOffest ? iconOffset : noOffset );
			}
		}

		void OnDisable()
		{
			MissionMapEvents.RemoveMapIcon( transform );
		}

		void OnDestroy()
		{
			trigger.OnTriggerEnterEvent -= TriggerEnter;
			trigger.OnTriggerEmptyEvent -= TriggerEmpty;
		}

		protected virtual void TriggerEnter()
		{
			// Acts only when this location is targeted and not already in contact. isColliding
			// stays set until the trigger reports empty, so one arrival raises one event.
			if( isColliding || !isTargeted )
				return;
			
			isColliding = true;

			Transform player = MissionMapEvents.RequestPlayer();
			PlayerData.MapLocation 					= player.position;
			PlayerData.MapRotation 					= player.eulerAngles;

			// Location types without a case still save the player's position but raise no event.
			switch( LocationType )
			{
				case LocationType.Settlement:
				MissionMapEvents.EnterSettlement( LocationID, ShopData );
				break;
				case LocationType.Hub:
				MissionMapEvents.EnterHub();
				break;
                case LocationType.MainQuest:
                MissionMapEvents.ShowMainQuest();
                break;
                case LocationType.StoryQuest:
                MissionMapEvents.ShowStoryQuest();
                break;
				case LocationType.TutorialShip:
				MissionMapEvents.CombatTutorialShip();
				break;
			}
		}

		void TriggerEmpty()
		{
			isColliding = false;
		}
	}
}
