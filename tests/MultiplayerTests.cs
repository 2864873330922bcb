using System;
using System.Collections.Generic;
using System.Linq;
using DaldeRio.Networking;
using GameSparks.Api.Messages;
using GameSparks.Api.Requests;
using GameSparks.Core;
using GameSparks.RT;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using WelbeVel.UI;
using Xunit;
using static Scene;

public class MultiplayerTests : GameTest
{
    private readonly List<NetworkGameHandler.GameState> states = new List<NetworkGameHandler.GameState>();

    public override void Dispose()
    {
        base.Dispose();
        NetworkGameHandler.OnStateChanged = null;
        NetworkGameHandler.OnMessageReceived = null;
    }

    // ---- scene-building helpers ----

    private PiratesNetworkGameHandler handler;
    private MatchMakerUI menu;
    private MenuManager menuManager;
    private GameObject shipPrefab;
    private GameObject propPrefab;

    /// <summary>
    /// The second player: a real-time peer of its own, signed in as another user.
    /// </summary>
    private class Peer
    {
        public GameSparksRTUnity Rt;
        public string UserId;
        public bool Ready;
        public readonly List<RTPacket> Packets = new List<RTPacket>();
        public readonly List<int> Left = new List<int>();

        public List<RTData> Data(ReservedRPC.NetMessageType type)
        {
            return Packets.Where(p => p.OpCode == (int)type && p.Data != null).Select(p => p.Data).ToList();
        }

        /// <summary>The byte messages received, each read as the game reads them.</summary>
        public List<NetworkReader> Messages(byte first)
        {
            var found = new List<NetworkReader>();
            foreach (RTPacket p in Packets)
            {
                if (p.Stream == null)
                    continue;
                var bytes = new byte[p.PacketSize];
                p.Stream.Position = 0;
                p.Stream.Read(bytes, 0, bytes.Length);
                if (bytes.Length > 0 && bytes[0] == first)
                    found.Add(new NetworkReader(bytes));
            }
            return found;
        }

        /// <summary>Sends to the real-time server (peer 0), which echoes to every player.</summary>
        public void ToServer(ReservedRPC.NetMessageType type, RTData data)
        {
            Rt.SendData((int)type, GameSparksRT.DeliveryIntent.RELIABLE, data, 0);
        }

        public void SendBytes(NetworkWriter message)
        {
            byte[] bytes = message.ToArray();
            Rt.SendBytes(1, GameSparksRT.DeliveryIntent.RELIABLE, new ArraySegment<byte>(bytes));
        }
    }

    /// <summary>
    /// The multiplayer menu scene: the network handler (GameSparks transport) with the network
    /// objects registry and its prefabs (the player ship and a synced barrel), and the match-maker menu.
    /// </summary>
    private void BuildMenu()
    {
        shipPrefab = Prefab("NetworkPlayerShip");
        shipPrefab.AddComponent<Rigidbody>();
        shipPrefab.AddComponent<EnemyHealth>().StartHealth = 100f;
        shipPrefab.AddComponent<ShipDeath>().SinkSpeed = 20f;
        shipPrefab.AddComponent<SyncTransformPirate>().syncType = SyncType.None;
        NetworkPlayerShip ship = shipPrefab.AddComponent<NetworkPlayerShip>();
        ship.FireYell = new[] { AudioClip.Create("Yell", 100, 1, 100, false) };
        ship.RotationSpeed = 30f;
        ship.Acceleration = 20f;
        ship.Speed = 15f;

        propPrefab = Prefab("Barrel");
        SyncTransform sync = propPrefab.AddComponent<SyncTransform>();
        sync.syncType = SyncType.PositionAndEuler;

        GameObject go = Inactive("NetworkGameHandler");
        handler = go.AddComponent<PiratesNetworkGameHandler>();
        handler.transportType = NetworkGameHandler.TransportType.GameSparks;
        NetworkGameObjects objects = go.AddComponent<NetworkGameObjects>();
        objects.networkPrefabs = new List<GameObject> { shipPrefab, propPrefab };
        menu = go.AddComponent<MatchMakerUI>();
        menu.NoneScreen = "Multiplayer";
        menu.SettingUpScreen = "Searching";
        menu.LoadingGameScreen = "Loading";
        menu.PlayingScreen = "ArenaHUD";
        menu.SetupFailedScreen = "NoMatch";

        GameObject menus = Inactive("Menus");
        menuManager = menus.AddComponent<MenuManager>();
        menuManager.Menus = new[] { "Multiplayer", "Searching", "Loading", "ArenaHUD", "NoMatch" }.Select(name =>
        {
            MenuInfo info = new MenuInfo();
            info.Name = name;
            info.MenuRect = new GameObject(name, typeof(RectTransform)).GetComponent<RectTransform>();
            info.MenuRect.SetParent(menus.transform, false);
            return info;
        }).ToArray();
        menus.SetActive(true);
        go.SetActive(true);
        NetworkGameHandler.OnStateChanged += s => states.Add(s);
        EngineHost.Frames(2);
    }

