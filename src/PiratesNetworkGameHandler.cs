/*
 * Adapts the generic network handler to this game's GameSparks real-time session. Incoming op
 * codes are routed to scene loading, clock and latency handling, and per-ship sync or fire calls.
 * Outgoing PLAYER_SYNC and PLAYER_FIRE messages are packed into RTData here. Ships are found
 * through playerObjects, keyed by NetworkGameObject ID and kept current by the spawn and destroy
 * events while this component is enabled. On START_READY it loads the NetworkGame scene
 * additively, initializes the arena and acknowledges with START_ACK. It then starts a five-second
 * timestamp loop whose replies update roundTrip and latency. Local timestamps are UTC milliseconds
 * since the Unix epoch.
 */
using System.Collections;
using DaldeRio.Networking;
using UnityEngine.SceneManagement;
using UnityEngine;
using System.Collections.Generic;
using GameSparks.Core;
using GameSparks.RT;

public class PiratesNetworkGameHandler : NetworkGameHandler
{
    private int latency;
    private int roundTrip;

    private long serverStartTime;
    private long serverMatchTime;

    private bool timerStarted;

    private bool loading;
    
    /// <summary>
    /// Unix epoch origin used by GetTimeStamp.
    /// </summary>
    private readonly System.DateTime beginTime =
        new System.DateTime(1970, 1, 1, 0, 0, 0, System.DateTimeKind.Utc);

    /// <summary>
    /// Incoming sync and fire packets reach only ships registered here; a packet for an unknown ID
    /// is logged as an error and dropped.
    /// </summary>
    private Dictionary<string, NetworkPlayerShip> playerObjects = new Dictionary<string, NetworkPlayerShip>();

    //  INIT BUILTIN LISTENERS & CALLBACKS GENERIC INTERFACE SECTION  -----------------------------

    #region builtin callbacks

    private void OnEnable()
    {
        NetworkEvents.OnPlayerSpawned += NetworkEvents_OnPlayerSpawned;
        NetworkEvents.OnPlayerDestroyed += NetworkEvents_OnPlayerDestroyed;
    }

    private void OnDisable()
    {
        NetworkEvents.OnPlayerSpawned -= NetworkEvents_OnPlayerSpawned;
        NetworkEvents.OnPlayerDestroyed -= NetworkEvents_OnPlayerDestroyed;
    }

    public override void CreateQuickGame(uint maxOpponents, uint variant = 0)
    {
        // Authorizes through multiplayerClient first and creates the match only inside the success
        // callback.
        multiplayerClient.Authorize(true, s =>
        {
            Debug.Log("Authorized " + s);
            base.CreateQuickGame(maxOpponents, variant);
        });
    }

    /// <summary>
    /// Left empty; the base connection step instead runs in LoadScene once the arena scene is
    /// ready.
    /// </summary>
    protected override void OnRoomConnectedSuccess()
    {

    }

    // -------------------------------------------------------------------
    public override void OnRealTimeMessageReceived(bool isReliable, string senderId, RTPacket data)
    {
        switch (data.OpCode)
        {
            case (int)ReservedRPC.NetMessageType.START_READY:
                {
                    // loading suppresses repeated START_READY packets while a load is in progress.
                    if(!loading)
                    {
                        gameState = GameState.LoadingGame;
                        StartCoroutine(LoadScene(data.Data.GetInt(1).Value));
                    }
                    break;            
                }
            case (int)ReservedRPC.NetMessageType.SEND_TIMESTAMP:
                {
                    CalculateTimeDelta(data);
                    break;
                }
            case (int)ReservedRPC.NetMessageType.TIME_SYNC:
                {
                    SyncClock(data);
                    break;
                }
            case (int)ReservedRPC.NetMessageType.TIME_START:
                {
                    // Fields 1 and 2 hold the server start time and the match length, both treated
                    // as milliseconds by SyncClock.
                    serverStartTime = data.Data.GetLong(1).Value;
                    serverMatchTime = data.Data.GetLong(2).Value;
                    break;
                }
            case (int)ReservedRPC.NetMessageType.TIME_END:
                {
                    Debug.Log("Timer ended!");
                    NetworkEvents.TimeLeftUpdated(0);
                    break;
                }
            // Both op codes carry the object ID in field 1 and share the ship lookup.
            case (int)ReservedRPC.NetMessageType.PLAYER_SYNC:
            case (int)ReservedRPC.NetMessageType.PLAYER_FIRE:
                {
                    var data_ = data.Data;
                    var objID = data_.GetString(1);

                    NetworkPlayerShip ship;

                    if (playerObjects.TryGetValue(objID, out ship))
                    {
                        if(data.OpCode == (int)ReservedRPC.NetMessageType.PLAYER_SYNC)
                        {
                            ship.OnSync(data_);
                        }
                        else if(data.OpCode == (int)ReservedRPC.NetMessageType.PLAYER_FIRE)
                        {
                            ship.OnFire(data_);
                        }
                    }
                    else
                    {
                        Debug.LogError("Player Object does not exist");
                    }

                    break;
                }
        }

        // Every packet, handled above or not, is also passed to the base handler afterwards.
        base.OnRealTimeMessageReceived(isReliable, senderId, data);
    }

