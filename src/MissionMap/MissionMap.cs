using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using static Database;

namespace MissionMap
{
    public class MissionMap : MonoBehaviour
    {
        // location array uses an array of transforms, instead of an array of vector3s. 
        // This array is filled at start from the registered map icons.
        Transform[]
            locations;

        public GameObject NPCShipPrefab;

        [SerializeField]
        private GameObject DeathPilePrefab;

        [System.Serializable]
        private class TreasureLocation
        {
            // Treasure locations is an array of pairs of treasure ID's and transforms.
            public TreasureID TreasureID;
            public Transform Transform;
        }

        [SerializeField]
        private TreasureLocation[] TreasureLocations;
        [SerializeField]
        private GameObject TreasurePrefab;

        private Transform player;

        public List<Transform> shipsInRange = new List<Transform>();
        List<Transform>
            locationsList = new List<Transform>();

        List<GameObject>
            npcSpawnedShips = new List<GameObject>(),
            npcDespawnedShips = new List<GameObject>();

        int lastSpawnIndex;

        [SerializeField]
        int maxShips = 15,
            initialShipSpawns = 10;
        const float SHIP_SPAWN_DISTANCE = 2500f;

        bool stopSpawning;

        List<SettlementQuests> settlementQuests = new List<SettlementQuests>();
        private class SettlementQuests
        {
            public LocationID LocationID;
            public Quest[] Quests;
        }

        // Called whenever the MissionMap scene is loaded
        private void OnEnable()
        {
            MissionMapEvents.OnShipPathComplete += OnShipPathComplete;
            MissionMapEvents.OnRegisterMapIcon += OnRegisterMapIcon;
            MissionMapEvents.OnRequestSettlementQuests += OnRequestSettlementQuests;
            MissionMapEvents.OnAcceptQuest += OnAcceptQuest;

            AnalyticsFacilitator.IAPLocation = "MissionMap";
            WelbeVel.Analytics.AnalyticsManager.CreateScreen("MissionMap");
        }

        private void OnDisable()
        {
            MissionMapEvents.OnShipPathComplete -= OnShipPathComplete;
            MissionMapEvents.OnRegisterMapIcon -= OnRegisterMapIcon;
            MissionMapEvents.OnRequestSettlementQuests -= OnRequestSettlementQuests;
            MissionMapEvents.OnAcceptQuest -= OnAcceptQuest;
        }

        private void Awake()
        {
            // This is done here to prevent a player exploiting the load hub before entering the first island
            SecurePlayerPrefs.SetInt("LoadHub", 0);

            // Populate locations list
            LocationID tempID;
            // Scans the first 46 LocationID values and skips the ones that are not ports. Each ID
            // left gets its own SettlementQuests entry, so a port added past index 45 would get no
            // quests.
            for (int i = 0; i < 46; i++)
            {
                tempID = (LocationID)i;
                switch (tempID)
                {
                    case LocationID.None:
                    case LocationID.Hub:
                    case LocationID.Main_Quest:
                    case LocationID.Dropped_Loot:
                    case LocationID.Island_Cuba:
                    case LocationID.Island_Florida:
                    case LocationID.Island_Jamaica:
                    case LocationID.COUNT:
                        continue;
                }

                // Every remaining location gets six generated quests once, on Awake. Accepting a
                // quest nulls its slot rather than removing it, so the array length stays at six.
                settlementQuests.Add(new SettlementQuests());
                int index = settlementQuests.Count - 1;
                settlementQuests[index].LocationID = tempID;
                settlementQuests[index].Quests = new Quest[6];
                for (int j = 0; j < settlementQuests[index].Quests.Length; j++)
                {
                    settlementQuests[index].Quests[j] = QuestGenerator.GenerateQuest(true, false);
                }
            }

            // Spawn all death piles
            for (int i = 0; i < Account.Instance.DeathInventoryPileCount; i++)
            {
                DeathPile deathPile = Instantiate(DeathPilePrefab).GetComponent<DeathPile>();
                deathPile.DeathPileInstance = Account.Instance.DeathPilePosition(i);
                deathPile.transform.position = deathPile.DeathPileInstance.Position;
            }

            // -1 matches no valid location index, so the first spawn is free to pick any start.
            lastSpawnIndex = -1;

            // Generate uncollected treasures 

            int index1;
            // Walks active treasure maps backwards. A map whose TreasureID has no entry in
            // TreasureLocations is skipped and gets no map object.
            for (int i = Account.Instance.ActiveTreasureMaps.Property.Count - 1; i >= 0; i--)
            {
                index1 = System.Array.FindIndex(TreasureLocations, x =>
                {
                    return x.TreasureID == WelbeVel.Singleton<Account>.Instance.ActiveTreasureMaps.Property[i];
                });

                if (index1 != -1)
                {
                    MapTreasure treasure = Instantiate(TreasurePrefab, transform).GetComponent<MapTreasure>();
                    // Created under this object and then detached, so the treasure keeps its world
                    // position regardless of the map's transform.
                    treasure._transform.SetParent(null);
                    treasure._transform.position = TreasureLocations[index1].Transform.position;
                    treasure.TreasureID = TreasureLocations[index1].TreasureID;
                }
            }
        }