    private string OpenScreen
    {
        get { return menuManager.CurrentMenu != null ? menuManager.CurrentMenu.Name : null; }
    }

    /// <summary>The profile's current ship and its save record, as the shipyard's select sets them.</summary>
    private static void Sail(string shipId)
    {
        Account.Instance.CurrentShipId.Property = shipId;
        Account.Instance.CurrentPlayerShipData = Database.Instance.GetShipData(shipId);
        Account.Instance.CurrentShipSaveData = Account.Instance.CurrentPlayerShipData.GetShipStats();
    }

    /// <summary>
    /// A second player on another device, sailing Gearing: registers, its game's menu saves its
    /// ship to its account, asks for a match of the short code and joins the real-time session
    /// with its own peer once the match is found. This device sails Erie.
    /// </summary>
    private Peer SecondPlayer(string shortCode, string device = "other-device")
    {
        Sail("Gearing");
        var peer = new Peer();
        peer.Rt = new GameObject("SecondPlayer").AddComponent<GameSparksRTUnity>();
        MatchFoundMessage.Listener += m =>
        {
            peer.Rt.Configure(m, id => { }, id => peer.Left.Add(id), ok => peer.Ready = ok, p => peer.Packets.Add(p));
            peer.Rt.Connect();
        };
        new RegistrationRequest().SetUserName(device).SetPassword(device).SetDisplayName("Blackbeard")
            .Send(r =>
            {
                peer.UserId = r.UserId;
                peer.Rt.UserId = r.UserId;
                peer.Rt.gameObject.AddComponent<MatchMakerUI>().Save();
                new MatchmakingRequest().SetMatchShortCode(shortCode).Send(null);
            });
        EngineHost.Frames(2);
        Sail("Erie");
        return peer;
    }

    /// <summary>Menu, second player waiting, the player's tap on "find match".</summary>
    private Peer MatchUp(string otherDevice = "other-device")
    {
        BuildMenu();
        Peer peer = SecondPlayer("MATCH_0", otherDevice);
        menu.StartMatchMaking();
        EngineHost.Frames(8);
        return peer;
    }

    /// <summary>
    /// What the "NetworkGame" scene holds: the arena with the player ship prefab and the game camera.
    /// </summary>
    private NetworkArena BuildArena()
    {
        // The hulls' art: info, mesh and a deck-gun mount; the deck gun and its shell.
        foreach (string id in new[] { "Erie", "Gearing" })
        {
            GameObject hull = Database.Instance.GetShip(id).Prefab;
            hull.AddComponent<ShipInfo>().MeshRenderer = Child("Mesh", hull.transform).AddComponent<MeshRenderer>();
            hull.AddComponent<BoxCollider>().size = new Vector3(10f, 30f, 30f);
            Child("US_A1", hull.transform);
        }
        GameObject gun = Prefab("DeckCannon");
        gun.AddComponent<Gun>();
        Database.Instance.GetGun("DeckCannon").Prefab = gun;
        GameObject shell = Prefab("Cannonball");
        shell.AddComponent<Projectile>().Type = ProjectileType.Cannonball;
        Database.Instance.GetProjectile(ProjectileType.Cannonball).Shell = shell;

        GameObject cam = Inactive("GameCamera");
        cam.tag = "GameCamera";
        cam.AddComponent<GameCamera>().YawCurve = AnimationCurve.Linear(0f, 0f, 1f, 1f);
        new GameObject("Camera").transform.SetParent(cam.transform, false);
        cam.transform.GetChild(0).gameObject.AddComponent<Camera>();
        cam.SetActive(true);

        GameObject go = Inactive("NetworkArena");
        NetworkArena arena = go.AddComponent<NetworkArena>();
        SetField(arena, "_playerPrefab", shipPrefab);
        go.SetActive(true);
        EngineHost.Frame();
        return arena;
    }

    /// <summary>A match found and the server's START_READY: both players are in the arena.</summary>
    private Peer EnterArena()
    {
        Peer peer = MatchUp();
        BuildArena();
        peer.ToServer(ReservedRPC.NetMessageType.START_READY, RTData.Get().SetInt(1, 1));
        EngineHost.Frames(6);
        return peer;
    }

