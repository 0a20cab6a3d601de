/*
 * Component holding a LockedBlock reference that other code can reach through this game object.
 */
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/LockedBlock_Reference")]
    public class LockedBlock_Reference : MonoBehaviour
    {
        public LockedBlock lockedBlock;
    }
}
