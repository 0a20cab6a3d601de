using UnityEngine;

namespace Dranolio.Plugins.Utility
{
    /// <summary>
    /// One shared component. Instance is the one in the scene, found on first use; if there is
    /// none, a GameObject carrying it is made. Subclasses keep their own Awake.
    /// </summary>
    public class SingletonBehaviour<T> : MonoBehaviour where T : MonoBehaviour
    {
        private static T _instance;

        public static T Instance
        {
            get
            {
                // A destroyed instance compares equal to null, so it is looked up again.
                if (_instance == null)
                {
                    _instance = FindObjectOfType<T>();
                    if (_instance == null)
                    {
                        _instance = new GameObject(typeof(T).Name).AddComponent<T>();
                    }
                }

                return _instance;
            }
        }
    }
}