    /// <summary>The arena HUD's ship controls (sail toggles, paddles, fire).</summary>
    private static InputManager BuildControls()
    {
        GameObject hud = Inactive("Controls");
        InputManager input = hud.AddComponent<InputManager>();
        input.TouchControlsScreen = Inactive("TouchControls", hud.transform);
        input.TouchControlsScreen.SetActive(true);
        input.ThrottleControls = new[] { new GameObject("Paddels"), new GameObject("Joystick") };
        input.LootButton = new GameObject("Loot").AddComponent<UIButton>();
        input.LootScale = input.LootButton.transform;
        input.Cooldown = new GameObject("Cooldown").AddComponent<Image>();
        hud.SetActive(true);
        EngineHost.Frame();
        return input;
    }

    private static NetworkPlayerShip LocalShip()
    {
        return UnityEngine.Object.FindObjectsOfType<NetworkPlayerShip>().First(s => s.IsMaster);
    }

    // ---- J10.1 ----

    [Fact]
    public void J10_1_SignInAndFindAMatch()
    {
        Peer peer = MatchUp();

        // Signed in as a new device (registered), matched with the waiting player, room joined.
        Assert.Equal(new[] { NetworkGameHandler.GameState.SettingUp }, states);
        Assert.Equal("SettingUp", menu.Status);
        Assert.Equal("Searching", OpenScreen);
        Assert.True(NetworkGameHandler.IsConnected);
        Assert.True(peer.Ready);
        Assert.False(string.IsNullOrEmpty(handler.MatchID));

        DaldeRio.Networking.NetworkPlayer self = handler.GetSelf();
        Assert.True(self.IsOurself);
        Assert.NotEqual(peer.UserId, self.GlobalUserId);
        DaldeRio.Networking.NetworkPlayer other = handler.GetPlayer(self.PeerId == "1" ? "2" : "1");
        Assert.False(other.IsOurself);
        Assert.Equal("Blackbeard", other.DisplayName);
        Assert.Equal(peer.UserId, other.GlobalUserId);
    }

    [Fact]
    public void J10_1_TheDeviceSignsInToItsAccountAgainAfterARestart()
    {
        MatchUp();
        DaldeRio.Networking.NetworkPlayer first = handler.GetSelf();

        EngineHost.Restart();
        NetworkGameHandler.OnStateChanged = null;
        MatchUp("third-device");
        DaldeRio.Networking.NetworkPlayer again = handler.GetSelf();

        Assert.True(NetworkGameHandler.IsConnected);
        Assert.Equal(first.GlobalUserId, again.GlobalUserId);
        Assert.Equal(first.DisplayName, again.DisplayName);
    }

    [Fact]
    public void J10_1_NoSearchWhenSigningInIsRefused()
    {
        // Another account already holds this device's user name, so the device's sign-in is refused.
        BuildMenu();
        new RegistrationRequest().SetUserName(handler.DeviceID).SetPassword("another").Send(null);
        EngineHost.Frame();
        EngineHost.Restart();
        NetworkGameHandler.OnStateChanged = null;
        BuildMenu();
        var logs = new List<string>();
        Application.LogCallback log = (text, stack, type) => logs.Add(text);
        Application.logMessageReceived += log;
        try
        {
            menu.StartMatchMaking();
            EngineHost.Frames(8);
        }
        finally
        {
            Application.logMessageReceived -= log;
        }

        // The transport does not ask the server for a match for nobody.
        Assert.Contains("Network GameSparks: Not initialised yet", logs);
        Assert.DoesNotContain(logs, m => m.Contains("MatchMaking failed"));
    }

    [Fact]
    public void J10_1_PlayersOfDifferentVariantsAreNotMatched()
    {
        BuildMenu();
        Peer peer = SecondPlayer("MATCH_1");
        menu.StartMatchMaking();
        EngineHost.Frames(8);

        Assert.Equal(new[] { NetworkGameHandler.GameState.SettingUp }, states);
        Assert.False(NetworkGameHandler.IsConnected);
        Assert.False(peer.Ready);
        Assert.True(string.IsNullOrEmpty(handler.MatchID));

        // The server gives up on the search: the menu shows that no match was found.
        MatchNotFoundMessage.Listener(new MatchNotFoundMessage("MATCH_0"));
        Assert.Equal(NetworkGameHandler.GameState.SetupFailed, handler.gameState);
        Assert.Equal("NoMatch", OpenScreen);
    }

