/*
 * Keeps the match's networked objects under string ids and routes network traffic to them. Spawn
 * and destroy messages arrive through OnMessage once it is subscribed to
 * NetworkGameHandler.OnMessageReceived, while object RPCs and transform syncs come in through the
 * static ObjectRPC and SyncTransform, which take a reader already positioned on the message body.
 * An object this peer spawns is given an id by NetworkReportSpawnedObject, stored, woken with
 * OnNetworkAwake and announced, and the other peers rebuild it in ReceiveSpawn. Three dictionaries
 * share the bookkeeping: registeredObjects holds every object by string id, and the two int-keyed
 * maps hold only network-spawned objects and their prefab index. RPC arguments travel as a type
 * byte plus value and are delivered by reflection.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

namespace DaldeRio.Networking {
    /// <summary>
    /// Scene singleton that keeps the networked objects of the match by id: it spawns the objects
    /// other peers report, routes object RPCs and transform syncs to them, and destroys them on
    /// request, when their owner leaves, and on cleanup.
    /// Message layouts (the first byte is the MessageConstants code):
    /// SPAWNOBJECT: int prefab index, int id, Vector3 position, Quaternion rotation.
    /// DESTROYOBJECT: string id.
    /// OBJECTRPC: string id, string method, byte argument count, then per argument a type byte and
    /// its value.
    /// SYNCTRANSFORM: string id, then what SyncTransform writes.
    /// CONNECTEDTOGAME: no body; sent when this peer's match starts, so the others send it their
    /// objects.
    /// </summary>
    public class NetworkGameObjects : MonoBehaviour {
        /// <summary>
        /// Set by the first Awake and cleared by that instance's OnDestroy. While it is null the
        /// static methods log or do nothing.
        /// </summary>
        public static NetworkGameObjects Instance;

        /// <summary>
        /// Prefabs that can be spawned over the network. Their index is sent, so every peer must
        /// list them in the same order.
        /// </summary>
        public List<GameObject> networkPrefabs = new List<GameObject>();

        /// <summary>
        /// Prefab index of each spawned id. SyncGameObjectsToPeer needs it to rebuild a spawn
        /// message for a late joiner. AddSpawned adds entries, Unregister removes them and Cleanup
        /// clears them.
        /// </summary>
        public Dictionary<int, int> SpawnedObjIdWithPrefabIdx = new Dictionary<int, int>();
        /// <summary>
        /// Only network-spawned objects are stored here, whether reported by this peer or received
        /// from another. ReceiveSpawn uses it to ignore a spawn whose id is already live, and NewId
        /// skips any id found here.
        /// </summary>
        public Dictionary<int, NetworkGameObject> CurrentlySpawnedObejcts = new Dictionary<int, NetworkGameObject>();

        /// <summary>
        /// Every registered object, spawned or placed in the scene with a predefined id.
        /// </summary>
        Dictionary<string, NetworkGameObject> registeredObjects = new Dictionary<string, NetworkGameObject>();

        /// <summary>
        /// Ids this peer hands out are its peer number times IdsPerPeer plus a running count, so two
        /// peers never hand out the same id.
        /// </summary>
        const int IdsPerPeer = 100000;
        /// <summary>
        /// Running part of the next local id. It starts at 1 and Cleanup resets it to 1, so each
        /// match numbers its objects from peer*IdsPerPeer+1 again.
        /// </summary>
        int nextLocalId = 1;

        /// <summary>
        /// Tag byte written before each RPC argument. ReadArgument switches on the same values, so
        /// both ends must agree on them.
        /// </summary>
        const byte ArgNull = 0;
        const byte ArgByte = 1;
        const byte ArgBool = 2;
        const byte ArgInt = 3;
        const byte ArgLong = 4;
        const byte ArgFloat = 5;
        const byte ArgDouble = 6;
        const byte ArgString = 7;
        const byte ArgVector3 = 8;
        const byte ArgQuaternion = 9;

        /// <summary>
        /// Reused by every SendRPC call, which resets it before writing.
        /// </summary>
        readonly NetworkWriter writer = new NetworkWriter(64);

        /// <summary>
        /// Keeps the first instance; a later duplicate destroys its GameObject.
        /// </summary>
        void Awake() {
            if (Instance == null) {
                Instance = this;
            } else if (Instance != this) {
                Destroy(gameObject);
            }
        }

        void OnEnable() {
            NetworkGameHandler.OnStateChanged += OnGameStateChanged;
            NetworkEvents.OnMatchStarted += OnMatchStarted;
            // Subscribing through ListenForMessages here and on later state changes never leaves
            // two handlers on the event.
            ListenForMessages();
        }

        void OnDisable() {
            NetworkGameHandler.OnStateChanged -= OnGameStateChanged;
            NetworkEvents.OnMatchStarted -= OnMatchStarted;
            // Only the message handler is removed directly, because ListenForMessages is the only
            // code that adds it.
            NetworkGameHandler.OnMessageReceived -= OnMessage;
        }

        void OnDestroy() {
            // Only the registered instance clears the static. A duplicate destroyed in Awake
            // leaves the first instance in place.
            if (Instance == this)
                Instance = null;
        }

        /// <summary>
        /// NetworkGameHandler.CleanUp drops every message listener, so the listener is added again
        /// whenever a new match is being set up.
        /// </summary>
        void OnGameStateChanged(NetworkGameHandler.GameState state) {
            if (state == NetworkGameHandler.GameState.SettingUp || state == NetworkGameHandler.GameState.LoadingGame
                || state == NetworkGameHandler.GameState.Playing) {
                ListenForMessages();
            }
        }

        void ListenForMessages() {
            // Removing a handler that is not subscribed does nothing, so removing before adding
            // keeps exactly one subscription however often this runs.
            NetworkGameHandler.OnMessageReceived -= OnMessage;
            NetworkGameHandler.OnMessageReceived += OnMessage;
        }

        void OnMatchStarted(NetworkPlayer self) {
            // The message is only the CONNECTEDTOGAME code byte, sent reliably to every peer. The
            // self argument is not used.
            if (NetworkGameHandler.Instance != null)
                NetworkGameHandler.SendMessageToAll(true, new byte[] { MessageConstants.CONNECTEDTOGAME });
        }

        void OnMessage(string senderId, NetworkReader reader) {
            // data[0] is the message code, but ReceiveSpawn and ReceiveDestroy read the body
            // immediately, so the reader must already be past that byte.
            byte[] data = reader.Data;
            if (data.Length == 0)
                return;

            // Only SPAWNOBJECT and DESTROYOBJECT are handled here, and other codes are ignored by
            // this handler. A truncated body throws EndOfStreamException, which is logged; any
            // other exception propagates.
            try {
                if (data[0] == MessageConstants.SPAWNOBJECT) {
                    ReceiveSpawn(senderId, reader);
                } else if (data[0] == MessageConstants.DESTROYOBJECT) {
                    ReceiveDestroy(reader.ReadString());
                }
            } catch (System.IO.EndOfStreamException e) {
                Debug.LogWarning("NetworkGameObjects: broken message " + data[0] + " from " + senderId + ": " + e.Message);
            }
        }

        #region Spawning

        public static byte[] GetSpawnMessage(GameObject prefab, int id, Vector3 position, Quaternion rotation) {
            // List.IndexOf compares object references, so the prefab must be the very asset listed
            // in networkPrefabs. A caller gets null when it is not listed.
            int prefabIdx = Instance != null ? Instance.networkPrefabs.IndexOf(prefab) : -1;
            if (prefabIdx < 0) {
                Debug.LogError("NetworkGameObjects: " + (prefab != null ? prefab.name : "null") + " is not a network prefab");
                return null;
            }

            NetworkWriter message = new NetworkWriter(41);
            message.Write(MessageConstants.SPAWNOBJECT);
            message.Write(prefabIdx);
            message.Write(id);
            message.Write(position);
            message.Write(rotation);
            return message.ToArray();
        }

        /// <summary>
        /// Gives an object this peer instantiated from a network prefab its id and owner, and
        /// reports it to the other peers, who spawn their copy of it.
        /// </summary>
        public static void NetworkReportSpawnedObject(GameObject obj, GameObject prefab) {
            if (Instance == null || obj == null) {
                Debug.LogError("NetworkGameObjects: no instance or object to report");
                return;
            }

            NetworkGameObject networkObject = obj.GetComponent<NetworkGameObject>();
            int prefabIdx = Instance.networkPrefabs.IndexOf(prefab);
            if (networkObject == null || prefabIdx < 0) {
                Debug.LogError("NetworkGameObjects: " + obj.name + " has no NetworkGameObject or its prefab is not a network prefab");
                return;
            }

            // With no handler, self is null, so NewId uses peer 0 and the object has no owner.
            NetworkPlayer self = NetworkGameHandler.Instance != null ? NetworkGameHandler.Instance.GetSelf() : null;
            int id = Instance.NewId(self);

            // The string id is the decimal form of the int id. Unregister parses it back to find
            // the spawned entries.
            networkObject.ID = id.ToString();
            networkObject.Owner = self;
            Instance.AddSpawned(id, prefabIdx, networkObject);
            // Registration comes first, so Find already returns this object while OnNetworkAwake
            // runs.
            networkObject.OnNetworkAwake();

            // Without a handler the object is registered locally and never announced.
            if (NetworkGameHandler.Instance != null)
                NetworkGameHandler.SendMessageToAll(true, GetSpawnMessage(prefab, id, obj.transform.position, obj.transform.rotation));
        }

        /// <summary>
        /// Sends a peer that joined later the spawn messages of the live objects this peer owns.
        /// </summary>
        public void SyncGameObjectsToPeer(string peerId) {
            // SendMessageToPeer takes a number, so a peer id that does not parse is logged and
            // nothing is sent.
            int peer;
            if (!int.TryParse(peerId, out peer)) {
                Debug.LogWarning("NetworkGameObjects: peer id " + peerId + " is not a number");
                return;
            }

            // Iterates over a copy of the entries. Only objects this peer owns are resent, and
            // they use their current position and rotation, so the joiner spawns each object where
            // it is now.
            foreach (KeyValuePair<int, NetworkGameObject> spawned in new List<KeyValuePair<int, NetworkGameObject>>(CurrentlySpawnedObejcts)) {
                NetworkGameObject networkObject = spawned.Value;
                if (networkObject == null || networkObject.Owner == null || !networkObject.Owner.IsOurself)
                    continue;

                byte[] message = GetSpawnMessage(networkPrefabs[SpawnedObjIdWithPrefabIdx[spawned.Key]], spawned.Key,
                    networkObject.transform.position, networkObject.transform.rotation);
                NetworkGameHandler.SendMessageToPeer(peer, true, message);
            }
        }

        /// <summary>
        /// Destroys the objects owned by a peer that left.
        /// </summary>
        public void ClearGameObjectsOfPeer(string peerId) {
            // registeredObjects also holds scene-placed objects, but those with no owner are
            // skipped. The copy is needed because Unregister removes entries inside the loop.
            foreach (NetworkGameObject networkObject in new List<NetworkGameObject>(registeredObjects.Values)) {
                if (networkObject == null || networkObject.Owner == null || networkObject.Owner.PeerId != peerId)
                    continue;

                networkObject.destroying = true;
                Unregister(networkObject);
                Destroy(networkObject.gameObject);
            }
        }

        /// <summary>
        /// Reads must follow the write order of GetSpawnMessage: int prefab index, int id, Vector3,
        /// then Quaternion.
        /// </summary>
        void ReceiveSpawn(string senderId, NetworkReader reader) {
            int prefabIdx = reader.ReadInt();
            int id = reader.ReadInt();
            Vector3 position = reader.ReadVector3();
            Quaternion rotation = reader.ReadQuaternion();

            NetworkGameObject known;
            // Unity's overloaded null check treats a destroyed object as null, so a stale entry
            // does not block a respawn. AddSpawned then overwrites that entry.
            if (CurrentlySpawnedObejcts.TryGetValue(id, out known) && known != null)
                return;

            // The index comes from another peer, so it is range-checked before it is used.
            if (prefabIdx < 0 || prefabIdx >= networkPrefabs.Count || networkPrefabs[prefabIdx] == null) {
                Debug.LogError("NetworkGameObjects: no network prefab " + prefabIdx + " to spawn object " + id);
                return;
            }

            GameObject obj = Instantiate(networkPrefabs[prefabIdx], position, rotation);
            NetworkGameObject networkObject = obj.GetComponent<NetworkGameObject>();
            if (networkObject == null) {
                Debug.LogError("NetworkGameObjects: network prefab " + prefabIdx + " has no NetworkGameObject");
                Destroy(obj);
                return;
            }

            networkObject.ID = id.ToString();
            // The sender becomes the owner, so ClearGameObjectsOfPeer destroys this copy when that
            // peer leaves.
            networkObject.Owner = NetworkGameHandler.Instance != null ? NetworkGameHandler.Instance.GetPlayer(senderId) : null;
            AddSpawned(id, prefabIdx, networkObject);

            networkObject.OnNetworkAwake();
        }

        int NewId(NetworkPlayer self) {
            // For example, PeerId "3" with nextLocalId 1 gives 300001 and advances the counter to
            // 2. A PeerId that does not parse leaves peer at 0, giving ids 1, 2 and so on. The
            // product stays within int only for peer numbers up to 21474.
            int peer = 0;
            if (self != null)
                int.TryParse(self.PeerId, out peer);

            int id;
            do {
                id = peer * IdsPerPeer + nextLocalId++;
            } while (CurrentlySpawnedObejcts.ContainsKey(id));
            return id;
        }

        void AddSpawned(int id, int prefabIdx, NetworkGameObject networkObject) {
            // Indexer assignment overwrites an existing id instead of throwing.
            SpawnedObjIdWithPrefabIdx[id] = prefabIdx;
            CurrentlySpawnedObejcts[id] = networkObject;
            registeredObjects[networkObject.ID] = networkObject;
        }

        #endregion

        #region Object lifetime

        /// <summary>
        /// Registers an object placed in the scene with a predefined id.
        /// </summary>
        public static void RegisterObject(NetworkGameObject networkObject) {
            // Without an instance the registration is dropped. Objects registered here are not in
            // the spawned maps, so they are never sent to late joiners.
            if (Instance == null) {
                Debug.LogWarning("NetworkGameObjects: no instance to register " + networkObject.ID);
                return;
            }

            Instance.registeredObjects[networkObject.ID] = networkObject;
        }

        public static void UnregisterObjectOnDestroy(NetworkGameObject networkObject) {
            // Unregister removes only entries that still point to this very object, so a newer
            // object stored under the same id stays registered.
            if (Instance != null)
                Instance.Unregister(networkObject);
        }

        /// <summary>
        /// Tells the other peers to destroy their copy and destroys this one after delay seconds.
        /// An object that is already being destroyed is only reported.
        /// </summary>
        public static void NetworkDestroy(GameObject obj, float delay) {
            // The destroy message goes out only when the object has a non-empty ID and a handler
            // exists. An object without a NetworkGameObject is just destroyed locally after the
            // delay.
            if (obj == null)
                return;

            NetworkGameObject networkObject = obj.GetComponent<NetworkGameObject>();
            if (networkObject != null && !string.IsNullOrEmpty(networkObject.ID)) {
                if (NetworkGameHandler.Instance != null) {
                    NetworkWriter message = new NetworkWriter(16);
                    message.Write(MessageConstants.DESTROYOBJECT);
                    message.Write(networkObject.ID);
                    NetworkGameHandler.SendMessageToAll(true, message.ToArray());
                }

                networkObject.destroying = true;
                // For a selfDestroying object this call only sends the message and sets the
                // destroying flag, and Destroy is not called.
                if (networkObject.selfDestroying)
                    return;
            }

            Destroy(obj, delay);
        }

        /// <summary>
        /// Destroys the objects marked ShouldDestroyOnCleanup and forgets every object.
        /// </summary>
        public static void Cleanup() {
            // Objects not marked ShouldDestroyOnCleanup stay in the scene but are forgotten. Their
            // later UnregisterObjectOnDestroy then finds no entry.
            if (Instance == null)
                return;

            foreach (NetworkGameObject networkObject in new List<NetworkGameObject>(Instance.registeredObjects.Values)) {
                if (networkObject != null && networkObject.ShouldDestroyOnCleanup) {
                    networkObject.destroying = true;
                    Destroy(networkObject.gameObject);
                }
            }

            Instance.registeredObjects.Clear();
            Instance.SpawnedObjIdWithPrefabIdx.Clear();
            Instance.CurrentlySpawnedObejcts.Clear();
            Instance.nextLocalId = 1;
        }

        void ReceiveDestroy(string id) {
            NetworkGameObject networkObject;
            // An unknown id is ignored, so a repeated DESTROYOBJECT, or one arriving after
            // Cleanup, does nothing.
            if (id == null || !registeredObjects.TryGetValue(id, out networkObject))
                return;

            // The entry is removed first. Unity's Destroy takes effect later in the frame, and by
            // then the object's own unregistering finds nothing.
            Unregister(networkObject);
            if (networkObject != null) {
                networkObject.destroying = true;
                Destroy(networkObject.gameObject);
            }
        }

        void Unregister(NetworkGameObject networkObject) {
            // Objects are compared by reference, not only by id.
            if (networkObject == null || string.IsNullOrEmpty(networkObject.ID))
                return;

            NetworkGameObject registered;
            if (registeredObjects.TryGetValue(networkObject.ID, out registered) && registered == networkObject)
                registeredObjects.Remove(networkObject.ID);

            int id;
            // Ids that are not numeric, or numeric ids that were never network-spawned, only leave
            // registeredObjects.
            if (int.TryParse(networkObject.ID, out id) && CurrentlySpawnedObejcts.TryGetValue(id, out registered) && registered == networkObject) {
                CurrentlySpawnedObejcts.Remove(id);
                SpawnedObjIdWithPrefabIdx.Remove(id);
            }
        }

        static NetworkGameObject Find(string id) {
            NetworkGameObject networkObject;
            // A destroyed object still stored in the dictionary compares equal to null, so Find
            // returns null for it.
            if (Instance == null || id == null || !Instance.registeredObjects.TryGetValue(id, out networkObject) || networkObject == null)
                return null;
            return networkObject;
        }

        #endregion

        #region Messages to objects

        /// <summary>
        /// Applies a transform sync to the object's SyncTransform.
        /// </summary>
        public static void SyncTransform(NetworkReader reader) {
            // SyncTransform.ReceiveData reads the rest of the message. When the object is unknown,
            // those bytes are left unread.
            string id = reader.ReadString();
            NetworkGameObject networkObject = Find(id);
            if (networkObject == null)
                return;

            // The registered component may itself be the SyncTransform; otherwise a SyncTransform
            // on the same GameObject is used.
            SyncTransform sync = networkObject as SyncTransform;
            if (sync == null)
                sync = networkObject.GetComponent<SyncTransform>();
            if (sync == null) {
                Debug.LogWarning("NetworkGameObjects: object " + id + " has no SyncTransform");
                return;
            }

            sync.ReceiveData(reader);
        }

        /// <summary>
        /// Calls the named method on the components of the object, as SendMessage would. A method
        /// that takes one object[] gets all the arguments in it; otherwise the arguments must match
        /// its parameters.
        /// </summary>
        public static void ObjectRPC(NetworkReader reader) {
            string id;
            string method;
            object[] args;
            // All arguments are decoded before any lookup. An unknown type tag is thrown as
            // EndOfStreamException, so it reaches the same catch as a truncated message.
            try {
                id = reader.ReadString();
                method = reader.ReadString();
                int count = reader.ReadByte();
                args = new object[count];
                for (int i = 0; i < count; i++)
                    args[i] = ReadArgument(reader);
            } catch (System.IO.EndOfStreamException e) {
                Debug.LogWarning("NetworkGameObjects: broken object RPC: " + e.Message);
                return;
            }

            NetworkGameObject networkObject = Find(id);
            if (networkObject == null) {
                Debug.LogWarning("NetworkGameObjects: RPC " + method + " for unknown object " + id);
                return;
            }

            // Exceptions thrown by the invoked method are not caught here.
            if (!Invoke(networkObject.gameObject, method, args))
                Debug.LogWarning("NetworkGameObjects: no receiver for RPC " + method + " on " + networkObject.name);
        }

        public void SendRPC(string id, string method, object[] args, int opCode) {
            // Sends reliably.
            SendRPC(id, true, method, args, opCode);
        }

        public void SendRPC(string id, bool reliable, string method, object[] args, int opCode) {
            // A null argument array is sent as zero arguments.
            if (args == null)
                args = new object[0];

            writer.Reset();
            writer.Write(MessageConstants.OBJECTRPC);
            writer.Write(id);
            writer.Write(method);
            // The count travels as one byte, so an RPC carries at most 255 arguments.
            writer.Write((byte)args.Length);
            // An unsupported argument type throws from WriteArgument before anything is sent.
            foreach (object arg in args)
                WriteArgument(writer, arg);

            if (NetworkGameHandler.Instance != null)
                NetworkGameHandler.SendMessageToAll(reliable, writer.ToArray(), opCode);
        }

        /// <summary>
        /// Each component gets at most one call: the first match found walking from its own type up
        /// to, but not including, MonoBehaviour. A method declared on a derived type is therefore
        /// chosen over one with the same name on its base. Returns true when any component was
        /// called.
        /// </summary>
        static bool Invoke(GameObject target, string method, object[] args) {
            bool invoked = false;
            foreach (MonoBehaviour component in target.GetComponents<MonoBehaviour>()) {
                if (component == null)
                    continue;

                for (Type type = component.GetType(); type != null && type != typeof(MonoBehaviour); type = type.BaseType) {
                    MethodInfo receiver = FindReceiver(type, method, args);
                    if (receiver == null)
                        continue;

                    ParameterInfo[] parameters = receiver.GetParameters();
                    // There are three call shapes. A method with no parameters gets no arguments.
                    // A single object[] parameter gets the whole array, so args {5, "a"} arrive as
                    // one array. Otherwise args are passed one per parameter.
                    if (parameters.Length == 0)
                        receiver.Invoke(component, null);
                    else if (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[]))
                        receiver.Invoke(component, new object[] { args });
                    else
                        receiver.Invoke(component, args);
                    invoked = true;
                    break;
                }
            }
            return invoked;
        }

        static MethodInfo FindReceiver(Type type, string method, object[] args) {
            // Private methods count too. The first method with that name that takes no parameters
            // or one object[] is accepted whatever the arguments. Any other method needs the same
            // count, with each argument an instance of its parameter type.
            foreach (MethodInfo candidate in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)) {
                if (candidate.Name != method)
                    continue;

                ParameterInfo[] parameters = candidate.GetParameters();
                if (parameters.Length == 0 || (parameters.Length == 1 && parameters[0].ParameterType == typeof(object[])))
                    return candidate;

                if (parameters.Length != args.Length)
                    continue;

                bool matches = true;
                for (int i = 0; i < args.Length && matches; i++)
                    matches = args[i] == null ? !parameters[i].ParameterType.IsValueType : parameters[i].ParameterType.IsInstanceOfType(args[i]);
                if (matches)
                    return candidate;
            }
            return null;
        }

        static void WriteArgument(NetworkWriter message, object arg) {
            if (arg == null) {
                message.Write(ArgNull);
            } else if (arg is byte) {
                message.Write(ArgByte);
                message.Write((byte)arg);
            } else if (arg is bool) {
                message.Write(ArgBool);
                message.Write((bool)arg);
            } else if (arg is int || arg is Enum) {
                message.Write(ArgInt);
                message.Write(Convert.ToInt32(arg));
            } else if (arg is long) {
                message.Write(ArgLong);
                message.Write((long)arg);
            } else if (arg is float) {
                message.Write(ArgFloat);
                message.Write((float)arg);
            } else if (arg is double) {
                message.Write(ArgDouble);
                message.Write((double)arg);
            } else if (arg is string) {
                message.Write(ArgString);
                message.Write((string)arg);
            } else if (arg is Vector3) {
                message.Write(ArgVector3);
                message.Write((Vector3)arg);
            } else if (arg is Quaternion) {
                message.Write(ArgQuaternion);
                message.Write((Quaternion)arg);
            } else {
                // Other types, for example char, short or Vector2, throw ArgumentException.
                throw new ArgumentException("An RPC argument of type " + arg.GetType().Name + " cannot be sent");
            }
        }

        /// <summary>
        /// Returns boxed values of exactly the tagged types, which FindReceiver matches against
        /// parameter types.
        /// </summary>
        static object ReadArgument(NetworkReader reader) {
            byte type = reader.ReadByte();
            switch (type) {
                case ArgNull:
                    return null;
                case ArgByte:
                    return reader.ReadByte();
                case ArgBool:
                    return reader.ReadBool();
                case ArgInt:
                    return reader.ReadInt();
                case ArgLong:
                    return reader.ReadLong();
                case ArgFloat:
                    return reader.ReadFloat();
                case ArgDouble:
                    return reader.ReadDouble();
                case ArgString:
                    return reader.ReadString();
                case ArgVector3:
                    return reader.ReadVector3();
                case ArgQuaternion:
                    return reader.ReadQuaternion();
                default:
                    // Throwing EndOfStreamException lets ObjectRPC's catch treat an unknown tag
                    // like a truncated message.
                    throw new System.IO.EndOfStreamException("unknown argument type " + type);
            }
        }

        #endregion
    }
}
