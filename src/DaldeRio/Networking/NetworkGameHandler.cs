/*
 * Singleton component that owns one ITransport, chosen by transportType, forwards match-making and
 * send calls to it, and receives its callbacks as ITransportListener. Incoming real-time messages
 * are routed by their first byte to RPC dispatch, NetworkGameObjects object RPCs, transform sync
 * or a peer-joined handshake; anything else goes to the static OnMessageReceived. gameState gates
 * outgoing sends, which are dropped while it is None, and each assignment raises OnStateChanged.
 * CleanUp clears objects, players and the room and sets the state to Aborted; the create and
 * accept calls run it first. The transport is built lazily the first time multiplayerClient is
 * read, which Start does through Init.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using UnityEngine;

namespace DaldeRio.Networking {
    public class NetworkGameHandler : MonoBehaviour, ITransportListener {
        /// <summary>
        /// Assigned in Awake. The static helpers below dereference it without a null check, so they
        /// must not run before a handler has woken.
        /// </summary>
        public static NetworkGameHandler Instance;

        /// <summary>
        /// Fallback for messages whose first byte matches none of the routed codes. CleanUp sets it
        /// to null, so subscribers must register again for each new match.
        /// </summary>
        public static Action<string, NetworkReader> OnMessageReceived;
        
        public TransportType transportType;

        public static readonly uint TWO_PLAYER_MATCH = 1;
        /// <summary>
        /// Verbosity threshold: above 0 logs the match-start event, above 9 also dumps every
        /// received message as hex.
        /// </summary>
        public static int debug = 1;

        [HideInInspector]
        public bool isConnected;

         // Match-making output member vars
        NetworkPlayer localPlayer;

        GameSparksUnity sparks;

        ITransport mpc;

        /// <summary>
        /// Peer IDs that have sent the 201 handshake; used to ignore repeats so each peer is
        /// recorded and synced only once.
        /// </summary>
        List<string> gamePlayers = new List<string>();

        [Serializable]
        public class RPCInfo {
            public int ID;
            public string MethodName;
        }

        [HideInInspector]
        public List<RPCInfo> rpcList = new List<RPCInfo>();

        public enum GameState {
            None,
            SettingUp,
            LoadingGame,
            Playing,
            Finished,
            SetupFailed,
            Aborted,
        }

        GameState gs;
        public GameState gameState {
            get {
                return gs;
            }

            // Setting this raises OnStateChanged once for every change.
            protected set {
                gs = value;

                if (OnStateChanged != null)
                    OnStateChanged(gs);
            }
        }

        public static Action<GameState> OnStateChanged;

        private const int QuickGameOpponents = 1;
        private const int GameVariant = 0;
        private const int MinOpponents = 1;

        public enum TransportType {
            GooglePlayServices,
            UNet,
            GameSparks
        }

        /// <summary>
        /// True for any state other than None. CleanUp leaves the state at Aborted, so this stays
        /// true after a match has been cleaned up.
        /// </summary>
        public static bool IsNetworkGame() {
            if (Instance != null) {
                return Instance.gameState != GameState.None ? true : false;
            } else {
                return false;
            }
        }

        public string DeviceID {
            get {
                // sparks is created only by the GameSparks branch of multiplayerClient; with
                // another transport it stays null.
                return sparks.DeviceID;
            }
        }

        public string MatchID {
            get {
                // Reads the mpc field directly rather than multiplayerClient, so it needs the
                // transport to exist already; Start creates it.
                return mpc.MatchID;
            }
        }

        public delegate void RPCDelegate();

        /// <summary>
        /// First instance wins; any later handler destroys its own GameObject, so only one handler
        /// survives.
        /// </summary>
        public void Awake() {
            if (Instance == null) {
                Instance = this;
            } else {
                Destroy(gameObject);
            }
        }

        protected void Start() {
            multiplayerClient.Init(this);
        }

        /// <summary>
        /// Builds the transport once and caches it in mpc. GooglePlayServices has no case here and
        /// reaches the default branch, which throws ArgumentOutOfRangeException.
        /// </summary>
        protected ITransport multiplayerClient {
            get {
                if (mpc == null) {
                    switch (transportType) {
                        case TransportType.UNet:
                            mpc = UnityNetworkTransport.Realtime(this);
                            break;
                        case TransportType.GameSparks:
                            mpc = GameSparksNetworkTransport.Realtime();
                            sparks = gameObject.AddComponent<GameSparksUnity>();
                            sparks.settings = GameSparksSettings.Instance;
                            break;
                        default:
                            throw new System.ArgumentOutOfRangeException();
                    }
                }

                return mpc;
            }
        }

        /// <summary>
        /// Asks the transport for a match with MinOpponents (1) up to maxOpenents opponents. The
        /// SettingUp state set beforehand is what lets SendMessageToAll and SendMessageToPeer stop
        /// dropping data.
        /// </summary>
        public virtual void CreateQuickGame(uint maxOpenents, uint variant = GameVariant) {
            CleanUp();

            SwitchGameState(GameState.SettingUp);
            multiplayerClient.CreateQuickGame(MinOpponents, maxOpenents, variant);
        }

        public void HasInvitations(Action<bool> callback) {
            mpc.HasInvitations(callback);
        }

        /// <summary>
        /// Unlike CreateQuickGame this sets no SettingUp state, so the state stays None or Aborted
        /// until OnRoomConnected changes it.
        /// </summary>
        public void CreateWithInvitationScreen(uint maxOponents) {
            CleanUp();
            multiplayerClient.CreateWithInvitationScreen(MinOpponents, maxOponents, GameVariant);
        }

        public void AcceptFromInbox() {
            CleanUp();
            multiplayerClient.AcceptFromInbox();
        }

        public virtual void OnLeftRoom() {
            isConnected = false;
        }

        public virtual void OnParticipantLeft(NetworkPlayer participant) {
            // Builds the log text with GetConnectedParticipants before the participant count is
            // checked below.
            Debug.Log("Participant left: " + participant.PeerId + " participant left: " + multiplayerClient.GetConnectedParticipants().Count);
            IfLessThanTwoPlayersThenAllHaveLeft();
        }

        public virtual void OnPeersDisconnected(string[] participantIds) {
            IfLessThanTwoPlayersThenAllHaveLeft();
        }

        public virtual void OnPeersConnected(string[] participantIds) {
            Debug.Log("Peers connected");

            int counter = 0;
            foreach (string id in participantIds) {
                Debug.Log("Player: " + counter + " is: " + id);
                counter++;
            }
            Debug.Log("My ID is: " + GetSelf().PeerId);
        }

        public virtual void OnPeerConnected(string peerID) {

        }

        public virtual void OnPeerDisconnected(string peerID) {

        }

        /// <summary>
        /// Handles the 201 handshake. While playing, a newly seen peer other than ourselves
        /// receives the current object state; the ID is recorded in every state, so a peer seen
        /// during setup is not synced later.
        /// </summary>
        protected void OnPeerConnectedToGame(string peerID) {
            if (gamePlayers.Contains(peerID))
                return;

            if (gameState == GameState.Playing) {
                if(GetSelf().PeerId != peerID)
                    NetworkGameObjects.Instance.SyncGameObjectsToPeer(peerID);
            }

            gamePlayers.Add(peerID);
        }

        /// <summary>
        /// Silently drops the data while the state is None; opCode is passed through to the
        /// transport unchanged.
        /// </summary>
        public static void SendMessageToAll(bool isReliable, byte[] data, int opCode = 1) {
            if(Instance.gameState == GameState.None) {
                return;
            }

            Instance.multiplayerClient.SendMessageToAll(isReliable, data, opCode);
        }

        public virtual void SendMessageToServer(int opCode, bool isReliable, params object[] data) {
            
        }

        public static void SendMessageToPeer(int peerID, bool isReliable, byte[] data) {
            if (Instance.gameState == GameState.None)
                return;
            
            Instance.multiplayerClient.SendMessageToPeer(peerID, isReliable, data);
        }

        public virtual long GetTimeStamp() {
            return 0;
        }

        /// <summary>
        /// Dispatches on the first byte: 50 RPC, 102 object RPC, 25 transform sync (the code
        /// SyncTransform writes), 201 peer handshake, anything else to OnMessageReceived.
        /// isReliable does not affect the routing.
        /// </summary>
        public virtual void OnRealTimeMessageReceived(bool isReliable, string senderId, NetworkReader data) {
            if(debug > 9) {
                Debug.Log("Message from:" + senderId + " message: " + System.BitConverter.ToString(data.Data));
            }

            if (data.Data[0] == 50) {
                InvokeRPC(senderId, data);
            }
            else if(data.Data[0] == 102) {
                NetworkGameObjects.ObjectRPC(data);
            }
            else if(data.Data[0] == 25) {
                NetworkGameObjects.SyncTransform(data);
            }
            else if(data.Data[0] == 201) {
                OnPeerConnectedToGame(senderId);
            }
            else {
                if(OnMessageReceived != null) {
                    OnMessageReceived(senderId, data);
                }
            }
        }

        public virtual void OnRealTimeMessageReceived(bool isReliable, string senderId, GameSparks.RT.RTPacket data)
        {
            
        }

        /// <summary>
        /// On success the state becomes Playing and MatchStarted fires before isConnected is set,
        /// so MatchStarted handlers still see IsConnected as false.
        /// </summary>
        public virtual void OnRoomConnected(bool success) {
            if (success) {
                Debug.Log("Room connected!");
                OnRoomConnectedSuccess();
                isConnected = true;
            }
            else {
                SwitchGameState(GameState.SetupFailed);
                Debug.Log("Room connection failed!");
            }
        }

        protected virtual void OnRoomConnectedSuccess() {
            SwitchGameState(GameState.Playing);

            NetworkEvents.MatchStarted(multiplayerClient.GetSelf());
        }

        public virtual void OnRoomSetupProgress(float percent) {
            Debug.Log("Room Setup progress: " + percent);
        }

        public virtual void Quit() {
            CleanUp();
        }

        /// <summary>
        /// Does nothing while the state is None. Network objects are cleaned up before the room is
        /// left, and the state ends at Aborted, not None.
        /// </summary>
        public virtual void CleanUp() {
            if(gameState != GameState.None) {
                Debug.Log("CLEAN UP");
                NetworkGameObjects.Cleanup();
                gamePlayers.Clear();
                multiplayerClient.LeaveRoom();
                OnMessageReceived = null;
                SwitchGameState(GameState.Aborted);
            }
        }

        public NetworkPlayer GetSelf() {
            return multiplayerClient.GetSelf();
        }

        protected List<NetworkPlayer> GetPlayers() {
            return multiplayerClient.GetConnectedParticipants();
        }

        /// <summary>
        /// Position of the local player in the transport's participant list. When it is not found
        /// the error is logged and 0 is returned, which is the same value as the first slot.
        /// </summary>
        public int GetSelfIndex() {
            int idx = multiplayerClient.GetConnectedParticipants().IndexOf(GetSelf());
            if (idx == -1) {
                Debug.LogError("Can't find ourself in participants");
                return 0;
            }
            return idx;
        }

        protected NetworkPlayer GetParticipant(string participantId) {
            return multiplayerClient.GetParticipant(participantId);
        }

        public NetworkPlayer GetPlayer(string participantId)
        {
            return multiplayerClient.GetParticipant(participantId);
        }

        /// <summary>
        /// IDs are handed out in call order (0, 1, 2, …), and InvokeRPC finds methods by a received
        /// ID, so every peer must register the same methods in the same order for IDs to match.
        /// </summary>
        public void RegisterRPCMethod(Type t, MethodInfo method)
        {
            RPCInfo i = new RPCInfo();
            i.ID = rpcList.Count;
            i.MethodName = method.Name;

            rpcList.Add(i);
        }

        /// <summary>
        /// Reads an int method ID, looks up the RPCInfo with that ID and switches on its name; the
        /// only case, "RPCTest", has an empty body.
        /// </summary>
        private void InvokeRPC(string senderID, NetworkReader reader) {
            int methodID = reader.ReadInt();

            RPCInfo m = rpcList.Find(x => x.ID == methodID);

            switch (m.MethodName) {
                case "RPCTest":
                    break;
            }
        }

        public void Authorize(bool silent, Action<bool> mAuthCallback) {
            multiplayerClient.Authorize(silent, mAuthCallback);
        }

        /// <summary>
        /// MinOpponents + 1 is 2, so AllLeft fires whenever one or no participants remain
        /// connected. It fires again on every later leave or disconnect callback.
        /// </summary>
        void IfLessThanTwoPlayersThenAllHaveLeft() {
            if (multiplayerClient.GetConnectedParticipants().Count < MinOpponents + 1)
                NetworkEvents.AllLeft();
        }

        private void SwitchGameState(GameState newGameState) {
            gameState = newGameState;
        }

        public static bool isReady() {
            // Uses the mpc field, so the transport must already exist.
            return Instance.mpc.isReady();
        }

        public static bool IsConnected
        {
            get
            {
                if (Instance == null)
                    return false;

                return Instance.isConnected;
            }
        }

        /// <summary>
        /// Reading multiplayerClient here creates the transport if it does not exist yet, so this
        /// can be called before Start.
        /// </summary>
        public void OnNetworkLogEvent(Action<string> logSubscriber) {
            multiplayerClient.onLogEvent += logSubscriber;
        }
    }
}