    /// <summary>The other device's side of a UNet match: what its transport reports.</summary>
    private class UnetDevice : ITransportListener
    {
        public bool Connected;

        public void OnRoomSetupProgress(float percent) { }
        public void OnRoomConnected(bool success) { Connected = success; }
        public void OnLeftRoom() { Connected = false; }
        public void OnParticipantLeft(DaldeRio.Networking.NetworkPlayer participant) { }
        public void OnPeersConnected(string[] participantIds) { }
        public void OnPeerConnected(string peerID) { }
        public void OnPeersDisconnected(string[] participantIds) { }
        public void OnPeerDisconnected(string peerID) { }
        public void OnRealTimeMessageReceived(bool isReliable, string senderId, NetworkReader data) { }
        public void OnRealTimeMessageReceived(bool isReliable, string senderId, RTPacket data) { }
    }

    [Fact]
    public void J10_1_FindAMatchOverUNet()
    {
        propPrefab = Prefab("Barrel");
        propPrefab.AddComponent<SyncTransform>().syncType = SyncType.PositionAndEuler;
        GameObject go = Inactive("NetworkGameHandler");
        NetworkGameHandler game = go.AddComponent<NetworkGameHandler>();
        game.transportType = NetworkGameHandler.TransportType.UNet;
        go.AddComponent<NetworkGameObjects>().networkPrefabs = new List<GameObject> { propPrefab };
        MatchMakerUI ui = go.AddComponent<MatchMakerUI>();
        go.SetActive(true);
        NetworkGameHandler.OnStateChanged += s => states.Add(s);
        EngineHost.Frames(2);

        // No match is listed yet: the player's tap creates "myMatch" and hosts it.
        ui.StartMatchMaking();
        EngineHost.Frames(4);
        Assert.Equal(new[] { NetworkGameHandler.GameState.SettingUp }, states);

        // The other device finds it and joins through the relay.
        var other = new UnetDevice();
        UnityNetworkTransport transport = new GameObject("OtherDevice").AddComponent<UnityNetworkTransport>();
        transport.Init(other);
        transport.CreateQuickGame(1, 4, 0);
        EngineHost.Frames(6);

        Assert.True(other.Connected);
        Assert.True(NetworkGameHandler.IsConnected);
        Assert.Equal(new[] { NetworkGameHandler.GameState.SettingUp, NetworkGameHandler.GameState.Playing }, states);
        Assert.Equal("Playing", ui.Status);
        Assert.Equal(1, game.GetSelfIndex());

        // What the other device sends reaches this one: its barrel appears here.
        NetworkWriter spawn = SpawnMessage(0, new Vector3(5f, 0f, 6f));
        transport.SendMessageToAll(true, spawn.ToArray());
        EngineHost.Frames(2);
        SyncTransform barrel = UnityEngine.Object.FindObjectsOfType<SyncTransform>().Single(b => b.ID == "100001");
        Assert.Equal(new Vector3(5f, 0f, 6f), barrel.transform.position);
        Assert.False(barrel.IsOwner());
    }

    // ---- J10.2 ----

    [Fact]
    public void J10_2_EnterTheArenaAndSpawn()
    {
        Peer peer = MatchUp();
        BuildArena();
        // A second copy of the arena removes itself; the first stays the arena.
        new GameObject("NetworkArena").AddComponent<NetworkArena>();
        peer.ToServer(ReservedRPC.NetMessageType.START_READY, RTData.Get().SetInt(1, 1));
        EngineHost.Frames(6);

        Assert.Equal(new[] { NetworkGameHandler.GameState.SettingUp, NetworkGameHandler.GameState.LoadingGame, NetworkGameHandler.GameState.Playing }, states);
        Assert.True(SceneManager.GetSceneByName("NetworkGame").isLoaded);
        Assert.Equal("ArenaHUD", OpenScreen);

        NetworkPlayerShip ship = LocalShip();
        Assert.Equal("Player", ship.tag);
        Assert.Equal(0f, ship.transform.position.y);
        NetworkGameObject networkObject = ship.GetComponent<NetworkGameObject>();
        Assert.True(networkObject.IsOwner());
        Assert.Equal(handler.GetSelf(), networkObject.Owner);
        Assert.Equal("Erie", ship.ShipID);
        Assert.Equal(350f, ship.GetComponent<Health>().CurrentHealth);

        // The other player got the acknowledgement and the ship's spawn, at the ship's place.
        Assert.NotEmpty(peer.Messages((byte)ReservedRPC.NetMessageType.START_ACK));
        NetworkReader spawn = peer.Messages(MessageConstants.SPAWNOBJECT).Single();
        Assert.Equal(0, spawn.ReadInt());
        Assert.Equal(networkObject.ID, spawn.ReadInt().ToString());
        Assert.Equal(ship.transform.position, spawn.ReadVector3());

        // The other player's ship is built as its owner's game saved it on the server.
        NetworkPlayerShip remote = OtherPlayersShip(peer);
        Assert.Equal(peer.UserId, remote.GetComponent<NetworkGameObject>().Owner.GlobalUserId);
        Assert.Equal(new Vector3(50f, 0f, 50f), remote.transform.position);
        Assert.Equal("Gearing", remote.ShipID);
        Assert.Equal(550f, remote.GetComponent<Health>().CurrentHealth);

        // A ping goes to the server every 5 seconds while playing.
        int pings = peer.Data(ReservedRPC.NetMessageType.SEND_TIMESTAMP).Count;
        EngineHost.RunFor(5.1f);
        Assert.Equal(pings + 1, peer.Data(ReservedRPC.NetMessageType.SEND_TIMESTAMP).Count);
    }

