/*
 * xUnit tests that build small scenes of ships, targets and behaviour trees, run simulated time,
 * and check how the game's AI tasks and components act. The helpers create each GameObject
 * inactive, attach a NavMeshAgent, a BehaviorTree and game components, set their fields, and only
 * then activate it, so every component starts with its settings already in place. Each test then
 * advances the engine through EngineHost frames or RunFor spans. It reads back agent destinations,
 * transforms, shared tree variables and the tree's ExecutionStatus. Several tests swap a tree's
 * ExternalBehavior partway through to try one task at a time on the same object.
 */
using System.Collections.Generic;
using System.Linq;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime.Tasks.Movement;
using BehaviorDesigner.Runtime.Tasks.UnityGameObject;
using BehaviorDesigner.Runtime.Tasks.Basic.UnityBehaviour;
using UnityEngine;
using UnityEngine.AI;
using Xunit;

public class AITests : GameTest
{
    // ---- scene-building helpers ----

    private static GameObject Inactive(string name, Vector3 at = default(Vector3))
    {
        GameObject go = new GameObject(name);
        // Deactivating right after creation keeps components added later from running their
        // start-up code until the caller activates the object, so fields set in between are
        // already there when they do.
        go.SetActive(false);
        go.transform.position = at;
        return go;
    }

    private static ExternalBehaviorTree Tree(Task root)
    {
        // Each call makes a new tree asset whose whole behaviour is the one root task given, so a
        // test can try a single task on its own.
        ExternalBehaviorTree tree = ScriptableObject.CreateInstance<ExternalBehaviorTree>();
        tree.RootTask = root;
        return tree;
    }

    /// <summary>
    /// An AI agent as a scene holds it: NavMeshAgent and BehaviorTree on one object, optionally
    /// the ship component (Enemy) the movement tasks read their speed caps from.
    /// </summary>
    private static BehaviorTree Agent(string name, Vector3 at, Task root, float shipSpeed = 0f)
    {
        GameObject go = Inactive(name, at);
        go.AddComponent<NavMeshAgent>();
        // With shipSpeed left at 0 no Enemy is added, and tasks that read speed caps from the ship
        // find none; the fixed RotationSpeed of 90 is what J8_2 later sees as the agent's
        // angularSpeed.
        if (shipSpeed > 0f)
        {
            Enemy ship = go.AddComponent<Enemy>();
            ship.Speed = shipSpeed;
            ship.RotationSpeed = 90f;
        }
        BehaviorTree bt = go.AddComponent<BehaviorTree>();
        bt.ExternalBehavior = Tree(root);
        // The tree gets its asset while the object is still inactive; activating last starts the
        // agent and the tree together with the root task already set.
        go.SetActive(true);
        return bt;
    }

    private static GameObject Target(string name, Vector3 at, string tag = null)
    {
        GameObject go = new GameObject(name);
        go.transform.position = at;
        // A null tag leaves the object with its default tag.
        if (tag != null)
        {
            go.tag = tag;
        }
        return go;
    }

    private static Vector3 Flat(Vector3 v)
    {
        // Dropping the height lets the tests measure distances and angles on the sea plane only;
        // for example (3, 7, 4) becomes (3, 0, 4).
        return new Vector3(v.x, 0f, v.z);
    }

    // ---- J8.1 ----

    [Fact]
    public void J8_1_GiveAnAIShipItsRoleAndTree()
    {
        GameObject wayPoint = Target("WayPoint", new Vector3(0f, 0f, 400f));
        // Tagged Player so that its size, registered below, is the player's size the distance
        // variables are expected to follow.
        GameObject player = Target("Player", new Vector3(0f, 0f, -100f), "Player");

        List<ExternalBehaviorTree> trees = new List<ExternalBehaviorTree>();
        // Five trees, one per role slot, all holding a FollowPath, so whichever one SetAI picks
        // still drives the ship to a waypoint; the Same check below tells which slot was chosen.
        for (int i = 0; i < 5; i++)
        {
            trees.Add(Tree(new FollowPath()));
        }

        GameObject go = Inactive("PatrolShip");
        // The UnassignedShip tag is expected to be replaced by Enemy once SetAI has run.
        go.tag = "UnassignedShip";
        go.AddComponent<NavMeshAgent>();
        BehaviorTree bt = go.AddComponent<BehaviorTree>();
        SetAI ai = go.AddComponent<SetAI>();
        ai.AI = SetAI.AItype.enemy_Patrol;
        ai.behaviortrees = trees;
        // setSpeed true has SetAI put movementSpeed on the ship, which the test reads back as
        // enemy.Speed 12.
        ai.speedValues = new SetAI.SetSpeedValues { setSpeed = true, movementSpeed = 12f, rotationSpeed = 40f };
        ai.convoyVariables = new SetAI.SetConvoy();
        ai.protectorVariables = new SetAI.SetProtector();
        ai.patrolVariables = new SetAI.SetPatrol();
        ai.patrolVariables.wayPoints.Add(wayPoint);
        // Activating runs SetAI with every setting in place; from here on the components it added
        // can be read.
        go.SetActive(true);

        // The patrol role: an enemy ship with health, visibility and death, the patrol tree, its variables and tag.
        Enemy enemy = go.GetComponent<Enemy>();
        Assert.NotNull(enemy);
        Assert.Null(go.GetComponent<AllyShip>());
        Assert.NotNull(go.GetComponent<EnemyHealth>());
        Assert.NotNull(go.GetComponent<IsShipVisibleListener>());
        Assert.NotNull(go.GetComponent<ShipDeath>());
        Assert.Equal("Enemy", go.tag);
        // The patrol role is expected to use the third tree of the list, index 2.
        Assert.Same(trees[2], bt.ExternalBehavior);
        Assert.Equal(12f, enemy.Speed);
        // The waypoint list from patrolVariables is expected to arrive in the tree's WayPoints
        // variable.
        Assert.Equal(new[] { wayPoint }, ((SharedGameObjectList)bt.GetVariable("WayPoints")).Value);

        // The tree runs: the ship heads for its waypoint at its speed.
        EngineHost.RunFor(1f);
        NavMeshAgent agent = go.GetComponent<NavMeshAgent>();
        Assert.Equal(wayPoint.transform.position, agent.destination);
        // At speed 12 the ship covers at most 12 in one second; the range 10 to 13 allows for the
        // time spent speeding up.
        Assert.InRange(go.transform.position.z, 10f, 13f);

        // Both ship sizes registered: the move and stop distances of the tree follow them.
        EventManager.RegisterShipSize(go.transform, 10f);
        EventManager.RegisterShipSize(player.transform, 20f);
        // 45 and 42 are the values the tree's distance variables are expected to hold once both
        // sizes, 10 for this ship and 20 for the player, are registered.
        Assert.Equal(45f, (float)bt.GetVariable("moveDistance").GetValue());
        Assert.Equal(42f, (float)bt.GetVariable("stopDistance").GetValue());
    }

