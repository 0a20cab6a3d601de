/*
 * Pooled singleton factory for PointFx. Awake claims the instance only if none exists; otherwise
 * it destroys the duplicate's game object. CreatePointFx takes a pooled instance and parents it
 * under pointFxs, keeping its local transform values.
 */
using UnityEngine;
using UniPool;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/PointFxFactory")]
    public class PointFxFactory : Pool<PointFx>
    {
        public Transform pointFxs;

        static PointFxFactory instance;
        public static PointFxFactory Instance { get { return instance; } }

        public PointFx CreatePointFx()
        {
            PointFx pointFx = CreatePoolInstance();
            pointFx.transform.SetParent(pointFxs, false);
            return pointFx;
        }

        protected override void Awake()
        {
            if (instance == null)
            {
                instance = this;
                base.Awake();
            }
            else
            {
                Debug.LogWarning("A singleton can only be instantiated once!");
                Destroy(gameObject);
            }
        }

        void OnDestroy()
        {
            // Clears only when this is the registered instance, so a destroyed duplicate never
            // unsets the real one.
            if (instance == this)
                instance = null;
        }
    }
}