    private IEnumerator LoadScene(int index)
    {
        string name = "NetworkGame";
        // If the scene is already loaded, nothing happens here: no arena init, no START_ACK and no
        // latency loop.
        if (!SceneManager.GetSceneByName(name).isLoaded)
        {
            loading = true;

            //load/swtich scene
            AsyncOperation _async = new AsyncOperation();
            _async = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
            // Yields once per frame until the additive load finishes; the new scene is then made
            // active so later instantiations land in it.
            while (!_async.isDone)
            {
                yield return null;
            }
            Scene nextScene = SceneManager.GetSceneByName(name);
            if (nextScene.IsValid())
            {
                SceneManager.SetActiveScene(nextScene);
            }

            // The arena must be initialized before the base connection handling runs and before
            // the acknowledgment is sent.
            NetworkArena.Instance.Initialize();

            base.OnRoomConnectedSuccess();

            loading = false;

            // the scene has been loaded, send an awknowledge back to the server
            NetworkWriter writer = new NetworkWriter(32);
            writer.Write((byte)ReservedRPC.NetMessageType.START_ACK);

            SendMessageToAll(true, writer.ToArray());


            // after loading scene we initiate a latency test but independant from calculating the playerposition
            StartCoroutine("SendTimeStamp");
        }
    }

    public override void SendMessageToServer(int opCode, bool isReliable, params object[] data)
    {
        // Expected data order is objectID, steering, sail byte, x, z, yaw; field 2 adds the send
        // timestamp. data[2] must be a boxed byte, which is unboxed and stored as an int.
        if (opCode == (int)ReservedRPC.NetMessageType.PLAYER_SYNC)
        {
            RTData rt = new RTData();
            rt.SetString(1, (string)data[0]); // objectID
            rt.SetLong(2, GetTimeStamp());         // timeStamp
           
            rt.SetFloat(3, (float)data[1]); // steerInput
            rt.SetInt(4, (int)((byte)data[2])); // curSailState
            rt.SetFloat(5, (float)data[3]); // posX
            rt.SetFloat(6, (float)data[4]); // posZ
            rt.SetFloat(7, (float)data[5]); // rotY

            // Position syncs go unreliably while fire events go reliably; other op codes are not
            // sent by this override.
            GameSparksRTUnity.Instance.SendData((int)ReservedRPC.NetMessageType.PLAYER_SYNC, GameSparks.RT.GameSparksRT.DeliveryIntent.UNRELIABLE, rt, 0);
        }
        else if (opCode == (int)ReservedRPC.NetMessageType.PLAYER_FIRE)
        {
            // RPC sends with specific fireSIDE
            RTData rt = new RTData();
            rt.SetString(1, (string)data[0]);
            rt.SetInt(2, (int)data[1]);

            GameSparksRTUnity.Instance.SendData((int)ReservedRPC.NetMessageType.PLAYER_FIRE, GameSparks.RT.GameSparksRT.DeliveryIntent.RELIABLE, rt, 0);
        }
    }

    public override void OnPeerDisconnected(string peerID)
    {
        NetworkGameObjects.Instance.ClearGameObjectsOfPeer(peerID);
    }

    public override void CleanUp()
    {
        base.CleanUp();

        // Resets the timer flag and forgets every registered ship, so the next match starts with
        // an empty map.
        timerStarted = false;

        playerObjects.Clear();
    }

    public override void OnLeftRoom()
    {
        StopCoroutine("SendTimeStamp");
    }

    public override void Quit()
    {
        base.Quit();

        SceneManager.UnloadSceneAsync("NetworkGame");
    }

    #endregion
    
    private IEnumerator SendTimeStamp()
    {
        WaitForSeconds wfs = new WaitForSeconds(5.0f);

        // Sends every 5 s only while gameState is Playing; if the state is anything else when
        // started, the loop exits at once.
        while (gameState == GameState.Playing)
        {
            using (RTData data = RTData.Get())
            {
                data.SetLong(1, GetTimeStamp());
                GameSparksRTUnity.Instance.SendData((int)ReservedRPC.NetMessageType.SEND_TIMESTAMP, GameSparks.RT.GameSparksRT.DeliveryIntent.UNRELIABLE, data, 0);
                // send timestamp of latency test. 
            }

            yield return wfs;
        }
    }

    public void CalculateTimeDelta(RTPacket _packet)
    {
        // Treats field 1 as the timestamp this client sent, so a send at 1000 and receipt at 1080
        // give roundTrip 80 and latency 40 ms.
        long start = _packet.Data.GetLong(1).Value;
        long now = GetTimeStamp();
        roundTrip = (int)(now - start);
        latency = roundTrip / 2;
    }

    private void SyncClock(RTPacket _packet)
    {
        // Remaining seconds is the match length minus (server now minus start), divided by 1000
        // and truncated; for example, start 0, length 300000 and now 120500 give 179500 ms, shown
        // as 179.
        long currentTime = _packet.Data.GetLong(1).Value;
        long elapsedTimeClient = currentTime - serverStartTime;
        long remainingTime = serverMatchTime - elapsedTimeClient;

        NetworkEvents.TimeLeftUpdated((int)(remainingTime / 1000));
    }

    public override long GetTimeStamp()
    {
        System.DateTime netNow = System.DateTime.UtcNow;
        System.TimeSpan span = netNow - beginTime;
        return ((long)span.TotalMilliseconds);
    }

    private void NetworkEvents_OnPlayerSpawned(Transform player)
    {
        // Dictionary.Add throws if the same ID is spawned twice.
        playerObjects.Add(player.GetComponent<NetworkGameObject>().ID, player.GetComponent<NetworkPlayerShip>());
    }

    private void NetworkEvents_OnPlayerDestroyed(Transform player)
    {
        if(player != null && playerObjects != null)
        {
            // Removing an unregistered ID leaves the map unchanged.
            playerObjects.Remove(player.GetComponent<NetworkGameObject>().ID);
        }
    }
}