    [Fact]
    public void SetAI_ConvoyAllySailsToItsWayPoint()
    {
        GameObject wayPoint = Target("WayPoint", new Vector3(0f, 0f, 300f));
        List<ExternalBehaviorTree> trees = new List<ExternalBehaviorTree>();
        for (int i = 0; i < 5; i++)
        {
            // The tree asset binds the follow target to its "WayPoint" variable.
            Follow follow = new Follow();
            // A SharedGameObject with only a Name is unbound; the tree fills it from its own
            // variable of that name when it starts.
            follow.target = new SharedGameObject();
            follow.target.Name = "WayPoint";
            trees.Add(Tree(follow));
        }

        // With followPlayer false the convoy ally is expected to head for convoy.wayPoint and not
        // for a player.
        SetAI.SetConvoy convoy = new SetAI.SetConvoy();
        convoy.followPlayer = false;
        convoy.wayPoint = wayPoint;
        BehaviorTree bt = ConvoyShip(trees, convoy);
        GameObject go = bt.gameObject;

        Assert.NotNull(go.GetComponent<AllyShip>());
        Assert.NotNull(go.GetComponent<AllyHealth>());
        Assert.Equal("Ally", go.tag);
        // The convoy role is expected to use the first tree, index 0.
        Assert.Same(trees[0], bt.ExternalBehavior);
        EngineHost.RunFor(1f);
        Assert.Equal(wayPoint.transform.position, go.GetComponent<NavMeshAgent>().destination);
        // SetSpeedValues is left at its defaults here, and the ship is expected to cover only 4 to
        // 6 in the first second.
        Assert.InRange(go.transform.position.z, 4f, 6f);

        // A ship's size registered before the player ship spawns is passed over; the player's sets the distances.
        EventManager.RegisterShipSize(go.transform, 10f);
        // This ship is not tagged Player, so its size of 15 is expected to leave the distances
        // unchanged.
        EventManager.RegisterShipSize(Target("Other", Vector3.zero).transform, 15f);
        EventManager.RegisterShipSize(Target("Player", Vector3.zero, "Player").transform, 20f);
        // From the same sizes 10 and 20 the convoy tree is expected to hold 30, unlike the patrol
        // tree's 45.
        Assert.Equal(30f, (float)bt.GetVariable("moveDistance").GetValue());
    }

    /// <summary>A ship whose SetAI makes it a convoy ally with the given trees and convoy settings.</summary>
    private static BehaviorTree ConvoyShip(List<ExternalBehaviorTree> trees, SetAI.SetConvoy convoy)
    {
        GameObject go = Inactive("ConvoyShip");
        go.AddComponent<NavMeshAgent>();
        BehaviorTree bt = go.AddComponent<BehaviorTree>();
        SetAI ai = go.AddComponent<SetAI>();
        ai.AI = SetAI.AItype.ally_convoy;
        ai.behaviortrees = trees;
        ai.speedValues = new SetAI.SetSpeedValues();
        ai.convoyVariables = convoy;
        ai.patrolVariables = new SetAI.SetPatrol();
        ai.protectorVariables = new SetAI.SetProtector();
        go.SetActive(true);
        return bt;
    }

    [Fact]
    public void SetAI_ConvoyAllyFollowsThePlayer()
    {
        // The player ship puts itself in the trees' global "Player" (Player.SetupPlayerForAI).
        GameObject player = Target("Player", new Vector3(0f, 0f, 300f), "Player");
        // The global is set before the ship exists, so the Follow task's unset target is expected
        // to resolve to the player when the tree starts.
        GlobalVariables.Instance.SetVariable("Player", (SharedGameObject)player);
        List<ExternalBehaviorTree> trees = new List<ExternalBehaviorTree>();
        for (int i = 0; i < 5; i++)
        {
            trees.Add(Tree(new Follow()));
        }

        // A default SetConvoy is used as it is; under these defaults the ally is expected to
        // follow the player.
        BehaviorTree bt = ConvoyShip(trees, new SetAI.SetConvoy());
        GameObject go = bt.gameObject;

        Assert.Same(player, bt.FindTask<Follow>().target.Value);
        EngineHost.RunFor(1f);
        Assert.Equal(player.transform.position, go.GetComponent<NavMeshAgent>().destination);
        Assert.InRange(go.transform.position.z, 4f, 6f);
    }

    [Fact]
    public void SetAI_ShipSlotSwapsOnlyOnItsOwnShipsVisibility()
    {
        // The SpawnManager comes first because the slot listeners are expected to take and return
        // placeholders through its pool.
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
        GameObject ship = Scene.Prefab("Ship");
        ship.AddComponent<IsShipVisible>();
        GameObject placeholder = Scene.Prefab("Placeholder");
        placeholder.AddComponent<IsShipVisible>();
        IsShipVisibleListener a = new GameObject("SlotA").AddComponent<IsShipVisibleListener>();
        IsShipVisibleListener b = new GameObject("SlotB").AddComponent<IsShipVisibleListener>();

        // A's placeholder is seen: A gets the ship, the placeholder goes back to the pool and on to B.
        a.SetShipPrefabs(ship, placeholder, null);
        // The placeholder A shows before it is seen; keeping it lets the test check that the same
        // object later turns up under B.
        IsShipVisible first = a.GetComponentInChildren<IsShipVisible>();
        // OnBecameVisible is called directly, as the engine would call it when the renderer comes
        // into view.
        first.OnBecameVisible();
        IsShipVisible shipOfA = a.GetComponentInChildren<IsShipVisible>();
        b.SetShipPrefabs(ship, placeholder, null);
        // B is expected to reuse the very placeholder A gave up, which shows it went back to the
        // pool.
        Assert.Same(first, b.GetComponentInChildren<IsShipVisible>());
        shipOfA.OnBecameInvisible();
        // Only A's own ship going out of view clears A's state.
        Assert.False(a.VisibilityState);

        // B's placeholder seen swaps B only.
        first.OnBecameVisible();
        // The same placeholder object now sits under B, so its visibility sets B's state while A
        // stays false.
        Assert.True(b.VisibilityState);
        Assert.False(a.VisibilityState);
    }

    [Fact]
    public void SetAI_WithoutTreesAddsNothing()
    {
        GameObject go = Inactive("Ship");
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<BehaviorTree>();
        // behaviortrees is never assigned here, and SetAI is expected to add neither a ship nor a
        // health component.
        go.AddComponent<SetAI>().AI = SetAI.AItype.ally_convoy;
        go.SetActive(true);
        // One frame gives SetAI its chance to run before the checks.
        EngineHost.Frame();

        Assert.Null(go.GetComponent<Enemy>());
        Assert.Null(go.GetComponent<Health>());
    }

    // ---- J8.2 ----

