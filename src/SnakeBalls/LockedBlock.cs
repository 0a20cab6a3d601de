using UnityEngine;

namespace SnakeBalls
{
    /// <summary>
    /// A block that cannot be broken: it has no value and takes no hits, its solid collider simply
    /// stands in the snake's way like a bar. LockedBlock_Reference lets child colliders point back
    /// to it.
    /// </summary>
    [AddComponentMenu("SnakeBalls/LockedBlock")]
    public class LockedBlock : MonoBehaviour
    {
    }
}
