using UnityEngine;

namespace WelbeVel
{
    /// <summary>
    /// Base of every scene-persistent manager: one instance, found or created on first use and
    /// kept across scene loads.
    /// </summary>
    public abstract class Singleton<T> : MonoBehaviour where T : Singleton<T>
    {
        private static T instance;

        /// <summary>
        /// The one instance.
        /// </summary>
        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                    if (instance == null)
                    {
                        GameObject go = new GameObject(typeof(T).Name);
                        instance = go.AddComponent<T>();
                    }
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance != null && instance != this)
            {
                Destroy(gameObject);
                return;
            }
            instance = (T)this;
            if (transform.parent == null)
            {
                DontDestroyOnLoad(gameObject);
            }
            if (!initialised)
            {
                initialised = true;
                Ini();
            }
        }

        private bool initialised;

        /// <summary>
        /// Called once, from Awake, for the surviving instance.
        /// </summary>
        protected virtual void Ini()
        {
        }

        public virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