    [Fact]
    public void J8_2_SteerAIShipsOnTheNavMeshWithinSpeedCaps()
    {
        GameObject target = Target("Target", new Vector3(0f, 0f, 500f));
        Follow follow = new Follow();
        follow.target = target;
        // Follow is bound straight to the target object; shipSpeed 8 adds an Enemy whose caps the
        // task is expected to hand to the agent.
        BehaviorTree bt = Agent("Ship", Vector3.zero, follow, 8f);
        NavMeshAgent agent = bt.GetComponent<NavMeshAgent>();

        // The ship's speed becomes the agent's; it sails toward the target at that speed.
        EngineHost.RunFor(2f);
        // 8 and 90 are the Enemy's Speed and the RotationSpeed the Agent helper sets.
        Assert.Equal(8f, agent.speed);
        Assert.Equal(90f, agent.angularSpeed);
        // Two seconds at 8 give at most 16 along z; 14 to 17 allows for speeding up.
        Assert.InRange(bt.transform.position.z, 14f, 17f);

        // The tree stops: the agent stops too.
        bt.enabled = false;
        // Disabling the BehaviorTree is expected to halt the agent, so z must not change over the
        // next second.
        float z = bt.transform.position.z;
        EngineHost.RunFor(1f);
        Assert.Equal(z, bt.transform.position.z);
    }

    // ---- J8.3 ----

    [Fact]
    public void J8_3_AttackByCirclingOrFlanking()
    {
        GameObject target = Target("Target", new Vector3(0f, 0f, 200f));
        CircleAttack circle = new CircleAttack();
        circle.target = target;
        // arriveDistance 5 sets how close the ship must get to a circle point before it moves on
        // to the next one.
        circle.arriveDistance = 5f;
        BehaviorTree bt = Agent("Ship", Vector3.zero, circle, 40f);
        NavMeshAgent agent = bt.GetComponent<NavMeshAgent>();

        // The first point is on a circle of radius 30-60 around the target, on the near side.
        EngineHost.Frame();
        float radius = Vector3.Distance(Flat(agent.destination), Flat(target.transform.position));
        Assert.InRange(radius, 30f, 60f);
        // The ship starts at z 0 and the target at z 200, so the near side of the circle has z
        // below 200.
        Assert.True(agent.destination.z < 200f);

        // Arriving, it goes on to the next point of the same circle.
        Vector3 first = agent.destination;
        // Six seconds at speed 40 cover up to 240 units, and the ship is expected to have reached
        // the first point and taken the next.
        EngineHost.RunFor(6f);
        Assert.NotEqual(first, agent.destination);
        // The new point keeps the same radius, to two decimal places.
        Assert.Equal(radius, Vector3.Distance(Flat(agent.destination), Flat(target.transform.position)), 2);

        // The target moves away: the ship re-paths to the circle around its new place.
        target.transform.position = new Vector3(300f, 0f, 200f);
        EngineHost.Frame();
        // One frame after the target moves 300 along x, the destination is expected to lie on a
        // circle of the same radius around the new position.
        Assert.Equal(radius, Vector3.Distance(Flat(agent.destination), Flat(target.transform.position)), 2);

        // Flanking: a ship behind the target heads for the point 100 to its side and 25 back.
        GameObject fleeing = Target("Fleeing", new Vector3(-500f, 0f, 200f));
        FlankSides flank = new FlankSides();
        flank.Target = fleeing;
        // MoveDistance is given squared: 250 * 250 = 62500. The flanker starts 200 from the
        // fleeing ship, and 200 squared is 40000, within it.
        flank.MoveDistance = 250f * 250f;
        BehaviorTree flanker = Agent("Flanker", new Vector3(-500f, 0f, 0f), flank, 20f);
        EngineHost.Frame();
        // From the target at (-500, 0, 200), the expected point (-600, 0, 175) is 100 along -x and
        // 25 back along -z.
        Assert.Equal(new Vector3(-600f, 0f, 175f), flanker.GetComponent<NavMeshAgent>().destination);

        // The target sinks within MoveDistance (squared): the flanker makes for its last flank point.
        Object.Destroy(fleeing);
        // Two frames let the tree notice the destroyed target before the check.
        EngineHost.Frames(2);
        // The point expected once the target is gone, (-600, 0, 225), lies 50 along z from the
        // first flank point.
        Assert.Equal(new Vector3(-600f, 0f, 225f), flanker.GetComponent<NavMeshAgent>().destination);

        // A random attack point within 100 of the target, held for TimeToAttack (10 s), then Failure.
        GameObject other = Target("Other", new Vector3(500f, 0f, -500f));
        RandomAttackLocation random = new RandomAttackLocation();
        random.Target = other;
        BehaviorTree raider = Agent("Raider", new Vector3(500f, 0f, -800f), random, 20f);
        EngineHost.Frame();
        // Only x and z are checked, each offset from the target's position within 100.
        Vector3 offset = raider.GetComponent<NavMeshAgent>().destination - other.transform.position;
        Assert.InRange(Mathf.Abs(offset.x), 0f, 100f);
        Assert.InRange(Mathf.Abs(offset.z), 0f, 100f);
        EngineHost.RunFor(9.5f);
        // 9.5 s is just short of the 10 s TimeToAttack, so the tree still runs; one more second
        // passes the limit and it fails.
        Assert.Equal(TaskStatus.Running, raider.ExecutionStatus);
        EngineHost.RunFor(1f);
        Assert.Equal(TaskStatus.Failure, raider.ExecutionStatus);

        // On interval: one step per Interval (5 s), from the ship's own bearing on the target, however
        // often the target moves; none while the tree is stopped, and the steps go on when it starts again.
        CircleAttack timed = new CircleAttack();
        timed.target = target;
        // CircleOnInterval makes the task step around the circle on a timer instead of on arrival.
        timed.CircleOnInterval = true;
        timed.arriveDistance = 5f;
        BehaviorTree stepper = Agent("Stepper", new Vector3(300f, 0f, 0f), timed, 40f);
        NavMeshAgent stepAgent = stepper.GetComponent<NavMeshAgent>();
        EngineHost.RunFor(5f);
        // The target moves twice within one interval, and only one step is expected to follow,
        // taken from the stepper's own bearing.
        target.transform.position = new Vector3(600f, 0f, 200f);
        EngineHost.RunFor(1f);
        target.transform.position = new Vector3(600f, 0f, 220f);
        EngineHost.RunFor(5.2f);
        Vector3 step = stepAgent.destination;
        // Each step is expected to turn the ship's bearing on the target by 30 to 40 degrees,
        // measured on the sea plane.
        Assert.InRange(Vector3.Angle(Flat(stepper.transform.position - target.transform.position), Flat(step - target.transform.position)), 30f, 40f);
        EngineHost.RunFor(4.5f);
        // 4.5 s is under the 5 s interval, so the destination must not change yet.
        Assert.Equal(step, stepAgent.destination);
        stepper.enabled = false;
        EngineHost.RunFor(6f);
        // With the tree disabled for 6 s, longer than one interval, no step may happen.
        Assert.Equal(step, stepAgent.destination);
        stepper.enabled = true;
        // After re-enabling, one frame settles the destination; 5.2 s later, past one interval, a
        // new step is expected.
        EngineHost.Frame();
        step = stepAgent.destination;
        EngineHost.RunFor(5.2f);
        Assert.NotEqual(step, stepAgent.destination);
    }

    // ---- J8.4 ----

