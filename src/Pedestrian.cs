using System.Collections.Generic;
using UnityEngine;
using UnityEngine.AI;
using DG.Tweening;

/// <summary>
/// Walks between random destinations and, after a random number of stops, returns to a random house
/// point and starts again.
/// </summary>
public class Pedestrian : MonoBehaviour
{
    public PedestrianType pedestrianType;
    public Transform PedestrianSpawn;
    public NavMeshAgent agent;

    public Vector2 NormalSpeed;
    public Vector2 DrunkSpeed;

    [HideInInspector]
    public TownPedestriansManager manager; //Manager that hands out destinations and avoidance priorities

    private float distance;
    private Vector3 agentDestination;
    private bool resetAgent;
    private int walkedToPoints;
    private int returnToHouse;

    private bool isNormal;
    private GameObject pedestrianBody;
    private Animator anim;
    private float animationSpeed;
    private int pedestrianIndexNum;

    public List<GameObject> NormalPedestrians = new List<GameObject>();
    public List<GameObject> DrunkPedestrians = new List<GameObject>();

    public void Initialize(PedestrianType type, Vector3 destination, TownPedestriansManager _manager, int NavPriority, int index)
    {
        manager = _manager;

        //Set values for behaviour
        agentDestination = destination;                      //Get random destination
        agent.SetDestination(agentDestination);              //Set destination
        agent.avoidancePriority = NavPriority;               //Set avoidance priority
        // The integer overload excludes the upper bound, so a pedestrian makes 3 to 10 stops
        // before going home.
        returnToHouse = Random.Range(3, 11);                 //Random amount of destinations to walk
        pedestrianIndexNum = index;                          //get indexNum

        //If the type is Normal it will be a normal pedestrian else a drunk one
        if (type == PedestrianType.Normal)
        {
            isNormal = true;
        }

        //Match the prefab with the correct style
        if (isNormal)
        {
            // The picked body is parented to this object, so it moves with the agent.
            pedestrianBody = Instantiate(NormalPedestrians[Random.Range(0, NormalPedestrians.Count)], PedestrianSpawn.position, Quaternion.identity, transform);            //Randomizes the Normal pedestrian for visual feedback and makes him a child of the pedestrianspawner
            agent.speed = Random.Range(NormalSpeed.x, NormalSpeed.y);                                                                                                           //Set normale speed
            // Scales the animation so the top of the speed range plays at 1; with a range of (1,
            // 2) and a speed of 1.5 it plays at 0.75.
            animationSpeed = agent.speed / NormalSpeed.y;                                                                                                                       //Set animation speed in comparison with the navmesh speed
        }
        else
        {
            pedestrianBody = Instantiate(DrunkPedestrians[Random.Range(0, DrunkPedestrians.Count)], PedestrianSpawn.position, Quaternion.identity, transform);                //Randomizes the Drunk pedestrian for visual feedback and makes him a child of the pedestrianspawner
            agent.speed = Random.Range(DrunkSpeed.x, DrunkSpeed.y);                                                                                                             //Set drunk speed
            animationSpeed = agent.speed / DrunkSpeed.y;                                                                                                                        //Set animation speed in comparison with the navmesh speed
        }

        anim = pedestrianBody.GetComponent<Animator>();                                                                                                                         //Fresh access to the animatorComponent
        anim.speed = animationSpeed;                                                                                                                                            //Set speed based on nav speed
        // The priority passed above is only a placeholder; the manager sets every priority again
        // once all pedestrians have reported their speed.
        manager.PedestrianAvoidance(pedestrianIndexNum, agent.speed);                                                                                                           //Sends call to adjust avoidance priority           
    }

    void Update()
    {
        //When agent it near the destination give a new one and increase the destinationcount
        distance = Vector3.SqrMagnitude(transform.position - agentDestination);

        // resetAgent keeps a reset from counting as another reached point.
        if (distance < 50f && !resetAgent)
        {
            walkedToPoints++;

            // The count reaches returnToHouse only here and is then cleared, so every round runs
            // the full number of stops.
            if (walkedToPoints == returnToHouse)
            {
                resetAgent = true;
                ResetPedestrian();
            }
            else
            {
                agentDestination = manager.PedestrianDestination(isNormal);
                agent.SetDestination(agentDestination);
            }
        }
    }

    /// <summary>
    /// Stops and disables the agent before moving it to a house point, then re-enables it.
    /// </summary>
    void ResetPedestrian()
    {
        agent.isStopped = true;
        agent.enabled = false;

        agent.Warp(manager.ResetPedestrian(isNormal, out agentDestination));
        agent.enabled = true;

        walkedToPoints = 0;
        resetAgent = false;

        // Waits one second at the house before walking on; the last argument makes DOTween ignore
        // the time scale.
        DOVirtual.DelayedCall(1f, () =>
        {
            agent.isStopped = false;
            agent.SetDestination(agentDestination);

        }, true);
    }
}
