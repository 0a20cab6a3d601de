using System;
using UnityEngine;

namespace UniPool
{
    /// <summary>
    /// An object made by a Pool. DestroyPoolInstance hands it back to its pool, deactivated, for
    /// the next CreatePoolInstance to reuse.
    /// </summary>
    public class PoolInstance : MonoBehaviour
    {
        internal Action returnToPool;

        public void DestroyPoolInstance()
        {
            OnDestroy_Pool();
            gameObject.SetActive(false);

            if (returnToPool != null)
            {
                returnToPool();
            }
        }

        /// <summary>
        /// Undo per-use changes here before the instance goes back to the pool.
        /// </summary>
        public virtual void OnDestroy_Pool()
        {
        }
    }
}