    [Fact]
    public void J8_4_FollowATargetAPathOrTheWaypointGraph()
    {
        // From behind: the ship makes for the point TargetDistance behind the target.
        GameObject leader = Target("Leader", new Vector3(0f, 0f, 100f));
        // Yaw 90 turns the leader's forward to +x, so behind it lies along -x: 30 back from (0, 0,
        // 100) is (-30, 0, 100), checked to three decimals.
        leader.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        FollowFromBehind behind = new FollowFromBehind();
        behind.target = leader;
        behind.TargetDistance = 30f;
        BehaviorTree escort = Agent("Escort", Vector3.zero, behind, 10f);
        EngineHost.Frame();
        Assert.Equal(-30f, escort.GetComponent<NavMeshAgent>().destination.x, 3);
        Assert.Equal(100f, escort.GetComponent<NavMeshAgent>().destination.z, 3);

        // With a timer: it follows, and gives up with Failure after 10 s.
        FollowWithTimer timed = new FollowWithTimer();
        timed.target = leader;
        BehaviorTree chaser = Agent("Chaser", new Vector3(0f, 0f, -200f), timed, 10f);
        EngineHost.RunFor(9.5f);
        // While running, FollowWithTimer is expected to aim straight at the leader's position; 9.5
        // s stays inside its 10 s limit and one more second ends it with Failure.
        Assert.Equal(leader.transform.position, chaser.GetComponent<NavMeshAgent>().destination);
        Assert.Equal(TaskStatus.Running, chaser.ExecutionStatus);
        EngineHost.RunFor(1f);
        Assert.Equal(TaskStatus.Failure, chaser.ExecutionStatus);

        // A path: waypoint after waypoint, the next once within 150 of the current one.
        GameObject a = Target("A", new Vector3(0f, 0f, 300f));
        GameObject b = Target("B", new Vector3(0f, 0f, 900f));
        FollowPath path = new FollowPath();
        path.WayPoints = new List<GameObject> { a, b };
        BehaviorTree patrol = Agent("Patrol", Vector3.zero, path, 100f);
        EngineHost.Frame();
        Assert.Equal(a.transform.position, patrol.GetComponent<NavMeshAgent>().destination);
        EngineHost.RunFor(2f);
        // At speed 100 the ship passes z 150, within 150 of A at z 300, well inside two seconds,
        // so the destination is expected to have moved on to B.
        Assert.Equal(b.transform.position, patrol.GetComponent<NavMeshAgent>().destination);
    }

    [Fact]
    public void FollowPath_PastTheLastWaypointKeepsTrackingIt()
    {
        GameObject a = Target("A", new Vector3(0f, 0f, 100f));
        GameObject b = Target("B", new Vector3(0f, 0f, 200f));
        FollowPath path = new FollowPath();
        path.WayPoints = new List<GameObject> { a, b };
        BehaviorTree patrol = Agent("Patrol", Vector3.zero, path, 50f);
        EngineHost.RunFor(5f);
        // At speed 50, five seconds cover up to 250, enough to pass A at z 100 and settle at B at
        // z 200, to one decimal.
        Assert.Equal(200f, patrol.transform.position.z, 1);

        // The last waypoint drifts away: the ship goes after it.
        b.transform.position = new Vector3(0f, 0f, 1000f);
        EngineHost.Frame();
        Assert.Equal(b.transform.position, patrol.GetComponent<NavMeshAgent>().destination);
        // The task keeps the last waypoint as its destination and stays Running, without
        // finishing.
        Assert.Equal(TaskStatus.Running, patrol.ExecutionStatus);
    }

    [Fact]
    public void NodeNetwork_NodesFromDummiesInsideItsBox()
    {
        GameObject map = Inactive("Map");
        BoxCollider box = map.AddComponent<BoxCollider>();
        // The box is 100 by 10 by 100 around the map's origin, so a dummy is inside only within 50
        // along x and z.
        box.size = new Vector3(100f, 10f, 100f);
        NodeNetwork network = map.AddComponent<NodeNetwork>();
        Transform inside = Target("Node_1", new Vector3(10f, 0f, 10f)).transform;
        // SetParent with worldPositionStays true keeps each dummy at its world position under the
        // map.
        inside.SetParent(map.transform, true);
        // Node_2 sits on the same spot as Node_1, and the two together are expected to yield a
        // single node.
        Transform twin = Target("Node_2", new Vector3(10f, 0f, 10f)).transform;
        twin.SetParent(map.transform, true);
        // Node_3 at x 500 lies outside the box.
        Transform outside = Target("Node_3", new Vector3(500f, 0f, 0f)).transform;
        outside.SetParent(map.transform, true);
        // Node_ignore is inside the box but carries the text "ignore" passed below.
        Transform ignored = Target("Node_ignore", new Vector3(-10f, 0f, 0f)).transform;
        ignored.SetParent(map.transform, true);
        map.SetActive(true);

        // Of the four dummies, only one node is expected to be built from this call.
        network.GenerateNodesFromDummies("Node", "ignore");

        Assert.Single(network.Nodes);
        // GetNode is expected to return the node made from a dummy's transform, and null for the
        // dummy outside the box.
        Assert.Same(inside, network.GetNode(inside).myTransform);
        Assert.Null(network.GetNode(outside));
    }

    // ---- J8.5 ----

    [Fact]
    public void J8_5_TakeABroadsideFiringPosition()
    {
        GameObject target = Target("Target", new Vector3(500f, 0f, 600f));
        SetFiringPosition firing = new SetFiringPosition();
        firing.Target = target;
        // The ship at (490, 0, 500) is 10 across and 100 short of the target at (500, 0, 600).
        BehaviorTree bt = Agent("Ship", new Vector3(490f, 0f, 500f), firing, 10f);

        // Nearly side-on already, on the target's right-hand side: the hull turns the short way and stays there.
        bt.transform.rotation = Quaternion.Euler(0f, 80f, 0f);
        EngineHost.RunFor(6f);
        // From yaw 80 the short turn to 90 is 10 degrees, which puts the hull side-on to the line
        // toward the target along +z.
        Assert.Equal(90f, bt.transform.eulerAngles.y, 0);
        // The agent is expected to no longer steer the hull's rotation once the task takes
        // position.
        Assert.False(bt.GetComponent<NavMeshAgent>().updateRotation);
        // DistanceFromTarget is expected to hold the squared distance: 10 squared plus 100 squared
        // is 100 + 10000 = 10100.
        Assert.Equal(10100f, (float)bt.FindTask<SetFiringPosition>().DistanceFromTarget.Value, 0);
    }

    // ---- J8.6 ----

    /// <summary>
    /// The battle's guns and shells: the "Erie" hull with one US_A1 mount and a hull collider, the
    /// US_A1 gun, cannonball shells and the SpawnManager that pools them.
    /// </summary>
    private static void BuildGunsAndShells()
    {
        GameObject assets = Inactive("Assets");
        // Gun and shell objects sit under an inactive parent, so they are not live in the scene
        // themselves.
        GameObject gun = new GameObject("US_A1");
        gun.transform.SetParent(assets.transform, false);
        gun.AddComponent<Gun>();
        // The database entries for the US_A1 gun and the cannonball shell are pointed at these
        // objects.
        Database.Instance.GetGun("US_A1").Prefab = gun;
        GameObject shell = new GameObject("Shell");
        shell.transform.SetParent(assets.transform, false);
        shell.AddComponent<Projectile>();
        Database.Instance.GetProjectile(ProjectileType.Cannonball).Shell = shell;
        GameObject hull = Database.Instance.GetShip("Erie").Prefab;
        // An empty child named US_A1 on the Erie hull is its one gun mount.
        new GameObject("US_A1").transform.SetParent(hull.transform, false);
        hull.AddComponent<BoxCollider>().size = new Vector3(10f, 10f, 30f);
        new GameObject("SpawnManager").AddComponent<SpawnManager>();
    }