    // ---- J10.3 ----

    [Fact]
    public void J10_3_SailAndFireInSyncWithTheOtherPlayer()
    {
        Peer peer = EnterArena();
        NetworkPlayerShip ship = LocalShip();
        string id = ship.GetNetworkID;
        Vector3 start = ship.Rigidbody.position;

        // Both sails up and the right paddle held.
        InputManager input = BuildControls();
        input.Sail1Toggle(true);
        input.Sail2Toggle(true);
        input.ToggleRight(true);
        EngineHost.RunFor(1f);

        RTData sync = peer.Data(ReservedRPC.NetMessageType.PLAYER_SYNC).Last();
        Assert.Equal(id, sync.GetString(1));
        Assert.Equal(1f, sync.GetFloat(3));
        Assert.Equal(3, sync.GetInt(4));
        Assert.NotEqual(0f, ship.CurrentRotation);

        // Sails down and the wheel let go: where the ship comes to rest is where the other player sees it.
        input.ToggleRight(false);
        input.Sail1Toggle(false);
        input.Sail2Toggle(false);
        EngineHost.RunFor(3f);
        sync = peer.Data(ReservedRPC.NetMessageType.PLAYER_SYNC).Last();
        Assert.Equal(0, sync.GetInt(4));
        Assert.Equal(0f, sync.GetFloat(3));
        Assert.True(Vector3.Distance(start, ship.Rigidbody.position) > 1f);
        Assert.Equal(ship.Rigidbody.position.x, sync.GetFloat(5).Value, 3);
        Assert.Equal(ship.Rigidbody.position.z, sync.GetFloat(6).Value, 3);

        // A broadside goes through the server, which echoes it to both players: this ship's guns fire.
        input.PressFire();
        EngineHost.Frames(2);
        RTData fire = peer.Data(ReservedRPC.NetMessageType.PLAYER_FIRE).Single();
        Assert.Equal(id, fire.GetString(1));
        Assert.NotEmpty(UnityEngine.Object.FindObjectsOfType<Projectile>());

        // The other player's ship follows what its owner sends.
        NetworkPlayerShip remote = OtherPlayersShip(peer);
        peer.ToServer(ReservedRPC.NetMessageType.PLAYER_SYNC, RTData.Get().SetString(1, "100001").SetLong(2, 0L)
            .SetFloat(3, -1f).SetInt(4, 3).SetFloat(5, 80f).SetFloat(6, 90f).SetFloat(7, 45f));
        EngineHost.Frame();
        Rigidbody body = remote.GetComponent<Rigidbody>();
        Assert.Equal(80f, body.position.x, 0);
        Assert.Equal(90f, body.position.z, 0);
        Assert.Equal(45f, body.rotation.eulerAngles.y, 0);
        // The other player's broadside, echoed by the server, fires its ship's guns here.
        int shells = UnityEngine.Object.FindObjectsOfType<Projectile>().Length;
        peer.ToServer(ReservedRPC.NetMessageType.PLAYER_FIRE, RTData.Get().SetString(1, "100001").SetInt(2, (int)SlotType.US_A1));
        EngineHost.Frames(2);
        Assert.True(UnityEngine.Object.FindObjectsOfType<Projectile>().Length > shells);

        // Once this ship's guns have reloaded, the crosshair on the other player's ship and a
        // broadside: its copy here takes the shells' damage, and each hit goes to its owner as an
        // RPC with the same damage. Its shells' copies here hit no one: its owner's game decides them.
        EngineHost.RunFor(1f);
        Health health = ship.GetComponent<Health>();
        Health remoteHealth = remote.GetComponent<Health>();
        float before = health.CurrentHealth;
        int rpcs = peer.Messages(MessageConstants.OBJECTRPC).Count;
        EventManager.TargetChanged(remote.transform);
        input.PressFire();
        EngineHost.RunFor(1f);
        List<NetworkReader> hits = peer.Messages(MessageConstants.OBJECTRPC).Skip(rpcs).ToList();
        Assert.NotEmpty(hits);
        float sent = 0f;
        foreach (NetworkReader hit in hits)
        {
            Assert.Equal("100001", hit.ReadString());
            Assert.Equal("NetworkPlayerTakeDamage", hit.ReadString());
            Assert.Equal(2, hit.ReadByte());
            hit.ReadByte();
            Assert.Equal((int)ProjectileType.Cannonball, hit.ReadInt());
            hit.ReadByte();
            sent += hit.ReadFloat();
        }
        Assert.True(sent > 0f);
        Assert.Equal(550f - sent, remoteHealth.CurrentHealth, 3);
        Assert.Equal(before, health.CurrentHealth);

        // Its broadside at this ship: the shells' copies here do no damage, its owner's game sends the hit.
        EventManager.TargetChanged(ship.transform);
        peer.ToServer(ReservedRPC.NetMessageType.PLAYER_FIRE, RTData.Get().SetString(1, "100001").SetInt(2, (int)SlotType.US_A1));
        EngineHost.RunFor(1f);
        Assert.Equal(before, health.CurrentHealth);
        Assert.Equal(rpcs + hits.Count, peer.Messages(MessageConstants.OBJECTRPC).Count);

        // The other player's hit arrives as an RPC on this ship.
        HitByOtherPlayer(peer, id, 12f);
        Assert.Equal(before - 12f, health.CurrentHealth);
    }

