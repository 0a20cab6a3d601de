/*
 * Moves the object upward each frame at speed world units per second, using smoothed delta time.
 */
using UnityEngine;

namespace SnakeBalls
{
    [AddComponentMenu("SnakeBalls/PointFx_Movement")]
    public class PointFx_Movement : MonoBehaviour
    {
        public float speed;

        void LateUpdate()
        {
            transform.position += Vector3.up * speed * Time.smoothDeltaTime;
        }
    }
}