        private void Start()
        {
            player = MissionMapEvents.RequestPlayer();

            Initialise();

            QuestManager.CheckMainQuest();
            QuestManager.CheckStoryQuest();
        }


        private void Initialise()
        {
            // Populate locations array
            locations = locationsList.ToArray();

            // Create and register the pool of ships
            Transform[] clonedLocations = new Transform[maxShips];
            npcDespawnedShips = new List<GameObject>();
            // The pool has a fixed size of maxShips. Ships are only moved between the despawned
            // and spawned lists and are never destroyed, so initialShipSpawns must not exceed
            // maxShips.
            for (int i = 0; i < maxShips; i++)
            {
                // Instantiate ship prefabs
                npcDespawnedShips.Add(Instantiate(NPCShipPrefab, transform));
                // Unparent the ship to avoid responding to the Mission Map's position
                npcDespawnedShips[i].transform.SetParent(null);

                clonedLocations[i] = npcDespawnedShips[i].transform;
                npcDespawnedShips[i].SetActive(false);

                // Register to MissionMapPlayer for collision and follow response
                MissionMapEvents.RegisterShip(npcDespawnedShips[i].transform);
            }

            // Spawn the initial ships on the map
            if (!stopSpawning)
            {
                StartCoroutine("SpawnInitialShips");
                // Start coroutine for delay of next ship spawns
                StartCoroutine("ShipSpawnDelay");
            }
        }

        /// <summary>
        /// Restarts itself after every 3 to 6 second wait, so it runs until StopSpawning stops it
        /// by name. SpawnShip does nothing while the pool is empty.
        /// </summary>
        private IEnumerator ShipSpawnDelay()
        {
            yield return new WaitForSeconds(UnityEngine.Random.Range(3f, 6.0f));
            StartCoroutine(SpawnShip());
            StartCoroutine("ShipSpawnDelay");
        }

        private IEnumerator SpawnShip()
        {
            // Only add ship if there are ships left to add
            if (npcDespawnedShips.Count > 0)
            {
                npcSpawnedShips.Add(npcDespawnedShips[0]);
                npcDespawnedShips.RemoveAt(0);

                // To avoid setting end before start when setting random indices
                int randomStart = UnityEngine.Random.Range(0, locations.Length), randomEnd = randomStart;

                // To avoid setting the same start as the previously used (so we don't end up with two ships heading to the same destination at the same time)
                while (lastSpawnIndex == randomStart)
                {
                    randomStart = UnityEngine.Random.Range(0, locations.Length);
                }

                // To mitigate possibility of setting same start and end
                while (randomEnd == randomStart)
                {
                    randomEnd = UnityEngine.Random.Range(0, locations.Length);
                }

                // Store this index to prevent new ships colliding with each other
                lastSpawnIndex = randomStart;

                // Determine angle at spawn time
                float startAngle = Mathf.Rad2Deg * Mathf.Atan2(locations[randomEnd].position.x - locations[randomStart].position.x, locations[randomEnd].position.z - locations[randomStart].position.z);

                MapShip ship = npcSpawnedShips[npcSpawnedShips.Count - 1].GetComponent<MapShip>();
                ship.ShipData = MissionMapShipData.GenerateShip();
                ship.SpawnShip();
                ship.transform.position = locations[randomStart].position;
                ship.transform.eulerAngles = new Vector3(0f, startAngle, 0f);
                ship.Rigidbody.velocity = Vector3.zero;
                ship.PlaySpawnAnimation();

                // Register for MapShip dependent activities
                TriggerObject shipTrigger = ship.GetComponentInChildren<TriggerObject>(true);
                shipTrigger.OnTriggerEnterEvent += OnShipTriggerEnter;
                shipTrigger.OnTriggerEmptyEvent += OnShipTriggerEmpty;

                // Wait one frame to give time for the parent to be active
                yield return null;
                ship.gameObject.SetActive(true);

                // Send ship on path
                ship.SetTarget(locations[randomEnd].position);

                yield break;
            }
        }

