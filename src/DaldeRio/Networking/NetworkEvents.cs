/*
 * Static hub for network notifications: each raiser method checks whether its event has
 * subscribers and invokes it, so code such as NetworkGameHandler can announce login, match start,
 * timer, spawn, despawn and everyone-left without holding references to listeners. The events are
 * static, so a handler stays attached until it is explicitly removed.
 */
using UnityEngine;

namespace DaldeRio.Networking {
    public class NetworkEvents {
        public delegate void Event();
        public delegate void GenericDelegate<T>(T item);
        public delegate void GenericDoubleDelegate<T, Y>(T item1, Y item2);
        public delegate T GenericReturn<T>();

        public static event Event OnLoginSuccess;
        public static event Event OnLoginFailed;
        public static event Event OnAllLeft;
        public static event GenericDelegate<NetworkPlayer> OnMatchStarted;
        public static event GenericDelegate<int> OnTimeLeftUpdated;
        public static event GenericDelegate<Transform> OnPlayerSpawned;
        public static event GenericDelegate<Transform> OnPlayerDestroyed;


        /// <summary>
        /// The null check is needed because invoking an event with no subscribers throws a
        /// NullReferenceException. Every raiser below follows the same pattern.
        /// </summary>
        public static void LoginFailed() {
            if (OnLoginFailed != null)
                OnLoginFailed();
        }
        public static void LoginSuccess() {
            if (OnLoginSuccess != null)
                OnLoginSuccess();
        }

        public static void AllLeft() {
            if(OnAllLeft != null)
                OnAllLeft();
        }
        /// <summary>
        /// Carries the local player, which NetworkGameHandler takes from its transport's GetSelf
        /// when the room connects.
        /// </summary>
        public static void MatchStarted(NetworkPlayer player)
        {
            // NetworkGameHandler.debug starts at 1, so this line logs unless debug is lowered to 0
            // or below.
            if (NetworkGameHandler.debug > 0)
                Debug.Log("Match started event");
            if (OnMatchStarted != null)
                OnMatchStarted(player);
        }
        public static void TimeLeftUpdated(int time) {
            if (OnTimeLeftUpdated != null)
                OnTimeLeftUpdated(time);
        }
        
        public static void PlayerSpawned(Transform player)
        {
            if (OnPlayerSpawned != null)
                OnPlayerSpawned(player);
        }


        public static void PlayerDestroyed(Transform player)
        {
            if (OnPlayerDestroyed != null)
                OnPlayerDestroyed(player);
        }
    }
}
