using System.Collections.Generic;
using UnityEngine;

namespace UniPool
{
    /// <summary>
    /// Makes instances of prefab, reusing the ones handed back with DestroyPoolInstance before
    /// instantiating new ones.
    /// </summary>
    public class Pool<T> : MonoBehaviour where T : PoolInstance
    {
        public T prefab;

        List<T> _available;

        protected virtual void Awake()
        {
            _available = new List<T>();
        }

        public T CreatePoolInstance()
        {
            T instance;

            if (_available.Count > 0)
            {
                instance = _available[_available.Count - 1];
                _available.RemoveAt(_available.Count - 1);
            }
            else
            {
                instance = Instantiate(prefab);
                instance.returnToPool = () => _available.Add(instance);
            }

            // Also wakes a new instance made from a prefab kept inactive out of play.
            instance.gameObject.SetActive(true);

            return instance;
        }
    }
}