    private static EnemyHealth EnemyShip(string name, Vector3 at)
    {
        GameObject go = Inactive(name, at);
        go.tag = "Enemy";
        // StartHealth 100 lets the test see damage as CurrentHealth dropping below it.
        go.AddComponent<EnemyHealth>().StartHealth = 100f;
        go.AddComponent<Enemy>().ShipType = ShipType.Erie;
        go.SetActive(true);
        return go.GetComponent<EnemyHealth>();
    }

    /// <summary>
    /// A convoy ally as SetAI builds it, its tree's ShipAttack bound to the variables SetAI fills.
    /// </summary>
    private static BehaviorTree ConvoyAlly(string name, Vector3 at, string tag, GameObject target)
    {
        List<ExternalBehaviorTree> trees = new List<ExternalBehaviorTree>();
        for (int i = 0; i < 5; i++)
        {
            ShipAttack attack = new ShipAttack();
            attack.target = new SharedGameObject();
            attack.target.Name = "Target";
            attack.targetTag = new SharedString();
            attack.targetTag.Name = "TargetTag";
            trees.Add(Tree(attack));
        }
        GameObject go = Inactive(name, at);
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<BehaviorEventListener>();
        BehaviorTree bt = go.AddComponent<BehaviorTree>();
        SetAI ai = go.AddComponent<SetAI>();
        ai.AI = SetAI.AItype.ally_convoy;
        ai.ship = ShipType.Erie;
        ai.behaviortrees = trees;
        ai.speedValues = new SetAI.SetSpeedValues();
        ai.convoyVariables = new SetAI.SetConvoy();
        ai.convoyVariables.followPlayer = false;
        // A null tag turns tag-based attack off and leaves the ally with costumAttackTarget.
        ai.convoyVariables.useTagsForAttack = tag != null;
        ai.convoyVariables.costumTag = tag;
        ai.convoyVariables.costumAttackTarget = target;
        ai.patrolVariables = new SetAI.SetPatrol();
        ai.protectorVariables = new SetAI.SetProtector();
        go.SetActive(true);
        return bt;
    }

    [Fact]
    public void J8_6_FireAtTargetsFromTheTree()
    {
        BuildGunsAndShells();
        EnemyHealth near = EnemyShip("Near", new Vector3(0f, 0f, 100f));
        EnemyHealth far = EnemyShip("Far", new Vector3(0f, 0f, 200f));

        // By tag: the tree fires the ally's guns at the nearest enemy; allied shells fly toward it.
        BehaviorTree ally = ConvoyAlly("Ally", Vector3.zero, "Enemy", null);
        // Two frames let SetAI build the ally and its tree pick a target and fire.
        EngineHost.Frames(2);
        // Near at z 100 is closer than Far at z 200 to the ally at the origin.
        Assert.Same(near.gameObject, ally.FindTask<ShipAttack>().returnedObject.Value);
        Projectile[] shells = Object.FindObjectsOfType<Projectile>();
        Assert.NotEmpty(shells);
        // Allied shells are expected on the PlayerFire layer and heading within 10 degrees of +z,
        // toward Near.
        Assert.All(shells, p => Assert.Equal(LayerMask.NameToLayer("PlayerFire"), p.gameObject.layer));
        Assert.All(shells, p => Assert.InRange(Vector3.Angle(Flat(p.transform.forward), Vector3.forward), 0f, 10f));
        EngineHost.RunFor(10f);
        // Ten seconds of fire are expected to damage only Near; Far stays at its full 100.
        Assert.True(near.CurrentHealth < 100f);
        Assert.Equal(100f, far.CurrentHealth);
        // Once the nearest is gone, the tree turns to the next.
        Object.Destroy(near.gameObject);
        EngineHost.Frames(2);
        Assert.Same(far.gameObject, ally.FindTask<ShipAttack>().returnedObject.Value);

        // By target: another ally fires at the ship it is given.
        ConvoyAlly("Ally2", new Vector3(0f, 0f, 300f), null, far.gameObject);
        // Ally2 at z 300 has no tag to search by and is handed Far directly.
        EngineHost.RunFor(10f);
        Assert.True(far.CurrentHealth < 100f);
    }

    // ---- J8.7 ----

    [Fact]
    public void J8_7_FlyAttackAircraft()
    {
        GameObject assets = Inactive("Assets");
        GameObject bomb = new GameObject("Bomb");
        bomb.transform.SetParent(assets.transform, false);
        bomb.AddComponent<MoveInDirection>();
        GameObject plane = Inactive("Aircraft");
        AirCraftController craft = plane.AddComponent<AirCraftController>();
        BombDrop bay = plane.AddComponent<BombDrop>();
        // The bomb template sits under an inactive parent and is given to the BombDrop as its
        // Bomb.
        bay.Bomb = bomb;
        BehaviorTree bt = plane.AddComponent<BehaviorTree>();
        Transform target = Target("Target", new Vector3(200f, 0f, 0f)).transform;
        TurnToTarget turn = new TurnToTarget();
        turn.Target = target;
        bt.ExternalBehavior = Tree(turn);
        plane.SetActive(true);

        // Turning: the target on the right, the aircraft banks right and comes round toward it.
        EngineHost.RunFor(1f);
        // The target is at +x from the origin, and after a second the nose is expected to have
        // swung toward +x by more than 0.1.
        Assert.True(plane.transform.forward.x > 0.1f);

        // Throttle: far away it speeds up to its top throttle, close in it slows to the lowest.
        Throttle throttle = new Throttle();
        throttle.Target = target;
        throttle.DistanceToDeAccelerate = 50f;
        // Each swap of ExternalBehavior gives the same aircraft a new one-task tree.
        bt.ExternalBehavior = Tree(throttle);
        EngineHost.Frame();
        // The target is about 200 away, far beyond DistanceToDeAccelerate 50, so throttle is
        // expected at its maximum after one frame.
        Assert.Equal(craft.MaxThrottle, craft.Throttle);
        target.position = plane.transform.position + Vector3.forward * 10f;
        EngineHost.RunFor(0.5f);
        // With the target moved 10 ahead, inside 50, throttle is expected at its minimum half a
        // second later.
        Assert.Equal(craft.MinThrottle, craft.Throttle);

        // In range: the bombs go.
        WithinRange inRange = new WithinRange();
        inRange.Target = target;
        inRange.Distance = 20f;
        bt.ExternalBehavior = Tree(inRange);
        EngineHost.Frame();
        // The target was set 10 ahead of the plane, and it is still within the Distance of 20, so
        // the conditional succeeds.
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        AirCraftFire fire = new AirCraftFire();
        fire.Target = target;
        bt.ExternalBehavior = Tree(fire);
        EngineHost.RunFor(3f);
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        // After three seconds the fire task has finished, and one bomb object is expected for each
        // unit of bay.Amount.
        Assert.Equal(bay.Amount, Object.FindObjectsOfType<MoveInDirection>().Length);

        // Release the turn, then climb away 45 degrees.
        bt.ExternalBehavior = Tree(new ReleaseTurn());
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        // Pitch is read before the climb starts so the change can be measured from it.
        float pitch = plane.transform.eulerAngles.x;
        bt.ExternalBehavior = Tree(new TurnUp());
        EngineHost.RunFor(5.5f);
        // A nose-up turn lowers Unity's x angle, so a 45 degree climb from 0 ends at
        // Mathf.Repeat(-45, 360) = 315.
        Assert.Equal(Mathf.Repeat(pitch - 45f, 360f), plane.transform.eulerAngles.x, 0);
    }