    /// <summary>
    /// The other player's hit on a ship: the object RPC its NetworkPlayerShip sends
    /// (NetworkPlayerTakeDamage with the projectile type and the damage).
    /// </summary>
    private static void HitByOtherPlayer(Peer peer, string shipId, float damage)
    {
        NetworkWriter rpc = Message(MessageConstants.OBJECTRPC);
        rpc.Write(shipId);
        rpc.Write("NetworkPlayerTakeDamage");
        rpc.Write((byte)2);
        rpc.Write((byte)3);
        rpc.Write((int)ProjectileType.Cannonball);
        rpc.Write((byte)5);
        rpc.Write(damage);
        peer.SendBytes(rpc);
        EngineHost.Frames(2);
    }

    /// <summary>
    /// The second player announces its ship (network prefab 0); this game builds its copy.
    /// </summary>
    private static NetworkPlayerShip OtherPlayersShip(Peer peer)
    {
        NetworkWriter spawn = SpawnMessage(0, new Vector3(50f, 0f, 50f));
        peer.SendBytes(spawn);
        EngineHost.Frames(2);
        return UnityEngine.Object.FindObjectsOfType<NetworkPlayerShip>().Single(s => !s.IsMaster);
    }

    // ---- J10.4 ----

    [Fact]
    public void J10_4_RoutePacketsAndNetworkedObjects()
    {
        Peer peer = EnterArena();
        string shipId = LocalShip().GetNetworkID;

        // A player who joined late says so (201): it is sent this player's objects.
        int spawns = peer.Messages(MessageConstants.SPAWNOBJECT).Count;
        peer.SendBytes(Message(MessageConstants.CONNECTEDTOGAME));
        EngineHost.Frames(2);
        Assert.Equal(spawns + 1, peer.Messages(MessageConstants.SPAWNOBJECT).Count);
        NetworkReader resent = peer.Messages(MessageConstants.SPAWNOBJECT).Last();
        Assert.Equal(0, resent.ReadInt());
        Assert.Equal(shipId, resent.ReadInt().ToString());

        // The other player spawns a barrel (100), moves it (25) and destroys it (101).
        NetworkWriter spawn = SpawnMessage(1, new Vector3(30f, 0f, 40f));
        peer.SendBytes(spawn);
        EngineHost.Frames(2);
        SyncTransform barrel = UnityEngine.Object.FindObjectsOfType<SyncTransform>().Single(s => s.ID == "100001");
        Assert.Equal(new Vector3(30f, 0f, 40f), barrel.transform.position);
        Assert.False(barrel.IsOwner());

        NetworkWriter move = Message(MessageConstants.SYNCTRANSFORM);
        move.Write("100001");
        move.Write(new Vector3(35f, 0f, 40f));
        move.Write(new Vector3(0f, 90f, 0f));
        peer.SendBytes(move);
        EngineHost.Frames(10);
        Assert.Equal(35f, barrel.transform.position.x, 2);

        NetworkWriter destroy = Message(MessageConstants.DESTROYOBJECT);
        destroy.Write("100001");
        peer.SendBytes(destroy);
        EngineHost.Frames(2);
        Assert.True(barrel == null);
    }

