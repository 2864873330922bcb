/*
 * Spawns a town's pedestrians and gives them places to go. Start adds up the normal and drunk
 * counts and spawns that many from the prefab, normal ones first. Each one takes a random spawn
 * point, which is then removed from its list so no two share it. During Initialize, each
 * Pedestrian calls back into PedestrianAvoidance; once every pedestrian has reported, priorities
 * are reassigned so that faster ones get lower numbers. PedestrianDestination and ResetPedestrian
 * hand out random destination and house positions, which may repeat.
 */
using System.Collections.Generic;
using UnityEngine;

public class TownPedestriansManager : MonoBehaviour
{
    [System.Serializable]
    public class TownBuildings
    {
        public List<Transform> HouseSpawnPoints = new List<Transform>();
        public List<Transform> NormalSpawnPoints = new List<Transform>();
        public List<Transform> DrunkSpawnPoints = new List<Transform>();
        public List<Transform> DrunkDestinations = new List<Transform>();
        public List<Transform> NormalDestinations = new List<Transform>();
    }

    public int amountOfDrunkPedestrians;
    public int amountOfNormalPedestrians;
    public GameObject PedestrianPrefab;
    public GameObject PederstrianParent;
    public TownBuildings Buildings;

    /// <summary>
    /// Set in Start as the sum of both counts; SpawnPedestrians and PedestrianAvoidance both rely
    /// on it, so calling either before Start spawns or sorts nothing.
    /// </summary>
    private int MaxAmountOfPedestrians;
    /// <summary>
    /// x holds the pedestrian's spawn index and y its agent speed; the index is stored as a float
    /// and rounded back when it is used.
    /// </summary>
    private List<Vector2> PedestrianIndexAndSpeed = new List<Vector2>();
    /// <summary>
    /// Ordered by spawn order, which matches the index each pedestrian reports to
    /// PedestrianAvoidance.
    /// </summary>
    private List<Pedestrian> SpawnedPedestrians = new List<Pedestrian>();

    //Spawns all the pedestrians on start
    void Start()
    {
        MaxAmountOfPedestrians = amountOfDrunkPedestrians + amountOfNormalPedestrians;                                                                                                                                              //Get total of pedestrians that will spawn
        SpawnPedestrians();
    }

    //Real spawn method
    public void SpawnPedestrians()
    {
        int tempNormal = 0;
        int indexNum = 0;
        
        for (int i = 0; i < MaxAmountOfPedestrians; i++)
        {
            GameObject tempPed;
            Pedestrian pedestrian;

            // The first amountOfNormalPedestrians iterations spawn normal pedestrians and the rest
            // spawn drunk ones; for example, 3 normal and 2 drunk gives indices 0-2 normal and 3-4
            // drunk.
            if (tempNormal < amountOfNormalPedestrians)
            {
                Vector3 spawnLocation = SpawnLocation(true);
                tempPed = Instantiate(PedestrianPrefab, spawnLocation, Quaternion.identity, PederstrianParent.transform);
                pedestrian = tempPed.GetComponent<Pedestrian>();
                pedestrian.agent.Warp(spawnLocation);
                // Added before Initialize, because Initialize calls PedestrianAvoidance, and when
                // the last pedestrian reports, that method reads this list.
                SpawnedPedestrians.Add(pedestrian);
                // indexNum always equals i here, so the starting avoidance priority equals the
                // spawn index until PedestrianAvoidance reassigns it.
                pedestrian.Initialize(PedestrianType.Normal, PedestrianDestination(true), this, indexNum, i);
                tempNormal++;
            }
            else
            {
                Vector3 spawnLocation = SpawnLocation(false);
                tempPed = Instantiate(PedestrianPrefab, spawnLocation, Quaternion.identity, PederstrianParent.transform);
                pedestrian = tempPed.GetComponent<Pedestrian>();
                pedestrian.agent.Warp(spawnLocation);
                SpawnedPedestrians.Add(pedestrian);
                pedestrian.Initialize(PedestrianType.Drunk, PedestrianDestination(false), this, indexNum, i);
            }

            indexNum++;
        }
    }

    //Simple method to see where to spawn something and setting the location
    public Vector3 SpawnLocation(bool IsNormal)
    {
        Vector3 locationToSpawn = Vector3.zero;

        if (IsNormal)
        {
            Transform tempTrans = Buildings.NormalSpawnPoints[Random.Range(0, Buildings.NormalSpawnPoints.Count)];
            // Removing the point means each spawn point is used at most once. There must be at
            // least as many points as pedestrians of that type; otherwise Random.Range(0, 0)
            // returns 0 and indexing the empty list throws.
            Buildings.NormalSpawnPoints.Remove(tempTrans);
            locationToSpawn = tempTrans.position;
        }
        else
        {
            Transform tempTrans = Buildings.DrunkSpawnPoints[Random.Range(0, Buildings.DrunkSpawnPoints.Count)];
            Buildings.DrunkSpawnPoints.Remove(tempTrans);
            locationToSpawn = tempTrans.position;
        }

        return locationToSpawn;
    }

    //Simple method to see what the next destination will be
    public Vector3 PedestrianDestination(bool IsNormal)
    {
        if (IsNormal)
        {
            // The integer Random.Range excludes its maximum, so every destination in the list can
            // be picked, and the same one may come up twice in a row.
            return Buildings.NormalDestinations[Random.Range(0, Buildings.NormalDestinations.Count)].position;
        }
        else
        {
            return Buildings.DrunkDestinations[Random.Range(0, Buildings.DrunkDestinations.Count)].position;
        }
    }

    //Simple method which gives back a new location to spawn a pedestrian and gets a Vector3 destination based on if its an normal pedestrian
    public Vector3 ResetPedestrian(bool IsNormal, out Vector3 destination)
    {
        if (IsNormal)
        {
            destination = PedestrianDestination(true);
        }
        else
        {
            destination = PedestrianDestination(false);
        }

        // House spawn points are not removed, so several resetting pedestrians may reappear at the
        // same house.
        return Buildings.HouseSpawnPoints[Random.Range(0, Buildings.HouseSpawnPoints.Count)].position;
    }

    public void PedestrianAvoidance(int indexNum, float speed)
    {
        // Entries are collected in call order, and nothing is reassigned until all
        // MaxAmountOfPedestrians have reported.
        PedestrianIndexAndSpeed.Add(new Vector2(indexNum, speed));

        if (PedestrianIndexAndSpeed.Count == MaxAmountOfPedestrians)
        {
            // Sorting ascending by speed and then reversing puts the fastest first. For example,
            // speeds 2.5, 4 and 3 for indices 0, 1 and 2 become (1,4), (2,3), (0,2.5), so
            // pedestrian 1 gets priority 0, pedestrian 2 gets 1 and pedestrian 0 gets 2.
            PedestrianIndexAndSpeed.Sort((vec1, vec2) => vec1.y.CompareTo(vec2.y));
            PedestrianIndexAndSpeed.Reverse();

            for (int i = 0; i < SpawnedPedestrians.Count; i++)
            {
                // Unity's NavMesh avoidance treats a lower avoidancePriority as more important, so
                // slower pedestrians give way to faster ones.
                SpawnedPedestrians[Mathf.RoundToInt(PedestrianIndexAndSpeed[i].x)].agent.avoidancePriority = i;
            }
        }
    }
}