    [Fact]
    public void AircraftTasks_FailWithoutTarget()
    {
        GameObject plane = Inactive("Aircraft");
        plane.AddComponent<AirCraftController>();
        BehaviorTree bt = plane.AddComponent<BehaviorTree>();
        bt.ExternalBehavior = Tree(new TurnToTarget());
        plane.SetActive(true);
        EngineHost.Frame();
        // TurnToTarget with no Target is expected to fail on its first frame.
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);

        // Out of range, and no bomb bay to fire.
        WithinRange inRange = new WithinRange();
        // A target 500 away is well outside the Distance of 20.
        inRange.Target = Target("Far", new Vector3(0f, 0f, 500f)).transform;
        inRange.Distance = 20f;
        bt.ExternalBehavior = Tree(inRange);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);
        // AirCraftFire is given neither a target nor a BombDrop on this aircraft.
        bt.ExternalBehavior = Tree(new AirCraftFire());
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);
    }

    // ---- J8.8 ----

    [Fact]
    public void J8_8_WanderAnArea()
    {
        WanderArea wander = new WanderArea();
        wander.minPauseDuration = 1f;
        // The pause after each arrival is drawn between 1 and 1.5 seconds.
        wander.maxPauseDuration = 1.5f;
        Vector3 start = new Vector3(500f, 0f, 500f);
        BehaviorTree bt = Agent("Wanderer", start, wander, 40f);
        NavMeshAgent agent = bt.GetComponent<NavMeshAgent>();

        // A random point 20 ahead-ish of where it is, at sea level.
        EngineHost.Frame();
        Vector3 first = agent.destination;
        // 20.01 leaves a little float slack above 20.
        Assert.InRange(Vector3.Distance(Flat(start), first), 0f, 20.01f);
        Assert.Equal(0f, first.y);
        Assert.Equal(40f, agent.speed);

        // Arrived, it pauses at least a second, then picks the next point.
        EngineHost.RunFor(1.2f);
        // At speed 40 a point at most 20 away is reached in about half a second, and the pause of
        // at least 1 s has not run out by 1.2 s, so the destination holds.
        Assert.Equal(first, agent.destination);
        EngineHost.RunFor(1.3f);
        // By 2.5 s in all, arrival and the longest 1.5 s pause have passed, and the new point is
        // expected within 20 of the first.
        Assert.NotEqual(first, agent.destination);
        Assert.InRange(Vector3.Distance(first, agent.destination), 0f, 20.01f);
    }

    // ---- J8.9 ----

    /// <summary>An AI ship: the hull with its health at the root, the agent and its tree on a child.</summary>
    private static BehaviorTree ShipWithAgent(string name, Vector3 at, Task root, out Health health)
    {
        GameObject ship = Inactive(name, at);
        health = ship.AddComponent<Health>();
        health.StartHealth = 100f;
        GameObject ai = new GameObject("AI");
        ai.transform.SetParent(ship.transform, false);
        ai.AddComponent<NavMeshAgent>();
        BehaviorTree bt = ai.AddComponent<BehaviorTree>();
        // RestartWhenComplete re-runs the tree after each finish, so ExecutionStatus shows a fresh
        // result each frame.
        bt.RestartWhenComplete = true;
        bt.ExternalBehavior = Tree(root);
        ship.SetActive(true);
        return bt;
    }

    [Fact]
    public void J8_9_SenseHitsTargetsAndRange()
    {
        Health health;
        BehaviorTree bt = ShipWithAgent("Ship", Vector3.zero, new GotAttacked(), out health);
        GameObject attacker = Target("Attacker", new Vector3(0f, 0f, 80f), "Player");

        // Not hit: Failure.
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);

        // Hit by a shell: Success, with the attacker stored, for the 10 s search time.
        health.lastAttacker = attacker.transform;
        // lastAttacker is set before Damage so the hit can be credited to the attacker.
        health.Damage(10f);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        Assert.Same(attacker, bt.FindTask<GotAttacked>().returnedObject.Value);
        EngineHost.RunFor(10.5f);
        // 10.5 s is past the 10 s search time, so GotAttacked fails again.
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);
        // A later hit opens a new search window.
        health.Damage(10f);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);

        // SetTarget: the tagged ship becomes the target.
        SetTarget set = new SetTarget();
        // The only object tagged Player is the attacker.
        set.tag = "Player";
        bt.ExternalBehavior = Tree(set);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        Assert.Same(attacker, bt.FindTask<SetTarget>().targetVariable.Value);

        // ObjectIsAlive on itself: Success while afloat, Failure once sunk.
        ObjectIsAlive alive = new ObjectIsAlive();
        alive.TargetSelf = true;
        bt.ExternalBehavior = Tree(alive);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        // 1000 damage against a start of 100 sinks the ship.
        health.Damage(1000f);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);
    }

    [Fact]
    public void OnEvent_ShipInFiringRange()
    {
        Health health;
        BehaviorTree bt = ShipWithAgent("Ship", Vector3.zero, new OnEvent(), out health);
        GameObject sensor = new GameObject("PlayerDetection");
        // The sensor hangs off the ship's root, which the event is expected to report as
        // storedValue1.
        sensor.transform.SetParent(bt.transform.root, false);
        EnemyDetection detection = sensor.AddComponent<EnemyDetection>();
        GameObject player = Target("Player", new Vector3(0f, 0f, 40f), "Player");
        player.AddComponent<Health>();
        OnEvent heard = bt.FindTask<OnEvent>();
        // try/finally makes the task's OnDisable run even when an assertion fails.
        try
        {
            EngineHost.Frame();
            Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);

            // The player sails into the guns' range: Success, with this ship and the distance stored.
            detection.OnTriggerEnter(player.AddComponent<BoxCollider>());
            EngineHost.Frame();
            Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
            Assert.Same(bt.transform.root, heard.storedValue1.Value);
            // 40 is the distance from the ship at the origin to the player at z 40.
            Assert.Equal(40f, heard.storedValue2.Value, 3);

            // Out of range again: Failure.
            detection.OnTriggerExit(player.GetComponent<BoxCollider>());
            EngineHost.Frame();
            Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);

            // A stopped tree hears nothing; started again, it hears the player come back.
            bt.enabled = false;
            // Raised directly with distance 5 while the tree is off; the stored value must stay at
            // 40.
            EventManager.ShipInFiringRange(bt.transform.root, 5f);
            Assert.Equal(40f, heard.storedValue2.Value, 3);
            bt.enabled = true;
            detection.OnTriggerEnter(player.GetComponent<BoxCollider>());
            EngineHost.Frame();
            Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        }
        finally
        {
            heard.OnDisable();
        }
    }

    [Fact]
    public void Conditionals_OnOtherObjects()
    {
        Health health;
        GameObject other = Target("Other", new Vector3(0f, 0f, 50f));
        Health otherHealth = other.AddComponent<Health>();
        // Other starts at 50, so 100 damage sinks it.
        otherHealth.StartHealth = 50f;
        ObjectIsAlive alive = new ObjectIsAlive();
        alive.Target = other;
        BehaviorTree bt = ShipWithAgent("Ship", Vector3.zero, alive, out health);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        otherHealth.Damage(100f);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);

        // IsEnabled follows a component's enabled switch; a non-component fails.
        IsEnabled isEnabled = new IsEnabled();
        // Health is a component whose enabled switch can be turned off below.
        isEnabled.specifiedObject = otherHealth;
        bt.ExternalBehavior = Tree(isEnabled);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        otherHealth.enabled = false;
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);
        IsEnabled onObject = new IsEnabled();
        // A GameObject is not a component, and the task is expected to fail on it.
        onObject.specifiedObject = other;
        bt.ExternalBehavior = Tree(onObject);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Failure, bt.ExecutionStatus);

        // SetTarget with no tagged ship but its own: no target, still Success.
        SetTarget set = new SetTarget();
        set.tag = "Enemy";
        // The ship's own root carries the searched tag; SetTarget is expected to pass over it and
        // leave targetVariable null.
        bt.transform.root.tag = "Enemy";
        bt.ExternalBehavior = Tree(set);
        EngineHost.Frame();
        Assert.Equal(TaskStatus.Success, bt.ExecutionStatus);
        Assert.Null(bt.FindTask<SetTarget>().targetVariable.Value);
    }

    [Fact]
    public void ObjectIsAlive_HandsTheShipBaseValuesToTheTree()
    {
        ExternalBehaviorTree tree = Tree(new ObjectIsAlive());
        // The tree asset declares the three base variables that the task is expected to fill from
        // the ship's Enemy.
        tree.SetVariable("BaseSpeed", new SharedFloat());
        tree.SetVariable("BaseAcceleration", new SharedFloat());
        tree.SetVariable("BaseRotationSpeed", new SharedFloat());
        GameObject go = Inactive("Ship");
        go.AddComponent<NavMeshAgent>();
        Enemy ship = go.AddComponent<Enemy>();
        ship.Speed = 12f;
        ship.Acceleration = 0.3f;
        ship.RotationSpeed = 40f;
        BehaviorTree bt = go.AddComponent<BehaviorTree>();
        bt.ExternalBehavior = tree;
        go.SetActive(true);
        // One frame of the tree is enough for the values to be copied.
        EngineHost.Frame();

        Assert.Equal(12f, (float)bt.GetVariable("BaseSpeed").GetValue());
        Assert.Equal(0.3f, (float)bt.GetVariable("BaseAcceleration").GetValue());
        Assert.Equal(40f, (float)bt.GetVariable("BaseRotationSpeed").GetValue());
    }

    // ---- J8.10 ----

    [Fact]
    public void J8_10_PickBehaviourByDifficulty()
    {
        GameObject easy = Target("Easy", new Vector3(0f, 0f, 100f));
        GameObject normal = Target("Normal", new Vector3(100f, 0f, 0f));
        GameObject hard = Target("Hard", new Vector3(-100f, 0f, 0f));

        // The normal branch is the wanderer's own tree, referenced.
        Follow normalFollow = new Follow();
        normalFollow.target = normal;
        BehaviorTreeWanderer wanderer = new BehaviorTreeWanderer();
        // The wanderer runs its one external behaviour, the Follow toward normal.
        wanderer.externalBehaviors = new ExternalBehavior[] { Tree(normalFollow) };

        Follow easyFollow = new Follow();
        easyFollow.target = easy;
        Follow hardFollow = new Follow();
        hardFollow.target = hard;
        DifficultySelector selector = new DifficultySelector();
        // Child order maps difficulty 0, 1 and 2 to easy, the wanderer and hard.
        selector.Children = new List<Task> { easyFollow, wanderer, hardFollow };
        ExternalBehaviorTree tree = Tree(selector);
        // Difficulty 1 picks the middle child, so this ship heads for normal at (100, 0, 0).
        tree.SetVariable("gameDifficulty", (SharedInt)1);

        GameObject go = Inactive("Ship");
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<BehaviorTree>().ExternalBehavior = tree;
        go.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(normal.transform.position, go.GetComponent<NavMeshAgent>().destination);

        // The hard branch on another ship of the same tree.
        GameObject go2 = Inactive("Ship2");
        go2.AddComponent<NavMeshAgent>();
        BehaviorTree bt2 = go2.AddComponent<BehaviorTree>();
        bt2.ExternalBehavior = tree;
        // Both ships use one tree asset; bt2 sets its own gameDifficulty to 2 before activation
        // and is expected to take the hard branch.
        bt2.SetVariableValue("gameDifficulty", 2);
        go2.SetActive(true);
        EngineHost.Frame();
        Assert.Equal(hard.transform.position, go2.GetComponent<NavMeshAgent>().destination);
    }

    // ---- J8.11 ----

    [Fact]
    public void J8_11_OrderAlliesAndTheStoryAlly()
    {
        GameObject panel = Inactive("AllyOrders");
        panel.transform.localPosition = new Vector3(-300f, 0f, 0f);
        AllyOrders orders = panel.AddComponent<AllyOrders>();
        // From x -300 with MoveDistance 200, the panel is expected to slide to -300 + 200 = -100
        // and back.
        orders.MoveDistance = 200f;
        GameObject button = new GameObject("Attack");
        // The button begins hidden so its activation shows the panel has opened.
        button.SetActive(false);
        orders.Buttons.Add(button);
        panel.SetActive(true);

        OnOrder listen = new OnOrder();
        // No shipSpeed here, so no Enemy is added; the tree only listens for orders.
        BehaviorTree bt = Agent("Ally", Vector3.zero, listen);
        EngineHost.Frame();
        OnOrder order = bt.FindTask<OnOrder>();
        try
        {
            // The panel slides in with its buttons.
            EventManager.ShowAllyCommandScreen();
            // 1.1 s leaves time for the slide to finish.
            EngineHost.RunFor(1.1f);
            Assert.True(button.activeSelf);
            Assert.Equal(-100f, panel.transform.localPosition.x, 0);

            // Stay, then Attack: one order flag at a time.
            orders.GiveCommand(2);
            // Command index 2 sets only the third flag; the next command, index 0, clears it and
            // sets the first.
            Assert.Equal(new[] { false, false, true, false }, new[] { order.Event1IsActive.Value, order.Event2IsActive.Value, order.Event3IsActive.Value, order.Event4IsActive.Value });
            orders.GiveCommand(0);
            Assert.Equal(new[] { true, false, false, false }, new[] { order.Event1IsActive.Value, order.Event2IsActive.Value, order.Event3IsActive.Value, order.Event4IsActive.Value });
            // Orders do not end OnOrder, and the tree keeps running.
            Assert.Equal(TaskStatus.Running, bt.ExecutionStatus);

            EventManager.HideAllyCommandScreen();
            EngineHost.RunFor(1.1f);
            Assert.Equal(-300f, panel.transform.localPosition.x, 0);
        }
        finally
        {
            // OnDisable runs on the listening task even when an assertion fails.
            order.OnDisable();
        }

        // The story ally waits, then moves along its points, then turns hostile.
        StoryAlly ally = StoryAllyShip();
        // WaitOnStart leaves the tree disabled at first.
        Assert.False(ally.GetComponent<BehaviorTree>().enabled);
        ally.MoveToPoint();
        EngineHost.Frame();
        Assert.Equal(StoryEnemyState.Moving, ally.state);
        Assert.Same(ally.MoveToPointBehaviour, ally.GetComponent<BehaviorTree>().ExternalBehavior);
        // The first entry of DestinationsHolder is expected to become the agent's destination.
        Assert.Equal(ally.DestinationsHolder[0].transform.position, ally.GetComponent<NavMeshAgent>().destination);
        ally.BecomeHostile();
        Assert.Equal(StoryEnemyState.Hostile, ally.state);
        Assert.Same(ally.AttackBehaviour, ally.GetComponent<BehaviorTree>().ExternalBehavior);
        // Turning hostile is expected to switch the firing cones on.
        Assert.True(ally.FiringCones.activeSelf);
    }

    private StoryAlly StoryAllyShip()
    {
        // The hull art: its info points at the hull's mesh.
        GameObject hull = WelbeVel.Singleton<Database>.Instance.GetShip("Erie").Prefab;
        GameObject mesh = new GameObject("Mesh");
        mesh.transform.SetParent(hull.transform, false);
        hull.AddComponent<ShipInfo>().MeshRenderer = mesh.AddComponent<MeshRenderer>();

        GameObject go = Inactive("StoryAlly");
        go.AddComponent<NavMeshAgent>();
        go.AddComponent<BehaviorTree>();
        go.AddComponent<AllyHealth>().StartHealth = 100f;
        StoryAlly ally = go.AddComponent<StoryAlly>();
        ally.Speed = 20f;
        ally.WaitOnStart = true;
        ally.FiringCones = new GameObject("Cones");
        // The cones start inactive so that BecomeHostile can be seen switching them on.
        ally.FiringCones.SetActive(false);
        ally.DestinationsHolder.Add(Target("Point1", new Vector3(0f, 0f, 300f)));
        FollowPath path = new FollowPath();
        path.WayPoints = new SharedGameObjectList();
        // The FollowPath reads an unbound variable named WayPoint, which the story ally is
        // expected to fill from DestinationsHolder.
        path.WayPoints.Name = "WayPoint";
        ally.MoveToPointBehaviour = Tree(path);
        // AttackBehaviour is a bare OnOrder tree, enough to tell which tree is in use.
        ally.AttackBehaviour = Tree(new OnOrder());
        go.SetActive(true);
        // One frame lets the story ally run its start-up before the tests read it.
        EngineHost.Frame();
        return ally;
    }

    [Fact]
    public void StoryAlly_HostileAgainAfterWaiting()
    {
        StoryAlly ally = StoryAllyShip();
        ally.BecomeHostile();
        EngineHost.Frame();
        ally.Wait();
        // Wait is expected to disable the tree, and a second BecomeHostile to enable it again.
        Assert.False(ally.GetComponent<BehaviorTree>().enabled);
        ally.BecomeHostile();
        Assert.True(ally.GetComponent<BehaviorTree>().enabled);
        // The attack tree's OnOrder task gets its OnDisable at the end, as in J8_11.
        ally.GetComponent<BehaviorTree>().FindTask<OnOrder>().OnDisable();
    }

    // ---- J8.12 ----

    [Fact]
    public void J8_12_PickTargetsInRangeAndNotifyTreesOfDeaths()
    {
        GameObject sensor = Inactive("PlayerDetection");
        EnemyDetection detection = sensor.AddComponent<EnemyDetection>();
        sensor.SetActive(true);
        List<Transform> fired = new List<Transform>();
        // Every target the sensor fires on is recorded, null included when fire stops.
        detection.FireOnEnemy.AddListener(t => fired.Add(t));

        Health strong = Target("Strong", new Vector3(0f, 0f, 50f)).AddComponent<Health>();
        strong.StartHealth = 100f;
        Health weak = Target("Weak", new Vector3(0f, 0f, 60f)).AddComponent<Health>();
        weak.StartHealth = 100f;
        // Weak is left on 30 against Strong's 100, so it is the weakest in range.
        weak.Damage(70f);
        detection.OnTriggerEnter(strong.gameObject.AddComponent<BoxCollider>());
        detection.OnTriggerEnter(weak.gameObject.AddComponent<BoxCollider>());

        // The first shot waits 5.5 s.
        EngineHost.RunFor(5.3f);
        // 5.3 s is short of the 5.5 s delay and nothing has fired; by 5.8 s exactly one shot has.
        Assert.Empty(fired);
        EngineHost.RunFor(0.5f);
        Assert.Single(fired);

        // Then every half second at the weakest ship in range.
        EngineHost.RunFor(0.5f);
        // Half a second later the latest shot is at Weak.
        Assert.Same(weak.transform, fired.Last());

        // The weakest leaves: fire stops, then turns to the other one.
        detection.OnTriggerExit(weak.GetComponent<BoxCollider>());
        // Leaving the trigger is expected to report null at once, without waiting for the next
        // shot.
        Assert.Null(fired.Last());
        EngineHost.RunFor(0.6f);
        // After 0.6 s, past the half-second interval, fire turns to Strong.
        Assert.Same(strong.transform, fired.Last());

        // The player sinks: every running tree hears "OnPlayerDeath".
        GameObject playerShip = Inactive("Player");
        Health playerHealth = playerShip.AddComponent<Health>();
        playerHealth.StartHealth = 100f;
        // NotifyEntityDeath on the player's ship is the part expected to pass its sinking on to
        // the trees.
        playerShip.AddComponent<NotifyEntityDeath>();
        playerShip.SetActive(true);
        Follow follow = new Follow();
        follow.target = playerShip;
        BehaviorTree bt = Agent("Enemy", new Vector3(0f, 0f, 200f), follow);
        EngineHost.Frame();
        int heard = 0;
        // The handler counts OnPlayerDeath events reaching this tree.
        bt.RegisterEvent("OnPlayerDeath", () => heard++);
        playerHealth.Damage(1000f);
        // Damage is expected to deliver the event at once, with no frame run, and exactly one
        // time.
        Assert.Equal(1, heard);
    }
}
