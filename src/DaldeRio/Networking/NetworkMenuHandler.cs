using UnityEngine;

namespace DaldeRio.Networking {
    /// <summary>
    /// Base of a multiplayer menu: it follows NetworkGameHandler's game state while enabled and
    /// starts matchmaking once Login allows it.
    /// </summary>
    public abstract class NetworkMenuHandler : MonoBehaviour {
        /// <summary>
        /// The last status shown, for example the game state or why matchmaking did not start.
        /// </summary>
        public string Status { get; private set; }

        protected virtual void OnEnable() {
            NetworkGameHandler.OnStateChanged += OnNetworkGameStateChanged;
        }

        protected virtual void OnDisable() {
            NetworkGameHandler.OnStateChanged -= OnNetworkGameStateChanged;
        }

        protected virtual void OnNetworkGameStateChanged(NetworkGameHandler.GameState state) {
            OnStatusUpdated(state.ToString());
        }

        /// <summary>
        /// Whether the player may start matchmaking; by default only when a NetworkGameHandler is
        /// in the scene.
        /// </summary>
        protected virtual bool Login() {
            return NetworkGameHandler.Instance != null;
        }

        protected virtual void OnStatusUpdated(string status) {
            Status = status;
            Debug.Log("Network status: " + status);
        }

        protected void StartMatchMaking(uint maxOpponents, uint variant) {
            if (NetworkGameHandler.Instance == null || !Login()) {
                OnStatusUpdated("Login failed");
                return;
            }

            NetworkGameHandler.Instance.CreateQuickGame(maxOpponents, variant);
        }
    }
}
