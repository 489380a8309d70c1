using UnityEngine;

namespace SoldeFen
{
    /// <summary>
    /// Base of a component that has one live instance. Instance is the one that woke first; before
    /// any Awake it is looked up in the scene, and when none exists one is created on a new
    /// GameObject named after the type.
    /// </summary>
    public class SSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T instance;

        public static T Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = FindObjectOfType<T>();
                }
                if (instance == null)
                {
                    instance = new GameObject(typeof(T).Name).AddComponent<T>();
                }
                return instance;
            }
        }

        protected virtual void Awake()
        {
            if (instance == null)
            {
                instance = this as T;
            }
        }

        protected virtual void OnDestroy()
        {
            if (instance == this)
            {
                instance = null;
            }
        }
    }
}
