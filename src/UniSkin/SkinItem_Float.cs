using UnityEngine;

namespace UniSkin
{
    /// <summary>
    /// One float for every index (e.g. the ball spacing scale).
    /// </summary>
    [AddComponentMenu("UniSkin/SkinItem_Float")]
    public class SkinItem_Float : SkinItem_FloatBase
    {
        public float value;

        public override float GetFloat(int index = 0)
        {
            return value;
        }
    }
}
