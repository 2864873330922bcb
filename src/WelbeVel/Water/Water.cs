/*
 * Keeps this object on a grid of cells Scale wide below Target. Each Update moves it to Target
 * plus offset, rounded on x and z to multiples of Scale, at its own height. Target comes from
 * EventManager.OnRegisterPlayer, subscribed from Awake to OnDestroy.
 */
using UnityEngine;

namespace WelbeVel.Water
{
    public class Water : MonoBehaviour
    {
        public bool EnableDebug;

        [Header("Grid Settings")]
        public Transform Target;
        public Vector3 offset;
        public float Scale = 1;

        public Vector3 GetPointIndex(Vector3 worldPosition)
        {
            Vector3 newPosition = new Vector3();
            // With Scale 2, an x of 5.1 gives 2.55, rounds to 3 and lands on 6. An exact half
            // rounds to even, so an x of 5 gives 2.5, rounds to 2 and lands on 4.
            newPosition.x = Mathf.RoundToInt(worldPosition.x / Scale) * Scale;
            newPosition.z = Mathf.RoundToInt(worldPosition.z / Scale) * Scale;
            newPosition.y = transform.position.y;

            return newPosition;

        }

        protected void Awake()
        {
            EventManager.OnRegisterPlayer += OnRegisterPlayer;
        }

        protected void OnDestroy()
        {
            EventManager.OnRegisterPlayer -= OnRegisterPlayer;
        }

        protected void OnRegisterPlayer(Transform trans)
        {
            Target = trans;
        }

        protected virtual void Update()
        {
            if (Target != null)
            {
                transform.position = GetPointIndex(Target.position + offset);
            }
        }

        protected virtual void OnDrawGizmos()
        {
            if (EnableDebug)
            {
                Vector3 size = new Vector3();
                size.x = Scale;
                size.z = Scale;
                Gizmos.DrawWireCube(transform.position + offset, size);
            }
        }
    }
}