    [Fact]
    public void J10_4_APlayerOfAnEarlierMatchIsSentTheObjectsInTheNext()
    {
        Peer first = EnterArena();
        first.SendBytes(Message(MessageConstants.CONNECTEDTOGAME));
        EngineHost.Frames(2);
        handler.Quit();
        EngineHost.Frames(4);

        // A new match, the other player again holding the same peer number: it says it joined.
        Peer peer = SecondPlayer("MATCH_0", "next-device");
        new AuthenticationRequest().SetUserName(handler.DeviceID).SetPassword(handler.DeviceID).Send(null);
        EngineHost.Frame();
        menu.StartMatchMaking();
        EngineHost.Frames(8);
        BuildArena();
        peer.ToServer(ReservedRPC.NetMessageType.START_READY, RTData.Get().SetInt(1, 1));
        EngineHost.Frames(6);
        int spawns = peer.Messages(MessageConstants.SPAWNOBJECT).Count;
        peer.SendBytes(Message(MessageConstants.CONNECTEDTOGAME));
        EngineHost.Frames(2);
        Assert.Equal(spawns + 1, peer.Messages(MessageConstants.SPAWNOBJECT).Count);
    }

    private static NetworkWriter Message(byte type)
    {
        NetworkWriter message = new NetworkWriter();
        message.Write(type);
        return message;
    }

    /// <summary>The other player's object 100001 of the given network prefab, spawned at a place.</summary>
    private static NetworkWriter SpawnMessage(int prefab, Vector3 at)
    {
        NetworkWriter spawn = Message(MessageConstants.SPAWNOBJECT);
        spawn.Write(prefab);
        spawn.Write(100001);
        spawn.Write(at);
        spawn.Write(Quaternion.identity);
        return spawn;
    }

    // ---- J10.5 ----

    [Fact]
    public void J10_5_SeeTheMatchTimerAndLoseTheMatch()
    {
        GameObject timer = Inactive("GameTime");
        Text text = timer.AddComponent<Text>();
        timer.AddComponent<GameTimeDisplay>();
        timer.SetActive(true);
        Peer peer = EnterArena();

        peer.ToServer(ReservedRPC.NetMessageType.TIME_START, RTData.Get().SetLong(1, 1000000L).SetLong(2, 300000L));
        EngineHost.Frames(2);
        peer.ToServer(ReservedRPC.NetMessageType.TIME_SYNC, RTData.Get().SetLong(1, 1045500L));
        EngineHost.Frames(2);
        Assert.Equal("04:14", text.text);
        peer.ToServer(ReservedRPC.NetMessageType.TIME_END, RTData.Get());
        EngineHost.Frames(2);
        Assert.Equal("00:00", text.text);

        // Sunk by the other player: the loss shows after 2 s and the match is cleaned up.
        bool failed = false, won = false;
        EventManager.Event onFail = () => failed = true;
        EventManager.Event onWin = () => won = true;
        EventManager.OnMissionFail += onFail;
        EventManager.OnMissionComplete += onWin;
        try
        {
            HitByOtherPlayer(peer, LocalShip().GetNetworkID, 1000f);
            EngineHost.RunFor(1.5f);
            Assert.False(failed);
            EngineHost.RunFor(1f);
            Assert.True(failed);
            Assert.False(won);
            Assert.Equal(NetworkGameHandler.GameState.Aborted, handler.gameState);
        }
        finally
        {
            EventManager.OnMissionFail -= onFail;
            EventManager.OnMissionComplete -= onWin;
        }
    }

    [Fact]
    public void J10_5_SinkingTheOtherShipWinsTheMatch()
    {
        NetworkPlayerShip remote = OtherPlayersShip(EnterArena());
        bool failed = false, won = false;
        EventManager.Event onFail = () => failed = true;
        EventManager.Event onWin = () => won = true;
        EventManager.OnMissionFail += onFail;
        EventManager.OnMissionComplete += onWin;
        try
        {
            remote.GetComponent<Health>().TakeDamage(1000f, ProjectileType.Cannonball);
            EngineHost.RunFor(2.5f);
            Assert.True(won);
            Assert.False(failed);
        }
        finally
        {
            EventManager.OnMissionFail -= onFail;
            EventManager.OnMissionComplete -= onWin;
        }
    }

