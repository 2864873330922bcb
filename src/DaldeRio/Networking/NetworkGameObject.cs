/*
 * Gives a GameObject a network ID and an owning player, registers it with NetworkGameObjects one
 * frame after Start when only predefinedId is set, sends RPCs tagged with its ID, and on a local
 * destroy tells peers to destroy their copy when this side owns it. The destroying flag separates
 * destruction that arrives from the network from destruction started locally.
 */
using System;
using System.Collections;
using UnityEngine;

namespace DaldeRio.Networking {
    [ExecuteInEditMode]
    public class NetworkGameObject : MonoBehaviour {
        static int nextId = 1;

        public string ID;
        public string predefinedId;

        private NetworkPlayer owner;

        [HideInInspector]
        public bool destroying;

        [HideInInspector]
        public bool selfDestroying;
        
        bool shouldDestroyOnNetworkCleanup = true;
        
        public NetworkPlayer Owner
        {
            get { return owner;  }
            set { owner = value; }
        }

        /// <summary>
        /// Without an owner this returns false and logs an error, but only when a network game is
        /// active.
        /// </summary>
        public bool IsOwner() {
            if (owner != null) {
                return owner.IsOurself;
            } else {
                if(NetworkGameHandler.Instance.gameState != NetworkGameHandler.GameState.None) {
                    Debug.LogError("Owner is null for " + gameObject.name);
                }

                return false;
            }
        }

        public virtual void Start() {
            StartCoroutine(CheckRegister());
        }

        /// <summary>
        /// Registers only when ID is empty and predefinedId is set; an object that already has an
        /// ID when this runs is not registered here.
        /// </summary>
        private IEnumerator CheckRegister() {
            //needs to wait to be sure that Reg objects is the last called
            yield return null;

            if (string.IsNullOrEmpty(ID) && string.IsNullOrEmpty(predefinedId)) {
                Debug.Log("Both ids are null, something went wrong on Object:" + gameObject, gameObject);
            }

            if (string.IsNullOrEmpty(ID) && !string.IsNullOrEmpty(predefinedId)) {
                Debug.Log("Setting predefined id:" + predefinedId);
                ID = predefinedId;
                NetworkGameObjects.RegisterObject(this);
            }
        }

        /// <summary>
        /// When destroying is false the destroy started locally, so selfDestroying is set and, if
        /// the object has an ID and we own it, peers are told to destroy it with a delay of 0.
        /// Unregistration runs in every case while NetworkGameObjects exists.
        /// </summary>
        protected virtual void OnDestroy() {
            if(!destroying&& NetworkGameHandler.Instance != null) {
                selfDestroying = true;

                if (!string.IsNullOrEmpty(ID)) {
                    if(IsOwner()) {
                        NetworkGameObjects.NetworkDestroy(gameObject, 0f);
                    }
                }
            }

            if (NetworkGameObjects.Instance != null) {
                NetworkGameObjects.UnregisterObjectOnDestroy(this);
            }
        }

        /// <summary>
        /// Passes opCode 1 to the SendRPC overload that takes no reliability flag.
        /// </summary>
        public void RpcCall(string method, params object[] parameters) {
            NetworkGameObjects.Instance.SendRPC(ID, method, parameters, 1);
        }

        //unreliable by default if not stated, use unreliable for things that wont break the game
        public void RpcCallUnreliable(string method, int opCode = 1, params object[] parameters) {
            // Passes false as the reliability flag; opCode must be given explicitly before any
            // parameters, because params must come last.
            NetworkGameObjects.Instance.SendRPC(ID, false, method, parameters, opCode);
        }

        /// <summary>
        /// SendMessage calls NetworkAwake on every component of this GameObject that defines it;
        /// DontRequireReceiver keeps it from logging an error when none does.
        /// </summary>
        public virtual void OnNetworkAwake() {
            SendMessage("NetworkAwake", SendMessageOptions.DontRequireReceiver);
        }

        public bool ShouldDestroyOnCleanup {
            get { return shouldDestroyOnNetworkCleanup; }
            set { shouldDestroyOnNetworkCleanup = value; }
        }
    }
}