        private IEnumerator SpawnInitialShips()
        {
            int[] randomStart = new int[initialShipSpawns], randomEnd = new int[initialShipSpawns];

            // Takes ships straight from the front of the pool. There is no count check here,
            // unlike in SpawnShip.
            for (int i = 0; i < initialShipSpawns; i++)
            {
                npcSpawnedShips.Add(npcDespawnedShips[0]);
                npcDespawnedShips.RemoveAt(0);

                MapShip ship = npcSpawnedShips[npcSpawnedShips.Count - 1].GetComponent<MapShip>();
                bool flag = true;

                // Ensure a new spawned point isn't too close along the path to another spawned point (i.e. avoid boats that spawn too close)
                while (flag)
                {
                    flag = false;

                    // To avoid setting end before start when setting random indices
                    randomStart[i] = randomEnd[i] = UnityEngine.Random.Range(0, locations.Length);

                    // To avoid setting the same start as the previously used (so we don't end up with two ships heading to the same destination at the same time)
                    while (lastSpawnIndex == randomStart[i])
                    {
                        randomStart[i] = UnityEngine.Random.Range(0, locations.Length);
                    }

                    // To mitigate possibility of setting same start and end
                    while (randomEnd[i] == randomStart[i])
                    {
                        randomEnd[i] = UnityEngine.Random.Range(0, locations.Length);
                    }

                    ship.MoveToRandomPointOnPath(locations[randomStart[i]].position, locations[randomEnd[i]].position);

                    // Check if a new spawn point is too close to another ship - mitigates the possibility of ships colliding
                    for (int j = 0; j < i; j++)
                    {
                        // SqrMagnitude is compared to 2500 directly, so ships closer than 50 units
                        // apart count as too close. The outer loop then re-rolls the start and end
                        // points and retries with no cap.
                        if (Vector3.SqrMagnitude(npcSpawnedShips[j].transform.position - ship.transform.position) < SHIP_SPAWN_DISTANCE)
                        {
                            flag = true;
                        }
                    }

                    if (flag)
                    {
                        ship.MoveToRandomPointOnPath(locations[randomStart[i]].position, locations[randomEnd[i]].position);
                    }
                }

                // Store this index to prevent new ships colliding with each other
                lastSpawnIndex = randomStart[i];

                ship.ShipData = MissionMapShipData.GenerateShip();
                ship.SpawnShip();
                ship.Rigidbody.velocity = Vector3.zero;
                ship.SkipSpawnAnimation();

                // Register for MapShip dependent activities
                TriggerObject shipTrigger = ship.GetComponentInChildren<TriggerObject>(true);
                shipTrigger.OnTriggerEnterEvent += OnShipTriggerEnter;
                shipTrigger.OnTriggerEmptyEvent += OnShipTriggerEmpty;
            }

            // Wait one frame to give time for the parents to be active
            yield return null;
            // Ships activate in the same order they were added, so npcSpawnedShips[i] lines up
            // with randomEnd[i]. This only holds while nothing else has modified the list yet.
            for (int i = 0; i < initialShipSpawns; i++)
            {
                MapShip ship = npcSpawnedShips[i].GetComponent<MapShip>();
                ship.gameObject.SetActive(true);

                // Send ship on path
                ship.SetTarget(locations[randomEnd[i]].position);
            }

            yield break;
        }

