/*
 * MonoBehaviour holding one private float, _deltaTime, set to zero, with no methods.
 */
using UnityEngine;

namespace Dranolio.DebugRelated
{
    public class FPSCounter : MonoBehaviour
    {
        float _deltaTime = 0.0f;
    }
}
