/*
 * Runs the multiplayer arena as a scene singleton. It spawns the local player ship at a random
 * NavMesh point, points the game camera at it, and reports that ship to the server once a network
 * match starts. Reload clears enemy-tagged objects before spawning. In TestMode, Reload also polls
 * until the network handler is ready and then requests a quick game. Kill events decide the
 * outcome: the master ship dying is a loss, and one remaining living EnemyHealth is a win. Either
 * outcome ends in a delayed mission event and network cleanup. The match-start handler uses
 * _player, so Initialize or Reload must run before a match starts.
 */
using BehaviorDesigner.Runtime.Tasks.Movement;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using WelbeVel;
using WelbeVel.Utility;
using System.Linq;
using DaldeRio.Networking;

public class NetworkArena : MonoBehaviour
{    
    [SerializeField]
    private GameObject _playerPrefab;
    
    private NavMeshMovement _movement;
    private GameObject _player;

    public bool TestMode = false;

    public static NetworkArena Instance = null;

    void Awake()
    {
        // A duplicate arena destroys its whole GameObject, so Instance keeps the first one;
        // OnDestroy clears the field only when the owner itself goes away.
        if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
        }
        else if (Instance == null)
        {
            Instance = this;
        }
    }

    void Start()
    {
        EventManager.OnEnemyKilled += OnEnemyDestroyed;
        NetworkEvents.OnMatchStarted += OnNetworkMatchStarted;

        // Outside TestMode nothing spawns here; PiratesNetworkGameHandler.LoadScene calls
        // Initialize after the network scene has loaded.
        if(TestMode)
        {
            Initialize();
        }
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
        EventManager.OnEnemyKilled -= OnEnemyDestroyed;
        NetworkEvents.OnMatchStarted -= OnNetworkMatchStarted;
    }

    /// <summary>
    /// Initializes the arena by spawning a player and connecting to the Quick Game Match on the GameSparksRT Server
    /// </summary>
    public void Initialize()
    {
        Reload();
    }

    IEnumerator CreateMatch()
    {
        // Polls once per second until the handler is ready; authorization and the quick game with
        // 4 are requested only when not already connected.
        while (!NetworkGameHandler.isReady())
        {
            yield return new WaitForSeconds(1.0f);
        }

        if (!NetworkGameHandler.IsConnected)
        {
            NetworkGameHandler.Instance.Authorize(true, s => 
            {
                Debug.Log("NetworkArena: Authorized " + s);
                NetworkGameHandler.Instance.CreateQuickGame(4);
            });
        }
    }

    private void OnNetworkMatchStarted(DaldeRio.Networking.NetworkPlayer player)
    {
        // Sends a one-byte START_ACK packet to every peer, then reports the local ship with the
        // first network prefab and lets the ship look up its NetworkGameObject component.
        var networkWriter = new NetworkWriter(32);
        networkWriter.Write((byte)(ReservedRPC.NetMessageType.START_ACK));

        // send the packet...
        NetworkGameHandler.SendMessageToAll(true, networkWriter.ToArray());

        // objects are also sent to the server so that it knows about the existence of other netowrk objects
        NetworkGameObjects.NetworkReportSpawnedObject(_player, NetworkGameObjects.Instance.networkPrefabs[0]);
        _player.GetComponent<INetworkShipController>().TryToInitNetworkGameObject();

        Debug.Log("NetworkArena: Reporting player self spawn !");
    }

    private Vector3 GetValidSpawnPosition()
    {
        var sampleDir = transform.forward;
        var found = false;
        var res = transform.position;

        while(!found)
        {
            // Each try nudges sampleDir by a random offset of up to 10 units, then projects 10 to
            // 499 whole units from the arena along it, flattened to y = 0; the loop repeats until
            // NavMesh sampling succeeds.
            sampleDir += Random.insideUnitSphere * 10f;
            res = transform.position + sampleDir.normalized * Random.Range(10, 500);
            res = new Vector3(res.x, 0, res.z);
            found = SamplePosition(res, out res);
        }

        return res;
    }

    private void OnEnemyDestroyed(Transform enemyTransform)
    {
        // IsMaster is set on the locally spawned ship in Reload through SetAsMaster, so its death
        // counts as the loss.
        var isMaster = enemyTransform.GetComponent<INetworkShipController>().IsMaster;
        if (isMaster) // player has been destroyed
        {
            StartCoroutine(GameOver(false));
        }
        else // enemy has been destroyed
        {
            var enemies = FindObjectsOfType<EnemyHealth>();
            // The win needs exactly one EnemyHealth still reporting alive at the moment this kill
            // event arrives.
            if (enemies.Count(it => it.IsAlive()) == 1)
            {
                StartCoroutine(GameOver(true));
            }
        }
    }

    protected bool SamplePosition(Vector3 position, out Vector3 snapped)
    {
        UnityEngine.AI.NavMeshHit hit;
        // A float.MaxValue radius accepts any NavMesh point; on a miss the unchanged input
        // position is returned together with false.
        var found = UnityEngine.AI.NavMesh.SamplePosition(position, out hit, float.MaxValue, UnityEngine.AI.NavMesh.AllAreas);
        snapped = found ? hit.position : position;
        return found;
    }

    public void Reload()
    {
        // removing older enemies
        var enemies = GameObject.FindGameObjectsWithTag("Enemy");

        foreach (var enemy in enemies)
        {
            Destroy(enemy.gameObject);
        }

        // The new ship becomes the master, which also subscribes it to local input events.
        _player = Instantiate(_playerPrefab, GetValidSpawnPosition(), Quaternion.identity);
        _player.GetComponent<INetworkShipController>().SetAsMaster();
        _player.tag = "Player";

        var gameCamera = GameObject.FindGameObjectWithTag("GameCamera").GetComponent<GameCamera>();

        if (gameCamera != null)
        {
            // The camera follows whichever transform is assigned to playerCar.
            gameCamera.playerCar = _player.transform;
        }
        else
        {
            Debug.LogError("NetworkArena: No GameCamera found !");
        }

        if(TestMode)
        {
            StartCoroutine("CreateMatch");
        }
    }

    IEnumerator GameOver(bool isWin)
    {
        // Waits two seconds before raising the mission result, then tears the network session down
        // through CleanUp.
        yield return new WaitForSeconds(2.0f);

        if (isWin)
            EventManager.MissionComplete();
        else
            EventManager.MissionFail();

        NetworkGameHandler.Instance.CleanUp();
    }
}