        /// <summary>
        /// The coroutines were started by name, so they can only be stopped by name here. A
        /// SpawnShip already in progress still finishes.
        /// </summary>
        public void StopSpawning()
        {
            stopSpawning = true;
            StopCoroutine("SpawnInitialShips");
            StopCoroutine("ShipSpawnDelay");
        }

        private void OnShipTriggerEnter()
        {
            // Rebuilds the list from scratch on every trigger change. This records which spawned
            // ships currently have a non-empty trigger.
            shipsInRange = new List<Transform>();
            for (int i = 0; i < npcSpawnedShips.Count; i++)
            {
                TriggerObject ship = npcSpawnedShips[i].GetComponentInChildren<TriggerObject>(true);
                if (!ship.IsEmpty)
                {
                    shipsInRange.Add(npcSpawnedShips[i].transform);
                }
            }
        }

        private void OnShipTriggerEmpty()
        {
            shipsInRange = new List<Transform>();
            for (int i = 0; i < npcSpawnedShips.Count; i++)
            {
                if (npcSpawnedShips[i] != null)
                {
                    TriggerObject ship = npcSpawnedShips[i].GetComponentInChildren<TriggerObject>(true);
                    if (!ship.IsEmpty)
                    {
                        shipsInRange.Add(npcSpawnedShips[i].transform);
                    }
                }
            }
        }

        // Method to return used ships to reusable ships
        // Called when ship has completed its path
        private void OnShipPathComplete(Transform ship)
        {
            for (int i = 0; i < npcSpawnedShips.Count; i++)
            {
                // Find the gameobject in the used ships list
                if (ship == npcSpawnedShips[i].transform)
                {
                    // Unregister from MapShip dependent activities
                    TriggerObject shipTrigger = npcSpawnedShips[i].GetComponentInChildren<TriggerObject>();
                    shipTrigger.OnTriggerEnterEvent -= OnShipTriggerEnter;
                    shipTrigger.OnTriggerEmptyEvent -= OnShipTriggerEmpty;

                    // The ship is unsubscribed before going back into the pool. SpawnShip
                    // subscribes again on reuse, so the handlers are never added twice.
                    npcSpawnedShips[i].SetActive(false);
                    npcDespawnedShips.Add(npcSpawnedShips[i]);
                    npcSpawnedShips.RemoveAt(i);

                    // Each finished path triggers an immediate replacement while spawning is on,
                    // on top of the timed spawns. The refresh after it drops the removed ship from
                    // shipsInRange.
                    if (!stopSpawning)
                        StartCoroutine(SpawnShip());
                    OnShipTriggerEmpty();

                    // break is needed because RemoveAt(i) shifts the list.
                    break;
                }
            }
        }

        private void OnRegisterMapIcon(Transform iconTransform, Location location, Vector2 offset)
        {
            // Only islands and settlements become ship start and end points.
            if (location.LocationType == LocationType.Island || location.LocationType == LocationType.Settlement)
            {
                locationsList.Add(iconTransform);
            }
        }

        private Quest[] OnRequestSettlementQuests(LocationID settlementID)
        {
            SettlementQuests match = settlementQuests.Find(x => x.LocationID == settlementID);
            // Returns null, after logging, for IDs skipped in Awake such as Hub or the three
            // islands.
            Quest[] settlementQuest = match != null ? match.Quests : null;
            if (settlementQuest == null)
                Debug.LogError("No quests found matching LocationID: " + settlementID.ToString());

            return settlementQuest;
        }

        private void OnAcceptQuest(int questID)
        {
            for (int i = settlementQuests.Count - 1; i >= 0; i--)
            {
                for (int j = 0; j < settlementQuests[i].Quests.Length; j++)
                {
                    // Matching slots are set to null, so callers of OnRequestSettlementQuests must
                    // handle null entries.
                    if (settlementQuests[i].Quests[j] != null && questID == settlementQuests[i].Quests[j].QuestID)
                    {
                        settlementQuests[i].Quests[j] = null;
                    }
                }
            }
        }
    }
}