    // ---- J10.6 ----

    [Fact]
    public void J10_6_SeeTheOtherPlayersStatus()
    {
        GameObject statusPrefab = Prefab("PlayerStatus");
        statusPrefab.AddComponent<RectTransform>();
        NetworkPlayerStatus prefabStatus = statusPrefab.AddComponent<NetworkPlayerStatus>();
        GameObject bar = new GameObject("Bar");
        bar.transform.SetParent(statusPrefab.transform, false);
        prefabStatus.HealthBar = bar.AddComponent<Image>();

        GameObject hudGo = Inactive("HUD");
        HUD hud = hudGo.AddComponent<HUD>();
        hud.StatusPrefab = statusPrefab;
        GameObject local = Inactive("LocalStatus", hudGo.transform);
        hud.LocalStatus = local.AddComponent<NetworkPlayerStatus>();
        hud.LocalStatus.HealthBar = new GameObject("Bar").AddComponent<Image>();

        Peer peer = MatchUp();
        BuildArena();
        local.SetActive(true);
        hudGo.SetActive(true);
        peer.ToServer(ReservedRPC.NetMessageType.START_READY, RTData.Get().SetInt(1, 1));
        EngineHost.Frames(6);

        // The other player's ship in the arena gets a bar of its own.
        NetworkPlayerShip remote = OtherPlayersShip(peer);
        NetworkPlayerStatus status = hud.GetComponentsInChildren<NetworkPlayerStatus>().Single(s => s != hud.LocalStatus);

        remote.GetComponent<Health>().TakeDamage(137.5f, ProjectileType.Cannonball);
        EngineHost.RunFor(1f);
        Assert.Equal(0.75f, status.HealthBar.fillAmount, 3);
        Camera view = UnityEngine.Object.FindObjectOfType<GameCamera>().GetComponentInChildren<Camera>();
        Vector3 over = view.WorldToScreenPoint(remote.transform.position + status.verticaloffset);
        Assert.Equal(over.x, status.transform.position.x, 2);
        Assert.Equal(over.y, status.transform.position.y, 2);

        // This player's own bar is the fixed one, and follows the other player's hits.
        HitByOtherPlayer(peer, LocalShip().GetNetworkID, 175f);
        EngineHost.RunFor(1f);
        Assert.Equal(0.5f, hud.LocalStatus.HealthBar.fillAmount, 3);

        UnityEngine.Object.Destroy(remote.gameObject);
        EngineHost.Frames(2);
        Assert.True(status == null);
    }

    // ---- J10.7 ----

    [Fact]
    public void J10_7_QuitAMatch()
    {
        Peer peer = EnterArena();
        GameObject quit = Inactive("QuitButton");
        UIButton button = quit.AddComponent<UIButton>();
        quit.AddComponent<QuitMultiplayerGame>();
        quit.SetActive(true);
        NetworkPlayerShip ship = LocalShip();
        string selfPeer = handler.GetSelf().PeerId;

        button.onClick.Invoke();
        EngineHost.Frames(4);

        Assert.Equal(NetworkGameHandler.GameState.Aborted, handler.gameState);
        Assert.Equal("Aborted", menu.Status);
        Assert.Equal("Multiplayer", OpenScreen);
        Assert.True(ship == null);
        Assert.Equal(new[] { int.Parse(selfPeer) }, peer.Left);
        Assert.False(SceneManager.GetSceneByName("NetworkGame").isLoaded);
        Assert.Empty(NetworkGameObjects.Instance.CurrentlySpawnedObejcts);
    }

    [Fact]
    public void J10_7_TheOtherPlayerLeavingTakesTheirObjects()
    {
        Peer peer = EnterArena();
        NetworkWriter spawn = SpawnMessage(1, new Vector3(30f, 0f, 40f));
        peer.SendBytes(spawn);
        EngineHost.Frames(2);
        SyncTransform barrel = UnityEngine.Object.FindObjectsOfType<SyncTransform>().Single(s => s.ID == "100001");
        bool allLeft = false;
        NetworkEvents.Event onAllLeft = () => allLeft = true;
        NetworkEvents.OnAllLeft += onAllLeft;
        try
        {
            peer.Rt.Disconnect();
            EngineHost.Frames(2);

            Assert.True(barrel == null);
            Assert.True(allLeft);
            Assert.NotNull(LocalShip());
        }
        finally
        {
            NetworkEvents.OnAllLeft -= onAllLeft;
        }
    }
}
